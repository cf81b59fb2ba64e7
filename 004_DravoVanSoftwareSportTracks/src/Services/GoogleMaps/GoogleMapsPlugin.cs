/*
 * Keeps one lazily created plugin object that holds the host application reference. Assigning null
 * to that reference shuts down the map server before the field is cleared.
 */
namespace DravoVanSoftware.SportTracks.Services.GoogleMaps {
	class GoogleMapsPlugin {
        public const int TileSize = 256;
        static GoogleMapsPlugin instance = null;

        DravoVanSoftware.Common.Visuals.Fitness.IApplication application;

        /// <summary>
        /// The constructor is private, so the Instance property is the only way to get an object.
        /// </summary>
        private GoogleMapsPlugin() {
        }

        public static GoogleMapsPlugin Instance {
            get {
                if (instance == null) {
                    instance = new GoogleMapsPlugin();
                }
                return instance;
            }
        }       

        public DravoVanSoftware.Common.Visuals.Fitness.IApplication Application {
            get { return this.application; }
            set {
                // Shutdown runs while the previous application is still stored. A non-null value
                // is stored without calling the server.
                if (null == value) {
                    GoogleMapsServer.Instance.Shutdown();
                }
                this.application = value;
            }
        }

        #region IPlugin Members
        public void ReadOptions(System.Xml.XmlDocument xmlDoc, System.Xml.XmlNamespaceManager nsmgr, System.Xml.XmlElement pluginNode) {
        }

        public void WriteOptions(System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement pluginNode) {
        }
        #endregion
    }
}
