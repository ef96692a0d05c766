/*
 * One word or phrase result with its hash, similarity and containment scores, relevance group and
 * occurrence count. Flags record whether it was found in the target document, whether it is a
 * phrase and whether it is a transitive result. Three optional classification strings are left for
 * callers to fill.
 */
using System;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class DocumentWordSearchResult
    {
        #region Properties

        public string Word { get; set; }
        public int WordHash { get; set; }

        public double Similarity { get; set; }
        public double Containment { get; set; }

        public int RelevanceGroup { get; set; }

        public uint OccurrenceCountStatistic { get; set; }
        public bool FoundInTargetDocument { get; set; }
        public bool IsPhrase { get; set; }
        public bool IsTransitiveResult { get; set; }

        #region Classification - Optional information that is assigned by the caller but not by an analysis result algorithm.

        public string Classification1 { get; set; }
        public string Classification2 { get; set; }
        public string Classification3 { get; set; }

        #endregion Classification - Optional information that is assigned by the caller but not by an analysis result algorithm.

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Only the word, the hash and the phrase flag are set here. Every other score and flag
        /// keeps its default of zero or false.
        /// </summary>
        public DocumentWordSearchResult(string setWord, int setWordHash, Boolean setIsPhrase)
        {
            this.Word = setWord;
            this.WordHash = setWordHash;
            this.IsPhrase = setIsPhrase;
        }

        #endregion Constructors
    }
}
