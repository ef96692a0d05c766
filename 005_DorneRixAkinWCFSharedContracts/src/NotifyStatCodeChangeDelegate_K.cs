namespace DorneRix.Akin.WCFSharedContracts
{
    public delegate void NotifyStatCodeChangeDelegate_K(string statCodeThatChanged);
}
