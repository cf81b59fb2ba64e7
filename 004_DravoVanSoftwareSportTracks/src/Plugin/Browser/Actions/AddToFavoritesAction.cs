/*
 * Defines a browser action that finds the first UrlShortcut among the selection provider's
 * selected items and opens the organize-favorites view with a bookmark built from that shortcut's
 * name and URL.
 */
using System.Drawing;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Plugin.Browser.Preferences;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Plugin.Browser.Actions
{
  internal class AddToFavoritesAction : ActionBase
  {
    private IApplication application;
    private ISelectionProvider selectionProvider;

    public AddToFavoritesAction(IApplication application, ISelectionProvider selectionProvider)
    {
      this.application = application;
      this.selectionProvider = selectionProvider;
    }

    public override string Title { get { return Resources.UI_Views_Browser_AddToFavoritesAction_Text; } }
    public override Image Image { get { return CommonResources.Images.DocumentAdd16; } }

    public override void Run(Rectangle rectButton)
    {
      // Other item types in the selection are passed over, and a multi-item selection still yields
      // a single bookmark.
      UrlShortcut shortcut = CollectionUtils.GetFirstItemOfType<UrlShortcut>(
        selectionProvider.SelectedItems);
      // With no shortcut found, the view is not shown at all.
      if (shortcut != null)
      {
        application.ShowView(Views.OrganizeFavoritesView.ViewId,
          Views.OrganizeFavoritesView.AddShortcutBookmark(shortcut.Name, shortcut.Url));
      }
    }
  }
}
