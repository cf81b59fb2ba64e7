/*
 * Adds an export entry to the route view's action menu; it is enabled only when exactly one item
 * is selected, and its sub-actions come from ExtendActionsManager for a single route or for every
 * route inside a route group.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Routes;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Routes
{
  internal class ExportAction : ActionMenuAction
  {
    private IApplication application;
    private ISelectionProvider selectionProvider;
    private RoutesPlugin plugin = RoutesPlugin.Instance;

    public ExportAction(IApplication application, ISelectionProvider selectionProvider)
    {
      this.application = application;
      this.selectionProvider = selectionProvider;
    }

    public override string Title
    {
      get
      {
        return CommonResources.Text.ActionExport;
      }
    }

    public override Image Image
    {
      get
      {
        return CommonResources.Images.Export16;
      }
    }

    /// <summary>
    /// The check is on exactly one selected item, not on its type, so other item types enable the
    /// entry but get an empty list.
    /// </summary>
    public override void Refresh()
    {
      object selectedItem = SelectedItem;
      Enabled = (selectedItem != null);
    }

    protected override IList<IAction> Actions
    {
      get
      {
        // Stays empty for selections that are neither a route nor a route group.
        IList<IAction> actions = new List<IAction>();
        object selectedItem = SelectedItem;
        if (selectedItem is IRoute)
          actions = ExtendActionsManager.Instance.GetRouteExportActions((IRoute) selectedItem);
        else if (selectedItem is GroupedRoutes)
          actions = ExtendActionsManager.Instance.GetRouteExportActions((((GroupedRoutes) selectedItem).AllContainedItems));
        return actions;
      }
    }

    /// <summary>
    /// Returns null when the provider has no list or the selection holds zero or more than one
    /// item.
    /// </summary>
    private object SelectedItem
    {
      get
      {
        IList items = selectionProvider.SelectedItems;
        if (items != null && items.Count == 1)
        {
          return items[0];
        }
        return null;
      }
    }
  }
}
