using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// The equipment of a logbook.
	/// </summary>
	public interface ILogbookEquipmentItemList : IList<IEquipmentItem>, INotifyCollectionChanged<IEquipmentItem>
	{
		/// <summary>
		/// Adds a new empty item.
		/// </summary>
		IEquipmentItem Add();

		/// <summary>
		/// Adds a new item with the data of the given one; its parts are copied too.
		/// </summary>
		IEquipmentItem AddCopy(IEquipmentItem item);
	}
}
