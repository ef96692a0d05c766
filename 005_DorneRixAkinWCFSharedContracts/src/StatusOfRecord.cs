namespace DorneRix.Akin.WCFSharedContracts
{
    public enum StatusOfRecord
    {
        Current = 1,
        Previous = 2
    }
}
