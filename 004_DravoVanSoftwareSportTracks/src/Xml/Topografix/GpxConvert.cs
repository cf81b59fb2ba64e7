/*
 * Converts between GPX data models and the application's activity objects, in both directions.
 * Export keeps only route items that have GPS points and writes each as a single-segment track.
 * Import turns GPX 1.1 tracks and routes, and GPX 1.0 tracks and routes, into activities through
 * AddActivityPoint, which keeps each GPS route in time order and drops points that go backwards;
 * FixActivityStartTime then aligns the start time with the route. When a GPX extensions block in
 * one specific namespace carries full activity records, those records are built first and keyed by
 * id. Track conversion then claims records whose id equals a track number, and any records left
 * unclaimed are appended as standalone activities.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Algorithm;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using GarminGPS.Xml.Topografix.Gpx11;
using DravoVanSoftware.SportTracks.Util;
using Gpx10Xml = DravoVanSoftware.SportTracks.Xml.Topografix.Gpx10;

namespace DravoVanSoftware.SportTracks.Xml.Topografix
{
  public class GpxConvert
  {
    /// <summary>
    /// Fixed local-time epoch for the binary track formats, which store start times as whole
    /// seconds past it; because the kind is Local, the ToUniversalTime calls in the readers shift
    /// the result by the machine's own time zone offset.
    /// </summary>
    private static DateTime trackDataTimeEpoch = new DateTime(1990, 1, 1, 0, 0, 0, DateTimeKind.Local); 

    #region ISerializable Converts
    ///<summary>
    /// Make a GPX compliant XML document from a GpsRun/ IRoute
    ///</summary>
    public static gpxType ToGPX(ILogbook logbook, IList<IGPSRouteItem> routeItems)
    {
      // Only the major and minor parts of the executing assembly's version go into the creator
      // string; build and revision are dropped.
      Version ver = Assembly.GetExecutingAssembly().GetName().Version;
      gpxType gpx = new gpxType();
      gpx.creator = "SportTracks " + ver.Major + "." + ver.Minor;
      gpx.version = "1.1";
      gpx.metadata = new metadataType();
      // Items whose GPSRoute is null or empty are filtered out first, so the trk array is sized
      // exactly to the items that have points and contains no null entries.
      IList<IGPSRouteItem> validRoute = new List<IGPSRouteItem>();
      foreach (IGPSRouteItem item in routeItems)
      {
        if (item.GPSRoute != null && item.GPSRoute.Count > 0)
        {
          validRoute.Add(item);
        }
      }
      
      gpx.trk = new trkType[validRoute.Count];
      for (int i = 0; i < validRoute.Count; i++)
      {
        gpx.trk[i] = new trkType();
        // Each track is allocated here and then filled in place by ToGpxTrack, which sets its
        // name, comment and one segment.
        GpxConvert.ToGpxTrack(validRoute[i], gpx.trk[i]);
      }
      return gpx;
    }

    ///<summary>
    /// Make an activity/route from the trkseg that created it
    ///</summary>
    public static IList<IActivity> ToActivityList(trkType[] tracks)
    {
      // With no extensions block, no embedded activity records are read, so every track segment
      // becomes a new activity.
      return ToActivityList(tracks, (extensionsType)null);
    }
    /**
     * Convert a GPX type to an ActivityList, extending with any existing created activityList
     * */
    public static IList<IActivity> ToActivityList(trkType[] tracks, extensionsType extensions)
    {
      // Starts empty rather than null, so the per-track lookup always has a map to check, even
      // when no embedded records are present.
      Dictionary<string, IActivity> createdActivities = new Dictionary<string, IActivity>();
      //Get the ST single activity gpx conversion
      if (extensions != null && extensions.Any != null && extensions.Any.Length > 0 && extensions.Any[0].NamespaceURI.Equals("urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD"))
      {
        // Only the first element of extensions.Any is inspected for the namespace and kind. The
        // namespace manager binds the prefix "st", which all XPath queries in
        // ReadSportTracksActivities depend on, so it must be built before any record is read.
        XmlNamespaceManager nsmgr = new XmlNamespaceManager(extensions.Any[0].OwnerDocument.NameTable);
        nsmgr.AddNamespace("st", "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD");
        // Two layouts are accepted: the Any array holds activity elements directly, and the whole
        // array is passed on; or its first element is a logbook that wraps
        // st:activities/st:activity children.
        if (extensions.Any[0].LocalName.Equals("activity"))
        {          
           createdActivities = ReadSportTracksActivities(extensions.Any, nsmgr);
        }
        else if (extensions.Any[0].LocalName.Equals("logbook"))
        {
          XmlNodeList activities = extensions.Any[0].SelectNodes("st:activities/st:activity", nsmgr);
          if (activities != null)
          {
            XmlElement[] activityElements = new XmlElement[activities.Count];
            for (int i = 0; i < activities.Count; i++)
            {
              // The XPath selects only elements, so the cast holds; an array is built because
              // ReadSportTracksActivities takes XmlElement[] rather than a node list.
              activityElements[i] = (XmlElement)activities[i];
            }
            createdActivities = ReadSportTracksActivities(activityElements, nsmgr);
          }
        }
      }

      List<IActivity> results = new List<IActivity>();
      if (tracks != null)
      {
        foreach(trkType track in tracks)
        {
          // Each track removes the records it claims from createdActivities, so once the loop
          // finishes, only unmatched records are left in the dictionary.
          results.AddRange(ToActivityList(track, createdActivities));
        }
      }
      //Any left over are just new activities created with no real account
      results.AddRange(createdActivities.Values);
      // Track-derived activities come first, followed by the unclaimed records in dictionary
      // enumeration order.
      return results;
    }

    ///<summary>
    /// Make an activity/route from the trkseg that created it
    ///</summary>
    public static IList<IActivity> ToActivityList(trkType track)
    {
      // Passing a null dictionary skips the record lookup, so every segment becomes a brand new
      // activity.
      return GpxConvert.ToActivityList(track, null);
    }
    private static IList<IActivity> ToActivityList(trkType track, Dictionary<string, IActivity> createdActivities)
    {
      // Created once per track from the first TrackPointExtension element that is encountered,
      // then reused for that track's later points.
      XmlNamespaceManager nsmgr = null; // not created until needed
      IList<IActivity> activities = new List<IActivity>();
      if (track.trkseg != null)
      {
        // The track number is the key matched against the id attribute of the embedded activity
        // records.
        string number = track.number;
        string name = track.name;
        string notes = track.cmt;

        for (int i = 0; i < track.trkseg.Length; ++i)
        {
          trksegType segment = track.trkseg[i];
          string segName = name;
          if (track.trkseg.Length > 1)
          {
            // Multi-segment example: a track named "Run" with 3 segments names its second activity
            // "Run (2 of 3 )", trailing space included; a single segment keeps the plain name.
            segName = name + " (" + (i + 1) + " of " + track.trkseg.Length + " )";
          }
          IActivity activity = null;
          //First check to if there is an existing activity for this number already
          if (number != null && createdActivities != null && createdActivities.ContainsKey(number))
          {
            activity = createdActivities[number];
            createdActivities.Remove(number);
          }
          else
          {
            //Otherwise make a brand new activity
            activity = new Activity();
            activity.Name = segName;
            activity.Notes = (notes != null) ? notes : "";
          }
          if (segment.trkpt != null)
          {
            foreach (wptType point in segment.trkpt)
            {
              // The returned time is the timestamp actually stored for the point. It is
              // DateTime.MinValue when the point was dropped for going backwards, or when it had
              // no time and the route was still empty.
              DateTime time = AddActivityPoint(activity, point.time, point.timeSpecified, (double)point.ele, point.eleSpecified, (double)point.lat, (double)point.lon);

              // Handle extensions
              if (point.extensions != null && point.extensions.Any != null)
              {
                foreach (XmlElement extension in point.extensions.Any)
                {
                  // Handle timer pauses
                  if (extension.Name == "st:timerPaused")
                  {
                    // The pause runs from the second-to-last route entry, which is the point
                    // before this one, to this point's time. At least two route entries are
                    // needed. The element name must match the "st:timerPaused" prefix exactly.
                    if (activity.GPSRoute != null && activity.GPSRoute.Count > 1)
                    {
                      DateTime beginTime = activity.GPSRoute.EntryDateTime(activity.GPSRoute[activity.GPSRoute.Count - 2]);
                      activity.TimerPauses.Add(new ValueRange<DateTime>(beginTime, point.time));
                    }
                  }

                  // Handle TrackPointExtension hr and cadence
                  if (extension.NamespaceURI == "http://www.garmin.com/xmlschemas/TrackPointExtension/v1" &&
                    extension.LocalName == "TrackPointExtension")
                  {
                    if (nsmgr == null)
                    {
                      // The prefix is bound exactly as it appears in the file, so the XPath
                      // queries below can use it.
                      nsmgr = new XmlNamespaceManager(extension.OwnerDocument.NameTable);
                      nsmgr.AddNamespace(extension.Prefix, extension.NamespaceURI);
                    }

                    // Heart rate and cadence are attached only when the GPS point was actually
                    // stored, so sensor samples share their timestamps with route entries.
                    if (time != DateTime.MinValue)
                    {
                      // The query is built from the element's own prefix; for a prefix "gpxtpx" it
                      // becomes "./gpxtpx:hr".
                      XmlNode heartRateNode = extension.SelectSingleNode("./" + extension.Prefix + ":hr", nsmgr);
                      if (heartRateNode != null)
                      {
                        // A non-numeric value is ignored without any error; the GPS point and any
                        // cadence value are still kept.
                        try
                        {
                          float heartRateValue = (float)XmlConvert.ToDouble(heartRateNode.InnerText);
                          AddActivityHRPoint(activity, time, heartRateValue);
                        }
                        catch
                        { }
                      }

                      XmlNode cadNode = extension.SelectSingleNode("./" + extension.Prefix + ":cad", nsmgr);
                      if (cadNode != null)
                      {
                        try
                        {
                          float cadValue = (float)XmlConvert.ToDouble(cadNode.InnerText);
                          AddActivityCadencePoint(activity, time, cadValue);
                        }
                        catch
                        { }
                      }
                    }
                  }
                }
              }
            }
          }
          // Aligns the start time with the first route entry. An activity with no stored points
          // keeps whatever start time it already had.
          FixActivityStartTime(activity);
          activities.Add(activity);
        }
      }
      return activities;
    }

    /// <summary>
    /// Builds one activity per element that has a non-empty id. Each record is parsed inside its
    /// own try block, so any exception logs the error and discards that record only. A record is
    /// kept only if a start time was resolved. A duplicate id makes Dictionary.Add throw, so the
    /// later record with that id is logged and dropped.
    /// </summary>
    private static Dictionary<string, IActivity> ReadSportTracksActivities(System.Xml.XmlElement[] elements, System.Xml.XmlNamespaceManager nsmgr)
    {
      Dictionary<string, IActivity> results = new Dictionary<string, IActivity>();
      foreach (System.Xml.XmlElement activityElement in elements)
      {
        string id = activityElement.GetAttribute("id");
        if (id.Length > 0)
        {
          try
          {
            IActivity activity = new Activity();

            if (activityElement.GetAttribute("startTime").Length > 0)
            {
              // The start time is parsed as UTC, and the time zone offset is local minus UTC as
              // given by the machine's current zone settings.
              activity.StartTime = XmlConvert.ToDateTime(activityElement.GetAttribute("startTime"), XmlDateTimeSerializationMode.Utc);
              activity.TimeZoneUtcOffset = activity.StartTime.ToLocalTime() - activity.StartTime;
            }

            activity.HasStartTime = XmlUtils.ReadAttrib(activityElement, "hasStartTime", true);
            // "useGPSData" defaults to true, so UseEnteredData defaults to false when the
            // attribute is missing.
            activity.UseEnteredData = !XmlUtils.ReadAttrib(activityElement, "useGPSData", true);
            activity.TotalDistanceMetersEntered = XmlUtils.ReadFloatAttrib(activityElement, "distanceEntered", 0);
            activity.TotalTimeEntered = XmlUtils.ReadAttrib(activityElement, "timeEntered", TimeSpan.Zero);
            activity.TotalCalories = XmlUtils.ReadFloatAttrib(activityElement, "calories", 0);
            activity.AverageHeartRatePerMinuteEntered = XmlUtils.ReadFloatAttrib(activityElement, "avgHREntered", 0);
            activity.MaximumHeartRatePerMinuteEntered = XmlUtils.ReadFloatAttrib(activityElement, "maxHREntered", 0);
            activity.Location = activityElement.GetAttribute("location");
            activity.Notes = activityElement.GetAttribute("notes");
            // The stored attribute is doubled on read; for example, intensity="3" gives an
            // Intensity of 6.
            activity.Intensity = 2 * XmlUtils.ReadAttrib(activityElement, "intensity", 0);
            // A category is resolved only when the application and its logbook exist. The lookup
            // is by name, and an unknown name leaves the activity's default category in place.
            if (Application.Instance != null && Application.Instance.Logbook != null)
            {
              XmlElement elementCategory = (XmlElement)activityElement.SelectSingleNode("st:category", nsmgr);
              if (elementCategory != null)
              {
                string categoryName = elementCategory.GetAttribute("name");
                if (categoryName != null)
                {
                  IActivityCategory category = ActivityCategory.FindCategoryByName(Application.Instance.Logbook.ActivityCategories, categoryName, false);
                  if (category != null)
                  {
                    activity.Category = category;
                  }
                }
              }
            }

            // GPS Track
            Read13BinaryGPSTrack(activity, (XmlElement)activityElement.SelectSingleNode("st:trackData", nsmgr));
            // The binary tracks are read first. Each reader assigns its track only when its
            // element exists, and sets the track back to null when no samples were kept, so the
            // checks below can fall back to the element-based formats.
            Read13BinaryHeartRateTrack(activity, (XmlElement)activityElement.SelectSingleNode("st:hrTrackData", nsmgr));
            Read13BinaryCadenceTrack(activity, (XmlElement)activityElement.SelectSingleNode("st:cadenceTrackData", nsmgr));
            Read13BinaryPowerTrack(activity, (XmlElement)activityElement.SelectSingleNode("st:powerTrackData", nsmgr));

            // Heart Rate Track
            if (activity.HeartRatePerMinuteTrack == null)
            {
              // The element-based track is read only when no binary heart rate track was produced.
              // The start time is filled in from the first non-empty track, tried in the order
              // heart rate, cadence, power, and only when neither the startTime attribute nor an
              // earlier track set it.
              activity.HeartRatePerMinuteTrack = ReadTrackData(activity, activityElement, nsmgr, "st:heartRateTrack/st:heartRate", "bpm");
              if (activity.StartTime == DateTime.MinValue && activity.HeartRatePerMinuteTrack != null && activity.HeartRatePerMinuteTrack.Count > 0)
              {
                activity.StartTime = activity.HeartRatePerMinuteTrack.StartTime;
                activity.TimeZoneUtcOffset = activity.StartTime.ToLocalTime() - activity.StartTime;
              }
            }

            // Cadence Track
            if (activity.CadencePerMinuteTrack == null)
            {
              activity.CadencePerMinuteTrack = ReadTrackData(activity, activityElement, nsmgr, "st:cadenceTrack/st:cadence", "rpm");
              if (activity.StartTime == DateTime.MinValue && activity.CadencePerMinuteTrack != null && activity.CadencePerMinuteTrack.Count > 0)
              {
                activity.StartTime = activity.CadencePerMinuteTrack.StartTime;
                activity.TimeZoneUtcOffset = activity.StartTime.ToLocalTime() - activity.StartTime;
              }
            }

            // Power Track
            if (activity.PowerWattsTrack == null)
            {
              activity.PowerWattsTrack = ReadTrackData(activity, activityElement, nsmgr, "st:powerTrack/st:power", "watts");
              if (activity.StartTime == DateTime.MinValue && activity.PowerWattsTrack != null && activity.PowerWattsTrack.Count > 0)
              {
                activity.StartTime = activity.PowerWattsTrack.StartTime;
                activity.TimeZoneUtcOffset = activity.StartTime.ToLocalTime() - activity.StartTime;
              }
            }

            // Climb
            string ascend = activityElement.GetAttribute("ascendEntered");
            string descend = activityElement.GetAttribute("descendEntered");
            // Entered climb is used only when both attributes are present and both parse. If the
            // ascent parses but the descent fails, the ascent value stays set, and the computed
            // values below then replace both.
            bool climbSet = false;
            if (ascend.Length > 0 && descend.Length > 0)
            {
              try
              {
                activity.TotalAscendMetersEntered = XmlConvert.ToSingle(ascend);
                activity.TotalDescendMetersEntered = XmlConvert.ToSingle(descend);
                climbSet = true;
              }
              catch { }
            }
            // Climb is computed from the activity's data through the info cache, using the
            // currently selected climb zone, and only for records that use entered data.
            if (!climbSet && activity.UseEnteredData) // Calculate climb from track
            {
              IZoneCategory climbZone = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone;
              if (climbZone != null)
              {
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                activity.TotalAscendMetersEntered = (float)info.TotalAscendingMeters(climbZone);
                activity.TotalDescendMetersEntered = (float)info.TotalDescendingMeters(climbZone);
              }
            }

            // Splits
            XmlNodeList splitNodes = activityElement.SelectNodes("st:splits/st:split", nsmgr);
            // Split attributes hold cumulative values, so the code tracks the last time and last
            // distance seen and works with the differences.
            if (splitNodes != null)
            {
              double lastDist = 0;
              double lastTime = 0;
              // Laps start from the earliest available data: the GPS route, then heart rate, then
              // cadence, and otherwise the activity start time.
              DateTime curDate = activity.StartTime;
              if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
              {
                curDate = activity.GPSRoute.StartTime;
              }
              else if (activity.HeartRatePerMinuteTrack != null && activity.HeartRatePerMinuteTrack.Count > 0)
              {
                curDate = activity.HeartRatePerMinuteTrack.StartTime;
              }
              else if (activity.CadencePerMinuteTrack != null && activity.CadencePerMinuteTrack.Count > 0)
              {
                curDate = activity.CadencePerMinuteTrack.StartTime;
              }
              foreach (XmlElement splitElement in splitNodes)
              {
                bool isTimed = false;
                try
                {
                  string sTime = splitElement.GetAttribute("time");
                  if (sTime.Length > 0)
                  {
                    isTimed = true;
                    double time = XmlConvert.ToDouble(sTime);
                    if (time != 0)
                    {
                      if (time != lastTime)
                      {
                        // Lap length is the difference between cumulative times; splits at 300 and
                        // 620 seconds give laps of 300 s and 320 s. A time of zero, or a time
                        // equal to the previous one, creates no lap.
                        TimeSpan span = TimeSpan.FromSeconds(time - lastTime);

                        ILapInfo lap = activity.Laps.Add(curDate, span);
                        // The next lap starts after this lap's span plus any timer pauses inside
                        // it, so laps do not overlap recorded pauses.
                        curDate = DateTimeRangeSeries.AddTimeAndPauses(curDate, span, activity.TimerPauses);

                        string sDist = splitElement.GetAttribute("distance");
                        if (sDist.Length > 0)
                        {
                          try
                          {
                            lap.TotalDistanceMeters = (float)XmlConvert.ToDouble(sDist);
                          }
                          catch { }
                        }

                        string sHeart = splitElement.GetAttribute("bpm");
                        if (sHeart.Length > 0)
                        {
                          try
                          {
                            lap.AverageHeartRatePerMinute = (float)XmlConvert.ToDouble(sHeart);
                          }
                          catch { }
                        }
                      }
                      lastTime = time;
                    }
                  }
                }
                catch { }
                try
                {
                  // Splits without a time attribute become cumulative distance markers, and zero
                  // or repeated distances are skipped. A split whose time attribute is present but
                  // fails to parse still counts as timed, so it is not used as a distance marker.
                  if (!isTimed)
                  {
                    string sDist = splitElement.GetAttribute("distance");
                    if (sDist.Length > 0)
                    {
                      double dist = XmlConvert.ToDouble(sDist);
                      if (dist != 0)
                      {
                        if (dist != lastDist)
                        {
                          activity.DistanceMarkersMeters.Add((float)dist);
                        }
                        lastDist = dist;
                      }
                    }
                  }
                }
                catch { }
              }
            }
            // A record with no startTime attribute and no data track to take a start time from is
            // discarded.
            if (activity.StartTime != DateTime.MinValue)
            {
              results.Add(id, activity);
            }
          }
          catch (Exception ex) 
          {
            Logger.GetLogger(typeof(GpxConvert)).Error(ex);
          }
        }
      }
      return results;
    }

    /// <summary>
    /// Reads samples from child elements that each have a "time" attribute and a value attribute.
    /// Returns null when no values were kept. An unparsable time throws, and
    /// ReadSportTracksActivities then discards the whole record.
    /// </summary>
    private static NumericTimeDataSeries2 ReadTrackData(IActivity activity, XmlElement element, XmlNamespaceManager nsmgr, string elementsId, string valueId)
    {
      NumericTimeDataSeries2 track = null;
      XmlNodeList elements = element.SelectNodes(elementsId, nsmgr);
      if (elements != null)
      {
        track = new NumericTimeDataSeries2();
        foreach (XmlElement valueElement in elements)
        {
          DateTime time = XmlConvert.ToDateTime(valueElement.GetAttribute("time"), XmlDateTimeSerializationMode.Utc);
          float value = XmlUtils.ReadFloatAttrib(valueElement, valueId, float.NaN);
          // A missing or unparsable value gives NaN and skips the sample, but the pause check
          // below still runs for it.
          if (!float.IsNaN(value))
          {
            track.Add(time, value);
          }

          string paused = valueElement.GetAttribute("timerPaused");
          // Only the exact string "true" marks a pause; the range begins at the previous stored
          // sample and ends at this sample's time.
          if (track.Count > 1 && paused == "true")        
          {
            DateTime beginTime = track.EntryDateTime(track[track.Count - 2]);
            activity.TimerPauses.Add(new ValueRange<DateTime>(beginTime, time));
          }
        }
        if (track.Count == 0)
        {
          track = null;
        }
      }
      return track;
    }

    // Old GPS track format 1.3
    private static void Read13BinaryGPSTrack(IActivity activity, XmlElement nodeTrackData)
    {
      // Binary layout: for format 2, an Int64 start offset in seconds; then an Int64 count; then
      // per sample, the offset (Int64 for format 1, UInt16 for format 2), float latitude, float
      // longitude, Int16 elevation, and a bool pause flag. One format 2 sample is 2+4+4+2+1 = 13
      // bytes, and one format 1 sample is 19 bytes.
      if (nodeTrackData != null)
      {
        // 1-second timestamps relative to beginning of trip.
        // Actual timestamps calculatable because trip has a start timestamp.
        activity.GPSRoute = new GPSRoute2();
        ITimeDataSeries<IGPSPoint> track = activity.GPSRoute;
        int version = XmlConvert.ToInt32(nodeTrackData.GetAttribute("version"));
        // Data section of element is just base64-encoded version of byte[]
        XmlCDataSection cdata = (XmlCDataSection)nodeTrackData.FirstChild; // There should only be one...
        byte[] rawBytes = Convert.FromBase64String(cdata.Data);
        using (MemoryStream ms = new MemoryStream(rawBytes))
        using (BinaryReader br = new BinaryReader(ms))
        {
          try
          {
            DateTime timeSegStart = trackDataTimeEpoch;
            // Version 2+ can have faster recording rates
            if (version == 2)
            {
              long time = br.ReadInt64();
              timeSegStart = timeSegStart.AddSeconds(time).ToUniversalTime();
            }
            long count = br.ReadInt64();
            long value = 0;
            for (int i = 0; i < count; ++i)
            {
              DateTime timeCur = timeSegStart;
              value = 0;
              if (version == 1)
              {
                value = br.ReadInt64();
              }
              else if (version == 2)
              {
                value = br.ReadUInt16();
              }
              timeCur = timeCur.AddSeconds(value);
              float latitude = br.ReadSingle();
              float longitude = br.ReadSingle();
              float val3 = float.NaN;
              short throwaway = br.ReadInt16();
              // short.MinValue marks a missing elevation, which is stored as NaN.
              if (throwaway != short.MinValue) // -32768 == no value
              {
                val3 = throwaway;
              }
              bool paused = br.ReadBoolean();
              GPSPoint point = new GPSPoint(latitude, longitude, val3);
              bool add = true;
              // Don't add 0, 0, 0 values
              if (latitude == 0 && longitude == 0 && val3 == 0)
              {
                // Only exact 0/0/0 points are dropped. A 0,0 point with no elevation has NaN,
                // which is not equal to 0, so it is kept.
                add = false;
              }
              // Don't add elements already there.
              if (track.Count > 0 && track.EntryDateTime(track[track.Count - 1]) > timeCur)
              {
                // Only samples strictly earlier than the last stored entry are rejected; equal
                // timestamps are kept.
                add = false;
              }
              if (add)
              {
                track.Add(timeCur, point);
                // Add the pause
                if (paused && track.Count > 1)
                {
                  DateTime beginTime = track.EntryDateTime(track[track.Count - 2]);
                  activity.TimerPauses.Add(new ValueRange<DateTime>(beginTime, timeCur));
                }
              }
            }
          }
          finally
          {
            // The finally block runs even when the stream ends early, clearing an empty route. The
            // exception still propagates, so ReadSportTracksActivities then drops the whole
            // record.
            if (((IGPSRouteItem)activity).GPSRoute.Count == 0)
            {
              ((IGPSRouteItem)activity).GPSRoute = null;
            }
          }
        }
      }
    }
    // Old hr format: 1.3
    private static void Read13BinaryHeartRateTrack(IActivity activity, XmlElement nodeTrackData)
    {
      // Same framing as the GPS reader, but each sample is the offset followed by the pause flag
      // and a one-byte heart rate; a format 2 sample is 2+1+1 = 4 bytes.
      if (nodeTrackData != null)
      {
        activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
        ITimeDataSeries<float> track = activity.HeartRatePerMinuteTrack;
        int version = XmlConvert.ToInt32(nodeTrackData.GetAttribute("version"));
        // Data section of element is just base64-encoded version of byte[]
        XmlCDataSection cdata = (XmlCDataSection)nodeTrackData.FirstChild; // There should only be one...
        byte[] rawBytes = Convert.FromBase64String(cdata.Data);
        using (MemoryStream ms = new MemoryStream(rawBytes))
        using (BinaryReader br = new BinaryReader(ms))
        {
          try
          {
            DateTime timeSegStart = trackDataTimeEpoch;
            // Version 2+ can have faster recording rates
            if (version == 2)
            {
              long time = br.ReadInt64();
              timeSegStart = timeSegStart.AddSeconds(time).ToUniversalTime();
            }
            long count = br.ReadInt64();
            long value = 0;
            for (int i = 0; i < count; ++i)
            {
              DateTime timeCur = timeSegStart;
              value = 0;
              if (version == 1)
              {
                value = br.ReadInt64();
              }
              else if (version == 2)
              {
                value = br.ReadUInt16();
              }
              timeCur = timeCur.AddSeconds(value);
              bool pause = br.ReadBoolean();
              float point = br.ReadByte();
              bool add = true;
              // Don't add elements already there.
              if (track.Count > 0 && track.EntryDateTime(track[track.Count - 1]) > timeCur)
              {
                // A sample earlier than the last stored one is skipped, so the series stays in
                // time order.
                add = false;
              }
              if (add)
              {
                track.Add(timeCur, point);
                // Add the pause
                if (pause && track.Count > 1)
                {
                  DateTime beginTime = track.EntryDateTime(track[track.Count - 2]);
                  activity.TimerPauses.Add(new ValueRange<DateTime>(beginTime, timeCur));
                }
              }
            }
          }
          finally
          {
            // An empty series becomes null, so ReadSportTracksActivities falls back to the
            // element-based heart rate track.
            if (activity.HeartRatePerMinuteTrack.Count == 0)
            {
              activity.HeartRatePerMinuteTrack = null;
            }
          }
        }
      }
    }
    // Old cadence format: byte
    private static void Read13BinaryCadenceTrack(IActivity activity, XmlElement nodeTrackData)
    {
      if (nodeTrackData != null)
      {
        // 1-second timestamps relative to beginning of trip.
        // Version 0: Byte data
        activity.CadencePerMinuteTrack = new NumericTimeDataSeries2();
        try
        {
          // The helper reads straight into the activity's new series; the finally block clears it
          // when nothing was kept, even when reading throws.
          Read13BinaryByteTrack(activity, activity.CadencePerMinuteTrack, nodeTrackData);
        }
        finally
        {
          if (activity.CadencePerMinuteTrack.Count == 0)
          {
            activity.CadencePerMinuteTrack = null;
          }
        }
      }
    }
    // Old power format: short
    private static void Read13BinaryPowerTrack(IActivity activity, XmlElement nodeTrackData)
    {
      if (nodeTrackData != null)
      {
        // Version 1+ Empty power data
        activity.PowerWattsTrack = new NumericTimeDataSeries2();
        try
        {
          // Power uses the same framing as cadence, but with a signed 16-bit value per sample.
          Read13BinaryShortTrack(activity, activity.PowerWattsTrack, nodeTrackData);
        }
        finally
        {
          if (activity.PowerWattsTrack.Count == 0)
          {
            activity.PowerWattsTrack = null;
          }
        }
      }
    }
    // Old data format: byte
    private static void Read13BinaryByteTrack(IActivity activity, INumericTimeDataSeries dataSeries, XmlElement nodeTrackData)
    {
      if (nodeTrackData != null)
      {
        // Version 0: Byte data
        int version = XmlConvert.ToInt32(nodeTrackData.GetAttribute("version"));
        // Data section of element is just base64-encoded version of byte[]
        XmlCDataSection cdata = (XmlCDataSection)nodeTrackData.FirstChild; // There should only be one...
        byte[] rawBytes = Convert.FromBase64String(cdata.Data);
        using (MemoryStream ms = new MemoryStream(rawBytes))
        using (BinaryReader br = new BinaryReader(ms))
        {
          // Unlike the GPS and heart rate readers, the start offset is always read here, whatever
          // the version attribute says.
          DateTime timeSegStart = trackDataTimeEpoch.AddSeconds(br.ReadInt64()).ToUniversalTime();
          long count = br.ReadInt64();
          // Each sample is a UInt16 offset, a pause flag and a byte value, 4 bytes in all; the
          // largest offset, 65535 s, is about 18.2 hours after the start.
          for (int i = 0; i < count; ++i)
          {
            ushort time = br.ReadUInt16();
            bool paused = br.ReadBoolean();
            byte val = br.ReadByte();
            DateTime timeCur = timeSegStart.AddSeconds(time);
            // Equal timestamps are accepted; only samples that go back in time are skipped.
            bool add = dataSeries.Count == 0 || dataSeries.EntryDateTime(dataSeries[dataSeries.Count - 1]) <= timeCur; // don't add elements already there
            if (add)
            {
              dataSeries.Add(timeCur, (float)val);
              // Add the pause
              if (paused && dataSeries.Count > 1)
              {
                DateTime beginTime = dataSeries.EntryDateTime(dataSeries[dataSeries.Count - 2]);
                activity.TimerPauses.Add(new ValueRange<DateTime>(beginTime, timeCur));
              }
            }
          }
        }
      }
    }
    private static void Read13BinaryShortTrack(IActivity activity, INumericTimeDataSeries dataSeries, XmlElement nodeTrackData)
    {
      if (nodeTrackData != null)
      {
        // Data section of element is just base64-encoded version of byte[]
        int version = XmlConvert.ToInt32(nodeTrackData.GetAttribute("version"));
        XmlCDataSection cdata = (XmlCDataSection)nodeTrackData.FirstChild; // There should only be one...
        byte[] rawBytes = Convert.FromBase64String(cdata.Data);
        using (MemoryStream ms = new MemoryStream(rawBytes))
        using (BinaryReader br = new BinaryReader(ms))
        {
          // Same framing as the byte reader; each sample is a UInt16 offset, a pause flag and an
          // Int16 value, 5 bytes in all.
          DateTime timeSegStart = trackDataTimeEpoch.AddSeconds(br.ReadInt64()).ToUniversalTime();
          long count = br.ReadInt64();
          for (int i = 0; i < count; ++i)
          {
            ushort time = br.ReadUInt16();
            bool paused = br.ReadBoolean();
            short val = br.ReadInt16();
            DateTime timeCur = timeSegStart.AddSeconds(time);
            bool add = dataSeries.Count == 0 || dataSeries.EntryDateTime(dataSeries[dataSeries.Count - 1]) <= timeCur;
            if (add)
            {
              dataSeries.Add(timeCur, (float)val);
              // Add the pause
              if (paused && dataSeries.Count > 1)
              {
                DateTime beginTime = dataSeries.EntryDateTime(dataSeries[dataSeries.Count - 2]);
                activity.TimerPauses.Add(new ValueRange<DateTime>(beginTime, timeCur));
              }
            }
          }
        }
      }
    }
    #endregion

    #region Activity Conversion Methods
    ///<summary>
    /// Make an Activity from a gpx route type
    ///</summary>
    public static IList<IActivity> ToActivityList(rteType[] routes)
    {
      IList<IActivity> results = new List<IActivity>();
      if (routes != null)
      {
        foreach (rteType gpxRoute in routes)
        {
          IActivity activity = ToActivity(gpxRoute);
          // Routes whose points carried no usable time keep a DateTime.MinValue start and are left
          // out.
          if (activity != null && activity.StartTime != DateTime.MinValue)
          {
            results.Add(activity);
          }
        }
      }
      return results;
    }
    ///<summary>
    /// Make an Activity from a gpx route type
    ///</summary>
    public static IActivity ToActivity(rteType route)
    {
      if (route != null)
      {
        IActivity activity = new Activity();
        activity.Name = route.name;
        // Unlike tracks, a missing comment leaves Notes as null rather than an empty string.
        activity.Notes = route.cmt;

        if (route.rtept != null)
        {
          foreach (wptType gpxRoutePoint in route.rtept)
          {
            AddActivityPoint(activity, gpxRoutePoint.time, gpxRoutePoint.timeSpecified,
              (double)gpxRoutePoint.ele, gpxRoutePoint.eleSpecified,
              (double)gpxRoutePoint.lat, (double)gpxRoutePoint.lon);
          }
        }
        FixActivityStartTime(activity);
        return activity;
      }
      return null;
    }
    #endregion

    #region Creation Methods
    /// <summary>
    /// Appends one point to the activity's GPS route in time order and returns the stored time, or
    /// DateTime.MinValue when the point is dropped. A point with no time inherits the time of the
    /// last route entry, or DateTime.MinValue when the route is null.
    /// </summary>
    internal static DateTime AddActivityPoint(IActivity activity, DateTime time, bool timeSpecified, 
      double elevationMeters, bool elevationSpecified, double latitude, double longitude)
    {
      if (!timeSpecified)
      {
        if (activity.GPSRoute != null)
        {
          time = activity.GPSRoute.EntryDateTime(activity.GPSRoute[activity.GPSRoute.Count - 1]);
        }
        else
        {
          time = DateTime.MinValue;
        }
      }
      else
      {
        // An Unspecified time is treated as local time and converted to UTC; Utc and Local times
        // keep their kind.
        if (time.Kind == DateTimeKind.Unspecified)
        {
          // Make date local - no way around making assumptions here.
          time = DateTime.SpecifyKind(time, DateTimeKind.Local).ToUniversalTime();
        }

        // Earlier untimed points were stored at DateTime.MinValue. The first real time retimes
        // them all to itself: two untimed points followed by one at time T leave three entries,
        // all at T.
        if (activity.GPSRoute != null && activity.GPSRoute.StartTime == DateTime.MinValue)
        {
          // reset to a valid time range
          GPSRoute2 route = new GPSRoute2();
          foreach (ITimeValueEntry<IGPSPoint> entry in activity.GPSRoute)
          {
            route.Add(time, entry.Value);
          }
          activity.GPSRoute = route;
        }
      }

      {
        float elevation = float.NaN;
        if (elevationSpecified)
        {
          elevation = (float)elevationMeters;
        }
        IGPSPoint point = new GPSPoint((float)latitude, (float)longitude, elevation);

        //set this to the time just worked on and make sure it's linear or ST can have an unexpected event.
        //this happens when an "old" gpx shows up
        if (activity.GPSRoute == null || activity.GPSRoute.Count == 0)
        {
          activity.GPSRoute = new GPSRoute2();
          activity.GPSRoute.Add(time, point);
          return time;
        }
        else if (time >= activity.GPSRoute.EntryDateTime(activity.GPSRoute[activity.GPSRoute.Count - 1]))
        {
          activity.GPSRoute.Add(time, point);
          return time;
        }
        //ignore it if bad point just drop it all together like it never existed
        return DateTime.MinValue;
      }
    }
    /// <summary>
    /// No ordering check is made here; callers pass only times that were accepted into the GPS
    /// route.
    /// </summary>
    internal static void AddActivityHRPoint( IActivity activity, DateTime time, float hrValue)
    {
      if (activity.HeartRatePerMinuteTrack == null)
      {
        activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
      }
      activity.HeartRatePerMinuteTrack.Add(time, hrValue);
    }
    internal static void AddActivityCadencePoint( IActivity activity, DateTime time, float cadValue)
    {
      if (activity.CadencePerMinuteTrack == null)
      {
        activity.CadencePerMinuteTrack = new NumericTimeDataSeries2();
      }
      activity.CadencePerMinuteTrack.Add(time, cadValue);
    }
    /// <summary>
    /// Leaves the start time alone when there is no GPS data, so the start time of a claimed record
    /// or of a sensor track is kept.
    /// </summary>
    internal static void FixActivityStartTime(IActivity activity)
    {
      // Reset start time to match the data that is actually there.
      if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
      {
        activity.StartTime = activity.GPSRoute.StartTime;
        activity.TimeZoneUtcOffset = activity.StartTime.ToLocalTime() - activity.StartTime;
      }
    }
    #endregion

    #region Track Conversion Methods
    private static void ToGpxTrack(IGPSRouteItem routeItem, trkType track)
    {
      // Times are written only when the route spans a non-zero duration; a route whose points all
      // share one time is exported without timestamps.
      bool hasDate = routeItem.GPSRoute.Count > 0 && routeItem.GPSRoute.TotalElapsedSeconds != 0;
      
      IActivity activityItem = routeItem as IActivity;
      if (activityItem != null)
      {
        track.name = activityItem.Name;
        track.cmt = activityItem.Notes;
      }
      IRoute routeRoute = routeItem as IRoute;
      // When an item is both an activity and a route, the route's name and notes are the ones
      // kept, since they are assigned last.
      if (routeRoute != null)
      {
        track.name = routeRoute.Name;
        track.cmt = routeRoute.Notes;
      }

      // Every export produces exactly one segment containing all the route points.
      track.trkseg = new trksegType[1];
      trksegType segment = new trksegType();
      track.trkseg[0] = segment;

      segment.trkpt = new wptType[routeItem.GPSRoute.Count];
      for (int i = 0; i < routeItem.GPSRoute.Count; i++)
      {
        ITimeValueEntry<IGPSPoint> readout = routeItem.GPSRoute[i];
        wptType point = new wptType();
        segment.trkpt[i] = point;
        if (hasDate)
        {
          point.timeSpecified = true;
          point.time = routeItem.GPSRoute.EntryDateTime(readout);
        }
        // Coordinates go from float to decimal; elevation is written only when it is not NaN.
        point.lat = (decimal)readout.Value.LatitudeDegrees;
        point.lon = (decimal)readout.Value.LongitudeDegrees;

        if (!float.IsNaN(readout.Value.ElevationMeters))
        {
          point.eleSpecified = true;
          point.ele = (decimal)readout.Value.ElevationMeters;
        }
      }
    }
    #endregion

    #region Gpx 1.0 Conversion class
    /// <summary>
    /// GPX 1.0 import works differently from 1.1: all segments of a track merge into one activity,
    /// a track with no segments yields nothing, and routes are kept even when no start time was
    /// found.
    /// </summary>
    public class Gpx10
    {
      #region GPX 1.0 Converts
      ///<summary>
      /// Make an activity from the trkseg that created it
      ///</summary>
      public static IList<IActivity> ToActivityList(Gpx10Xml.gpxTrk[] tracks)
      {
        IList<IActivity> activities = new List<IActivity>();
        if (tracks != null)
        {
          foreach (Gpx10Xml.gpxTrk track in tracks)
          {
            if (track.trkseg != null)
            {
              string name = track.name;
              string notes = track.cmt;
              if (track.trkseg.Length > 0)
              {
                IActivity activity = new Activity();
                activity.Name = name;
                activity.Notes = notes;
                // Points from all segments are appended to one activity, so a later segment whose
                // times fall before earlier points has those points dropped by AddActivityPoint.
                for (int i = 0; i < track.trkseg.Length; ++i)
                {
                  Gpx10Xml.gpxTrkseg segment = track.trkseg[i];
                  if (segment != null && segment.trkpt != null)
                  {
                    // A segment with a null point list is skipped.
                    foreach (Gpx10Xml.gpxTrkTrksegTrkpt point in segment.trkpt)
                    {
                      AddActivityPoint(activity, point.time, point.timeSpecified,
                        (double)point.ele, point.eleSpecified,
                        (double)point.lat, (double)point.lon);
                    }
                  }
                }
                FixActivityStartTime(activity);
                activities.Add(activity);
              }
            }
          }
        }
        return activities;
      }

      ///<summary>
      /// Make an Activity from a gpx route type
      ///</summary>
      public static IList<IActivity> ToActivityList(Gpx10Xml.gpxRte[] routes)
      {
        IList<IActivity> results = new List<IActivity>();
        if (routes != null)
        {
          foreach (Gpx10Xml.gpxRte gpxRoute in routes)
          {
            // Every route yields an activity, even one with no points or no usable times.
            IActivity route = new Activity();
            route.Name = gpxRoute.name;
            route.Notes = gpxRoute.cmt;

            if (gpxRoute.rtept != null)
            {
              foreach (Gpx10Xml.gpxRteRtept gpxRoutePoint in gpxRoute.rtept)
              {
                AddActivityPoint(route, gpxRoutePoint.time, gpxRoutePoint.timeSpecified,
                  (double)gpxRoutePoint.ele, gpxRoutePoint.eleSpecified,
                  (double)gpxRoutePoint.lat, (double)gpxRoutePoint.lon);
              }
            }
            FixActivityStartTime(route);
            results.Add(route);
          }
        }
        return results;
      }
      #endregion
    }
    #endregion
  }
}
