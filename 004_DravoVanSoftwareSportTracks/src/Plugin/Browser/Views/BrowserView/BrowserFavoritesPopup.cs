/*
 * Shows a popup tree of favorite URL shortcuts and their folders, and reports which shortcut the
 * user picks. The favorites' Items become the tree's rows. Picking a folder only toggles whether
 * it is expanded. Picking a shortcut stores it as Selected and raises ShortcutSelected.
 */
using System;

using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Plugin.Browser.Preferences;

namespace DravoVanSoftware.SportTracks.Plugin.Browser.Views.BrowserView
{
    class BrowserFavoritesPopup : Common.Visuals.TreeListPopup
    {
        private UrlShortcut selectedUrl;
        public event EventHandler ShortcutSelected;

        public BrowserFavoritesPopup()
        {
            FitContent = false;
            Tree.Columns.Add(new Column("Name", null, 220, System.Drawing.StringAlignment.Near));         
            
            Tree.LabelProvider = new FavoritesTreeLabelProvider();
            Tree.ContentProvider = new FavoritesTreeContentProvider();
            Tree.BeforeSelectedChange += OnBeforeSelectedChange;
            ItemSelected += OnItemSelected;
            Tree.Selected = null;
        }

        public UrlShortcut Selected
        {
            get { return selectedUrl; }
        }

        public BrowserFavorites Favorites
        {
            set
            {
                // Only the Items collection is handed to the tree, so the favorites object itself
                // is not kept; a null value throws here.
                Tree.RowData = value.Items;
            }
        }

        private void OnBeforeSelectedChange(object sender, BeforeSelectedChangeEventArgs e)
        {
            // A folder click becomes an expand/collapse toggle instead of a selection.
            if ((e.Selected != null) && (e.Selected.Count > 0) && (e.Selected[0] is ShortcutsFolder))
            {
                //Not allowed to select the folder, instead just expand/collapse
                Tree.SetExpanded(e.Selected[0], !Tree.IsExpanded(e.Selected[0]));
                // Replacing the pending selection with null is how this handler cancels the folder
                // selection after toggling it.
                e.Selected = null;
            }
        }

        private void OnItemSelected(object sender, ItemSelectedEventArgs e)
        {
            if (e.Item is UrlShortcut)
            {
                selectedUrl = (UrlShortcut)e.Item;
                // ShortcutSelected fires only for shortcuts, after selectedUrl is set, so a
                // handler reading Selected sees the new shortcut.
                if (ShortcutSelected != null)
                {
                    ShortcutSelected(this, new EventArgs());
                }
            }
            else
            {
                // Any item that is not a shortcut resets Selected to null and raises no event.
                selectedUrl = null;
            }
        }        
    }
}
