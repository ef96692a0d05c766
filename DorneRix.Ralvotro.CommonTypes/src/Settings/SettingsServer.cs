/*
 * Server settings with the same positional flags and save callback as the UI settings, but with no
 * settings properties of their own. InitializeDefaultSettings does nothing, and Save just invokes
 * the supplied callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DorneRix.Ralvotro.CommonTypes;
			
namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    [DataContract()]
    public class SettingsServer
    {
        #region Constructors

        /// <summary>
        /// Only the three flags are data members. The callback is not, so a deserialized instance
        /// has no callback and Save does nothing.
        /// </summary>
        Action saveSettingsCallback;
        [DataMember()]
        Boolean justUnlocked = false;
        [DataMember()]
        Boolean suspendEncapsulation = false;
        [DataMember()]
        Boolean activated = false;

        /// <summary>
        /// Flags are taken from indexes 0 to 2. A null or shorter list leaves the remaining flags
        /// false.
        /// </summary>
        public SettingsServer(List<Boolean> initArgs, Action setSaveSettingsCallback)
        {
            this.saveSettingsCallback = setSaveSettingsCallback;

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

            this.InitializeDefaultSettings();
        }

        #endregion Constructors

        #region Methods

        public void InitializeDefaultSettings()
        { 
        }

        public void Save()
        {
            if (this.saveSettingsCallback != null)
            {
                this.saveSettingsCallback();
            }
        }

        #endregion Methods
    }
}
