/*
 * Defines one operation that takes a reference set of string attribute values and an existing
 * result object, and returns a string comparison result.
 */
using DorneRix.Akin.CommonTypes;


namespace DorneRix.Akin.CommonAnalytics.Compare
{
    public interface IStringSimilarityCompare
    {
           GenericStringCompareResult RunSimilarityCompare( CompareReferenceSetAttributeValueString compareRefSet , GenericStringCompareResult reUsableCompareResultObj   );
    }
}
