/*
 * Connects the application to a script-driven web page hosted in a WinForms WebBrowser. The
 * constructor loads the page and sets this object as the page's scripting object. Commands go out
 * through Document.InvokeScript, and the page reports back by calling InvokeMethod with a method
 * ID and a string payload. Each device operation first sends setDeviceNumber and then the
 * operation's script, so the two calls must stay in that order. Results arrive asynchronously as
 * the public events, with device lists parsed from XML and progress parsed from percent text.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DravoVanSoftware.SportTracks.Device.GarminGPS
{
	/// <summary>
	/// COM-visible interface with a fixed GUID, derived from IUnknown. InvokeMethod is the single
	/// callback entry: method picks one of the ID_ names and data carries that callback's payload.
	/// </summary>
	[Guid("b70699ac-4f9c-49d9-8487-e8aeae087014")]
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
	public interface IHtmlControlProxy
	{
		object ProxyOwner { set; }
		void InvokeMethod(string method, string data);
	}

	public class GarminDeviceControl : IHtmlControlProxy
	{
		/// <summary>
		/// The page loaded by the constructor, which must define the script functions named by the
		/// WebScript_ constants.
		/// </summary>
		private static string controlUrl = "http://www.st-devices.example/SportTracks/DeviceImport/GarminGps/import2.php";

		public class FinishFindDevicesEventArgs
		{
			private Device[] devices;
			public FinishFindDevicesEventArgs(Devices devices)
			{
				// Only the Device array from the deserialized list is kept.
				this.devices = devices.Device;
			}
			public Device[] Devices
			{
				get { return devices; }
			}
		}
		public delegate void FinishFindDevicesEventHandler(object sender, FinishFindDevicesEventArgs e);

		public class TransferProgressEventArgs
		{
			private double percent;
			public TransferProgressEventArgs(double percent)
			{
				// The value is a fraction, not a percent: payload "42" arrives as 0.42. It is NaN
				// when the payload was empty or could not be parsed.
				this.percent = percent;
			}
			public double Percent
			{
				get { return percent; }
			}
		}
		public delegate void TransferProgressEventHandler(object sender, TransferProgressEventArgs e);

		public class TransferCompleteEventArgs
		{
			private bool success;
			private string xmlData;
			public TransferCompleteEventArgs(bool success, string xmlData)
			{
				// On failure, success is false and xmlData is an empty string.
				this.success = success;
				this.xmlData = xmlData;
			}
			public bool Success
			{
				get { return success; }
			}
			public string XmlData
			{
				get { return xmlData; }
			}
		}
		public delegate void TransferCompleteEventHandler(object sender, TransferCompleteEventArgs e);

		public event EventHandler ReadyChanged;
		public event EventHandler StartFindDevices;
		public event FinishFindDevicesEventHandler FinishFindDevices;
		public event TransferProgressEventHandler ProgressReadFromDevice;
		public event TransferCompleteEventHandler FinishReadFromDevice;
		public event TransferProgressEventHandler ProgressWriteToDevice;
		public event TransferCompleteEventHandler FinishWriteToDevice;

		private WebBrowser webBrowser;
		/// <summary>
		/// ready is set by page load; statusOk is set by the page's SetStatus callback. Both must
		/// be true for Initialized.
		/// </summary>
		private bool ready = false;
		private bool statusOk = false;

		/// <summary>
		/// These strings must match the method names the page passes to InvokeMethod; any name not
		/// listed here is ignored silently.
		/// </summary>
		internal static string ID_SetStatus = "SetStatus";

		internal static string ID_StartFindDevices = "StartFindDevices";
		internal static string ID_FinishFindDevices = "FinishFindDevices";

		internal static string ID_ProgressReadFromDevice = "ProgressReadFromDevice";
		internal static string ID_FinishReadFromDevice = "FinishReadFromDevice";
		internal static string ID_FinishReadFromDeviceFailed = "FinishReadFromDeviceFailed";

		internal static string ID_ProgressWriteToDevice = "ProgressWriteToDevice";
		internal static string ID_FinishWriteToDevice = "FinishWriteToDevice";
		internal static string ID_FinishWriteToDeviceFailed = "FinishWriteToDeviceFailed";

		/// <summary>
		/// Names of script functions in the loaded page; a mismatch breaks the call made by
		/// InvokeScript.
		/// </summary>
		private static string WebScript_initialize = "initialize";
		private static string WebScript_findDevices = "findDevices";
		private static string WebScript_setDeviceNumber = "setDeviceNumber";
		private static string WebScript_readFromDevice = "readFromDevice";
		private static string WebScript_readCoursesFromFitnessDevice = "readCoursesFromFitnessDevice";
		private static string WebScript_readHistoryFromFitnessDevice = "readHistoryFromFitnessDevice";
		private static string WebScript_readUserProfileFromFitnessDevice = "readUserProfileFromFitnessDevice";
		private static string WebScript_readWorkoutsFromFitnessDevice = "readWorkoutsFromFitnessDevice";
		private static string WebScript_readFitDirectoryFromFitnessDevice = "readFitDirectoryFromFitnessDevice";
		private static string WebScript_readFitFileFromFitnessDevice = "readFitFileFromFitnessDevice";
		private static string WebScript_cancelReadFromDevice = "cancelReadFromDevice";
		private static string WebScript_writeFitnessToDevice = "writeFitnessToDevice";
		private static string WebScript_writeUserProfileToFitnessDevice = "writeUserProfileToFitnessDevice";
		private static string WebScript_writeWorkoutsToFitnessDevice = "writeWorkoutsToFitnessDevice";

		public GarminDeviceControl()
		{
			webBrowser = new WebBrowser();
			// Exposes this object's public members to the page's script. It is set before Url so
			// the page can reach it as soon as it loads.
			webBrowser.ObjectForScripting = this;
			webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);

			// Any failure to build or assign the URL is swallowed, leaving no page loaded. Ready
			// is set only by DocumentCompleted.
			try
			{
				webBrowser.Url = new Uri(GarminDeviceControl.controlUrl);
			}
			catch (System.Exception)
			{}
		}

		public bool Ready
		{
			get { return ready; }
		}

		public bool Initialized
		{
			get { return ready && statusOk; }
		}

		/// <summary>
		/// Returns Initialized right after the script call, so it reports true only if the page has
		/// already delivered SetStatus "1" by then.
		/// </summary>
		public bool Initialize()
		{
			InvokeScript(WebScript_initialize);
			return Initialized;
		}

		public void FindDevices()
		{
			InvokeScript(WebScript_findDevices);
		}

		public void ReadGpxHistory(Device device)
		{
			// setDeviceNumber selects the device, and the script that follows acts on that
			// selection, so the order matters.
			InvokeScript(WebScript_setDeviceNumber, device.Number);
			InvokeScript(WebScript_readFromDevice);
		}

		public void ReadCourses(Device device)
		{
			InvokeScript(WebScript_setDeviceNumber, device.Number);
			InvokeScript(WebScript_readCoursesFromFitnessDevice);
		}

		public void ReadTcxHistory(Device device)
		{
			InvokeScript(WebScript_setDeviceNumber, device.Number);
			InvokeScript(WebScript_readHistoryFromFitnessDevice);
		}

		public void ReadTcxUserProfile(Device device)
		{
			InvokeScript(WebScript_setDeviceNumber, device.Number);
			InvokeScript(WebScript_readUserProfileFromFitnessDevice);
		}

		public void ReadWktWorkouts(Device device)
		{
			InvokeScript(WebScript_setDeviceNumber, device.Number);
			InvokeScript(WebScript_readWorkoutsFromFitnessDevice);
		}

		/// <summary>Reads the device's listing of FIT files (XML).</summary>
		public void ReadFitnessDirectoryFit(Device device)
		{
			InvokeScript(WebScript_setDeviceNumber, device.Number);
			InvokeScript(WebScript_readFitDirectoryFromFitnessDevice);
		}

		/// <summary>Reads one FIT file of the listing, by its path, as base64 text.</summary>
		public void ReadFitHistory(Device device, string path)
		{
			InvokeScript(WebScript_setDeviceNumber, device.Number);
			// The file path is passed as the script's single argument after the device has been
			// selected.
			InvokeScript(WebScript_readFitFileFromFitnessDevice, path);
		}

		public void CancelReadFromDevice()
		{
			InvokeScript(WebScript_cancelReadFromDevice);
		}

		public void WriteCourse(Device device, string xml, string filename)
		{
			InvokeScript(WebScript_setDeviceNumber, device.Number);
			// The XML content and the file name are passed to the script as two arguments in that
			// order.
			InvokeScript(WebScript_writeFitnessToDevice, xml, filename);
		}

		public void WriteUserProfile(Device device, string xml, string filename)
		{
			InvokeScript(WebScript_setDeviceNumber, device.Number);
			InvokeScript(WebScript_writeUserProfileToFitnessDevice, xml, filename);
		}

		public void WriteWorkouts(Device device, string xml, string filename)
		{
			InvokeScript(WebScript_setDeviceNumber, device.Number);
			InvokeScript(WebScript_writeWorkoutsToFitnessDevice, xml, filename);
		}

		/// <summary>
		/// The assigned value is discarded; the setter exists only to satisfy the interface.
		/// </summary>
		public object ProxyOwner { set { } }

		public void InvokeMethod(string method, string data)
		{
			if (method == ID_SetStatus)
			{
				// Only the exact text "1" counts as OK. Any other payload, including "0" or empty,
				// clears statusOk.
				statusOk = data == "1";
				return;
			}

			if (method == ID_StartFindDevices)
			{
				FireStartFindDevices();
				return;
			}
			if (method == ID_FinishFindDevices)
			{
				FireFinishFindDevices(data);
				return;
			}

			if (method == ID_ProgressReadFromDevice)
			{
				// NaN stands for unknown progress. An empty payload or one Double.Parse rejects
				// (parsed with the current culture) leaves NaN; "55" becomes 0.55.
				double percent = Double.NaN;
				if (data.Length > 0)
				{
					try
					{
						percent = Double.Parse(data) / 100.0;
					}
					catch (System.Exception)
					{}
				}
				FireProgressReadFromDevice(percent);
				return;
			}
			if (method == ID_FinishReadFromDevice)
			{
				FireFinishReadFromDevice(true, data);
				return;
			}
			if (method == ID_FinishReadFromDeviceFailed)
			{
				// The failure callback carries no payload, so handlers receive an empty string.
				FireFinishReadFromDevice(false, "");
				return;
			}

			if (method == ID_ProgressWriteToDevice)
			{
				double percent = Double.NaN;
				if (data.Length > 0)
				{
					try
					{
						percent = Double.Parse(data) / 100.0;
					}
					catch (System.Exception)
					{}
				}
				FireProgressWriteToDevice(percent);
				return;
			}
			if (method == ID_FinishWriteToDevice)
			{
				FireFinishWriteToDevice(true, data);
				return;
			}
			if (method == ID_FinishWriteToDeviceFailed)
			{
				FireFinishWriteToDevice(false, "");
				return;
			}
		}

		private void FireStartFindDevices()
		{
			if (StartFindDevices != null)
			{
				StartFindDevices(this, new EventArgs());
			}
		}
		public void FireFinishFindDevices(string xmlDevices)
		{
			if (FinishFindDevices != null)
			{
				// Deserialization happens only when a handler is attached. A parse error
				// propagates out of InvokeMethod, and the finally block closes the reader even if
				// the handler throws.
				System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Devices));
				TextReader textReader = new StringReader(xmlDevices);
				try
				{
					FinishFindDevices(this, new FinishFindDevicesEventArgs((Devices)serializer.Deserialize(textReader)));
				}
				finally
				{
					textReader.Close();
				}
			}
		}
		public void FireProgressReadFromDevice(double percent)
		{
			if (ProgressReadFromDevice != null)
			{
				ProgressReadFromDevice(this, new TransferProgressEventArgs(percent));
			}
		}
		public void FireFinishReadFromDevice(bool success, string xmlData)
		{
			if (FinishReadFromDevice != null)
			{
				FinishReadFromDevice(this, new TransferCompleteEventArgs(success, xmlData));
			}
		}
		public void FireProgressWriteToDevice(double percent)
		{
			if (ProgressWriteToDevice != null)
			{
				ProgressWriteToDevice(this, new TransferProgressEventArgs(percent));
			}
		}
		public void FireFinishWriteToDevice(bool success, string xmlData)
		{
			if (FinishWriteToDevice != null)
			{
				FinishWriteToDevice(this, new TransferCompleteEventArgs(success, xmlData));
			}
		}

		private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			// Runs on every DocumentCompleted, so ready stays true and ReadyChanged may be raised
			// more than once.
			ready = true;
			if (ReadyChanged != null)
			{
				ReadyChanged(this, new EventArgs());
			}
		}

		private void InvokeScript(string scriptName)
		{
			// The scripts live in the loaded page, so callers should wait for Ready before
			// invoking.
			webBrowser.Document.InvokeScript(scriptName);
		}

		private void InvokeScript(string scriptName, params object[] args)
		{
			// The params array is forwarded as the script's arguments in order; for example,
			// device.Number becomes the single argument of setDeviceNumber.
			webBrowser.Document.InvokeScript(scriptName, args);
		}
	}
}
