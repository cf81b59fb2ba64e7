using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies actions for a menu of the routes view; null or an empty list adds none.
	/// </summary>
	public interface IExtendRouteViewActions
	{
		IList<IAction> GetActions(IRouteView view, ExtendViewActions.Location location);
	}
}
