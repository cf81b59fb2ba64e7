/*
 * Reads a Suunto SML XML file into one logbook activity. Header values become entered totals, and
 * each Sample element adds points to the time-based tracks and may carry lap, pause and swimming
 * events. An optional R-R block is turned into heart-rate points. Lap events are gathered per lap
 * type, one list is chosen afterwards, and a trailing lap is added for any time and distance left
 * over. When the header gives a pool length, Import buffers strokes and closes lengths through
 * addPoolLength while reading events, and processPoolLengths then spreads those lengths over the
 * finished laps and rebuilds lap distances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.Text;

using Microsoft.Win32;

using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;

using DravoVanSoftware.Common.Data;


using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Properties;
#region FileImporter_SML
namespace DravoVanSoftware.SportTracks.IO.Import
{
    /// <summary>
    /// Import is the only entry point; the nested classes only carry lap and pool data from the
    /// sample pass to the lap-building step that follows it.
    /// </summary>
    internal class FileImporter_SML : IFileImporter
    {
        public Guid Id { get { return new Guid("33ecf860-c7b7-416d-a1c8-133dd1ca4868"); } }
        public string Name { get { return "Suunto Data File"; } }
        /// <summary>
        /// The extension is given without a leading dot.
        /// </summary>
        public string FileExtension { get { return "sml"; } }
        public Image Image { get { return Resources.Image_24_FileMovescount; } }

        /// <summary>
        /// One lap event as read from a sample. start is the end of the previous lap of the same
        /// type, or the activity start for the first one. end is the time of the sample carrying
        /// the event. distance is NaN when the event had no Distance.
        /// </summary>
        private class SunntoLapInfo
        {
            public DateTime start;
            public TimeSpan duration;
            public DateTime end;
            public float distance;
            public SunntoLapInfo(DateTime start, TimeSpan duration, DateTime end, float distance)
            {
                this.start = start;
                this.duration = duration;
                this.end = end;
                this.distance = distance;
            }
        }

        /// <summary>
        /// A single stroke event, stamped with its sample time in whole seconds from the activity
        /// start. type stays empty until a style-change event names the style that was swum.
        /// </summary>
        private class SuuntoPoolStroke
        {
            public int seconds;
            public string type = "";
            public SuuntoPoolStroke(int seconds)
            {
                this.seconds = seconds;
            }
            /// <summary>
            /// Lets a style change fill only strokes that an earlier style change has not already
            /// typed.
            /// </summary>
            public bool hasType
            {
                get
                {
                    return type != "";
                }
            }
        }

        /// <summary>
        /// A closed pool length with start and end in whole seconds from the activity start.
        /// addPoolLength can still extend endTime and append strokes when a later event is merged
        /// into it.
        /// </summary>
        private class SuuntoPoolLength
        {
            public int lengthNumber;
            public int startTime;
            public int endTime;
            public IList<SuuntoPoolStroke> strokes = new List<SuuntoPoolStroke>();
            public SuuntoPoolLength(int lengthNumber, int startTime, int endTime, IList<SuuntoPoolStroke> strokes)
            {
                this.lengthNumber = lengthNumber;
                this.startTime = startTime;
                this.endTime = endTime;
                // The constructor copies the given list, so the later replacement of the caller's
                // stroke buffer leaves this length's strokes unchanged.
                this.strokes = new List<SuuntoPoolStroke>(strokes);
            }
        }

        /// <summary>
        /// Flattened form of one pool length for lap assignment: start second, duration, stroke
        /// count and one lowercase style name.
        /// </summary>
        private class PoolLengthInfo
        {
            public float start;
            public float time;
            public int numStrokes;
            public string type = "";

            public PoolLengthInfo(float start, SuuntoPoolLength length)
            {
                this.start = start;
                // The duration is measured from the start passed in, not from length.startTime.
                // processPoolLengths passes the previous length's end, so a previous end of 40 and
                // an endTime of 62 give 22 seconds.
                time = length.endTime - start;
                numStrokes = length.strokes.Count;
                if (numStrokes > 0)
                {
                    // The style is the first stroke's type unless any stroke differs, in which
                    // case it becomes mixed. For example, freestyle, freestyle, backstroke gives
                    // mixed. A length with no strokes keeps an empty type.
                    string type = length.strokes[0].type;
                    for (int i = 0; i < numStrokes; i++)
                    {
                        if (length.strokes[i].type != type)
                        {
                            type = "mixed";
                            break;
                        }
                    }
                    this.type = type.ToLower();
                }
            }
        }


        /// <summary>
        /// configuration is used directly as the file path. The single false return happens when
        /// DeviceLog has no Header; XML and number-conversion errors surface as exceptions. All
        /// data goes into the one activity created from the header DateTime.
        /// </summary>
        public bool Import(string configuration, IJobMonitor monitor, IImportResults importResults)
        {
            string filename = configuration;

            XmlReaderSettings s = new XmlReaderSettings();
            s.ConformanceLevel = ConformanceLevel.Fragment;

            s.IgnoreComments = true;
            s.IgnoreWhitespace = true;

            XmlReader sr = null;


            try
            {
                // read XML in from file
                XmlDocument doc = new XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities referenced by
                // the file.
                doc.XmlResolver = null;
                doc.Load(filename);
               
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
                // Every XPath query below uses the ns prefix because SML elements sit in this
                // namespace; unprefixed names would match nothing.
                nsMgr.AddNamespace("ns", "http://www.suunto.com/schemas/sml");
                XmlElement root = doc.DocumentElement;
                XmlNode deviceLog = root.SelectSingleNode("ns:DeviceLog", nsMgr);
                XmlNode header = deviceLog.SelectSingleNode("ns:Header", nsMgr);
                XmlNode samples = deviceLog.SelectSingleNode("ns:Samples", nsMgr);
                // R-R intervals arrive as one space-separated text node and are handled only after
                // all samples have been read.
                XmlNode rrSamples = deviceLog.SelectSingleNode("ns:R-R/ns:Data", nsMgr);

                if (header == null)
                    return false;
                
                XmlNode dtNode = header.SelectSingleNode("ns:DateTime", nsMgr);
                // The header DateTime is read as local time and converted to UTC. Every sample
                // time below is an offset in seconds from this start.
                DateTime startTime = XmlConvert.ToDateTime(dtNode.InnerText, XmlDateTimeSerializationMode.Local);
                startTime = startTime.ToUniversalTime();
                IActivity activity = importResults.AddActivity(startTime);
                // Empty tracks are created up front so samples can be appended without null
                // checks. Tracks left with fewer than two points are cleared at the end.
                activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
                activity.CadencePerMinuteTrack = new NumericTimeDataSeries2();
                activity.PowerWattsTrack = new NumericTimeDataSeries2();
                activity.ElevationMetersTrack = new NumericTimeDataSeries2();
                activity.DistanceMetersTrack = new DistanceDataTrack2();
                activity.TemperatureCelsiusTrack = new NumericTimeDataSeries2();
                activity.GPSRoute = new GPSRoute2();
                // NaN means no pool swimming. A numeric header PoolLength switches on all stroke
                // and length handling below.
                float poolLength = float.NaN;

                XmlNode activityNode = header.SelectSingleNode("ns:Activity", nsMgr);
                if (activityNode != null && activityNode.InnerText.Length > 0)
                {
                    String name = activityNode.InnerText;
                    // The category is matched by the header activity name. When FindCategoryByName
                    // returns null, the category set by AddActivity is left as it is.
                    IActivityCategory cat = ActivityCategory.FindCategoryByName(Application.Instance.Logbook.ActivityCategories, name, false);
                    if (cat != null)
                    {
                        activity.Category = cat;
                    }
                }

                XmlNode durNode = header.SelectSingleNode("ns:Duration", nsMgr);
                if (durNode != null && durNode.InnerText.Length > 0)
                {
                    activity.TotalTimeEntered = TimeSpan.FromSeconds(XmlConvert.ToDouble(durNode.InnerText));
                }

                XmlNode distNode = header.SelectSingleNode("ns:Distance", nsMgr);
                if (distNode != null && distNode.InnerText.Length > 0)
                {
                    activity.TotalDistanceMetersEntered = (float)XmlConvert.ToDouble(distNode.InnerText);
                }

                XmlNode eleUpNode = header.SelectSingleNode("ns:Ascent", nsMgr);
                if (eleUpNode != null && eleUpNode.InnerText.Length > 0)
                {
                    activity.TotalAscendMetersEntered = (float)XmlConvert.ToDouble(eleUpNode.InnerText);
                }

                XmlNode eleDownNode = header.SelectSingleNode("ns:Descent", nsMgr);
                if (eleDownNode != null && eleDownNode.InnerText.Length > 0)
                {
                    // Descent is stored negated, so a header value of 350 becomes -350.
                    activity.TotalDescendMetersEntered = (float)(-XmlConvert.ToDouble(eleDownNode.InnerText));
                }

                XmlNode energyNode = header.SelectSingleNode("ns:Energy", nsMgr);
                // For example, 2,000,000 J becomes about 478 kcal.
                if (energyNode != null && energyNode.InnerText.Length > 0)
                {
                    // value in Joules coverted to Kcals
                    activity.TotalCalories = (float)(XmlConvert.ToDouble(energyNode.InnerText) * 0.000239005736);
                }

                XmlNode cadenceNode = header.SelectSingleNode("ns:Cadence", nsMgr);
                if (cadenceNode != null)
                {
                    // For example, an average of 1.5 revolutions per second is stored as 90 per
                    // minute.
                    XmlNode cadAvgNode = cadenceNode.SelectSingleNode("ns:Avg", nsMgr);
                    if (cadAvgNode != null && cadAvgNode.InnerText.Length > 0)
                    {
                        // value in RPS converted to RPM
                        activity.AverageCadencePerMinuteEntered = (float) (XmlConvert.ToDouble(cadAvgNode.InnerText) * 60);
                    }
                    XmlNode cadMaxNode = cadenceNode.SelectSingleNode("ns:Max", nsMgr);
                    if (cadMaxNode != null && cadMaxNode.InnerText.Length > 0)
                    {
                        // value in RPS converted to RPM
                        activity.MaximumCadencePerMinuteEntered = (float)(XmlConvert.ToDouble(cadMaxNode.InnerText) * 60);
                    }
                }

                XmlNode hrNode = header.SelectSingleNode("ns:HR", nsMgr);
                if (hrNode != null)
                {
                    // For example, 2.5 Hz is stored as 150 beats per minute.
                    XmlNode hrAvgNode = hrNode.SelectSingleNode("ns:Avg", nsMgr);
                    if (hrAvgNode != null && hrAvgNode.InnerText.Length > 0)
                    {
                        // value in HZ converted to BPM
                        activity.AverageHeartRatePerMinuteEntered = (float)(XmlConvert.ToDouble(hrAvgNode.InnerText) * 60);
                    }
                    XmlNode hrMaxNode = hrNode.SelectSingleNode("ns:Max", nsMgr);
                    if (hrMaxNode != null && hrMaxNode.InnerText.Length > 0)
                    {
                        // value in HZ converted to BPM
                        activity.MaximumHeartRatePerMinuteEntered = (float)(XmlConvert.ToDouble(hrMaxNode.InnerText) * 60);
                    }
                }
                XmlNode poolLengthNode = header.SelectSingleNode("ns:PoolLength", nsMgr);
                if (poolLengthNode != null && poolLengthNode.InnerText.Length > 0)
                {
                    // This value is later used directly as each counted length's distance in
                    // meters.
                    poolLength = (float)XmlConvert.ToDouble(poolLengthNode.InnerText);
                }

                // Multiplying radians by this factor, about 57.2958, gives degrees.
                double gpsDegreeScale = 180.0 / Math.PI;
                // The last altitude and its time are kept across samples so GPS points without
                // their own altitude can borrow a recent one.
                float prevAlt = float.NaN;
                DateTime prevAltTime = DateTime.MinValue;
                // Laps are grouped by lowercase Type, for example manual or distance, or none when
                // Type is missing. Within each list every lap starts where the one before it
                // ended.
                IDictionary<string, IList<SunntoLapInfo>> readLaps = new Dictionary<string, IList<SunntoLapInfo>>();
                IList<SuuntoPoolLength> poolLengths = new List<SuuntoPoolLength>();
                IList<SuuntoPoolStroke> poolStrokes = new List<SuuntoPoolStroke>();
                // DateTime.MinValue means no pause is open.
                DateTime pauseStart = DateTime.MinValue;
                // Holds the latest TotalLengths count reported by the watch. addPoolLength
                // compares it with the last stored length to spot a count that did not move.
                int poolLengthNumber = 1;
                if (samples != null)
                {
                    XmlNodeList sampleNodes = samples.SelectNodes("ns:Sample", nsMgr);
                    foreach (XmlNode sampleNode in sampleNodes)
                    {
                        // time
                        XmlNode timeNode = sampleNode.SelectSingleNode("ns:Time", nsMgr);
                        // A sample without Time is skipped entirely, including any events it
                        // carries.
                        if (timeNode != null && timeNode.InnerText.Length > 0)
                        {
                            // Sample time is rounded to whole seconds, so 12.6 becomes 13. This
                            // integer drives both the track timestamps and all pool timing.
                            int timeInSeconds = (int)Math.Round(XmlConvert.ToDouble(timeNode.InnerText));
                            DateTime time = startTime.AddSeconds((double)timeInSeconds);

                            // heart rate
                            XmlNode hrNode2 = sampleNode.SelectSingleNode("ns:HR", nsMgr);
                            if (hrNode2 != null && hrNode2.InnerText.Length > 0)
                            {
                                // value in HZ converted to BPM
                                activity.HeartRatePerMinuteTrack.Add(time, (float)(XmlConvert.ToDouble(hrNode2.InnerText) * 60));
                            }

                            // cadence
                            XmlNode cadenceNode2 = sampleNode.SelectSingleNode("ns:Cadence", nsMgr);
                            if (cadenceNode2 != null && cadenceNode2.InnerText.Length > 0)
                            {
                                // value in RPS converted to RPM
                                activity.CadencePerMinuteTrack.Add(time, (float)(XmlConvert.ToDouble(cadenceNode2.InnerText) * 60));
                            }

                            // power
                            XmlNode powerNode = sampleNode.SelectSingleNode("ns:BikePower", nsMgr);
                            if (powerNode != null && powerNode.InnerText.Length > 0)
                            {
                                activity.PowerWattsTrack.Add(time, (float)XmlConvert.ToDouble(powerNode.InnerText));
                            }

                            // altitude
                            float alt = float.NaN;
                            XmlNode altitudeNode = sampleNode.SelectSingleNode("ns:Altitude", nsMgr);
                            if (altitudeNode != null && altitudeNode.InnerText.Length > 0)
                            {
                                alt = (float)XmlConvert.ToDouble(altitudeNode.InnerText);
                                activity.ElevationMetersTrack.Add(time, alt);
                                // Only samples that carry an altitude update the remembered value,
                                // so prevAltTime marks the last real reading.
                                prevAlt = alt;
                                prevAltTime = time;
                            }

                            // route
                            XmlNode latitudeNode = sampleNode.SelectSingleNode("ns:Latitude", nsMgr);
                            XmlNode longitudeNode = sampleNode.SelectSingleNode("ns:Longitude", nsMgr);
                            if (latitudeNode != null && latitudeNode.InnerText.Length > 0 &&
                                longitudeNode != null && longitudeNode.InnerText.Length > 0)
                            {
                                // value in radians converted to degrees
                                float lat = (float)(XmlConvert.ToDouble(latitudeNode.InnerText) * gpsDegreeScale);
                                float lon = (float)(XmlConvert.ToDouble(longitudeNode.InnerText) * gpsDegreeScale);

                                // if no altitude, but we have a previous altitude, and we're within a certain time, use it
                                if (float.IsNaN(alt) && !(float.IsNaN(prevAlt)) && prevAltTime != DateTime.MinValue)
                                {
                                    // An altitude last read at 100 s is reused for a point at 125
                                    // s but not for one at 131 s. Past 30 seconds the point keeps
                                    // a NaN altitude.
                                    TimeSpan elapsed = time - prevAltTime;
                                    if (elapsed.TotalSeconds <= 30)
                                    {
                                        alt = prevAlt;
                                    }
                                }
                                // Latitude and longitude are added only as a pair; a sample with
                                // just one of them adds no route point.
                                activity.GPSRoute.Add(time, new GPSPoint(lat, lon, alt));
                            }

                            // distance
                            XmlNode distanceNode2 = sampleNode.SelectSingleNode("ns:Distance", nsMgr);
                            if (distanceNode2 != null && distanceNode2.InnerText.Length > 0)
                            {
                                float dist = (float)XmlConvert.ToDouble(distanceNode2.InnerText);
                                activity.DistanceMetersTrack.Add(time, dist);
                            }

                            // temp
                            XmlNode tempNode = sampleNode.SelectSingleNode("ns:Temperature", nsMgr);
                            // For example, 293.15 K is stored as 20 °C.
                            if (tempNode != null && tempNode.InnerText.Length > 0)
                            {
                                // value in Kelvin converted to Celsius
                                activity.TemperatureCelsiusTrack.Add(time, (float)(XmlConvert.ToDouble(tempNode.InnerText) - 273.15));
                            }

                            // activity events
                            XmlNode eventsNode = sampleNode.SelectSingleNode("ns:Events", nsMgr);
                            if (eventsNode != null)
                            {
                                // laps
                                XmlNode lapNode = eventsNode.SelectSingleNode("ns:Lap", nsMgr);
                                if (lapNode != null)
                                {
                                    XmlNode lapDurNode = lapNode.SelectSingleNode("ns:Duration", nsMgr);
                                    // A lap without Duration ends work on this sample. The
                                    // continue also skips any pause and swimming events in the
                                    // same Events element.
                                    if (lapDurNode == null || lapDurNode.InnerText.Length == 0)
                                    {
                                        continue;
                                    }
                                    TimeSpan lapDur = TimeSpan.FromSeconds(XmlConvert.ToDouble(lapDurNode.InnerText));
                                    XmlNode lapTypeNode = lapNode.SelectSingleNode("ns:Type", nsMgr);
                                    string lapType = (lapTypeNode != null && lapTypeNode.InnerText.Length > 0) ? lapTypeNode.InnerText.ToLower() : "none";
                                    XmlNode lapDistNode = lapNode.SelectSingleNode("ns:Distance", nsMgr);
                                    float lapDist = (lapDistNode != null && lapDistNode.InnerText.Length > 0) ? (float) XmlConvert.ToDouble(lapDistNode.InnerText) : float.NaN;
                                    // For example, two manual laps reported at 300 s and 620 s
                                    // start at 0 s and 300 s. Their durations come from the events
                                    // themselves, not from these gaps.
                                    DateTime lapStart = startTime;
                                    if (readLaps.ContainsKey(lapType))
                                    {
                                        if (readLaps[lapType].Count > 0)
                                        {
                                            lapStart = readLaps[lapType][readLaps[lapType].Count - 1].end;
                                        }
                                    }
                                    else
                                    {
                                        readLaps.Add(lapType, new List<SunntoLapInfo>());
                                    }
                                    SunntoLapInfo lapInfo = new SunntoLapInfo(lapStart, lapDur, time, lapDist);
                                    readLaps[lapType].Add(lapInfo);

                                    // In a pool activity, a lap event also closes the length being
                                    // swum, using the strokes buffered so far.
                                    if (!float.IsNaN(poolLength))
                                    {
                                        addPoolLength(poolLengthNumber, poolLength, timeInSeconds, poolLengths, ref poolStrokes);
                                    }

                                }
                                // pause
                                XmlNode pauseNode = eventsNode.SelectSingleNode("ns:Pause", nsMgr);
                                if (pauseNode != null)
                                {
                                    XmlNode pauseStateNode = pauseNode.SelectSingleNode("ns:State", nsMgr);
                                    String pauseState = (pauseStateNode != null) ? pauseStateNode.InnerText.ToLower() : "";
                                    switch (pauseState)
                                    {
                                        case "true":
                                            // Starting a pause closes the current pool length, so
                                            // strokes before the pause are not merged with those
                                            // after it.
                                            pauseStart = time;
                                            if (!float.IsNaN(poolLength))
                                            {
                                                addPoolLength(poolLengthNumber, poolLength, timeInSeconds, poolLengths, ref poolStrokes);
                                            }
                                            break;
                                        case "false":
                                            // record the pause
                                            if (pauseStart != DateTime.MinValue)
                                            {
                                                activity.TimerPauses.Add(new ValueRange<DateTime>(pauseStart, time));
                                            }
                                            pauseStart = DateTime.MinValue;
                                            break;
                                    }
                                }
                                // swimming events
                                if (!float.IsNaN(poolLength))
                                {
                                    XmlNode swimNode = eventsNode.SelectSingleNode("ns:Swimming", nsMgr);
                                    if (swimNode != null)
                                    {
                                        XmlNode swimLengthNode = swimNode.SelectSingleNode("ns:TotalLengths", nsMgr);
                                        if (swimLengthNode != null && swimLengthNode.InnerText.Length > 0)
                                        {
                                            // The count overwrites the previous value even when it
                                            // has not changed. A repeated count makes
                                            // addPoolLength add a length with no strokes.
                                            poolLengthNumber = (int)XmlConvert.ToDouble(swimLengthNode.InnerText);
                                        }

                                        XmlNode swimTypeNode = swimNode.SelectSingleNode("ns:Type", nsMgr);
                                        if (swimTypeNode != null)
                                        {
                                            switch (swimTypeNode.InnerText.ToLower())
                                            {
                                                case "stroke":
                                                    // Strokes stay in the buffer until the next turn,
                                                    // lap or pause-start event closes a length with
                                                    // them.
                                                    poolStrokes.Add(new SuuntoPoolStroke(timeInSeconds));
                                                    break;
                                                case "turn":
                                                    addPoolLength(poolLengthNumber, poolLength, timeInSeconds, poolLengths, ref poolStrokes);
                                                    break;
                                                case "stylechange":
                                                    // PrevPoolLengthStyle names the style just swum. It
                                                    // fills every untyped stroke in the stored lengths
                                                    // and overwrites every buffered stroke, so all
                                                    // strokes since the previous change take this style.
                                                    XmlNode prevStyleNode = swimNode.SelectSingleNode("ns:PrevPoolLengthStyle", nsMgr);
                                                    if (prevStyleNode != null && prevStyleNode.InnerText.Length > 0)
                                                    {
                                                        string type = prevStyleNode.InnerText.ToLower();
                                                        foreach (SuuntoPoolLength length in poolLengths)
                                                        {
                                                            foreach (SuuntoPoolStroke stroke in length.strokes)
                                                            {
                                                                if (!stroke.hasType)
                                                                {
                                                                    stroke.type = type;
                                                                }
                                                            }
                                                        }
                                                        foreach (SuuntoPoolStroke stroke in poolStrokes)
                                                        {
                                                            stroke.type = type;
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // decide which Laps to use
                {
                    // The loop leaves the last list it enumerates, which is the only list when
                    // just one lap type was seen. With several types, manual wins, then distance;
                    // otherwise the last-enumerated list is kept.
                    IList<SunntoLapInfo> lapsToUse = null;
                    foreach (IList<SunntoLapInfo> lap in readLaps.Values)
                    {
                        lapsToUse = lap;
                    }
                    if (readLaps.Count > 1)
                    {
                        if (readLaps.ContainsKey("manual"))
                        {
                            lapsToUse = readLaps["manual"];
                        }
                        else if (readLaps.ContainsKey("distance"))
                        {
                            lapsToUse = readLaps["distance"];
                        }
                    }
                    // now add the most appropriate lapsToUse for this sport
                    {
                        // lastTime ends up at the end of the last chosen lap, where a trailing lap
                        // for leftover time begins.
                        DateTime lastTime = startTime;
                        TimeSpan totalLapTime = TimeSpan.Zero;
                        float totalLapDist = 0;
                        if (lapsToUse != null)
                        {
                            foreach (SunntoLapInfo info in lapsToUse)
                            {
                                // Each lap is added at its recorded start with the event's
                                // duration. Laps without a distance add nothing to totalLapDist.
                                ILapInfo lap = activity.Laps.Add(info.start, info.duration);
                                lastTime = info.end;
                                totalLapTime += info.duration;
                                if (!float.IsNaN(info.distance))
                                {
                                    lap.TotalDistanceMeters = info.distance;
                                    totalLapDist += info.distance;
                                }
                            }
                        }
                        // For example, totals of 3600 s and 10000 m against laps summing 3540 s
                        // and 9800 m add a last lap of 60 s and 200 m. Both the time and the
                        // distance must be left over for the lap to be added.
                        TimeSpan remainingTime = activity.TotalTimeEntered - totalLapTime;
                        float remainingDist = activity.TotalDistanceMetersEntered - totalLapDist;
                        if (remainingTime.TotalSeconds > 3 && remainingDist > 1) // 3 seconds seems to be the granularity of track data from SML files
                        {
                            ILapInfo lap = activity.Laps.Add(lastTime,remainingTime);
                            lap.TotalDistanceMeters = remainingDist;
                        }

                        if (!float.IsNaN(poolLength))
                        {
                            // This step must follow lap creation, because each pool length is
                            // attached to an existing lap and lap distances are rebuilt from those
                            // lengths.
                            processPoolLengths(activity, poolLength, poolLengths);
                        }

                        FileImporterUtil.FixPoolDuration(activity);
                    }
                }

                // fake HR data if we only have RR
                if (rrSamples != null)
                {
                    {
                        //if there are pause we need to compensate for that
                        double pauseTotalTime = 0;
                        // Paused seconds are summed and added to TotalTimeEntered to form the
                        // cutoff for R-R data, since R-R times keep running through pauses.
                        foreach (IValueRange<DateTime> time in activity.TimerPauses)
                        {
                            TimeSpan diff = time.Upper - time.Lower;
                            pauseTotalTime += diff.TotalSeconds;
                        }

                        //ASSUMPTION: there are no gaps that we have to be worried about (otherwise we need to compare against last time position)
                        float hrLastTime = ((activity.HeartRatePerMinuteTrack != null) && (activity.HeartRatePerMinuteTrack.TotalElapsedSeconds > 0)) ? (float)activity.HeartRatePerMinuteTrack.TotalElapsedSeconds : -1;
                        if (activity.HeartRatePerMinuteTrack == null || activity.HeartRatePerMinuteTrack.TotalElapsedSeconds == 0)
                        {
                            activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
                        }

                        // Each token is one interval in milliseconds, as the divisions by 1000 and
                        // 60000 below show. Each one is parsed with the current culture.
                        String[] splitString = rrSamples.InnerText.Split(' ');
                        float cumulated = 0;
                        float prevRR = float.NaN;
                        float prevRate = float.NaN;
                        float previousTime = 0;
                        foreach (string rrValue in splitString)
                        {
                            float currentRR = Convert.ToSingle(rrValue);
                            cumulated += currentRR;
                            // Running total of intervals rounded to whole seconds, so 12,480 ms
                            // gives 12 s. Intervals past the cutoff end the loop.
                            float cumulatedSeconds = (float)Math.Round(cumulated / 1000);
                            if (cumulatedSeconds > (activity.TotalTimeEntered.TotalSeconds + pauseTotalTime)) // go no further than the end since we don't set any distance for them
                                break;
                            // Requiring a time later than hrLastTime keeps diffSeconds positive,
                            // so the division below never divides by zero.
                            if (currentRR > 0 && cumulatedSeconds > hrLastTime)
                            {
                                // The instant rate is 60000 divided by the interval, so 800 ms
                                // gives 75 bpm. Only rates from 31 to 254 are accepted.
                                float rate = (float)Math.Round(60000 / currentRR);
                                if (rate > 30 && rate < 255)
                                {
                                    if (!float.IsNaN(prevRR))
                                    {
                                        // Once a previous valid interval exists, the rate is
                                        // averaged over two beats: 800 and 760 ms give
                                        // 120000/1560, about 76.9 bpm. The first valid interval
                                        // after an invalid one only sets prevRR and adds no point.
                                        rate = 120000 / (currentRR + prevRR);
                                        float diffSeconds = cumulatedSeconds - hrLastTime;
                                        float diff = (float.IsNaN(prevRate)) ? 0 : Math.Abs(prevRate - rate);
                                        // increase is the change in bpm per second since the
                                        // previous interval that passed the time check. For
                                        // example, 75 to 90 bpm over 1 s gives 15, which is
                                        // rejected unless more than 5 s have passed since the last
                                        // stored point.
                                        float increase = diff / diffSeconds;
                                        float diffInTimes = cumulatedSeconds - previousTime;
                                        if (increase < 10 || diffInTimes > 5)
                                        {
                                            // The time is cut to whole seconds from the activity
                                            // start. It is not shifted for pauses.
                                            DateTime time = activity.StartTime.Add(new System.TimeSpan(0, 0, (int)cumulatedSeconds));
                                            activity.HeartRatePerMinuteTrack.Add(time, rate);
                                            previousTime = cumulatedSeconds;
                                        }
                                    }
                                    prevRR = currentRR;
                                }
                                else
                                {
                                    prevRR = float.NaN;
                                }
                                // prevRate and hrLastTime move on for every interval that passes
                                // the time check, even when the rate is out of range or the point
                                // is rejected. The next jump is judged against this value.
                                prevRate = rate;
                                hrLastTime = cumulatedSeconds;
                            }
                        }
                        // Writes the total milliseconds and the raw R-R text to trace listeners.
                        Trace.WriteLine("seconds = " + cumulated);
                        Trace.WriteLine(rrSamples.InnerText);
                    }
                }


                // A track with fewer than two points is set to null rather than kept with a single
                // point.
                if (activity.HeartRatePerMinuteTrack.Count < 2)
                {
                    activity.HeartRatePerMinuteTrack = null;
                }
                if (activity.CadencePerMinuteTrack.Count < 2)
                {
                    activity.CadencePerMinuteTrack = null;
                }
                if (activity.PowerWattsTrack.Count < 2)
                {
                    activity.PowerWattsTrack = null;
                }
                if (activity.ElevationMetersTrack.Count < 2)
                {
                    activity.ElevationMetersTrack = null;
                }
                if (activity.DistanceMetersTrack.Count < 2)
                {
                    activity.DistanceMetersTrack = null;
                }
                if (activity.TemperatureCelsiusTrack.Count < 2)
                {
                    activity.TemperatureCelsiusTrack = null;
                }
                // When a GPS route with at least two points exists, the separate elevation track
                // is dropped. Elevation then comes only from the altitude stored in the route
                // points.
                if (activity.GPSRoute.Count > 1)
                {
                    activity.ElevationMetersTrack = null;
                }
                if (activity.GPSRoute.Count < 2)
                {
                    activity.GPSRoute = null;
                }

            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            // The activity has already been added to importResults, so true is returned whichever
            // tracks were kept.
            return true;
        }

        /// <summary>
        /// Closes one pool length at sampleTime, starting at the previous length's end, or 0 for
        /// the first. A gap that is too short to be a real length merges the buffered strokes into
        /// the previous length instead. The stroke buffer is always replaced through ref, so the
        /// caller's variable ends up pointing to a new empty list.
        /// </summary>
        private void addPoolLength(int lengthNumber, float poolLength, int sampleTime, IList<SuuntoPoolLength> poolLengths, ref IList<SuuntoPoolStroke> strokes)
        {
            int startTime = 0;
            int endTime = sampleTime;
            bool replacedExistingLength = false;
            int lastLength = poolLengths.Count - 1;
            SuuntoPoolLength length = null;
            if (lastLength >= 0)
            {
                length = poolLengths[lastLength];
                startTime = length.endTime;
                // Clamping to at least one second keeps the division finite when two events share
                // the same second.
                float time = Math.Max(1, endTime - length.endTime);
                float speed = poolLength / time;
                // For example, in a 25 m pool with the previous end at 40 s, an event at 48 s
                // gives 3.125 m/s and is merged, while one at 52 s gives about 2.08 m/s and
                // becomes a new length from 40 to 52 s. A merge with an empty buffer changes
                // nothing.
                if (speed > 2.5)
                {
                    // we have too many strokes for this 
                    if (strokes.Count > 0)
                    {
                        foreach (SuuntoPoolStroke stroke in strokes)
                        {
                            length.strokes.Add(stroke);
                        }
                        length.endTime = endTime;
                    }
                    replacedExistingLength = true;
                }
            }
            if (!replacedExistingLength)
            {
                IList<SuuntoPoolStroke> newStrokes = strokes;
                // A repeated length number means the watch did not count a new length, so the
                // entry is added with no strokes. processPoolLengths then gives it no distance
                // and it does not mark its lap as not rest.
                if (length != null && lengthNumber == length.lengthNumber)
                {
                    newStrokes = new List<SuuntoPoolStroke>();
                }
                poolLengths.Add(new SuuntoPoolLength(lengthNumber, startTime, endTime, newStrokes));
            }
            // Stored lengths keep their own copied lists, so replacing the buffer here does not
            // change them.
            strokes = new List<SuuntoPoolStroke>();
        }

        /// <summary>
        /// Units are chosen by whether the pool length is nearer a whole number in meters or in
        /// yards. For example, 22.86 m is exactly 25 yd, so yards are used. 25 m is about 27.34 yd,
        /// so meters are used.
        /// </summary>
        private void processPoolLengths(IActivity activity, float poolLength, IList<SuuntoPoolLength> poolLengths)
        {
            float alternateLength = (float)Length.Convert(poolLength, Length.Units.Meter, Length.Units.Yard);
            Length.Units units = (Math.Abs(poolLength - Math.Round(poolLength)) > Math.Abs(alternateLength - Math.Round(alternateLength)) ? Length.Units.Yard : Length.Units.Meter);
            IList<PoolLengthInfo> poolLengthInfo = new List<PoolLengthInfo>();
            // Each length starts at the previous length's current end, which includes any
            // extension made by a merge. The first length starts at 0.
            float prevEndTime = 0;
            foreach (SuuntoPoolLength suuntoPoolLength in poolLengths)
            {
                poolLengthInfo.Add(new PoolLengthInfo(prevEndTime, suuntoPoolLength));
                prevEndTime = suuntoPoolLength.endTime;
            }

            // Lap distances are rebuilt from pool lengths, and laps start as rest. Any lap getting
            // a length with strokes is switched to non-rest.
            foreach (ILapInfo lap in activity.Laps)
            {
                lap.TotalDistanceMeters = 0;
                lap.Rest = true;
            }

            foreach (PoolLengthInfo length in poolLengthInfo)
            {
                // Adding one second places a length in the lap that begins exactly at its start.
                // The backward search then takes the latest lap starting at or before that time.
                // Lengths that start before the first lap are not added to any lap.
                DateTime time = activity.StartTime.AddSeconds(length.start + 1);
                for (int lapIndex = activity.Laps.Count - 1; lapIndex >= 0; lapIndex--)
                {
                    if (time >= activity.Laps[lapIndex].StartTime)
                    {
                        // Every length is added to its lap, even one without strokes. Only lengths
                        // with strokes get units, a count, a style and a distance.
                        IPoolLengthInfo lengthInfo = activity.Laps[lapIndex].PoolLengths.Add(time, TimeSpan.FromSeconds(length.time));
                        if (length.numStrokes > 0)
                        {
                            lengthInfo.DistanceUnits = units;
                            lengthInfo.StrokeCount = length.numStrokes;
                            // An empty or unlisted style leaves StrokeType as the pool length was
                            // created.
                            switch (length.type)
                            {
                                case "freestyle":
                                    lengthInfo.StrokeType = SwimStroke.Type.Freestyle;
                                    break;
                                case "breaststroke":
                                    lengthInfo.StrokeType = SwimStroke.Type.Breast;
                                    break;
                                case "backstroke":
                                    lengthInfo.StrokeType = SwimStroke.Type.Back;
                                    break;
                                case "butterfly":
                                    lengthInfo.StrokeType = SwimStroke.Type.Butterfly;
                                    break;
                                case "drill":
                                    lengthInfo.StrokeType = SwimStroke.Type.Drill;
                                    break;
                                case "mixed":
                                    lengthInfo.StrokeType = SwimStroke.Type.Mixed;
                                    break;
                            }

                            lengthInfo.TotalDistanceMeters = poolLength;
                            // A lap's distance is the pool length times its lengths that have
                            // strokes. For example, four such 25 m lengths give 100 m.
                            activity.Laps[lapIndex].TotalDistanceMeters += poolLength;
                            activity.Laps[lapIndex].Rest = false;
                        }

                        break;
                    }
                }
            }
        }
    }
    #endregion
}
