/*
 * Supplies export actions for one route or a list of routes through two overloads.
 */
using System.Collections.Generic;

using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	public interface IExtendRouteExportActions
	{
		IList<IAction> GetActions(IRoute route);
		IList<IAction> GetActions(IList<IRoute> routes);
	}
}
