using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
    {
	///summary
	///Performs a comparison of RichTextListItems. Sorting first by Document Similarity Score (descending), the proximity group position,
	///the relevance group, and finally by the ProximityScore
	///summary
    public class RichTextListItemSorterDesc : IComparer<RichTextListItem>
        {
		/// <summary>
		/// Tag on both items must be a DocumentSearchResult, otherwise the cast throws. Ties on
		/// every key return 0, so equal items may come back in any order under an unstable sort.
		/// </summary>
		public int Compare(RichTextListItem x, RichTextListItem y)
            {
			///First sort by the similarity score descending.
            if (((CommonTypes.DocumentSearchResult)x.Tag).SimilarityScoreTotal > ((CommonTypes.DocumentSearchResult)y.Tag).SimilarityScoreTotal)
				{
				// Higher SimilarityScoreTotal sorts first; for example totals 0.9 and 0.4 put the
				// 0.9 item ahead.
				return -1;
				}
            else if (((CommonTypes.DocumentSearchResult)x.Tag).SimilarityScoreTotal < ((CommonTypes.DocumentSearchResult)y.Tag).SimilarityScoreTotal)
				{
				return 1;
				}
			///Second sort by ProximityGroupPositionIndex ascending
			if (((CommonTypes.DocumentSearchResult)x.Tag).ProxGroupPosIndex < ((CommonTypes.DocumentSearchResult)y.Tag).ProxGroupPosIndex)
				{
				return -1;
				}
            else if (((CommonTypes.DocumentSearchResult)x.Tag).ProxGroupPosIndex > ((CommonTypes.DocumentSearchResult)y.Tag).ProxGroupPosIndex)
				{
				return 1;
				}
			///Third sort by RelevanceGroup ascening
			if (((CommonTypes.DocumentSearchResult)x.Tag).RelevanceGroup < ((CommonTypes.DocumentSearchResult)y.Tag).RelevanceGroup)
				{
				return -1;
				}
            else if (((CommonTypes.DocumentSearchResult)x.Tag).RelevanceGroup > ((CommonTypes.DocumentSearchResult)y.Tag).RelevanceGroup)
				{
				return 1;
				}
			///Fourth sort by ProximityScore descending
			if (((CommonTypes.DocumentSearchResult)x.Tag).ProximityScore > ((CommonTypes.DocumentSearchResult)y.Tag).ProximityScore)
				{
				return -1;
				}
            else if (((CommonTypes.DocumentSearchResult)x.Tag).ProximityScore < ((CommonTypes.DocumentSearchResult)y.Tag).ProximityScore)
				{
				return 1;
				}
			return 0;
            }
        }
    }
