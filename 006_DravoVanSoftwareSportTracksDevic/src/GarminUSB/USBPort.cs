using System;
using System.IO;

namespace DravoVanSoftware.SportTracks.Device.Garmin.GarminUSB
{
    /// <summary>
    /// Garmin USB link in native mode: each packet is a 12-byte header (type, 3 reserved bytes,
    /// 16-bit ID, 2 reserved bytes, 32-bit data size, all little-endian) and its data. On Linux the
    /// kernel's Garmin driver passes these packets through a tty node; the node is the one named by
    /// the GARMIN_USB_PORT environment variable, else /dev/ttyUSB0.
    /// </summary>
    class USBPort
    {
        public const string PortVariable = "GARMIN_USB_PORT";
        private const string DefaultPort = "/dev/ttyUSB0";

        public class Packet
        {
            public byte Type;
            public ushort ID;
            public byte[] Data = new byte[0];
        }

        private FileStream stream;

        public bool Open()
        {
            string path = Environment.GetEnvironmentVariable(PortVariable);
            if (string.IsNullOrEmpty(path))
            {
                path = DefaultPort;
            }
            if (!File.Exists(path))
            {
                return false;
            }
            stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            return true;
        }

        public void Close()
        {
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
        }

        public void Send(Packet packet)
        {
            byte[] data = packet.Data ?? new byte[0];
            byte[] buffer = new byte[12 + data.Length];
            buffer[0] = packet.Type;
            buffer[4] = (byte)packet.ID;
            buffer[5] = (byte)(packet.ID >> 8);
            BitConverter.GetBytes((uint)data.Length).CopyTo(buffer, 8);
            data.CopyTo(buffer, 12);
            stream.Write(buffer, 0, buffer.Length);
            stream.Flush();
        }

        /// <summary>
        /// Blocks until a whole packet has arrived; null when the link closed.
        /// </summary>
        public Packet Get()
        {
            byte[] header = new byte[12];
            if (!ReadFully(header))
            {
                return null;
            }
            Packet packet = new Packet();
            packet.Type = header[0];
            packet.ID = BitConverter.ToUInt16(header, 4);
            packet.Data = new byte[BitConverter.ToUInt32(header, 8)];
            if (!ReadFully(packet.Data))
            {
                return null;
            }
            return packet;
        }

        private bool ReadFully(byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = stream.Read(buffer, offset, buffer.Length - offset);
                if (read <= 0)
                {
                    return false;
                }
                offset += read;
            }
            return true;
        }
    }
}
