/*
 * Web browser scan settings, kept like the server settings: the same positional flags and save callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    [DataContract()]
    public class SettingsWebBrowsers : SettingsServer
    {
        public SettingsWebBrowsers(List<Boolean> initArgs, Action setSaveSettingsCallback)
            : base(initArgs, setSaveSettingsCallback)
        {
        }
    }
}
