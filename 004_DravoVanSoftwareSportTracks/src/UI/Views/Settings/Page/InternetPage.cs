/*
 * Edits the proxy settings in a table: a check box spanning both columns in row 0, then rows for
 * host, port, user name and password. The check box writes its value at once, and each text box
 * writes when it is validated after losing focus. RefreshControls copies every setting back into
 * the controls and enables the text boxes only while the proxy is used. The refreshing flag keeps
 * RefreshControls' own change to the check box from being written back.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data.Settings;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
    /// <summary>
    /// Settings page for the proxy the program's web requests go through.
    /// </summary>
    internal class InternetPage : SettingsPageBase, ISettingsPage
    {
        private InternetSettings settings;
        private TableLayoutPanel table;
        private CheckBox useProxyCheckBox;
        private Label hostLabel, portLabel, usernameLabel, passwordLabel;
        private DravoVanSoftware.Common.Visuals.TextBox hostTextBox, portTextBox, usernameTextBox, passwordTextBox;
        /// <summary>
        /// True only while RefreshControls is copying settings into the controls.
        /// </summary>
        private bool refreshing;

        public InternetPage()
        {
            settings = (InternetSettings)((SystemPreferences)Application.Instance.SystemPreferences).InternetSettings;
            table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            useProxyCheckBox = new CheckBox();
            useProxyCheckBox.AutoSize = true;
            table.Controls.Add(useProxyCheckBox, 0, 0);
            // The check box spans both columns, since it has no separate label.
            table.SetColumnSpan(useProxyCheckBox, 2);
            hostTextBox = AddRow(1, out hostLabel);
            portTextBox = AddRow(2, out portLabel);
            usernameTextBox = AddRow(3, out usernameLabel);
            passwordTextBox = AddRow(4, out passwordLabel);
            // The password is masked with asterisks on screen.
            passwordTextBox.PasswordChar = '*';
            // Set directly because this AddRow takes explicit row indexes and never changes
            // RowCount.
            table.RowCount = 5;
            Controls.Add(table);

            // Without the refreshing check, setting Checked in RefreshControls would fire this
            // handler, write the same value back and refresh again. The refresh here also enables
            // or disables the text boxes.
            useProxyCheckBox.CheckedChanged += delegate { if (!refreshing) { settings.UseProxy = useProxyCheckBox.Checked; RefreshControls(); } };
            // The host is stored without surrounding white space.
            hostTextBox.Validated += delegate { settings.ProxyHost = hostTextBox.Text.Trim(); };
            portTextBox.Validated += delegate
            {
                // Only 1 to 65535 is accepted: "8080" is stored, while "0", "70000" or "abc" are
                // not.
                int port;
                // Text that is no port number leaves the port as it was.
                if (int.TryParse(portTextBox.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out port) && port > 0 && port < 65536)
                    settings.ProxyPort = port;
                // Rewrites the text box from the stored port, so rejected text gives way to the
                // last valid port.
                RefreshControls();
            };
            // The user name and password are stored as typed, without trimming.
            usernameTextBox.Validated += delegate { settings.ProxyUsername = usernameTextBox.Text; };
            passwordTextBox.Validated += delegate { settings.ProxyPassword = passwordTextBox.Text; };

            AllLabelControls = new Label[] { hostLabel, portLabel, usernameLabel, passwordLabel };
            AllDataControls = new Control[] { useProxyCheckBox, hostTextBox, portTextBox, usernameTextBox, passwordTextBox };
            UICultureChanged(CultureInfo.CurrentUICulture);
        }

        private DravoVanSoftware.Common.Visuals.TextBox AddRow(int row, out Label label)
        {
            label = new Label();
            label.AutoSize = true;
            DravoVanSoftware.Common.Visuals.TextBox textBox = new DravoVanSoftware.Common.Visuals.TextBox();
            textBox.Size = new System.Drawing.Size(200, 19);
            table.Controls.Add(label, 0, row);
            table.Controls.Add(textBox, 1, row);
            return textBox;
        }

        public Guid Id
        {
            get { return new Guid("6f3d2a41-8c5b-4e97-a1d0-7b2e9c4f5a63"); }
        }

        public override string PageName
        {
            get { return Properties.Resources.UI_Views_Settings_Page_InternetPage_Title; }
        }

        public override void UICultureChanged(CultureInfo culture)
        {
            useProxyCheckBox.Text = Properties.Resources.UI_Views_Settings_Page_InternetPage_chkUserProxy_Text;
            // These four label texts are fixed English strings, so a change of culture leaves them
            // as they are.
            hostLabel.Text = "Host:";
            portLabel.Text = "Port:";
            usernameLabel.Text = "User name:";
            passwordLabel.Text = "Password:";
            base.UICultureChanged(culture);
        }

        protected override void RefreshControls()
        {
            base.RefreshControls();
            refreshing = true;
            try
            {
                useProxyCheckBox.Checked = settings.UseProxy;
                hostTextBox.Text = settings.ProxyHost;
                // Formatted with the current culture, the same culture the port text is parsed
                // with.
                portTextBox.Text = settings.ProxyPort.ToString(CultureInfo.CurrentCulture);
                usernameTextBox.Text = settings.ProxyUsername;
                passwordTextBox.Text = settings.ProxyPassword;
                // The four text boxes can be edited only while the proxy is used.
                foreach (Control control in new Control[] { hostTextBox, portTextBox, usernameTextBox, passwordTextBox })
                    control.Enabled = settings.UseProxy;
            }
            finally
            {
                // Cleared in finally, so an exception during the refresh does not leave the check
                // box handler switched off.
                refreshing = false;
            }
        }
    }
}
