/*
 * Shows the account linked to a sharing service as a 48-pixel picture with the user name and
 * profile link to its right. SetInfo fills the three child controls, ThemeChanged recolours the
 * panel and name, and clicking the link opens its text in the browser view. The controls are
 * created and laid out once in the constructor and then only updated.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
    /// <summary>
    /// The account a sharing service is linked to: the user's picture, name and profile link,
    /// as the service's connector reports them.
    /// </summary>
    internal class SharingUserInfoPanel : System.Windows.Forms.Panel
    {
        private PictureBox picture;
        private Label nameLabel;
        private LinkLabel urlLink;

        public SharingUserInfoPanel()
        {
            picture = new PictureBox();
            picture.Location = new Point(0, 0);
            // The picture spans x 0 to 48, so the label and link start at x 56, which leaves an
            // 8-pixel gap before the text.
            picture.Size = new Size(48, 48);
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            nameLabel = new Label();
            nameLabel.Location = new Point(56, 4);
            nameLabel.AutoSize = true;
            urlLink = new LinkLabel();
            urlLink.Location = new Point(56, 24);
            urlLink.AutoSize = true;
            // The handler is attached once here, so repeated SetInfo calls never add more click
            // handlers.
            urlLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnUrlLinkClicked);
            Controls.Add(picture);
            Controls.Add(nameLabel);
            Controls.Add(urlLink);
        }

        /// <summary>
        /// Shows the account; an empty image url clears the picture.
        /// </summary>
        public void SetInfo(string imageUrl, string username, string url)
        {
            // Null values become empty text rather than leaving the previous account's text in
            // place.
            nameLabel.Text = username ?? "";
            urlLink.Text = url ?? "";
            // An empty or null url hides the link; the click handler also checks for empty text.
            urlLink.Visible = !string.IsNullOrEmpty(url);
            // The old image is cleared first, so an empty imageUrl, or a load still in progress,
            // never shows the previous account's picture.
            picture.Image = null;
            if (!string.IsNullOrEmpty(imageUrl))
            {
                try
                {
                    // LoadAsync fetches the image in the background; any exception thrown by the
                    // call itself is swallowed, and the picture stays empty.
                    picture.LoadAsync(imageUrl);
                }
                catch (Exception)
                {
                }
            }
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            // Only the name label's text colour follows the theme; the link's colours are not set
            // here.
            BackColor = visualTheme.Control;
            nameLabel.ForeColor = visualTheme.ControlText;
        }

        private void OnUrlLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Nothing opens while no url has been set, because the link text is then empty.
            if (urlLink.Text.Length > 0)
                Application.Instance.ShowView(StandardViewIds.Browser, urlLink.Text);
        }
    }
}
