/*
 * Defines the serializable identity and descriptive metadata of a text information object.
 * CompositIdentity stores a set of field or domain ids with a document id and a record id, and its
 * constructor derives the Domain string from the ids once. InfoObjectTextBase extends
 * InfoValueString with a numeric object id, an optional CompositIdentity, and metadata such as
 * paths, keywords and kind flags. Each of its two constructors sets one way of identifying the
 * object and leaves the other at its default. Both classes are data contracts with reference
 * tracking, so an instance shared within one object graph is written once and referenced after
 * that.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// Identifies a record through its field or domain ids, a document id and a record id.
    /// </summary>
    [DataContract(IsReference = true)]
    public class CompositIdentity
    {
        private ICollection<uint> fieldOrDomainIds;
        private uint documentId;
        private uint recordId;

        [DataMember]
        public ICollection<uint> FieldOrDomainIds { get => fieldOrDomainIds; private set => fieldOrDomainIds = value; }

        [DataMember]
        public uint DocumentId { get => documentId; private set => documentId = value; }

        [DataMember]
        public uint RecordId { get => recordId; private set => recordId = value; }

        /// <summary>
        /// Domain is computed only in the constructor, so setting FieldOrDomainIds later would not
        /// update it.
        /// </summary>
        [DataMember]
        public string Domain { get => domain; private set => domain = value; }

        private string domain = string.Empty;

        public CompositIdentity(
            ICollection<uint> setFieldOrDomainIds,
            uint setDocumentId,
            uint setRecordId)
        {
            // Only the reference is stored, so later changes to the caller's collection show
            // through FieldOrDomainIds but not through the already built Domain.
            fieldOrDomainIds = setFieldOrDomainIds;
            documentId = setDocumentId;
            recordId = setRecordId;

            // The domain string is the ids concatenated in enumeration order with no separator.
            // For example, {12, 3} gives "123", which is the same as {1, 23}. An empty or null id
            // set leaves the domain empty.
            var buff = new System.Text.StringBuilder(5);
            if (FieldOrDomainIds != null && FieldOrDomainIds.Count > 0)
            {
                foreach (var id in FieldOrDomainIds)
                {
                    buff.Append(id.ToString());
                }
                domain = buff.ToString();
            }
        }
    }

    [DataContract(IsReference = true)]
    public class InfoObjectTextBase : InfoValueString
    {
        private uint infoObjectId;
        private CompositIdentity identity;

        [DataMember]
        public uint InfoObjectId
        {
            get => infoObjectId;
            set => infoObjectId = value;
        }

        /// <summary>
        /// Identity has no DataMember, so it is left out of the serialized contract and does not
        /// survive a data contract round trip.
        /// </summary>
        public virtual CompositIdentity Identity
        {
            get => identity;
            set => identity = value;
        }
        [DataMember]
        public virtual string ContextPath { get; set; }

        [DataMember]
        public virtual string Description { get; set; }

        [DataMember]
        public virtual string FilePath { get; set; }

        [DataMember]
        public virtual string FileExtension { get; set; }

        [DataMember]
        public virtual string KeyWords { get; set; }

        [DataMember]
        public virtual bool IsTopic { get; set; }

        [DataMember]
        public virtual bool IsItem { get; set; }

        [DataMember]
        public virtual bool IsEmail { get; set; }

        [DataMember]
        public virtual bool IsEvent { get; set; }

        [DataMember]
        public virtual InformationTypesSpecification GeneralItemTypes { get; set; }

        public InfoObjectTextBase(uint setInfoObjectId)
        {
            infoObjectId = setInfoObjectId;
            // With this overload, only the numeric id identifies the object.
            identity = null;
        }

        /// <summary>
        /// This overload leaves infoObjectId at 0.
        /// </summary>
        public InfoObjectTextBase(CompositIdentity setIdentity)
        {
            identity = setIdentity;
        }

    }
}
