namespace DorneRix.Akin.WCFSharedContracts
{
    public enum WcfMessageTypes
    {
        NewEmailFileToIndex
    }
}
