/*
 * Draws markers on the route control's map for a thinned set of GPS points from each displayed
 * route, and resolves a selected position on a route from either a distance or a time. Zoom, pan,
 * resize, map-control, pointer-mode, item and preference changes all lead to RefreshOverlays.
 * RefreshOverlays first rebuilds the cached point list through CalculatePointLocations, but only
 * when the zoom or center has moved. It then keeps existing markers for points still in view and
 * creates markers only for new ones. ClearCachedLocations forces the next refresh to recompute the
 * list, and ClearOverlays removes every marker this layer put on the map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl
{
    class RouteGPSTrackPointsLayer : RouteControlLayerBase, IRouteControlLayer
    {
        static int GPSPointDefaultZIndex;
        
        /// <summary>
        /// Set when a relevant preference changes while the control is hidden, so the overlays are
        /// rebuilt once it becomes visible again.
        /// </summary>
        private bool routeSettingsChanged;

        /// <summary>
        /// Marker size in pixels, recomputed from the projection, center and zoom in
        /// CalculatePointLocations; it sets both the icon size and the pixel spacing used in
        /// GetGPSPoints.
        /// </summary>
        private int markerSize = 6;
        /// <summary>
        /// The zoom and center for which routePointsAtZoom was computed; NaN and null mean there is
        /// no valid cache, which forces a recomputation.
        /// </summary>
        private double routePointsZoom = double.NaN;
        private IGPSLocation routePointsCenter;
        private IList<IGPSPoint> routePointsAtZoom = new List<IGPSPoint>();

        /// <summary>
        /// Markers currently on the map keyed by their point, so a refresh can reuse a marker
        /// instead of recreating it.
        /// </summary>
        private IDictionary<IGPSPoint, IMapOverlay> pointOverlays = new Dictionary<IGPSPoint, IMapOverlay>();
        private RouteItemsDataChangeListener listener;

        public RouteGPSTrackPointsLayer(IRouteControlLayerProvider provider, IRouteControl control)
            : base(provider, control, MapOverlayZIndex.ROUTE_GPS_POINTS)
        {
            Application.Instance.SystemPreferences.PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);

            listener = new RouteItemsDataChangeListener(control);
            listener.PropertyChanged += new PropertyChangedEventHandler(OnRouteItemsPropertyChanged);

            control.PointerModeChanged += new EventHandler(OnRouteControlPointerModeChanged);
            // Detaches the pointer-mode handler when the control is disposed.
            control.Disposed += delegate(object sender, EventArgs e) { control.PointerModeChanged -= OnRouteControlPointerModeChanged; };
        }

        protected override void OnMapControlZoomChanged(object sender, EventArgs e)
        {
            RefreshOverlays();
        }

        protected override void OnMapControlCenterMoveEnd(object sender, EventArgs e)
        {
            RefreshOverlays();
        }

        protected override void OnRouteControlResize(object sender, EventArgs e)
        {
            RefreshOverlays();
        }

        protected override void OnRouteControlVisibleChanged(object sender, EventArgs e)
        {
            // Preference changes made while the control was hidden are applied here, the first
            // time it is shown again.
            if (RouteControl.Visible && routeSettingsChanged)
            {
                ClearOverlays();
                routeSettingsChanged = false;
                RefreshOverlays();
            }
        }

        protected override void OnRouteControlMapControlChanged(object sender, EventArgs e)
        {
            // Cached points were computed with the old map's projection and zoom, so they are
            // dropped before refreshing.
            ClearCachedLocations();
            RefreshOverlays();
        }

        protected virtual void OnRouteControlPointerModeChanged(object sender, EventArgs e)
        {
            // Clearing first makes every marker be recreated, since whether points show at all
            // depends on the edit pointer mode.
            ClearOverlays();
            RefreshOverlays();
        }

        protected override void OnRouteControlItemsChanged(object sender, EventArgs e)
        {
            ClearCachedLocations();
            RefreshOverlays();
        }

        private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null property name is treated as a change to every property.
            if (e.PropertyName == null ||
                e.PropertyName == "RouteSettings.ShowGPSPoints" ||
                e.PropertyName == "RouteSettings.MarkerShape" ||
                e.PropertyName == "RouteSettings.MarkerSize" ||
                e.PropertyName == "RouteSettings.MarkerColor")
            {
                if (e.PropertyName == "RouteSettings.MarkerSize")
                {
                    // Only marker size affects point spacing, so only it invalidates the cached
                    // point list; shape and color just need new markers.
                    ClearCachedLocations();
                }
                if (RouteControl.Visible)
                {
                    ClearOverlays();
                    RefreshOverlays();
                }
                else
                {
                    routeSettingsChanged = true;
                }
            }
        }

        private void OnRouteItemsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "GPSRoute" ||
                e.PropertyName == "GPSRoute" ||
                e.PropertyName == "Category")
            {
                ClearCachedLocations();
                RefreshOverlays();
            }
        }

        private void RefreshOverlays()
        {
            // When the map control has been replaced, markers on the old one are removed before
            // ResetMapControl.
            if (MapControlChanged)
            {
                ClearOverlays();
                ResetMapControl();
            }

            // Points are shown only if the preference is on or the edit pointer mode is active;
            // otherwise the refresh stops here and any existing markers stay as they are.
            if (!Application.Instance.SystemPreferences.RouteSettings.ShowGPSPoints &&
                RouteControl.PointerMode.Provider.Id != EditPointerMode.ID)
            {
                return;
            }

            IGPSBounds windowBounds = MapControlBounds;

            int oldMarkerSize = markerSize;
            CalculatePointLocations(windowBounds);
            // A changed marker size leaves every existing icon the wrong size, so all markers are
            // dropped and recreated below.
            if (markerSize != oldMarkerSize)
            {
                ClearOverlays();
            }

            // The cached list spans whole routes, but only points inside the visible bounds get
            // markers.
            IList<IGPSPoint> points = new List<IGPSPoint>();
            foreach (IGPSPoint point in routePointsAtZoom)
            {
                if (windowBounds.Contains(point))
                {
                    points.Add(point);
                }
            }

            IDictionary<IGPSPoint, IMapOverlay> newPointOverlays = new Dictionary<IGPSPoint, IMapOverlay>();
            IList<IMapOverlay> overlays = new List<IMapOverlay>();
            foreach (IGPSPoint point in points)
            {
                // A reused marker moves into the new map and is removed from the old one, so what
                // remains in pointOverlays afterwards is exactly the markers for points no longer
                // shown. A point that appears twice gets only one marker.
                if (pointOverlays.ContainsKey(point))
                {
                    if (!newPointOverlays.ContainsKey(point))
                    {
                        newPointOverlays.Add(point, pointOverlays[point]);
                    }
                    pointOverlays.Remove(point);
                    continue;
                }
                else if (newPointOverlays.ContainsKey(point))
                {
                    continue;
                }

                MapIcon pointIcon = MapIconCache.Instance.GetGPSPointIcon(markerSize);

                MapMarker pointMarker = new MapMarker(point, pointIcon, false, GPSPointDefaultZIndex);
                newPointOverlays.Add(point, pointMarker);
                overlays.Add(pointMarker);
            }

            // Removes the leftover markers, those for points now out of view, and then adds only
            // the newly created markers.
            ClearOverlays();
            MapControl.AddOverlays(overlays);
            pointOverlays = newPointOverlays;
        }

        private void ClearOverlays()
        {
            MapControl.RemoveOverlays(pointOverlays.Values);
            pointOverlays.Clear();
        }

        private void CalculatePointLocations(IGPSBounds windowBounds)
        {
            //
            // Return if the zoom and center haven't changed since last time. 
            //

            IGPSLocation newCenter = MapControl.Center;
            if (routePointsZoom == MapControl.Zoom &&
                routePointsCenter != null &&
                newCenter != null &&
                routePointsCenter.LatitudeDegrees == newCenter.LatitudeDegrees &&
                routePointsCenter.LongitudeDegrees == newCenter.LongitudeDegrees)
            {
                return;
            }

            markerSize = MapUtils.GetMarkerSize(MapControl.MapProjection, MapControl.Center, MapControl.Zoom);
            ClearCachedLocations();
            routePointsZoom = MapControl.Zoom;
            // Stores a new GPSLocation built from the center's coordinates as the cache key,
            // rather than the center object itself.
            routePointsCenter = new GPSLocation(newCenter.LatitudeDegrees, newCenter.LongitudeDegrees);


            //
            // Determine a minimum distance between these GPS points that matches the current screen resolution.
            // (i.e. We don't want to generate GPS points that would overlap on screen.
            // 

            IGPSLocation markerEdge = MapControl.MapProjection.PixelToGPS(MapControl.Center, MapControl.Zoom, new Point(markerSize, 0));

            // This is the ground distance spanned by markerSize pixels at the map center; for
            // example, 6 pixels at 10 meters per pixel gives 60 meters.
            double minDistanceMeters =
                new GPSPoint(MapControl.Center.LatitudeDegrees, MapControl.Center.LongitudeDegrees, float.NaN).DistanceMetersToPoint(
                    new GPSPoint(markerEdge.LatitudeDegrees, markerEdge.LongitudeDegrees, float.NaN));

            // A one meter floor keeps the spacing positive, so the growth loop below always makes
            // progress.
            minDistanceMeters = Math.Max(minDistanceMeters, 1.0);

            // Each failed pass put more than 250 kept points in the window, so the spacing grows
            // by 30 percent and the pass restarts, for example 60, 78, then 101.4 meters. Once the
            // spacing reaches 100 km, only endpoints are kept and the pass cannot fail, so the
            // loop ends.
            while (!GetGPSPoints(windowBounds, routePointsAtZoom, minDistanceMeters))
            {
                minDistanceMeters *= 1.3;
            }
        }

        private void ClearCachedLocations()
        {
            routePointsAtZoom.Clear();
            routePointsZoom = double.NaN;
            routePointsCenter = null;
        }

        private bool GetGPSPoints(IGPSBounds windowBounds, IList<IGPSPoint> points, double pointIntervalDistanceMeters)
        {
            // Cap on kept points inside the window in one pass; exceeding it makes the caller
            // retry with wider spacing.
            int MAX_POINT_COUNT = 250;
            int windowPointCount = 0;

            // The buffer extends 0.7 marker sizes on each side of a kept point. With markerSize 6
            // the buffer is 4.2 pixels and the exclusion square is (int)8.4 = 8 pixels wide.
            double markerBufferPixels = 0.7 * markerSize;

            int markerDistancePixels = (int)(markerBufferPixels * 2.0);

            // The list passed in is the layer's cache itself, so it is emptied at the start of
            // every pass.
            points.Clear();

            foreach (IRouteControlItem item in RouteControl.Items)
            {
                if (!item.DisplayRoute || item.Item.GPSRoute == null)
                {
                    continue;
                }
                ITimeDataSeries<IGPSPoint> data = item.Item.GPSRoute;

                // At 100 km spacing or more only each route's first and last points are kept, and
                // they are not counted against the cap.
                if (pointIntervalDistanceMeters >= 100000.0)
                {
                    if (data.Count > 0)
                    {
                        points.Add(data[0].Value);
                    }
                    if (data.Count > 1)
                    {
                        points.Add(data[data.Count - 1].Value);
                    }
                }
                else
                {
                    double accumDistanceMeters = 0;
                    Rectangle bufferArea = Rectangle.Empty;

                    for (int i = 0; i < data.Count; i++)
                    {
                        IGPSPoint p = data[i].Value;
                        Point pixelCoord = MapControl.MapProjection.GPSToPixel(MapControl.Center, MapControl.Zoom, p);

                        bool foundPointOnCircumference = true;
                        // First and last points are always kept, and so is every point at maximum
                        // zoom. routePointsZoom was already set to the current zoom before this
                        // pass.
                        if (i != 0 && i != data.Count - 1 && routePointsZoom != MapControl.MaximumZoom)
                        {
                            // A point whose pixel falls inside the square around the last kept
                            // point would overlap that marker, so it is skipped.
                            if (!bufferArea.IsEmpty && bufferArea.Contains(pixelCoord))
                            {
                                foundPointOnCircumference = false;
                            }
                            if (MAX_POINT_COUNT != int.MaxValue && !double.IsNaN(pointIntervalDistanceMeters))
                            {
                                // Track distance is summed from the last kept point, and a point
                                // is kept only once the sum reaches the interval. Both this test
                                // and the overlap test must pass.
                                double distBtwPointsMeters = p.DistanceMetersToPoint(data[i - 1].Value);
                                accumDistanceMeters += distBtwPointsMeters;
                                if (accumDistanceMeters < pointIntervalDistanceMeters)
                                {
                                    foundPointOnCircumference = false;
                                }
                            }
                        }
                        if (foundPointOnCircumference)
                        {
                            points.Add(p);
                            bufferArea = new Rectangle((int)(pixelCoord.X - markerBufferPixels),
                                                        (int)(pixelCoord.Y - markerBufferPixels),
                                                        markerDistancePixels,
                                                        markerDistancePixels);
                            accumDistanceMeters = 0;
                        }

                        // Kept points outside the window still go into the list but do not count
                        // toward the cap.
                        if (foundPointOnCircumference && windowBounds.Contains(p))
                        {
                            windowPointCount++;

                            if (windowPointCount > MAX_POINT_COUNT)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// One selected position on a route item: the item, the time, the distance from the route's
    /// start and the location there.
    /// </summary>
    class PointSelectionInfo
    {
        readonly private IRouteControlItem item;
        readonly private DateTime time;
        readonly private double distanceMeters;
        readonly private IGPSPoint location;

        public PointSelectionInfo(IRouteControlItem item, double distanceMeters)
        {
            this.item = item;
            this.distanceMeters = distanceMeters;
            int index;
            // Time and location are looked up from the distance along the item's GPS route; the
            // index output is discarded.
            GPSUtils.LocateActualTime(item.Item.GPSRoute, distanceMeters, out this.time, out this.location, out index);
        }

        public PointSelectionInfo(IRouteControlItem item, DateTime time)
        {
            this.item = item;
            this.time = time;
            int index;
            // The reverse lookup: distance and location are derived from the time.
            GPSUtils.LocationActualDistanceMeters(item.Item.GPSRoute, time, out this.distanceMeters, out this.location, out index);
        }

        public IRouteControlItem Item { get { return item; } }

        public DateTime Time { get { return time; } }

        public double DistanceMeters { get { return distanceMeters; } }

        public IGPSPoint Location { get { return location; } }

        public string[] InfoLines
        {
            get
            {
                string tooltip;
                string[] lines;
                string clickText;
                // Only the text lines are returned; the tooltip and click text produced alongside
                // them are discarded.
                InfoLinesProvider.GetInfoForPoint(this, out tooltip, out lines, out clickText);
                return lines;
            }
        }
    }


}
