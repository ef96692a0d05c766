/*
 * Holds one stored entry: what kind of entry it is, its file and web data, timestamps, keyed
 * property lists for contacts and places, and its relations, both as live Relation objects and as
 * deserialized ones. Setting Name or HasIndexedContent copies the change onto whichever side of
 * each relation is this entry, so copies made later from those sides carry it. AddUniqueRelation
 * looks for the same relation in three places before it adds one, and keeps a single first
 * relation when a relation points from the entry to itself. AsTopic and AsItem pick the relation
 * that fits a context relation id, or the first relation when no id is given, and copy that
 * relation's side. When nothing fits, they build a lightweight object from the entry's own fields,
 * and AsInfoObject picks between the two by isItem.
 */
namespace DorneRix.Ralvotro.Engine.Data
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using DorneRix.Ralvotro.WCFSharedContracts;
	using DorneRix.Ralvotro.CommonTypes;
	using DorneRix.Ralvotro.CommonAnalytics;
	using System.Data.SqlClient;

	/// <summary>
	/// Entry record whose identity is infoObjectId; that id is compared with each relation's Source
	/// and Target to find out which side of a relation is this entry.
	/// </summary>
	public class DataReference
	{
		bool isDeleted = false;
		bool hasIndexedContent = false;
		/// <summary>
		/// relationsArePopulated is copied onto every topic and item this class produces, and while
		/// it is false AsTopic may ask DataManager to fill the relations first.
		/// </summary>
		bool relationsArePopulated = false;

		public bool IsDeleted
		{
			get
			{
				return isDeleted;
			}
			set
			{
				isDeleted = value;
			}
		}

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

		public bool HasIndexedContent
		{
			get { return hasIndexedContent; }
			// Stores the flag, then copies it onto the matching side of every relation, together
			// with this entry's current modifiedDateTime. A caller who wants a new date on the
			// relation sides must set ModifiedDateTime before this property.
			set 
			{
				hasIndexedContent = value;
				if (relations != null && relations.Count > 0)
				{
					int relCount = relations.Count;
					// The loop indexes the copy up to the copy's own count, so a change to relations
					// during the loop does not break the enumeration.
					List<Relation> rels = relations.ToList(); // to avoid collection modified exception, later
					for (int i = 0; i < rels.Count; ++i) 
					{
						Relation relc = rels[i];
						// A relation from this entry to itself matches both checks, and both of
						// its sides are updated.
						if (relc.Source.InfoObjectId == infoObjectId)
						{
							relc.Source.HasIndexedContent = hasIndexedContent;
							relc.Source.ModifiedDateTime = modifiedDateTime;
						}
						if (relc.Target.InfoObjectId == infoObjectId)
						{
							relc.Target.HasIndexedContent = hasIndexedContent;
							relc.Target.ModifiedDateTime = modifiedDateTime;
						}
					}
				}
			}
		}
		

		bool hasAttachements = false;

		public bool HasAttachements
		{
			get { return hasAttachements; }
			set { hasAttachements = value; }
		}

		/// <summary>
		/// Set by the constructor when an entry is created as topic only; read nowhere else in this
		/// class.
		/// </summary>
		bool isTopicOnly = false;

		public bool IsTopicOnly
		{
			get { return isTopicOnly; }
			set { isTopicOnly = value; }
		}

		bool isEvent = false;
		public bool IsEvent
		{
			get { return isEvent; }
			set { isEvent = value; }
		}

		/// <summary>
		/// Both dates start null and are copied as they are onto produced topics and items;
		/// HasIndexedContent also copies modifiedDateTime onto the relation sides.
		/// </summary>
		DateTime? createDateTime = null;
		DateTime? modifiedDateTime = null;

		public DateTime? CreateDateTime
		{
			get { return createDateTime; }
			set { createDateTime = value; }
		}
		public DateTime? ModifiedDateTime
		{
			get { return modifiedDateTime; }
			set { modifiedDateTime = value; }
		}

		/// <summary>
		/// Relations known only in deserialized form, where this entry is the source.
		/// AddUniqueRelation checks them for duplicates, AsTopic and AsItem use them when no live
		/// relation fits, and when the list is not empty the produced object gets
		/// HasDeserializedRelations.
		/// </summary>
		private ICollection<DeserializedRelation> deserializedAsSourceRelations = null;

		public ICollection<DeserializedRelation> DeserializedAsSourceRelations
		{
			get { return deserializedAsSourceRelations; }
			set { deserializedAsSourceRelations = value; }
		}
		

		/// <summary>
		/// Key and value pairs that the GetXLightWeightItem methods read into typed fields. Each
		/// list is created empty when its Is... flag is set to true. The person, organization,
		/// location, e-mail address and phone number builders iterate their list without a null
		/// check, so the flag has to be set before the item is built.
		/// </summary>
		ICollection<KeyValuePair<string, string>> personProperties = null;
		ICollection<KeyValuePair<string, string>> organizationProperties = null;
		ICollection<KeyValuePair<string, string>> locationProperties = null;
		ICollection<KeyValuePair<string, string>> emailAddressProperties = null;
		ICollection<KeyValuePair<string, string>> phoneNumberProperties = null;

		public ICollection<KeyValuePair<string, string>> PersonProperties
		{
			get { return personProperties; }
			set { personProperties = value; }
		}
		public ICollection<KeyValuePair<string, string>> OrganizationProperties
		{
			get { return organizationProperties; }
			set { organizationProperties = value; }
		}

		public ICollection<KeyValuePair<string, string>> LocationProperties
		{
			get { return locationProperties; }
			set { locationProperties = value; }
		}

		public ICollection<KeyValuePair<string, string>> EmailAddressProperties
		{
			get { return emailAddressProperties; }
			set { emailAddressProperties = value; }
		}
		

		public ICollection<KeyValuePair<string, string>> PhoneNumberProperties
		{
			get { return phoneNumberProperties; }
			set { phoneNumberProperties = value; }
		}
		

		bool isAddress = false;

		public bool IsAddress
		{
			get
			{
				return isAddress;
			}
			set
			{
				isAddress = value;
			}
		}

		bool isPhoneNumber = false;

		public bool IsPhoneNumber
		{
			get
			{
				return isPhoneNumber;
			}
			set
			{
				isPhoneNumber = value;
				// Each true assignment puts a new empty list in place, so set IsPhoneNumber before
				// filling PhoneNumberProperties; setting it again afterwards drops the pairs
				// already stored. Setting it to false keeps the list.
				if(isPhoneNumber)
				{
					phoneNumberProperties = new List<KeyValuePair<string, string>>();
				}
			}
		}

		/// <summary>
		/// Passed to the EmailItemAkin constructor and copied onto every lightweight item.
		/// </summary>
		string outlookEntryId = string.Empty;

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
		/// Copied onto every produced topic and item, whatever was stored on the relation side that
		/// was copied.
		/// </summary>
		bool hasInversions = false;

		public bool HasInversions
		{
			get { return hasInversions; }
			set { hasInversions = value; }
		}

		bool isRootItem = false;

		public bool IsRootItem
		{
			get { return isRootItem; }
			set { isRootItem = value; }
		}

		bool isRootTopic = false;
		public bool IsRootTopic
		{
			get { return isRootTopic; }
			set { isRootTopic = value; }
		}

		/// <summary>
		/// Fields that are not parameters keep their initial values, so isTopic stays true and
		/// isItem stays false; an entry becomes an item only through IsItem. A topic-only entry
		/// gets null, not empty, filePath and fileExtension.
		/// </summary>
		public DataReference(uint setInfoObjectId, string setName, string setDescription, string setKeyWords, bool setIsRootTopic, bool setHasInversions, bool setIsTopicOnly)
		{
			infoObjectId = setInfoObjectId;
			name = setName;
			description = setDescription;
			keyWords = setKeyWords;
			isRootTopic = setIsRootTopic;
			hasInversions = setHasInversions;
			if (setIsTopicOnly) 
			{
				isItem = false;
				isTopicOnly = true;
				filePath = null;
				fileExtension = null;
			}
		}

		uint infoObjectId;
		public uint InfoObjectId
		{
			get { return infoObjectId; }
			set { infoObjectId = value; }
		}

		/// <summary>
		/// Null until AddUniqueRelation creates it or a caller assigns it. When AddUniqueRelation
		/// moves the first-relation flag it casts this collection to List&lt;Relation&gt;, so a
		/// collection assigned here has to be a List&lt;Relation&gt; for that path to work.
		/// </summary>
		ICollection<Relation> relations = null;

		public ICollection<Relation> Relations
		{
			get 
			{ 
				return relations; 
			}
			set
            {
                relations = value;
            }
		}

		string name = string.Empty;
		public string Name
		{
			get
			{
				return name;
			}
			// A rename happens only when the old name is not empty and differs from the new one.
			// The first assignment, made from the empty default, changes only the field. On a
			// rename, the CurrentValue of every relation side that is this entry is updated, and
			// both sides are updated for a relation from the entry to itself.
			set
			{
				if (!string.IsNullOrEmpty(name) && value != name && relations != null)
				{
					// The name is being changed!
					// it must be changed everywhere it is!
					foreach (Relation rel in relations.ToList())
					{
						if (rel.Source.InfoObjectId == infoObjectId)
						{
							rel.Source.CurrentValue = value;
						}
						if (rel.Target.InfoObjectId == infoObjectId)
						{
							rel.Target.CurrentValue = value;
						}
					}
				}
				// The name is stored after the relation sides have been updated; nothing else in
				// this setter reads the field.
				name = value;
			}
		}
		
		string description = string.Empty;
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>
		/// Empty by default and null for topic-only entries; copied onto topics and items as it is.
		/// </summary>
		string filePath = string.Empty;
		public string FilePath
		{
			get { return filePath; }
			set { filePath = value; }
		}

		string fileExtension = string.Empty;

		public string FileExtension
		{
			get { return fileExtension; }
			set { fileExtension = value; }
		}

		bool isScannedFile = false;

		public bool IsScannedFile
		{
			get { return isScannedFile; }
			set { isScannedFile = value; }
		}

		bool isScannedDir = false;
		public bool IsScannedDir
		{
			get { return isScannedDir; }
			set { isScannedDir = value; }
		}

		string objPreview = string.Empty;

		public string ObjPreview
		{
			get { return objPreview; }
			set { objPreview = value; }
		}

		/// <summary>
		/// Passed to every topic and item constructor together with name and description.
		/// </summary>
		string keyWords = string.Empty;

		public string KeyWords
		{
			get { return keyWords; }
			set { keyWords = value; }
		}

		/// <summary>
		/// Defaults to true and is never cleared by the constructor, so items are also topics
		/// unless a caller changes it. AsInfoObject checks isItem first, so an item entry never
		/// reaches AsTopic that way.
		/// </summary>
		bool isTopic = true;

		public bool IsTopic
		{
			get { return isTopic; }
			set { isTopic = value; }
		}

		bool isItem = false;

		public bool IsItem
		{
			get { return isItem; }
			set { isItem = value; }
		}

		bool isPerson = false;
		public bool IsPerson
		{
			get { return isPerson; }
			set
			{
				isPerson = value;
				// As with the other contact flags, a true assignment replaces PersonProperties
				// with a new empty list.
				if (isPerson)
				{
					personProperties = new List<KeyValuePair<string, string>>();
				}
			}
		}
        

		bool isOrganization = false;
		public bool IsOrganization
		{
			get
			{
				return isOrganization;
			}
			set
			{
				isOrganization = value;
				if (isOrganization)
				{
					organizationProperties = new List<KeyValuePair<string, string>>();
				}
			}
		}

		bool isLocation = false;
		public bool IsLocation
		{
			get
			{
				return isLocation;
			}
			set
			{
				isLocation = value;
				if (isLocation)
				{
					locationProperties = new List<KeyValuePair<string, string>>();
				}
			}
		}

		bool isNote = false;

		public bool IsNote
		{
			get { return isNote; }
			set { isNote = value; }
		}

		bool isEmail = false;

		public bool IsEmail
		{
			get { return isEmail; }
			set { isEmail = value; }
		}

		bool isEmailAddress = false;
		public bool IsEmailAddress
		{
			get
			{
				return isEmailAddress;
			}
			set
			{
				isEmailAddress = value;
				if (isEmailAddress)
				{
					emailAddressProperties = new List<KeyValuePair<string, string>>();
				}
			}
		}

		bool isImage = false;
		public bool IsImage
		{
			get
			{
				return isImage;
			}
			set
			{
				isImage = value;
			}
		}
		bool isVideo = false;
		public bool IsVideo
		{
			get
			{
				return isVideo;
			}
			set
			{
				isVideo = value;
			}
		}
		bool isMusic = false;
		public bool IsMusic
		{
			get
			{
				return isMusic;
			}
			set
			{
				isMusic = value;
			}
		}

		bool isWebSite = false;

		public bool IsWebSite
		{
			get { return isWebSite; }
			set { isWebSite = value; }
		}

		string webUrl = string.Empty;

		public string WebUrl
		{
			get { return webUrl; }
			set { webUrl = value; }
		}

		bool isWord = false;

		public bool IsWord
		{
			get { return isWord; }
			set { isWord = value; }
		}

		bool isExcel = false;
		public bool IsExcel
		{
			get { return isExcel; }
			set { isExcel = value; }
		}

		bool isPowerPoint = false;
		public bool IsPowerPoint
		{
			get { return isPowerPoint; }
			set { isPowerPoint = value; }
		}

		bool isOneNote = false;

		public bool IsOneNote
		{
			get { return isOneNote; }
			set { isOneNote = value; }
		}

		bool isEvernote = false;

		public bool IsEvernote
		{
			get { return isEvernote; }
			set { isEvernote = value; }
		}

		bool isTask = false;

		public bool IsTask
		{
			get { return isTask; }
			set { isTask = value; }
		}



        /// <summary>
        /// If the DataReference is a relation... this means when its also a topic... something can be added to it
        /// something can be produced
        /// </summary>
        public AddUniqueRelationResult AddUniqueRelation(Relation uniqueRelation)
        {
            // If the relation is already present, retval carries that relation's id. When the
            // relation is new, retval is returned just as it was constructed.
            AddUniqueRelationResult retval = new AddUniqueRelationResult(); // if a relation cant be added... it can be found
            Relation alternateFirstRelation = null; // if the same topic is on both sides of a relation... 
            // one of them needs to be tagged as the first relation
            // if that happens, this relation can be tagged as IsFirstRelation... but whats behind it, when you traverse a relation... would not be updated
            // so this guarentees it gets updated
            DeserializedRelation deSerAlternateFirstRelation = null;

            // Two relations count as the same when their source id, target id and
            // ParentContextRelationId all match. The first live relation that matches ends the
            // call.
            if (relations != null)
            {
                foreach (Relation relc in relations.ToList())
                {
                    // Only the first relation flagged IsFirstRelation that is met before a match
                    // is remembered; once a match is found the method returns and the remembered
                    // value is not used.
                    if (alternateFirstRelation == null)
                    {
                        if (relc.IsFirstRelation)
                        {
                            alternateFirstRelation = relc;
                        }
                    }
                    if (relc.Source.InfoObjectId == uniqueRelation.Source.InfoObjectId
                        && relc.Target.InfoObjectId == uniqueRelation.Target.InfoObjectId
                        && relc.ParentContextRelationId == uniqueRelation.ParentContextRelationId)
                    {
                        retval.RelationId = relc.RelationId;
                        return retval;
                    }
                }
            }

            // if its deserialized the relation may be used in partial topic generations AND complete topic generations, however
            // DataReferences need to be synchronized and account for non-deserialized relations and deserialized relations at all times (as best as possible)

            if (deserializedAsSourceRelations != null && deserializedAsSourceRelations.Count > 0)
            {
                // This loop enumerates the deserialized collection directly, with no snapshot, so
                // the collection must not change while it runs.
                foreach (DeserializedRelation dsr in deserializedAsSourceRelations)
                {
                    if (deSerAlternateFirstRelation == null)
                    {
                        if (dsr.IsFirstRelation)
                        {
                            deSerAlternateFirstRelation = dsr;
                        }
                    }
                    if (dsr.SourceId == uniqueRelation.Source.InfoObjectId
                        && dsr.TargetId == uniqueRelation.Target.InfoObjectId
                        && dsr.ParentContextRelationId == uniqueRelation.ParentContextRelationId)
                    {
                        retval.RelationId = dsr.Id;
                        retval.IsDeserializedRelation = true;
                        return retval;
                    }
                }
            }

            // there is a secondary place where deserialized relations are stored (when parent context relation hierarchies have relations
            // and the DataReferences do not.
            // this is temporary until all data reference relations get deserialized 
            if (DataManager.Instance.RelationsByParentContextIdDeserializedDict != null)
            {
                ICollection<DeserializedRelation> deserRelationsForParentContextIdColl = null;
                // The dictionary is looked up with this entry's infoObjectId as the key, and the
                // same three-part match is applied to what it holds.
                if (DataManager.Instance.RelationsByParentContextIdDeserializedDict.TryGetValue(infoObjectId, out deserRelationsForParentContextIdColl))
                {
                    if (deserRelationsForParentContextIdColl != null && deserRelationsForParentContextIdColl.Count > 0)
                    {
                        foreach (DeserializedRelation dsr in deserRelationsForParentContextIdColl)
                        {
                            if (dsr.SourceId == uniqueRelation.Source.InfoObjectId
                                && dsr.TargetId == uniqueRelation.Target.InfoObjectId
                                && dsr.ParentContextRelationId == uniqueRelation.ParentContextRelationId)
                            {
                                retval.RelationId = dsr.Id;
                                retval.IsDeserializedRelation = true;
                                return retval;
                            }
                        }
                    }
                }
            }

            if (relations == null)
            {
                // Created only after all three duplicate checks have failed, so an entry that only
                // ever finds duplicates keeps relations null.
                relations = new List<Relation>(2);
            }

            bool firstRelationSwitched = false;
            // if nothing with the same relation exists, we must make sure there is only one "first relation" if the source of the new relation equals the target
            if (relations.Count > 0)
            {
                if (uniqueRelation.IsFirstRelation)
                {
                    if (uniqueRelation.Source.InfoObjectId == uniqueRelation.Target.InfoObjectId)
                    {
                        if (alternateFirstRelation != null)
                        {
                            alternateFirstRelation.IsFirstRelation = false;
                            firstRelationSwitched = true;
                        }
                        if (deSerAlternateFirstRelation != null)
                        {
                            deSerAlternateFirstRelation.IsFirstRelation = false;
                            firstRelationSwitched = true;
                        }
                    }
                }
            }

            // When the flag moved, the new relation goes to the front, so loops that take the
            // first flagged relation they meet, such as AsItem's, find it before anything else.
            if (firstRelationSwitched)
            {
                ((List<Relation>)relations).Insert(0, uniqueRelation);
            }
            else
            {
                relations.Add(uniqueRelation);
            }

            if (DataManager.Instance.ContextPathsWithPopulatedRelations != null)
            {
                // The context path of every newly added relation is recorded upper-cased, so paths
                // that differ only in letter case are recorded in one form. The relation's
                // ContextPath must not be null here.
                DataManager.Instance.ContextPathsWithPopulatedRelations.Add(uniqueRelation.ContextPath.ToUpperInvariant());
            }
            return retval;
        }

		/// <summary>
		/// Builds a topic for this entry, either in the context of one relation id or, when the id
		/// is 0, as the entry's default placement. Returns null for entries that are not topics,
		/// and may have DataManager fill the relations first.
		/// </summary>
		public InfoObjectRalvotro AsTopic(uint contextRelationId, bool getTargetOfRelation, bool tryPopulateRelations, bool isUserRequestingData)
		{
			InfoObjectRalvotro topic = null;

			// User requests are counted up here and counted down before each normal return, so
			// background callers in WaitWhileUsersGetData give way to them. Any new return path
			// has to count down as well.
			if (isUserRequestingData)
			{
				DataManager.Instance.IncrementUserDataRequests();
			}
			else
			{
				DataManager.Instance.WaitWhileUsersGetData();
			}

			try
			{
            if (isTopic)
            {
                // Placeholder built from the entry's own fields; most branches below replace it
                // with a copy of a relation side, and some only adjust it.
                topic = new InfoObjectRalvotro(infoObjectId, name, description, keyWords, string.Empty, InfoObjectTypes.Topic);

                if (RelationsArePopulated)
                {
                    topic.RelationsArePopulated = true;
                }

                // An id of 0 means no context was supplied, so the entry's own first or root
                // placement is looked for.
                if (contextRelationId == 0)
                {
                    if (hasInversions)
                    {
                        topic.HasInversions = true;
                    }

                    if (isRootTopic)
                    {
                        topic.IsRootTopic = true;
                        // A root topic's context path is just its name.
                        topic.ContextPath = this.Name;
                        if (!RelationsArePopulated)
                        {
                            if (tryPopulateRelations)
                            {
                                DataManager.Instance.PopulateRelationsForDataReferenceOrObject(this, this.infoObjectId, this.name, true, contextRelationId, false, isUserRequestingData);
                            }
                        }
                        if (this.relations != null)
                        {
                            foreach (Relation relInLoop in relations.ToList())
                            {
                                // A root topic is represented by its relation to itself. The first
                                // such relation supplies the context relation id, a cloned
                                // relation, and the built-in, ordering, to-do and directory
                                // settings, all read from its Source side.
                                if (relInLoop.Source.InfoObjectId == this.infoObjectId && relInLoop.Source.InfoObjectId == relInLoop.Target.InfoObjectId)
                                {
                                    topic.ContextRelationId = relInLoop.RelationId;
                                    topic.Relations.Add(ObjectCloning.CopyRelation(relInLoop));
                                    topic.IsBuiltInObject = relInLoop.Source.IsBuiltInObject;
                                    topic.UseCustomChildOrdering = relInLoop.Source.UseCustomChildOrdering;
                                    topic.IsToDo = relInLoop.Source.IsToDo;
                                    topic.ToDoDeadline = relInLoop.Source.ToDoDeadline;
                                    topic.ToDoNote = relInLoop.Source.ToDoNote;
                                    topic.ToDoPriority = relInLoop.Source.ToDoPriority;
                                    topic.ToDoTimeRequiredHours = relInLoop.Source.ToDoTimeRequiredHours;
									topic.TopicDirectoryPaths = relInLoop.Source.TopicDirectoryPaths;
                                    break;
                                }
                            }
                            // It is noteworthy, that if the relation does not exist it is not a problem... The data was removed
                        }
                    }
                    else
                    {
                        // Exactly one live relation, or exactly one deserialized relation when
                        // population is allowed, is treated as unambiguous, and the topic is
                        // copied from relation 0.
                        if ((relations != null && relations.Count == 1) || (tryPopulateRelations && this.deserializedAsSourceRelations != null && this.deserializedAsSourceRelations.Count == 1))
                        {
                            /// A lot of times only one context path match will be found if found via an external query. however, if the object is also a parent, a context path match may match multiple way:
                            /// this is what later may [and does] occur, an object is a root, and parent and child. Then the root places the relation in this condition when user is requesting the source.
                            // the problem is that the resulting relation
                            /// is perhaps taken out of the context of the root topics children! so nothing is found, since that root is not in context *this branches* topic is! ugg this is a big problem! this means
                            /// the relation the user wants is much more complicated.
                            if (!RelationsArePopulated)
                            {
                                if (tryPopulateRelations)
                                {
                                    DataManager.Instance.PopulateRelationsForDataReferenceOrObject(this, this.infoObjectId, null, true, contextRelationId, false, isUserRequestingData);
                                }
                            }

                            // The side that is this entry is the one copied. If neither side
                            // matches, the placeholder topic from above is kept.
                            if (relations != null && relations.Count > 0 && relations.ToList()[0].Source.InfoObjectId == this.infoObjectId)
                            {
                                // we have a child (this is the child)
                                topic = relations.ToList()[0].Source.CopyTopic();
                            }
                            else if (relations != null && relations.Count > 0 && relations.ToList()[0].Target.InfoObjectId == this.infoObjectId)
                            {
                                // we have a parent (this is the parent)
                                topic = relations.ToList()[0].Target.CopyTopic();
                            }

                            // A copied side that carries no relations gets the chosen relation
                            // attached, so the topic always knows its context.
                            if (topic.Relations.Count == 0 && relations != null && relations.Count > 0)
                            {
                                topic.Relations.Add(relations.ToList()[0]);
                            }
                            if (RelationsArePopulated)
                            {
                                topic.RelationsArePopulated = true;
                            }
                        }
                        else
                        {
                            // relations == 0 or Count > 1
                            bool assigned = false;
                            Relation firstMatchingRelationAsChild = null;
                            if (!RelationsArePopulated)
                            {
                                if (tryPopulateRelations)
                                {
                                    DataManager.Instance.PopulateRelationsForDataReferenceOrObject(this, this.infoObjectId, null, true, contextRelationId, false, isUserRequestingData);
                                }
                            }
                            
                            if (relations != null)
                            {
                                foreach (Relation rel in relations.ToList())
                                {
                                    // Picks the first relation that is flagged first and has this
                                    // entry as its Source. The earliest relation with this entry
                                    // as Source is remembered in case nothing is flagged.
                                    if (rel.IsFirstRelation && rel.Source.InfoObjectId == infoObjectId)
                                    {
                                        assigned = true;
                                        topic = rel.Source.CopyTopic();
                                        if (topic.Relations.Count == 0)
                                        {
                                            topic.Relations.Add(rel);
                                        }
                                        if (RelationsArePopulated)
                                        {
                                            topic.RelationsArePopulated = true;
                                        }
                                        break;
                                    }
                                    else if (rel.Source.InfoObjectId == infoObjectId && firstMatchingRelationAsChild == null)
                                    {
                                        firstMatchingRelationAsChild = rel;
                                    }
                                }
                                if (!assigned && firstMatchingRelationAsChild != null)
                                {
                                    // first matching relation is also last matching relation
                                    // typically this implies it was truely added here, and there was OK.
                                    // when IsFirstRelation is !=True, but this is the only match (is matching relation is last matching as well... both are true<---> XOR )

                                    if (deserializedAsSourceRelations == null || deserializedAsSourceRelations.Count == 0)
                                    {
                                        // if ok relation is only match, but is not tagged IsFirstRelation it needs to be
                                        assigned = true;
                                        firstMatchingRelationAsChild.IsFirstRelation = true;
                                        topic = firstMatchingRelationAsChild.Source.CopyTopic();
                                        if (topic.Relations.Count == 0)
                                        {
                                            topic.Relations.Add(firstMatchingRelationAsChild);
                                        }
                                        if (RelationsArePopulated)
                                        {
                                            topic.RelationsArePopulated = true;
                                        }
                                    }
                                }
                            }
                            
                            // first hit where is a child from deseriazled relations
                            if (assigned == false && deserializedAsSourceRelations != null && deserializedAsSourceRelations.Count > 0)
                            {
                                // A flagged deserialized relation only sets the context path on
                                // the placeholder topic, because there is no live relation side to
                                // copy.
                                foreach (DeserializedRelation dsr in deserializedAsSourceRelations.ToList())
                                {
                                    if (dsr.IsFirstRelation)
                                    {
                                        topic.ContextPath = dsr.ContextPath;
                                        assigned = true;
                                        break;
                                    }
                                }

                                // if not de-serialized  first hit is used. 
                                if (assigned == false && firstMatchingRelationAsChild != null)
                                {
                                    // first matching relation is also last matching relation
                                    // typically this implies it was truely added here, and there was OK.
                                    // when IsFirstRelation is !=True, but this is the only match (is matching relation is last matching as well... both are true<---> XOR )
                                    // if ok relation is only match, but is not tagged IsFirstRelation it needs to be
                                    assigned = true;
                                    // If no deserialized relation is flagged either, the
                                    // remembered live match is promoted and copied, the same way
                                    // as the branch above.
                                    firstMatchingRelationAsChild.IsFirstRelation = true;
                                    topic = firstMatchingRelationAsChild.Source.CopyTopic();
                                    if (topic.Relations.Count == 0)
                                    {
                                        topic.Relations.Add(firstMatchingRelationAsChild);
                                    }
                                    if (RelationsArePopulated)
                                    {
                                        topic.RelationsArePopulated = true;
                                    }
                                }
                            }
                            else if (assigned == false)
                            {
                                // With no deserialized relations and nothing chosen, the
                                // placeholder is dropped so the fallback below can take relation
                                // 0.
                                topic = null;
                            }

                            if(topic == null)
                            {
                                // Fallback: relation 0 supplies the side that is this entry, and
                                // is flagged as first when that side is its Source.
                                if (relations != null && relations.Count > 0)
                                {
                                    Relation firstRel = relations.ToList()[0];
                                    if (firstRel.Source.InfoObjectId == infoObjectId)
                                    {
                                        firstRel.IsFirstRelation = true;
                                        topic = firstRel.Source.CopyTopic();
                                    }
                                    else
                                    {
                                        topic = firstRel.Target.CopyTopic();
                                    }
                                    if (topic.Relations.Count == 0)
                                    {
                                        topic.Relations.Add(relations.ToList()[0]);
                                    }
                                    if (RelationsArePopulated)
                                    {
                                        topic.RelationsArePopulated = true;
                                    }
                                }
                            }
                            // if we still didnt find a topic
                            // there was no first relation match
                            if (topic == null)
                            {
                                // Last fallback when there are no live relations at all: a fresh
                                // topic built from the entry's own fields.
                                topic = new InfoObjectRalvotro(infoObjectId, name, description, keyWords, string.Empty, InfoObjectTypes.Topic);
                                if (RelationsArePopulated)
                                {
                                    topic.RelationsArePopulated = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (!RelationsArePopulated)
                    {
                        if (tryPopulateRelations)
                        {
                            // The context search passes false where the root path passes true, and
                            // passes no name.
                            DataManager.Instance.PopulateRelationsForDataReferenceOrObject(this, infoObjectId, null, false, contextRelationId, false, isUserRequestingData);
                        }
                    }

                    // find the relation with the exact context relation id.
                    List<Relation> relationsList = null;
                    if (relations != null)
                    {
                        relationsList = relations.ToList();
                        foreach (Relation rel in relationsList)
                        {
                            // Only an exact RelationId match counts. In target mode the Target
                            // side must be this entry, otherwise an exception is thrown.
                            if (rel.RelationId == contextRelationId)
                            {
                                if (getTargetOfRelation)
                                {
                                    if (rel.Target.InfoObjectId == infoObjectId)
                                    {
                                        topic = rel.Target.CopyTopic();
                                        if (RelationsArePopulated)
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
                                    topic = rel.Source.CopyTopic();
                                    if (topic.Relations.Count == 0)
                                    {
                                        topic.Relations.Add(rel);
                                    }
									if (RelationsArePopulated)
									{
										topic.RelationsArePopulated = true;
									}
                                }
                                // A copy that still carries no relations gets a clone of the
                                // matched relation, so the returned topic always has its context
                                // relation.
                                if (topic.Relations == null || topic.Relations.Count == 0)
                                {
                                    topic.Relations.Add(ObjectCloning.CopyRelation(rel));
                                }
                                if (RelationsArePopulated)
                                {
                                    topic.RelationsArePopulated = true;
                                }
                                if (isUserRequestingData)
                                {
                                    // Counts down before this early return, balancing the count
                                    // made at the start.
                                    DataManager.Instance.DecramentUserDataRequests();
                                }
                                return topic;
                            }
                        }
                    }
                    // finished looking for exact context path relation. its roughly a 3% failure rate

                    /// will 2nd pass attempt find the correct relation?
                    /// this information would not have been sent... that is why we have to 
                    /// 2nd pass algorithm to find the desired context path 
                    /// It would be better to know that the user requests 
                    /// the source of the above mentioned... the ordering of the 
                    /// results would try to provide the desired source and the desired target that the user wants
                    /// the 2nd pass attempts to detect this by removing the first path all the way out to the context path
                    /// the idea is that the child, now resolves up to same parent...
                    /// then we find the child.
                    /// what if we cant find it?
                    /// then we give back the child!
                    /// but this should for sure work
                    /// the context paths are ordered!
                    if (RelationsArePopulated && relationsList != null && relations != null && relationsList.Count > 0 && !DataManager.Instance.LoadingData)
                    {
                        if (topic.Relations == null || topic.Relations.Count == 0 )
                        {
                            // find the relation with the exact context relation id.
                            string firstPathMatch = null;
                            foreach (Relation rel in relationsList)
                            {
                                // there are only a few relations that are matching
                                if (rel.ParentContextRelationId == contextRelationId)
                                {
                                    // Removing the last name from a child relation's context path
                                    // gives the parent's path; the relation stored with exactly
                                    // that path is the one the caller meant.
                                    firstPathMatch = StringTransformation.RemoveLastNameFromContextOrFilePath(rel.ContextPath);
                                    break;
                                }
                            }

                            if (!string.IsNullOrEmpty(firstPathMatch))
                            {
                                Relation firstPathRelation = null;
                                foreach (Relation rel in relationsList)
                                {
                                    if (rel.ContextPath == firstPathMatch)
                                    {
                                        firstPathRelation = rel;
                                        // The parent relation's Source side is copied; if no
                                        // relation has that path, the placeholder stays and gets
                                        // firstPathRelation as it is.
                                        topic = rel.Source.CopyTopic();
                                        if (RelationsArePopulated)
                                        {
                                            topic.RelationsArePopulated = true;
                                        }
                                        break;
                                    }
                                }
                                if (topic.Relations == null || topic.Relations.Count == 0)
                                {
                                    if (topic.Relations == null)
                                    {
                                        topic.Relations = new List<Relation>();
                                    }
                                    topic.Relations.Add(firstPathRelation);
                                }

                                // remove the old relations, so that there is no mess from now on
                                // if this doesnt happen, a user may call this data reference again, this time when getting the relation it matches more than expected
                                // and it messes up...
                                // all relations that are being implemented are removed
                                foreach (Relation rel in relationsList)
                                {
                                    // The children are removed from the live collection while the
                                    // loop reads the earlier snapshot, which avoids a
                                    // collection-modified error and stops later calls from
                                    // matching them again.
                                    if (rel.ParentContextRelationId == contextRelationId)
                                    {
                                        relations.Remove(rel);
                                    }
                                }


                            }
                            else
                            {
                                // unable to resolve children of the desired relation of the topic
                                FileOperationsCommon.TraceException(new Exception("Could not fix corrupted DataReference relation is .AsTopic method"), "DataReference.AsTopic", null, true, GlobalsAkin.ProductVersion);
                            }
                        }
                    }
                }
                // A topic that came out with no context at all gets the requested id and its own
                // CurrentValue as its path.
                if (topic.ContextRelationId == 0 && string.IsNullOrEmpty(topic.ContextPath))
                {
                    topic.ContextRelationId = contextRelationId;
                    topic.ContextPath = topic.CurrentValue;
                }
                // The entry's own root, inversion, file, scanned-directory and date values replace
                // whatever the copied relation side carried.
                topic.IsRootTopic = this.isRootTopic;
                topic.IsRootItem = this.isRootItem;
                topic.HasInversions = this.hasInversions;
                topic.FilePath = this.filePath;
                topic.IsScannedDir = this.IsScannedDir;
                topic.ModifiedDateTime = this.ModifiedDateTime;
                topic.CreateDateTime = this.CreateDateTime;
                if (RelationsArePopulated)
                {
                    topic.RelationsArePopulated = true;
                }
            }

            if (topic == null)
            {
                // Only an entry that is not a topic should reach this with null; the trace records
                // it and null is returned.
                FileOperationsCommon.TraceException(new Exception("Data Reference could not generate Topic correctly. Topic should not be null."), "DataReference.AsTopic", null, false, GlobalsAkin.ProductVersion);
            }
            else
            {
                if (RelationsArePopulated)
                {
                    topic.RelationsArePopulated = true;
                }
				if (this.deserializedAsSourceRelations != null && this.deserializedAsSourceRelations.Count > 0)
				{
					// Tells consumers that part of this entry's placement exists only in
					// deserialized form.
					topic.HasDeserializedRelations = true;
				}
            }
			if (isUserRequestingData)
			{
				DataManager.Instance.DecramentUserDataRequests();
			}
            return topic;
			}
			catch
			{
				if (isUserRequestingData)
				{
					DataManager.Instance.DecramentUserDataRequests();
				}
				throw;
			}
        }

		/// <summary>
		/// Builds an item for this entry. Unlike AsTopic it neither fills relations nor counts user
		/// requests. Returns null when isItem is false.
		/// </summary>
		public Item AsItem(uint contextRelationId, uint parentContextRelationId, bool getTargetOfRelation)
		{
			Item item = null;

			if (isItem)
			{
                // Either id being nonzero starts a context search; when both are 0 the first
                // relation is used.
                if (parentContextRelationId > 0 || contextRelationId > 0)
				{
                    
                    // if this has no relations the item is already made on the data reference object!
                    // thats going to be the case moving forward for 
                    // its too expense to resolve parent children for items we never access
                    // DataReferences are pretty efficient.
                    if (this.relations == null || this.relations.Count == 0)
                    {
                        // With no live relations the item is built directly from the entry's flags
                        // and property lists.
                        item = this.GetLightWeightItem(contextRelationId, parentContextRelationId);
                        if (RelationsArePopulated)
                        {
                            item.RelationsArePopulated = true;
                        }
                    }
                    else
                    {

                        // A single relation is used when it matches either the context id or the
                        // parent id; its Source side must be an Item for the cast to succeed.
                        if (relations.Count == 1 && (contextRelationId == relations.ToList()[0].RelationId || parentContextRelationId == relations.ToList()[0].ParentContextRelationId))
                        {
                            item = ObjectCloning.CopyItem((Item)relations.ToList()[0].Source);
                            if (RelationsArePopulated)
                            {
                                item.RelationsArePopulated = true;
                            }
                        }
                        else if (contextRelationId > 0 && parentContextRelationId == 0)
                        {
                            if (relations != null)
                            {
                                foreach (Relation rel in relations.ToList())
                                {
                                    if (rel.RelationId == contextRelationId)
                                    {
                                        if (getTargetOfRelation)
                                        {
                                            if (rel.Target.InfoObjectId == infoObjectId)
                                            {
                                                item = ObjectCloning.CopyItem((Item)rel.Target);
                                                if (RelationsArePopulated)
                                                {
                                                    item.RelationsArePopulated = true;
                                                }
                                                break;
                                            }
                                            else
                                            {
                                                throw new Exception("The Item being generated from the target of the relation does not have the same InfoObjectId as this DataReference!");
                                            }
                                        }
                                        else
                                        {
                                            item = ObjectCloning.CopyItem((Item)rel.Source);
                                            if (item.Relations.Count == 0)
                                            {
                                                item.Relations.Add(rel);
                                            }
                                            if (RelationsArePopulated)
                                            {
                                                item.RelationsArePopulated = true;
                                            }
                                            break;
                                        }


                                    }
                                }
                            }
                            if (item == null)
                            {
                                // No matching relation gives a lightweight item carrying the
                                // requested ids.
                                item = this.GetLightWeightItem(contextRelationId, parentContextRelationId);
                                if (RelationsArePopulated)
                                {
                                    item.RelationsArePopulated = true;
                                }
                            }
                        }
                        else
                        {
                            // the context relation id of the parent is used to know which child relation to use!
                            // context relation is only used to retreive the right item.

                            if (relations != null)
                            {
                                foreach (Relation rel in relations.ToList())
                                {
                                    // With a parent id, the first relation whose
                                    // ParentContextRelationId matches is chosen, and the context
                                    // id plays no part in the choice.
                                    if (rel.ParentContextRelationId == parentContextRelationId)
                                    {
                                        if (getTargetOfRelation)
                                        {
                                            if (rel.Target.InfoObjectId == infoObjectId)
                                            {
                                                item = ObjectCloning.CopyItem((Item)rel.Target);
                                                if (RelationsArePopulated)
                                                {
                                                    item.RelationsArePopulated = true;
                                                }
                                                break;
                                            }
                                            else
                                            {
                                                throw new Exception("The Item being generated from the target of the relation does not have the same InfoObjectId as this DataReference!");
                                            }
                                        }
                                        else
                                        {
                                            item = ObjectCloning.CopyItem((Item)rel.Source);
                                            if (item.Relations.Count == 0)
                                            {
                                                item.Relations.Add(rel);
                                            }
                                            if (RelationsArePopulated)
                                            {
                                                item.RelationsArePopulated = true;
                                            }
                                            break;
                                        }


                                    }
                                }
                            }
                            if (item == null)
                            {
                                item = this.GetLightWeightItem(contextRelationId, parentContextRelationId);
                                if (RelationsArePopulated)
                                {
                                    item.RelationsArePopulated = true;
                                }
                            }
                        }
                    }
				}
				else
				{
                    // path is empty, get first relation

                    bool assigned = false;
                    if (relations != null)
                    {
                        foreach (Relation rel in relations.ToList())
                        {
                            // A lone unflagged relation is promoted to first relation so that it
                            // is chosen below.
                            if (!rel.IsFirstRelation && relations.Count == 1)
                            {
                                rel.IsFirstRelation = true;
                            }
                            if (rel.IsFirstRelation)
                            {
                                item = ObjectCloning.CopyItem((Item)rel.Source);
                                if (item.Relations.Count == 0)
                                {
                                    item.Relations.Add(rel);
                                }
                                if (RelationsArePopulated)
                                {
                                    item.RelationsArePopulated = true;
                                }
                                assigned = true;
                                break;
                            }

                        }
                    }
                    // we need to look into deserializedAsSourceRelations if nothing was found
                    if (assigned == false && deserializedAsSourceRelations != null && deserializedAsSourceRelations.Count > 0)
                    {
                        foreach (DeserializedRelation dsr in deserializedAsSourceRelations.ToList())
                        {
                            // A deserialized relation is used when it is flagged, or when it is
                            // the only one, and it is flagged in that case. The loop does not
                            // stop, so when several are flagged the item is rebuilt for each and
                            // the last one's context path is kept.
                            if (dsr.IsFirstRelation || deserializedAsSourceRelations.Count == 1)
                            {
                                dsr.IsFirstRelation = true;
                                item = this.GetLightWeightItem(contextRelationId, parentContextRelationId);
                                item.IsFirstRelation = true;
                                item.ContextPath = dsr.ContextPath;
                                assigned = true;
                            }
                        }
                    }

                    // Any case that chose nothing ends with a lightweight item built from the
                    // entry's own fields.
                    if (assigned == false || ((relations == null || relations.Count == 0) && (deserializedAsSourceRelations == null || deserializedAsSourceRelations.Count == 0)) )
                    {
                        item = this.GetLightWeightItem(contextRelationId, parentContextRelationId);
                        if (RelationsArePopulated)
                        {
                            item.RelationsArePopulated = true;
                        }
                    }
				}
				// this section happens after the item has been produced
                if (item == null)
                {
                    FileOperationsCommon.TraceException(new Exception("Data Reference could not generate Topic correctly. Topic should not be null."), "DataReference.AsItem", null, false, GlobalsAkin.ProductVersion);
                }
                else
                {
                    // The entry's own root, inversion, task, date and indexing values replace
                    // those on the copied item.
                    item.IsRootTopic = isRootTopic;
                    item.IsRootItem = isRootItem;
                    item.HasInversions = hasInversions;
                    item.IsTask = this.IsTask;
                    item.CreateDateTime = createDateTime;
                    item.ModifiedDateTime = modifiedDateTime;
                    item.HasIndexedContent = hasIndexedContent;
                }
			}

            if (item != null)
            {
                if (RelationsArePopulated)
                {
                    item.RelationsArePopulated = true;
                }
				if (this.deserializedAsSourceRelations != null && this.deserializedAsSourceRelations.Count > 0)
				{
					// As in AsTopic, tells consumers that deserialized relations exist for this
					// entry.
					item.HasDeserializedRelations = true;
				}
            }
			return item;
		}

		/// <summary>
		/// The type flags are checked in a fixed order: e-mail, e-mail address, person,
		/// organization, location, phone number, and the first one that is true picks the class.
		/// For example, an entry flagged both IsPerson and IsLocation becomes a PersonItem. Common
		/// fields are then copied onto whichever class was built.
		/// </summary>
		private Item GetLightWeightItem(uint contextRelationId, uint parentContextRelationId)
		{
			Item retval = null;
			if (IsEmail)
			{
				retval = new EmailItemAkin(this.InfoObjectId, this.Name, this.Description, this.KeyWords, this.OutlookEntryId);
			}
			else if (IsEmailAddress)
			{
				retval = GetEmailAddressLightWeightItemFromDataReference();
			}
			else if (IsPerson)
			{
				retval = GetPersonLightWeightItemFromDataReference();
			}
			else if (IsOrganization)
			{
				retval = GetOrgLightWeightItemFromDataReference();
			}
			else if (IsLocation)
			{
				retval = GetLocationLightWeightItemFromDataReference();
			}
			else if (IsPhoneNumber)
			{
				retval = GetPhoneNumberLightWeightItemFromDataReference();
			}
			else
			{
				retval = new Item(this.InfoObjectId, this.Name, this.Description, this.KeyWords, InfoObjectTypes.Item);

				retval.ContextRelationId = contextRelationId;
			}
			retval.IsRootItem = isRootItem;
			// Set for every class here, so the assignment inside the plain-item branch above is
			// repeated.
			retval.ContextRelationId = contextRelationId;
			
			retval.ParentContextRelationId = parentContextRelationId;
			
			retval.FilePath = this.filePath;
			retval.FileExtension = this.fileExtension;
			retval.IsScannedDir = isScannedDir;
			retval.IsScannedFile = isScannedFile;
			retval.HasInversions = hasInversions;
			retval.IsRootTopic = isRootTopic;
			retval.IsTopic = this.isTopic;
			retval.HasAttachements = this.hasAttachements;
			retval.IsNote = this.isNote;
			retval.IsTask = this.isTask;
			retval.IsEvent = this.isEvent;
			retval.IsMusic = this.IsMusic;
			retval.IsVideo = this.IsVideo;
			retval.IsImage = this.IsImage;
			retval.IsWebSite = this.IsWebSite;
			retval.WebUrl = this.webUrl;
			retval.ObjPreview = this.objPreview;
			retval.OutlookEntryId = this.outlookEntryId;
			retval.IsWord = this.isWord;
			retval.IsExcel = this.isExcel;
			retval.IsPowerPoint = this.isPowerPoint;
			retval.IsOneNote = this.IsOneNote;
			retval.IsEvernote = this.IsEvernote;
			retval.CreateDateTime = this.createDateTime;
			retval.ModifiedDateTime = this.modifiedDateTime;
			return retval;
		}
		
		private LocationItem GetLocationLightWeightItemFromDataReference()
		{
			// Every known key is copied into its field and other keys are ignored; when a key
			// occurs twice, the later pair wins. Numeric and Boolean values go through Convert,
			// which throws on text it cannot parse.
			LocationItem retval = new LocationItem(this.InfoObjectId, this.Name, this.Description, this.KeyWords);
			foreach (var item in this.locationProperties.ToList())
			{
				switch (item.Key)
				{
					case "LocationId":
						retval.LocationId = Convert.ToInt64(item.Value);
						break;
					case "CountryCode":
						retval.CountryCode = item.Value;
						break;
					case "AddressLine1":
						retval.AddressLine1 = item.Value;
						break;
					case "AddressLine2":
						retval.AddressLine2 = item.Value;
						break;
					case "AddressLine3":
						retval.AddressLine3 = item.Value;
						break;
					case "AptSuite":
						retval.AptSuite = item.Value;
						break;
					case "POBox":
						retval.POBox = item.Value;
						break;
					case "City":
						retval.City = item.Value;
						break;
					case "StateAbbrev":
						retval.StateAbbrev = item.Value;
						break;
					case "StateProvFullName":
						retval.StateProvFullName = item.Value;
						break;
					case "PostalCode":
						retval.PostalCode = item.Value;
						break;
					case "CountryName":
						retval.CountryName = item.Value;
						break;
					case "GPSCoordinates":
						retval.GPSCoordinates = item.Value;
						break;
					case "HouseNum":
						retval.HouseNum = item.Value;
						break;
					case "StreetName":
						retval.StreetName = item.Value;
						break;
					case "StreetNameIsNumeric":
						retval.StreetNameIsNumeric = Convert.ToBoolean(item.Value);
						break;
					case "StreetNameIsNumericString":
						retval.StreetNameIsNumericString = Convert.ToBoolean(item.Value);
						break;
					case "StreetType":
						retval.StreetType = item.Value;
						break;
					case "StreetDirection":
						retval.StreetDirection = item.Value;
						break;
					case "DirectionBeforeAfterStreet":
						retval.DirectionBeforeAfterStreet = Convert.ToBoolean(item.Value);
						break;
					case "Building":
						retval.Building = item.Value;
						break;
					case "Floor":
						retval.Floor = item.Value;
						break;
					case "ParentLocationId":
						// The parent location id is stored as the item's ParentContextRelationId
						// and must fit in a uint.
						retval.ParentContextRelationId = Convert.ToUInt32(item.Value);
						break;
					case "AltLocationName":
						retval.AltLocationName = item.Value;
						break;
					default:
						break;
				}
			}
			return retval;
		}

		private OrganizationItem GetOrgLightWeightItemFromDataReference()
		{
			// Keys are mapped as in the location builder, with these renames: DBAName goes to
			// DbaName and EIN goes to EmployerIdNum; the two counts are parsed as Int32.
			OrganizationItem retval = new OrganizationItem(this.InfoObjectId, this.Name, this.Description, this.KeyWords);
			foreach (var item in this.organizationProperties.ToList())
			{
				switch (item.Key)
				{
					case "OrgName":
						retval.OrgName = item.Value;
						break;
					case "DBAName":
						retval.DbaName = item.Value;
						break;
					case "EIN":
						retval.EmployerIdNum = item.Value;
						break;
					case "EmployeeCount":
						retval.EmployeeCount = Convert.ToInt32(item.Value);
						break;
					case "ComputerCount":
						retval.ComputerCount = Convert.ToInt32(item.Value);
						break;
					case "IndustryCode1":
						retval.IndustryCode1 = item.Value;
						break;
					case "IndustryCode2":
						retval.IndustryCode2 = item.Value;
						break;
					case "IndustryCode3":
						retval.IndustryCode3 = item.Value;
						break;
					default:
						break;
				}
			}
			return retval;
		}

		PhoneNumberItem GetPhoneNumberLightWeightItemFromDataReference()
		{
			// Only PhoneNumberId is parsed; the other keys are copied as text, and unknown keys
			// are ignored.
			PhoneNumberItem retval = new PhoneNumberItem(this.InfoObjectId, this.Name, this.Description, this.KeyWords);
			foreach (var item in this.phoneNumberProperties.ToList())
			{
				switch (item.Key)
				{
					case "PhoneNumberId":
						retval.PhoneNumberId = Convert.ToInt64(item.Value);
						break;
					case "PhoneNumber":
						retval.PhoneNumber = item.Value;
						break;
					case "CountryCode":
						retval.CountryCode = item.Value;
						break;
					case "AreaCode":
						retval.AreaCode = item.Value;
						break;
					case "LocalNumber":
						retval.LocalNumber = item.Value;
						break;
					case "Extension":
						retval.Extension = item.Value;
						break;
					case "Notes":
						retval.Notes = item.Value;
						break;
					default:
						break;
				}
			}
			return retval;
		}


		EmailAddressItem GetEmailAddressLightWeightItemFromDataReference()
		{
			// Only EmailAddressId is parsed; the address and its two parts are copied as text.
			EmailAddressItem retval = new EmailAddressItem(this.InfoObjectId, this.Name, this.Description, this.KeyWords);
			foreach (var item in this.emailAddressProperties.ToList())
			{
				switch (item.Key)
				{
					case "EmailAddressId":
						retval.EmailAddressId = Convert.ToInt64(item.Value);
						break;
					case "EmailAddress":
						retval.EmailAddress  = item.Value;
						break;
					case "LocalPart":
						retval.LocalPart = item.Value;
						break;
					case "DomainPart":
						retval.DomainPart = item.Value;
						break;
					default:
						break;
				}
			}
			return retval;
		}

		PersonItem GetPersonLightWeightItemFromDataReference()
		{
			PersonItem retval = new PersonItem(this.InfoObjectId, this.Name, this.Description, this.KeyWords);
			// Reads the list through the PersonProperties property, which returns the same list as
			// the field. All values are copied as text.
			foreach (var item in this.PersonProperties.ToList())
			{
				switch (item.Key)
				{
					case "Prefix":
						retval.Prefix = item.Value;
						break;
					case "FirstName":
						retval.FirstName = item.Value;
						break;
					case "MiddleName":
						retval.MiddleName = item.Value;
						break;
					case "LastName":
						retval.LastName = item.Value;
						break;
					case "Suffix":
						retval.Suffix = item.Value;
						break;
					case "LastName2":
						retval.LastName2 = item.Value;
						break;
					case "LastName3":
						retval.LastName3 = item.Value;
						break;
					case "UniqueId":
						retval.UniqueId = item.Value;
						break;
					default:
						break;
				}
			}
			return retval;
		}


		/// <summary>
		/// Chooses by isItem. Items are always built from the Source side and receive both ids, but
		/// not tryPopulateRelations or isUserRequestingData, so item requests are never counted and
		/// never fill relations. Topics receive only topicContextRelationId.
		/// </summary>
		public InfoObjectRalvotro AsInfoObject(uint topicContextRelationId, uint itemParentContextRelationId, bool tryPopulateRelations, bool isUserRequestingData)
		{
			InfoObjectRalvotro retval = null;
			if (isItem)
			{
				retval = this.AsItem(topicContextRelationId, itemParentContextRelationId, false);
			}
			else
			{
				retval = this.AsTopic(topicContextRelationId, false, tryPopulateRelations, isUserRequestingData);
			}

			return retval;
		}
	}
}
