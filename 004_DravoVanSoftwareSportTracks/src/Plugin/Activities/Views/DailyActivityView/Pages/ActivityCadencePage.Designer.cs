namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages
{
    internal partial class ActivityCadencePage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.avgCadenceLabel = new System.Windows.Forms.Label();
            this.avgCadenceTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.maxCadenceLabel = new System.Windows.Forms.Label();
            this.maxCadenceTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.zonesList = new ZoneInfoList();
            this.chart = new ActivityDetailChartWithBanner();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // splitContainer
            //
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            //
            // splitContainer.Panel1
            //
            this.splitContainer.Panel1.Controls.Add(this.tableLayoutPanel);
            this.splitContainer.Panel1MinSize = 60;
            //
            // splitContainer.Panel2
            //
            this.splitContainer.Panel2.Controls.Add(this.chart);
            this.splitContainer.Size = new System.Drawing.Size(400, 279);
            this.splitContainer.SplitterDistance = 128;
            this.splitContainer.SplitterWidth = 3;
            this.splitContainer.TabIndex = 0;
            //
            // tableLayoutPanel
            //
            this.tableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                                                                                 | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel.ColumnCount = 6;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 128F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 57F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 128F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.avgCadenceLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.avgCadenceTextBox, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.maxCadenceLabel, 3, 0);
            this.tableLayoutPanel.Controls.Add(this.maxCadenceTextBox, 4, 0);
            this.tableLayoutPanel.Controls.Add(this.zonesList, 0, 1);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(400, 128);
            this.tableLayoutPanel.TabIndex = 0;
            //
            // avgCadenceLabel
            //
            this.avgCadenceLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                                                                              | System.Windows.Forms.AnchorStyles.Right;
            this.avgCadenceLabel.Location = new System.Drawing.Point(0, 3);
            this.avgCadenceLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.avgCadenceLabel.Name = "avgCadenceLabel";
            this.avgCadenceLabel.Size = new System.Drawing.Size(125, 14);
            this.avgCadenceLabel.TabIndex = 1;
            this.avgCadenceLabel.Text = "Avg cadence:";
            //
            // avgCadenceTextBox
            //
            this.avgCadenceTextBox.AcceptsReturn = false;
            this.avgCadenceTextBox.AcceptsTab = false;
            this.avgCadenceTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                                                                                  | System.Windows.Forms.AnchorStyles.Right;
            this.avgCadenceTextBox.BackColor = System.Drawing.Color.White;
            this.avgCadenceTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(((byte)(114)))))), ((int)(((byte)(108)))));
            this.avgCadenceTextBox.ButtonImage = null;
            this.avgCadenceTextBox.Location = new System.Drawing.Point(128, 0);
            this.avgCadenceTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.avgCadenceTextBox.MaxLength = 32767;
            this.avgCadenceTextBox.Multiline = false;
            this.avgCadenceTextBox.Name = "avgCadenceTextBox";
            this.avgCadenceTextBox.PasswordChar = '\0';
            this.avgCadenceTextBox.ReadOnly = false;
            this.avgCadenceTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.avgCadenceTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.avgCadenceTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.avgCadenceTextBox.Size = new System.Drawing.Size(54, 19);
            this.avgCadenceTextBox.TabIndex = 2;
            this.avgCadenceTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            //
            // maxCadenceLabel
            //
            this.maxCadenceLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                                                                              | System.Windows.Forms.AnchorStyles.Right;
            this.maxCadenceLabel.Location = new System.Drawing.Point(210, 3);
            this.maxCadenceLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.maxCadenceLabel.Name = "maxCadenceLabel";
            this.maxCadenceLabel.Size = new System.Drawing.Size(125, 14);
            this.maxCadenceLabel.TabIndex = 3;
            this.maxCadenceLabel.Text = "Max cadence:";
            //
            // maxCadenceTextBox
            //
            this.maxCadenceTextBox.AcceptsReturn = false;
            this.maxCadenceTextBox.AcceptsTab = false;
            this.maxCadenceTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                                                                                  | System.Windows.Forms.AnchorStyles.Right;
            this.maxCadenceTextBox.BackColor = System.Drawing.Color.White;
            this.maxCadenceTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(((byte)(114)))))), ((int)(((byte)(108)))));
            this.maxCadenceTextBox.ButtonImage = null;
            this.maxCadenceTextBox.Location = new System.Drawing.Point(338, 0);
            this.maxCadenceTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.maxCadenceTextBox.MaxLength = 32767;
            this.maxCadenceTextBox.Multiline = false;
            this.maxCadenceTextBox.Name = "maxCadenceTextBox";
            this.maxCadenceTextBox.PasswordChar = '\0';
            this.maxCadenceTextBox.ReadOnly = false;
            this.maxCadenceTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.maxCadenceTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.maxCadenceTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.maxCadenceTextBox.Size = new System.Drawing.Size(54, 19);
            this.maxCadenceTextBox.TabIndex = 4;
            this.maxCadenceTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            //
            // zonesList
            //
            this.zonesList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                                                                        | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.zonesList.BackColor = System.Drawing.Color.Transparent;
            this.zonesList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.Inset;
            this.zonesList.CheckBoxes = false;
            this.tableLayoutPanel.SetColumnSpan(this.zonesList, 6);
            this.zonesList.DefaultIndent = 15;
            this.zonesList.DefaultRowHeight = -1;
            this.zonesList.GroupBy = "";
            this.zonesList.HeaderRowHeight = 21;
            this.zonesList.Location = new System.Drawing.Point(0, 22);
            this.zonesList.Margin = new System.Windows.Forms.Padding(0);
            this.zonesList.MultiSelect = false;
            this.zonesList.Name = "zonesList";
            this.zonesList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Four;
            this.zonesList.NumLockedColumns = 1;
            this.zonesList.RowAlternatingColors = true;
            this.zonesList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
            this.zonesList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
            this.zonesList.RowHotlightMouse = false;
            this.zonesList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
            this.zonesList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
            this.zonesList.RowSeparatorLines = true;
            this.zonesList.ShowLines = false;
            this.zonesList.ShowPlusMinus = false;
            this.zonesList.SimpleMultiSelect = false;
            this.zonesList.Size = new System.Drawing.Size(400, 106);
            this.zonesList.SortAscend = true;
            this.zonesList.SortColumn = "";
            this.zonesList.TabIndex = 5;
            //
            // chart
            //
            this.chart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chart.Location = new System.Drawing.Point(0, 0);
            this.chart.Name = "chart";
            this.chart.Size = new System.Drawing.Size(400, 148);
            this.chart.TabIndex = 9;
            //
            // ActivityCadencePage
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.splitContainer);
            this.Name = "ActivityCadencePage";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label avgCadenceLabel;
        private DravoVanSoftware.Common.Visuals.TextBox avgCadenceTextBox;
        private System.Windows.Forms.Label maxCadenceLabel;
        private DravoVanSoftware.Common.Visuals.TextBox maxCadenceTextBox;
        private ZoneInfoList zonesList;
        protected ActivityDetailChartWithBanner chart;
    }
}
