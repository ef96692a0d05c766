/*
 * Base for string similarity measures that compare a string reference set, given an existing
 * result object.
 */
using DorneRix.Akin.CommonTypes;

namespace DorneRix.Akin.CommonAnalytics.Compare
{
    internal abstract class StringSimilarityCompare
    {
        internal abstract GenericStringCompareResult RunSimilarityCompare(CompareReferenceSetAttributeValueString compareRefSet, GenericStringCompareResult reUsableCompareResultObj);     
    }
}
