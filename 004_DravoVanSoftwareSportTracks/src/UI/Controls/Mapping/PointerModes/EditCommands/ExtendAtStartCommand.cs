using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes.EditCommands
{
    /// <summary>
    /// Inserts points before a route's start and records how many were inserted, so Undo can remove
    /// exactly those.
    /// </summary>
    public class ExtendAtStartCommand : IEditCommand
    {
        // Parameters
        private IRouteControl control;
        private IList<IRouteControlSelection> controlSelection;
        private IGPSRouteItem routeItem;
        private IList<IGPSPoint> newSegment;
        private bool doExtendTime;
        private double extendTimeMetersPerSecond;

        // Interim processing markers
        private int numAdded;

        /// <summary>
        /// Command to add a series of GPS points to the beginning of an activity or other GPS item
        /// </summary>
        /// <param name="control">The Route Control being edited</param>
        /// <param name="routeItem">The Route Item to be extended</param>
        /// <param name="newSegment">The points to be extended, in order</param>
        /// <param name="doExtendTime">If true, also extend the timing information</param>
        /// <param name="extendTimeMetersPerSecond">If extending time, use this speed.</param>
        public ExtendAtStartCommand(IRouteControl control, IGPSRouteItem routeItem, IList<IGPSPoint> newSegment, bool doExtendTime, double extendTimeMetersPerSecond)
        {
            this.control = control;
            // A snapshot of the selection at construction time, restored by Undo.
            controlSelection = new List<IRouteControlSelection>(control.SelectedItems);
            this.routeItem = routeItem;
            this.newSegment = newSegment;
            this.doExtendTime = doExtendTime;
            this.extendTimeMetersPerSecond = extendTimeMetersPerSecond;
        }

        #region IEditCommand Members

        public string CommandText
        {
            get { return Properties.Resources.Visuals_MapControl_ExtendAtStartCommand_Text; }
        }

        public void Do()
        {
            // Resetting the count means Undo after an empty segment removes nothing.
            numAdded = 0;
            if (newSegment.Count == 0)
                return;

            // The new points could be on either or both sides of an existing point.
            // If it's on both sides, just use one of the points.
            IGPSRoute route = routeItem.GPSRoute;
            DateTime referenceTime = route.StartTime;
            IGPSPoint referencePoint = route.Count > 0 ? route[0].Value : null;

            bool updateStartTime = false;
            IActivity activity = routeItem as IActivity;
            if (activity != null)
            {
                // The activity start time follows the route only if the two matched before the
                // edit.
                updateStartTime = route.Count > 0 && activity.HasStartTime && activity.StartTime == route.StartTime;
            }

            // Go through each new point, and add them in the route.
            for (int i = newSegment.Count - 1; i >= 0; i--)
            {
                // Iterating from last to first while inserting at position 0 leaves the new points
                // in newSegment order ahead of the old start.
                IGPSPoint newPoint = newSegment[i];
                bool add = true;
                // A point with the same coordinates as the previous reference (the old start, or
                // the new point processed just before) is skipped.
                if (referencePoint != null &&
                    newPoint.LatitudeDegrees == referencePoint.LatitudeDegrees &&
                    newPoint.LongitudeDegrees == referencePoint.LongitudeDegrees)
                {
                    add = false;
                }
                // The last new point is also skipped if it lies within 5 m of the old start, so
                // the join adds no near-duplicate.
                if (add && i == newSegment.Count - 1 && route.Count > 0 &&
                    newPoint.DistanceMetersToPoint(route[0].Value) < 5)
                {
                    add = false;
                }
                // Each step moves the time back by distance / speed; for example, 100 m at 2.5 m/s
                // is 40 s earlier. Skipped points still move the time. Without time extension,
                // every inserted point gets the old StartTime.
                if (doExtendTime && extendTimeMetersPerSecond > 0 && referencePoint != null)
                {
                    double secondsBefore = newPoint.DistanceMetersToPoint(referencePoint) / extendTimeMetersPerSecond;
                    referenceTime = referenceTime.AddSeconds(-secondsBefore);
                }

                if (add)
                {
                    numAdded++;
                    route.InsertAtPosition(0, referenceTime, newPoint);
                }
                // The reference advances even for skipped points, so each check and distance is
                // measured against the next point along the new segment.
                referencePoint = newPoint;
            }
            if (updateStartTime)
            {
                activity.StartTime = referenceTime;
            }
            routeItem.GPSRoute = route;
        }

        public void Undo()
        {
            IGPSRoute route = routeItem.GPSRoute;

            bool updateStartTime = false;
            IActivity activity = routeItem as IActivity;
            if (activity != null)
            {
                // The start time is moved to the shortened route's start only if it matched the
                // route start before the removal.
                updateStartTime = route.Count > 0 && activity.HasStartTime && activity.StartTime == route.StartTime;
            }

            // We assume that this is the same route as when we first started, so
            // the first 'numAdded' points are the ones we originallly added.
            for (int i = 0; i < numAdded; i++)
            {
                route.RemoveAt(0);
            }

            if (updateStartTime)
            {
                activity.StartTime = route.StartTime;
            }
            routeItem.GPSRoute = route;
            // Restores the selection captured when the command was created.
            control.SelectedItems = controlSelection;
        }

        #endregion
    }
}
