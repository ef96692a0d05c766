/*
 * Callback that is told, as a string, which stat code changed.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public delegate void NotifyStatCodeChangeDelegate_K(string statCodeThatChanged);
}
