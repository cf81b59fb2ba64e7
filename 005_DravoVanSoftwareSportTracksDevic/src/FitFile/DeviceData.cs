/*
 * A record type with no fields; its constructor does nothing.
 */
namespace DravoVanSoftware.SportTracks.Device.GarminAPI.FitFile
{
  public class DeviceData : IDataRecord
  {


    public DeviceData()
    {
    }
	}
}
