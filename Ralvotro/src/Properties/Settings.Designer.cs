namespace DorneRix.Ralvotro.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0" +
        ".0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public Settings() {
        }

        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }

        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool ShowStartupForm {
            get {
                return ((bool)(this["ShowStartupForm"]));
            }
            set {
                this["ShowStartupForm"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LocalHost")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string SqlServerInstanceName {
            get {
                return ((string)(this["SqlServerInstanceName"]));
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Users\\[UserName]\\Documents\\AkinTestContent")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string Directory1 {
            get {
                return ((string)(this["Directory1"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string Directory2 {
            get {
                return ((string)(this["Directory2"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Users\\[UserName]\\Favorites")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string IEFavorites {
            get {
                return ((string)(this["IEFavorites"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool BuiltInTopicsInitialized {
            get {
                return ((bool)(this["BuiltInTopicsInitialized"]));
            }
            set {
                this["BuiltInTopicsInitialized"] = value;
            }
        }
    }
}
