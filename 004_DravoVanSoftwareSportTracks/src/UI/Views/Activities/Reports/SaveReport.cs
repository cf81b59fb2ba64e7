/*
 * Lets the user save the shown report either as a new report under a typed name or over a saved
 * report picked from a drop-down list. The caller sets AllReports first and then Report, because
 * Report looks itself up in the list AllReports filled. It then shows the form and, on OK, reads
 * ReportToUpdate (null in new-report mode) and ReportName. Every change to a radio button, the
 * name or the selection runs RefreshControls, which keeps OK disabled until the chosen mode has
 * what it needs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities.Reports
{
    /// <summary>
    /// Asks how to save the shown report: as a new report under a name, or over one of the saved
    /// reports.
    /// </summary>
    internal class SaveReport : Form
    {
        private RadioButton rdoSaveNew;
        private RadioButton rdoUpdateExisting;
        private System.Windows.Forms.TextBox txtName;
        private ComboBox cboReports;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        /// <summary>
        /// Starts empty so Report and RefreshControls work even if AllReports was never set; the
        /// combo box holds the same reports in the same order, which lets Report use a list index
        /// as a combo index.
        /// </summary>
        private IList<ActivityReport> allReports = new List<ActivityReport>();

        public SaveReport()
        {
            InitializeComponent();
            Text = Resources.UI_Views_Activities_Reports_SaveReport_Title;
            rdoSaveNew.Text = Resources.UI_Views_Activities_Reports_MainWindow_rdoSaveNew_Text;
            rdoUpdateExisting.Text = Resources.UI_Views_Activities_Reports_MainWindow_rdoUpdateExisting_Text;
            btnOk.Text = CommonResources.Text.ActionOk;
            btnCancel.Text = CommonResources.Text.ActionCancel;

            // Switching modes raises CheckedChanged on both radio buttons, so RefreshControls runs
            // twice; it only reads state, so a second run changes nothing.
            rdoSaveNew.CheckedChanged += delegate { RefreshControls(); };
            rdoUpdateExisting.CheckedChanged += delegate { RefreshControls(); };
            txtName.TextChanged += delegate { RefreshControls(); };
            cboReports.SelectedIndexChanged += delegate
            {
                // Picking a saved report means updating it.
                if (cboReports.SelectedIndex >= 0)
                    rdoUpdateExisting.Checked = true;
                RefreshControls();
            };
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            BackColor = visualTheme.Control;
            ForeColor = visualTheme.ControlText;
        }

        /// <summary>
        /// The saved reports that can be updated.
        /// </summary>
        public IList<ActivityReport> AllReports
        {
            set
            {
                allReports = value;
                cboReports.Items.Clear();
                foreach (ActivityReport report in allReports)
                    cboReports.Items.Add(report);
                RefreshControls();
            }
        }

        /// <summary>
        /// The report being saved: its name starts the name box, and a saved one is chosen for
        /// update.
        /// </summary>
        public ActivityReport Report
        {
            set
            {
                // value must not be null; a report not found in allReports gets index -1, which
                // clears the combo selection and selects new-report mode.
                txtName.Text = value.Name;
                int index = allReports.IndexOf(value);
                cboReports.SelectedIndex = index;
                rdoUpdateExisting.Checked = index >= 0;
                rdoSaveNew.Checked = index < 0;
                RefreshControls();
            }
        }

        /// <summary>
        /// The saved report to overwrite, or null to save a new report.
        /// </summary>
        public ActivityReport ReportToUpdate
        {
            get { return rdoUpdateExisting.Checked ? cboReports.SelectedItem as ActivityReport : null; }
        }

        public string ReportName
        {
            get { return txtName.Text.Trim(); }
        }

        private void RefreshControls()
        {
            // With no saved reports, neither update mode nor the list can be picked.
            rdoUpdateExisting.Enabled = allReports.Count > 0;
            cboReports.Enabled = allReports.Count > 0;
            txtName.Enabled = rdoSaveNew.Checked;
            // Example: in new-report mode a name of only spaces trims to length 0, so OK stays
            // disabled; in update mode OK needs a chosen report.
            btnOk.Enabled = rdoUpdateExisting.Checked ? cboReports.SelectedItem != null : ReportName.Length > 0;
        }

        private void InitializeComponent()
        {
            this.rdoSaveNew = new RadioButton();
            this.rdoUpdateExisting = new RadioButton();
            this.txtName = new System.Windows.Forms.TextBox();
            this.cboReports = new ComboBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rdoSaveNew
            // 
            this.rdoSaveNew.Checked = true;
            this.rdoSaveNew.Location = new Point(12, 12);
            this.rdoSaveNew.Name = "rdoSaveNew";
            this.rdoSaveNew.Size = new Size(150, 20);
            this.rdoSaveNew.TabIndex = 0;
            // 
            // txtName
            // 
            this.txtName.Location = new Point(170, 12);
            this.txtName.Name = "txtName";
            this.txtName.Size = new Size(200, 20);
            this.txtName.TabIndex = 1;
            // 
            // rdoUpdateExisting
            // 
            this.rdoUpdateExisting.Location = new Point(12, 42);
            this.rdoUpdateExisting.Name = "rdoUpdateExisting";
            this.rdoUpdateExisting.Size = new Size(150, 20);
            this.rdoUpdateExisting.TabIndex = 2;
            // 
            // cboReports
            // 
            this.cboReports.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboReports.Location = new Point(170, 42);
            this.cboReports.Name = "cboReports";
            this.cboReports.Size = new Size(200, 21);
            this.cboReports.TabIndex = 3;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(214, 80);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 4;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(295, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 5;
            // 
            // SaveReport
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 115);
            this.Controls.Add(this.rdoSaveNew);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.rdoUpdateExisting);
            this.Controls.Add(this.cboReports);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = Resources.Icon_16_Save;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveReport";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
