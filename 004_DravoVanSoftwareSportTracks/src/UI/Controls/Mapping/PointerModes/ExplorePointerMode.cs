/*
 * Handles the explore pointer mode on a route map. Pressing on a route records the route item, the
 * distance and the location, and shows a start marker. Dragging over the same item previews the
 * range with a highlighted polyline and updates the help text. Releasing sets the route control's
 * selection to a point or a range. A non-null selectStartItem marks a selection in progress, and
 * map panning is enabled only when shift is held or when no route is involved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes
{
    class ExplorePointerMode : PointerModeBase, IRouteControlPointerMode
    {
        /// <summary>
        /// The shortest range in meters; shorter drags are stretched to this length.
        /// </summary>
        private static int minimumSelectionMeters = 5;

        public static Guid ID = new Guid("3c8fae8b-17f5-4254-ab34-86cad5bf50cb");

        private MapMarker routeStartSelectionMarker;
        private MapPolyline selectRouteLine;
        /// <summary>
        /// Latches to true once the mouse moves more than 5 pixels from the press point, and resets
        /// on the next press.
        /// </summary>
        private bool startedDragSelection = false;
        private Point selectStartMousePoint= Point.Empty;
        private IRouteControlItem selectStartItem;
        private double selectStartDistanceMeters;
        private IGPSPoint selectStartLocation;
        /// <summary>
        /// The range being dragged; it is non-null only during a drag on the start item and drives
        /// the help text.
        /// </summary>
        private ValueRange<double> selectingRange;

        public ExplorePointerMode(IRouteControlPointerModeProvider provider, IRouteControl control)
            : base(provider, control)
        {
            MouseTrackStyle = MouseTrackStyles.OnRouteExact;

            // Presses and releases on the mouse-track marker go to the same handlers as map
            // clicks, so pressing on the marker can start a selection.
            MouseTrackMarkerMouseDown += new MouseEventHandler(OnMapControlMouseDown);
            MouseTrackMarkerMouseUp += new MouseEventHandler(OnMapControlMouseUp);

            control.SelectedItemsChanged += new EventHandler(OnRouteControlSelectedItemsChanged);
            // A new delegate for the same method and target compares equal, so this unsubscribes
            // the handler added above.
            control.Disposed += delegate(object sender, EventArgs e) { control.SelectedItemsChanged -= new EventHandler(OnRouteControlSelectedItemsChanged); };
       }

        #region IRouteControlPointerMode Members

        protected override string HelpText
        {
            get
            {
                // Range help appears only while a non-empty range is being dragged; otherwise the
                // generic selection help is shown.
                if (selectStartItem != null && selectingRange != null && selectingRange.Lower != selectingRange.Upper)
                {
                    return Mapping.RouteControl.InfoLinesProvider.GetHelpTextForSelectedRange(selectStartItem, selectingRange);
                }

                return SelectionHelpText;
            }
        }

        #endregion

        #region Map Event Handlers

        protected override void OnMapControlKeyDown(object sender, KeyEventArgs e)
        {
            base.OnMapControlKeyDown(sender, e);
            if (!IsModeActive)
                return;

            RefreshCanMouseDrag();
        }

        protected override void OnMapControlKeyUp(object sender, KeyEventArgs e)
        {
            base.OnMapControlKeyUp(sender, e);
            if (!IsModeActive)
                return;

            RefreshCanMouseDrag();
        }

        protected override void OnMapControlMouseEnter(object sender, EventArgs e)
        {
            base.OnMapControlMouseEnter(sender, e);
            if (!IsModeActive)
                return;

            RefreshCanMouseDrag();
        }

        protected override void OnMapControlMouseLeave(object sender, EventArgs e)
        {
            base.OnMapControlMouseLeave(sender, e);
            if (!IsModeActive)
                return;

            RefreshCanMouseDrag();
        }

        protected override void OnMapControlMouseDown(object sender, MouseEventArgs e)
        {
            base.OnMapControlMouseDown(sender, e);
            // A press with shift held is left to map panning, which RefreshCanMouseDrag enables in
            // that case.
            if (!IsModeActive || IsShiftKeyDown)
                return;

            StartRouteSelection();
        }

        protected override void OnMapControlMouseUp(object sender, MouseEventArgs e)
        {
            // Releases with no recorded press are ignored before any base handling runs.
            if (!IsMouseDown)
                return;

            base.OnMapControlMouseUp(sender, e);
            if (!IsModeActive || IsShiftKeyDown)
                return;

            // The drag range is cleared first so that the help text falls back to the generic
            // text.
            selectingRange = null;
            FinishRouteSelection();
            // A plain click that started off any route, without a drag, clears the current
            // selection.
            if (selectStartItem == null && !DraggedMouse)
                RouteControl.SelectedItems = null;

            // Resets the marker, the preview line and the start state so that the next press
            // starts fresh.
            UpdateRouteStartSelectionMarker(null);
            RemoveOverlay(ref selectRouteLine);
            selectStartItem = null;
            selectStartLocation = null;
        }

        protected override void OnMapControlMouseMove(object sender, MouseEventArgs e)
        {
            base.OnMapControlMouseMove(sender, e);
            if (!IsModeActive)
                return;

            Point mousePosition = Control.MousePosition;

            RefreshCanMouseDrag();
            // The preview line and range are rebuilt on every move and stay cleared unless the
            // checks below succeed.
            RemoveOverlay(ref selectRouteLine);
            selectingRange = null;

            // The preview needs the left button held and a selection already started. Otherwise
            // the start state is dropped, for example when the button was released outside the
            // map.
            if (selectStartItem != null && ((Control.MouseButtons & MouseButtons.Left) != MouseButtons.None))
            {
                // Check if the mouse is still over the item that we started dragging on.
                if (MouseLocation.RouteItem == selectStartItem && StartedDragSelection(mousePosition))
                {
                    // Passing false means the preview is never zero-length; it always spans at
                    // least minimumSelectionMeters.
                    double endDistance = GetEndDistance(selectStartDistanceMeters, MouseLocation.RouteDistanceMeters, false);
                    selectingRange = new ValueRange<double>(selectStartDistanceMeters, endDistance);

                    IValueRangeSeries<double> ranges = new ValueRangeSeries<double>();
                    ranges.Add(selectingRange);
                    IList<IGPSRoute> subRoutes = Mapping.RouteControl.RouteSelectionSegment.GetRouteSegments(new RouteControlSelection(selectStartItem, ranges));
                    // When there is more than one segment, the second one is drawn as the preview,
                    // one pixel wider than the route and in the selected color.
                    if (subRoutes.Count > 1)
                    {
                        // Show a polyline for the sub route.
                        selectRouteLine = new MapPolyline(GPSUtils.ToList(subRoutes[1]), Application.Instance.SystemPreferences.RouteSettings.RouteWidth + 1, Application.Instance.SystemPreferences.RouteSettings.RouteSelectedColor);
                        AddOverlay(selectRouteLine);
                    }
                }
            }
            else
            {
                selectStartItem = null;
                selectStartLocation = null;
            }

            RefreshHelpText();
        }

        protected override void OnRouteControlMapControlChanged(object sender, EventArgs e)
        {
            base.OnRouteControlMapControlChanged(sender, e);
            if (!IsModeActive)
                return;

            RefreshCanMouseDrag();
        }

        protected override void OnRouteControlPointerModeChanged(object sender, EventArgs e)
        {
            base.OnRouteControlPointerModeChanged(sender, e);
            if (!IsModeActive)
                return;

            RefreshCanMouseDrag();
        }

        protected override void OnRouteMarkerSettingsChanged()
        {
            base.OnRouteMarkerSettingsChanged();
            UpdateMapMarkerIcon(ref routeStartSelectionMarker, GpsMarkerIcon);
        }

        protected virtual void OnRouteControlSelectedItemsChanged(object sender, EventArgs e)
        {
            if (IsModeActive)
                RefreshHelpText();
        }

        #endregion

        protected override void ClearOverlays()
        {
            base.ClearOverlays();
            // The base class has cleared the overlays, so the references are dropped to stop them
            // being reused.
            routeStartSelectionMarker = null;
            selectRouteLine = null;
        }

        private void RefreshCanMouseDrag()
        {
            // Allow map dragging when the shift key is down or when not over a route
            MapControl.CanMouseDrag = IsShiftKeyDown || (selectStartItem == null && MouseLocation.RouteItem == null);
        }

        private void StartRouteSelection()
        {
            // A press off any route starts nothing.
            if (MouseLocation.RouteItem != null)
            {
                selectStartMousePoint = System.Windows.Forms.Control.MousePosition;
                startedDragSelection = false;

                selectStartItem = MouseLocation.RouteItem;
                selectStartDistanceMeters = MouseLocation.RouteDistanceMeters;
                selectStartLocation = MouseLocation.RouteLocation;

                UpdateRouteStartSelectionMarker(MouseLocation.RouteLocation);
                // Starting a new selection clears the existing one.
                RouteControl.SelectedItems = null;
            }
        }

        private void FinishRouteSelection()
        {
            if (selectStartItem != null)
            {
                double endDistance = selectStartDistanceMeters;
                // Releasing off the start item ends the selection at its start, which produces a
                // point selection.
                if (MouseLocation.RouteItem == selectStartItem)
                {
                    endDistance = GetEndDistance(selectStartDistanceMeters, MouseLocation.RouteDistanceMeters, true);
                }

                SetRouteSelectionSegment(selectStartItem, selectStartDistanceMeters, endDistance);
            }
        }

        /// <summary>
        /// Pads short drags to the minimum length. With start 100: a hit at 102 gives 105, a hit at
        /// 97 gives 95, and a hit at 100 gives 100 when allowZeroDistanceSegment is true but 105
        /// otherwise. Hits 5 m or more away are returned unchanged.
        /// </summary>
        private double GetEndDistance(double startDistance, double hitDistanceMeters, bool allowZeroDistanceSegment)
        {
            double distanceMeters = hitDistanceMeters - startDistance;
            if (Math.Abs(distanceMeters) < minimumSelectionMeters)
            {
                if (distanceMeters < 0)
                    return startDistance - minimumSelectionMeters;
                else if (distanceMeters > 0 || !allowZeroDistanceSegment)
                    return startDistance + minimumSelectionMeters;
            }

            return hitDistanceMeters;
        }

        private void SetRouteSelectionSegment(IRouteControlItem item, double startDistanceMeters, double endDistanceMeters)
        {
            // Equal distances make a point selection; otherwise a single range is built. A
            // backward drag gives a start distance greater than the end distance, with no
            // reordering here.
            if (startDistanceMeters == endDistanceMeters)
            {
                RouteControl.SelectedItems = new IRouteControlSelection[1] { new RouteControlSelection(item, startDistanceMeters) };
            }
            else
            {
                IValueRangeSeries<double> ranges = new ValueRangeSeries<double>();
                ranges.Add(new ValueRange<double>(startDistanceMeters, endDistanceMeters));

                RouteControl.SelectedItems = new IRouteControlSelection[1] { new RouteControlSelection(item, ranges) };
            }
        }

        private bool StartedDragSelection(Point mousePosition)
        {
            // Movement of more than 5 pixels on either axis counts as a drag, and once set the
            // flag stays true.
            startedDragSelection = startedDragSelection || (Math.Abs(selectStartMousePoint.X - mousePosition.X) > 5) || (Math.Abs(selectStartMousePoint.Y - mousePosition.Y) > 5);
            return startedDragSelection;
        }

        private void UpdateRouteStartSelectionMarker(IGPSPoint point)
        {
            MapMarker oldMarker = routeStartSelectionMarker;
            UpdateMapMarkerDetails(ref routeStartSelectionMarker, GpsMarkerIcon, point);
            // The handler is attached only when a new marker object was created, so the same
            // marker never gets it twice.
            if (routeStartSelectionMarker != null && routeStartSelectionMarker != oldMarker)
                routeStartSelectionMarker.MouseUp += OnMapControlMouseUp;
        }
    }
}
