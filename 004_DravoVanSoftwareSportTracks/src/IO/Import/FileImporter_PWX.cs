using System;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Xml.Serialization;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Xml.Peaksware.Pwx10;

namespace DravoVanSoftware.SportTracks.IO.Import
{
  internal class FileImporter_PWX : IFileImporter, IDataImporter
  {
    #region IFileImporter Members

    public Image Image { get { return Properties.Resources.Image_24_FilePWX; } }

    public bool Import(string configuration, IJobMonitor monitor, IImportResults importResults)
    {
      string filename = configuration;
      XmlTextReader xtr;

      IEnumerable<IActivityCategory> cats = new List<IActivityCategory>();
      // Without a loaded logbook the category list stays empty, so no category is assigned.
      if (Application.Instance.Logbook != null) cats = Application.Instance.Logbook.ActivityCategories;

      using (xtr = new XmlTextReader(filename))
      {
        // Clearing the resolver stops the reader from fetching external DTDs or entities
        // referenced by the file.
        xtr.XmlResolver = null;
        XmlSerializer xs = new XmlSerializer(typeof(pwx));
        pwx pwxData = (pwx)xs.Deserialize(xtr);

        // The reader is disposed only after the whole workout set has been processed.
        return Import(pwxData, monitor, importResults, cats);
      }
    }

    private static bool Import(pwx pwxData, IJobMonitor monitor, IImportResults importResults, IEnumerable<IActivityCategory> categories)
    {
      // Each workout with a start time becomes its own activity. Workouts without a time are
      // skipped, and a file with no workouts imports nothing but still returns true.
      foreach (pwxWorkout workout in pwxData.workout)
      {
        // We only import workouts that have a start time (could be empty ones).
        if (workout.timeSpecified == false)
          continue;

        // Add new activity with the correct time.
        IActivity activity = importResults.AddActivity(workout.time);

        // A valid category is required before you can set the speed/distance values below.
        if (workout.sportTypeSpecified)
          SetActivityCategory(activity, workout.sportType, categories);

        if (workout.cmt != null)
          activity.Notes = workout.cmt.Replace("\n", Environment.NewLine);

        if (workout.summarydata != null)
          ReadSummaryInfo(activity, workout.summarydata);

        if (workout.segment != null)
          ReadLapData(activity, workout.segment);

        if (workout.sample != null)
          ReadDetailData(activity, workout.sample);

        // If all the samples have timestamps that are well below
        // the summary total time, then mark the activity as not being full sensor data.
        double fullDataDuration = 0;
        if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
          fullDataDuration = Math.Max(fullDataDuration, activity.GPSRoute.TotalElapsedSeconds);
        if (activity.HeartRatePerMinuteTrack != null && activity.HeartRatePerMinuteTrack.Count > 0)
          fullDataDuration = Math.Max(fullDataDuration, activity.HeartRatePerMinuteTrack.TotalElapsedSeconds);
        if (activity.PowerWattsTrack != null && activity.PowerWattsTrack.Count > 0)
          fullDataDuration = Math.Max(fullDataDuration, activity.PowerWattsTrack.TotalElapsedSeconds);
        if (activity.CadencePerMinuteTrack != null && activity.CadencePerMinuteTrack.Count > 0)
          fullDataDuration = Math.Max(fullDataDuration, activity.CadencePerMinuteTrack.TotalElapsedSeconds);
        // Whole seconds are compared so sub-second rounding between the summary and the tracks
        // does not switch to entered data. A 3600 s summary against tracks ending at 1800 s marks
        // the activity as entered data.
        if (Math.Round(activity.TotalTimeEntered.TotalSeconds) > Math.Round(fullDataDuration))
          activity.UseEnteredData = true;

        // This runs after the category and tracks are set, because the distance is derived from
        // them. It applies both when the summary has no distance and when the summary distance is
        // 0.
        if (activity.TotalDistanceMetersEntered == 0)
        {
          AnalysisSettings analysisSettings = (AnalysisSettings)Application.Instance.SystemPreferences.AnalysisSettings;
          ActivityInfo actInfo = new ActivityInfo(activity, analysisSettings);
          // The derived distance follows the user's analysis preference: non-paused distance when
          // stopped time is included, otherwise moving distance.
          if (analysisSettings.IncludeStopped)
            activity.TotalDistanceMetersEntered = (float)actInfo.DistanceMetersNonPaused;
          else
            activity.TotalDistanceMetersEntered = (float)actInfo.DistanceMetersMoving;
        }
      }

      return true;
    }

    #endregion

    #region Identification methods

    public Guid Id { get { return new Guid("E47A3132-8C6D-40e7-85B2-6109F06232AE"); } }
    public string Name { get { return "Training Peaks PWX File"; } }
    public string FileExtension { get { return "pwx"; } }

    #endregion

    #region Category stuff

    /// <summary>
    /// Bike and MountainBike share the Bike category. Unlisted sport types fall back to Other.
    /// </summary>
    private static void SetActivityCategory(IActivity activity, sportTypes sportType, IEnumerable<IActivityCategory> categories)
    {
      switch (sportType)
      {
        case sportTypes.Bike:
        case sportTypes.MountainBike:
          SetActivityCategory(activity, ActivityCategories.FindCategories(categories, ActivityCategories.StandardCategory.Bike));
          break;
        case sportTypes.Other:
          SetActivityCategory(activity, ActivityCategories.FindCategories(categories, ActivityCategories.StandardCategory.Other));
          break;
        case sportTypes.Rowing:
          SetActivityCategory(activity, ActivityCategories.FindCategories(categories, ActivityCategories.StandardCategory.Rowing));
          break;
        case sportTypes.Run:
          SetActivityCategory(activity, ActivityCategories.FindCategories(categories, ActivityCategories.StandardCategory.Run));
          break;
        case sportTypes.Swim:
          SetActivityCategory(activity, ActivityCategories.FindCategories(categories, ActivityCategories.StandardCategory.Swim));
          break;
        case sportTypes.Walk:
          SetActivityCategory(activity, ActivityCategories.FindCategories(categories, ActivityCategories.StandardCategory.Walk));
          break;
        case sportTypes.XCSki:
          SetActivityCategory(activity, ActivityCategories.FindCategories(categories, ActivityCategories.StandardCategory.XCSki));
          break;
        default:
          SetActivityCategory(activity, ActivityCategories.FindCategories(categories, ActivityCategories.StandardCategory.Other));
          break;
      }
    }
    /// <summary>
    /// When several categories match, the first is used. When none match, the activity's category
    /// is left unchanged.
    /// </summary>
    private static void SetActivityCategory(IActivity activity, IList<IActivityCategory> matching)
    {
      if (matching.Count > 0)
        activity.Category = matching[0]; //just use first one
    }
    #endregion

    #region Type-specific data reading

    /// <summary>
    /// Duration is always copied. The other totals are copied only when their specified flag is
    /// set, so values the file does not state are not written as zero.
    /// </summary>
    private static void ReadSummaryInfo(IActivity activity, summaryData summaryInfo)
    {
      activity.TotalTimeEntered = TimeSpan.FromSeconds(summaryInfo.duration);

      if (summaryInfo.workSpecified)
        activity.TotalCalories = (float)Energy.Convert(summaryInfo.work, Energy.Units.Joules, Energy.Units.Calories);

      if (summaryInfo.hr != null)
      {
        if (summaryInfo.hr.avgSpecified)
          activity.AverageHeartRatePerMinuteEntered = summaryInfo.hr.avg;
        if (summaryInfo.hr.maxSpecified)
          activity.MaximumHeartRatePerMinuteEntered = summaryInfo.hr.max;
      }

      if (summaryInfo.pwr != null)
      {
        if (summaryInfo.pwr.avgSpecified)
          activity.AveragePowerWattsEntered = summaryInfo.pwr.avg;
        if (summaryInfo.pwr.maxSpecified)
          activity.MaximumPowerWattsEntered = summaryInfo.pwr.max;
      }

      if (summaryInfo.cad != null)
      {
        if (summaryInfo.cad.avgSpecified)
          activity.AverageCadencePerMinuteEntered = summaryInfo.cad.avg;
        if (summaryInfo.cad.maxSpecified)
          activity.MaximumCadencePerMinuteEntered = summaryInfo.cad.max;
      }

      if (summaryInfo.distSpecified)
        activity.TotalDistanceMetersEntered = summaryInfo.dist;
      if (summaryInfo.climbingelevationSpecified)
        activity.TotalAscendMetersEntered = summaryInfo.climbingelevation;
    }

    private static void ReadLapData(IActivity activity, pwxWorkoutSegment[] segments)
    {
      // Segment beginnings are offsets in seconds from the activity start. A beginning of 300 on a
      // 08:00:00 start gives a lap at 08:05:00.
      DateTime date = activity.StartTime; // base timestamp for offsets

      foreach (pwxWorkoutSegment segment in segments)
      {
        summaryData segmentSummary = segment.summarydata;
        // Segments without a summary have no start or duration, so no lap can be made from them.
        if (segmentSummary == null)
          continue; // Skip empty segments (shouldn't ever be present)

        DateTime segmentStartTime = date.AddSeconds(segmentSummary.beginning);
        TimeSpan segmentDuration = TimeSpan.FromSeconds(segmentSummary.duration);
        ILapInfo lap = activity.Laps.Add(segmentStartTime, segmentDuration);

        if (segmentSummary.workSpecified)
          lap.TotalCalories = (float)Energy.Convert(segmentSummary.work, Energy.Units.Joules, Energy.Units.Calories);

        if (segmentSummary.hr != null && segmentSummary.hr.avgSpecified)
          lap.AverageHeartRatePerMinute = segmentSummary.hr.avg;
        if (segmentSummary.pwr != null && segmentSummary.pwr.avgSpecified)
          lap.AveragePowerWatts = segmentSummary.pwr.avg;
        if (segmentSummary.cad != null && segmentSummary.cad.avgSpecified)
          lap.AverageCadencePerMinute = segmentSummary.cad.avg;

        if (segmentSummary.distSpecified)
          lap.TotalDistanceMeters = segmentSummary.dist;
        if (segmentSummary.climbingelevationSpecified)
          lap.ElevationChangeMeters = segmentSummary.climbingelevation;
      }
    }

    private static void ReadDetailData(IActivity activity, pwxWorkoutSample[] samples)
    {
      // All tracks start fresh, so any earlier track data on the activity is replaced, not merged.
      activity.GPSRoute = new DravoVanSoftware.Common.Data.GPS.GPSRoute2();
      activity.DistanceMetersTrack = new DistanceDataTrack2();
      activity.ElevationMetersTrack = new NumericTimeDataSeries2();
      activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
      activity.CadencePerMinuteTrack = new NumericTimeDataSeries2();
      activity.PowerWattsTrack = new NumericTimeDataSeries2();

      // Use a flag to determine if we need to keep the tracks since we don't
      // want half empty series sometimes that are 0 everywhere.
      bool hasHR = false;
      bool hasCad = false;
      bool hasPwr = false;

      // Distance will be calculated if offline samples don't provide it.
      // This implements support for offline speed streams as well. 
      NumericTimeDataSeries2 speedSeries = new NumericTimeDataSeries2();

      DateTime date = activity.StartTime; // base timestamp for offsets
      foreach (pwxWorkoutSample sample in samples)
      {
        // Sample offsets are seconds from the activity start, like segment beginnings.
        DateTime curTime = date.AddSeconds(sample.timeoffset);

        // Add GPS data
        if (sample.latSpecified && sample.lonSpecified)
        {
          float latBaseTen = sample.lat;
          float lonBaseTen = sample.lon;
          // NaN marks a point without altitude, so a missing altitude is not read as sea level.
          float altMeters = float.NaN;
          if (sample.altSpecified) altMeters = sample.alt;
          activity.GPSRoute.Add(curTime, new DravoVanSoftware.Common.Data.GPS.GPSPoint(latBaseTen, lonBaseTen, altMeters));
        }
        else
        {
          //Add a location-independent elevation.
          if (sample.altSpecified) activity.ElevationMetersTrack.Add(curTime, sample.alt);
        }


        // When distance is specified, add it. Otherwise see if we can find speed and instead integrate speed over time to create the time/distance tracks.
        if (sample.distSpecified)
          activity.DistanceMetersTrack.Add(curTime, sample.dist);
        else if (sample.spdSpecified)
        {
          // Sending data into the integration track needs to start at timeoffset 0. Otherwise it just ignores all data before the first entry. So add a first data point now.
          if (speedSeries.Count == 0 && curTime != date)
            speedSeries.Add(date, 0.0f);

          speedSeries.Add(curTime, sample.spd);
        }

        // Add extra data
        if (sample.hrSpecified)
        {
          activity.HeartRatePerMinuteTrack.Add(curTime, sample.hr);
          if (sample.hr != 0) hasHR = true;
        }
        if (sample.cadSpecified)
        {
          activity.CadencePerMinuteTrack.Add(curTime, sample.cad);
          if (sample.cad != 0) hasCad = true;
        }
        if (sample.pwrSpecified)
        {
          activity.PowerWattsTrack.Add(curTime, sample.pwr);
          if (sample.pwr != 0) hasPwr = true;
        }
      }

      // Cleanup tracks that should be eliminated.
      if (activity.GPSRoute.Count == 0)
        activity.GPSRoute = null;
      if (activity.DistanceMetersTrack.Count == 0)
        activity.DistanceMetersTrack = null;
      if (activity.ElevationMetersTrack.Count == 0)
        activity.ElevationMetersTrack = null;
      // A track whose samples are all 0 is discarded like an empty one, so an unused sensor column
      // produces no flat-zero series.
      if (activity.HeartRatePerMinuteTrack.Count == 0 || !hasHR)
        activity.HeartRatePerMinuteTrack = null;
      if (activity.CadencePerMinuteTrack.Count == 0 || !hasCad)
        activity.CadencePerMinuteTrack = null;
      if (activity.PowerWattsTrack.Count == 0 || !hasPwr)
        activity.PowerWattsTrack = null;

      // After all the files were parsed, perform the speed integration, if needed.
      if (activity.DistanceMetersTrack == null && speedSeries.Count > 0 && activity.TotalDistanceMetersEntered > 0)
      {
        DistanceDataTrack2 distanceData = new DistanceDataTrack2();
        double totalDistanceMeters = 0;
        DateTime lastTimestamp = DateTime.MinValue;

        foreach (TimeValueEntry<float> entry in speedSeries)
        {
          DateTime entryTime = speedSeries.EntryDateTime(entry);

          if (lastTimestamp != DateTime.MinValue)
          {
            TimeSpan stepTime = entryTime - lastTimestamp;
            // Each step is credited with the speed at its later end. For speeds 0 at 0 s, 4 m/s at
            // 10 s and 5 m/s at 12 s, the totals are 0, 40 and 50 m.
            totalDistanceMeters += stepTime.TotalSeconds * entry.Value;
          }
          distanceData.Add(entryTime, (float)totalDistanceMeters);

          lastTimestamp = entryTime;
        }

        // Now that we have a valid distance track, scale it linearly to conform to the actual distance. 
        // We could make the odometer jump to be perfect too, but that might be a bad idea. 
        // Also in the future we could be smarter about varying the adjustment factor over the course of
        // the workout based on comparison with the odometer. Since it's possible there are places with huge gaps.
        double factor = activity.TotalDistanceMetersEntered / totalDistanceMeters;

        // Create the new track so it has a default type.
        activity.DistanceMetersTrack = new DistanceDataTrack2();
        foreach (TimeValueEntry<float> entry in distanceData)
        {
          activity.DistanceMetersTrack.Add(distanceData.EntryDateTime(entry), (float)(entry.Value * factor));
        }
      }
    }

    #endregion
  }
}
