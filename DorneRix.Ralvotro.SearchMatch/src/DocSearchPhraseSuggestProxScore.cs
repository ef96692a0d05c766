namespace DorneRix.Ralvotro.SearchMatch
{
    /// <summary>
    /// Handles the proximity span score analysis result for a particular combination set item.
    /// </summary>
    public class DocSearchPhraseSuggestProxScore
    {
        /// <summary>
        /// Gets or sets the proximity.
        /// </summary>
        public int
            Proximity { get; set; }

        /// <summary>
        /// Gets or sets the fragmentation.
        /// </summary>
        public int
            Fragmentation { get; set; }

        /// <summary>
        /// Initializes the <see cref="DocSearchPhraseSuggestProxScore"/> class.
        /// </summary>
        public DocSearchPhraseSuggestProxScore()
        {
            // -1 marks that no span has been recorded yet; the scorer treats a negative Proximity
            // as unset.
            Proximity = -1;
            Fragmentation = -1;
        }
    }
}
