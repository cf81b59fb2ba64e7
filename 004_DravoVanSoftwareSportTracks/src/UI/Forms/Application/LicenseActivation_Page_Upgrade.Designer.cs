namespace DravoVanSoftware.SportTracks.UI.Forms.Application
{
    partial class LicenseActivation_Page_Upgrade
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

        private void InitializeComponent()
        {
            this.topTextLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.bottomTextLabel = new System.Windows.Forms.Label();
            this.feature5Label = new System.Windows.Forms.Label();
            this.feature4Label = new System.Windows.Forms.Label();
            this.feature3Label = new System.Windows.Forms.Label();
            this.feature2Label = new System.Windows.Forms.Label();
            this.feature1Label = new System.Windows.Forms.Label();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // topTextLabel
            // 
            this.topTextLabel.AutoSize = true;
            this.topTextLabel.Location = new System.Drawing.Point(0, 12);
            this.topTextLabel.Margin = new System.Windows.Forms.Padding(0, 12, 3, 3);
            this.topTextLabel.Name = "topTextLabel";
            this.topTextLabel.Size = new System.Drawing.Size(222, 13);
            this.topTextLabel.TabIndex = 0;
            this.topTextLabel.Text = "Upgrade now to get these additional features:";
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.bottomTextLabel, 0, 6);
            this.tableLayoutPanel.Controls.Add(this.feature5Label, 0, 5);
            this.tableLayoutPanel.Controls.Add(this.feature4Label, 0, 4);
            this.tableLayoutPanel.Controls.Add(this.feature3Label, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.feature2Label, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.feature1Label, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.topTextLabel, 0, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 7;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(450, 350);
            this.tableLayoutPanel.TabIndex = 1;
            // 
            // bottomTextLabel
            // 
            this.bottomTextLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.bottomTextLabel.AutoSize = true;
            this.bottomTextLabel.Location = new System.Drawing.Point(0, 138);
            this.bottomTextLabel.Margin = new System.Windows.Forms.Padding(0, 15, 3, 3);
            this.bottomTextLabel.Name = "bottomTextLabel";
            this.bottomTextLabel.Size = new System.Drawing.Size(447, 26);
            this.bottomTextLabel.TabIndex = 6;
            this.bottomTextLabel.Text = "Click \"Buy Now\" to process your order, or \"Activate\" if you have already made a payment and are ready to upgrade SportTracks.";
            // 
            // feature5Label
            // 
            this.feature5Label.AutoSize = true;
            this.feature5Label.Location = new System.Drawing.Point(12, 107);
            this.feature5Label.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.feature5Label.Name = "feature5Label";
            this.feature5Label.Size = new System.Drawing.Size(73, 13);
            this.feature5Label.TabIndex = 5;
            this.feature5Label.Text = "•  And more...";
            // 
            // feature4Label
            // 
            this.feature4Label.AutoSize = true;
            this.feature4Label.Location = new System.Drawing.Point(12, 88);
            this.feature4Label.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.feature4Label.Name = "feature4Label";
            this.feature4Label.Size = new System.Drawing.Size(132, 13);
            this.feature4Label.TabIndex = 4;
            this.feature4Label.Text = "•  Customizable data fields";
            // 
            // feature3Label
            // 
            this.feature3Label.AutoSize = true;
            this.feature3Label.Location = new System.Drawing.Point(12, 69);
            this.feature3Label.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.feature3Label.Name = "feature3Label";
            this.feature3Label.Size = new System.Drawing.Size(247, 13);
            this.feature3Label.TabIndex = 3;
            this.feature3Label.Text = "•  Advanced filtering and data categories in reports";
            // 
            // feature2Label
            // 
            this.feature2Label.AutoSize = true;
            this.feature2Label.Location = new System.Drawing.Point(12, 50);
            this.feature2Label.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.feature2Label.Name = "feature2Label";
            this.feature2Label.Size = new System.Drawing.Size(243, 13);
            this.feature2Label.TabIndex = 2;
            this.feature2Label.Text = "•  Track your athlete history for more than 90 days";
            // 
            // feature1Label
            // 
            this.feature1Label.AutoSize = true;
            this.feature1Label.Location = new System.Drawing.Point(12, 31);
            this.feature1Label.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.feature1Label.Name = "feature1Label";
            this.feature1Label.Size = new System.Drawing.Size(215, 13);
            this.feature1Label.TabIndex = 1;
            this.feature1Label.Text = "•  Track more than two pieces of equipment";
            // 
            // LicenseActivation_Page_Upgrade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "LicenseActivation_Page_Upgrade";
            this.Size = new System.Drawing.Size(450, 350);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label topTextLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label feature1Label;
        private System.Windows.Forms.Label bottomTextLabel;
        private System.Windows.Forms.Label feature5Label;
        private System.Windows.Forms.Label feature4Label;
        private System.Windows.Forms.Label feature3Label;
        private System.Windows.Forms.Label feature2Label;
    }
}
