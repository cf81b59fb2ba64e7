namespace DravoVanSoftware.SportTracks.MapServer.Terraserver.Properties
{
    /// <summary>
    /// Application settings of the plug-in; the host's configuration file may override them.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Address of the tile web service.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.SpecialSetting(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValue("http://127.0.0.1:8086/TerraService.asmx")]
        public string TerraService_Url
        {
            get { return (string)this["TerraService_Url"]; }
        }
    }
}
