namespace DravoVanSoftware.SportTracks.UI.Views
{
    partial class PageStatusPanel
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
            this.panelStatus = new DravoVanSoftware.Common.Visuals.Panel();
            this.statusMessage = new System.Windows.Forms.Label();
            this.statusIcon = new System.Windows.Forms.PictureBox();
            this.panelStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // panelStatus
            // 
            this.panelStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelStatus.BackColor = System.Drawing.Color.Transparent;
            this.panelStatus.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
            this.panelStatus.BorderColor = System.Drawing.Color.Gray;
            this.panelStatus.Controls.Add(this.statusMessage);
            this.panelStatus.Controls.Add(this.statusIcon);
            this.panelStatus.HeadingBackColor = System.Drawing.Color.LightBlue;
            this.panelStatus.HeadingFont = null;
            this.panelStatus.HeadingLeftMargin = 0;
            this.panelStatus.HeadingText = null;
            this.panelStatus.HeadingTextColor = System.Drawing.Color.Black;
            this.panelStatus.HeadingTopMargin = 3;
            this.panelStatus.LeftGradientPercent = 1.2;
            this.panelStatus.Location = new System.Drawing.Point(0, 6);
            this.panelStatus.Name = "panelStatus";
            this.panelStatus.RightGradientPercent = 0.4;
            this.panelStatus.Size = new System.Drawing.Size(502, 28);
            this.panelStatus.TabIndex = 1;
            // 
            // statusMessage
            // 
            this.statusMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.statusMessage.Location = new System.Drawing.Point(28, 6);
            this.statusMessage.Name = "statusMessage";
            this.statusMessage.Size = new System.Drawing.Size(400, 3);
            this.statusMessage.TabIndex = 1;
            // 
            // statusIcon
            // 
            this.statusIcon.Location = new System.Drawing.Point(6, 5);
            this.statusIcon.Name = "statusIcon";
            this.statusIcon.Size = new System.Drawing.Size(16, 16);
            this.statusIcon.TabIndex = 0;
            this.statusIcon.TabStop = false;
            // 
            // PageStatusPanel
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panelStatus);
            this.Name = "PageStatusPanel";
            this.Size = new System.Drawing.Size(502, 34);
            this.panelStatus.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.statusIcon)).EndInit();
            this.ResumeLayout(false);
        }

        private DravoVanSoftware.Common.Visuals.Panel panelStatus;
        private System.Windows.Forms.Label statusMessage;
        private System.Windows.Forms.PictureBox statusIcon;
    }
}
