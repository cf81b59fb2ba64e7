using System.Xml.Serialization;

namespace DravoVanSoftware.SportTracks.Device.GarminGPS
{
	/// <summary>
	/// One kind of data a device offers, such as Type "FitnessHistory" with Extension "tcx".
	/// </summary>
	public class DataType
	{
		private string type = "";
		private string extension = "";
		private bool canRead;

		[XmlAttribute]
		public string Type
		{
			get { return type; }
			set { type = value; }
		}

		[XmlAttribute]
		public string Extension
		{
			get { return extension; }
			set { extension = value; }
		}

		[XmlAttribute]
		public bool CanRead
		{
			get { return canRead; }
			set { canRead = value; }
		}
	}
}
