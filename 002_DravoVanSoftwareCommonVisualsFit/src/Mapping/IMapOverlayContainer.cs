using System.Collections.Generic;
using System.Drawing;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// Holds the overlays of the kinds it draws; other overlays passed in are ignored.
	/// </summary>
	public interface IMapOverlayContainer
	{
		void Add(ICollection<IMapOverlay> overlays);
		void Remove(ICollection<IMapOverlay> overlays);
		/// <summary>
		/// Removes all overlays; false when there were none.
		/// </summary>
		bool Clear();
		/// <summary>
		/// The overlay drawn at the client point, or null.
		/// </summary>
		IMapOverlay HitTest(Point ptClient);
	}
}
