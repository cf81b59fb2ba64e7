/*
 * Collects file importers and fitness devices from extension providers found in the assemblies of
 * loaded plugins, and passes before- and after-import notifications on to the importer providers.
 * One lazily created instance holds two provider lists, which are built together the first time
 * any member other than Instance is used and are then reused. Each call into a provider is wrapped
 * so that an exception is logged and that provider is skipped, and the remaining providers still
 * contribute. The importer and device properties build a new combined list on every read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Plugin
{
    class DataImporterManager
    {
        /// <summary>
        /// Created on the first read of Instance and returned unchanged after that.
        /// </summary>
        private static DataImporterManager instance;

        /// <summary>
        /// Stays null until the first load; a non-null value tells LoadDataImporterExtensions that
        /// both lists are already built.
        /// </summary>
        private IList<IExtendDataImporters> fileImporterExtensions;
        private IList<IExtendFitnessDevices> fitnessDeviceExtensions;

        private DataImporterManager()
        {
        }

        public static DataImporterManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataImporterManager();
                }
                return instance;
            }
        }

        public IList<IFileImporter> FileImporters
        {
            get
            {
                // Builds the provider lists on the first call only; after that the load returns at
                // once.
                LoadDataImporterExtensions();
                List<IFileImporter> importers = new List<IFileImporter>();
                IList<IFileImporter> extensionImporters;
                foreach (IExtendDataImporters extension in fileImporterExtensions)
                {
                    try
                    {
                        extensionImporters = extension.FileImporters;
                        // A provider that returns null or an empty list adds nothing to the
                        // result.
                        if (extensionImporters != null && extensionImporters.Count > 0)
                        {
                            importers.AddRange(extensionImporters);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing provider is logged and the loop continues, so one broken
                        // plugin does not hide the importers of the others.
                        Logger.GetLogger(GetType()).Error("An exception occurred retrieving file importers from plugin.", ex);
                    }
                }
                return importers;
            }
        }

        public IList<IFitnessDevice> FitnessDevices
        {
            get
            {
                LoadDataImporterExtensions();
                List<IFitnessDevice> devices = new List<IFitnessDevice>();
                IList<IFitnessDevice> extensionDevices;
                foreach (IExtendFitnessDevices extension in fitnessDeviceExtensions)
                {
                    try
                    {
                        extensionDevices = extension.FitnessDevices;
                        if (extensionDevices != null && extensionDevices.Count > 0)
                        {
                            // Devices keep provider order, then the order within each provider's
                            // list.
                            devices.AddRange(extensionDevices);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.GetLogger(GetType()).Error("An exception occurred retrieving fitness devices from plugin.", ex);
                    }
                }
                return devices;
            }
        }

        /// <summary>
        /// Hands the same items list to every importer provider in turn, logging and skipping any
        /// that throw.
        /// </summary>
        public void InvokeBeforeImport(IList items)
        {
            LoadDataImporterExtensions();
            foreach (IExtendDataImporters extension in fileImporterExtensions)
            {
                try
                {
                    extension.BeforeImport(items);
                }
                catch (Exception ex)
                {
                    Logger.GetLogger(GetType()).Error("An exception occurred in call to plugin IExtendDataImporters.BeforeImport().", ex);
                }
            }
        }

        /// <summary>
        /// Passes both lists unchanged to every importer provider; an exception from one provider
        /// does not stop the later ones.
        /// </summary>
        public void InvokeAfterImport(IList added, IList updated)
        {
            LoadDataImporterExtensions();
            foreach (IExtendDataImporters extension in fileImporterExtensions)
            {
                try
                {
                    extension.AfterImport(added, updated);
                }
                catch (Exception ex)
                {
                    Logger.GetLogger(GetType()).Error("An exception occurred in call to plugin IExtendDataImporters.AfterImport().", ex);
                }
            }
        }

        public IList<IExtendFitnessDevices> FitnessDeviceExtensions
        {
            get
            {
                LoadDataImporterExtensions();
                // Returns the stored list itself rather than a copy.
                return fitnessDeviceExtensions;
            }
        }

        private void LoadDataImporterExtensions()
        {
            // The importer list doubles as the loaded flag for both lists.
            if (fileImporterExtensions != null)
            {
                return;
            }
            fileImporterExtensions = new List<IExtendDataImporters>();
            fitnessDeviceExtensions = new List<IExtendFitnessDevices>();

            IList<Assembly> assemblies = new List<Assembly>();
            ICollection<IPlugin> plugins = PluginManager.Instance.LoadedPlugins;
            Assembly assembly;
            foreach (IPlugin plugin in plugins)
            {
                assembly = plugin.GetType().Assembly;
                // Several plugin classes from one assembly add it only once, so two plugins
                // sharing an assembly give a one-entry list and that assembly is searched once per
                // interface.
                if (!assemblies.Contains(assembly))
                {
                    assemblies.Add(assembly);
                }
            }

            // Searches only the collected plugin assemblies for providers of each interface,
            // replacing the empty lists set above.
            fileImporterExtensions = PluginManager.ConstructExtensionProviders<IExtendDataImporters>(assemblies, typeof(IExtendDataImporters));
            fitnessDeviceExtensions = PluginManager.ConstructExtensionProviders<IExtendFitnessDevices>(assemblies, typeof(IExtendFitnessDevices));
        }
    }
}
