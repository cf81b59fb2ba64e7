/*
 * Keeps a set of info bubbles, each tied to a data object and an anchor rectangle, and works out
 * where to draw each bubble so the bubbles do not overlap each other or the anchors. Each add, or
 * each change of boundary, reruns the layout unless BeginUpdate has paused it; EndUpdate then runs
 * it once. Layout starts each bubble centred on its anchor and hands the bubbles and the locked
 * anchors to an iterative push loop that spreads out overlapping rectangles. Drawing looks up the
 * placed rectangle by data object. A RedrawInfo snapshot taken before a change lists which bubble
 * areas must be repainted afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals.Drawing;

namespace DravoVanSoftware.Common.Visuals
{
  internal class InfoBubbleCollection
  {
    #region Private members
    /// <summary>
    /// While false, CalculateInfoRects returns at once; only EndUpdate sets it back to true.
    /// </summary>
    private bool bRecalculate = true;
    /// <summary>
    /// An empty boundary means no limit: every bubble is placed and none is clamped.
    /// </summary>
    private Rectangle boundary = Rectangle.Empty;
    private IList<InfoBubble> infos = new List<InfoBubble>();
    /// <summary>
    /// Placed rectangle for each bubble whose anchor touched the boundary at the last layout;
    /// bubbles outside it have no entry.
    /// </summary>
    private IDictionary<InfoBubble,Rectangle> infoRects = new Dictionary<InfoBubble,Rectangle>();
    #endregion

    #region Properties
    public Rectangle Boundary
    {
      get { return boundary; }
      set
      {
        if (!boundary.Equals(value))
        {
          boundary = value;
          CalculateInfoRects();
        }
      }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Empties both lists directly without a layout pass, so this also works between BeginUpdate
    /// and EndUpdate.
    /// </summary>
    public void Clear()
    {
      infos.Clear();
      infoRects.Clear();
    }

    /// <summary>
    /// Any earlier bubble for the same data object (compared by reference) is removed first, so
    /// each data object appears at most once.
    /// </summary>
    public void AddInfo(object data, Rectangle anchorRect, Size size)
    {
      if (data == null) return;
      InternalRemoveInfo(data);
      infos.Add(new InfoBubble(data,anchorRect,size));
      CalculateInfoRects();
    }

    /// <summary>
    /// Returns Rectangle.Empty for null, for unknown data and for bubbles left out because their
    /// anchor lay outside the boundary.
    /// </summary>
    public Rectangle InfoRect(object data)
    {
      if (data == null) return Rectangle.Empty;
      foreach (KeyValuePair<InfoBubble,Rectangle> p in infoRects)
      {
        if (p.Key.Data == data) return p.Value;
      }
      return Rectangle.Empty;
    }
    
    public void DrawBackground(Graphics graphics, Rectangle clipRect, Color borderColor, Color fillColor, object data)
    {
      if (data == null)
        return;
      foreach (KeyValuePair<InfoBubble, Rectangle> p in infoRects)
      {
        if (p.Key.Data == data)
        {
          Rectangle rect = p.Value;
          Rectangle anchorRect = p.Key.AnchorRect;
          // Area covering both the bubble and its anchor; painting is skipped when the clip area
          // misses it.
          Rectangle boundsRect = Rectangle.FromLTRB(Math.Min(rect.Left, anchorRect.Left), Math.Min(rect.Top, anchorRect.Top), Math.Max(rect.Right, anchorRect.Right), Math.Max(rect.Bottom, anchorRect.Bottom));
          if (clipRect.IntersectsWith(boundsRect))
          {
            Region oldClip = graphics.Clip;
            Region tmpClip = graphics.Clip.Clone();
            // Excluding the bubble from the clip keeps the translucent fill (alpha 120) outside
            // the bubble, so it only shades the link between bubble and anchor.
            tmpClip.Exclude(rect);
            graphics.Clip = tmpClip;
            using (Brush fillBrush = new SolidBrush(Color.FromArgb(120, fillColor)))
            {
              Rectangle top = rect;
              Rectangle left = rect;
              Rectangle bottom = rect;
              Rectangle right = rect;
              // Each of these four holds whichever of bubble and anchor reaches furthest on that
              // side; the polygon walks round them clockwise, inset by 2 pixels.
              if (anchorRect.Top < top.Top) top = anchorRect;
              if (anchorRect.Left < left.Left) left = anchorRect;
              if (anchorRect.Bottom > bottom.Bottom) bottom = anchorRect;
              if (anchorRect.Right > right.Right) right = anchorRect;

              List<PointF> points = new List<PointF>();
              points.Add(new PointF(top.Left + 2, top.Top + 2));
              points.Add(new PointF(top.Right - 2, top.Top + 2));
              // The right side gets one corner when the rightmost rectangle is also the top or
              // bottom one, and two corners when it is neither.
              if ((right == top) && (right != bottom))
                points.Add(new PointF(right.Right - 2, right.Bottom - 2));
              else if ((right == bottom) && (right != top))
                points.Add(new PointF(right.Right - 2, right.Top + 2));
              else if ((right != top) && (right != bottom))
              {
                points.Add(new PointF(right.Right - 2, right.Top + 2));
                points.Add(new PointF(right.Right - 2, right.Bottom - 2));
              }
              points.Add(new PointF(bottom.Right, bottom.Bottom - 2));
              points.Add(new PointF(bottom.Left + 2, bottom.Bottom - 2));
              // The left side follows the same rule as the right, walking back upwards.
              if ((left == top) && (left != bottom))
                points.Add(new Point(left.Left + 2, left.Bottom - 2));
              else if ((left == bottom) && (left != top))
                points.Add(new PointF(left.Left + 2, left.Top + 2));
              else if ((left != top) && (left != bottom))
              {
                points.Add(new PointF(left.Left + 2, left.Bottom - 2));
                points.Add(new PointF(left.Left + 2, left.Top + 2));
              }
              graphics.FillPolygon(fillBrush, points.ToArray());
            }
            // The clip is restored so later drawing is not limited to the area outside this
            // bubble.
            graphics.Clip = oldClip;
          }
          return;
        }
      }
    }
    
    public void DrawInfoBubble(Graphics graphics, Rectangle clipRect, Color borderColor, Color fillColor, object data)
    {
      if (data == null)
        return;
      foreach (KeyValuePair<InfoBubble,Rectangle> p in infoRects)
      {
        if (p.Key.Data == data)
        {
          Rectangle boundsRect = p.Value;
          if (clipRect.IntersectsWith(boundsRect))
          {
            ControlBorder.DrawBorder(graphics,p.Value,ControlBorder.Style.TickBubble,borderColor,fillColor);
          }
          return;
        }
      }
    }
    
    /// <summary>
    /// Pauses layout so many AddInfo calls cost one layout pass, run by the matching EndUpdate.
    /// </summary>
    public void BeginUpdate()
    {
      bRecalculate = false;
    }
    
    public void EndUpdate()
    {
      if (!bRecalculate)
      {
        bRecalculate = true;
        CalculateInfoRects();
      }
    }
    
    /// <summary>
    /// Take this before changing the collection; the returned object compares the old placement
    /// with the new one afterwards.
    /// </summary>
    public RedrawInfo GetRedrawInfo()
    {
      return new RedrawInfo(this);
    }
    #endregion

    #region Private methods
    private bool InternalRemoveInfo(object data)
    {
      // Removes only the last match; AddInfo never stores two bubbles for one data object, so one
      // is enough.
      for (int i=infos.Count-1; i >= 0; i--)
      {
        if (infos[i].Data == data)
        {
          infos.RemoveAt(i);
          return true;
        }
      }
      return false;
    }

    private void CalculateInfoRects()
    {
      if (!bRecalculate)
        return;
      List<InfoBubble> bubbles = new List<InfoBubble>();
      List<RectangleF> rects = new List<RectangleF>();
      List<PushConstraint> constraints = new List<PushConstraint>();
      foreach (InfoBubble info in infos)
      {
        Rectangle anchor = info.AnchorRect;
        // Example: anchor (10,10,20x20) has centre (20,20); a 30x10 bubble starts at (5,15),
        // centred on it.
        if ((boundary.IsEmpty) || (anchor.IntersectsWith(boundary)))
        {
          Point p = new Point((anchor.Left + anchor.Right) / 2, (anchor.Top + anchor.Bottom) / 2);
          Size size = info.Size;
          p.Offset(-size.Width / 2, -size.Height / 2);
          bubbles.Add(info);
          rects.Add(new RectangleF(p, size));
          constraints.Add(PushConstraint.None);
        }
      }
      // Old placements are dropped even when nothing is placed, so an empty result clears every
      // bubble.
      infoRects.Clear();
      if (bubbles.Count == 0)
        return;
      // Anchors are appended after the bubble rectangles, so index i below 'bubbles.Count' still
      // maps to bubble i; locked anchors push bubbles but never move.
      foreach (InfoBubble info in bubbles)
      {
        rects.Add(info.AnchorRect);
        constraints.Add(PushConstraint.Locked);
      }
      PushRects(rects, constraints, boundary);
      for (int i = 0; i < bubbles.Count; i++)
      {
        // The float positions are truncated to whole pixels by the casts.
        infoRects.Add(bubbles[i], new Rectangle((int)rects[i].Location.X, (int)rects[i].Location.Y, (int)rects[i].Size.Width, (int)rects[i].Size.Height));
      }
    }

    /// <summary>
    /// Spread out an array of rectangles using a number of constraints.
    /// </summary>
    /// <param name="rects">List of rectangles to move away from one another</param>
    /// <param name="constraints">List of contraints on the rectangles correlated by index</param>
    /// <param name="boundary">The boundary to keep the rectangles in</param>
    private static void PushRects(List<RectangleF> rects, List<PushConstraint> constraints, Rectangle boundary)
    {
      // At most 300 rounds; 'i' is set to 0 to stop early when nothing moved or a rectangle passed
      // ±2000.
      for (int i = 300; i > 0; i--)
      {
        List<RectangleF> oldRects = new List<RectangleF>(rects.Count);
        foreach (RectangleF r in rects)
          oldRects.Add(new RectangleF(r.Location, r.Size));
        // Group the overlapping rects
        List<List<int>> groups = new List<List<int>>();
        // Each rectangle joins the first group holding any rectangle it overlaps, or starts a new
        // group; groups are not merged, so one overlap chain can span several groups.
        for (int j = 0; j < rects.Count; j++)
        {
          RectangleF r = rects[j];
          List<int> match = null;
          foreach (List<int> list in groups)
          {
            foreach (int k in list)
            {
              RectangleF r2 = rects[k];
              if (r.IntersectsWith(r2))
              {
                match = list;
                break;
              }
            }
            if (match != null)
              break;
          }
          if (match != null)
            match.Add(j);
          else
          {
            List<int> list = new List<int>(1);
            list.Add(j);
            groups.Add(list);
          }
        }
        // Move the rects independently of one another based on their constraints
        foreach (List<int> group in groups)
        {
          // Skip rects that are all locked
          bool bAllLocked = true;
          foreach (int j in group)
          {
            if (constraints[j] != PushConstraint.Locked)
            {
              bAllLocked = false; break;
            }
          }
          // Single rectangles and groups of only locked anchors have nothing to push apart.
          if ((group.Count > 1) && (!bAllLocked))
          {
            List<PointF> oldCenters = new List<PointF>();
            PointF center = new PointF(0, 0);
            // Find the center of the overlapping group
            foreach (int j in group)
            {
              RectangleF r = rects[j];
              // Half sizes are truncated to whole numbers, so centres sit on integer offsets from
              // the corner.
              PointF c = new PointF(r.Left + (int)(r.Width / 2), r.Top + (int)(r.Height / 2));
              oldCenters.Add(c);
              center.X += c.X;
              center.Y += c.Y;
            }

            center.X /= group.Count;
            center.Y /= group.Count;
            // Fixed offsets used in turn, wrapping round, for rectangles whose centre equals the
            // group centre, where no direction away from it exists; they spread such rectangles in
            // different directions.
            PointF[] mods = new PointF[] { new PointF(-3.0f, 0.5f), new PointF(3.0f, 3.0f),new PointF(0.0f, -3.0f),new PointF(-3.0f, 3.0f),new PointF(3.0f, 0.0f),new PointF(-3.0f, -3.0f),new PointF(0.0f, 3.0f),new PointF(3.0f, -3.0f) };
            int modIndex = 0;
            // Push the point the new center, unless the point has its own center, then extend past the center
            for (int j = 0; j < group.Count; j++)
            {
              int k = group[j];
              PushConstraint constraint = constraints[k];
              if (constraint != PushConstraint.Locked)
              {
                RectangleF r = rects[k];
                PointF newCenter;
                if ((center.X == oldCenters[j].X) && (center.Y == oldCenters[j].Y))
                {
                  newCenter = new PointF(center.X + mods[modIndex].X, center.Y + mods[modIndex].Y);
                  modIndex++;
                  if (modIndex >= mods.Length)
                    modIndex = 0;
                }
                else
                {
                  // Otherwise the rectangle moves to the point LineF.ExtendTo(3.0f) gives on the
                  // line from the group centre through its own centre.
                  LineF line = new LineF(center, oldCenters[j]);
                  newCenter = line.ExtendTo(3.0f);
                }
                // Vertical keeps the old Y, so the move is horizontal only; Horizontal keeps the
                // old X.
                if (constraint == PushConstraint.Vertical)
                  newCenter.Y = oldCenters[j].Y;
                if (constraint == PushConstraint.Horizontal)
                  newCenter.X = oldCenters[j].X;
                r.Offset(newCenter.X - oldCenters[j].X, newCenter.Y - oldCenters[j].Y);
                if (!boundary.IsEmpty)
                {
                  // Right and bottom limits go first and left and top last, so a rectangle larger
                  // than the boundary ends at its left/top edge. Example: boundary 0..100 and
                  // width 120 give X = min(X,-20), then max(that,0) = 0.
                  r.X = Math.Min(r.X, boundary.Right - r.Width);
                  r.Y = Math.Min(r.Y, boundary.Bottom - r.Height);
                  r.X = Math.Max(r.X, boundary.Left);
                  r.Y = Math.Max(r.Y, boundary.Top);
                }
                rects[k] = r;
              }
            }
          }
        }
        // Stop if no movement occurred
        bool bChanged = false;
        for (int j = 0; j < rects.Count;j++ )
        {
          RectangleF r = rects[j];
          RectangleF old = oldRects[j];
          if ((r.X != old.X) || (r.Y != old.Y))
          {
            rects[j] = r;
            bChanged = true;
          }
          if ((r.X < -2000) || (r.X > 2000) || (r.Y < -2000) || (r.Y > 2000))
            i = 0;
        }
        if (!bChanged)
          i = 0;
      }
    }
    #endregion

    #region Nested classes
    /// <summary>
    /// Snapshot of placed rectangles keyed by data object, used to find areas to repaint after a
    /// change.
    /// </summary>
    public class RedrawInfo
    {
      private InfoBubbleCollection infos;
      private IDictionary<object,KeyValuePair<InfoBubble,Rectangle>> existingRects = new Dictionary<object,KeyValuePair<InfoBubble,Rectangle>>();
      public RedrawInfo(InfoBubbleCollection infos)
      {
        this.infos = infos;
        foreach (KeyValuePair<InfoBubble,Rectangle> p in infos.infoRects)
          existingRects.Add(p.Key.Data,new KeyValuePair<InfoBubble,Rectangle>(p.Key,p.Value));
      }

      /// <summary>
      /// Each changed area is widened to cover its anchor as well, matching the area DrawBackground
      /// paints.
      /// </summary>
      public void InvalidateChangedRects(Control control)
      {
        IDictionary<InfoBubble, Rectangle> changedRects = ChangedRects;
        foreach (KeyValuePair<InfoBubble, Rectangle> p in changedRects)
        {
          Rectangle old = p.Value;
          Rectangle anchor = p.Key.AnchorRect;
          Point p1 = new Point(Math.Min(old.Left, anchor.Left), Math.Min(old.Top, anchor.Top));
          Point p2 = new Point(Math.Max(old.Right, anchor.Right), Math.Max(old.Bottom, anchor.Bottom));
          Rectangle toInvalidate = new Rectangle(p1, new Size(p2.X - p1.X, p2.Y - p1.Y));
          control.Invalidate(toInvalidate);
        }
      }

      /// <summary>
      /// Lists moved bubbles twice (old and new place), new bubbles once at the new place, and
      /// vanished bubbles once at the old place; unchanged bubbles are left out.
      /// </summary>
      public IDictionary<InfoBubble,Rectangle> ChangedRects
      {
        get
        {
          // Works on a copy, removing matched entries so what remains afterwards is only the
          // bubbles that have gone.
          IDictionary<object,KeyValuePair<InfoBubble,Rectangle>> oldRects = new Dictionary<object,KeyValuePair<InfoBubble,Rectangle>>();
          foreach (KeyValuePair<object,KeyValuePair<InfoBubble,Rectangle>> p in existingRects)
            oldRects.Add(p.Key,p.Value);
          IDictionary<InfoBubble, Rectangle> newRects = infos.infoRects;
          IDictionary<InfoBubble, Rectangle> drawRects = new Dictionary<InfoBubble, Rectangle>();
          foreach (KeyValuePair<InfoBubble, Rectangle> p in newRects)
          {
            if (oldRects.ContainsKey(p.Key.Data))
            {
              KeyValuePair<InfoBubble, Rectangle> oldInfo = oldRects[p.Key.Data];
              if (!oldInfo.Value.Equals(p.Value))
              {
                drawRects.Add(oldInfo.Key, oldInfo.Value);
                drawRects.Add(p.Key, p.Value);
              }
              oldRects.Remove(p.Key.Data);
            }
            else
              drawRects.Add(p.Key, p.Value);
          }
          foreach (KeyValuePair<InfoBubble,Rectangle> p in oldRects.Values)
          {
            drawRects.Add(p.Key,p.Value);
          }
          return drawRects;
        }
      }
    }
    
    public class InfoBubble
    {
      private object data;
      private Rectangle anchorRect;
      private Size size;

      public InfoBubble(object data, Rectangle anchorRect, Size size)
      {
        this.data = data;
        this.anchorRect = anchorRect;
        this.size = size;
      }

      public object Data { get { return data; } }
      public Rectangle AnchorRect { get { return anchorRect; } set { anchorRect = value; } }
      public Size Size { get { return size; } set { size = value; } }
    }

    /// <summary>
    /// Tells PushRects how a rectangle may move: freely, along one axis only, or not at all.
    /// </summary>
    private enum PushConstraint
    {
      None,
      Vertical,
      Horizontal,
      Locked
    }
    #endregion
  }
}
