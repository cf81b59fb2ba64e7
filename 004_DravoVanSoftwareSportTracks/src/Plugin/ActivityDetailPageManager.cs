/*
 * Gathers activity detail pages from plugin extensions through one shared manager. On the first
 * read of ActivityDetailPages, it builds the list of extension providers once, from the distinct
 * assemblies of the loaded plugins, and later reads reuse that list. Each read asks every
 * extension for its pages afresh, logs and skips any extension that throws, and sorts the pages by
 * name, ignoring case.
 */
using System;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Visuals.Fitness;
using System.Reflection;

namespace DravoVanSoftware.SportTracks.Plugin
{
    /// <summary>
    /// Handles loading plugins and querying them when needed
    /// </summary>
    class ActivityDetailPageManager
    {
        private class ActivityDetailPageComparer : IComparer<IActivityDetailPage>
        {
            #region IComparer<IActivityDetailPage> Members

            public int Compare(IActivityDetailPage x, IActivityDetailPage y)
            {
                // Reference-equal pages compare as zero without reading PageName. Otherwise the
                // names are lowercased, so "Map" and "map" compare equal and their relative order
                // is not fixed, because List.Sort is unstable.
                if (x == y)
                {
                    return 0;
                }
                return (x.PageName.ToLower().CompareTo(y.PageName.ToLower()));
            }

            #endregion
        }
        
        /// <summary>
        /// Instance creates this on first access, with no locking.
        /// </summary>
        static private ActivityDetailPageManager instance = null;
        /// <summary>
        /// Stays null until LoadActivityDetailPageExtensions first runs, and its null check there
        /// limits discovery to one pass.
        /// </summary>
        private IList<IExtendActivityDetailPages> activityDetailPageExtensions = null;

        private ActivityDetailPageManager()
        {
        }

        public static ActivityDetailPageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ActivityDetailPageManager();
                }
                return instance;
            }
        }


        public IList<IActivityDetailPage> ActivityDetailPages
        {
            get
            {
                LoadActivityDetailPageExtensions();
                List<IActivityDetailPage> details = new List<IActivityDetailPage>();

                foreach (IExtendActivityDetailPages activityDetailExtension in activityDetailPageExtensions)
                {
                    try
                    {
                        IList<IActivityDetailPage> pages = activityDetailExtension.ActivityDetailPages;
                        // An extension that returns null adds nothing, instead of making AddRange
                        // throw.
                        if (pages != null)
                        {
                            details.AddRange(pages);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.GetLogger(GetType()).Error("An exception occurred retrieving activity detail pages from plugin.", e);
                    }
                }

                try
                {
                    // If the sort throws, the failure is logged and the list is returned as it
                    // stands.
                    details.Sort(new ActivityDetailPageComparer());
                }
                catch (Exception e)
                {
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving activity detail pages from plugin.", e);
                }

                return details;
            }
        }

        private void LoadActivityDetailPageExtensions()
        {
            if (activityDetailPageExtensions != null)
            {
                return;
            }
            activityDetailPageExtensions = new List<IExtendActivityDetailPages>();

            IList<Assembly> assemblies = new List<Assembly>();
            foreach (IPlugin plugin in PluginManager.Instance.LoadedPlugins)
            {
                Assembly assembly = plugin.GetType().Assembly;
                // Several plugins can share one assembly, so deduplicating keeps that assembly
                // from being scanned for providers more than once.
                if (!assemblies.Contains(assembly))
                {
                    assemblies.Add(assembly);
                }
            }

            activityDetailPageExtensions = PluginManager.ConstructExtensionProviders<IExtendActivityDetailPages>(assemblies, typeof(IExtendActivityDetailPages));
        }
    }
}
