/*
 * Two data holders for fuzzy matching. FuzzyContentSearchScoredDoc carries one document's scores
 * and two lists of found-term hashes, and can pass through DataContract serialization.
 * GenericStringCompareResult collects the measurements of a single string comparison, and its
 * Clear method returns it to starting values so that one object can serve repeated comparisons.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// IsReference = true makes the serializer write each instance once and refer back to it, so
    /// shared or cyclic references survive a round trip.
    /// </summary>
    [DataContract(IsReference = true)]
    public class FuzzyContentSearchScoredDoc
    {
        [DataMember]
        public uint DocId { get; set; }

        [DataMember]
        public CompositIdentity Identity { get; set; }

        [DataMember]
        public double Score { get; set; }

        [DataMember]
        public double PrimaryProximityScore { get; set; }

        [DataMember]
        public double SecondaryProximityScore { get; set; }

        /// <summary>
        /// Its capacity starts at the constructor's numSearchedTerms, so adding up to that many
        /// entries needs no regrowth.
        /// </summary>
        [DataMember]
        public List<int> termsFoundHashes { get; set; }

        [DataMember]
        public List<int> SecondaryTermsFoundHashes { get; set; }

        [DataMember]
        public double RelevanceScore { get; set; }

        [DataMember]
        public byte SearchTermCount { get; set; }

        /// <summary>
        /// DocId is the only value set here: scores stay 0 and Identity stays null until the caller
        /// fills them. A negative numSearchedTerms makes the List constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public FuzzyContentSearchScoredDoc(uint setDocId, int numSearchedTerms)
        {
            DocId = setDocId;
            termsFoundHashes = new List<int>(numSearchedTerms);
            // Capacity 2 is only a starting size, and the list still grows past two entries.
            SecondaryTermsFoundHashes = new List<int>(2);
        }
    }

    public class GenericStringCompareResult : ICompareResult
    {
        /// <summary>
        /// 1000 is the starting group, and Clear restores the same value.
        /// </summary>
        private int relevanceGroup = 1000;
        public double Similarity { get; set; }
        public double StemWeightAddition { get; set; }
        public int StemWeightAppliedIndex { get; set; }
        public bool AdditionalAdjustRequired { get; set; }
        public bool Swapped { get; set; }
        public int LengthOfLongestString { get; set; }

        public int RelevanceGroup
        {
            get => relevanceGroup;
            set => relevanceGroup = value;
        }

        public double Containment { get; set; }
        public int LengthOfSource { get; set; }
        public int SourceTokenCount { get; set; }
        public int BlanksInSource { get; set; }
        public int BlanksInTarget { get; set; }
        public System.Text.StringBuilder CompactSource { get; set; }
        public System.Text.StringBuilder CompactTarget { get; set; }
        public double MaxPossiblePresenceScore { get; set; }
        public int CharactersSequentiallyContained { get; set; }
        /// <summary>
        /// Starts at -1, below any array index, and Clear restores -1.
        /// </summary>
        private int sequentialContainLastPositionAnalyzed = -1;

        public int SequentialContainLastPositionAnalyzed
        {
            get => sequentialContainLastPositionAnalyzed;
            set => sequentialContainLastPositionAnalyzed = value;
        }

        public int CharactersContainedInContextCount { get; set; }
        public int CharactersNotContainedCount { get; set; }
        public int CharactersFoundWithoutContextInSameTokenCount { get; set; }
        public int CharactersFoundWithoutContextInDiffTokenCount { get; set; }
        public bool SequentialContainmentDetected { get; set; }
        public byte[] PosOfSourceSequentialContainedInTarget { get; set; }
        public bool ContextContainmentDetected { get; set; }
        public bool ContainedAtStartDetected { get; set; }
        public int NumTokensStronglyMatched { get; set; }
        public int TokensFullyContained { get; set; }
        public double TokensContainedExact { get; set; }

        /// <summary>
        /// Gives every member the value a new instance has, except
        /// PosOfSourceSequentialContainedInTarget. That member becomes an empty array, while a new
        /// instance holds null.
        /// </summary>
        public void Clear()
        {
            relevanceGroup = 1000;
            sequentialContainLastPositionAnalyzed = -1;
            Similarity = 0;
            StemWeightAddition = 0;
            StemWeightAppliedIndex = 0;
            AdditionalAdjustRequired = false;
            Swapped = false;
            LengthOfLongestString = 0;
            Containment = 0;
            LengthOfSource = 0;
            SourceTokenCount = 0;
            BlanksInSource = 0;
            BlanksInTarget = 0;
            // The builders are released rather than emptied, so after Clear both properties read
            // null.
            CompactSource = null;
            CompactTarget = null;
            MaxPossiblePresenceScore = 0;
            CharactersSequentiallyContained = 0;
            CharactersContainedInContextCount = 0;
            CharactersNotContainedCount = 0;
            CharactersFoundWithoutContextInSameTokenCount = 0;
            CharactersFoundWithoutContextInDiffTokenCount = 0;
            SequentialContainmentDetected = false;
            PosOfSourceSequentialContainedInTarget = new byte[0];
            ContextContainmentDetected = false;
            ContainedAtStartDetected = false;
            NumTokensStronglyMatched = 0;
            TokensFullyContained = 0;
            TokensContainedExact = 0;
        }
    }
}
