namespace DravoVanSoftware.SportTracks.Device.Garmin.Common
{
    /// <summary>
    /// A link to a device: serial port or USB. Read returns 0 when nothing has arrived yet.
    /// </summary>
    interface IDevicePort
    {
        bool Open();
        bool IsOpen { get; }
        void Close();
        int Read(byte[] data, int offset, int length);
        void Write(byte[] data, int offset, int length);
    }
}
