/*
 * Contract for a comparison outcome that carries a settable similarity score.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public interface ICompareResult
    {
        double Similarity { get; set; }
    }
}
