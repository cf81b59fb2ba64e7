/*
 * Copies fitness logbook v2 data, already deserialized into generated XML classes, into activities
 * of an import result. The entry point walks every athlete log and activity. Each activity is
 * first added to importResults at its start time and then filled field by field, copying only
 * values whose element was present or whose Specified flag is set, so missing values keep the new
 * activity's defaults. Laps go through ReadLapInfo. Categories and equipment are only looked up by
 * id or name in the collections given to the constructor, never created. Sample points become time
 * series keyed by the track's own start time plus an offset.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v2;
using EquipmentItem = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v2.EquipmentItem;
using Activity = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v2.Activity;
using Marker = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v2.Marker;

namespace DravoVanSoftware.SportTracks.IO.Import
{
  class FitlogV2Importer
  {
    IJobMonitor monitor;
    IImportResults importResults;

    /// <summary>
    /// Replaced by the constructor arguments. Categories may be null, in which case
    /// ReadActivityCategory leaves each activity's category unset.
    /// </summary>
    IEnumerable<IEquipmentItem> equipment = new List<IEquipmentItem>();
    IEnumerable<IActivityCategory> categories = new List<IActivityCategory>();

    public FitlogV2Importer(IJobMonitor monitor, 
      IImportResults importResults, 
      IEnumerable<IEquipmentItem> equipment,
      IEnumerable<IActivityCategory> categories)
    {
      this.monitor = monitor;
      this.importResults = importResults;
      this.equipment = equipment;
      this.categories = categories;
    }

    internal void ReadActivities(FitnessWorkbook fitlog)
    {
      // Null arrays from the deserializer mean the element was absent and are skipped.
      if (fitlog.AthleteLog != null)
      {
        foreach (AthleteLog log in fitlog.AthleteLog)
          ReadActivities(log);
      }
    }

    void ReadActivities(AthleteLog log)
    {
      if (log.Activity != null)
      {
        foreach (Activity act in log.Activity)
          ReadActivity(act);
      }
    }

    void ReadActivity(Activity inActivity)
    {
      // A null entry in the activity array is skipped without adding anything to the results.
      if (inActivity == null)
        return;  // should never happen
       
      DateTime startTime = inActivity.StartTime;
      // The activity is registered before any field is read, so it stays in the results even if
      // the rest of its data is sparse.
      IActivity act = importResults.AddActivity(startTime);

      // times and distances
      if (inActivity.Duration != null)
      {
        // XmlSerializer sets a Specified flag only when the optional value element was present,
        // which keeps an absent total from overwriting the entered value with zero.
        if (inActivity.Duration.TotalSecondsSpecified)
          act.TotalTimeEntered = TimeSpan.FromSeconds(inActivity.Duration.TotalSeconds);
      }
      if (inActivity.Distance != null)
      {
        if (inActivity.Distance.TotalMetersSpecified)
          act.TotalDistanceMetersEntered = (float)inActivity.Distance.TotalMeters;
      }
      if (inActivity.Elevation != null)
      {
        if (inActivity.Elevation.AscendMetersSpecified)
          act.TotalAscendMetersEntered = (float)inActivity.Elevation.AscendMeters;
        if (inActivity.Elevation.DescendMetersSpecified)
          act.TotalDescendMetersEntered = (float)inActivity.Elevation.DescendMeters;
      }

      // HR, cadence, power
      if (inActivity.HeartRate != null)
      {
        if (inActivity.HeartRate.AverageBPMSpecified)
          act.AverageHeartRatePerMinuteEntered = (float)inActivity.HeartRate.AverageBPM;
        if (inActivity.HeartRate.MaximumBPMSpecified)
          act.MaximumHeartRatePerMinuteEntered = (float)inActivity.HeartRate.MaximumBPM;
      }
      if (inActivity.Cadence != null)
      {
        if (inActivity.Cadence.AverageRPMSpecified)
          act.AverageCadencePerMinuteEntered = (float)inActivity.Cadence.AverageRPM;
        if (inActivity.Cadence.MaximumRPMSpecified)
          act.MaximumCadencePerMinuteEntered = (float)inActivity.Cadence.MaximumRPM;
      }
      if (inActivity.Power != null)
      {
        if (inActivity.Power.AverageWattsSpecified)
          act.AveragePowerWattsEntered = (float)inActivity.Power.AverageWatts;
        if (inActivity.Power.MaximumWattsSpecified)
          act.MaximumPowerWattsEntered = (float)inActivity.Power.MaximumWatts;
      }

      // Calories
      if (inActivity.Calories != null)
      {
        if (inActivity.Calories.TotalCalSpecified)
          act.TotalCalories = (float)inActivity.Calories.TotalCal;
      }

      // Misc
      if (inActivity.Notes != null)
        act.Notes = inActivity.Notes;
      // As with Notes above, Name is copied only when present, so an absent element keeps the
      // activity's existing value.
      if (inActivity.Name != null)
        act.Name = inActivity.Name;

      // Laps
      if (inActivity.Laps != null)
      {
        foreach (Lap lap in inActivity.Laps)
        {
          // Each lap is created from its start time and duration before the remaining averages are
          // copied onto it.
          ILapInfo lapInfo = act.Laps.Add(lap.StartTime, 
            TimeSpan.FromSeconds(lap.DurationSeconds));
          ReadLapInfo(lap, lapInfo);
        }
      }

      // Intensity
      if (inActivity.Intensity!=null
        &&inActivity.Intensity.Value!=null && inActivity.Intensity.Value.Length>0)
      {
        try
        {
          // The value is parsed with the invariant culture, truncated toward zero by the int cast
          // and clamped to 0..10: "7.8" gives 7, "12" gives 10 and "-3" gives 0. Unparsable text
          // throws, is caught, and leaves Intensity as it was.
          act.Intensity = Math.Max(0, Math.Min(10, (int)double.Parse(inActivity.Intensity.Value, System.Globalization.CultureInfo.InvariantCulture)));
        }
        catch
        {
          // don't bother logging corrupt intensity, not worth the hassle.
        }
      }

      // Weather
      if (inActivity.Weather != null)
      {
        act.Weather.TemperatureCelsius = (float)inActivity.Weather.Temp;
        // Conditions without an entry in this map leave act.Weather.Conditions unchanged; the map
        // is rebuilt for each activity.
        Dictionary<WeatherCondition, WeatherConditions.Type> conditionsToType
          = new Dictionary<WeatherCondition, WeatherConditions.Type>();
        conditionsToType.Add(WeatherCondition.ChanceRain, WeatherConditions.Type.ChanceRain);
        conditionsToType.Add(WeatherCondition.ChanceThunder, WeatherConditions.Type.ChanceThunder);
        conditionsToType.Add(WeatherCondition.Clear, WeatherConditions.Type.Clear);
        conditionsToType.Add(WeatherCondition.Clouds, WeatherConditions.Type.Cloudy);
        conditionsToType.Add(WeatherCondition.Haze, WeatherConditions.Type.Hazy);
        conditionsToType.Add(WeatherCondition.HeavyRain, WeatherConditions.Type.HeavyRain);
        conditionsToType.Add(WeatherCondition.LightRain, WeatherConditions.Type.LightRain);
        conditionsToType.Add(WeatherCondition.MostClouds, WeatherConditions.Type.MostlyCloudy);
        conditionsToType.Add(WeatherCondition.Overcast, WeatherConditions.Type.Overcast);
        conditionsToType.Add(WeatherCondition.PartClouds, WeatherConditions.Type.PartlyCloudy);
        conditionsToType.Add(WeatherCondition.Rain, WeatherConditions.Type.Rain);
        conditionsToType.Add(WeatherCondition.ScatterClouds, WeatherConditions.Type.ScatteredClouds);
        conditionsToType.Add(WeatherCondition.Snow, WeatherConditions.Type.Snow);
        conditionsToType.Add(WeatherCondition.Thunder, WeatherConditions.Type.Thunderstorm);
        if (inActivity.Weather.ConditionsSpecified)
        {
          if (conditionsToType.ContainsKey(inActivity.Weather.Conditions))
            act.Weather.Conditions = conditionsToType[inActivity.Weather.Conditions];
        }
        // Only the first text entry is kept.
        if (inActivity.Weather.Text != null && inActivity.Weather.Text.Length > 0)
          act.Weather.ConditionsText = inActivity.Weather.Text[0];
      }

      ReadActivityCategory(inActivity.Category, act);

      // Location
      if (inActivity.Location != null)
      {
        // Ignore lat lon alt (presently unused at ST)
        if (inActivity.Location.Name != null)
          act.Location = inActivity.Location.Name;
      }

      // Equipment and Equipment Item
      if (inActivity.EquipmentUsed != null && inActivity.EquipmentUsed.Length > 0)
      {
        foreach (EquipmentItem item in inActivity.EquipmentUsed)
        {
          // Items with no id, or whose id matches no known equipment, are dropped without notice.
          if (item.Id != null && item.Id.Length > 0)
          {
            IEquipmentItem eq = FindEquipmentById(item.Id);
            if (eq != null)
              act.EquipmentUsed.Add(eq);
          }
        }
      }

      // Track
      if (inActivity.Track != null)
      {
        // All six series are created up front so each point can be added without null checks.
        // Those still empty after the loop are set back to null, so the activity carries no empty
        // tracks.
        act.GPSRoute = new GPSRoute2();
        act.DistanceMetersTrack = new DistanceDataTrack2();
        act.ElevationMetersTrack = new NumericTimeDataSeries2();
        act.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
        act.CadencePerMinuteTrack = new NumericTimeDataSeries2();
        act.PowerWattsTrack = new NumericTimeDataSeries2();

        DateTime actualStartTime = inActivity.Track.StartTime;
        // A track with no points still creates all six series and then nulls them, leaving only
        // the fields set earlier.
        if (inActivity.Track.pt != null)
        foreach (pt p1 in inActivity.Track.pt)
        {
          // Point times are offsets in seconds from the track's start time, not the activity's: a
          // track start of 10:00:00 and a tm of 90 give 10:01:30.
          DateTime t = actualStartTime.AddSeconds(p1.tm);
          // A point with both latitude and longitude keeps its elevation inside the GPS point, or
          // NaN when absent. Only points without a position feed ElevationMetersTrack, so a fully
          // positioned track leaves that series null.
          if (p1.latSpecified && p1.lonSpecified)
          {
            float lat = (float)p1.lat;
            float lon = (float)p1.lon;
            float ele = float.NaN;
            if (p1.eleSpecified)
              ele = (float)p1.ele;
            act.GPSRoute.Add(t, new GPSPoint(lat, lon, ele));
          }
          else
          {
            if (p1.eleSpecified)
              act.ElevationMetersTrack.Add(t, (float)p1.ele);
          }
          if (p1.distSpecified)
            act.DistanceMetersTrack.Add(t, (float)p1.dist);
          if (p1.hrSpecified)
            act.HeartRatePerMinuteTrack.Add(t, (float)p1.hr);
          if (p1.cadenceSpecified)
            act.CadencePerMinuteTrack.Add(t, (float)p1.cadence);
          if (p1.powerSpecified)
            act.PowerWattsTrack.Add(t, (float)p1.power);
        }

        if (act.GPSRoute.Count == 0)
          act.GPSRoute = null;
        if (act.DistanceMetersTrack.Count == 0)
          act.DistanceMetersTrack = null;
        if (act.ElevationMetersTrack.Count == 0)
          act.ElevationMetersTrack = null;
        if (act.HeartRatePerMinuteTrack.Count == 0)
          act.HeartRatePerMinuteTrack = null;
        if (act.CadencePerMinuteTrack.Count == 0)
          act.CadencePerMinuteTrack = null;
        if (act.PowerWattsTrack.Count == 0)
          act.PowerWattsTrack = null;

      }

      // Distance markers
      if (inActivity.DistanceMarkers != null && inActivity.DistanceMarkers.Length>0)
      {
        // Markers are added in file order as float meters.
        foreach (Marker marker in inActivity.DistanceMarkers)
          act.DistanceMarkersMeters.Add((float)marker.dist);
      }

      // Clock track
      if (inActivity.TrackClock != null && inActivity.TrackClock.Length > 0)
      {
        // Each pause becomes a DateTime range from its start time to its end time.
        foreach (Xml.DravoVanSoftware.FitnessLogbook.v2.Pause pause in inActivity.TrackClock)
          act.TimerPauses.Add(new ValueRange<DateTime>(pause.StartTime, pause.EndTime));
      }
    }


    void ReadLapInfo(Lap lap, ILapInfo lapInfo)
    {
      if (lap.Elevation != null)
      {
        // Ascend and descend are added as stored, so 120 and 80 give 200. If Elevation exists with
        // neither flag set, the change is written as 0.
        float elevChange = 0.0f;
        if (lap.Elevation.AscendMetersSpecified)
          elevChange += (float)lap.Elevation.AscendMeters;
        if (lap.Elevation.DescendMetersSpecified)
          elevChange += (float)lap.Elevation.DescendMeters;
        lapInfo.ElevationChangeMeters = elevChange;
      }
      if (lap.HeartRate != null && lap.HeartRate.AverageBPMSpecified)
        lapInfo.AverageHeartRatePerMinute = (float)lap.HeartRate.AverageBPM;
      if (lap.Cadence != null && lap.Cadence.AverageRPMSpecified)
        lapInfo.AverageCadencePerMinute = (float)lap.Cadence.AverageRPM;
      if (lap.Power != null && lap.Power.AverageWattsSpecified)
        lapInfo.AveragePowerWatts = (float)lap.Power.AverageWatts;
      if (lap.Calories != null && lap.Calories.TotalCalSpecified)
        lapInfo.TotalCalories = (float)lap.Calories.TotalCal;
      if (lap.Distance != null && lap.Distance.TotalMetersSpecified)
        lapInfo.TotalDistanceMeters = (float)lap.Distance.TotalMeters;
      if (lap.RestSpecified)
        lapInfo.Rest = lap.Rest;
      // Notes are copied even when empty; only null leaves the lap's notes untouched.
      if (lap.Notes!=null)
        lapInfo.Notes = lap.Notes;
      // not supported: lap.TimeAboveGoal
      // not supported: lap.IntensityTargetPeakPercent
      // not supported: lap.StrideTarget
    }

    /// <summary>
    /// The id lookup wins. The name is tried only when there is no id or no category has that id,
    /// and nothing is set when both lookups fail.
    /// </summary>
    void ReadActivityCategory(Xml.DravoVanSoftware.FitnessLogbook.v2.Category category, IActivity activity)
    {
      if (category == null || categories == null)
        return;

      // first try referencing the id that exists in this import
      if (category.Id != null && category.Id.Length > 0)
      {
        IActivityCategory targetCategory = ActivityCategory.FindCategoryById(categories, category.Id);
        if (targetCategory != null)
        {
          activity.Category = targetCategory;
          return;
        }
      }
      // else try referencing the name that exists in db but may not exist in this import
      if (category.Name != null && category.Name.Length > 0)
      {
        IActivityCategory targetCategory = ActivityCategory.FindCategoryByName(categories, category.Name, false);
        if (targetCategory != null)
          activity.Category = targetCategory;
      }
    }

    /// <summary>
    /// Linear scan that returns the first item whose ReferenceId equals id by exact, case-sensitive
    /// string comparison, or null when none does.
    /// </summary>
    IEquipmentItem FindEquipmentById(string id)
    {
      foreach (IEquipmentItem item in equipment)
      {
        if (item.ReferenceId == id)
          return item;
      }
      return null;
    }
  }
}
