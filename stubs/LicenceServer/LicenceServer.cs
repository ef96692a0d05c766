// Stand-in for the product's licence/update server, which can't be had: a small HTTP listener on
// 127.0.0.1 that the tests (or `mono LicenceServer.exe [port]`) start, and that the engine's server
// settings point at. It answers by the last segment of the request path:
//   POST with body "Ping" (any path)  -> "<CheckSchedule>000060</CheckSchedule>" (AKINServerInformation.GetPingSchedule)
//   .../activate*, .../activation*   -> 403 and <activationResult>Refused</activationResult>: every activation is refused
//   .../systeminfo                    -> the update-check answer, one element per SystemInfo property
//                                        (systemTime, updaterVersion, applicationVersion, mandatoryUpdate, downloadLocation,
//                                        updateFileName, updateFileHash, updateMsiFileName, updateMsiFileHash,
//                                        updateInitFileName, updateInitFileHash, serverStatus, postStatus, checkInterval)
//   .../download/<file>               -> the bytes of the update files named there (hashes above are their SHA-256)
//   other POST (client information)   -> "OK"
//   other GET (server information)    -> systemTime, updaterVersion, downloadLocation, newDocumentLocation with an
//                                        internal DTD (AKINServerInformation.GetServerInformation)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace LicenceServer
{
    public class LicenceServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private Thread thread;

        public LicenceServer(int port)
        {
            Port = port;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            ApplicationVersion = "1.0.0.0";
            UpdaterVersion = "1.0.0.0";
            MandatoryUpdate = string.Empty;
            files["RalvotroUpdater.exe"] = Encoding.ASCII.GetBytes("updater stand-in");
            files["Ralvotro.msi"] = Encoding.ASCII.GetBytes("msi stand-in");
            files["InstallSettings.inf"] = Encoding.ASCII.GetBytes("settings stand-in");
        }

        public int Port { get; private set; }

        public string BaseUrl { get; private set; }

        /// <summary>
        /// The version the update-check answer offers; above the running version means an update is available.
        /// </summary>
        public string ApplicationVersion { get; set; }

        public string UpdaterVersion { get; set; }

        public string MandatoryUpdate { get; set; }

        public int ActivationRequestsRefused { get; private set; }

        public int PingsAnswered { get; private set; }

        public static LicenceServer Start(int port)
        {
            LicenceServer server = new LicenceServer(port);
            server.listener.Prefixes.Add(server.BaseUrl);
            server.listener.Start();
            server.thread = new Thread(server.Listen) { IsBackground = true };
            server.thread.Start();
            return server;
        }

        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? Convert.ToInt32(args[0], CultureInfo.InvariantCulture) : 8765;
            using (LicenceServer server = Start(port))
            {
                Console.WriteLine("Licence server stand-in listening on " + server.BaseUrl + " (Enter stops it)");
                Console.ReadLine();
            }
            return 0;
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body = string.Empty;
            if (request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
                {
                    body = reader.ReadToEnd();
                }
            }
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string last = path.Substring(path.LastIndexOf('/') + 1).ToLowerInvariant();

            if (request.HttpMethod == "POST" && body == "Ping")
            {
                PingsAnswered++;
                Send(context, 200, "text/xml", Encoding.UTF8.GetBytes("<PingResponse><CheckSchedule>000060</CheckSchedule></PingResponse>"));
            }
            else if (last.StartsWith("activat", StringComparison.Ordinal) || path.ToLowerInvariant().Contains("/activat"))
            {
                ActivationRequestsRefused++;
                Send(context, 403, "text/xml", Encoding.UTF8.GetBytes("<activationResult>Refused</activationResult>"));
            }
            else if (last == "systeminfo")
            {
                Send(context, 200, "text/xml", Encoding.UTF8.GetBytes(SystemInfoXml()));
            }
            else if (path.ToLowerInvariant().Contains("/download/"))
            {
                byte[] bytes;
                if (files.TryGetValue(last, out bytes))
                {
                    Send(context, 200, "application/octet-stream", bytes);
                }
                else
                {
                    Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
                }
            }
            else if (request.HttpMethod == "POST")
            {
                Send(context, 200, "text/plain", Encoding.UTF8.GetBytes("OK"));
            }
            else
            {
                Send(context, 200, "text/xml", Encoding.UTF8.GetBytes(ServerInformationXml()));
            }
        }

        private string ServerInformationXml()
        {
            return "<?xml version=\"1.0\"?>\n" +
                "<!DOCTYPE serverInformation [\n" +
                "<!ELEMENT serverInformation (systemTime, updaterVersion, downloadLocation, newDocumentLocation)>\n" +
                "<!ELEMENT systemTime (#PCDATA)>\n<!ELEMENT updaterVersion (#PCDATA)>\n" +
                "<!ELEMENT downloadLocation (#PCDATA)>\n<!ELEMENT newDocumentLocation (#PCDATA)>\n]>\n" +
                "<serverInformation><systemTime>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "</systemTime>" +
                "<updaterVersion>" + UpdaterVersion + "</updaterVersion>" +
                "<downloadLocation>" + BaseUrl + "download/</downloadLocation>" +
                "<newDocumentLocation>" + BaseUrl + "documents/</newDocumentLocation></serverInformation>";
        }

        private string SystemInfoXml()
        {
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\"?>\n<systemInfo>");
            Element(xml, "systemTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            Element(xml, "updaterVersion", UpdaterVersion);
            Element(xml, "applicationVersion", ApplicationVersion);
            Element(xml, "mandatoryUpdate", MandatoryUpdate);
            Element(xml, "downloadLocation", BaseUrl + "download/");
            Element(xml, "updateFileName", "RalvotroUpdater.exe");
            Element(xml, "updateFileHash", Hash("RalvotroUpdater.exe"));
            Element(xml, "updateMsiFileName", "Ralvotro.msi");
            Element(xml, "updateMsiFileHash", Hash("Ralvotro.msi"));
            Element(xml, "updateInitFileName", "InstallSettings.inf");
            Element(xml, "updateInitFileHash", Hash("InstallSettings.inf"));
            Element(xml, "serverStatus", "OK");
            Element(xml, "postStatus", "OK");
            Element(xml, "checkInterval", "000060");
            return xml.Append("</systemInfo>").ToString();
        }

        private static void Element(StringBuilder xml, string name, string value)
        {
            xml.Append('<').Append(name).Append('>').Append(value).Append("</").Append(name).Append('>');
        }

        private string Hash(string fileName)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(files[fileName])).Replace("-", string.Empty);
            }
        }

        private static void Send(HttpListenerContext context, int status, string contentType, byte[] bytes)
        {
            context.Response.StatusCode = status;
            // Each answer closes its connection: a kept-alive one that this listener no longer serves left the
            // client's next request waiting for its timeout.
            context.Response.KeepAlive = false;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        public void Dispose()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
        }
    }
}
