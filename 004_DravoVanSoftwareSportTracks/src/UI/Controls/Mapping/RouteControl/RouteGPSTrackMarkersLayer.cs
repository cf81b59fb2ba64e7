/*
 * Draws start, finish, lap and pause markers for the route control's visible items onto its map,
 * and shows an info box for the marker the user clicks. Route items and preferences feed a lazily
 * built list of marker descriptions. Each refresh filters that list to the map's visible bounds
 * and reconciles it against the map markers already on screen, so equal descriptions keep their
 * existing overlay. Preference, display-option, item and route-data changes clear the list so the
 * next refresh rebuilds it. Clicking a marker turns its description into a route selection and
 * opens the info box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Plugin.Routes.Preferences;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl
{
  class RouteGPSTrackMarkersLayer : RouteControlLayerBase, IRouteControlLayer
  {
    /// <summary>
    /// Subscribes to global preferences, route item data and pointer-mode changes. The pointer-mode
    /// handler is detached when the control is disposed.
    /// </summary>
    public RouteGPSTrackMarkersLayer(IRouteControlLayerProvider provider, IRouteControl control)
      : base(provider, control, 4)
    {
      Application.Instance.SystemPreferences.PropertyChanged += SystemPreferences_PropertyChanged;
      Application.Instance.DisplayOptions.PropertyChanged += DisplayOptions_PropertyChanged;

      listener = new RouteItemsDataChangeListener(control);
      listener.PropertyChanged += OnRouteItemsPropertyChanged;

      control.PointerModeChanged += OnRouteControlPointerModeChanged;
      control.Disposed += (sender, e) => { control.PointerModeChanged -= OnRouteControlPointerModeChanged; };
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
    /// Settings that change while the control is hidden only set routeSettingsChanged. The full
    /// rebuild is deferred to the moment the control becomes visible again.
    /// </summary>
    protected override void OnRouteControlVisibleChanged(object sender, EventArgs e)
    {
      if (RouteControl.Visible && routeSettingsChanged)
      {
        ClearOverlays();
        routeSettingsChanged = false;
        RefreshOverlays();
      }
    }

    protected override void OnRouteControlMapControlChanged(object sender, EventArgs e)
    {
      RefreshOverlays();
    }

    /// <summary>
    /// The clickable flag is fixed when a MapMarker is created, and RefreshOverlays reuses existing
    /// markers. So everything is cleared first, forcing every marker to be rebuilt with the
    /// clickable state of the new pointer mode.
    /// </summary>
    protected virtual void OnRouteControlPointerModeChanged(object sender, EventArgs e)
    {
      ClearOverlays();
      RefreshOverlays();
    }

    /// <summary>
    /// The items themselves changed, so the cached marker list is stale and must be recalculated
    /// before refreshing.
    /// </summary>
    protected override void OnRouteControlItemsChanged(object sender, EventArgs e)
    {
      ClearCachedInfo();
      RefreshOverlays();
    }

    protected override void OnRouteControlSelectedItemsChanged(object sender, EventArgs e)
    {
      // Deselect marker info box when the selection is changed
      selectedMarker = null;
      RefreshOverlays();
    }

    /// <summary>
    /// The mouse-up handler is paired with the base class hooks so it follows the map control when
    /// the route control switches to a different map.
    /// </summary>
    protected override void AddMapControlEventHandlers()
    {
      base.AddMapControlEventHandlers();
      MapControl.MouseUp += OnMapControlMouseUp;
    }

    protected override void RemoveMapControlEventHandlers()
    {
      base.RemoveMapControlEventHandlers();
      MapControl.MouseUp -= OnMapControlMouseUp;
    }

    /// <summary>
    /// Lets mouse-up tell a plain click on the map apart from the end of a pan drag. A pan drag
    /// must not close the info box.
    /// </summary>
    protected bool DraggedMouse
    {
      get
      {
        return RouteControl.HasDraggedMouse;
      }
    }

    /// <summary>
    /// A null PropertyName is treated as "anything may have changed", so it also invalidates the
    /// markers.
    /// </summary>
    private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == null ||
        e.PropertyName == "AnalysisSettings.IncludeStopped" ||
        e.PropertyName == "RouteSettings.LapMarkerDetails" ||
        e.PropertyName == "RouteSettings.ShowStoppedMarkers")
      {
        ClearCachedInfo();
        if (RouteControl.Visible)
        {
          RefreshOverlays();
        }
        else
        {
          routeSettingsChanged = true;
        }
      }
    }

    private void DisplayOptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == null || e.PropertyName == "SelectedLapsType")
      {
        ClearCachedInfo();
        if (RouteControl.Visible)
        {
          RefreshOverlays();
        }
        else
        {
          routeSettingsChanged = true;
        }
      }
    }

    /// <summary>
    /// Only route data that can move, add or remove markers triggers a rebuild. Other activity
    /// property changes are ignored.
    /// </summary>
    private void OnRouteItemsPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Reload if something changed about the activity that
      // may have an impact on the markers.
      if (e.PropertyName == "GPSRoute" ||
          e.PropertyName == "GPSRoute" || // GPS Route changed
          e.PropertyName == "Category" ||
          e.PropertyName == "Laps" ||
          e.PropertyName == "DistanceMarkersMeters")
      {
        ClearCachedInfo();
        RefreshOverlays();
      }
    }

    private void OnMapControlMouseUp(object sender, MouseEventArgs e)
    {
      if (!DraggedMouse)
      {
        // Deselect marker info box when the user click on the map
        selectedMarker = null;
        RefreshSelectedInfoBoxOverlay();
      }
    }

    /// <summary>
    /// Reconciles the map's marker overlays with the marker descriptions inside the current view.
    /// If the map control was swapped, everything is cleared and the new control is hooked up
    /// first. Visible descriptions that already have a MapMarker are moved into the new dictionary
    /// and taken out of markerOverlays. ClearOverlays then removes only the markers that fell out
    /// of view or no longer exist. Only brand-new markers are added to the map. Matching relies on
    /// the Equals and GetHashCode overrides of the marker info classes, because a recalculated list
    /// holds new but equal objects.
    /// </summary>
    private void RefreshOverlays()
    {
      if (MapControlChanged)
      {
        ClearOverlays();
        ResetMapControl();
      }

      CalculateMarkerInfo();

      IGPSBounds visibleBounds = MapControlBounds;
      IList<IMarkerInfo> visibleMarkersInfo = new List<IMarkerInfo>();
      foreach (IMarkerInfo info in markersInfo)
      {
        if (visibleBounds.Contains(info.Location))
        {
          visibleMarkersInfo.Add(info);
        }
      }

      IDictionary<IMarkerInfo, MapMarker> newMarkerOverlays = new Dictionary<IMarkerInfo, MapMarker>();
      IList<IMapOverlay> markersAdded = new List<IMapOverlay>();
      // A duplicate description in the list is skipped through the newMarkerOverlays check, so it
      // never gets a second marker.
      foreach (IMarkerInfo info in visibleMarkersInfo)
      {
        if (markerOverlays.ContainsKey(info))
        {
          if (!newMarkerOverlays.ContainsKey(info))
          {
            // Add the overlay to the new list of overlays
            newMarkerOverlays.Add(info, markerOverlays[info]);
          }
          // Remove the overlay from the old list of overlays so it's not removed in ClearOverlays()
          markerOverlays.Remove(info);
        }
        else if (!newMarkerOverlays.ContainsKey(info))
        {
          // The marker is clickable (if visible) when the pointer mode is set to select
          bool clickable = (RouteControl.PointerMode.Provider.Id != PointerModes.EditPointerMode.ID);
          MapMarker marker = new MapMarker(info.Location, info.Icon, clickable, info.ZIndex);
          if (clickable)
          {
            marker.Click += pointOverlay_Click;
          }
          newMarkerOverlays.Add(info, marker);
          markersAdded.Add(marker);
        }
      }
      // ClearOverlays also removes and nulls selectedOverlay, so the info box is recreated by
      // RefreshSelectedInfoBoxOverlay below.
      ClearOverlays();
      MapControl.AddOverlays(markersAdded);
      markerOverlays = newMarkerOverlays;

      RefreshSelectedInfoBoxOverlay();
    }

    /// <summary>
    /// Finds the description for the clicked marker by a linear scan of markerOverlays, then
    /// converts it into a selection. A single distance is used when SingleSelection is not NaN.
    /// Otherwise a one-entry range series is built from SelectionRange. If neither is available,
    /// the selection is set to an empty list.
    /// </summary>
    private void pointOverlay_Click(object sender, MouseEventArgs e)
    {
      MapMarker marker = sender as MapMarker;
      if (marker == null)
      {
        return;
      }

      IMarkerInfo info = null;
      foreach (KeyValuePair<IMarkerInfo, MapMarker> kvp in markerOverlays)
      {
        if (kvp.Value == marker)
        {
          info = kvp.Key;
          break;
        }
      }

      if (info == null)
      {
        return;
      }

      IList<IRouteControlSelection> newSelectedItems = new List<IRouteControlSelection>();
      if (info.RouteItem != null)
      {
        double single = info.SingleSelection;
        if (!double.IsNaN(single))
        {
          newSelectedItems.Add(new RouteControlSelection(info.RouteItem, single));
        }
        else
        {
          IValueRange<double> selectionRange = info.SelectionRange;
          if (selectionRange != null)
          {
            IValueRangeSeries<double> ranges = new ValueRangeSeries<double>();
            ranges.Add(selectionRange);
            newSelectedItems.Add(new RouteControlSelection(info.RouteItem, ranges));
          }
        }
      }

      RouteControl.SelectedItems = newSelectedItems;
      // Assigned after SelectedItems. If that setter raises the selection-changed event,
      // OnRouteControlSelectedItemsChanged clears selectedMarker, and this assignment restores it.
      selectedMarker = info;
      RefreshSelectedInfoBoxOverlay();
    }

    /// <summary>
    /// Shows, moves or hides a single reusable info box. It is hidden when there is no selected
    /// marker or the marker has no info lines, as with FinishMarkerInfo. It is created and added to
    /// the map only the first time it is needed.
    /// </summary>
    private void RefreshSelectedInfoBoxOverlay()
    {
      IGPSPoint selectedMarkerPoint = null;
      string[] selectedMarkerInfoLines = new string[0];

      if (selectedMarker != null)
      {
        selectedMarkerPoint = selectedMarker.Location;
        selectedMarkerInfoLines = selectedMarker.InfoLines;
      }

      if (selectedMarkerPoint == null || selectedMarkerInfoLines.Length == 0)
      {
        if (selectedOverlay != null)
        {
          selectedOverlay.Visible = false;
        }
        return;
      }

      if (selectedOverlay != null)
      {
        selectedOverlay.Visible = true;
        selectedOverlay.Location = selectedMarkerPoint;
        selectedOverlay.Text = selectedMarkerInfoLines;
      }
      else
      {
        selectedOverlay = new MapInfoBox(selectedMarkerPoint, selectedMarkerInfoLines);
        MapControl.AddOverlay(selectedOverlay);
      }
    }

    /// <summary>
    /// Removes every tracked marker from the map and detaches the click handler from those that
    /// were clickable. It also drops the info box, so the caller must recreate it when one is
    /// wanted.
    /// </summary>
    private void ClearOverlays()
    {
      IList<IMapOverlay> oldOverlays = new List<IMapOverlay>();
      foreach (MapMarker marker in markerOverlays.Values)
      {
        oldOverlays.Add(marker);
      }
      MapControl.RemoveOverlays(oldOverlays);

      foreach (MapMarker marker in markerOverlays.Values)
      {
        if (marker.Clickable)
        {
          marker.Click -= pointOverlay_Click;
        }
      }
      markerOverlays.Clear();

      if (selectedOverlay != null)
      {
        MapControl.RemoveOverlay(selectedOverlay);
        selectedOverlay = null;
      }
    }

    /// <summary>
    /// Builds markersInfo only when it is null, so repeated refreshes during pan or zoom reuse the
    /// list until ClearCachedInfo runs. Only items shown on the map with a non-empty GPS route
    /// contribute. Activities get pause markers when enabled, a start marker, lap markers and a
    /// lap-style finish. Other route items get only a start and a route finish marker.
    /// </summary>
    private void CalculateMarkerInfo()
    {
      if (markersInfo != null)
      {
        return;
      }

      markersInfo = new List<IMarkerInfo>();
      foreach (IRouteControlItem item in RouteControl.Items)
      {
        IGPSRoute route = item.Item.GPSRoute;
        if (item.DisplayRoute && route != null && route.Count > 0)
        {
          if (item.Item is IActivity)
          {
            IActivity activity = (IActivity)item.Item;
            ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);

            if (Application.Instance.SystemPreferences.RouteSettings.ShowStoppedMarkers)
            {
              foreach (IValueRange<DateTime> pause in activityInfo.NonMovingTimes)
              {
                IMarkerInfo markerInfo = PauseMarkerInfo.Create(activity, pause);
                if (markerInfo != null)
                {
                  markersInfo.Add(markerInfo);
                }
              }
            }

            // Only include the laps for activities
            markersInfo.Add(new StartMarkerInfo(item.Item, route[0]));
            IList<LapDetailInfo> lapsDetailInfo = new List<LapDetailInfo>();

            // With lap markers turned off, lapsDetailInfo stays empty. The activity still gets its
            // finish marker, timed from the route start.
            if (RoutesPreferences.Instance.RouteControl.ShowLapMarkersOnRoute)
            {
              switch (Application.Instance.DisplayOptions.SelectedLapsType.Kind)
              {
                case ActivityLapsType.LapKind.Recorded:
                {
                  lapsDetailInfo = activityInfo.RecordedLapDetailInfo;
                  break;
                }

                case ActivityLapsType.LapKind.Distance:
                {
                  lapsDetailInfo = activityInfo.DistanceLapDetailInfo(Application.Instance.DisplayOptions.SelectedLapsType.DistanceMeters);
                  break;
                }

                case ActivityLapsType.LapKind.Custom:
                {
                  lapsDetailInfo = activityInfo.CustomDistanceLapDetailInfo;
                  break;
                }
              }
            }

            // Each lap marker sits at the end of its lap, which is the next lap's start, so the
            // last lap is left to the finish marker. With 3 laps, the loop makes markers for laps
            // 1 and 2, and the finish covers lap 3. Laps whose StartTime is DateTime.MinValue get
            // no marker.
            for (int lap = 1; lap < lapsDetailInfo.Count; lap++)
            {
              LapDetailInfo lapDetailInfo = lapsDetailInfo[lap - 1];
              if (lapDetailInfo.StartTime != DateTime.MinValue)
              {
                LapDetailInfo nextLapDetailInfo = lapsDetailInfo[lap];
                IMarkerInfo markerInfo = LapMarkerInfo.Create(item, activity, lapDetailInfo, nextLapDetailInfo);
                if (markerInfo != null)
                {
                  markersInfo.Add(markerInfo);
                }
              }
            }

            // find start of last lap
            DateTime lastLapTime = item.Item.GPSRoute.StartTime;
            // The finish marker's lap starts where the second-to-last lap ended. With 3 laps, that
            // is lapsDetailInfo[1].EndTime. With 0 or 1 laps it stays at the route start.
            if (lapsDetailInfo.Count > 1)
            {
              lastLapTime = lapsDetailInfo[lapsDetailInfo.Count - 2].EndTime;
            }
            IMarkerInfo lastMarkerInfo = LapMarkerInfo.CreateFinish(item, activity, lastLapTime);
            if (lastMarkerInfo != null)
            {
              markersInfo.Add(lastMarkerInfo);
            }
          }
          else
          {
            // Do not include laps for course that does not have them
            markersInfo.Add(new StartMarkerInfo(item.Item, route[0]));
            markersInfo.Add(new RouteFinishMarkerInfo(item, route[route.Count - 1]));
          }
        }
      }

      // A selection that no longer matches any recalculated description, by Equals, is dropped so
      // the info box disappears.
      if (selectedMarker != null && !markersInfo.Contains(selectedMarker))
      {
        selectedMarker = null;
      }
    }

    /// <summary>
    /// A null markersInfo marks the cache stale. CalculateMarkerInfo rebuilds it on the next
    /// refresh.
    /// </summary>
    private void ClearCachedInfo()
    {
      markersInfo = null;
    }

    /// <summary>
    /// Set when a relevant setting changed while the control was hidden.
    /// OnRouteControlVisibleChanged consumes it.
    /// </summary>
    private bool routeSettingsChanged;

    /// <summary>
    /// Marker descriptions for all displayed items, including ones outside the current view. Null
    /// means it must be recalculated.
    /// </summary>
    private IList<IMarkerInfo> markersInfo;
    /// <summary>
    /// Marker descriptions currently on the map, mapped to their overlays. This is the state
    /// RefreshOverlays reconciles against.
    /// </summary>
    private IDictionary<IMarkerInfo, MapMarker> markerOverlays = new Dictionary<IMarkerInfo, MapMarker>();
    /// <summary>
    /// The description whose info box is open, or null.
    /// </summary>
    private IMarkerInfo selectedMarker;
    /// <summary>
    /// The single info box overlay, reused across selections and recreated after ClearOverlays.
    /// </summary>
    private MapInfoBox selectedOverlay;
    private RouteItemsDataChangeListener listener;

    /// <summary>
    /// Holds the icon and location shared by all markers. By default it offers no route item, no
    /// single selection (NaN) and no range, so clicking such a marker selects nothing.
    /// </summary>
    private abstract class MarkerInfoBase : IMarkerInfo
    {
      /// <summary>
      /// The default z-index for markers. Start and finish override it with 21 and 20, so the three
      /// marker kinds get distinct values.
      /// </summary>
      private static int DefaultZIndex = 15;

      private MapIcon icon;
      public MapIcon Icon
      {
        get
        {
          return icon;
        }
      }

      private IGPSPoint location;
      public IGPSPoint Location
      {
        get
        {
          return location;
        }
      }
      
      public virtual int ZIndex
      {
        get
        {
          return DefaultZIndex;
        }
      }

      public abstract string[] InfoLines
      {
        get;
      }

      public virtual IRouteControlItem RouteItem
      {
        get
        {
          return null;
        }
      }

      public virtual double SingleSelection
      {
        get
        {
          return double.NaN;
        }
      }

      public virtual IValueRange<double> SelectionRange
      {
        get
        {
          return null;
        }
      }

      protected MarkerInfoBase(MapIcon icon, IGPSPoint location)
      {
        this.icon = icon;
        this.location = location;
      }
    }

    /// <summary>
    /// The first GPS point of a route. Its identity is the route item's ReferenceId plus the point,
    /// so a recalculated start marker matches the one already on the map.
    /// </summary>
    private class StartMarkerInfo : MarkerInfoBase
    {
      private static int StartZIndex = 21;

      private IGPSRouteItem routeItem;
      private ITimeValueEntry<IGPSPoint> locationEntry;

      public StartMarkerInfo(IGPSRouteItem routeItem, ITimeValueEntry<IGPSPoint> locationEntry)
        : base(MapIconCache.Instance.GetRouteStartIcon(), (locationEntry.Value))
      {
        this.routeItem = routeItem;
        this.locationEntry = locationEntry;
      }

      public override int ZIndex
      {
        get
        {
          return StartZIndex;
        }
      }

      public override bool Equals(object obj)
      {
        if (!(obj is RouteGPSTrackMarkersLayer.StartMarkerInfo))
        {
          return false;
        }

        RouteGPSTrackMarkersLayer.StartMarkerInfo other = (RouteGPSTrackMarkersLayer.StartMarkerInfo)obj;

        return (routeItem.ReferenceId == other.routeItem.ReferenceId &&
          locationEntry.Value.Equals(other.locationEntry.Value));
      }

      public override int GetHashCode()
      {
        return routeItem.ReferenceId.GetHashCode() * 13 + locationEntry.Value.GetHashCode() * 31;
      }

      /// <summary>
      /// Shows the start label, followed by the start time when the route has a real start time.
      /// Activities use the activity's local time conversion, while other routes use the machine's
      /// local time.
      /// </summary>
      public override string[] InfoLines
      {
        get
        {
          string time = CommonResources.Text.LabelStart;
          if (routeItem.GPSRoute != null && routeItem.GPSRoute.StartTime != DateTime.MinValue)
          {
            DateTime startTime = routeItem.GPSRoute.StartTime.ToLocalTime();
            if (routeItem is IActivity)
            {
              startTime = Data.Activity.LocalTime((IActivity)routeItem, ((IActivity)routeItem).StartTime);
            }
            time += "  " + startTime.ToShortTimeString();
          }
          return new string[] { time };
        }
      }
    }

    /// <summary>
    /// Marks the last GPS point of a route item. Equality uses the same ReferenceId-plus-point rule
    /// as the start marker. It exposes the route control item so a click can select on that route.
    /// </summary>
    private class FinishMarkerInfo : MarkerInfoBase
    {
      private static int FinishZIndex = 20;

      private IRouteControlItem item;
      private IGPSRouteItem routeItem;
      private ITimeValueEntry<IGPSPoint> locationEntry;

      public FinishMarkerInfo(IRouteControlItem item, ITimeValueEntry<IGPSPoint> locationEntry)
        : base(MapIconCache.Instance.GetRouteFinishIcon(), (locationEntry.Value))
      {
        this.item = item;
        this.routeItem = item.Item;
        this.locationEntry = locationEntry;
      }

      public override int ZIndex
      {
        get
        {
          return FinishZIndex;
        }
      }

      public override bool Equals(object obj)
      {
        if (!(obj is RouteGPSTrackMarkersLayer.FinishMarkerInfo))
        {
          return false;
        }

        RouteGPSTrackMarkersLayer.FinishMarkerInfo other = (RouteGPSTrackMarkersLayer.FinishMarkerInfo)obj;

        return (routeItem.ReferenceId == other.routeItem.ReferenceId &&
          locationEntry.Value.Equals(other.locationEntry.Value));
      }

      public override int GetHashCode()
      {
        return routeItem.ReferenceId.GetHashCode() * 13 + locationEntry.Value.GetHashCode() * 31;
      }

      public override string[] InfoLines
      {
        get
        {
          return new string[0];
        }
      }

      public override IRouteControlItem RouteItem
      {
        get
        {
          return item;
        }
      }
    }

    /// <summary>
    /// Selects the single position at the route's total distance, i.e. its end point. If the item
    /// or route is missing, it falls back to NaN, which selects nothing.
    /// </summary>
    private class RouteFinishMarkerInfo : FinishMarkerInfo
    {
      public RouteFinishMarkerInfo(IRouteControlItem item, ITimeValueEntry<IGPSPoint> locationEntry)
        : base(item, locationEntry)
      {
      }

      public override double SingleSelection
      {
        get
        {
          if (RouteItem.Item != null && RouteItem.Item.GPSRoute != null)
          {
            return RouteItem.Item.GPSRoute.TotalDistanceMeters;
          }

          return base.SingleSelection;
        }
      }
    }

    private class LapMarkerInfo : MarkerInfoBase
    {
      /// <summary>
      /// Places a lap marker at the interpolated GPS point where the lap ends. That is the next
      /// lap's start when one is given, otherwise the route start plus total elapsed time. It
      /// returns null when no point can be interpolated at that time.
      /// </summary>
      public static IMarkerInfo Create(IRouteControlItem item, IActivity activity, LapDetailInfo lapDetailInfo, LapDetailInfo nextLapDetailInfo)
      {
        DateTime lapEndTime = lapDetailInfo.EndTime;
        if (nextLapDetailInfo != null)
        {
          lapEndTime = nextLapDetailInfo.StartTime;
        }
        else if (activity.GPSRoute.Count > 0)
        {
          lapEndTime = activity.GPSRoute.StartTime.AddSeconds(activity.GPSRoute.TotalElapsedSeconds);
        }

        ITimeValueEntry<IGPSPoint> entry = activity.GPSRoute.GetInterpolatedValue(lapEndTime);
        if (entry != null)
        {
          return new LapMarkerInfo(item, activity, lapDetailInfo, lapDetailInfo.StartTime, lapEndTime,
            MapIconCache.Instance.GetRouteLapIcon(lapDetailInfo.LapNumber), entry.Value);
        }

        return null;
      }

      /// <summary>
      /// Builds the activity's finish marker. It spans from the given lap start to the route's
      /// start plus total elapsed seconds, with the finish icon at the last GPS point. The lap
      /// detail is the whole-activity detail, so the info box shows whole-activity figures. It
      /// returns null for a missing or empty GPS route.
      /// </summary>
      public static IMarkerInfo CreateFinish(IRouteControlItem item, IActivity activity, DateTime lapStartTime)
      {
        if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
        {
          ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);

          DateTime lapEndTime = activity.GPSRoute.StartTime.AddSeconds(activity.GPSRoute.TotalElapsedSeconds);

          return new LapMarkerInfo(item, activity, activityInfo.AllActivityLapDetail, lapStartTime, lapEndTime,
            MapIconCache.Instance.GetRouteFinishIcon(), activity.GPSRoute[activity.GPSRoute.Count - 1].Value);
        }
        
        return null;
      }

      public override string[] InfoLines
      {
        get
        {
          string caption;
          string[] lines;
          string resultValue;
          // Only the lines are shown in the info box. The caption and result value are discarded.
          InfoLinesProvider.GetInfoForLap(activity, lapDetailInfo, out caption, out lines, out resultValue);
          return lines;
        }
      }

      public override IRouteControlItem RouteItem
      {
        get
        {
          return item;
        }
      }

      /// <summary>
      /// Converts the lap's time span into a distance range using the activity's actual distance
      /// track. For example, a lap from 10:00 to 15:00 with distances 2000 m and 3000 m at those
      /// times selects 2000–3000. It returns null if either time cannot be interpolated.
      /// </summary>
      public override IValueRange<double> SelectionRange
      {
        get
        {
          ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity); // Has been calculated earlier, will not be recalculated
          IDistanceDataTrack distanceTrack = activityInfo.ActualDistanceMetersTrack;

          ITimeValueEntry<float> lower = distanceTrack.GetInterpolatedValue(lapStartTime);
          ITimeValueEntry<float> upper = distanceTrack.GetInterpolatedValue(lapEndTime);
          if (lower != null && upper != null)
          {
            return new ValueRange<double>(lower.Value, upper.Value);
          }

          return null;
        }
      }

      /// <summary>
      /// Two lap markers are equal when they belong to the same activity and refer to the same lap
      /// detail object.
      /// </summary>
      public override bool Equals(object obj)
      {
        if (!(obj is RouteGPSTrackMarkersLayer.LapMarkerInfo))
        {
          return false;
        }

        RouteGPSTrackMarkersLayer.LapMarkerInfo other = (RouteGPSTrackMarkersLayer.LapMarkerInfo)obj;

        return (activity.ReferenceId == other.activity.ReferenceId &&
          lapDetailInfo == other.lapDetailInfo);
      }

      public override int GetHashCode()
      {
        return activity.ReferenceId.GetHashCode() * 13 + lapDetailInfo.GetHashCode();
      }

      protected LapMarkerInfo(IRouteControlItem item, IActivity activity, LapDetailInfo lapDetailInfo,
        DateTime lapStartTime, DateTime lapEndTime, MapIcon icon, IGPSPoint location)
        : base(icon, location)
      {
        this.item = item;
        this.activity = activity;
        this.lapDetailInfo = lapDetailInfo;
        this.lapStartTime = lapStartTime;
        this.lapEndTime = lapEndTime;
      }

      private IRouteControlItem item;
      private IActivity activity;
      private LapDetailInfo lapDetailInfo;
      private DateTime lapStartTime;
      private DateTime lapEndTime;
    }

    /// <summary>
    /// Marks where a non-moving period begins, at the GPS point interpolated at the pause's lower
    /// time. Creation returns null when no point exists there.
    /// </summary>
    private class PauseMarkerInfo : MarkerInfoBase
    {
      public static IMarkerInfo Create(IActivity activity, IValueRange<DateTime> pause)
      {
        ITimeValueEntry<IGPSPoint> entry = activity.GPSRoute.GetInterpolatedValue(pause.Lower);
        if (entry != null)
        {
          return new PauseMarkerInfo(activity, pause, entry.Value);
        }
        return null;
      }

      public override string[] InfoLines
      {
        get
        {
          // The single info line is the pause duration. For example, a pause from 12:00:00 to
          // 12:03:30 shows a 3 min 30 s span.
          return new string[] { Time.ToString(pause.Upper - pause.Lower) };
        }
      }

      private PauseMarkerInfo(IActivity activity, IValueRange<DateTime> pause, IGPSPoint location)
        : base(MapIconCache.Instance.GetRoutePauseIcon(), location)
      {
        this.activity = activity;
        this.pause = pause;
      }

      /// <summary>
      /// Equality covers the activity, both pause bounds and the marker's coordinates. GetHashCode
      /// mixes the same five values, keeping it consistent with Equals for dictionary lookups.
      /// </summary>
      public override bool Equals(object obj)
      {
        if (!(obj is RouteGPSTrackMarkersLayer.PauseMarkerInfo))
        {
          return false;
        }

        RouteGPSTrackMarkersLayer.PauseMarkerInfo other = (RouteGPSTrackMarkersLayer.PauseMarkerInfo)obj;

        return (activity.ReferenceId == other.activity.ReferenceId &&
          pause.Lower == other.pause.Lower && pause.Upper == other.pause.Upper &&
          Location.LatitudeDegrees == other.Location.LatitudeDegrees && Location.LongitudeDegrees == other.Location.LongitudeDegrees);
      }

      public override int GetHashCode()
      {
        int result = activity.ReferenceId.GetHashCode();
        result = result * 13 + pause.Lower.GetHashCode();
        result = result * 31 + pause.Upper.GetHashCode();
        result = result * 19 + Location.LatitudeDegrees.GetHashCode();
        result = result * 17 + Location.LongitudeDegrees.GetHashCode();
        return result;
      }

      private IActivity activity;
      private IValueRange<DateTime> pause;
    }

    /// <summary>
    /// The contract RefreshOverlays and the click handler rely on. SingleSelection returns NaN when
    /// no single position applies, and SelectionRange returns null when no range applies.
    /// </summary>
    private interface IMarkerInfo
    {
      IGPSPoint Location { get; }
      MapIcon Icon { get; }
      int ZIndex { get; }
      string[] InfoLines { get; }
      IRouteControlItem RouteItem { get; }
      double SingleSelection { get; }
      IValueRange<double> SelectionRange { get; }
    }
  }
}
