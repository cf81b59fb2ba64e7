/*
 * Builds in code a fixed dialog that shows a route's name and distance and takes a speed in km/h.
 * The speed can range from 0.1 to 200 and starts at 10. Setting Route fills the label, and
 * MetersPerSecond converts whatever speed is chosen when it is read.
 */
using System;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Device.GarminGPS.Properties;

namespace DravoVanSoftware.SportTracks.Device.GarminGPS
{
	/// <summary>
	/// Asks for the speed a route is to be followed at on the device, in km/h; the course's
	/// times come from it. Shows the route's name and distance.
	/// </summary>
	class CourseExportConfiguration : Form
	{
		private readonly Label lblRoute = new Label();
		private readonly Label lblSpeed = new Label();
		private readonly NumericUpDown numSpeed = new NumericUpDown();
		private readonly Button btnOk = new Button();
		private readonly Button btnCancel = new Button();
		private IRoute route;

		public CourseExportConfiguration()
		{
			Text = Resources.CourseExportConfiguration_Text;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(300, 110);

			lblRoute.SetBounds(10, 10, 280, 20);
			lblSpeed.Text = Resources.CourseExportConfiguration_lblSpeed_Text;
			lblSpeed.SetBounds(10, 40, 150, 20);
			numSpeed.SetBounds(165, 38, 80, 20);
			numSpeed.DecimalPlaces = 1;
			// A minimum above zero means MetersPerSecond can never be zero or negative.
			numSpeed.Minimum = 0.1m;
			numSpeed.Maximum = 200m;
			numSpeed.Value = 10m;
			btnOk.Text = "OK";
			btnOk.SetBounds(134, 75, 75, 25);
			btnOk.DialogResult = DialogResult.OK;
			btnCancel.Text = "Cancel";
			btnCancel.SetBounds(215, 75, 75, 25);
			btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			Controls.AddRange(new Control[] { lblRoute, lblSpeed, numSpeed, btnOk, btnCancel });
		}

		public IRoute Route
		{
			set
			{
				route = value;
				// The distance goes into the format string in kilometres; for example, 42195 m
				// becomes 42.195.
				lblRoute.Text = String.Format(Resources.CourseExportConfiguration_lblRoute_Text, route.Name, route.TotalDistanceMeters / 1000.0);
			}
		}

		public double MetersPerSecond
		{
			// Converts km/h to m/s by dividing by 3.6. For example, the starting 10 km/h gives
			// about 2.78 m/s, and the 0.1 minimum gives about 0.028.
			get { return (double)numSpeed.Value / 3.6; }
		}
	}
}
