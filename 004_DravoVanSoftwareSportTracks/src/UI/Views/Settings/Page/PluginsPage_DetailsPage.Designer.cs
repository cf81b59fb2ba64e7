namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
    partial class PluginsPage_DetailsPage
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
            this.statusTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.pictureYield = new System.Windows.Forms.PictureBox();
            this.infoLabel = new System.Windows.Forms.Label();
            this.detailsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.authorLabel = new System.Windows.Forms.Label();
            this.emailLabel = new System.Windows.Forms.Label();
            this.emailLinkLabel = new System.Windows.Forms.LinkLabel();
            this.authorTextBox = new System.Windows.Forms.Label();
            this.discussButton = new DravoVanSoftware.Common.Visuals.Button();
            this.updateButton = new DravoVanSoftware.Common.Visuals.Button();
            this.moreInformationButton = new DravoVanSoftware.Common.Visuals.Button();
            this.uninstallButton = new DravoVanSoftware.Common.Visuals.Button();
            this.statusTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureYield)).BeginInit();
            this.detailsTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusTableLayoutPanel
            // 
            this.statusTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusTableLayoutPanel.ColumnCount = 3;
            this.statusTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 14F));
            this.statusTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.statusTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.statusTableLayoutPanel.Controls.Add(this.pictureYield, 1, 0);
            this.statusTableLayoutPanel.Controls.Add(this.infoLabel, 2, 0);
            this.statusTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.statusTableLayoutPanel.Name = "statusTableLayoutPanel";
            this.statusTableLayoutPanel.RowCount = 1;
            this.statusTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.statusTableLayoutPanel.Size = new System.Drawing.Size(396, 16);
            this.statusTableLayoutPanel.TabIndex = 25;
            // 
            // pictureYield
            // 
            this.pictureYield.Location = new System.Drawing.Point(14, 0);
            this.pictureYield.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.pictureYield.Name = "pictureYield";
            this.pictureYield.Size = new System.Drawing.Size(16, 16);
            this.pictureYield.TabIndex = 17;
            this.pictureYield.TabStop = false;
            this.pictureYield.Visible = false;
            // 
            // infoLabel
            // 
            this.infoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.infoLabel.Location = new System.Drawing.Point(34, 1);
            this.infoLabel.Margin = new System.Windows.Forms.Padding(0, 1, 3, 0);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(359, 15);
            this.infoLabel.TabIndex = 4;
            this.infoLabel.Text = "Additional information not available.";
            // 
            // detailsTableLayoutPanel
            // 
            this.detailsTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.detailsTableLayoutPanel.ColumnCount = 2;
            this.detailsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.detailsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.detailsTableLayoutPanel.Controls.Add(this.authorLabel, 0, 0);
            this.detailsTableLayoutPanel.Controls.Add(this.emailLabel, 0, 1);
            this.detailsTableLayoutPanel.Controls.Add(this.emailLinkLabel, 1, 1);
            this.detailsTableLayoutPanel.Controls.Add(this.authorTextBox, 1, 0);
            this.detailsTableLayoutPanel.Location = new System.Drawing.Point(0, 22);
            this.detailsTableLayoutPanel.Name = "detailsTableLayoutPanel";
            this.detailsTableLayoutPanel.RowCount = 2;
            this.detailsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.detailsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.detailsTableLayoutPanel.Size = new System.Drawing.Size(396, 48);
            this.detailsTableLayoutPanel.TabIndex = 24;
            // 
            // authorLabel
            // 
            this.authorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.authorLabel.Location = new System.Drawing.Point(14, 3);
            this.authorLabel.Margin = new System.Windows.Forms.Padding(14, 3, 3, 3);
            this.authorLabel.Name = "authorLabel";
            this.authorLabel.Size = new System.Drawing.Size(93, 14);
            this.authorLabel.TabIndex = 5;
            this.authorLabel.Text = "Author:";
            this.authorLabel.Visible = false;
            // 
            // emailLabel
            // 
            this.emailLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.emailLabel.Location = new System.Drawing.Point(14, 26);
            this.emailLabel.Margin = new System.Windows.Forms.Padding(14, 3, 3, 3);
            this.emailLabel.Name = "emailLabel";
            this.emailLabel.Size = new System.Drawing.Size(93, 14);
            this.emailLabel.TabIndex = 7;
            this.emailLabel.Text = "Email:";
            this.emailLabel.Visible = false;
            // 
            // emailLinkLabel
            // 
            this.emailLinkLabel.ActiveLinkColor = System.Drawing.Color.Blue;
            this.emailLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.emailLinkLabel.LinkColor = System.Drawing.Color.Blue;
            this.emailLinkLabel.Location = new System.Drawing.Point(110, 26);
            this.emailLinkLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.emailLinkLabel.Name = "emailLinkLabel";
            this.emailLinkLabel.Size = new System.Drawing.Size(283, 17);
            this.emailLinkLabel.TabIndex = 8;
            this.emailLinkLabel.Visible = false;
            this.emailLinkLabel.VisitedLinkColor = System.Drawing.Color.Blue;
            // 
            // authorTextBox
            // 
            this.authorTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.authorTextBox.Location = new System.Drawing.Point(110, 3);
            this.authorTextBox.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.authorTextBox.Name = "authorTextBox";
            this.authorTextBox.Size = new System.Drawing.Size(283, 17);
            this.authorTextBox.TabIndex = 6;
            this.authorTextBox.Visible = false;
            // 
            // discussButton
            // 
            this.discussButton.BackColor = System.Drawing.Color.Transparent;
            this.discussButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.discussButton.CenterImage = null;
            this.discussButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.discussButton.HyperlinkStyle = false;
            this.discussButton.ImageMargin = 2;
            this.discussButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Discuss;
            this.discussButton.Location = new System.Drawing.Point(218, 92);
            this.discussButton.Name = "discussButton";
            this.discussButton.PushStyle = true;
            this.discussButton.RightImage = null;
            this.discussButton.Size = new System.Drawing.Size(82, 23);
            this.discussButton.TabIndex = 22;
            this.discussButton.Text = "Discuss";
            this.discussButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.discussButton.TextLeftMargin = 2;
            this.discussButton.TextRightMargin = 2;
            // 
            // updateButton
            // 
            this.updateButton.BackColor = System.Drawing.Color.Transparent;
            this.updateButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.updateButton.CenterImage = null;
            this.updateButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.updateButton.HyperlinkStyle = false;
            this.updateButton.ImageMargin = 2;
            this.updateButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Download;
            this.updateButton.Location = new System.Drawing.Point(111, 92);
            this.updateButton.Name = "updateButton";
            this.updateButton.PushStyle = true;
            this.updateButton.RightImage = null;
            this.updateButton.Size = new System.Drawing.Size(101, 23);
            this.updateButton.TabIndex = 21;
            this.updateButton.Text = "Install Update";
            this.updateButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.updateButton.TextLeftMargin = 2;
            this.updateButton.TextRightMargin = 2;
            // 
            // moreInformationButton
            // 
            this.moreInformationButton.BackColor = System.Drawing.Color.Transparent;
            this.moreInformationButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.moreInformationButton.CenterImage = null;
            this.moreInformationButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.moreInformationButton.HyperlinkStyle = false;
            this.moreInformationButton.ImageMargin = 2;
            this.moreInformationButton.LeftImage = null;
            this.moreInformationButton.Location = new System.Drawing.Point(4, 92);
            this.moreInformationButton.Name = "moreInformationButton";
            this.moreInformationButton.PushStyle = true;
            this.moreInformationButton.RightImage = null;
            this.moreInformationButton.Size = new System.Drawing.Size(101, 23);
            this.moreInformationButton.TabIndex = 20;
            this.moreInformationButton.Text = "More Information";
            this.moreInformationButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.moreInformationButton.TextLeftMargin = 2;
            this.moreInformationButton.TextRightMargin = 2;
            // 
            // uninstallButton
            // 
            this.uninstallButton.BackColor = System.Drawing.Color.Transparent;
            this.uninstallButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.uninstallButton.CenterImage = null;
            this.uninstallButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.uninstallButton.HyperlinkStyle = false;
            this.uninstallButton.ImageMargin = 2;
            this.uninstallButton.LeftImage = null;
            this.uninstallButton.Location = new System.Drawing.Point(306, 92);
            this.uninstallButton.Name = "uninstallButton";
            this.uninstallButton.PushStyle = true;
            this.uninstallButton.RightImage = null;
            this.uninstallButton.Size = new System.Drawing.Size(82, 23);
            this.uninstallButton.TabIndex = 23;
            this.uninstallButton.Text = "Ininstall";
            this.uninstallButton.TextAlign = System.Drawing.StringAlignment.Near;
            this.uninstallButton.TextLeftMargin = 2;
            this.uninstallButton.TextRightMargin = 2;
            // 
            // PluginsPage_DetailsPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.statusTableLayoutPanel);
            this.Controls.Add(this.detailsTableLayoutPanel);
            this.Controls.Add(this.discussButton);
            this.Controls.Add(this.updateButton);
            this.Controls.Add(this.moreInformationButton);
            this.Controls.Add(this.uninstallButton);
            this.Name = "PluginsPage_DetailsPage";
            this.Size = new System.Drawing.Size(396, 115);
            this.statusTableLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureYield)).EndInit();
            this.detailsTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel statusTableLayoutPanel;
        private System.Windows.Forms.PictureBox pictureYield;
        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.TableLayoutPanel detailsTableLayoutPanel;
        private System.Windows.Forms.Label authorLabel;
        private System.Windows.Forms.Label emailLabel;
        private System.Windows.Forms.LinkLabel emailLinkLabel;
        private System.Windows.Forms.Label authorTextBox;
        private DravoVanSoftware.Common.Visuals.Button discussButton;
        private DravoVanSoftware.Common.Visuals.Button updateButton;
        private DravoVanSoftware.Common.Visuals.Button moreInformationButton;
        private DravoVanSoftware.Common.Visuals.Button uninstallButton;
    }
}
