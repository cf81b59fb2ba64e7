/*
 * Converts a GPS route to and from XML in two forms. The text form is one Entry element per point,
 * with time, lat, lon and an optional ele attribute. The binary form is a TrackData element whose
 * CDATA holds Base64 of packed data. ReadXml clears the route, tries the TrackData form first and
 * falls back to Entry elements only when no TrackData child exists. WriteXml emits the Entry form,
 * or the version 4 binary form through WriteBinary and FlushSegment.
 */
using System;
using System.Xml;
using System.IO;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.IO
{
    class GPSRouteIO
    {
        /// <summary>
        /// Zero point of every binary timestamp: stored times are whole seconds after midnight UTC
        /// of 1 January 1990, so a stored 86400 reads back as 2 January 1990.
        /// </summary>
        private static DateTime trackDataTimeEpoch = new System.DateTime(1990, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Version written to the TrackData attribute; ReadBinary sends version 4 to
        /// ReadBinarySegments, so this writer and that reader share one layout.
        /// </summary>
        private static int trackDataVersion = 4;

        /// <summary>
        /// Attribute and element names shared by the reader and writer; the example shows one Entry
        /// as the text form writes it.
        /// </summary>
        private class xmlTags
        {
            //<Entry time="2008-01-23T15:06:33Z" lat="57.715175660" lon="11.971859433" ele="150"/>
            public const string time = "time";
            public const string lat = "lat";
            public const string lon = "lon";
            public const string ele = "ele";
            public const string version = "version";
            public const string Entry = "Entry";
            public const string TrackData = "TrackData";
        }

        /// <summary>
        /// Returns true when either form was read, and false with an empty route when anything
        /// throws. A bad version attribute, a missing CDATA child or invalid Base64 throws up to
        /// here. Errors inside the binary point data are swallowed in the binary readers, which
        /// keep the points read so far.
        /// </summary>
        public static bool ReadXml(IGPSRoute route, XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            route.Clear();
            try
            {
                if (!ReadBinary(route, xmlDoc, nsmgr, node))
                {
                    XmlNodeList nodeList = node.SelectNodes("ns:Entry", nsmgr);
                    foreach (XmlElement pointNode in nodeList)
                    {
                        // The time must parse or the whole read fails; lat, lon and ele fall back
                        // to NaN when absent, and a NaN ele stays NaN as a float.
                        DateTime time = XmlConvert.ToDateTime(pointNode.GetAttribute(xmlTags.time), XmlDateTimeSerializationMode.Utc);
                        double lat = XmlUtils.ReadAttrib(pointNode, xmlTags.lat, double.NaN);
                        double lon = XmlUtils.ReadAttrib(pointNode, xmlTags.lon, double.NaN);
                        double eleTmp = XmlUtils.ReadAttrib(pointNode, xmlTags.ele, double.NaN);
                        float ele = float.NaN;
                        if (!double.IsNaN(eleTmp)) ele = (float)eleTmp;
                        route.Add(time, new GPSPoint((float)lat, (float)lon, ele));
                    }
                }
                return true;
            }
            catch
            {
                route.Clear();
                return false;
            }

        }

        /// <summary>
        /// bBinary picks the TrackData form; otherwise each entry becomes one Entry element
        /// appended to node in route order.
        /// </summary>
        public static void WriteXml(IGPSRoute route, XmlDocument xmlDoc, XmlElement node, bool bBinary)
        {
            if (bBinary)
            {
                WriteBinary(route, xmlDoc, node);
                return;
            }
            XmlElement xmlPoint;
            foreach( ITimeValueEntry<IGPSPoint> gpsEntry in route )
            {
                xmlPoint = xmlDoc.CreateElement(xmlTags.Entry);
                node.AppendChild(xmlPoint);
                xmlPoint.SetAttribute(xmlTags.time, XmlConvert.ToString(route.EntryDateTime(gpsEntry), XmlDateTimeSerializationMode.Utc));
                xmlPoint.SetAttribute(xmlTags.lat, XmlConvert.ToString(gpsEntry.Value.LatitudeDegrees));
                xmlPoint.SetAttribute(xmlTags.lon, XmlConvert.ToString(gpsEntry.Value.LongitudeDegrees));
                // ele is left out for NaN elevations, and the reader turns a missing ele back into
                // NaN.
                if (!float.IsNaN(gpsEntry.Value.ElevationMeters))
                {
                    xmlPoint.SetAttribute(xmlTags.ele, XmlConvert.ToString(gpsEntry.Value.ElevationMeters));
                }
            }
        }

        /// <summary>
        /// Returns false only when node has no TrackData child, which tells ReadXml to try Entry
        /// elements; otherwise it returns true even if the data ends early.
        /// </summary>
        private static bool ReadBinary(IGPSRoute route, XmlDocument xmlDoc, XmlNamespaceManager nsmgr, XmlElement node)
        {
            XmlElement dataNode = (XmlElement)node.SelectSingleNode("ns:" + xmlTags.TrackData, nsmgr);
            if (dataNode == null) return false;

            int version = XmlConvert.ToInt32(dataNode.GetAttribute("version"));

            // The first child of TrackData is taken to be the CDATA holding the Base64 payload;
            // any other node type makes this cast throw into ReadXml's catch.
            XmlCDataSection cDataSection = (XmlCDataSection)dataNode.FirstChild;
            byte[] data = System.Convert.FromBase64String(cDataSection.Data);

            if (version == 4)
            {
                return ReadBinarySegments(version, route, data);
            }

            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                // A read past the end of the data lands in the empty catch below, which stops
                // reading and keeps the points already added.
                try
                {
                    // Layout for versions 1 to 3: an Int64 start in seconds since the epoch, an
                    // Int64 point count, then per point an offset, latitude and longitude floats
                    // and a third value.
                    long trackDataElapsedSeconds = reader.ReadInt64();   // In Epoc time 
                    DateTime priorPointTime = trackDataTimeEpoch;
                    priorPointTime = priorPointTime.AddSeconds(trackDataElapsedSeconds);

                    long numberOfTrackPoints = reader.ReadInt64();
                    long elapsedSeconds = 0;

  
                    for (int i = 0; i < numberOfTrackPoints; i++)
                    {
                        try
                        {
                            // Each offset is added to the fixed header time, not to the previous
                            // point, so offsets 10, 20 and 30 give points 10, 20 and 30 seconds
                            // after the start.
                            DateTime pointTime = priorPointTime;
                            switch (version)
                            {
                                case 1:
                                case 2:
                                    elapsedSeconds = reader.ReadUInt16();
                                    break;
                                case 3:
                                    elapsedSeconds = reader.ReadUInt32();
                                    break;
                            }
                            pointTime = pointTime.AddSeconds(elapsedSeconds);

                            float lat = reader.ReadSingle();
                            float lon = reader.ReadSingle();
                            float heartrate = float.NaN;
                            // Version 1 stores the third value as an Int16 with -32768 meaning
                            // missing, which is read as NaN; later versions store a float.
                            if (version == 1)
                            {
                                Int16 hr = reader.ReadInt16();
                                if (hr != -32768) heartrate = hr;
                            }
                            else
                            {
                                heartrate = reader.ReadSingle();
                            }

                            // A point earlier than the last one kept is dropped, while equal times
                            // are kept, so the route stays in non-decreasing time order.
                            bool bInsert = true;
                            if (route.Count > 0)
                            {
                                DateTime timeLast = route.EntryDateTime(route[route.Count - 1]);
                                if (timeLast > pointTime)
                                {
                                    bInsert = false;
                                }
                            }
                            if (bInsert)
                            {
                                GPSPoint gpsPoint = new GPSPoint(lat, lon, heartrate);
                                route.Add(pointTime, gpsPoint);
                            }
                        }
                        catch (Exception e)
                        {
                            throw e;
                        }
                    }
                }
                catch
                {
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the version 4 layout written by WriteBinary as repeated segments. Each segment is
        /// an Int64 start time, a byte count, and per point a byte offset plus latitude, longitude
        /// and elevation floats, 13 bytes per point. Reading stops at a start time of 0.
        /// </summary>
        private static bool ReadBinarySegments(int version, IGPSRoute route, byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                try
                {
                    long trackDataElapsedSeconds = reader.ReadInt64();   // In Epoc time 

                    // A zero start time is the end marker written by WriteBinary; running out of
                    // data instead throws into the empty catch, which keeps the points already
                    // read.
                    while (trackDataElapsedSeconds != 0)
                    {
                        DateTime segmentStartTime = trackDataTimeEpoch;
                        segmentStartTime = segmentStartTime.AddSeconds(trackDataElapsedSeconds);

                        byte numberOfTrackPoints = reader.ReadByte();
                        long elapsedSeconds = 0;

                        for (byte i = 0; i < numberOfTrackPoints; i++)
                        {
                            try
                            {
                                DateTime pointTime = segmentStartTime;
                                // Offsets count from the segment start: a start of 600000000 and
                                // an offset of 5 give a point 600000005 seconds after 1 January
                                // 1990.
                                elapsedSeconds = reader.ReadByte();
                                pointTime = pointTime.AddSeconds(elapsedSeconds);

                                float lat = reader.ReadSingle();
                                float lon = reader.ReadSingle();
                                float alt = reader.ReadSingle();

                                bool bInsert = true;
                                if (route.Count > 0)
                                {
                                    DateTime timeLast = route.EntryDateTime(route[route.Count - 1]);
                                    if (timeLast > pointTime)
                                    {
                                        bInsert = false;
                                    }
                                }
                                if (bInsert)
                                {
                                    GPSPoint gpsPoint = new GPSPoint(lat, lon, alt);
                                    route.Add(pointTime, gpsPoint);
                                }
                            }
                            catch (Exception e)
                            {
                                throw e;
                            }
                        }
                        trackDataElapsedSeconds = reader.ReadInt64();
                    }
                }
                catch
                {
                }
            }
            return true;
        }

        /// <summary>
        /// Writes route entries startIndex to endIndex inclusive as one segment, and does nothing
        /// when the range is empty. The count and offsets are cast to byte. So the caller must keep
        /// the range to at most 255 entries, and each offset from the first entry to at most 255
        /// seconds.
        /// </summary>
        private static void FlushSegment(BinaryWriter writer, IGPSRoute route, int startIndex, int endIndex)
        {
            if (startIndex > endIndex)
                return;

            uint firstPointElapsedSeconds = route[startIndex].ElapsedSeconds;
            DateTime firstPointTime = route.StartTime.AddSeconds(firstPointElapsedSeconds);
            TimeSpan ts = firstPointTime - trackDataTimeEpoch;

            // The cast drops any fraction of a second, so a start 100.7 seconds after the epoch is
            // stored as 100.
            Int64 trackDataTime = (Int64)ts.TotalSeconds;	// in Epoc time        
            writer.Write(trackDataTime);                   // The current point in epoch time

            byte numPointsInSegment = (byte)(endIndex - startIndex + 1);

            writer.Write(numPointsInSegment);

            for (int i = startIndex; i <= endIndex; i++)
            {
                ITimeValueEntry<IGPSPoint> gpsEntry = route[i];

                byte timeOffset = (byte)(gpsEntry.ElapsedSeconds - firstPointElapsedSeconds);
                writer.Write(timeOffset);

                writer.Write(gpsEntry.Value.LatitudeDegrees);
                writer.Write(gpsEntry.Value.LongitudeDegrees);
                writer.Write(gpsEntry.Value.ElevationMeters);
            }
        }

        /// <summary>
        /// A null or empty route writes no TrackData element at all, so a later read falls back to
        /// Entry elements and finds none.
        /// </summary>
        private static void WriteBinary(IGPSRoute route, XmlDocument xmlDoc, XmlElement node)
        {
            if (route == null || route.Count == 0)
                return;

            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                DateTime startTime = route.StartTime;
                int startIndex = 0;
                int endIndex = 0;
                // Despite its name, this holds the elapsed seconds of the current segment's first
                // entry, and it changes only when a segment is flushed.
                uint lastPointElapsedSeconds = route[0].ElapsedSeconds;
                endIndex++;
                for (; endIndex < route.Count; endIndex++)
                {
                    uint elapsedSeconds = route[endIndex].ElapsedSeconds;
                    // A new segment starts when an entry lies more than 255 seconds after the
                    // segment's first entry, or when the segment already holds 255 entries.
                    // Example: with entries at 0, 100, 200 and 300 seconds, reaching 300 flushes
                    // indices 0 to 2 because 300 - 0 > 255. Index 3 then starts the next segment.
                    if (((elapsedSeconds - lastPointElapsedSeconds > byte.MaxValue)) || ((endIndex - startIndex) > (byte.MaxValue-1)))
                    {
                        FlushSegment(writer, route, startIndex, endIndex - 1);
                        startIndex = endIndex;
                        lastPointElapsedSeconds = route[endIndex].ElapsedSeconds;
                    }
                }
                // The loop leaves endIndex equal to Count, so this writes the last open segment
                // through the final entry.
                FlushSegment(writer, route, startIndex, endIndex - 1);

                // This zero start time is what ends the loop in ReadBinarySegments.
                writer.Write((long)0); // 0 indicates end of blocks

                XmlElement dataNode = xmlDoc.CreateElement(xmlTags.TrackData);
                dataNode.SetAttribute("version", XmlConvert.ToString(trackDataVersion));
                node.AppendChild(dataNode);
                var bytes = stream.ToArray();
                // The bytes go into the CDATA as Base64, matching the decode in ReadBinary.
                dataNode.AppendChild(xmlDoc.CreateCDataSection(System.Convert.ToBase64String(bytes, 0, bytes.Length)));
            }
        }
    }
}
