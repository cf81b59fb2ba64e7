/*
 * Contract for a report detail page that receives all and selected activities, follows selection
 * changes, shows a report and saves its own options back into a report.
 */
using System.Collections.Generic;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities.Reports
{
	interface IReportDetailPage : IDialogPage, INotifyPropertyChanged
	{
		void SetActivities(IList<IActivity> allActivities, IList<IActivity> selectedActivities);
		void SetSelected(IList<IActivity> selectedActivities);
		void ShowReport(ActivityReport report);

		void SaveReportOptions(ActivityReport report);
	}
}
