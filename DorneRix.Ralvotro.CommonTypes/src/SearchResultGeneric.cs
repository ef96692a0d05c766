/*
 * An operation result carrying a message, an exact-match flag and a list of generic cluster
 * evaluations.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public class SearchResultGeneric : DorneRix.DynamicProcessing.OperationResult
    {
        #region properties
        
        public string Message { get; set; }

        private bool exactMatchDetected;
        /// <summary>
        /// For Fuzzy searches, determines if an exact match has been detected with the answers record part contents.
        /// </summary>
        public bool ExactMatchDetected
        {
            get
            {
                return this.exactMatchDetected;
            }
            set
            {
                this.exactMatchDetected = value;
            }
        }

        /// <summary>
        /// Nothing in this class creates the list, so ResultItems stays null until assigned, unlike
        /// in SearchResultDocuments.
        /// </summary>
        private System.Collections.Generic.List<ClusterItemGenericEvaluation> resultItems;
        public System.Collections.Generic.List<ClusterItemGenericEvaluation> ResultItems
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

        #endregion properties

        /// <summary>
        /// Leaves every member at its default: ExactMatchDetected is false, and Message and
        /// ResultItems are null.
        /// </summary>
        public SearchResultGeneric()
        {
        }
    }
}
