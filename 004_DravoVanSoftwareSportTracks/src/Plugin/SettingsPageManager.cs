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
    /// their own setting pages to the preference and/or configuration dialog.
    /// </summary>
    internal class SettingsPageManager
    {
        #region Private Members

        private static SettingsPageManager instance;
        private IList<IExtendSettingsPages> settingsPageExtensions;
        private IList<IExtendCategoryPages> categoryPageExtensions;
        private IList<IExtendLogbookPropertyPages> logbookPropertyPageExtensions;

        #endregion

        #region Constructor

        /// <summary>
        /// Private constructor to prevent external construction.  Instead, use Instance.
        /// </summary>
        private SettingsPageManager()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Pointer to this singleton instance.
        /// </summary>
        public static SettingsPageManager Instance
        {
            get
            {
                // Created on first access. Every caller then shares this instance and its provider
                // cache.
                if (instance == null)
                {
                    instance = new SettingsPageManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// A list of pages to be hooked into the preferences dialog.
        /// </summary>
        public IList<ISettingsPage> SettingsPages
        {
            get
            {
                LoadSettingsPageExtensions();

                List<ISettingsPage> pages = new List<ISettingsPage>();
                foreach (IExtendSettingsPages provider in settingsPageExtensions)
                {
                    // Each provider is called inside its own try, so a failing plugin costs only
                    // its own pages. The rest are still gathered and returned.
                    try
                    {
                        IList<ISettingsPage> providedPages = provider.SettingsPages;
                        // A provider may return null to mean it has no pages.
                        if (providedPages != null)
                        {
                            pages.AddRange(providedPages);
                        }
                    }
                    catch (Exception e) // Do NOT let the plugin UI mess us up
                    {
                        Logger.GetLogger(GetType()).Error("An exception occurred retrieving settings pages from plugin.", e);
                    }
                }

                // Pages from all plugins are merged and then ordered by PageName, using
                // string.CompareTo, which is culture-sensitive. Provider order does not affect the
                // result.
                pages.Sort(new PageNameSorter());
                return pages;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Supplies a list of pages to be hooked into the configuration dialog for the supplied context.
        /// </summary>
        /// <param name="view">Current window or view</param>
        /// <returns></returns>
        public IList<ISettingsPage> GetCategoryPages(IView view)
        {
            // The view is handed to every provider, so each can decide per window which pages it
            // offers.
            LoadSettingsPageExtensions();

            List<ISettingsPage> pages = new List<ISettingsPage>();
            foreach (IExtendCategoryPages provider in categoryPageExtensions)
            {
                try
                {
                    IList<ISettingsPage> providedPages = provider.GetPages(view);
                    if (providedPages != null)
                    {
                        pages.AddRange(providedPages);
                    }
                }
                catch (Exception e) // Do NOT let the plugin UI mess us up
                {
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving category pages from plugin.", e);
                }
            }

            pages.Sort(new PageNameSorter());
            return pages;
        }

        /// <summary>
        /// Supplies a list of pages to be hooked into the logbook property dialog for any selected
        /// activities.
        /// </summary>
        /// <param name="view">Current window or view</param>
        /// <returns></returns>
        public IList<ISettingsPage> GetLogbookPropertyPages(IView view)
        {
            // Same pattern as the category pages: cached providers, per-call list, per-provider
            // error isolation, sorted by name.
            LoadSettingsPageExtensions();

            List<ISettingsPage> pages = new List<ISettingsPage>();
            foreach (IExtendLogbookPropertyPages provider in logbookPropertyPageExtensions)
            {
                try
                {
                    IList<ISettingsPage> providedPages = provider.GetPages(view);
                    if (providedPages != null)
                    {
                        pages.AddRange(providedPages);
                    }
                }
                catch (Exception e) // Do NOT let the plugin UI mess us up
                {
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving logbook property pages from plugin.", e);
                }
            }

            pages.Sort(new PageNameSorter());
            return pages;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads the list of settings page providers from plugins
        /// </summary>
        private void LoadSettingsPageExtensions()
        {
            // All three provider lists are filled by this one call, so a non-null settings list
            // stands for the whole cache. Providers are built once for the life of the singleton.
            // The page lists are rebuilt on every request.
            if (settingsPageExtensions != null) { return; }   // Use cached values

            settingsPageExtensions = new List<IExtendSettingsPages>();

            // Cache the list of settings page provider classes
            IList<Assembly> assemblies = new List<Assembly>();
            ICollection<IPlugin> plugins = PluginManager.Instance.LoadedPlugins;
            foreach (IPlugin plugin in plugins)
            {
                Assembly assembly = plugin.GetType().Assembly;
				// An assembly is added once, on the first plugin it carries whose Id differs from
				// this fixed Guid.
				Guid skipPluginFromList = new Guid("{fe7e1057-325b-40ab-be5f-9303b8d07093}"); 
				if (!assemblies.Contains(assembly) && plugin.Id != skipPluginFromList)
                {
                    assemblies.Add(assembly);
                }
            }

            // Construct instances of each provider
            settingsPageExtensions = PluginManager.ConstructExtensionProviders<IExtendSettingsPages>(assemblies, typeof(IExtendSettingsPages));
            categoryPageExtensions = PluginManager.ConstructExtensionProviders<IExtendCategoryPages>(assemblies, typeof(IExtendCategoryPages));
            logbookPropertyPageExtensions = PluginManager.ConstructExtensionProviders<IExtendLogbookPropertyPages>(assemblies, typeof(IExtendLogbookPropertyPages));
        }

        #endregion

        #region Private Types

        /// <summary>
        /// Orders pages by PageName alone. Pages with equal names keep no guaranteed relative
        /// order, because List.Sort is not stable.
        /// </summary>
        private class PageNameSorter : IComparer<ISettingsPage>
        {
            public int Compare(ISettingsPage x, ISettingsPage y)
            {
                return x.PageName.CompareTo(y.PageName);
            }
        }
        #endregion
    }
}
