/*
 * Lets the user drag a rectangle on the map to select map objects. A mouse down on empty map
 * creates a SelectRangeInfo, which stores the drag corners as GPS locations. That rectangle is
 * projected back to pixels at the current center and zoom on every draw, move and hit test. Each
 * move repaints the old and new rectangle, hit-tests every layer, merges in the selection held at
 * drag start and redraws only objects whose state changed. Mouse up ends the drag and, unless it
 * was tiny, restores the prior pointer mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Visuals.GPS.PointerMode;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.Common.Visuals.GPS.PointerMode
{
   class MapControlPointerModeSelect : MapControlPointerModeBase, IMapControlPointerMode
   {
      public static Guid ID = new Guid("{d83360ef-afaf-460e-a363-f5763ca439f4}");

      /// <summary>
      /// Non-null only between a mouse down that started a drag and the next mouse up; while it is
      /// null, Draw does nothing and the move and up handlers return false.
      /// </summary>
      SelectRangeInfo selectRangeInfo = null;
      Cursor cursorCrosshair;

      /// <summary>
      /// The crosshair cursor is loaded once here and handed back by every mouse handler through
      /// its out parameter.
      /// </summary>
      internal MapControlPointerModeSelect(MapControl control) : base(control, "Visuals_MapControl_PointerMode_Select_Text", Resources.Image_16_MapPointerSelect)
      {
         cursorCrosshair = ResourceUtils.Cursor(Resources.Cursor_Crosshair);
      }

      #region IMapControlPointerMode Members
      public Guid Id
      {
         get { return ID; }
      }

      /// <summary>
      /// Paints a translucent blue fill (alpha 50) with a 2-pixel outline (alpha 150); the bounds
      /// are recomputed from the GPS corners, so the box follows the map if the center or zoom
      /// differs from drag start. A rectangle with zero or negative width or height draws nothing.
      /// </summary>
      public override void Draw(IMapDrawContext drawContext)
      {
         if (control.MapProvider == null || drawContext.Center == null) return;
         if (selectRangeInfo == null) return;

         Rectangle r = selectRangeInfo.PixelRect(drawContext.DrawRectangle, control.MapProvider, drawContext.Center, drawContext.ZoomLevel);
         if (r.Width > 0 && r.Height > 0)
         {
            using (Brush b = new SolidBrush(Color.FromArgb(50, Color.Blue)))
            {
               using (Pen p = new Pen(Color.FromArgb(150, Color.Blue), 2.0f))
               {
                  drawContext.Graphics.FillRectangle(b, r);
                  drawContext.Graphics.DrawRectangle(p, r);
               }
            }
         }
      }

      /// <summary>
      /// A drag starts only when the press hits no object and Shift is up. Without Ctrl the current
      /// selection is cleared first, so the drag replaces it; with Ctrl the selection is kept in
      /// PriorSelected and the drag adds to it.
      /// </summary>
      public override bool OnMouseDown(MouseEventArgs e, IMapDrawContext drawContext, IMapControlObject hit, out Cursor cursor)
      {
         //Control the cursor:
         cursor = cursorCrosshair;

         if (hit != null) return false;

         //Only allow the selection from normal mouse clicking:
         if ((Control.ModifierKeys & Keys.Shift) == 0)
         {
            //Clear all selection if we are not in the selection mode:
            if ((Control.ModifierKeys & Keys.Control) == 0)
            {
               List<IMapControlObject> unselected = new List<IMapControlObject>(control.Selected.Count);
               // Taken before the selection changes, so that InvalidateChangedRects can compare
               // against it and repaint the bubbles that moved.
               InfoBubbleCollection.RedrawInfo info = control.InfoBubbles.GetRedrawInfo();
               unselected.AddRange(control.Selected);
               control.SetSelectedNoRefresh(new List<IMapControlObject>());
               control.UpdateInfoTips(drawContext);
               control.RefreshObjects(unselected, drawContext);
               info.InvalidateChangedRects(control);
               control.Invalidate();
            }

            // The position is read from Control.MousePosition in screen coordinates and converted
            // to client coordinates, rather than taken from e.
            Point pt = Control.MousePosition;
            selectRangeInfo = new SelectRangeInfo(control.PointToClient(pt), control.ClientRectangle, control.MapProvider, drawContext.Center, drawContext.ZoomLevel);
            selectRangeInfo.PriorSelected.AddRange(control.Selected);
            return true;
         }

         return false;
      }

      /// <summary>
      /// IsEmpty is read before the state is dropped. A plain click or a tiny drag keeps select
      /// mode active, while a larger drag switches back to the prior mode.
      /// </summary>
      public override bool OnMouseUp(MouseEventArgs e, IMapDrawContext drawContext, out Cursor cursor)
      {
         //Make sure our cursor still looks right:
         cursor = cursorCrosshair;

         if (selectRangeInfo != null)
         {
            bool empty = selectRangeInfo.IsEmpty;

            if (selectRangeInfo.Start != null)
            {
               Rectangle rect = selectRangeInfo.PixelRect(control.ClientRectangle, control.MapProvider, drawContext.Center, drawContext.ZoomLevel);
               // The extra pixel makes sure the outline's edge pixels are repainted as well.
               rect.Inflate(1, 1);
               control.Invalidate(rect);
            }
            selectRangeInfo = null;
            
            //If a region was dragged, return to the prior pointer mode:
            if (!empty) control.RestorePriorPointerMode();

            return true;
         }

         return false;
      }

      /// <summary>
      /// The old rectangle is invalidated before SelectTo and the new one after it, so both the
      /// uncovered and the newly covered areas repaint. Any exception in the update is swallowed,
      /// and the method then returns false.
      /// </summary>
      public override bool OnMouseMove(MouseEventArgs e, IMapDrawContext drawContext, out Cursor cursor)
      {
         //Make sure our cursor still looks right:
         cursor = cursorCrosshair;

         if (selectRangeInfo != null && selectRangeInfo.Start != null)
         {
            try
            {
               //Start with an area cleared:
               Point pt = Control.MousePosition;
               Rectangle rect = selectRangeInfo.PixelRect(control.ClientRectangle, control.MapProvider, drawContext.Center, drawContext.ZoomLevel);
               rect.Inflate(1, 1);
               control.Invalidate(rect);

               //Update the selection region:
               selectRangeInfo.SelectTo(control.PointToClient(pt), control.ClientRectangle, control.MapProvider, drawContext.Center, drawContext.ZoomLevel);

               //Update the hit test:
               rect = selectRangeInfo.PixelRect(control.ClientRectangle, control.MapProvider, drawContext.Center, drawContext.ZoomLevel);
               rect.Inflate(1, 1);
               control.Invalidate(rect);

               InfoBubbleCollection.RedrawInfo info = control.InfoBubbles.GetRedrawInfo();

               List<IMapControlObject> selected = new List<IMapControlObject>(drawContext.Selected.Count);
               selected.AddRange(drawContext.Selected);

               List<IMapControlObject> newlySelected = new List<IMapControlObject>();
               foreach (IMapControlLayer layer in control.Layers)
               {
                  ICollection<IMapControlObject> hit = layer.HitTest(selectRangeInfo.PixelRect(control.ClientRectangle, control.MapProvider, drawContext.Center, drawContext.ZoomLevel), drawContext);
                  if (hit != null) newlySelected.AddRange(hit);
               }
               // Objects selected before the drag are added back without duplicates if the
               // rectangle missed them.
               foreach (IMapControlObject obj in selectRangeInfo.PriorSelected)
               {
                  if (!newlySelected.Contains(obj)) newlySelected.Add(obj);
               }
               control.SetSelectedNoRefresh(newlySelected);

               List<IMapControlObject> unselected = new List<IMapControlObject>();
               // Leaves the symmetric difference between the snapshot and drawContext.Selected as
               // read after the update. For snapshot {A, B} and current {B, C}: B is struck from
               // the snapshot, C goes into unselected, and after AddRange the list is {C, A}.
               foreach (IMapControlObject obj in drawContext.Selected)
               {
                  //Test to see if it was still selected, and taking it out of the 
                  //tracking list if it was:
                  if (selected.Contains(obj))
                  {
                     selected.Remove(obj);
                  }
                  else //If not, it was unselected:
                  {
                     unselected.Add(obj);
                  }
               }
               unselected.AddRange(selected);
               control.UpdateInfoTips(drawContext);
               control.RefreshObjects(unselected, drawContext);
               info.InvalidateChangedRects(control);

               return true;
            }
            catch { }
         }

         return false;
      }

      /// <summary>
      /// Corners are kept in GPS form so the box stays fixed to the map; startPoint and endPoint
      /// hold raw client pixels and are used only by IsEmpty.
      /// </summary>
      private class SelectRangeInfo
      {
         public IGPSLocation Start = null;
         public IGPSLocation TopLeft = null;
         public IGPSLocation BottomRight = null;

         public List<IMapControlObject> PriorSelected = new List<IMapControlObject>();

         Point startPoint = new Point();
         Point endPoint = new Point();

         /// <summary>
         /// With no projection, Start stays null, which the move and up handlers check for. The
         /// projection takes pixels relative to the map center: in a 400x300 client, the point
         /// (250,100) becomes (50,-50).
         /// </summary>
         public SelectRangeInfo(Point pt, System.Drawing.Rectangle drawRectangle, IMapProjection projection, IGPSLocation center, double zoomLevel)
         {
            if (projection == null) return;

            this.startPoint = pt;
            this.endPoint = pt;
            pt.Offset(-(drawRectangle.Width / 2), -(drawRectangle.Height / 2));
            this.Start = projection.PixelToGPS(center, zoomLevel, pt);
            this.TopLeft = this.Start;
            this.BottomRight = this.Start;
         }

         public bool IsEmpty
         {
            get
            {
               Point diff = new Point(Math.Abs(startPoint.X - endPoint.X), Math.Abs(startPoint.Y - endPoint.Y));
               // A 5x0 drag is empty because one side is zero, a 2x2 drag is empty because both
               // sides are within 2 pixels, and a 3x1 drag is not empty.
               return diff.X == 0 || diff.Y == 0 || (diff.X <= 2 && diff.Y <= 2);
            }
         }

         /// <summary>
         /// Orders the corners so that TopLeft has the higher latitude and lower longitude,
         /// whatever direction the drag goes.
         /// </summary>
         public void SelectTo(Point pt, System.Drawing.Rectangle drawRectangle, IMapProjection projection, IGPSLocation center, double zoomLevel)
         {
            if (projection == null) return;

            this.endPoint = pt;
            pt.Offset(-(drawRectangle.Width / 2), -(drawRectangle.Height / 2));
            IGPSLocation endPoint = projection.PixelToGPS(center, zoomLevel, pt);

            //Check for nice simple orders first:
            if (endPoint.LatitudeDegrees <= this.Start.LatitudeDegrees && endPoint.LongitudeDegrees >= this.Start.LongitudeDegrees)
            {
               this.TopLeft = this.Start;
               this.BottomRight = endPoint;
            }
            else if (endPoint.LatitudeDegrees >= this.Start.LatitudeDegrees && endPoint.LongitudeDegrees <= this.Start.LongitudeDegrees)
            {
               this.BottomRight = this.Start;
               this.TopLeft = endPoint;
            }
            else //While complicated, might as well do it all:
            {
               // Start (10, 20) and end (12, 25), as latitude and longitude, fail both branches
               // above and give TopLeft (12, 20) and BottomRight (10, 25).
               float highLat = Math.Max(Start.LatitudeDegrees, endPoint.LatitudeDegrees);
               float lowLat = Math.Min(Start.LatitudeDegrees, endPoint.LatitudeDegrees);
               float lowLon = Math.Min(Start.LongitudeDegrees, endPoint.LongitudeDegrees);
               float highLon = Math.Max(Start.LongitudeDegrees, endPoint.LongitudeDegrees);

               this.TopLeft = new GPSLocation(highLat, lowLon);
               this.BottomRight = new GPSLocation(lowLat, highLon);
            }
         }

         /// <summary>
         /// Projects both corners relative to the center and shifts them by half the draw rectangle
         /// into client coordinates. Only X is swapped when reversed, so the height comes out
         /// negative if the top corner projects below the bottom one.
         /// </summary>
         public Rectangle PixelRect(Rectangle drawRectangle, IMapProjection projection, IGPSLocation center, double zoomLevel)
         {
            Point topLeft = projection.GPSToPixel(center, zoomLevel, TopLeft);
            Point bottomRight = projection.GPSToPixel(center, zoomLevel, BottomRight);
            Point offsetPt = new Point(drawRectangle.Width / 2, drawRectangle.Height / 2);
            topLeft.Offset(offsetPt);
            bottomRight.Offset(offsetPt);

            if (topLeft.X > bottomRight.X)
            {
               int swap = topLeft.X;
               topLeft.X = bottomRight.X;
               bottomRight.X = swap;
            }
            return new Rectangle(topLeft, new Size(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y));
         }
      }
      #endregion
   }
}
