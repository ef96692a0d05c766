/*
 * Same signature as InvertStringDelegate_K: a string in, a string out, and an optional
 * altDirectory.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public delegate string TransformStringDelegate_K(string aString, string altDirectory = "");
}
