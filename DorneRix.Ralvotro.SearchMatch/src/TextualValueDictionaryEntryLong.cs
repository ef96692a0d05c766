/*
 * Stores a text value with its domain identifier, file extension, information-type specification
 * and the instance ids it occurs in. Both constructors throw on a null types map and build a new
 * InformationTypesSpecification from it. All other members are plain get/set accessors, except
 * ChangeTextValueRepresentation, which replaces the text.
 */
using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch
{
    public class TextualValueDictionaryEntryLong
    {
        private InformationTypesSpecification itemType;
        /// <summary>
        /// Starts with capacity 1 and stays non-null unless the setter assigns null.
        /// </summary>
        private List<uint> instanceIdsOfTextualValue = new List<uint>(1);
        /// <summary>
        /// The map-only constructor leaves these fields empty rather than null.
        /// </summary>
        private string textualValue = string.Empty;
        private string domainIdentifier = string.Empty;
        private string fileExtension = string.Empty;

        public TextualValueDictionaryEntryLong(InformationTypesMap infoTypesMap)
        {
            if (infoTypesMap == null)
            {
                throw new ArgumentNullException("infoTypesMap");
            }
            InformationTypesSpecification newInfoTypeSpec = new InformationTypesSpecification(infoTypesMap);
            itemType = newInfoTypeSpec;
        }

        public TextualValueDictionaryEntryLong(string setTextualValue, string setDomainIdentifier, uint setFirstInstanceId, InformationTypesMap infoTypesMap)
        {
            if (infoTypesMap == null)
            {
                throw new ArgumentNullException("infoTypesMap");
            }
            InformationTypesSpecification newInfoTypeSpec = new InformationTypesSpecification(infoTypesMap);
            itemType = newInfoTypeSpec;
            textualValue = setTextualValue;
            domainIdentifier = setDomainIdentifier;
            // Instance id 0 is not recorded, so an entry built with 0 starts with an empty list;
            // any other id becomes the first element.
            if (setFirstInstanceId > 0)
            {
                instanceIdsOfTextualValue.Add(setFirstInstanceId);
            }
        }

        public string FileExtension
        {
            get { return fileExtension; }
            set { fileExtension = value; }
        }

        public InformationTypesSpecification ItemTypes
        {
            get { return itemType; }
            set { itemType = value; }
        }

        public List<uint> InstanceIdsOfTextualValue
        {
            get { return instanceIdsOfTextualValue; }
            set { instanceIdsOfTextualValue = value; }
        }

        public string TextualValue
        {
            get { return textualValue; }
            set { textualValue = value; }
        }

        public string DomainIdentifier
        {
            get { return domainIdentifier; }
            set { domainIdentifier = value; }
        }

        /// <summary>
        /// Has the same effect as the TextualValue setter.
        /// </summary>
        public void ChangeTextValueRepresentation(string newRepresentation)
        {
            textualValue = newRepresentation;
        }
    }
}
