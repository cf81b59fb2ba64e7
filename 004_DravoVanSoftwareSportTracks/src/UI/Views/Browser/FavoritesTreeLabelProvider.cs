/*
 * Supplies icons and text for the browser's favorites tree, on top of DefaultLabelProvider. The
 * favorites root folder gets the favorite icon in every column and a resource label in the Name
 * column. Other shortcut folders get a folder icon in the Name column. All remaining cells get the
 * empty placeholder image and the base class text.
 */
#region Using Directives

using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Plugin.Browser;

#endregion

namespace DravoVanSoftware.SportTracks.UI.Views.Browser
{
    class FavoritesTreeLabelProvider : DefaultLabelProvider
    {
        #region Members

        /// <summary>
        /// Read from the shared plugin instance when the provider is created; its
        /// Favorites.RootFolder is matched by reference equality.
        /// </summary>
        private BrowserPlugin plugin = BrowserPlugin.Instance;

        #endregion

        #region ILabelProvider Members

        public override Image GetImage(object element, Column column)
        {
            if (element == plugin.Favorites.RootFolder)
                return CommonResources.Images.Favorite16;

            if (column.Id == "Name" && element is ShortcutsFolder)
                return CommonResources.Images.Folder16;

            return Properties.Resources.Image_16_Empty;
        }

        public override string GetText(object element, Column column)
        {
            if (column.Id == "Name" && element is ShortcutsFolder && element == plugin.Favorites.RootFolder)
                return Properties.Resources.UI_Views_Browser_FavoritesTreeLabelProvider_RootFolder_Text;

            return base.GetText(element, column);
        }
        #endregion
    }
}
