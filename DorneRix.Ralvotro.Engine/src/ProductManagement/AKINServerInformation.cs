/*
 * Talks to the vendor's web server over HTTP. GetServerInformation downloads an XML document and
 * reads the server time, updater version, download location and new-document location into a
 * ServerSettings. PostClientInformation sends registration fields as a form post. GetPingSchedule
 * posts a fixed body and cuts a six-character schedule value out of the reply. The three methods
 * share no state: each takes its URL from the caller and opens its own request. Failures propagate
 * from the first method, are partly traced in the second and are swallowed in the third.
 */
using System;
using System.Net;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using System.Reflection;

namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    /// <summary>
    /// This class used to fetch and post server information in an HTTP sense, analgous to accessing the
    /// AKIN sql server database through a query.
    /// </summary>
    public class AKINServerInformation
    {

        private const string Delimiter = "&";

        public static ServerSettings GetServerInformation(string sURL)
        {
            // A null or empty URL is rejected with ArgumentNullException before any network
            // access.
            if (string.IsNullOrEmpty(sURL))
            {
                throw new ArgumentNullException("sURL");
            }

            ServerSettings ret = new ServerSettings();

            // Sends the current Windows user's default credentials, so a server using integrated
            // authentication can accept the request.
            WebClient Client = new WebClient();
            Client.Credentials = CredentialCache.DefaultCredentials;
            Client.UseDefaultCredentials = true;

            // The whole body is read into memory before parsing; network errors here propagate to
            // the caller.
            Stream strm = null;
            StreamReader sr = null;
            try
            {
            strm = Client.OpenRead(sURL);
            sr = new StreamReader(strm);
            string sXML = sr.ReadToEnd();

            
            // The document is validated against the DTD it declares, and with XmlResolver null no
            // external resource is resolved; no validation handler is attached, so validation
            // errors surface as exceptions.
            XmlReaderSettings rs = new XmlReaderSettings();
            rs.DtdProcessing = DtdProcessing.Parse;
            rs.ValidationType = ValidationType.DTD; //added Oct 30, 2012
            rs.XmlResolver = null;

            using (XmlReader xr = XmlReader.Create(new StringReader(sXML), rs))
            {
                // ReadToFollowing only moves forward, so the four elements must appear in this
                // order; if one is missing the reader ends off an element and
                // ReadElementContentAsString throws.
                xr.ReadToFollowing("systemTime");
                string sTime = xr.ReadElementContentAsString();
                // Convert.ToDateTime parses with the current culture, so the server's date text
                // must match it; text it cannot read throws FormatException.
                DateTime dtDava = Convert.ToDateTime(sTime);
                ret.SystemTime = dtDava;

                xr.ReadToFollowing("updaterVersion");
                string sVersion = xr.ReadElementContentAsString();
                Version UpdaterVersion = new Version(sVersion);
                ret.UpdateVersion = UpdaterVersion;

                xr.ReadToFollowing("downloadLocation");
                string sDownloadURL = xr.ReadElementContentAsString();
                ret.DownloadLocation = sDownloadURL;

                xr.ReadToFollowing("newDocumentLocation");
                string sNewDocURL = xr.ReadElementContentAsString();
                ret.NewDocumentLocation = sNewDocURL;   
            }

            }
            finally
            {
                if (sr != null) sr.Close();
                if (strm != null) strm.Close();
                Client.Dispose();
            }
            return ret;
        }

        public static void PostClientInformation(string sURL, string userID, string productCode, string skuCode, string version, string seqNumber, string macAddress)
        {

            // Every field except macAddress must be non-empty; a null macAddress is joined in as
            // an empty value.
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

            //package as HttpPost
            string strContent = "userID=" + WebUtility.UrlEncode(userID) +
                "&productCode=" + WebUtility.UrlEncode(productCode) +
                "&skuCode=" + WebUtility.UrlEncode(skuCode) +
                "&version=" + WebUtility.UrlEncode(version) +
                "&seqNumber=" + WebUtility.UrlEncode(seqNumber)+
                "&macAddress=" + WebUtility.UrlEncode(macAddress);

            // Each value is URL-encoded, so an '&', '=', '+' or space in it stays inside its field.
            // ContentLength below counts the UTF-8 bytes that StreamWriter writes.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sURL);

            // Set the Method property of the request to POST.
            request.Method = "POST";
            // Set the ContentLength property of the WebRequest.
            request.ContentLength = System.Text.Encoding.UTF8.GetByteCount(strContent);
            // Set the ContentType property of the WebRequest.
            request.ContentType = "application/x-www-form-urlencoded";

            StreamWriter writer = null;
            // Closing the writer flushes the body and closes the request stream, which has to
            // happen before GetResponse.
            writer = new StreamWriter(request.GetRequestStream());

            writer.Write(strContent);
            writer.Close();

            try
            {
                // The reply body is read and then discarded. Only a failure to get or read the
                // response is traced here; errors opening the request stream above propagate to
                // the caller.
                WebResponse response = request.GetResponse();
                Stream dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                reader.Close();
                response.Close();
            }
            catch (Exception exc)
            {
                FileOperationsCommon.TraceException(exc, MethodBase.GetCurrentMethod().Name, "Get response from server.", true, GlobalsAkin.ProductVersion);
            }
        }

        public static string GetPingSchedule(string sURL)
        {
            // Stays empty unless a schedule is found, and is also the value returned on any
            // failure.
            string sFreq=string.Empty;
            WebResponse response = null;
            StreamReader reader = null;

            try
            {
                // Create a request using a URL that can receive a post.
                WebRequest request = WebRequest.Create(sURL);
                // Set type to post with the HTTP protocol.
                request.Method = "POST";

                // The body is the fixed text "Ping", 4 bytes in UTF-8, and that count becomes
                // ContentLength.
                string sData = "Ping";

                // Create POST data and convert it to a byte array.
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(sData);

                // Set the ContentType property of the WebRequest.
                request.ContentType = "application/x-www-form-urlencoded";
                // Set the ContentLength property of the WebRequest.
                request.ContentLength = byteArray.Length;

                // Get the request stream.
                Stream dataStream = request.GetRequestStream();
                // Write the data to the request stream.
                dataStream.Write(byteArray, 0, byteArray.Length);
                // Close the Stream object.
                dataStream.Close();

                // Get the response.
                response = request.GetResponse();
                // Display the status.
                Console.WriteLine(((HttpWebResponse)response).StatusDescription);
                // Get the stream containing content returned by the server.
                dataStream = response.GetResponseStream();
                // Open the stream using a StreamReader for easy access.
                reader = new StreamReader(dataStream);
                // Read the content.
                string responseFromServer = reader.ReadToEnd();

                if (!string.IsNullOrEmpty(responseFromServer) && responseFromServer.Contains("<CheckSchedule>"))
                {
                    // 15 is the length of "<CheckSchedule>", so iStart lands on the first
                    // character after the tag. For the reply
                    // "<r><CheckSchedule>000060</CheckSchedule>", the tag starts at 3, iStart
                    // becomes 18 and "000060" is returned.
                    int iStart = responseFromServer.IndexOf("<CheckSchedule>");
                    iStart += 15;

                    // Exactly six characters are taken; a reply that ends sooner makes Substring
                    // throw, and the catch below turns that into an empty result.
                    sFreq = responseFromServer.Substring(iStart, 6);
                }

            }
            catch (Exception)
            {
                //suppress exceptions
            }
            finally
            {
                // Clean up the streams.
                if (reader != null) reader.Close();
                if (response != null) response.Close();
            }

            // An empty string means no schedule was read: the reply was empty or had no schedule
            // tag, or a step threw, which includes a null or invalid URL.
            return sFreq;


        }

    }
}
