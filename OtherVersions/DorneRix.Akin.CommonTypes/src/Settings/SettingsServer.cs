using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace DorneRix.Akin.CommonTypes.Settings
{
    /// <summary>
    /// Settings that affect the running state of the application (not server configuration settings, which
    /// should be managed more fine-grained from the application that starts the data service)
    /// </summary>
    [DataContract]
    public class SettingsServer
    {
        Action saveSettingsCallback;

        [DataMember]
        bool justUnlocked = false;

        [DataMember]
        bool suspendEncapsulation = false;

        [DataMember]
        bool activated = false;
        
        public SettingsServer(List<bool> initArgs, Action setSaveSettingsCallback)
        {
            saveSettingsCallback = setSaveSettingsCallback;

            if (initArgs != null)
            {
                if (initArgs.Count > 0)
                {
                    this.justUnlocked = initArgs[0];
                }
                if (initArgs.Count > 1)
                {
                    this.suspendEncapsulation = initArgs[1];
                }
                if (initArgs.Count > 2)
                {
                    this.activated = initArgs[2];
                }
            }

            InitializeDefaultSettings();
        }

        /// <summary>
        /// A change to application settings motivated a new overwrite of available settings
        /// </summary>
        public void InitializeDefaultSettings()
        { }

        /// <summary>
        /// for better encapsulation we'll keep saving in this assembly.
        /// </summary>
        public void Save()
        {
            // there shouldn't have been a way to trigger saving since this is only called when some action is taken to change the settings 
            // (like the user updating the collection in this instance).
            if (this.saveSettingsCallback != null)
            {
                this.saveSettingsCallback();
            }
        }
    }
}
