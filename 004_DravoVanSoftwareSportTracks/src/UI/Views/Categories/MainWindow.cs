/*
 * Shows the category editor as a settings panel without a page border. Its root pages are the six
 * built-in category and zone pages, followed by any category pages SettingsPageManager supplies
 * for the owning view. The page list is filled only when OwningView is set.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Views.Categories;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.UI.Views.Categories.Page;

namespace DravoVanSoftware.SportTracks.UI.Views.Categories
{
    /// <summary>
    /// Shows the category editor view.
    /// </summary>
    class MainWindow : SettingPagesPanel
    {
        public MainWindow()
        {
            this.PageBorder = false;
        }

        /// <summary>
        /// The view that owns this view/control.
        /// </summary>
        public IView OwningView
        {
            set
            {
                // StandardSettingPages creates new page instances on every read, so each
                // assignment of OwningView replaces the root pages with fresh objects.
                List<ISettingsPage> list = new List<ISettingsPage>(this.StandardSettingPages);
                list.AddRange(SettingsPageManager.Instance.GetCategoryPages(value));
                
 
                // The built-in pages come first in the list, and the pages supplied for the view
                // always follow them.
                this.RootSettingPages = list;
            }
        }

        /// <summary>
        /// The settings pages that should be included by default.
        /// </summary>
        private IList<ISettingsPage> StandardSettingPages
        {
            get
            {
                return new ISettingsPage[]
                {
                    new ActivityCategoriesPage(),
                    new SpeedZonesPage(),
                    new ClimbZonesPage(),
                    new HeartRateZonesPage(),
                    new CadenceZonesPage(),
                    new PowerZonesPage()
                };
            }
        }
    }
}
