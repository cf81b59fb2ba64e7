/*
 * Shows logbook property settings as borderless pages: two built-in pages, then whatever pages the
 * settings page manager returns for the owning view.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Plugin;

namespace DravoVanSoftware.SportTracks.UI.Views.LogbookProperties
{
    class MainWindow : SettingPagesPanel
    {
        public MainWindow()
        {
            PageBorder = false;
        }

        public IView OwningView
        {
            set
            {
                // Rebuilt on every assignment, with fresh built-in page instances placed ahead of
                // the manager's pages.
                List<ISettingsPage> pages = new List<ISettingsPage>(StandardSettingPages);
                pages.AddRange(SettingsPageManager.Instance.GetLogbookPropertyPages(value));
                RootSettingPages = pages;
            }
        }

        private IList<ISettingsPage> StandardSettingPages
        {
            get
            {
                return new ISettingsPage[] {
                    new SummaryPropertiesPage(),
                    new CustomDataFieldsPage()
                };
            }
        }


    }
}
