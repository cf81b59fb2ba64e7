/*
 * The informational step of the license activation wizard, explaining how a purchase proceeds. The
 * control is itself the page, so CreatePageControl returns this instance for the wizard to host.
 * When shown, it leaves only the wizard's continue button visible, and it never blocks finishing,
 * moving forward or back, or hiding.
 */
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Forms.Application
{
   public partial class LicenseActivation_Page_Buy : System.Windows.Forms.UserControl, IWizardPage
   {
      private LicenseActivationWizard wizard;

      public LicenseActivation_Page_Buy(LicenseActivationWizard wizard)
      {
         this.wizard = wizard;
         InitializeComponent();
      }

      public string Title
      {
         // The resource string is a format pattern whose {0} placeholder receives the product
         // name; PageName returns this same value.
         get { return string.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Forms_LicenseActivation_Page_Buy_Title, "SportTracks"); }
      }

      #region IView Members

      public void ThemeChanged(ITheme visualTheme)
      {
         ControlUtils.ThemeChanged(visualTheme, topTextLabel);
      }

      public void UICultureChanged(System.Globalization.CultureInfo culture)
      {
         topTextLabel.Text = DravoVanSoftware.SportTracks.Properties.Resources.UI_Forms_LicenseActivation_Page_Buy_topLabel_Text;
      }

      #endregion

      #region IWizardPage Members

      public bool CanFinish
      {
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

      public System.Windows.Forms.Control CreatePageControl()
      {
         return this;
      }

      public void ShowPage(string bookmark)
      {
         // Hides the buy and activate buttons and shows continue; these buttons belong to the
         // wizard passed to the constructor, so that reference must be set before the page is
         // shown.
         wizard.buyNowButton.Visible = false;
         wizard.activateButton.Visible = false;
         wizard.continueButton.Visible = true;
      }

      public bool HidePage()
      {
         return true;
      }

      #endregion

      #region IDialogPage Members

      public string PageName
      {
         get { return Title; }
      }

      public IPageStatus Status
      {
         get { return null; }
      }

      #endregion

      #region INotifyPropertyChanged Members

      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

      private void OnPropertyChanged(string propertyName)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
         }
      }

      #endregion

   }
}
