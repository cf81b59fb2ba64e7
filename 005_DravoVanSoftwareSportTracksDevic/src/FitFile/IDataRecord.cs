namespace DravoVanSoftware.SportTracks.Device.GarminAPI.FitFile
{
  /// <summary>
  /// One decoded message of a FIT file (lap, record, event, device, weight scale).
  /// </summary>
  public interface IDataRecord
  {
  }
}
