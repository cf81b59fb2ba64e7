using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Windows.Forms;

namespace DravoVanSoftware.SportTracks.Device.Garmin
{
    /// <summary>
    /// Class to handle communication via serial port.
    /// </summary>
    class SerialPort : DravoVanSoftware.SportTracks.Device.Garmin.Common.IDevicePort
    {
        private System.IO.Ports.SerialPort port;
        private int portNum = 1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portNum"></param>
        public SerialPort(int portNum)
            : base()
        {
            this.portNum = portNum;
        }
        /// <summary>
        /// Open the port
        /// </summary>
        /// <returns>true if successful</returns>
        public bool Open()
        {
            // A new port is built on every Open, so a call after Close starts from fresh settings;
            // portNum 3 gives "com3".
            this.port = new System.IO.Ports.SerialPort("com" + portNum);
            // 9600 baud, 8 data bits, no parity and one stop bit must match the device's serial
            // settings.
            port.BaudRate = 9600;
            port.DataBits = 8;
            port.Parity = Parity.None;
            port.StopBits = StopBits.One;
            port.Open();
            return port.IsOpen;
        }
        /// <summary>
        /// Is port open
        /// </summary>
        public bool IsOpen
        {
            get
            {
                // Before Open, or after Close has set port to null, this reports false instead of
                // throwing.
                return port != null && port.IsOpen;
            }
        }
        /// <summary>
        /// Close the port
        /// </summary>
        public void Close()
        {
            if (port != null)
            {
                try
                {
                    if (port.IsOpen)
                    {
                        port.Close();
                    }
                }
                catch (Exception e)
                {
                    // Close errors are shown to the user but not rethrown, so the dispose and the
                    // reset of port still happen.
                    MessageBox.Show("Exception SerialPort.Close() " + e.ToString());
                }
                finally
                {
                    // We need to do a dispose/close on the port to allow the port to properly close, otherwise the unit will need to be unplugged and replugged each time SportTracks is started
                    try
                    {
                        // Dispose runs even when Close threw, so the handle is released and the
                        // device can be reopened on the next start without replugging.
                        port.Dispose();
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Exception SerialPort.Dispose() " + e.ToString());
                    }
                }

                // Clear our port variable
                port = null;
            }
        }
        /// <summary>
        /// Read incoming data 
        /// </summary>
        /// <param name="data">buffer with the data read</param>
        /// <param name="offset">offset of the data</param>
        /// <param name="length">length to read</param>
        /// <returns>actual length of the data read</returns>
        public int Read(byte[] data, int offset, int length)
        {
            // Without this check, Read would block until data arrives or the timeout expires;
            // returning 0 lets the caller poll and retry instead.
            if (port.BytesToRead == 0)
            {
                return 0;
            }

            try
            {
                // If the read fails, we trap and return 0 so that the top code can retry
                return port.Read(data, offset, length);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                // Returning 0 makes a failed read look the same as "nothing yet", so callers can't
                // tell them apart.
                return 0;
            }
        }
        /// <summary>
        /// Send out data
        /// </summary>
        /// <param name="data">buffer with data to write</param>
        /// <param name="offset">offset of the data</param>
        /// <param name="length">length to write</param>
        public void Write(byte[] data, int offset, int length)
        {
            // Calling this before Open, or after Close, throws because port is null.
            port.Write(data, offset, length);
        }
    }
}
