using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// A box of text lines pointing at a GPS location.
	/// </summary>
	public class MapInfoBox : MapOverlay
	{
		private IGPSLocation location;
		private string[] text;

		public MapInfoBox(IGPSLocation location, string text)
			: this(location, new string[] { text })
		{
		}

		public MapInfoBox(IGPSLocation location, string[] text)
		{
			this.location = location;
			this.text = text;
		}

		public IGPSLocation Location
		{
			get { return location; }
			set
			{
				location = value;
				OnChanged();
			}
		}

		/// <summary>
		/// One entry per line.
		/// </summary>
		public string[] Text
		{
			get { return text; }
			set
			{
				text = value;
				OnChanged();
			}
		}
	}
}
