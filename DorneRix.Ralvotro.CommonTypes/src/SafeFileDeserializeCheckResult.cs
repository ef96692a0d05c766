/*
 * Plain result holder with two flags and no logic.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public class SafeFileDeserializeCheckResult
    {
        public bool IsOkToDeserialize { get; set; }
        public bool TempFileFoundButCorrupt { get; set; }
    }
}
