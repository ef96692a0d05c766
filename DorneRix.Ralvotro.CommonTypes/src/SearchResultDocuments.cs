/*
 * An operation result holding a message and a collection of scored documents.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// The master class for file item results.
    /// </summary>
    public class SearchResultDocuments : DorneRix.DynamicProcessing.OperationResult
    {
        #region Properties

        public string Message { get; set; }

        private System.Collections.Generic.ICollection<FuzzyContentSearchScoredDoc> resultItems;
        public System.Collections.Generic.ICollection<FuzzyContentSearchScoredDoc> ResultItems
        {
            get
            {
                return this.resultItems;
            }
            set
            {
                this.resultItems = value;
            }
        }

        #endregion Properties
        
        /// <summary>
        /// Supplies an empty list, so ResultItems is non-null from the start unless a caller
        /// assigns null.
        /// </summary>
        public SearchResultDocuments()
        {
            this.ResultItems = new System.Collections.Generic.List<FuzzyContentSearchScoredDoc>();
        }
        
    }
}
