/*
 * Exposes a settable similarity score for the result of a comparison.
 */
namespace DorneRix.Akin.CommonTypes
{
    public interface ICompareResult
    {
        float Similarity { get; set; }
    }
}
