/*
 * The desktop program's side of the WCF query service (WCFAkinService): the service instance and its host,
 * which AkinApplication creates and opens, and the items the Outlook add-in has registered as open,
 * which the result panes and sticky surfaces ask for.
 */
using System.Collections.Generic;
using System.ServiceModel;
using DorneRix.Ralvotro.WCFAkinService;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro
{
    public static class AkinWCFService
    {
        public static QueryService QueryService = null;
        public static ServiceHost ServiceHost = null;

        /// <summary>
        /// The items the clients registered as opened and not yet closed; none before the service
        /// exists.
        /// </summary>
        public static IEnumerable<InfoObjectRalvotro> GetRegisteredOpenItems()
        {
            if (QueryService == null)
            {
                return new List<InfoObjectRalvotro>();
            }
            lock (QueryService.RegisteredOpenItems)
            {
                return new List<InfoObjectRalvotro>(QueryService.RegisteredOpenItems.Values);
            }
        }
    }
}
