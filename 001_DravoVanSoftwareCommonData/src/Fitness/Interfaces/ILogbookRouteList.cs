using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// The routes of a logbook.
	/// </summary>
	public interface ILogbookRouteList : IList<IRoute>, INotifyCollectionChanged<IRoute>
	{
		/// <summary>
		/// Adds a new empty route.
		/// </summary>
		IRoute Add();

		/// <summary>
		/// Adds a new route with the data of the given one.
		/// </summary>
		IRoute AddCopy(IRoute route);
	}
}
