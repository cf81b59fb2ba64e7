/*
 * A side bar action with a fixed title and icon whose Run opens the settings view.
 */
using System.Drawing;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Actions.OtherTasks
{
    /// <summary>
    /// Side bar action that opens the settings view.
    /// </summary>
    internal class OpenSettingsViewAction : ActionBase
    {
        public override string Title
        {
            get { return Properties.Resources.Actions_OtherTasks_OpenSettingsView_Title; }
        }

        public override System.Drawing.Image Image
        {
            get { return CommonResources.Images.Settings16; }
        }

        public override void Run(Rectangle rect)
        {
            // The view is opened with null arguments.
            Application.Instance.ShowView(UI.Views.Settings.MainView.ViewId, null);
        }
    }
}
