/*
 * Talks to a remote server over HTTP for three separate jobs, each a static call that shares no
 * state with the others beyond the field delimiter. GetServerInformation downloads an XML document
 * and copies four values from it into a ServerSettings object. PostClientInformation sends client
 * identifiers as a URL-encoded form POST and discards the reply. GetPingSchedule posts a fixed
 * body and pulls a six-character value out of the reply. The first two throw on an empty URL,
 * while the ping call turns every failure into an empty string.
 */
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;

namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    public class AKINServerInformation
    {
        /// <summary>
        /// Joins the key=value pairs of the form body; the last pair gets none, so the body never
        /// ends with it.
        /// </summary>
        private const string Delimiter = @"&";

        /// <summary>
        /// Downloads the whole body first, then parses it from a string. The four elements are read
        /// in sequence by a forward-only reader, so they must appear in the document in this order.
        /// Exceptions from the download or the parsing reach the caller after cleanup.
        /// </summary>
        public static ServerSettings GetServerInformation(string sURL)
        {
            if (string.IsNullOrEmpty(sURL))
            {
                throw new ArgumentNullException("sURL");
            }

            ServerSettings sSettings = new ServerSettings();
            WebClient myWebClient = new WebClient();
            Stream myStream = null;
            StreamReader reader = null;
            try
            {
                // Requests go out under the identity of the current process user.
                myWebClient.Credentials = CredentialCache.DefaultCredentials;
                myWebClient.UseDefaultCredentials = true;
                myStream = myWebClient.OpenRead(sURL);

                reader = new StreamReader(myStream);
                string fileXML = reader.ReadToEnd();
                var settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.ValidationType = ValidationType.DTD;
                settings.XmlResolver = null;
                using (XmlReader xmlContent = XmlReader.Create(new StringReader(fileXML), settings))
                {
                    xmlContent.ReadToFollowing("systemTime");
                    string serverTime = xmlContent.ReadElementContentAsString();
                    // Parsed with the current culture's date rules, so the text must be in a
                    // format that culture accepts.
                    DateTime systemTime = Convert.ToDateTime(serverTime);
                    sSettings.SystemTime = systemTime;

                    xmlContent.ReadToFollowing("updaterVersion");
                    string updaterVersion = xmlContent.ReadElementContentAsString();
                    // Expects two to four dot-separated numbers, such as "2.1.0"; any other text
                    // throws.
                    Version versionInfo = new Version(updaterVersion);
                    sSettings.UpdateVersion = versionInfo;

                    xmlContent.ReadToFollowing("downloadLocation");
                    string downloadLocation = xmlContent.ReadElementContentAsString();
                    sSettings.DownloadLocation = downloadLocation;

                    xmlContent.ReadToFollowing("newDocumentLocation");
                    string newDocLocation = xmlContent.ReadElementContentAsString();
                    sSettings.NewDocumentLocation = newDocLocation;
                }
            }
            finally
            {
                // The reader and the stream are closed separately because either may still be null
                // if OpenRead or the reader constructor failed.
                if (reader != null)
                {
                    reader.Close();
                }

                if (myStream != null)
                {
                    myStream.Close();
                }

                myWebClient.Dispose();
            }

            return sSettings;
        }

        /// <summary>
        /// Every argument except macAddress must be non-empty. They are checked in order, and the
        /// first one that fails throws ArgumentNullException naming it.
        /// </summary>
        public static void PostClientInformation(string sURL, string userID, string productCode, string skuCode, string version,
            string seqNumber, string macAddress)
        {
            if (string.IsNullOrEmpty(sURL))
            {
                throw new ArgumentNullException("sURL");
            }

            if (string.IsNullOrEmpty(userID))
            {
                throw new ArgumentNullException("userID");
            }

            if (string.IsNullOrEmpty(productCode))
            {
                throw new ArgumentNullException("productCode");
            }

            if (string.IsNullOrEmpty(skuCode))
            {
                throw new ArgumentNullException("skuCode");
            }

            if (string.IsNullOrEmpty(version))
            {
                throw new ArgumentNullException("version");
            }

            if (string.IsNullOrEmpty(seqNumber))
            {
                throw new ArgumentNullException("seqNumber");
            }

            //send the data to the server
            string sData = @"userID=" + WebUtility.UrlEncode(userID) + Delimiter;
            // Each value is URL-encoded so that characters like & or = inside it cannot split
            // fields; for example, userID "a b&c" becomes userID=a+b%26c&.
            sData += @"productCode=" + WebUtility.UrlEncode(productCode) + Delimiter;
            sData += @"skuCode=" + WebUtility.UrlEncode(skuCode) + Delimiter;
            sData += @"version=" + WebUtility.UrlEncode(version) + Delimiter;
            sData += @"seqNumber=" + WebUtility.UrlEncode(seqNumber) + Delimiter;
            sData += @"macAddress=" + WebUtility.UrlEncode(macAddress);

            HttpWebRequest hwr = (HttpWebRequest)WebRequest.Create(sURL);
            hwr.Method = "POST";
            // Counts the UTF-8 bytes of the body, matching what the StreamWriter below writes.
            hwr.ContentLength = Encoding.UTF8.GetByteCount(sData);
            hwr.ContentType = "application/x-www-form-urlencoded";
            StreamWriter stOut = null;
            // The body is written and the stream closed before the response is requested, and this
            // happens outside the try, so failures while sending reach the caller.
            stOut = new StreamWriter(hwr.GetRequestStream());
            stOut.Write(sData);
            stOut.Close();
            try
            {
                using (WebResponse webresponse = hwr.GetResponse())
                {
                    Stream stream = webresponse.GetResponseStream();
                    using (StreamReader stIn = new StreamReader(stream))
                    {
                        // The reply is read to the end and then ignored; only the completion of
                        // the request matters.
                        stIn.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in getting or reading the reply are traced and not rethrown, so the
                // caller sees a normal return.
                FileOperationsCommon.TraceException(ex, MethodBase.GetCurrentMethod().Name, "Get response from server.", true, GlobalsAkin.ProductVersion);
            }
        }

        /// <summary>
        /// Returns the six characters that follow &lt;CheckSchedule&gt; in the reply. It returns an
        /// empty string when the tag is absent or when anything fails, including a null or invalid
        /// URL.
        /// </summary>
        public static string GetPingSchedule(string sURL)
        {
            string retVal = string.Empty;

            try
            {
                WebRequest request = WebRequest.Create(sURL);
                request.Method = "POST";

                string postData = "Ping";

                // The body is the fixed text Ping, and its byte count sets ContentLength.
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byteArray.Length;
                Stream dataStream = request.GetRequestStream();

                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                using (WebResponse response = request.GetResponse())
                {
                    // Writes the HTTP status text to the console; the cast assumes the URL is
                    // HTTP.
                    Console.WriteLine(((HttpWebResponse)response).StatusDescription);
                    Stream stream = response.GetResponseStream();
                    using (StreamReader stIn = new StreamReader(stream))
                    {
                        string responseData = stIn.ReadToEnd();
                        if (!string.IsNullOrEmpty(responseData))
                        {
                            int schedule = responseData.IndexOf("<CheckSchedule>");
                            if (schedule >= 0)
                            {
                                // Skips the 15 characters of the opening tag itself, so the index
                                // points at the value.
                                schedule += 15;
                                // Takes exactly six characters after the tag. If the tag is absent, the
                                // result stays empty. A short reply makes Substring throw, and
                                // the catch turns that into an empty result.
                                retVal = responseData.Substring(schedule, 6);
                            }
                        }

                        stIn.Close();
                    }

                    response.Close();
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }
    }
}
