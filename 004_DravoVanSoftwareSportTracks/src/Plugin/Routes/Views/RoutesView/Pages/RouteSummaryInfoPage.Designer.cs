namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Pages
{
    partial class RouteSummaryInfoPage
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

        private void InitializeComponent()
        {
            this.locationTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.locationLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // locationTextBox
            // 
            this.locationTextBox.AcceptsReturn = false;
            this.locationTextBox.AcceptsTab = false;
            this.locationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.locationTextBox.BackColor = System.Drawing.Color.White;
            this.locationTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.locationTextBox.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.locationTextBox.Location = new System.Drawing.Point(110, 22);
            this.locationTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.locationTextBox.MaxLength = 32767;
            this.locationTextBox.Multiline = false;
            this.locationTextBox.Name = "locationTextBox";
            this.locationTextBox.PasswordChar = '\0';
            this.locationTextBox.ReadOnly = false;
            this.locationTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.locationTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.locationTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.locationTextBox.Size = new System.Drawing.Size(190, 19);
            this.locationTextBox.TabIndex = 3;
            this.locationTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // locationLabel
            // 
            this.locationLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.locationLabel.Location = new System.Drawing.Point(0, 25);
            this.locationLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.locationLabel.Name = "locationLabel";
            this.locationLabel.Size = new System.Drawing.Size(107, 14);
            this.locationLabel.TabIndex = 2;
            this.locationLabel.Text = "Location:";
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
            this.nameTextBox.Location = new System.Drawing.Point(110, 0);
            this.nameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.nameTextBox.MaxLength = 32767;
            this.nameTextBox.Multiline = false;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.PasswordChar = '\0';
            this.nameTextBox.ReadOnly = false;
            this.nameTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.nameTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.nameTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.nameTextBox.Size = new System.Drawing.Size(190, 19);
            this.nameTextBox.TabIndex = 1;
            this.nameTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // nameLabel
            // 
            this.nameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.nameLabel.Location = new System.Drawing.Point(0, 3);
            this.nameLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(107, 14);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "Name:";
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.nameLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.locationTextBox, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.locationLabel, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.nameTextBox, 1, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(300, 42);
            this.tableLayoutPanel.TabIndex = 4;
            // 
            // RouteSummaryInfoPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "RouteSummaryInfoPage";
            this.Size = new System.Drawing.Size(300, 42);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private DravoVanSoftware.Common.Visuals.TextBox locationTextBox;
        private System.Windows.Forms.Label locationLabel;
        private DravoVanSoftware.Common.Visuals.TextBox nameTextBox;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
    }
}
