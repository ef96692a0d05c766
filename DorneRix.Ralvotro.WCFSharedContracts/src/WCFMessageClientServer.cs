/*
 * Message envelope with an id, key/value content pairs and info objects. The constructor makes
 * Content an empty list and leaves InfoObjects null, while MessageId starts empty. The setters
 * accept any value, null included.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract]
    public class WcfMessageClientServer
    {
        private string messageId = string.Empty;
        private IEnumerable<KeyValuePair<string, string>> content;
        private IEnumerable<InfoObjectRalvotro> infoObjects;
        /// <summary>
        /// The data contract serializer skips this constructor, so a received message with no
        /// Content leaves it null, not empty.
        /// </summary>
        public WcfMessageClientServer()
        {
            content = new List<KeyValuePair<string, string>>();
        }
        [DataMember]
        public string MessageId
        {
            get
            {
                return messageId;
            }
            set
            {
                messageId = value;
            }
        }
        [DataMember]
        public IEnumerable<InfoObjectRalvotro> InfoObjects
        {
            get
            {
                return infoObjects;
            }
            set
            {
                infoObjects = value;
            }
        }
        [DataMember]
        public IEnumerable<KeyValuePair<string, string>> Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
            }
        }
    }
}
