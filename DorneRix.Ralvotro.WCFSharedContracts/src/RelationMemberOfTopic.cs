/*
 * Concrete member-of-topic relation that keeps its state in backing fields behind the Relation
 * overrides and adds two flags of its own. Only the constructor checks the link. It copies the
 * context path onto the source, then takes the source's parent context relation id from the
 * target, or throws when the target matches neither the given parent id nor the path. The setters
 * run no such check afterwards.
 */
using System;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract(IsReference = true)]
    public class RelationMemberOfTopic : Relation
    {
        /// <summary>
        /// new RelationTypes() is 0, which is MemberOfTopic and every one of its aliases.
        /// </summary>
        private RelationTypes relationType = new RelationTypes();
        private uint relationId = 0;
        private InfoObjectRalvotro source;
        private InfoObjectRalvotro target;
        private string contextPath = string.Empty;
        private bool isSummaryItem = false;
        private bool isTopicRelation = false;
        private uint parentContextRelationId = 0;
        private uint linkedContextRelationId = 0;
        private bool isFirstRelation = false;
        /// <summary>
        /// Defaults to FileSystem, stored as a byte; the constructor never changes it.
        /// </summary>
        private byte generationSourceType = (byte)RelationGenerationSourceTypes.FileSystem;
        [DataMember]
        public override byte GenerationSourceType
        {
            get
            {
                return generationSourceType;
            }
            set
            {
                generationSourceType = value;
            }
        }
        [DataMember]
        public override bool IsDeleted{get;set;}
        [DataMember]
        public override bool IsFirstRelation
        {
            get
            {
                return isFirstRelation;
            }
            set
            {
                isFirstRelation = value;
            }
        }
        [DataMember]
        public override uint LinkedContextRelationId
        {
            get
            {
                return linkedContextRelationId;
            }
            set
            {
                linkedContextRelationId = value;
            }
        }
        [DataMember]
        public override uint ParentContextRelationId
        {
            get
            {
                return parentContextRelationId;
            }
            set
            {
                parentContextRelationId = value;
            }
        }
        [DataMember]
        public bool IsTopicRelation
        {
            get
            {
                return isTopicRelation;
            }
            set
            {
                isTopicRelation = value;
            }
        }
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
        [DataMember]
        public override RelationTypes RelationType
        {
            get
            {
                return relationType;
            }
            set
            {
                relationType = value;
            }
        }
        [DataMember]
        public override uint RelationId
        {
            get
            {
                return relationId;
            }
            set
            {
                relationId = value;
            }
        }
        [DataMember]
        public override string ContextPath
        {
            get
            {
                return contextPath;
            }
            set
            {
                contextPath = value;
                // Keeps the source object's ContextPath in step with the relation's own. While
                // Source is null, only the local field changes, and assigning Source later does
                // not copy the path over.
                if (source != null) source.ContextPath = contextPath;
            }
        }
        [DataMember]
        public override InfoObjectRalvotro Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
            }
        }
        [DataMember]
        public override InfoObjectRalvotro Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }
        /// <summary>
        /// setSource and setTarget must not be null. The ContextPath setter guards against a null
        /// source, but the lines below read source and target directly and would throw
        /// NullReferenceException. LinkedContextRelationId, IsFirstRelation and
        /// GenerationSourceType keep their field defaults.
        /// </summary>
        public RelationMemberOfTopic(uint setRelationId, RelationTypes setRelationType, InfoObjectRalvotro setSource, InfoObjectRalvotro setTarget, string setContextPath, bool setIsSummaryItem, bool setIsTopicRelation, uint setParentContextRelationId)
        {
            relationId = setRelationId;
            relationType = setRelationType;
            source = setSource;
            target = setTarget;
            this.ContextPath = setContextPath;
            this.isSummaryItem = setIsSummaryItem;
            this.IsTopicRelation = setIsTopicRelation;
            this.parentContextRelationId = setParentContextRelationId;
            // source is the same object as setSource, so the check below compares the target's
            // path with setContextPath as just assigned.
            source.ContextPath = contextPath;
            // Example: setContextPath "A/B" with target.ContextPath "A/B" gives parent 0. If
            // target.ContextPath is "A", target.ContextRelationId is 7 and
            // setParentContextRelationId is 7, the parent becomes 7. The same case with
            // setParentContextRelationId 8 throws.
            if(target.ContextRelationId == setParentContextRelationId || target.ContextPath == setSource.ContextPath)
            {
                // A path match wins even when the ids also match, so the parent id then becomes 0
                // rather than the target's id.
                if(target.ContextPath == setSource.ContextPath)
                {
                    source.ParentContextRelationId = 0;//0 means parent is the top-'n-tail.
                }
                else
                {
                    // In this branch target.ContextRelationId equals setParentContextRelationId,
                    // so the two values are the same.
                    source.ParentContextRelationId = target.ContextRelationId;
                }
            }
            else
            {
                // A plain Exception naming both objects' values and ids and the two mismatched
                // relation ids; by this point the source's ContextPath has already been
                // overwritten.
                throw new Exception("Error creating relation between " + this.source.CurrentValue + " InfoObjectId:" + this.source.InfoObjectId + " and " +
                    this.target.CurrentValue + " InfoObjectId:" + this.target.InfoObjectId + ". The Target of the relation has a ContextRelationId of " + target.ContextRelationId.ToString() +
                    " which does not match the Relation constructor parameter setParentContextRelationId value of " + setParentContextRelationId.ToString());
            }
        }
        
    }
}
