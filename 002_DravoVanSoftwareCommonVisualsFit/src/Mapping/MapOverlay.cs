using System;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// Visibility and change notice shared by all overlays; VisibleChanged is raised only on a
	/// real change.
	/// </summary>
	public abstract class MapOverlay : IMapOverlay
	{
		private bool visible = true;

		public bool Visible
		{
			get { return visible; }
			set
			{
				if (visible != value)
				{
					visible = value;
					if (VisibleChanged != null)
						VisibleChanged(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler VisibleChanged;

		/// <summary>
		/// Raised when the overlay moves or its content changes, so a map showing it can repaint.
		/// </summary>
		public event EventHandler Changed;

		protected void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}
}
