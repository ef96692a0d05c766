using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Engine.Data
{
    /// <summary>
    /// Shared base for deserialized records.
    /// </summary>
    public abstract class DeserializedObjectBase
    {
        public long Id { get; set; }
    }

    public class DeserializedRelation : DeserializedObjectBase
    {
        /// <summary>
        /// This uint Id hides the long Id of DeserializedObjectBase, so code holding the record as
        /// the base type reads and writes a separate value from this one.
        /// </summary>
        public uint Id { get; set; }

        public bool IsDeleted { get; set; }



        public RelationTypes RelationType { get; set; }
        public bool IsFirstRelation { get; set; }
        public uint LinkedContextRelationId { get; set; }
        public uint ParentContextRelationId { get; set; }
        public bool IsTopicRelation { get; set; }
        public bool IsSummaryItem { get; set; }
        public string ContextPath { get; set; }
        public uint SourceId { get; set; }
        public uint TargetId { get; set; }
        public bool IsItem { get; set; }
        public bool IsToDo { get; set; }

        public string KeyWords { get; set; }
        public bool IsProject { get; set; }
        public bool IsPerson { get; set; }
        public bool IsOrg { get; set; }
        public bool IsLocation { get; set; }

        /// <summary>
        /// Null means no completion date is set, which a default DateTime could not express.
        /// </summary>
        public DateTime? CompletedDate { get; set; }

        public bool IsIssueBug { get; set; }

        public bool IsResearch { get; set; }
        public bool IsTeam { get; set; }
        public bool IsStakeholder { get; set; }
        public bool IsAgreement { get; set; }
        public bool IsCustomer { get; set; }
        public bool IsProduct { get; set; }

        /// <summary>
        /// Hours as a fraction, so 1.5 means ninety minutes.
        /// </summary>
        public double ToDoTimeRequiredHours { get; set; }
        public DateTime? ToDoDeadline { get; set; }
        public int ToDoPriority { get; set; }

        public int ToDoPriorityGrouped { get; set; }


        public string ToDoNote { get; set; }

        public bool IsLinkedRelation { get; set; }

        public int StatusWithinContextCode { get; set; }


        public int TypeWithinContextCode { get; set; }


        public bool IsBuiltInObject { get; set; }

        public Double NumericValue1 { get; set; }

        public Double ValueMultiplier1 { get; set; }

        public Double NumericValue2 { get; set; }

        public Double ValueMultiplier2 { get; set; }

        public bool UseCustomChildOrdering { get; set; }

        //Default to zero - if not set then items should retain existing order. In addition, if they have been moved backwards in a contextual relation then has to be set as well because otherwise it will not move.

        public int CustomOrderPosition { get; set; }

        public DateTime? AssociationDateTime { get; set; }

        /// <summary>
        /// This normally holds the internal path. It is used to determine path of merge, move, clone results. Only returned for temporary result contexts.
        /// </summary>
        public List<string> TopicDirectoryPaths { get; set; } = new List<string>();

        /// <summary>
        /// 1 = Relation, 2 = Directories, 3 = Conversation, 4 = AI
        /// </summary>
        public byte GenerationSourceType { get; set; } = 1;


    }
}
