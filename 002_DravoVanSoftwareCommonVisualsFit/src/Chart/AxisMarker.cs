using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Chart
{
	/// <summary>
	/// A mark at one value of an axis, drawn as a line across the plot (a wide line with a thin
	/// one inside it) and an image at the end of the line.
	/// </summary>
	public class AxisMarker
	{
		private float value;
		private Image image;
		private float line1Width = 1;
		private Color line1Color = Color.Transparent;
		private float line2Width = 1;
		private Color line2Color = Color.Gray;

		public AxisMarker(float value, Image image)
		{
			this.value = value;
			this.image = image;
		}

		public float Value
		{
			get { return value; }
		}

		/// <summary>
		/// Drawn at the top of the marker line; may be null.
		/// </summary>
		public Image Image
		{
			get { return image; }
		}

		/// <summary>
		/// Width of the outer line.
		/// </summary>
		public float Line1Width
		{
			get { return line1Width; }
			set { line1Width = value; }
		}

		/// <summary>
		/// Colour of the outer line; transparent draws none.
		/// </summary>
		public Color Line1Color
		{
			get { return line1Color; }
			set { line1Color = value; }
		}

		/// <summary>
		/// Width of the inner line.
		/// </summary>
		public float Line2Width
		{
			get { return line2Width; }
			set { line2Width = value; }
		}

		/// <summary>
		/// Colour of the inner line; transparent draws none.
		/// </summary>
		public Color Line2Color
		{
			get { return line2Color; }
			set { line2Color = value; }
		}
	}
}
