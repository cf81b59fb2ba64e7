using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes.EditCommands;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Plugin.Routes.Preferences;
using DravoVanSoftware.SportTracks.Services.Google;
using DravoVanSoftware.SportTracks.Data.Preferences;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes {
   /// <summary>
   /// Pointer mode that edits the routes shown in a route control; the mode-specific behaviour
   /// lives in the nested delegate classes and this class dispatches to whichever one is current.
   /// </summary>
   internal class EditPointerMode
      : PointerModeBase, IRouteControlPointerMode {
      /// <summary>
      /// Fixed identifier for this pointer mode.
      /// </summary>
      public static Guid ID = new Guid("81601733-2a38-4e39-9b38-c05686121ae2");

      /// <summary>
      /// Starts in SelectMode with the mouse-track marker snapping to the closest GPS point on a
      /// route, so the marker sits on an existing entry whenever the cursor is near one.
      /// </summary>
      public EditPointerMode(IRouteControlPointerModeProvider provider, IRouteControl control)
         : base(provider, control) {
         MouseTrackStyle = MouseTrackStyles.OnRouteClosestGpsPoint;
         // Assigned to the field rather than through CurrentMode, so no EndMode, toolbar refresh
         // or help refresh runs while the object is still being built.
         currentMode = new SelectMode(this);

         // Presses and releases on the mouse-track marker go through the same overrides as presses
         // on the map, so clicking the snapped marker acts like clicking the route at that point.
         MouseTrackMarkerMouseDown += OnMapControlMouseDown;
         MouseTrackMarkerMouseUp += OnMapControlMouseUp;
         MouseTrackMarkerDoubleClick += OnMouseTrackMarkerDoubleClick;
         // selecting starts out true, so the mouse pointer is not tracked until a move or insert
         // mode begins.
         RefreshTrackMouseStyle();
      }

      /// <summary>
      /// The one delegate that receives forwarded events; after construction it is replaced only
      /// through the CurrentMode setter so the outgoing mode can remove its overlays.
      /// </summary>
      private IPointerModeDelegate currentMode = null;
      /// <summary>
      /// selecting, addingPoints and selectingRange are always written together through SetFlags;
      /// they drive TrackMousePointer and the IsSelectingRange / IsExtendingRoute properties.
      /// </summary>
      private bool selecting = true;
      private bool selectingRange = false;
      private bool addingPoints = false;
      /// <summary>
      /// True once a point has been added in the current extend session; the toolbar reads it
      /// through HasAddedRoutePoint, which also requires addingPoints.
      /// </summary>
      private bool hasAddedRoutePoint = false;
      /// <summary>
      /// Becomes true once the mouse has moved more than 2 pixels from where extending started; a
      /// double-click ends extending only when this is set.
      /// </summary>
      private bool movedSinceAddingStarted = false;
      /// <summary>
      /// Tick count at which extending last ended; a marker double-click within the system
      /// double-click time after this is ignored, so the double-click that finished extending does
      /// not start something new.
      /// </summary>
      private long endAddingPointsTime = 0;

      private EditPointerModeToolbar toolbar;

      /// <summary>
      /// Builds a new toolbar bound to this mode on each call and keeps the latest one in the
      /// toolbar field.
      /// </summary>
      public override Control CreateToolbarControl() {
         toolbar = new EditPointerModeToolbar(RouteControl, this);
         return toolbar;
      }

   #region IRouteControlPointerMode Members
      /// <summary>
      /// Lets the current mode add entries to the selected-index map; only the two extend modes
      /// fill it in, and the other modes leave it untouched.
      /// </summary>
      public void SetSelectedIndexes(IDictionary<IRouteControlItem, IList<IValueRange<int>>> selectedIndexes) {
         currentMode.SetSelectedIndexes(selectedIndexes);
      }
   #endregion
      #region IPointerModeDelegate Members
      /// <summary>
      /// Contract for the per-state handlers. The outer class forwards each event to exactly one
      /// implementation, and EndMode is called on the outgoing one when it is replaced.
      /// </summary>
      interface IPointerModeDelegate {
         string HelpText { get; }
         void SetSelectedIndexes(IDictionary<IRouteControlItem, IList<IValueRange<int>>> selectedIndexes);
         void OnMapControlKeyDown(Object sender, KeyEventArgs e);
         void OnMapControlKeyUp(Object sender, KeyEventArgs e);
         void OnMapControlMouseEnter(Object sender, EventArgs e);
         void OnMapControlMouseLeave(Object sender, EventArgs e);
         void OnMapControlMouseDown(Object sender, MouseEventArgs e);
         void OnMapControlMouseUp(Object sender, MouseEventArgs e);
         void OnMapControlMouseMove(Object sender, MouseEventArgs e);
         void OnRouteControlMapControlChanged(Object sender, EventArgs e);
         void OnRouteControlPointerModeChanged(Object sender, EventArgs e);
         void OnRouteControlItemsChanged(Object sender, EventArgs e);
         void OnRouteMarkerSettingsChanged();
         void ClearOverlays();
         void EndMode();
      }
      #endregion

      #region BaseMode class
      /// <summary>
      /// Default state behaviour: most input handlers only recompute whether the map may be panned.
      /// The protected members pass straight through to the owning EditPointerMode so the nested
      /// modes share its mouse, overlay and map state.
      /// </summary>
      private class BaseMode : IPointerModeDelegate {
         public BaseMode(EditPointerMode pointerMode) {
            this.pointerMode = pointerMode;
         }

         public virtual void SetSelectedIndexes(IDictionary<IRouteControlItem, IList<IValueRange<int>>> selectedIndexes) {
            //Just implemented in sections where we are editing the map and should be ignored to avoid infinite loop
         }

         /// <summary>
         /// Empty by default; the outer HelpText shows whatever the current mode returns here.
         /// </summary>
         public virtual string HelpText {
            get {
               return "";
            }
         }

         /// <summary>
         /// Shift changes the panning rule, so key presses and releases recompute it.
         /// </summary>
         public virtual void OnMapControlKeyDown(Object sender, KeyEventArgs e) {
            RefreshCanMouseDrag();
         }

         public virtual void OnMapControlKeyUp(Object sender, KeyEventArgs e) {
            RefreshCanMouseDrag();
         }

         public virtual void OnMapControlMouseEnter(Object sender, EventArgs e) {
            RefreshCanMouseDrag();
         }

         public virtual void OnMapControlMouseLeave(Object sender, EventArgs e) {
            RefreshCanMouseDrag();
         }
         public virtual void OnMapControlMouseDown(Object sender, MouseEventArgs e) {
         }
         public virtual void OnMapControlMouseUp(Object sender, MouseEventArgs e) {
         }
         public virtual void OnMapControlMouseMove(Object sender, MouseEventArgs e) {
            RefreshCanMouseDrag();
         }

         public virtual void OnRouteControlMapControlChanged(Object sender, EventArgs e) {
            RefreshCanMouseDrag();
         }
         public virtual void OnRouteControlPointerModeChanged(Object sender, EventArgs e) {
            RefreshCanMouseDrag();
         }
         public virtual void OnRouteControlItemsChanged(Object sender, EventArgs e) {

         }
         public virtual void OnRouteMarkerSettingsChanged() {
         }
         public virtual void ClearOverlays() {
         }
         public virtual void EndMode() {
         }

         protected void FireRefreshToolbar() {
            pointerMode.FireRefreshToolbar();
         }

         /// <summary>
         /// False by default; modes that drag points or a range start return true, which stops the
         /// map from panning in RefreshCanMouseDrag so the drag edits instead.
         /// </summary>
         protected virtual bool IsMovingPoints {
            get {
               return false;
            }
         }

         protected EditPointerMode PointerMode {
            get {
               return pointerMode;
            }
         }

         protected IRouteControl RouteControl {
            get { return pointerMode.RouteControl; }
         }
         protected IMapControl MapControl {
            get { return pointerMode.MapControl; }
         }
         protected bool DraggedMouse {
            get { return pointerMode.DraggedMouse; }
         }
         protected MouseLocationInfo MouseLocation {
            get { return pointerMode.MouseLocation; }
         }
         protected MapIcon GpsMarkerIcon {
            get { return pointerMode.GpsMarkerIcon; }
         }
         protected PointerModeBase.MouseTrackStyles MouseTrackStyle {
            get { return pointerMode.MouseTrackStyle; }
            set { pointerMode.MouseTrackStyle = value; }
         }
         protected bool IsMouseDown {
            get { return pointerMode.IsMouseDown; }
         }
         protected bool IsShiftKeyDown {
            get { return pointerMode.IsShiftKeyDown; }
         }

         protected void AddOverlay(IMapOverlay overlay) {
            pointerMode.AddOverlay(overlay);
         }
         protected void RemoveOverlay(ref MapMarker overlay) {
            pointerMode.RemoveOverlay(ref overlay);
         }
         protected void RemoveOverlay(ref MapPolyline overlay) {
            pointerMode.RemoveOverlay(ref overlay);
         }
         protected void RemoveOverlay(ref MapPolygon overlay) {
            pointerMode.RemoveOverlay(ref overlay);
         }
         protected void RemoveOverlay(ref MapInfoBox overlay) {
            pointerMode.RemoveOverlay(ref overlay);
         }

         /// <summary>
         /// Passes the owner's marker icon update through, keeping the same marker reference when
         /// it can.
         /// </summary>
         protected void UpdateMapMarkerIcon(ref MapMarker mapMarker, MapIcon icon) {
            pointerMode.UpdateMapMarkerIcon(ref mapMarker, icon);
         }
         /// <summary>
         /// Every marker placed through this helper uses the edit z-index, so edit markers share
         /// one stacking level.
         /// </summary>
         protected void UpdateMapMarkerDetails(ref MapMarker mapMarker, MapIcon icon, IGPSPoint location) {
            pointerMode.UpdateMapMarkerDetails(ref mapMarker, icon, location, DefaultEditGPSMarkerZIndex);
         }

         /// <summary>
         /// The map may pan when Shift is held, or when nothing is being moved and the cursor is
         /// not over a route. For example, with the cursor over a route and no Shift this is false,
         /// so a press-and-drag goes to the edit modes; holding Shift over the same spot gives
         /// panning back. MouseLocation must be non-null here.
         /// </summary>
         protected void RefreshCanMouseDrag() {
            MapControl.CanMouseDrag = IsShiftKeyDown || ((!IsMovingPoints) && (MouseLocation.RouteItem == null));
         }

         private EditPointerMode pointerMode;
         /// <summary>
         /// Z-order used for markers placed by the edit modes.
         /// </summary>
         private static int DefaultEditGPSMarkerZIndex = 30;
      }
      #endregion

      #region SelectMode class
      /// <summary>
      /// Default state. A press on a route chooses one of three edits: move the selected section
      /// under the cursor, move the single entry under the cursor, or insert a new point on the
      /// line. A release without a drag clears the selection.
      /// </summary>
      private class SelectMode : BaseMode {
         public SelectMode(EditPointerMode pointerMode)
            : base(pointerMode) {
         }

         /// <summary>
         /// Uses the same order of tests as OnMapControlMouseDown, so the text always describes
         /// what a press at the current position would start: add-route first, then nothing under
         /// the cursor, then inside a selection, then over an entry, otherwise insert.
         /// </summary>
         public override string HelpText {
            get {
               if (PointerMode.IsAddRouteMode)
                  return Properties.Resources.Visuals_MapControl_HelpText_AddRouteStart;

               if ((MouseLocation == null) || (MouseLocation.RouteItem == null) || (MouseLocation.HitEntry == null)) {
                  return PointerMode.SelectionHelpText;
               }

               IGPSRoute route = MouseLocation.RouteItem.Item.GPSRoute;

               // Cumulative distance per entry is recomputed on every read;
               // GetSelectionEntryIndexRange needs it to turn selected distances into entry
               // indexes.
               IList<double> routeDistanceTrack = GPSUtils.DistanceMetersTrack(route);
               IValueRange<int> selectedEditRange = GetSelectionEntryIndexRange(routeDistanceTrack);

               if (selectedEditRange != null) {
                  return Properties.Resources.Visuals_MapControl_HelpText_StartSectionMove;
               }

               if (MouseLocation.OverEntry != null) {
                  // The first and last entries get their own text; these are also the entries on
                  // which a marker double-click opens the extend dialog.
                  if ((route.Count > 0) && ((route[0] == MouseLocation.OverEntry) || (route[route.Count - 1] == MouseLocation.OverEntry))) {
                     return Properties.Resources.Visuals_MapControl_HelpText_MoveStartEnd;
                  }

                  return Properties.Resources.Visuals_MapControl_HelpText_StartPointMove;
               }

               return Properties.Resources.Visuals_MapControl_HelpText_InsertPoint;
            }
         }

         /// <summary>
         /// Needs both a route item and a hit entry under the cursor. Each branch calls a Start*
         /// method that replaces currentMode, so the following moves and the release go to the new
         /// move or insert mode.
         /// </summary>
         public override void OnMapControlMouseDown(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseDown(sender, e);

            if ((MouseLocation.RouteItem != null) && (MouseLocation.HitEntry != null)) {
               IGPSRoute route = MouseLocation.RouteItem.Item.GPSRoute;
               IList<double> routeDistanceTrack = GPSUtils.DistanceMetersTrack(route);
               IValueRange<int> selectedEditRange = GetSelectionEntryIndexRange(routeDistanceTrack);

               if (selectedEditRange != null) {
                  // The press point becomes the origin of the drag vector, and the entry range is
                  // the block that will be moved together.
                  PointerMode.StartMoveExistingSelection(MouseLocation.RouteItem, routeDistanceTrack, MouseLocation.PixelLocation, selectedEditRange);
               } else if (MouseLocation.OverEntry != null) {
                  // The entry's own distance is passed, so MovePointsMode resolves the entries at
                  // exactly that distance instead of the nearby line position.
                  PointerMode.StartMoveExistinGpsPoint(MouseLocation.RouteItem, routeDistanceTrack, MouseLocation.PixelLocation, MouseLocation.OverDistanceMeters);
               } else {
                  // The line distance under the cursor picks the segment to split, and HitEntry is
                  // the entry inserted; its elapsed seconds later set the new point's time.
                  PointerMode.StartInsertNewGpsPoint(MouseLocation.RouteItem, routeDistanceTrack, MouseLocation.PixelLocation, MouseLocation.RouteDistanceMeters, MouseLocation.HitEntry);
               }
            }
         }

         public override void OnMapControlMouseUp(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseUp(sender, e);

            if (!DraggedMouse)
               RouteControl.SelectedItems = null; //don't clear if trying to drag an edited route, etc

            // The release may have changed the selection, so the text is recomputed.
            PointerMode.RefreshHelpText();
         }

         /// <summary>
         /// Maps the current selection to an entry range: gets the selected distance ranges, looks
         /// only at selections for the hovered route item, and returns the entries inside the first
         /// range of that selection that contains the cursor distance, or null when none does. For
         /// example, with a selected range of 100 to 300 m and the cursor at 250 m, the result is
         /// the indexes of the entries whose distances fall between 100 and 300. The break leaves
         /// only the inner loop, so a later selection for the same item that also contains the
         /// distance replaces the result.
         /// </summary>
         private IValueRange<int> GetSelectionEntryIndexRange(IList<double> distanceTrack) {
            IValueRange<int> selectedEditRange = null;

            IDictionary<IRouteControlSelection, IList<IValueRange<double>>> selectedDistances
                    = DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl.RouteSelectionSegment.GetSelectionDistances(RouteControl.SelectedItems, false);
            foreach (KeyValuePair<IRouteControlSelection, IList<IValueRange<double>>> kvp in selectedDistances) {
               if (kvp.Key.Item == MouseLocation.RouteItem) {
                  foreach (IValueRange<double> range in kvp.Value) {
                     if ((MouseLocation.RouteDistanceMeters >= range.Lower) &&
                          (MouseLocation.RouteDistanceMeters <= range.Upper)) {
                        selectedEditRange = GPSUtils.EntryIndexesInsideDistanceRange(distanceTrack, range);
                        break;
                     }
                  }
               }
            }

            return selectedEditRange;
         }

         /// <summary>
         /// The hovered target changes as the mouse moves, so the help text is refreshed on every
         /// move.
         /// </summary>
         public override void OnMapControlMouseMove(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseMove(sender, e);
            PointerMode.RefreshHelpText();
         }
      }
      #endregion

      #region SelectRangeMode class
      /// <summary>
      /// Range-selection state. A press on a route records the start distance, dragging draws a
      /// preview of the range along the route, and the release writes the range into
      /// RouteControl.SelectedItems and resets for the next press.
      /// </summary>
      private class SelectRangeMode : BaseMode {
         public SelectRangeMode(EditPointerMode pointerMode)
            : base(pointerMode) {
         }

         public override string HelpText {
            get {
               // Once a range of non-zero length is being dragged, the text describes that range;
               // otherwise the generic instruction is shown.
               if (selectStartItem != null && selectingRange != null && selectingRange.Lower != selectingRange.Upper) {
                  return DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl.InfoLinesProvider.GetHelpTextForSelectedRange(selectStartItem, selectingRange);
               }
               return Properties.Resources.Visuals_MapControl_HelpText_SelectRange;
            }
         }

         /// <summary>
         /// True while a start point exists, so the map does not pan during a range drag.
         /// </summary>
         protected override bool IsMovingPoints {
            get {
               return (selectStartItem != null);
            }
         }

         public override void OnMapControlMouseDown(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseDown(sender, e);
            // With Shift held the press is left to map panning and no selection starts.
            if (IsShiftKeyDown)
               return;

            StartRouteSelection();
         }

         /// <summary>
         /// Ends the selection and then always resets: the start marker, the preview line and the
         /// start fields are cleared, so the next press starts a new range.
         /// </summary>
         public override void OnMapControlMouseUp(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseUp(sender, e);
            if (IsShiftKeyDown)
               return;

            FinishRouteSelection();

            // A null start here means the press was not on a route, so a plain click off the route
            // clears the selection.
            if ((selectStartItem == null) && !DraggedMouse)
               RouteControl.SelectedItems = null; //don't clear if trying to drag an edited route, etc

            UpdateRouteStartSelectionMarker(null);
            RemoveOverlay(ref selectRouteLine);
            selectStartItem = null;
            selectStartLocation = null;
         }

         public override void OnMapControlMouseMove(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseMove(sender, e);

            // Screen coordinates, the same kind stored in selectStartMousePoint, so the 5-pixel
            // drag test compares like with like.
            Point mousePoint = Control.MousePosition;
            RefreshCanMouseDrag();

            // The preview is rebuilt from scratch on each move, and selectingRange is reset so the
            // help text falls back unless a range is computed below.
            RemoveOverlay(ref selectRouteLine);
            selectingRange = null;
            // The left button is read from the live button state rather than from the event; if it
            // is no longer held, the start is dropped.
            if ((selectStartItem != null) && ((Control.MouseButtons & MouseButtons.Left) != MouseButtons.None)) {
               // The preview appears only after the mouse has moved more than 5 pixels from the
               // press and is still over the same route.
               if ((MouseLocation.RouteItem == selectStartItem) && StartedDragSelection(mousePoint)) {
                  // When the cursor is over an entry, that entry's distance is used so the range
                  // ends exactly on a point.
                  double hitEntryDistanceMeters = (MouseLocation.OverEntry != null) ? MouseLocation.OverDistanceMeters : MouseLocation.RouteDistanceMeters;
                  // Zero-length ranges are not allowed here, so the preview is always at least
                  // minimumSelectionMeters long.
                  double endDistance = GetEndDistance(selectStartDistanceMeters, hitEntryDistanceMeters, false);

                  selectingRange = new ValueRange<double>(selectStartDistanceMeters, endDistance);
                  IValueRangeSeries<double> distanceMetersRanges = new ValueRangeSeries<double>();
                  distanceMetersRanges.Add(selectingRange);

                  // The route is split by the one-range selection; when more than one segment
                  // comes back, the second is drawn one pixel wider than the route in the
                  // selected-route colour.
                  IList<IGPSRoute>  selectedRoutes = DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl.RouteSelectionSegment.GetRouteSegments(
                     new RouteControlSelection(selectStartItem, distanceMetersRanges));

                  if (selectedRoutes.Count > 1) {
                     selectRouteLine = new MapPolyline(GPSUtils.ToList(selectedRoutes[1]),
                        Application.Instance.SystemPreferences.RouteSettings.RouteWidth + 1, Application.Instance.SystemPreferences.RouteSettings.RouteSelectedColor);
                     AddOverlay(selectRouteLine);
                  }
               }
            } else {
               selectStartItem = null;
               selectStartLocation = null;
            }

            PointerMode.RefreshHelpText();
         }

         public override void OnRouteControlMapControlChanged(Object sender, EventArgs e) {
            base.OnRouteControlMapControlChanged(sender, e);
            RefreshCanMouseDrag();
         }
         public override void OnRouteControlPointerModeChanged(Object sender, EventArgs e) {
            base.OnRouteControlPointerModeChanged(sender, e);
            RefreshCanMouseDrag();
         }
         /// <summary>
         /// Keeps the start marker's icon in step with the marker settings.
         /// </summary>
         public override void OnRouteMarkerSettingsChanged() {
            base.OnRouteMarkerSettingsChanged();
            UpdateMapMarkerIcon(ref routeStartSelectionMarker, GpsMarkerIcon);
         }
         /// <summary>
         /// Called after the owner's ClearOverlays; only the references are dropped so later
         /// RemoveOverlay calls do not act on overlays that are already gone.
         /// </summary>
         public override void ClearOverlays() {
            base.ClearOverlays();
            routeStartSelectionMarker = null;
            selectRouteLine = null;
         }

         /// <summary>
         /// Does nothing when the press is not on a route. Otherwise it records the screen press
         /// point, the route item and the start distance (the entry's distance when over an entry),
         /// shows the start marker and clears the current selection so only the new range is shown.
         /// </summary>
         private void StartRouteSelection() {
            if (MouseLocation.RouteItem != null) {
               selectStartMousePoint = Control.MousePosition;
               startedDragSelection = false;
               selectStartItem = MouseLocation.RouteItem;
               selectStartDistanceMeters = (MouseLocation.OverEntry != null) ? MouseLocation.OverDistanceMeters : MouseLocation.RouteDistanceMeters;
               selectStartLocation = MouseLocation.RouteLocation;
               UpdateRouteStartSelectionMarker(MouseLocation.RouteLocation);
               RouteControl.SelectedItems = null;
            }
         }
         /// <summary>
         /// A release off the starting route keeps the end equal to the start, which gives a point
         /// selection at the start distance. On the same route a zero-length result is allowed, so
         /// a click without a drag also gives a point selection.
         /// </summary>
         private void FinishRouteSelection() {
            if (selectStartItem != null) {
               double endDistance = selectStartDistanceMeters;
               if (MouseLocation.RouteItem == selectStartItem) {
                  double hitEntryDistanceMeters = (MouseLocation.OverEntry != null) ? MouseLocation.OverDistanceMeters : MouseLocation.RouteDistanceMeters;
                  endDistance = GetEndDistance(selectStartDistanceMeters, hitEntryDistanceMeters, true);
               }

               SetRouteSelectionSegment(selectStartItem, selectStartDistanceMeters, endDistance);
            }
         }
         /// <summary>
         /// Forces a minimum length unless a zero-length segment is allowed. With a minimum of 5
         /// and a start of 100: a hit at 102 gives 105, a hit at 97 gives 95, a hit at 100 gives
         /// 100 when zero length is allowed and 105 when not, and a hit at 120 is returned
         /// unchanged.
         /// </summary>
         private double GetEndDistance(double startDistance, double hitDistanceMeters, bool allowZeroDistanceSegment) {
            double selectionDistance = hitDistanceMeters - startDistance;
            if (Math.Abs(selectionDistance) < minimumSelectionMeters) {
               if (selectionDistance < 0) {
                  return startDistance - minimumSelectionMeters;
               } else if ((selectionDistance > 0) || !allowZeroDistanceSegment) {
                  return startDistance + minimumSelectionMeters;
               }
            }

            return hitDistanceMeters;
         }
         /// <summary>
         /// Equal distances give a point selection; otherwise a single range is stored as given, so
         /// a backward drag gives Lower greater than Upper.
         /// </summary>
         private void SetRouteSelectionSegment(IRouteControlItem item, double startDistanceMeters, double endDistanceMeters) {
            if (startDistanceMeters == endDistanceMeters) {
               RouteControl.SelectedItems = new IRouteControlSelection[] { new RouteControlSelection(item, startDistanceMeters) };
            } else {
               IValueRangeSeries<double> distanceMetersRanges = new ValueRangeSeries<double>();
               distanceMetersRanges.Add(new ValueRange<double>(startDistanceMeters, endDistanceMeters));
               RouteControl.SelectedItems = new IRouteControlSelection[] { new RouteControlSelection(item, distanceMetersRanges) };
            }
         }
         /// <summary>
         /// Sticky: once the mouse has moved more than 5 pixels on either axis from the press, this
         /// stays true until StartRouteSelection resets it.
         /// </summary>
         private bool StartedDragSelection(Point mousePosition) {
            startedDragSelection = startedDragSelection
                           || (Math.Abs(selectStartMousePoint.X - mousePosition.X) > 5)
                           || (Math.Abs(selectStartMousePoint.Y - mousePosition.Y) > 5);

            return startedDragSelection;
         }
         /// <summary>
         /// When the helper creates a new marker instance, its MouseUp is hooked, so releasing the
         /// button over the marker still finishes the selection.
         /// </summary>
         private void UpdateRouteStartSelectionMarker(IGPSPoint point) {
            MapMarker originalMarker = routeStartSelectionMarker;
            UpdateMapMarkerDetails(ref routeStartSelectionMarker, GpsMarkerIcon, point);

            if (routeStartSelectionMarker != null && routeStartSelectionMarker != originalMarker) {
               routeStartSelectionMarker.MouseUp += OnMapControlMouseUp;
            }
         }
         /// <summary>
         /// Smallest range length, in meters, that GetEndDistance produces for a non-zero drag.
         /// </summary>
         private static int minimumSelectionMeters = 5;
         private MapMarker routeStartSelectionMarker = null;
         private MapPolyline selectRouteLine = null;
         private Point selectStartMousePoint = Point.Empty;

         private bool startedDragSelection = false;
         /// <summary>
         /// Set only while a range drag is in progress; IsMovingPoints and the reset logic both
         /// depend on it being null otherwise.
         /// </summary>
         private IRouteControlItem selectStartItem = null;
         private double selectStartDistanceMeters;
         private IGPSPoint selectStartLocation = null;
         /// <summary>
         /// The range currently previewed, or null; HelpText reads it to describe the range.
         /// </summary>
         private ValueRange<double> selectingRange = null;
      }
      #endregion

      #region MovePointsBaseMode class
      /// <summary>
      /// Common drag logic for moving route points. A subclass records the original entries, the
      /// overlay points and the press position; each move offsets every original by the pixel
      /// vector from the press, and the release asks the subclass to save, then clears the state
      /// and returns to SelectMode.
      /// </summary>
      private abstract class MovePointsBaseMode : BaseMode {
         protected MovePointsBaseMode(EditPointerMode pointerMode)
            : base(pointerMode) {
         }

         /// <summary>
         /// Order matters: SaveEditChanges must read the edit state before ClearEditSelection wipes
         /// it, UpdateEditRouteLine then removes the preview because the item is now null, and
         /// StartSelect replaces this mode.
         /// </summary>
         public override void OnMapControlMouseUp(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseUp(sender, e);
            SaveEditChanges();
            ClearEditSelection();
            UpdateEditRouteLine();

            PointerMode.StartSelect();
         }

         /// <summary>
         /// Each move recomputes positions from the originals rather than adding to the last
         /// positions, so errors do not build up.
         /// </summary>
         public override void OnMapControlMouseMove(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseMove(sender, e);
            MoveEditSelection(MouseLocation.PixelLocation);
            UpdateEditRouteLine();
         }

         public override void ClearOverlays() {
            base.ClearOverlays();
            editRouteLine = null;
         }

         /// <summary>
         /// Removes the preview line when the owner switches to another mode.
         /// </summary>
         public override void EndMode() {
            RemoveOverlay(ref editRouteLine);
         }

         protected bool MovedEditSelection {
            get { return movedEditSelection; }
         }

         protected override bool IsMovingPoints {
            get {
               return true;
            }
         }

         /// <summary>
         /// Key 0 among the originals means the route's first entry is being moved; the insert mode
         /// stores its point under key -1, so this is never true there.
         /// </summary>
         protected virtual bool IsMovingFirstPoint {
            get {
               return ((editRouteItem != null) && (editRouteItem.Item != null)
                  && (editRouteItem.Item.GPSRoute.Count > 0)
                  && editOriginalPoints.ContainsKey(0));
            }
         }

         /// <summary>
         /// Same test for the route's last entry.
         /// </summary>
         protected virtual bool IsMovingLastPoint {
            get {
               return ((editRouteItem != null) && (editRouteItem.Item != null)
                  && (editRouteItem.Item.GPSRoute.Count > 0)
                  && editOriginalPoints.ContainsKey(editRouteItem.Item.GPSRoute.Count - 1));
            }
         }

         protected IRouteControlItem EditRouteItem {
            get {
               return editRouteItem;
            }
         }

         protected IDictionary<int, IGPSPoint> EditPoints {
            get {
               return editPoints;
            }
         }

         /// <summary>
         /// The press position becomes the origin for the drag vector in MoveEditSelection.
         /// </summary>
         protected void SetEditFrom(IRouteControlItem item, Point mouseLocation) {
            editRouteItem = item;
            editStartLocation = mouseLocation;
         }

         /// <summary>
         /// Keeps both the original entries and their current positions keyed by entry index; Add
         /// throws on a duplicate key, so this runs once after ClearEditSelection.
         /// </summary>
         protected void SetOriginalRoutePoints(IDictionary<int, ITimeValueEntry<IGPSPoint>> points) {
            foreach (KeyValuePair<int, ITimeValueEntry<IGPSPoint>> kvp in points) {
               editOriginalPoints.Add(kvp.Key, kvp.Value);
               editPoints.Add(kvp.Key, kvp.Value.Value);
            }
         }

         /// <summary>
         /// The overlay list is used for the preview line and is rebuilt on each move.
         /// </summary>
         protected void SetOverlayPoints(IList<IGPSPoint> points) {
            editRouteOverlayPoints = points;
         }

         /// <summary>
         /// Resets every piece of drag state; subclasses extend it to clear their own fields.
         /// </summary>
         protected virtual void ClearEditSelection() {
            movedEditSelection = false;
            editStartLocation = Point.Empty;
            editRouteItem = null;
            editOriginalPoints.Clear();
            editPoints.Clear();
            editRouteOverlayPoints.Clear();
         }

         /// <summary>
         /// Draws the preview only while an item is being edited and at least two points exist, at
         /// alpha 200 and two pixels wider than a route.
         /// </summary>
         protected void UpdateEditRouteLine() {
            RemoveOverlay(ref editRouteLine);

            if ((editRouteItem != null) && (editRouteOverlayPoints.Count > 0) && (editRouteOverlayPoints.Count > 1)) {
               editRouteLine = new MapPolyline(editRouteOverlayPoints,
                  Application.Instance.SystemPreferences.RouteSettings.RouteWidth + 2, Color.FromArgb(200, Application.Instance.SystemPreferences.RouteSettings.RouteSelectedColor));
               AddOverlay(editRouteLine);
            }
         }

         /// <summary>
         /// Ignores moves within 2 pixels of the press until the first larger move; after that
         /// every move shifts the points. For example, a press at (100,100) then a move to
         /// (101,102) is ignored, while (104,100) gives the vector (4,0) and each original is
         /// projected 4 pixels to the right at the current zoom.
         /// </summary>
         private void MoveEditSelection(Point mouseLocation) {
            if (editRouteItem == null)
               return;

            Point mouseVector = new Point(mouseLocation.X - editStartLocation.X, mouseLocation.Y - editStartLocation.Y);
            if (!movedEditSelection && (Math.Abs(mouseVector.X) <= 2) && (Math.Abs(mouseVector.Y) <= 2))
               return;

            movedEditSelection = true;
            IDictionary<int, IGPSPoint> newgpsPoints = new SortedDictionary<int, IGPSPoint>();
            // The first and last overlay points are captured before clearing; they are the unmoved
            // neighbours, or the moved end entry itself when it lies at the route edge, in which
            // case it is replaced by its new position below.
            IGPSPoint firstOrig = editRouteOverlayPoints[0];
            IGPSPoint lastOrig = editRouteOverlayPoints[editRouteOverlayPoints.Count - 1];
            editRouteOverlayPoints.Clear();

            if (!IsMovingFirstPoint)
               editRouteOverlayPoints.Add(firstOrig);

            foreach (KeyValuePair<int, ITimeValueEntry<IGPSPoint>> kvp in editOriginalPoints) {
               IGPSPoint orig = kvp.Value.Value;
               IGPSLocation newLocation = MapControl.MapProjection.PixelToGPS(orig, MapControl.Zoom, mouseVector);
               // The projection only changes latitude and longitude, so the original elevation is
               // kept.
               IGPSPoint newPoint = new GPSPoint(newLocation.LatitudeDegrees, newLocation.LongitudeDegrees, orig.ElevationMeters);

               newgpsPoints.Add(kvp.Key, newPoint);
               editRouteOverlayPoints.Add(newPoint);
            }

            if (!IsMovingLastPoint)
               editRouteOverlayPoints.Add(lastOrig);

            // Replaces the stored positions with the new set keyed by entry index; SaveEditChanges
            // reads this.
            editPoints = newgpsPoints;
         }

         /// <summary>
         /// Describes a route segment joining the moved block to an unmoved neighbour: its
         /// cumulative start and end distances before the move, and its new length after the move,
         /// which stays NaN until SaveEditChanges computes it and stays NaN at a route end.
         /// </summary>
         protected class EditEndSegment {
            public double StartDistance;
            public double EndDistance;
            public double NewSegmentDistance = double.NaN;
            public EditEndSegment(double startDistance, double endDistance) {
               this.StartDistance = startDistance;
               this.EndDistance = endDistance;
            }
         }

         /// <summary>
         /// Subclasses turn the final positions into an undoable command.
         /// </summary>
         protected abstract void SaveEditChanges();

         private Point editStartLocation = Point.Empty;
         private IDictionary<int, IGPSPoint> editPoints = new SortedDictionary<int, IGPSPoint>();
         private IList<IGPSPoint> editRouteOverlayPoints = new List<IGPSPoint>();
         private MapPolyline editRouteLine = null;
         private bool movedEditSelection = false;

         /// <summary>
         /// Sorted by entry index, so moved entries are visited in route order when building the
         /// overlay.
         /// </summary>
         private IDictionary<int, ITimeValueEntry<IGPSPoint>> editOriginalPoints = new SortedDictionary<int, ITimeValueEntry<IGPSPoint>>();
         private IRouteControlItem editRouteItem = null;
      }
      #endregion

      #region MovePointsMode class
      /// <summary>
      /// Moves either the entries of an existing selection or a single entry, then saves with one
      /// MovePointsCommand that also carries a selection remapped to the new segment lengths.
      /// </summary>
      private class MovePointsMode : MovePointsBaseMode {
         /// <summary>
         /// Section move: the selection under the cursor is kept so SaveEditChanges can shift its
         /// ranges.
         /// </summary>
         public MovePointsMode(EditPointerMode pointerMode, IRouteControlItem item, IList<double> distanceTrack, Point mouseLocation, IValueRange<int> entryIndexRange)
            : this(true, pointerMode, item, distanceTrack, mouseLocation, entryIndexRange) {
         }

         /// <summary>
         /// Single-entry move: the distance is turned into the range [d, d], which resolves to the
         /// entries at exactly that distance.
         /// </summary>
         public MovePointsMode(EditPointerMode pointerMode, IRouteControlItem item, IList<double> distanceTrack, Point mouseLocation, double distanceMeters)
            : this(false, pointerMode, item, distanceTrack, mouseLocation, GPSUtils.EntryIndexesInsideDistanceRange(distanceTrack,
                    new ValueRange<double>(distanceMeters, distanceMeters))) {
         }

         /// <summary>
         /// Chooses the message by whether a selected section or a single entry is being moved.
         /// </summary>
         public override string HelpText {
            get {
               if (editExistingSelection) {
                  return Properties.Resources.Visuals_MapControl_HelpText_MoveSection;
               }
               return Properties.Resources.Visuals_MapControl_HelpText_StartPointMove;
            }
         }

         protected override void ClearEditSelection() {
            base.ClearEditSelection();
            editSelectDistance = double.NaN;
            editEndSegments.Clear();
         }

         /// <summary>
         /// Computes the new lengths of the segments next to the moved block; a single moved entry
         /// becomes a point selection at its new distance, while a section move shifts every
         /// selected range of the edited route through MoveSelectionRange. If the points really
         /// moved, one MovePointsCommand applies the move and the new selection together so undo
         /// restores both; if only the selection changed, it is applied directly.
         /// </summary>
         protected override void SaveEditChanges() {
            IRouteControlItem originalSelectionItem = EditRouteItem;
            IDictionary<int, IGPSPoint> editPoints = EditPoints;

            // A release after an empty setup, such as an entry range that resolved to nothing,
            // saves nothing.
            if ((originalSelectionItem == null) || (editPoints.Count <= 0)) {
               return;
            }

            IGPSRoute originalRoute = originalSelectionItem.Item.GPSRoute;
            // The lowest and highest moved entry indexes decide which neighbouring segments exist.
            int minEntryIndex = int.MaxValue;
            int maxEntryIndex = int.MinValue;
            foreach (KeyValuePair<int, IGPSPoint> kvp in editPoints) {
               if (kvp.Key < minEntryIndex)
                  minEntryIndex = kvp.Key;
               if (kvp.Key > maxEntryIndex)
                  maxEntryIndex = kvp.Key;
            }

            // editEndSegments[0] is the segment before the block and [1] the one after, in the
            // order SetEditSelectionMove adds them; a missing neighbour leaves NewSegmentDistance
            // as NaN, so MoveSelectionRange skips that segment.
            if (minEntryIndex > 0) {
               editEndSegments[0].NewSegmentDistance = editPoints[minEntryIndex].DistanceMetersToPoint(originalRoute[minEntryIndex - 1].Value);
            }
            if (maxEntryIndex < (originalRoute.Count - 1)) {
               editEndSegments[1].NewSegmentDistance = editPoints[maxEntryIndex].DistanceMetersToPoint(originalRoute[maxEntryIndex + 1].Value);
            }

            // For a single moved entry the selection becomes a point at the previous entry's
            // distance plus the new segment length; for example 400 + 30 gives 430. Moving the
            // first entry leaves it at the segment start, 0.
            if (minEntryIndex == maxEntryIndex) {
               editSelectDistance = editEndSegments[0].StartDistance;
               if (!double.IsNaN(editEndSegments[0].NewSegmentDistance)) {
                  editSelectDistance += editEndSegments[0].NewSegmentDistance;
               }
            }

            bool changedRange;
            IRouteControlSelection selectionRange;
            IList<IValueRange<double>> distanceMetersRanges;
            double start;
            double end;

            bool changedSelection = false;
            {
               IList<IRouteControlSelection> newSelectedItems = new List<IRouteControlSelection>();

               if (!double.IsNaN(editSelectDistance)) {
                  newSelectedItems.Add(new RouteControlSelection(originalSelectionItem, editSelectDistance));
                  changedSelection = true;
               } else {
                  foreach (IRouteControlSelection selectedItem in RouteControl.SelectedItems) {
                     changedRange = false;
                     selectionRange = selectedItem;
                     // Only ranges belonging to the edited route, matched by ReferenceId, are
                     // shifted; other selections are copied as they are, and time ranges are
                     // carried over unchanged.
                     if ((selectedItem.Item.Item.ReferenceId == originalSelectionItem.Item.ReferenceId)
                        && (selectedItem.DistanceMetersRanges != null)) {

                        distanceMetersRanges = new List<IValueRange<double>>();
                        foreach (IValueRange<double> distanceRange in selectedItem.DistanceMetersRanges) {
                           start = distanceRange.Lower;
                           end = distanceRange.Upper;

                           changedRange |= MoveSelectionRange(ref start);
                           changedRange |= MoveSelectionRange(ref end);
                           distanceMetersRanges.Add(new ValueRange<double>(start, end));
                        }

                        if (changedRange) {
                           selectionRange = new RouteControlSelection(selectedItem.Item, selectedItem.TimeRanges, distanceMetersRanges);
                        }
                     }
                     newSelectedItems.Add(selectionRange);
                     // A new selection object is built only when a range moved, so reference
                     // inequality shows that something changed.
                     changedSelection |= (selectionRange != selectedItem);
                  }
               }

               // Keeps the existing list object when nothing changed.
               if (!changedSelection) {
                  newSelectedItems = RouteControl.SelectedItems;
               }

               // MovedEditSelection is false when the mouse never passed the 2-pixel threshold, so
               // a plain click adds no command to the history.
               if (MovedEditSelection) {
                  PointerMode.DoCommand(new MovePointsCommand(RouteControl, originalSelectionItem, editPoints, newSelectedItems));
               } else if (changedSelection) {
                  RouteControl.SelectedItems = newSelectedItems;
               }
            }
         }

         /// <summary>
         /// Sets up the edit and draws the preview at once. A single-entry move clears the
         /// selection, while a section move keeps it so the ranges can be shifted on save.
         /// </summary>
         private MovePointsMode(bool existing, EditPointerMode pointerMode, IRouteControlItem item, IList<double> distanceTrack, Point mouseLocation, IValueRange<int> entryIndexRange)
            : base(pointerMode) {
            this.editExistingSelection = existing;
            SetEditSelectionMove(item, distanceTrack, mouseLocation, entryIndexRange);
            UpdateEditRouteLine();

            if ((EditRouteItem != null) && !editExistingSelection) {
               RouteControl.SelectedItems = null;
            }
         }
         /// <summary>
         /// Collects entries Lower..Upper as the moving block, builds the preview from the previous
         /// neighbour, the block and the next neighbour, and records the two end segments. For
         /// example, on a 10-entry route with range 3..5 the preview covers entries 2..6 and the
         /// segments span distances d2..d3 and d5..d6; a range covering the whole route gets
         /// zero-length segments at 0 and at the route's total distance.
         /// </summary>
         private void SetEditSelectionMove(IRouteControlItem item, IList<double> distanceTrack, Point mouseLocation, IValueRange<int> entryIndexRange) {
            ClearEditSelection();

            IGPSRoute gpsRoute = item.Item.GPSRoute;
            SetEditFrom(item, mouseLocation);

            IDictionary<int, ITimeValueEntry<IGPSPoint>> originalPoints = new Dictionary<int, ITimeValueEntry<IGPSPoint>>();
            IList<IGPSPoint> selectedPoints = new List<IGPSPoint>();
            for (int i = entryIndexRange.Lower; i <= entryIndexRange.Upper; i++) {
               originalPoints.Add(i, gpsRoute[i]);
               selectedPoints.Add(gpsRoute[i].Value);
            }
            SetOriginalRoutePoints(originalPoints);

            if (entryIndexRange.Lower > 0) {
               selectedPoints.Insert(0, gpsRoute[entryIndexRange.Lower - 1].Value);
               editEndSegments.Add(new EditEndSegment(distanceTrack[entryIndexRange.Lower - 1], distanceTrack[entryIndexRange.Lower]));
            } else {
               editEndSegments.Add(new EditEndSegment(0, 0));
            }
            if (entryIndexRange.Upper < gpsRoute.Count - 1) {
               selectedPoints.Add(gpsRoute[entryIndexRange.Upper + 1].Value);
               editEndSegments.Add(new EditEndSegment(distanceTrack[entryIndexRange.Upper], distanceTrack[entryIndexRange.Upper + 1]));
            } else {
               double endDistance = distanceTrack[distanceTrack.Count - 1];
               editEndSegments.Add(new EditEndSegment(endDistance, endDistance));
            }
            SetOverlayPoints(selectedPoints);
         }

         /// <summary>
         /// Shifts a distance by how much each end segment grew or shrank. A distance inside a
         /// segment moves in proportion; one past it moves by the full change; one at or before the
         /// segment start is untouched. For example, a segment from 100 to 150 (length 50) that
         /// becomes 80 long maps 120 to 120 + 0.4 × 80 − 20 = 132, and maps 200 to 200 + 80 − 50 =
         /// 230. Both segments are applied in turn, and the return value says whether the distance
         /// changed.
         /// </summary>
         private bool MoveSelectionRange(ref double rangeDistance) {
            double original = rangeDistance;
            foreach (EditEndSegment endSegment in editEndSegments) {
               if ((endSegment.StartDistance != -1) && !double.IsNaN(endSegment.NewSegmentDistance)
                        && original > endSegment.StartDistance) {

                  double endSegmentDistance = endSegment.EndDistance - endSegment.StartDistance;
                  if (original < endSegment.EndDistance && endSegmentDistance > 0) {
                     double movedDistance = original - endSegment.StartDistance;
                     double percent = movedDistance / endSegmentDistance;
                     rangeDistance += percent * endSegment.NewSegmentDistance - movedDistance;
                  } else {
                     rangeDistance += endSegment.NewSegmentDistance - endSegmentDistance;
                  }
               }
            }

            return (rangeDistance != original);
         }

         private IList<EditEndSegment> editEndSegments = new List<EditEndSegment>();
         private double editSelectDistance = double.NaN;
         private bool editExistingSelection = false;
      }
      #endregion

      #region MoveInsertPointMode class
      /// <summary>
      /// Dragging from a spot on the line between two entries inserts a new point there; the new
      /// point is stored under key -1 in the edit dictionaries.
      /// </summary>
      private class MoveInsertPointMode : MovePointsBaseMode {
         /// <summary>
         /// When setup finds no valid segment to split, EditRouteItem stays null, so no preview is
         /// drawn, the selection is kept and the release saves nothing.
         /// </summary>
         public MoveInsertPointMode(EditPointerMode pointerMode, IRouteControlItem item, IList<double> distanceTrack, Point mouseLocation, double distanceMeters, ITimeValueEntry<IGPSPoint> insertEntry)
            : base(pointerMode) {
            SetEditSelectionInsert(item, distanceTrack, mouseLocation, distanceMeters, insertEntry);
            UpdateEditRouteLine();

            if (EditRouteItem != null) {
               RouteControl.SelectedItems = null;
            }
         }

         public override string HelpText {
            get {
               return Properties.Resources.Visuals_MapControl_HelpText_StartPointMove;
            }
         }

         protected override void ClearEditSelection() {
            base.ClearEditSelection();
            editInsertEntry = null;
            editEndSegments.Clear();
         }

         /// <summary>
         /// Runs whenever setup succeeded, even if the drag never passed the 2-pixel threshold,
         /// because the -1 entry is already in the positions; a plain click then inserts at the
         /// original hit spot. The new point goes after the preceding entry, at the preceding
         /// entry's distance plus the straight-line distance to the dragged point, timed at the
         /// route start plus the hit entry's elapsed seconds.
         /// </summary>
         protected override void SaveEditChanges() {
            IRouteControlItem originalSelectionItem = EditRouteItem;
            IDictionary<int, IGPSPoint> editPoints = EditPoints;

            if ((originalSelectionItem == null) || (editPoints.Count <= 0)) {
               return;
            }

            IGPSRoute originalRoute = originalSelectionItem.Item.GPSRoute;

            if (editInsertEntry != null) {
               editEndSegments[0].NewSegmentDistance = editPoints[-1].DistanceMetersToPoint(originalRoute[editInsertIndexBefore].Value);
               editEndSegments[1].NewSegmentDistance = editPoints[-1].DistanceMetersToPoint(originalRoute[editInsertIndexBefore + 1].Value);

               double newDistance = editEndSegments[0].StartDistance + editEndSegments[0].NewSegmentDistance;

               PointerMode.DoCommand(new InsertPointCommand(RouteControl, originalSelectionItem, newDistance, editInsertIndexBefore + 1,
                     originalRoute.StartTime.AddSeconds(editInsertEntry.ElapsedSeconds), editPoints[-1]));
            }
         }

         /// <summary>
         /// Finds the entry on or before the hit distance; returns with nothing set up when there
         /// is none or when it is the last entry, since there is no following entry to insert
         /// before. The preview runs from the preceding entry through the new point to the
         /// following entry.
         /// </summary>
         private void SetEditSelectionInsert(IRouteControlItem item, IList<double> distanceTrack, Point mouseLocation, double distanceMeters, ITimeValueEntry<IGPSPoint> insertEntry) {
            ClearEditSelection();

            IGPSRoute gpsRoute = item.Item.GPSRoute;

            editInsertIndexBefore = GPSUtils.EntryIndexOnOrBeforeDistance(distanceTrack, distanceMeters);
            if (editInsertIndexBefore == -1 || editInsertIndexBefore >= gpsRoute.Count - 1) {
               return;
            }

            SetEditFrom(item, mouseLocation);
            editInsertEntry = insertEntry;
            IGPSPoint newPoint = editInsertEntry.Value;

            IDictionary<int, ITimeValueEntry<IGPSPoint>> originalPoints = new Dictionary<int, ITimeValueEntry<IGPSPoint>>();
            originalPoints.Add(-1, editInsertEntry);
            SetOriginalRoutePoints(originalPoints);

            IList<IGPSPoint> selectedPoints = new List<IGPSPoint>();
            selectedPoints.Add(item.Item.GPSRoute[editInsertIndexBefore].Value);
            selectedPoints.Add(newPoint);
            selectedPoints.Add(item.Item.GPSRoute[editInsertIndexBefore + 1].Value);
            SetOverlayPoints(selectedPoints);

            // Straight-line distance from the preceding entry to the hit point, added to that
            // entry's cumulative distance; for example 250 + 12 gives 262.
            double metersFromPrevious = newPoint.DistanceMetersToPoint(gpsRoute[editInsertIndexBefore].Value);
            double newDistance = distanceTrack[editInsertIndexBefore] + metersFromPrevious;
            editEndSegments.Add(new EditEndSegment(distanceTrack[editInsertIndexBefore], (distanceTrack[editInsertIndexBefore] + newDistance)));
            editEndSegments.Add(new EditEndSegment(newDistance, distanceTrack[editInsertIndexBefore + 1]));
         }

         private IList<EditEndSegment> editEndSegments = new List<EditEndSegment>();
         private int editInsertIndexBefore;
         private ITimeValueEntry<IGPSPoint> editInsertEntry = null;
      }
      #endregion

      #region ExtendRouteBaseMode class
      /// <summary>
      /// Shared logic for extending a route from one end: a rubber-band line runs from the end
      /// entry to the mouse, and GetRouteSegment builds the points to add, either straight or from
      /// the directions service.
      /// </summary>
      private class AddPointsBaseMode : BaseMode {
         public AddPointsBaseMode(EditPointerMode pointerMode, IRouteControlItem item, ITimeValueEntry<IGPSPoint> start)
            : base(pointerMode) {
            this.item = item;
            fromPoint = start;
            // Until the first mouse update, the far end of the rubber band is a copy of the start
            // point.
            toPoint = new GPSPoint(start.Value.LatitudeDegrees, start.Value.LongitudeDegrees, start.Value.ElevationMeters);
            RouteControl.SelectedItems = null;
         }

         public override string HelpText {
            get {
               // Empty when the mouse is outside the map, so no instruction is shown while the
               // cursor is away.
               return MouseLocation.IsMouseInControlBounds(MapControl) ? Properties.Resources.Visuals_MapControl_HelpText_ExtendRouteAdd : "";
            }
         }

         public override void OnMapControlMouseDown(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseDown(sender, e);
         }
         public override void OnMapControlMouseUp(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseUp(sender, e);
         }
         /// <summary>
         /// The rubber band follows the mouse on every move.
         /// </summary>
         public override void OnMapControlMouseMove(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseMove(sender, e);
            UpdateSegmentLineOverlay();
            PointerMode.RefreshHelpText();
         }

         /// <summary>
         /// Entering or leaving the map shows or hides the rubber band and its help text.
         /// </summary>
         public override void OnMapControlMouseEnter(Object sender, EventArgs e) {
            base.OnMapControlMouseEnter(sender, e);
            PointerMode.RefreshHelpText();
            UpdateSegmentLineOverlay();
         }
         public override void OnMapControlMouseLeave(Object sender, EventArgs e) {
            base.OnMapControlMouseLeave(sender, e);
            PointerMode.RefreshHelpText();
            UpdateSegmentLineOverlay();
         }
         public override void ClearOverlays() {
            addSegmentLineOverlay = null;
         }
         public override void EndMode() {
            RemoveOverlay(ref addSegmentLineOverlay);
         }

         protected IRouteControlItem RouteItem {
            get { return item; }
         }
         protected IGPSRouteItem GPSRouteItem {
            get { return item.Item; }
         }
         /// <summary>
         /// Uses the activity category's distance units when the route belongs to an activity,
         /// otherwise the system setting.
         /// </summary>
         protected Length.Units RouteItemDistanceUnits {
            get {
               IActivity activity = (GPSRouteItem as IActivity);
               if (activity != null) {
                  return activity.Category.DistanceUnits;
               }
               return Application.Instance.SystemPreferences.DistanceUnits;
            }
         }

         /// <summary>
         /// Last mouse position in GPS terms, captured by UpdateSegmentLineOverlay; clicks use it
         /// as the new end point.
         /// </summary>
         protected IGPSPoint MouseGPSPoint {
            get { return toPoint; }
         }

         protected ITimeValueEntry<IGPSPoint> FromPoint {
            get {
               return fromPoint;
            }
            // Setting a new anchor redraws the rubber band at once so it starts from the new end
            // of the route.
            set {
               fromPoint = value;
               UpdateSegmentLineOverlay();
            }
         }

         /// <summary>
         /// The route under the cursor, or null when the cursor is not over a route item.
         /// </summary>
         protected IGPSRoute MouseLocationGPSRoute {
            get {
               if (MouseLocation != null && MouseLocation.RouteItem != null && MouseLocation.RouteItem.Item != null) {
                  return MouseLocation.RouteItem.Item.GPSRoute;
               }
               return null;
            }
         }

         /// <summary>
         /// Turns the travel bearing by 90 degrees toward the chosen side and projects sideMeters
         /// from the point; Center leaves the angle unchanged. For example, a bearing of 0 with
         /// Right becomes 90, and with Left becomes −90.
         /// </summary>
         private IGPSPoint GetOffsetPoint(IGPSPoint point, double offsetAngle, RouteEditingPreferences.AutorouteRoadSides side, double sideMeters) {
            switch (side) {
               case RouteEditingPreferences.AutorouteRoadSides.Left:
                  offsetAngle -= 90;
                  break;
               case RouteEditingPreferences.AutorouteRoadSides.Right:
                  offsetAngle += 90;
                  break;
            }

            IGPSLocation offsetLocation = GPSPoint.CalculateEndPoint(point, offsetAngle, sideMeters);
            return (new GPSPoint(offsetLocation.LatitudeDegrees, offsetLocation.LongitudeDegrees, point.ElevationMeters));

         }

         /// <summary>
         /// Builds the points for one added segment. With autoroute, the directions service fills
         /// routeSegment; on success its points are used, moved to a road side if configured, and
         /// on failure an error is shown for 5 seconds and the straight two-point segment from from
         /// to to is used, as it also is without autoroute.
         /// </summary>
         protected IList<IGPSPoint> GetRouteSegment(IGPSPoint from, IGPSPoint to, bool doAutoroute) {
            RouteEditingPreferences routeSettings = Plugin.Routes.Preferences.RoutesPreferences.Instance.RouteControl.EditingPreferences;
            IList<IGPSPoint> routeSegment = new List<IGPSPoint>();

            bool useDefaultRoute = true;
            if (doAutoroute) {
               float intervals = (routeSettings.AutorouteMode == DirectionService.Mode.Driving) ? -1 : 20; //-1 = all points (overrides other settings)

               DirectionService.StatusCodes result = DirectionService.GetDirections(routeSegment, from, to, routeSettings.AutorouteMode, intervals);
               if (result == DirectionService.StatusCodes.OK) {
                  useDefaultRoute = false;
                  // Side offset applies only for a non-center side, a non-zero distance and at
                  // least two points, since a bearing needs two points.
                  if (routeSettings.AutorouteRoadSide != RouteEditingPreferences.AutorouteRoadSides.Center &&
                        routeSettings.AutorouteSideDistanceMeters != 0 && routeSegment.Count > 1) {
                     SmallUnits(RouteItemDistanceUnits);
                     double offsetDistance = routeSettings.AutorouteSideDistanceMeters;
                     IList<IGPSPoint> offsetRouteSegment = new List<IGPSPoint>();
                     double lastOffsetAngle = double.NaN;

                     // The first vertex is offset along the first segment's bearing, each inner
                     // vertex along the average of its incoming and outgoing bearings, and the
                     // last vertex along the last bearing, so the shifted line stays parallel
                     // around corners.
                     for (int i = 1; i < routeSegment.Count; i++) {
                        IGPSPoint fromPoint = routeSegment[i - 1];
                        IGPSPoint toPoint = routeSegment[i];
                        // Normalises the bearing into the 0 to 360 range.
                        double offsetAngle = (GPSPoint.CalculateBearing(fromPoint, toPoint) + 360) % 360;
                        if (double.IsNaN(lastOffsetAngle)) {
                           offsetRouteSegment.Add(GetOffsetPoint(fromPoint, offsetAngle, routeSettings.AutorouteRoadSide, offsetDistance));
                        } else {
                           // Takes the shorter turn between bearings. For example, 350 then 10
                           // gives a delta of 20 and a blended angle of 360; 10 then 350 gives
                           // 340, adjusted to −20, and a blended angle of 0; both point the same
                           // way.
                           double deltaAngle = (360 + offsetAngle - lastOffsetAngle) % 360;
                           if (deltaAngle >= 180)
                              deltaAngle -= 360;
                           double blendedAngle = lastOffsetAngle + deltaAngle / 2;
                           offsetRouteSegment.Add(GetOffsetPoint(fromPoint, blendedAngle, routeSettings.AutorouteRoadSide, offsetDistance));
                        }
                        if (i == routeSegment.Count - 1) {
                           offsetRouteSegment.Add(GetOffsetPoint(toPoint, offsetAngle, routeSettings.AutorouteRoadSide, offsetDistance));
                        }
                        lastOffsetAngle = offsetAngle;
                     }
                     routeSegment = offsetRouteSegment;
                  }
               } else {
                  // Known failure codes get specific messages; any other code keeps the generic
                  // one.
                  string errMsg = Properties.Resources.DirectionService_UnknownError;
                  switch (result) {
                     case DirectionService.StatusCodes.OVER_QUERY_LIMIT:
                        errMsg = Properties.Resources.DirectionService_LimitExceededError;
                        break;
                     case DirectionService.StatusCodes.REQUEST_DENIED:
                     case DirectionService.StatusCodes.REQUEST_TIMEOUT:
                     case DirectionService.StatusCodes.CONNECTION_FAILURE:
                        errMsg = Properties.Resources.DirectionService_ConnectError;
                        break;
                     case DirectionService.StatusCodes.NOT_FOUND:
                        errMsg = Properties.Resources.DirectionService_NotFoundError;
                        break;
                     case DirectionService.StatusCodes.ZERO_RESULTS:
                        errMsg = Properties.Resources.DirectionService_NoResultsError;
                        break;
                  }
                  errMsg = string.Format(Properties.Resources.Visuals_MapControl_Autoroute_Error_Text, errMsg);
                  PointerMode.SetHelpTextOverride(errMsg, 5);
               }
            }
            if (useDefaultRoute) {
               routeSegment.Add(from);
               routeSegment.Add(to);
            }
            return routeSegment;
         }

         /// <summary>
         /// Always records the mouse location as the new far end, even when the line is hidden. The
         /// line is hidden while the mouse is outside the map unless a button is held, and copies
         /// of both points are drawn so the overlay does not share point objects with the route.
         /// </summary>
         private void UpdateSegmentLineOverlay() {
            toPoint = MouseLocation.GpsLocation;

            RemoveOverlay(ref addSegmentLineOverlay);

            if (!MouseLocation.IsMouseInControlBounds(MapControl) && !IsMouseDown)
               return;

            IList<IGPSPoint> newPoints = new List<IGPSPoint>();
            newPoints.Add(new GPSPoint(fromPoint.Value.LatitudeDegrees, fromPoint.Value.LongitudeDegrees, fromPoint.Value.ElevationMeters));
            newPoints.Add(new GPSPoint(toPoint.LatitudeDegrees, toPoint.LongitudeDegrees, toPoint.ElevationMeters));
            addSegmentLineOverlay = new MapPolyline(newPoints,
               Application.Instance.SystemPreferences.RouteSettings.RouteWidth + 2, Color.FromArgb(200, Application.Instance.SystemPreferences.RouteSettings.RouteSelectedColor));
            AddOverlay(addSegmentLineOverlay);
         }
         /// <summary>
         /// Maps kilometers and yards to meters, and miles, nautical miles, survey feet and statute
         /// yards to feet; other units come back unchanged.
         /// </summary>
         private Length.Units SmallUnits(Length.Units units) {
            switch (units) {
               case Length.Units.Kilometer:
               case Length.Units.Yard:
                  return Length.Units.Meter;
               case Length.Units.Mile:
               case Length.Units.NauticalMile:
               case Length.Units.UsSurveyFoot:
               case Length.Units.StatuteYard:
                  return Length.Units.Foot;
               default:
                  return units;
            }
         }

         private IRouteControlItem item;
         private ITimeValueEntry<IGPSPoint> fromPoint;
         private IGPSPoint toPoint;
         private MapPolyline addSegmentLineOverlay = null;
      }
      #endregion

      #region InsertPointsAtStartMode class
      /// <summary>
      /// Extends a route before its first entry: each click away from the first entry adds a
      /// segment that ends at the current first entry, and a click on it ends extending.
      /// </summary>
      private class InsertPointsAtStartMode : AddPointsBaseMode {
         /// <summary>
         /// The base constructor reads GPSRoute[0], so the route must exist and have at least one
         /// entry when this mode starts.
         /// </summary>
         public InsertPointsAtStartMode(EditPointerMode pointerMode, IRouteControlItem item)
            : base(pointerMode, item, item.Item.GPSRoute[0]) {
            // Entry count at the last anchor; a different count means the route changed and the
            // anchor must move.
            totalPoints = (item.Item.GPSRoute != null) ? item.Item.GPSRoute.Count : 0;
         }

         public override string HelpText {
            get {
               IGPSRoute mouseRoute = MouseLocationGPSRoute;
               if ((mouseRoute != null) && (mouseRoute.Count > 0)
                        && (MouseLocation.OverEntry == mouseRoute[0])) {
                  return Properties.Resources.Visuals_MapControl_HelpText_ExtendRouteFinish;
               }

               return base.HelpText;
            }
         }
         /// <summary>
         /// When nothing else is selected, adds entry 0 of this route as a one-entry range.
         /// </summary>
         public override void SetSelectedIndexes(IDictionary<IRouteControlItem, IList<IValueRange<int>>> selectedIndexes) {
            if ((selectedIndexes.Count == 0) && GPSRouteItem.GPSRoute.Count > 0) {
               IList<IValueRange<int>> ranges = new List<IValueRange<int>>();
               ranges.Add(new ValueRange<int>(0, 0));
               selectedIndexes.Add(RouteItem, ranges);
            }
         }

         public override void OnRouteControlItemsChanged(Object sender, EventArgs e) {
            base.OnRouteControlItemsChanged(sender, e);
            OnGPSRouteChanged();
         }

         /// <summary>
         /// A click without a drag either adds a segment or finishes. More than 3 m from the first
         /// entry, the segment is built from the mouse to the first entry so it ends where the
         /// route starts; holding Ctrl turns autoroute off for that one click. Within 3 m,
         /// extending ends.
         /// </summary>
         public override void OnMapControlMouseUp(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseUp(sender, e);
            if (!DraggedMouse) {
               IGPSRoute route = GPSRouteItem.GPSRoute;
               IGPSPoint fromPoint = route[0].Value;
               IGPSPoint toPoint = MouseGPSPoint;

               if (toPoint.DistanceMetersToPoint(fromPoint) > 3) {
                  RouteEditingPreferences routeSettings = Plugin.Routes.Preferences.RoutesPreferences.Instance.RouteControl.EditingPreferences;
                  bool doAutoroute = routeSettings.DoAutoroute && ((Control.ModifierKeys & Keys.Control) == Keys.None);
                  PointerMode.DoCommand(new ExtendAtStartCommand(RouteControl, GPSRouteItem, GetRouteSegment(toPoint, fromPoint, doAutoroute), routeSettings.DoExtendTime, routeSettings.ExtendTimeMetersPerSecond));
                  GPSRouteItem.GPSRoute = route;

                  // The route under the cursor has changed, so the mouse location is recomputed
                  // before the help text is refreshed.
                  MouseLocation.Update(MapControl);
                  PointerMode.RefreshHelpText();
                  PointerMode.AddedRoutePoint();
               } else {
                  PointerMode.EndAdding();
               }
            }
         }

         /// <summary>
         /// A change in entry count means the route was edited, for example by undo: an empty route
         /// sends the user back to SelectMode, otherwise the anchor moves to the new first entry.
         /// </summary>
         private void OnGPSRouteChanged() {
            IGPSRoute gpsRoute = GPSRouteItem.GPSRoute;

            if (gpsRoute != null && totalPoints != gpsRoute.Count) {
               if (gpsRoute.Count == 0) {
                  PointerMode.StartSelect();
               } else {
                  SetFromPoint();
               }
            }
         }

         private void SetFromPoint() {
            IGPSRoute gpsRoute = GPSRouteItem.GPSRoute;
            totalPoints = gpsRoute.Count;
            FromPoint = gpsRoute[0];
         }

         private int totalPoints;
      }
      #endregion
      #region AddPointsAtEndMode
      /// <summary>
      /// Extends a route after its last entry: each click away from the last entry appends a
      /// segment starting there, and a click on it ends extending.
      /// </summary>
      private class AddPointsAtEndMode : AddPointsBaseMode {
         public AddPointsAtEndMode(EditPointerMode pointerMode, IRouteControlItem item)
            : base(pointerMode, item, item.Item.GPSRoute[item.Item.GPSRoute.Count - 1]) {
            // Index of the entry the rubber band starts from; when it no longer equals the last
            // index, the route has changed.
            addIndex = (item.Item.GPSRoute != null) ? item.Item.GPSRoute.Count - 1 : -1;
         }

         public override string HelpText {
            get {
               IGPSRoute mouseRoute = MouseLocationGPSRoute;
               if ((mouseRoute != null) && (mouseRoute.Count > 0)
                     && (MouseLocation.OverEntry == mouseRoute[mouseRoute.Count - 1])) {
                  return Properties.Resources.Visuals_MapControl_HelpText_ExtendRouteFinish;
               }
               return base.HelpText;
            }
         }
         /// <summary>
         /// When nothing else is selected, adds the route's last entry as a one-entry range.
         /// </summary>
         public override void SetSelectedIndexes(IDictionary<IRouteControlItem, IList<IValueRange<int>>> selectedIndexes) {
            if ((selectedIndexes.Count == 0) && GPSRouteItem.GPSRoute.Count > 0) {
               int lastEntryIndex = GPSRouteItem.GPSRoute.Count - 1;
               IList<IValueRange<int>> ranges = new List<IValueRange<int>>();
               ranges.Add(new ValueRange<int>(lastEntryIndex, lastEntryIndex));
               selectedIndexes.Add(RouteItem, ranges);
            }
         }

         public override void OnRouteControlItemsChanged(Object sender, EventArgs e) {
            base.OnRouteControlItemsChanged(sender, e);
            OnGPSRouteChanged();
         }

         /// <summary>
         /// Same as the start version, but the segment runs from the last entry to the mouse and is
         /// appended with ExtendAtEndCommand; a click within 3 m of the last entry ends extending.
         /// </summary>
         public override void OnMapControlMouseUp(Object sender, MouseEventArgs e) {
            base.OnMapControlMouseUp(sender, e);
            if (!DraggedMouse) {
               IGPSRoute route = GPSRouteItem.GPSRoute;
               IGPSPoint fromPoint = route[route.Count - 1].Value;
               IGPSPoint toPoint = MouseGPSPoint;

               if (toPoint.DistanceMetersToPoint(fromPoint) > 3) {
                  RouteEditingPreferences routeSettings = Plugin.Routes.Preferences.RoutesPreferences.Instance.RouteControl.EditingPreferences;
                  bool doAutoroute = routeSettings.DoAutoroute && ((Control.ModifierKeys & Keys.Control) == Keys.None);
                  PointerMode.DoCommand(new ExtendAtEndCommand(RouteControl, GPSRouteItem, GetRouteSegment(fromPoint, toPoint, doAutoroute), routeSettings.DoExtendTime, routeSettings.ExtendTimeMetersPerSecond));

                  MouseLocation.Update(MapControl);
                  PointerMode.RefreshHelpText();
                  PointerMode.AddedRoutePoint();
               } else {
                  PointerMode.EndAdding();
               }
            }
         }

         /// <summary>
         /// Re-anchors when the route grows or shrinks, for example after each added segment or an
         /// undo; an empty route returns to SelectMode.
         /// </summary>
         private void OnGPSRouteChanged() {
            IGPSRoute gpsRoute = GPSRouteItem.GPSRoute;

            if (gpsRoute != null && addIndex != gpsRoute.Count - 1) {
               if (gpsRoute.Count == 0) {
                  PointerMode.StartSelect();
               } else {
                  SetFromPoint();
               }
            }
         }

         private void SetFromPoint() {
            IGPSRoute gpsRoute = GPSRouteItem.GPSRoute;
            addIndex = gpsRoute.Count - 1;
            FromPoint = gpsRoute[addIndex];
         }

         private int addIndex;
      }
      #endregion
      #region PointerMode

      /// <summary>
      /// The move and insert modes clear every flag, so RefreshTrackMouseStyle turns pointer
      /// tracking on for the drag.
      /// </summary>
      private void StartMoveExistingSelection(IRouteControlItem item, IList<double> distanceTrack, Point mouseLocation, IValueRange<int> entryIndexRange) {
         SetFlags(false, false, false);
         CurrentMode = new MovePointsMode(this, item, distanceTrack, mouseLocation, entryIndexRange);
      }

      private void StartMoveExistinGpsPoint(IRouteControlItem item, IList<double> distanceTrack, Point mouseLocation, double distanceMeters) {
         SetFlags(false, false, false);
         CurrentMode = new MovePointsMode(this, item, distanceTrack, mouseLocation, distanceMeters);
      }

      private void StartInsertNewGpsPoint(IRouteControlItem item, IList<double> distanceTrack, Point mouseLocation, double distanceMeters, ITimeValueEntry<IGPSPoint> insertEntry) {
         SetFlags(false, false, false);
         CurrentMode = new MoveInsertPointMode(this, item, distanceTrack, mouseLocation, distanceMeters, insertEntry);
      }

      /// <summary>
      /// Centres the map on the first entry if it is off screen, then records where the mouse was
      /// so movedSinceAddingStarted can tell a later double-click from the one that opened the
      /// dialog.
      /// </summary>
      private void StartInsertPointsAtStart(IRouteControlItem item) {
         IGPSRoute route = (item != null) && (item.Item != null) && (item.Item.GPSRoute != null) ? item.Item.GPSRoute : null;

         if ((route != null) && (route.Count > 0) && !MapControlBounds.Contains(route[0].Value)) {
            MapControl.Center = route[0].Value;
         }

         SetFlags(false, true, false);
         hasAddedRoutePoint = false;
         addingPointsStartLocation = Control.MousePosition;
         movedSinceAddingStarted = false;

         CurrentMode = new InsertPointsAtStartMode(this, item);
      }

      /// <summary>
      /// Same as StartInsertPointsAtStart, but for the last entry.
      /// </summary>
      private void StartAddPointsAtEnd(IRouteControlItem item) {
         IGPSRoute route = (item != null) && (item.Item != null) && (item.Item.GPSRoute != null) ? item.Item.GPSRoute : null;

         if ((route != null) && (route.Count > 0) && !MapControlBounds.Contains(route[route.Count - 1].Value)) {
            MapControl.Center = route[route.Count - 1].Value;
         }

         SetFlags(false, true, false);
         hasAddedRoutePoint = false;
         addingPointsStartLocation = Control.MousePosition;
         movedSinceAddingStarted = false;

         CurrentMode = new AddPointsAtEndMode(this, item);
      }

      public void EndAdding() {
         endAddingPointsTime = DateTime.Now.Ticks; //prevent adding a point when double clicking the finish
         StartSelect();
      }

      /// <summary>
      /// Marks that the extend session has added a point so the toolbar can update.
      /// </summary>
      public void AddedRoutePoint() {
         hasAddedRoutePoint = true;
         FireRefreshToolbar();
      }

      /// <summary>
      /// Creates a new one-entry route at the mouse location, timed at the activity start when the
      /// item is an activity and at the current time otherwise, and continues straight into
      /// extending from its end. hasAddedRoutePoint is set after StartAddPointsAtEnd because that
      /// method resets it.
      /// </summary>
      private void AddRouteStartPoint(IRouteControlItem item) {
         DateTime time = DateTime.Now;
         if (item.Item is IActivity) {
            time = ((IActivity)item.Item).StartTime;
         }

         IGPSRoute route = new GPSRoute2();
         route.Add(time, MouseLocation.GpsLocation);
         item.Item.GPSRoute = route;

         StartAddPointsAtEnd(item);
         hasAddedRoutePoint = true;
         FireRefreshToolbar();
      }

      /// <summary>
      /// Returns to the default state and resets the added-point flag.
      /// </summary>
      public void StartSelect() {
         SetFlags(true, false, false);
         hasAddedRoutePoint = false;
         CurrentMode = new SelectMode(this);
      }

      public bool IsSelectingRange {
         get { return selectingRange; }
      }

      public bool IsExtendingRoute {
         get { return addingPoints; }
      }

      public bool HasAddedRoutePoint {
         get { return IsExtendingRoute && hasAddedRoutePoint; }
      }

      /// <summary>
      /// True when the control shows exactly one displayed route and that route is null or empty;
      /// in this state a click creates the route's first point instead of editing.
      /// </summary>
      public bool IsAddRouteMode {
         get { return RouteControl.Items.Count == 1 && FirstRouteItem.DisplayRoute && (FirstRouteItem.Item.GPSRoute == null || FirstRouteItem.Item.GPSRoute.Count == 0); }
      }

      /// <summary>
      /// Range selection keeps selecting true as well, so pointer tracking stays off.
      /// </summary>
      public void StartRangeSelection() {
         SetFlags(true, false, true);
         CurrentMode = new SelectRangeMode(this);
      }

      public void EndSelectRange() {
         selectingRange = false;
         StartSelect();
      }

      public void ExtendRoute(RouteEditingPreferences.ExtendFromTypes whichExtendFrom) {
         ExtendRoute(whichExtendFrom, FirstRouteItem);
      }

      /// <summary>
      /// Fills the dialog from the shared editing preferences and from units that default to the
      /// system's with pace per one distance unit, replaced by the activity category's units when
      /// the item is an activity. On OK every option is written back to the shared preferences and
      /// the chosen end is returned; otherwise None is returned and the preferences are untouched.
      /// </summary>
      public static RouteEditingPreferences.ExtendFromTypes OpenExtendRouteDialog(IGPSRouteItem item, bool allowSelectFrom, RouteEditingPreferences.ExtendFromTypes extendFrom) {
         RouteEditingPreferences editingPrefs = Plugin.Routes.Preferences.RoutesPreferences.Instance.RouteControl.EditingPreferences;
         ExtendRouteDialog dialog = new ExtendRouteDialog();
         dialog.ThemeChanged(Application.Instance.VisualTheme);
         // extended setting defaults to the app setting but if the route has an activity use the activity's setting
         Length.Units setDistanceUnits = Application.Instance.SystemPreferences.DistanceUnits;
         Speed.Units speedUnits = Speed.Units.Pace;
         Length speedDistance = new Length(1, setDistanceUnits);
         if (item is IActivity) {
            IActivityCategory activityCategory = ((IActivity)item).Category;
            setDistanceUnits = activityCategory.DistanceUnits;
            speedUnits = activityCategory.SpeedUnits;
            speedDistance = activityCategory.SpeedDistance;
         }
         dialog.SetUnits(setDistanceUnits, speedUnits, speedDistance);

         dialog.ShowExtendFrom = allowSelectFrom;
         dialog.ExtendFrom = extendFrom;
         dialog.DoAutoroute = editingPrefs.DoAutoroute;
         dialog.AutorouteMode = editingPrefs.AutorouteMode;
         dialog.AutorouteRoadSide = editingPrefs.AutorouteRoadSide;
         dialog.AutorouteSideDistanceMeters = editingPrefs.AutorouteSideDistanceMeters;
         dialog.DoExtendTime = editingPrefs.DoExtendTime;
         dialog.ExtendTimeMetersPerSecond = editingPrefs.ExtendTimeMetersPerSecond;
         if (dialog.ShowDialog() == DialogResult.OK) {
            editingPrefs.DoAutoroute = dialog.DoAutoroute;
            editingPrefs.AutorouteMode = dialog.AutorouteMode;
            editingPrefs.AutorouteRoadSide = dialog.AutorouteRoadSide;
            editingPrefs.AutorouteSideDistanceMeters = dialog.AutorouteSideDistanceMeters;
            editingPrefs.DoExtendTime = dialog.DoExtendTime;
            editingPrefs.ExtendTimeMetersPerSecond = dialog.ExtendTimeMetersPerSecond;
            return dialog.ExtendFrom;
         }
         return RouteEditingPreferences.ExtendFromTypes.None;
      }

      /// <summary>
      /// Passing None lets the user choose the end in the dialog, preselected with the last choice;
      /// passing Start or Finish fixes it. The choice is remembered in extendFrom, and in add-route
      /// mode no extend mode starts because there is no route yet.
      /// </summary>
      public void ExtendRoute(RouteEditingPreferences.ExtendFromTypes whichExtendFrom, IRouteControlItem item) {
         RouteEditingPreferences.ExtendFromTypes result = OpenExtendRouteDialog(item.Item, whichExtendFrom == RouteEditingPreferences.ExtendFromTypes.None, whichExtendFrom == RouteEditingPreferences.ExtendFromTypes.None ? extendFrom : whichExtendFrom);
         if (result != RouteEditingPreferences.ExtendFromTypes.None) {
            extendFrom = result;
            if (!IsAddRouteMode) {
               if (extendFrom == RouteEditingPreferences.ExtendFromTypes.Start) {
                  StartInsertPointsAtStart(item);
               } else {
                  StartAddPointsAtEnd(item);
               }
            }
         }
      }

      /// <summary>
      /// The text replaces the mode's help text until the timeout passes; for example a timeout of
      /// 5 shows it for five seconds.
      /// </summary>
      public void SetHelpTextOverride(string overrideText, double timeoutSeconds) {
         overrideHelpText = overrideText;
         overrideHelpTextTimeout = DateTime.Now.AddSeconds(timeoutSeconds);
         RefreshHelpText();
      }

      /// <summary>
      /// With an empty history the position becomes 0, so undo and redo are both unavailable.
      /// </summary>
      public void ClearCommandHistory() {
         commandHistory.Clear();
         commandHistoryLocation = commandHistory.Count;
         FireRefreshToolbar();
      }
      /// <summary>
      /// Runs the command and records it even if Do throws, after logging the error. Any undone
      /// commands after the current position are dropped first: with history [A, B, C] and position
      /// 1, a new command D gives [A, D] with position 2.
      /// </summary>
      public void DoCommand(IEditCommand command) {
         try {
            command.Do();
         } catch (Exception excp) {
            Logger.GetLogger(GetType()).Error(excp);
         }
         while (commandHistory.Count > commandHistoryLocation) {
            commandHistory.RemoveAt(commandHistory.Count - 1);
         }
         commandHistory.Add(command);
         commandHistoryLocation = commandHistory.Count;
         FireRefreshToolbar();
      }
      /// <summary>
      /// The position counts the applied commands, so the next undo target is the one just before
      /// it and the next redo target is the one at it.
      /// </summary>
      public bool CanUndo {
         get { return commandHistoryLocation > 0; }
      }
      public bool CanRedo {
         get { return commandHistoryLocation < commandHistory.Count; }
      }
      public string UndoCommandText {
         get { return CanUndo ? commandHistory[commandHistoryLocation - 1].CommandText : ""; }
      }
      public string RedoCommandText {
         get { return CanRedo ? commandHistory[commandHistoryLocation].CommandText : ""; }
      }
      /// <summary>
      /// The position moves back before Undo runs, so a failing undo still moves the position.
      /// </summary>
      public void UndoCommand() {
         if (commandHistoryLocation > 0) {
            commandHistoryLocation--;
            try {
               commandHistory[commandHistoryLocation].Undo();
            } catch (Exception excp) {
               Logger.GetLogger(GetType()).Error(excp);
            }
            FireRefreshToolbar();
            RefreshHelpText();
         }
      }
      /// <summary>
      /// Do runs on the command at the position, which then moves forward even if Do throws.
      /// </summary>
      public void RedoCommand() {
         if (commandHistoryLocation < commandHistory.Count) {
            try {
               commandHistory[commandHistoryLocation].Do();
            } catch (Exception excp) {
               Logger.GetLogger(GetType()).Error(excp);
            }
            commandHistoryLocation++;
            FireRefreshToolbar();
            RefreshHelpText();
         }
      }

      /// <summary>
      /// An unexpired, non-empty override wins over the mode's own text.
      /// </summary>
      protected override string HelpText {
         get {
            if ((DateTime.Now < overrideHelpTextTimeout) && (overrideHelpText.Length > 0)) {
               return overrideHelpText;
            } else if (currentMode == null) {
               return "";
            } else {
               return currentMode.HelpText;
            }
         }
      }

      /// <summary>
      /// The toolbar listens to this to refresh undo, redo and extend state.
      /// </summary>
      internal event EventHandler RefreshToolbar;
      internal void FireRefreshToolbar() {
         if (RefreshToolbar != null) {
            RefreshToolbar(this, new EventArgs());
         }
      }

      /// <summary>
      /// Every forwarded event first runs the base handler and then reaches the current mode only
      /// while this pointer mode is active.
      /// </summary>
      protected override void OnMapControlKeyDown(Object sender, KeyEventArgs e) {
         base.OnMapControlKeyDown(sender, e);
         if (!IsModeActive)
            return;
         currentMode.OnMapControlKeyDown(sender, e);
      }

      protected override void OnMapControlKeyUp(Object sender, KeyEventArgs e) {
         base.OnMapControlKeyUp(sender, e);
         if (!IsModeActive)
            return;
         currentMode.OnMapControlKeyUp(sender, e);
      }
      protected override void OnMapControlMouseEnter(Object sender, EventArgs e) {
         base.OnMapControlMouseEnter(sender, e);
         if (!IsModeActive)
            return;
         currentMode.OnMapControlMouseEnter(sender, e);
         RefreshTrackMouseStyle();
      }
      protected override void OnMapControlMouseLeave(Object sender, EventArgs e) {
         base.OnMapControlMouseLeave(sender, e);
         if (!IsModeActive)
            return;
         currentMode.OnMapControlMouseLeave(sender, e);
         RefreshTrackMouseStyle();
      }
      /// <summary>
      /// Presses with Shift held are left to map panning and never reach the mode.
      /// </summary>
      protected override void OnMapControlMouseDown(Object sender, MouseEventArgs e) {
         base.OnMapControlMouseDown(sender, e);
         if (!IsModeActive || IsShiftKeyDown)
            return;
         currentMode.OnMapControlMouseDown(sender, e);
      }
      /// <summary>
      /// Double-click detection runs before anything else: the second release of a double-click is
      /// never forwarded and, while extending, ends extending. A release without a matching press
      /// is ignored. In add-route mode a click without a drag creates the first point; any other
      /// release goes to the current mode.
      /// </summary>
      protected override void OnMapControlMouseUp(Object sender, MouseEventArgs e) {
         DateTime now = DateTime.Now;
         bool doubleClick = lastUpClick.IsDoubleClick(now, e);
         lastUpClick.RecordClick(now, e);
         if (doubleClick) {
            if (IsModeActive && addingPoints) {
               EndAdding(); //prevent additional points to the finish after adding the last point by double clicking
            }
            return;
         }
         if (!IsMouseDown)
            return;
         base.OnMapControlMouseUp(sender, e);

         if (!IsModeActive || IsShiftKeyDown)
            return;

         if (IsAddRouteMode && !DraggedMouse) {
            AddRouteStartPoint(FirstRouteItem);
         } else {
            currentMode.OnMapControlMouseUp(sender, e);
         }
      }

      protected override void OnMapControlMouseMove(Object sender, MouseEventArgs e) {
         base.OnMapControlMouseMove(sender, e);
         if (!IsModeActive) {
            return;
         }

         // Tracks movement since extending started: once the mouse moves more than 2 pixels,
         // movedSinceAddingStarted becomes true and the start point is cleared, which stops the
         // check.
         if (!addingPointsStartLocation.IsEmpty) {
            Point mousePosition = Control.MousePosition;
            if (Math.Abs(mousePosition.X - addingPointsStartLocation.X) > 2 || Math.Abs(mousePosition.Y - addingPointsStartLocation.Y) > 2) {
               movedSinceAddingStarted = true;
               addingPointsStartLocation = Point.Empty;
            }
         }
         currentMode.OnMapControlMouseMove(sender, e);
         RefreshTrackMouseStyle();
      }

      protected override void OnRouteControlMapControlChanged(Object sender, EventArgs e) {
         base.OnRouteControlMapControlChanged(sender, e);
         if (!IsModeActive)
            return;
         currentMode.OnRouteControlMapControlChanged(sender, e);
      }
      /// <summary>
      /// Ending range selection replaces the current mode with a new SelectMode, so the forwarded
      /// event reaches that new mode.
      /// </summary>
      protected override void OnRouteControlPointerModeChanged(Object sender, EventArgs e) {
         base.OnRouteControlPointerModeChanged(sender, e);
         if (!IsModeActive)
            return;
         EndSelectRange();

         currentMode.OnRouteControlPointerModeChanged(sender, e);
      }
      /// <summary>
      /// Resets the remembered extend end and the undo history even when inactive; when active, a
      /// new SelectMode is installed first, so the forwarded event reaches the new mode and not the
      /// previous one.
      /// </summary>
      protected override void OnRouteControlItemsChanged(Object sender, EventArgs e) {
         base.OnRouteControlItemsChanged(sender, e);
         extendFrom = RouteEditingPreferences.ExtendFromTypes.Finish;
         ClearCommandHistory(); //possible the route was removed or did not come from the edit control to begin with, in which case the control should not be used to undo the edit
         if (!IsModeActive)
            return;

         StartSelect();
         RefreshTrackMouseStyle();
         currentMode.OnRouteControlItemsChanged(sender, e);

         FireRefreshToolbar();
      }

      /// <summary>
      /// The mouse location is refreshed first. A double-click within the system double-click time
      /// after extending ended is ignored; the difference in ticks is converted to milliseconds
      /// before the comparison. While extending, it ends extending only once the mouse has moved
      /// since extending began. Otherwise, in add-route mode it creates the first point, and on the
      /// route's first or last entry it opens the extend dialog fixed to that end.
      /// </summary>
      private void OnMouseTrackMarkerDoubleClick(object sender, MouseEventArgs e) {
         MouseLocation.Update(this.MapControl); //current map location may not trigger an update
         long currentTime = DateTime.Now.Ticks;
         if (((currentTime - endAddingPointsTime) / TimeSpan.TicksPerMillisecond) > SystemInformation.DoubleClickTime) {
            IRouteControlItem route = MouseLocation.RouteItem;

            if (addingPoints) {
               if (movedSinceAddingStarted) {
                  StartSelect();
               }
            } else {
               if (this.IsAddRouteMode) {
                  AddRouteStartPoint(FirstRouteItem);
               } else if (route != null && MouseLocation.OverEntry != null) {
                  IGPSRoute gpsRoute = route.Item.GPSRoute;
                  int entryIndex = route.Item.GPSRoute.IndexOf(MouseLocation.OverEntry);
                  if (entryIndex == 0)
                  {
                      ExtendRoute(RouteEditingPreferences.ExtendFromTypes.Start, route);
                  } else if (entryIndex == gpsRoute.Count - 1)
                  {
                      ExtendRoute(RouteEditingPreferences.ExtendFromTypes.Finish, route);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Calls EndMode on the outgoing mode so its overlays are removed, then refreshes pointer
      /// tracking, the toolbar and the help text for the new mode.
      /// </summary>
      private IPointerModeDelegate CurrentMode {
         set {
            if (currentMode != null) {
               currentMode.EndMode();
            }
            currentMode = value;
            RefreshTrackMouseStyle();
            FireRefreshToolbar();
            RefreshHelpText();
         }
      }
      /// <summary>
      /// A change to the GPS track is forwarded without resetting the mode, which is how the extend
      /// modes re-anchor after each added segment or after an undo.
      /// </summary>
      protected override void OnRouteGPSTrackChanged(Object sender, EventArgs e) {
         base.OnRouteGPSTrackChanged(sender, e);
         if (!IsModeActive)
            return;

         RefreshTrackMouseStyle();
         currentMode.OnRouteControlItemsChanged(sender, e);
      }

      protected override void OnRouteMarkerSettingsChanged() {
         base.OnRouteMarkerSettingsChanged();
         currentMode.OnRouteMarkerSettingsChanged();
      }
      protected override void ClearOverlays() {
         base.ClearOverlays();
         currentMode.ClearOverlays();
      }

      private void SetFlags(bool selecting, bool addingPoints, bool selectingRange) {
         this.selecting = selecting;
         this.addingPoints = addingPoints;
         this.selectingRange = selectingRange;
      }

      /// <summary>
      /// The pointer is tracked only when neither selecting nor extending, that is during move and
      /// insert drags.
      /// </summary>
      private void RefreshTrackMouseStyle() {
         TrackMousePointer = (!selecting) && (!addingPoints);
      }

      /// <summary>
      /// The extend and add-route paths act on the first item in the control.
      /// </summary>
      private IRouteControlItem FirstRouteItem {
         get { return RouteControl.Items[0]; }
      }

      #endregion
      /// <summary>
      /// Screen position where extending began; empty means the movement check is off.
      /// </summary>
      private Point addingPointsStartLocation = Point.Empty;
      /// <summary>
      /// Last end chosen in the extend dialog, used as the default next time; reset to Finish
      /// whenever the route items change.
      /// </summary>
      private RouteEditingPreferences.ExtendFromTypes extendFrom = RouteEditingPreferences.ExtendFromTypes.Finish;
      private ClickInfo lastUpClick = new ClickInfo();
      /// <summary>
      /// Commands in the order run; entries at and after commandHistoryLocation have been undone
      /// and can be redone.
      /// </summary>
      private IList<IEditCommand> commandHistory = new List<IEditCommand>();
      private string overrideHelpText = "";
      private DateTime overrideHelpTextTimeout = DateTime.MinValue;

      /// <summary>
      /// Number of commands in commandHistory that are currently applied.
      /// </summary>
      private int commandHistoryLocation;
   }
}
