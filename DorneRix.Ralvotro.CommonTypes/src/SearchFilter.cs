/*
 * Pairs an InformationTypesSpecification with a file-extension filter string. Both constructors
 * require a map. Without a given specification, they use a new one from that map, which has only
 * the none flag set. Copy returns an independent filter: it goes through the specification's own
 * Copy when the map is known, or clones the flag array when a deserialized instance has no map.
 */
using System;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes
{
    [DataContract(IsReference = true)]
    public class SearchFilter
    {
        private string fileExtensionFilters = string.Empty;
        private InformationTypesSpecification typesToFilter;
        private InformationTypesMap infoTypesMap;

        [DataMember]
        public InformationTypesSpecification TypesToFilter
        {
            get => typesToFilter;
            set => typesToFilter = value;
        }

        [DataMember]
        public string FileExtensionFilters
        {
            get => fileExtensionFilters;
            set => fileExtensionFilters = value;
        }

        /// <summary>
        /// A non-null setTypesToFilter is stored by reference, so later changes to it show in this
        /// filter.
        /// </summary>
        public SearchFilter(InformationTypesSpecification setTypesToFilter, InformationTypesMap setInfoTypesMap)
        {
            if (setInfoTypesMap == null)
                throw new ArgumentNullException("setInfoTypesMap");
            else
                infoTypesMap = setInfoTypesMap;

            typesToFilter = new InformationTypesSpecification(setInfoTypesMap);
            if (setTypesToFilter != null)
                typesToFilter = setTypesToFilter;
        }

        public SearchFilter(InformationTypesSpecification setTypesToFilter, string setFileExtensionFilters, InformationTypesMap setInfoTypesMap)
        {
            if (setInfoTypesMap == null)
                throw new ArgumentNullException("setInfoTypesMap");
            else
                infoTypesMap = setInfoTypesMap;

            typesToFilter = new InformationTypesSpecification(setInfoTypesMap);
            if (setTypesToFilter != null)
                typesToFilter = setTypesToFilter;
            fileExtensionFilters = setFileExtensionFilters;
        }

        public SearchFilter Copy()
        {
            // A filter from data contract deserialization has no map, nor has its specification,
            // so the type flags are copied into a specification built as the serializer builds it.
            if (infoTypesMap == null)
            {
                // MemberwiseClone carries over the extension string and the null map, so only the
                // specification needs replacing.
                var clonedFilter = (SearchFilter)MemberwiseClone();
                if (typesToFilter != null)
                {
                    // GetUninitializedObject skips the constructor, which would throw without a
                    // map. The TypesContained setter still requires at least two flags.
                    clonedFilter.typesToFilter = (InformationTypesSpecification)FormatterServices.GetUninitializedObject(typeof(InformationTypesSpecification));
                    clonedFilter.typesToFilter.TypesContained = (bool[])typesToFilter.TypesContained.Clone();
                }
                return clonedFilter;
            }
            var newFilter = new SearchFilter(typesToFilter.Copy(), infoTypesMap);
            newFilter.FileExtensionFilters = fileExtensionFilters;
            return newFilter;
        }
    }
}
