namespace DorneRix.Akin.WCFSharedContracts
{
    public delegate void SetSelectedAkinObjectDelegate(InfoObjectAkin selectedObject);
}
