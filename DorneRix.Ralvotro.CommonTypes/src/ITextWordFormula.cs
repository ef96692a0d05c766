/*
 * Word records for similarity and relation tracking. WordInDomain is a plain carrier of a word,
 * its hash, a phrase flag, a count and a score. WordWithRelations hashes its word on construction
 * and keeps the hashes of related words in an ascending list. AddRelatedWord inserts only absent
 * hashes and re-sorts. AddRelatedWordWithoutSortAndDedupe appends raw values and relies on
 * Finalize to sort later. Each hash it computes comes from the ValueHasher given to the
 * constructor or, when none is given, from Globals.ValueHasherGeneric, always with an empty
 * domain.
 */
using System;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class WordInDomain
    {
        public string Word { get; set; }
        public int WordHash { get; set; }
        public bool IsPhrase { get; set; }
        public int Count { get; set; }
        public double SimilarityToSearchTerm { get; set; }
    }

    public class WordWithRelations
    {
        #region Members

        ValueHasher valHasher;
        /// <summary>
        /// Kept in ascending order, because AddRelatedWord finds existing entries with
        /// BinarySearch, which only gives reliable answers on a sorted list.
        /// </summary>
        List<int> relatedWords = new List<int>(3);

        #endregion Members

        #region Properties

        public string DomainId { get; set; }
        public string Word { get; set; }
        public int WordHash { get; set; }
        public bool IsPhrase { get; set; }
        public int Count { get; set; }
        public bool Deleted { get; set; }

        /// <summary>
        /// A read-only wrapper over the live list, so later adds and deletes show through it;
        /// callers cannot change the list through this property.
        /// </summary>
        public ICollection<int> RelatedWords
        {
            get
            {
                return this.relatedWords.AsReadOnly();
            }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Hashes with the generic hasher only. IsPhrase is set when the word contains a space. A
        /// null word fails no later than the Contains check.
        /// </summary>
        public WordWithRelations(string setWord)
        {
            this.Word = setWord;
            this.WordHash = Globals.ValueHasherGeneric.GetHashAsIntUnicode(this.Word, string.Empty);
            if (this.Word.Contains(Constants.Space))
            {
                this.IsPhrase = true;
            }
        }

        /// <summary>
        /// Keeps the given hasher so that hashes computed later for related words match how
        /// WordHash was made; a null hasher falls back to the generic one.
        /// </summary>
        public WordWithRelations(string setWord, ValueHasher setValueHasher)
        {
            this.Word = setWord;
            if (setValueHasher != null)
            {
                this.valHasher = setValueHasher;
                this.WordHash = setValueHasher.GetHashAsIntUnicode(this.Word, string.Empty);
            }
            else
            {
                this.WordHash = Globals.ValueHasherGeneric.GetHashAsIntUnicode(this.Word, string.Empty);
            }
            if (this.Word.Contains(Constants.Space))
            {
                this.IsPhrase = true;
            }
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Returns the hash it used, or 0 for a null or empty word, in which case nothing is added.
        /// </summary>
        public int AddRelatedWord(string word)
        {
            int relatedWordHash = 0;
            if (!string.IsNullOrEmpty(word))
            {
                if (this.valHasher != null)
                {
                    relatedWordHash = this.valHasher.GetHashAsIntUnicode(word, string.Empty);
                }
                else
                {
                    relatedWordHash = Globals.ValueHasherGeneric.GetHashAsIntUnicode(word, string.Empty);
                }
                this.AddRelatedWord(relatedWordHash);
            }
            return relatedWordHash;
        }

        /// <summary>
        /// A negative BinarySearch result means the hash is absent; only then is it appended and
        /// the whole list re-sorted. Example: with [3, 9], adding 5 gives [3, 5, 9], and adding 9
        /// again leaves the list unchanged.
        /// </summary>
        public void AddRelatedWord(int wordHash)
        {
            if (this.relatedWords.BinarySearch(wordHash) < 0)
            {
                this.relatedWords.Add(wordHash);
                this.relatedWords.Sort();
            }
        }

        /// <summary>
        /// Skips both the duplicate check and sorting, so the list may be unsorted or hold repeats
        /// until Finalize runs; AddRelatedWord is unreliable before that.
        /// </summary>
        public void AddRelatedWordWithoutSortAndDedupe(int wordHash)
        {
            this.relatedWords.Add(wordHash);
        }

        /// <summary>
        /// Unlike AddRelatedWord, there is no empty check. List.Remove takes out only the first
        /// matching hash and does nothing if the hash is absent.
        /// </summary>
        public void DeleteRelatedWord(string word)
        {
            int relatedWordHash = 0;
            if (this.valHasher != null)
            {
                relatedWordHash = this.valHasher.GetHashAsIntUnicode(word, string.Empty);
            }
            else
            {
                relatedWordHash = Globals.ValueHasherGeneric.GetHashAsIntUnicode(word, string.Empty);
            }
            this.relatedWords.Remove(relatedWordHash);
        }

        public void DeleteRelatedWord(int wordHash)
        {
            this.relatedWords.Remove(wordHash);
        }

        /// <summary>
        /// Only sorts; duplicates added through the raw add stay in the list.
        /// </summary>
        public void Finalize()
        {
            if (this.relatedWords!= null && this.relatedWords.Count > 0)
            {
                this.relatedWords.Sort();
            }
        }

        /// <summary>
        /// Rebuilds from the word and hasher, so WordHash and IsPhrase are recomputed. It copies
        /// Count and the related hashes in their current order. DomainId and Deleted are not
        /// copied.
        /// </summary>
        public WordWithRelations Copy()
        {
            WordWithRelations copyObj = new WordWithRelations(this.Word, this.valHasher);
            copyObj.Count = this.Count;
            if (this.relatedWords != null && this.relatedWords.Count > 0)
            {
                foreach (int relationHash in this.relatedWords)
                {
                    copyObj.AddRelatedWordWithoutSortAndDedupe(relationHash);
                }
            }
            return copyObj;
        }

        #endregion Methods
    }
}
