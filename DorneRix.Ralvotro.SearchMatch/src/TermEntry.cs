using System.Collections.Generic;


namespace DorneRix.Ralvotro.SearchMatch
{
    public class TermEntry
    {
        private TermEntryType entryType;

        public TermEntryType EntryType
        {
            get { return entryType; }
            set { entryType = value; }
        }

        public string Term {get; set;}
        /// <summary>
        /// frequency of the term in general English daily language, as opposed to occurrence in domain corpus and per instance/document
        /// </summary>
        public double UsageFrequencyInLanguage { get; set; }
        /// <summary>
        /// Holds integer keys of related terms rather than the terms themselves.
        /// </summary>
        public ICollection<int> RelatedTerms { get; set; }
        /// <summary>
        /// Leaves Term and RelatedTerms null; use the other constructor when the list is needed at
        /// once.
        /// </summary>
        public TermEntry()
        {
        }
        public TermEntry(string setTerm, int setSynonymsListInitialSize, TermEntryType setEntryType)
        {
            Term = setTerm;
            // The size given is only the list's starting capacity and does not limit how many
            // related terms it can hold.
            RelatedTerms = new List<int>(setSynonymsListInitialSize);
            entryType = setEntryType;
        }
    }
}
