/*
 * Toolbar action that opens the organize-reports dialog over the plugin's report list. Once the
 * dialog closes, it switches the main view to a new report if the current saved report is no
 * longer in the list. Refresh enables the action only while at least one report exists.
 */
using System;
using System.Windows.Forms;

using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities.Reports
{
	class OrganizeReportsAction : ActionBase
	{
		#region Members

		MainView view;

		#endregion

		public OrganizeReportsAction( MainView view )
		{
			this.view = view;
		}

		#region ActionBase Implementation

		public override String Title
		{
			get { return Resources.UI_Views_Activities_Reports_OrganizeReportsAction_Text; }
		}

		public override System.Drawing.Image Image
		{
			get { return CommonResources.Images.Folder16; }
		}

		public override void Run( System.Drawing.Rectangle rectButton )
		{
			OrganizeReports dlg = new OrganizeReports();
			dlg.ThemeChanged( ActivitiesPlugin.Instance.Application.VisualTheme );
			dlg.AllReports = ActivitiesPlugin.Instance.ActivityReports;

			dlg.ShowDialog();

			// If the current view is no longer valid, change to a different view
			if ( !ActivitiesPlugin.Instance.CurrentReport.IsNewReport &&
				!ActivitiesPlugin.Instance.ActivityReports.Contains( ActivitiesPlugin.Instance.CurrentReport ) )
			{
				// IsNewReport is tested first, so an unsaved current report is left showing; only
				// a saved report missing from the list triggers the switch.
				view.ShowReport( ActivityReport.NewActivityReport() );
			}
		}

		public override void Refresh()
		{
			// With zero reports the action is disabled.
			Enabled = ActivitiesPlugin.Instance.ActivityReports.Count > 0;
		}

		#endregion
	}
}
