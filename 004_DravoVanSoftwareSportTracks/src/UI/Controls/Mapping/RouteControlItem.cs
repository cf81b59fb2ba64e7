/*
 * Wraps either an activity or a planned route so the map route control can treat both alike
 * through IRouteControlItem. Item returns whichever object was given, and the icon, info text and
 * point list branch on which one is set. Line width and color come from the system route
 * preferences rather than from the wrapped object. Equality rests on the display flag and the
 * wrapped item's ReferenceId, so separate wrappers of the same activity or route compare equal.
 */
using System.Collections.Generic;
using System.Drawing;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping
{
    public class RouteControlItem : IRouteControlItem
    {
        /// <summary>
        /// When false, CalculateRouteSelectionSegments skips this item and draws no segment for it.
        /// </summary>
        private bool displayRoute;
        /// <summary>
        /// Each constructor sets only one of activity and route, so the other stays null.
        /// </summary>
        private IActivity activity;
        private IRoute route;
        
        public RouteControlItem(bool displayRoute, IActivity activity)
        {
            this.displayRoute = displayRoute;
            this.activity = activity;
        }

        public RouteControlItem(bool displayRoute, IRoute route)
        {
            this.displayRoute = displayRoute;
            this.route = route;
        }

        public IGPSRouteItem Item
        {
            get
            {
                // The cast gives both operands of ?? a common type; an activity is returned in
                // preference to a route.
                return (IGPSRouteItem)activity ?? route;
            }
        }

        public bool DisplayRoute
        {
            get { return displayRoute; }
        }

        public MapIcon Icon
        {
            get 
            {
                if (activity != null)
                {
                    return MapIconCache.Instance.GetIcon(activity);
                }

                if (route != null)
                {
                    return MapIconCache.Instance.GetIcon(route);
                }

                return null;
            }
        }

        public string[] InfoTextLines
        {
            get 
            {
                if (activity != null)
                {
                    return new string[] { activity.StartTime.ToString(), activity.Location };
                }

                if (route != null)
                {
                    // Routes have no start time, so the first line is the fixed label instead.
                    return new string[] { "Route", route.Location };
                }

                // An empty array, not null, when neither object is set.
                return new string[]{ };
            }
        }
        
        public IList<IGPSPoint> GPSPoints
        {
            get
            {
                IGPSRoute gpsRoute = null;
                if (activity != null)
                {
                    gpsRoute = activity.GPSRoute;
                }
                else if (route != null)
                {
                    gpsRoute = route.GPSRoute;
                }

                // Builds a new list on each access holding only positions; the elapsed times are
                // dropped, and the list is empty when there is no GPS route.
                IList<IGPSPoint> points = new List<IGPSPoint>();
                if (gpsRoute != null)
                {
                    foreach (ITimeValueEntry<IGPSPoint> entry in gpsRoute)
                    {
                        points.Add(entry.Value);
                    }
                }

                return points;
            }
        }

        public int LineWidth
        {
            // Read on every access, so every item shares the current preference value.
            get { return Application.Instance.SystemPreferences.RouteSettings.RouteWidth; }
        }
        public Color LineColor
        {
            get { return Application.Instance.SystemPreferences.RouteSettings.RouteColor; }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is IRouteControlItem)) return false;
            IRouteControlItem item = (IRouteControlItem)obj;
            // Matches any IRouteControlItem, not only this class, by comparing the wrapped items'
            // ReferenceId values.
            return (displayRoute == item.DisplayRoute) && (Item.ReferenceId == item.Item.ReferenceId);
        }

        public override int GetHashCode()
        {
            int hashcode = displayRoute ? 17 : 0;
            if (activity != null) hashcode += 23 * activity.GetHashCode();
            if (route != null) hashcode += 39 * route.GetHashCode();
            return hashcode;
        }

        /// <summary>
        /// Returns false for an empty list.
        /// </summary>
        public static bool IsDisplayingRoute(IList<IRouteControlItem> items)
        {
            foreach (IRouteControlItem item in items)
            {
                if (item.DisplayRoute)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
