/*
 * A menu action that offers the route edit actions supplied by the extension manager for the
 * current selection. It is enabled only when exactly one item is selected. Its submenu is built
 * for either a single route or every route in a selected group.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Routes;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Plugin;

namespace DravoVanSoftware.SportTracks.UI.Views.Routes;

/// <summary>
/// Action to edit route
/// </summary>
internal class EditRouteAction : ActionMenuAction
{
    private IApplication application;
    private DravoVanSoftware.Common.Visuals.ISelectionProvider selectionProvider;
    private RoutesPlugin plugin = RoutesPlugin.Instance;

    public EditRouteAction(IApplication application, DravoVanSoftware.Common.Visuals.ISelectionProvider selectionProvider)
    {
        this.application = application;
        this.selectionProvider = selectionProvider;
    }
    public override string Title
    {
        get
        {
            return CommonResources.Text.ActionEdit;
        }
    }
    public override Image Image
    {
        get
        {
            return CommonResources.Images.Edit16;
        }
    }

    public override void Refresh()
    {
        object selectedItem = SelectedItem;
        // SelectedItem is null when nothing or several items are selected, which disables the
        // action.
        Enabled = (selectedItem != null);
    }

    protected override IList<IAction> Actions {
        get {
            // Starts empty, so a selection that is neither a route nor a group yields no submenu
            // entries.
            IList<IAction> actions = new List<IAction>();

            object selectedItem = SelectedItem;
            if (selectedItem is IRoute)
            {
                actions = ExtendActionsManager.Instance.GetRouteEditActions((IRoute)selectedItem);
            }
            else if (selectedItem is GroupedRoutes)
            {
                // A group is expanded to all the items it contains, so the edit actions apply to
                // every route under it.
                actions = ExtendActionsManager.Instance.GetRouteEditActions(((GroupedRoutes)selectedItem).AllContainedItems);
            }
            return actions;
        }
    }

    private object SelectedItem
    {
        get
        {
            // NOTE: Only one tab right now, so assume it's the right one
            System.Collections.IList selectedItems = this.selectionProvider.SelectedItems;
            // Exactly one selected item is required; otherwise the result is null.
            if ((selectedItems != null) && (selectedItems.Count == 1))
            {
                return selectedItems[0];
            }
            return null;
        }
    }
}
