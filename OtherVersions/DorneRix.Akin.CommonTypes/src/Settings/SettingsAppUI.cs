using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using DorneRix.DynamicProcessing;

namespace DorneRix.Akin.CommonTypes.Settings
{
    /// <summary>
    /// Settings that affect the running state of the application (not server configuration settings, which
    /// should be managed more fine-grained from the application that starts the data service)
    /// </summary>
    [DataContract]
    public class SettingsAppUI
    {
        Action saveSettingsCallback;
        
        [DataMember]
        bool justUnlocked = false;
        
        [DataMember]
        bool suspendEncapsulation = false;

        [DataMember]
        bool activated = false;

        [DataMember]
        public string ADATSourceDirPath { get; set; }

        [DataMember]
        public string ADATTargetDirPath { get; set; }

        /// <summary>
        /// This is the last time the application known to be running has logged the current date time.
        /// This can be read to calculate whether the application closed due to improper shutdown (i.e. power failures) or hardware faults.
        /// If the application is left to run past midnight this might give a false impression that there was an erroneous close... warning to users of fringe 
        /// scenarios (which are rare occurrences anyway)... although logging happens frequently enough that the inaccuracy won't usually be a whole day off.
        /// </summary>
        [DataMember]
        public DateTime LastAppRunningTimeLogged { get; set; }

        [DataMember]
        public double FlingDragTicksThreshold { get; set; }

        [DataMember]
        public bool PreviewWebPages { get; set; }

        [DataMember]
        public bool AutoStartOutlook { get; set; }

        [DataMember]
        public bool ShowAppInTaskBar { get; set; }

        public SettingsAppUI(List<bool> initArgs, Action setSaveSettingsCallback)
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
        {
            this.ADATSourceDirPath = @"C:\";
            this.ADATTargetDirPath = @"C:\";
            this.LastAppRunningTimeLogged = DateTime.Now.AddYears(-1);
            this.FlingDragTicksThreshold = 0.3;
            this.PreviewWebPages = true;
            this.AutoStartOutlook = true;
            this.ShowAppInTaskBar = true;
        }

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
