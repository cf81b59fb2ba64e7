namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart
{
   partial class LineChartControls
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
         this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.dataButton = new DravoVanSoftware.Common.Visuals.Button();
         this.dataLabel = new System.Windows.Forms.Label();
         this.groupByButton = new DravoVanSoftware.Common.Visuals.Button();
         this.tableLayoutPanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // tableLayoutPanel
         // 
         this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.tableLayoutPanel.ColumnCount = 4;
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanel.Controls.Add(this.dataButton, 1, 0);
         this.tableLayoutPanel.Controls.Add(this.dataLabel, 0, 0);
         this.tableLayoutPanel.Controls.Add(this.groupByButton, 2, 0);
         this.tableLayoutPanel.Location = new System.Drawing.Point(3, 5);
         this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 5, 4, 3);
         this.tableLayoutPanel.Name = "tableLayoutPanel";
         this.tableLayoutPanel.RowCount = 1;
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanel.Size = new System.Drawing.Size(594, 21);
         this.tableLayoutPanel.TabIndex = 0;
         // 
         // dataButton
         // 
         this.dataButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.dataButton.BackColor = System.Drawing.Color.Transparent;
         this.dataButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.dataButton.CenterImage = null;
         this.dataButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.dataButton.HyperlinkStyle = false;
         this.dataButton.ImageMargin = 2;
         this.dataButton.LeftImage = null;
         this.dataButton.Location = new System.Drawing.Point(36, 0);
         this.dataButton.Margin = new System.Windows.Forms.Padding(0, 0, 2, 0);
         this.dataButton.Name = "dataButton";
         this.dataButton.PushStyle = true;
         this.dataButton.RightImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
         this.dataButton.Size = new System.Drawing.Size(98, 21);
         this.dataButton.TabIndex = 2;
         this.dataButton.TextAlign = System.Drawing.StringAlignment.Near;
         this.dataButton.TextLeftMargin = 2;
         this.dataButton.TextRightMargin = 2;
         // 
         // dataLabel
         // 
         this.dataLabel.AutoSize = true;
         this.dataLabel.Location = new System.Drawing.Point(0, 3);
         this.dataLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 4);
         this.dataLabel.Name = "dataLabel";
         this.dataLabel.Size = new System.Drawing.Size(33, 13);
         this.dataLabel.TabIndex = 0;
         this.dataLabel.Text = "Data:";
         // 
         // groupByButton
         // 
         this.groupByButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.groupByButton.BackColor = System.Drawing.Color.Transparent;
         this.groupByButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
         this.groupByButton.CenterImage = null;
         this.groupByButton.DialogResult = System.Windows.Forms.DialogResult.None;
         this.groupByButton.HyperlinkStyle = false;
         this.groupByButton.ImageMargin = 2;
         this.groupByButton.LeftImage = null;
         this.groupByButton.Location = new System.Drawing.Point(136, 0);
         this.groupByButton.Margin = new System.Windows.Forms.Padding(0, 0, 2, 0);
         this.groupByButton.Name = "groupByButton";
         this.groupByButton.PushStyle = true;
         this.groupByButton.RightImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
         this.groupByButton.Size = new System.Drawing.Size(98, 21);
         this.groupByButton.TabIndex = 1;
         this.groupByButton.TextAlign = System.Drawing.StringAlignment.Near;
         this.groupByButton.TextLeftMargin = 2;
         this.groupByButton.TextRightMargin = 2;
         // 
         // LineChartControls
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.tableLayoutPanel);
         this.Margin = new System.Windows.Forms.Padding(0);
         this.Name = "LineChartControls";
         this.Size = new System.Drawing.Size(600, 30);
         this.tableLayoutPanel.ResumeLayout(false);
         this.tableLayoutPanel.PerformLayout();
         this.ResumeLayout(false);

      }

      #endregion

      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
      private System.Windows.Forms.Label dataLabel;
      private DravoVanSoftware.Common.Visuals.Button groupByButton;
      private DravoVanSoftware.Common.Visuals.Button dataButton;
   }
}
