using System.Collections.Generic;
using System.Drawing;

using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// A closed area: the outline as a polyline, filled with FillColor.
	/// </summary>
	public class MapPolygon : MapPolyline
	{
		private Color fillColor;

		public MapPolygon(IList<IGPSPoint> locations, int lineWidth, Color lineColor, Color fillColor)
			: base(locations, lineWidth, lineColor)
		{
			this.fillColor = fillColor;
		}

		public Color FillColor
		{
			get { return fillColor; }
		}
	}
}
