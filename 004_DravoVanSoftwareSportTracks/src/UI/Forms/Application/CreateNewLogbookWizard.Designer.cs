namespace DravoVanSoftware.SportTracks.UI.Forms.Application
{
  partial class CreateNewLogbookWizard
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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.btnCancel = new DravoVanSoftware.Common.Visuals.Button();
      this.btnOk = new DravoVanSoftware.Common.Visuals.Button();
      this.treeCategories = new DravoVanSoftware.Common.Visuals.TreeList();
      this.labelActivityCategories = new System.Windows.Forms.Label();
      this.txtWeight = new DravoVanSoftware.Common.Visuals.TextBox();
      this.labelWeight = new System.Windows.Forms.Label();
      this.txtHeight = new DravoVanSoftware.Common.Visuals.TextBox();
      this.labelHeight = new System.Windows.Forms.Label();
      this.btnSelectDate = new DravoVanSoftware.Common.Visuals.Button();
      this.txtDateOfBirth = new DravoVanSoftware.Common.Visuals.TextBox();
      this.labelDateOfBirth = new System.Windows.Forms.Label();
      this.labelAthleteName = new System.Windows.Forms.Label();
      this.txtAthleteName = new DravoVanSoftware.Common.Visuals.TextBox();
      this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
      this.sexTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
      this.sexLabel = new System.Windows.Forms.Label();
      this.labelHeightUnits = new System.Windows.Forms.Label();
      this.labelWeightUnits = new System.Windows.Forms.Label();
      this.tableLayoutPanelMain.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCancel.BackColor = System.Drawing.Color.Transparent;
      this.btnCancel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
      this.btnCancel.CenterImage = null;
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.HyperlinkStyle = false;
      this.btnCancel.ImageMargin = 2;
      this.btnCancel.LeftImage = null;
      this.btnCancel.Location = new System.Drawing.Point(606, 399);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.PushStyle = true;
      this.btnCancel.RightImage = null;
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 16;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.TextAlign = System.Drawing.StringAlignment.Center;
      this.btnCancel.TextLeftMargin = 2;
      this.btnCancel.TextRightMargin = 2;
      // 
      // btnOk
      // 
      this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnOk.BackColor = System.Drawing.Color.Transparent;
      this.btnOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
      this.btnOk.CenterImage = null;
      this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOk.HyperlinkStyle = false;
      this.btnOk.ImageMargin = 2;
      this.btnOk.LeftImage = null;
      this.btnOk.Location = new System.Drawing.Point(525, 399);
      this.btnOk.Name = "btnOk";
      this.btnOk.PushStyle = true;
      this.btnOk.RightImage = null;
      this.btnOk.Size = new System.Drawing.Size(75, 23);
      this.btnOk.TabIndex = 15;
      this.btnOk.Text = "Ok";
      this.btnOk.TextAlign = System.Drawing.StringAlignment.Center;
      this.btnOk.TextLeftMargin = 2;
      this.btnOk.TextRightMargin = 2;
      // 
      // treeCategories
      // 
      this.treeCategories.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.treeCategories.BackColor = System.Drawing.Color.Transparent;
      this.treeCategories.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.FixedSingle;
      this.treeCategories.CheckBoxes = true;
      this.tableLayoutPanelMain.SetColumnSpan(this.treeCategories, 10);
      this.treeCategories.DefaultIndent = 15;
      this.treeCategories.DefaultRowHeight = -1;
      this.treeCategories.HeaderRowHeight = 21;
      this.treeCategories.Location = new System.Drawing.Point(0, 67);
      this.treeCategories.Margin = new System.Windows.Forms.Padding(0);
      this.treeCategories.MultiSelect = false;
      this.treeCategories.Name = "treeCategories";
      this.treeCategories.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.None;
      this.treeCategories.NumLockedColumns = 0;
      this.treeCategories.RowAlternatingColors = false;
      this.treeCategories.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
      this.treeCategories.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
      this.treeCategories.RowHotlightMouse = true;
      this.treeCategories.RowSelectedColor = System.Drawing.SystemColors.Highlight;
      this.treeCategories.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
      this.treeCategories.RowSeparatorLines = false;
      this.treeCategories.ShowLines = false;
      this.treeCategories.ShowPlusMinus = true;
      this.treeCategories.SimpleMultiSelect = false;
      this.treeCategories.Size = new System.Drawing.Size(669, 308);
      this.treeCategories.TabIndex = 14;
      // 
      // labelActivityCategories
      // 
      this.labelActivityCategories.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanelMain.SetColumnSpan(this.labelActivityCategories, 10);
      this.labelActivityCategories.Location = new System.Drawing.Point(0, 50);
      this.labelActivityCategories.Margin = new System.Windows.Forms.Padding(0, 6, 3, 3);
      this.labelActivityCategories.Name = "labelActivityCategories";
      this.labelActivityCategories.Size = new System.Drawing.Size(666, 14);
      this.labelActivityCategories.TabIndex = 13;
      this.labelActivityCategories.Text = "Activity categories:";
      // 
      // txtWeight
      // 
      this.txtWeight.AcceptsReturn = false;
      this.txtWeight.AcceptsTab = false;
      this.txtWeight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtWeight.BackColor = System.Drawing.Color.White;
      this.txtWeight.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
      this.txtWeight.ButtonImage = null;
      this.txtWeight.Location = new System.Drawing.Point(410, 22);
      this.txtWeight.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
      this.txtWeight.MaxLength = 32767;
      this.txtWeight.Multiline = false;
      this.txtWeight.Name = "txtWeight";
      this.txtWeight.ReadOnly = false;
      this.txtWeight.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.txtWeight.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.txtWeight.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.txtWeight.Size = new System.Drawing.Size(60, 19);
      this.txtWeight.TabIndex = 11;
      this.txtWeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // labelWeight
      // 
      this.labelWeight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.labelWeight.Location = new System.Drawing.Point(286, 25);
      this.labelWeight.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.labelWeight.Name = "labelWeight";
      this.labelWeight.Size = new System.Drawing.Size(121, 14);
      this.labelWeight.TabIndex = 10;
      this.labelWeight.Text = "Weight:";
      // 
      // txtHeight
      // 
      this.txtHeight.AcceptsReturn = false;
      this.txtHeight.AcceptsTab = false;
      this.txtHeight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtHeight.BackColor = System.Drawing.Color.White;
      this.txtHeight.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
      this.txtHeight.ButtonImage = null;
      this.txtHeight.Location = new System.Drawing.Point(106, 22);
      this.txtHeight.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
      this.txtHeight.MaxLength = 32767;
      this.txtHeight.Multiline = false;
      this.txtHeight.Name = "txtHeight";
      this.txtHeight.ReadOnly = false;
      this.txtHeight.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.txtHeight.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.txtHeight.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.txtHeight.Size = new System.Drawing.Size(60, 19);
      this.txtHeight.TabIndex = 8;
      this.txtHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // labelHeight
      // 
      this.labelHeight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.labelHeight.Location = new System.Drawing.Point(0, 25);
      this.labelHeight.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.labelHeight.Name = "labelHeight";
      this.labelHeight.Size = new System.Drawing.Size(103, 14);
      this.labelHeight.TabIndex = 7;
      this.labelHeight.Text = "Height:";
      // 
      // btnSelectDate
      // 
      this.btnSelectDate.BackColor = System.Drawing.Color.Transparent;
      this.btnSelectDate.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
      this.btnSelectDate.CenterImage = null;
      this.btnSelectDate.DialogResult = System.Windows.Forms.DialogResult.None;
      this.btnSelectDate.HyperlinkStyle = false;
      this.btnSelectDate.ImageMargin = 2;
      this.btnSelectDate.LeftImage = null;
      this.btnSelectDate.Location = new System.Drawing.Point(494, 0);
      this.btnSelectDate.Margin = new System.Windows.Forms.Padding(0);
      this.btnSelectDate.Name = "btnSelectDate";
      this.btnSelectDate.PushStyle = true;
      this.btnSelectDate.RightImage = null;
      this.btnSelectDate.Size = new System.Drawing.Size(19, 19);
      this.btnSelectDate.TabIndex = 4;
      this.btnSelectDate.TextAlign = System.Drawing.StringAlignment.Center;
      this.btnSelectDate.TextLeftMargin = 2;
      this.btnSelectDate.TextRightMargin = 2;
      // 
      // txtDateOfBirth
      // 
      this.txtDateOfBirth.AcceptsReturn = false;
      this.txtDateOfBirth.AcceptsTab = false;
      this.txtDateOfBirth.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtDateOfBirth.BackColor = System.Drawing.Color.White;
      this.txtDateOfBirth.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
      this.txtDateOfBirth.ButtonImage = null;
      this.tableLayoutPanelMain.SetColumnSpan(this.txtDateOfBirth, 2);
      this.txtDateOfBirth.Location = new System.Drawing.Point(410, 0);
      this.txtDateOfBirth.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
      this.txtDateOfBirth.MaxLength = 32767;
      this.txtDateOfBirth.Multiline = false;
      this.txtDateOfBirth.Name = "txtDateOfBirth";
      this.txtDateOfBirth.ReadOnly = false;
      this.txtDateOfBirth.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.txtDateOfBirth.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.txtDateOfBirth.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.txtDateOfBirth.Size = new System.Drawing.Size(81, 19);
      this.txtDateOfBirth.TabIndex = 3;
      this.txtDateOfBirth.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // labelDateOfBirth
      // 
      this.labelDateOfBirth.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.labelDateOfBirth.Location = new System.Drawing.Point(286, 3);
      this.labelDateOfBirth.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.labelDateOfBirth.Name = "labelDateOfBirth";
      this.labelDateOfBirth.Size = new System.Drawing.Size(121, 14);
      this.labelDateOfBirth.TabIndex = 2;
      this.labelDateOfBirth.Text = "Date of birth:";
      // 
      // labelAthleteName
      // 
      this.labelAthleteName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.labelAthleteName.Location = new System.Drawing.Point(0, 3);
      this.labelAthleteName.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.labelAthleteName.Name = "labelAthleteName";
      this.labelAthleteName.Size = new System.Drawing.Size(103, 14);
      this.labelAthleteName.TabIndex = 0;
      this.labelAthleteName.Text = "Athlete name:";
      // 
      // txtAthleteName
      // 
      this.txtAthleteName.AcceptsReturn = false;
      this.txtAthleteName.AcceptsTab = false;
      this.txtAthleteName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtAthleteName.BackColor = System.Drawing.Color.White;
      this.txtAthleteName.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
      this.txtAthleteName.ButtonImage = null;
      this.tableLayoutPanelMain.SetColumnSpan(this.txtAthleteName, 2);
      this.txtAthleteName.Location = new System.Drawing.Point(106, 0);
      this.txtAthleteName.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
      this.txtAthleteName.MaxLength = 32767;
      this.txtAthleteName.Multiline = false;
      this.txtAthleteName.Name = "txtAthleteName";
      this.txtAthleteName.ReadOnly = false;
      this.txtAthleteName.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.txtAthleteName.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.txtAthleteName.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.txtAthleteName.Size = new System.Drawing.Size(177, 19);
      this.txtAthleteName.TabIndex = 1;
      this.txtAthleteName.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // tableLayoutPanelMain
      // 
      this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanelMain.ColumnCount = 10;
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 106F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 63F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 117F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 124F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 63F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 21F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 22F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 65F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 84F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanelMain.Controls.Add(this.sexTextBox, 8, 0);
      this.tableLayoutPanelMain.Controls.Add(this.sexLabel, 7, 0);
      this.tableLayoutPanelMain.Controls.Add(this.btnSelectDate, 6, 0);
      this.tableLayoutPanelMain.Controls.Add(this.txtWeight, 4, 1);
      this.tableLayoutPanelMain.Controls.Add(this.labelActivityCategories, 0, 2);
      this.tableLayoutPanelMain.Controls.Add(this.labelWeight, 3, 1);
      this.tableLayoutPanelMain.Controls.Add(this.txtDateOfBirth, 4, 0);
      this.tableLayoutPanelMain.Controls.Add(this.treeCategories, 0, 3);
      this.tableLayoutPanelMain.Controls.Add(this.txtHeight, 1, 1);
      this.tableLayoutPanelMain.Controls.Add(this.labelAthleteName, 0, 0);
      this.tableLayoutPanelMain.Controls.Add(this.labelDateOfBirth, 3, 0);
      this.tableLayoutPanelMain.Controls.Add(this.labelHeight, 0, 1);
      this.tableLayoutPanelMain.Controls.Add(this.txtAthleteName, 1, 0);
      this.tableLayoutPanelMain.Controls.Add(this.labelHeightUnits, 2, 1);
      this.tableLayoutPanelMain.Controls.Add(this.labelWeightUnits, 5, 1);
      this.tableLayoutPanelMain.Location = new System.Drawing.Point(12, 12);
      this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
      this.tableLayoutPanelMain.RowCount = 4;
      this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanelMain.Size = new System.Drawing.Size(669, 375);
      this.tableLayoutPanelMain.TabIndex = 5;
      // 
      // sexTextBox
      // 
      this.sexTextBox.AcceptsReturn = false;
      this.sexTextBox.AcceptsTab = false;
      this.sexTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.sexTextBox.BackColor = System.Drawing.Color.White;
      this.sexTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
      this.sexTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
      this.sexTextBox.Location = new System.Drawing.Point(581, 0);
      this.sexTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
      this.sexTextBox.MaxLength = 32767;
      this.sexTextBox.Multiline = false;
      this.sexTextBox.Name = "sexTextBox";
      this.sexTextBox.ReadOnly = true;
      this.sexTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.sexTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.sexTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.sexTextBox.Size = new System.Drawing.Size(84, 19);
      this.sexTextBox.TabIndex = 6;
      this.sexTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // sexLabel
      // 
      this.sexLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.sexLabel.Location = new System.Drawing.Point(516, 3);
      this.sexLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.sexLabel.Name = "sexLabel";
      this.sexLabel.Size = new System.Drawing.Size(62, 14);
      this.sexLabel.TabIndex = 5;
      this.sexLabel.Text = "Sex:";
      // 
      // labelHeightUnits
      // 
      this.labelHeightUnits.Location = new System.Drawing.Point(169, 25);
      this.labelHeightUnits.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.labelHeightUnits.Name = "labelHeightUnits";
      this.labelHeightUnits.Size = new System.Drawing.Size(78, 14);
      this.labelHeightUnits.TabIndex = 9;
      this.labelHeightUnits.Text = "c";
      this.labelHeightUnits.Visible = false;
      // 
      // labelWeightUnits
      // 
      this.tableLayoutPanelMain.SetColumnSpan(this.labelWeightUnits, 2);
      this.labelWeightUnits.Location = new System.Drawing.Point(473, 25);
      this.labelWeightUnits.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.labelWeightUnits.Name = "labelWeightUnits";
      this.labelWeightUnits.Size = new System.Drawing.Size(40, 14);
      this.labelWeightUnits.TabIndex = 12;
      this.labelWeightUnits.Text = "k";
      // 
      // CreateNewLogbookWizard
      // 
      this.AcceptButton = this.btnOk;
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(693, 427);
      this.Controls.Add(this.tableLayoutPanelMain);
      this.Controls.Add(this.btnOk);
      this.Controls.Add(this.btnCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CreateNewLogbookWizard";
      this.Padding = new System.Windows.Forms.Padding(12, 12, 12, 47);
      this.RightToLeftLayout = true;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Create New Logbook";
      this.tableLayoutPanelMain.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private DravoVanSoftware.Common.Visuals.Button btnCancel;
    private DravoVanSoftware.Common.Visuals.Button btnOk;
    private DravoVanSoftware.Common.Visuals.TextBox txtAthleteName;
    private System.Windows.Forms.Label labelAthleteName;
    private DravoVanSoftware.Common.Visuals.Button btnSelectDate;
    private DravoVanSoftware.Common.Visuals.TextBox txtDateOfBirth;
    private System.Windows.Forms.Label labelDateOfBirth;
    private DravoVanSoftware.Common.Visuals.TextBox txtHeight;
    private System.Windows.Forms.Label labelHeight;
    private DravoVanSoftware.Common.Visuals.TextBox txtWeight;
    private System.Windows.Forms.Label labelWeight;
    private System.Windows.Forms.Label labelActivityCategories;
    private DravoVanSoftware.Common.Visuals.TreeList treeCategories;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    private System.Windows.Forms.Label labelHeightUnits;
    private System.Windows.Forms.Label labelWeightUnits;
    private DravoVanSoftware.Common.Visuals.TextBox sexTextBox;
    private System.Windows.Forms.Label sexLabel;
  }
}
