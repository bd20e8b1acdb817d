/*
 * Gives one shared application-settings object through Default, holding a single
 * application-scoped web-service URL that is read from the config file by key and falls back to
 * the value in DefaultSettingValue when no entry exists.
 */
namespace eReceiptReports.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized returns a thread-safe wrapper, so every caller shares this one instance;
        /// the Update client's constructor reads its Url here.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.thinkfsi.com/update/update.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string eReceiptReports_CALBETORSoftwareUpdate_Update {
            get {
                return ((string)(this["eReceiptReports_CALBETORSoftwareUpdate_Update"]));
            }
        }
    }
}
