using System;
using System.Xml;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI
{
  /// <summary>
  /// Entry point loaded by the host. It hands the application to the device code (part 007's
  /// GarminGPS.Plugin); the host finds the devices through ExtendFitnessDevices and the route
  /// export through ExtendRouteExportActions.
  /// </summary>
  internal class Plugin : IPlugin
  {
    #region IPlugin Members

    public Guid Id
    {
      // Must stay constant, because the host identifies the plugin by this id.
      get { return new Guid("8b2d8c51-0c7e-4a35-b2e5-6f4a1d9c3e72"); }
    }

    public IApplication Application
    {
      set { DravoVanSoftware.SportTracks.Device.GarminGPS.Plugin.Instance.Application = value; }
    }

    public string Name
    {
      get { return "Device plug-in for the device browser plug-in"; }
    }

    public string Version
    {
      get { return GetType().Assembly.GetName().Version.ToString(/*Precision=*/3); }
    }

    #endregion

    #region IPreferences Members

    /// <summary>
    /// The plug-in keeps no options.
    /// </summary>
    public void ReadOptions(XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement pluginNode)
    {
    }

    public void WriteOptions(XmlDocument xmlDoc, XmlElement pluginNode)
    {
    }

    #endregion
  }
}
