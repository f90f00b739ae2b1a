namespace CyvaLio.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("(Default)")]
        public global::System.Globalization.CultureInfo CurrentCulture {
            get {
                return ((global::System.Globalization.CultureInfo)(this["CurrentCulture"]));
            }
            set {
                this["CurrentCulture"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnableVerificator {
            get {
                return ((bool)(this["EnableVerificator"]));
            }
            set {
                this["EnableVerificator"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DebugMode {
            get {
                return ((bool)(this["DebugMode"]));
            }
            set {
                this["DebugMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowReleaseNotes {
            get {
                return ((bool)(this["ShowReleaseNotes"]));
            }
            set {
                this["ShowReleaseNotes"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PulseCheckEnabled {
            get {
                return ((bool)(this["PulseCheckEnabled"]));
            }
            set {
                this["PulseCheckEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SaveBrokenRows {
            get {
                return ((bool)(this["SaveBrokenRows"]));
            }
            set {
                this["SaveBrokenRows"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool GSM_ViewConnectionSelected {
            get {
                return ((bool)(this["GSM_ViewConnectionSelected"]));
            }
            set {
                this["GSM_ViewConnectionSelected"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool GSM_ViewAllSelected {
            get {
                return ((bool)(this["GSM_ViewAllSelected"]));
            }
            set {
                this["GSM_ViewAllSelected"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public ushort GSM_LastEventDownloaded {
            get {
                return ((ushort)(this["GSM_LastEventDownloaded"]));
            }
            set {
                this["GSM_LastEventDownloaded"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public uint GSM_CommRetry {
            get {
                return ((uint)(this["GSM_CommRetry"]));
            }
            set {
                this["GSM_CommRetry"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8000")]
        public int GSM_ReadTimeout {
            get {
                return ((int)(this["GSM_ReadTimeout"]));
            }
            set {
                this["GSM_ReadTimeout"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public uint GSM_BoardWakeupDelay {
            get {
                return ((uint)(this["GSM_BoardWakeupDelay"]));
            }
            set {
                this["GSM_BoardWakeupDelay"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public uint GSM_PingRetry {
            get {
                return ((uint)(this["GSM_PingRetry"]));
            }
            set {
                this["GSM_PingRetry"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UpdateServerUri {
            get {
                return ((string)(this["UpdateServerUri"]));
            }
            set {
                this["UpdateServerUri"] = value;
            }
        }
    }
}
