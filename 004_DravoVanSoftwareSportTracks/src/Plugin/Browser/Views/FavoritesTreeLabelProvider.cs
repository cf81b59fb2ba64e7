/*
 * Supplies tree-list icons and text for the favorites tree. The root folder gets the favorite icon
 * in every column, and any other ShortcutsFolder gets a folder icon in the Name column. Every
 * remaining cell gets a blank 16-pixel image. GetText overrides only the Name cell of the root
 * folder and leaves all other text to the base provider.
 */
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Fitness;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Plugin.Browser.Preferences;

namespace DravoVanSoftware.SportTracks.Plugin.Browser.Views
{
    class FavoritesTreeLabelProvider : DefaultLabelProvider
    {
        /// <summary>
        /// The plugin instance is read once, when the provider is constructed.
        /// </summary>
        BrowserPlugin plugin = BrowserPlugin.Instance;

        public override Image GetImage(object element, Column column)
        {
            // Checked before the ShortcutsFolder test, so the root shows the favorite icon instead
            // of the folder icon.
            if (element == plugin.Favorites.RootFolder)
            {
                return CommonResources.Images.Favorite16;
            }
            else if ((column.Id == "Name") && (element is ShortcutsFolder))
            {
                return CommonResources.Images.Folder16;
            }
            else
            {
                // A blank image is returned here rather than null.
                return Properties.Resources.Image_16_Empty;
            }
        }

        public override string GetText(object element, Column column)
        {
            if ((column.Id == "Name") && (element is ShortcutsFolder))
            {
                if (element == plugin.Favorites.RootFolder)
                {
                    return Properties.Resources.UI_Views_Browser_FavoritesTreeLabelProvider_RootFolder_Text;
                }
            }

            return base.GetText(element, column);
        }
    }
}
