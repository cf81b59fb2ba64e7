/*
 * Converts a numeric time series to and from XML, either as one Entry element per point with time
 * and value attributes or as a base64 CDATA block inside a TrackData element. ReadXml clears the
 * series and tries the binary block first, falling back to Entry elements, while WriteXml picks
 * the format from its flag. The binary writer chooses the smallest value type that fits all
 * values. It then cuts the points into segments of at most 255 entries, each with an absolute
 * start time and one-byte offsets, ended by a zero start time. The reader handles that segmented
 * layout (version 4) and an older flat layout with one start time and a point count.
 */
using System;
using System.Xml;
using DravoVanSoftware.Common.Data;
using System.Diagnostics;
using DravoVanSoftware.SportTracks.Util;
using System.IO;

namespace DravoVanSoftware.SportTracks.IO
{
   class NumericTimeDataSeriesIO
   {
      /// <summary>
      /// Element and attribute names shared by the reader and the writer, so both sides must keep
      /// them equal.
      /// </summary>
      class xmlTags
      {
         public const string time = "time";
         public const string value = "value";
         public const string version = "version";
         public const string Entry = "Entry";
         public const string TrackData = "TrackData";
      }

      /// <summary>
      /// Code stored as the first byte of the binary block; it fixes how many bytes each value
      /// takes: 1, 2 or 4.
      /// </summary>
      enum  BinaryValueType {Byte=1,UInt16=2,Single=3};
      

      /// <summary>
      /// Binary start times are whole seconds counted from this UTC instant.
      /// </summary>
      static DateTime trackDataTimeEpoch = new DateTime(1990,1,1,0,0,0,DateTimeKind.Utc);
      /// <summary>
      /// Written as the version attribute; the reader treats version 4 as the segmented layout, so
      /// the two must stay in step.
      /// </summary>
      static int trackDataVersion = 4;

      /// <summary>
      /// Returns false and leaves the series empty if anything throws, such as a malformed time
      /// attribute; otherwise it returns true, even when there are no Entry elements and no track
      /// data.
      /// </summary>
      public static bool ReadXml(INumericTimeDataSeries dataSeries, XmlDocument xmlDoc,
         XmlNamespaceManager nsmgr, XmlElement node)
      {
         dataSeries.Clear();
         try {
            // Look for binary data first.
            if (!ReadBinary(dataSeries, xmlDoc, nsmgr, node)) {
               XmlNodeList nodeList = node.SelectNodes("ns:Entry", nsmgr);
               foreach (XmlElement entryNode in nodeList) {
                  DateTime time = XmlConvert.ToDateTime(entryNode.GetAttribute(xmlTags.time), XmlDateTimeSerializationMode.Utc);
                  // Entries whose value comes back as NaN, the default passed here, are skipped
                  // rather than added.
                  double value = XmlUtils.ReadAttrib(entryNode, xmlTags.value, double.NaN);
                  if (!Double.IsNaN(value))
                     dataSeries.Add(time, (float)value);
               }
            }
             
            return true;
         } catch (Exception e) {
            dataSeries.Clear();
            return false;
         }
      }

      public static void WriteXml(INumericTimeDataSeries dataSeries, XmlDocument xmlDoc, XmlElement node, 
         bool bBinary)
      {
         if (bBinary) {
            WriteBinary(dataSeries, xmlDoc, node);
         } else {
            foreach (ITimeValueEntry<Single> point in dataSeries) {
               XmlElement entryNode = xmlDoc.CreateElement(xmlTags.Entry);
               node.AppendChild(entryNode);
               entryNode.SetAttribute(xmlTags.time, XmlConvert.ToString(dataSeries.EntryDateTime(point), XmlDateTimeSerializationMode.Utc));
               entryNode.SetAttribute(xmlTags.value, XmlConvert.ToString(point.Value));
            }
         }
      }

      /// <summary>
      /// Returns false only when there is no TrackData child, which sends ReadXml to the Entry
      /// fallback; once track data is found it returns true even if reading the points stops part
      /// way.
      /// </summary>
      static private bool ReadBinary(INumericTimeDataSeries dataSeries, XmlDocument xmlDoc,
         XmlNamespaceManager nsmgr, XmlElement node)
      {
         XmlElement trackData = (XmlElement)node.SelectSingleNode("ns:" + xmlTags.TrackData, nsmgr);
         if (trackData == null)
            return false;
         int version = XmlConvert.ToInt32(trackData.GetAttribute(xmlTags.version));
         // The encoded bytes are expected in the first child, as a CDATA section like the one
         // WriteBinary produces.
         XmlCDataSection cDataNode = (XmlCDataSection)trackData.FirstChild;
         byte[] data = Convert.FromBase64String(cDataNode.Data);
         if (version == 4)
            return ReadBinarySegments(version, dataSeries, data);

         // Older flat layout: a type byte, Int64 start seconds and an Int64 point count, then for
         // each point an offset from the start time and a value.
         using (MemoryStream stream = new MemoryStream(data)) {
            using (BinaryReader reader = new BinaryReader(stream)) {
               try {
                  BinaryValueType valueType = (BinaryValueType)reader.ReadByte();
                  Int64 t = reader.ReadInt64();
                  DateTime time = trackDataTimeEpoch;
                  time = time.AddSeconds(t);
                  Int64 count = reader.ReadInt64();
                  Int64 dt = 0;
                  for (Int64 i = 0; i < count; i++) {
                     try {
                        // Each offset is measured from the single start time, not from the
                        // previous point, so offsets 0, 5, 12 give start+0s, start+5s and
                        // start+12s.
                        DateTime pointTime = time;
                        // Read the new point.
                        if (version == 1) {
                           // In version 1, time deltas were stored in 16 bits.
                           dt = reader.ReadUInt16();
                        } else {
                           dt = reader.ReadUInt32();
                        }
                        pointTime = pointTime.AddSeconds(dt);
                        float value = float.NaN;
                        // A type byte outside the three known codes reads no value bytes and
                        // leaves NaN, so the point is not added.
                        switch (valueType) {
                           case BinaryValueType.Byte:
                              value = reader.ReadByte();
                              break;
                           case BinaryValueType.UInt16:
                              value = reader.ReadUInt16();
                              break;
                           case BinaryValueType.Single:
                              value = reader.ReadSingle();
                              break;
                        }
                        // Points earlier than the last point already in the series are dropped so
                        // the series stays in time order; points at an equal time are still added.
                        bool add = !float.IsNaN(value);
                        if (dataSeries.Count > 0) {
                           DateTime previous = dataSeries.EntryDateTime(dataSeries[dataSeries.Count - 1]);
                           if (previous > pointTime)
                              add = false;
                        }
                        if (add)
                           dataSeries.Add(pointTime, value);
                     } catch (Exception e) {
                        throw e;
                     }
                  }
               } catch (Exception e) {
                  // A read error, such as running past the end of the data, ends the loop; the
                  // points read so far are kept and the method still returns true.
                  Trace.WriteLine(e.StackTrace);
               }
            }
         }
         return true;
      }

      /// <summary>
      /// Segmented layout: a type byte, then segments each holding Int64 start seconds, an entry
      /// count byte, a sequential flag byte and the entries, ended by a start value of zero.
      /// </summary>
      static private bool ReadBinarySegments(int version, INumericTimeDataSeries dataSeries, byte[] data)
      {
         using (MemoryStream stream = new MemoryStream(data)) {
            using (BinaryReader reader = new BinaryReader(stream)) {
               try {
                  BinaryValueType valueType = (BinaryValueType)reader.ReadByte();
                  Int64 t = reader.ReadInt64();
                  while (t != 0) {
                     DateTime time = trackDataTimeEpoch;
                     time = time.AddSeconds(t);

                     byte numEntries = reader.ReadByte();
                     // When this flag is 1 the entries carry no offsets, and each entry falls one
                     // second after the one before it; when it is 0 each entry has its own
                     // one-byte offset from the segment start.
                     byte deltasAreSequential = reader.ReadByte();

                     Int64 dt = 0;
                     for (byte i = 0; i < numEntries; i++) {
                        try {
                           DateTime pointTime = time;
                           // Read the new point.
                           if (deltasAreSequential == 0) {
                              dt = reader.ReadByte();
                           }
                           pointTime = pointTime.AddSeconds(dt);
                           float value = float.NaN;
                           switch (valueType) {
                              case BinaryValueType.Byte:
                                 value = reader.ReadByte();
                                 break;
                              case BinaryValueType.UInt16:
                                 value = reader.ReadUInt16();
                                 break;
                              case BinaryValueType.Single:
                                 value = reader.ReadSingle();
                                 break;
                           }
                           bool add = !float.IsNaN(value);
                           if (dataSeries.Count > 0) {
                              DateTime previous = dataSeries.EntryDateTime(dataSeries[dataSeries.Count - 1]);
                              if (previous > pointTime)
                                 add = false;
                           }
                           if (add)
                              dataSeries.Add(pointTime, value);
                           // The offset advances after every entry, added or not, so three
                           // sequential entries in a segment starting at T land at T, T+1s and
                           // T+2s.
                           if (deltasAreSequential == 1) {
                              dt++;
                           }
                        } catch (Exception e) {
                           throw e;
                        }
                     }

                     // A zero here, as WriteBinary writes after its last segment, ends the loop.
                     t = reader.ReadInt64();
                  }
               } catch (Exception e) {
               }
            }
         }

         // A truncated block also reaches here, because errors are swallowed above, so the method
         // returns true and keeps whatever points were added before the error.
         return true;
      }


      /// <summary>
      /// Writes one segment covering the inclusive index range startIndex to endIndex; WriteBinary
      /// keeps the count at most 255 and every offset from the first entry at most 255 so each fits
      /// in a byte.
      /// </summary>
      static private void FlushSegment(
         BinaryWriter writer,
         BinaryValueType valueType,
         INumericTimeDataSeries dataSeries,
         int startIndex, 
         int endIndex)
      {
         if (startIndex > endIndex)
            return;

         uint dt = dataSeries[startIndex].ElapsedSeconds;
         // The header stores an absolute time, the series start plus the first entry's elapsed
         // seconds, as whole seconds since the epoch; the cast drops any fraction.
         DateTime time = dataSeries.StartTime.AddSeconds(dt);

         TimeSpan span = time - trackDataTimeEpoch;
         Int64 t = (Int64)span.TotalSeconds;

         writer.Write(t);

         byte numEntries = (byte)(endIndex - startIndex + 1);
         writer.Write(numEntries);

         // Contiguous means exactly one point per second with no gaps: elapsed 100, 101, 102 gives
         // 3 entries over 102-100+1 = 3 seconds, and the reader then rebuilds the times from the
         // count alone.
         bool isContiguous = ((!dataSeries.AllowMultipleAtSameTime) && (numEntries == dataSeries[endIndex].ElapsedSeconds - dt + 1));
         if (!isContiguous)
            writer.Write((byte)0);
         else
            writer.Write((byte)1);

         for (int i = startIndex; i <= endIndex; i++) {
            ITimeValueEntry<Single> point = dataSeries[i];
            if (!isContiguous) {
               // Offset from the segment's first entry; it fits in a byte because WriteBinary
               // restarts the segment before an offset could pass 255.
               byte deltaTime = (byte)(point.ElapsedSeconds - dt);
               writer.Write(deltaTime);
            }
            // Values are cast to the type chosen in WriteBinary, whose scan made sure that every
            // value fits that type.
            switch (valueType) {
               case BinaryValueType.Byte:
                  writer.Write((byte)point.Value);
                  break;
               case BinaryValueType.UInt16:
                  writer.Write((UInt16)point.Value);
                  break;
               case BinaryValueType.Single:
                  writer.Write((Single)point.Value);
                  break;
            }
         }

      }

      /// <summary>
      /// An empty or null series adds no TrackData element, so reading it back takes the Entry
      /// fallback and yields an empty series.
      /// </summary>
      static private void WriteBinary(INumericTimeDataSeries dataSeries, XmlDocument xmlDoc, XmlElement node)
      {
         // Save the overhead of the track data if the list is empty
         if ((dataSeries == null) || (dataSeries.Count == 0))
            return;

         using (MemoryStream stream = new MemoryStream()) {
            using (BinaryWriter writer = new BinaryWriter(stream)) {
               // We want to save the track data in the most compact fashion possible,
               // so some effort is made to analyze the data before writing it out
               // in binary format.
               BinaryValueType valueType = BinaryValueType.Byte;
               // Picks the narrowest type that fits all values: 3 and 200 stay Byte, adding 300
               // moves to UInt16, and any negative, fractional, NaN or over-65535 value moves to
               // Single and ends the scan.
               for (int i = 0; i < dataSeries.Count && valueType != BinaryValueType.Single; i++) {
                  Single v = dataSeries[i].Value;
                  // Save as an integer type if it looks like an integer and is between 0-65535
                  if (v < 0 || v > 65535 || (Math.Floor(v) != v))
                     valueType = BinaryValueType.Single;
                  else if ((valueType == BinaryValueType.Byte) && (v > 255)) {
                     valueType = BinaryValueType.UInt16;
                  }
               }
               writer.Write((byte)valueType);

               DateTime time = dataSeries.StartTime;

               // iFirst is the point being examined; the open segment runs from iSegmentStart to
               // iFirst-1, and deltaStart is the elapsed seconds of that segment's first point.
               int iFirst = 0;
               int iSegmentStart = 0;
               uint deltaStart = dataSeries[0].ElapsedSeconds;
               uint lastDelta = dataSeries[0].ElapsedSeconds;
               iFirst++;
               for (; iFirst < dataSeries.Count; iFirst++) {
                  // A point more than 255 seconds from the segment start, or a segment already
                  // holding 255 points, forces a flush so offsets and counts fit in a byte; an
                  // elapsed value below deltaStart wraps the unsigned difference and also forces
                  // one.
                  uint m1 = dataSeries[iFirst].ElapsedSeconds;

                  // If we're out of range, we'll have to flush.
                  bool restartSegment = ((m1-deltaStart> 255) || (iFirst-iSegmentStart > 254));

                  // If the points are arranged in a grid, we can encode it in a much smaller format.
                  if (!restartSegment && !dataSeries.AllowMultipleAtSameTime && (iFirst-iSegmentStart > 10) && m1-lastDelta>1 && 
                    ((iFirst-1) - iSegmentStart == (long)(dataSeries[iFirst - 1].ElapsedSeconds - deltaStart)))
                     restartSegment = true;

                  // The grid rule flushes a run of more than ten one-per-second points as soon as
                  // a gap of over a second follows, so the run is written as a sequential segment
                  // without per-entry offsets; elapsed 0 to 11 then 15 flushes points 0 to 11 as
                  // one 12-entry segment.
                  if (restartSegment) {
                     FlushSegment(writer, valueType, dataSeries, iSegmentStart, iFirst-1);
                     iSegmentStart = iFirst;
                     // Start a new segment
                     deltaStart = dataSeries[iFirst].ElapsedSeconds;
                  }

                  lastDelta = m1;
               
               }
               // Flushes the last open segment; iFirst equals Count here, so it runs through the
               // final point, and a one-point series gives a single one-entry segment.
               FlushSegment(writer, valueType, dataSeries, iSegmentStart, iFirst-1);

               // All done, write a termination sequence
               writer.Write((Int64)0);

               XmlElement trackData = xmlDoc.CreateElement(xmlTags.TrackData);
               // Version 4 tells ReadBinary to use the segmented layout, and the base64 text goes
               // in as the element's first child, which is where ReadBinary looks for it.
               trackData.SetAttribute(xmlTags.version, XmlConvert.ToString(trackDataVersion));
               node.AppendChild(trackData);
               byte[] bytes = stream.ToArray();
               trackData.AppendChild(xmlDoc.CreateCDataSection(Convert.ToBase64String(bytes, 0, bytes.Length)));

            }
         }
      }
   }
}
