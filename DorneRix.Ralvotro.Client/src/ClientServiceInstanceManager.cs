/*
 * Keeps a client's current service instance and calls a registered delegate each time a non-null
 * instance is assigned. The delegate gets the manager itself, so handlers read the new instance
 * from it.
 */
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Client
{
    public class ClientServiceInstanceManager
    {
        private ClientServiceInstance clientServiceInstance;

        public ClientServiceInstance ClientServiceInstance
        {
            get { return clientServiceInstance; }
            set
            {
                clientServiceInstance = value;
                // Assigning null is stored without notice; a non-null value needs the callback
                // set, since it is invoked without a null check.
                if (value != null) { clientServiceInstanceIdChangedCallback(this); }
            }
        }

        private ClientServiceInstanceIdChangedDelegate clientServiceInstanceIdChangedCallback;

        public ClientServiceInstanceIdChangedDelegate ClientServiceInstanceIdChangedCallback
        {
            get { return clientServiceInstanceIdChangedCallback; }
            set { clientServiceInstanceIdChangedCallback = value; }
        }

        public ClientServiceInstanceManager(ClientServiceType setClientServiceType, ClientServiceInstanceIdChangedDelegate setClientServiceInstanceIdChangedCallBack)
        {
            
            clientServiceInstanceIdChangedCallback = setClientServiceInstanceIdChangedCallBack;
        }
    }

    /// <summary>
    /// Handlers receive the manager, not an id value.
    /// </summary>
    public delegate void ClientServiceInstanceIdChangedDelegate(ClientServiceInstanceManager newId);

}
