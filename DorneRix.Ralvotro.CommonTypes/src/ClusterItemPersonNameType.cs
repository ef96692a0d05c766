/*
 * Tells which part of a person's name an item holds; zero means not specified.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public enum ClusterItemPersonNameType
    {
        NotSpecified = 0,
        FirstName = 1,
        LastName = 2,
        WholeName = 3
    }
}
