/*
 * Supplies edit actions for one route or for a list of routes, through two overloads.
 */
#region Using directives

using System.Collections.Generic;

using DravoVanSoftware.Common.Data.Fitness;

#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	public interface IExtendRouteEditActions
	{
		IList<IAction> GetActions(IRoute route);
		IList<IAction> GetActions(IList<IRoute> routes);
	}
}
