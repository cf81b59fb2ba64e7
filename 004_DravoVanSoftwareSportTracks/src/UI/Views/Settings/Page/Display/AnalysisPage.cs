using System;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Views.Settings.Page;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page.Display
{
    /// <summary>
    /// Display sub-page for how activities are analysed: stopped and paused time, cut-offs and
    /// the smoothing of the data tracks.
    /// </summary>
    internal class AnalysisPage : PropertySettingsPageBase, ISettingsPage
    {
        public AnalysisPage()
        {
            AddRows(Application.Instance.SystemPreferences.AnalysisSettings,
                "IncludeStopped", "IncludePaused", "CadenceCutoff", "PowerCutoff", "SpeedSmoothingSeconds",
                "ElevationSmoothingSeconds", "HeartRateSmoothingSeconds", "CadenceSmoothingSeconds", "PowerSmoothingSeconds");
        }

        public Guid Id
        {
            get { return new Guid("0c6e8d27-5f1a-4b3c-9e2d-4a7b1c8f6d05"); }
        }

        public override string PageName
        {
            get { return Properties.Resources.UI_Views_Settings_Page_Display_AnalysisPage_Title; }
        }
    }
}
