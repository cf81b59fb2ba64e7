/*
 * Shows a settings page with the program version, a button that opens the system log, and the
 * license state with buttons to buy or activate a license. RefreshControls reads the license
 * status into the licenseInfo field, shows or hides the licensing controls, fills the invoice and
 * activation fields for that status, and then calls RefreshButtons. UICultureChanged also calls
 * RefreshButtons, which sets the buy and activate button texts and the buy button's visibility
 * from the same field. The buy and activate clicks open a LicenseActivationWizard modally and
 * re-run RefreshControls once it closes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI.Forms.Application;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
	internal class SystemPage : SettingsPageBase, ISettingsPage
	{
		#region Private Member Vars
		private IContainer components;
		private Label labelVersion;
		private Label labelVersionValue;
		private DravoVanSoftware.Common.Visuals.Button btnSystemLog;
		private TableLayoutPanel tableLayoutPanel;
		protected Label licensingInfoLabel;
		private Label paymentInvoiceIdLabel;
		private DravoVanSoftware.Common.Visuals.TextBox paymentInvoiceIdTextBox;
		private DravoVanSoftware.Common.Visuals.TextBox activationCodeTextBox;
		private Label activationCodeLabel;
		private Label installationIdLabel;
		private DravoVanSoftware.Common.Visuals.Button activateButton;
		private DravoVanSoftware.Common.Visuals.Button buyButton;
		private Label installationIdTextBox;

		/// <summary>
		/// Starts as a new LicenseInfo, so RefreshButtons has an object to read before
		/// RefreshControls first replaces it with the result of Licensing.CheckLicense.
		/// </summary>
		private Licensing.LicenseInfo licenseInfo = new Licensing.LicenseInfo();
		#endregion

		#region Ctor
		public SystemPage()
		{
			InitializeComponent();
			btnSystemLog.Click += delegate { ShowSystemLog(); };
			buyButton.Click += OnBuyButtonClick;
			activateButton.Click += OnActivateButtonClick;
			AllLabelControls = new Label[] { labelVersion, labelVersionValue };
		}
		#endregion

		#region ISettingsPage Member
		public Guid Id
		{
			// Built from the same fixed string on each call, so every instance reports an equal
			// id.
			get { return new Guid("b221959a-b8a7-11db-96ed-005056c00008"); }
		}

		public override string PageName
		{
			get { return Resources.UI_Views_Settings_Page_SystemPage_Title; }
		}
		#endregion

		#region SettingsPageBase Member
		public override void ThemeChanged(ITheme visualTheme)
		{
			base.ThemeChanged(visualTheme);
			ControlUtils.ThemeChanged<System.Windows.Forms.Control>(visualTheme, new System.Windows.Forms.Control[] { labelVersion, labelVersionValue, btnSystemLog,
				licensingInfoLabel, paymentInvoiceIdLabel, paymentInvoiceIdTextBox, installationIdLabel,
				installationIdTextBox, activationCodeLabel, activationCodeTextBox, buyButton, activateButton });
		}

		public override void UICultureChanged(CultureInfo culture)
		{
			base.UICultureChanged(culture);
			// Only fixed captions are set here; the buy and activate texts go through
			// RefreshButtons because the activate caption depends on the current license state.
			labelVersion.Text = Resources.UI_Views_Settings_Page_SystemPage_labelVersion_Text;
			btnSystemLog.Text = Resources.UI_Views_Settings_Page_SystemPage_btnSystemLog_Text;
			licensingInfoLabel.Text = Resources.UI_Views_Settings_Page_SystemPage_licensingInfoLabel_Text;
			paymentInvoiceIdLabel.Text = Resources.UI_Views_Settings_Page_SystemPage_paymentInvoiceIdLabel_Text;
			installationIdLabel.Text = Resources.UI_Views_Settings_Page_SystemPage_installationIdLabel_Text;
			activationCodeLabel.Text = Resources.UI_Views_Settings_Page_SystemPage_activationCodeLabel_Text;
			// Translate the buy and activate buttons
			RefreshButtons();
		}

		protected override void RefreshControls()
		{
			base.RefreshControls();
			labelVersionValue.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
			// ShowSystemLog opens the file at this path, so the button is enabled only while that
			// file exists.
			btnSystemLog.Enabled = File.Exists(Logger.LogFilePath);

			// set the installation ID
			installationIdTextBox.Text = Licensing.FormatInstallId(Licensing.SoftwareInstallId);

			// check if license is present
			licenseInfo = Licensing.CheckLicense();

			// If no license is required, this will hide all license controls
			bool isLicenseRequired = licenseInfo.Status != Licensing.LicenseStatus.NotRequired;
			// Every licensing control follows the single flag, so a NotRequired status hides the
			// whole licensing block.
			licensingInfoLabel.Visible = isLicenseRequired;
			installationIdLabel.Visible = isLicenseRequired;
			installationIdTextBox.Visible = isLicenseRequired;
			paymentInvoiceIdLabel.Visible = isLicenseRequired;
			paymentInvoiceIdTextBox.Visible = isLicenseRequired;
			activationCodeLabel.Visible = isLicenseRequired;
			activationCodeTextBox.Visible = isLicenseRequired;
			buyButton.Visible = isLicenseRequired;
			activateButton.Visible = isLicenseRequired;

			if (isLicenseRequired)
			{
				// Only a valid license fills both fields from the stored license data.
				if (licenseInfo.Status == Licensing.LicenseStatus.ValidLicense)
				{
					// Valid, populate the fields with license data from license file.
					paymentInvoiceIdTextBox.Text = licenseInfo.InvoiceId;
					activationCodeTextBox.Text = licenseInfo.ActivationCode;
				}
				else if (licenseInfo.Status == Licensing.LicenseStatus.Expired)
				{
					// An expired license may have no invoice id; null is shown as an empty field.
					paymentInvoiceIdTextBox.Text = licenseInfo.InvoiceId != null ? licenseInfo.InvoiceId : "";
					// The activation box holds a status message here, not a code.
					activationCodeTextBox.Text = Properties.Resources.Licensing_Status_ExpiredLicenseFile;
				}
				else
				{
					paymentInvoiceIdTextBox.Text = "";
					// Invalid and corrupt license files share one message; any other status that
					// needs a license clears both fields.
					if (licenseInfo.Status == Licensing.LicenseStatus.InvalidLicense || licenseInfo.Status == Licensing.LicenseStatus.CorruptLicenseFile)
					{
						activationCodeTextBox.Text = Properties.Resources.Licensing_Status_InvalidLicenseFile;
					}
					else
					{
						activationCodeTextBox.Text = "";
					}
				}
			}
			// This runs after the visibility block and overrides buyButton.Visible. For example,
			// with ValidLicense the flag above shows the button, but RefreshButtons hides it
			// again.
			RefreshButtons();
		}
		#endregion


		void OnBuyButtonClick(object sender, EventArgs e)
		{
			LicenseActivationWizard activationWizard = new LicenseActivationWizard();
			// The page's theme is passed to the wizard before it is shown, so the dialog matches
			// the page.
			activationWizard.ThemeChanged(Theme);
			activationWizard.GoToBuyNowPage();
			activationWizard.ShowDialog();
			// ShowDialog blocks until the wizard closes, so this re-check of the license sees
			// whatever the wizard changed.
			RefreshControls();
		}

		void OnActivateButtonClick(object sender, EventArgs e)
		{
			LicenseActivationWizard activationWizard = new LicenseActivationWizard();
			activationWizard.ThemeChanged(Theme);
			activationWizard.GoToActivatePage();
			activationWizard.ShowDialog();
			RefreshControls();
		}

		/// <summary>
		/// Refresh the translation and visibility of the buy and activate buttons.
		/// </summary>
		private void RefreshButtons()
		{
			buyButton.Text = Resources.UI_Views_Settings_Page_SystemPage_buyButton_Text;

			// The buy button will only be visible if there is no valid activation.
			bool validLicense = (licenseInfo.Status == Licensing.LicenseStatus.NotRequired || licenseInfo.Status == Licensing.LicenseStatus.ValidLicense);
			// The button is hidden for NotRequired and ValidLicense and shown for every other
			// status.
			buyButton.Visible = !validLicense;

			// The activate button will always be visible, but the text will change depending on whether
			// or not the application license has already been activated.
			activateButton.Text = licenseInfo.IsActivated ? Resources.UI_Views_Settings_Page_SystemPage_reactivateButton_Text :
				Resources.UI_Views_Settings_Page_SystemPage_activateButton_Text;
		}

		#region private-members
		protected virtual void ShowSystemLog()
		{
			Application.Instance.ShowView(StandardViewIds.Browser, "file://" + Logger.LogFilePath);
		}

		#endregion

		#region Component Designer-generated code
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Places the controls in a table with five columns and six rows. The fourth row is fixed
		/// at 80 pixels for the multiline activation box, and the last row is fixed at 20 pixels
		/// for the buy and activate buttons. Layout stays suspended until every property is set.
		/// </summary>
		private void InitializeComponent()
		{
			labelVersion = new System.Windows.Forms.Label();
			labelVersionValue = new System.Windows.Forms.Label();
			btnSystemLog = new DravoVanSoftware.Common.Visuals.Button();
			tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			activationCodeTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			activationCodeLabel = new System.Windows.Forms.Label();
			licensingInfoLabel = new System.Windows.Forms.Label();
			activateButton = new DravoVanSoftware.Common.Visuals.Button();
			buyButton = new DravoVanSoftware.Common.Visuals.Button();
			paymentInvoiceIdLabel = new System.Windows.Forms.Label();
			installationIdLabel = new System.Windows.Forms.Label();
			installationIdTextBox = new System.Windows.Forms.Label();
			paymentInvoiceIdTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelVersion
			// 
			labelVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			labelVersion.Location = new System.Drawing.Point(0, 5);
			labelVersion.Margin = new System.Windows.Forms.Padding(0, 5, 3, 3);
			labelVersion.Name = "labelVersion";
			labelVersion.Size = new System.Drawing.Size(149, 14);
			labelVersion.TabIndex = 0;
			labelVersion.Text = "Version:";
			// 
			// labelVersionValue
			// 
			labelVersionValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			labelVersionValue.Location = new System.Drawing.Point(152, 5);
			labelVersionValue.Margin = new System.Windows.Forms.Padding(0, 5, 3, 3);
			labelVersionValue.Name = "labelVersionValue";
			labelVersionValue.Size = new System.Drawing.Size(95, 14);
			labelVersionValue.TabIndex = 1;
			labelVersionValue.Text = "NOTRANSLATE";
			// 
			// btnSystemLog
			// 
			btnSystemLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			btnSystemLog.BackColor = System.Drawing.Color.Transparent;
			btnSystemLog.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			btnSystemLog.CenterImage = null;
			tableLayoutPanel.SetColumnSpan(btnSystemLog, 2);
			btnSystemLog.DialogResult = System.Windows.Forms.DialogResult.None;
			btnSystemLog.HyperlinkStyle = false;
			btnSystemLog.ImageMargin = 2;
			btnSystemLog.LeftImage = null;
			btnSystemLog.Location = new System.Drawing.Point(250, 0);
			btnSystemLog.Margin = new System.Windows.Forms.Padding(0);
			btnSystemLog.Name = "btnSystemLog";
			btnSystemLog.PushStyle = true;
			btnSystemLog.RightImage = null;
			btnSystemLog.Size = new System.Drawing.Size(150, 23);
			btnSystemLog.TabIndex = 2;
			btnSystemLog.Text = "View System Log";
			btnSystemLog.TextAlign = System.Drawing.StringAlignment.Center;
			btnSystemLog.TextLeftMargin = 2;
			btnSystemLog.TextRightMargin = 2;
			// 
			// tableLayoutPanel
			// 
			tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			tableLayoutPanel.ColumnCount = 5;
			tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 152F));
			tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 98F));
			tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 104F));
			tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 46F));
			tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel.Controls.Add(activationCodeTextBox, 1, 4);
			tableLayoutPanel.Controls.Add(activationCodeLabel, 0, 4);
			tableLayoutPanel.Controls.Add(labelVersion, 0, 0);
			tableLayoutPanel.Controls.Add(labelVersionValue, 1, 0);
			tableLayoutPanel.Controls.Add(licensingInfoLabel, 0, 1);
			tableLayoutPanel.Controls.Add(buyButton, 1, 5);
			tableLayoutPanel.Controls.Add(paymentInvoiceIdLabel, 0, 3);
			tableLayoutPanel.Controls.Add(installationIdLabel, 0, 2);
			tableLayoutPanel.Controls.Add(installationIdTextBox, 1, 2);
			tableLayoutPanel.Controls.Add(paymentInvoiceIdTextBox, 1, 3);
			tableLayoutPanel.Controls.Add(btnSystemLog, 2, 0);
			tableLayoutPanel.Controls.Add(activateButton, 2, 5);
			tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel.Name = "tableLayoutPanel";
			tableLayoutPanel.RowCount = 6;
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 80F));
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tableLayoutPanel.Size = new System.Drawing.Size(400, 200);
			tableLayoutPanel.TabIndex = 6;
			// 
			// activationCodeTextBox
			// 
			activationCodeTextBox.AcceptsReturn = false;
			activationCodeTextBox.AcceptsTab = false;
			activationCodeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			activationCodeTextBox.BackColor = System.Drawing.Color.White;
			activationCodeTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			activationCodeTextBox.ButtonImage = null;
			tableLayoutPanel.SetColumnSpan(activationCodeTextBox, 3);
			activationCodeTextBox.Location = new System.Drawing.Point(152, 90);
			activationCodeTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			activationCodeTextBox.MaxLength = 32767;
			activationCodeTextBox.Multiline = true;
			activationCodeTextBox.Name = "activationCodeTextBox";
			activationCodeTextBox.PasswordChar = '\0';
			activationCodeTextBox.ReadOnly = true;
			activationCodeTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			activationCodeTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			activationCodeTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			activationCodeTextBox.Size = new System.Drawing.Size(248, 77);
			activationCodeTextBox.TabIndex = 9;
			activationCodeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// activationCodeLabel
			// 
			activationCodeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			activationCodeLabel.Location = new System.Drawing.Point(16, 93);
			activationCodeLabel.Margin = new System.Windows.Forms.Padding(16, 3, 3, 3);
			activationCodeLabel.Name = "activationCodeLabel";
			activationCodeLabel.Size = new System.Drawing.Size(133, 14);
			activationCodeLabel.TabIndex = 8;
			activationCodeLabel.Text = "Activation Code:";
			// 
			// licensingInfoLabel
			// 
			licensingInfoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			tableLayoutPanel.SetColumnSpan(licensingInfoLabel, 4);
			licensingInfoLabel.Location = new System.Drawing.Point(0, 31);
			licensingInfoLabel.Margin = new System.Windows.Forms.Padding(0, 8, 3, 3);
			licensingInfoLabel.Name = "licensingInfoLabel";
			licensingInfoLabel.Size = new System.Drawing.Size(397, 14);
			licensingInfoLabel.TabIndex = 3;
			licensingInfoLabel.Text = "Licensing Info";
			// 
			// activateButton
			// 
			activateButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			activateButton.BackColor = System.Drawing.Color.Transparent;
			activateButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			activateButton.CenterImage = null;
			activateButton.DialogResult = System.Windows.Forms.DialogResult.None;
			activateButton.HyperlinkStyle = false;
			activateButton.ImageMargin = 2;
			activateButton.LeftImage = null;
			activateButton.Location = new System.Drawing.Point(256, 170);
			activateButton.Margin = new System.Windows.Forms.Padding(6, 0, 0, 0);
			activateButton.Name = "activateButton";
			activateButton.PushStyle = true;
			activateButton.RightImage = null;
			activateButton.Size = new System.Drawing.Size(98, 23);
			activateButton.TabIndex = 11;
			activateButton.Text = "Activate";
			activateButton.TextAlign = System.Drawing.StringAlignment.Center;
			activateButton.TextLeftMargin = 2;
			activateButton.TextRightMargin = 2;
			// 
			// buyButton
			// 
			buyButton.BackColor = System.Drawing.Color.Transparent;
			buyButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
			buyButton.CenterImage = null;
			buyButton.DialogResult = System.Windows.Forms.DialogResult.None;
			buyButton.HyperlinkStyle = false;
			buyButton.ImageMargin = 2;
			buyButton.LeftImage = null;
			buyButton.Location = new System.Drawing.Point(152, 170);
			buyButton.Margin = new System.Windows.Forms.Padding(0);
			buyButton.Name = "buyButton";
			buyButton.PushStyle = true;
			buyButton.RightImage = null;
			buyButton.Size = new System.Drawing.Size(92, 23);
			buyButton.TabIndex = 10;
			buyButton.Text = "Buy Now";
			buyButton.TextAlign = System.Drawing.StringAlignment.Center;
			buyButton.TextLeftMargin = 2;
			buyButton.TextRightMargin = 2;
			// 
			// paymentInvoiceIdLabel
			// 
			paymentInvoiceIdLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			paymentInvoiceIdLabel.Location = new System.Drawing.Point(16, 71);
			paymentInvoiceIdLabel.Margin = new System.Windows.Forms.Padding(16, 3, 3, 3);
			paymentInvoiceIdLabel.Name = "paymentInvoiceIdLabel";
			paymentInvoiceIdLabel.Size = new System.Drawing.Size(133, 14);
			paymentInvoiceIdLabel.TabIndex = 6;
			paymentInvoiceIdLabel.Text = "Payment Item #:";
			// 
			// installationIdLabel
			// 
			installationIdLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			installationIdLabel.Location = new System.Drawing.Point(16, 51);
			installationIdLabel.Margin = new System.Windows.Forms.Padding(16, 3, 3, 3);
			installationIdLabel.Name = "installationIdLabel";
			installationIdLabel.Size = new System.Drawing.Size(133, 14);
			installationIdLabel.TabIndex = 4;
			installationIdLabel.Text = "Installation Id:";
			// 
			// installationIdTextBox
			// 
			installationIdTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			tableLayoutPanel.SetColumnSpan(installationIdTextBox, 3);
			installationIdTextBox.Location = new System.Drawing.Point(152, 51);
			installationIdTextBox.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			installationIdTextBox.Name = "installationIdTextBox";
			installationIdTextBox.Size = new System.Drawing.Size(245, 14);
			installationIdTextBox.TabIndex = 5;
			// 
			// paymentInvoiceIdTextBox
			// 
			paymentInvoiceIdTextBox.AcceptsReturn = false;
			paymentInvoiceIdTextBox.AcceptsTab = false;
			paymentInvoiceIdTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			paymentInvoiceIdTextBox.BackColor = System.Drawing.Color.White;
			paymentInvoiceIdTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			paymentInvoiceIdTextBox.ButtonImage = null;
			tableLayoutPanel.SetColumnSpan(paymentInvoiceIdTextBox, 3);
			paymentInvoiceIdTextBox.Location = new System.Drawing.Point(152, 68);
			paymentInvoiceIdTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			paymentInvoiceIdTextBox.MaxLength = 32767;
			paymentInvoiceIdTextBox.Multiline = false;
			paymentInvoiceIdTextBox.Name = "paymentInvoiceIdTextBox";
			paymentInvoiceIdTextBox.PasswordChar = '\0';
			paymentInvoiceIdTextBox.ReadOnly = true;
			paymentInvoiceIdTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			paymentInvoiceIdTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			paymentInvoiceIdTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			paymentInvoiceIdTextBox.Size = new System.Drawing.Size(248, 19);
			paymentInvoiceIdTextBox.TabIndex = 7;
			paymentInvoiceIdTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// SystemPage
			// 
			this.Controls.Add(tableLayoutPanel);
			this.MinimumSize = new System.Drawing.Size(400, 200);
			this.Name = "SystemPage";
			this.Size = new System.Drawing.Size(400, 200);
			tableLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
        #endregion
    }
}
