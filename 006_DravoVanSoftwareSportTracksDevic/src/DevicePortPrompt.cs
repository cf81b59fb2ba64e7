/*
 * Builds a fixed-size dialog in code. It shows the configured port in a read-only box, lets the
 * user pick USB or COM1 to COM8 from a menu opened by a button, and offers a check box for turning
 * the device off. The given configuration object is edited in place only in the OK handler; Cancel
 * leaves it untouched. The caller tells the two outcomes apart by the value ShowDialog returns.
 */
using System;
using System.Windows.Forms;

namespace DravoVanSoftware.SportTracks.Device.Garmin
{
    /// <summary>
    /// Asks for the port of a device ("USB" or "COM1".."COM8") and whether to turn the device off
    /// after the import; OK writes the answers into the configuration it was given.
    /// </summary>
    class DevicePortPrompt : Form
    {
        /// <summary>
        /// The number of serial ports offered in the menu. Raising it adds COM entries, and
        /// btnOk_Click parses whatever number follows the COM prefix.
        /// </summary>
        private const int ComPortCount = 8;

        private readonly DeviceConfigurationInfo configInfo;
        private readonly Label lblPort = new Label();
        private readonly TextBox txtPort = new TextBox();
        private readonly Button btnPort = new Button();
        private readonly ContextMenuStrip menuPort = new ContextMenuStrip();
        private readonly CheckBox chkTurnOff = new CheckBox();
        private readonly Button btnOk = new Button();
        private readonly Button btnCancel = new Button();

        public DevicePortPrompt(DeviceConfigurationInfo configInfo)
        {
            this.configInfo = configInfo;

            Text = Properties.Resources.DevicePortPrompt_txtPort_Text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(260, 110);

            lblPort.Text = Properties.Resources.DevicePortPrompt_txtPort_Text;
            lblPort.SetBounds(10, 13, 60, 20);
            txtPort.SetBounds(75, 10, 130, 20);
            txtPort.ReadOnly = true;
            // The current setting is shown in the same text form the menu items use, so
            // btnOk_Click can parse either one back.
            txtPort.Text = PortName(configInfo.PortType, configInfo.ComPort);
            btnPort.SetBounds(207, 9, 22, 22);
            btnPort.Image = Properties.Resources.Image_12_MenuCascadeArrowDown;
            btnPort.Click += new EventHandler(btnPort_Click);
            // USB is listed first, then COM1 to COM8. The port number passed for USB is ignored by
            // PortName.
            menuPort.Items.Add(PortName(DeviceConfigurationInfo.PortTypes.USB, 0));
            for (int port = 1; port <= ComPortCount; port++)
            {
                menuPort.Items.Add(PortName(DeviceConfigurationInfo.PortTypes.COM, port));
            }
            menuPort.ItemClicked += new ToolStripItemClickedEventHandler(menuPort_ItemClicked);

            chkTurnOff.Text = Properties.Resources.DevicePortPrompt_chkTurnOff_Text;
            chkTurnOff.SetBounds(75, 40, 170, 20);
            chkTurnOff.Checked = configInfo.TurnOffDevice;

            btnOk.Text = "OK";
            btnOk.SetBounds(90, 75, 75, 25);
            btnOk.DialogResult = DialogResult.OK;
            // The button's DialogResult closes the form, but this Click handler still runs before
            // ShowDialog returns, so the configuration is already written when the caller sees OK.
            btnOk.Click += new EventHandler(btnOk_Click);
            btnCancel.Text = "Cancel";
            btnCancel.SetBounds(172, 75, 75, 25);
            btnCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = btnOk;
            CancelButton = btnCancel;

            Controls.AddRange(new Control[] { lblPort, txtPort, btnPort, chkTurnOff, btnOk, btnCancel });
        }

        private static string PortName(DeviceConfigurationInfo.PortTypes type, int port)
        {
            // Any type other than COM is shown as USB. For example, (COM, 3) gives "COM3" and
            // (USB, 0) gives "USB".
            return type == DeviceConfigurationInfo.PortTypes.COM ? "COM" + port : "USB";
        }

        private void btnPort_Click(object sender, EventArgs e)
        {
            // Opens the menu just below the button's lower-left corner.
            menuPort.Show(btnPort, 0, btnPort.Height);
        }

        private void menuPort_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Only the displayed text changes here; the configuration is written when OK is
            // clicked.
            txtPort.Text = e.ClickedItem.Text;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The box is read-only and is filled only by PortName, so its text is "USB" or "COM"
            // followed by a number. For example, "COM3" gives Substring(3) = "3", which stores
            // port 3.
            if (txtPort.Text.StartsWith("COM"))
            {
                configInfo.PortType = DeviceConfigurationInfo.PortTypes.COM;
                configInfo.ComPort = int.Parse(txtPort.Text.Substring(3));
            }
            else
            {
                // Choosing USB leaves the stored ComPort as it was.
                configInfo.PortType = DeviceConfigurationInfo.PortTypes.USB;
            }
            configInfo.TurnOffDevice = chkTurnOff.Checked;
        }
    }
}
