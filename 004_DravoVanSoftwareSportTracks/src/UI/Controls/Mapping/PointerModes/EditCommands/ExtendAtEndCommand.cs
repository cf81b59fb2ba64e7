/*
 * An undoable map edit that appends the points of a new segment to the end of a route item's GPS
 * route. Do skips points that repeat the previous point's position, and a first point lying within
 * 5 m of the route's end. It stamps each added point with the route's end time, optionally
 * advanced by distance divided by a given speed. Do records how many points it added. Undo removes
 * that many from the end and restores the map selection captured when the command was built.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes.EditCommands
{
    public class ExtendAtEndCommand : IEditCommand
    {
        IRouteControl control;
        IList<DravoVanSoftware.Common.Visuals.Mapping.IRouteControlSelection> controlSelection;
        IGPSRouteItem routeItem;
        IList<IGPSPoint> newSegment;
        bool doExtendTime;
        double extendTimeMetersPerSecond;

        int numAdded;

        public ExtendAtEndCommand(IRouteControl control, IGPSRouteItem routeItem, IList<IGPSPoint> newSegment, bool doExtendTime, double extendTimeMetersPerSecond)
        {
            this.control = control;
            // Copies the selection at construction time, so Undo restores it even after later
            // selection changes.
            this.controlSelection = new List<DravoVanSoftware.Common.Visuals.Mapping.IRouteControlSelection>(control.SelectedItems);
            this.routeItem = routeItem;
            this.newSegment = newSegment;
            this.doExtendTime = doExtendTime;
            this.extendTimeMetersPerSecond = extendTimeMetersPerSecond;
        }

        public string CommandText
        {
            get { return DravoVanSoftware.SportTracks.Properties.Resources.Visuals_MapControl_ExtendAtEndCommand_Text; }
        }

        public void Do()
        {
            // Reset first so an empty segment leaves Undo with nothing to remove.
            numAdded = 0;
            if (newSegment.Count == 0)
                return;

            IGPSRoute route = routeItem.GPSRoute;
            // Without time extension, every added point shares this end timestamp.
            DateTime endTimestamp = route.StartTime.AddSeconds(route.TotalElapsedSeconds);
            IGPSPoint lastPoint = route.Count > 0 ? route[route.Count - 1].Value : null;
            for (int i = 0; i < newSegment.Count; ++i)
            {
                IGPSPoint point = newSegment[i];
                bool add = true;
                // Filter duplicates (intentionally not using Equal() to ignore speed and other attributes)
                if (lastPoint != null && point.LatitudeDegrees == lastPoint.LatitudeDegrees && point.LongitudeDegrees == lastPoint.LongitudeDegrees)
                    add = false;
                if (add && i == 0 && route.Count > 0 && point.DistanceMetersToPoint(route[route.Count - 1].Value) < 5)
                    add = false;

                // Time still advances for skipped points, and lastPoint moves on regardless, so
                // spacing follows the whole segment. At 5 m/s a point 100 m on adds 20 s.
                if (doExtendTime && extendTimeMetersPerSecond > 0 && lastPoint != null)
                {
                    double seconds = point.DistanceMetersToPoint(lastPoint) / extendTimeMetersPerSecond;
                    endTimestamp = endTimestamp.AddSeconds(seconds);
                }
                if (add)
                {
                    ++numAdded;
                    route.Add(endTimestamp, point);
                }
                lastPoint = point;
            }
            // Writes the edited route back through the GPSRoute setter.
            routeItem.GPSRoute = route;
        }

        public void Undo()
        {
            IGPSRoute route = routeItem.GPSRoute;
            // Removes from the end, so Undo relies on the route being unchanged since Do.
            for (int i = 0; i < numAdded; ++i)
                route.RemoveAt(route.Count-1);
            control.SelectedItems = controlSelection;
            routeItem.GPSRoute = route;
        }
    }
}
