/*
 * Shows one status line, an optional icon plus a message, inside a rounded gradient panel.
 * ThemeChanged paints the panel's gradient from the theme's window colour. SetPageStatus picks the
 * icon from the status's MessageBoxIcon, then lays the label out again so it starts just past a
 * visible icon or at the icon's own spot.
 */
#region Using Directives
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;

#endregion

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    internal class PageStatusPanel : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;

        #region Destructors

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        private DravoVanSoftware.Common.Visuals.Panel panelStatus;
        private System.Windows.Forms.Label statusMessage;
        private System.Windows.Forms.PictureBox statusIcon;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.panelStatus = new DravoVanSoftware.Common.Visuals.Panel();
            this.statusMessage = new System.Windows.Forms.Label();
            this.statusIcon = new System.Windows.Forms.PictureBox();
            this.panelStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusIcon)).BeginInit();
            this.SuspendLayout();

            this.panelStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) |
            System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panelStatus.BackColor = Color.Transparent;
            this.panelStatus.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.RoundLight;
            this.panelStatus.BorderColor = Color.Gray;
            this.panelStatus.Controls.Add(this.statusMessage);
            this.panelStatus.Controls.Add(this.statusIcon);
            this.panelStatus.HeadingBackColor = Color.LightBlue;
            this.panelStatus.HeadingFont = null;
            this.panelStatus.HeadingLeftMargin = 0;
            this.panelStatus.HeadingText = null;
            this.panelStatus.HeadingTextColor = Color.Black;
            this.panelStatus.HeadingTopMargin = 3;
            this.panelStatus.LeftGradientPercent = 1.2;
            this.panelStatus.Location = new System.Drawing.Point(0, 6);
            this.panelStatus.Name = "panelStatus";
            this.panelStatus.RightGradientPercent = 0.4;
            this.panelStatus.Size = new System.Drawing.Size(502, 28);
            this.panelStatus.TabIndex = 1;

            this.statusMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) |
            System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.statusMessage.Location = new System.Drawing.Point(28, 6);
            this.statusMessage.Name = "statusMessage";
            this.statusMessage.Size = new System.Drawing.Size(400, 3);
            this.statusMessage.TabIndex = 1;

            this.statusIcon.Location = new System.Drawing.Point(6, 5);
            this.statusIcon.Name = "statusIcon";
            this.statusIcon.Size = new System.Drawing.Size(16, 16);
            this.statusIcon.TabIndex = 0;
            this.statusIcon.TabStop = false;

            this.BackColor = Color.Transparent;
            this.Controls.Add(this.panelStatus);
            this.Name = "PageStatusPanel";
            this.Size = new System.Drawing.Size(502, 34);
            this.panelStatus.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.statusIcon)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        public PageStatusPanel()
        {
            InitializeComponent();
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            panelStatus.ThemeChanged( visualTheme );
            panelStatus.LeftGradientColor = visualTheme.Window;
            // FromArgb(200, colour) keeps the window RGB but with alpha 200, so the gradient's
            // right end is partly see-through.
            panelStatus.RightGradientColor = System.Drawing.Color.FromArgb(200, visualTheme.Window);
        }

        public void SetPageStatus(IPageStatus status)
        {
            // A null status, or a null or empty message, clears the text and hides the icon.
            if (status != null && status.Message != null && status.Message.Length > 0)
            {
                statusMessage.Text = status.Message;
                System.Drawing.Image image = null;
                // Only these three icon values get an image; any other leaves image null, so the
                // message shows without an icon.
                if (status.Icon == MessageBoxIcon.Hand)
                {
                    image = CommonResources.Images.Error16;
                }
                else if (status.Icon == MessageBoxIcon.Asterisk)
                {
                    image = CommonResources.Images.Information16;
                }
                else if (status.Icon == MessageBoxIcon.Exclamation)
                {
                    image = CommonResources.Images.Yeild16;
                }
                statusIcon.BackgroundImage = image;
                statusIcon.Visible = (image != null);
            }
            else
            {
                statusMessage.Text = "";
                statusIcon.Visible = false;
            }

            // The label's right edge is kept while its left moves. For example, the icon sits at 6
            // and is 16 wide, so Right is 22 and the label starts at 29. With the icon hidden, the
            // label starts at 6.
            int statusLeft = statusIcon.Left;
            if (statusIcon.Visible)
            {
                statusLeft = statusIcon.Right + 7;
            }
            this.statusMessage.Bounds = new System.Drawing.Rectangle(statusLeft, statusMessage.Top, statusMessage.Right - statusLeft, statusIcon.Height);
        }
    }
}
