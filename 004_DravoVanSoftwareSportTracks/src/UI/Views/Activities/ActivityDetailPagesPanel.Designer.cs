#pragma warning disable 1591

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    partial class ActivityDetailPagesPanel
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
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelLocation = new System.Windows.Forms.Label();
            this.labelDate = new System.Windows.Forms.Label();
            this.txtDateTime = new DravoVanSoftware.Common.Visuals.TextBox();
            this.txtDateDate = new DravoVanSoftware.Common.Visuals.TextBox();
            this.txtLocation = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelCategory = new System.Windows.Forms.Label();
            this.txtCategory = new DravoVanSoftware.Common.Visuals.TextBox();
            this.panelPages = new System.Windows.Forms.Panel();
            this.btnSelectDate = new DravoVanSoftware.Common.Visuals.Button();
            this.labelData = new System.Windows.Forms.Label();
            this.btnUseEntered = new DravoVanSoftware.Common.Visuals.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.bannerPage = new DravoVanSoftware.SportTracks.UI.Controls.PageSelectorBanner();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelLocation
            // 
            this.labelLocation.Location = new System.Drawing.Point(0, 76);
            this.labelLocation.Name = "labelLocation";
            this.labelLocation.Size = new System.Drawing.Size(87, 14);
            this.labelLocation.TabIndex = 7;
            this.labelLocation.Text = "Location:";
            // 
            // labelDate
            // 
            this.labelDate.Location = new System.Drawing.Point(0, 30);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(87, 14);
            this.labelDate.TabIndex = 1;
            this.labelDate.Text = "Date:";
            // 
            // txtDateTime
            // 
            this.txtDateTime.BackColor = System.Drawing.Color.White;
            this.txtDateTime.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtDateTime.ButtonImage = null;
            this.txtDateTime.Location = new System.Drawing.Point(200, 27);
            this.txtDateTime.Multiline = false;
            this.txtDateTime.Name = "txtDateTime";
            this.txtDateTime.ReadOnly = false;
            this.txtDateTime.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDateTime.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDateTime.Size = new System.Drawing.Size(65, 19);
            this.txtDateTime.TabIndex = 4;
            this.txtDateTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // txtDateDate
            // 
            this.txtDateDate.BackColor = System.Drawing.Color.White;
            this.txtDateDate.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtDateDate.ButtonImage = null;
            this.txtDateDate.Location = new System.Drawing.Point(92, 27);
            this.txtDateDate.Multiline = false;
            this.txtDateDate.Name = "txtDateDate";
            this.txtDateDate.ReadOnly = false;
            this.txtDateDate.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDateDate.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDateDate.Size = new System.Drawing.Size(80, 19);
            this.txtDateDate.TabIndex = 2;
            this.txtDateDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // txtLocation
            // 
            this.txtLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLocation.BackColor = System.Drawing.Color.White;
            this.txtLocation.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtLocation.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.txtLocation.Location = new System.Drawing.Point(92, 73);
            this.txtLocation.Multiline = false;
            this.txtLocation.Name = "txtLocation";
            this.txtLocation.ReadOnly = false;
            this.txtLocation.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtLocation.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtLocation.Size = new System.Drawing.Size(296, 19);
            this.txtLocation.TabIndex = 8;
            this.txtLocation.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelCategory
            // 
            this.labelCategory.Location = new System.Drawing.Point(0, 53);
            this.labelCategory.Name = "labelCategory";
            this.labelCategory.Size = new System.Drawing.Size(87, 14);
            this.labelCategory.TabIndex = 5;
            this.labelCategory.Text = "Category:";
            // 
            // txtCategory
            // 
            this.txtCategory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCategory.BackColor = System.Drawing.Color.White;
            this.txtCategory.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtCategory.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.txtCategory.Location = new System.Drawing.Point(92, 50);
            this.txtCategory.Multiline = false;
            this.txtCategory.Name = "txtCategory";
            this.txtCategory.ReadOnly = true;
            this.txtCategory.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtCategory.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtCategory.Size = new System.Drawing.Size(296, 19);
            this.txtCategory.TabIndex = 6;
            this.txtCategory.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // panelPages
            // 
            this.panelPages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelPages.AutoScroll = true;
            this.panelPages.Location = new System.Drawing.Point(0, 0);
            this.panelPages.Name = "panelPages";
            this.panelPages.Size = new System.Drawing.Size(388, 144);
            this.panelPages.TabIndex = 9;
            // 
            // btnSelectDate
            // 
            this.btnSelectDate.BackColor = System.Drawing.Color.Transparent;
            this.btnSelectDate.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnSelectDate.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSelectDate.HyperlinkStyle = false;
            this.btnSelectDate.ImageMargin = 2;
            this.btnSelectDate.LeftImage = null;
            this.btnSelectDate.Location = new System.Drawing.Point(175, 27);
            this.btnSelectDate.Name = "btnSelectDate";
            this.btnSelectDate.PushStyle = true;
            this.btnSelectDate.RightImage = null;
            this.btnSelectDate.Size = new System.Drawing.Size(20, 20);
            this.btnSelectDate.TabIndex = 3;
            this.btnSelectDate.TabStop = false;
            this.btnSelectDate.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnSelectDate.TextLeftMargin = 2;
            this.btnSelectDate.TextRightMargin = 2;
            // 
            // labelData
            // 
            this.labelData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelData.AutoSize = true;
            this.labelData.Location = new System.Drawing.Point(324, 30);
            this.labelData.Name = "labelData";
            this.labelData.Size = new System.Drawing.Size(33, 13);
            this.labelData.TabIndex = 10;
            this.labelData.Text = "Data:";
            // 
            // btnUseEntered
            // 
            this.btnUseEntered.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUseEntered.BackColor = System.Drawing.Color.Transparent;
            this.btnUseEntered.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnUseEntered.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_EditMore;
            this.btnUseEntered.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnUseEntered.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnUseEntered.HyperlinkStyle = true;
            this.btnUseEntered.ImageMargin = 2;
            this.btnUseEntered.LeftImage = null;
            this.btnUseEntered.Location = new System.Drawing.Point(363, 27);
            this.btnUseEntered.Name = "btnUseEntered";
            this.btnUseEntered.PushStyle = true;
            this.btnUseEntered.RightImage = null;
            this.btnUseEntered.Size = new System.Drawing.Size(22, 20);
            this.btnUseEntered.TabIndex = 11;
            this.btnUseEntered.TabStop = false;
            this.btnUseEntered.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnUseEntered.TextLeftMargin = 2;
            this.btnUseEntered.TextRightMargin = 2;
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerMain.IsSplitterFixed = true;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.bannerPage);
            this.splitContainerMain.Panel1.Controls.Add(this.btnUseEntered);
            this.splitContainerMain.Panel1.Controls.Add(this.labelLocation);
            this.splitContainerMain.Panel1.Controls.Add(this.labelData);
            this.splitContainerMain.Panel1.Controls.Add(this.txtLocation);
            this.splitContainerMain.Panel1.Controls.Add(this.btnSelectDate);
            this.splitContainerMain.Panel1.Controls.Add(this.labelDate);
            this.splitContainerMain.Panel1.Controls.Add(this.txtCategory);
            this.splitContainerMain.Panel1.Controls.Add(this.txtDateDate);
            this.splitContainerMain.Panel1.Controls.Add(this.labelCategory);
            this.splitContainerMain.Panel1.Controls.Add(this.txtDateTime);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.panelPages);
            this.splitContainerMain.Size = new System.Drawing.Size(388, 240);
            this.splitContainerMain.SplitterDistance = 93;
            this.splitContainerMain.SplitterWidth = 3;
            this.splitContainerMain.TabIndex = 12;
            // 
            // bannerPage
            // 
            this.bannerPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bannerPage.BackColor = System.Drawing.Color.Transparent;
            this.bannerPage.HasMenuButton = true;
            this.bannerPage.Location = new System.Drawing.Point(0, 0);
            this.bannerPage.Name = "bannerPage";
            this.bannerPage.Size = new System.Drawing.Size(388, 24);
            this.bannerPage.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Normal;
            this.bannerPage.TabIndex = 0;
            this.bannerPage.UseStyleFont = true;
            // 
            // ActivityDetailPagesPanel
            // 
            this.Controls.Add(this.splitContainerMain);
            this.MinimumSize = new System.Drawing.Size(262, 140);
            this.Name = "ActivityDetailPagesPanel";
            this.Size = new System.Drawing.Size(388, 240);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel1.PerformLayout();
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private DravoVanSoftware.SportTracks.UI.Controls.PageSelectorBanner bannerPage;
        private System.Windows.Forms.Label labelLocation;
        private DravoVanSoftware.Common.Visuals.TextBox txtLocation;
        private System.Windows.Forms.Label labelDate;
        private DravoVanSoftware.Common.Visuals.TextBox txtDateDate;
        private DravoVanSoftware.Common.Visuals.TextBox txtDateTime;
        private System.Windows.Forms.Label labelCategory;
        private DravoVanSoftware.Common.Visuals.TextBox txtCategory;
        private System.Windows.Forms.Panel panelPages;
        private DravoVanSoftware.Common.Visuals.Button btnSelectDate;
        private System.Windows.Forms.Label labelData;
        private DravoVanSoftware.Common.Visuals.Button btnUseEntered;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.SplitContainer splitContainerMain;
    }
}

#pragma warning restore 1591
