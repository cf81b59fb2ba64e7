/*
 * A toolbar action that creates a new route in the routes plugin's logbook. When the logbook has
 * activities, it first shows a dialog to name the route and optionally pick an activity whose GPS
 * track is copied. The route then takes its location or category from the single selected item, if
 * there is one, before it is added.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Routes;
using DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Actions;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Views.Routes;

/// <summary>
/// Action to add route
/// </summary>
internal class AddRouteAction : DravoVanSoftware.SportTracks.Actions.ActionBase
{
    private IApplication application;
    private DravoVanSoftware.Common.Visuals.ISelectionProvider selectionProvider;
    private RoutesPlugin plugin = RoutesPlugin.Instance;

    public AddRouteAction(IApplication application, DravoVanSoftware.Common.Visuals.ISelectionProvider selectionProvider)
    {
        this.application = application;
        this.selectionProvider = selectionProvider;
    }
    public override string Title
    {
        get
        {
            return Resources.UI_Views_Routes_AddRouteAction_Text;
        }
    }
    public override Image Image
    {
        get
        {
            return CommonResources.Images.DocumentAdd16;
        }
    }
    public override void Run(Rectangle rectButton)
    {

        // The logbook comes from the plugin instance; when it is null, the action does nothing.
        ILogbook logbook = RoutesPlugin.Instance.Application.Logbook;
        if (logbook != null)
        {
            // Create the new entry
            DravoVanSoftware.SportTracks.Data.Route route = new DravoVanSoftware.SportTracks.Data.Route();               
            route.Name = Resources.UI_Views_Routes_AddRouteAction_NewRoute_Text;

            // Now that we have all the details, ask which activity the route was based on...
            System.Collections.Generic.IList<IActivity> activities = logbook.Activities;
            // With no activities, the dialog is skipped and the route keeps the default name and
            // has no GPS track.
            if (activities.Count > 0)
            {
                AddNewRoute dlg = new AddNewRoute();
                dlg.ThemeChanged(RoutesPlugin.Instance.Application.VisualTheme);
                dlg.RouteName = route.Name;
                dlg.Activities = activities;
                // Cancelling the dialog returns before anything is added to the logbook.
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // Now we copy the GPS points from the activity
                if (dlg.Activity != null && dlg.Activity.GPSRoute != null)
                {
                    route.GPSRoute = new DravoVanSoftware.Common.Data.GPS.GPSRoute();
                    foreach (var entry in dlg.Activity.GPSRoute)
                    {                                
                        // Each point is stamped with the track's start time plus its elapsed
                        // seconds, e.g. a point 90 s into a track starting at 10:00:00 gets
                        // 10:01:30. Only latitude, longitude and elevation are copied into a new
                        // GPSPoint.
                        route.GPSRoute.Add(dlg.Activity.GPSRoute.StartTime.AddSeconds(entry.ElapsedSeconds), new DravoVanSoftware.Common.Data.GPS.GPSPoint(entry.Value.LatitudeDegrees, entry.Value.LongitudeDegrees, entry.Value.ElevationMeters));
                    }
                }

                route.Name = dlg.RouteName;
            }

            // Take location or category from the current selection
            object selectedItem = SelectedItem;
            // A selected route passes on both its location and its category.
            if (selectedItem is IRoute)
            {
                IRoute selectedRoute = (IRoute)selectedItem;
                route.Location = selectedRoute.Location;
                route.Category = selectedRoute.Category;
            }
            else if (selectedItem is GroupedRoutes)
            {
                GroupedRoutes selectedGroup = (GroupedRoutes)selectedItem;
                // The plugin stores the grouping as a string, which is parsed back to the enum to
                // decide whether the selected group stands for a category or a location.
                GroupedRoutes.GroupBy groupBy = (GroupedRoutes.GroupBy)Enum.Parse(typeof(GroupedRoutes.GroupBy), plugin.ListOptions.GroupBy);
                switch (groupBy)
                {
                    case GroupedRoutes.GroupBy.CategoryList:
                    case GroupedRoutes.GroupBy.CategoryHierarchy:
                        route.Category = selectedGroup.GroupHierarchy;
                        break;
                    case GroupedRoutes.GroupBy.LocationList:
                    case GroupedRoutes.GroupBy.LocationHierarchy:
                        string noneGrouped = "(" + CommonResources.Text.LabelNone + ")";
                        // A location group labelled with the none text in parentheses holds routes
                        // without a location, so its label is not copied.
                        if (selectedGroup.GroupHierarchy != noneGrouped)
                        {
                            route.Location = selectedGroup.GroupHierarchy;
                        }
                        break;
                }
            }

            // Every path that reaches here adds the route, including when nothing usable is
            // selected.
            logbook.Routes.Add(route);
        }
    }

    private object SelectedItem
    {
        get
        {
            // NOTE: Only one tab right now, so assume it's the right one
            System.Collections.IList selectedItems = this.selectionProvider.SelectedItems;
            // Only a single selection counts; no selection or several items gives null, so no
            // location or category is copied.
            if ((selectedItems != null) && (selectedItems.Count == 1))
            {
                return selectedItems[0];
            }
            return null;
        }
    }
}
