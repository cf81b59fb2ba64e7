/*
 * Exposes the plugin's identity, name and version to the host, and forwards the application
 * reference and options reading and writing to the shared TerraserverPlugin instance.
 */
using System;
using System.Xml;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver
{
    internal class Plugin : IPlugin
    {
        #region IPlugin Members

        public Guid Id
        {
            get
            {
                return new Guid("6df1f650-b8a5-11db-96ed-005056c00008");
            }
        }

        /// <summary>
        /// Assigning null here reaches TerraserverPlugin's setter, which shuts down the map server.
        /// </summary>
        public IApplication Application
        {
            set
            {
                TerraserverPlugin.Instance.Application = value;
            }
        }

        public string Name
        {
            get
            {
                return "SportTracks Map Provider for Terraserver";
            }
        }

        public string Version
        {
            get
            {
                return GetType().Assembly.GetName().Version.ToString(/*Precision=*/3);
            }
        }

        #endregion

        #region IPreferences Members

        public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
        {
            TerraserverPlugin.Instance.ReadOptions(xmlDoc, nsmgr, pluginNode);
        }

        public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
        {
            TerraserverPlugin.Instance.WriteOptions(xmlDoc, pluginNode);
        }

        #endregion
    }
}
