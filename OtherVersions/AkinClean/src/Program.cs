/*
 * Removes per-user traces of the Akin HyperSearch install in four stages run in order: shortcut
 * files, HKCU registry values and keys, the online application cache, then leftover data and log
 * files. A failure in the shortcut or registry stage is traced and ends Main at once, so later
 * stages are skipped. Failures in the cache and ComSettings stages are traced but do not stop the
 * remaining steps. Failures in the tracedata step are ignored silently.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using DorneRix.Akin.CommonTypes;
using DorneRix.Akin.WCFSharedContracts;

namespace AkinClean
{
    class Program
    {
        private const string UserAkinSubRegistryKey = @"SOFTWARE\DorneRix\AkinHyperSearch";
        private const string UserBRIDAVANRegistryKey = @"Software\DorneRix";

        static void Main(string[] args)
        {
            try
            {
                // SystemDrive is usually a bare drive such as "C:", so the startup path becomes
                // "C:\Users\<name>\AppData\...". This assumes the profile sits under \Users and is
                // named after Environment.UserName.
                string systemDrive = System.Environment.GetEnvironmentVariable("SystemDrive");

                //Clean up Startup
                string startupFile = systemDrive + @"\Users\" + Environment.UserName + @"\AppData\Roaming\Microsoft\Windows\Start Menu\Programs\Startup\Akin.lnk";
                // Each deletion is guarded by File.Exists, so a shortcut that is already gone is
                // not an error and does not end this stage.
                if (File.Exists(startupFile))
                {
                    File.Delete(startupFile);
                }


                //Clean previous desktop icon
                string desktopShortcutPath = systemDrive + @"\Users\Public\Desktop\Akin HyperSearch.lnk";
                if (File.Exists(desktopShortcutPath))
                {
                    File.Delete(desktopShortcutPath);
                }

                // The per-user desktop is checked separately from the Public desktop above,
                // because the shortcut may exist in either place.
                string desktopShortcutPathN = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\Akin HyperSearch.lnk";
                if (File.Exists(desktopShortcutPathN))
                {
                    File.Delete(desktopShortcutPathN);
                }

                //Clean previous Start Menu icon
                string startMenuFolder = systemDrive + @"\ProgramData\Microsoft\Windows\Start Menu\Programs\DorneRix\Akin HyperSearch.lnk";
                if (File.Exists(startMenuFolder))
                {
                    File.Delete(startMenuFolder);
                    string[] files = Directory.GetFiles(systemDrive + @"\ProgramData\Microsoft\Windows\Start Menu\Programs\DorneRix");
                    // The DorneRix start-menu folder is removed only when the shortcut just
                    // deleted was its last file, and only when that shortcut existed.
                    if (files.Length == 0)
                    {
                        Directory.Delete(systemDrive + @"\ProgramData\Microsoft\Windows\Start Menu\Programs\DorneRix");
                    }
                }

                // Repeats the all-users Start Menu logic for the current user's Start Menu,
                // including the removal of an emptied DorneRix folder.
                string startMenuFolderN = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\Programs\\DorneRix\\Akin HyperSearch.lnk";
                if (File.Exists(startMenuFolderN))
                {
                    File.Delete(startMenuFolderN);
                    string[] files = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\Programs\\DorneRix");
                    if (files.Length == 0)
                    {
                        Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\Programs\\DorneRix");
                    }
                }
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Uninstallation - Clean up", "Clean up shortcuts", true, GlobalsAkin.ProductVersion);
                // Returning here skips the registry, cache and file cleanup entirely.
                return;
            }

            //Clean up registry
            RegistryKey softAkinKey = null;
            RegistryKey akinKey = null;
            try
            {                
                // Both variables start on the same AkinHyperSearch key. softAkinKey is later
                // reused for the DorneRix key, and akinKey keeps the first handle so the finally
                // block can close it.
                softAkinKey = akinKey = Registry.CurrentUser.OpenSubKey(UserAkinSubRegistryKey, true);
                if (softAkinKey != null)
                {
                    // Each value is deleted only if present, because RegistryKey.DeleteValue(name)
                    // throws when the value is missing, and that would abort the whole registry
                    // stage.
                    if (softAkinKey.GetValue("PSH") != null)
                    {
                        softAkinKey.DeleteValue("PSH");
                    }
                    if (softAkinKey.GetValue("LPT") != null)
                    {
                        softAkinKey.DeleteValue("LPT");
                    }
                    if (softAkinKey.GetValue("LPTS") != null)
                    {
                        softAkinKey.DeleteValue("LPTS");
                    }
                    //Make sure there are no items in the AkinHyperSearch reg folder to delete.
                    softAkinKey = Registry.CurrentUser.OpenSubKey(UserBRIDAVANRegistryKey, true);
                    bool deleteBRIDAVANSubKey = false;
                    // The DorneRix key is removed only when its sole subkey is AkinHyperSearch;
                    // this count must be read before that subkey is deleted below.
                    if (softAkinKey.GetSubKeyNames().Length == 1)
                    {
                        deleteBRIDAVANSubKey = true;
                    }
                    // DeleteSubKey throws if AkinHyperSearch still has child subkeys. The catch
                    // below then traces the error and returns, leaving the DorneRix key in place.
                    Registry.CurrentUser.DeleteSubKey(UserAkinSubRegistryKey);
                    if (deleteBRIDAVANSubKey)
                    {
                        Registry.CurrentUser.DeleteSubKey(UserBRIDAVANRegistryKey);
                    }
                }
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Uninstallation - Clean up", "Clean up registry", true, GlobalsAkin.ProductVersion);
                return;
            }
            finally
            {
                if (akinKey != null)
                {
                    akinKey.Close();
                }
                // When the DorneRix key was never opened, softAkinKey and akinKey are the same
                // object, and this check stops it from being closed twice.
                if (softAkinKey != null && softAkinKey != akinKey)
                {
                    softAkinKey.Close();
                }
            }

            try
            {
                //Clean up cache
                var cleanCache = new Process();
                ProcessStartInfo procUtility = new ProcessStartInfo();
                procUtility.WindowStyle = ProcessWindowStyle.Normal;
                procUtility.FileName = "cmd.exe";
                // cmd /C runs rundll32 against dfshim's CleanOnlineAppCache entry point and then
                // exits. The process is started but not waited on, so Main may finish before the
                // cache is cleared.
                procUtility.Arguments = "/C rundll32 dfshim CleanOnlineAppCache";
                cleanCache.StartInfo = procUtility;
                cleanCache.Start();
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Uninstallation - Clean up", "Clean up cache", true, GlobalsAkin.ProductVersion);
            }

            try
            {
                string systemDrive = System.Environment.GetEnvironmentVariable("SystemDrive");
                string akinDataFolder = systemDrive + @"\Users\" + Environment.UserName + @"\Documents\AkinData";
                // "AKN".ToLowerInvariant() yields "akn", so the target is
                // Documents\AkinData\ComSettings.akn in the user's profile. Only that file is
                // removed, not the AkinData folder.
                string comSettings = akinDataFolder + "\\ComSettings." + "AKN".ToLowerInvariant();
                if (File.Exists(comSettings))
                {
                    File.Delete(comSettings);
                }
            }
            catch (Exception ex)
            {
                FileOperationsCommon.TraceException(ex, "Uninstallation - Clean up", "Clean up ComSettings", true, GlobalsAkin.ProductVersion);
            }

            //Clean up tracedata log file which is from previous versions
            try
            {
                // The file name is appended with no separator, so this path relies on AppDirectory
                // ending in one. With "C:\App\" it yields "C:\App\tracedata.log".
                string file = GlobalsAkin.AppDirectory +  "tracedata.log";
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch
            {
            }
        }
    }
}
