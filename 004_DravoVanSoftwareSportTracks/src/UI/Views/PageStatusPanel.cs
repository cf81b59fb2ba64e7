/*
 * Displays one status message with an optional 16-pixel icon and lays both out for left-to-right
 * or right-to-left reading. SetPageStatus fills the text and icon, and construction, status
 * changes and RightToLeft changes all end in SetControlLocations, which reads the icon's
 * visibility to decide where the message starts and ends.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Views
{
    partial class PageStatusPanel : UserControl
    {
        private const int statusIconPaddingLeft = 6;
        private const int messagePaddingLeft = statusIconPaddingLeft + 1;
        private const int messagePaddingRight = 20;

        public PageStatusPanel()
        {
            InitializeComponent();
            SetControlLocations();
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            panelStatus.ThemeChanged(visualTheme);
            panelStatus.LeftGradientColor = visualTheme.Window;
            panelStatus.RightGradientColor = Color.FromArgb(200, visualTheme.Window);
        }

        /// <summary>
        /// A null status or empty message clears the text and hides the icon. Because
        /// MessageBoxIcon values are shared, Hand and Stop show the error icon, Asterisk the
        /// information icon and Exclamation the warning icon, while None or Question show no icon.
        /// </summary>
        public void SetPageStatus(IPageStatus status)
        {
            if (status != null && status.Message != null && status.Message.Length > 0)
            {
                statusMessage.Text = status.Message;
                Image statusImage = null;
                switch (status.Icon)
                {
                    case MessageBoxIcon.Error:
                        statusImage = CommonResources.Images.Error16;
                        break;
                    case MessageBoxIcon.Information:
                        statusImage = CommonResources.Images.Information16;
                        break;
                    case MessageBoxIcon.Warning:
                        statusImage = CommonResources.Images.Yeild16;
                        break;
                }
                statusIcon.BackgroundImage = statusImage;
                // Visibility is set before the layout call below, since the message's left or
                // right edge depends on it.
                statusIcon.Visible = statusImage != null;
            }
            else
            {
                statusMessage.Text = "";
                statusIcon.Visible = false;
            }
            SetControlLocations();
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            SetControlLocations();
        }

        private void SetControlLocations()
        {
            // Put different images on the right - keep the RTL code simple
            int left = 0;
            int right = this.Width;
            // With Width 502 and the icon shown, left-to-right puts the icon at 6..22 and the
            // message from 29 to 482; right-to-left puts the icon at 480..496 and the message from
            // 20 to 473. With the icon hidden, the message starts at the icon's left edge (6) or
            // ends at its right edge (496).
            if (this.RightToLeft == RightToLeft.No)
            {
                statusIcon.Left = statusIconPaddingLeft;
                statusIcon.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                left = statusIcon.Visible ? (statusIcon.Right + 7) : statusIcon.Left;
                right = this.Width - messagePaddingRight;
            }
            else
            {
                statusIcon.Left = this.Width - statusIconPaddingLeft - statusIcon.Width;
                statusIcon.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                left = messagePaddingRight;
                right = statusIcon.Visible ? statusIcon.Left - 7 : statusIcon.Right;
            }
            statusMessage.Bounds = new Rectangle(left, statusMessage.Top, right - left, statusIcon.Height);
        }

    }
}
