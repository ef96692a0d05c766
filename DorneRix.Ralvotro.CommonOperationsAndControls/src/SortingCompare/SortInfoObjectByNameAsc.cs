using System;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
	{
	/// <summary>
	/// Custom comparer to sort InfoObjectRalvotro by the CurrentValue within an InfoValueString
	/// </summary>
	public class SortInfoObjectByNameAsc : IComparer<WCFSharedContracts.InfoObjectRalvotro>
		{
		/// <summary>
		/// Compare method that compares two associated InfoObjects only by CurrentValue within an InfoValueString
		/// </summary>
		/// <param name="x">InfoObjectRalvotro</param>
		/// <param name="y">InfoObjectRalvotro</param>
		/// <returns>int value representing whether it is less than, greater than or equal to.</returns>
		public int Compare(WCFSharedContracts.InfoObjectRalvotro x, WCFSharedContracts.InfoObjectRalvotro y)
			{
			// Only results of exactly 1 or -1 are mapped, so any other positive or negative
			// CompareTo result falls through to 0 and counts as equal.
			if (x.CurrentValue.CompareTo(
				y.CurrentValue) == 1)
				{
				return 1;
				}
			else if (x.CurrentValue.CompareTo(
				y.CurrentValue) == -1)
				{
				return -1;
				}
			return 0;
			}
		}
	}
