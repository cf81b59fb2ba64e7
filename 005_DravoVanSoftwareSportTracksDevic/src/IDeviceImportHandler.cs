namespace DravoVanSoftware.SportTracks.Device.GarminAPI
{
  /// <summary>
  /// One way of reading a device's activities through the web control: BeginReadData starts the
  /// first read, and each finished read is handed to HandleFinishReadFromDevice.
  /// </summary>
  interface IDeviceImportHandler
  {
    /// <summary>
    /// True when the handler reports its own status text and progress while reading.
    /// </summary>
    bool DoStatusUpdate { get; }

    void BeginReadData();

    void HandleFinishReadFromDevice(string data);
  }
}
