/*
 * Declares a dialog page given an activity through a write-only property, refreshable on demand
 * and raising property changes.
 */
#region Using directives

using System.ComponentModel;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;

#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	public interface IActivityDetailPage: IDialogPage, INotifyPropertyChanged
	{
		IActivity Activity { set; }
		void RefreshPage();
	}
}
