/*
 * Modal wizard job whose result status is fixed at Ok whatever the user chooses. The wizard takes
 * the application's visual theme before it is shown, and cancellation ends the application by
 * posting a close to the main window.
 */
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;

using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.UI.Forms.Application;
using System.Windows.Forms;

namespace DravoVanSoftware.SportTracks.Jobs
{
    /// <summary>
    /// Shows the new logbook wizard and opens the created logbook, or closes the main window if the wizard is cancelled.
    /// </summary>
    class CreateNewLogbook : IJob
    {
        private delegate void CloseMainWindowCallback();
        private string dataFolder;
        /// <summary>
        /// Copied onto the wizard's AllowCancel; the constructor always overwrites this default.
        /// </summary>
        private bool allowCancel = true;

        /// <summary>
        /// Never reassigned, so the job reports Ok even when the wizard is cancelled.
        /// </summary>
        private JobResults results = new JobResults( JobResults.FinishStatusType.Ok );

        public CreateNewLogbook(string dataFolder, bool allowCancel)
        {
            this.dataFolder = dataFolder;
            this.allowCancel = allowCancel;
        }

        #region IJob Members

        public string Name
        {
            get
            {
                return "Creating logbook";
            }
        }

        public void Run(IJobMonitor monitor)
        {
            CreateNewLogbookWizard wizard = new CreateNewLogbookWizard();
            wizard.ThemeChanged(Application.Instance.VisualTheme);
            wizard.AllowCancel = allowCancel;
            if (wizard.ShowDialog() == DialogResult.OK)
            {
                Application.Instance.SetLogbook(wizard.Logbook);
            }
            else
            {
                // BeginInvoke queues the close on the main window's thread and returns at once, so
                // Run finishes before the window actually closes.
                Application.Instance.MainWindow.BeginInvoke(new CloseMainWindowCallback(CloseMainWindow));
            }
        }

        public JobResults Results
        {
            get
            {
                return results;
            }
        }

        #endregion

        private void CloseMainWindow()
        {
            Application.Instance.MainWindow.Close();
        }
    }
}
