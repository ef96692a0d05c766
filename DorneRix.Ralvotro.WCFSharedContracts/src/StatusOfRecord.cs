/*
 * Marks a record as current (1) or previous (2); 0 has no name.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum StatusOfRecord
    {
        Current = 1,
        Previous = 2
    }
}
