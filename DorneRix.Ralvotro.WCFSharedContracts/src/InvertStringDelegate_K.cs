/*
 * Callback that maps a string to a string and takes an optional altDirectory argument.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public delegate string InvertStringDelegate_K(string aString, string altDirectory = "");
}
