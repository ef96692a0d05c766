namespace DorneRix.Akin.WCFSharedContracts
{
    public delegate void UpdateItemContextDelegate(InfoObjectAkin item);
}
