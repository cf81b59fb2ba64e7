using System;
using System.Xml;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Device.Garmin
{
    /// <summary>
    /// Entry point loaded by the host. It hands the application and the options to the
    /// GarminDevicePlugin singleton; the host finds the device through ExtendFitnessDevices.
    /// </summary>
    internal class Plugin : IPlugin
    {
        #region IPlugin Members

        public Guid Id
        {
            get
            {
                // Must stay constant, because the host identifies the plugin by this id.
                return new Guid("3f0b8f5e-6a0e-4d3c-9d47-2c1b5a7e9f10");
            }
        }

        public IApplication Application
        {
            set { GarminDevicePlugin.Instance.Application = value; }
        }

        public string Name
        {
            get { return "Device plug-in for the serial/USB device protocol"; }
        }

        public string Version
        {
            get { return GetType().Assembly.GetName().Version.ToString(/*Precision=*/3); }
        }

        #endregion

        #region IPreferences Members

        public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
        {
            GarminDevicePlugin.Instance.ReadOptions(xmlDoc, nsmgr, pluginNode);
        }

        public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
        {
            GarminDevicePlugin.Instance.WriteOptions(xmlDoc, pluginNode);
        }

        #endregion
    }
}
