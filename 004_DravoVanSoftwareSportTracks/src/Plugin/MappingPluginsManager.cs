/*
 * Gathers map and route-control providers from the loaded plugins and returns them as merged
 * lists. Each public property first calls LoadExtensions, which runs once per instance: it takes
 * the distinct assemblies of PluginManager.Instance.LoadedPlugins and builds one list of extension
 * objects per extension interface. Each property then asks every extension for its providers,
 * skipping null results and logging exceptions so that one failing plugin does not drop the
 * others. Map control providers also include every tile provider wrapped as a
 * TiledMapControlProvider, sorted by name, and tile providers also include older map providers
 * whose Id is not already present. The lists are rebuilt on every read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Mapping;

namespace DravoVanSoftware.SportTracks.Plugin
{
  class MappingPluginsManager
  {

    #region Static Members
    /// <summary>
    /// Created on the first read of Instance and shared by every caller after that.
    /// </summary>
    private static MappingPluginsManager instance;

    public static MappingPluginsManager Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new MappingPluginsManager();
        }
        return instance;
      }
    }
    #endregion

    #region Map Provider Extensions

    /// <summary>
    /// All map control providers from both build-in sources and from plug-ins.
    /// </summary>
    public IList<IMapControlProvider> AllMapControlProviders
    {
      get
      {
        // Builds the extension lists on first use; until then the fields hold empty lists.
        LoadExtensions();

        List<IMapControlProvider> providers = new List<IMapControlProvider>();
        foreach (IExtendMapControlProviders extension in mapControlProviderExtensions)
        {
          try
          {
            // Reading a plugin's property can throw; the catch logs it and moves on to the next
            // extension.
            IList<IMapControlProvider> controlProviders = extension.MapControlProviders;
            if (controlProviders != null)
            {
              providers.AddRange(controlProviders);
            }
          }
          catch (Exception ex)
          {
            Logger.GetLogger(GetType()).Error("An exception occurred retrieving map control providers from plugin.", ex);
          }
        }
        // Add all map tiles to map control providers
        foreach (IMapTileProvider mapTileProvider in AllMapTileProviders)
        {
          // AllMapTileProviders calls LoadExtensions again, which returns at once, and its list
          // already holds the wrapped older map providers, so these are turned into control
          // providers here as well.
          providers.Add(new TiledMapControlProvider(mapTileProvider));
        }

        // Sort by name
        providers.Sort(new MapControlProviderNameComparer());

        return providers;
      }
    }

    // Comparer used to sort Map Control Providers
    class MapControlProviderNameComparer : IComparer<IMapControlProvider>
    {
      /// <summary>
      /// Gives 0 only when x and y are the same reference; names are lowered before comparing, so
      /// "Road" and "road" tie on name and fall through to the hash code.
      /// </summary>
      public int Compare(IMapControlProvider x, IMapControlProvider y)
      {
        if (x == y)
          return 0;

        // Sort by name
        int result = x.Name.ToLower().CompareTo(y.Name.ToLower());

        // When names are the same sort based on object's hash code (effectively random, but consistent)
        if (result == 0)
          result = x.GetHashCode().CompareTo(y.GetHashCode());

        // If hash codes are equal (very rare) return X before Y
        if (result == 0)
          result = -1;

        return result;
      }
    }

    /// <summary>
    /// All map tile providers from SportTracks.
    /// </summary>
    public IList<IMapTileProvider> AllMapTileProviders
    {
      get
      {
        LoadExtensions();
        List<IMapTileProvider> providers = new List<IMapTileProvider>();
        foreach (IExtendMapTileProviders extension in mapTileProviderExtensions)
        {
          try
          {
            IList<IMapTileProvider> tileProviders = extension.MapTileProviders;
            // Empty lists are skipped as well as null ones.
            if ((tileProviders != null) && (tileProviders.Count > 0))
            {
              providers.AddRange(tileProviders);
            }
          }
          catch (Exception ex)
          {
            Logger.GetLogger(GetType()).Error("An exception occurred retrieving map tile providers from plugin.", ex);
          }
        }
        // Maps offered only in the older map provider form, wrapped; a map also offered as tiles is kept once.
        foreach (DravoVanSoftware.Common.Visuals.Fitness.GPS.IMapProvider mapProvider in MapProviderManager.Instance.AllMapProviders)
        {
          // Plugin tile providers are added first, so when one shares an Id with an older map
          // provider, the plugin's provider is kept; because the list grows inside this loop, two
          // older providers with the same Id also collapse to the first.
          if (!providers.Exists(delegate(IMapTileProvider p) { return p.Id == mapProvider.Id; }))
            providers.Add(new MapProviderTileProvider(mapProvider));
        }

        return providers;
      }
    }
    #endregion

    #region Route Control Extensions

    /// <summary>
    /// All RouteControlLayerProviders from data sources and from plug-ins.
    /// </summary>
    public IList<IRouteControlLayerProvider> AllRouteControlLayerProviders
    {
      get
      {
        LoadExtensions();
        List<IRouteControlLayerProvider> providers = new List<IRouteControlLayerProvider>();
        foreach (IExtendRouteControlLayerProviders extension in routeControlLayerProviderExtensions)
        {
          try
          {
            IList<IRouteControlLayerProvider> layerProviders = extension.RouteControlLayerProviders;
            if ((layerProviders != null) && (layerProviders.Count > 0))
            {
              providers.AddRange(layerProviders);
            }
          }
          catch (Exception ex)
          {
            Logger.GetLogger(GetType()).Error("An exception occurred retrieving route control layer providers from plugin.", ex);
          }
        }
        return providers;
      }
    }

    /// <summary>
    /// Uses the same collect, skip and log steps as the layer providers above.
    /// </summary>
    public IList<IRouteControlPointerModeProvider> AllRouteControlPointerModeProviders
    {
      get
      {
        LoadExtensions();
        List<IRouteControlPointerModeProvider> providers = new List<IRouteControlPointerModeProvider>();
        foreach (IExtendRouteControlPointerModeProviders extension in routeControlPointerModeProviderExtensions)
        {
          try
          {
            IList<IRouteControlPointerModeProvider> controlProviders = extension.RouteControlPointerModeProviders;
            if ((controlProviders != null) && (controlProviders.Count > 0))
            {
              providers.AddRange(controlProviders);
            }
          }
          catch (Exception ex)
          {
            Logger.GetLogger(GetType()).Error("An exception occurred retrieving route control pointer mode providers from plugin.", ex);
          }
        }
        return providers;
      }
    }

    #endregion

    /// <summary>
    /// The flag is set before any loading, so a second call returns at once even if the first one
    /// threw partway through.
    /// </summary>
    void LoadExtensions()
    {
      if (bLoaded)
        return;

      bLoaded = true;

      // Several plugins can live in one assembly; keeping each assembly once means each is scanned
      // only once.
      IList<System.Reflection.Assembly> assemblies = new List<System.Reflection.Assembly>();

      ICollection<IPlugin> plugins = PluginManager.Instance.LoadedPlugins;
      foreach (IPlugin plugin in plugins)
      {
        System.Reflection.Assembly assem = plugin.GetType().Assembly;
        if (!assemblies.Contains(assem))
          assemblies.Add(assem);
      }

      // Each result replaces the empty list set at construction; the four lists are filled from
      // the same set of assemblies.
      mapControlProviderExtensions = PluginManager.ConstructExtensionProviders<IExtendMapControlProviders>(assemblies, typeof(IExtendMapControlProviders));
      mapTileProviderExtensions = PluginManager.ConstructExtensionProviders<IExtendMapTileProviders>(assemblies, typeof(IExtendMapTileProviders));
      routeControlLayerProviderExtensions = PluginManager.ConstructExtensionProviders<IExtendRouteControlLayerProviders>(assemblies, typeof(IExtendRouteControlLayerProviders));
      routeControlPointerModeProviderExtensions = PluginManager.ConstructExtensionProviders<IExtendRouteControlPointerModeProviders>(assemblies, typeof(IExtendRouteControlPointerModeProviders));
    }

    private IList<IExtendMapControlProviders> mapControlProviderExtensions = new List<IExtendMapControlProviders>();
    private IList<IExtendMapTileProviders> mapTileProviderExtensions = new List<IExtendMapTileProviders>();
    private IList<IExtendRouteControlLayerProviders> routeControlLayerProviderExtensions = new List<IExtendRouteControlLayerProviders>();
    private IList<IExtendRouteControlPointerModeProviders> routeControlPointerModeProviderExtensions = new List<IExtendRouteControlPointerModeProviders>();

    /// <summary>
    /// Set to true by LoadExtensions; it is never reset, so plugins loaded later are not picked up
    /// by this instance.
    /// </summary>
    private bool bLoaded = false;
  }
}
