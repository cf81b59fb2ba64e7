/*
 * Shows details for the selected plugin catalog entry: a status line with an icon, author and
 * email rows, and four action buttons. Assigning SelectedItem calls RefreshControls. For a
 * disabled plugin it shows a locked trial message; otherwise it fills the labels and enables
 * buttons from the entry's fields. Clicks on the email link and the buttons are re-raised as this
 * control's own events, so a parent page performs the actual actions. The host calls
 * UICultureChanged and ThemeChanged to localize texts and apply a theme.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Views.Settings.Page;

using CommonResources = DravoVanSoftware.Common.Visuals.CommonResources;
using Util = DravoVanSoftware.SportTracks.Util;
using Installer = DravoVanSoftware.SportTracks.IO.Installer;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
    public partial class PluginsPage_DetailsPage : UserControl
	{
        public PluginsPage_DetailsPage()
		{
            // The designer must create the controls before the lines below set their images and
            // attach handlers.
            this.InitializeComponent();

            this.pictureYield.Image = CommonResources.Images.Yeild16;
            this.moreInformationButton.LeftImage = CommonResources.Images.Information16;
            this.uninstallButton.LeftImage = CommonResources.Images.Delete16;

            // Each handler re-raises the click with this control as sender and empty EventArgs. If
            // nothing is subscribed, the click does nothing.
            this.emailLinkLabel.Click += new EventHandler((sender, e) => { if (this.EmailLinkLabelClicked != null) this.EmailLinkLabelClicked(this, new EventArgs()); });
            this.moreInformationButton.Click += new EventHandler((sender, e) => { if (this.MoreInformationButtonClicked != null) this.MoreInformationButtonClicked(this, new EventArgs()); });
            this.updateButton.Click += new EventHandler((sender, e) => { if (this.UpdateButtonClicked != null) this.UpdateButtonClicked(this, new EventArgs()); });
            this.discussButton.Click += new EventHandler((sender, e) => { if (this.DiscussButtonClicked != null) this.DiscussButtonClicked(this, new EventArgs()); });
            this.uninstallButton.Click += new EventHandler((sender, e) => { if (this.UninstallButtonClicked != null) this.UninstallButtonClicked(this, new EventArgs()); });
            // ThemeChanged themes only the controls in this array, so the email link, the status
            // icon and the two table panels are left as they are.
            this.allControls = new Control[] { this.infoLabel, this.authorLabel, this.authorTextBox, this.emailLabel, this.moreInformationButton, this.updateButton, this.discussButton, this.uninstallButton };
        }

        #region I18N
        public virtual void ThemeChanged(ITheme visualTheme)
        {
            Util.ControlUtils.ThemeChanged(visualTheme, this.allControls);
        }

        /// <summary>
        /// The constructor replaces this empty list with the array above, so it holds the eight
        /// controls from then on.
        /// </summary>
        IList<Control> allControls = new List<Control>();

        public virtual void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            // The update button caption is set inside RefreshControls from the culture-dependent
            // resources, so refreshing here also localizes that caption.
            this.RefreshControls();
            this.authorLabel.Text = Properties.Resources.UI_Views_Settings_Page_PluginsPage_labelAuthor_Text;
            this.emailLabel.Text = Properties.Resources.UI_Views_Settings_Page_PluginsPage_labelEmail_Text;
            this.moreInformationButton.Text = Properties.Resources.UI_Views_Settings_Page_PluginsPage_btnMoreInformation_Text;
            this.discussButton.Text = Properties.Resources.UI_Views_Settings_Page_PluginsPage_btnDiscuss_Text;
            this.uninstallButton.Text = Properties.Resources.UI_Views_Settings_Page_PluginsPage_btnUninstall_Text;
        }
        #endregion

		#region Events
		public event EventHandler EmailLinkLabelClicked;

		public event EventHandler MoreInformationButtonClicked;
		public event EventHandler UpdateButtonClicked;
		public event EventHandler DiscussButtonClicked;
		public event EventHandler UninstallButtonClicked;
		#endregion

        PluginsPage_PluginCatalogDetails selected;
        /// <summary>
        /// The setter refreshes only when a different reference is assigned. After changing fields
        /// of the same entry, call RefreshControls directly.
        /// </summary>
        internal PluginsPage_PluginCatalogDetails SelectedItem
        {
            get
            {
                return this.selected;
            }
            set
            {
                if (this.selected != value)
                {
                    this.selected = value;
                    this.RefreshControls();
                }
            }
        }

        internal virtual void RefreshControls()
        {
            // Details stay visible when nothing is selected. In that case the rows below end up
            // hidden and every button disabled.
            bool showDetails = (this.selected == null || !this.selected.IsDisabledPlugin);
            this.detailsTableLayoutPanel.Visible = showDetails;
            this.moreInformationButton.Visible = showDetails;
            this.updateButton.Visible = showDetails;
            this.discussButton.Visible = showDetails;
            this.uninstallButton.Visible = showDetails;

            // This branch returns early, so labels and Enabled states keep whatever values the
            // previous refresh gave them.
            if (!showDetails)
            {
                this.pictureYield.Visible = true;
                this.pictureYield.Image = Properties.Resources.Image_16_GreyLock;
                this.statusTableLayoutPanel.ColumnStyles[1].Width = 20;
                this.infoLabel.Visible = true;
                this.infoLabel.Text = Util.Licensing.PluginDisabledTrialText();
                return;
            }

            this.pictureYield.Image = CommonResources.Images.Yeild16;
            this.pictureYield.Visible = (this.selected != null && this.selected.HasUpdate);
            // The icon column is 20 wide only when an update exists: the 16 px icon plus its 4 px
            // right margin. Otherwise it collapses to 0, so the info text moves left.
            this.statusTableLayoutPanel.ColumnStyles[1].Width = (this.selected != null && this.selected.HasUpdate ? 20 : 0);
            this.infoLabel.Visible = (this.selected != null);
            // AuthorName, AuthorEmail, MoreInfoUrl and DiscussUrl are read through Length, so a
            // selected entry must provide non-null strings.
            this.authorLabel.Visible = (this.selected != null && this.selected.AuthorName.Length > 0);
            this.authorTextBox.Visible = (this.selected != null && this.selected.AuthorName.Length > 0);
            this.emailLabel.Visible = (this.selected != null && this.selected.AuthorEmail.Length > 0);
            this.emailLinkLabel.Visible = (this.selected != null && this.selected.AuthorEmail.Length > 0);
            this.infoLabel.Text = (this.selected != null ? this.selected.InfoText : "");
            this.authorTextBox.Text = (this.selected != null ? this.selected.AuthorName : "");
            this.emailLinkLabel.Text = (this.selected != null ? this.selected.AuthorEmail : "");

            this.moreInformationButton.Enabled = (this.selected != null && this.selected.MoreInfoUrl.Length > 0);
            this.updateButton.Enabled = (this.selected != null && this.selected.HasUpdate);
            this.discussButton.Enabled = (this.selected != null && this.selected.DiscussUrl.Length > 0);
            // Uninstall stays disabled for system plugins even when every other button is enabled.
            this.uninstallButton.Enabled = (this.selected != null && !this.selected.IsSystemPlugin);

            this.updateButton.Text = this.UpdateButtonText;
            ControlPackManager<DravoVanSoftware.Common.Visuals.Button> buttonPackManager = new ControlPackManager<DravoVanSoftware.Common.Visuals.Button>(new DravoVanSoftware.Common.Visuals.Button[] { this.moreInformationButton, this.updateButton, this.discussButton, this.uninstallButton });
            // The buttons are packed with a padding of 3 in their left-to-right designer order.
            // This runs after the update caption is set.
            buttonPackManager.Padding = 3; buttonPackManager.PackControls();
        }

        private string UpdateButtonText
        {
            get
            {
                // The install caption is used when nothing is selected, when there is no update,
                // or when UpdateUrl is recognised as an install package. For example, an entry
                // with HasUpdate true and a UpdateUrl that is not an install package gets the
                // download caption.
                return (this.selected == null || !this.selected.HasUpdate || Installer.PluginInstallPackage.IsInstallPackage(this.selected.UpdateUrl) ? Properties.Resources.UI_Views_Settings_Page_PluginsPage_btnUpdate_Install_Text : Properties.Resources.UI_Views_Settings_Page_PluginsPage_btnUpdate_Download_Text);
            }
        }
	}
}
