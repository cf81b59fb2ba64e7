/*
 * Provides the shared behaviour of route-map pointer modes: it follows the cursor over the map
 * control, hit-tests it against the displayed routes and places a highlight marker on or near the
 * route according to the current track style. MouseLocationInfo holds a snapshot of the cursor and
 * runs the route hit test only when a route-related value is first read after each Update. Route
 * draw data is built lazily and dropped whenever items or their routes change. Every overlay added
 * goes into a list, so the overlays can be removed when the mode stops being active, when the map
 * control is replaced or when the route control is disposed. Map control input handlers are
 * attached in the constructor and moved to the new control by ResetMapControl.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes
{
  /// <summary>
  /// Base class for pointer modes, handling the common functionality provided by the route control.
  /// </summary>
  internal class PointerModeBase
  {
    #region Types
    /// <summary>
    /// None hides the route marker, OnRouteExact places it at the hit location on the route line,
    /// and OnRouteClosestGpsPoint snaps it to the entry under the cursor, falling back to the exact
    /// hit location when there is no such entry.
    /// </summary>
    protected enum MouseTrackStyles { None, OnRouteExact, OnRouteClosestGpsPoint }

    /// <summary>
    /// Snapshot of the cursor relative to the map centre; the route hit test is run lazily and
    /// cached until the next Update.
    /// </summary>
    protected class MouseLocationInfo
    {
      private PointerModeBase pointerMode;
      private System.Drawing.Point mousePixelLocation;
      private IGPSPoint mouseGpsLocation;
      /// <summary>
      /// Cleared by Update and set by DoHitTest, so repeated property reads after one Update
      /// hit-test only once.
      /// </summary>
      private bool hitInfoValid;
      private IRouteControlItem hitItem;
      private double hitDistanceMeters;
      private IGPSPoint hitLocation;
      private ITimeValueEntry<IGPSPoint> overEntry;
      private double overDistanceMeters;
      private ITimeValueEntry<IGPSPoint> hitEntry;

      internal MouseLocationInfo(PointerModeBase pointerMode, IMapControl mapControl)
      {
        this.pointerMode = pointerMode;
        // Updating here makes the pixel and GPS locations valid before any event arrives.
        Update(mapControl);
      }

      public void Update(IMapControl mapControl)
      {
        // The live cursor position is read rather than event arguments, so key and enter/leave
        // handlers also get the current position.
        mousePixelLocation = mapControl.Control.PointToClient(System.Windows.Forms.Cursor.Position);
        // PixelToGPS takes offsets from the map centre; for a 400x300 control and client point
        // (250,100) the stored offset is (50,-50).
        mousePixelLocation.Offset(-mapControl.Control.Width / 2, -mapControl.Control.Height / 2);

        IGPSLocation loc = mapControl.MapProjection.PixelToGPS(mapControl.Center, mapControl.Zoom, mousePixelLocation);
        // A map position has no elevation, so NaN is used.
        mouseGpsLocation = new GPSPoint(loc.LatitudeDegrees, loc.LongitudeDegrees, float.NaN);

        // Invalidates the cached hit test so the next route property read recomputes it for the
        // new position.
        hitInfoValid = false;
      }

      public bool IsMouseInControlBounds(IMapControl mapControl)
      {
        // Check whether the mouse is inside the bounds of the map.
        System.Drawing.Rectangle rect = mapControl.Control.ClientRectangle;
        System.Drawing.Point pt = mousePixelLocation;
        // Undoes the centring offset so the point can be tested against the client rectangle;
        // (50,-50) in a 400x300 control becomes (250,100).
        pt.Offset(mapControl.Control.Width / 2, mapControl.Control.Height / 2);
        return rect.Contains(pt);
      }

      public System.Drawing.Point PixelLocation
      {
        get { return mousePixelLocation; }
      }

      public IGPSPoint GpsLocation
      {
        get { return mouseGpsLocation; }
      }

      public IRouteControlItem RouteItem
      {
        get
        {
          DoHitTest();
          return hitItem;
        }
      }

      public double RouteDistanceMeters
      {
        get
        {
          DoHitTest();
          return hitDistanceMeters;
        }
      }

      public IGPSPoint RouteLocation
      {
        get
        {
          DoHitTest();
          return hitLocation;
        }
      }

      public ITimeValueEntry<IGPSPoint> OverEntry
      {
        get
        {
          DoHitTest();
          return overEntry;
        }
      }

      public double OverDistanceMeters
      {
        get
        {
          DoHitTest();
          return overDistanceMeters;
        }
      }

      public ITimeValueEntry<IGPSPoint> HitEntry
      {
        get
        {
          DoHitTest();
          return hitEntry;
        }
      }

      /// <summary>
      /// Resets all hit fields first, so a miss leaves null items and entries, a distance of 0 and
      /// an over-distance of NaN.
      /// </summary>
      private void DoHitTest()
      {
        if (hitInfoValid)
          return;

        hitInfoValid = true;
        hitItem = null;
        hitDistanceMeters = 0;
        hitLocation = null;
        overEntry = null;
        overDistanceMeters = Double.NaN;
        hitEntry = null;

        foreach (KeyValuePair<IRouteControlItem, GPSLocationsDrawInfo.HitTestInfo> kvp in pointerMode.HitTest(mouseGpsLocation))
        {
          hitItem = kvp.Key;
          hitDistanceMeters = kvp.Value.HitDistanceMeters;
          hitLocation = kvp.Value.HitLocation;
          overEntry = kvp.Value.OverEntry;
          overDistanceMeters = kvp.Value.OverDistanceMeters;
          hitEntry = kvp.Value.HitEntry;
          // Only the first pair enumerated is used; if several routes are hit, the others are
          // ignored.
          break;
        }
      }
    }
    #endregion

    #region Public Events
    /// <summary>
    /// Raised by forwarding handlers attached to each new instance of the highlight marker.
    /// </summary>
    protected event MouseEventHandler MouseTrackMarkerMouseDown;
    protected event MouseEventHandler MouseTrackMarkerMouseUp;
    protected event MouseEventHandler MouseTrackMarkerClick;
    protected event MouseEventHandler MouseTrackMarkerDoubleClick;
    #endregion

    #region Public Methods

    public PointerModeBase(IRouteControlPointerModeProvider provider, IRouteControl control)
    {
      this.provider = provider;
      this.control = control;
      // mapControl must be set before MouseLocationInfo and MarkerSize are used, because both read
      // it.
      this.mapControl = control.MapControl;

      mouseLocationInfo = new MouseLocationInfo(this, mapControl);

      gpsMarkerIcon = MapIconCache.Instance.GetSelectedGPSPointIcon(MarkerSize);

      // Property changes on route items reach OnRouteItemsPropertyChanged, which invalidates the
      // cached draw data.
      listener = new RouteControl.RouteItemsDataChangeListener(control);
      listener.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnRouteItemsPropertyChanged);

      AddMapControlEventHandlers();

      control.MapControlChanged += new EventHandler(OnRouteControlMapControlChanged);
      control.PointerModeChanged += new EventHandler(OnRouteControlPointerModeChanged);
      control.ItemsChanged += new EventHandler(OnRouteControlItemsChanged);
      if (Application.Instance != null)
      {
        Application.Instance.SystemPreferences.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
      }

      // Undoes the subscriptions made above; removing a freshly created delegate works because
      // delegate equality compares the target and the method.
      control.Disposed += delegate
      {
        ClearOverlays();
        RemoveMapControlEventHandlers();
        control.MapControlChanged -= new EventHandler(OnRouteControlMapControlChanged);
        control.PointerModeChanged -= new EventHandler(OnRouteControlPointerModeChanged);
        control.ItemsChanged -= new EventHandler(OnRouteControlItemsChanged);
        Application.Instance.SystemPreferences.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
      };
    }

    public IRouteControlPointerModeProvider Provider
    {
      get { return provider; }
    }

    public virtual Control CreateToolbarControl()
    {
      return null;
    }

    /// <summary>
    /// Help text for the selected items.
    /// </summary>
    public string SelectionHelpText
    {
      get
      {
        // With no selection the help text is empty rather than coming from the info lines
        // provider.
        if (RouteControl.SelectedItems.Count == 0)
        {
          return "";
        }
        return Mapping.RouteControl.InfoLinesProvider.GetHelpTextForSelectedItems(RouteControl.SelectedItems);
      }
    }

    public void RefreshHelpText()
    {
      // Uses the virtual HelpText of the mode, not SelectionHelpText.
      MapControl.HelpText = HelpText;
    }
    #endregion

    #region Protected Properties
    protected IRouteControl RouteControl
    {
      get { return control; }
    }

    protected IMapControl MapControl
    {
      get { return mapControl; }
    }

    protected bool MapControlChanged
    {
      // True between the route control switching map controls and ResetMapControl catching up.
      get { return !Object.ReferenceEquals(mapControl, control.MapControl); }
    }

    protected bool IsModeActive
    {
      get { return Object.ReferenceEquals(control.PointerMode, this); }
    }

    /// <summary>
    /// Default pointer modes cannot provide help text.
    /// </summary>
    protected virtual string HelpText
    {
      get { return ""; }
    }

    protected bool DraggedMouse
    {
      get { return control.HasDraggedMouse; }
    }

    protected MouseLocationInfo MouseLocation
    {
      get { return mouseLocationInfo; }
    }

    protected MapIcon GpsMarkerIcon
    {
      get { return gpsMarkerIcon; }
    }

    protected MouseTrackStyles MouseTrackStyle
    {
      get { return mouseTrackStyle; }
      set
      {
        if (mouseTrackStyle != value)
        {
          mouseTrackStyle = value;
          // Re-reads the cursor so that the marker is placed at its current position under the new
          // style.
          mouseLocationInfo.Update(mapControl);
          UpdateMouseTrackMarker();
        }
      }
    }

    protected bool TrackMousePointer
    {
      get { return trackMousePointer; }
      set
      {
        if (trackMousePointer != value)
        {
          trackMousePointer = value;
          UpdateMouseTrackMarker();
        }
      }
    }

    protected bool IsMouseDown
    {
      get { return mouseDown; }
    }

    protected bool IsShiftKeyDown
    {
      get { return (Control.ModifierKeys & Keys.Shift) != 0; }
    }

    protected IGPSBounds MapControlBounds
    {
      get
      {
        // Add a fudge of 10 pixels so that at the edges points slightly close to the GPS location are still provided
        int w = mapControl.Control.ClientRectangle.Width;
        int h = mapControl.Control.ClientRectangle.Height;
        // Converts the top-left and bottom-right pixel offsets, each 10 pixels past the client
        // area; for 400x300 these are (-210,-160) and (210,160).
        IGPSLocation ne = mapControl.MapProjection.PixelToGPS(mapControl.Center, mapControl.Zoom, new System.Drawing.Point(-w/2 - 10, -h/2 - 10));
        IGPSLocation sw = mapControl.MapProjection.PixelToGPS(mapControl.Center, mapControl.Zoom, new System.Drawing.Point(w/2 + 10, h/2 + 10));
        return new GPSBounds(ne, sw);
      }
    }

    protected int MarkerSize
    {
      get
      {
        if (mapControl != null)
        {
          // Recomputes only when projection, centre or zoom differ from the values cached below;
          // with no map control the last size (initially 6) is returned.
          if (mapControl.MapProjection != markerProjection ||
            (mapControl.Center != markerCenter) ||
            (mapControl.Zoom != markerZoom))
          {
            markerProjection = mapControl.MapProjection;
            markerCenter = mapControl.Center;
            markerZoom = mapControl.Zoom;

            markerSize = MapUtils.GetMarkerSize(markerProjection, markerCenter, markerZoom);
          }
        }
        return markerSize;
      }
    }
    #endregion

    #region Protected Methods

    /// <summary>
    /// Remove the current overlays from all map controls.
    /// Any further overlays should be created lazily.
    /// </summary>
    protected virtual void ClearOverlays()
    {
      RemoveAllOverlays();
      // The marker was removed from the map by RemoveAllOverlays; nulling it makes
      // UpdateMouseTrackMarker create a new one when next needed.
      routeHighlightMarker = null;
    }

    /// <summary>
    /// Ensure the mapControl field is up to date with the map control.
    /// </summary>
    protected virtual void ResetMapControl()
    {
      // Handlers must come off the old control before the field is reassigned, or the old control
      // would keep calling this mode.
      RemoveMapControlEventHandlers();
      mapControl = control.MapControl;
      AddMapControlEventHandlers();
      mouseLocationInfo.Update(mapControl);
    }

    /// <summary>
    /// Key events refresh the marker because holding Shift hides it in UpdateMouseTrackMarker.
    /// </summary>
    protected virtual void OnMapControlKeyDown(object sender, KeyEventArgs e)
    {
      if (!IsModeActive)
      {
        return;
      }
      mouseLocationInfo.Update(mapControl);
      UpdateMouseTrackMarker();
    }

    protected virtual void OnMapControlKeyUp(object sender, KeyEventArgs e)
    {
      if (!IsModeActive)
      {
        return;
      }
      mouseLocationInfo.Update(mapControl);
      UpdateMouseTrackMarker();
    }

    protected virtual void OnMapControlMouseEnter(object sender, EventArgs e)
    {
      if (!IsModeActive)
      {
        return;
      }
      mouseLocationInfo.Update(mapControl);
      UpdateMouseTrackMarker();
    }

    protected virtual void OnMapControlMouseLeave(object sender, EventArgs e)
    {
      if (!IsModeActive)
      {
        return;
      }
      mouseLocationInfo.Update(mapControl);
      UpdateMouseTrackMarker();
    }

    protected virtual void OnMapControlMouseDown(object sender, MouseEventArgs e)
    {
      if (!IsModeActive)
      {
        return;
      }
      // Mouse down and up only record state and position; the marker is not moved.
      mouseDown = true;
      mouseLocationInfo.Update(mapControl);
    }

    protected virtual void OnMapControlMouseUp(object sender, MouseEventArgs e)
    {
      // An up event without a matching down in this mode is ignored.
      if (!IsModeActive || !mouseDown)
      {
        return;
      }
      mouseDown = false;
      mouseLocationInfo.Update(mapControl);
    }

    protected virtual void OnMapControlMouseMove(object sender, MouseEventArgs e)
    {
      if (!IsModeActive)
      {
        return;
      }
      mouseLocationInfo.Update(mapControl);
      UpdateMouseTrackMarker();
    }

    protected virtual void OnRouteControlMapControlChanged(object sender, EventArgs e)
    {
      // Overlays are cleared while mapControl still refers to the old control, so they are removed
      // from the control they were added to.
      if (mapControl != null)
      {
        ClearOverlays();
      }
      ResetMapControl();
      if (IsModeActive && mapControl != null)
      {
        mapControl.HelpText = HelpText;
      }
    }

    protected virtual void OnRouteControlPointerModeChanged(object sender, EventArgs e)
    {
      // A mode that is no longer active takes its overlays off the map.
      if (!IsModeActive)
      {
        ClearOverlays();
      }
      if (IsModeActive)
      {
        RefreshHelpText();
      }
    }

    protected virtual void OnRouteControlItemsChanged(object sender, EventArgs e)
    {
      ClearOverlays();
      // Dropping the draw data makes the next hit test rebuild it from the current items.
      ClearRouteItemDrawInfo();
    }

    protected virtual void OnRouteGPSTrackChanged(object sender, EventArgs e)
    {
      ClearOverlays();
      ClearRouteItemDrawInfo();
    }

    protected virtual void OnRouteMarkerSettingsChanged()
    {
      // The icon is fetched again with the current marker size, and the marker is rebuilt with it.
      gpsMarkerIcon = MapIconCache.Instance.GetSelectedGPSPointIcon(MarkerSize);
      MapMarker oldRouteHighlightMarker = routeHighlightMarker;
      // UpdateMapMarkerIcon replaces the marker object, which carries none of the forwarding
      // handlers, so they are attached again below.
      UpdateMapMarkerIcon(ref routeHighlightMarker, gpsMarkerIcon);

      // We have to add the event handlers for the new marker only if the marker was recreated
      if (routeHighlightMarker != oldRouteHighlightMarker)
      {
        AddRouteHighlightMarkerEvents();
      }
    }

    protected virtual void OnRouteItemsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Changes to the route or the category invalidate overlays and draw data; other property
      // names are ignored.
      if (e.PropertyName == "GPSRoute" || e.PropertyName == "GPSRoute"
        || e.PropertyName == "Category")
      {
        OnRouteGPSTrackChanged(sender, e);
      }
    }

    protected void AddOverlay(IMapOverlay overlay)
    {
      if (overlay != null && mapControl != null)
      {
        mapControl.AddOverlay(overlay);
      }
      // The overlay is recorded even without a map control, so the list reflects every overlay
      // handed out.
      overlays.Add(overlay);
    }

    protected void RemoveOverlay(ref MapMarker overlay)
    {
      // The ref overloads also null the caller's field, so the marker or shape is recreated lazily
      // next time.
      RemoveOverlay(overlay);
      overlay = null;
    }

    protected void RemoveOverlay(ref MapPolyline overlay)
    {
      RemoveOverlay(overlay);
      overlay = null;
    }

    protected void RemoveOverlay(ref MapPolygon overlay)
    {
      RemoveOverlay(overlay);
      overlay = null;
    }

    protected void RemoveOverlay(ref MapInfoBox overlay)
    {
      RemoveOverlay(overlay);
      overlay = null;
    }

    protected void UpdateMapMarkerIcon(ref MapMarker mapMarker, MapIcon icon)
    {
      // Only a visible marker keeps its location; a hidden one yields null, so
      // UpdateMapMarkerDetails leaves the field null and no marker is recreated.
      IGPSPoint location = (mapMarker != null) && mapMarker.Visible ? mapMarker.Location : null;
      RemoveOverlay(ref mapMarker);
      UpdateMapMarkerDetails(ref mapMarker, icon, location);
    }

    protected void UpdateMapMarkerDetails(ref MapMarker mapMarker, MapIcon icon, IGPSPoint location)
    {
      UpdateMapMarkerDetails(ref mapMarker, icon, location, DefaultMapMarkerZIndex);
    }

    /// <summary>
    /// A null location hides an existing marker instead of removing it; otherwise an existing
    /// marker is shown and moved, or a new one is created at zIndex and registered through
    /// AddOverlay.
    /// </summary>
    protected void UpdateMapMarkerDetails(ref MapMarker mapMarker, MapIcon icon, IGPSPoint location, int zIndex)
    {
      if (location == null)
      {
        if (mapMarker != null)
        {
          mapMarker.Visible = false;
        }
      }
      else
      {
        if (mapMarker != null)
        {
          mapMarker.Visible = true;
          mapMarker.Location = location;
        }
        else
        {
          mapMarker = new MapMarker(location, icon, true, zIndex);
          AddOverlay(mapMarker);
        }
      }
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Returns only the items whose draw info reports a hit within maxDistance; DoHitTest consumes
    /// the first of them.
    /// </summary>
    private IDictionary<IRouteControlItem, GPSLocationsDrawInfo.HitTestInfo> HitTest(IGPSLocation location)
    {
      CalculateRouteItemDrawInfo();

      IDictionary<IRouteControlItem, GPSLocationsDrawInfo.HitTestInfo> result = new Dictionary<IRouteControlItem, GPSLocationsDrawInfo.HitTestInfo>();
      // Use a bit larger distance between the mouse the route point for larger route widths.
      int maxDistance = Math.Max(6, 2 * Application.Instance.SystemPreferences.RouteSettings.RouteWidth);
      foreach (KeyValuePair<IRouteControlItem, CachedGPSLocationsDrawInfo> kvp in routeDrawInfo)
      {
        // Draw info is taken for the current projection, centre and zoom, so hits follow panning
        // and zooming.
        GPSLocationsDrawInfo.HitTestInfo hitTestInfo = kvp.Value.GetDrawInfo(mapControl.MapProjection, mapControl.Center, mapControl.Zoom).HitTest(location, maxDistance);
        if (hitTestInfo != null)
        {
          result.Add(kvp.Key, hitTestInfo);
        }
      }
      return result;
    }

    private void RemoveAllOverlays()
    {
      // Control is not null, remove the overlays
      if (mapControl != null)
      {
        foreach (IMapOverlay overlay in overlays)
        {
          mapControl.RemoveOverlay(overlay);
        }
      }
      // The list is cleared even when there is no map control.
      overlays.Clear();
    }

    private void RemoveOverlay(IMapOverlay overlay)
    {
      if (overlay != null && mapControl != null)
      {
        mapControl.RemoveOverlay(overlay);
      }
      overlays.Remove(overlay);
    }

    /// <summary>
    /// Must stay paired with RemoveMapControlEventHandlers on the same mapControl instance;
    /// ResetMapControl enforces that order.
    /// </summary>
    private void AddMapControlEventHandlers()
    {
      mapControl.KeyDown += new KeyEventHandler(OnMapControlKeyDown);
      mapControl.KeyUp += new KeyEventHandler(OnMapControlKeyUp);
      mapControl.MouseEnter += new EventHandler(OnMapControlMouseEnter);
      mapControl.MouseLeave += new EventHandler(OnMapControlMouseLeave);
      mapControl.MouseDown += new MouseEventHandler(OnMapControlMouseDown);
      mapControl.MouseUp += new MouseEventHandler(OnMapControlMouseUp);
      mapControl.MouseMove += new MouseEventHandler(OnMapControlMouseMove);
    }

    private void RemoveMapControlEventHandlers()
    {
      mapControl.KeyDown -= new KeyEventHandler(OnMapControlKeyDown);
      mapControl.KeyUp -= new KeyEventHandler(OnMapControlKeyUp);
      mapControl.MouseEnter -= new EventHandler(OnMapControlMouseEnter);
      mapControl.MouseLeave -= new EventHandler(OnMapControlMouseLeave);
      mapControl.MouseDown -= new MouseEventHandler(OnMapControlMouseDown);
      mapControl.MouseUp -= new MouseEventHandler(OnMapControlMouseUp);
      mapControl.MouseMove -= new MouseEventHandler(OnMapControlMouseMove);
    }

    private void ClearRouteItemDrawInfo()
    {
      routeDrawInfo = null;
    }

    /// <summary>
    /// A null routeDrawInfo means stale; it is rebuilt from the items whose DisplayRoute is set.
    /// </summary>
    private void CalculateRouteItemDrawInfo()
    {
      if (routeDrawInfo != null)
      {
        // Everything has been calulated
        return;
      }

      routeDrawInfo = new Dictionary<IRouteControlItem, CachedGPSLocationsDrawInfo>();
      foreach (IRouteControlItem item in control.Items)
      {
        if (item.DisplayRoute)
        {
          routeDrawInfo.Add(item, new CachedGPSLocationsDrawInfo(RouteLocations(item.Item.GPSRoute)));
        }
      }
    }


    /// <summary>
    /// A null route yields an empty list, so hidden or empty items simply never hit.
    /// </summary>
    private IList<ITimeValueEntry<IGPSPoint>> RouteLocations(IGPSRoute route)
    {
      IList<ITimeValueEntry<IGPSPoint>> locations = new List<ITimeValueEntry<IGPSPoint>>();
      if (route != null)
      {
        foreach (ITimeValueEntry<IGPSPoint> entry in route)
        {
          locations.Add(entry);
        }
      }
      return locations;
    }

    /// <summary>
    /// A null property name is treated as a change to any setting, so the marker is rebuilt.
    /// </summary>
    void SystemPreferences_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Assume the sender is the correct app - no effort to be thorough here
      if (e.PropertyName == null)
      {
        // Probably the route settings have been changed via some weird construct
        OnRouteMarkerSettingsChanged();
      }
      else if (e.PropertyName == "RouteSettings.MarkerColor" || e.PropertyName == "RouteSettings.MarkerSize" || e.PropertyName == "RouteSettings.MarkerShape")
      {
        OnRouteMarkerSettingsChanged();
      }
    }

    /// <summary>
    /// When Shift is down, markerLocation stays null; with style None the marker is then removed,
    /// and with any other style it is hidden but kept.
    /// </summary>
    private void UpdateMouseTrackMarker()
    {
      MapMarker oldpMarker = routeHighlightMarker;

      IGPSPoint markerLocation = null;
      if (!IsShiftKeyDown)
      {
        // With style None and trackMousePointer set, the marker is removed here and then recreated
        // at the cursor by the fallback below.
        switch (mouseTrackStyle)
        {
          case MouseTrackStyles.None:
            RemoveOverlay(ref routeHighlightMarker);
            break;
          case MouseTrackStyles.OnRouteExact:
            markerLocation = MouseLocation.RouteLocation;
            break;
          case MouseTrackStyles.OnRouteClosestGpsPoint:
            if (MouseLocation.OverEntry != null)
            {
              // The marker snaps to the GPS point of the entry the cursor is over.
              markerLocation = MouseLocation.OverEntry.Value; // Use that point
            }
            else
            {
              markerLocation = MouseLocation.RouteLocation;
            }
            break;
        }

        // If no mouse tracking is specified (or based on the current key combination), see if we are asked to track the mouse location anyway
        if (markerLocation == null && trackMousePointer)
        {
          markerLocation = MouseLocation.GpsLocation;
        }
      }

      if (markerLocation == null && mouseTrackStyle == MouseTrackStyles.None)
      {
        RemoveOverlay(ref routeHighlightMarker);
      }
      else
      {
        UpdateMapMarkerDetails(ref routeHighlightMarker, gpsMarkerIcon, markerLocation);
      }

      // We have to add the event handlers for the new marker only if the marker was recreated
      if (routeHighlightMarker != oldpMarker)
      {
        AddRouteHighlightMarkerEvents();
      }
    }

    /// <summary>
    /// Forwards the marker's mouse events to the MouseTrackMarker events, checking for subscribers
    /// at the time each event fires.
    /// </summary>
    private void AddRouteHighlightMarkerEvents()
    {
      if (routeHighlightMarker == null)
      {
        return;
      }
      routeHighlightMarker.MouseDown += delegate(object sender, MouseEventArgs e)
      {
        if (MouseTrackMarkerMouseDown != null) MouseTrackMarkerMouseDown(sender, e);
      };
      routeHighlightMarker.MouseUp += delegate(object sender, MouseEventArgs e)
      {
        if (MouseTrackMarkerMouseUp != null) MouseTrackMarkerMouseUp(sender, e);
      };
      routeHighlightMarker.Click += delegate(object sender, MouseEventArgs e)
      {
        if (MouseTrackMarkerClick != null) MouseTrackMarkerClick(sender, e);
      };
      routeHighlightMarker.DoubleClick += delegate(object sender, MouseEventArgs e)
      {
        if (MouseTrackMarkerDoubleClick != null) MouseTrackMarkerDoubleClick(sender, e);
      };
    }
    #endregion

    #region Private Fields
    private IRouteControlPointerModeProvider provider;
    private IRouteControl control;
    private IMapControl mapControl;

    /// <summary>
    /// Every overlay added through AddOverlay, kept so that RemoveAllOverlays can take them off the
    /// map.
    /// </summary>
    private IList<IMapOverlay> overlays = new List<IMapOverlay>();
    private bool mouseDown;
    private MouseLocationInfo mouseLocationInfo;
    private MapIcon gpsMarkerIcon;
    private MouseTrackStyles mouseTrackStyle = MouseTrackStyles.None;
    private bool trackMousePointer;
    private MapMarker routeHighlightMarker;
    /// <summary>
    /// Z-order given to markers created through the shorter UpdateMapMarkerDetails overload.
    /// </summary>
    private static int DefaultMapMarkerZIndex = 11;
    /// <summary>
    /// Null until the first hit test and again after items or routes change.
    /// </summary>
    private IDictionary<IRouteControlItem, CachedGPSLocationsDrawInfo> routeDrawInfo;
    private RouteControl.RouteItemsDataChangeListener listener;

    /// <summary>
    /// These are here to ensure the marker size is only
    /// recalculated on demand (when needed).
    /// </summary>
    private IMapProjection markerProjection;
    private IGPSLocation markerCenter;
    /// <summary>
    /// -100 does not match a real zoom, so the first read of MarkerSize recomputes the size.
    /// </summary>
    private double markerZoom = -100.0;
    /// <summary>
    /// Size returned before any computation, or while there is no map control.
    /// </summary>
    private int markerSize = 6;
    #endregion
  }
}
