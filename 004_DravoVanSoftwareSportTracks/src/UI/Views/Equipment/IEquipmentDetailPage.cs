/*
 * Contract for an equipment detail page that is handed the item to show and can be told to
 * refresh.
 */
using System.ComponentModel;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Views.Equipment
{
	public interface IEquipmentDetailPage : IDialogPage, INotifyPropertyChanged
	{
		IEquipmentItem EquipmentItem { set; }
		void RefreshPage();
	}
}
