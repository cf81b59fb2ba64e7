namespace DravoVanSoftware.SportTracks.UI.Views.LogbookProperties.DataTypePages
{
    partial class NumberOptionsPage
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
            this.decimalPlacesLabel = new System.Windows.Forms.Label();
            this.decimalPlacesTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.commaLabel = new System.Windows.Forms.Label();
            this.commaCheckBox = new System.Windows.Forms.CheckBox();
            this.summarizeLabel = new System.Windows.Forms.Label();
            this.summarizeTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 5;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 123F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 103F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.decimalPlacesLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.decimalPlacesTextBox, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.commaLabel, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.commaCheckBox, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.summarizeLabel, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.summarizeTextBox, 1, 2);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(450, 155);
            this.tableLayoutPanel.TabIndex = 1;
            // 
            // decimalPlacesLabel
            // 
            this.decimalPlacesLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.decimalPlacesLabel.Location = new System.Drawing.Point(0, 3);
            this.decimalPlacesLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.decimalPlacesLabel.Name = "decimalPlacesLabel";
            this.decimalPlacesLabel.Size = new System.Drawing.Size(120, 14);
            this.decimalPlacesLabel.TabIndex = 0;
            this.decimalPlacesLabel.Text = "Decimal places:";
            // 
            // decimalPlacesTextBox
            // 
            this.decimalPlacesTextBox.AcceptsReturn = false;
            this.decimalPlacesTextBox.AcceptsTab = false;
            this.decimalPlacesTextBox.BackColor = System.Drawing.Color.White;
            this.decimalPlacesTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.decimalPlacesTextBox.ButtonImage = null;
            this.decimalPlacesTextBox.Location = new System.Drawing.Point(123, 0);
            this.decimalPlacesTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.decimalPlacesTextBox.MaxLength = 1;
            this.decimalPlacesTextBox.Multiline = false;
            this.decimalPlacesTextBox.Name = "decimalPlacesTextBox";
            this.decimalPlacesTextBox.ReadOnly = false;
            this.decimalPlacesTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.decimalPlacesTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.decimalPlacesTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.decimalPlacesTextBox.Size = new System.Drawing.Size(48, 19);
            this.decimalPlacesTextBox.TabIndex = 1;
            this.decimalPlacesTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // commaLabel
            // 
            this.commaLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.commaLabel.Location = new System.Drawing.Point(0, 25);
            this.commaLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.commaLabel.Name = "commaLabel";
            this.commaLabel.Size = new System.Drawing.Size(120, 14);
            this.commaLabel.TabIndex = 2;
            this.commaLabel.Text = "Comma:";
            // 
            // commaCheckBox
            // 
            this.commaCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.commaCheckBox.Location = new System.Drawing.Point(123, 24);
            this.commaCheckBox.Margin = new System.Windows.Forms.Padding(0, 2, 3, 3);
            this.commaCheckBox.Name = "commaCheckBox";
            this.commaCheckBox.Size = new System.Drawing.Size(117, 17);
            this.commaCheckBox.TabIndex = 3;
            this.commaCheckBox.UseVisualStyleBackColor = true;
            // 
            // summarizeLabel
            // 
            this.summarizeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.summarizeLabel.Location = new System.Drawing.Point(0, 47);
            this.summarizeLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.summarizeLabel.Name = "summarizeLabel";
            this.summarizeLabel.Size = new System.Drawing.Size(120, 14);
            this.summarizeLabel.TabIndex = 4;
            this.summarizeLabel.Text = "Summarize:";
            // 
            // summarizeTextBox
            // 
            this.summarizeTextBox.AcceptsReturn = false;
            this.summarizeTextBox.AcceptsTab = false;
            this.summarizeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.summarizeTextBox.BackColor = System.Drawing.Color.White;
            this.summarizeTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.summarizeTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.summarizeTextBox.Location = new System.Drawing.Point(123, 44);
            this.summarizeTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.summarizeTextBox.MaxLength = 1;
            this.summarizeTextBox.Multiline = false;
            this.summarizeTextBox.Name = "summarizeTextBox";
            this.summarizeTextBox.ReadOnly = true;
            this.summarizeTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.summarizeTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.summarizeTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.summarizeTextBox.Size = new System.Drawing.Size(117, 19);
            this.summarizeTextBox.TabIndex = 5;
            this.summarizeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // NumberOptionsPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "NumberOptionsPage";
            this.Size = new System.Drawing.Size(450, 155);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label decimalPlacesLabel;
        private Common.Visuals.TextBox decimalPlacesTextBox;
        private System.Windows.Forms.Label commaLabel;
        private System.Windows.Forms.CheckBox commaCheckBox;
        private System.Windows.Forms.Label summarizeLabel;
        private Common.Visuals.TextBox summarizeTextBox;

    }
}
