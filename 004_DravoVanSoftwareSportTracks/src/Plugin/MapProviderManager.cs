/*
 * Gathers map providers and map control layers from the plugins the application has loaded. A
 * single lazily created instance does the work. On the first request for each kind, it collects
 * the distinct assemblies of the currently loaded plugins and asks PluginManager to construct the
 * extension objects for that kind's interface. It then caches that list. Each later query asks
 * every cached extension for its items and merges them into a new list, logging and skipping any
 * extension that throws.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin
{
    class MapProviderManager
    {
        private static MapProviderManager instance;

        /// <summary>
        /// Null until the first query of its kind; once set it is reused, so plugins loaded after
        /// that point are not consulted.
        /// </summary>
        private IList<IExtendMapProviders> mapProviderExtensions;
        private IList<IExtendMapControlLayers> mapControlLayersExtensions;


        private MapProviderManager()
        {
        }

        public static MapProviderManager Instance
        {
            get
            {
                // Created on first access; every later access returns the same object.
                if (instance == null) 
                {
                    instance = new MapProviderManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns a list of all map providers in plugins that have been loaded.
        /// </summary>
        public IList<IMapProvider> AllMapProviders
        {
            get
            {
                // Must run before the loop, since it fills mapProviderExtensions on first use.
                LoadMapProviderExtensions();
                var mapProviders = new List<IMapProvider>();
                foreach (IExtendMapProviders pext in mapProviderExtensions)
                {
                    try
                    {
                        IList<IMapProvider> providers = pext.MapProviders;
                        // A null or empty result simply adds nothing.
                        if (providers != null && providers.Count > 0)
                        {
                            mapProviders.AddRange(providers);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logging instead of rethrowing lets the remaining plugins still
                        // contribute their providers.
                        DravoVanSoftware.Common.Data.Logger.GetLogger(this.GetType()).Error(
                            "An exception occurred retrieving map providers from plugin.", ex);
                    }
                }
                return mapProviders;
            }
        }

        /// <summary>
        /// Works like AllMapProviders, but each extension builds layers for the given map control.
        /// The layer list is rebuilt on every call; only the extension objects are cached.
        /// </summary>
        public IList<IMapControlLayer> AllMapLayers(IMapControl mapControl)
        {
            LoadMapControlLayerExtensions();
            var mapControlLayers = new List<IMapControlLayer>();
            foreach (IExtendMapControlLayers pext in mapControlLayersExtensions)
            {
                try
                {
                    IList<IMapControlLayer> layers = pext.MapLayers(mapControl);
                    if (layers != null && layers.Count > 0)
                    {
                        mapControlLayers.AddRange(layers);
                    }
                }
                catch (Exception ex)
                {
                    DravoVanSoftware.Common.Data.Logger.GetLogger(this.GetType()).Error(
                        "An exception occurred retrieving map control layers from plugin.", ex);
                }
            }
            return mapControlLayers;
        }

        #region Private Methods

        private void LoadMapProviderExtensions()
        {
            // The cached list is returned as built, so the assembly scan and construction happen
            // once per instance.
            if (mapProviderExtensions != null)
            {
                return;
            }

            mapProviderExtensions = new List<IExtendMapProviders>();

            IList<System.Reflection.Assembly> extensionAssemblies = new List<System.Reflection.Assembly>();
            ICollection<IPlugin> plugins = PluginManager.Instance.LoadedPlugins;
            foreach (IPlugin plugin in plugins)
            {
                System.Reflection.Assembly pluginAssembly = plugin.GetType().Assembly;
                // Several plugin types may share one assembly; deduplicating means each assembly
                // is scanned once. For example, two plugins from one assembly yield a single
                // entry.
                if (!extensionAssemblies.Contains(pluginAssembly))
                {
                    extensionAssemblies.Add(pluginAssembly);
                }
            }

            // Replaces the placeholder list assigned above with the constructed extensions, which
            // later calls reuse.
            mapProviderExtensions = PluginManager.ConstructExtensionProviders<IExtendMapProviders>(
                                                    extensionAssemblies, typeof (IExtendMapProviders));
        }

        /// <summary>
        /// Mirrors LoadMapProviderExtensions for the layer extension interface, keeping its own
        /// separate cache.
        /// </summary>
        private void LoadMapControlLayerExtensions()
        {
            if (mapControlLayersExtensions != null)
            {
                return;
            }

            mapControlLayersExtensions = new List<IExtendMapControlLayers>();

            IList<System.Reflection.Assembly> extensionAssemblies = new List<System.Reflection.Assembly>();
            ICollection<IPlugin> plugins = PluginManager.Instance.LoadedPlugins;
            foreach (IPlugin plugin in plugins)
            {
                System.Reflection.Assembly pluginAssembly = plugin.GetType().Assembly;
                if (!extensionAssemblies.Contains(pluginAssembly))
                {
                    extensionAssemblies.Add(pluginAssembly);
                }
            }

            mapControlLayersExtensions = PluginManager.ConstructExtensionProviders<IExtendMapControlLayers>(
                                                    extensionAssemblies, typeof(IExtendMapControlLayers));
        }
        #endregion
    }
}
