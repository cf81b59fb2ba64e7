#pragma warning disable 1591

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    partial class SettingsPagesPanel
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
            DravoVanSoftware.Common.Visuals.TreeList.DefaultContentProvider treeContentProvider1 = new DravoVanSoftware.Common.Visuals.TreeList.DefaultContentProvider();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsPagesPanel));
            DravoVanSoftware.Common.Visuals.TreeList.DefaultLabelProvider treeLabelProvider1 = new DravoVanSoftware.Common.Visuals.TreeList.DefaultLabelProvider();
            this.panelRight = new DravoVanSoftware.Common.Visuals.Panel();
            this.panelDialogPage = new System.Windows.Forms.Panel();
            this.panelSettingPage = new System.Windows.Forms.Panel();
            this.panelStatus = new DravoVanSoftware.SportTracks.UI.Controls.PageStatusPanel();
            this.treePages = new DravoVanSoftware.Common.Visuals.TreeList();
            this.panel = new System.Windows.Forms.Panel();
            this.panelRight.SuspendLayout();
            this.panelDialogPage.SuspendLayout();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelRight
            // 
            this.panelRight.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelRight.BackColor = System.Drawing.Color.Transparent;
            this.panelRight.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.ControlLight;
            this.panelRight.BorderColor = System.Drawing.Color.Gray;
            this.panelRight.Controls.Add(this.panelDialogPage);
            this.panelRight.HeadingBackColor = System.Drawing.Color.LightBlue;
            this.panelRight.HeadingFont = null;
            this.panelRight.HeadingLeftMargin = 0;
            this.panelRight.HeadingText = null;
            this.panelRight.HeadingTextColor = System.Drawing.Color.Black;
            this.panelRight.HeadingTopMargin = 3;
            this.panelRight.Location = new System.Drawing.Point(191, 0);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new System.Drawing.Size(547, 495);
            this.panelRight.TabIndex = 6;
            // 
            // panelDialogPage
            // 
            this.panelDialogPage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDialogPage.AutoScroll = true;
            this.panelDialogPage.BackColor = System.Drawing.Color.Transparent;
            this.panelDialogPage.Controls.Add(this.panelSettingPage);
            this.panelDialogPage.Controls.Add(this.panelStatus);
            this.panelDialogPage.Location = new System.Drawing.Point(8, 8);
            this.panelDialogPage.Name = "panelDialogPage";
            this.panelDialogPage.Size = new System.Drawing.Size(529, 477);
            this.panelDialogPage.TabIndex = 2;
            // 
            // panelSettingPage
            // 
            this.panelSettingPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSettingPage.Location = new System.Drawing.Point(0, 0);
            this.panelSettingPage.Name = "panelSettingPage";
            this.panelSettingPage.Size = new System.Drawing.Size(529, 446);
            this.panelSettingPage.TabIndex = 2;
            // 
            // panelStatus
            // 
            this.panelStatus.BackColor = System.Drawing.Color.Transparent;
            this.panelStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelStatus.Location = new System.Drawing.Point(0, 446);
            this.panelStatus.Name = "panelStatus";
            this.panelStatus.Size = new System.Drawing.Size(529, 31);
            this.panelStatus.TabIndex = 1;
            // 
            // treePages
            // 
            this.treePages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.treePages.BackColor = System.Drawing.Color.Transparent;
            this.treePages.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.ControlDark;
            this.treePages.CheckBoxes = false;
            this.treePages.ContentProvider = treeContentProvider1;
            this.treePages.DefaultIndent = 15;
            this.treePages.DefaultRowHeight = -1;
            this.treePages.HeaderRowHeight = 21;
            this.treePages.LabelProvider = treeLabelProvider1;
            this.treePages.Location = new System.Drawing.Point(0, 0);
            this.treePages.MultiSelect = false;
            this.treePages.Name = "treePages";
            this.treePages.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.None;
            this.treePages.NumLockedColumns = 0;
            this.treePages.RowAlternatingColors = false;
            this.treePages.RowData = null;
            this.treePages.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
            this.treePages.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
            this.treePages.RowHotlightMouse = true;
            this.treePages.RowSelectedColor = System.Drawing.SystemColors.Highlight;
            this.treePages.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
            this.treePages.RowSeparatorLines = false;
            this.treePages.ShowLines = false;
            this.treePages.ShowPlusMinus = true;
            this.treePages.Size = new System.Drawing.Size(188, 494);
            this.treePages.TabIndex = 5;
            // 
            // panel
            // 
            this.panel.Controls.Add(this.panelRight);
            this.panel.Controls.Add(this.treePages);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(738, 495);
            this.panel.TabIndex = 2;
            // 
            // SettingsPagesPanel
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panel);
            this.Name = "SettingsPagesPanel";
            this.Size = new System.Drawing.Size(738, 495);
            this.panelRight.ResumeLayout(false);
            this.panelDialogPage.ResumeLayout(false);
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DravoVanSoftware.Common.Visuals.TreeList treePages;
        private System.Windows.Forms.Panel panel;
        protected DravoVanSoftware.Common.Visuals.Panel panelRight;
        protected System.Windows.Forms.Panel panelDialogPage;
        private DravoVanSoftware.SportTracks.UI.Controls.PageStatusPanel panelStatus;
        private System.Windows.Forms.Panel panelSettingPage;

        private ViewNavigationManager navigationManager = new ViewNavigationManager();
    }
}
