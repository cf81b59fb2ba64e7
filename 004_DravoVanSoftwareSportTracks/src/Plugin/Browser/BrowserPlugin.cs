/*
 * Holds one shared instance that keeps the host application and the favorites. The nested Plugin
 * class is what the host calls, and it forwards the application and the option reads and writes to
 * that instance. The constructor seeds the favorites from an empty element. ReadOptions replaces
 * them from a saved BrowserFavorites element when one is found. WriteOptions writes them into a
 * new element of that name under the plug-in node.
 */
using System;
using System.Xml;

using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Browser.Preferences;

namespace DravoVanSoftware.SportTracks.Plugin.Browser
{
    /// <summary>
    /// Browser view plug-in: holds the application and the favorites (homepage and shortcut tree),
    /// which it reads from and writes to its plug-in options.
    /// </summary>
    class BrowserPlugin
    {
        #region Singleton

        private static BrowserPlugin instance = null;

        /// <summary>
        /// Created on first access; later calls return the same object, so the Plugin class and the
        /// views share one set of favorites.
        /// </summary>
        public static BrowserPlugin Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BrowserPlugin();
                }
                return instance;
            }
        }

        /// <summary>
        /// Starts from an empty favorites node, so the required shortcuts and the homepage are
        /// there even when no options were saved.
        /// </summary>
        private BrowserPlugin()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            // Maps the same "ns" prefix that ReadOptions uses in its query, for the seeding read
            // against an empty, unattached element.
            nsmgr.AddNamespace("ns", "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD");
            favorites.ReadXml(xmlDoc, nsmgr, xmlDoc.CreateElement(xmlTags.BrowserFavorites));
        }

        #endregion

        /// <summary>
        /// The SportTracks interface to this plug-in.
        /// </summary>
        class Plugin : IPlugin
        {
            public IApplication Application
            {
                set { BrowserPlugin.Instance.Application = value; }
            }

            public Guid Id
            {
                get { return new Guid("6B6A1F3E-B8A6-11DB-96ED-005056C00008"); }
            }

            public string Name
            {
                get { return "SportTracks Browser View Plugin"; }
            }

            public string Version
            {
                get { return GetType().Assembly.GetName().Version.ToString(3); }
            }

            public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
            {
                BrowserPlugin.Instance.ReadOptions(xmlDoc, nsmgr, pluginNode);
            }

            public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
            {
                BrowserPlugin.Instance.WriteOptions(xmlDoc, pluginNode);
            }
        }

        private class xmlTags
        {
            public const string BrowserFavorites = "BrowserFavorites";
        }

        private IApplication application;
        public IApplication Application
        {
            get { return application; }
            set { application = value; }
        }

        private BrowserFavorites favorites = new BrowserFavorites();
        public BrowserFavorites Favorites
        {
            get { return favorites; }
        }

        public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
        {
            // The query is prefixed with "ns", so it finds the element only when the passed nsmgr
            // maps that prefix to the saved element's namespace. With no match, the favorites set
            // up in the constructor stay.
            XmlNode n = pluginNode.SelectSingleNode("ns:" + xmlTags.BrowserFavorites, nsmgr);
            if (n != null)
            {
                favorites.ReadXml(xmlDoc, nsmgr, (XmlElement)n);
            }
        }

        public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
        {
            // Each call creates a new BrowserFavorites element, lets the favorites write into it,
            // and appends it to the plug-in node.
            XmlElement e = xmlDoc.CreateElement(xmlTags.BrowserFavorites);
            favorites.WriteXml(xmlDoc, e);
            pluginNode.AppendChild(e);
        }
    }
}
