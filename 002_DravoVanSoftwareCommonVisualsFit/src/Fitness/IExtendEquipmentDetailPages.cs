using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies detail pages for the equipment view, for the side given by the location.
	/// </summary>
	public interface IExtendEquipmentDetailPages
	{
		IList<IDetailPage> GetDetailPages(IEquipmentView view, ExtendViewDetailPages.Location location);
	}
}
