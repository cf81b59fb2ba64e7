using System.Drawing;

namespace DravoVanSoftware.Common.Visuals
{
	/// <summary>
	/// Draws a point marker of a chosen shape centred on a point; size is its width and height in
	/// pixels. The pen (outline) may be null.
	/// </summary>
	public static class Marker
	{
		public enum Type
		{
			Circle,
			Square,
			Diamond,
			Triangle
		}

		public static void Draw(Graphics graphics, Type shape, Pen pen, Brush brush, Point center, int size)
		{
			Rectangle rect = new Rectangle(center.X - size / 2, center.Y - size / 2, size, size);
			switch (shape)
			{
				case Type.Square:
					if (brush != null) graphics.FillRectangle(brush, rect);
					if (pen != null) graphics.DrawRectangle(pen, rect);
					break;
				case Type.Diamond:
					DrawPolygon(graphics, pen, brush, new Point[] {
						new Point(center.X, rect.Top), new Point(rect.Right, center.Y),
						new Point(center.X, rect.Bottom), new Point(rect.Left, center.Y) });
					break;
				case Type.Triangle:
					DrawPolygon(graphics, pen, brush, new Point[] {
						new Point(center.X, rect.Top), new Point(rect.Right, rect.Bottom), new Point(rect.Left, rect.Bottom) });
					break;
				default:
					if (brush != null) graphics.FillEllipse(brush, rect);
					if (pen != null) graphics.DrawEllipse(pen, rect);
					break;
			}
		}

		private static void DrawPolygon(Graphics graphics, Pen pen, Brush brush, Point[] points)
		{
			if (brush != null) graphics.FillPolygon(brush, points);
			if (pen != null) graphics.DrawPolygon(pen, points);
		}
	}
}
