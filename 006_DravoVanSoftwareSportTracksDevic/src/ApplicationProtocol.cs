using System;
using DravoVanSoftware.SportTracks.Device.Garmin.Common;

namespace DravoVanSoftware.SportTracks.Device.Garmin
{
  // This class is only intended to be used for Garmin devices
  class ApplicationProtocol
  {
    /// <summary>
    /// Packet IDs and command codes follow the Garmin device protocol; the numbers are wire values
    /// and must not be renumbered.
    /// </summary>
    public enum A000 : int
    {
       Pid_Product_Rqst        = 0xFE,
       Pid_Product_Data        = 0xFF
    };

    public enum A001 : int
    {
      Pid_Protocol_Array       = 0xFD
    };

    public enum A010 : int
    {
       Cmnd_Abort_Transfer     = 0,   // Abort current transfer
       Cmnd_Transfer_Alm       = 1,   // Transfer almanac
       Cmnd_Transfer_Posn      = 2,   // Transfer position
       Cmnd_Transfer_Prx       = 3,   // Transfer proximity waypoints
       Cmnd_Transfer_Rte       = 4,   // Transfer routes
       Cmnd_Transfer_Time      = 5,   // Transfer time
       Cmnd_Transfer_Trk       = 6,   // Transfer track log
       Cmnd_Transfer_Wpt       = 7,   // Transfer waypoints
       Cmnd_Turn_Off_Pwr       = 8,   // Turn off power
       Cmnd_Transfer_Serial_Num= 14,   // Transfer Unit Serial Number
       Cmnd_Start_Pvt_Data     = 49,  // Start transmitting PVT data
       Cmnd_Stop_Pvt_Data      = 50,  // Stop transmitting PVT data
       Cmnd_Transfer_Laps      = 117, // Transfer Laps
       Cmnd_Transfer_Runs      = 450, // Transfer Runs
       Cmnd_Transfer_Workouts  = 451, // Transfer Workouts
       Cmnd_Transfer_Workout_Occurrences = 452, // Transfer Workout Occurrences
       Cmnd_Transfer_User_Profile = 453, // Transfer User Profile
       Cmnd_Transfer_Workout_Limits = 454, // Transfer Workout Limits
       Cmnd_Transfer_Course = 561, // Transfer Course
       Cmnd_Transfer_Course_Lap = 562, // Transfer Course Lap
       Cmnd_Transfer_Course_Point = 563, // Transfer Course Point
       Cmnd_Transfer_Course_Trks = 564, // Transfer Course Track
       Cmnd_Transfer_Course_Limits = 565 // Transfer Course Limit
    };

    public enum L000 : int
    {
      Pid_Ack_Byte             = 6,
      Pid_Nack_Byte            = 21// UINT8
    };

    public enum L001 : int
    {
       Pid_Command_Data        = 10, // The A010 commands
       Pid_Xfer_Cmplt          = 12, // Indicates end of data xfer
       Pid_Date_Time_Data      = 14, // day/month/year time of day, etc.
       Pid_Position_Data       = 17, // D109 - answer to Cmnd_Transfer_Posn
       Pid_Prx_Wpt_Data        = 19, // D109 - this may never get used
       Pid_Records             = 27, // #recs avail from unit in next xfer
       Pid_Rte_Hdr             = 29, // Route header
       Pid_Rte_Wpt_Data        = 30, // Route waypoint
       Pid_Almanac_Data        = 31, // information about satellites
       Pid_Trk_Data            = 34, // D300, D301, depends on D104 or D106
       Pid_Wpt_Data            = 35, // D103
       Pid_Serial_Num          = 38, // for Cmnd_Transfer_Serial_Num
       Pid_Pvt_Data            = 51, // D800 - Position-Velocity-Time
       Pid_Rte_Link_Data       = 98, // from D201 (routeLinkType)
       Pid_Trk_Hdr             = 99, // from D310 (trackHeaderType)
       Pid_Lap                 = 149, // Laps date received
       Pid_Run                 = 990, // Runs data packet
       Pid_Workout             = 991, // Workouts data packet
       Pid_Workout_Occurrences = 992, // Workout Ocurrences data packet
       Pid_User_Profile        = 993, // User Profile data packet
       Pid_Workout_Limits      = 994, // Workout Limits data packet
       Pid_Course              = 1061, // Courses data packet
       Pid_Course_Lap          = 1062, // Course Laps data packet
       Pid_Course_Point        = 1063, // Course Points data packet
       Pid_Course_Trk_Hdr      = 1064, // Track header packet
       Pid_Course_Trk_Data     = 1065, // Track points packet
       Pid_Course_Lmt_Data     = 1066 // Course Limits data packet
    };


    public static byte Command_DLE = 0x10;
    public static byte Command_ETX = 0x03;

    private Common.IDevicePort port;
    private DravoVanSoftware.SportTracks.Device.Garmin.USBPort usbPort;
    private Packet.ProductDataType productData;
    /// <summary>
    /// Timeout is in seconds; ReadBytes and ReadPacketDataBytes compare elapsed seconds against it.
    /// </summary>
    private int timeout = 2;


    /// <summary>
    /// Opens a session on an already-open port and reads the product type at once, so later packets
    /// can be decoded per product ID. Throws if the port is closed or no product data comes back.
    /// </summary>
    public ApplicationProtocol(DravoVanSoftware.SportTracks.Device.Garmin.Common.IDevicePort port)
    {
      this.port = port;

      if (port is DravoVanSoftware.SportTracks.Device.Garmin.USBPort)
          usbPort = (USBPort)port;

      if (!port.IsOpen)
      {
        throw new Exception("Garmin Application Protocol failed to initialize: Port is closed");
      }
  
      ReadProductID();

      if (productData == null)
        throw new Exception("Could not determine device product type.");
    }

    /// <summary>
    /// Reads the Product ID from the device.
    /// </summary>
    private void ReadProductID()
    {
      Packet pkt = null;
      productData = null;

      this.SendPacket(A000.Pid_Product_Rqst);

      // Over USB this returns a made-up ACK, so the check below passes without reading anything.
      pkt = ReadACKPacket(); //if in USB, this is fake

      if (pkt == null || !pkt.ACK) return;

      pkt = ReadPacket();

      if (pkt == null || (int)pkt.ID != (int)A000.Pid_Product_Data) return;

      productData = (Packet.ProductDataType)pkt.Data;

      this.SendACKPacket(pkt.ID);
      

      // In serial mode every packet that follows the product data is acknowledged until a read
      // fails, which drains the protocol announcements.
      if(this.usbPort == null) //in serial mode, 
      {
         pkt = ReadPacket();

         while (pkt != null)
         {
            this.SendACKPacket(pkt.ID);
            pkt = ReadPacket();
         }
      }
      else //if in USB mode, just continue to read packets until we get a packet with ID 253
      {
         // These two product IDs skip the wait for the protocol array and return here.
         if(productData.ProductID == 179 || 
             productData.ProductID == 421) //Foretrex/Edge 305 skip the next chunk of packets
            return;
         pkt = ReadPacket();
         // There is no timeout or null check here; the loop only ends when a protocol array packet
         // arrives.
         while(pkt.ID != (int)ApplicationProtocol.A001.Pid_Protocol_Array)
         {
            pkt = ReadPacket();
         }
      }
    }



    public int Timeout
    {
      get { return timeout; }
      set { timeout = value; }
    }

    public Packet.ProductDataType ProductData
    {
      get { return productData; }
    }

    /// <summary>
    /// Only the serial link carries ACK packets; over USB this does nothing.
    /// </summary>
    public void SendACKPacket(short pid)
    {
       if(this.usbPort == null)
       {
         byte[] data = ApplicationProtocol.IntData(pid);
         SendGenericPacket((short)ApplicationProtocol.L000.Pid_Ack_Byte, data);
       }
       //if in USB mode, don't have to send the ACK
    }

    public void SendPacket(A000 pid)
    {
      SendGenericPacket((short)pid);
    }

    public void SendCommand(A010 commandId)
    {
      SendGenericCommand((short)commandId);
    }


    // Reads NACK or ACK packet and takes care of ending of the data transfer acknowledgement
    public Packet ReadACKPacket()
    {
       if (this.usbPort == null)
       {
         return ReadPacket();
       }
       else
       {
         // Over USB no ACK is read from the device; a synthetic ACK packet keeps caller code the
         // same for both links.
         return new Packet(0, (short)L000.Pid_Ack_Byte, new byte[0]);
       }

    }

    // Reads packet.
    // The calling code must SendACKPacket(id) after the result is processed
    public Packet ReadPacket()
    {
      short pid;

      if (this.usbPort == null)
         {
            byte receivedID = (byte)L000.Pid_Nack_Byte;
            byte[] receivedData = new byte[0];

            if (WaitForResponse(ref receivedID, ref receivedData))
            {
                // The product ID is stamped on each packet so that Packet.Data can pick the right
                // record layout. Packets read before the product is known get 0.
                if (this.productData != null)
                    return new Packet(this.productData.ProductID, receivedID, receivedData);
                else
                    return new Packet(0, receivedID, receivedData);
            }


         }
         else
         {
            GarminUSB.USBPort.Packet p = this.usbPort.GetPacket();
            pid = (short)p.ID;
            byte[] packetData = p.Data;

            if (this.productData != null)
               return new Packet(this.productData.ProductID, pid, packetData);
            else
               return new Packet(0, pid, packetData);
         }

         // Reached only on the serial path when WaitForResponse fails, for example on a timeout or
         // a NACK.
         return null;
       
    }

    /// <summary>
    /// Little-endian 16-bit encoding. For example, 453 becomes { 0xC5, 0x01 }, since 453 = 1*256 +
    /// 197. Values outside 0..65535 do not round-trip.
    /// </summary>
    public static byte[] IntData(int intVal)
    {
      byte[] intData = new byte[2];
      intData[1] = (byte)(intVal / 256);
      intData[0] = (byte)(intVal - (256 * intData[1]));

      return intData;
    }

    // Reads packet until no more are available
    public void Flush()
    {
      if (this.usbPort == null)
      {
        while (ReadPacket() != null) ;
      }
    }

    public void AbortAllCommunication()
    {
      // abort current transfers and purge all communication
      this.SendCommand(A010.Cmnd_Abort_Transfer);
      Flush();
    }

    #region Private Methods

    private void SendGenericPacket(short pid)
    {
      byte[] data = new byte[0];
      SendGenericPacket(pid, data);
    }

    public void SendGenericCommand(short commandId)
    {
      byte[] data = ApplicationProtocol.IntData(commandId);
      SendGenericPacket((short)ApplicationProtocol.L001.Pid_Command_Data, data);
    }

    private void SendGenericPacket(short pid, byte[] data)
    {
      if(this.usbPort == null)
      {
         // DLE </> ID_TYPE </> BYTES </> DATA </> CHECKSUM </> DLE </> ETX
         byte byte_count = (byte)data.Length;

         byte checksum = 0;

         for (int i = 0; i < byte_count; i++)
         {
            checksum += data[i];
         }

         // The checksum makes the byte sum of ID, size, data and checksum come to 0 mod 256. For
         // example, ID 10 with data {6,0} gives 256-16 = 240.
         checksum = (byte)(256 - (pid + byte_count + checksum));

         int escape_count_d = 0;
         int escape_count_c = 0;

         // Any DLE byte in the size, data or checksum is sent twice, so the receiver cannot
         // mistake it for a frame delimiter.
         if (byte_count == Command_DLE) escape_count_d = 1;
         if (checksum == Command_DLE) escape_count_c = 1;

         int local_byte_count = byte_count;

         // Sized for the worst case, where every data byte is DLE and gets doubled.
         byte[] escapedData = new byte[2 * local_byte_count];

         int k = 0;
         for (int i = 0; i < byte_count; i++)
         {
            escapedData[k] = data[i];
            if (escapedData[k] == Command_DLE)
            {
               k++;
               escapedData[k] = data[i];
               local_byte_count++;
            }
            k++;
         }

         // The 6 fixed bytes are DLE, ID, size, checksum, DLE and ETX; the escape bytes are added
         // on top.
         byte[] buffer = new byte[6 + escape_count_d + local_byte_count + escape_count_c];
         buffer[0] = ApplicationProtocol.Command_DLE;
         buffer[1] = (byte)pid;
         buffer[2] = byte_count;
         if (byte_count == Command_DLE) buffer[3] = byte_count;      // escape
         System.Array.Copy(escapedData, 0, buffer, 3 + escape_count_d, local_byte_count);
         buffer[3 + escape_count_d + local_byte_count] = checksum;
         if (checksum == Command_DLE) buffer[4 + escape_count_d + local_byte_count] = checksum;     // escape
         buffer[4 + escape_count_d + local_byte_count + escape_count_c] = ApplicationProtocol.Command_DLE;
         buffer[5 + escape_count_d + local_byte_count + escape_count_c] = ApplicationProtocol.Command_ETX;

         port.Write(buffer, 0, buffer.Length);

      }
      else
      {
                GarminUSB.USBPort.Packet pkt = new GarminUSB.USBPort.Packet();
                // Over USB the link does its own framing, so only type, ID and data are passed on.
                pkt.Type = 20;// always 20 for sending
            pkt.ID = (ushort)pid;

                if (data.Length > 0)
                    pkt.Data = data;
                this.usbPort.SendPacket(pkt);
      }
    }

    private bool WaitForResponse(ref byte pid, ref byte[] data)
    {
      DateTime tic = DateTime.Now;

      byte[] buffer = new byte[3];

      if (!ReadBytes(buffer))
        return false;

      // A NACK is reported the same way as a read failure.
      if (buffer[1] == (byte)L000.Pid_Nack_Byte)
        return false;     // meh... user needs to check

      pid = buffer[1];

      if (buffer[2] > 0)
      {
         // A size byte equal to DLE is followed by its escape copy, which is read and discarded.
         if (buffer[2] == Command_DLE)
         {
            byte[] escapeBytes = new byte[1];

            if (!ReadBytes(escapeBytes))
               return false;
       }

            data = new byte[buffer[2]];

            if (!ReadPacketDataBytes(data))
               return false;
      }

        // These three bytes are the checksum, DLE and ETX. The checksum is not verified, and an
        // escaped checksum needs one more byte.
        byte[] buffer2 = new byte[3];
        
        //ignore the garbage bytes
        if (!ReadBytes(buffer2))
            return false;

      if (buffer2[0] == Command_DLE)
      {
        if (!ReadBytes(new byte[1]))
          return false;
      }

      return true;

    }

    /// <summary>
    /// Fills data completely or returns false once Timeout seconds have passed. Port.Read may
    /// return fewer bytes than asked for, so reads repeat at the current offset.
    /// </summary>
    private bool ReadBytes(byte[] data)
    {
      DateTime tic = DateTime.Now;

      int offset = 0;
      int bytesRead = port.Read(data, offset, data.Length - offset);

      while (bytesRead + offset < data.Length && (DateTime.Now - tic).TotalSeconds <= this.Timeout)
      {
        offset += bytesRead;
        bytesRead = port.Read(data, offset, data.Length - offset);
      }
      if (bytesRead + offset == data.Length)
        return true;

      return false;
    }

    // Routine to read bytes from connected port. This routine looks specifically for DLE (16)
    // characters in the read data, indicates illegial data sequence and removes the extra DLE character
    private bool ReadPacketDataBytes(byte[] data)
    {
      DateTime tic = DateTime.Now;

      int offset = 0;
      int bytesRead = port.Read(data, offset, data.Length - offset);

      if (!RemoveDLEEscape(data, ref bytesRead, offset))
        return false;

      while (bytesRead + offset < data.Length && (DateTime.Now - tic).TotalSeconds <= this.Timeout)
      {
        offset += bytesRead;
        bytesRead = port.Read(data, offset, data.Length - offset);
        if (!RemoveDLEEscape(data, ref bytesRead, offset))
          return false;
      }

      if (bytesRead + offset == data.Length)
      {
        return true;
        }
      return false;
    }

    // Look for DLE character and ignore it. Keep count of #
    // of bytes read and each DLE character is reduces the
    // bytesRead count.
    private bool RemoveDLEEscape(byte[] data, ref int bytesRead, int offset)
    {
      int removeCount = 0;

      for (int i = offset; i < offset + bytesRead; i++)
      {
        if (removeCount > 0)
        {
          if (i + removeCount >= offset + bytesRead)
          {
            data[i] = 0;
          }
          else
          {
            data[i] = data[i + removeCount];
          }
        }

        if (data[i] == Command_DLE)
        {
          removeCount++;
        }
      }

      // A DLE left at the end is taken to start the frame trailer; its following byte is read and
      // thrown away.
      if (removeCount > 0 && data[offset + bytesRead - removeCount] == Command_DLE)
      {
        // throw off the ETX character that falls after the ending DLE character
        removeCount--;
        byte[] temp = new byte[1];
        if (!ReadBytes(temp))
          return false;
      }
      bytesRead = bytesRead - removeCount;
      return true;
    }
    #endregion
  }
}
