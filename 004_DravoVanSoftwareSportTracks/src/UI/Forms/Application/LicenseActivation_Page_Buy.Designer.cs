namespace DravoVanSoftware.SportTracks.UI.Forms.Application
{
   partial class LicenseActivation_Page_Buy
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
         this.topTextLabel = new System.Windows.Forms.Label();
         this.tableLayoutPanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // tableLayoutPanel
         // 
         this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.tableLayoutPanel.ColumnCount = 1;
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
         this.tableLayoutPanel.Controls.Add(this.topTextLabel, 0, 0);
         this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
         this.tableLayoutPanel.Name = "tableLayoutPanel";
         this.tableLayoutPanel.RowCount = 1;
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
         this.tableLayoutPanel.Size = new System.Drawing.Size(450, 350);
         this.tableLayoutPanel.TabIndex = 0;
         // 
         // topTextLabel
         // 
         this.topTextLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.topTextLabel.AutoSize = true;
         this.topTextLabel.Location = new System.Drawing.Point(0, 12);
         this.topTextLabel.Margin = new System.Windows.Forms.Padding(0, 12, 3, 3);
         this.topTextLabel.Name = "topTextLabel";
         this.topTextLabel.Size = new System.Drawing.Size(447, 39);
         this.topTextLabel.TabIndex = 0;
         this.topTextLabel.Text = "You will be directed to a secure website where your order will be processed. After your order is processed, return to the software, enter your payment item #, and click \"Activate\" complete your upgrade.";
         // 
         // LicenseActivation_Page_Buy
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
         this.Controls.Add(this.tableLayoutPanel);
         this.Name = "LicenseActivation_Page_Buy";
         this.Size = new System.Drawing.Size(450, 350);
         this.tableLayoutPanel.ResumeLayout(false);
         this.tableLayoutPanel.PerformLayout();
         this.ResumeLayout(false);
      }

      #endregion

      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
      private System.Windows.Forms.Label topTextLabel;
   }
}
