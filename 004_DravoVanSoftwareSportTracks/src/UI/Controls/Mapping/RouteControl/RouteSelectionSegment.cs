using System;
using System.Collections.Generic;
using System.Drawing;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl
{
    /// <summary>
    /// One drawable stretch of a track: the item it belongs to, whether it lies inside a user pick,
    /// and its points. The bounds are computed on first use and then cached.
    /// </summary>
    internal class RouteSelectionSegment
    {
        private IRouteControlItem item;
        private bool selected;
        private IGPSRoute gpsRoute;
        private IGPSBounds gpsBounds;

        /// <summary>
        /// Get the list of segments that need to be drawn, given all the route items.
        /// </summary>
        public static IList<RouteSelectionSegment> CalculateRouteSelectionSegments(IList<IRouteControlItem> allItems, IList<IRouteControlSelection> selectedItems)
        {
            // Get list of activities with selections
            IList<IRouteControlSelection> items = new List<IRouteControlSelection>();
            IList<IRouteControlItem> selItems = new List<IRouteControlItem>(allItems);
            foreach (IRouteControlSelection selectedItem in selectedItems)
            {
                // Hidden items, and items with no track points, are dropped from both lists, so
                // they never get a segment, not even an unselected one.
                if (!(selectedItem.Item.DisplayRoute && selectedItem.Item.Item.GPSRoute != null && selectedItem.Item.Item.GPSRoute.Count > 0))
                {
                    // No selections if not displaying activity (e.g. hiking view)
                    selItems.Remove(selectedItem.Item);
                }
                else
                {
                    // A pick made of exactly one range whose ends are equal has zero width. The
                    // item then falls through to the unselected pass below and gets drawn whole.
                    bool process = true;
                    if (selectedItem.DistanceMetersRanges != null && selectedItem.DistanceMetersRanges.Count == 1 && selectedItem.DistanceMetersRanges[0].Lower == selectedItem.DistanceMetersRanges[0].Upper)
                    {
                        process = false;
                    }
                    else if (selectedItem.TimeRanges != null && selectedItem.TimeRanges.Count == 1 && selectedItem.TimeRanges[0].Lower == selectedItem.TimeRanges[0].Upper)
                    {
                        process = false;
                    }

                    if (process)
                    {
                        items.Add(selectedItem);
                        // Removing the item here keeps the second loop from adding it a second
                        // time as an unselected item.
                        selItems.Remove(selectedItem.Item);
                    }
                }
            }
            foreach (IRouteControlItem selItem in selItems)
            {
                if (selItem.DisplayRoute && selItem.Item.GPSRoute != null && selItem.Item.GPSRoute.Count > 0)
                {
                    // This wraps the item with no ranges, so GetRouteSegments returns an empty
                    // list and the item is drawn as a single plain segment.
                    items.Add(new RouteControlSelection(selItem)); // No selections
                }
            }

            // Go through items and get all route segments
            IList<RouteSelectionSegment> segments = new List<RouteSelectionSegment>();
            foreach (IRouteControlSelection selection in items)
            {
                IList<IGPSRoute> routes = GetRouteSegments(selection);
                if (routes.Count > 0)
                {
                    // The list alternates outside and inside, starting outside. The flag flips
                    // even when a piece is empty and skipped, so later pieces keep their right
                    // state.
                    bool selected = false;
                    foreach (IGPSRoute route in routes)
                    {
                        if (route.Count > 0)
                        {
                            segments.Add(new RouteSelectionSegment(selection.Item, selected, route));
                        }
                        selected = !selected;
                    }
                }
                else
                {
                    // With no ranges the whole track is used as one unselected segment.
                    segments.Add(new RouteSelectionSegment(selection.Item)); // No selections
                }
            }
            return segments;
        }

        private RouteSelectionSegment(IRouteControlItem item)
        {
            this.item = item;
            this.gpsRoute = item.Item.GPSRoute;
        }

        private RouteSelectionSegment(IRouteControlItem item, bool selected, IGPSRoute route)
        {
            this.item = item;
            this.selected = selected;
            this.gpsRoute = route;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is RouteSelectionSegment)) return false;
            RouteSelectionSegment segment = (RouteSelectionSegment)obj;
            // Segments match when item and selected state match and every point has the same
            // elapsed seconds and value. Two distinct route objects can therefore compare equal.
            if (!item.Equals(segment.item)) return false;
            if (selected != segment.selected) return false;
            if (gpsRoute == segment.gpsRoute) return true;
            if (gpsRoute.Count != segment.gpsRoute.Count) return false;
            for (int i = 0; i < gpsRoute.Count; i++)
            {
                if (gpsRoute[i].ElapsedSeconds != segment.gpsRoute[i].ElapsedSeconds ||
                    !gpsRoute[i].Value.Equals(segment.gpsRoute[i].Value))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The hash uses the route reference, while Equals can report equal for different route
        /// objects holding the same points. Equal segments built on separate routes may hash
        /// differently.
        /// </summary>
        public override int GetHashCode()
        {
            int hashcode = selected ? 17 : 0;
            if (item != null) hashcode += 23 * item.GetHashCode();
            if (gpsRoute != null) hashcode += 39 * gpsRoute.GetHashCode();
            return hashcode;
        }

        public bool Selected
        {
            get { return selected; }
        }

        public int LineWidth
        {
            // A selected stretch is drawn one pixel wider than the item's own width, in the
            // selected colour from the preferences.
            get { return selected ? item.LineWidth + 1 : item.LineWidth; }
        }

        public Color LineColor
        {
            get { return selected ? Application.Instance.SystemPreferences.RouteSettings.RouteSelectedColor : item.LineColor; }
        }

        public IGPSRoute GPSRoute
        {
            get { return gpsRoute; }
        }

        public IGPSBounds GPSBounds
        {
            get
            {
                if (gpsBounds == null)
                {
                    gpsBounds = DravoVanSoftware.Common.Data.GPS.GPSBounds.FromGPSRoute(gpsRoute);
                }
                return gpsBounds;
            }
        }

        /// <summary>
        /// Multiple features are implemented here to make this function general for all route selections of this app.
        /// 
        /// Gets the GPS segments of the selected item, split at the boundaries of the ranges in the selection.
        /// Alternating segments start outside the ranges and then are inside a range.
        /// 
        /// If no segments found, returns an empty list.
        /// </summary>
        public static IList<IGPSRoute> GetRouteSegments(IRouteControlSelection selection)
        {
            // Distance ranges take precedence. Time ranges are used only when there are no
            // distance ranges.
            if (selection.DistanceMetersRanges != null  && selection.DistanceMetersRanges.Count > 0)
            {
                return GetRouteSegmentsForDistanceRanges(selection.Item.Item.GPSRoute, selection.DistanceMetersRanges);
            }

            if (selection.TimeRanges != null && selection.TimeRanges.Count > 0)
            {
                return GetRouteSegmentsForTimeRanges(selection);
            }
            
            return new List<IGPSRoute>();
        }

        public static IList<IGPSRoute> GetRouteSegmentsForDistanceRanges(IGPSRoute route, IList<IValueRange<double>> ranges)
        {
            IList<IGPSRoute> segments = new List<IGPSRoute>();
            if (route == null || route.Count == 0) return segments;

            // Ranges are assumed sorted ascending and not overlapping, because the index only ever
            // moves forward.
            int range = 0;
            DateTime time = route.StartTime.AddSeconds(route[0].ElapsedSeconds);
            double lastDistance = 0;
            double totalDistance = 0;
            // Ranges that end at or before distance 0 are skipped. A range with Upper 0 is passed
            // over even if its Lower is also 0.
            while (range < ranges.Count && totalDistance >= ranges[range].Upper)
            {
                ++range;
            }
            bool isInRange = range < ranges.Count && totalDistance >= ranges[range].Lower;

            // Is this needed to handle possibility that GPS data line won't ever enter range? Maybe still needed anyway.
            if (isInRange) segments.Add(new GPSRoute2());

            segments.Add(new GPSRoute2());
            segments[segments.Count - 1].Add(time, route[0].Value);
            for (int i = 1; i < route.Count; i++)
            {
                time = route.StartTime.AddSeconds(route[i].ElapsedSeconds);
                // Distance is summed along straight segments between consecutive points. It is not
                // read from a distance track.
                totalDistance += route[i].Value.DistanceMetersToPoint(route[i - 1].Value);

                bool outputCurrentValue = true; // Switched to false in some cases where the current value is handled in another way

                // While we are inside a range (rather than seeking a range), check if our current point is completing or breaking
                // a range. Note that we can do this with a shortcut when the current value completes a range, since we just started
                // the range reporting higher and we are now complete.
                if (isInRange && range < ranges.Count)
                {
                    // Exact floating point equality. When the end falls exactly on this point, the
                    // point closes the old segment and opens the next one, and it is not added
                    // again below.
                    if (ranges[range].Upper == totalDistance)
                    {
                        // End of range at this exact point
                        StartNewSegment(segments, time, route[i].Value);
                        outputCurrentValue = false;
                        ++range;
                        isInRange = !isInRange;
                    }
                    else if (totalDistance > ranges[range].Upper)
                    {
                        // End of range before end of point
                        IValueRange<double> valueRange = ranges[range];
                        // Submerge to get interpolated point (distance beyond point in range) and output it
                        ITimeValueEntry<IGPSPoint> newEntry = GetInterpolatedPoint(route[i - 1], lastDistance, route[i], totalDistance, valueRange.Upper);
                        if (newEntry != null)
                        {
                            StartNewSegment(segments, route.StartTime.AddSeconds(newEntry.ElapsedSeconds), newEntry.Value);
                        }
                        // The current point was not used to finish the range, so
                        // outputCurrentValue stays true and it starts the new outside piece after
                        // the interpolated boundary point.
                        ++range;
                        isInRange = !isInRange;
                    }
                }

                // Seek a new range, outputting point if we hit one exactly or if we cross into one
                while (!isInRange && range < ranges.Count && totalDistance >= ranges[range].Lower)
                {
                    isInRange = true;
                    if (totalDistance == ranges[range].Lower)
                    {
                        // Start of range at this exact point
                        StartNewSegment(segments, time, route[i].Value);
                        outputCurrentValue = false;
                    }
                    else
                    {
                        IValueRange<double> valueRange = ranges[range];
                        // Submerge to get interpolated point (distance beyond point in range) and output it
                        ITimeValueEntry<IGPSPoint> newEntry = GetInterpolatedPoint(route[i - 1], lastDistance, route[i], totalDistance, valueRange.Lower);
                        if (newEntry != null)
                        {
                            StartNewSegment(segments, route.StartTime.AddSeconds(newEntry.ElapsedSeconds), newEntry.Value);
                        }
                        // For example, with the previous point at 100 m, this one at 160 m and a
                        // range of 120 to 140 m, both ends are interpolated at fractions 1/3 and
                        // 2/3.
                        if (totalDistance == ranges[range].Upper)
                        {
                            // End range at this exact point
                            StartNewSegment(segments, time, route[i].Value);
                            outputCurrentValue = false;
                            isInRange = false;
                            ++range;
                        }
                        else if (totalDistance > ranges[range].Upper)
                        {
                            // End of range before end of point
                            ITimeValueEntry<IGPSPoint> newEntry2 = GetInterpolatedPoint(route[i - 1], lastDistance, route[i], totalDistance, ranges[range].Upper);
                            if (newEntry2 != null)
                            {
                                StartNewSegment(segments, route.StartTime.AddSeconds(newEntry2.ElapsedSeconds), newEntry2.Value);
                            }
                            isInRange = false;
                            ++range;
                        }
                    }
                }

                // Report current value back to the track
                if (outputCurrentValue)
                {
                    segments[segments.Count - 1].Add(time, route[i].Value);
                }
                // The previous cumulative distance is needed so the next step can interpolate.
                lastDistance = totalDistance;
            }

            return segments;
        }
        
        private static void StartNewSegment(IList<IGPSRoute> gpsSegments, DateTime entryTime, IGPSPoint entryValue)
        {
            // The boundary point goes into both neighbouring segments so the drawn line has no
            // gap.
            gpsSegments[gpsSegments.Count - 1].Add(entryTime, entryValue);
            IGPSRoute newSegment = new GPSRoute2();
            gpsSegments.Add(newSegment);
            newSegment.Add(entryTime, entryValue);
        }

        private static ITimeValueEntry<IGPSPoint> GetInterpolatedPoint(ITimeValueEntry<IGPSPoint> priorEntry, double priorDistance, ITimeValueEntry<IGPSPoint> entry, double entryDistance, double distance)
        {
            // Returns null when the target lies outside the step. In that case no boundary point
            // is drawn, but the range state still advances.
            if (distance < priorDistance || distance > entryDistance) return null;

            // Two points with the same distance: the earlier point is returned, which also avoids
            // dividing by zero.
            if (priorDistance == entryDistance) return new TimeValueEntry<IGPSPoint>(priorEntry.ElapsedSeconds, priorEntry.Value);

            double fraction = (distance - priorDistance) / (entryDistance - priorDistance); // entry is exactly equal to priorEntry if both 0.0
            // For example, a step from 10 s to 20 s at fraction 0.25 gives 12.5, which rounds to
            // 12. Elapsed time is whole seconds, so boundary times are rounded.
            double newTime = Math.Round(((double)entry.ElapsedSeconds - (double)priorEntry.ElapsedSeconds) * fraction + priorEntry.ElapsedSeconds); // Already known that priorTime <= currentTime
            return new TimeValueEntry<IGPSPoint>((uint)newTime, GPSUtils.GetPointOnSegment(priorEntry.Value, entry.Value, fraction));
        }

        private static IList<IGPSRoute> GetRouteSegmentsForTimeRanges(IRouteControlSelection selection)
        {
            IList<IGPSRoute> segments = new List<IGPSRoute>();
            IGPSRoute route = selection.Item.Item.GPSRoute;
            // Unlike the distance version, there is no null check on the route here. The caller
            // has already required a non-empty track.
            if (route.Count == 0) return segments;

            IList<IValueRange<DateTime>> ranges = selection.TimeRanges;

            int range = 0;
            DateTime time = route.StartTime.AddSeconds(route[0].ElapsedSeconds);
            // Ranges are compared as absolute DateTime values against the start time plus elapsed
            // seconds, and are assumed sorted ascending.
            while (range < ranges.Count && time >= ranges[range].Upper)
            {
                ++range;
            }
            bool isInRange = range < ranges.Count && time >= ranges[range].Lower;

            // Is this needed to handle possibility that GPS data line won't ever enter range? Maybe still needed anyway.
            if (isInRange) segments.Add(new GPSRoute2());

            segments.Add(new GPSRoute2());
            segments[segments.Count - 1].Add(time, route[0].Value);
            for (int i = 1; i < route.Count; i++)
            {
                time = route.StartTime.AddSeconds(route[i].ElapsedSeconds);

                bool outputCurrentValue = true; // Switched to false in some cases where the current value is handled in another way

                // While we are inside a range (rather than seeking a range), check if our current point is completing or breaking
                // a range. Note that we can do this with a shortcut when the current value completes a range, since we just started
                // the range reporting higher and we are now complete.
                if (isInRange && range < ranges.Count)
                {
                    if (ranges[range].Upper == time)
                    {
                        // End of range at this exact point
                        StartNewSegment(segments, time, route[i].Value);
                        outputCurrentValue = false;
                        ++range;
                        isInRange = !isInRange;
                    }
                    else if (time > ranges[range].Upper)
                    {
                        // End of range before endof point
                        IValueRange<DateTime> valueRange = ranges[range];
                        // Interpolate to get interpolated point (distance beyond point in range) and output it
                        ITimeValueEntry<IGPSPoint> newEntry = route.GetInterpolatedValue(valueRange.Upper);
                        if (newEntry != null)
                        {
                            StartNewSegment(segments, route.StartTime.AddSeconds(newEntry.ElapsedSeconds), newEntry.Value);
                        }
                        ++range;
                        isInRange = !isInRange;
                    }
                }

                // Seek a new range, outputting point if we hit one exactly or if we cross into one
                while (!isInRange && range < ranges.Count && time >= ranges[range].Lower)
                {
                    isInRange = true;
                    if (time == ranges[range].Lower)
                    {
                        // Start of range at this exact point
                        StartNewSegment(segments, time, route[i].Value);
                        outputCurrentValue = false;
                    }
                    else
                    {
                        IValueRange<DateTime> valueRange = ranges[range];
                        // Interpolate to get interpolated point (distance beyond point in range) and output it
                        ITimeValueEntry<IGPSPoint> newEntry = route.GetInterpolatedValue(valueRange.Lower);
                        if (newEntry != null)
                        {
                            StartNewSegment(segments, route.StartTime.AddSeconds(newEntry.ElapsedSeconds), newEntry.Value);
                        }
                        if (time == ranges[range].Upper)
                        {
                            // End range at this exact point
                            StartNewSegment(segments, time, route[i].Value);
                            outputCurrentValue = false;
                            isInRange = false;
                            ++range;
                        }
                        else if (time > ranges[range].Upper)
                        {
                            // End of range before endof point
                            ITimeValueEntry<IGPSPoint> newEntry2 = route.GetInterpolatedValue(ranges[range].Upper);
                            if (newEntry2 != null)
                            {
                                StartNewSegment(segments, route.StartTime.AddSeconds(newEntry2.ElapsedSeconds), newEntry2.Value);
                            }
                            isInRange = false;
                            ++range;
                        }
                    }
                }

                // Report current value back to the track
                if (outputCurrentValue)
                {
                    segments[segments.Count - 1].Add(time, route[i].Value);
                }
            }

            return segments;
        }
        
        /// <summary>
        /// Converts each displayed selection into distance ranges in metres. When onlyRanges is
        /// true, ranges of zero width are left out. Hidden items get no entry in the result.
        /// </summary>
        public static IDictionary<IRouteControlSelection, IList<IValueRange<double>>> GetSelectionDistances(IList<IRouteControlSelection> selections, bool onlyRanges)
        {
            IDictionary<IGPSRouteItem, IDistanceDataTrack> distances = new Dictionary<IGPSRouteItem, IDistanceDataTrack>();

            IDictionary<IRouteControlSelection, IList<IValueRange<double>>> newSelections = new Dictionary<IRouteControlSelection, IList<IValueRange<double>>>();
            foreach (IRouteControlSelection selection in selections)
            {
                if (!selection.Item.DisplayRoute) continue;
                IGPSRouteItem item = selection.Item.Item;


                IList<IValueRange<double>> distancesList = new List<IValueRange<double>>();
                // Time ranges take precedence over distance ranges here, which is the reverse of
                // GetRouteSegments.
                if (selection.TimeRanges != null)
                {
                    foreach (IValueRange<DateTime> selectedRange in selection.TimeRanges)
                    {
                        // The distance track is built once for each item and then shared by all of
                        // that item's ranges.
                        if (!distances.ContainsKey(item))
                        {
                            if (item is IActivity)
                            {
                                // IActivity gpsroute tracks are sometimes wrong, so get the good one
                                distances.Add(item, ActivityInfoCache.Instance.GetInfo((IActivity)item).ActualDistanceMetersTrack);
                            }
                            else
                            {
                                distances.Add(item, item.GPSRoute.GetDistanceMetersTrack());
                            }
                        }
                        ITimeValueEntry<float> entryLower = distances[item].GetInterpolatedValue(selectedRange.Lower);
                        ITimeValueEntry<float> entryUpper = distances[item].GetInterpolatedValue(selectedRange.Upper);
                        // A range with either end outside the distance track is dropped without
                        // notice.
                        if (entryLower != null && entryUpper != null)
                        {
                            if (!onlyRanges || entryLower.Value != entryUpper.Value)
                            {
                                // We remove the case where there are no points in the selection. We could remove the whole selection, but it isn't
                                // important - all other tools would do the same regardless. The only side effect is to extend the upper limit by a bit.
                                distancesList.Add(new ValueRange<double>(entryLower.Value, entryUpper.Value));
                            }
                        }
                    }
                }
                else if (selection.DistanceMetersRanges != null)
                {
                    foreach (IValueRange<double> selectedRange in selection.DistanceMetersRanges)
                    {
                        if (!onlyRanges || selectedRange.Lower != selectedRange.Upper)
                        {
                            // We remove the case where there are no points in the selection. We could remove the whole selection, but it isn't
                            // important - all other tools would do the same regardless. The only side effect is to extend the upper limit by a bit.
                            distancesList.Add(new ValueRange<double>(selectedRange.Lower, selectedRange.Upper));
                        }
                    }
                }

                newSelections.Add(selection, distancesList);
            }

            return newSelections;
        }
    }
}
