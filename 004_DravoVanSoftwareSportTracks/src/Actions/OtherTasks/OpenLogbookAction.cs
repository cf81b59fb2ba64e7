/*
 * Opens a logbook chosen by the user. Run first asks the application to save the current logbook
 * and continues only if that call returns true. It then shows an open-file dialog for SportTracks
 * 3 logbooks, SportTracks 2 logbooks or any file. A confirmed choice is passed to a LoadLogbook
 * job, which runs in the foreground behind a progress dialog. The other IAction members return
 * fixed values, and PropertyChanged is routed through a private delegate field.
 */
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Views.Settings;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Actions.OtherTasks
{
    class OpenLogbookAction : IAction, INotifyPropertyChanged
    {
        #region IAction Members

        public IList<string> MenuPath
        {
            get { return null; }
        }

        public bool Enabled
        {
            get { return true; }
        }

        public bool Visible
        {
            get { return true; }
        }

        public bool HasMenuArrow
        {
            get { return false; }
        }

        public Image Image
        {
            get { return CommonResources.Images.Folder16; }
        }

        public void Refresh()
        {
        }

        public void Run(System.Drawing.Rectangle rectButton)
        {
            // When SaveLogbook returns false, Run returns at once, so no dialog is shown and the
            // current logbook stays open.
            if (Application.Instance.SaveLogbook(false))
            {
                System.Windows.Forms.FileDialog openDialog = new System.Windows.Forms.OpenFileDialog();
                openDialog.CheckFileExists = true;
                // The filter is a '|' separated list of description and pattern pairs. The first
                // description is a localized resource formatted with "SportTracks", and the last
                // pairs a localized description with *.*.
                openDialog.Filter = string.Format(Properties.Resources.Actions_OtherTasks_OpenLogbookAction_FileOpenFilter_Logbook, "SportTracks") + " (*.logbook3)|*.logbook3|" + "SportTracks 2 Logbook Files (*.logbook)|*.logbook|" + Properties.Resources.Actions_OtherTasks_OpenLogbookAction_FileOpenFilter_All + "|*.*";
                if (openDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The job runs in the foreground with a progress dialog, and CloseOnFinishOk
                    // closes that dialog once the load finishes without error.
                    Jobs.JobOptions openJobOptions = new Jobs.JobOptions(Jobs.JobOptions.RunModeType.ForegroundProgressDialog);
                    openJobOptions.CloseOnFinishOk = true;
                    Jobs.JobManager.Instance.ScheduleJob(new Jobs.LoadLogbook(openDialog.FileName), openJobOptions, true);
                }
            }
        }

        public string Title
        {
            get { return CommonResources.Text.ActionOpen; }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Backing delegate for the explicit add/remove accessors of PropertyChanged below.
        /// </summary>
        private PropertyChangedEventHandler _nameChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _nameChanged += value; }
            remove { _nameChanged -= value; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The delegate is null while nothing is subscribed, so invoking it without this check
            // would throw.
            if (_nameChanged != null)
            {
                _nameChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
