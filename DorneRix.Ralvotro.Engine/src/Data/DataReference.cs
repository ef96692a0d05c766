using System;
using System.Collections.Generic;
using System.Linq;
using DorneRix.Ralvotro.WCFSharedContracts;
using Ctm = DorneRix.Ralvotro.CommonTypes.FileOperationsCommon;
using Gda = DorneRix.Ralvotro.WCFSharedContracts.GlobalsAkin;
using Csa = DorneRix.Ralvotro.CommonAnalytics.StringTransformation;
using Cob = DorneRix.Ralvotro.WCFSharedContracts.ObjectCloning;

namespace DorneRix.Ralvotro.Engine.Data
{
    /// <summary>
    /// DataReference is a structured data format mainly used to store data in memory and in a local sqlite database.
    /// DataReferences can be  of type Topic in which case IsTopic is equal to true or DataReferences can be of type
    /// Item, in which case the IsItem is true and IsTopic is false
    /// </summary>
    public class DataReference
    {
        /// <summary>
        /// When an object is deleted, or in the process of being deleted, this variable will be set to true. 
        /// This is done sometimes to prevent retrieveing an object from the database when it is not truly needed.
        /// In general, a deleted object, relation or DataReference  removed immediately from memory and not kept around anymore.
        /// Generally this is preferred. If an object is flagged as deleted it is normally on its way out.
        /// </summary>
        public bool IsDeleted { get { return this.isDeleted; } set { this.isDeleted = value; } }

        public bool RelationsArePopulated { get { return this.relationsArePopulated; } set { this.relationsArePopulated = value; } }

        /// <summary>
        /// A DataReference is built as soon as a topic or item is generated.Because Topics and Items get indexed, and when they do and if the filepath, or web url indicates that there is indexed content,
        /// this property will be set to true
        /// </summary>
        public bool HasIndexedContent
        {
            get
            {
                return this.hasIndexedContent;
            }

            set
            {
                this.hasIndexedContent = value;

                if (relations != null && relations.Count > 0)
                {
                    int relCount = relations.Count;
                    // Works on a snapshot taken under the shared lock, so other threads can add or
                    // remove relations while the loop runs. The loop stops at the snapshot's own
                    // count, so rels[i] always stays inside the snapshot.
                    List<Relation> rels = this.GetRelationsAsListCopy();

                    for (int i = 0; i < rels.Count; i++)
                    {
                        Relation rel = rels[i];

                        // A self-relation has both ends equal to this id, so both branches can run
                        // for the same relation. The relation ends are updated in place so that
                        // topics and items built from them report the current indexing state.
                        if (rel.Source.InfoObjectId == this.infoObjectId)
                        {
                            rel.Source.HasIndexedContent = this.hasIndexedContent;
                            // This copies the current modifiedDateTime and does not change it. A
                            // caller that wants the relations to carry a new timestamp must set
                            // ModifiedDateTime before HasIndexedContent.
                            rel.Source.ModifiedDateTime = this.modifiedDateTime;
                        }

                        if (rel.Target.InfoObjectId == this.infoObjectId)
                        {
                            rel.Target.HasIndexedContent = this.hasIndexedContent;
                            rel.Target.ModifiedDateTime = this.modifiedDateTime;
                        }
                    }
                }
            }
        }


        public bool HasAttachements { get { return this.hasAttachements; } set { this.hasAttachements = value; } }

        /// <summary>
        /// If a Topic has the IsTopicOnly property set to true, then the Topic will not be a file, note, event or any type of item.
        /// A File, Note and Event are items that will also have the IsTopic set to false. IsTopicOnly topicsa also are not e-mail and e-mail addresses.
        /// </summary>
        public bool IsTopicOnly { get { return this.isTopicOnly; } set { this.isTopicOnly = value; } }

        public bool IsEvent { get { return this.isEvent; } set { this.isEvent = value; } }

        Nullable<DateTime> createDateTime = null;
        public Nullable<DateTime> CreateDateTime { get { return this.createDateTime; } set { this.createDateTime = value; } }

        Nullable<DateTime> modifiedDateTime = null;
        public Nullable<DateTime> ModifiedDateTime { get { return this.modifiedDateTime; } set { this.modifiedDateTime = value; } }

        public ICollection<KeyValuePair<string, string>> PersonProperties { get { return this.personProperties; } set { this.personProperties = value; } }
        public ICollection<KeyValuePair<string, string>> OrganizationProperties { get { return this.organizationProperties; } set { this.organizationProperties = value; } }
        public ICollection<KeyValuePair<string, string>> LocationProperties { get { return this.locationProperties; } set { this.locationProperties = value; } }
        public ICollection<KeyValuePair<string, string>> EmailAddressProperties { get { return this.emailAddressProperties; } set { this.emailAddressProperties = value; } }
        public ICollection<KeyValuePair<string, string>> PhoneNumberProperties { get { return this.phoneNumberProperties; } set { this.phoneNumberProperties = value; } }


        /// <summary>
        /// If the DataReference is type IsAddress then the value of this property will be true
        /// </summary>
        public bool IsAddress { get { return this.isAddress; } set { this.isAddress = value; } }

        /// <summary>
        /// If the DataReference is type IsPhoneNumber then the value of this property will be true
        /// </summary>
        public bool IsPhoneNumber { get { return this.isPhoneNumber; } set { this.isPhoneNumber = value; if(isPhoneNumber){phoneNumberProperties = new List<KeyValuePair<string, string>>();} } }

        string outlookEntryId = string.Empty;
        public string OutlookEntryId { get { return this.outlookEntryId; } set { this.outlookEntryId = value; } }

        public bool HasInversions { get { return this.hasInversions; } set { this.hasInversions = value; } }

        public bool IsRootItem { get { return this.isRootItem; } set { this.isRootItem = value; } }

        public bool IsRootTopic { get { return this.isRootTopic; } set { this.isRootTopic = value; } }

        public uint InfoObjectId { get { return this.infoObjectId; } set { this.infoObjectId = value; } }

        public ICollection<Relation> Relations { get { return this.relations; } set { this.relations = value; } }


        public ICollection<DeserializedRelation> DeserializedAsSourceRelations { get { return this.deserializedAsSourceRelations; } set { this.deserializedAsSourceRelations = value; } }

        /// <summary>
        /// Name is the primary human readable string of the DataReference.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // Relations are only renamed when an old name exists and the new value differs. On
                // the first assignment from null or empty, or on an unchanged name, the relation
                // ends keep whatever CurrentValue they already had.
                if (!string.IsNullOrEmpty(this.name) && value != this.name)
                {
                    List<Relation> rels = this.GetRelationsAsListCopy();

                    if (rels != null)
                    {
                        // This loop takes a second, separate snapshot instead of using rels.
                        // GetRelationsAsListCopy never returns null, so the null check above
                        // always passes.
                        foreach (Relation rel in this.GetRelationsAsListCopy())
                        {
                            if (rel.Source.InfoObjectId == this.infoObjectId)
                            {
                                rel.Source.CurrentValue = value;

                            }

                            if (rel.Target.InfoObjectId == this.infoObjectId)
                            {
                                rel.Target.CurrentValue = value;
                            }
                        }
                    }
                }
                // The field is set after the relation ends are updated, so the comparison above
                // still sees the old name.
                this.name = value;
            }
        }

        /// <summary>
        /// Description is an optional description of the DataReference. It is not uesd when generating a topic, info object, item or results.
        /// </summary>
        public string Description { get { return this.description; } set { this.description = value; } }
  
        /// <summary>
        /// The FilePath will be empty unless the DataReference is a file.
        /// </summary>
        public string FilePath { get { return this.filePath; } set { this.filePath = value; } }

        /// <summary>
        /// The file extension will be blank unless the DataReference is a file.
        /// </summary>
        public string FileExtension { get { return this.fileExtension; } set { this.fileExtension = value; } }

        /// <summary>
        /// In order to past the scan filter all files must have a SCANNED FILE relation to their parent SCAN topic. When this is set to true, the DataReference
        /// is a file that has a scan file relation.
        /// </summary>
        public bool IsScannedFile { get { return this.isScannedFile; } set { this.isScannedFile = value; } }

        /// <summary>
        /// In order to past the scan filter all files, must have a SCANNED FILE relation to their parent SCAN topic, and their parent SCAN topic must have a SCANNED DIR
        /// relation to a topic. The topic is normally an umbrella topic that is a super topic of all dir scans. When this property is set to true, the DataReference is a topic
        /// that represents a dir and has a scanned dir relation.
        /// </summary>
        public bool IsScannedDir { get { return this.isScannedDir; } set { this.isScannedDir = value; } }

        public string ObjPreview { get { return this.objPreview; } set { this.objPreview = value; } }

        /// <summary>
        /// String of keywords associated with the DataReference. This property is not yet used and installed in the app; the plan is for users to associate keyword strings
        /// with their objects so that users can later search by those keywords.
        /// </summary>
        public string KeyWords { get { return this.keyWords; } set { this.keyWords = value; } }

        /// <summary>
        /// To the engine, all DataReference are both Topics and Items; when the result is returned to the GUI it must be defined either as a topic or an item.
        /// Topices are repositories that hold information. See Item.
        /// </summary>
        public bool IsTopic { get { return this.isTopic; } set { this.isTopic = value; } }

        /// <summary>
        /// To the engine, all DataReference are both Topics and Items; when the result is returned to the GUI it must be defined either as a topic (a repository that holds information, see above),
        /// or and Item. Items are result of a topic. In the case of GUI, the Item will normally be files and folders, but there are also all the file types discussed above that follow: 
        /// email, event, note, AKIN Task, digital image, digital movie, digital music, microsoft office document (eg. word, excel, PowerPoint, OneNote), adobe pdf, web site, phone number
        /// place, organization, event, person and email address.
        /// </summary>
        public bool IsItem { get { return this.isItem; } set { this.isItem = value; } }

        /// <summary>
        /// If the DataReference is type IsPerson then the value of this property will be true
        /// </summary>
        public bool IsPerson { get { return this.isPerson; } set { this.isPerson = value; if (isPerson) { personProperties = new List<KeyValuePair<string, string>>(); } } }

        /// <summary>
        /// If the DataReference is type IsOrganization then the value of this property will be true
        /// </summary>
        public bool IsOrganization { get { return this.isOrganization; } set { this.isOrganization = value; if (isOrganization) { organizationProperties = new List<KeyValuePair<string, string>>(); } } }

        /// <summary>
        /// If the DataReference is type IsLocation then the value of this property will be true. Location are free form addresses; there may not necessarily be
        /// mail delivered to location addresses. They also can itemize location down to floor and building.
        /// </summary>
        public bool IsLocation { get { return this.isLocation; } set { this.isLocation = value; if (isLocation) { locationProperties = new List<KeyValuePair<string, string>>(); } } }

        public bool IsNote { get { return this.isNote; } set { this.isNote = value; } }

        public bool IsEmail { get { return this.isEmail; } set { this.isEmail = value; } }

        /// <summary>
        /// If the DataReference is type IsEmailAddress then the value of this property will be true
        /// </summary>
        public bool IsEmailAddress
        {
            get
            {
                return this.isEmailAddress;
            }

            set
            {
                this.isEmailAddress = value;
                if (isEmailAddress)
                {
                    emailAddressProperties = new List<KeyValuePair<string, string>>();
                }
            }
        }

        public bool IsImage { get { return this.isImage; } set { this.isImage = value; } }

        public bool IsVideo { get { return this.isVideo; } set { this.isVideo = value; } }

        public bool IsMusic { get { return this.isMusic; } set { this.isMusic = value; } }

        public bool IsWebSite { get { return this.isWebSite; } set { this.isWebSite = value; } }

        string webUrl = string.Empty;
        public string WebUrl { get { return this.webUrl; } set { this.webUrl = value; } }

        public bool IsWord { get { return this.isWord; } set { this.isWord = value; } }

        public bool IsExcel { get { return this.isExcel; } set { this.isExcel = value; } }

        public bool IsPowerPoint { get { return this.isPowerPoint; } set { this.isPowerPoint = value; } }

        public bool IsOneNote { get { return this.isOneNote; } set { this.isOneNote = value; } }

        public bool IsEvernote { get { return this.isEvernote; } set { this.isEvernote = value; } }

        public bool IsTask { get { return this.isTask; } set { this.isTask = value; } }

        /// <summary>
        /// DataReference constructor.
        /// </summary>
        /// <param name="setInfoObjectId"></param>
        /// <param name="setName"></param>
        /// <param name="setDescription"></param>
        /// <param name="setKeyWords"></param>
        /// <param name="setIsRootTopic"></param>
        /// <param name="setHasInversions"></param>
        /// <param name="setIsTopicOnly"></param>
        public DataReference(uint setInfoObjectId, string setName, string setDescription,
            string setKeyWords, bool setIsRootTopic, bool setHasInversions, bool setIsTopicOnly)
        {
            this.infoObjectId = setInfoObjectId;
            this.name = setName;
            this.description = setDescription;
            this.keyWords = setKeyWords;
            this.isRootTopic = setIsRootTopic;
            this.hasInversions = setHasInversions;

            if (setIsTopicOnly == true)
            {
                this.isItem = false;
                this.isTopicOnly = true;

                this.filePath = null;
                this.fileExtension = null;
            }
        }

        public void AddRelation(Relation rel)
        {
            // lockObj is static, so every DataReference instance shares one lock. Any relation
            // change on any instance blocks all the others.
            Object thisLock = lockObj;
            lock (thisLock)
            {
                // Relations are created lazily. A DataReference with no relations keeps relations
                // null until the first add.
                if (this.relations == null)
                {
                    this.relations = new List<Relation>();
                }
                this.relations.Add(rel);
            }
        }

        /// <summary>
        /// Index 0 places the relation at the head of the list. The first-relation search in
        /// AsTopic and AsItem scans in list order, so a relation inserted at the head is the one
        /// found first. The cast assumes relations is a List&lt;Relation&gt;. The Relations setter
        /// accepts any ICollection, so a caller that assigns another collection type makes this
        /// method throw InvalidCastException.
        /// </summary>
        public void InsertRelation(int index, Relation rel)
        {
            Object thisLock = lockObj;
            lock (thisLock)
            {
                if (this.relations == null)
                {
                    this.relations = new List<Relation>();
                }
                ((List<Relation>)this.relations).Insert(index, rel);
            }
        }

        /// <summary>
        /// Clients of the DataReference class could attempt to add the same relation or a relation which is identical to the new relation differing only by the fact that has a 
        /// different isoverwritten value or relationID  or a different parentrelationid or anything like that if not for this function.
        /// When adding unique relations to a DataReference class use this function to add relations to be sure that you actually are adding a unique relation thats not already in the DataReference
        /// class relations list.
        /// </summary>
        /// <param name="uniqueRelation"></param>
        public AddUniqueRelationResult AddUniqueRelation(Relation uniqueRelation)
        {
            // A duplicate is a relation with the same source id, target id and
            // ParentContextRelationId. Relation id, overwrite state and other fields are ignored.
            // On a duplicate, the result carries the existing id and nothing is added. A result
            // whose RelationId is left at its default value means the new relation was added.
            AddUniqueRelationResult result = new AddUniqueRelationResult();
            
            Relation firstRelation = null;
            
            
            DeserializedRelation firstDeserializedRelation = null;


            if (this.relations != null)
            {
                // The scan runs over a snapshot and records the first relation flagged
                // IsFirstRelation along the way. A duplicate match returns at once, which can
                // happen before a later first relation has been recorded.
                foreach (Relation rel in GetRelationsAsListCopy())
                {
                    if (firstRelation == null)
                    {
                        if (rel.IsFirstRelation == true)
                        {
                            firstRelation = rel;
                        }
                    }
                    if (rel.Source.InfoObjectId == uniqueRelation.Source.InfoObjectId && rel.Target.InfoObjectId == uniqueRelation.Target.InfoObjectId && rel.ParentContextRelationId == uniqueRelation.ParentContextRelationId)
                    {
                        result.RelationId = rel.RelationId;
                        return result;
                    }
                }
            }


            // Relations loaded in deserialized form are checked next, so a relation that exists
            // only in that form is not added a second time as a live Relation.
            // IsDeserializedRelation tells the caller that the returned id refers to a
            // deserialized relation.
            if (deserializedAsSourceRelations != null)
            {
                foreach (DeserializedRelation rel in deserializedAsSourceRelations.ToList())
                {
                    if (firstDeserializedRelation == null)
                    {
                        if (rel.IsFirstRelation == true)
                        {
                            firstDeserializedRelation = rel;
                        }
                    }
                    if (rel.SourceId == uniqueRelation.Source.InfoObjectId && rel.TargetId == uniqueRelation.Target.InfoObjectId && rel.ParentContextRelationId == uniqueRelation.ParentContextRelationId)
                    {
                        result.RelationId = rel.Id;
                        result.IsDeserializedRelation = true;
                        return result;
                    }
                }
            }


            // This also checks the shared dictionary of deserialized relations, looked up by this
            // object's infoObjectId. That catches duplicates that were never attached to this
            // instance.
            if (DataManager.Instance.RelationsByParentContextIdDeserializedDict != null)
            {
                ICollection<DeserializedRelation> desRels = null;
                if (DataManager.Instance.RelationsByParentContextIdDeserializedDict.TryGetValue(this.infoObjectId, out desRels))
                {
                    if (desRels != null && desRels.Count > 0)
                    {
                        foreach (DeserializedRelation rel in desRels.ToList())
                        {
                            if (rel.SourceId == uniqueRelation.Source.InfoObjectId && rel.TargetId == uniqueRelation.Target.InfoObjectId && rel.ParentContextRelationId == uniqueRelation.ParentContextRelationId)
                            {
                                result.RelationId = rel.Id;
                                result.IsDeserializedRelation = true;
                                return result;
                            }
                        }
                    }
                }
            }
            
            if (relations == null)
            {
                // A capacity of 2 suits the common case of one or two relations. The null check
                // is repeated under the lock, so only one thread creates the list.
                lock (lockObj)
                {
                    if (relations == null)
                    {
                        relations = new List<Relation>(2);
                    }
                }
            }

            bool useInsert = false;
            
            // Moving the first relation to the head only happens for a self-relation (source
            // equals target) flagged IsFirstRelation, and only when the list already holds at
            // least one relation. Example: with 3 relations where the 2nd is the current first
            // relation, that relation loses its flag and the new self-relation is inserted at
            // index 0. With no relations, the relation is simply appended.
            if (relations.Count > 0 && uniqueRelation.IsFirstRelation && uniqueRelation.Source.InfoObjectId == uniqueRelation.Target.InfoObjectId)
            {
                if (firstRelation != null)
                {
                    // The old first relation is unflagged so that only one relation carries
                    // IsFirstRelation. The change is made on the shared Relation object, not on a
                    // copy.
                    firstRelation.IsFirstRelation = false;
                    useInsert = true;
                }

                if (firstDeserializedRelation != null)
                {
                    firstDeserializedRelation.IsFirstRelation = false;
                    useInsert = true;
                }
            }

            if (useInsert == true)
            {
                this.InsertRelation(0, uniqueRelation);
            }
            else
            {
                this.AddRelation(uniqueRelation);
            }

           

            // The context path is stored in upper case so lookups in this set ignore case. This
            // assumes the new relation's ContextPath is not null; a null path would throw here
            // after the relation has already been added.
            if (DataManager.Instance.ContextPathsWithPopulatedRelations != null)
            {
                DataManager.Instance.ContextPathsWithPopulatedRelations.Add(uniqueRelation.ContextPath.ToUpperInvariant());
            }

            return result;
        }

        /// <summary>
        /// Always returns a new list, empty when there are no relations, so callers can loop
        /// without null checks or holding the lock.
        /// </summary>
        public List<Relation> GetRelationsAsListCopy()
        {
            lock (lockObj)
            {
                if (this.relations == null)
                {
                    return new List<Relation>();
                }
                return this.relations.ToList();
            }
        }

        public void RemoveRelation(Relation rel)
        {
            Object thisLock = lockObj;
            lock (thisLock)
            {
                // Assumes relations has been created. Calling this before any relation was added
                // throws NullReferenceException.
                this.relations.Remove (rel);
            }
        }

        public InfoObjectRalvotro AsTopic(uint contextRelationId, bool getTargetOfRelation, bool tryPopulateRelations, bool isUserRequestingData)
        {

            InfoObjectRalvotro topic = null;

            // Requests made by the user raise a shared counter, and background requests wait until
            // that counter drops. Every exit from AsTopic must lower the counter again for user
            // requests, so an early return needs its own decrement, and an exception thrown from
            // the search below lowers it in the catch at the end.
            if (isUserRequestingData == true)
            {
                DataManager.Instance.IncrementUserDataRequests();
            }
            else
            {
                DataManager.Instance.WaitWhileUsersGetData();
            }

            try
            {
              
          
            // A DataReference that is not a topic falls through with topic left null. That case is
            // only traced, and the method returns null.
            if(this.IsTopic)
            {
                topic = new InfoObjectRalvotro(this.infoObjectId, this.name, this.Description, this.KeyWords, string.Empty, InfoObjectTypes.Topic);

                  if (this.RelationsArePopulated)
                  {
                      topic.RelationsArePopulated = true;
                  }

                    // A contextRelationId of 0 means no context was given. For a root topic, its
                    // self-relation supplies the context. Otherwise the first relation is used,
                    // with several fallbacks.
                    if (contextRelationId == 0)
                    {
                        if (this.hasInversions)
                        {
                            topic.HasInversions = true;
                        }

                        if (this.isRootTopic)
                        {
                            topic.IsRootTopic = true;
                            // A root topic's context path is just its own name.
                            topic.ContextPath = this.name;

                            if (this.RelationsArePopulated == false)
                            {
                                if (tryPopulateRelations == true)
                                {
                                    // Relations are loaded only when the caller asks for it and
                                    // they are not loaded yet. Loading changes this.relations, so
                                    // the snapshots below are taken after this call.
                                    DataManager.Instance.PopulateRelationsForDataReferenceOrObject(this, this.infoObjectId, this.name, true, contextRelationId, false, isUserRequestingData);
                                }
                            }

                            if (this.relations != null)
                            {
                                foreach (Relation rel in this.GetRelationsAsListCopy())
                                {
                                    // The root topic's own context comes from its self-relation,
                                    // the one whose source and target are both this object. The
                                    // first such relation wins.
                                    if (rel.Source.InfoObjectId == this.infoObjectId && rel.Source.InfoObjectId == rel.Target.InfoObjectId)
                                    {
                                        topic.ContextRelationId = rel.RelationId;
                                        topic.Relations.Add(Cob.CopyRelation(rel));
                                        topic.IsBuiltInObject = rel.Source.IsBuiltInObject;
                                        topic.UseCustomChildOrdering = rel.Source.UseCustomChildOrdering;


                                        topic.IsToDo = rel.Source.IsToDo;
                                        topic.ToDoDeadline = rel.Source.ToDoDeadline;
                                        topic.ToDoNote = rel.Source.ToDoNote;
                                        topic.ToDoPriority = rel.Source.ToDoPriority;
                                        topic.ToDoTimeRequiredHours = rel.Source.ToDoTimeRequiredHours;

                                        topic.TopicDirectoryPaths = rel.Source.TopicDirectoryPaths;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (this.relations != null && this.relations.Count == 1 || tryPopulateRelations == true && this.deserializedAsSourceRelations != null && this.deserializedAsSourceRelations.Count == 1)
                        {
                            if (this.RelationsArePopulated == false)
                            {
                                if (tryPopulateRelations == true)
                                {
                                    DataManager.Instance.PopulateRelationsForDataReferenceOrObject(this, this.infoObjectId, null, true, contextRelationId, false, isUserRequestingData);
                                }
                            }
                            
                            // In the deserialized-only case the list can still be empty after
                            // population; then, or when the single relation does not involve this
                            // id, the placeholder topic from above is kept.
                            List<Relation> rels = this.GetRelationsAsListCopy();
                            if (rels.Count > 0 && rels[0].Source.InfoObjectId == this.infoObjectId)
                            {
                                topic = Cob.CopyTopic(rels[0].Source);
                            }
                            else if (rels.Count > 0 && rels[0].Target.InfoObjectId == this.infoObjectId)
                            {
                                topic = Cob.CopyTopic(rels[0].Target);
                            }

                            // Copies made from a relation end may carry no relations of their own.
                            // The relation they came from is attached so the topic always has at
                            // least one.
                            if (topic.Relations.Count() == 0 && rels.Count > 0)
                            {
                                topic.Relations.Add(rels[0]);
                            }

                            if (this.RelationsArePopulated)
                            {
                                topic.RelationsArePopulated = true;
                            }
                        }
                        else
                        {
                            bool foundFirstRelation = false;
                            Relation firstRel = null;
                            if (this.RelationsArePopulated == false)
                            {
                                if (tryPopulateRelations == true)
                                {
                                    DataManager.Instance.PopulateRelationsForDataReferenceOrObject(this, this.infoObjectId, null, true, contextRelationId, false, isUserRequestingData);
                                }
                            }


                            if (this.relations != null)
                            {
                                foreach (Relation rel in this.GetRelationsAsListCopy())
                                {
                                    // Preferred choice: the outgoing relation, from this object,
                                    // that is flagged as first.
                                    if (rel.IsFirstRelation && rel.Source.InfoObjectId == this.infoObjectId)
                                    {
                                        foundFirstRelation = true;
                                        topic = Cob.CopyTopic(rel.Source);

                                        if (topic.Relations.Count() == 0)
                                        {
                                            topic.Relations.Add(rel);
                                        }

                                        if (this.RelationsArePopulated == false)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            topic.RelationsArePopulated = true;
                                            break;
                                        }
                                    }
                                    
                                    // The earliest outgoing relation is kept as a fallback in case
                                    // no relation is flagged first.
                                    if (rel.Source.InfoObjectId == this.infoObjectId && firstRel == null)
                                    {
                                        firstRel = rel;
                                    }
                                }
                            }

                            if (foundFirstRelation == false && firstRel != null)
                            {
                                // The fallback is only promoted here when there are no
                                // deserialized relations, because one of those may hold the real
                                // first flag. Promoting it sets IsFirstRelation on the shared
                                // relation, so later calls find it directly.
                                if (this.deserializedAsSourceRelations == null || this.deserializedAsSourceRelations.Count == 0)
                                {
                                    foundFirstRelation = true;
                                    firstRel.IsFirstRelation = true;
                                    topic = Cob.CopyTopic(firstRel.Source);
                                    if (topic.Relations.Count() == 0)
                                    {
                                        topic.Relations.Add(firstRel);
                                    }

                                    if (this.RelationsArePopulated == true)
                                    {
                                        topic.RelationsArePopulated = true;
                                    }
                                }
                            }

                            if (foundFirstRelation == false && this.deserializedAsSourceRelations != null && this.deserializedAsSourceRelations.Count > 0)
                            {
                                foreach (DeserializedRelation rel in this.deserializedAsSourceRelations.ToList())
                                {
                                    // A deserialized first relation only supplies a context path,
                                    // set on the placeholder topic built above, as there is no
                                    // live relation side to copy.
                                    if (rel.IsFirstRelation)
                                    {
                                        topic.ContextPath = rel.ContextPath;
                                        foundFirstRelation = true;
                                        break;
                                    }
                                }

                                if (foundFirstRelation == false && firstRel != null)
                                {
                                    foundFirstRelation = true;
                                    firstRel.IsFirstRelation = true;
                                    topic = Cob.CopyTopic(firstRel.Source);
                                    if (topic.Relations.Count() == 0)
                                    {
                                        topic.Relations.Add(firstRel);
                                    }

                                    if (this.RelationsArePopulated == true)
                                    {
                                        topic.RelationsArePopulated = true;
                                    }
                                }
                            }
                            else if (foundFirstRelation == false)
                            {
                                topic = null;
                            }


                            // When there is no outgoing relation at all, the first relation in the
                            // list supplies the side that is this entry, and is flagged first
                            // when that side is its Source.
                            if (topic == null)
                            {
                                if (this.relations != null && this.relations.Count > 0)
                                {
                                    List<Relation> rels = this.GetRelationsAsListCopy();
                                    if (rels[0].Source.InfoObjectId == this.infoObjectId)
                                    {
                                        rels[0].IsFirstRelation = true;
                                        topic = Cob.CopyTopic(rels[0].Source);
                                    }
                                    else
                                    {
                                        topic = Cob.CopyTopic(rels[0].Target);
                                    }
                                    if (topic.Relations.Count() == 0)
                                    {
                                        topic.Relations.Add(rels[0]);
                                    }

                                    if (this.RelationsArePopulated == true)
                                    {
                                        topic.RelationsArePopulated = true;
                                    }
                                }
                            }

                            // As a last resort a bare topic is built from this object's own
                            // fields, with no relations, so the method returns a value instead of
                            // null.
                            if (topic == null)
                            {
                                topic = new InfoObjectRalvotro(this.infoObjectId, this.name, this.Description, this.KeyWords, string.Empty, InfoObjectTypes.Topic);
                                if (this.RelationsArePopulated == true)
                                {
                                    topic.RelationsArePopulated = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (this.RelationsArePopulated == false)
                        {
                            if (tryPopulateRelations == true)
                            {
                                DataManager.Instance.PopulateRelationsForDataReferenceOrObject(this, this.infoObjectId, null, false, contextRelationId, false, isUserRequestingData);
                            }
                        }

                        List<Relation> rels = null;
                        if (this.relations != null)
                        {
                            rels = this.GetRelationsAsListCopy();

                            // With a specific context, the relation whose id equals that context
                            // is the one used. This branch returns early, after its own decrement
                            // of the user request counter.
                            foreach (Relation rel in rels)
                            {
                                if (rel.RelationId == contextRelationId)
                                {
                                    if (getTargetOfRelation == true)
                                    {
                                        // When the target is requested, the target end must be
                                        // this object. Anything else means the context id points
                                        // to a relation that does not end here, and the code
                                        // throws.
                                        if (rel.Target.InfoObjectId == this.infoObjectId)
                                        {
                                            topic = Cob.CopyTopic(rel.Target);
                                            if (this.RelationsArePopulated)
                                            {
                                                topic.RelationsArePopulated = true;
                                            }
                                        }
                                        else
                                        {
                                            throw new Exception("The Topic being generated from the target of the relation does not have the same InfoObjectId as this DataReference!");
                                        }

                                    }
                                    else
                                    {
                                        topic = Cob.CopyTopic(rel.Source);
                                        if (topic.Relations.Count() == 0)
                                        {
                                            topic.Relations.Add(rel);
                                        }

                                        if (this.RelationsArePopulated == true)
                                        {
                                            topic.RelationsArePopulated = true;
                                        }
                                    }

                                    if (topic.Relations == null || topic.Relations.Count() == 0)
                                    {
                                        topic.Relations.Add(Cob.CopyRelation(rel));
                                    }

                                    if (this.RelationsArePopulated)
                                    {
                                        topic.RelationsArePopulated = true;
                                    }

                                    if (isUserRequestingData == true)
                                    {
                                        DataManager.Instance.DecramentUserDataRequests();
                                    }

                                    return topic;
                                }
                            }
                        }


                        // This branch repairs relations when the context id matched none of them.
                        // When relations are already loaded and no data load is running, it finds
                        // a child relation whose parent context is that id and removes the last
                        // name from its context path, which gives the context path of this topic.
                        // The relation at that path supplies the topic, and the stray child
                        // relations are removed from this object.
                        if (this.RelationsArePopulated == true)
                        {
                            if (rels != null && relations != null && rels.Count > 0)
                            {
                                // topic is still the placeholder built above, which carries no
                                // relations, so the repair runs.
                                if (topic.Relations == null || topic.Relations.Count == 0)
                                {
                                    if (DataManager.Instance.LoadingData == false)
                                    {
                                        string outgoingRelContextPath = null;

                                        foreach (Relation rel in rels)
                                        {
                                            if (rel.ParentContextRelationId == contextRelationId)
                                            {
                                                outgoingRelContextPath = Csa.RemoveLastNameFromContextOrFilePath(rel.ContextPath);
                                                break;
                                            }
                                        }

                                        if (string.IsNullOrEmpty(outgoingRelContextPath) == false)
                                        {
                                            Relation firstRelOfOutgoingRelContentPath = null;
                                            foreach (Relation rel in rels)
                                            {
                                                if (rel.ContextPath == outgoingRelContextPath)
                                                {
                                                    firstRelOfOutgoingRelContentPath = rel;
                                                    topic = Cob.CopyTopic(rel.Source);
                                                    if (this.RelationsArePopulated == false)
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        topic.RelationsArePopulated = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (topic.Relations == null || topic.Relations.Count == 0)
                                            {
                                                if (topic.Relations == null)
                                                {
                                                    topic.Relations = new List<Relation>();
                                                }

                                                topic.Relations.Add(firstRelOfOutgoingRelContentPath);
                                   
                                            }

                                            // Iterates over the snapshot rels, so removing from
                                            // the live list while looping is allowed.
                                            foreach (Relation rel in rels)
                                            {
                                                if (rel.ParentContextRelationId == contextRelationId)
                                                {
                                                    this.RemoveRelation(rel);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Ctm.TraceException(new Exception("Could not fix corrupted DataReference relation is .AsTopic method"), "DataReference.AsTopic", null, true, Gda.ProductVersion);
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // A topic with no context of its own takes the context id that was asked for
                    // and uses its name as its context path.
                    if (topic.ContextRelationId == 0 && string.IsNullOrEmpty(topic.ContextPath))
                    {
                        topic.ContextRelationId = contextRelationId;
                        topic.ContextPath = topic.CurrentValue;

                    }

                    // These flags and dates always come from this DataReference, overriding
                    // whatever the copied relation end carried.
                    topic.IsRootTopic = this.isRootTopic;
                    topic.IsRootItem = this.isRootItem;
                    topic.HasInversions = this.hasInversions;
                    topic.FilePath = this.filePath;
                    topic.IsScannedDir = this.IsScannedDir;
                    topic.ModifiedDateTime = this.ModifiedDateTime;
                    topic.CreateDateTime = this.CreateDateTime;

                    if (this.RelationsArePopulated)
                    {
                        topic.RelationsArePopulated = true;
                    }
            }

            if (topic == null)
            {
                Ctm.TraceException(new Exception("Data Reference could not generate Topic correctly. Topic should not be null."), "DataReference.AsTopic", null, false, Gda.ProductVersion);
            }
            else
            {
                if (this.RelationsArePopulated)
                {
                    topic.RelationsArePopulated = true;
                }

                // Signals that more relations exist in deserialized form, which the client can ask
                // to load.
                if (this.deserializedAsSourceRelations != null && this.deserializedAsSourceRelations.Count > 0)
                {
                    topic.HasDeserializedRelations = true;
                }
            }

            if (isUserRequestingData == true)
            {
                DataManager.Instance.DecramentUserDataRequests();
            }

            return topic;            
            }
            catch
            {
                if (isUserRequestingData == true)
                {
                    DataManager.Instance.DecramentUserDataRequests();
                }
                throw;
            }
        }


        /// <summary>
        /// Builds an Item for this reference, or returns null when it is not an item. Unlike
        /// AsTopic, it never populates relations and does not touch the user request counter. The
        /// two context ids pick the relation used, and when none fits, a lightweight item is built
        /// from this object's fields.
        /// </summary>
        public Item AsItem(uint contextRelationId, uint parentContextRelationId, bool getTargetOfRelation)
        {
            Item item = null;

            if (this.isItem)
            {
                List<Relation> rels = null;
                if (this.relations != null)
                {
                    rels = this.GetRelationsAsListCopy();
                }

                if (parentContextRelationId > 0 || contextRelationId > 0)
                {
                    // With no live relations, the item comes only from this object's fields.
                    if (this.relations == null || this.relations.Count == 0)
                    {
                        item = this.GetLightWeightItem(contextRelationId, parentContextRelationId);

                        if (this.RelationsArePopulated)
                        {
                            item.RelationsArePopulated = true;
                        }
                    }
                    else if (this.relations.Count == 1 && (contextRelationId == rels[0].RelationId || parentContextRelationId == rels[0].ParentContextRelationId))
                    {
                        // The cast assumes the chosen relation end is an Item. If it is only a
                        // topic object, the cast throws InvalidCastException.
                        item = Cob.CopyItem((Item)(getTargetOfRelation ? rels[0].Target : rels[0].Source));
                        if (this.RelationsArePopulated)
                        {
                            item.RelationsArePopulated = true;
                        }
                    }
                    else if (contextRelationId > 0 && parentContextRelationId == 0)
                    {
                        if (this.relations != null)
                        {
                            foreach (Relation rel in rels)
                            {
                                if (rel.RelationId == contextRelationId)
                                {
                                    if (getTargetOfRelation == true)
                                    {
                                        if (rel.Target.InfoObjectId == this.infoObjectId)
                                        {
                                            item = Cob.CopyItem((Item)rel.Target);
                                            if (this.RelationsArePopulated)
                                            {
                                                item.RelationsArePopulated = true;
                                            }
                                        }
                                        else
                                        {
                                            throw new Exception("The Item being generated from the target of the relation does not have the same InfoObjectId as this DataReference!");
                                        }
                                    }
                                    else
                                    {
                                        item = Cob.CopyItem((Item)rel.Source);
                                        if (item.Relations.Count() == 0)
                                        {
                                            item.Relations.Add(rel);
                                        }

                                        if (this.RelationsArePopulated)
                                        {
                                            item.RelationsArePopulated = true;
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                        if (item == null)
                        {

                            item = this.GetLightWeightItem(contextRelationId, parentContextRelationId);

                            if (this.RelationsArePopulated)
                            {
                                item.RelationsArePopulated = true;
                            }
                        }

                    }
                    else
                    {
                        // A parent context was given: the first relation under that parent is
                        // used.
                        if (this.relations != null)
                        {
                            foreach (Relation rel in rels)
                            {
                                if (rel.ParentContextRelationId == parentContextRelationId)
                                {
                                    if (getTargetOfRelation == true)
                                    {
                                        if (rel.Target.InfoObjectId == this.infoObjectId)
                                        {
                                            item = Cob.CopyItem((Item)rel.Target);
                                            if (this.RelationsArePopulated)
                                            {
                                                item.RelationsArePopulated = true;
                                            }
                                        }
                                        else
                                        {
                                            throw new Exception("The Item being generated from the target of the relation does not have the same InfoObjectId as this DataReference!");
                                        }
                                    }
                                    else
                                    {
                                        item = Cob.CopyItem((Item)rel.Source);
                                        if (item.Relations.Count() == 0)
                                        {
                                            item.Relations.Add(rel);
                                        }

                                        if (this.RelationsArePopulated)
                                        {
                                            item.RelationsArePopulated = true;
                                        }
                                    }

                                    break;
                                }
                            }
                        }

                        if (item == null)
                        {
                            item = this.GetLightWeightItem(contextRelationId, parentContextRelationId);
                            if (this.RelationsArePopulated)
                            {
                                item.RelationsArePopulated = true;
                            }
                        }
                    }
                }
                else
                {
                    bool found = false;

                    if (this.relations != null)
                    {
                        foreach (Relation rel in rels)
                        {
                            // When exactly one relation exists, it is promoted to first relation
                            // on the shared object, so it is always picked.
                            if (rel.IsFirstRelation == false && this.relations.Count == 1)
                            {
                                rel.IsFirstRelation = true;
                            }

                            if (rel.IsFirstRelation == true)
                            {
                                item = Cob.CopyItem((Item)rel.Source);
                                if (item.Relations.Count() == 0)
                                {
                                    item.Relations.Add(rel);
                                }
                                if (this.RelationsArePopulated)
                                {
                                    item.RelationsArePopulated = true;
                                }

                                found = true;
                                break;
                            }
                        }
                    }

                    if (found == false && this.deserializedAsSourceRelations != null && deserializedAsSourceRelations.Count > 0)
                    {
                        foreach (DeserializedRelation rel in deserializedAsSourceRelations.ToList())
                        {
                            // With no first flag set, a sole deserialized relation counts as
                            // first. There is no break, so when several are flagged the last one
                            // wins. Each match builds a new lightweight item.
                            if (rel.IsFirstRelation || this.deserializedAsSourceRelations.Count == 1)
                            {
                                rel.IsFirstRelation = true;
                                
                                item = GetLightWeightItem(contextRelationId, parentContextRelationId);
                                item.IsFirstRelation = true;
                                item.ContextPath = rel.ContextPath;
                                found = true;
                            }
                        }
                    }


                    // The lightweight item also replaces any result when both relation lists are
                    // empty. The error trace below is only reached for a non-item caller, since
                    // this path always assigns an item.
                    if (found == false || ((this.relations == null || this.relations.Count == 0) && (this.deserializedAsSourceRelations == null || this.deserializedAsSourceRelations.Count == 0)))
                    {
                        item = this.GetLightWeightItem(contextRelationId, parentContextRelationId);
                        if (this.RelationsArePopulated)
                        {
                            item.RelationsArePopulated = true;
                        }
                    }
                }

                if(item == null)
                {
                    Ctm.TraceException(new Exception("Data Reference could not generate Topic correctly. Topic should not be null."), "DataReference.AsItem", null, false, Gda.ProductVersion);
                }
                else
                {
                    item.IsRootTopic = this.isRootTopic;
                    item.IsRootItem = this.isRootItem;
                    item.HasInversions = this.hasInversions;
                    item.IsTask = this.IsTask;
                    item.CreateDateTime = this.createDateTime;
                    item.ModifiedDateTime = this.modifiedDateTime;
                    item.HasIndexedContent = hasIndexedContent;
                }
            }

            if (item != null)
            {
                if (this.RelationsArePopulated)
                {
                    item.RelationsArePopulated = true;
                }

                if (this.deserializedAsSourceRelations != null && this.deserializedAsSourceRelations.Count > 0)
                {
                    item.HasDeserializedRelations = true;
                }
            }

            return item;
        }

        /// <summary>
        /// Builds an item from this object's own fields, with no relation. The first matching type
        /// flag picks the subclass, in this order: e-mail, e-mail address, person, organization,
        /// location, phone number, then a plain Item. Example: a reference with both IsPerson and
        /// IsLocation set becomes a PersonItem.
        /// </summary>
        Item GetLightWeightItem(uint contextRelationId, uint parentContextRelationId)
        {
            Item item = null;

            if (this.IsEmail)
            {
                item = new EmailItemAkin(this.InfoObjectId, this.Name, this.Description, this.KeyWords, this.outlookEntryId);
            }
            else if(this.IsEmailAddress)
            {
                EmailAddressItem emailAddressItem = GetEmailAddressLightWeightItemFromDataReference();
                item = emailAddressItem;
            }
            else if (this.IsPerson)
            {
                PersonItem personItem = GetPersonLightWeightItemFromDataReference();
                item = personItem;
            }
            else if (this.IsOrganization)
            {
                OrganizationItem orgItem = GetOrgLightWeightItemFromDataReference();
                item = orgItem;
            }
            else if (this.IsLocation)
            {
                LocationItem locItem = GetLocationLightWeightItemFromDataReference();
                item = locItem;
            }
            else if (this.IsPhoneNumber)
            {
                PhoneNumberItem phoneNumItem = GetPhoneNumberLightWeightItemFromDataReference();
                item = phoneNumItem;
            }
            else
            {
                item = new Item(this.InfoObjectId, this.Name, this.Description, this.KeyWords, InfoObjectTypes.Item);
                item.ContextRelationId = contextRelationId;
            }

            // These assignments cover every subclass, so the common flags are the same whatever
            // type was chosen.
            item.IsRootItem = this.isRootItem;
            item.ContextRelationId = contextRelationId;
            item.ParentContextRelationId = parentContextRelationId;
            item.FilePath = this.filePath;
            item.FileExtension = this.fileExtension;
            item.IsScannedDir = this.isScannedDir;
            item.IsScannedFile = this.isScannedFile;
            item.HasInversions = this.hasInversions;
            item.IsRootTopic = this.isRootTopic;
            item.IsTopic = this.isTopic;
            item.HasAttachements = this.hasAttachements;
            item.IsNote = this.isNote;
            item.IsTask = this.isTask;
            item.IsEvent = this.isEvent;
            item.IsMusic = this.IsMusic;
            item.IsVideo = this.IsVideo;
            item.IsImage = this.IsImage;
            item.IsWebSite = this.IsWebSite;
            item.WebUrl = this.webUrl;
            item.ObjPreview = this.objPreview;
            item.OutlookEntryId = this.outlookEntryId;
            item.IsWord = this.isWord;
            item.IsExcel = this.isExcel;
            item.IsPowerPoint = this.isPowerPoint;
            item.IsOneNote = this.IsOneNote;
            item.IsEvernote = this.IsEvernote;
            item.CreateDateTime = this.createDateTime;
            item.ModifiedDateTime = this.modifiedDateTime;
            
            return item;
        }

        LocationItem GetLocationLightWeightItemFromDataReference()
        {
            LocationItem locationItem = new LocationItem(this.InfoObjectId, this.Name, this.Description, this.KeyWords);

            // Assumes locationProperties is set, which happens when IsLocation is set to true.
            // Unknown keys are ignored. The Convert calls throw FormatException on values that do
            // not parse, for example "abc" for LocationId. Convert.ToInt64(null) returns 0.
            foreach (KeyValuePair<string, string> property in locationProperties.ToList())
            {
                switch(property.Key)
                {
                    case 	"LocationId": locationItem.LocationId = Convert.ToInt64(property.Value); break;
                    case 	"CountryCode": locationItem.CountryCode = property.Value; break;
                    case 	"AddressLine1": locationItem.AddressLine1 = property.Value; break;
                    case 	"AddressLine2": locationItem.AddressLine2 = property.Value; break;
                    case 	"AddressLine3": locationItem.AddressLine3 = property.Value; break;
                    case 	"AptSuite": locationItem.AptSuite = property.Value; break;
                    case 	"POBox": locationItem.POBox = property.Value; break;
                    case 	"City": locationItem.City = property.Value; break;
                    case 	"StateAbbrev": locationItem.StateAbbrev = property.Value; break;
                    case 	"StateProvFullName": locationItem.StateProvFullName = property.Value; break;
                    case 	"PostalCode": locationItem.PostalCode = property.Value; break;
                    case 	"CountryName": locationItem.CountryName = property.Value; break;
                    case 	"GPSCoordinates": locationItem.GPSCoordinates = property.Value; break;
                    case 	"HouseNum": locationItem.HouseNum = property.Value; break;
                    case 	"StreetName": locationItem.StreetName = property.Value; break;
                    case 	"StreetNameIsNumeric": locationItem.StreetNameIsNumeric = Convert.ToBoolean(property.Value); break;
                    case 	"StreetNameIsNumericString": locationItem.StreetNameIsNumericString = Convert.ToBoolean(property.Value); break;
                    case 	"StreetType": locationItem.StreetType = property.Value; break;
                    case 	"StreetDirection": locationItem.StreetDirection = property.Value; break;
                    case 	"DirectionBeforeAfterStreet": locationItem.DirectionBeforeAfterStreet = Convert.ToBoolean(property.Value); break;
                    case 	"Building": locationItem.Building = property.Value; break;
                    case 	"Floor": locationItem.Floor = property.Value; break;
                    // ParentLocationId is stored as the item's ParentContextRelationId and must
                    // fit in a uint. The caller of GetLightWeightItem later overwrites it with the
                    // parent id it was given.
                    case 	"ParentLocationId": locationItem.ParentContextRelationId = Convert.ToUInt32(property.Value); break;
                    case 	"AltLocationName": locationItem.AltLocationName = property.Value; break;
                }
            }

            return locationItem;
        }

        OrganizationItem GetOrgLightWeightItemFromDataReference()
        {
            OrganizationItem orgItem = new OrganizationItem(this.InfoObjectId, this.Name, this.Description, this.KeyWords);

            // Setting IsOrganization to true creates a new empty list each time, so properties
            // added before the flag was set are lost.
            foreach (KeyValuePair<string, string> property in organizationProperties.ToList())
            {
                switch (property.Key)
                {
                    case "OrgName": orgItem.OrgName = property.Value; break;
                    case "DBAName": orgItem.DbaName = property.Value; break;
                    case "EIN": orgItem.EmployerIdNum = property.Value; break;
                    case "EmployeeCount": orgItem.EmployeeCount = Convert.ToInt32(property.Value); break;
                    case "ComputerCount": orgItem.ComputerCount = Convert.ToInt32(property.Value); break;
                    case "IndustryCode1": orgItem.IndustryCode1 = property.Value; break;
                    case "IndustryCode2": orgItem.IndustryCode2 = property.Value; break;
                    case "IndustryCode3": orgItem.IndustryCode3 = property.Value; break;
                }
            }

            return orgItem;
        }

        PhoneNumberItem GetPhoneNumberLightWeightItemFromDataReference()
        {
            PhoneNumberItem phoneItem = new PhoneNumberItem(this.InfoObjectId, this.Name, this.Description, this.KeyWords);

            foreach (KeyValuePair<string, string> property in this.phoneNumberProperties.ToList())
            {
                switch (property.Key)
                {
                    case "PhoneNumberId": phoneItem.PhoneNumberId = Convert.ToInt64(property.Value); break;
                    case "PhoneNumber": phoneItem.PhoneNumber = property.Value; break;
                    case "CountryCode": phoneItem.CountryCode = property.Value; break;
                    case "AreaCode": phoneItem.AreaCode = property.Value; break;
                    case "LocalNumber": phoneItem.LocalNumber = property.Value; break;
                    case "Extension": phoneItem.Extension = property.Value; break;
                    case "Notes": phoneItem.Notes = property.Value; break;
                }
            }

            return phoneItem;
        }

        EmailAddressItem GetEmailAddressLightWeightItemFromDataReference()
        {
            EmailAddressItem emailAddressItem = new EmailAddressItem(this.InfoObjectId, this.Name, this.Description, this.KeyWords);

            foreach (KeyValuePair<string, string> property in this.emailAddressProperties.ToList())
            {
                switch (property.Key)
                {
                    case "EmailAddressId": emailAddressItem.EmailAddressId = Convert.ToInt64(property.Value); break;
                    case "EmailAddress": emailAddressItem.EmailAddress = property.Value; break;
                    case "LocalPart": emailAddressItem.LocalPart = property.Value; break;
                    case "DomainPart": emailAddressItem.DomainPart = property.Value; break;
                }
            }

            return emailAddressItem;
        }

        PersonItem GetPersonLightWeightItemFromDataReference()
        {
            PersonItem personItem = new PersonItem(this.InfoObjectId, this.Name, this.Description, this.KeyWords);

            // A missing key leaves the default from the PersonItem constructor. When the same key
            // appears more than once, the last value wins.
            foreach (KeyValuePair<string, string> property in this.PersonProperties.ToList())
            {
                switch (property.Key)
                {
                    case "Prefix": personItem.Prefix = property.Value; break;
                    case "FirstName": personItem.FirstName = property.Value; break;
                    case "MiddleName": personItem.MiddleName = property.Value; break;
                    case "LastName": personItem.LastName = property.Value; break;
                    case "Suffix": personItem.Suffix = property.Value; break;
                    case "LastName2": personItem.LastName2 = property.Value; break;
                    case "LastName3": personItem.LastName3 = property.Value; break;
                    case "UniqueId": personItem.UniqueId = property.Value; break;
                }
            }
 
            return personItem;
        }

        /// <summary>
        /// isItem decides the result. Any DataReference that is not an item is built as a topic,
        /// and the item path never populates relations.
        /// </summary>
        public InfoObjectRalvotro AsInfoObject(uint topicContextRelationId, uint itemParentContextRelationId, bool tryPopulateRelations, bool isUserRequestingData)
        {
            InfoObjectRalvotro infoObject = null;

            if (this.isItem)
            {
                infoObject = this.AsItem(topicContextRelationId, itemParentContextRelationId, false);
            }
            else
            {
                infoObject = this.AsTopic(topicContextRelationId, false, tryPopulateRelations, isUserRequestingData);
            }

            return infoObject;
        }

        #region InfoObjectMiembers
        /// <summary>
        /// infoObjectId is the ID tilde "~" location that both the DataReference and InfoObject have.
        /// </summary>
        uint infoObjectId;

        /// <summary>
        /// name is primary human readable string of the DataReference.
        /// </summary>
        string name = string.Empty;

        /// <summary>
        /// Secondary human readable string of the DataReference. It is not uesd when generating a topic, info object, item or results.
        /// </summary>
        string description = string.Empty;

        /// <summary>
        /// String of keywords associated with the DataReference. This property is not yet used and installed in the app; the plan is for users to associate keyword strings
        /// with their objects so that users can later search by those keywords.
        /// </summary>
        string keyWords = string.Empty;

        /// <summary>
        /// To the engine, all DataReference are both Topics and Items; when the result is returned to the GUI it must be defined either as a topic or an item.
        /// Topices are repositories that hold information. See Item.
        /// </summary>
        bool isTopic = true;

        /// <summary>
        /// To the engine, all DataReference are both Topics and Items; when the result is returned to the GUI it must be defined either as a topic (a repository that holds information, see above),
        /// or and Item. Items are result of a topic. In the case of GUI, the Item will normally be files and folders, but there are also all the file types discussed above that follow: 
        /// email, event, note, AKIN Task, digital image, digital movie, digital music, microsoft office document (eg. word, excel, PowerPoint, OneNote), adobe pdf, web site, phone number
        /// place, organization, event, person and email address.
        /// </summary>
        bool isItem;

        /// <summary>
        /// If the DataReference is type IsPerson then the value of this property will be true
        /// </summary>
        bool isPerson;

        /// <summary>
        /// Properties associated with a person used for report generatation, and often used as select criteria for searching.
        /// </summary>
        ICollection<KeyValuePair<string, string>> personProperties;

        /// <summary>
        /// If the DataReference is type IsOrganization then the value of this property will be true
        /// </summary>
        bool isOrganization;

        /// <summary>
        /// Properties associated with a organizattion used for report generatation, and often used as select criteria for searching.
        /// </summary>
        ICollection<KeyValuePair<string, string>> organizationProperties;

        /// <summary>
        /// If the DataReference is type IsLocation then the value of this property will be true
        /// </summary>
        bool isLocation;

        /// <summary>
        /// Properties associated with a location (that can even be an address!) used for report generatation, and often used as select criteria for searching.
        /// </summary>
        ICollection<KeyValuePair<string, string>> locationProperties;
        bool isNote;
        bool isEmail;
        bool isEmailAddress;


        ICollection<KeyValuePair<string, string>> emailAddressProperties;

        /// <summary>
        /// If the DataReference is type IsAddress then the value of this property will be true
        /// </summary>
        bool isAddress;
        bool isPhoneNumber;
        ICollection<KeyValuePair<string, string>> phoneNumberProperties;
        bool hasAttachements;
        bool isImage;
        bool isVideo;
        bool isMusic;
        bool isWebSite;

        /// <summary>
        /// When isDeleted is true the a DataReference has been flaggged as deleted, and is about to be destroyed or has been destroyed.
        /// </summary>
        bool isDeleted;

        /// <summary>
        /// The FilePath will be empty unless the DataReference is a file.
        /// </summary>
        string filePath = string.Empty;

        /// <summary>
        /// The file extension will be blank unless the DataReference is a file.
        /// </summary>
        string fileExtension = string.Empty;
        bool isScannedFile;
        bool isScannedDir;
        bool hasIndexedContent;
        string objPreview = string.Empty;
        bool isWord;
        bool isExcel;
        bool isPowerPoint;
        bool isOneNote;
        bool isEvernote;
        /// <summary>
        /// When a DataReference is type IsTopic them the Topic must have relations in order to be valid. The <see cref="WCFSharedContracts.Relation">Relations</see>
        /// of a topic are the incoming and outgoing relations stored in memory and sometimes returned with the Topic to the client for display in the GUI.
        /// </summary>
        ICollection<Relation> relations;
        bool isRootItem;
        bool isRootTopic;
        bool hasInversions;
        ICollection<DeserializedRelation> deserializedAsSourceRelations;
        #endregion

        #region Other Data Reference Members
        bool isTask;
        bool isTopicOnly;
        bool isEvent;
        bool relationsArePopulated;

        /// <summary>
        /// One static lock is shared by all instances. It guards creating and changing the
        /// relations list and taking snapshots of it, but not the other fields.
        /// </summary>
        public static readonly System.Object lockObj = new System.Object();
        #endregion
    }
}
