/*
 * Application UI settings stored as a data contract: source and target directory paths, a last-run
 * timestamp, a drag threshold and three display or startup switches. The constructor takes up to
 * three flags by position and a save callback, then resets every property to its default. Save
 * only invokes that callback, so the actual storing is done by whoever supplied it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonTypes.Settings
{
    [DataContract()]
    public class SettingsAppUI
    {
        #region Properties

        [DataMember()]
        public string ADATSourceDirPath { get; set; }

        [DataMember()]
        public string ADATTargetDirPath { get; set; }

        [DataMember()]
        public DateTime LastAppRunningTimeLogged { get; set; }

        [DataMember()]
        public double FlingDragTicksThreshold { get; set; }

        [DataMember()]
        public bool PreviewWebPages { get; set; }
        [DataMember()]
        public bool AutoStartOutlook { get; set; }
        [DataMember()]
        public bool ShowAppInTaskBar { get; set; }
    
        #endregion Properties

        #region Constructors

        /// <summary>
        /// This field is not a data member, so a deserialized instance has no callback and its Save
        /// does nothing.
        /// </summary>
        Action saveSettingsCallback;
        [DataMember()]
        Boolean justUnlocked = false;
        [DataMember()]
        Boolean suspendEncapsulation = false;
        [DataMember()]
        Boolean activated = false;

        /// <summary>
        /// Flags are read by position: index 0 is justUnlocked, 1 is suspendEncapsulation and 2 is
        /// activated. Missing entries or a null list leave them false, and extra entries are
        /// ignored.
        /// </summary>
        public SettingsAppUI(List<Boolean> initArgs, Action setSaveSettingsCallback)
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

        /// <summary>
        /// Calling this later overwrites every property, including both paths, with these defaults.
        /// The last-run time becomes one year before the current local time.
        /// </summary>
        public void InitializeDefaultSettings()
        {
            this.ADATSourceDirPath = @"C:\";
            this.ADATTargetDirPath = @"C:\";
            this.LastAppRunningTimeLogged = DateTime.Now.AddYears(-1);
            this.FlingDragTicksThreshold = 0.3;
            this.PreviewWebPages = true;
            this.AutoStartOutlook = true;
            this.ShowAppInTaskBar = true;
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
