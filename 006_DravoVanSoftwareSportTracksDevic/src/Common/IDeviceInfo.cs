namespace DravoVanSoftware.SportTracks.Device.Garmin.Common
{
    /// <summary>
    /// What a device says about itself in its product data.
    /// </summary>
    interface IDeviceInfo
    {
        string Manufacturer { get; }
        string ProductID { get; }
        string ProductName { get; }
        string SoftwareVersion { get; }
        string ProtocolInfo { get; }
    }
}
