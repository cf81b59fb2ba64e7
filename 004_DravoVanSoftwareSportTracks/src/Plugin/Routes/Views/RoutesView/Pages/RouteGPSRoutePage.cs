/*
 * Shows the GPS routes of the selected item in a route control with toolbar, and keeps point
 * selection in step with a shared route selection provider. RefreshControls reads the page
 * selection: a single route is shown with its detail route drawn, a group shows only its members
 * that have a GPS route, and anything else empties the control. Selections made in the control are
 * pushed to RouteSelectionProvider, while changes from the provider are pulled back into the
 * control by OnRouteSelectionChanged. The updatingRouteControl flag stops a pulled-in change from
 * being pushed straight back. Double-clicks on control items are raised again as this page's
 * ItemDoubleClick event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using System.Globalization;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using RouteControlItem = DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControlItem;


namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Pages
{
  internal partial class RouteGPSRoutePage : RouteDetailPage
  {
    /// <summary>
    /// The fixed Guid is handed to the RouteDetailPage constructor as this page's id.
    /// </summary>
    public RouteGPSRoutePage()
      : base(new Guid("{D9611792-563A-4d71-92D5-8349CD9B88EF}"))
    {
      InitializeComponent();

      //Shouldn't allow changing lap info here
      routeControl.HasLapTypeButton = false;

      //Pass events through
      routeControl.ItemDoubleClick += delegate(object sender, RouteControlEvents.ItemEventArgs e)
      {
        if (ItemDoubleClick != null) ItemDoubleClick(sender, e);
      };

      //Forward selections to other controls
      routeControl.SelectedItemsChanged += delegate(object sender, EventArgs e)
      {
        // Set only while OnRouteSelectionChanged writes the provider's selection into the control;
        // returning here keeps that same selection from being sent back to the provider as an
        // echo.
        if (updatingRouteControl)
        {
          // Updated our own route.  Don't hook all the way back to summary.
          // Won't lose the forwarding message when we're through.
          return;
        }
        if (RouteSelectionProvider != null)
        {
          // Converts the control's current point selection into track selection info for the
          // shared provider.
          RouteSelectionProvider.SelectedItems = this.RouteSelectedItems;
        }
      };
      
    }

    public override void ThemeChanged(ITheme visualTheme)
    {
      base.ThemeChanged(visualTheme);
      routeControl.ThemeChanged(visualTheme);
    }

    public override void UICultureChanged(CultureInfo culture)
    {
      base.UICultureChanged(culture);
      routeControl.UICultureChanged(culture);
    }

    public override string PageName
    {
      get
      {
        return "";
      }
    }

    public event RouteControlEvents.ItemEventHandler ItemDoubleClick;
    internal RouteControlWithToolbar RouteControl
    {
      get
      {
        return routeControl;
      }
    }


    protected override void OnSelectedItemsChanged()
    {
      base.OnSelectedItemsChanged();
    }

    protected override void OnRouteSelectionProviderChanged()
    {
      base.OnRouteSelectionProviderChanged();
      // A handler is added each time the provider changes, hooked to the new provider, so
      // selection changes made elsewhere flow into OnRouteSelectionChanged.
      if (RouteSelectionProvider != null)
      {
        RouteSelectionProvider.SelectedItemsChanged +=
          delegate(object sender, EventArgs e) { OnRouteSelectionChanged(); };
      }
    }

    protected override void RefreshControls()
    {
      System.Collections.IList selIO = this.SelectionProvider.SelectedItems;
      // Zero items or several items, for example two routes picked together, empty the control and
      // hide the map.
      if (selIO.Count != 1)
      {
        ClearAll();
        return;
      }

      object firstSel = selIO[0];
      // A single route is shown with its detail route drawn. A group is filtered to the routes
      // that have a GPS route and is drawn without detail routes. A selected object of any other
      // type leaves the control as it was.
      if (firstSel is IRoute)
      {
        IRoute route = (IRoute)firstSel;
        this.ShowRouteItems(new IRoute[] { route }, route.Name, true);
      }
      else if (firstSel is GroupedRoutes)
      {
        GroupedRoutes group = (GroupedRoutes)firstSel;
        this.ShowRouteItems(RoutesWithGpsRoute(group.AllContainedItems), group.GroupName, false);
      }
    }

    private void ClearAll()
    {
      routeControl.Items = new IRouteControlItem[] { };
      routeControl.DisplayMap = false;
    }

    /// <summary>
    /// Makes one control item per route, each with the same displayRoute flag. The map is turned on
    /// only if at least one route has a GPS route, so an empty list gives no items and no map.
    /// </summary>
    private void ShowRouteItems(IList<IRoute> group, string groupName, bool displayRoute)
    {
      IList<IRouteControlItem> items = new List<IRouteControlItem>();
      bool atLeastOneHasGPSRoute = false;

      foreach (IRoute item in group)
      {
        items.Add(new RouteControlItem(displayRoute, item));
        // The route is cast to IGPSRouteItem, so every route passed in must implement that
        // interface.
        if (GPSRouteItem.HasGpsRoute((IGPSRouteItem)item))
        {
          atLeastOneHasGPSRoute = true;
        }
      }
      routeControl.DisplayMap = atLeastOneHasGPSRoute;

      routeControl.ItemName = groupName;
      routeControl.Items = items;
    }

    private IList<IItemTrackSelectionInfo> RouteSelectedItems
    {
      get
      {
        return GPSRouteItemSelectionInfo.FromRouteControlSelection(routeControl.SelectedItems);
      }
      set
      {
        IList<IRouteControlSelection> newSelIO;
        // Maps the track selections onto the current items. The out list becomes the full control
        // selection, and the returned selection is scrolled into view; when it is null, nothing is
        // scrolled.
        IRouteControlSelection sel = GPSRouteItemSelectionInfo.GetRouteControlSelection(value, routeControl.Items, out newSelIO);
        routeControl.SelectedItems = newSelIO;
        if (sel != null) routeControl.EnsureVisible(new IRouteControlSelection[] { sel });
      }
    }

    /// <summary>
    /// True when any item draws its detail route, which RefreshControls sets only for a single
    /// selected route; an empty control gives false.
    /// </summary>
    private bool IsShowingDetailRoute
    {
      get
      {
        foreach (IRouteControlItem rci in routeControl.Items)
        {
          if (rci.DisplayRoute) return true;
        }
        return false;
      }
    }

    private void OnRouteSelectionChanged()
    {
      if (!IsShowingDetailRoute)
      {
        // Only need to do this when we're a detail page
        return;
      }
      try
      {
        // Clearing the flag in finally means an exception while applying the selection cannot
        // leave forwarding from the control turned off.
        updatingRouteControl = true;
        RouteSelectedItems = RouteSelectionProvider.SelectedItems;
      }
      finally
      {
        updatingRouteControl = false;
      }
    }

    /// <summary>
    /// Keeps the input order in a new list; an empty input, or one without GPS routes, gives an
    /// empty list.
    /// </summary>
    public static IList<IRoute> RoutesWithGpsRoute(IList<IRoute> routes)
    {
      IList<IRoute> fitered = new List<IRoute>();
      foreach (IRoute route in routes)
      {
        if (GPSRouteItem.HasGpsRoute(route))
        {
          fitered.Add(route);
        }
      }
      return fitered;
    }

    /// <summary>
    /// True only while OnRouteSelectionChanged is writing into the control.
    /// </summary>
    private bool updatingRouteControl;
  }
}
