namespace DravoVanSoftware.SportTracks.Device.GarminAPI
{
  /// <summary>
  /// Import settings of a Communicator device: whether only activities not yet in the logbook are
  /// read, and the hours added to every time read from the device.
  /// </summary>
  class DeviceConfigurationInfo
  {
    public bool ImportOnlyNew = false;
    public int HoursAdjustment = 0;
  }
}
