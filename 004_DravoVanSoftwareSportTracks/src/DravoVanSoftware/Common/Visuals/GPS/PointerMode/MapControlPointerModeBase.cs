/*
 * Base for map pointer modes: it holds the MapControl, a resource id for the mode's display name
 * and a tool image. Its virtual hooks for entering and leaving the mode, drawing, focus loss,
 * mouse and key events do nothing by default, and the mouse hooks set a null cursor and return
 * false, so a subclass overrides only what it handles. Its helpers repaint the area spanning two
 * GPS locations or two pixel positions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;

namespace DravoVanSoftware.Common.Visuals.GPS.PointerMode
{
  internal class MapControlPointerModeBase
  {
    protected MapControl control;
    private string nameResourceId;
    private Image toolImage;

    public MapControlPointerModeBase(MapControl control, string nameResourceId, Image toolImage)
    {
      this.control = control;
      this.nameResourceId = nameResourceId;
      this.toolImage = toolImage;
    }

    public string Name
    {
      // The name is looked up in the resources by id on each read.
      get { return DravoVanSoftware.SportTracks.Properties.Resources.ResourceManager.GetString(nameResourceId); }
    }

    public Image ToolImage
    {
      get { return toolImage; }
    }

    public virtual void EnterMode() {}
    public virtual void ExitMode() {}
    public virtual void Draw(IMapDrawContext drawContext) { }
    public virtual void OnLostFocus(IMapDrawContext drawContext) { }
    public virtual bool OnMouseDown(MouseEventArgs e, IMapDrawContext drawContext, IMapControlObject hit, out Cursor cursor)
    {
      cursor = null;
      return false;
    }
    public virtual bool OnMouseUp(MouseEventArgs e, IMapDrawContext drawContext, out Cursor cursor)
    {
      cursor = null;
      return false;
    }
    public virtual bool OnMouseMove(MouseEventArgs e, IMapDrawContext drawContext, out Cursor cursor)
    {
      cursor = null;
      return false;
    }
    public virtual bool OnKeyDown(KeyEventArgs e) { return false; }

    protected void InvalidateGPSRect(IMapDrawContext drawContext, DravoVanSoftware.Common.Data.GPS.IGPSLocation location1, DravoVanSoftware.Common.Data.GPS.IGPSLocation location2)
    {
      // Both locations are projected around drawContext.Center at the current zoom, and then
      // shifted by half the draw rectangle's width and height so they become draw-rectangle pixel
      // coordinates.
      Point pt1 = ((IMapProjection)control.MapProvider).GPSToPixel(
          drawContext.Center, drawContext.ZoomLevel, location1);
      Point pt2 = ((IMapProjection)control.MapProvider).GPSToPixel(
          drawContext.Center, drawContext.ZoomLevel, location2);
      Point offset = new Point(drawContext.DrawRectangle.Width / 2,
          drawContext.DrawRectangle.Height / 2);
      pt1.Offset(offset); pt2.Offset(offset); 
      InvalidatePixelRect(pt1, pt2);
    }

    protected void InvalidatePixelRect(Point pt1, Point pt2)
    {
      // Identical points still repaint the border around them, where the point is drawn.
      InvalidatePixelRect(pt1, new Rectangle(pt2, Size.Empty));
    }

    protected void InvalidatePixelRect(Point pt1, Rectangle rect2)
    {
      // The margin keeps the drawn point or line edge inside the repainted area: 3 pixels, widened
      // to 9 when route arrows are shown.
      int border = 3;
      if (control.GPSRoutes.RouteDisplayOptions.RouteSettings.ShowRouteArrows) border += 6;

      // With pt1 (10,10), an empty rect2 at (20,5) and border 3, the box is x 7..23 and y 2..13,
      // giving Rectangle(7,2,16,11).
      int minx = Math.Min(pt1.X - border, rect2.Left - border);
      int miny = Math.Min(pt1.Y - border, rect2.Top - border);
      int maxx = Math.Max(pt1.X + border, rect2.Right + border);
      int maxy = Math.Max(pt1.Y + border, rect2.Bottom + border);
      int w = maxx - minx, h = maxy - miny;
      // The margin is already included in the box, so with border zero the invalidated rectangle
      // is exactly that box.
      border = 0;
      control.Invalidate(new Rectangle(minx - border, miny - border, w + border * 2, h + border * 2));
    }
  }
}
