using System.Drawing;

using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// An activity or route shown on a route control.
	/// </summary>
	public interface IRouteControlItem
	{
		IGPSRouteItem Item { get; }
		/// <summary>
		/// False when only the item's icon is shown, not its track.
		/// </summary>
		bool DisplayRoute { get; }
		MapIcon Icon { get; }
		int LineWidth { get; }
		Color LineColor { get; }
	}
}
