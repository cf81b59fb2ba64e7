using System.Collections.Generic;
using System.Drawing;

using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// A line through GPS points, drawn with the given width in pixels and color.
	/// </summary>
	public class MapPolyline : MapOverlay
	{
		private IList<IGPSPoint> locations;
		private int lineWidth;
		private Color lineColor;

		public MapPolyline(IList<IGPSPoint> locations, int lineWidth, Color lineColor)
		{
			this.locations = locations ?? new List<IGPSPoint>();
			this.lineWidth = lineWidth;
			this.lineColor = lineColor;
		}

		public IList<IGPSPoint> Locations
		{
			get { return locations; }
		}

		public int LineWidth
		{
			get { return lineWidth; }
		}

		public Color LineColor
		{
			get { return lineColor; }
		}
	}
}
