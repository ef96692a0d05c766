/*
 * Outlook scan settings, kept like the server settings: the same positional flags and save callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    [DataContract()]
    public class SettingsOutlook : SettingsServer
    {
        public SettingsOutlook(List<Boolean> initArgs, Action setSaveSettingsCallback)
            : base(initArgs, setSaveSettingsCallback)
        {
        }
    }
}
