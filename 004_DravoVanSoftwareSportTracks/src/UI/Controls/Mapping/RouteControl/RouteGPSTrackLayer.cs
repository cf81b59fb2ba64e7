/*
 * Keeps the map overlays for route items in step with the route control: one polyline per route
 * selection segment that overlaps the visible map, plus a marker and info box when exactly one
 * point is selected. Events from the map, the route control, system preferences and item data all
 * lead into RefreshOverlays, some after clearing overlays or the cached segments first. Segments
 * are computed lazily and cached until cleared, and polylines are cached per segment and reused
 * while that segment stays visible. Preference changes that arrive while the control is hidden are
 * held back until it becomes visible.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes;
using System.ComponentModel;
using DravoVanSoftware.SportTracks.Plugin.Routes;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl
{
    class RouteGPSTrackLayer : RouteControlLayerBase, IRouteControlLayer
    {
        /// <summary>
        /// Z-index given to the selected-point marker when it is created.
        /// </summary>
        private static int SelectedGPSPointDefaultZIndex = 11;
        /// <summary>
        /// Set when a display preference changes while the control is hidden;
        /// OnRouteControlVisibleChanged consumes and resets it.
        /// </summary>
        private bool routeSettingsChanged;
        private MapMarker selectedInfoGpsPoint;
        private MapInfoBox selectedInfo;
        /// <summary>
        /// Null means not yet computed; CalculateRouteSelectionSegments fills it and
        /// ClearCachedRouteSelectionSegments resets it.
        /// </summary>
        private IList<RouteSelectionSegment> selectionSegments;
        /// <summary>
        /// Non-null only when a single point is selected on a displayed item; see
        /// RefreshPointSelectionInfo.
        /// </summary>
        private PointSelectionInfo pointSelectionInfo;
        private RouteItemsDataChangeListener listener;
        /// <summary>
        /// Overlays currently added to the map, keyed by the segment each one draws;
        /// RefreshOverlays uses it both to reuse overlays and to find the ones to remove.
        /// </summary>
        private IDictionary<RouteSelectionSegment, IMapOverlay> routePolylineOverlays = new Dictionary<RouteSelectionSegment, IMapOverlay>();
        /// <summary>
        /// markerProjection, markerCenter and markerZoom record the map state that markerSize was
        /// last computed for. markerZoom starts at -100 so that the first read of MarkerSize
        /// recomputes unless the control's zoom is exactly -100.
        /// </summary>
        private IMapProjection markerProjection;
        private IGPSLocation markerCenter;
        private double markerZoom = -100;
        private int markerSize = 6;

        /// <summary>
        /// These subscriptions are the entry points for every refresh. Only the pointer-mode
        /// handler is detached, on the control's Disposed event.
        /// </summary>
        public RouteGPSTrackLayer(IRouteControlLayerProvider provider, IRouteControl control)
            : base(provider, control, 0)
        {
            Application.Instance.SystemPreferences.PropertyChanged += SystemPreferences_PropertyChanged;

            listener = new RouteItemsDataChangeListener(control);
            listener.PropertyChanged += OnRouteItemsPropertyChanged;
            control.PointerModeChanged += OnRouteControlPointerModeChanged;
            control.Disposed += delegate(object sender, EventArgs e)
            {
                control.PointerModeChanged -= OnRouteControlPointerModeChanged;
            };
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

        /// <summary>
        /// Applies preference changes that arrived while hidden with a full clear and refresh, then
        /// resets the flag. A visibility change with nothing pending does nothing.
        /// </summary>
        protected override void OnRouteControlVisibleChanged(object sender, EventArgs e)
        {
            if (RouteControl.Visible && routeSettingsChanged)
            {
                ClearOverlays();
                ClearInfoBoxOverlay();
                routeSettingsChanged = false;
                RefreshOverlays();
            }
        }

        protected override void OnRouteControlMapControlChanged(object sender, EventArgs e)
        {
            RefreshOverlays();
        }

        /// <summary>
        /// Pointer mode only decides whether the info box is shown, so only the point selection and
        /// info box are refreshed, not the polylines.
        /// </summary>
        protected virtual void OnRouteControlPointerModeChanged(object sender, EventArgs e)
        {
            RefreshPointSelectionInfo();
            RefreshInfoBoxOverlay();
        }

        /// <summary>
        /// Items changed: overlays, info box and cached segments are all discarded, so
        /// RefreshOverlays rebuilds everything.
        /// </summary>
        protected override void OnRouteControlItemsChanged(object sender, EventArgs e)
        {
            ClearOverlays();
            ClearInfoBoxOverlay();
            ClearCachedRouteSelectionSegments();
            RefreshOverlays();
        }

        /// <summary>
        /// Overlays are kept here, so any recomputed segment equal to a cached key reuses its
        /// existing polyline.
        /// </summary>
        protected override void OnRouteControlSelectedItemsChanged(object sender, EventArgs e)
        {
            ClearCachedRouteSelectionSegments();
            RefreshOverlays();
        }

        private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null PropertyName is handled like any listed name, following the convention that
            // null means all properties changed. Names not in this list are ignored.
            if (e.PropertyName == null ||
                e.PropertyName == "UICulture" ||
                e.PropertyName == "DistanceUnits" ||
                e.PropertyName == "ElevationUnits" ||
                e.PropertyName == "WeightUnits" ||
                e.PropertyName == "EnergyUnits" ||
                e.PropertyName == "TemperatureUnits" ||
                e.PropertyName == "GPSLocationUnits" ||
                e.PropertyName == "RouteSettings.RouteColor" ||
                e.PropertyName == "RouteSettings.RouteSelectedColor" ||
                e.PropertyName == "RouteSettings.RouteWidth" ||
                e.PropertyName == "RouteSettings.MarkerShape" ||
                e.PropertyName == "RouteSettings.MarkerSize" ||
                e.PropertyName == "RouteSettings.MarkerColor" ||
                e.PropertyName == "RouteSettings.MarkerDetails" ||
                e.PropertyName == "AnalysisSettings.IncludeStopped" ||
                e.PropertyName == "AnalysisSettings.IncludePaused" ||
                e.PropertyName == "AnalysisSettings.HeartRatePercentType")
            {
                // Redraws at once only when visible; otherwise routeSettingsChanged defers the
                // work to OnRouteControlVisibleChanged.
                if (RouteControl.Visible)
                {
                    ClearOverlays();
                    ClearInfoBoxOverlay();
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
            // A change to an item's route or category discards overlays, info box and cached
            // segments so all are rebuilt from the item data.
            if (e.PropertyName == "GPSRoute" ||
                e.PropertyName == "GPSRoute" ||
                e.PropertyName == "Category")
            {
                ClearOverlays();
                ClearInfoBoxOverlay();
                ClearCachedRouteSelectionSegments();
                RefreshOverlays();
            }
        }

        /// <summary>
        /// Rebuilds the visible polylines in three steps: keep the segments whose bounds intersect
        /// the map bounds, reuse the cached overlay of each one or build a new MapPolyline, then
        /// remove whatever is left in the old cache. For example, with cached segments A and B and
        /// visible segments B and C, B's overlay moves to the new cache, C gets a new polyline, and
        /// only A's overlay is removed.
        /// </summary>
        private void RefreshOverlays()
        {
            // When MapControlChanged reports a switch, the existing overlays and info box are
            // removed before ResetMapControl runs.
            if (MapControlChanged)
            {
                ClearOverlays();
                ClearInfoBoxOverlay();
                ResetMapControl();
            }
            CalculateRouteSelectionSegments();

            IGPSBounds gpsBounds = MapControlBounds;
            IList<RouteSelectionSegment> newSelectionSegments = new List<RouteSelectionSegment>();
            foreach (RouteSelectionSegment selectionSegment in selectionSegments)
            {
                // Intersect returning null means no overlap, so a segment wholly off screen gets
                // no overlay, and any cached overlay it had is removed below.
                if (gpsBounds.Intersect(selectionSegment.GPSBounds) != null)
                {
                    newSelectionSegments.Add(selectionSegment);
                }
            }

            IList<IMapOverlay> newPolylines = new List<IMapOverlay>();
            IDictionary<RouteSelectionSegment, IMapOverlay> newRoutePolylines = new Dictionary<RouteSelectionSegment, IMapOverlay>();
            foreach (RouteSelectionSegment newSelectionSegment in newSelectionSegments)
            {
                // Taking the reused entry out of the old cache is what keeps ClearOverlays from
                // removing it from the map further down. The ContainsKey checks guard against the
                // same segment appearing twice in the list.
                if (routePolylineOverlays.ContainsKey(newSelectionSegment))
                {
                    // Already exists, so just hang onto it in our new list.
                    if (!newRoutePolylines.ContainsKey(newSelectionSegment))
                    {
                        newRoutePolylines.Add(newSelectionSegment, routePolylineOverlays[newSelectionSegment]);
                    }
                    routePolylineOverlays.Remove(newSelectionSegment);
                }
                else
                {
                    // The three steps add the first point, the inner points and the last point,
                    // which together copy every route point in order. A one-point route gives one
                    // point; an empty route gives none and so no polyline.
                    IList<IGPSPoint> points = new List<IGPSPoint>();
                    if (newSelectionSegment.GPSRoute.Count > 0)
                    {
                        ITimeValueEntry<IGPSPoint> first = newSelectionSegment.GPSRoute[0];
                        points.Add(first.Value);
                    }
                    for (int i = 1; i < newSelectionSegment.GPSRoute.Count - 1; i++)
                    {
                        ITimeValueEntry<IGPSPoint> point = newSelectionSegment.GPSRoute[i];
                        points.Add(point.Value);
                    }
                    if (newSelectionSegment.GPSRoute.Count > 1)
                    {
                        ITimeValueEntry<IGPSPoint> last = newSelectionSegment.GPSRoute[newSelectionSegment.GPSRoute.Count - 1];
                        points.Add(last.Value);
                    }

                    if (points.Count > 0 && !newRoutePolylines.ContainsKey(newSelectionSegment))
                    {
                        MapPolyline polyline = new MapPolyline(points, newSelectionSegment.LineWidth, newSelectionSegment.LineColor);
                        newRoutePolylines.Add(newSelectionSegment, polyline);
                        newPolylines.Add(polyline);
                    }
                }
            }
            // New polylines are added to the map before the unused old ones are removed.
            MapControl.AddOverlays(newPolylines);

            // Remove old overlays that we aren't using anymore, and setup our new cache.
            ClearOverlays();
            // The new dictionary, holding both reused and new overlays, replaces the cache.
            routePolylineOverlays = newRoutePolylines;

            // Refresh Info Box, which is partly based on route overlays.
            RefreshInfoBoxOverlay();
        }

        private void ClearOverlays()
        {
            MapControl.RemoveOverlays(routePolylineOverlays.Values);
            routePolylineOverlays.Clear();
        }

        private void ClearInfoBoxOverlay()
        {
            if (selectedInfoGpsPoint != null)
            {
                MapControl.RemoveOverlay(selectedInfoGpsPoint);
                selectedInfoGpsPoint = null;
            }
            if (selectedInfo != null)
            {
                MapControl.RemoveOverlay(selectedInfo);
                selectedInfo = null;
            }
        }

        /// <summary>
        /// Hides the marker and info box first, then shows them again only if a single point is
        /// still selected, so with no point selection both stay on the map but hidden. The marker
        /// is created once and only moved afterwards, so its icon size is the MarkerSize at
        /// creation.
        /// </summary>
        private void RefreshInfoBoxOverlay()
        {
            if (selectedInfoGpsPoint != null)
            {
                selectedInfoGpsPoint.Visible = false;
            }
            if (selectedInfo != null)
            {
                selectedInfo.Visible = false;
            }
            if (pointSelectionInfo != null)
            {
                IGPSPoint infoGpsPoint = pointSelectionInfo.Location;
                if (infoGpsPoint != null)
                {

                    if (selectedInfoGpsPoint == null)
                    {
                        MapIcon circleSelected = MapIconCache.Instance.GetSelectedGPSPointIcon(MarkerSize);
                        selectedInfoGpsPoint = new MapMarker(infoGpsPoint, circleSelected, false, SelectedGPSPointDefaultZIndex);
                        MapControl.AddOverlay(selectedInfoGpsPoint);
                    }
                    else
                    {
                        selectedInfoGpsPoint.Location = infoGpsPoint;
                        selectedInfoGpsPoint.Visible = true;
                    }


                    // In edit pointer mode only the marker is shown and the info box stays hidden;
                    // an empty InfoLines array also leaves it hidden.
                    if (RouteControl.PointerMode.Provider.Id != EditPointerMode.ID)
                    {
                        string[] lines = pointSelectionInfo.InfoLines;
                        if (lines.Length > 0)
                        {
                            // selectedInfo is passed by ref so the call can store a new info box
                            // in the field.
                            UpdateMapInfoBox(ref selectedInfo, infoGpsPoint, "", lines, "");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both are reset together because CalculateRouteSelectionSegments recomputes
        /// pointSelectionInfo only when it recomputes the segments.
        /// </summary>
        private void ClearCachedRouteSelectionSegments()
        {
            selectionSegments = null;
            pointSelectionInfo = null;
        }

        private void CalculateRouteSelectionSegments()
        {
            if (selectionSegments != null)
            {
                return;
            }

            selectionSegments = RouteSelectionSegment.CalculateRouteSelectionSegments(RouteControl.Items, RouteControl.SelectedItems);
            RefreshPointSelectionInfo();
        }

        /// <summary>
        /// A single point means exactly one distance range or exactly one time range whose bounds
        /// are equal, with distance checked first. Selections on items whose DisplayRoute is false
        /// are ignored, and if several selections qualify, the last one wins.
        /// </summary>
        private void RefreshPointSelectionInfo()
        {
            // Check if we have one single point selected.
            pointSelectionInfo = null;
            foreach (IRouteControlSelection selection in RouteControl.SelectedItems)
            {
                if (selection.Item.DisplayRoute)
                {
                    if (selection.DistanceMetersRanges != null && selection.DistanceMetersRanges.Count == 1 &&
                        selection.DistanceMetersRanges[0].Lower == selection.DistanceMetersRanges[0].Upper)
                    {
                        pointSelectionInfo = new PointSelectionInfo(selection.Item, selection.DistanceMetersRanges[0].Lower);
                    }
                    else if (selection.TimeRanges != null && selection.TimeRanges.Count == 1 &&
                        selection.TimeRanges[0].Lower == selection.TimeRanges[0].Upper)
                    {
                        pointSelectionInfo = new PointSelectionInfo(selection.Item, selection.TimeRanges[0].Lower);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes markerSize through MapUtils only when projection, center or zoom differ from
        /// the values it was last computed for; the center is an interface, so it is compared by
        /// reference. Without a map control, the last value is returned, initially 6.
        /// </summary>
        private int MarkerSize
        {
            get
            {
                if (MapControl != null)
                {
                    if (MapControl.MapProjection != markerProjection ||
                        MapControl.Center != markerCenter ||
                        MapControl.Zoom != markerZoom)
                    {
                        markerProjection = MapControl.MapProjection;
                        markerCenter = MapControl.Center;
                        markerZoom = MapControl.Zoom;

                        markerSize =
                            MapUtils.GetMarkerSize(markerProjection, markerCenter, markerZoom);
                    }
                }
                return markerSize;
            }
        }
    }
}
