/*
 * Makes new copies of info objects, relations, topics and items, picking the concrete subclass to
 * build from the source's boolean flags and not from its runtime type. CopyInfoObject and
 * CopyTopic both send items to CopyItem, so any info object can go to either one. CopyItem has
 * each subclass branch fill in its own fields, then runs one shared block that copies the
 * properties common to all items. CopyRelation rebuilds a RelationMemberOfTopic from the source
 * relation's values. Null input gives null output in every method.
 */
using DorneRix.Ralvotro.CommonTypes;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
  /// <summary>
	/// This class used during serialization 
	/// by the WCF service it allows you to copy 
	/// objects without losing their subclass information
  ///	because WCF is diffuclt about sub classes and
  ///	i have a ton of code that is already written
  ///	 so rather then rewrite all of the code...
  /// </summary>
  public static class ObjectCloning
  {
    #region Public methods

    /// <summary>
		/// Copy a relation
    /// </summary>
    /// <param name="relToCopy"></param>
    /// <returns></returns>
    public static Relation CopyRelation(Relation relToCopy)
    {
      // Stays null when relToCopy is null, so a null relation comes back as null and not as an
      // exception.
      RelationMemberOfTopic newRelation = null;

      if (relToCopy != null)
      {
        // The runtime type must be RelationMemberOfTopic; any other Relation subclass makes this
        // cast throw InvalidCastException.
        RelationMemberOfTopic tmpRel = (RelationMemberOfTopic)relToCopy;

        if (tmpRel.Source.IsTopic == true)
          ObjectCloning.CopyTopic(tmpRel.Source);
        else
          ObjectCloning.CopyItem((Item)tmpRel.Source);

        // The new relation takes the source's Source and Target objects and its ids and flags
        // through the constructor.
        newRelation = new RelationMemberOfTopic(
            tmpRel.RelationId,
            tmpRel.RelationType,
            tmpRel.Source,
            tmpRel.Target,
            tmpRel.ContextPath,
            tmpRel.IsSummaryItem,
            tmpRel.IsTopicRelation,
            tmpRel.ParentContextRelationId);

        // These two values are not constructor parameters, so they are copied after construction.
        newRelation.LinkedContextRelationId = relToCopy.LinkedContextRelationId;
        newRelation.IsFirstRelation = relToCopy.IsFirstRelation;      
      }

      return newRelation;
    }

    /// <summary>
		/// CopyInfoObject
    /// </summary>
    /// <param name="objToCopy"></param>
    /// <returns></returns>
    public static InfoObjectRalvotro CopyInfoObject(InfoObjectRalvotro objToCopy)
    {
      // A null argument skips the dispatch and returns null below.
      if (objToCopy != null)
      {
        // IsItem picks the branch; the cast to Item requires the object to really be an Item
        // whenever IsItem is true.
        if (objToCopy.IsItem)
          return CopyItem((Item)objToCopy);
        else
          return CopyTopic(objToCopy);
      }

      return null;
    }

    /// <summary>
		/// Copy a topic
    /// </summary>
    /// <param name="topicToCopy"></param>
    /// <returns></returns>
    public static InfoObjectRalvotro CopyTopic(InfoObjectRalvotro topicToCopy)
    {
      if (topicToCopy == null)
        return null;

      // An item passed here is sent to CopyItem, so the InfoObjectTypes.Topic construction below
      // only ever runs for non-items.
      if (topicToCopy.IsItem)
      {
        return CopyItem((Item)topicToCopy);
      }

      // The copy is built as InfoObjectTypes.Topic, and the initializer copies the remaining
      // properties one by one. TopicDirectoryPaths gets a new List built from the source's
      // entries, so adding to or removing from the copy's list leaves the source's list unchanged.
      // The List constructor throws ArgumentNullException if the source's TopicDirectoryPaths is
      // null. IsItem is copied from the source and is false here, because items returned earlier.
      InfoObjectRalvotro tmpTopic = new InfoObjectRalvotro(topicToCopy.InfoObjectId
                                                             ,topicToCopy.CurrentValue, topicToCopy.Description
                                                             , topicToCopy.KeyWords, topicToCopy.ContextPath
                                                             , InfoObjectTypes.Topic)
      {
        HasIndexedContent = topicToCopy.HasIndexedContent,
        IsContentSearchResult = topicToCopy.IsContentSearchResult,
        FuzzyScoredContentDoc = topicToCopy.FuzzyScoredContentDoc,
        TopicDirectoryPaths = new List<string>(topicToCopy.TopicDirectoryPaths),
        CreateDateTime = topicToCopy.CreateDateTime,
        ModifiedDateTime = topicToCopy.ModifiedDateTime ,
        AssociationDateTime = topicToCopy.AssociationDateTime,
        VisualObject = topicToCopy.VisualObject,
        IsItem = topicToCopy.IsItem,
        FilePath = topicToCopy.FilePath,
        KeyWords = topicToCopy.KeyWords,
        IsScannedFile = topicToCopy.IsScannedFile,
        IsScannedDir = topicToCopy.IsScannedDir,
        InversionContextPaths = topicToCopy.InversionContextPaths,
        IsAgreement = topicToCopy.IsAgreement,
        IsCustomer = topicToCopy.IsCustomer,
        IsEmail = topicToCopy.IsEmail,
        IsImage = topicToCopy.IsImage,
        IsInversion = topicToCopy.IsInversion,
        IsIssueBug = topicToCopy.IsIssueBug,
        IsLocation  = topicToCopy.IsLocation,
        IsMusic = topicToCopy.IsMusic,
        IsOrganization = topicToCopy.IsOrganization,
        IsPerson = topicToCopy.IsPerson,
        IsNote = topicToCopy.IsNote,
        IsTask = topicToCopy.IsTask,
        IsEvent = topicToCopy.IsEvent,
        IsProduct = topicToCopy.IsProduct,
        IsProject = topicToCopy.IsProject,
        IsResearch = topicToCopy.IsResearch,
        IsStakeholder = topicToCopy.IsStakeholder,
        IsTeam = topicToCopy.IsTeam,
        IsToDo = topicToCopy.IsToDo,
        ToDoNote = topicToCopy.ToDoNote,
        CompletedDate = topicToCopy.CompletedDate,
        ToDoTimeRequiredHours = topicToCopy.ToDoTimeRequiredHours,
        ToDoDeadline = topicToCopy.ToDoDeadline,
        ToDoPriority = topicToCopy.ToDoPriority,
        ToDoPriorityGrouped = topicToCopy.ToDoPriorityGrouped,
        IsVideo = topicToCopy.IsVideo,
        IsWebSite = topicToCopy.IsWebSite,
        WebUrl = topicToCopy.WebUrl,
        IsWord = topicToCopy.IsWord,
        IsExcel = topicToCopy.IsExcel,
        IsPowerPoint = topicToCopy.IsPowerPoint,
        IsOneNote = topicToCopy.IsOneNote,
        IsEvernote = topicToCopy.IsEvernote,
        ObjPreview = topicToCopy.ObjPreview,
        Relations = topicToCopy.Relations,
        IsRootTopic = topicToCopy.IsRootTopic,
        IsRootItem = topicToCopy.IsRootItem,
        HasInversions = topicToCopy.HasInversions,
        ContextRelationId = topicToCopy.ContextRelationId,
        ParentContextRelationId = topicToCopy.ParentContextRelationId,
        LinkedContextRelationId = topicToCopy.LinkedContextRelationId,
        IsFirstRelation = topicToCopy.IsFirstRelation,
        IsLinkedRelation = topicToCopy.IsLinkedRelation,
        IsBuiltInObject = topicToCopy.IsBuiltInObject,
        NumericValue1 = topicToCopy.NumericValue1,        
        ValueMultiplier1 = topicToCopy.ValueMultiplier1,
        NumericValue2 = topicToCopy.NumericValue2,        
        ValueMultiplier2 = topicToCopy.ValueMultiplier2,
        UseCustomChildOrdering = topicToCopy.UseCustomChildOrdering,
        CustomOrderPosition = topicToCopy.CustomOrderPosition,
        OutlookEntryId = topicToCopy.OutlookEntryId
      };

      return tmpTopic;
    }

    /// <summary>
    /// Copy an item, 
    /// because WCF serialization has issues holding onto subclass types... 
    /// i can't seem to get it to work nicely on my own 
    /// </summary>
    /// <param name="itemToCopy"></param>
    /// <returns></returns>
    public static Item CopyItem(Item itemToCopy)
    {
      // Exactly one branch below assigns tmpItem, and the shared block after the branches then
      // fills in the common properties.
      Item tmpItem = null;

      if (itemToCopy == null)
        return null;

      // The flags are tested in a fixed order: email, email address, person, organization,
      // location, phone number. The first true flag wins. For example, an item with both IsEmail
      // and IsPerson true is rebuilt as an EmailItemAkin, and its person fields are not copied.
      if (itemToCopy.IsEmail == true)
      {
        // "as" gives null when the object isn't really an EmailItemAkin, and the member reads
        // below would then throw NullReferenceException. So IsEmail must agree with the runtime
        // type, and the same holds for every branch below.
        EmailItemAkin emailToCopy = itemToCopy as EmailItemAkin;

        EmailItemAkin tmpEmail = null;
        // OutlookEntryId goes into the constructor here and is assigned again in the shared block
        // at the end.
        tmpEmail = new EmailItemAkin(itemToCopy.InfoObjectId
                                                     , itemToCopy.CurrentValue, itemToCopy.Description
                                                     , itemToCopy.KeyWords, emailToCopy.OutlookEntryId)
        {
          Bcc = emailToCopy.Bcc,
          Body = emailToCopy.Body,
          Cc   = emailToCopy.Cc,
          FromName = emailToCopy.FromName,
          Subject = emailToCopy.Subject,
          To = emailToCopy.To
        };

        tmpItem = tmpEmail;
      }
      else if (itemToCopy.IsEmailAddress == true)
      {
        // Requires the runtime type to be EmailAddressItem when IsEmailAddress is true.
        EmailAddressItem emailAddressToCopy = itemToCopy as EmailAddressItem;

        EmailAddressItem tmpEmailAddress = null;
        // Copies the address id, the full address and its local and domain parts next to the base
        // constructor values.
        tmpEmailAddress = new EmailAddressItem(itemToCopy.InfoObjectId
                                                             , itemToCopy.CurrentValue
                                                             , itemToCopy.Description
                                                             , itemToCopy.KeyWords)
        {
          EmailAddressId = emailAddressToCopy.EmailAddressId,
          EmailAddress = emailAddressToCopy.EmailAddress,
          LocalPart = emailAddressToCopy.LocalPart,
          DomainPart = emailAddressToCopy.DomainPart
        };

        tmpItem = tmpEmailAddress;
      }
      else if (itemToCopy.IsPerson)
      {
        // Requires the runtime type to be PersonItem when IsPerson is true.
        PersonItem personToCopy = itemToCopy as PersonItem;

        PersonItem tmpPerson = null;
        // Copies each name part and UniqueId; other person data, if any, is not carried over.
        tmpPerson = new PersonItem(itemToCopy.InfoObjectId
                            , itemToCopy.CurrentValue, itemToCopy.Description
                            , itemToCopy.KeyWords)
        {
          Prefix = personToCopy.Prefix,
          FirstName = personToCopy.FirstName,
          MiddleName = personToCopy.MiddleName,
          LastName = personToCopy.LastName,
          Suffix = personToCopy.Suffix,
          LastName2 = personToCopy.LastName2,
          LastName3 = personToCopy.LastName3,
          UniqueId = personToCopy.UniqueId
        };

        tmpItem = tmpPerson;
      }
      else if (itemToCopy.IsOrganization)
      {
        // Requires the runtime type to be OrganizationItem when IsOrganization is true.
        OrganizationItem organizationToCopy = itemToCopy as OrganizationItem;

        OrganizationItem tmpOrganization = null;
        tmpOrganization = new OrganizationItem(itemToCopy.InfoObjectId, itemToCopy.CurrentValue
                                                             , itemToCopy.Description, itemToCopy.KeyWords);

        // Need to workaround funny WCF issue where the value of the inherited base property
        // CurrentValue will not be autocopied into this classes OrgName ( property is parent to the CurrentValue )
        
        if (string.IsNullOrEmpty(organizationToCopy.OrgName) == true )
        {
          // For example, a source with OrgName null or "" and CurrentValue "Acme Ltd" gives a copy
          // whose OrgName is "Acme Ltd". A non-empty OrgName is kept as it is.
          tmpOrganization.OrgName = organizationToCopy.CurrentValue;                 
        }
        else
          tmpOrganization.OrgName = organizationToCopy.OrgName;

        // The remaining organization fields are copied one by one after OrgName has been settled.
        tmpOrganization.DbaName = organizationToCopy.DbaName;
        tmpOrganization.EmployerIdNum = organizationToCopy.EmployerIdNum;
        tmpOrganization.EmployeeCount = organizationToCopy.EmployeeCount;
        tmpOrganization.ComputerCount = organizationToCopy.ComputerCount;
        tmpOrganization.IndustryCode1 = organizationToCopy.IndustryCode1;
        tmpOrganization.IndustryCode2 = organizationToCopy.IndustryCode2;
        tmpOrganization.IndustryCode3 = organizationToCopy.IndustryCode3;
        tmpItem = tmpOrganization;
      }
      else if (itemToCopy.IsLocation)
      {
        // Requires the runtime type to be LocationItem when IsLocation is true.
        LocationItem locationToCopy = itemToCopy as LocationItem;

        LocationItem tmpLocation = null;
        // Copies every address, street and parent-location field named in the initializer.
        tmpLocation = new LocationItem(itemToCopy.InfoObjectId, itemToCopy.CurrentValue
                                                , itemToCopy.Description, itemToCopy.KeyWords)
        {
          LocationId = locationToCopy.LocationId,
          CountryCode = locationToCopy.CountryCode,
          AddressLine1 = locationToCopy.AddressLine1,
          AddressLine2 = locationToCopy.AddressLine2,
          AddressLine3 = locationToCopy.AddressLine3,
          AptSuite = locationToCopy.AptSuite,
          POBox = locationToCopy.POBox,
          City = locationToCopy.City,
          StateAbbrev = locationToCopy.StateAbbrev,
          StateProvFullName = locationToCopy.StateProvFullName,
          PostalCode = locationToCopy.PostalCode,
          CountryName = locationToCopy.CountryName,
          GPSCoordinates = locationToCopy.GPSCoordinates,
          HouseNum = locationToCopy.HouseNum,
          StreetName = locationToCopy.StreetName,
          StreetNameIsNumeric = locationToCopy.StreetNameIsNumeric,
          StreetNameIsNumericString = locationToCopy.StreetNameIsNumericString,
          StreetType = locationToCopy.StreetType,
          StreetDirection = locationToCopy.StreetDirection,
          DirectionBeforeAfterStreet = locationToCopy.DirectionBeforeAfterStreet,
          Building = locationToCopy.Building,
          Floor = locationToCopy.Floor,
          ParentLocationId = locationToCopy.ParentLocationId,
          AltLocationName = locationToCopy.AltLocationName
        };


        tmpItem = tmpLocation;
      }
      else if (itemToCopy.IsPhoneNumber)
      {
        // Requires the runtime type to be PhoneNumberItem when IsPhoneNumber is true.
        PhoneNumberItem phoneNumberToCopy = itemToCopy as PhoneNumberItem;

        PhoneNumberItem tmpPhoneNumber = null;  
        tmpPhoneNumber = new PhoneNumberItem(itemToCopy.InfoObjectId
                                                             , itemToCopy.CurrentValue
                                                             , itemToCopy.Description
                                                             , itemToCopy.KeyWords)
        {
          PhoneNumberId = phoneNumberToCopy.PhoneNumberId,
          CountryCode = phoneNumberToCopy.CountryCode,
          AreaCode =  phoneNumberToCopy.AreaCode,
          LocalNumber = phoneNumberToCopy.LocalNumber,
          Extension = phoneNumberToCopy.Extension,
          Notes = phoneNumberToCopy.Notes
        };

        tmpItem = tmpPhoneNumber;
      }
      else
      {
        // Any item whose six branch flags are all false becomes a plain Item with
        // InfoObjectTypes.Item, keeping only the shared properties copied below.
        tmpItem = new Item(itemToCopy.InfoObjectId
                          , itemToCopy.CurrentValue, itemToCopy.Description
                          , itemToCopy.KeyWords, InfoObjectTypes.Item);
      }
      
      // The shared block runs for every branch. Because the flags are assigned after construction,
      // the copy ends up with the source's flag values whatever the subclass constructor set.
      tmpItem.HasIndexedContent = itemToCopy.HasIndexedContent;
      tmpItem.FuzzyScoredContentDoc = itemToCopy.FuzzyScoredContentDoc;
      tmpItem.CreateDateTime = itemToCopy.CreateDateTime;
      tmpItem.ModifiedDateTime  = itemToCopy.ModifiedDateTime;
      tmpItem.AssociationDateTime = itemToCopy.AssociationDateTime;
      tmpItem.VisualObject = itemToCopy.VisualObject;
      tmpItem.HasInversions = itemToCopy.HasInversions;
      tmpItem.IsRootTopic = itemToCopy.IsRootTopic;
      tmpItem.IsRootItem = itemToCopy.IsRootItem;
      tmpItem.IsTopic = itemToCopy.IsTopic;
      tmpItem.HasAttachements = itemToCopy.HasAttachements;
      tmpItem.FilePath = itemToCopy.FilePath;
      tmpItem.FileExtension = itemToCopy.FileExtension;
      tmpItem.KeyWords = itemToCopy.KeyWords;
      tmpItem.IsScannedFile = itemToCopy.IsScannedFile;
      tmpItem.IsScannedDir = itemToCopy.IsScannedDir;
      tmpItem.IsNote = itemToCopy.IsNote;
      tmpItem.IsTask = itemToCopy.IsTask;
      tmpItem.IsEvent = itemToCopy.IsEvent;
      tmpItem.IsAgreement = itemToCopy.IsAgreement;
      tmpItem.IsCustomer = itemToCopy.IsCustomer;
      tmpItem.IsEmail = itemToCopy.IsEmail;
      tmpItem.IsEmailAddress = itemToCopy.IsEmailAddress;
      tmpItem.IsImage = itemToCopy.IsImage;
      tmpItem.IsIssueBug = itemToCopy.IsIssueBug;
      tmpItem.IsLocation = itemToCopy.IsLocation;
      tmpItem.IsAddress = itemToCopy.IsAddress;
      tmpItem.IsPhoneNumber = itemToCopy.IsPhoneNumber;
      tmpItem.IsMusic = itemToCopy.IsMusic;
      tmpItem.IsOrganization = itemToCopy.IsOrganization;
      tmpItem.IsPerson = itemToCopy.IsPerson;
      tmpItem.IsProduct = itemToCopy.IsProduct;
      tmpItem.IsProject = itemToCopy.IsProject;
      tmpItem.IsResearch = itemToCopy.IsResearch;
      tmpItem.IsStakeholder = itemToCopy.IsStakeholder;
      tmpItem.IsTeam = itemToCopy.IsTeam;
      tmpItem.IsToDo = itemToCopy.IsToDo;
      tmpItem.ToDoNote = itemToCopy.ToDoNote;
      tmpItem.CompletedDate = itemToCopy.CompletedDate;
      tmpItem.ToDoTimeRequiredHours = itemToCopy.ToDoTimeRequiredHours;
      tmpItem.ToDoDeadline = itemToCopy.ToDoDeadline;
      tmpItem.ToDoPriority = itemToCopy.ToDoPriority;
      tmpItem.ToDoPriorityGrouped = itemToCopy.ToDoPriorityGrouped;
      tmpItem.IsVideo = itemToCopy.IsVideo;
      tmpItem.IsWebSite = itemToCopy.IsWebSite;
      tmpItem.WebUrl = itemToCopy.WebUrl;
      tmpItem.IsWord = itemToCopy.IsWord;
      tmpItem.IsExcel = itemToCopy.IsExcel;
      tmpItem.IsPowerPoint = itemToCopy.IsPowerPoint;
      tmpItem.IsOneNote = itemToCopy.IsOneNote;
      tmpItem.IsEvernote = itemToCopy.IsEvernote;
      tmpItem.ObjPreview = itemToCopy.ObjPreview;
      tmpItem.Relations = itemToCopy.Relations;
      tmpItem.IsSummaryItem = itemToCopy.IsSummaryItem;
      tmpItem.ContextPath = itemToCopy.ContextPath;
      tmpItem.ContextRelationId = itemToCopy.ContextRelationId;
      tmpItem.ParentContextRelationId = itemToCopy.ParentContextRelationId;
      tmpItem.LinkedContextRelationId = itemToCopy.LinkedContextRelationId;
      tmpItem.IsFirstRelation = itemToCopy.IsFirstRelation;
      tmpItem.IsLinkedRelation = itemToCopy.IsLinkedRelation;
      tmpItem.StatusWithinContextCode = itemToCopy.StatusWithinContextCode;
      tmpItem.TypeWithinContextCode = itemToCopy.TypeWithinContextCode;
      tmpItem.IsBuiltInObject = itemToCopy.IsBuiltInObject;
      tmpItem.IsSummaryItem = itemToCopy.IsSummaryItem;
      tmpItem.NumericValue1 = itemToCopy.NumericValue1;
      tmpItem.ValueMultiplier1 = itemToCopy.ValueMultiplier1;
      tmpItem.NumericValue2 = itemToCopy.NumericValue2;
      tmpItem.ValueMultiplier2 = itemToCopy.ValueMultiplier2;
      tmpItem.UseCustomChildOrdering = itemToCopy.UseCustomChildOrdering;
      tmpItem.CustomOrderPosition = itemToCopy.CustomOrderPosition;
      tmpItem.OutlookEntryId = itemToCopy.OutlookEntryId;

      // Never null at this point, since every branch above assigned tmpItem.
      return tmpItem;
    }
    #endregion
  }
}
