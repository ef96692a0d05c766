/*
 * Holds the result of evaluating one textual value: its original and normalized text, a hash of
 * the normalized text, a short and a long string length, a compare result, a collection of
 * instance ids, a domain and an information type specification. Every property is a plain field
 * accessor with no checks, so nothing keeps the hash or the lengths in step with the text. The
 * constructor taking a types map builds the type specification from it, while the parameterless
 * one leaves ItemType null. Copy reads ItemType's map, so ItemType must be set before Copy is
 * called.
 */
namespace DorneRix.Ralvotro.CommonTypes
{


    public class ClusterItemGenericEvaluation
    {
        private InformationTypesSpecification itemType;
        public InformationTypesSpecification ItemType 
        {
            get
            {
                return this.itemType;
            }
            set
            {
                this.itemType = value;
            }
        }


        /// <summary>
        /// The string fields start as empty strings rather than null, but their setters accept
        /// null, so readers cannot rely on a non-null value.
        /// </summary>
        private string originalTextualValue = string.Empty;
        public string OriginalTextualValue
        {
            get
            {
                return this.originalTextualValue;
            }
            set
            {
                this.originalTextualValue = value;
            }
        }

        private string textualValueNormalized = string.Empty;
        public string TextualValueNormalized
        {
            get
            {
                return this.textualValueNormalized;
            }
            set
            {
                this.textualValueNormalized = value;
            }
        }

        /// <summary>
        /// Both lengths are stored exactly as assigned; nothing checks that the short length is
        /// below the long one or that either matches the text.
        /// </summary>
        private int lengthOfShortString;
        public int LengthOfShortString
        {
            get
            {
                return this.lengthOfShortString;
            }
            set
            {
                this.lengthOfShortString = value;
            }
        }

        private int lengthOfLongString;
        public int LengthOfLongString
        {
            get
            {
                return this.lengthOfLongString;
            }
            set
            {
                this.lengthOfLongString = value;
            }
        }

        private GenericStringCompareResult compareResult;
        public GenericStringCompareResult CompareResult 
        {
            get
            {
                return this.compareResult;
            }
            set
            {
                this.compareResult = value;
            }
        }

        /// <summary>
        /// Unlike the strings, this collection has no default, so it is null until assigned.
        /// </summary>
        private System.Collections.Generic.ICollection<uint> instanceIdsOfTextualValue;
        public System.Collections.Generic.ICollection<uint> InstanceIdsOfTextualValue
        {
            get
            {
                return this.instanceIdsOfTextualValue;
            }
            set
            {
                this.instanceIdsOfTextualValue = value;
            }
        }

        private string domain = string.Empty;
        public string Domain 
        {
            get
            {
                return this.domain;
            }
            set
            {
                this.domain = value;
            }
        }

        /// <summary>
        /// The hash is never derived here; changing TextualValueNormalized leaves the old hash in
        /// place until it is set too.
        /// </summary>
        private long hashOfNormalizedTextualValue;
        public long HashOfNormalizedTextualValue
        {
            get
            {
                return this.hashOfNormalizedTextualValue;
            }
            set
            {
                this.hashOfNormalizedTextualValue = value;
            }
        }

        /// <summary>
        /// For the serializer that carries search results to the Outlook add-in; it fills every member.
        /// </summary>
        public ClusterItemGenericEvaluation()
        {
        }

        public ClusterItemGenericEvaluation(InformationTypesMap infoTypesMap)
        {
            // A types map is required to build the item type specification.
            if (infoTypesMap == null)
            {
                throw new System.ArgumentNullException("infoTypesMap");
            }

            this.itemType = new InformationTypesSpecification(infoTypesMap);
        }

        /// <summary>
        /// Makes a copy with its own item type and instance id list. The CompareResult itself is
        /// copied by reference.
        /// </summary>
        public ClusterItemGenericEvaluation Copy()
        {
            // This constructor call also rejects a null map, but the specification it builds is
            // replaced on the next line.
            ClusterItemGenericEvaluation copyCIGE = new ClusterItemGenericEvaluation(this.itemType.InfoTypesMap);

            // The copy gets a copy of this instance's specification, so it keeps the current type
            // settings rather than a fresh one built from the map.
            copyCIGE.ItemType = this.itemType.Copy();
            copyCIGE.LengthOfShortString = this.lengthOfShortString;
            copyCIGE.LengthOfLongString = this.lengthOfLongString;
            copyCIGE.CompareResult = this.compareResult;
            // An instance id list that was never set stays unset in the copy.
            copyCIGE.InstanceIdsOfTextualValue = this.instanceIdsOfTextualValue == null ? null : new System.Collections.Generic.List<uint>(this.instanceIdsOfTextualValue);
            copyCIGE.HashOfNormalizedTextualValue = this.hashOfNormalizedTextualValue;
            // Strings are immutable, so sharing these references between original and copy is
            // enough.
            copyCIGE.OriginalTextualValue = this.originalTextualValue;
            copyCIGE.TextualValueNormalized = this.textualValueNormalized;
            copyCIGE.Domain = this.domain;

            return copyCIGE;
        }
    }
}
