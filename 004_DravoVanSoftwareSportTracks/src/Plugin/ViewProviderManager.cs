#region Using Directives

using System;
using System.Collections.Generic;
using System.Reflection;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

using DravoVanSoftware.Common.Data;

#endregion

namespace DravoVanSoftware.SportTracks.Plugin
{
    /// <summary>
    /// A manager class that sits between SportTracks and plugins that want to add
    /// their own views to the activity navigator side bar
    /// </summary>
    internal class ViewProviderManager
    {
        #region Private Members

        private static ViewProviderManager instance;
        private IList<IExtendViews> viewExtensions;
        #endregion

        #region Constructor

        /// <summary>
        /// Private constructor to prevent external construction.  Instead, use Instance.
        /// </summary>
        private ViewProviderManager()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Pointer to this singleton instance.
        /// </summary>
        public static ViewProviderManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ViewProviderManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// A list of views from the loaded plugins
        /// </summary>
        public IList<IView> AllViews
        {
            get
            {
                LoadViewProviderExtensions();

                List<IView> views = new List<IView>();
                // Views are not sorted and keep the order of providers and of each provider's
                // list.
                foreach (IExtendViews provider in viewExtensions)
                {
                    // A throwing provider is logged and skipped, so the other plugins' views still
                    // appear.
                    try
                    {
                        IList<IView> providedViews = provider.Views;
                        // A null or empty list from a provider is skipped.
                        if (providedViews != null && providedViews.Count > 0)
                        {
                            views.AddRange(providedViews);
                        }
                    }
                    catch (Exception e) // Do NOT let the plugin UI mess us up
                    {
                        Logger.GetLogger(GetType()).Error("An exception occurred retrieving view providers from plugin.", e);
                    }
                }

                return views;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads the list of views from plugins
        /// </summary>
        private void LoadViewProviderExtensions()
        {
            // The providers are constructed only once. Later calls to AllViews reuse them and ask
            // each one for its views again.
            if (viewExtensions != null) { return; }   // Use cached values

            viewExtensions = new List<IExtendViews>();

            // Cache the list of view provider classes
            IList<Assembly> assemblies = new List<Assembly>();
            ICollection<IPlugin> plugins = PluginManager.Instance.LoadedPlugins;
            foreach (IPlugin plugin in plugins)
            {
                Assembly assembly = plugin.GetType().Assembly;
                // Several plugins can live in one assembly. Listing the assembly once keeps its
                // IExtendViews types from being constructed twice.
                if (!assemblies.Contains(assembly)) 
                {
                    assemblies.Add(assembly);
                }
            }

            // Construct view instances of each provider
            viewExtensions = PluginManager.ConstructExtensionProviders<IExtendViews>(assemblies, typeof(IExtendViews));
        }

        #endregion
    }
}
