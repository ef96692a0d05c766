/*
 * WCF service contract a client exposes so the other side can push text to it, read its query
 * status, and set the selected topic, the selected item or the item context.
 */
using System.ServiceModel;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [ServiceContract()]
    public interface IClientService
    {
        [OperationContract]
        void SendTextToItem(string text);
        [OperationContract]
        QueryServiceStatus GetServiceStatus();
        [OperationContract]
        void SetSelectedAkinTopic(InfoObjectRalvotro akinTopic);
        [OperationContract]
        void SetSelectedAkinItem(InfoObjectRalvotro akinItem);
        [OperationContract]
        void UpdateItemContext(InfoObjectRalvotro item);
    }
}
