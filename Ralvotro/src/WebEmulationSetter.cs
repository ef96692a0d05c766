/*
 * Makes the WebBrowser controls of this program render in the current Internet Explorer mode
 * instead of IE7 compatibility: writes the program's FEATURE_BROWSER_EMULATION value for the user.
 */
using Microsoft.Win32;

namespace DorneRix.Ralvotro
{
    public class WebEmulationSetter
    {
        private const string BrowserEmulationKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
        private const int InternetExplorer11Mode = 11001;

        public WebEmulationSetter(string applicationName)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BrowserEmulationKey))
            {
                key.SetValue(applicationName + ".exe", InternetExplorer11Mode, RegistryValueKind.DWord);
            }
        }
    }
}
