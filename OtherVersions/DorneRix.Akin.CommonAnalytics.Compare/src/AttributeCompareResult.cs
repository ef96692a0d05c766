/*
 * Empty type; EntityCompareResult fills its list with instances of it.
 */
namespace DorneRix.Akin.CommonAnalytics.Compare
{
    public class AttributeCompareResult 
    {
    }
}
