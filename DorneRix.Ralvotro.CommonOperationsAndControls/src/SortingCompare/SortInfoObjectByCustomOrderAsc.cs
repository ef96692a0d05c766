using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
	{
	/// <summary>
	/// Custom comparer to sort InfoObjectRalvotro by the CustomOrderIndex within that InfoObject
	/// </summary>
	public class SortInfoObjectByCustomOrderAsc : IComparer<WCFSharedContracts.InfoObjectRalvotro>
		{
		/// <summary>
		/// Compare method that compares two associated InfoObjects ony by their CustomOrderPositions
		/// </summary>
		/// <param name="x">InfoObjectRalvotro</param>
		/// <param name="y">InfoObjectRalvotro</param>
		/// <returns>int value representing whether it is less than, greater than or equal to.</returns>
		public int Compare(WCFSharedContracts.InfoObjectRalvotro x, WCFSharedContracts.InfoObjectRalvotro y)
			{
			// Smaller CustomOrderPosition sorts first, for example position 1 before position 3;
			// equal positions return 0.
			if (x.CustomOrderPosition > y.CustomOrderPosition)
				{
				return 1;
				}
			else if (x.CustomOrderPosition < y.CustomOrderPosition)
				{
				return -1;
				}
			return 0;
			}
		}
	}
