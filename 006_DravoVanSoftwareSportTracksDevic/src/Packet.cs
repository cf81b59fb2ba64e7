/*
 * Wraps one device protocol packet's id and payload and decodes the payload on demand into typed
 * records chosen by packet id and, for track and lap packets, by the product id passed to the
 * constructor. ApplicationProtocol builds these from port reads and casts Data to get the product
 * record. Nested types each read a little-endian payload with BinaryReader; positions go through
 * DecodePosition and times count seconds from trackPointEpoch.
 */
using System;
using System.IO;
using DravoVanSoftware.SportTracks.Device.Garmin.Common;

namespace DravoVanSoftware.SportTracks.Device.Garmin
{
  partial class Packet
  {
    private static DateTime trackPointEpoch = new DateTime(1989, 12, 31, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// Scales a signed 32-bit angle to degrees: 2^31 units are 180 degrees, so 1073741824 (2^30)
    /// gives 90.0.
    /// </summary>
    private static double semicircleToDegrees = 180.0 / Math.Pow(2,31);

    private int productID;
    private short id = 21;
    private byte[] data = new byte[0];

    /// <summary>
    /// productID selects the decoder for track and lap packets; 0 matches no product case, so those
    /// packets decode to null.
    /// </summary>
    public Packet(int productID, short id, byte[] data)
    {
      this.productID = productID;
      this.id = id;
      this.data = data;
    }

    public bool ACK
    {
      // ACK and NACK compare only the id; ApplicationProtocol builds a fake ACK packet with this
      // id in USB mode.
      get { return this.ID == (int)ApplicationProtocol.L000.Pid_Ack_Byte; }
    }

    public bool NACK
    {
      get { return this.ID == (int)ApplicationProtocol.L000.Pid_Nack_Byte; }
    }

    public short ID
    {
      get { return this.id; }
    }

    public byte[] ByteData
    {
        get { return this.data; }
    }

    /// <summary>
    /// Any exception during decoding, such as a short buffer ending a BinaryReader read, is caught
    /// and yields null, so callers cannot tell a bad payload from an unsupported product.
    /// </summary>
    public object Data
    {
      get
      {
        try
        {
          switch (this.id)
          {
            case (int)ApplicationProtocol.A000.Pid_Product_Data:
              {
                return new ProductDataType(this.data);
              }
            case (int)ApplicationProtocol.L001.Pid_Records:
              {
                return new RecordsType(this.data);
              }
            case (int)ApplicationProtocol.L001.Pid_Trk_Hdr:
              {
                // Only four product ids get D311 headers; the listed others fall through to
                // default and return null like any unknown id.
                switch (this.productID)
                {
                  //products that use D311_TrackHeaderType
                  case 282: // Forerunner 305
                  case 283: // Forerunner 301
                  case 450: // Forerunner 205
                  case 484: // Forerunner 301 with bluetooth
                    return new D311_TrackHeaderType(this.data);

                  //products that don't use D311_TrackHeaderType
                  case 130: // Forerunner 201
                  case 248: // Forerunner 50
                  case 291: // eTrex Legend C
                  case 314: // GPSMAP 60CS
                  case 315: // GPSMAP 76
                  case 421: // Edge 305
                  case 177: // Geko 201
                  case 179: // 5.00 Foretrex 101, Foretrex 201
                  case 178: // eTrex Legend
                  default:
                    return null;
                }
              }
            case (int)ApplicationProtocol.L001.Pid_Trk_Data:
              {
                switch (this.productID)
                {
                  //products that use D301_TrackPointType
                  case 130: // Forerunner 201
                  case 282: // Forerunner 305
                  case 283: // Forerunner 301
                  case 248: // Forerunner 50
                  case 291: // eTrex Legend C
                  case 314: // GPSMAP 60CS
                  case 315: // GPSMAP 76
                  case 450: // Forerunner 205
                  case 421: // Edge 305
                  case 484: // Forerunner 301 with bluetooth
                  case 177: // Geko 201
                  case 179: // 5.00 Foretrex 101, Foretrex 201
                    {
                      //buffer sanity check
                      if (this.data.Length < 20)
                        throw(new Exception("Invalid packet data for D301_TrackPointType"));

                      //decode packet data
                      System.IO.MemoryStream dataStream = new System.IO.MemoryStream(this.data);
                      System.IO.BinaryReader dataReader = new System.IO.BinaryReader(dataStream);

                      GPSTrackPoint trackpoint = new GPSTrackPoint();
                      trackpoint.Latitude = DecodePosition(dataReader.ReadInt32());
                      trackpoint.Longitude = DecodePosition(dataReader.ReadInt32());
                      // Time is read unsigned into a long so time * 10000000 cannot overflow; each
                      // unit is one second of 10,000,000 ticks, so 60 gives one minute after
                      // trackPointEpoch, and 0xFFFFFFFF is kept as DateTime.MinValue.
                      long time = dataReader.ReadUInt32();
                      if (time != 0xFFFFFFFF)
                        trackpoint.Time = trackPointEpoch.AddTicks(time * 10000000).ToUniversalTime();
                      else
                        trackpoint.Time = DateTime.MinValue;
                      trackpoint.Altitude = dataReader.ReadSingle();

                      // Product 283 adds only a heart rate byte; 450 and 484 add distance, heart
                      // rate and cadence; other listed products stop after altitude.
                      if (this.productID == 283) //301
                      {
                         trackpoint.HeartBPM = dataReader.ReadByte();
                      }
                      else if (this.productID == 450 || this.productID == 484) //205
                      {
                         trackpoint.DistanceMeters = dataReader.ReadSingle();
                         // An exact 1e25 distance is stored as NaN instead of a number.
                         if (trackpoint.DistanceMeters == 1e25f)
                            trackpoint.DistanceMeters = Single.NaN;
                         trackpoint.HeartBPM = dataReader.ReadByte();
                         trackpoint.Cadence = dataReader.ReadByte();
                      }

                      return trackpoint;
                    }

                  //products that don't use D301_TrackPointType
                  case 178: // eTrex Legend
                  default:
                    return null;
                }
              }
            case (int)ApplicationProtocol.L001.Pid_Lap:
              {
                // Lap layout depends on the product: 282 uses D906, three others use D907, and
                // every other product gets null.
                switch (this.productID)
                {
                  case 282: // Forerunner 305
                    return new D906_LapType(this.data);
                  case 283: // Forerunner 301
                  case 450: // Forerunner 205
                  case 484: // FR301 bluetooth
                    return new D907_LapType(this.data);
                  // no other devices support lap packet type so nothing else matters
                  default:
                    return null;
                }
              }
            // Ids with no decoder return the raw payload array itself, not a copy.
            default:
              return this.ByteData;
          }
        }
        catch
        {
          return null;
        }
      }
    }

    public void DebugTrace()
    {
      // Writes the id name and hex id, then the payload as rows of eight bytes, each row showing
      // hex values and the same bytes as characters with control bytes replaced by spaces.
      System.Diagnostics.Trace.WriteLine("Packet ID: " + this.IDString() + " (0x" + this.id.ToString("X2") + ")");
      System.Diagnostics.Trace.WriteLine("Packet Data [length = " + this.data.Length.ToString() + "]:");
      int rCount = 0;
      string hex = "";
      string ascii = "";
      for (int i = 0; i < this.data.Length; i++)
      {
        if (rCount == 8)
        {
          // rCount reaches 8 only after eight bytes were added, so hex holds at least one entry
          // and the trailing ", " can be trimmed.
          System.Diagnostics.Trace.WriteLine("    " + hex.Substring(0, hex.Length-2) + "   '" + ascii + "'");
          rCount = 0;
          hex = "";
          ascii = "";
        }
        hex += "0x" + this.data[i].ToString("X2") + ", ";
        if (Char.IsControl((char)this.data[i]))
          ascii += " ";
        else
          ascii += (char)this.data[i];
        rCount++;
      }
      // Math.Max keeps Substring valid for an empty payload, which prints an empty row.
      System.Diagnostics.Trace.WriteLine("    " + hex.Substring(0, Math.Max(0, hex.Length-2)) + "   '" + ascii + "'");
      System.Diagnostics.Trace.WriteLine("--------------------------------------------------");
    }

    private string IDString()
    {
      // Searches the link and application enums in this order and returns the first name whose
      // value matches; values are cast to byte before comparing, so 990 compares as 222 while
      // 0xFE, 0xFF and 0xFD stay unchanged.
      Type[] types = { typeof(ApplicationProtocol.L000), 
                     typeof(ApplicationProtocol.L001), 
                     typeof(ApplicationProtocol.A000), 
                     typeof(ApplicationProtocol.A001) };

      foreach (Type t in types)
      {
        foreach (int value in Enum.GetValues(t))
        {
          if (this.id == (byte)value)
            return t.Name + "." + Enum.GetName(t, value);
        }
      }

      return "UNKNOWN ID";
    }

    public class ProductDataType
    {
      public int ProductID;
      public int SoftwareVersion;
      public string[] ProductDescription = new string[0];
      public string ProtocolInfo = "";

      public ProductDataType(byte[] data)
      {
        // Four bytes are required, though only the product id read below sits outside the try.
        if (data.Length < 4)
          throw(new Exception("Invalid packet data for ProductDataType"));

        System.IO.MemoryStream dataStream = new System.IO.MemoryStream(data);
        System.IO.BinaryReader dataReader = new System.IO.BinaryReader(dataStream);
        this.ProductID = dataReader.ReadInt16();
        try
        {
            this.SoftwareVersion = dataReader.ReadInt16();
            // The rest of the payload is read as data.Length - 4 characters and split on NUL into
            // description strings; if reading throws, fields not yet set keep their defaults and
            // the exception is swallowed. ProtocolInfo is never set here.
            this.ProductDescription = new String(dataReader.ReadChars(data.Length - 4)).Split('\0');
        }
        catch { }
      }
    }

    public class RecordsType
    {
      public int NumberOfPackets;

      public RecordsType(byte[] data)
      {
        if (data.Length < 2)
          throw(new Exception("Invalid packet data for RecordsType"));

        System.IO.MemoryStream dataStream = new System.IO.MemoryStream(data);
        System.IO.BinaryReader dataReader = new System.IO.BinaryReader(dataStream);
        // The count comes from the first two bytes as a little-endian signed short; any further
        // bytes are ignored.
        this.NumberOfPackets = dataReader.ReadInt16();
      }
    }

    public class D311_TrackHeaderType
    {
      public ushort Index;
      public bool TrackContinue = false;

      public D311_TrackHeaderType(byte[] data)
      {
        if (data.Length < 4)
          throw(new Exception("Invalid packet data for D311_TrackHeaderType"));

        System.IO.MemoryStream dataStream = new System.IO.MemoryStream(data);
        System.IO.BinaryReader dataReader = new System.IO.BinaryReader(dataStream);
        this.Index = dataReader.ReadUInt16();
        ushort trackDone = dataReader.ReadUInt16();
        // TrackContinue is set only when the second word is 0x7FFF and Index is not 250; any other
        // combination leaves it false.
        if (trackDone == 0x7FFF && this.Index != 250)
          this.TrackContinue = true;                
      }
    }


    public class D906_LapType
    {
      public DateTime StartTime;
      public double Duration;
      public double Distance;
      public double StartLatitude;
      public double StartLongitude;
      public double EndLatitude;
      public double EndLongitude;
      public int Calories;
      public int TrackIndex;

      /// <summary>
      /// Reads 31 bytes in fixed order with no length check; a shorter payload throws
      /// EndOfStreamException, which Data turns into null.
      /// </summary>
      public D906_LapType(byte[] data)
      {
        System.IO.MemoryStream dataStream = new System.IO.MemoryStream(data);
        System.IO.BinaryReader dataReader = new System.IO.BinaryReader(dataStream);

        long time = dataReader.ReadUInt32();
        this.StartTime = trackPointEpoch.AddTicks(time * 10000000).ToUniversalTime();
        uint duration = dataReader.ReadUInt32();
        // Duration arrives in hundredths, so 12345 becomes 123.45.
        this.Duration = duration / 100.0; //divide away 2 decimal place precision
        this.Distance = dataReader.ReadSingle();
        this.StartLatitude = DecodePosition(dataReader.ReadInt32());
        this.StartLongitude = DecodePosition(dataReader.ReadInt32());
        this.EndLatitude = DecodePosition(dataReader.ReadInt32());
        this.EndLongitude = DecodePosition(dataReader.ReadInt32());
        this.Calories = dataReader.ReadUInt16();
        this.TrackIndex = dataReader.ReadByte(); // 0x00 or 0x01 for 305
      }
    }

    public class D907_LapType
    {
      public DateTime StartTime;
      public double Duration;
      public double Distance;
      public double StartLatitude;
      public double StartLongitude;
      public double EndLatitude;
      public double EndLongitude;
      public int Calories;
      public int TrackIndex;
      public bool Rest;

      /// <summary>
      /// D907 skips two leading shorts, four bytes after distance and two bytes after calories, and
      /// reads Rest from the following byte; TrackIndex is fixed at -2 rather than read.
      /// </summary>
      public D907_LapType(byte[] data)
      {
        System.IO.MemoryStream dataStream = new System.IO.MemoryStream(data);
        System.IO.BinaryReader dataReader = new System.IO.BinaryReader(dataStream);
        dataReader.ReadInt16();
        dataReader.ReadInt16();
        TrackIndex = -2;
        long time = dataReader.ReadUInt32();
        this.StartTime = trackPointEpoch.AddTicks(time * 10000000).ToUniversalTime();
        uint duration = dataReader.ReadUInt32();
        this.Duration = duration / 100.0; //divide away 2 decimal place precision
        this.Distance = dataReader.ReadSingle();
        dataReader.ReadBytes(4); //NOT USED
        this.StartLatitude = DecodePosition(dataReader.ReadInt32());
        this.StartLongitude = DecodePosition(dataReader.ReadInt32());
        this.EndLatitude = DecodePosition(dataReader.ReadInt32());
        this.EndLongitude = DecodePosition(dataReader.ReadInt32());
        this.Calories = dataReader.ReadInt16();
        dataReader.ReadByte();
        dataReader.ReadByte();
        // Only a value of 1 marks a rest lap; any other byte leaves Rest false.
        byte rest = dataReader.ReadByte();
        this.Rest = rest == 1 ? true:false;
      }
    }
    /// <summary>
    /// 0x7FFFFFFF is mapped to negative infinity instead of being scaled; every other value,
    /// including negatives, is multiplied by semicircleToDegrees.
    /// </summary>
    private static double DecodePosition(int posVal)
    {
      if (posVal == 0x7FFFFFFF)
        return Double.NegativeInfinity;
      else
        return ((double)posVal) * semicircleToDegrees;
    }
  }
}
