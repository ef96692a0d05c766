// .NET CLR
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.IO;
using System.Threading;
using System.Text;

namespace DorneRix.Akin.CommonTypes
{
    /// <summary>
    /// Object that uses the HTTP to send and receive licence control information
    /// </summary>
    public class InfoServerComm
    {
        private const string Delimiter = "&";
        /// <summary>
        /// PhysicalAddress.ToString gives hex digits without separators, so a six-byte MAC address
        /// yields 12 characters; shorter strings are skipped.
        /// </summary>
        private const int MIN_MAC_ADDR_LENGTH = 12;
        
        /// <summary>
        /// Builds a form-encoded body of client identity fields and POSTs it to sURL. PostingInfo
        /// is true while the call runs, and HostInfoPosted becomes true once any response arrives.
        /// </summary>
        public static void PostClientInformation(string sURL, 
                                                 string userID,
                                                 string productCode, 
                                                 string skuCode, 
                                                 string version, 
                                                 string seqNumber,
                                                 string macAddress,
                                                 string clientsProductVersion,
                                                 string computerUserName = "",
                                                 string messageCode = "",
                                                 string addInfo = "")
        {
            Globals.PostingInfo = true;

            // Only the URL is required; any other null argument is turned into an empty string.
            if (string.IsNullOrEmpty(sURL)) throw new ArgumentNullException("sURL");
            if (userID == null) userID = string.Empty;
            if (productCode == null) productCode = string.Empty;
            if (skuCode == null) skuCode = string.Empty;
            if (version == null) version = string.Empty;
            if (seqNumber == null) seqNumber = string.Empty;
            if (computerUserName == null) computerUserName = string.Empty;
            if (messageCode == null) messageCode = string.Empty;
            // With no MAC address supplied, the address of the fastest suitable network interface
            // is used instead.
            if (string.IsNullOrEmpty(macAddress)) macAddress = InfoServerComm.GetMacAddress();
            if (addInfo == null) addInfo = string.Empty;

            string localIps = InfoServerComm.GetLocalIPAddressesURLEncoded();

            if (!string.IsNullOrEmpty(messageCode))
            {
                // Only spaces in messageCode are escaped here; every other value goes into the
                // body unchanged.
                messageCode = messageCode.Replace(" ", "%20");
            }

            // The body is made of key=value pairs joined by "&", for example
            // "userID=u1&productCode=p1&...".
            string postData = "userID=" + userID + "&productCode=" + productCode + "&skuCode=" + skuCode + "&version=" + version + "&seqNumber="
                + seqNumber + "&macAddress=" + macAddress + "&userName=" + computerUserName + "&localIps=" + localIps + "&messageCode=" + messageCode + "&addINfo=" + addInfo;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sURL);
            
            request.Method = "POST";
            request.ContentLength = postData.Length;
            
            request.ContentType = "application/x-www-form-urlencoded";
            
            StreamWriter stOut = null;

            // The body is written and its stream closed before GetResponse, which waits for the
            // server's reply.
            stOut = new StreamWriter(request.GetRequestStream());
            stOut.Write(postData);
            stOut.Close();

            // Only the response step is guarded; any failure there is ignored, and HostInfoPosted
            // then stays unchanged.
            try
            {
                WebResponse response = request.GetResponse();
                // Set as soon as a response object comes back, before its body has been read.
                Globals.HostInfoPosted = true;

                Stream stIn = response.GetResponseStream();
                StreamReader strRdr = new StreamReader(stIn);
                // The reply text is read but not used.
                string strResult = strRdr.ReadToEnd();
            }
            catch (Exception exc)
            {
            }

            Globals.PostingInfo = false;
        }

        /// <summary>
        /// Runs PostClientInformation on a new background thread, so the caller does not wait and
        /// the thread does not keep the process alive. Any exception is swallowed inside the
        /// thread.
        /// </summary>
        public static void PostClientInformationAsync(string sURL, 
                                                 string userID,
                                                 string productCode, 
                                                 string skuCode, 
                                                 string version, 
                                                 string seqNumber,
                                                 string macAddress,
                                                 string clientsProductVersion,
                                                 string computerUserName = "",
                                                 string messageCode = "",
                                                 string addInfo = "")
        {
            Thread t = new Thread(new ThreadStart(() =>
            {
                try
                {
                    PostClientInformation(sURL, userID, productCode, skuCode, version, seqNumber, macAddress, clientsProductVersion, computerUserName, messageCode, addInfo);
                }
                catch (Exception) { }
            }));

            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Returns the MAC address of the network interface with the highest reported Speed, or an
        /// empty string if none qualifies or enumeration fails.
        /// </summary>
        public static string GetMacAddress()
        {
            string macAddress = string.Empty;
            try
            {
                long maxSpeed = -1;

                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    string tempMac = nic.GetPhysicalAddress().ToString();
                    // The comparison is strict, so when two interfaces report the same speed the
                    // first one stays. For example, an adapter at 1,000,000,000 beats one at
                    // 300,000,000.
                    if (nic.Speed > maxSpeed &&
                        !string.IsNullOrEmpty(tempMac) &&
                        tempMac.Length >= MIN_MAC_ADDR_LENGTH)
                    {
                        maxSpeed = nic.Speed;
                        macAddress = tempMac;
                    }
                }
            }
            catch (Exception) { }
            return macAddress;
        }

        /// <summary>
        /// Lists the addresses that DNS returns for the local host name, converted with MapToIPv4,
        /// as one percent-escaped string.
        /// </summary>
        public static string GetLocalIPAddressesURLEncoded()
        {
            string strHostName = "";
            strHostName = System.Net.Dns.GetHostName();

            IPHostEntry ipEntry = System.Net.Dns.GetHostEntry(strHostName);

            IPAddress[] addr = ipEntry.AddressList;

            StringBuilder sb = new StringBuilder(100);

            // When the host resolves to no addresses, an empty string is returned.
            if (addr.Length > 0)
            {
                foreach (IPAddress ipAddr in addr)
                {
                    // Each address is followed by "-", so the result keeps a trailing separator.
                    sb.Append(ipAddr.MapToIPv4().ToString() + "-");
                }
            }
            else
            {
                return string.Empty;
            }

            string encodedResult = sb.ToString().Replace(".", "%2E").Replace("-", "%2D");
            return encodedResult;
        }

        /// <summary>
        /// POSTs the word "Ping" to sURL and takes the six characters that follow the
        /// "&lt;CheckSchedule&gt;" tag in the reply.
        /// </summary>
        public static string GetPingSchedule(string sURL)
        {
            string goSchedule = string.Empty;
            try
            {
                WebRequest request = WebRequest.Create(sURL);

                request.Method = "POST";

                string postData = "Ping";

                byte[] bData = System.Text.Encoding.UTF8.GetBytes(postData);

                request.ContentType = "application/x-www-form-urlencoded";

                // ContentLength is the UTF-8 byte count of the body, which is 4 for "Ping".
                request.ContentLength = bData.Length;

                Stream stOut = request.GetRequestStream();
                stOut.Write(bData, 0, bData.Length);
                stOut.Close();

                WebResponse response = request.GetResponse();
                Console.WriteLine(((HttpWebResponse)response).StatusDescription);

                Stream stIn = response.GetResponseStream();
                StreamReader strRdr = new StreamReader(stIn);
                string strResult = strRdr.ReadToEnd();
                if (!string.IsNullOrEmpty(strResult))
                {
                    int scheduleStart = strResult.IndexOf("<CheckSchedule>");
                    // "<CheckSchedule>" is 15 characters long, so this moves the index from the
                    // start of the tag to the first character after it.
                    scheduleStart = scheduleStart + 15;
                    goSchedule = strResult.Substring(scheduleStart, 6);
                }
                strRdr.Close();
                response.Close();
            }
            catch (Exception exc)
            {
            }
            // Stays empty when the reply body is empty or when any step throws, because the catch
            // discards the error.
            return goSchedule;
        }
    }
}
