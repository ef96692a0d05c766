/*
 * One-method contract comparing a string reference set, given a reusable result object to return.
 */
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare
{
	public interface IStringSimilarityCompare
	{
		GenericStringCompareResult RunSimilarityCompare(CompareReferenceSetAttributeValueString compareRefSet, GenericStringCompareResult reUsableCompareResultObj);
	}
}
