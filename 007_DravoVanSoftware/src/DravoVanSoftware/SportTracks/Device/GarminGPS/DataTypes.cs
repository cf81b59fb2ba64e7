/*
 * Wraps the repeated DataType XML elements for XmlSerializer.
 */
using System.Xml.Serialization;

namespace DravoVanSoftware.SportTracks.Device.GarminGPS
{
  public class DataTypes
  {
    private DataType[] dataTypes = new DataType[0];
    
    [XmlElement("DataType")]
    public DataType[] DataType
    {
      get { return dataTypes; }
      set
      {
        // Null becomes an empty array, so the getter never returns null.
        if (value == null) value = new DataType[0];
        dataTypes = value;
      }
    }
  }
}
