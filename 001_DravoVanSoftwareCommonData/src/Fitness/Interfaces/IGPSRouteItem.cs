using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// A logbook item that carries a GPS route (an activity or a route).
	/// </summary>
	public interface IGPSRouteItem
	{
		string ReferenceId { get; }
		IItemMetadata Metadata { get; }

		/// <summary>
		/// Null when the item has no GPS data.
		/// </summary>
		IGPSRoute GPSRoute { get; set; }
	}
}
