using System;
using System.Collections.Generic;
using System.Reflection;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Plugin
{
  /// <summary>
  /// Manages sharing service connectors available to SportTracks ELEMENTS.
  /// </summary>
  class SharingServiceConnectorManager
  {
    /// <summary>
    /// Created on first access through Instance.
    /// </summary>
    private static SharingServiceConnectorManager instance;
    private List<ISharingServiceConnector> pluginSharingServiceConnectors;

    public static SharingServiceConnectorManager Instance
    {
      get
      {
        if (instance == null)
          instance = new SharingServiceConnectorManager();
        return instance;
      }
    }

    /// <summary>
    /// Returns a list of all the sharing service connectors from all the plugins.
    /// </summary>
    public IList<ISharingServiceConnector> AllSharingServiceConnectors
    {
      get
      {
        // Built on the first call. Later calls return the same list, so connectors are gathered
        // only once.
        LoadSharingServiceConnectors();
        return pluginSharingServiceConnectors;
      }
    }

    /// <summary>
    /// Loads all sharing service connectors to be made available to SportTracks ELEMENTS.
    /// </summary>
    private void LoadSharingServiceConnectors()
    {
      if (pluginSharingServiceConnectors != null)
        return;

      pluginSharingServiceConnectors = new List<ISharingServiceConnector>();

      // Find a list of unique assemblies with types that implement IExtendSharingServiceConnectors
      IList<System.Reflection.Assembly> assemblies = new List<Assembly>();
      foreach (IPlugin pluginObject in PluginManager.Instance.LoadedPlugins)
      {
        Assembly assembly = pluginObject.GetType().Assembly;
        // Each assembly is scanned once, even if it holds several plugin types, so its providers
        // are not constructed twice.
        if (!assemblies.Contains(assembly))
          assemblies.Add(assembly);
      }

      // Create the extension provider objects in all the unique assemblies and add it to our list.
      IList<IExtendSharingServiceConnectors> allSharingServices = PluginManager.ConstructExtensionProviders<IExtendSharingServiceConnectors>(assemblies, typeof(IExtendSharingServiceConnectors));
      foreach (IExtendSharingServiceConnectors extendSharingServiceConnectors in allSharingServices)
      {
        // A provider that throws is logged and skipped, and the remaining providers still
        // contribute.
        try
        {
          IList<ISharingServiceConnector> sharingServiceConnectors = extendSharingServiceConnectors.SharingServiceConnectors;
          // Null or empty connector lists add nothing.
          if (sharingServiceConnectors != null && sharingServiceConnectors.Count > 0)
          {
            pluginSharingServiceConnectors.AddRange(sharingServiceConnectors);
          }
        }
        catch (Exception e)
        {
          DravoVanSoftware.Common.Data.Logger.GetLogger(GetType()).Error("An exception occurred retrieving sharing service connectors from plugin.", e);
        }
      }
    }
  }
}
