/*
 * Holds a person's name parts, nickname, phonetic and yomi names, and identifiers as a
 * serializable item. Each property wraps a private field and stores whatever it is given, null
 * included. The constructor tags the base item as a person, sets IsPerson and HasInversions, and
 * gives the base new empty ParentsContexts and InversionContextPaths lists, just as
 * OrganizationItem does. Every name field starts as an empty string and PeopleId starts at zero
 * for objects made in code.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
	/// <summary>
	/// IsReference keeps shared references and cycles intact, so a person linked from several items
	/// is sent once and rebuilt as one instance.
	/// </summary>
	[DataContract(IsReference = true)]
  public class PersonItem : Item
  {
		#region Member fields
			private string prefix = string.Empty;
			private string firstName = string.Empty;
			private string lastName = string.Empty;
			private string suffix = string.Empty;
			private string middleName = string.Empty;
			private string lastName2 = string.Empty;
			private string lastName3 = string.Empty;
			private string uniqueId = string.Empty;
			private long peopleId ;
			private string nickName = string.Empty;
			private string phoneticName = string.Empty;
			/// <summary>
			/// The two fields share one declaration, but each has its own initializer and its own
			/// property below.
			/// </summary>
			private string yomiFirstName = string.Empty, yomiLastName = string.Empty;
		#endregion

		#region Constructors    
    /// <summary>
    /// Uses empty description and keywords, so this form reaches the same base call and setup as
    /// the full constructor.
    /// </summary>
    public PersonItem(uint setInfoObjectId, string setName)
        : this(setInfoObjectId, setName, string.Empty, string.Empty)
    {
    }

    /// <summary>
    /// Constructor;
		/// intializes all of the relations 
		/// collections to empty collections
    /// </summary>
    public PersonItem(uint setInfoObjectId, string setName
                    , string setDescription, string setKeyWords)
        : base(setInfoObjectId, setName, setDescription, setKeyWords, InfoObjectTypes.Person)
    {
      // Each person gets its own new lists, so changing one person's contexts never touches
      // another's.
      base.HasInversions = true;

      base.ParentsContexts = new List<string>();
      base.InversionContextPaths = new List<string>();
      
      IsPerson = true;
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// The data contract serializer builds instances without running constructors or field
    /// initializers, so a string absent from the message is null rather than empty.
    /// </summary>
    [DataMember]
    public string NickName 
    { 
      get { return nickName; } 
      set { nickName = value; } 
    }

    [DataMember]
    public string PhoneticName 
    { 
      get { return phoneticName; } 
      set { phoneticName = value; } 
    }

    /// <summary>
    /// Stays 0 until a caller sets it; nothing here assigns it.
    /// </summary>
    [DataMember]
    public long PeopleId 
    { 
      get { return peopleId; } 
      set { peopleId = value; }     
    }

    [DataMember]
    public string YomiFirstName
    {
      get { return yomiFirstName; }
      set { yomiFirstName = value; }
    }

    [DataMember]
    public string YomiLastName
    {
      get { return yomiLastName; }
      set { yomiLastName = value; }
    }

    [DataMember]
    public string Prefix 
    { 
      get { return prefix; } 
      set { prefix = value; } 
    }

    [DataMember]
    public string Suffix 
    { 
      get { return suffix; } 
      set { suffix = value; } 
    }

    [DataMember]
    public string FirstName
    {
      get
      {
        return this.firstName;
      }
      set
      {
          this.firstName = value;
      }
    }

    [DataMember]
    public string LastName
    {
      get
      {
        return this.lastName;
      }
      set
      {
          this.lastName = value;
      }
    }

    [DataMember]
    public string MiddleName
    {
      get
      {
        return this.middleName;
      }
      set
      {
        this.middleName = value;        
      }
    }

    [DataMember]
    public string LastName2
    {
      get
      {
        return this.lastName2;
      }
      set
      {
          this.lastName2 = value;        
      }
    }

    [DataMember]
    public string LastName3
    {
      get
      {
        return this.lastName3;        
      }
      set
      {
        this.lastName3 = value;        
      }
    }

    [DataMember]
    public string UniqueId
    {
      get
      {
        return this.uniqueId;        
      }
      set
      {
          this.uniqueId = value;        
      }
    }
    #endregion    
  }
}
