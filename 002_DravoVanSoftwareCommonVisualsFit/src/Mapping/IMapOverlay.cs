using System;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// Something placed over the map at GPS locations (marker, line, polygon, info box).
	/// </summary>
	public interface IMapOverlay
	{
		bool Visible { get; set; }
		event EventHandler VisibleChanged;
	}
}
