/*
 * Provides a toolbar action that opens a save-report dialog and hands the result to the main view,
 * either overwriting an existing report or saving a new one by name.
 */
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities.Reports {
  class SaveReportAction:ActionBase {
    private MainView view;

    public SaveReportAction(MainView view) {
      this.view = view;
    }

    public override string Title {
      get {
        return Resources.UI_Views_Activities_Reports_SaveReportAction_Text;
      }
    }

    public override Image Image {
      get {
        return CommonResources.Images.Save16;
      }
    }

    public override void Run(Rectangle rectButton) {
      SaveReport dialogSaveReport = new SaveReport();
      // The dialog is themed and loaded with every known report and the current one before
      // showing, so the user can choose one to overwrite.
      dialogSaveReport.ThemeChanged(ActivitiesPlugin.Instance.Application.VisualTheme);
      dialogSaveReport.AllReports = ActivitiesPlugin.Instance.ActivityReports;
      dialogSaveReport.Report = ActivitiesPlugin.Instance.CurrentReport;
      
      if (dialogSaveReport.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
        // A chosen existing report takes priority, and the return keeps it from also being saved
        // as new.
        if (dialogSaveReport.ReportToUpdate != null) {
          view.SaveUpdatedReport(dialogSaveReport.ReportToUpdate);
          return;
        }
        
        view.SaveNewReport(dialogSaveReport.ReportName);
      }
    }
  }
}
