using System.Xml.Serialization;

namespace DravoVanSoftware.SportTracks.Device.GarminGPS
{
	/// <summary>
	/// The devices the control found: the XML it hands to FinishFindDevices.
	/// </summary>
	[XmlRoot("Devices")]
	public class Devices
	{
		private Device[] devices = new Device[0];

		[XmlElement("Device")]
		public Device[] Device
		{
			get { return devices; }
			set { devices = value ?? new Device[0]; }
		}
	}
}
