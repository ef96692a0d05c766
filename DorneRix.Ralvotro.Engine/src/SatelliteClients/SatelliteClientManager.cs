/*
 * Runs work against the Outlook proxy on background threads so that engine callers never wait for
 * its connection attempts or retry sleeps. Initialize makes one connection attempt, and each
 * notify method hands its object to the matching OutlookClientProxy method with an attempt count
 * of 0.
 */
using DorneRix.Ralvotro.Engine.SatelliteClients.OfficeClients;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Threading;

namespace DorneRix.Ralvotro.Engine.SatelliteClients
{
    public static class SatelliteClientManager
    {
        private static bool Initializing = false;
        public static void Initialize()
        {
            // IsBackground lets the process exit while an attempt or its sleeps are still under
            // way.
            new Thread(delegate () {
                Initializing = true;
                // calls here synchronously
                OfficeClients.OutlookClientProxy.InitializeOutlookCommunication();
                Initializing = false;
            }) { IsBackground = true }.Start();
            
        }
        public static void NotifyClientsOfAkinTopicSelection(InfoObjectRalvotro topic)
        {
            new Thread(delegate () {
                // The outer thread only starts this inner one and then ends. The inner thread
                // makes the call and up to two retries.
                new Thread(delegate () {
                    OutlookClientProxy.NotifyOutlookOfAkinTopicSelection(topic, 0);
                }) { IsBackground = true }.Start();
            }) { IsBackground = true }.Start();
        }
        public static void NotifyClientsOfAkinItemSelection(InfoObjectRalvotro item)
        {
            new Thread(delegate () {
                new Thread(delegate () {
                    OutlookClientProxy.NotifyOutlookOfAkinItemSelection(item, 0);
                }) { IsBackground = true }.Start();
            }) { IsBackground = true }.Start();
        }
        public static void NotifyClientsOfItemContextChange(InfoObjectRalvotro item)
        {
            new Thread(delegate () {
                new Thread(delegate () {
                    OutlookClientProxy.NotifyOutlookOfItemContextChange(item, 0);
                }) { IsBackground = true }.Start();
            }) { IsBackground = true }.Start();
        }
    }
}
