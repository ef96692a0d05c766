namespace DorneRix.Akin.WCFSharedContracts
{
    public delegate string TransformStringDelegate_K(string aString, string altDirectory = "");
}
