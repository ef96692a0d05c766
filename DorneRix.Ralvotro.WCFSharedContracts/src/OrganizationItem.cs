/*
 * Holds an organization's names, employer number, industry codes and head counts as a serializable
 * item. Each property is a plain wrapper over a private field, with no checks. The string fields
 * start empty and the numbers start at zero. The constructor tags the base item as an
 * organization, sets HasInversions, and gives the base fresh empty ParentsContexts and
 * InversionContextPaths lists, the same setup PersonItem uses.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
	/// <summary>
	/// IsReference makes the serializer keep shared instances as one object, so an organization
	/// reached through several relations is written once and comes back as a single instance.
	/// </summary>
	[DataContract(IsReference = true)]
  public class OrganizationItem : Item
  {
    #region Member fields
      /// <summary>
      /// These fields are not data members themselves; their values travel through the properties
      /// below. The empty-string starts hold only for objects built in code, because the data
      /// contract serializer creates instances without running field initializers.
      /// </summary>
      private string orgName = string.Empty;  
      private string dbaName = string.Empty;
      private string employerIdNum = string.Empty;
      private string industryCode1 = string.Empty;
      private string industryCode2 = string.Empty;
      private string industryCode3 = string.Empty;
      private long organizationId ;
      private int employeeCount;
      private int computerCount;
    #endregion

    #region Constructors
    /// <summary>
    /// Passes empty description and keywords on, so both constructors end in the same base call and
    /// setup.
    /// </summary>
    public OrganizationItem(uint setInfoObjectId, string setName)
        : this(setInfoObjectId, setName, string.Empty, string.Empty)
    {
    }

    /// <summary>
    /// Constructor;
		/// intializes all of the relations 
		/// collections to empty collections
    /// </summary>
    public OrganizationItem(uint setInfoObjectId, string setName
                    , string setDescription, string setKeyWords)
        : base(setInfoObjectId, setName, setDescription, setKeyWords, InfoObjectTypes.Organization)
    {
      // New lists are made for each instance, so two organizations never share a context list.
      base.HasInversions = true;

      base.ParentsContexts = new List<string>();
      base.InversionContextPaths = new List<string>();
      
      IsOrganization = true;
    }
    #endregion

    #region Public Properties
    [DataMember]
    public long OrganizationId
    {
      get { return organizationId; }
      set { organizationId = value; }
    }

    [DataMember]
    public string EmployerIdNum
    {
      get { return employerIdNum; }
      set { employerIdNum = value; }
    }

    [DataMember]
    public string IndustryCode3
    {
      get { return industryCode3; }
      set { industryCode3 = value; }
    }

    [DataMember]
    public string IndustryCode2
    {
      get { return industryCode2; }
      set { industryCode2 = value; }
    }
    [DataMember]
    
    public string IndustryCode1
    {
      get { return industryCode1; }
      set { industryCode1 = value; }
    }   
  
    [DataMember]    
    public int ComputerCount 
    { 
      get { return computerCount; } 
      set { computerCount = value; }
    }

    [DataMember]
    public int EmployeeCount
    {
      get { return employeeCount; }
      set { employeeCount = value; }
    }

    [DataMember]
    public string DbaName 
    {
      get { return dbaName; }
      set { dbaName = value; }
    }

    [DataMember]
    public string OrgName
    {
      get
      {      
        return this.orgName;
      }
      set
      {
        this.orgName = value;
      }
    }
    #endregion
   

  }
}
