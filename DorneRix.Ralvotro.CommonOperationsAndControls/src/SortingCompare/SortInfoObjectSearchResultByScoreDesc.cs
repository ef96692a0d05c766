using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
	{
	/// <summary>
	/// Sorts search compare results by SimilarityScore with the highest first; equal scores return
	/// 0 and keep no fixed relative order.
	/// </summary>
	public class SortInfoObjectSearchResultByScoreDesc : IComparer<WCFSharedContracts.InfoObjectSearchCompareResult>
		{
		/// <summary>
		/// Compare method for SearchResults. Compares the similarity score.
		/// </summary>
		/// <param name="x">InfoObjectSearchResult</param>
		/// <param name="y">InfoObjectSearchResult</param>
		/// <returns></returns>
		public int Compare(WCFSharedContracts.InfoObjectSearchCompareResult x, WCFSharedContracts.InfoObjectSearchCompareResult y)
			{
			if (x.SimilarityScore > y.SimilarityScore)
				{
				return -1;
				}
			else if (x.SimilarityScore < y.SimilarityScore)
				{
				return 1;
				}
			return 0;
			}
		}
	}
