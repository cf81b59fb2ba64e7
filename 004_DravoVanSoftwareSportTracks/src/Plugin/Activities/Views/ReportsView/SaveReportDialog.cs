/*
 * A modal dialog that saves the active report either as a new report under a typed name or over a
 * saved report picked from the combo box. The caller should set AllReports before Report, since
 * Report looks up the report's index in that list. The refreshing flag separates changes made by
 * code from user actions: only a user's pick in the combo box switches to update mode, and only
 * typing by the user counts as a name edit. RefreshControls enables OK, and the caller reads the
 * outcome from ReportToUpdate, ReportName and UseReportName.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView
{
    /// <summary>
    /// Asks how to save the active report: as a new report under a name, or over one of the saved
    /// reports (optionally renaming it).
    /// </summary>
    internal class SaveReportDialog : Form
    {
        private RadioButton saveNewRadio;
        private RadioButton updateExistingRadio;
        private System.Windows.Forms.TextBox nameTextBox;
        private ComboBox reportsComboBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        /// <summary>
        /// Never null: the setter replaces null with an empty list.
        /// </summary>
        private IList<ActivityReportPreferences> allReports = new List<ActivityReportPreferences>();
        /// <summary>
        /// True while code fills or sets the controls, so their change events are not taken as user
        /// actions.
        /// </summary>
        private bool refreshing;
        /// <summary>
        /// Set only by typing after Report was assigned; Report resets it.
        /// </summary>
        private bool nameEdited;

        public SaveReportDialog()
        {
            InitializeComponent();
            Text = Resources.UI_Views_Activities_Reports_SaveReport_Title;
            saveNewRadio.Text = Resources.UI_Views_Activities_Reports_MainWindow_rdoSaveNew_Text;
            updateExistingRadio.Text = Resources.UI_Views_Activities_Reports_MainWindow_rdoUpdateExisting_Text;
            okButton.Text = CommonResources.Text.ActionOk;
            cancelButton.Text = CommonResources.Text.ActionCancel;

            saveNewRadio.CheckedChanged += delegate { RefreshControls(); };
            updateExistingRadio.CheckedChanged += delegate { RefreshControls(); };
            reportsComboBox.SelectedIndexChanged += delegate
            {
                // A report picked by the user switches the dialog to update mode; a selection made
                // by code does not.
                if (!refreshing && reportsComboBox.SelectedIndex >= 0) updateExistingRadio.Checked = true;
                RefreshControls();
            };
            nameTextBox.TextChanged += delegate
            {
                if (!refreshing) nameEdited = true;
                RefreshControls();
            };
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            // A null theme is ignored.
            if (visualTheme == null) return;
            BackColor = visualTheme.Control;
            ForeColor = visualTheme.ControlText;
        }

        /// <summary>
        /// The saved reports that can be updated.
        /// </summary>
        public IList<ActivityReportPreferences> AllReports
        {
            get { return allReports; }
            set
            {
                allReports = value != null ? value : new List<ActivityReportPreferences>();
                // Filling the combo box can raise its selection events, and the flag keeps them
                // from checking the update radio.
                refreshing = true;
                reportsComboBox.Items.Clear();
                foreach (ActivityReportPreferences report in allReports)
                {
                    reportsComboBox.Items.Add(report);
                }
                refreshing = false;
                RefreshControls();
            }
        }

        /// <summary>
        /// The report being saved: its name starts the name box, and a saved one is offered for
        /// update.
        /// </summary>
        public ActivityReportPreferences Report
        {
            set
            {
                refreshing = true;
                nameTextBox.Text = value != null ? value.Name : "";
                // A report not in allReports gives -1: no combo selection and save-new mode. For
                // example, if it is the second saved report, the index is 1, that entry is
                // selected and update mode is checked.
                int index = value != null ? allReports.IndexOf(value) : -1;
                reportsComboBox.SelectedIndex = index;
                updateExistingRadio.Checked = index >= 0;
                saveNewRadio.Checked = index < 0;
                // The name filled in above does not count as an edit.
                nameEdited = false;
                refreshing = false;
                RefreshControls();
            }
        }

        /// <summary>
        /// The saved report to overwrite, or null to save a new report.
        /// </summary>
        public ActivityReportPreferences ReportToUpdate
        {
            get
            {
                // In save-new mode the result is null, even if the combo box still has a
                // selection.
                if (!updateExistingRadio.Checked) return null;
                return reportsComboBox.SelectedItem as ActivityReportPreferences;
            }
        }

        public string ReportName
        {
            // Surrounding spaces are removed, so a name of only spaces counts as empty.
            get { return nameTextBox.Text.Trim(); }
        }

        /// <summary>
        /// Whether an updated report takes the name typed in the name box.
        /// </summary>
        public bool UseReportName
        {
            // For example, typing " Run " gives ReportName "Run" and true; a name left as Report
            // set it gives false.
            get { return nameEdited && ReportName.Length > 0; }
        }

        private void RefreshControls()
        {
            // With no saved reports, update mode cannot be chosen.
            reportsComboBox.Enabled = allReports.Count > 0;
            updateExistingRadio.Enabled = allReports.Count > 0;
            // OK needs a chosen report in update mode, or a name that is not blank in save-new
            // mode.
            if (updateExistingRadio.Checked)
                okButton.Enabled = reportsComboBox.SelectedItem != null;
            else
                okButton.Enabled = ReportName.Length > 0;
        }

        /// <summary>
        /// OK and Cancel set the dialog result and are its accept and cancel buttons, so Enter and
        /// Escape close it with those results.
        /// </summary>
        private void InitializeComponent()
        {
            saveNewRadio = new RadioButton();
            updateExistingRadio = new RadioButton();
            nameTextBox = new System.Windows.Forms.TextBox();
            reportsComboBox = new ComboBox();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            SuspendLayout();

            saveNewRadio.Location = new Point(12, 12);
            saveNewRadio.Size = new Size(150, 20);
            saveNewRadio.Name = "saveNewRadio";
            saveNewRadio.Checked = true;

            nameTextBox.Location = new Point(170, 12);
            nameTextBox.Size = new Size(200, 20);
            nameTextBox.Name = "nameTextBox";

            updateExistingRadio.Location = new Point(12, 42);
            updateExistingRadio.Size = new Size(150, 20);
            updateExistingRadio.Name = "updateExistingRadio";

            reportsComboBox.Location = new Point(170, 42);
            reportsComboBox.Size = new Size(200, 21);
            reportsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            reportsComboBox.Name = "reportsComboBox";

            okButton.Location = new Point(214, 80);
            okButton.Size = new Size(75, 23);
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";

            cancelButton.Location = new Point(295, 80);
            cancelButton.Size = new Size(75, 23);
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";

            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(384, 115);
            Controls.Add(saveNewRadio);
            Controls.Add(nameTextBox);
            Controls.Add(updateExistingRadio);
            Controls.Add(reportsComboBox);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Icon = Resources.Icon_16_Save;
            Name = "SaveReportDialog";
            ResumeLayout(false);
        }
    }
}
