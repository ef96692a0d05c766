namespace DorneRix.Akin.Client {
    /// <summary>
    /// This class manages the ClientServiceInstance that represents our Client and registers Callbacks if needed
    /// </summary>
    public class ClientServiceInstanceManager {
        /// <summary>
        /// This is our ClientServiceInstance, which identifyies us to the server.
        /// </summary>
        private WCFSharedContracts.ClientServiceInstance clientServiceInstance;

        /// <summary>
        /// This is the ClientServiceInstance, which identifyies us to the server.
        /// </summary>
        public WCFSharedContracts.ClientServiceInstance ClientServiceInstance {
            get {
                return clientServiceInstance;
            }
            set {
                this.clientServiceInstance = value;
                if (value != null && this.ClientServiceInstanceIdChangedCallback != null) {
                    this.ClientServiceInstanceIdChangedCallback(this);
                }
            }
        }

        private ClientServiceInstanceIdChangedDelegate clientServiceInstanceIdChangedCallback;

        /// <summary>
        /// This property will return the ClientServiceInstanceIdChangedCallback if there is one.
        /// This is the callback to our object instance if the server changes our ClientInstanceId.
        /// No other property changes are implemented.
        /// </summary>
        public ClientServiceInstanceIdChangedDelegate ClientServiceInstanceIdChangedCallback {
            get {
                return clientServiceInstanceIdChangedCallback;
            }
            set {
                this.clientServiceInstanceIdChangedCallback = value;
            }
        }


        /// <summary>
        /// Construcotr needs the type of our client and allows us to set the callback
        /// </summary>
        public ClientServiceInstanceManager(WCFSharedContracts.ClientServiceType setClientServiceType, ClientServiceInstanceIdChangedDelegate setClientServiceInstanceIdChangedCallBack) {
            this.ClientServiceInstanceIdChangedCallback = setClientServiceInstanceIdChangedCallBack;
        }
    }

    public delegate void ClientServiceInstanceIdChangedDelegate(ClientServiceInstanceManager newId);
}
