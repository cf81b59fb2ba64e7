using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoVanSoftware.Common.Visuals.Chart
{
	/// <summary>
	/// A band across the plot from Low to High of its axis, e.g. a zone, with its name at the
	/// edge and optional border lines.
	/// </summary>
	public class AxisStripe
	{
		private float low;
		private float high;
		private Color fillColor;
		private Color lineColor = Color.Transparent;
		private float lineWidth = 1;
		private DashStyle lineStyle = DashStyle.Solid;
		private string name = "";

		public AxisStripe(float low, float high, Color fillColor)
		{
			this.low = low;
			this.high = high;
			this.fillColor = fillColor;
		}

		public float Low
		{
			get { return low; }
		}

		public float High
		{
			get { return high; }
		}

		public Color FillColor
		{
			get { return fillColor; }
		}

		/// <summary>
		/// Colour of the lines at Low and High; transparent draws none.
		/// </summary>
		public Color LineColor
		{
			get { return lineColor; }
			set { lineColor = value; }
		}

		public float LineWidth
		{
			get { return lineWidth; }
			set { lineWidth = value; }
		}

		public DashStyle LineStyle
		{
			get { return lineStyle; }
			set { lineStyle = value; }
		}

		/// <summary>
		/// Written inside the band.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
	}
}
