using System.Windows.Forms;

using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// An icon at a GPS point. Markers with a higher ZIndex are drawn over lower ones; only
	/// clickable markers raise the mouse events.
	/// </summary>
	public class MapMarker : MapOverlay
	{
		private IGPSPoint location;
		private MapIcon icon;
		private bool clickable;
		private int zIndex;

		public MapMarker(IGPSPoint location, MapIcon icon, bool clickable, int zIndex)
		{
			this.location = location;
			this.icon = icon;
			this.clickable = clickable;
			this.zIndex = zIndex;
		}

		public IGPSPoint Location
		{
			get { return location; }
			set
			{
				location = value;
				OnChanged();
			}
		}

		public MapIcon Icon
		{
			get { return icon; }
		}

		public bool Clickable
		{
			get { return clickable; }
		}

		public int ZIndex
		{
			get { return zIndex; }
		}

		public event MouseEventHandler Click;
		public event MouseEventHandler DoubleClick;
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseUp;

		/// <summary>
		/// Called by the map control for a click on this marker.
		/// </summary>
		public void OnClick(MouseEventArgs e)
		{
			if (clickable && Click != null)
				Click(this, e);
		}

		public void OnDoubleClick(MouseEventArgs e)
		{
			if (clickable && DoubleClick != null)
				DoubleClick(this, e);
		}

		public void OnMouseDown(MouseEventArgs e)
		{
			if (clickable && MouseDown != null)
				MouseDown(this, e);
		}

		public void OnMouseUp(MouseEventArgs e)
		{
			if (clickable && MouseUp != null)
				MouseUp(this, e);
		}
	}
}
