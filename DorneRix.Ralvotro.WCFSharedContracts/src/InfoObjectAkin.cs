/*
 * Defines the serializable information object that is exchanged over WCF, plus an Item subclass
 * and an EventItem subclass below it. Most boolean kind flags cascade. Turning one on sets a
 * matching bit in the shared generalItemTypes specification and usually turns IsItem on as well,
 * while IsItem and IsTopic switch between the Item and TopicOnly bits. InfoObjectType and
 * FileExtension are the main entry points that drive these cascades: the first works from an enum
 * value, the second from a lookup by file extension. Relations hold links to other objects.
 * AddUniqueRelation, RefreshParentContexts and the context checks read them, together with
 * backslash-separated context path strings, to derive parent contexts and detect repeated paths
 * during traversal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    /// <summary>
    /// Data contract for the general information object. IsReference = true makes the serializer
    /// keep an object that is referenced more than once as a single instance. The KnownType entries
    /// let the listed types be accepted where a base type is declared.
    /// </summary>
    [KnownType(typeof(InfoValueString))]
    [KnownType(typeof(InfoObjectTextBase))]
    [KnownType(typeof(InfoValue))]
    [KnownType(typeof(Item))]
    [DataContract(IsReference = true)]
    [KnownType(typeof(InformationTypesSpecification))]
    public class InfoObjectRalvotro : InfoObjectTextBase
    {
        /// <summary>
        /// IsDeleted, the two content-search flags, FuzzyScoredContentDoc and VisualObject have no
        /// DataMember attribute, so they are not serialized and arrive with default values. On the
        /// receiving side, IsContentSearchable is set again only if the InfoObjectType or
        /// FileExtension setters turn it on.
        /// </summary>
        public bool IsDeleted
        {
            get; set;
        }
        public bool IsContentSearchable { get; set; }
        public bool IsContentSearchResult { get; set; }

        public FuzzyContentSearchScoredDoc FuzzyScoredContentDoc
        {
            get; set;
        }
        [DataMember]
        public override CompositIdentity Identity { get; set; }
        private bool relationsArePopulated = false;
        [DataMember]
        public bool RelationsArePopulated
        {
            get
            {
                return relationsArePopulated;
            }

            set
            {
                relationsArePopulated = value;
            }
        }

        private bool hasDeserializedRelations = false;
        [DataMember]
        public bool HasDeserializedRelations
        {
            get
            {
                return hasDeserializedRelations;
            }

            set
            {
                hasDeserializedRelations = value;
            }
        }

        private bool hasIndexedContent;
        [DataMember]
        public bool HasIndexedContent
        {
            get { return hasIndexedContent; }
            set { hasIndexedContent = value; }
        }
        [DataMember]
        public ICollection<string> TopicDirectoryPaths { get; set; }
        [DataMember]
        public bool IsFromScan { get; set; }
        /// <summary>
        /// With Order = 0 this member is read after all unordered members and before FileExtension
        /// (Order = 1). The received specification therefore replaces whatever the earlier flag
        /// setters built, and FileExtension's setter then works on it. The getter creates an empty
        /// specification on demand, because deserialization does not run the field initializer.
        /// </summary>
        [DataMember(Order=0)]
        public override InformationTypesSpecification GeneralItemTypes {
            get
            {
                if (generalItemTypes == null)
                {
                    generalItemTypes = new DorneRix.Ralvotro.CommonTypes.InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
                }
                return generalItemTypes; 
            }
            set
            {
                generalItemTypes = value;
            }
        }
        [DataMember]
        public DateTime? CreateDateTime { get; set; }
        [DataMember]
        public DateTime? ModifiedDateTime { get; set; }
        [DataMember]
        public DateTime? AssociationDateTime { get; set; }
        [DataMember]
        public bool IsToDo
        {
            get
            {
                return isToDo;
            }

            set
            {
                isToDo = value;
                // IsToDo cannot be cleared while isTask is true: assigning false to a task puts
                // true straight back.
                if (!isToDo && isTask)
                {
                    isToDo = true;
                }
            }
        }
        [DataMember]
        public bool IsTask
        {
            get
            {
                return isTask;
            }

            set
            {
                // Turning IsTask on forces isToDo, adds the Task bit and cascades into IsItem.
                // Turning it off clears only isTask and leaves isToDo and the Task bit as they
                // were, after which IsToDo can be cleared on its own.
                isTask = value;
                if (isTask)
                {
                    isToDo = true;
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Task);
                    IsItem = true;
                }
            }
        }
        private bool isPrimaryDragObject = false;
        [DataMember]
        public bool IsPrimaryDragObject
        {

            get
            {
                return isPrimaryDragObject;
            }

            set
            {
                isPrimaryDragObject = value;
            }
        }
        [DataMember]
        public string OutlookEntryId
        {
            get
            {
                return outlookEntryId;
            }

            set
            {
                outlookEntryId = value;
            }
        }

        /// <summary>
        /// The default of Topic alone does not set IsTopic, because the cascade runs only in the
        /// setter. The constructor always assigns InfoObjectType, which runs it.
        /// </summary>
        InfoObjectTypes infoObjectType = InfoObjectTypes.Topic;
        [DataMember]
        public InfoObjectTypes InfoObjectType
        {
            get
            {
                return infoObjectType;
            }

            set
            {
                // Every branch only turns flags on and none clears flags from an earlier type.
                // Assigning Person and then Email leaves both IsPerson and IsEmail true.
                infoObjectType = value;
                if (infoObjectType == InfoObjectTypes.Topic)
                {
                    IsTopic = true;
                    // Choosing Topic replaces TopicDirectoryPaths with a new empty list. In data
                    // contract order InfoObjectType is read before TopicDirectoryPaths, so paths
                    // received in a message are not lost.
                    TopicDirectoryPaths = new List<string>();
                }
                if (infoObjectType == InfoObjectTypes.Item)
                {
                    IsItem = true;
                }
                if (infoObjectType == InfoObjectTypes.Email)
                {
                    IsItem = true;
                    IsEmail = true;
                    IsContentSearchable = true;
                }
                if (infoObjectType == InfoObjectTypes.Location)
                {
                    IsItem = true;
                    IsLocation = true;
                }
                if (infoObjectType == InfoObjectTypes.Organization)
                {
                    IsItem = true;
                    IsOrganization = true;
                }
                if (infoObjectType == InfoObjectTypes.Person)
                {
                    IsItem = true;
                    IsPerson = true;
                }
                if (infoObjectType == InfoObjectTypes.PhoneNumber)
                {
                    IsItem = true;
                    IsPhoneNumber = true;
                }
                if(infoObjectType == InfoObjectTypes.EmailAddress)
                {
                    IsItem = true;
                    IsEmailAddress = true;
                }
                if (infoObjectType == InfoObjectTypes.Task)
                {
                    IsItem = true;
                    // IsTask has already forced isToDo, so the IsToDo assignment that follows
                    // leaves it true.
                    IsTask = true;
                    IsToDo = true;
                }
                if (infoObjectType == InfoObjectTypes.Note)
                {
                    IsItem = true;
                    IsNote = true;
                }
                if (infoObjectType == InfoObjectTypes.Event)
                {
                    IsItem = true;
                    IsEvent = true;
                }
            }
        }

        /// <summary>
        /// UiAkin elements should use this as the VisualObject property of the UIAkin.Interfaces so that WCF servicer can pass over serioalized
        /// visual element. REMMED OUT FOR WCF SERIALIZATION
        /// </summary>
        public Object VisualObject
        {
            get;set;
        }

        [DataMember]
        public uint ContextRelationId
        {
            get; set;
        }
        [DataMember]
        public bool IsBuiltInObject
        {
            get;
            set;
        }

        string contextPath = string.Empty;
        [DataMember]
        public override string ContextPath
        {
            get { return contextPath; }
            set { contextPath = value; }
        }
        [DataMember]
        public bool IsGroupTopic { get; set; }
        [DataMember]
        public bool IsRootTopic { get; set; }
        [DataMember]
        public bool IsRootItem { get; set; }
        [DataMember]
        public bool HasInversions { get; set; }
        [DataMember]
        public ICollection<string> ParentsContexts { get; set; }
        [DataMember]
        public bool IsInversion { get; set; }
        [DataMember]
        public bool IsReparented { get; set; }
        [DataMember]
        public List<string> InversionContextPaths { get; set; }
        [DataMember]
        public override string CurrentValue
        {
            get
            {
                return name;
            }
            set
            {
                // When the name changes on an organization that is actually an OrganizationItem,
                // OrgName is updated to the new value before name is stored. The value is stored
                // as given, null included, and ToString returns the same field.
                if (value != name)
                {
                    if (IsOrganization)
                    {
                        OrganizationItem orgItem = this as OrganizationItem;
                        if (orgItem != null)
                        {
                            orgItem.OrgName = value;
                        }
                    }
                }
                name = value;
            }
        }

        string name = string.Empty;
        string description = string.Empty;
        [DataMember]
        public override string Description
        {
            get { return description; }
            set
            {
                // A null description is ignored, so Description keeps its previous value (empty
                // for a new object) and is never set to null by this setter.
                if (value != null)
                {
                    description = value;
                }
            }
        }

        string keyWords = string.Empty;

        #region ExtentionTypes


        string filePath = string.Empty;
        [DataMember]
        public override string FilePath
        {
            get
            {
                return filePath;
            }

            set
            {
                filePath = value;
            }
        }
        /// <summary>
        /// Shared type specification that every kind setter writes into through SetType and
        /// UnSetType. It is built from GlobalsAkin.InfoTypesMap here and again in the constructor,
        /// and by InitializeItemTypes when deserialization has left it null.
        /// </summary>
        DorneRix.Ralvotro.CommonTypes.InformationTypesSpecification generalItemTypes = new DorneRix.Ralvotro.CommonTypes.InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
        string fileExtension = string.Empty;

        [DataMember(Order = 1)]
        public override string FileExtension
        {
            get { return fileExtension; }
            set
            {
                fileExtension = value;
                // A null extension, or AKN in any letter case, is only stored and changes no
                // flags. For any other extension URL first turns on IsWebSite, and then the
                // specification is replaced by the one GlobalsAkin returns for that extension.
                if (fileExtension != null && fileExtension.ToUpperInvariant() != "AKN")
                {
                    if (fileExtension.ToUpperInvariant() == "URL")
                    {
                        IsWebSite = true;
                    }
                    InitializeItemTypes();
                    // Replacing the specification drops bits set earlier on this object, including
                    // the Website and Item bits from the URL branch just above. They survive only
                    // if the check below restores this saved copy.
                    DorneRix.Ralvotro.CommonTypes.InformationTypesSpecification infoTypeSpecTmp = generalItemTypes; //Save
                    generalItemTypes = GlobalsAkin.GetGeneralItemTypeByExtension(fileExtension);
                    // If the looked-up specification contains any of the types in a newly built
                    // specification, the saved one is put back and the lookup result is discarded.
                    if (generalItemTypes.ContainsAnyTypes(new DorneRix.Ralvotro.CommonTypes.InformationTypesSpecification(GlobalsAkin.InfoTypesMap)))
                    {
                        generalItemTypes = infoTypeSpecTmp;
                    }
                    // PDF is checked on its own and only marks the object content-searchable. The
                    // chain below picks at most one of the other kinds, in the order Word, Excel,
                    // PowerPoint, Image, Video, Music, Evernote.
                    if(generalItemTypes.GetIsType(GlobalsAkin.Pdf))
                    {
                        IsContentSearchable = true;
                    }
                    if (generalItemTypes.GetIsType(GlobalsAkin.Word))
                    {
                        IsWord = true;
                        IsContentSearchable = true;
                    }
                    else
                    if (generalItemTypes.GetIsType(GlobalsAkin.Excel))
                    {
                        IsExcel = true;
                        IsContentSearchable = true;
                    }
                    else
                    if (generalItemTypes.GetIsType(GlobalsAkin.PowerPoint))
                    {
                        IsPowerPoint = true;
                        IsContentSearchable = true;
                    }
                    else
                    if (generalItemTypes.GetIsType(GlobalsAkin.Image))
                    {
                        // Image, Video, Music and Evernote write their backing fields directly
                        // instead of calling the property setters. Unlike the Word, Excel and
                        // PowerPoint branches, they neither set IsItem nor add a bit, so any bit
                        // for them comes only from the looked-up specification.
                        isImage = true;
                    }
                    else
                    if (generalItemTypes.GetIsType(GlobalsAkin.Video))
                    {
                        isVideo = true;
                    }
                    else
                    if (generalItemTypes.GetIsType(GlobalsAkin.Music))
                    {
                        isMusic = true;
                    }
                    else
                    if (generalItemTypes.GetIsType(GlobalsAkin.Evernote))
                    {
                        isEvernote = true;
                        IsContentSearchable = true;
                    }
                }
            }
        }
        private bool isScannedFile;
        [DataMember]
        public bool IsScannedFile
        {
            get
            {
                return isScannedFile;
            }

            set
            {
                // A scanned file is always an item. Setting this false does not clear IsItem.
                isScannedFile = value;
                if (isScannedFile)
                {
                    IsItem = true;
                }
            }
        }
        [DataMember]
        public bool IsScannedDir { get; set; }

        string objPreview = string.Empty;
        [DataMember]
        public string ObjPreview
        {
            get { return objPreview; }
            set
            {
                // Null is stored as an empty string, so ObjPreview set through this setter is
                // never null.
                if (value == null)
                {
                    objPreview = string.Empty;
                }
                else
                {
                    objPreview = value;
                }
            }
        }

        [DataMember]
        public override string KeyWords
        {
            get { return keyWords; }
            set
            {
                keyWords = value;
            }
        }
        /// <summary>
        /// New objects start with values of 0 and multipliers of 1. These are data members, so
        /// received values replace the defaults.
        /// </summary>
        double numericValue1 = 0;
        [DataMember]
        public double NumericValue1
        {
            get
            {
                return numericValue1;
            }

            set
            {
                numericValue1 = value;
            }
        }

        double valueMultiplier1 = 1;
        [DataMember]
        public double ValueMultiplier1
        {
            get
            {
                return valueMultiplier1;
            }

            set
            {
                valueMultiplier1 = value;
            }
        }

        double numericValue2 = 0;
        [DataMember]
        public double NumericValue2
        {
            get
            {
                return numericValue2;
            }

            set
            {
                numericValue2 = value;
            }
        }
        double valueMultiplier2 = 1;
        [DataMember]
        public double ValueMultiplier2
        {
            get
            {
                return valueMultiplier2;
            }

            set
            {
                valueMultiplier2 = value;
            }
        }
        /// <summary>
        /// All children of this object ordered by this position
        /// </summary>
        [DataMember]
        public bool UseCustomChildOrdering { get; set; }
        /// <summary>
        /// Top down Child Order Position
        /// </summary>
        [DataMember]
        public int CustomOrderPosition { get; set; }

        bool isTopic = false;
        [DataMember]
        public override bool IsTopic
        {
            get
            {
                return isTopic;
            }
            set
            {
                // A topic that is not an item loses the Item bit and gains TopicOnly. A topic that
                // is already an item gains the Topic bit alongside Item. Setting false changes no
                // bits. Because the result depends on isItem, the constructor sets IsItem before
                // InfoObjectType, and in data contract order IsItem is read before IsTopic.
                isTopic = value;
                InitializeItemTypes();
                if(isTopic && !isItem)
                {
                    generalItemTypes.UnSetType(GlobalsAkin.Item);
                    generalItemTypes.SetType(GlobalsAkin.TopicOnly);
                    
                }else
                if(isTopic)
                {
                    generalItemTypes.SetType(GlobalsAkin.Topic);
                }
            }
        }

        bool isItem = false;
        [DataMember]
        public override bool IsItem
        {
            get
            {
                return isItem;
            }

            set
            {
                // Setting true removes TopicOnly and adds Item, so a topic-only object that
                // becomes an item loses TopicOnly. Setting false leaves every bit unchanged.
                isItem = value;
                InitializeItemTypes();
                if(isItem)
                {
                    generalItemTypes.UnSetType(GlobalsAkin.TopicOnly);
                    generalItemTypes.SetType(GlobalsAkin.Item);
                }
            }
        }
        [DataMember]
        public bool IsProject { get; set; }
        bool isPerson = false;
        [DataMember]
        public bool IsPerson
        {
            get
            {
                return isPerson;
            }

            set
            {
                // Same pattern as the later kind flags: turning the flag on adds its bit and
                // cascades into IsItem. Turning it off clears only the field and leaves both the
                // bit and IsItem set.
                isPerson = value;
                if (isPerson)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Person);
                    IsItem = true;
                }
            }
        }
        bool isOrganization = false;
        [DataMember]
        public bool IsOrganization
        {
            get
            {
                return isOrganization;
            }

            set
            {
                isOrganization = value;
                if(isOrganization)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Organization);
                    IsItem = true;
                }
            }
        }
        /// <summary>
        /// IsLocation, IsAddress, IsPhoneNumber and IsEmailAddress are plain flags that add no bit.
        /// InfoObjectType sets IsItem for them separately.
        /// </summary>
        [DataMember]
        public bool IsLocation { get; set; }
        [DataMember]
        public bool IsAddress { get; set; }
        [DataMember]
        public bool IsPhoneNumber { get; set; }

        string toDoNote = string.Empty;
        [DataMember]
        public string ToDoNote
        {
            get { return toDoNote; }
            set { toDoNote = value; }
        }
        [DataMember]
        public DateTime? CompletedDate { get; set; }
        [DataMember]
        public double ToDoTimeRequiredHours { get; set; }

        [DataMember]
        public DateTime? ToDoDeadline { get; set; }
        [DataMember]
        public int ToDoPriority { get; set; }
        [DataMember]
        public int ToDoPriorityGrouped { get; set; }

        [DataMember]
        public bool IsIssueBug { get; set; }
        [DataMember]
        public bool IsResearch { get; set; }
        [DataMember]
        public bool IsTeam { get; set; }

        [DataMember]
        public bool IsStakeholder { get; set; }

        [DataMember]
        public bool IsAgreement { get; set; }

        [DataMember]
        public bool IsCustomer { get; set; }

        [DataMember]
        public bool IsProduct { get; set; }

        bool isNote = false;
        [DataMember]
        public bool IsNote
        {
            get
            {
                return isNote;
            }

            set
            {
                isNote = value;
                if (isNote)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Note);
                    IsItem = true;
                }
            }
        }
        bool isEvent;
        [DataMember]
        public override bool IsEvent
        {
            get
            {
                return isEvent;
            }
            set
            {
                isEvent = value;
                if(isEvent)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Event);
                    IsItem = true;
                }
            }
        }
        bool isEmail = false;
        [DataMember]
        public override bool IsEmail
        {
            get
            {
                return isEmail;
            }

            set
            {
                isEmail = value;
                if (isEmail)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Email);
                    IsItem = true;
                }
            }
        }

        [DataMember]
        public bool IsEmailAddress
        {
            get; set;
        }

        bool isImage = false;
        [DataMember]
        public bool IsImage
        {
            get
            {
                return isImage;
            }

            set
            {
                isImage = value;
                if (isImage)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Image);
                    IsItem = true;
                }
            }
        }
        bool isVideo = false;
        [DataMember]
        public bool IsVideo
        {
            get
            {
                return isVideo;
            }

            set
            {
                isVideo = value;
                if (isVideo)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Video);
                    IsItem = true;
                }
            }
        }
        bool isOneNote = false;
        [DataMember]
        public bool IsOneNote
        {
            get
            {
                return isOneNote;
            }

            set
            {
                isOneNote = value;
                if (isOneNote)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.OneNote);
                    IsItem = true;
                }
            }
        }
        bool isEvernote = false;
        [DataMember]
        public bool IsEvernote
        {
            get
            {
                return isEvernote;
            }

            set
            {
                isEvernote = value;
                if(isEvernote)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Evernote);
                    IsItem = true;
                }
            }
        }


        bool isMusic = false;
        [DataMember]
        public bool IsMusic
        {
            get
            {
                return isMusic;
            }

            set
            {
                isMusic = value;
                if (isMusic)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Music);
                    IsItem = true;
                }
            }
        }

        bool isWebSite = false;
        [DataMember]
        public bool IsWebSite
        {
            get
            {
                return isWebSite;
            }

            set
            {
                isWebSite = value;
                if (isWebSite)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Website);
                    IsItem = true;
                }
            }
        }
        string webUrl = string.Empty;
        [DataMember]
        public string WebUrl
        {
            get
            {
                return webUrl;
            }

            set
            {
                webUrl = value;
                // Only a non-empty URL marks the object as a website and an item. Null or empty is
                // stored without clearing either flag.
                if (!string.IsNullOrEmpty(value))
                {
                    IsWebSite = true;
                    IsItem = true;
                }
            }
        }

        bool isWord = false;
        [DataMember]
        public bool IsWord
        {
            get
            {
                return isWord;
            }

            set
            {
                isWord = value;
                if (isWord)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Word);
                    IsItem = true;
                }
            }
        }
        bool isExcel = false;
        [DataMember]
        public bool IsExcel
        {
            get
            {
                return isExcel;
            }

            set
            {
                isExcel = value;
                if (isExcel)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.Excel);
                    IsItem = true;
                }
            }
        }
        bool isPowerPoint = false;
        [DataMember]
        public bool IsPowerPoint
        {
            get
            {
                return isPowerPoint;
            }

            set
            {
                isPowerPoint = value;
                if (isPowerPoint)
                {
                    InitializeItemTypes();
                    generalItemTypes.SetType(GlobalsAkin.PowerPoint);
                    IsItem = true;
                }
            }
        }

        bool isToDo = false;
        bool isTask = false;

        string outlookEntryId = string.Empty;
        #endregion

        #region RelationsProperty
        [DataMember]
        public uint LinkedContextRelationId { get; set; }
        [DataMember]
        public bool IsFirstRelation { get; set; }
        [DataMember]
        public bool IsLinkedRelation { get; set; }
        [DataMember]
        public uint ParentContextRelationId { get; set; }
        #endregion
        /// <summary>
        /// Every kind setter calls this before touching generalItemTypes. When the data contract
        /// serializer builds an instance, no constructor or field initializer runs, so the field
        /// can still be null while members are being read.
        /// </summary>
        private void InitializeItemTypes()
        {
            if (generalItemTypes == null)
            {
                generalItemTypes = new DorneRix.Ralvotro.CommonTypes.InformationTypesSpecification(GlobalsAkin.InfoTypesMap);

            }
        }
        /// <summary>
        /// Returns a collection(List(Of Relation)) containing all relations for the infoObject
        /// NOTE the collection corresponds exactly with the infoObject.Relations collection if the
        /// hasDeserializedRelations property is set to False(i.e this infoObject was created
        /// by the information dispatcher)
        /// </summary>
        /// <remarks></remarks>
        [DataMember]
        public ICollection<Relation> Relations { get; set; }

        /// <summary>
        /// The order of steps matters: the type specification is reset, IsItem is set for item
        /// kinds, then the text fields, lists and ContextPath are assigned, and only then does
        /// InfoObjectType run its cascade.
        /// </summary>
        public InfoObjectRalvotro(uint setInfoObjectId, string setName, string setDescription, string setKeyWords, string setContextPath, InfoObjectTypes setInfoObjectType) : base(setInfoObjectId)
        {
            generalItemTypes = new DorneRix.Ralvotro.CommonTypes.InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
            // Topic is the only value left out of this list. A topic therefore reaches IsTopic
            // with isItem false and gets TopicOnly instead of Item.
            if (setInfoObjectType == InfoObjectTypes.Item || setInfoObjectType == InfoObjectTypes.Email || setInfoObjectType == InfoObjectTypes.EmailAddress || setInfoObjectType == InfoObjectTypes.Event || setInfoObjectType == InfoObjectTypes.Location || setInfoObjectType == InfoObjectTypes.Note || setInfoObjectType == InfoObjectTypes.Organization || setInfoObjectType == InfoObjectTypes.Person || setInfoObjectType == InfoObjectTypes.PhoneNumber || setInfoObjectType == InfoObjectTypes.Task)
            {
                IsItem = true;
            }

            CurrentValue = setName;
            if (setDescription != null)
            {
                Description = setDescription;
            }
            // A null keyword string is written to the field as an empty string. Any other value
            // goes through the KeyWords setter.
            if (setKeyWords == null)
            {
                keyWords = string.Empty;
            }
            else
            {
                KeyWords = setKeyWords;
            }
            Relations = new List<Relation>();
            ContextPath = setContextPath;
            // Assigned after IsItem so that IsTopic sees the final item state. This may turn on
            // further flags and replace TopicDirectoryPaths.
            InfoObjectType = setInfoObjectType;
            // A context path equal to the name marks a root topic; for example, name "Home" with
            // context path "Home".
            if (setContextPath == setName)
            {
                IsRootTopic = true;
            }
            // Both lists start empty so that ContextIsParentContext and
            // InversionContextPathsContainContext can iterate them right away.
            // RefreshParentContexts fills ParentsContexts from Relations.
            ParentsContexts = new List<string>(); //Not SURE ABOUT THIS BUT SEEMS LOGICAL-Parents contexts will be populated later..
            InversionContextPaths = new List<string>();

            // Two separate reads of the clock, so ModifiedDateTime can be slightly later than
            // CreateDateTime.
            CreateDateTime = System.DateTime.Now;
            ModifiedDateTime = System.DateTime.Now;
        }
        /// <summary>
        /// String representation of  the infoobject which returns it's textvalue
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public override string ToString()
        {
            return name;
        }


        /// <summary>
        /// Adds a UNIQUE relation(A relation with a unique Target 
        /// and Source compared against existing Relations)
        /// to our list of relations foe the infoobject
        /// Returns True if the relation was added
        /// or false if this relation is a duplicate of an existing relation
        /// 
        /// </summary>
        /// <param name="uniqueRelation"></param>
        public bool AddUniqueRelation(Relation uniqueRelation)
        {
            bool returnFlag = false;
            bool foundRelation = false;
            // Relations must be non-null and every relation must have a non-null Source and
            // Target. Duplicates are matched only on the source and target InfoObjectId values, so
            // A to B and B to A count as different relations.
            foreach (Relation relationInfo in Relations)
            {
                if (relationInfo.Source.InfoObjectId == uniqueRelation.Source.InfoObjectId && relationInfo.Target.InfoObjectId == uniqueRelation.Target.InfoObjectId)
                {
                    //DUPLICATE - DON'T ADD
                    foundRelation = true;
                    break;
                }
            }

            if (!foundRelation)
            {
                Relations.Add(uniqueRelation);
                returnFlag = true;
            }
            return returnFlag;
        }

        /// <summary>
        /// Checks any context value in our inversionPaths for the passed in contextPath value
        /// and returns if it exists.  Used to prevent infinite loops during our depth first traversal
        /// search.
        /// </summary>
        /// <param name="contextPath"></param>
        public bool InversionContextPathsContainContext(string contextPath)
        {
            // The test is a prefix match on backslash-separated segments. "A\B" matches the
            // inversion path "A\B\C" but not "A\C" or "A". Both contextPath and
            // InversionContextPaths must be non-null, and an empty list returns false.
            string[] testContext = contextPath.Split('\\');
            foreach (string invPath in InversionContextPaths)
            {
                bool contextFound = true;
                string[] invParts = invPath.Split('\\');
                // A test path with more segments than the inversion path cannot be its prefix, so
                // the segment loop is skipped.
                if (testContext.Length > invParts.Length)
                {
                    contextFound = false;
                }
                else
                {
                    for (int i = 0; i < testContext.Length; i++)
                    {
                        if (testContext[i] != invParts[i])
                        {
                            contextFound = false;
                        }
                    }
                }
                if (contextFound)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks our topic parent contexts against the passed in parameter and returns
        /// true if one of the parent contexts equals the passed in parameter.
        /// 
        /// </summary>
        /// <param name="context"></param>
        public bool ContextIsParentContext(string context)
        {
            foreach (string parentContext in ParentsContexts)
            {
                // Exact, case-sensitive string equality; a parent context is not matched by any of
                // its own ancestors.
                if (context == parentContext)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs through our relation list(if it is populated) and retrieves our ParentsContexts
        /// property values
        /// </summary>
        public void RefreshParentContexts()
        {
            // ParentsContexts is replaced with a newly built list rather than appended to.
            GetParentsContexts();
        }


        /// <summary>
        /// Runs through our relations property looking for a the source=existing topic matching our infoObjectID property
        /// If multiple relations, it gets multiple parent contexts, which is allowed, since like magpie we inherently 
        /// support multiple parent contexts(since we designed Magpie to be a reversed timeline representation of our existence)
        /// </summary>
        private void GetParentsContexts()
        {
            // The capacity of 5 is only an initial size; the list grows as needed.
            System.Collections.Generic.List<string> tmpParentsContexts = new System.Collections.Generic.List<string>(5);
            foreach (Relation relationInfo in Relations)
            {
                if (relationInfo.Source != null && relationInfo.Target != null)
                {
                    // Only relations whose source is this object contribute, and relations with a
                    // null end are skipped. Each one adds the parent of the relation's
                    // ContextPath, and duplicate parents are kept.
                    if (relationInfo.Source.InfoObjectId == InfoObjectId)
                    {
                        tmpParentsContexts.Add(ParseParentContextFromTopicContext(relationInfo.ContextPath));
                    }
                }
            }
            ParentsContexts = tmpParentsContexts;
        }

        /// <summary>
        /// Parses a passed in topic contextpath into it's parent context by removing the last
        /// item in the path(everything after and including the last "\" )
        /// </summary>
        /// <param name="topicContext"></param>
        private string ParseParentContextFromTopicContext(string topicContext)
        {
            // The last segment is dropped. "Home\Work\Proj" gives "Home\Work", a single segment
            // "Home" gives an empty string, and "Home\Work\" gives "Home\Work". topicContext must
            // not be null.
            StringBuilder returnStr = new StringBuilder(topicContext.Length); //response string
            string[] pathParts = topicContext.Split(new char[] { '\\' });
            int i = 0;
            foreach (string pathPart in pathParts)
            {
                i = i + 1;
                // i counts segments from 1, so the last segment (i equal to the length) is never
                // appended.
                if (i < pathParts.Length)
                {
                    if (i > 1) //PREFIX \\ if not first item
                    {
                        returnStr.Append("\\");
                    }
                    returnStr.Append(pathPart);
                }
            }
            return returnStr.ToString();
        }
    }

    /// <summary>
    /// Item subclass. Its KnownType list lets the specific item kinds travel wherever an Item is
    /// declared.
    /// </summary>
    [KnownType(typeof(EmailItemAkin))]
    [KnownType(typeof(LocationItem))]
    [KnownType(typeof(PhoneNumberItem))]
    [KnownType(typeof(EmailAddressItem))]
    [KnownType(typeof(PersonItem))]
    [KnownType(typeof(OrganizationItem))]
    [KnownType(typeof(TaskItem))]
    [KnownType(typeof(NoteItem))]
    [KnownType(typeof(EventItem))]
    [DataContract(IsReference = true)]
    public class Item : InfoObjectRalvotro
    {
        bool hasAttachements;
        [DataMember]
        public bool HasAttachements
        {
            get { return hasAttachements; }
            set { hasAttachements = value; }
        }
        /// <summary>
        /// New items start with a status code of 1 and a type code of -1. Both are serialized as
        /// given.
        /// </summary>
        int statusWithinContextCode = 1;
        [DataMember]
        public int StatusWithinContextCode
        {
            get { return statusWithinContextCode; }
            set { statusWithinContextCode = value; }
        }
        int typeWithinContextCode = -1;
        [DataMember]
        public int TypeWithinContextCode
        {
            get { return typeWithinContextCode; }
            set { typeWithinContextCode = value; }
        }
        bool isSummaryItem;
        [DataMember]
        public bool IsSummaryItem
        {
            get
            {
                return isSummaryItem;
            }

            set
            {
                isSummaryItem = value;
            }
        }
        /// <summary>
        /// Items are always built with a null context path, so ContextPath is null. IsRootTopic is
        /// set only when the name is also null.
        /// </summary>
        public Item(uint setInfoObjectId, string setName, string setDescription, string setKeyWords, InfoObjectTypes setInfoObjectType) : base(setInfoObjectId, setName, setDescription, setKeyWords, null, setInfoObjectType)
        {
        }
    }

    [DataContract(IsReference = true)]
    public class EventItem : Item
    {
        public EventItem(uint setInfoObjectId, string setName, string setDescription, string setKeyWords, string setOutlookEntryId) : base(setInfoObjectId, setName, setDescription, setKeyWords, InfoObjectTypes.Event)
        {
            // The base constructor has already set IsEvent through InfoObjectType.Event. The
            // Outlook entry id is stored as given, including null.
            IsEvent = true;
            OutlookEntryId = setOutlookEntryId;
        }
    }
}
