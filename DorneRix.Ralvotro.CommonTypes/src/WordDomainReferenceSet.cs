/*
 * A set of words of one domain (a language, the user's own words, ...) with their related words,
 * frequent words, common prefixes and suffixes and known short phrases. Language references derive
 * from it; searchers and indexers use it through this base.
 */
using System;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// Apart from four settable properties, every member is abstract, so all storage, lookup and
    /// merge behaviour comes from the deriving class.
    /// </summary>
    public abstract class WordDomainReferenceSet
    {
        #region Properties

        /// <summary>
        /// These are plain auto-properties with no checks, so a null name or a negative count is
        /// kept as assigned.
        /// </summary>
        public string DomainName { get; set; }
        public string DomainID { get; set; }
        public GeoLinguisticCulture GeoCulture { get; set; }
        /// <summary>
        /// TotalWords is not computed from the stored words here and holds only what a caller or
        /// subclass assigns.
        /// </summary>
        public Int32 TotalWords { get; set; }

        /// <summary>
        /// Frequent words are exposed twice, as Int32 values and as strings, with getters only, so
        /// keeping both sets in step is up to the subclass.
        /// </summary>
        public abstract HashSet<Int32> MostFrequentWordsInt { get; }
        public abstract HashSet<string> MostFrequentWordsString { get; }

        #endregion Properties

        #region Abstract Members

        public abstract ICollection<WordWithRelations> GetAllWordsWithRelations();
        public abstract ICollection<string> GetWordsFromHashList(ICollection<int> hashList);

        public abstract ICollection<string> GetMostFrequentWords();
        public abstract void SetMostFrequentWords(ICollection<string> words);
        public abstract ICollection<string> GetCommonWordSuffixes();
        public abstract void SetCommonWordSuffixes(ICollection<string> suffixes);
        public abstract ICollection<string> GetCommonWordPrefixes();
        public abstract void SetCommonWordPrefixes(ICollection<string> prefixes);

        /// <summary>
        /// Lookups come in string and Int32 overloads, as do GetWordExists and GetShortPhraseExists
        /// below.
        /// </summary>
        public abstract WordWithRelations GetRelationsForWord(String word);
        public abstract WordWithRelations GetRelationsForWord(Int32 wordHash);
        public abstract ICollection<WordInDomain> GetWordOrSimilarWords(string word, Boolean skipExact, Boolean exactOnly);
        public abstract WordWithRelations GetWordExists(string word);
        public abstract WordWithRelations GetWordExists(int hash);
        public abstract Boolean GetShortPhraseExists(int hash);
        public abstract Boolean GetShortPhraseExists(string phrase);

        public abstract Boolean AddWordWithRelations(String newWord, ICollection<String> relatedWords, String domainId);
        public abstract Boolean DeleteWord(String wordToDelete);
        /// <summary>
        /// Merging accepts other sets of this same base type, so any subclass can be passed in.
        /// </summary>
        public abstract Boolean MergeDomainReferenceSets(ICollection<WordDomainReferenceSet> setsToMerge, Boolean ignoreDomain);

        #endregion Abstract Members
    }
}
