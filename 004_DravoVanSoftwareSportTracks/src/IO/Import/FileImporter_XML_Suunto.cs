/*
 * Reads an XML activity export, builds one activity from its header totals and per-sample tracks,
 * and returns true, or false if no header element is found. The file is read as a fragment and its
 * top-level nodes are copied under a made-up Data element, so header and Samples can be found as
 * its children. One pass over the samples fills heart rate, cadence, power, elevation and GPS data
 * at times offset from the header start, while collecting lap events by type and pairing pause
 * events. After that pass, one lap type is chosen and turned into activity laps, plus a remainder
 * lap for leftover time and distance.
 */
using System;
using System.IO;
using System.Xml;

using System.Collections.Generic;
using System.Drawing;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Fitness;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.IO.Import
{
    /// <summary>
    /// Importer for one file format; all the work happens inside Import, which keeps no state
    /// between calls.
    /// </summary>
    class FileImporter_XML_Suunto : IFileImporter, IDataImporter
    {
        /// <summary>
        /// One lap event gathered during the sample pass, kept until a lap type is chosen and the
        /// laps are added to the activity.
        /// </summary>
        private class SunntoLapInfo
        {
           /// <summary>
           /// Expected begin time: the header start for the first lap of a type, otherwise the end
           /// of the previous lap of the same type.
           /// </summary>
           public DateTime start;
           public TimeSpan duration;
           /// <summary>
           /// Time of the sample that carried the lap event.
           /// </summary>
           public DateTime end;
           /// <summary>
           /// Lap distance in meters, or NaN when the event gave none; NaN distances are skipped
           /// when laps are built.
           /// </summary>
           public float distance;

           public SunntoLapInfo(DateTime start, TimeSpan duration, DateTime end, float distance)
           {
              this.start = start;
              this.duration = duration;
              this.end = end;
              this.distance = distance;
           }
        }
        #region IFileImporter Members

        /// <summary>
        /// A fixed GUID, so every call returns the same identity.
        /// </summary>
        public Guid Id
        {
           get { return new Guid("a65a35e6-c87e-40b8-b6b7-7473f3bfe614"); } // Must be unique to the plug-in
        }

        public string Name
        {
           get { return "Suunto Data File"; } // Used in determining 'file type' of the file
        }

        public string FileExtension
        {
            get { return "xml"; }
        }

        public Image Image
        {
            get { return DravoVanSoftware.SportTracks.Properties.Resources.Image_24_FileMovescount; }
        }

        /// <summary>
        /// The configuration string is used directly as the URI or path of the file to read.
        /// </summary>
        public bool Import(string configuration, IJobMonitor monitor, IImportResults importResults)
        {
           string uriActs = configuration;
           XmlReaderSettings settings = new XmlReaderSettings();

            // Fragment conformance lets the input have more than one top-level node, which a
            // document-level reader would reject.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;

            // Declared outside the try so the finally block can close it even when
            // XmlReader.Create or parsing throws.
            XmlReader reader = null;

            try
            {
               reader = XmlReader.Create(uriActs, settings);
               XmlDocument activityDoc = new XmlDocument();
               XmlElement dataElem = activityDoc.CreateElement("Data");
               activityDoc.AppendChild(dataElem);

               XmlNode node = activityDoc.ReadNode(reader);
               while (node != null)
               {
                  // An XML declaration cannot be a child of an element, so it is dropped rather
                  // than appended under Data.
                  if (node.NodeType != XmlNodeType.XmlDeclaration)
                     dataElem.AppendChild(node);

                  node = activityDoc.ReadNode(reader);
               }

			   XmlNode header = dataElem.SelectSingleNode("header");
			   XmlNode samples = dataElem.SelectSingleNode("Samples");

               if (header == null)
                  return false;

               XmlNode dateTime = header.SelectSingleNode("DateTime"); // 2008-10-05T15:41:42.429Z
               // The header time is parsed as local time and then moved to UTC; every sample and
               // lap time is measured from this UTC value.
               System.DateTime creationTimeLocal = XmlConvert.ToDateTime(dateTime.InnerText, XmlDateTimeSerializationMode.Local);
               System.DateTime creationTimeUtc = creationTimeLocal.ToUniversalTime();

               IActivity activity = importResults.AddActivity(creationTimeUtc);
               activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries();
               activity.CadencePerMinuteTrack = new NumericTimeDataSeries();
               activity.PowerWattsTrack = new NumericTimeDataSeries();
               activity.ElevationMetersTrack = new NumericTimeDataSeries();
               activity.GPSRoute = new GPSRoute();

               // Header data  (these are mostly entered)
               XmlNode n;
               n = header.SelectSingleNode("Duration");
               if (n != null && n.InnerText.Length > 0)
                  activity.TotalTimeEntered = TimeSpan.FromSeconds(XmlConvert.ToDouble(n.InnerText));
               n = header.SelectSingleNode("Distance");
               if (n != null && n.InnerText.Length > 0)
                  activity.TotalDistanceMetersEntered = (float)XmlConvert.ToDouble(n.InnerText);
               n = header.SelectSingleNode("Ascent");
               if (n != null && n.InnerText.Length > 0)
                  activity.TotalAscendMetersEntered = (float)XmlConvert.ToDouble(n.InnerText);
               n = header.SelectSingleNode("Descent");
               if (n != null && n.InnerText.Length > 0)
                  activity.TotalDescendMetersEntered = -(float)XmlConvert.ToDouble(n.InnerText);
               n = header.SelectSingleNode("Energy");
               if (n != null && n.InnerText.Length > 0)
                  activity.TotalCalories = (float) (XmlConvert.ToDouble(n.InnerText) * 0.000239005736);
               n = header.SelectSingleNode("Cadence");
               if (n != null)
               {
                   XmlNode avgnode = n.SelectSingleNode("Avg");
                   if (avgnode != null && avgnode.InnerText.Length > 0)
                       activity.AverageCadencePerMinuteEntered = (float)(XmlConvert.ToDouble(avgnode.InnerText) * 60.0);
                   XmlNode maxnode = n.SelectSingleNode("Max");
                   if (maxnode != null && maxnode.InnerText.Length > 0)
                       activity.MaximumCadencePerMinuteEntered = (float)(XmlConvert.ToDouble(maxnode.InnerText) * 60.0);
               }
               n = header.SelectSingleNode("HR");
               if (n != null)
               {
                   XmlNode avgnode = n.SelectSingleNode("Avg");
                   if (avgnode != null && avgnode.InnerText.Length > 0)
                       activity.AverageHeartRatePerMinuteEntered = (float)(XmlConvert.ToDouble(avgnode.InnerText) * 60.0);
                   XmlNode maxnode = n.SelectSingleNode("Max");
                   if (maxnode != null && maxnode.InnerText.Length > 0)
                      activity.MaximumHeartRatePerMinuteEntered = (float)(XmlConvert.ToDouble(maxnode.InnerText) * 60.0);
               }

               // Converts radians to degrees; a latitude of 1.0 becomes about 57.2958.
               double kFactor = 180.0 / Math.PI;
               // Last seen altitude and its time, shared across samples so a GPS point without
               // altitude can borrow a recent one.
               float lastele = float.NaN;
               DateTime lastelept = DateTime.MinValue;

               // Lap events keyed by lowercased type, with one list per type, in sample order.
               IDictionary<string, IList<SunntoLapInfo>> lapLists = new Dictionary<string, IList<SunntoLapInfo>>();

               // Samples
               if (samples != null)
               {
                  // Start of an open pause; MinValue means no pause is open.
                  DateTime pauseStart = DateTime.MinValue;
                  XmlNodeList sampleList = samples.SelectNodes("Sample");
                  foreach (XmlNode sample in sampleList)
                  {
                     XmlNode typeNode = sample.SelectSingleNode("Time");
                     if ((typeNode == null) || typeNode.InnerText.Length == 0)
                        continue;

                     // Offsets are rounded to whole seconds, so 12.6 becomes 13 and 12.4 becomes
                     // 12.
                     int delta = (int)Math.Round(XmlConvert.ToDouble(typeNode.InnerText));
                     DateTime timept = creationTimeUtc.AddSeconds(delta);

                     XmlNode hrNode = sample.SelectSingleNode("HR");
                     if (hrNode != null && hrNode.InnerText.Length > 0)
                         activity.HeartRatePerMinuteTrack.Add(timept, (float)(XmlConvert.ToDouble(hrNode.InnerText) * 60.0));

                     XmlNode cadNode = sample.SelectSingleNode("Cadence");
                     if (cadNode != null && cadNode.InnerText.Length > 0)
                         activity.CadencePerMinuteTrack.Add(timept, (float)(XmlConvert.ToDouble(cadNode.InnerText) * 60.0));

                     XmlNode pwrNode = sample.SelectSingleNode("BikePower");
                     if (pwrNode != null && pwrNode.InnerText.Length > 0)
                         activity.PowerWattsTrack.Add(timept, (float)XmlConvert.ToDouble(pwrNode.InnerText));

                     float ele = float.NaN;
                     XmlNode eleNode = sample.SelectSingleNode("Altitude");
                     if (eleNode != null && eleNode.InnerText.Length > 0)
                     {
                        ele = (float)XmlConvert.ToDouble(eleNode.InnerText);
                        activity.ElevationMetersTrack.Add(timept, ele);

                        lastele = ele;
                        lastelept = timept;
                     }

                     XmlNode latNode = sample.SelectSingleNode("Latitude");
                     XmlNode longNode = sample.SelectSingleNode("Longitude");
                     // A GPS point is added only when both coordinates are present; a lone
                     // latitude or longitude is ignored.
                     if (latNode != null && latNode.InnerText.Length > 0 && longNode != null && longNode.InnerText.Length > 0)
                     {
                        float lat = (float)(XmlConvert.ToDouble(latNode.InnerText) * kFactor);
                        float lon = (float)(XmlConvert.ToDouble(longNode.InnerText) * kFactor);
                        // Elevation is carried forward only if the last altitude is at most 30
                        // seconds old: an altitude at 100 s fills a point at 125 s but not one at
                        // 131 s.
                        if (float.IsNaN(ele) && !float.IsNaN(lastele) && lastelept != DateTime.MinValue)
                        {
                           // Add carry forward elevation
                           TimeSpan diff = timept - lastelept;
                           if (diff.TotalSeconds <= 30.0)
                              ele = lastele;
                        }

                        activity.GPSRoute.Add(timept, new GPSPoint(lat, lon, ele));
                     }

                     // Events
                     XmlNode events = sample.SelectSingleNode("Events");
                     if (events != null)
                     {
                        // Lap Events
                        XmlNode lapNode = events.SelectSingleNode("Lap");
                        if (lapNode != null)
                        {
                           XmlNode durNode = lapNode.SelectSingleNode("Duration");
                           // This continue moves on to the next sample, so a lap event without a
                           // duration also skips any pause event in the same sample.
                           if (durNode == null || durNode.InnerText.Length == 0)
                              continue;
                           TimeSpan duration = TimeSpan.FromSeconds(XmlConvert.ToDouble(durNode.InnerText));

                           XmlNode lapTypeNode = lapNode.SelectSingleNode("Type");
                           // The type is lowercased so that the later lookups for manual and
                           // distance match any casing; a missing type is grouped under none.
                           string type = (lapTypeNode != null && lapTypeNode.InnerText.Length > 0) ? lapTypeNode.InnerText.ToLower() : "none";

                           XmlNode distNode = lapNode.SelectSingleNode("Distance");
                           float lapdist = (distNode != null && distNode.InnerText.Length > 0) ? (float)XmlConvert.ToDouble(distNode.InnerText) : float.NaN;

                           // Compute expected begin time
                           DateTime beginTime = creationTimeUtc;
                           // Laps of each type form their own chain: the first one begins at the
                           // header start and each later one at the previous one's end.
                           if (lapLists.ContainsKey(type))
                           {
                              if (lapLists[type].Count > 0)
                              {
                                 beginTime = lapLists[type][lapLists[type].Count - 1].end;
                              }
                           }
                           else
                           {
                              lapLists.Add(type, new List<SunntoLapInfo>());
                           }

                           SunntoLapInfo info = new SunntoLapInfo(beginTime, duration, timept, lapdist);
                           lapLists[type].Add(info);
                        }

                        // Pause Events
                        XmlNode pauseNode = events.SelectSingleNode("Pause");
                        if (pauseNode != null)
                        {
                           XmlNode stateNode = pauseNode.SelectSingleNode("State");
                           string state = (stateNode != null) ? stateNode.InnerText.ToLower() : "";
                           // State text is lowercased, so True and TRUE both open a pause; any
                           // other value is ignored.
                           switch (state)
                           {
                              case "true":
                                 pauseStart = timept;
                                 break;
                              case "false":
                                 // A false state with no open pause adds nothing; a true at 300 s
                                 // followed by a false at 420 s adds a 300-420 s pause.
                                 if (pauseStart != DateTime.MinValue)
                                    activity.TimerPauses.Add(new ValueRange<DateTime>(pauseStart, timept));
                                 pauseStart = DateTime.MinValue;
                                 break;
                              default: // ignore
                                 break;
                           }
                        }
                     }
                  }
               }

               {
                  IList<SunntoLapInfo> lapList = null;
                  // pick a lap type to use
                  foreach (IList<SunntoLapInfo> curList in lapLists.Values)
                  {
                     // Leaves lapList as whichever list the enumeration visits last; with a single
                     // lap type this is that type.
                     lapList = curList;
                  }
                  
                  // With more than one type, manual laps are preferred, then distance laps; if
                  // neither exists the list picked above is kept.
                  if (lapLists.Count > 1)
                  {
                     if (lapLists.ContainsKey("manual"))
                     {
                        lapList = lapLists["manual"];
                     }
                     else if (lapLists.ContainsKey("distance"))
                     {
                        lapList = lapLists["distance"];
                     }
                  }

                  if (lapList != null)
                  {
                     DateTime lastend = creationTimeUtc;
                     TimeSpan totalDurations = TimeSpan.Zero;
                     float totalDistances = 0.0f;

                     foreach (SunntoLapInfo curLap in lapList)
                     {
                        // Each lap is added with its own start and duration; lastend keeps the end
                        // of the final lap for the remainder lap.
                        ILapInfo lap = activity.Laps.Add(curLap.start, curLap.duration);
                        lastend = curLap.end;
                        totalDurations += curLap.duration;
                        if (!float.IsNaN(curLap.distance))
                        {
                           lap.TotalDistanceMeters = curLap.distance;
                           totalDistances += curLap.distance;
                        }
                     }

                     // remainder lap
                     TimeSpan moveTime = activity.TotalTimeEntered - totalDurations;
                     float moveDist = activity.TotalDistanceMetersEntered - totalDistances;
                     // Remainders of 3 seconds or less, or 1 meter or less, add no lap.
                     if (moveTime.TotalSeconds > 3.0 && moveDist > 1.0f)
                     {
                        ILapInfo lap = activity.Laps.Add(lastend, moveTime);
                        lap.TotalDistanceMeters = moveDist;
                     }
                  }

                  //dispose of a dud elevation track.
                  if (activity.GPSRoute.Count > 2)
                  {
                     activity.ElevationMetersTrack = null;
                  }
               }
            }
            finally
            {
               // Make sure we are readers are closed
               if (reader != null)
                  reader.Close();
            }

            // True is returned once the header exists and the body finished without throwing, even
            // when there were no samples.
            return true;
        }
        #endregion
    }
}
