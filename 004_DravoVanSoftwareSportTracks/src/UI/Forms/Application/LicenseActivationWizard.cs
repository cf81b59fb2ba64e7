using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Forms.Application
{
    /// <summary>
    /// Upgrades the trial: the upgrade page lists what a license brings, the buy page follows the
    /// product order page, and the activate page sends the payment id and this installation's id
    /// to the license server, checks the activation code it returns and saves the license file.
    /// The pages show or hide the wizard's buy now, activate and continue buttons.
    /// </summary>
    public class LicenseActivationWizard : Wizard
    {
        internal DravoVanSoftware.Common.Visuals.Button buyNowButton;
        internal DravoVanSoftware.Common.Visuals.Button activateButton;
        internal DravoVanSoftware.Common.Visuals.Button continueButton;

        private LicenseActivation_Page_Upgrade upgradePage;
        private LicenseActivation_Page_Buy buyPage;
        private LicenseActivation_Page_Activate activatePage;

        public LicenseActivationWizard()
        {
            buyNowButton = new DravoVanSoftware.Common.Visuals.Button();
            activateButton = new DravoVanSoftware.Common.Visuals.Button();
            continueButton = new DravoVanSoftware.Common.Visuals.Button();
            int x = btnPrev.Left;
            foreach (DravoVanSoftware.Common.Visuals.Button button in new DravoVanSoftware.Common.Visuals.Button[] { buyNowButton, activateButton, continueButton })
            {
                button.Size = new Size(75, 23);
                button.Location = new Point(x, btnCancel.Top);
                button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                x += 81;
                Controls.Add(button);
            }
            // The pages' own buttons take the places of back, next and finish.
            btnPrev.Visible = false;
            btnNext.Visible = false;
            btnFinish.Visible = false;
            buyNowButton.Click += delegate { GoToBuyNowPage(); };
            activateButton.Click += delegate { ActivateClicked(); };
            continueButton.Click += delegate { ShowPage(activatePage); };

            upgradePage = new LicenseActivation_Page_Upgrade(this);
            buyPage = new LicenseActivation_Page_Buy(this);
            activatePage = new LicenseActivation_Page_Activate(this);
            Pages = new IWizardPage[] { upgradePage, buyPage, activatePage };
            UICultureChanged(CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Opens the product order page and shows the buy page, whose continue button leads on
        /// to activation.
        /// </summary>
        public void GoToBuyNowPage()
        {
            try
            {
                Process.Start(ApplicationConfiguration.Instance.ProductOrderUrl());
            }
            catch (Exception ex)
            {
                DravoVanSoftware.Common.Data.Logger.GetLogger(GetType()).Error("Could not open the order page", ex);
            }
            ShowPage(buyPage);
        }

        /// <summary>
        /// Opens the wizard on the page where an activation code is entered.
        /// </summary>
        public void GoToActivatePage()
        {
            ShowPage(activatePage);
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            ITheme t = DefaultTheme.Instance(visualTheme);
            foreach (DravoVanSoftware.Common.Visuals.Button button in new DravoVanSoftware.Common.Visuals.Button[] { buyNowButton, activateButton, continueButton })
            {
                if (button == null) continue;
                button.ForeColor = t.ControlText;
                button.BorderColor = t.Border;
            }
        }

        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);
            if (buyNowButton == null) return;
            Text = Properties.Resources.UI_Forms_LicenseActivationWizard_Title;
            btnCancel.Text = CommonResources.Text.ActionClose;
            buyNowButton.Text = Properties.Resources.UI_Sidebar_UpgradeButton_Text;
            continueButton.Text = CommonResources.Text.ActionNext;
            if (ActivePage == activatePage)
                activateButton.Text = Properties.Resources.UI_Views_Settings_Page_SystemPage_activateButton_Text;
        }

        private void ActivateClicked()
        {
            if (ActivePage == activatePage)
                ProcessActivation();
            else
                ShowPage(activatePage);
        }

        /// <summary>
        /// Gets the activation code for the payment id (from the license server, or as typed in)
        /// and verifies it against this installation; only a valid license is saved and applied.
        /// </summary>
        private void ProcessActivation()
        {
            string title = Properties.Resources.UI_Forms_LicenseActivationWizard_Title;
            string paymentId = activatePage.PaymentId.Trim();
            if (paymentId.Length == 0)
            {
                MessageDialog.Show(Properties.Resources.UI_Forms_LicenseActivationWizard_ProcessActivation_ErrorBlankPaymentId_Text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Licensing.LicenseInfo info = new Licensing.LicenseInfo();
            info.InvoiceId = paymentId;
            info.InstallId = Licensing.SoftwareInstallId;
            string enteredCode = activatePage.ActivationCode.Trim();
            try
            {
                Cursor = Cursors.WaitCursor;
                info.ActivationCode = enteredCode.Length > 0 ? enteredCode : Licensing.GetActivationCodeFromServer(info);
                try
                {
                    Licensing.VerifyLicenseInfo(info);
                }
                catch (Exception)
                {
                    if (enteredCode.Length > 0)
                    {
                        MessageDialog.Show(Properties.Resources.UI_Forms_LicenseActivationWizard_ProcessActivation_ErrorCodeEntry_Text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    throw;
                }

                if (info.Status == Licensing.LicenseStatus.Expired)
                {
                    MessageDialog.Show(Properties.Resources.UI_Forms_LicenseActivationWizard_ProcessActivation_ErrorExpiredLicense_Text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (info.Status != Licensing.LicenseStatus.ValidLicense)
                    throw new Exception(Properties.Resources.Licensing_Status_InvalidLicenseFile);

                Licensing.SaveLicenseFile(info);
                DravoVanSoftware.SportTracks.Application.Instance.LicenseStatus = info;
                MessageDialog.Show(Properties.Resources.UI_Forms_LicenseActivationWizard_ProcessActivation_Success_Text, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MessageDialog.Show(Properties.Resources.UI_Forms_LicenseActivationWizard_ProcessActivation_ErrorOccurred_Text + Environment.NewLine + Environment.NewLine + ex.Message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
    }

    /// <summary>
    /// The activation page: the payment id, this installation's id to quote, and an optional
    /// activation code received by other means.
    /// </summary>
    internal class LicenseActivation_Page_Activate : UserControl, IWizardPage
    {
        private LicenseActivationWizard wizard;
        private Label topTextLabel = new Label();
        private Label paymentIdLabel = new Label();
        private System.Windows.Forms.TextBox paymentIdTextBox = new System.Windows.Forms.TextBox();
        private Label installationIdLabel = new Label();
        private System.Windows.Forms.TextBox installationIdTextBox = new System.Windows.Forms.TextBox();
        private Label activationCodeLabel = new Label();
        private System.Windows.Forms.TextBox activationCodeTextBox = new System.Windows.Forms.TextBox();

        public LicenseActivation_Page_Activate(LicenseActivationWizard wizard)
        {
            this.wizard = wizard;
            topTextLabel.Location = new Point(0, 0);
            topTextLabel.Size = new Size(520, 60);
            topTextLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            int y = 70;
            foreach (Control[] row in new Control[][] {
                new Control[] { paymentIdLabel, paymentIdTextBox },
                new Control[] { installationIdLabel, installationIdTextBox },
                new Control[] { activationCodeLabel, activationCodeTextBox } })
            {
                row[0].Location = new Point(0, y + 3);
                row[0].Size = new Size(160, 20);
                row[1].Location = new Point(166, y);
                row[1].Size = new Size(340, 20);
                row[1].Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                y += 32;
            }
            activationCodeTextBox.Multiline = true;
            activationCodeTextBox.Height = 80;
            installationIdTextBox.ReadOnly = true;
            Controls.AddRange(new Control[] { topTextLabel, paymentIdLabel, paymentIdTextBox, installationIdLabel,
                installationIdTextBox, activationCodeLabel, activationCodeTextBox });
        }

        public string PaymentId { get { return paymentIdTextBox.Text; } }
        public string ActivationCode { get { return activationCodeTextBox.Text; } }

        public string Title { get { return Properties.Resources.UI_Forms_LicenseActivation_Page_Activate_Title; } }
        public string PageName { get { return Title; } }
        public IPageStatus Status { get { return null; } }
        public bool CanFinish { get { return false; } }
        public bool CanNext { get { return false; } }
        public bool CanPrev { get { return true; } }

        public Control CreatePageControl()
        {
            return this;
        }

        public void ShowPage(string bookmark)
        {
            installationIdTextBox.Text = Licensing.FormatInstallId(Licensing.SoftwareInstallId);
            wizard.activateButton.Text = Properties.Resources.UI_Views_Settings_Page_SystemPage_activateButton_Text;
            wizard.buyNowButton.Visible = false;
            wizard.activateButton.Visible = true;
            wizard.continueButton.Visible = false;
        }

        public bool HidePage()
        {
            return true;
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            ITheme t = DefaultTheme.Instance(visualTheme);
            foreach (Label label in new Label[] { topTextLabel, paymentIdLabel, installationIdLabel, activationCodeLabel })
                label.ForeColor = t.ControlText;
        }

        public void UICultureChanged(CultureInfo culture)
        {
            topTextLabel.Text = Properties.Resources.UI_Forms_LicenseActivation_Page_Activate_topLabel_Text;
            paymentIdLabel.Text = Properties.Resources.UI_Forms_LicenseActivation_Page_Activate_paymentIdLabel_Text;
            installationIdLabel.Text = Properties.Resources.UI_Forms_LicenseActivation_Page_Activate_installationIdLabel_Text;
            activationCodeLabel.Text = Properties.Resources.UI_Forms_LicenseActivation_Page_Activate_activationCodeLabel_Text;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
