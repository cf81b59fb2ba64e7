using System;
using System.Collections.Generic;
using System.IO;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI.FitFile
{
  /// <summary>
  /// Turns the activity of one FIT file into a logbook activity: route, elevation, distance,
  /// heart rate, cadence and power tracks from its records, its laps, and timer pauses from its
  /// timer events. A file with no timed lap or record (a weight scale file, ...) adds nothing.
  /// </summary>
  class FileImporter_FIT
  {
    public void Import(Stream stream, IJobMonitor monitor, IImportResults importResults)
    {
      FitFileData fitData = new FitFileData(stream);
      IList<RecordData> points = new List<RecordData>();
      IList<LapData> laps = new List<LapData>();
      IList<EventData> events = new List<EventData>();
      foreach (IDataRecord record in fitData.Records)
      {
        if (record is RecordData && ((RecordData)record).Timestamp != DateTime.MinValue)
          points.Add((RecordData)record);
        else if (record is LapData && ((LapData)record).StartTime != DateTime.MinValue)
          laps.Add((LapData)record);
        else if (record is EventData && ((EventData)record).Timestamp != DateTime.MinValue)
          events.Add((EventData)record);
      }

      // The activity starts with its first lap, else with its first track point.
      DateTime startTime = DateTime.MinValue;
      if (laps.Count > 0)
        startTime = laps[0].StartTime;
      else if (points.Count > 0)
        startTime = points[0].Timestamp;
      if (startTime == DateTime.MinValue)
        return;

      IActivity activity = importResults.AddActivity(startTime);
      activity.HasStartTime = true;

      ReadTracks(activity, points);
      ReadLaps(activity, laps);
      ReadTimerPauses(activity, events);

      // Without laps the totals come from the tracks.
      if (laps.Count == 0)
      {
        ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
        activity.TotalTimeEntered = info.Time;
        activity.TotalDistanceMetersEntered = (float)info.DistanceMeters;
        ActivityInfoCache.Instance.ClearInfo(activity);
      }
      activity.UseEnteredData = ((activity.GPSRoute == null) && (activity.ElevationMetersTrack == null) && (activity.DistanceMetersTrack == null) && (activity.HeartRatePerMinuteTrack == null) && (activity.CadencePerMinuteTrack == null) && (activity.PowerWattsTrack == null));
    }

    /// <summary>
    /// A point with a position goes into the route (with its altitude), one without into the
    /// elevation track. Each track is set on the activity only when it holds a value.
    /// </summary>
    private static void ReadTracks(IActivity activity, IList<RecordData> points)
    {
      IGPSRoute route = new GPSRoute();
      INumericTimeDataSeries elevation = new NumericTimeDataSeries();
      IDistanceDataTrack distance = new DistanceDataTrack();
      INumericTimeDataSeries heartRate = new NumericTimeDataSeries();
      INumericTimeDataSeries cadence = new NumericTimeDataSeries();
      INumericTimeDataSeries power = new NumericTimeDataSeries();
      foreach (RecordData point in points)
      {
        if (point.Position != null)
        {
          // Points that go back in time are dropped; the route does not take them.
          if (route.Count == 0 || point.Timestamp >= route.EntryDateTime(route[route.Count - 1]))
            route.Add(point.Timestamp, new GPSPoint(point.Position.LatitudeDegrees, point.Position.LongitudeDegrees, point.AltitudeMeters));
        }
        else
          AddTrackPoint(elevation, point.Timestamp, point.AltitudeMeters);
        AddTrackPoint(distance, point.Timestamp, (float)point.DistanceMeters);
        AddTrackPoint(heartRate, point.Timestamp, point.HeartRateBpm);
        AddTrackPoint(cadence, point.Timestamp, point.CadenceRpm);
        AddTrackPoint(power, point.Timestamp, point.PowerWatts);
      }
      if (route.Count > 0)
        activity.GPSRoute = route;
      if (elevation.Count > 0)
        activity.ElevationMetersTrack = elevation;
      if (distance.Count > 0)
        activity.DistanceMetersTrack = distance;
      if (heartRate.Count > 0)
        activity.HeartRatePerMinuteTrack = heartRate;
      if (cadence.Count > 0)
        activity.CadencePerMinuteTrack = cadence;
      if (power.Count > 0)
        activity.PowerWattsTrack = power;
    }

    /// <summary>
    /// Each lap adds its timer time, distance, calories, ascent and descent to the activity's
    /// entered totals.
    /// </summary>
    private static void ReadLaps(IActivity activity, IList<LapData> laps)
    {
      foreach (LapData lap in laps)
      {
        ILapInfo lapInfo = activity.Laps.Add(lap.StartTime, lap.TotalTimerTime);
        lapInfo.TotalDistanceMeters = (float)lap.DistanceMeters;
        lapInfo.TotalCalories = lap.Calories;
        lapInfo.Rest = (lap.Intensity == FitFileData.LapIntensity.REST);
        if (!float.IsNaN(lap.AvgHeartRateBpm))
          lapInfo.AverageHeartRatePerMinute = lap.AvgHeartRateBpm;
        if (!float.IsNaN(lap.AvgCadenceRpm))
          lapInfo.AverageCadencePerMinute = lap.AvgCadenceRpm;
        if (!float.IsNaN(lap.AvgPowerWatts))
          lapInfo.AveragePowerWatts = lap.AvgPowerWatts;

        activity.TotalTimeEntered = activity.TotalTimeEntered + lap.TotalTimerTime;
        activity.TotalDistanceMetersEntered += (float)lap.DistanceMeters;
        activity.TotalCalories += lap.Calories;
        activity.TotalAscendMetersEntered += (float)lap.AscendMeters;
        activity.TotalDescendMetersEntered += (float)lap.DescendMeters;
      }
    }

    /// <summary>
    /// A timer stop followed by a timer start is a pause; a last stop with no start after it ends
    /// the activity and is no pause.
    /// </summary>
    private static void ReadTimerPauses(IActivity activity, IList<EventData> events)
    {
      DateTime pauseStart = DateTime.MinValue;
      foreach (EventData eventData in events)
      {
        if (eventData.Event != FitFileData.Events.TIMER)
          continue;
        if (eventData.EventType == FitFileData.EventTypes.START)
        {
          if (pauseStart != DateTime.MinValue && eventData.Timestamp > pauseStart)
            activity.TimerPauses.Add(new ValueRange<DateTime>(pauseStart, eventData.Timestamp));
          pauseStart = DateTime.MinValue;
        }
        else if (eventData.EventType == FitFileData.EventTypes.STOP || eventData.EventType == FitFileData.EventTypes.STOP_ALL
              || eventData.EventType == FitFileData.EventTypes.STOP_DISABLE || eventData.EventType == FitFileData.EventTypes.STOP_DISABLE_ALL)
        {
          if (pauseStart == DateTime.MinValue)
            pauseStart = eventData.Timestamp;
        }
      }
    }

    /// <summary>
    /// NaN values and values earlier than the track's last are left out.
    /// </summary>
    private static void AddTrackPoint(INumericTimeDataSeries track, DateTime time, float value)
    {
      if (float.IsNaN(value))
        return;
      if (track.Count == 0 || time >= track.EntryDateTime(track[track.Count - 1]))
        track.Add(time, value);
    }
  }
}
