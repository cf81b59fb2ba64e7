namespace DravoVanSoftware.SportTracks.UI.Views.Athlete
{
   partial class AthletePage_HistoryList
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
         DravoVanSoftware.Common.Visuals.TreeList.DefaultContentProvider defaultContentProvider1 = new DravoVanSoftware.Common.Visuals.TreeList.DefaultContentProvider();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AthletePage_HistoryList));
         DravoVanSoftware.Common.Visuals.TreeList.DefaultLabelProvider defaultLabelProvider1 = new DravoVanSoftware.Common.Visuals.TreeList.DefaultLabelProvider();
         this.treeHistoryList = new DravoVanSoftware.Common.Visuals.TreeList();
         this.SuspendLayout();
         // 
         // treeHistoryList
         // 
         this.treeHistoryList.BackColor = System.Drawing.Color.Transparent;
         this.treeHistoryList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
         this.treeHistoryList.CheckBoxes = false;
         this.treeHistoryList.ContentProvider = defaultContentProvider1;
         this.treeHistoryList.DefaultIndent = 15;
         this.treeHistoryList.DefaultRowHeight = -1;
         this.treeHistoryList.Dock = System.Windows.Forms.DockStyle.Fill;
         this.treeHistoryList.HeaderRowHeight = 21;
         this.treeHistoryList.LabelProvider = defaultLabelProvider1;
         this.treeHistoryList.Location = new System.Drawing.Point(0, 0);
         this.treeHistoryList.MultiSelect = false;
         this.treeHistoryList.Name = "treeHistoryList";
         this.treeHistoryList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Auto;
         this.treeHistoryList.NumLockedColumns = 0;
         this.treeHistoryList.RowAlternatingColors = true;
         this.treeHistoryList.RowData = null;
         this.treeHistoryList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
         this.treeHistoryList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
         this.treeHistoryList.RowHotlightMouse = false;
         this.treeHistoryList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
         this.treeHistoryList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
         this.treeHistoryList.RowSeparatorLines = true;
         this.treeHistoryList.ShowLines = false;
         this.treeHistoryList.ShowPlusMinus = true;
         this.treeHistoryList.Size = new System.Drawing.Size(515, 487);
         this.treeHistoryList.TabIndex = 2;
         // 
         // AthletePage_HistoryList
         // 
         this.BackColor = System.Drawing.Color.Transparent;
         this.Controls.Add(this.treeHistoryList);
         this.Name = "AthletePage_HistoryList";
         this.Size = new System.Drawing.Size(515, 487);
         this.ResumeLayout(false);
      }

      #endregion

      private DravoVanSoftware.Common.Visuals.TreeList treeHistoryList;
   }
}
