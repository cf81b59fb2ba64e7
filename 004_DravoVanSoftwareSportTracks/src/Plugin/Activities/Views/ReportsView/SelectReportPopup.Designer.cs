namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView
{
  partial class SelectReportPopup
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tree = new DravoVanSoftware.Common.Visuals.TreeList();
      this.saveReportButton = new DravoVanSoftware.Common.Visuals.Button();
      this.organizeReportsButton = new DravoVanSoftware.Common.Visuals.Button();
      this.SuspendLayout();
      // 
      // tree
      // 
      this.tree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.tree.BackColor = System.Drawing.Color.Transparent;
      this.tree.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
      this.tree.CheckBoxes = false;
      this.tree.DefaultIndent = 15;
      this.tree.DefaultRowHeight = -1;
      this.tree.HeaderRowHeight = 21;
      this.tree.Location = new System.Drawing.Point(1, 27);
      this.tree.Margin = new System.Windows.Forms.Padding(0);
      this.tree.MultiSelect = false;
      this.tree.Name = "tree";
      this.tree.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.None;
      this.tree.NumLockedColumns = 0;
      this.tree.RowAlternatingColors = false;
      this.tree.RowHotlightColor = System.Drawing.Color.FromArgb(200, 51, 94, 168);
      this.tree.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
      this.tree.RowHotlightMouse = true;
      this.tree.RowSelectedColor = System.Drawing.SystemColors.Highlight;
      this.tree.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
      this.tree.RowSeparatorLines = false;
      this.tree.ShowLines = false;
      this.tree.ShowPlusMinus = false;
      this.tree.Size = new System.Drawing.Size(138, 221);
      this.tree.TabIndex = 0;
      // 
      // saveReportButton
      // 
      this.saveReportButton.AutoSize = true;
      this.saveReportButton.BackColor = System.Drawing.Color.Transparent;
      this.saveReportButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
      this.saveReportButton.CenterImage = null;
      this.saveReportButton.DialogResult = System.Windows.Forms.DialogResult.None;
      this.saveReportButton.HyperlinkStyle = false;
      this.saveReportButton.ImageMargin = 2;
      this.saveReportButton.LeftImage = null;
      this.saveReportButton.Location = new System.Drawing.Point(2, 2);
      this.saveReportButton.Margin = new System.Windows.Forms.Padding(2, 2, 3, 3);
      this.saveReportButton.Name = "saveReportButton";
      this.saveReportButton.PushStyle = true;
      this.saveReportButton.RightImage = null;
      this.saveReportButton.Size = new System.Drawing.Size(80, 22);
      this.saveReportButton.TabIndex = 1;
      this.saveReportButton.Text = "Save Report";
      this.saveReportButton.TextAlign = System.Drawing.StringAlignment.Near;
      this.saveReportButton.TextLeftMargin = 2;
      this.saveReportButton.TextRightMargin = 2;
      // 
      // organizeReportsButton
      // 
      this.organizeReportsButton.AutoSize = true;
      this.organizeReportsButton.BackColor = System.Drawing.Color.Transparent;
      this.organizeReportsButton.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
      this.organizeReportsButton.CenterImage = null;
      this.organizeReportsButton.DialogResult = System.Windows.Forms.DialogResult.None;
      this.organizeReportsButton.HyperlinkStyle = false;
      this.organizeReportsButton.ImageMargin = 2;
      this.organizeReportsButton.LeftImage = null;
      this.organizeReportsButton.Location = new System.Drawing.Point(84, 2);
      this.organizeReportsButton.Margin = new System.Windows.Forms.Padding(0, 2, 1, 3);
      this.organizeReportsButton.Name = "organizeReportsButton";
      this.organizeReportsButton.PushStyle = true;
      this.organizeReportsButton.RightImage = null;
      this.organizeReportsButton.Size = new System.Drawing.Size(123, 22);
      this.organizeReportsButton.TabIndex = 2;
      this.organizeReportsButton.Text = "Organize Reports...";
      this.organizeReportsButton.TextAlign = System.Drawing.StringAlignment.Near;
      this.organizeReportsButton.TextLeftMargin = 2;
      this.organizeReportsButton.TextRightMargin = 2;
      // 
      // SelectReportPopup
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.ClientSize = new System.Drawing.Size(140, 250);
      this.ControlBox = false;
      this.Controls.Add(this.saveReportButton);
      this.Controls.Add(this.tree);
      this.Controls.Add(this.organizeReportsButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SelectReportPopup";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.TopMost = true;
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
    private DravoVanSoftware.Common.Visuals.TreeList tree;
    private DravoVanSoftware.Common.Visuals.Button saveReportButton;
    private DravoVanSoftware.Common.Visuals.Button organizeReportsButton;
  }
}
