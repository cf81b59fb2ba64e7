/*
 * Shows a fixed-size modal dialog listing the devices in a list box. The caller sets Device as the
 * default choice and fills the list through DevicesAvailable, in either order, since each setter
 * reselects the stored device. After the dialog closes, the caller reads Device. Only an OK close
 * with a selection replaces the stored device, so Cancel keeps the default.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Device.GarminGPS.Properties;

namespace DravoVanSoftware.SportTracks.Device.GarminGPS
{
	/// <summary>
	/// Lets the user pick one of several connected devices; Device starts as the default choice
	/// and holds the pick after OK.
	/// </summary>
	class PromptForDevice : Form
	{
		private readonly Label lblDevice = new Label();
		private readonly ListBox lstDevices = new ListBox();
		private readonly Button btnOk = new Button();
		private readonly Button btnCancel = new Button();
		private Device device;

		public PromptForDevice()
		{
			Text = Resources.PromptForDevice_Text;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(300, 200);

			lblDevice.Text = Resources.PromptForDevice_lblDevice_Text;
			lblDevice.SetBounds(10, 10, 280, 20);
			lstDevices.SetBounds(10, 32, 280, 120);
			// Double-clicking empty space with nothing selected leaves the dialog open. Otherwise,
			// setting DialogResult closes the modal dialog as OK.
			lstDevices.DoubleClick += delegate(object sender, EventArgs e) { if (lstDevices.SelectedItem != null) { DialogResult = DialogResult.OK; } };
			btnOk.Text = "OK";
			btnOk.SetBounds(134, 165, 75, 25);
			btnOk.DialogResult = DialogResult.OK;
			btnCancel.Text = "Cancel";
			btnCancel.SetBounds(215, 165, 75, 25);
			btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			Controls.AddRange(new Control[] { lblDevice, lstDevices, btnOk, btnCancel });
		}

		public IList<Device> DevicesAvailable
		{
			set
			{
				lstDevices.Items.Clear();
				// Passing a null list throws at the foreach.
				foreach (Device d in value)
				{
					lstDevices.Items.Add(d);
				}
				// Reselects the stored device after the refill, so a Device set before the list
				// was filled is still highlighted.
				lstDevices.SelectedItem = device;
			}
		}

		public Device Device
		{
			get { return device; }
			set
			{
				device = value;
				lstDevices.SelectedItem = value;
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Pressing OK with nothing selected keeps the earlier device rather than setting it to
			// null.
			if (DialogResult == DialogResult.OK && lstDevices.SelectedItem != null)
			{
				device = (Device)lstDevices.SelectedItem;
			}
			base.OnFormClosing(e);
		}
	}
}
