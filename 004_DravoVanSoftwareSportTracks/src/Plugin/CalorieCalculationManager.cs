/*
 * Lazily builds and caches the calorie calculation methods: eight built-in ones plus any
 * contributed by loaded plugins through IExtendCalorieCalculationMethods providers. Every public
 * list property calls the loader before reading, and the loader runs its body only while the
 * built-in list is still null. After a successful first load, both lists are therefore reused as
 * they are. Lookups by reference id scan the built-in methods before the plugin ones.
 */
using System;
using System.Reflection;
using System.Collections.Generic;


using DravoVanSoftware.Common.Data;


using DravoVanSoftware.Common.Data.Fitness;

using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation;


namespace DravoVanSoftware.SportTracks.Plugin
{
    class CalorieCalculationManager
    {
        // Singleton pattern.
        private static CalorieCalculationManager instance;
        private CalorieCalculationManager() { }
        public static CalorieCalculationManager Instance
        {
            get
            {
                // Created on first access; every later access returns that same instance.
                if (instance == null) { instance = new CalorieCalculationManager(); }
                return instance;
            }
        }
        // Manage calculation methods.
        private List<ICalorieCalculationMethod> standardCalorieCalculationMethods;
        private List<ICalorieCalculationMethod> pluginCalorieCalculationMethods;
        /// <summary>
        /// Returns the cached list itself, not a copy, so every caller shares it.
        /// </summary>
        public IList<ICalorieCalculationMethod> StandardCalorieCalculationMethods
        {
            get
            {
                LoadCalorieCalculationMethods();
                return standardCalorieCalculationMethods;
            }
        }
        public IList<ICalorieCalculationMethod> PluginCalorieCalculationMethods
        {
            get
            {
                LoadCalorieCalculationMethods();
                return pluginCalorieCalculationMethods;
            }
        }
        public IList<ICalorieCalculationMethod> AllCalorieCalculationMethods
        {
            get
            {
                LoadCalorieCalculationMethods();
                // A new list is built on each call, so changing it leaves the cached lists
                // untouched. Built-in methods come first, so if a plugin method repeats a built-in
                // id, FindCalorieCalculationMethodById returns the built-in one.
                List<ICalorieCalculationMethod> list = new List<ICalorieCalculationMethod>();
                list.AddRange(StandardCalorieCalculationMethods);
                list.AddRange(PluginCalorieCalculationMethods);
                return list;
            }
        }
        public ICalorieCalculationMethod FindCalorieCalculationMethodById(String id)
        {
            foreach (ICalorieCalculationMethod method in AllCalorieCalculationMethods)
            {
                // The first match in that order wins. An id that matches nothing gives null.
                if (method.ReferenceId.Equals(id)) { return method; }
            }
            return null;
        }
        private void LoadCalorieCalculationMethods()
        {
            // A non-null built-in list means the load has already run, since both lists are
            // assigned within the same call.
            if (standardCalorieCalculationMethods != null) return;

            standardCalorieCalculationMethods = new List<ICalorieCalculationMethod>();
            standardCalorieCalculationMethods.Add(new Running());
            standardCalorieCalculationMethods.Add(new Cycling());
            standardCalorieCalculationMethods.Add(new Swimming());
            standardCalorieCalculationMethods.Add(new Kayaking());
            standardCalorieCalculationMethods.Add(new Skiing());
            standardCalorieCalculationMethods.Add(new StairStep());
            standardCalorieCalculationMethods.Add(new RowingMachine());
            standardCalorieCalculationMethods.Add(new Skating());
            
            pluginCalorieCalculationMethods = new List<ICalorieCalculationMethod>();
            IList<Assembly> extpluginassemblies = new List<Assembly>();
            // get assemblies with loaded plugins
            foreach (IPlugin plugin in PluginManager.Instance.LoadedPlugins)
            {
                Assembly assembly = plugin.GetType().Assembly;

                // Several plugins from one assembly are collapsed to a single entry, so that
                // assembly is passed only once to ConstructExtensionProviders.
                if (extpluginassemblies.Contains(assembly) == false) { extpluginassemblies.Add(assembly); }
            }

            // Gets the IExtendCalorieCalculationMethods providers from the collected assemblies of
            // the loaded plugins.
            IList<IExtendCalorieCalculationMethods> extplugins = PluginManager.ConstructExtensionProviders<IExtendCalorieCalculationMethods>(extpluginassemblies, typeof(IExtendCalorieCalculationMethods));
            foreach (IExtendCalorieCalculationMethods extplugin in extplugins)
            {
                try
                {
                    IList<ICalorieCalculationMethod> calorieCalculationMethods = extplugin.CalculationMethods;
                    // A provider that returns null or an empty list adds nothing.
                    if (calorieCalculationMethods != null && calorieCalculationMethods.Count > 0)
                    {
                        pluginCalorieCalculationMethods.AddRange(calorieCalculationMethods);
                    }
                }
                catch (Exception ex)
                {
                    // A provider that throws is logged and skipped, so the other providers and the
                    // built-in methods stay available.
                    Logger.GetLogger(GetType()).Error("An exception occurred retrieving calorie calculation methods from plugin.", ex);
                }
            }
        }
    }
}
