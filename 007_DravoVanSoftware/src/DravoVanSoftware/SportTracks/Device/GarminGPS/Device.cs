/*
 * Holds one device's descriptive data for XML serialization. The scalar properties map to XML
 * attributes and the DataTypes property maps to a child element. Every string field starts empty
 * rather than null, and ToString returns the display name, so a list of devices shows that name.
 */
using System.Xml.Serialization;

namespace DravoVanSoftware.SportTracks.Device.GarminGPS
{
	public class Device
	{
		private string displayName = "";
		private int number;
		private string id = "";
		private string partNumber = "";
		private string description = "";
		private string softwareVersion = "";
		private DataTypes dataTypes = new DataTypes();

		[XmlAttribute]
		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}

		[XmlAttribute]
		public int Number
		{
			get { return number; }
			set { number = value; }
		}

		[XmlAttribute]
		public string Id
		{
			get { return id; }
			set { id = value; }
		}

		[XmlAttribute]
		public string PartNumber
		{
			get { return partNumber; }
			set { partNumber = value; }
		}

		[XmlAttribute]
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		[XmlAttribute]
		public string SoftwareVersion
		{
			get { return softwareVersion; }
			set { softwareVersion = value; }
		}

		[XmlElement("DataTypes")]
		public DataTypes DataTypes
		{
			get { return dataTypes; }
			set
			{
				// A null assignment is replaced with a fresh DataTypes, so the getter never
				// returns null.
				if (value == null)
				{
					value = new DataTypes();
				}
				dataTypes = value;
			}
		}

		public override string ToString()
		{
			return displayName;
		}
	}
}
