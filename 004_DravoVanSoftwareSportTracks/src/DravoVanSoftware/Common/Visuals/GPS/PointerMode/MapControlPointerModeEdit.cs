/*
 * Lets the user edit the GPS route shown on the map: drag existing points, insert a point by
 * pressing on a route segment, extend the route by pressing the markers drawn beyond its first and
 * last points, start a route with a click on an empty map, and delete selected points with the
 * Delete key. Draw recomputes the extend marker bounds and paints arrows and markers. The mouse
 * handlers test those same bounds, so they match whatever the last Draw or drag step laid out.
 * OnMouseDown starts a drag by setting movingRoute and movingEntry. OnMouseMove then moves every
 * selected route point while movingRoute is set, and OnMouseUp ends the drag and reports the route
 * as modified.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSRoutes;
using DravoVanSoftware.Common.Visuals.Drawing;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks;
using GPSRoutes = DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSRoutes;

namespace DravoVanSoftware.Common.Visuals.GPS.PointerMode
{
    /// <summary>
    /// Pointer mode plugged into a MapControl; it reads and changes the control's route through
    /// control.GPSRoutes and steers the cursor through the out parameters of the mouse handlers.
    /// </summary>
    class MapControlPointerModeEdit : MapControlPointerModeBase, IDisposable, IMapControlPointerMode
    {
        #region Private members
        /// <summary>
        /// Identifier of this pointer mode, returned by the Id property.
        /// </summary>
        public static Guid ID = new Guid("239e5315-824b-428e-b362-a1200215dc48");

        // Remember which route and point is being dragged
        private IGPSRoute movingRoute;
        /// <summary>
        /// Anchor entry of the current drag, passed to MoveRoutePoints. Only movingRoute is tested
        /// to decide whether a drag is running, and only movingRoute is cleared on mouse up.
        /// </summary>
        private ITimeValueEntry<IGPSPoint> movingEntry;

        /// <summary>
        /// Both cursors are loaded from resources in the constructor and released in Dispose.
        /// </summary>
        private Cursor cursorAddPoint;
        private Cursor cursorMovePoint;

        // Route extend marker bounds
        private Rectangle rectExtendStart = Rectangle.Empty;
        /// <summary>
        /// Control-pixel bounds of the clickable start and end extend markers. They are reset to
        /// Rectangle.Empty when there is no route, and an empty rectangle contains no point, so
        /// clicks then never hit a marker.
        /// </summary>
        private Rectangle rectExtendEnd = Rectangle.Empty;
        #endregion

        /// <summary>
        /// Pointer mode like Explore, that allows clicking on route points to edit them
        /// </summary>
        public MapControlPointerModeEdit(MapControl control) : base(control, "Visuals_MapControl_PointerMode_Edit_Text", CommonResources.Images.Edit16)
        {
            this.control = control;

            // The add cursor is shown over segments and extend markers; the move cursor is shown
            // over existing points and while dragging.
            cursorAddPoint = ResourceUtils.Cursor(SportTracks.Properties.Resources.Cursor_MapEdit_AddPoint);
            cursorMovePoint = ResourceUtils.Cursor(SportTracks.Properties.Resources.Cursor_MapEdit_MovePoint);
        }

        #region IMapControlPointerMode members

        public Guid Id
        {
            get { return ID; }
        }

        /// <summary>
        /// Paints an arrow and a marker beyond each end of the route, in the direction of the end
        /// segment, so the user can see where to click to extend it.
        /// </summary>
        public override void Draw(IMapDrawContext drawContext)
        {
            // Bounds are refreshed first so that later mouse hit tests use the same geometry that
            // is about to be painted.
            CalculateExtendRects(drawContext);

            // Draw route extend markers
            if (control.GPSRoute != null)
            {
                IGPSRoute route = control.GPSRoute;
                // A lone point has no segment to give a direction, so neighbours 12 px to its
                // right and left are made up, pointing the start and end markers in opposite
                // directions.
                if (route.Count == 1)
                {
                    // GPSToPixel gives a position relative to the view centre; adding half the
                    // draw rectangle turns it into control coordinates, the inverse of the
                    // subtraction done before PixelToGPS in the mouse handlers.
                    Point ptPixel = control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, route[0].Value);
                    ptPixel.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);

                    DrawExtendRouteMarker(drawContext, new Point(ptPixel.X + 12, ptPixel.Y), ptPixel, false);
                    DrawExtendRouteMarker(drawContext, new Point(ptPixel.X - 12, ptPixel.Y), ptPixel, true);
                }
                else if (route.Count > 1)
                {
                    // For routes of two or more points both flags stay true, so both markers are
                    // always drawn.
                    bool drawStart = true;
                    bool drawEnd = true;

                    if (drawStart)
                    {
                        Point ptFrom = control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, route[0].Value);
                        Point ptTo = control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, route[1].Value);

                        ptFrom.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);
                        ptTo.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);

                        // The line runs from the second point to the first, so the start marker
                        // follows the first segment's direction.
                        DrawExtendRouteMarker(drawContext, ptTo, ptFrom, false);
                    }
                    if (drawEnd)
                    {
                        Point ptFrom = control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, route[route.Count - 1].Value);
                        Point ptTo = control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, route[route.Count - 2].Value);

                        ptFrom.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);
                        ptTo.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);

                        // Mirror of the start case: the line runs from the next-to-last point to
                        // the last point.
                        DrawExtendRouteMarker(drawContext, ptTo, ptFrom, true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the press was handled: over a route point or segment, or on an extend
        /// marker that produced a selectable new point. Drag state is cleared on every press, so a
        /// stale drag never carries over.
        /// </summary>
        public override bool OnMouseDown(MouseEventArgs e, IMapDrawContext drawContext, IMapControlObject hit, out Cursor cursor)
        {
            cursor = null;
            movingRoute = null;
            movingEntry = null;

            if (control.Highlight is SelectedGPSRoutePoint)
            {
                SelectedGPSRoutePoint spt = (SelectedGPSRoutePoint)control.Highlight;

                // Add new point on a route segment
                if (spt.IsOnRouteSegment)
                {
                    // A segment hit carries the entry where the segment ends and a provisional
                    // entry; the new point is inserted there.
                    control.GPSRoutes.InsertRoutePoint(spt.Route, spt.SegmentEndEntry, spt.RouteEntry);

                    // Immediately update highlight and selected
                    Cursor newcursor;
                    // Hit testing again at the same location picks up the point just inserted. It
                    // becomes the only selection and spt is replaced, so the following block
                    // starts dragging it at once. If the new hit is not a route point, spt remains
                    // the segment hit and no drag starts.
                    hit = control.GPSRoutes.HitTest(e.Location, true, drawContext, out newcursor);
                    if (hit is SelectedGPSRoutePoint)
                    {
                        spt = (SelectedGPSRoutePoint)hit;
                        control.SetHighlightNoRefresh(null);
                        List<IMapControlObject> selected = new List<IMapControlObject>();
                        selected.Add(spt);
                        control.Selected = selected;
                    }
                }

                // Mark this point for possibly moving
                if (!spt.IsOnRouteSegment)
                {
                    movingRoute = spt.Route;
                    movingEntry = spt.RouteEntry;
                    cursor = cursorMovePoint;
                }
                // True whenever a route point or segment was under the pointer, even if no drag
                // was started.
                return true;
            }
            else if (control.GPSRoute != null)
            {
                IGPSRoute plannedRoute = control.GPSRoutes.GPSRoute;

                bool didInsert = false;

                // The end marker is tested before the start marker, so the end marker wins if both
                // contain the click.
                if (rectExtendEnd.Contains(e.Location))
                {
                    // Add new point at end of route

                    Point pixel = new Point(
                        e.X - drawContext.DrawRectangle.Width / 2,
                        e.Y - drawContext.DrawRectangle.Height / 2);
                    // The click is turned into a pixel offset from the view centre before
                    // conversion to a GPS location.
                    IGPSLocation gpsLoc = control.MapProvider.PixelToGPS(drawContext.Center,
                        drawContext.ZoomLevel, pixel);
                    // The new last point copies the current last point's elevation and time. It is
                    // inserted at index Count, after the last point; for a 5-point route that is
                    // index 5.
                    IGPSPoint gpsPoint = new GPSPoint(gpsLoc.LatitudeDegrees, gpsLoc.LongitudeDegrees,
                        plannedRoute[plannedRoute.Count - 1].Value.ElevationMeters);
                    control.GPSRoutes.InsertRoutePointAtPosition(plannedRoute, plannedRoute.Count,
                        plannedRoute.EntryDateTime(plannedRoute[plannedRoute.Count - 1]), gpsPoint);

                    didInsert = true;
                }
                else if (rectExtendStart.Contains(e.Location))
                {
                    // Add new point at start of route

                    Point pixel = new Point(
                        e.X - drawContext.DrawRectangle.Width / 2,
                        e.Y - drawContext.DrawRectangle.Height / 2);
                    IGPSLocation gpsLoc = control.MapProvider.PixelToGPS(drawContext.Center,
                        drawContext.ZoomLevel, pixel);
                    // The new first point copies the first point's elevation and time and is
                    // inserted at index 0.
                    IGPSPoint gpsPoint = new GPSPoint(gpsLoc.LatitudeDegrees, gpsLoc.LongitudeDegrees,
                        plannedRoute[0].Value.ElevationMeters);
                    control.GPSRoutes.InsertRoutePointAtPosition(plannedRoute, 0,
                        plannedRoute.EntryDateTime(plannedRoute[0]), gpsPoint);

                    didInsert = true;
                }

                // After an extend, the new point is selected and its drag begins on the same
                // press, so one press-and-drag places it.
                if (didInsert)
                {
                    IMapControlObject hitEdit;
                    Cursor newcursor;
                    hitEdit = control.GPSRoutes.HitTest(e.Location, true, drawContext, out newcursor);
                    if (hitEdit is SelectedGPSRoutePoint)
                    {
                        SelectedGPSRoutePoint spt = (SelectedGPSRoutePoint)hitEdit;
                        control.SetHighlightNoRefresh(null);
                        List<IMapControlObject> selected = new List<IMapControlObject>();
                        selected.Add(spt);
                        control.Selected = selected;

                        // Mark this point for possibly moving
                        movingRoute = spt.Route;
                        movingEntry = spt.RouteEntry;
                        cursor = cursorMovePoint;
                        return true;
                    }
                }
            }
            // Reached when nothing was hit, or when an extend's follow-up hit test found no route
            // point.
            return false;
        }

        /// <summary>
        /// Always returns false. Ends any drag, and otherwise treats a click that did not pan the
        /// map as a request to start a route.
        /// </summary>
        public override bool OnMouseUp(MouseEventArgs e, IMapDrawContext drawContext, out Cursor cursor)
        {
            cursor = null;

            // The repaint and the modified notification are sent once per drag here, not on every
            // mouse move.
            if (movingRoute != null)
            {
                control.Invalidate();
                control.OnRouteModified(null);
            }

            movingRoute = null;

            // A press that panned the map is not taken as a click.
            if (control.PanDragInfo == null || !control.PanDragInfo.Moved)
            {
                // Applies only when adding routes is allowed and there is no route or it is empty.
                // A missing route is created first, then the clicked location becomes its first
                // point at index 0.
                if (control.GPSRoutes.AllowAddRoute && (control.GPSRoute == null || control.GPSRoute.Count == 0))
                {
                    // Create new route
                    if (control.GPSRoute == null)
                        control.GPSRoutes.CreateNewRoute();
                    IGPSRoute plannedRoute = control.GPSRoute;
                    Point pixel = new Point(
                        e.X - drawContext.DrawRectangle.Width / 2,
                        e.Y - drawContext.DrawRectangle.Height / 2);
                    IGPSLocation gpsLoc = control.MapProvider.PixelToGPS(drawContext.Center,
                        drawContext.ZoomLevel, pixel);
                    // Altitude is stored as undefined, until it is corrected.
                    IGPSPoint gpsPoint = new GPSPoint(gpsLoc.LatitudeDegrees, gpsLoc.LongitudeDegrees, float.NaN);
                    // DateTime.MinValue is used as the time of the single starting point.
                    control.GPSRoutes.InsertRoutePointAtPosition(plannedRoute, 0, System.DateTime.MinValue, gpsPoint);
                    control.Invalidate();
                }
            }

            return false;
        }

        /// <summary>
        /// While dragging, moves the points; otherwise only picks the cursor. Always returns false.
        /// </summary>
        public override bool OnMouseMove(MouseEventArgs e, IMapDrawContext drawContext, out Cursor cursor)
        {
            cursor = null;

            if (movingRoute != null)
            {
                // Move the point the mouse pointer is over
                cursor = cursorMovePoint;

                // Remember current selected, since it may change, and we need to refresh old selected
                List<IMapControlObject> oldSelected = new List<IMapControlObject>(control.Selected.Count);
                oldSelected.AddRange(control.Selected);
                control.RefreshObjects(oldSelected, drawContext);

                // Update info tip position
                InfoBubbleCollection.RedrawInfo redrawInfo = control.InfoBubbles.GetRedrawInfo();

                Point ptCenter = new Point(drawContext.DrawRectangle.Width / 2,
                    drawContext.DrawRectangle.Height / 2);
                // Target location under the pointer, converted from the control pixel to a
                // centre-relative offset first.
                IGPSLocation gpsLoc = control.MapProvider.PixelToGPS(drawContext.Center,
                    drawContext.ZoomLevel, new Point(e.X - ptCenter.X, e.Y - ptCenter.Y));

                // Every selected route point is handed to MoveRoutePoints along with the anchor
                // entry, so a multi-point selection moves together.
                IList<ITimeValueEntry<IGPSPoint>> selectedEntries = new List<ITimeValueEntry<IGPSPoint>>();
                foreach (IMapControlObject mo in control.Selected)
                {
                    if (mo is SelectedGPSRoutePoint)
                        selectedEntries.Add(((SelectedGPSRoutePoint)mo).RouteEntry);
                }
                // These invalidations run once before the move (old segment and marker areas) and
                // once after (new areas), so the old images are erased and the new ones drawn.
                InvalidateMovingSegments(drawContext, selectedEntries);
                InvalidateMovingEntryEnds(drawContext, ptCenter, selectedEntries);

                control.GPSRoutes.MoveRoutePoints(movingRoute, movingEntry, gpsLoc, selectedEntries);

                // Update route extend marker bounds
                CalculateExtendRects(drawContext);

                // Extend bounds were recomputed just above, so the second
                // InvalidateMovingEntryEnds call uses the markers' new positions.
                control.UpdateInfoTips(drawContext);
                redrawInfo.InvalidateChangedRects(control);
                control.RefreshObjects(oldSelected, drawContext);

                InvalidateMovingSegments(drawContext, selectedEntries);
                InvalidateMovingEntryEnds(drawContext, ptCenter, selectedEntries);
            }
            else if (control.Highlight is SelectedGPSRoutePoint)
            {
                // Hovering a segment shows the add cursor because pressing there inserts a point;
                // hovering a point shows the move cursor.
                SelectedGPSRoutePoint spt = (SelectedGPSRoutePoint)control.Highlight;
                if (spt.IsOnRouteSegment)
                    cursor = cursorAddPoint;
                else
                    cursor = cursorMovePoint;
            }
            else if (rectExtendEnd.Contains(e.Location) || rectExtendStart.Contains(e.Location))
            {
                cursor = cursorAddPoint;
            }
            else if (control.PanDragInfo == null || !control.PanDragInfo.Moved)
            {
                // Signals that a click will start a new route, under the same conditions OnMouseUp
                // checks.
                if (control.GPSRoutes.AllowAddRoute && (control.GPSRoute == null || control.GPSRoute.Count == 0))
                {
                    // Add route on first click
                    cursor = cursorAddPoint;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Delete removes selected route points; segment hits in the selection are skipped because
        /// they are not stored points. Returns false when nothing was deleted.
        /// </summary>
        public override bool OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete selected points
                IList<ITimeValueEntry<IGPSPoint>> pointsToDelete = new List<ITimeValueEntry<IGPSPoint>>();
                foreach (IMapControlObject mo in control.Selected)
                {
                    if (mo is SelectedGPSRoutePoint)
                    {
                        SelectedGPSRoutePoint spt = (SelectedGPSRoutePoint)mo;
                        if (!spt.IsOnRouteSegment)
                            pointsToDelete.Add(spt.RouteEntry);
                    }
                }
                if (pointsToDelete.Count > 0)
                {
                    // Highlight and selection are cleared afterwards because they still reference
                    // the deleted entries.
                    control.GPSRoutes.DeleteRoutePoints(pointsToDelete);

                    // Update highlight and selected
                    control.SetHighlightNoRefresh(null);
                    control.Selected = null;
                    control.Invalidate();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Releases the two cursors made in the constructor.
        /// </summary>
        public void Dispose()
        {
            if (cursorAddPoint != null)
                cursorAddPoint.Dispose();
            if (cursorMovePoint != null)
                cursorMovePoint.Dispose();
        }
        #endregion

        #region Private drawing and calculation methods
        /// <summary>
        /// For each moving entry, invalidates the area covering its segments to the previous and
        /// next points. Entries not found in movingRoute (IndexOf gives -1) are skipped, and the
        /// first and last points have only one neighbour. Needs movingRoute to be set, so it is
        /// only called during a drag.
        /// </summary>
        private void InvalidateMovingSegments(IMapDrawContext drawContext, IList<ITimeValueEntry<IGPSPoint>> movingEntries)
        {
            // Refresh route segments around the moving points
            foreach (ITimeValueEntry<IGPSPoint> entry in movingEntries)
            {
                int idx = movingRoute.IndexOf(entry);
                if (idx >= 0)
                {
                    if (idx > 0)
                        InvalidateGPSRect(drawContext, movingRoute[idx - 1].Value, entry.Value);
                    if (idx < movingRoute.Count - 1)
                        InvalidateGPSRect(drawContext, movingRoute[idx + 1].Value, entry.Value);
                }
            }
        }

        /// <summary>
        /// The start marker's position and direction depend on the first two points, and the end
        /// marker's on the last two. Moving any of those requires repainting that marker. Example:
        /// in a 5-point route, moving index 1 repaints the start marker, and moving index 3
        /// repaints the end marker.
        /// </summary>
        private void InvalidateMovingEntryEnds(IMapDrawContext drawContext, Point ptCenter, IList<ITimeValueEntry<IGPSPoint>> entries)
        {
            if (movingRoute.Count > 0)
            {
                {
                    foreach (ITimeValueEntry<IGPSPoint> entry in entries)
                    {
                        // Refresh route extend marker if needed
                        if (entry == movingRoute[0] ||
                            (movingRoute.Count > 1 && entry == movingRoute[1]))
                        {
                            Point ptPixel = control.MapProvider.GPSToPixel(drawContext.Center,
                                drawContext.ZoomLevel, entry.Value);
                            ptPixel.Offset(ptCenter);
                            InvalidatePixelRect(ptPixel, rectExtendStart);
                            // Uses the bounds current at call time: the old ones before the move,
                            // the recomputed ones after.
                            control.Invalidate(rectExtendStart);
                        }

                        if (entry == movingRoute[movingRoute.Count - 1] ||
                            (movingRoute.Count > 1 && entry == movingRoute[movingRoute.Count - 2]))
                        {
                            Point ptPixel = control.MapProvider.GPSToPixel(drawContext.Center,
                                drawContext.ZoomLevel, entry.Value);
                            ptPixel.Offset(ptCenter);
                            InvalidatePixelRect(ptPixel, rectExtendEnd);
                            control.Invalidate(rectExtendEnd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computes the same marker geometry DrawExtendRouteMarker paints, so hit rectangles line
        /// up with the drawn markers; the two must be changed together.
        /// </summary>
        private void CalculateExtendRects(IMapDrawContext drawContext)
        {
            rectExtendStart = Rectangle.Empty;
            rectExtendEnd = Rectangle.Empty;

            if (control.GPSRoute != null)
            {
                IGPSRoute route = control.GPSRoute;
                if (route.Count == 1)
                {
                    Point ptPixel = control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, route[0].Value);
                    ptPixel.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);

                    // Passing the same point twice lets ExtendMarkerRect make up the 12 px
                    // neighbour, giving the same positions Draw uses for a single-point route.
                    rectExtendStart = ExtendMarkerRect(drawContext, ptPixel, ptPixel, false);
                    rectExtendEnd = ExtendMarkerRect(drawContext, ptPixel, ptPixel, true);
                }
                else if (route.Count > 1)
                {
                    Point ptFrom = control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, route[0].Value);
                    Point ptTo = control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, route[1].Value);

                    ptFrom.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);
                    ptTo.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);

                    rectExtendStart = ExtendMarkerRect(drawContext, ptTo, ptFrom, false);

                    ptFrom = control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, route[route.Count - 1].Value);
                    ptTo = control.MapProvider.GPSToPixel(drawContext.Center, drawContext.ZoomLevel, route[route.Count - 2].Value);

                    ptFrom.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);
                    ptTo.Offset(drawContext.DrawRectangle.Width / 2, drawContext.DrawRectangle.Height / 2);

                    rectExtendEnd = ExtendMarkerRect(drawContext, ptTo, ptFrom, true);
                }
            }
        }

        /// <summary>
        /// Square hit bounds of side ptSz around the marker, placed at distance 20 + ptSz / 2 along
        /// the line, as in DrawExtendRouteMarker. Example: ptSz 9 gives distance 24 (integer
        /// division) and a 9×9 rectangle starting 4 px up and left of the marker.
        /// </summary>
        private Rectangle ExtendMarkerRect(IMapDrawContext drawContext, Point ptFrom, Point ptTo, bool bEndPoint)
        {
            int ptSz = control.GPSRoutes.RouteDisplayOptions.DisplayedPointSize(drawContext.Projection,
                drawContext.Center, drawContext.ZoomLevel);

            // Coincident points give no direction, so a neighbour 12 px to one side is
            // substituted: to the left for the end marker, to the right for the start marker.
            if (ptFrom.X == ptTo.X && ptFrom.Y == ptTo.Y)
            {
                if (bEndPoint)
                    ptFrom = new Point(ptTo.X - 12, ptTo.Y);
                else
                    ptFrom = new Point(ptTo.X + 12, ptTo.Y);
            }

            LineF line = new LineF(ptFrom, ptTo);
            PointF ptNew = line.ExtendTo(20 + ptSz / 2);
            // Coordinates are truncated to whole pixels.
            Point ptMarker = new Point((int)ptNew.X, (int)ptNew.Y);

            if (bEndPoint)
                return new Rectangle(ptMarker.X - ptSz / 2, ptMarker.Y - ptSz / 2, ptSz, ptSz);
            else
                return new Rectangle(ptMarker.X - ptSz / 2, ptMarker.Y - ptSz / 2, ptSz, ptSz);
        }

        /// <summary>
        /// Draws an arrow 12 px along the line and the marker at 20 + ptSz / 2, the same distance
        /// ExtendMarkerRect uses for hit testing.
        /// </summary>
        private void DrawExtendRouteMarker(IMapDrawContext drawContext, Point ptFrom, Point ptTo, bool bEndPoint)
        {
            int ptSz = control.GPSRoutes.RouteDisplayOptions.DisplayedPointSize(drawContext.Projection, 
                drawContext.Center, drawContext.ZoomLevel);

            if (ptFrom.X == ptTo.X && ptFrom.Y == ptTo.Y)
            {
                if (bEndPoint)
                    ptFrom = new Point(ptTo.X - 12, ptTo.Y);
                else
                    ptFrom = new Point(ptTo.X + 12, ptTo.Y);
            }

            LineF line = new LineF(ptFrom, ptTo);
            PointF ptNew = line.ExtendTo(12);
            // Start arrows are turned 180 degrees and wrapped into range; for example, 270 becomes
            // 450 and then 90.
            float arrowAngle = line.Angle();
            if (!bEndPoint)
            {
                arrowAngle += 180;
                if (arrowAngle > 360)
                    arrowAngle -= 360;
            }
            // The route colour is drawn fully opaque whatever its stored alpha.
            GPSRoutes.DrawArrow(drawContext, ptNew, arrowAngle,
                Color.FromArgb(255, control.GPSRoutes.RouteDisplayOptions.RouteSettings.RouteColor), false);

            PointF ptNew2 = line.ExtendTo(20 + ptSz / 2);
            Point ptMarker = new Point((int)ptNew2.X, (int)ptNew2.Y);

            DrawExtendRouteMarker(drawContext, ptMarker, ptSz);
        }

        /// <summary>
        /// Paints the marker square centred on ptPixel, using the configured marker shape and
        /// colour. Drawing is skipped when the square lies outside the clip rectangle.
        /// </summary>
        private void DrawExtendRouteMarker(IMapDrawContext drawContext, Point ptPixel, int ptSz)
        {
            Rectangle rect = new Rectangle(
                ptPixel.X - ptSz / 2, ptPixel.Y - ptSz / 2, ptSz, ptSz);

            if (drawContext.ClipRectangle.IntersectsWith(rect))
            {
                Brush brushFill = SelectedGPSRoutePoint.BrushSelectedFill(drawContext,
                    Color.FromArgb(255, control.GPSRoutes.RouteDisplayOptions.RouteSettings.MarkerColor));
                Pen penOutline = SelectedGPSRoutePoint.PenOutline(drawContext, ControlBorder.Border, 1);
                Marker.Draw(drawContext.Graphics,
                    control.GPSRoutes.RouteDisplayOptions.RouteSettings.MarkerShape,
                    penOutline, brushFill, ptPixel, ptSz);
            }
        }
        #endregion
    }
}
