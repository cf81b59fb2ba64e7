/*
 * Adapts a packet-based USB connection to IDevicePort: ApplicationProtocol detects this type and
 * calls SendPacket and GetPacket, while the byte-stream Read and Write always throw.
 */
using System;
using DravoVanSoftware.SportTracks.Device.Garmin.Common;

namespace DravoVanSoftware.SportTracks.Device.Garmin
{
    class USBPort : IDevicePort
    {
        private GarminUSB.USBPort port;
        private bool open;
        
        public USBPort()
        {

        }
        /// <summary>
        /// Each call creates a new inner port; IsOpen needs both that port and a true result from
        /// its Open.
        /// </summary>
        public bool Open()
        {
            port = new GarminUSB.USBPort();
            open = port.Open();
            return open;
        }
        public bool IsOpen
        {
            get { return port != null && open; }
        }


        public void Close()
        {
            if (port != null)
            {
                port.Close();
                port = null;
            }
        }
        public int Read(byte[] data, int offset, int length)
        {
            throw new Exception();
        }
        public void Write(byte[] data, int offset, int length)
        {
            throw new Exception();
        }
        public void  SendPacket(GarminUSB.USBPort.Packet packet)
        {
      if(port != null)
        port.Send(packet);
    }
    /// <summary>
    /// Returns null once Close has cleared the inner port.
    /// </summary>
    public GarminUSB.USBPort.Packet GetPacket()
    {
      if(port != null)
        return port.Get();
      return null;
    }
  }
}
