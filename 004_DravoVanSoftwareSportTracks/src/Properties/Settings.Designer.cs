namespace DravoVanSoftware.SportTracks.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Import_debug {
            get {
                return ((bool)(this["Import_debug"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Job_debug {
            get {
                return ((bool)(this["Job_debug"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string EnvironmentSettings_CommonApplicationDataFolderPath {
            get {
                return ((string)(this["EnvironmentSettings_CommonApplicationDataFolderPath"]));
            }
        }
        
        /// <summary>
        /// Address of one street/satellite map tile: {0} layer (m street, s satellite, p terrain), {1} column, {2} row, {3} zoom (0 = whole world).
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8089/vt?lyrs={0}&x={1}&y={2}&z={3}")]
        public string GoogleMaps_TileUrl {
            get {
                return ((string)(this["GoogleMaps_TileUrl"]));
            }
        }
        
        /// <summary>
        /// Address of one elevation shading tile: {0} column, {1} row, {2} zoom (0 = whole world).
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8089/hill/{2}/{0}/{1}.png")]
        public string ElevationShading_TileUrl {
            get {
                return ((string)(this["ElevationShading_TileUrl"]));
            }
        }
        
        /// <summary>
        /// Address of the directions service; {0} is the query string.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8090/maps/api/directions/xml?{0}")]
        public string GoogleDirections_Url {
            get {
                return ((string)(this["GoogleDirections_Url"]));
            }
        }
    }
}
