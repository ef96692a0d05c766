namespace DorneRix.Akin.WCFSharedContracts
{
    public enum EmailAddressType
    {
        Personal = 1,
        Business = 2
    }
}
