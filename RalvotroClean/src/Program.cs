/*
 * Removes the current user's traces of the Ralvotro HyperSearch install: shortcut files, registry
 * entries under the current user hive, the ClickOnce online application cache, a settings file and
 * a trace log. Main runs these as five steps in a fixed order, each in its own try block. If
 * removing shortcuts or registry entries fails, the error is traced and Main returns at once, so
 * the later steps are skipped. Failures in the cache and settings steps are traced and the next
 * step still runs.
 */
using System;
using System.IO;
using System.Diagnostics;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

using Microsoft.Win32;

namespace RalvotroClean
{
    class Program
    {

        /// <summary>
        /// Path relative to HKEY_CURRENT_USER. Registry names ignore case, so this key is a child
        /// of the vendor key below.
        /// </summary>
        private const string UserRalvotroSubRegistryKey = @"SOFTWARE\DorneRix\RalvotroHyperSearch";
        /// <summary>
        /// The vendor's parent key, removed only when the product key is its last child.
        /// </summary>
        private const string UserBRIDAVANRegistryKey = @"Software\DorneRix";

        static void Main(string[] args)
        {

            #region Clean up shortcuts

                try
                {
                    // The drive holding Windows, such as C:, used to build the all-users Public
                    // and ProgramData paths.
                    string rootDrive = Environment.GetEnvironmentVariable("SystemDrive");



                    string filePath;
                    // The current user's profile folder, for example C:\Users\ana.
                    string userPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

                    #region Startup

                        // Built from the profile path, so only the current user's roaming Startup
                        // folder is checked.
                        filePath = userPath + @"\AppData\Roaming\Microsoft\Windows\Start Menu\Programs\Startup\Ralvotro.lnk";

                        if (File.Exists(filePath))
                            File.Delete(filePath);

                    #endregion

                    #region Desktop

                        // The all-users desktop. The next check covers the current user's own
                        // desktop, so a shortcut in either place is removed.
                        filePath = rootDrive + @"\Users\Public\Desktop\" + "Ralvotro HyperSearch.lnk";

                        if (File.Exists(filePath))
                            File.Delete(filePath);

                        filePath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)
                            + @"\" + "Ralvotro HyperSearch.lnk";

                        if (File.Exists(filePath))
                            File.Delete(filePath);

                    #endregion

                    #region Start menu

                        filePath = rootDrive + @"\ProgramData\Microsoft\Windows\Start Menu\Programs\DorneRix\" + "Ralvotro HyperSearch.lnk";

                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                            // Only files are counted, so the vendor folder goes once the shortcut
                            // was its last file. Directory.Delete without recursion throws if
                            // subfolders remain; the catch then ends Main before the registry
                            // step.
                            string[] files = Directory.GetFiles(rootDrive + @"\ProgramData\Microsoft\Windows\Start Menu\Programs\DorneRix");
                            if (files.Length == 0)
                                Directory.Delete(rootDrive + @"\ProgramData\Microsoft\Windows\Start Menu\Programs\DorneRix");
                        }

                        filePath = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) 
                            + @"\Programs\DorneRix\" + "Ralvotro HyperSearch.lnk";

                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                            var files = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) 
                                + @"\Programs\DorneRix");
                            if (files.Length == 0)
                                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + @"\Programs\DorneRix");

                        }

                    #endregion
                }
                catch (Exception ex)
                {
                    FileOperationsCommon.TraceException(ex, "Uninstallation - Clean up", "Clean up shortcuts", true, GlobalsAkin.ProductVersion);
                    return;
                }

            #endregion

            #region Clean up registry

                RegistryKey mainUserKey = null;
                RegistryKey productKey = null;
                try
                {
                    // Get your RegistryKey
                    mainUserKey = productKey = Registry.CurrentUser.OpenSubKey(UserRalvotroSubRegistryKey, true);
                    // A missing product key means there is nothing to clean, and the whole block
                    // is skipped.
                    if (mainUserKey != null)
                    {
                        if (mainUserKey.GetValue("PSH") != null)
                            mainUserKey.DeleteValue("PSH");

                        if (mainUserKey.GetValue("LPT") != null)
                            mainUserKey.DeleteValue("LPT");

                        if (mainUserKey.GetValue("LPTS") != null)
                            mainUserKey.DeleteValue("LPTS");

                        // mainUserKey is reused for the vendor key while productKey keeps the
                        // first handle, so both handles can be closed in finally.
                        mainUserKey = Registry.CurrentUser.OpenSubKey(UserBRIDAVANRegistryKey, true);

                        // Read before the product key is deleted. A count of 1 means the product
                        // key is the vendor key's only child, so the vendor key will be empty
                        // afterwards.
                        bool okToDeleteBRIDAVANKey = false;
                        if (mainUserKey.GetSubKeyNames().Length == 1)
                            okToDeleteBRIDAVANKey = true;                        

                        // DeleteSubKey removes only a key without subkeys and throws otherwise;
                        // that is traced and ends Main.
                        Registry.CurrentUser.DeleteSubKey(UserRalvotroSubRegistryKey);

                        if (okToDeleteBRIDAVANKey)
                            Registry.CurrentUser.DeleteSubKey(UserBRIDAVANRegistryKey);
                    }
                }
                catch (Exception ex)
                {
                    FileOperationsCommon.TraceException(ex, "Uninstallation - Clean up", "Clean up registry", true, GlobalsAkin.ProductVersion);
                    return;
                }
                finally
                {
                    // Both variables hold the same handle until the vendor key is opened, so the
                    // second close is skipped while they still match.
                    if (productKey != null)
                        productKey.Close();
                    if (mainUserKey != null && mainUserKey != productKey)
                        mainUserKey.Close();
                }

            #endregion

            #region Clean up cache

                try
                {
                    Process process = new Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.WindowStyle = ProcessWindowStyle.Normal;
                    startInfo.FileName = "cmd.exe";
                    // rundll32 calls CleanOnlineAppCache in dfshim, the ClickOnce runtime, which
                    // clears the online application cache; cmd /C exits when it finishes.
                    startInfo.Arguments = "/C rundll32 dfshim CleanOnlineAppCache";
                    process.StartInfo = startInfo;
                    // The process is not waited on, so Main can end while the cache cleanup is
                    // still running.
                    process.Start();
                }
                catch (Exception ex)
                {
                    FileOperationsCommon.TraceException(ex, "Uninstallation - Clean up", "Clean up cache", true, GlobalsAkin.ProductVersion);
                }

            #endregion

            #region Clean up ComSettings

                try
                {
                    // The program's data folder, under the user's documents folder.
                    string partialDocumentsUserPath = GlobalsAkin.AkinDataDirectoryPath;
                    // Gives ...\Documents\RalvotroData\ComSettings.akn.
                    string fullFilePath = partialDocumentsUserPath + @"\ComSettings." + "AKN".ToLowerInvariant() + @"";
                    if (File.Exists(fullFilePath))
                        File.Delete(fullFilePath);
                }
                catch (Exception ex)
                {
                    FileOperationsCommon.TraceException(ex, "Uninstallation - Clean up", "Clean up ComSettings", true, GlobalsAkin.ProductVersion);
                }

            #endregion

            #region Clean up logs

                // Any error in this last step is swallowed with no trace entry.
                try
                {
                    // AppDirectory has no trailing separator, so one is added before the file name.
                    string fullFilePath = GlobalsAkin.AppDirectory + @"\tracedata.log";
                    if (File.Exists(fullFilePath))
                        File.Delete(fullFilePath);
                }
                catch
                {
                }

            #endregion
        }
    }
}
