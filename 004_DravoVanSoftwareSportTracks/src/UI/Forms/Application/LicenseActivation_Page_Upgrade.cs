/*
 * Shows the upgrade step of the license activation wizard: a static list of feature labels, plus
 * control of the wizard's shared buttons. The constructor stores the owning wizard before building
 * the controls, and ShowPage later writes to that wizard's activate, buy-now and continue buttons.
 * Theme and culture changes are applied to the same seven labels. CreatePageControl hands the
 * wizard this control itself, so the page and its control are one object.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Forms.Application
{
    public partial class LicenseActivation_Page_Upgrade : UserControl, IWizardPage
    {
        private event PropertyChangedEventHandler propertyChanged;

        private LicenseActivationWizard wizard;

        public LicenseActivation_Page_Upgrade(LicenseActivationWizard wizard)
        {
            this.wizard = wizard;
            InitializeComponent();
        }

        public string Title
        {
            // The resource text is a format string, and the product name is filled into its
            // placeholder. PageName returns this same text.
            get { return String.Format(Properties.Resources.UI_Forms_LicenseActivation_Page_Upgrade_Title, "SportTracks"); }
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            // The labels are listed by hand, so a label added to the layout must also be added
            // here to receive the theme.
            ControlUtils.ThemeChanged(visualTheme, new Control[] {
                this.topTextLabel,
                this.feature1Label,
                this.feature2Label,
                this.feature3Label,
                this.feature4Label,
                this.feature5Label,
                this.bottomTextLabel
            });
        }

        public void UICultureChanged(CultureInfo culture)
        {
            // This replaces the designer's English text. The labels are AutoSize, so the table
            // rows resize to fit the translated text.
            this.topTextLabel.Text = Properties.Resources.UI_Forms_LicenseActivation_Page_Upgrade_topLabel_Text;
            this.feature1Label.Text = Properties.Resources.UI_Forms_LicenseActivation_Page_Upgrade_feature1Label_Text;
            this.feature2Label.Text = Properties.Resources.UI_Forms_LicenseActivation_Page_Upgrade_feature2Label_Text;
            this.feature3Label.Text = Properties.Resources.UI_Forms_LicenseActivation_Page_Upgrade_feature3Label_Text;
            this.feature4Label.Text = Properties.Resources.UI_Forms_LicenseActivation_Page_Upgrade_feature4Label_Text;
            this.feature5Label.Text = Properties.Resources.UI_Forms_LicenseActivation_Page_Upgrade_feature5Label_Text;
            this.bottomTextLabel.Text = Properties.Resources.UI_Forms_LicenseActivation_Page_Upgrade_bottomTextLabel_Text;
        }

        public bool CanFinish
        {
            // The page has no input to check, so navigation in every direction is always allowed.
            get { return true; }
        }

        public bool CanNext
        {
            get { return true; }
        }

        public bool CanPrev
        {
            get { return true; }
        }

        public Control CreatePageControl()
        {
            return this;
        }

        public void ShowPage(string bookmark)
        {
            // The wizard's buttons are shared by its pages, so this page resets their text and
            // visibility each time it is shown. Only buy-now and activate are offered here.
            this.wizard.activateButton.Text = Properties.Resources.UI_Views_Settings_Page_SystemPage_activateButton_Text;
            this.wizard.buyNowButton.Visible = true;
            this.wizard.activateButton.Visible = true;
            this.wizard.continueButton.Visible = false;
        }

        public bool HidePage()
        {
            // Returning true lets the wizard leave this page without any checks.
            return true;
        }

        public string PageName
        {
            get { return Title; }
        }

        public IPageStatus Status { get { return null; } }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are kept in the private field so that OnPropertyChanged can raise the event
            // to them.
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        private void OnPropertyChanged(String propertyName)
        {
            // The null check prevents a NullReferenceException when there are no subscribers.
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
