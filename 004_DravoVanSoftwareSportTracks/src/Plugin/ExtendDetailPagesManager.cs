/*
 * Gathers the detail and report pages that loaded plugins add to five kinds of views: activity,
 * activity report, athlete, equipment and activity category. Each public Get method first builds
 * its cached list of extension providers from the assemblies of PluginManager's loaded plugins. It
 * then asks every provider for pages, merges the non-null results and sorts them by lowercased
 * page name. Each provider list is built once per view kind and kept on the singleton, so plugins
 * loaded after the first call for that kind are not consulted. Exceptions from a single provider,
 * or from sorting, are logged and skipped, so one failing plugin does not block the pages of the
 * others.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Plugin {
    /// <summary>
    /// Loads DetailPages from other plugins
    /// </summary>
    class ExtendDetailPagesManager {
        
        /// <summary>
        /// Backing field for Instance; stays null until the first read of Instance.
        /// </summary>
        private static ExtendDetailPagesManager instance;

        /// <summary>
        /// Stores a list of IExtendActivityDetailPages objects that was instanced by PluginManager
        /// </summary>
        private IList<IExtendActivityDetailPages> activityDetailPageExtensions;

        /// <summary>
        /// Stores a list of IExtendActivityReportPages objects that was instanced by PluginManager
        /// </summary>
        private IList<IExtendActivityReportPages> activityReportPageExtensions;

        /// <summary>
        /// Stores a list of IExtendAthleteDetailPages objects that was instanced by PluginManager
        /// </summary>
        private IList<IExtendAthleteDetailPages> athleteDetailPageExtensions;

        /// <summary>
        /// Stores a list of IExtendEquipmentDetailPages objects that was instanced by PluginManager
        /// </summary>
        private IList<IExtendEquipmentDetailPages> equipmentDetailPageExtensions;

        /// <summary>
        /// Stores a list of IExtendActivityCategoryDetailPages objects that was instanced by PluginManager
        /// </summary>
        private IList<IExtendActivityCategoryDetailPages> activityCategoryDetailPageExtensions;

        /// <summary>
        /// Hides default constructor for class.
        /// </summary>
        private ExtendDetailPagesManager() {}

        /// <summary>
        /// Returns a singleton of the ExtendDetailPagesManager class
        /// </summary>
        public static ExtendDetailPagesManager Instance {
            get {
                // Created on first read only; every later read returns the same object, so the
                // cached provider lists below live as long as it does.
                if (instance == null) {
                    instance = new ExtendDetailPagesManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns a list of IDetailPage objects from other plugins
        /// </summary>
        public IList<IDetailPage> GetActivityDetailPages(IDailyActivityView view) {

            // Builds the provider list on the first call only; later calls reuse the cached list
            // and do not rescan plugin assemblies.
            LoadActivityDetailPageExtensions();

            List<IDetailPage> detailPages = new List<IDetailPage>();
            
            // A new result list is built on every call, so callers may modify the returned list
            // without affecting later calls.
            foreach (IExtendActivityDetailPages detailPage in activityDetailPageExtensions) {
                try {
                    // Activity providers are always asked with Location.Insert; unlike
                    // GetEquipmentDetailPages, the caller cannot choose the location here.
                    IList<IDetailPage> d = detailPage.GetDetailPages(view, ExtendViewDetailPages.Location.Insert);
                    // A provider may return null to contribute nothing; null is skipped because
                    // AddRange would throw on it.
                    if (d != null) 
                        detailPages.AddRange(d);
                } catch (Exception ex) {
                    // The catch sits inside the loop, so a throwing provider only loses its own
                    // pages and the remaining providers are still asked.
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving activity detail pages from plugin.", ex);
                }
            }

            try {
                // Sorting uses DetailPageComparer, which calls ToLower on PageName, so a page with
                // a null name makes Sort throw; the error is then logged and the list is returned
                // in whatever order it holds.
                detailPages.Sort(new DetailPageComparer());
            } catch (Exception ex) {
                Logger.GetLogger(GetType()).Error("An exception occurred retrieving activity detail pages from plugin.", ex);
            }
            
            // The result may be empty when no plugin implements the interface or every provider
            // failed or returned null.
            return detailPages;
        }

        /// <summary>
        /// Returns a list of IDetailPage objects from other plugins
        /// </summary>
        public IList<IDetailPage> GetActivityReportPages(IActivityReportsView view) {

            LoadActivityReportPageExtensions();

            List<IDetailPage> detailPages = new List<IDetailPage>();

            foreach (IExtendActivityReportPages detailPage in activityReportPageExtensions) {
                try {
                    // Report providers are asked with Location.Append, whereas the activity,
                    // athlete and equipment methods differ in the location they pass.
                    IList<IDetailPage> d = detailPage.GetReportPages(view, ExtendViewDetailPages.Location.Append);
                    if (d != null) {
                        detailPages.AddRange(d);
                    }
                }
                catch (Exception ex) {
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving activity report pages from plugin.", ex);
                }
            }

            try {
                // Same ordering rule as the other Get methods: case-insensitive by page name.
                detailPages.Sort(new DetailPageComparer());
            }
            catch (Exception ex) {
                Logger.GetLogger(GetType()).Error("An exception occurred retrieving activity report pages from plugin.", ex);
            }

            return detailPages;
        }

        /// <summary>
        /// Returns a list of IDetailPage objects from other plugins
        /// </summary>
        public IList<IDetailPage> GetAthleteDetailPages(IAthleteView view) {

            LoadAthleteDetailPageExtensions();

            List<IDetailPage> detailPages = new List<IDetailPage>();

            foreach (IExtendAthleteDetailPages detailPage in athleteDetailPageExtensions) {
                try {
                    // Athlete providers are asked with Location.Insert, the same as activity
                    // detail pages.
                    IList<IDetailPage> d = detailPage.GetDetailPages(view, ExtendViewDetailPages.Location.Insert);
                    if (d != null)
                        detailPages.AddRange(d);
                } catch (Exception ex) {
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving athlete detail pages from plugin.", ex);
                }
            }

            try {
                detailPages.Sort(new DetailPageComparer());
            } catch (Exception ex) {
                Logger.GetLogger(GetType()).Error("An exception occurred retrieving athlete detail pages from plugin.", ex);
            }
            
            return detailPages;
        }

        /// <summary>
        /// Unlike the other Get methods, the location comes from the caller and is passed unchanged
        /// to every equipment provider.
        /// </summary>
        public IList<IDetailPage> GetEquipmentDetailPages(IEquipmentView view, ExtendViewDetailPages.Location location) {
            LoadEquipmentDetailPageExtensions();

            List<IDetailPage> detailPages = new List<IDetailPage>();

            foreach (IExtendEquipmentDetailPages detailPage in equipmentDetailPageExtensions) {
                try {
                    // Each provider receives the same view and location; pages from all providers
                    // are merged into one sorted list.
                    IList<IDetailPage> d = detailPage.GetDetailPages(view, location);
                    if (d != null)
                        detailPages.AddRange(d);
                } catch (Exception ex) {
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving equipment detail pages from plugin.", ex);
                }
            }

            try {
                detailPages.Sort(new DetailPageComparer());
            } catch (Exception ex) {
                Logger.GetLogger(GetType()).Error("An exception occurred retrieving equipment detail pages from plugin.", ex);
            }

            return detailPages;
        }

        /// <summary>
        /// Returns a list of IDetailPage objects from other plugins
        /// </summary>
        public IList<IDetailPage> GetActivityCategoryDetailPages(IActivityCategoryView view) {

            LoadActivityCategoryDetailPageExtensions();

            List<IDetailPage> detailPages = new List<IDetailPage>();

            foreach (IExtendActivityCategoryDetailPages detailPage in activityCategoryDetailPageExtensions) {
                try {
                    // Category providers take only the view; this interface has no location
                    // argument.
                    IList<IDetailPage> d = detailPage.GetDetailPages(view);
                    if (d != null)
                        detailPages.AddRange(d);
                } catch (Exception ex) {
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving activity category detail pages from plugin.", ex);
                }
            }

            try {
                detailPages.Sort(new DetailPageComparer());
            } catch (Exception ex) {
                // The log text differs from the one above, but this handler covers the same
                // sorting step.
                Logger.GetLogger(GetType()).Error("An exception occurred retrieving category detail detail pages from plugin.", ex);
            }

            return detailPages;
        }
        
        /// <summary>
        /// Load plugin assemblies that implement IExtendActivityDetailPages
        /// </summary>
        private void LoadActivityDetailPageExtensions() {
            // A non-null field is the only sign that loading already happened; an empty list still
            // counts as loaded, so the assemblies are not scanned again.
            if (activityDetailPageExtensions != null) return;
            // The extension interface is passed both as the generic argument and as a Type, and
            // the result is stored so later calls skip this work.
            activityDetailPageExtensions = PluginManager.ConstructExtensionProviders<IExtendActivityDetailPages>(GetPluginAssemblies(), typeof(IExtendActivityDetailPages));
        }

        /// <summary>
        /// Load plugin assemblies that implement IExtendActivityReportPages
        /// </summary>
        private void LoadActivityReportPageExtensions() {
            if (activityReportPageExtensions != null) return;
            // Same lazy, load-once pattern as LoadActivityDetailPageExtensions, for report-page
            // providers.
            activityReportPageExtensions = PluginManager.ConstructExtensionProviders<IExtendActivityReportPages>(GetPluginAssemblies(), typeof(IExtendActivityReportPages));
        }

        /// <summary>
        /// Load plugin assemblies that implement IExtendAthleteDetailPages
        /// </summary>
        private void LoadAthleteDetailPageExtensions() {
            if (athleteDetailPageExtensions != null) return;
            // Same lazy, load-once pattern, for athlete-page providers.
            athleteDetailPageExtensions = PluginManager.ConstructExtensionProviders<IExtendAthleteDetailPages>(GetPluginAssemblies(), typeof(IExtendAthleteDetailPages));
        }

        private void LoadEquipmentDetailPageExtensions() {
            if (equipmentDetailPageExtensions != null) return;
            // Same lazy, load-once pattern, for equipment-page providers.
            equipmentDetailPageExtensions = PluginManager.ConstructExtensionProviders<IExtendEquipmentDetailPages>(GetPluginAssemblies(), typeof(IExtendEquipmentDetailPages));
        }

        /// <summary>
        /// Load plugin assemblies that implement IExtendActivityCategoryDetailPages
        /// </summary>
        private void LoadActivityCategoryDetailPageExtensions() {
            if (activityCategoryDetailPageExtensions != null) return;
            // Same lazy, load-once pattern, for activity-category providers.
            activityCategoryDetailPageExtensions = PluginManager.ConstructExtensionProviders<IExtendActivityCategoryDetailPages>(GetPluginAssemblies(), typeof(IExtendActivityCategoryDetailPages));
        }

        /// <summary>
        /// Loads assemblies of plugins
        /// </summary>
        private IList<Assembly> GetPluginAssemblies() {
            
            // Collects the distinct assemblies that contain the loaded plugin types. A fresh list
            // is built on each call, but each Load method calls this at most once while its field
            // stays set.
            IList<Assembly> assemblies = new List<Assembly>();

            ICollection<IPlugin> plugins = PluginManager.Instance.LoadedPlugins; 
            foreach (IPlugin plugin in plugins) {
                // The assembly is taken from the plugin object's runtime type, so a plugin
                // declared in one assembly but subclassed in another counts under the subclass's
                // assembly.
                Assembly a = plugin.GetType().Assembly;
                // Several plugins can live in one assembly; the Contains check passes each
                // assembly once, so its provider types are not offered twice. For example, three
                // plugins from two assemblies yield a list of two.
                if (!assemblies.Contains(a))
                    assemblies.Add(a);
            }
            
            return assemblies;
        }

        /// <summary>
        /// Compares IDetailPage objects
        /// </summary>
        private class DetailPageComparer : IComparer<IDetailPage> {
            #region IComparer<IDetailPage> Members

            /// <summary>
            /// Orders pages alphabetically ignoring case. For example, "Heart Rate" and "elevation"
            /// compare as "heart rate" and "elevation", so elevation comes first.
            /// </summary>
            public int Compare(IDetailPage x, IDetailPage y) {
                // The same reference compares equal without reading PageName; distinct pages with
                // equal names also compare as 0, and their relative order after Sort is not
                // guaranteed.
                if (x == y) return 0;
                return x.PageName.ToLower().CompareTo(y.PageName.ToLower());
            }

            #endregion
        }

    }
}
