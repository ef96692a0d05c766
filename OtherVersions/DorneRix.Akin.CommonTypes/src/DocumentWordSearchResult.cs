namespace DorneRix.Akin.CommonTypes
{
    /// <summary>
    /// Stores results of searches performed on singular words in searchable text, not containing any spaces, or spaces randomly scattered and not adhering to syntax rules.
    /// </summary>
    public class DocumentWordSearchResult
    {
        public string Word { get; set; }

        public int WordHash { get; set; }

        public double Similarity { get; set; }

        public double Containment { get; set; }

        public int RelevanceGroup { get; set; }

        public uint OccurrenceCountStatistic { get; set; }

        public bool FoundInTargetDocument { get; set; }

        public bool IsPhrase { get; set; }

        /// <summary>
        /// this is a result that was suggested to a search result, not an original result in the highest ranking result set
        /// </summary>
        public bool IsTransitiveResult { get; set; }

        public DocumentWordSearchResult(string setWord, int setWordHash, bool setIsPhrase)
        {
            this.Word = setWord;
            this.WordHash = setWordHash;
            this.IsPhrase = setIsPhrase;
        }

        public string Classification1 { get; set; }

        /// <summary>
        /// occurs between spaces in input text
        /// </summary>
        public string Classification2 { get; set; }

        /// <summary>
        /// the original input
        /// </summary>
        public string Classification3 { get; set; }
    }
}
