// RalvotroClean.exe run as its own process under Mono. SystemDrive points at a temporary
// folder standing for the system drive; HKCU (Mono's registry) and the data folder are under the test's HOME.
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Ralvotro.Tests.Clean
{
    /// <summary>
    /// Each test runs the cleaner as a separate mono process, with SystemDrive set to a fresh
    /// temporary folder of its own.
    /// </summary>
    public class CleanTests
    {
        private const string ProductKey = @"SOFTWARE\DorneRix\RalvotroHyperSearch";
        private static readonly string AppDirectory = Path.GetDirectoryName(typeof(CleanTests).Assembly.Location);

        private static int RunClean(string systemDrive)
        {
            // The program path is quoted so that spaces in the directory survive argument parsing.
            // UseShellExecute must be false for EnvironmentVariables to take effect.
            var startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDirectory, "RalvotroClean.exe") + "\"") { UseShellExecute = false };
            startInfo.EnvironmentVariables["SystemDrive"] = systemDrive;
            using (Process process = Process.Start(startInfo))
            {
                // The cleaner has 60 s to exit, and the test fails if it is still running.
                Assert.True(process.WaitForExit(60000));
                return process.ExitCode;
            }
        }

        private static string NewSystemDrive()
        {
            // The "N" format gives 32 hex digits without hyphens, so every call gets its own
            // folder.
            string drive = Path.Combine(Path.GetTempPath(), "ralvotro-drive-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(drive);
            return drive;
        }

        [Fact]
        public void RemovesSettingsRegistryValuesAndTraceLog()
        {
            string drive = NewSystemDrive();
            // The program's data folder, as Program.Main makes it (the documents folder is HOME under Mono).
            string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\RalvotroData";
            Directory.CreateDirectory(dataFolder);
            File.WriteAllText(Path.Combine(dataFolder, "ComSettings.akn"), "settings");
            File.WriteAllText(Path.Combine(AppDirectory, "tracedata.log"), "trace");
            // Three values are seeded under the product key so the run has registry data to
            // remove.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProductKey))
            {
                key.SetValue("PSH", "1");
                key.SetValue("LPT", "2");
                key.SetValue("LPTS", "3");
            }

            // A run with data present must exit 0 and remove the settings file, the trace log
            // beside the executable and the whole product key.
            Assert.Equal(0, RunClean(drive));
            Assert.False(File.Exists(Path.Combine(dataFolder, "ComSettings.akn")));
            Assert.False(File.Exists(Path.Combine(AppDirectory, "tracedata.log")));
            Assert.Null(Registry.CurrentUser.OpenSubKey(ProductKey));
        }

        [Fact]
        public void CleanMachineExitsZero()
        {
            // With nothing to remove, the cleaner must still exit 0.
            Assert.Equal(0, RunClean(NewSystemDrive()));
        }
    }
}
