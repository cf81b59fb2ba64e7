using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies actions for a menu of the equipment view; null or an empty list adds none.
	/// </summary>
	public interface IExtendEquipmentViewActions
	{
		IList<IAction> GetActions(IEquipmentView view, ExtendViewActions.Location location);
	}
}
