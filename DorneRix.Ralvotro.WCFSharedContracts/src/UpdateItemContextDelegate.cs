/*
 * Callback taking an item; same shape as IClientService.UpdateItemContext.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public delegate void UpdateItemContextDelegate(InfoObjectRalvotro item);
}
