/*
 * Extends DynProc.OperationResult with a message, an exact-match flag and a collection of
 * ClusterItemPersonNameEvaluation items.
 */
using System.Collections.Generic;
using DynProc = DorneRix.DynamicProcessing;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class SearchResultPeopleNames : DynProc.OperationResult
    {
        public string Message { get; set; }

        private bool exactMatchDetected = false;

        public bool ExactMatchDetected
        {
            get => exactMatchDetected;
            set => exactMatchDetected = value;
        }

        private ICollection<ClusterItemPersonNameEvaluation> resultItems;

        public ICollection<ClusterItemPersonNameEvaluation> ResultItems
        {
            get => resultItems;
            set => resultItems = value;
        }

        /// <summary>
        /// ResultItems starts as an empty List, so items can be added without a null check.
        /// Assigning the property replaces the list.
        /// </summary>
        public SearchResultPeopleNames()
        {
            ResultItems = new List<ClusterItemPersonNameEvaluation>();
        }
    }
}
