namespace DorneRix.Akin.WCFSharedContracts
{
    public delegate string InvertStringDelegate_K(string aString, string altDirectory = "");
}
