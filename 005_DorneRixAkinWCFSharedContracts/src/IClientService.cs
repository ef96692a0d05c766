using System.ServiceModel;

namespace DorneRix.Akin.WCFSharedContracts
{
    [ServiceContract()]
    public interface IClientService
    {
        [OperationContract]
        void SendTextToItem(string text);
        [OperationContract]
        QueryServiceStatus GetServiceStatus();
        [OperationContract]
        void SetSelectedAkinTopic(InfoObjectAkin akinTopic);
        [OperationContract]
        void SetSelectedAkinItem(InfoObjectAkin akinItem);
        [OperationContract]
        void UpdateItemContext(InfoObjectAkin item);
    }
}
