namespace DravoVanSoftware.SportTracks.UI.Views.LogbookProperties
{
    partial class CustomDataFieldDetailsPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.typeTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.typeLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.optionsPanel = new System.Windows.Forms.Panel();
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
            this.tableLayoutPanel.Controls.Add(this.typeTextBox, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.nameLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.typeLabel, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.nameTextBox, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.optionsPanel, 0, 2);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(450, 199);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // typeTextBox
            // 
            this.typeTextBox.AcceptsReturn = false;
            this.typeTextBox.AcceptsTab = false;
            this.typeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.typeTextBox.BackColor = System.Drawing.Color.White;
            this.typeTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.typeTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.typeTextBox.Enabled = false;
            this.typeTextBox.Location = new System.Drawing.Point(123, 22);
            this.typeTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.typeTextBox.MaxLength = 32767;
            this.typeTextBox.Multiline = false;
            this.typeTextBox.Name = "typeTextBox";
            this.typeTextBox.ReadOnly = true;
            this.typeTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.typeTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.typeTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.typeTextBox.Size = new System.Drawing.Size(117, 19);
            this.typeTextBox.TabIndex = 13;
            this.typeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // nameLabel
            // 
            this.nameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.nameLabel.Location = new System.Drawing.Point(0, 3);
            this.nameLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(120, 14);
            this.nameLabel.TabIndex = 10;
            this.nameLabel.Text = "Name:";
            // 
            // typeLabel
            // 
            this.typeLabel.Location = new System.Drawing.Point(0, 25);
            this.typeLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.typeLabel.Name = "typeLabel";
            this.typeLabel.Size = new System.Drawing.Size(117, 14);
            this.typeLabel.TabIndex = 12;
            this.typeLabel.Text = "Type:";
            // 
            // nameTextBox
            // 
            this.nameTextBox.AcceptsReturn = false;
            this.nameTextBox.AcceptsTab = false;
            this.nameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.nameTextBox.BackColor = System.Drawing.Color.White;
            this.nameTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.nameTextBox.ButtonImage = null;
            this.tableLayoutPanel.SetColumnSpan(this.nameTextBox, 4);
            this.nameTextBox.Location = new System.Drawing.Point(123, 0);
            this.nameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.nameTextBox.MaxLength = 32767;
            this.nameTextBox.Multiline = false;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.ReadOnly = false;
            this.nameTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.nameTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.nameTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.nameTextBox.Size = new System.Drawing.Size(324, 19);
            this.nameTextBox.TabIndex = 11;
            this.nameTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // optionsPanel
            // 
            this.optionsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.SetColumnSpan(this.optionsPanel, 5);
            this.optionsPanel.Location = new System.Drawing.Point(0, 44);
            this.optionsPanel.Margin = new System.Windows.Forms.Padding(0);
            this.optionsPanel.Name = "optionsPanel";
            this.optionsPanel.Size = new System.Drawing.Size(450, 155);
            this.optionsPanel.TabIndex = 14;
            // 
            // CustomDataFieldDetailsPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "CustomDataFieldDetailsPage";
            this.Size = new System.Drawing.Size(450, 199);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        protected System.Windows.Forms.Label nameLabel;
        protected System.Windows.Forms.Label typeLabel;
        protected DravoVanSoftware.Common.Visuals.TextBox typeTextBox;
        protected DravoVanSoftware.Common.Visuals.TextBox nameTextBox;
        private System.Windows.Forms.Panel optionsPanel;

    }
}
