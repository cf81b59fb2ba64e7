/*
 * Collects the actions that loaded plugins add to the daily activity, activity reports, route,
 * athlete and equipment views, and the edit and export actions they offer for activities and
 * routes. A single shared instance keeps one list of extension objects for each kind. Every public
 * getter first calls LoadActionExtensions, which on its first call scans the assemblies of the
 * loaded plugins and builds all the lists. Each getter then asks every extension of its kind for
 * actions, skips null results, logs and skips extensions that throw, and returns the merged list
 * sorted with ActionNameComparer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Visuals.Fitness;
using static DravoVanSoftware.Common.Visuals.Fitness.ExtendViewActions;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.Plugin
{
	/// <summary>
	/// Nothing is scanned when the instance is created; extensions are found only when the first
	/// action list is requested.
	/// </summary>
	class ExtendActionsManager
	{
		/// <summary>
		/// Becomes true on the first LoadActionExtensions call and is never reset, so the plugin
		/// scan runs at most once.
		/// </summary>
		private bool bLoaded;
		/// <summary>
		/// Created lazily by Instance and reused by every later caller.
		/// </summary>
		private static ExtendActionsManager instance;
        /// <summary>
        /// Each list starts empty, so it is never null, and LoadActionExtensions later replaces it
        /// with the providers it constructs.
        /// </summary>
        private IList<IExtendDailyActivityViewActions> dailyActivityViewActionExtensions = new List<IExtendDailyActivityViewActions>();
        private IList<IExtendActivityReportsViewActions> activityReportsViewActionExtensions = new List<IExtendActivityReportsViewActions>();
        private IList<IExtendRouteViewActions> routeViewActionExtensions = new List<IExtendRouteViewActions>();
        private IList<IExtendAthleteViewActions> athleteViewActionExtensions = new List<IExtendAthleteViewActions>();
		private IList<IExtendEquipmentViewActions> equipmentViewActionExtensions = new List<IExtendEquipmentViewActions>();
        private IList<IExtendActivityEditActions> activityEditActionExtensions = new List<IExtendActivityEditActions>();
        private IList<IExtendActivityExportActions> activityExportActionExtensions = new List<IExtendActivityExportActions>();
        private IList<IExtendRouteEditActions> routeEditActionExtensions = new List<IExtendRouteEditActions>();
        private IList<IExtendRouteExportActions> routeExportActionExtensions = new List<IExtendRouteExportActions>();


		/// <summary>
		/// Private, so the only instance is the one handed out by Instance.
		/// </summary>
		private ExtendActionsManager() {}

		public static ExtendActionsManager Instance
		{
			get
			{
				if (instance == null)
				{
					// Built on the first access; later accesses return the same object and
					// therefore the same loaded extension lists.
					instance = new ExtendActionsManager();
				}

				return instance;
			}
		}

        #region DailyActivity actions
        public IList<IAction> GetDailyActivityViewActions(Location location, IDailyActivityView view)
		{
			// Loading has to come first, because the extension lists stay empty until it has run.
			LoadActionExtensions();

			List<IAction> results = new List<IAction>();

            foreach (IExtendDailyActivityViewActions extension in dailyActivityViewActionExtensions)
			{
				try
				{
					// The view and location are passed to each extension unchanged; an extension
					// may return null when it has nothing to offer for that place.
					IList<IAction> actions = extension.GetActions(view, location);
					if (actions != null)
					{
						results.AddRange(actions);
					}
				}
				catch (Exception e1)
				{
					// A plugin that throws is logged and skipped, so the actions of the other
					// plugins still reach the caller.
					Logger.GetLogger(GetType()).Error("An exception occurred retrieving daily activity actions from plugin.", e1);
				}
			}

			// Sorting the merged list orders actions from different plugins with one comparer
			// instead of by plugin load order.
			results.Sort(new ActionNameComparer());
			return results;
		}
        #endregion

        #region ActivityReport actions
        /// <summary>
        /// Follows the same load, merge, skip-on-failure and sort steps as the daily activity
        /// getter, over the activity reports extensions.
        /// </summary>
        public IList<IAction> GetActivityReportsViewActions(Location location, IActivityReportsView view)
        {
            LoadActionExtensions();

            List<IAction> results = new List<IAction>();

            foreach (IExtendActivityReportsViewActions extension in activityReportsViewActionExtensions)
            {
                try
                {
                    IList<IAction> actions = extension.GetActions(view, location);
                    if (actions != null)
                    {
                        results.AddRange(actions);
                    }
                }
                catch (Exception e1)
                {
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving activity reports actions from plugin.", e1);
                }
            }

            results.Sort(new ActionNameComparer());
            return results;
        }
        #endregion

        #region Route actions
        /// <summary>
        /// Same steps as the other view getters, using the route view extensions.
        /// </summary>
        public IList<IAction> GetRouteViewActions(Location location, IRouteView view)
        {
            LoadActionExtensions();

            List<IAction> results = new List<IAction>();

            foreach (IExtendRouteViewActions extension in routeViewActionExtensions)
            {
                try
                {
                    IList<IAction> actions = extension.GetActions(view, location);
                    if (actions != null)
                    {
                        results.AddRange(actions);
                    }
                }
                catch (Exception e1)
                {
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving route actions from plugin.", e1);
                }
            }

            results.Sort(new ActionNameComparer());
            return results;
        }
        #endregion

        #region Athlete actions
        /// <summary>
        /// Same steps as the other view getters, using the athlete view extensions.
        /// </summary>
        public IList<IAction> GetAthleteViewActions(Location location, IAthleteView view)
        {
            LoadActionExtensions();

            List<IAction> results = new List<IAction>();

            foreach (IExtendAthleteViewActions extension in athleteViewActionExtensions)
            {
                try
                {
                    IList<IAction> actions = extension.GetActions(view, location);
                    if (actions != null)
                    {
                        results.AddRange(actions);
                    }
                }
                catch (Exception e1)
                {
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving athlete actions from plugin.", e1);
                }
            }

            results.Sort(new ActionNameComparer());
            return results;
        }
        #endregion

        #region Equipment actions
        /// <summary>
        /// Same steps as the other view getters, using the equipment view extensions.
        /// </summary>
        public IList<IAction> GetEquipmentViewActions(Location location, IEquipmentView view)
        {
            LoadActionExtensions();

            List<IAction> results = new List<IAction>();

            foreach (IExtendEquipmentViewActions extension in equipmentViewActionExtensions)
            {
                try
                {
                    IList<IAction> actions = extension.GetActions(view, location);
                    if (actions != null)
                    {
                        results.AddRange(actions);
                    }
                }
                catch (Exception e1)
                {
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving athlete actions from plugin.", e1);
                }
            }

            results.Sort(new ActionNameComparer());
            return results;
        }
        #endregion

        #region Activity and route edit and export actions
        /// <summary>
        /// Edit actions that add-ins offer for one activity.
        /// </summary>
        public IList<IAction> GetActivityEditActions(IActivity activity)
        {
            LoadActionExtensions();
            // The anonymous delegate captures the activity, so CollectActions can call each
            // extension's single-activity overload without knowing which argument it needs.
            return CollectActions(activityEditActionExtensions, delegate(IExtendActivityEditActions e) { return e.GetActions(activity); }, "activity edit");
        }

        /// <summary>
        /// Edit actions that add-ins offer for several activities at once.
        /// </summary>
        public IList<IAction> GetActivityEditActions(IList<IActivity> activities)
        {
            LoadActionExtensions();
            // Uses the same extension list as the single-activity overload; only the GetActions
            // overload that is called differs.
            return CollectActions(activityEditActionExtensions, delegate(IExtendActivityEditActions e) { return e.GetActions(activities); }, "activity edit");
        }

        /// <summary>
        /// Export actions that add-ins offer for one activity.
        /// </summary>
        public IList<IAction> GetActivityExportActions(IActivity activity)
        {
            LoadActionExtensions();
            // The kind text only appears in the error logged when an extension throws.
            return CollectActions(activityExportActionExtensions, delegate(IExtendActivityExportActions e) { return e.GetActions(activity); }, "activity export");
        }

        /// <summary>
        /// Export actions that add-ins offer for several activities at once.
        /// </summary>
        public IList<IAction> GetActivityExportActions(IList<IActivity> activities)
        {
            LoadActionExtensions();
            return CollectActions(activityExportActionExtensions, delegate(IExtendActivityExportActions e) { return e.GetActions(activities); }, "activity export");
        }

        /// <summary>
        /// Edit actions that add-ins offer for one route.
        /// </summary>
        public IList<IAction> GetRouteEditActions(IRoute route)
        {
            LoadActionExtensions();
            // Routes use their own edit extension list, separate from the activity lists.
            return CollectActions(routeEditActionExtensions, delegate(IExtendRouteEditActions e) { return e.GetActions(route); }, "route edit");
        }

        /// <summary>
        /// Edit actions that add-ins offer for several routes at once.
        /// </summary>
        public IList<IAction> GetRouteEditActions(IList<IRoute> routes)
        {
            LoadActionExtensions();
            // The captured list of routes is passed to every extension unchanged.
            return CollectActions(routeEditActionExtensions, delegate(IExtendRouteEditActions e) { return e.GetActions(routes); }, "route edit");
        }

        /// <summary>
        /// Export actions that add-ins offer for one route.
        /// </summary>
        public IList<IAction> GetRouteExportActions(IRoute route)
        {
            LoadActionExtensions();
            return CollectActions(routeExportActionExtensions, delegate(IExtendRouteExportActions e) { return e.GetActions(route); }, "route export");
        }

        /// <summary>
        /// Export actions that add-ins offer for several routes at once.
        /// </summary>
        public IList<IAction> GetRouteExportActions(IList<IRoute> routes)
        {
            LoadActionExtensions();
            // Like every getter here, this returns a new list on each call, so callers may change
            // it without affecting the extensions.
            return CollectActions(routeExportActionExtensions, delegate(IExtendRouteExportActions e) { return e.GetActions(routes); }, "route export");
        }

        /// <summary>
        /// The actions of every extension, sorted by name; an extension that fails or returns
        /// null adds none.
        /// </summary>
        private IList<IAction> CollectActions<T>(IList<T> extensions, Func<T, IList<IAction>> getActions, string kind)
        {
            // Example: if extension A returns null, B throws and C returns two actions, the result
            // holds C's two actions sorted, and one error is logged for B.
            List<IAction> results = new List<IAction>();
            foreach (T extension in extensions)
            {
                try
                {
                    IList<IAction> actions = getActions(extension);
                    if (actions != null)
                    {
                        results.AddRange(actions);
                    }
                }
                catch (Exception e1)
                {
                    // The kind text, such as "route export", tells which extension list the
                    // failing plugin belonged to.
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving " + kind + " actions from plugin.", e1);
                }
            }
            results.Sort(new ActionNameComparer());
            return results;
        }
        #endregion

        private void LoadActionExtensions()
        {
            // Every getter calls this, so the guard keeps later calls cheap.
            if (bLoaded)
            {
                return;
            }

            // Set before the scan, so loading is never retried even if a step below throws; later
            // calls keep whatever lists had been assigned by then.
            bLoaded = true;

            // The plugin extensions are instantiated here on-demand when the main app requests them.

            IList<Assembly> assemblies = new List<Assembly>();
            // Only plugins already loaded at the first call are searched; plugins loaded later are
            // not picked up, because bLoaded stays true.
            ICollection<IPlugin> loadedPlugins = PluginManager.Instance.LoadedPlugins;
            foreach (IPlugin plugin in loadedPlugins)
            {
                Assembly assembly = plugin.GetType().Assembly;
                // Several plugins can live in one assembly; for example, two plugins from the same
                // assembly add that assembly once, so it is scanned once per extension kind.
                if (!assemblies.Contains(assembly))
                {
                    assemblies.Add(assembly);
                }
            }

            // One list for each extension interface, each built by searching the same set of
            // assemblies.
            dailyActivityViewActionExtensions = PluginManager.ConstructExtensionProviders<IExtendDailyActivityViewActions>(assemblies, typeof(IExtendDailyActivityViewActions));
            activityReportsViewActionExtensions = PluginManager.ConstructExtensionProviders<IExtendActivityReportsViewActions>(assemblies, typeof(IExtendActivityReportsViewActions));
            routeViewActionExtensions = PluginManager.ConstructExtensionProviders<IExtendRouteViewActions>(assemblies, typeof(IExtendRouteViewActions));
            athleteViewActionExtensions = PluginManager.ConstructExtensionProviders<IExtendAthleteViewActions>(assemblies, typeof(IExtendAthleteViewActions));
            equipmentViewActionExtensions = PluginManager.ConstructExtensionProviders<IExtendEquipmentViewActions>(assemblies, typeof(IExtendEquipmentViewActions));
            activityEditActionExtensions = PluginManager.ConstructExtensionProviders<IExtendActivityEditActions>(assemblies, typeof(IExtendActivityEditActions));
            activityExportActionExtensions = PluginManager.ConstructExtensionProviders<IExtendActivityExportActions>(assemblies, typeof(IExtendActivityExportActions));
            routeEditActionExtensions = PluginManager.ConstructExtensionProviders<IExtendRouteEditActions>(assemblies, typeof(IExtendRouteEditActions));
            routeExportActionExtensions = PluginManager.ConstructExtensionProviders<IExtendRouteExportActions>(assemblies, typeof(IExtendRouteExportActions));
        }

		/**
		 * Find implementors of the requests extension class and add them to the list
		 */
		private void AddExtensionImplementors<T>(IList<Assembly> assemblies, IList<T> extensions, Type interfaceType)
		{
			// Types are matched by the interface's full name through Type.GetInterface(string),
			// not by the Type object itself, so any interface with the same full name counts as a
			// match.
			string lookupInterfaceClass = interfaceType.FullName;
			foreach (Assembly assembly in assemblies)
			{
				// Every type in each assembly is checked, including types that are not plugins.
				Type[] types = assembly.GetTypes();
				foreach (Type type in types)
				{
					Type weaklyTypedInterface = type.GetInterface(lookupInterfaceClass);
					if (weaklyTypedInterface != null)
					{
						try
						{
							// A type whose construction fails is logged and skipped; the types
							// found after it are still added.
							extensions.Add(ReflectionUtils.Construct<T>(type));
						}
						catch (Exception e)
						{
							Logger.GetLogger(GetType()).Error("An exception occurred constructing " + interfaceType.FullName + " instance.", e);
						} 
					}
				}
			}
		}
	}
}
