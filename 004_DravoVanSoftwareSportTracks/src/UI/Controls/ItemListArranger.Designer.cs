namespace DravoVanSoftware.SportTracks.UI.Controls
{
   partial class ItemListArranger
   {
      private System.ComponentModel.IContainer components = null;

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      private void InitializeComponent()
      {
         this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.treeSelected = new DravoVanSoftware.Common.Visuals.TreeList();
         this.labelSelected = new System.Windows.Forms.Label();
         this.labelAvailable = new System.Windows.Forms.Label();
         this.treeAvailable = new DravoVanSoftware.Common.Visuals.TreeList();
         this.panelColumnsInList = new System.Windows.Forms.Panel();
         this.panelLeft = new System.Windows.Forms.Panel();
         this.btnRemove = new DravoVanSoftware.Common.Visuals.Button();
         this.btnDown = new DravoVanSoftware.Common.Visuals.Button();
         this.btnUp = new DravoVanSoftware.Common.Visuals.Button();
         this.panelRight = new System.Windows.Forms.Panel();
         this.btnAdd = new DravoVanSoftware.Common.Visuals.Button();
         this.tableLayoutPanel.SuspendLayout();
         this.panelLeft.SuspendLayout();
         this.panelRight.SuspendLayout();
         this.SuspendLayout();
         // 
         // tableLayoutPanel
         // 
         this.tableLayoutPanel.ColumnCount = 3;
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 6F));
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
         this.tableLayoutPanel.Controls.Add(this.panelColumnsInList, 1, 1);
         this.tableLayoutPanel.Controls.Add(this.panelRight, 0, 3);
         this.tableLayoutPanel.Controls.Add(this.panelLeft, 2, 3);
         this.tableLayoutPanel.Controls.Add(this.treeSelected, 2, 1);
         this.tableLayoutPanel.Controls.Add(this.treeAvailable, 0, 1);
         this.tableLayoutPanel.Controls.Add(this.labelSelected, 2, 0);
         this.tableLayoutPanel.Controls.Add(this.labelAvailable, 0, 0);
         this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
         this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
         this.tableLayoutPanel.Name = "tableLayoutPanel";
         this.tableLayoutPanel.RowCount = 4;
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 4F));
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 21F));
         this.tableLayoutPanel.Size = new System.Drawing.Size(651, 489);
         this.tableLayoutPanel.TabIndex = 0;
         // 
         // treeSelected
         // 
         this.treeSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.treeSelected.BackColor = System.Drawing.Color.Transparent;
         this.treeSelected.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
         this.treeSelected.CheckBoxes = false;
         this.treeSelected.DefaultIndent = 15;
         this.treeSelected.DefaultRowHeight = -1;
         this.treeSelected.HeaderRowHeight = 21;
         this.treeSelected.Location = new System.Drawing.Point(328, 16);
         this.treeSelected.Margin = new System.Windows.Forms.Padding(0);
         this.treeSelected.MultiSelect = true;
         this.treeSelected.Name = "treeSelected";
         this.treeSelected.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.None;
         this.treeSelected.NumLockedColumns = 0;
         this.treeSelected.RowAlternatingColors = false;
         this.treeSelected.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(49)))), ((int)(((byte)(106)))), ((int)(((byte)(197)))));
         this.treeSelected.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
         this.treeSelected.RowHotlightMouse = false;
         this.treeSelected.RowSelectedColor = System.Drawing.SystemColors.Highlight;
         this.treeSelected.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
         this.treeSelected.RowSeparatorLines = false;
         this.treeSelected.ShowLines = false;
         this.treeSelected.ShowPlusMinus = false;
         this.treeSelected.Size = new System.Drawing.Size(323, 448);
         this.treeSelected.TabIndex = 4;
         // 
         // labelSelected
         // 
         this.labelSelected.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.labelSelected.Location = new System.Drawing.Point(331, 0);
         this.labelSelected.Name = "labelSelected";
         this.labelSelected.Size = new System.Drawing.Size(317, 16);
         this.labelSelected.TabIndex = 3;
         this.labelSelected.Text = "Columns in list:";
         // 
         // labelAvailable
         // 
         this.labelAvailable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.labelAvailable.Location = new System.Drawing.Point(3, 0);
         this.labelAvailable.Name = "labelAvailable";
         this.labelAvailable.Size = new System.Drawing.Size(316, 16);
         this.labelAvailable.TabIndex = 0;
         this.labelAvailable.Text = "Available:";
         // 
         // treeAvailable
         // 
         this.treeAvailable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.treeAvailable.BackColor = System.Drawing.Color.Transparent;
         this.treeAvailable.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
         this.treeAvailable.CheckBoxes = false;
         this.treeAvailable.DefaultIndent = 15;
         this.treeAvailable.DefaultRowHeight = -1;
         this.treeAvailable.HeaderRowHeight = 21;
         this.treeAvailable.Location = new System.Drawing.Point(0, 16);
         this.treeAvailable.Margin = new System.Windows.Forms.Padding(0);
         this.treeAvailable.MultiSelect = true;
         this.treeAvailable.Name = "treeAvailable";
         this.treeAvailable.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.None;
         this.treeAvailable.NumLockedColumns = 0;
         this.treeAvailable.RowAlternatingColors = false;
         this.treeAvailable.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(49)))), ((int)(((byte)(106)))), ((int)(((byte)(197)))));
         this.treeAvailable.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
         this.treeAvailable.RowHotlightMouse = false;
         this.treeAvailable.RowSelectedColor = System.Drawing.SystemColors.Highlight;
         this.treeAvailable.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
         this.treeAvailable.RowSeparatorLines = false;
         this.treeAvailable.ShowLines = false;
         this.treeAvailable.ShowPlusMinus = false;
         this.treeAvailable.Size = new System.Drawing.Size(322, 448);
         this.treeAvailable.TabIndex = 1;
         // 
         // panelColumnsInList
         // 
         this.panelColumnsInList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.panelColumnsInList.Location = new System.Drawing.Point(322, 16);
         this.panelColumnsInList.Margin = new System.Windows.Forms.Padding(0);
         this.panelColumnsInList.Name = "panelColumnsInList";
         this.panelColumnsInList.Size = new System.Drawing.Size(6, 448);
         this.panelColumnsInList.TabIndex = 4;
         // 
         // panelLeft
         // 
         this.panelLeft.Controls.Add(this.btnRemove);
         this.panelLeft.Controls.Add(this.btnDown);
         this.panelLeft.Controls.Add(this.btnUp);
         this.panelLeft.Location = new System.Drawing.Point(328, 468);
         this.panelLeft.Margin = new System.Windows.Forms.Padding(0);
         this.panelLeft.Name = "panelLeft";
         this.panelLeft.Size = new System.Drawing.Size(137, 21);
         this.panelLeft.TabIndex = 5;
         // 
         // btnRemove
         // 
         this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.btnRemove.BackColor = System.Drawing.Color.Transparent;
         this.btnRemove.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.btnRemove.CenterImage = null;
         this.btnRemove.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnRemove.HyperlinkStyle = false;
         this.btnRemove.ImageMargin = 2;
         this.btnRemove.Location = new System.Drawing.Point(50, 0);
         this.btnRemove.Name = "btnRemove";
         this.btnRemove.PushStyle = true;
         this.btnRemove.RightImage = null;
         this.btnRemove.Size = new System.Drawing.Size(87, 21);
         this.btnRemove.TabIndex = 7;
         this.btnRemove.Text = "Remove";
         this.btnRemove.TextAlign = System.Drawing.StringAlignment.Near;
         this.btnRemove.TextLeftMargin = 2;
         this.btnRemove.TextRightMargin = 2;
         // 
         // btnDown
         // 
         this.btnDown.BackColor = System.Drawing.Color.Transparent;
         this.btnDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.btnDown.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MoveDown;
         this.btnDown.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnDown.HyperlinkStyle = false;
         this.btnDown.ImageMargin = 2;
         this.btnDown.LeftImage = null;
         this.btnDown.Location = new System.Drawing.Point(26, 0);
         this.btnDown.Name = "btnDown";
         this.btnDown.PushStyle = true;
         this.btnDown.RightImage = null;
         this.btnDown.Size = new System.Drawing.Size(21, 21);
         this.btnDown.TabIndex = 6;
         this.btnDown.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnDown.TextLeftMargin = 2;
         this.btnDown.TextRightMargin = 2;
         // 
         // btnUp
         // 
         this.btnUp.BackColor = System.Drawing.Color.Transparent;
         this.btnUp.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.btnUp.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MoveUp;
         this.btnUp.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnUp.HyperlinkStyle = false;
         this.btnUp.ImageMargin = 2;
         this.btnUp.LeftImage = null;
         this.btnUp.Location = new System.Drawing.Point(0, 0);
         this.btnUp.Name = "btnUp";
         this.btnUp.PushStyle = true;
         this.btnUp.RightImage = null;
         this.btnUp.Size = new System.Drawing.Size(21, 21);
         this.btnUp.TabIndex = 5;
         this.btnUp.TextAlign = System.Drawing.StringAlignment.Center;
         this.btnUp.TextLeftMargin = 2;
         this.btnUp.TextRightMargin = 2;
         // 
         // panelRight
         // 
         this.panelRight.Controls.Add(this.btnAdd);
         this.panelRight.Location = new System.Drawing.Point(0, 468);
         this.panelRight.Margin = new System.Windows.Forms.Padding(0);
         this.panelRight.Name = "panelRight";
         this.panelRight.Size = new System.Drawing.Size(127, 21);
         this.panelRight.TabIndex = 6;
         // 
         // btnAdd
         // 
         this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.btnAdd.BackColor = System.Drawing.Color.Transparent;
         this.btnAdd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.btnAdd.CenterImage = null;
         this.btnAdd.DialogResult = System.Windows.Forms.DialogResult.None;
         this.btnAdd.HyperlinkStyle = false;
         this.btnAdd.ImageMargin = 2;
         this.btnAdd.Location = new System.Drawing.Point(6, 0);
         this.btnAdd.Name = "btnAdd";
         this.btnAdd.PushStyle = true;
         this.btnAdd.RightImage = null;
         this.btnAdd.Size = new System.Drawing.Size(121, 21);
         this.btnAdd.TabIndex = 2;
         this.btnAdd.Text = "Add Column";
         this.btnAdd.TextAlign = System.Drawing.StringAlignment.Near;
         this.btnAdd.TextLeftMargin = 2;
         this.btnAdd.TextRightMargin = 2;
         // 
         // ItemListArranger
         // 
         this.Controls.Add(this.tableLayoutPanel);
         this.Name = "ItemListArranger";
         this.Size = new System.Drawing.Size(651, 489);
         this.tableLayoutPanel.ResumeLayout(false);
         this.panelLeft.ResumeLayout(false);
         this.panelRight.ResumeLayout(false);
         this.ResumeLayout(false);
      }

      #endregion

      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
      private DravoVanSoftware.Common.Visuals.TreeList treeSelected;
      private System.Windows.Forms.Label labelSelected;
      private System.Windows.Forms.Label labelAvailable;
      private DravoVanSoftware.Common.Visuals.TreeList treeAvailable;
      private System.Windows.Forms.Panel panelColumnsInList;
      private DravoVanSoftware.Common.Visuals.Button btnDown;
      private DravoVanSoftware.Common.Visuals.Button btnUp;
      private DravoVanSoftware.Common.Visuals.Button btnRemove;
      private DravoVanSoftware.Common.Visuals.Button btnAdd;
      private System.Windows.Forms.Panel panelLeft;
      private System.Windows.Forms.Panel panelRight;
   }
}
