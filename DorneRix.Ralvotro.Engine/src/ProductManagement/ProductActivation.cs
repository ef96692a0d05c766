/*
 * ProductActivation, written from its callers (EngineManager, frmMain, ProductUpdate): the
 * activation check at engine start, the activation key registration the menu starts, the status
 * the main form reads, and the update server's system information and ping. The product server's
 * address is the "ProductServerAddress" setting of the program's .config file and points at this
 * machine. The server decides every activation: a key is kept only after the server accepted it,
 * and the status is asked of the server each time, so nothing held locally activates the product.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using Microsoft.Win32;

namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    /// <summary>
    /// Checks and registers the product activation with the product server.
    /// </summary>
    public class ProductActivation
    {
        private static ProductActivation instance;
        private const string ActivationRegistryKey = @"Software\Ralvotro\Activation";
        private const string ActivationKeyValueName = "ActivationKey";

        /// <summary>
        /// Address of the product server, from the "ProductServerAddress" setting; this machine
        /// when the setting is missing.
        /// </summary>
        public static string ServerAddress = ConfigurationManager.AppSettings["ProductServerAddress"] ?? "http://127.0.0.1:8765/";

        /// <summary>
        /// Asks the host for the activation key; while it is null no key can be registered.
        /// </summary>
        public static PromptUserForActivationKeyDelegate PromptUserForActivationKeyCallback = null;

        private ProductActivation() { }

        public static ProductActivation Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProductActivation();
                }
                return instance;
            }
        }

        /// <summary>
        /// True only when the product server reports the stored key as activated.
        /// </summary>
        public bool DoActivationCheck()
        {
            ActivationStatus status = CheckActivationStatus();
            return status == ActivationStatus.FullActivated || status == ActivationStatus.TestActivated || status == ActivationStatus.UpgradeIsActivated;
        }

        /// <summary>
        /// Asks the host for a key and sends it to the product server; the key is kept only when
        /// the server accepts it. Returns false when the prompt is cancelled or the server refuses.
        /// </summary>
        public bool StartActivationKeyRegistration(bool isForUpgrade)
        {
            if (PromptUserForActivationKeyCallback == null)
            {
                return false;
            }
            ActivateKeyPromptResult promptResult = PromptUserForActivationKeyCallback(isForUpgrade);
            if (promptResult == null || promptResult.DiagResult != DialogResult.OK || string.IsNullOrEmpty(promptResult.ActivationKey))
            {
                return false;
            }

            ActivationStatus status = RequestActivationStatus(isForUpgrade ? "activateupgrade" : "activate", promptResult.ActivationKey);
            if (status == ActivationStatus.NotActivated || status == ActivationStatus.DeactivatedKey)
            {
                return false;
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ActivationRegistryKey))
            {
                key.SetValue(ActivationKeyValueName, promptResult.ActivationKey);
            }
            return true;
        }

        /// <summary>
        /// The activation status the product server gives for the stored key; NotActivated when no
        /// key is stored or the server cannot be reached.
        /// </summary>
        public static ActivationStatus CheckActivationStatus()
        {
            string activationKey = null;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ActivationRegistryKey))
            {
                if (key != null)
                {
                    activationKey = key.GetValue(ActivationKeyValueName) as string;
                }
            }
            if (string.IsNullOrEmpty(activationKey))
            {
                return ActivationStatus.NotActivated;
            }
            return RequestActivationStatus("activationstatus", activationKey);
        }

        /// <summary>
        /// Reads the update server's system information; null when it cannot be read.
        /// </summary>
        internal static SystemInfo GetSystemInfo()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                using (WebClient client = new WebClient())
                {
                    doc.LoadXml(client.DownloadString(ServerAddress + "systeminfo"));
                }
                SystemInfo systemInfo = new SystemInfo();
                // Each element is named after its property in lower camel case.
                foreach (PropertyInfo property in typeof(SystemInfo).GetProperties())
                {
                    XmlNode node = doc.DocumentElement.SelectSingleNode(char.ToLowerInvariant(property.Name[0]) + property.Name.Substring(1));
                    if (node == null)
                    {
                        continue;
                    }
                    if (property.PropertyType == typeof(DateTime))
                    {
                        DateTime systemTime;
                        if (DateTime.TryParse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out systemTime))
                        {
                            property.SetValue(systemInfo, systemTime, null);
                        }
                    }
                    else
                    {
                        property.SetValue(systemInfo, node.InnerText, null);
                    }
                }
                return systemInfo;
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Get system info", "Failed to read the update server's system information.", true, GlobalsAkin.ProductVersion);
                return null;
            }
        }

        /// <summary>
        /// Tells the product server that this client checked in.
        /// </summary>
        public static void SetPingInformation()
        {
            AKINServerInformation.GetPingSchedule(ServerAddress);
        }

        private static ActivationStatus RequestActivationStatus(string request, string activationKey)
        {
            try
            {
                NameValueCollection values = new NameValueCollection();
                values.Add("activationKey", activationKey);
                values.Add("version", GlobalsAkin.ProductVersion);
                string reply;
                using (WebClient client = new WebClient())
                {
                    reply = Encoding.UTF8.GetString(client.UploadValues(ServerAddress + request, "POST", values));
                }
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(reply);
                XmlNode resultNode = doc.SelectSingleNode("//activationResult");
                ActivationStatus status;
                if (resultNode != null && Enum.TryParse(resultNode.InnerText, out status))
                {
                    return status;
                }
            }
            catch (Exception ex)
            {
                // A refusal (HTTP error) or an unreachable server leaves the product unactivated.
                FileOperationsCommon.TraceException(ex, "Product activation", "The product server did not activate the key.", true, GlobalsAkin.ProductVersion);
            }
            return ActivationStatus.NotActivated;
        }
    }
}
