using System;
using System.Collections.Generic;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
	{
	/// <summary>
	/// Custom comparer to sort InfoObjectRalvotro by the ContextRelationId contained within 
	/// that specific info association to a search result info object
	/// </summary>
	public class SortInfoObjectByContextRelationIdAndAssociationDateAsc : IComparer<WCFSharedContracts.InfoObjectRalvotro>
		{
		/// <summary>
		/// Compare method that compares two associated InfoObjects, the AssociationDateTimeStamp and the ContextRelationId
		/// </summary>
		/// <param name="x">InfoObjectRalvotro</param>
		/// <param name="y">InfoObjectRalvotro</param>
		/// <returns></returns>
		public int Compare(WCFSharedContracts.InfoObjectRalvotro x, WCFSharedContracts.InfoObjectRalvotro y)
			{
			// Lower ContextRelationId sorts first; the dates are checked only when the ids match.
			if (x.ContextRelationId > y.ContextRelationId)
				{
				return 1;
				}
			else if (x.ContextRelationId < y.ContextRelationId)
				{
				return -1;
				}
			else if (x.AssociationDateTime != null
				&& y.AssociationDateTime != null
				&& DateTime.Compare((DateTime)x.AssociationDateTime, (DateTime)y.AssociationDateTime) > 0)
				{
				return 1;
				}
			else if (x.AssociationDateTime != null
				&& y.AssociationDateTime != null
				&& DateTime.Compare((DateTime)x.AssociationDateTime, (DateTime)y.AssociationDateTime) < 0)
				{
				return -1;
				}

			return 0;
			}
		}
	}
