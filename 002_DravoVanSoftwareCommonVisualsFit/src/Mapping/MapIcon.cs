using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// An image shown at a map location. The anchor is the pixel of the image that sits on the
	/// location, for example its center.
	/// </summary>
	public class MapIcon
	{
		private string imageUrl;
		private Size size;
		private Point anchor;

		public MapIcon(string imageUrl, Size size, Point anchor)
		{
			this.imageUrl = imageUrl;
			this.size = size;
			this.anchor = anchor;
		}

		/// <summary>
		/// Absolute URI of the image (file:// for local images).
		/// </summary>
		public string ImageUrl
		{
			get { return imageUrl; }
		}

		public Size Size
		{
			get { return size; }
		}

		public Point Anchor
		{
			get { return anchor; }
		}
	}
}
