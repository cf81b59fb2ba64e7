namespace DravoVanSoftware.SportTracks.UI.Views.LogbookProperties {
  partial class CustomDataFieldsPage {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.fieldsTreeList = new DravoVanSoftware.Common.Visuals.TreeList();
			this.panelCategoryDetail = new System.Windows.Forms.Panel();
			this.detailBanner = new DravoVanSoftware.Common.Visuals.ActionBanner();
			this.panelCategoryList = new System.Windows.Forms.Panel();
			this.moveDownButton = new DravoVanSoftware.Common.Visuals.Button();
			this.moveUpButton = new DravoVanSoftware.Common.Visuals.Button();
			this.removeButton = new DravoVanSoftware.Common.Visuals.Button();
			this.addButton = new DravoVanSoftware.Common.Visuals.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.customDataFieldDetailsPage = new DravoVanSoftware.SportTracks.UI.Views.LogbookProperties.CustomDataFieldDetailsPage();
			this.panelCategoryDetail.SuspendLayout();
			this.panelCategoryList.SuspendLayout();
			this.SuspendLayout();
			// 
			// fieldsTreeList
			// 
			this.fieldsTreeList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.fieldsTreeList.BackColor = System.Drawing.Color.Transparent;
			this.fieldsTreeList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.ThinInputBorder;
			this.fieldsTreeList.CheckBoxes = false;
			this.fieldsTreeList.DefaultIndent = 15;
			this.fieldsTreeList.DefaultRowHeight = -1;
			this.fieldsTreeList.HeaderRowHeight = 21;
			this.fieldsTreeList.Location = new System.Drawing.Point(0, 25);
			this.fieldsTreeList.MultiSelect = false;
			this.fieldsTreeList.Name = "fieldsTreeList";
			this.fieldsTreeList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.NoHeaders;
			this.fieldsTreeList.NumLockedColumns = 0;
			this.fieldsTreeList.RowAlternatingColors = false;
			this.fieldsTreeList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
			this.fieldsTreeList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
			this.fieldsTreeList.RowHotlightMouse = true;
			this.fieldsTreeList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
			this.fieldsTreeList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
			this.fieldsTreeList.RowSeparatorLines = false;
			this.fieldsTreeList.ShowLines = false;
			this.fieldsTreeList.ShowPlusMinus = false;
			this.fieldsTreeList.Size = new System.Drawing.Size(450, 134);
			this.fieldsTreeList.TabIndex = 0;
			// 
			// panelCategoryDetail
			// 
			this.panelCategoryDetail.Controls.Add(this.customDataFieldDetailsPage);
			this.panelCategoryDetail.Controls.Add(this.detailBanner);
			this.panelCategoryDetail.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelCategoryDetail.Location = new System.Drawing.Point(0, 163);
			this.panelCategoryDetail.Name = "panelCategoryDetail";
			this.panelCategoryDetail.Size = new System.Drawing.Size(450, 227);
			this.panelCategoryDetail.TabIndex = 7;
			// 
			// detailBanner
			// 
			this.detailBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.detailBanner.BackColor = System.Drawing.Color.Transparent;
			this.detailBanner.HasMenuButton = false;
			this.detailBanner.Location = new System.Drawing.Point(0, 0);
			this.detailBanner.Name = "detailBanner";
			this.detailBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.detailBanner.Size = new System.Drawing.Size(450, 22);
			this.detailBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Plain;
			this.detailBanner.TabIndex = 5;
			this.detailBanner.UseStyleFont = true;
			// 
			// panelCategoryList
			// 
			this.panelCategoryList.Controls.Add(this.moveDownButton);
			this.panelCategoryList.Controls.Add(this.moveUpButton);
			this.panelCategoryList.Controls.Add(this.removeButton);
			this.panelCategoryList.Controls.Add(this.addButton);
			this.panelCategoryList.Controls.Add(this.fieldsTreeList);
			this.panelCategoryList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelCategoryList.Location = new System.Drawing.Point(0, 0);
			this.panelCategoryList.Name = "panelCategoryList";
			this.panelCategoryList.Size = new System.Drawing.Size(450, 163);
			this.panelCategoryList.TabIndex = 8;
			// 
			// moveDownButton
			// 
			this.moveDownButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.moveDownButton.BackColor = System.Drawing.Color.Transparent;
			this.moveDownButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.moveDownButton.CenterImage = null;
			this.moveDownButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.moveDownButton.HyperlinkStyle = false;
			this.moveDownButton.ImageMargin = 2;
			this.moveDownButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MoveDown;
			this.moveDownButton.Location = new System.Drawing.Point(286, 0);
			this.moveDownButton.Name = "moveDownButton";
			this.moveDownButton.PushStyle = true;
			this.moveDownButton.RightImage = null;
			this.moveDownButton.Size = new System.Drawing.Size(23, 23);
			this.moveDownButton.TabIndex = 2;
			this.moveDownButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.moveDownButton.TextLeftMargin = 2;
			this.moveDownButton.TextRightMargin = 2;
			// 
			// moveUpButton
			// 
			this.moveUpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.moveUpButton.BackColor = System.Drawing.Color.Transparent;
			this.moveUpButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.moveUpButton.CenterImage = null;
			this.moveUpButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.moveUpButton.HyperlinkStyle = false;
			this.moveUpButton.ImageMargin = 2;
			this.moveUpButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MoveUp;
			this.moveUpButton.Location = new System.Drawing.Point(257, 0);
			this.moveUpButton.Name = "moveUpButton";
			this.moveUpButton.PushStyle = true;
			this.moveUpButton.RightImage = null;
			this.moveUpButton.Size = new System.Drawing.Size(23, 23);
			this.moveUpButton.TabIndex = 1;
			this.moveUpButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.moveUpButton.TextLeftMargin = 2;
			this.moveUpButton.TextRightMargin = 2;
			// 
			// removeButton
			// 
			this.removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.removeButton.BackColor = System.Drawing.Color.Transparent;
			this.removeButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.removeButton.CenterImage = null;
			this.removeButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.removeButton.HyperlinkStyle = false;
			this.removeButton.ImageMargin = 2;
			this.removeButton.LeftImage = null;
			this.removeButton.Location = new System.Drawing.Point(315, 0);
			this.removeButton.Name = "removeButton";
			this.removeButton.PushStyle = true;
			this.removeButton.RightImage = null;
			this.removeButton.Size = new System.Drawing.Size(23, 23);
			this.removeButton.TabIndex = 3;
			this.removeButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.removeButton.TextLeftMargin = 2;
			this.removeButton.TextRightMargin = 2;
			// 
			// addButton
			// 
			this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.addButton.BackColor = System.Drawing.Color.Transparent;
			this.addButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			this.addButton.CenterImage = null;
			this.addButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.addButton.HyperlinkStyle = false;
			this.addButton.ImageMargin = 2;
			this.addButton.LeftImage = null;
			this.addButton.Location = new System.Drawing.Point(344, 0);
			this.addButton.Name = "addButton";
			this.addButton.PushStyle = true;
			this.addButton.RightImage = null;
			this.addButton.Size = new System.Drawing.Size(106, 23);
			this.addButton.TabIndex = 4;
			this.addButton.Text = "Add Data Field";
			this.addButton.TextAlign = System.Drawing.StringAlignment.Near;
			this.addButton.TextLeftMargin = 2;
			this.addButton.TextRightMargin = 2;
			// 
			// customDataFieldDetailsPage
			// 
			this.customDataFieldDetailsPage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.customDataFieldDetailsPage.Location = new System.Drawing.Point(0, 28);
			this.customDataFieldDetailsPage.Name = "customDataFieldDetailsPage";
			this.customDataFieldDetailsPage.Size = new System.Drawing.Size(450, 199);
			this.customDataFieldDetailsPage.TabIndex = 6;
			// 
			// CustomDataFieldsPage
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.panelCategoryList);
			this.Controls.Add(this.panelCategoryDetail);
			this.MaximumSize = new System.Drawing.Size(500, 500);
			this.MinimumSize = new System.Drawing.Size(450, 390);
			this.Name = "CustomDataFieldsPage";
			this.Size = new System.Drawing.Size(450, 390);
			this.panelCategoryDetail.ResumeLayout(false);
			this.panelCategoryList.ResumeLayout(false);
			this.ResumeLayout(false);

    }
    #endregion

    private DravoVanSoftware.Common.Visuals.TreeList fieldsTreeList;
    private System.Windows.Forms.Panel panelCategoryList;
    private DravoVanSoftware.Common.Visuals.ActionBanner detailBanner;
    protected System.Windows.Forms.Panel panelCategoryDetail;
    private CustomDataFieldDetailsPage customDataFieldDetailsPage;
    private DravoVanSoftware.Common.Visuals.Button addButton;
    private DravoVanSoftware.Common.Visuals.Button moveDownButton;
    private DravoVanSoftware.Common.Visuals.Button moveUpButton;
    private DravoVanSoftware.Common.Visuals.Button removeButton;
    private System.Windows.Forms.ToolTip toolTip;
  }
}
