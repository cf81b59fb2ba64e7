/*
 * Holds the plugin's shared state: the host application reference, the three map-theme visibility
 * options and their XML persistence, the lazily created tile cache folder, and the web proxy built
 * from the host's settings. The map server reads these through the Instance singleton. Setting the
 * application to null triggers the map server's shutdown.
 */
using DravoVanSoftware.Common.Visuals.Fitness;
using System.Xml;
using System.Net;
using System.IO;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.Services;

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver
{
    internal class TerraserverPlugin
    {
        private class xmlTags
        {
            public const string showAerial = "showAerial";
            public const string showTopo = "showTopo";
            public const string showUrban = "showUrban";
        }

        public const int TileSize = 256;

        private const string MapTilesSubfolder = @"MapTiles";

        #region Singleton
        static TerraserverPlugin instance;

        public static TerraserverPlugin Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TerraserverPlugin();
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// When null is assigned, the map server is shut down while the old application is still
        /// stored, and only then is the field cleared.
        /// </summary>
        public IApplication Application
        {
            get
            {
                return application;
            }
            set
            {
                if (value == null)
                {
                    // shutting down
                    TerraserverMapsServer.Instance.Shutdown();
                }
                application = value;
            }
        }

        #region options
        /// <summary>
        /// All three themes default to shown and keep that value when the stored options have no
        /// attribute for them.
        /// </summary>
        private bool bShowAerial = true;
        public bool ShowAerial
        {
            get { return bShowAerial; }
            set { bShowAerial = value; }
        }

        private bool bShowTopo = true;
        public bool ShowTopo
        {
            get { return bShowTopo; }
            set { bShowTopo = value; }
        }

        private bool bShowUrban = true;
        public bool ShowUrban
        {
            get { return bShowUrban; }
            set { bShowUrban = value; }
        }

        public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
        {
            string val;

            // GetAttribute returns an empty string for a missing attribute, so the length test
            // keeps the default. XmlConvert.ToBoolean accepts "true", "false", "1" or "0" and
            // throws on anything else.
            val = pluginNode.GetAttribute(xmlTags.showAerial);
            if (val.Length > 0) bShowAerial = XmlConvert.ToBoolean(val);

            val = pluginNode.GetAttribute(xmlTags.showTopo);
            if (val.Length > 0) bShowTopo = XmlConvert.ToBoolean(val);

            val = pluginNode.GetAttribute(xmlTags.showUrban);
            if (val.Length > 0) bShowUrban = XmlConvert.ToBoolean(val);
        }

        public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
        {
            // XmlConvert writes "true" or "false", which ReadOptions parses back.
            pluginNode.SetAttribute(xmlTags.showAerial, XmlConvert.ToString(bShowAerial));
            pluginNode.SetAttribute(xmlTags.showTopo, XmlConvert.ToString(bShowTopo));
            pluginNode.SetAttribute(xmlTags.showUrban, XmlConvert.ToString(bShowUrban));
        }

        #endregion

        private TerraserverPlugin()
        {
        }

        private string mapTileCacheRootFolder = null;
        /// <summary>
        /// Computed on the first read as the host's common web files folder plus "MapTiles", and
        /// the directory is created if absent. It needs Application to be set before that first
        /// read, and the path is then kept for later reads.
        /// </summary>
        internal string MapTileCacheRootFolder
        {
            get
            {
                if (mapTileCacheRootFolder == null)
                {
                    mapTileCacheRootFolder = System.IO.Path.Combine(Application.Configuration.CommonWebFilesFolder, MapTilesSubfolder);
                    if (!System.IO.Directory.Exists(mapTileCacheRootFolder))
                    {
                        System.IO.Directory.CreateDirectory(mapTileCacheRootFolder);
                    }
                }
                return mapTileCacheRootFolder;
            }
        }

        private IApplication application;
        /// <summary>
        /// Builds a proxy from the host's internet settings when a proxy is enabled. Credentials
        /// are attached only when both username and password are non-empty. Otherwise the system
        /// default proxy is returned.
        /// </summary>
        internal IWebProxy GetWebProxy()
        {
            if (application.SystemPreferences.InternetSettings.UseProxy)
            {
                WebProxy wp = new WebProxy(application.SystemPreferences.InternetSettings.ProxyHost,
                                           application.SystemPreferences.InternetSettings.ProxyPort);
                if (application.SystemPreferences.InternetSettings.ProxyUsername.Length > 0 && application.SystemPreferences.InternetSettings.ProxyPassword.Length > 0)
                {
                    wp.Credentials = new NetworkCredential(application.SystemPreferences.InternetSettings.ProxyUsername, application.SystemPreferences.InternetSettings.ProxyPassword);
                }
                return wp;
            }
            else
            {
                return WebRequest.DefaultWebProxy;
            }
        }
    }
}
