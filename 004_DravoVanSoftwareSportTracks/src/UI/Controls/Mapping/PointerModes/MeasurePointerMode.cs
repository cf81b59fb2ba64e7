/*
 * Lets the user measure on the map in two clicks. A click without dragging fixes the start; mouse
 * moves then keep updating the end. A second click fixes the end, selects the covered stretch of
 * the route, and returns to waiting for a new start. While measuring, it keeps markers, a straight
 * line, a highlighted route piece and two distance boxes in step with the shared start and end
 * fields. It redraws these when system preferences change and stops listening to them when the
 * control is disposed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes
{
    class MeasurePointerMode : PointerModeBase, IRouteControlPointerMode
    {
      /// <summary>
      /// Fixed identifier for this pointer mode.
      /// </summary>
      public static Guid ID = new Guid("8E5497FC-89F4-4b85-B5AE-6605BB3CE916");

      private PointerModes pointerMode;
      private IRouteControlItem measureStartItem;
      /// <summary>
      /// NaN marks a position not on any route, or not yet set.
      /// </summary>
      private double measureStartDistanceMeters = double.NaN;
      private IGPSPoint measureStartLocation;
      private IRouteControlItem measureEndItem;
      private double measureEndDistanceMeters = double.NaN;
      private IGPSPoint measureEndLocation;
      private MapMarker measureStartMarker;
      private MapMarker measureEndMarker;
      private MapPolyline measureStraightLine;
      private MapInfoBox measureStraightLineInfo;
      private double measureStraightLineMeters = double.NaN;
      private MapPolyline measureRouteLine;
      private MapInfoBox measureRouteInfo;
      private double measureRouteSegmentMeters = double.NaN;

      private enum PointerModes { SelectStart, SelectEnd }

      public MeasurePointerMode(IRouteControlPointerModeProvider provider, IRouteControl control) : base(provider, control)
      {
        MouseTrackStyle = MouseTrackStyles.OnRouteExact;

        // Mouse presses and releases on the tracking marker go to the same handlers as those on
        // the map.
        MouseTrackMarkerMouseDown += new MouseEventHandler(OnMapControlMouseDown);
        MouseTrackMarkerMouseUp += new MouseEventHandler(OnMapControlMouseUp);
        (Application.Instance.SystemPreferences as System.ComponentModel.INotifyPropertyChanged).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
        // Removing a new delegate for the same method and target detaches the handler added above,
        // so preference changes stop reaching this mode once the control is gone.
        control.Disposed += delegate { (Application.Instance.SystemPreferences as System.ComponentModel.INotifyPropertyChanged).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(SystemPreferences_PropertyChanged); };
      }

      protected override string HelpText
      {
        get
        {
          switch (pointerMode)
          {
            case PointerModes.SelectStart: return Resources.Visuals_MapControl_HelpText_StartMeasure;
            case PointerModes.SelectEnd  : return Resources.Visuals_MapControl_HelpText_EndMeasure;
            default                      : return "";
          }
        }
      }

      protected override void OnMapControlMouseUp(object sender, MouseEventArgs e)
      {
        // A release with no matching press is ignored.
        if (!IsMouseDown) return;

        base.OnMapControlMouseUp(sender, e);

        if (!IsModeActive) return;
        if (IsShiftKeyDown) return;

        IGPSPoint loc = MouseLocation.RouteLocation ?? MouseLocation.GpsLocation;
        switch (pointerMode)
        {
          case PointerModes.SelectStart:
            // A drag does not set a start point; only a plain click does.
            if (!DraggedMouse)
            {
              pointerMode = PointerModes.SelectEnd;
              measureStartItem = MouseLocation.RouteItem;
              measureStartDistanceMeters = MouseLocation.RouteDistanceMeters;
              measureStartLocation = loc;
              // The end starts out equal to the start, so both distances begin at zero, or NaN
              // when the click is off a route.
              SetMeasureEnd(MouseLocation.RouteItem, MouseLocation.RouteDistanceMeters, loc);
              // An earlier selection is cleared only when the start lies on a route item.
              if (measureStartItem != null) RouteControl.SelectedItems = null; // Clear any previously selected route when we first set our selection
              TrackMousePointer = (pointerMode == PointerModes.SelectEnd);
            }
            break;

          // Any release, dragged or not, finishes the measurement.
          case PointerModes.SelectEnd: // Finish up our overlays and selection
            pointerMode = PointerModes.SelectStart;
            SetMeasureEnd(MouseLocation.RouteItem, MouseLocation.RouteDistanceMeters, loc);
            SetRouteSelectionSegment();
            break;
        }

        UpdateOverlays();
        RefreshHelpText();
      }

      protected override void OnMapControlMouseMove(object sender, MouseEventArgs e)
      {
        base.OnMapControlMouseMove(sender, e);

        if (!IsModeActive) return;

        // The pointer is tracked only while waiting for the end point.
        TrackMousePointer = (pointerMode == PointerModes.SelectEnd);
        if (pointerMode == PointerModes.SelectEnd)
        {
          IGPSPoint loc = MouseLocation.RouteLocation ?? MouseLocation.GpsLocation;
          SetMeasureEnd(MouseLocation.RouteItem, MouseLocation.RouteDistanceMeters, loc);
        }

        UpdateOverlays();
      }

      protected override void OnRouteControlPointerModeChanged(object sender, EventArgs e)
      {
        base.OnRouteControlPointerModeChanged(sender, e);

        if (!IsModeActive)
        {
          // Leaving the mode resets the start and sets the end to the same empty values, so the
          // straight-line and route distances both become NaN.
          measureStartItem = null;
          measureStartDistanceMeters = double.NaN;
          measureStartLocation = null;
          SetMeasureEnd(measureStartItem, measureStartDistanceMeters, measureStartLocation);
        }
      }

      protected override void OnRouteMarkerSettingsChanged()
      {
        base.OnRouteMarkerSettingsChanged();

        UpdateMapMarkerIcon(ref measureStartMarker, GpsMarkerIcon);
        UpdateMapMarkerIcon(ref measureEndMarker, GpsMarkerIcon);
      }

      private void SystemPreferences_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
        if (e.PropertyName == null)
        {
          RefreshStraightLineOverlay();    // Route line color change only
          UpdateRouteSelectionOverlay();   // Route line color change only
          RefreshInfoBoxes();              // Distance Unit change
          return;
        }

        if (e.PropertyName == "RouteSettings.MarkerColor" || e.PropertyName == "RouteSettings.MarkerSize" || e.PropertyName == "RouteSettings.MarkerShape") UpdateRouteSelectionOverlay();
        else if (e.PropertyName == "RouteSettings.RouteSelectedColor") { RefreshStraightLineOverlay(); UpdateRouteSelectionOverlay(); }
        else if (e.PropertyName == "DistanceUnits") RefreshInfoBoxes();
      }

      private void SetRouteSelectionSegment()
      {
        // A route selection is made only when both ends are on the same item. Otherwise the
        // selection is left as it is.
        if (measureStartItem != null && measureStartItem == measureEndItem)
        {
          if (measureStartDistanceMeters == measureEndDistanceMeters)
          {
            // Equal distances give a single point selection rather than an empty range.
            RouteControl.SelectedItems = new IRouteControlSelection[] { new RouteControlSelection(measureStartItem, measureStartDistanceMeters) };
          }
          else
          {
            IValueRangeSeries<double> selectedDistanceRanges = new ValueRangeSeries<double>();
            selectedDistanceRanges.Add(new ValueRange<double>(measureStartDistanceMeters, measureEndDistanceMeters));
            RouteControl.SelectedItems = new IRouteControlSelection[] { new RouteControlSelection(measureStartItem, selectedDistanceRanges) };
          }
        }
      }

      /// <summary>
      /// Get the equivalent moving distance for an actual distance
      /// </summary>
      private double MovingDistanceMeters(double actualDistanceMeters, IDistanceDataTrack distance, INumericTimeDataSeries moving)
      {
        // Maps the distance to a time using the actual-distance track, then reads the moving
        // distance at that time. If no interpolated value is found, the actual distance is
        // returned unchanged.
        DateTime time = distance.GetTimeAtDistanceMeters(actualDistanceMeters);
        ITimeValueEntry<float> movingValue = moving.GetInterpolatedValue(time);
        return (movingValue != null) ? (double)movingValue.Value : actualDistanceMeters;
      }

      private void SetMeasureEnd(IRouteControlItem item, double distanceMeters, IGPSPoint location)
      {
        measureEndItem = item;
        measureEndDistanceMeters = distanceMeters;
        measureEndLocation = location;

        // The straight-line distance needs both locations. It also works when the points are on
        // different routes or off any route.
        if (measureStartLocation != null && measureEndLocation != null)
        {
          measureStraightLineMeters = measureStartLocation.DistanceMetersToPoint(measureEndLocation);
        }
        else
        {
          measureStraightLineMeters = double.NaN;
        }

        // The distance along the route is only defined when both ends are on the same item.
        if (measureStartItem != null && measureStartItem == measureEndItem)
        {
          measureRouteSegmentMeters = ActualSegmentDistance();
        }
        else
        {
          measureRouteSegmentMeters = double.NaN;
        }
      }

      private void UpdateOverlays()
      {
        UpdateMapMarkerDetails(ref measureStartMarker, GpsMarkerIcon, measureStartLocation);
        // The end marker appears only once the measurement is finished; while the end is still
        // moving it is not drawn.
        UpdateMapMarkerDetails(ref measureEndMarker, GpsMarkerIcon, (pointerMode == PointerModes.SelectStart) ? measureEndLocation : null);

        UpdateStraightLineOverlay();
        UpdateRouteSelectionOverlay();
        UpdateInfoBoxes();
      }

      private void UpdateStraightLineOverlay()
      {
        // The line is rebuilt only when its two points differ from the current start and end, so
        // mouse moves that leave them unchanged do not redraw it.
        if (measureStartLocation == null || measureEndLocation == null)
        {
          RemoveOverlay(ref measureStraightLine);
        }
        else if (measureStraightLine == null || measureStraightLine.Locations.Count != 2 || !measureStraightLine.Locations[0].Equals(measureStartLocation) || !measureStraightLine.Locations[1].Equals(measureEndLocation))
        {
          RemoveOverlay(ref measureStraightLine);
          AddStraightLineOverlay();
        }
      }

      private void UpdateRouteSelectionOverlay()
      {
        // The old highlight is always removed. A new one is drawn only while the end is still
        // moving on the same item, at a different distance from the start.
        if (measureRouteLine != null) RemoveOverlay(ref measureRouteLine);
        if (pointerMode == PointerModes.SelectEnd && measureStartItem != null && measureStartItem == measureEndItem && !double.IsNaN(measureEndDistanceMeters) && measureStartDistanceMeters != measureEndDistanceMeters)
        {
          IValueRangeSeries<double> selectedDistanceRanges = new ValueRangeSeries<double>();
          selectedDistanceRanges.Add(new ValueRange<double>(measureStartDistanceMeters, measureEndDistanceMeters));
          IList<IGPSRoute> routes = DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl.RouteSelectionSegment.GetRouteSegments(new RouteControlSelection(measureStartItem, selectedDistanceRanges));
          if (routes.Count > 1)
          {
            // When GetRouteSegments returns more than one route, the second one is drawn one unit
            // wider than the normal route width, in the selected color.
            measureRouteLine = new MapPolyline(GPSUtils.ToList(routes[1]), Application.Instance.SystemPreferences.RouteSettings.RouteWidth + 1, Application.Instance.SystemPreferences.RouteSettings.RouteSelectedColor);
            AddOverlay(measureRouteLine);
          }
        }
      }

      private void UpdateInfoBoxes()
      {
        // Create straight line info box
        if (measureStartLocation == null || measureEndLocation == null || double.IsNaN(measureStraightLineMeters))
        {
          RemoveOverlay(ref measureStraightLineInfo);
        }
        else
        {
          string distanceText = DistanceText(measureStraightLineMeters);
          IGPSPoint loc = GPSUtils.GetPointOnSegment(measureStartLocation, measureEndLocation, 0.50); // Half way between measure start and measure end on the map
          if (measureStraightLineInfo != null)
          {
            measureStraightLineInfo.Location = loc;
            measureStraightLineInfo.Text = new string[] { distanceText };
          }
          else
          {
            measureStraightLineInfo = new MapInfoBox(loc, distanceText);
            AddOverlay(measureStraightLineInfo);
          }
        }

        // Create route info boxes
        if (measureStartItem == null || measureStartItem != measureEndItem)
        {
          RemoveOverlay(ref measureRouteInfo);
        }
        else
        {
          string distanceText = DistanceText(measureRouteSegmentMeters);
          IGPSPoint loc = measureEndLocation;
          // The box sits at whichever end is farther along the route. For example, start 500 m and
          // end 200 m places it at the start location.
          if (measureStartDistanceMeters > measureEndDistanceMeters) loc = measureStartLocation;
          if (measureRouteInfo != null)
          {
            measureRouteInfo.Location = loc;
            measureRouteInfo.Text = new string[] { distanceText };
          }
          else
          {
            measureRouteInfo = new MapInfoBox(loc, distanceText);
            AddOverlay(measureRouteInfo);
          }
        }
      }

      private void RefreshStraightLineOverlay()
      {
        if (measureStraightLine != null)
        {
          RemoveOverlay(ref measureStraightLine);
          AddStraightLineOverlay();
        }
      }

      private void RefreshInfoBoxes()
      {
        // Only boxes that exist and are visible get their text rewritten in the current units. The
        // route box also needs a distance that is not NaN.
        if (measureStraightLineInfo != null && measureStraightLineInfo.Visible && !double.IsNaN(measureStraightLineMeters)) measureStraightLineInfo.Text = new string[] { DistanceText(measureStraightLineMeters) };
        if (measureRouteInfo != null && measureRouteInfo.Visible) measureRouteInfo.Text = new string[] { DistanceText(measureRouteSegmentMeters) };
      }


      private void AddStraightLineOverlay()
      {
        // The endpoints are copied into new GPSPoint objects for the polyline.
        IList<IGPSPoint> points = new List<IGPSPoint>();
        points.Add(new GPSPoint(measureStartLocation.LatitudeDegrees, measureStartLocation.LongitudeDegrees, measureStartLocation.ElevationMeters));
        points.Add(new GPSPoint(measureEndLocation.LatitudeDegrees, measureEndLocation.LongitudeDegrees, measureEndLocation.ElevationMeters));
        // Width 4, with alpha 200 of 255, so the line is partly transparent in the selected route
        // color.
        measureStraightLine = new MapPolyline(points, 4, Color.FromArgb(200, Application.Instance.SystemPreferences.RouteSettings.RouteSelectedColor));
        AddOverlay(measureStraightLine);
      }

      private double ActualSegmentDistance()
      {
        double measureDistanceStart = measureStartDistanceMeters;
        double measureDistanceEnd = measureEndDistanceMeters;
        // The ends are ordered so the result is never negative. For example, start 800 m and end
        // 300 m are measured as 300 to 800, giving 500 m.
        if (measureDistanceStart > measureDistanceEnd)
        {
          measureDistanceStart = measureEndDistanceMeters;
          measureDistanceEnd = measureStartDistanceMeters;
        }
        // For an activity, each end is first converted to moving distance and then subtracted.
        // Other items use the plain difference in route distance.
        if (measureStartItem is IActivity)
        {
          IActivity activity = (IActivity) measureStartItem;
          ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
          IDistanceDataTrack actualDistance = activityInfo.ActualDistanceMetersTrack;
          INumericTimeDataSeries movingDistance = activityInfo.MovingDistanceMetersTrack;
          return MovingDistanceMeters(measureDistanceEnd, actualDistance, movingDistance) - MovingDistanceMeters(measureDistanceStart, actualDistance, movingDistance);
        }
        return measureDistanceEnd - measureDistanceStart;
      }

      private string DistanceText(double distanceMeters)
      {
        Length.Units distanceUnits = Application.Instance.SystemPreferences.DistanceUnits;
        // Converts meters to the user's units and formats them with that unit's default precision,
        // then adds the plural label. For example, a precision of 2 gives format "N2".
        return Length.Convert(distanceMeters, Length.Units.Meter, distanceUnits).ToString("N" + Length.DefaultDecimalPrecision(distanceUnits)).ToString() + " " + Length.LabelPlural(distanceUnits);
      }

      /// <summary>
      /// After the base class removes the overlays, the references are set to null so the next
      /// update builds new ones, and the mode goes back to waiting for a start.
      /// </summary>
      protected override void ClearOverlays()
      {
        base.ClearOverlays();

        measureStartMarker = null;
        measureEndMarker = null;
        measureStraightLine = null;
        measureStraightLineInfo = null;
        measureRouteLine = null;
        measureRouteInfo = null;

        pointerMode = PointerModes.SelectStart;
      }
    }
}
