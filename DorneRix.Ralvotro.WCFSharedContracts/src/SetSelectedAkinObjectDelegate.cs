/*
 * Callback taking the selected info object; same shape as SetSelectedAkinTopic and
 * SetSelectedAkinItem in IClientService.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public delegate void SetSelectedAkinObjectDelegate(InfoObjectRalvotro selectedObject);
}
