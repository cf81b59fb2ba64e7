namespace DravoVanSoftware.SportTracks.UI.Views.Equipment {
	partial class MainWindow {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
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
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.treeEquipmentList = new DravoVanSoftware.Common.Visuals.TreeList();
            this.panelEquipmentDetail = new DravoVanSoftware.SportTracks.UI.Views.Equipment.EquipmentDetailPanel();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.treeEquipmentList);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.panelEquipmentDetail);
            this.splitContainerMain.Size = new System.Drawing.Size(350, 487);
            this.splitContainerMain.SplitterDistance = 150;
            this.splitContainerMain.SplitterWidth = 3;
            this.splitContainerMain.TabIndex = 0;
            // 
            // treeEquipmentList
            // 
            this.treeEquipmentList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeEquipmentList.BackColor = System.Drawing.Color.Transparent;
            this.treeEquipmentList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
            this.treeEquipmentList.CheckBoxes = false;
            this.treeEquipmentList.ContentProvider = new DravoVanSoftware.Common.Visuals.TreeList.DefaultContentProvider();
            this.treeEquipmentList.DefaultIndent = 15;
            this.treeEquipmentList.DefaultRowHeight = -1;
            this.treeEquipmentList.HeaderRowHeight = 21;
            this.treeEquipmentList.LabelProvider = new DravoVanSoftware.Common.Visuals.TreeList.DefaultLabelProvider();
            this.treeEquipmentList.Location = new System.Drawing.Point(0, 0);
            this.treeEquipmentList.MultiSelect = false;
            this.treeEquipmentList.Name = "treeEquipmentList";
            this.treeEquipmentList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Auto;
            this.treeEquipmentList.NumLockedColumns = 0;
            this.treeEquipmentList.RowAlternatingColors = true;
            this.treeEquipmentList.RowData = null;
            this.treeEquipmentList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
            this.treeEquipmentList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
            this.treeEquipmentList.RowHotlightMouse = false;
            this.treeEquipmentList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
            this.treeEquipmentList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
            this.treeEquipmentList.RowSeparatorLines = true;
            this.treeEquipmentList.ShowLines = false;
            this.treeEquipmentList.ShowPlusMinus = true;
            this.treeEquipmentList.Size = new System.Drawing.Size(350, 150);
            this.treeEquipmentList.TabIndex = 1;
            // 
            // panelEquipmentDetail
            // 
            this.panelEquipmentDetail.DetailWidth = 300;
            this.panelEquipmentDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelEquipmentDetail.Location = new System.Drawing.Point(0, 0);
            this.panelEquipmentDetail.Name = "panelEquipmentDetail";
            this.panelEquipmentDetail.Size = new System.Drawing.Size(350, 334);
            this.panelEquipmentDetail.TabIndex = 0;
            // 
            // MainWindow
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.splitContainerMain);
            this.MinimumSize = new System.Drawing.Size(350, 400);
            this.Name = "MainWindow";
            this.Size = new System.Drawing.Size(350, 487);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.SplitContainer splitContainerMain;
        private Common.Visuals.TreeList treeEquipmentList;
		private EquipmentDetailPanel panelEquipmentDetail;
	}
}
