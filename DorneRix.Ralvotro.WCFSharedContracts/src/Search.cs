/*
 * Defines the serializable result types returned by a search: an abstract base holding a
 * similarity score and the matched info object, and concrete subclasses that keep those values in
 * their own backing fields. The compare result adds proximity scores, the terms found, a relevance
 * score and group, and a content-result flag taken from the info object when it is constructed.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
	/// <summary>
	/// KnownType lists the three subclasses so the data contract serializer can write and read them
	/// through base-typed references. IsReference = true keeps shared object references as
	/// references instead of duplicating them.
	/// </summary>
	[DataContract(IsReference = true)]
	[KnownType(typeof(EmailSearchResult))]
  [KnownType(typeof(InfoObjectSearchCompareResult))]
  [KnownType(typeof(TopicSearchResult))]
  public abstract class InfoObjectSearchResult
	{				
		/// <summary>
		/// Abstract, so each subclass supplies the storage behind the score.
		/// </summary>
		[DataMember]
    public abstract double SimilarityScore		{ get; set; }
		
    [DataMember]
    public abstract InfoObjectRalvotro ResultInfoObject { get; set; }		
	}

	[DataContract(IsReference = true)]
	public class EmailSearchResult : InfoObjectSearchResult
	{
		private double similarityScore;
		private InfoObjectRalvotro resultInfoObject;

    /// <summary>
    /// Stores both arguments as given; neither one is checked.
    /// </summary>
    public EmailSearchResult(InfoObjectRalvotro setInfoObject, double setSimilarityScore)
		{
			this.similarityScore = setSimilarityScore;
			this.resultInfoObject = setInfoObject;
		}

		[DataMember]
		public override double SimilarityScore 
		{
			get { return similarityScore; }
			set { similarityScore = value; }
		}

    [DataMember]
    public override InfoObjectRalvotro ResultInfoObject 
		{
			get { return resultInfoObject; }
			set { resultInfoObject = value; }
		}
	}


  [DataContract(IsReference = true)]
  public class InfoObjectSearchCompareResult : InfoObjectSearchResult
  {
    private double similarityScore;
    private bool isContentResult;
    private double primaryProximityScore;
    private double secondaryProximityScore;
    private ICollection<string> termsFound;
    private ICollection<string> secondaryTermsFound;
    private double relevanceScore;
    /// <summary>
    /// Starts at 1000 for objects built by the constructor. The data contract serializer runs
    /// neither constructors nor field initializers, so a deserialized object gets the serialized
    /// value instead.
    /// </summary>
    private int relevanceGroup = 1000;
    private InfoObjectRalvotro resultInfoObject;

    /// <summary>
    /// A null info object is allowed and leaves IsContentResult false.
    /// </summary>
    public InfoObjectSearchCompareResult(InfoObjectRalvotro setInfoObject, double setSimilarityScore)
    {
      this.similarityScore = setSimilarityScore;
      this.resultInfoObject = setInfoObject;

      if (this.resultInfoObject != null)
      {
        // Read once, at construction. Setting ResultInfoObject later does not update
        // IsContentResult.
        this.isContentResult = resultInfoObject.IsContentSearchResult;
      }
    }

    [DataMember]
    public bool IsContentResult
    {
      get { return isContentResult; }
      set { isContentResult = value; }
    }

    [DataMember]
    public double PrimaryProximityScore 
    {
      get { return primaryProximityScore; }
      set { primaryProximityScore = value; }
    }

    [DataMember]
    public double SecondaryProximityScore
    {
      get { return secondaryProximityScore; }
      set { secondaryProximityScore = value; }
    }

    [DataMember]
    public ICollection<string> TermsFound
    {
      get { return termsFound; }
      set { termsFound = value; }
    }

    [DataMember]
    public ICollection<string> SecondaryTermsFound
    {
      get { return secondaryTermsFound; }
      set { secondaryTermsFound = value; }
    }

    [DataMember]
    public double RelevanceScore
    {
      get { return relevanceScore; }
      set { relevanceScore = value; }
    }

    [DataMember]
    public int RelevanceGroup
    {
      get { return relevanceGroup; }
      set { relevanceGroup = value; }
    }

    [DataMember]
    public override double SimilarityScore
    {
      get { return similarityScore; }
      set { similarityScore = value; }
    }

    [DataMember]
    public override InfoObjectRalvotro ResultInfoObject
    {
      get { return resultInfoObject; }
      set { resultInfoObject = value; }
    }   
  }

  
}
