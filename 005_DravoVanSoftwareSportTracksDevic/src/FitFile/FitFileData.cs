/*
 * Decodes a FIT stream into typed records. The constructor checks the header and reads the data
 * block, then Decode walks it one record at a time. Definition records fill a 16-slot table of
 * message layouts by local type, and each data record is read against the layout stored for its
 * local type. Field values become doubles keyed by field number, with invalid values left out, and
 * CreateRecord scales them into objects for five global message numbers. Records must be read in
 * file order, because the definition table and lastTimestamp carry state from one record to the
 * next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI.FitFile
{
  /// <summary>
  /// Decodes a FIT binary file into its lap, record, event, device and weight scale messages, in
  /// file order. Other messages, array and string fields and developer fields are skipped.
  /// </summary>
  public class FitFileData
  {
    /// <summary>
    /// Cast from the byte of event field 0; a missing field gives INVALID, and an unlisted byte
    /// keeps its number as an unnamed value.
    /// </summary>
    public enum Events : byte
    {
      TIMER = 0,
      WORKOUT = 3,
      WORKOUT_STEP = 4,
      POWER_DOWN = 5,
      POWER_UP = 6,
      OFF_COURSE = 7,
      SESSION = 8,
      LAP = 9,
      COURSE_POINT = 10,
      BATTERY = 11,
      RECOVERY_HR = 21,
      BATTERY_LOW = 22,
      ACTIVITY = 26,
      LENGTH = 28,
      USER_MARKER = 32,
      INVALID = 0xFF
    }

    /// <summary>
    /// Cast from event field 1, INVALID when missing; the importer acts only on START and the four
    /// STOP kinds.
    /// </summary>
    public enum EventTypes : byte
    {
      START = 0,
      STOP = 1,
      MARKER = 3,
      STOP_ALL = 4,
      STOP_DISABLE = 8,
      STOP_DISABLE_ALL = 9,
      INVALID = 0xFF
    }

    /// <summary>
    /// Cast from lap field 23, ACTIVE when missing; REST marks the imported lap as rest.
    /// </summary>
    public enum LapIntensity : byte
    {
      ACTIVE = 0,
      REST = 1,
      WARMUP = 2,
      COOLDOWN = 3,
      INVALID = 0xFF
    }

    public enum SportType : byte
    {
      GENERIC = 0,
      RUNNING = 1,
      CYCLING = 2,
      TRANSITION = 3,
      FITNESS_EQUIPMENT = 4,
      SWIMMING = 5,
      TRAINING = 10,
      WALKING = 11,
      CROSS_COUNTRY_SKIING = 12,
      ALPINE_SKIING = 13,
      ROWING = 15,
      HIKING = 17,
      MULTISPORT = 18,
      PADDLING = 19,
      INVALID = 0xFF
    }

    // Global message numbers of the FIT profile
    private const int MesgLap = 19;
    private const int MesgRecord = 20;
    private const int MesgEvent = 21;
    private const int MesgDeviceInfo = 23;
    private const int MesgWeightScale = 30;
    /// <summary>
    /// Holds the message time in any message; ReadMessage also stores a compressed-header time
    /// under it, so CreateRecord reads every record time the same way.
    /// </summary>
    private const byte FieldTimestamp = 253;

    /// <summary>
    /// FIT times count seconds from this moment.
    /// </summary>
    private static readonly DateTime FitEpoch = new DateTime(1989, 12, 31, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Bytes of one value of each base type, by its number; 0 for strings and byte arrays.
    /// </summary>
    private static readonly int[] BaseTypeSizes = { 1, 1, 1, 2, 2, 4, 4, 0, 4, 8, 1, 2, 4, 0, 8, 8, 8 };

    /// <summary>
    /// Size is the byte count declared for the field in the message; it can differ from the base
    /// type's size, and the field is then skipped.
    /// </summary>
    private class FieldDefinition
    {
      public byte Number;
      public int Size;
      public byte BaseType;
    }

    private class MessageDefinition
    {
      public int GlobalNumber;
      public bool BigEndian;
      public FieldDefinition[] Fields;
      /// <summary>
      /// Only summed so that ReadMessage can skip those bytes.
      /// </summary>
      public int DeveloperFieldsSize;
    }

    private IList<IDataRecord> records = new List<IDataRecord>();
    /// <summary>
    /// Indexed by local type 0 to 15; a new definition for a local type replaces the old one.
    /// </summary>
    private MessageDefinition[] definitions = new MessageDefinition[16];
    // Last full timestamp seen; compressed record headers hold an offset from it.
    private uint lastTimestamp = 0;

    /// <summary>
    /// Reads the whole file from the stream; throws InvalidDataException when it is no FIT file.
    /// </summary>
    public FitFileData(Stream stream)
    {
      BinaryReader reader = new BinaryReader(stream);
      // BinaryReader reads little-endian, and the header fields are read in the order they are
      // stored.
      int headerSize = reader.ReadByte();
      reader.ReadByte();   // protocol version
      reader.ReadUInt16(); // profile version
      uint dataSize = reader.ReadUInt32();
      string signature = Encoding.ASCII.GetString(reader.ReadBytes(4));
      if (headerSize < 12 || signature != ".FIT")
        throw new InvalidDataException("The data is not a FIT file.");
      // Skips whatever the header holds beyond its first 12 bytes, e.g. 2 bytes for a 14-byte
      // header.
      reader.ReadBytes(headerSize - 12); // header CRC
      byte[] data = reader.ReadBytes((int)dataSize);
      // ReadBytes returns fewer bytes at the end of the stream instead of throwing, hence this
      // check.
      if (data.Length < dataSize)
        throw new EndOfStreamException();
      Decode(data);
    }

    public IList<IDataRecord> Records
    {
      get { return records; }
    }

    private void Decode(byte[] data)
    {
      int pos = 0;
      while (pos < data.Length)
      {
        // Bit 7 set means a data record with a compressed time, else bit 6 means a definition (bit
        // 5 flags developer fields), else a normal data record with its local type in the low 4
        // bits.
        byte header = data[pos++];
        if ((header & 0x80) != 0)
        {
          // Compressed timestamp header: local type in bits 5-6, seconds in bits 0-4 that roll
          // over the low 5 bits of the last timestamp.
          uint offset = (uint)(header & 0x1F);
          // Example: last 1000 has low bits 8 and base 992; offset 12 gives 1004, while offset 3
          // gives 995 and, being below 8, rolls over to 1027.
          uint timestamp = (lastTimestamp & ~0x1Fu) + offset;
          if (offset < (lastTimestamp & 0x1F))
            timestamp += 0x20;
          lastTimestamp = timestamp;
          pos = ReadMessage(data, pos, Definition((header >> 5) & 0x03), timestamp);
        }
        else if ((header & 0x40) != 0)
          pos = ReadDefinition(data, pos, header & 0x0F, (header & 0x20) != 0);
        else
          pos = ReadMessage(data, pos, Definition(header & 0x0F), null);
      }
    }

    private MessageDefinition Definition(int localType)
    {
      // A data record before any definition of its local type throws.
      if (definitions[localType] == null)
        throw new InvalidDataException("FIT message without definition.");
      return definitions[localType];
    }

    /// <summary>
    /// Layout: a reserved byte, a byte that is 1 for big-endian, the 2-byte global number in that
    /// order, a field count, then 3 bytes per field: number, size, base type.
    /// </summary>
    private int ReadDefinition(byte[] data, int pos, int localType, bool hasDeveloperFields)
    {
      MessageDefinition definition = new MessageDefinition();
      pos++; // reserved
      definition.BigEndian = data[pos++] == 1;
      definition.GlobalNumber = (int)ReadRaw(data, pos, 2, definition.BigEndian);
      pos += 2;
      definition.Fields = new FieldDefinition[data[pos++]];
      for (int i = 0; i < definition.Fields.Length; i++)
      {
        FieldDefinition field = new FieldDefinition();
        field.Number = data[pos];
        field.Size = data[pos + 1];
        field.BaseType = data[pos + 2];
        definition.Fields[i] = field;
        pos += 3;
      }
      if (hasDeveloperFields)
      {
        int count = data[pos++];
        for (int i = 0; i < count; i++)
        {
          // Only the size byte, the second of each developer field's 3, is kept.
          definition.DeveloperFieldsSize += data[pos + 1];
          pos += 3;
        }
      }
      definitions[localType] = definition;
      return pos;
    }

    /// <summary>
    /// Advances by each field's declared size even when its value is rejected, so the next field
    /// and record stay aligned.
    /// </summary>
    private int ReadMessage(byte[] data, int pos, MessageDefinition definition, uint? timestamp)
    {
      IDictionary<byte, double> values = new Dictionary<byte, double>();
      foreach (FieldDefinition field in definition.Fields)
      {
        double value;
        if (ReadValue(data, pos, field, definition.BigEndian, out value))
          values[field.Number] = value;
        pos += field.Size;
      }
      pos += definition.DeveloperFieldsSize;

      // A full timestamp resets the base for later compressed headers; a compressed time fills in
      // field 253 only when the message lacks it.
      if (values.ContainsKey(FieldTimestamp))
        lastTimestamp = (uint)values[FieldTimestamp];
      else if (timestamp.HasValue)
        values[FieldTimestamp] = timestamp.Value;

      IDataRecord record = CreateRecord(definition.GlobalNumber, values);
      // Unknown global numbers give null and are dropped; their bytes were still consumed.
      if (record != null)
        records.Add(record);
      return pos;
    }

    private static IDataRecord CreateRecord(int globalNumber, IDictionary<byte, double> values)
    {
      switch (globalNumber)
      {
        case MesgRecord:
          RecordData point = new RecordData();
          // Times come from the values through Time, so a missing field gives MinValue, which the
          // importer uses to skip the record.
          point.Timestamp = Time(values, FieldTimestamp);
          point.Position = Location(values, 0, 1);
          point.AltitudeMeters = (float)Altitude(values, 2);
          if (float.IsNaN(point.AltitudeMeters))
            point.AltitudeMeters = (float)Altitude(values, 78); // enhanced altitude
          point.HeartRateBpm = (float)Value(values, 3);
          point.CadenceRpm = (float)Value(values, 4);
          // Example: 123456 gives 1234.56 m; a missing value stays NaN and the importer leaves it
          // out.
          point.DistanceMeters = Value(values, 5) / 100.0;
          point.PowerWatts = (float)Value(values, 7);
          return point;

        case MesgLap:
          LapData lap = new LapData();
          // Lap start comes from field 2, not from the message time.
          lap.StartTime = Time(values, 2);
          lap.StartLocation = Location(values, 3, 4);
          lap.EndLocation = Location(values, 5, 6);
          lap.TotalElapsedTime = Seconds(values, 7);
          lap.TotalTimerTime = Seconds(values, 8);
          // Missing distance, calories, ascent and descent read as 0, so the importer's lap sums
          // stay numbers.
          lap.DistanceMeters = ValueOr(values, 9, 0.0) / 100.0;
          lap.Calories = (float)ValueOr(values, 11, 0.0);
          lap.AvgSpeedMetersPerSecond = Value(values, 13) / 1000.0;
          lap.MaxSpeedMetersPerSecond = Value(values, 14) / 1000.0;
          lap.AvgHeartRateBpm = (float)Value(values, 15);
          lap.MaxHeartRateBpm = (float)Value(values, 16);
          lap.AvgCadenceRpm = (float)Value(values, 17);
          lap.MaxCadenceRpm = (float)Value(values, 18);
          lap.AvgPowerWatts = (float)Value(values, 19);
          lap.MaxPowerWatts = (float)Value(values, 20);
          lap.AscendMeters = ValueOr(values, 21, 0.0);
          lap.DescendMeters = ValueOr(values, 22, 0.0);
          lap.Intensity = (LapIntensity)(byte)ValueOr(values, 23, (double)LapIntensity.ACTIVE);
          lap.SportType = (SportType)(byte)ValueOr(values, 25, (double)SportType.GENERIC);
          return lap;

        case MesgEvent:
          EventData eventData = new EventData();
          eventData.Timestamp = Time(values, FieldTimestamp);
          eventData.Event = (Events)(byte)ValueOr(values, 0, (double)Events.INVALID);
          eventData.EventType = (EventTypes)(byte)ValueOr(values, 1, (double)EventTypes.INVALID);
          if (values.ContainsKey(3))
            eventData.Data = (UInt32)values[3];
          return eventData;

        case MesgDeviceInfo:
          // No field of the message is kept.
          return new DeviceData();

        case MesgWeightScale:
          WeightScaleData weight = new WeightScaleData();
          weight.Timestamp = Time(values, FieldTimestamp);
          // 0xFFFE marks a weight the scale was still measuring.
          if (values.ContainsKey(0) && values[0] != 0xFFFE)
            weight.WeightKilograms = values[0] / 100.0;
          // A missing body fat value gives NaN.
          weight.BodyFatPercentage = Value(values, 1) / 100.0;
          return weight;
      }
      return null;
    }

    private static double Value(IDictionary<byte, double> values, byte field)
    {
      return ValueOr(values, field, double.NaN);
    }

    private static double ValueOr(IDictionary<byte, double> values, byte field, double missing)
    {
      double value;
      return values.TryGetValue(field, out value) ? value : missing;
    }

    private static DateTime Time(IDictionary<byte, double> values, byte field)
    {
      // Example: 1000 gives FitEpoch plus 1000 seconds.
      return values.ContainsKey(field) ? FitEpoch.AddSeconds(values[field]) : DateTime.MinValue;
    }

    /// <summary>
    /// Times are stored in milliseconds.
    /// </summary>
    private static TimeSpan Seconds(IDictionary<byte, double> values, byte field)
    {
      // Example: 3,600,000 gives one hour; a missing value gives zero.
      return TimeSpan.FromMilliseconds(ValueOr(values, field, 0.0));
    }

    /// <summary>
    /// Altitudes are stored as (meters + 500) * 5.
    /// </summary>
    private static double Altitude(IDictionary<byte, double> values, byte field)
    {
      // Example: 2600 gives 520 - 500 = 20 m; a missing value stays NaN.
      return Value(values, field) / 5.0 - 500.0;
    }

    /// <summary>
    /// Positions are stored in semicircles: 2^31 of them make 180 degrees.
    /// </summary>
    private static IGPSLocation Location(IDictionary<byte, double> values, byte latitudeField, byte longitudeField)
    {
      if (!values.ContainsKey(latitudeField) || !values.ContainsKey(longitudeField))
        return null;
      // Example: 2^30 semicircles give 90 degrees; negative values from sign-extended fields give
      // negative degrees.
      double degreesPerSemicircle = 180.0 / 2147483648.0;
      return new GPSLocation((float)(values[latitudeField] * degreesPerSemicircle), (float)(values[longitudeField] * degreesPerSemicircle));
    }

    /// <summary>
    /// Reads one numeric field; false for an invalid value, a string, byte array or array field.
    /// </summary>
    private static bool ReadValue(byte[] data, int pos, FieldDefinition field, bool bigEndian, out double value)
    {
      value = double.NaN;
      // Only the low 5 bits pick the base type; an array field declares a multiple of the base
      // size, so the exact size check rejects it.
      int baseType = field.BaseType & 0x1F;
      if (baseType >= BaseTypeSizes.Length || BaseTypeSizes[baseType] == 0 || BaseTypeSizes[baseType] != field.Size)
        return false;
      ulong raw = ReadRaw(data, pos, field.Size, bigEndian);
      // Example: size 2 gives 0xFFFF; size 8 is special because shifting a ulong by 64 does not
      // clear it.
      ulong allOnes = field.Size == 8 ? ulong.MaxValue : (1UL << (8 * field.Size)) - 1;
      switch (baseType)
      {
        case 1: case 3: case 5: case 14: // signed: invalid is the largest positive value
          // Example: for size 2 this is 0x7FFF.
          if (raw == allOnes >> 1)
            return false;
          int shift = 64 - 8 * field.Size;
          // Sign extension: for size 2, raw 0xFFFE shifted left 48 and back gives -2.
          value = (double)((long)(raw << shift) >> shift);
          return true;
        case 8:
          if (raw == allOnes)
            return false;
          // The 4 raw bits become a float; BitConverter uses the same byte order on both calls.
          value = BitConverter.ToSingle(BitConverter.GetBytes((uint)raw), 0);
          return true;
        case 9:
          if (raw == allOnes)
            return false;
          value = BitConverter.Int64BitsToDouble((long)raw);
          return true;
        case 10: case 11: case 12: case 16: // unsigned with zero as invalid
          // Zero is the invalid value for these types.
          if (raw == 0)
            return false;
          value = (double)raw;
          return true;
        default: // enum and unsigned
          if (raw == allOnes)
            return false;
          value = (double)raw;
          return true;
      }
    }

    private static ulong ReadRaw(byte[] data, int pos, int size, bool bigEndian)
    {
      ulong raw = 0;
      for (int i = 0; i < size; i++)
      {
        // Builds the value most significant byte first; little-endian bytes 0x34 0x12 give 0x1234.
        int index = bigEndian ? pos + i : pos + size - 1 - i;
        raw = (raw << 8) | data[index];
      }
      return raw;
    }
  }
}
