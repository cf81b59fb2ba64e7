/*
 * Keeps a set of map polylines and polygons, projects their GPS locations to client pixels, and
 * paints and hit-tests them on the map control. Add and Remove accept only MapPolyline overlays,
 * hook or unhook each one's VisibleChanged event, and repaint the union of the affected pixel
 * rectangles. GetDrawInfo rebuilds a PolylineDrawInfo for every held polyline on each call from
 * the control's projection, center and zoom. It reuses a per-polyline projection cache kept in
 * markersDrawInfo. Draw, HitTest and every invalidation go through GetDrawInfo, so a polyline must
 * still be in the set when its area is invalidated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Drawing;
using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.DrawLayers
{
   internal class MapPolylinesDrawLayer : IMapDrawLayer, IMapOverlayContainer, IDisposable
   {
   #region Private classes

      /// <summary>
      /// Pairs a polyline with its projected client points and their bounding box. The box is
      /// computed once in the constructor, while color and width are read live from the polyline.
      /// </summary>
      private class PolylineDrawInfo
      {
         public PolylineDrawInfo(MapPolyline polyline, Point[] points)
         {
            this.polyline = polyline;
            this.points = points;
            ComputeSize();
         }

         public MapPolyline Polyline
         {
            get { return polyline; }
         }

         public Color LineColor
         {
            get { return polyline.LineColor; }
         }

         public int LineWidth
         {
            get { return polyline.LineWidth; }
         }

         public Point[] Points
         {
            get { return points; }
         }

         public Point Location
         {
            get { return location; }
         }

         public Size Size
         {
            get { return size; }
         }

         /// <summary>
         /// Builds a LineWidth-square box centered on the point and tests it against each
         /// consecutive segment, so a point within about half the line width of the stroke counts.
         /// With fewer than two points there are no segments, and it returns false. Example: width
         /// 4 at (10,10) gives the box (8,8,4,4).
         /// </summary>
         public bool IntersectsWith(Point point)
         {
            Rectangle intersectRect = new Rectangle(point.X - LineWidth / 2, point.Y - LineWidth / 2, LineWidth, LineWidth);
            for (int i = 1; i < points.Length; i++)
            {
               LineF lineF = new LineF(points[i - 1], points[i]);
               if (lineF.Intersects(intersectRect))
                  return true;
            }
            return false;
         }

         /// <summary>
         /// Takes the min and max over all points; size is the corner minus the location. One
         /// point, or points sharing a pixel, give 0x0. Example: (5,2) and (1,7) give location
         /// (1,2) and size 4x5.
         /// </summary>
         private void ComputeSize()
         {
            if (points.Length == 0)
            {
               location = Point.Empty;
               size = Size.Empty;
               return;
            }

            location = new Point(points[0].X, points[0].Y);
            Point corner = new Point(location.X, location.Y);
            for (int i = 1; i < points.Length; i++)
            {
               location.X = System.Math.Min(location.X, points[i].X);
               location.Y = System.Math.Min(location.Y, points[i].Y);

               corner.X = System.Math.Max(corner.X, points[i].X);
               corner.Y = System.Math.Max(corner.Y, points[i].Y);
            }

            size = new Size(corner.X - location.X, corner.Y - location.Y);
         }

         private MapPolyline polyline;
         private Point[] points;

         private Point location;
         private Size size;
      }

   #endregion

   #region Constructors

      public MapPolylinesDrawLayer(IMapControl control, int zOrder)
      {
         this.control = control;
         this.zOrder = zOrder;
      }

   #endregion

   #region IMapDrawLayer Members

      public int ZOrder
      {
         get
         { return zOrder; }
      }

      /// <summary>
      /// Polygons are filled before stroking, so the outline lies on top of the fill. Strokes use
      /// anti-aliasing and round caps and joins, and the caller's smoothing mode is restored in the
      /// finally block even if drawing throws.
      /// </summary>
      public void Draw(IMapDrawContext drawContext)
      {
         if (polylines.Count == 0)
            return;

         List<PolylineDrawInfo> drawInfos = GetVisibleDrawInfo(drawContext.ClipRectangle, polylines.Values);

         SmoothingMode previousSmoothingMode = drawContext.Graphics.SmoothingMode;
         try
         {
            drawContext.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            foreach (PolylineDrawInfo info in drawInfos)
            {
               using (GraphicsPath path = new GraphicsPath())
               {
                  path.AddLines(info.Points);                  

                  if (info.Polyline is MapPolygon)
                  {
                     MapPolygon polygon = (MapPolygon)info.Polyline;
                     using (SolidBrush brush = new SolidBrush(polygon.FillColor))
                     {
                        drawContext.Graphics.FillPath(brush, path);
                     }
                  }

                  using (Pen pen = new Pen(info.LineColor, info.LineWidth))
                  {
                     pen.EndCap = LineCap.Round;
                     pen.StartCap = LineCap.Round;
                     pen.LineJoin = LineJoin.Round;

                     drawContext.Graphics.DrawPath(pen, path);
                  }
               }
            }
         }
         finally
         {
            drawContext.Graphics.SmoothingMode = previousSmoothingMode;
         }
      }

      public void Add(ICollection<IMapOverlay> overlays)
      {
         AddOverlays(overlays);
      }

      public void Remove(ICollection<IMapOverlay> overlays)
      {
         RemoveOverlays(overlays);
      }

      /// <summary>
      /// Returns false when nothing is held. Otherwise it unhooks the handlers and invalidates the
      /// covered area before emptying the set, because GetDrawInfo only yields rectangles for
      /// polylines still held.
      /// </summary>
      public bool Clear()
      {
         if (polylines.Count == 0)
            return false;

         foreach (MapPolyline polyline in polylines.Values)
         {
            if (visibleChangeHandlers.ContainsKey(polyline))
            {
               polyline.VisibleChanged -= visibleChangeHandlers[polyline];
               visibleChangeHandlers.Remove(polyline);
            }
         }

         IList<MapPolyline> invalidateOverlays = new List<MapPolyline>(polylines.Values);

         InvalidateOverlays(invalidateOverlays);

         polylines.Clear();

         markersDrawInfo.Clear();

         return true;
      }

      /// <summary>
      /// Returns the first visible polyline, in dictionary enumeration order, whose stroke lies
      /// near the client point, or null if none does.
      /// </summary>
      public IMapOverlay HitTest(Point ptClient)
      {
         List<PolylineDrawInfo> drawInfos = GetVisibleDrawInfo(control.Control.ClientRectangle, polylines.Values);

         foreach (PolylineDrawInfo drawInfo in drawInfos)
         {
            if (drawInfo.IntersectsWith(ptClient))
               return drawInfo.Polyline;
         }

         return null;
      }

   #endregion

   #region IDisposable Members

      /// <summary>
      /// Clear detaches the VisibleChanged handlers, so the polylines no longer reference this
      /// layer through their events.
      /// </summary>
      public void Dispose()
      {
         Clear();
      }

   #endregion

   #region Helper Methods

      /// <summary>
      /// Skips overlays that are not polylines and polylines already held. Each stored handler is
      /// the exact delegate that was subscribed, so Remove and Clear can unsubscribe it. Returns
      /// whether anything was added.
      /// </summary>
      private bool AddOverlays(ICollection<IMapOverlay> overlays)
      {
         IList<MapPolyline> addedOverlays = new List<MapPolyline>();

         foreach (IMapOverlay overlay in overlays)
         {
            EventHandler changedHandler = null;
            if (overlay is MapPolyline)
            {
               MapPolyline polyline = (MapPolyline)overlay;
               if (!polylines.ContainsKey(polyline))
               {
                  polylines.Add(polyline, polyline);

                  if (changedHandler == null)
                     changedHandler = delegate(object sender, EventArgs e)
                        {
                           InvalidatePolylineRect(polyline, GetDrawInfo());
                        };

                  polyline.VisibleChanged += changedHandler;
                  visibleChangeHandlers.Add(polyline, changedHandler);

                  addedOverlays.Add(polyline);
               }
            }
         }
         if (addedOverlays.Count == 0)
            return false;

         // Drops every cached projection; GetDrawInfo rebuilds entries lazily on the next call.
         markersDrawInfo.Clear();

         InvalidateOverlays(addedOverlays);

         return true;
      }

      private bool RemoveOverlays(ICollection<IMapOverlay> overlays)
      {
         IList<MapPolyline>  removedOverlays = new List<MapPolyline>();

         foreach (IMapOverlay overlay in overlays)
         {
            if (overlay is MapPolyline)
            {
               MapPolyline polyline = (MapPolyline)overlay;
               if (polylines.ContainsKey(polyline))
               {
                  if (visibleChangeHandlers.ContainsKey(polyline))
                  {
                     polyline.VisibleChanged -= visibleChangeHandlers[polyline];
                     visibleChangeHandlers.Remove(polyline);
                  }

                  removedOverlays.Add(polyline);
               }
            }
         }
         if (removedOverlays.Count == 0)
            return false;

         // Must run before the removal below, since GetPixelRect finds only polylines that are
         // still in the set.
         InvalidateOverlays(removedOverlays);

         foreach (MapPolyline invalidOverlay in removedOverlays)
			polylines.Remove(invalidOverlay);

         markersDrawInfo.Clear();

         return true;
      }

      /// <summary>
      /// Unions the inflated rectangles of the given polylines. Polylines without draw info give an
      /// empty rectangle and are skipped; if none contribute, nothing is invalidated. Example:
      /// (0,0,10,10) and (20,5,5,5) give left 0, top 0, right 25 and bottom 15, so (0,0,25,15) is
      /// invalidated.
      /// </summary>
      private void InvalidateOverlays(IList<MapPolyline> overlays)
      {
         int top = int.MaxValue, bottom = int.MinValue;
         int left = int.MaxValue, right = int.MinValue;

         IDictionary<MapPolyline, PolylineDrawInfo> drawInfo = GetDrawInfo();

         foreach (MapPolyline polyline in overlays)
         {
            Rectangle rect = GetPixelRect(polyline, drawInfo);
            if (!rect.IsEmpty)
            {
               top = System.Math.Min(top, rect.Top);
               bottom = System.Math.Max(bottom, rect.Bottom);
               left = System.Math.Min(left, rect.Left);
               right = System.Math.Max(right, rect.Right);
            }
         }

         if (top == int.MaxValue || left == int.MaxValue)
            return;

         control.Control.Invalidate(new Rectangle(left, top, right - left, bottom - top));
      }

      /// <summary>
      /// Projected points are relative to the map center, so half the client size is added to turn
      /// them into client coordinates. Example: an 800x600 client gives an offset of (400,300),
      /// moving (-10,5) to (390,305). Polylines with no locations get no entry.
      /// </summary>
      private IDictionary<MapPolyline, PolylineDrawInfo> GetDrawInfo()
      {
         if (polylines.Count == 0)
            return new Dictionary<MapPolyline, PolylineDrawInfo>();

         Dictionary<MapPolyline, PolylineDrawInfo> drawInfo = new Dictionary<MapPolyline, PolylineDrawInfo>();
         Point drawOffset = new Point(control.Control.ClientRectangle.Width / 2, control.Control.ClientRectangle.Height / 2);
         foreach (MapPolyline polyline in polylines.Values)
         {
            if (polyline.Locations.Count > 0)
            {
               if (!markersDrawInfo.ContainsKey(polyline))
                  markersDrawInfo.Add(polyline, new CachedGPSLocationsDrawInfo(PolylineLocations(polyline)));

               // The cache is keyed by polyline and created on first use; the current projection,
               // center and zoom are passed in on every call.
               GPSLocationsDrawInfo gpsLoc = markersDrawInfo[polyline].GetDrawInfo(control.MapProjection, control.Center, control.Zoom);

               Point[] points = new Point[gpsLoc.Locations.Count];
               for (int i = 0; i < gpsLoc.Locations.Count; i++)
               {
                  points[i] = new Point(gpsLoc.LocationPoints[i].X, gpsLoc.LocationPoints[i].Y);
                  points[i].Offset(drawOffset);
               }

               PolylineDrawInfo info = new PolylineDrawInfo(polyline, points);

               // Fix issue in PolylineDrawInfo where size can be Size.Empty if the polyline
               // contains one point, or all points are in the same pixel rect;
               if (info.Size.Width < 1 && info.Size.Height < 1)
               {
                  // Replaces the points with a one-pixel horizontal segment. This gives width 1,
                  // so GetPixelRect returns a non-empty rectangle and IntersectsWith has a segment
                  // to test.
                  points = new Point[2];
                  points[0] = info.Points[0];
                  points[1] = new Point(points[0].X + 1, points[0].Y);

                  info = new PolylineDrawInfo(polyline, points);
               }

               drawInfo.Add(polyline, info);
            }
         }
         return drawInfo;
      }

      /// <summary>
      /// Wraps the locations as time-value entries with elapsed seconds 0, 1, 2 and so on, the
      /// input form the GPS location draw info takes.
      /// </summary>
      private static IList<ITimeValueEntry<IGPSPoint>> PolylineLocations(MapPolyline polyline)
      {
         IList<ITimeValueEntry<IGPSPoint>> entries = new List<ITimeValueEntry<IGPSPoint>>();
         uint elapsedSeconds = 0;
         foreach (IGPSPoint point in polyline.Locations)
         {
            entries.Add(new TimeValueEntry<IGPSPoint>(elapsedSeconds, point));

            elapsedSeconds++;
         }
         return entries;
      }

      /// <summary>
      /// Returns the freshly built draw info of the held polylines whose Visible flag is set.
      /// </summary>
      private List<PolylineDrawInfo> GetVisibleDrawInfo(Rectangle clipRect, IEnumerable<MapPolyline> polylines)
      {
         IDictionary<MapPolyline, PolylineDrawInfo> allInfo = GetDrawInfo();
         List<PolylineDrawInfo> visibleInfo = new List<PolylineDrawInfo>();
         foreach (PolylineDrawInfo info in allInfo.Values)
         {
            if (info.Polyline.Visible)
               visibleInfo.Add(info);
         }
         return visibleInfo;
      }

      private void InvalidatePolylineRect(MapPolyline polyline, IDictionary<MapPolyline, PolylineDrawInfo> drawInfo)
      {
         Rectangle rect = GetPixelRect(polyline, drawInfo);
         if (!rect.IsEmpty)
            control.Control.Invalidate(rect);
      }

      /// <summary>
      /// Grows the bounding box by the line width plus 2 on every side. Example: box (100,50,20,10)
      /// with width 3 becomes (95,45,30,20). Returns Rectangle.Empty for polylines without draw
      /// info.
      /// </summary>
      private Rectangle GetPixelRect(MapPolyline polyline, IDictionary<MapPolyline, PolylineDrawInfo> drawInfo)
      {
         if (drawInfo.ContainsKey(polyline))
         {
            PolylineDrawInfo info = drawInfo[polyline];
            Rectangle rect = new Rectangle(info.Location, info.Size);             
            rect.Inflate(info.LineWidth + 2, info.LineWidth + 2);
            return rect;
         }

         return Rectangle.Empty;
      }
   #endregion

   #region Private members

      IMapControl control;
		int zOrder;
		/// <summary>
		/// Used as a set, with each polyline as both key and value.
		/// </summary>
		IDictionary<MapPolyline, MapPolyline> polylines = new Dictionary<MapPolyline, MapPolyline>();
      /// <summary>
      /// The delegate subscribed to each polyline's VisibleChanged, needed to unsubscribe it later.
      /// </summary>
      IDictionary<IMapOverlay, EventHandler> visibleChangeHandlers = new Dictionary<IMapOverlay, EventHandler>();
      /// <summary>
      /// Per-polyline projection cache, emptied on every successful add or remove and on clear.
      /// </summary>
      IDictionary<MapPolyline, CachedGPSLocationsDrawInfo> markersDrawInfo = new Dictionary<MapPolyline, CachedGPSLocationsDrawInfo>();

   #endregion
   }
}
