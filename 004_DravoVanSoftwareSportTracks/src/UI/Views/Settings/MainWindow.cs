/*
 * Builds the settings screen's top-level page list in a fixed order and passes it to the base
 * panel. Display comes first, with Routes, Analysis and Themes under it, followed by Import. Next
 * come the pages supplied by the loaded plugin whose Id matches a fixed Guid, then Sharing,
 * Weather, Data Files, Internet, System and Plugins. Assigning RootSettingPages at the end builds
 * the tree and selects Display.
 */
using System;
using System.Collections.Generic;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.UI.Views.Settings.Page;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.UI.Views.Settings.Page.Display;
using System.Reflection;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings
{
    internal class MainWindow : SettingPagesPanel
    {
        public MainWindow()
        {
            DisplayPage displayPage = new DisplayPage();
            displayPage.SubPages.Add(new RoutesPage());
            displayPage.SubPages.Add(new AnalysisPage());
            displayPage.SubPages.Add(new ThemesPage());

            List<ISettingsPage> pages = new List<ISettingsPage>();
            
            pages.Add(displayPage);
            pages.Add(new ImportPage());
                        
            // Get settings pages provided by the internal plugin
            try
            {
                // Only the first loaded plugin with this Id is used. Its assembly is scanned for
                // IExtendSettingsPages providers, each non-null page list is appended, and then
                // the loop stops.
                Guid internalPluginGuid = new Guid("fe7e1057-325b-40ab-be5f-9303b8d07093");
                ICollection<IPlugin> plugins = PluginManager.Instance.LoadedPlugins;
                foreach (IPlugin plugin in plugins)
                {
                    // Exceptions are swallowed both per plugin and around the whole lookup. A
                    // failing extension therefore loses only the pages it had not yet added, and
                    // the built-in pages after it are still appended.
                    try
                    {
                        if (plugin.Id == internalPluginGuid)
                        {
                            Assembly assembly = plugin.GetType().Assembly;
                            IList<IExtendSettingsPages> extendSettingsPageList = PluginManager.ConstructExtensionProviders<IExtendSettingsPages>(new Assembly[] { assembly }, typeof(IExtendSettingsPages));
                            foreach (IExtendSettingsPages extendSettingsPage in extendSettingsPageList)
                            {
                                IList<ISettingsPage> extendedPages = extendSettingsPage.SettingsPages;
                                if (extendedPages != null)
                                {
                                    pages.AddRange(extendedPages);
                                }
                            }
                            break;
                        }
                    }
                    catch { }
                }
            }
            catch { }
            
            pages.Add(new SharingPage());
            pages.Add(new WeatherPage());
            pages.Add(new DataFilesPage());
            pages.Add(new InternetPage());
            pages.Add(new SystemPage());
            pages.Add(new PluginsPage());

            
            // Assigning this builds the page tree; a duplicate page Id among these pages would
            // make the build throw.
            RootSettingPages = pages;
        }
    }
}
