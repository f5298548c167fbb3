namespace EvnoVan.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.3.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(Synchronize(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        internal static global::System.Configuration.SettingsBase Synchronize(global::System.Configuration.SettingsBase settings) {
            return global::System.Configuration.SettingsBase.Synchronized(settings);
        }
    }
}
