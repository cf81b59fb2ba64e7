/*
 * Lets the user rename, reorder and remove reports in a dialog, editing the list passed to
 * AllReports in place. The ListBox is rebuilt from that list after each reorder or removal, so a
 * selected index in the box is also an index into the list. RefreshControls then syncs the name
 * box and the buttons with the selection.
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
    /// Lets the user rename, reorder and remove the saved reports. Changes go straight into the
    /// list given as AllReports.
    /// </summary>
    internal class OrganizeReports : Form
    {
        private ListBox lstReports;
        private Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Button btnMoveUp;
        private System.Windows.Forms.Button btnMoveDown;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btnClose;

        private IList<ActivityReport> allReports = new List<ActivityReport>();

        public OrganizeReports()
        {
            InitializeComponent();
            Text = Resources.UI_Views_Activities_Reports_OrganizeReports_Title;
            lblName.Text = CommonResources.Text.LabelName + ":";
            btnMoveUp.Text = CommonResources.Text.ActionMoveUp;
            btnMoveDown.Text = CommonResources.Text.ActionMoveDown;
            btnRemove.Text = CommonResources.Text.ActionRemove;
            btnClose.Text = CommonResources.Text.ActionClose;

            lstReports.SelectedIndexChanged += delegate { RefreshControls(); };
            txtName.TextChanged += new EventHandler(txtName_TextChanged);
            btnMoveUp.Click += delegate { MoveSelected(-1); };
            btnMoveDown.Click += delegate { MoveSelected(1); };
            btnRemove.Click += new EventHandler(btnRemove_Click);
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            BackColor = visualTheme.Control;
            ForeColor = visualTheme.ControlText;
        }

        public IList<ActivityReport> AllReports
        {
            set
            {
                allReports = value;
                // Selects the first report, or nothing when the list is empty; RefreshList also
                // sets the enabled state of the controls.
                RefreshList(allReports.Count > 0 ? 0 : -1);
            }
        }

        private ActivityReport SelectedReport
        {
            // Works because RefreshList keeps the items in the same order as allReports.
            get { return lstReports.SelectedIndex >= 0 ? allReports[lstReports.SelectedIndex] : null; }
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            // A blank name is not taken, so every report keeps a name to show.
            ActivityReport report = SelectedReport;
            if (report != null && txtName.Text.Trim().Length > 0 && report.Name != txtName.Text.Trim())
            {
                report.Name = txtName.Text.Trim();
                // Putting the same report back in its slot makes the list box redraw that entry
                // with the new name.
                lstReports.Items[lstReports.SelectedIndex] = report;
            }
        }

        private void MoveSelected(int offset)
        {
            int index = lstReports.SelectedIndex;
            int newIndex = index + offset;
            // Example: with 3 reports, moving index 2 down gives newIndex 3, which is out of
            // range, so nothing happens.
            if (index < 0 || newIndex < 0 || newIndex >= allReports.Count)
                return;

            ActivityReport report = allReports[index];
            allReports.RemoveAt(index);
            allReports.Insert(newIndex, report);
            RefreshList(newIndex);
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            int index = lstReports.SelectedIndex;
            if (index < 0)
                return;

            allReports.RemoveAt(index);
            // Keeps the same position selected, or the new last one: removing index 2 of 3 selects
            // 1, and removing the only report gives -1.
            RefreshList(Math.Min(index, allReports.Count - 1));
        }

        private void RefreshList(int selectedIndex)
        {
            lstReports.BeginUpdate();
            lstReports.Items.Clear();
            foreach (ActivityReport report in allReports)
                lstReports.Items.Add(report);
            lstReports.EndUpdate();
            lstReports.SelectedIndex = selectedIndex;
            // Called directly because setting an unchanged SelectedIndex, such as -1 to -1, raises
            // no SelectedIndexChanged.
            RefreshControls();
        }

        private void RefreshControls()
        {
            int index = lstReports.SelectedIndex;
            ActivityReport report = SelectedReport;
            txtName.Enabled = report != null;
            // The trimmed comparison leaves text the user is typing, such as a trailing space, in
            // place instead of resetting the caret.
            if (report == null)
                txtName.Text = "";
            else if (txtName.Text.Trim() != report.Name)
                txtName.Text = report.Name;
            btnMoveUp.Enabled = index > 0;
            // Down is off for the last report: with 3 reports, only indexes 0 and 1 can move down.
            btnMoveDown.Enabled = index >= 0 && index < allReports.Count - 1;
            btnRemove.Enabled = index >= 0;
        }

        private void InitializeComponent()
        {
            this.lstReports = new ListBox();
            this.lblName = new Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstReports
            // 
            this.lstReports.IntegralHeight = false;
            this.lstReports.Location = new Point(12, 12);
            this.lstReports.Name = "lstReports";
            this.lstReports.Size = new Size(250, 200);
            this.lstReports.TabIndex = 0;
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Location = new Point(272, 12);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new Size(90, 23);
            this.btnMoveUp.TabIndex = 1;
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Location = new Point(272, 41);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new Size(90, 23);
            this.btnMoveDown.TabIndex = 2;
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new Point(272, 70);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new Size(90, 23);
            this.btnRemove.TabIndex = 3;
            // 
            // lblName
            // 
            this.lblName.Location = new Point(12, 224);
            this.lblName.Name = "lblName";
            this.lblName.Size = new Size(60, 20);
            this.lblName.TabIndex = 4;
            // 
            // txtName
            // 
            this.txtName.Location = new Point(72, 222);
            this.txtName.Name = "txtName";
            this.txtName.Size = new Size(190, 20);
            this.txtName.TabIndex = 5;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = DialogResult.OK;
            this.btnClose.Location = new Point(272, 220);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(90, 23);
            this.btnClose.TabIndex = 6;
            // 
            // OrganizeReports
            // 
            this.AcceptButton = this.btnClose;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(374, 255);
            this.Controls.Add(this.lstReports);
            this.Controls.Add(this.btnMoveUp);
            this.Controls.Add(this.btnMoveDown);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OrganizeReports";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
