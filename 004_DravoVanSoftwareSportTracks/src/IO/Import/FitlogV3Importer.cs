/*
 * Turns a parsed v3 fitness logbook workbook into activities in an import result set, matching
 * referenced equipment and categories against collections passed in at construction. Control runs
 * from the internal ReadActivities entry through each athlete log to ReadActivity, which creates
 * the activity first and then fills entered totals, laps (via ReadLapInfo), intensity, weather,
 * category, location, equipment, sampled tracks, distance markers and timer pauses. Optional XML
 * values are copied only when their Specified flag or a non-null check passes, so absent data
 * leaves the activity's existing values alone. Category and equipment lookups that find nothing
 * are skipped rather than failing the import.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v3;
using Activity = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v3.Activity;
using EquipmentItem = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v3.EquipmentItem;

namespace DravoVanSoftware.SportTracks.IO.Import
{
   internal class FitlogV3Importer
   {
      private DravoVanSoftware.Common.Visuals.IJobMonitor monitor;
      private Common.Visuals.Fitness.IImportResults importResults;
      /// <summary>
      /// Searched linearly by FindEquipmentById; the constructor replaces this initial empty list
      /// with whatever the caller passes.
      /// </summary>
      private IEnumerable<IEquipmentItem> equipment = new List<IEquipmentItem>();
      /// <summary>
      /// Searched by ReadActivityCategory, which returns early when this is null.
      /// </summary>
      private IEnumerable<IActivityCategory> categories = new List<IActivityCategory>();

      public FitlogV3Importer(Common.Visuals.IJobMonitor monitor, DravoVanSoftware.Common.Visuals.Fitness.IImportResults importResults, IEnumerable<IEquipmentItem> equipment, IEnumerable<IActivityCategory> categories)
      {
         this.monitor = monitor;
         this.importResults = importResults;
         this.equipment = equipment;
         this.categories = categories;
      }

      #region Fitnesslogbook read functions

      /// <summary>
      /// Entry point: walks every athlete log in the workbook, and a null log array imports
      /// nothing.
      /// </summary>
      internal void ReadActivities(FitnessWorkbook fitlog)
      {
         if (fitlog.AthleteLog != null)
         {
            foreach (AthleteLog log in fitlog.AthleteLog)
            {
               ReadActivities(log);
            }
         }
      }
      /// <summary>
      /// A log with a null activity array is skipped; null entries inside the array are skipped by
      /// ReadActivity.
      /// </summary>
      private void ReadActivities(AthleteLog log)
      {
         if (log.Activity != null)
         {
            foreach (Activity activity in log.Activity)
            {
               ReadActivity(activity);
            }
         }
      }

      /// <summary>
      /// Builds one activity. The activity must exist before any field is set; each later section
      /// checks its own source data and is skipped when that data is absent.
      /// </summary>
      private void ReadActivity(Activity inActivity)
      {
         if (inActivity == null)
         {
            return;
         }

         // Create the activity and read the info
         DateTime startTime = inActivity.StartTime;
         // The start time is the only value needed to create the activity; everything below sets
         // properties on the returned object.
         Common.Data.Fitness.IActivity activity = importResults.AddActivity(startTime);

         // Read entered totals, if any
         if (inActivity.Duration != null && inActivity.Duration.TotalSecondsSpecified)
         {
            // Entered totals are copied only when their Specified flag is set, so a missing value
            // leaves the property unset instead of writing zero; for example TotalSeconds 3600
            // gives a one-hour TotalTimeEntered.
            activity.TotalTimeEntered = TimeSpan.FromSeconds((double)inActivity.Duration.TotalSeconds);
         }
         if (inActivity.Distance != null && inActivity.Distance.TotalMetersSpecified)
         {
            activity.TotalDistanceMetersEntered = (float)inActivity.Distance.TotalMeters;
         }
         if (inActivity.Elevation != null)
         {
            if (inActivity.Elevation.AscendMetersSpecified)
            {
               activity.TotalAscendMetersEntered = (float)inActivity.Elevation.AscendMeters;
            }
            if (inActivity.Elevation.DescendMetersSpecified)
            {
               activity.TotalDescendMetersEntered = (float)inActivity.Elevation.DescendMeters;
            }
         }
         if (inActivity.HeartRate != null)
         {
            if (inActivity.HeartRate.AverageBPMSpecified)
            {
               activity.AverageHeartRatePerMinuteEntered = (float)inActivity.HeartRate.AverageBPM;
            }
            if (inActivity.HeartRate.MaximumBPMSpecified)
            {
               activity.MaximumHeartRatePerMinuteEntered = (float)inActivity.HeartRate.MaximumBPM;
            }
         }
         if (inActivity.Cadence != null)
         {
            if (inActivity.Cadence.AverageRPMSpecified)
            {
               activity.AverageCadencePerMinuteEntered = (float)inActivity.Cadence.AverageRPM;
            }
            if (inActivity.Cadence.MaximumRPMSpecified)
            {
               activity.MaximumCadencePerMinuteEntered = (float)inActivity.Cadence.MaximumRPM;
            }
         }
         if (inActivity.Power != null)
         {
            if (inActivity.Power.AverageWattsSpecified)
            {
               activity.AveragePowerWattsEntered = (float)inActivity.Power.AverageWatts;
            }
            if (inActivity.Power.MaximumWattsSpecified)
            {
               activity.MaximumPowerWattsEntered = (float)inActivity.Power.MaximumWatts;
            }
         }
         if (inActivity.Calories != null && inActivity.Calories.TotalCalSpecified)
         {
            activity.TotalCalories = (float)inActivity.Calories.TotalCal;
         }
         if (inActivity.Notes != null)
         {
            activity.Notes = inActivity.Notes;
         }
         if (inActivity.Name != null)
         {
            activity.Name = inActivity.Name;
         }


         // Laps
         if (inActivity.Laps != null)
         {
            foreach (Lap lap in inActivity.Laps)
            {
               // Each lap is created from its start time and its duration in seconds, then
               // ReadLapInfo copies the optional per-lap values onto the returned lap object.
               ILapInfo lapInfo = activity.Laps.Add(lap.StartTime, TimeSpan.FromSeconds((double)lap.DurationSeconds));
               ReadLapInfo(lap, lapInfo);
            }
         }

         // Activity intensity
         if (inActivity.Intensity != null && inActivity.Intensity.Value != null && inActivity.Intensity.Value.Length > 0)
         {
            try
            {
               // The text is parsed with the invariant culture so a dot is the decimal separator,
               // truncated toward zero by the int cast, then clamped to 0..10: "7.8" gives 7, "12"
               // gives 10, "-3" gives 0. Unparseable text throws and is swallowed, leaving
               // intensity unchanged.
               activity.Intensity = Math.Max(0, Math.Min(10, (int)double.Parse(inActivity.Intensity.Value, System.Globalization.CultureInfo.InvariantCulture)));
            }
            catch
            { }
         }

         // Weather
         if (inActivity.Weather != null)
         {
            // Temperature is copied whenever a weather element exists; no Specified flag is
            // consulted for it.
            activity.Weather.TemperatureCelsius = (float)inActivity.Weather.Temp;

            // Maps the XML weather enum to the application's enum member by member for fourteen
            // conditions; the map is rebuilt for every activity that has weather.
            Dictionary<WeatherCondition, WeatherConditions.Type> conditionConverter = new Dictionary<WeatherCondition, WeatherConditions.Type>();
            conditionConverter.Add(WeatherCondition.ChanceRain, WeatherConditions.Type.ChanceRain);
            conditionConverter.Add(WeatherCondition.ChanceThunder, WeatherConditions.Type.ChanceThunder);
            conditionConverter.Add(WeatherCondition.Clear, WeatherConditions.Type.Clear);
            conditionConverter.Add(WeatherCondition.Clouds, WeatherConditions.Type.Clouds);
            conditionConverter.Add(WeatherCondition.Haze, WeatherConditions.Type.Haze);
            conditionConverter.Add(WeatherCondition.HeavyRain, WeatherConditions.Type.HeavyRain);
            conditionConverter.Add(WeatherCondition.LightRain, WeatherConditions.Type.LightRain);
            conditionConverter.Add(WeatherCondition.MostClouds, WeatherConditions.Type.MostClouds);
            conditionConverter.Add(WeatherCondition.Overcast, WeatherConditions.Type.Overcast);
            conditionConverter.Add(WeatherCondition.PartClouds, WeatherConditions.Type.PartClouds);
            conditionConverter.Add(WeatherCondition.Rain, WeatherConditions.Type.Rain);
            conditionConverter.Add(WeatherCondition.ScatterClouds, WeatherConditions.Type.ScatterClouds);
            conditionConverter.Add(WeatherCondition.Snow, WeatherConditions.Type.Snow);
            conditionConverter.Add(WeatherCondition.Thunder, WeatherConditions.Type.Thunder);
            // The condition is applied only when specified and present in the map, so an XML value
            // without an entry here leaves Conditions unchanged.
            if (inActivity.Weather.ConditionsSpecified && conditionConverter.ContainsKey(inActivity.Weather.Conditions))
            {
               activity.Weather.Conditions = conditionConverter[inActivity.Weather.Conditions];
            }
            if (inActivity.Weather.Text != null && inActivity.Weather.Text.Length > 0)
            {
               // Only the first text element is kept; any further ones are dropped.
               activity.Weather.ConditionsText = inActivity.Weather.Text[0];
            }
         }

         // Category
         ReadActivityCategory(inActivity.Category, activity);

         // Location
         if (inActivity.Location != null && inActivity.Location.Name != null)
         {
            activity.Location = inActivity.Location.Name;
         }

         // Equipment
         if (inActivity.EquipmentUsed != null && inActivity.EquipmentUsed.Length > 0)
         {
            foreach (EquipmentItem item in inActivity.EquipmentUsed)
            {
               // Items with a null or empty id are ignored, and ids matching no known equipment
               // are dropped without error, so the activity only receives equipment from the
               // caller's collection.
               if (item.Id != null && item.Id.Length > 0)
               {
                  IEquipmentItem equipmentItem = FindEquipmentById(item.Id);
                  if (equipmentItem != null)
                  {
                     activity.EquipmentUsed.Add(equipmentItem);
                  }
               }
            }
         }

         // Track
         if (inActivity.Track != null)
         {
            // All twelve series are created up front so the point loop can append to any of them;
            // the ones left empty are set back to null after the loop.
            activity.GPSRoute = new GPSRoute2();
            activity.DistanceMetersTrack = new DistanceDataTrack2();
            activity.ElevationMetersTrack = new NumericTimeDataSeries2();
            activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
            activity.CadencePerMinuteTrack = new NumericTimeDataSeries2();
            activity.PowerWattsTrack = new NumericTimeDataSeries2();
            activity.TemperatureCelsiusTrack = new NumericTimeDataSeries2();
            activity.VerticalOscillationMillimetersTrack = new NumericTimeDataSeries2();
            activity.GroundContactTimeMillisecondsTrack = new NumericTimeDataSeries2();
            activity.LeftPowerPercentTrack = new NumericTimeDataSeries2();
            activity.TotalHemoglobinConcentrationTrack = new NumericTimeDataSeries2();
            activity.SaturatedHemoglobinPercentTrack = new NumericTimeDataSeries2();
            // Point times are offsets in seconds from this track start, not absolute times.
            DateTime curTime = inActivity.Track.StartTime;
            // A null point array is treated as empty, which leaves every series empty and
            // therefore null after the cleanup below.
            foreach (pt pt in inActivity.Track.pt ?? new pt[0])
            {
               // For example a track start of 10:00:00 and a tm of 30 gives a sample time of
               // 10:00:30; every series fed by this point uses that same time.
               DateTime curUtcTime = curTime.AddSeconds((double)pt.tm);

               // A point counts as a GPS fix only when both latitude and longitude are present;
               // one coordinate alone is not enough.
               if (pt.latSpecified && pt.lonSpecified)
               {
                  // Add new gps position
                  float latitude = (float)pt.lat;
                  float longitude = (float)pt.lon;
                  // GPS points without an elevation carry NaN rather than a number.
                  float elevation = float.NaN;
                  if (pt.eleSpecified)
                  {
                     elevation = (float)pt.ele;
                  }
                  activity.GPSRoute.Add(curUtcTime, new GPSPoint(latitude, longitude, elevation));
               }
               else if (pt.eleSpecified)
               {
                  // Add elevation track separately only if no gps
                  activity.ElevationMetersTrack.Add(curUtcTime, (float)pt.ele);
               }
               // Add distance track
               if (pt.distSpecified)
               {
                  // The remaining series are independent of the GPS branch: each is appended
                  // whenever its own Specified flag is set, so different series can end up with
                  // different sample counts.
                  activity.DistanceMetersTrack.Add(curUtcTime, (float)pt.dist);
               }
               // Add heart rate track
               if (pt.hrSpecified)
               {
                  activity.HeartRatePerMinuteTrack.Add(curUtcTime, (float)pt.hr);
               }
               // Add cadence track
               if (pt.cadenceSpecified)
               {
                  activity.CadencePerMinuteTrack.Add(curUtcTime, (float)pt.cadence);
               }
               // Add power track
               if (pt.powerSpecified)
               {
                  activity.PowerWattsTrack.Add(curUtcTime, (float)pt.power);
               }
               // Add temperature track
               if (pt.tempSpecified)
               {
                  activity.TemperatureCelsiusTrack.Add(curUtcTime, (float)pt.temp);
               }
               // Add vertical oscillation track
               if (pt.voSpecified)
               {
                  activity.VerticalOscillationMillimetersTrack.Add(curUtcTime, (float)pt.vo);
               }
               // Add ground contact time track
               if (pt.gctSpecified)
               {
                  activity.GroundContactTimeMillisecondsTrack.Add(curUtcTime, (float)pt.gct);
               }
               // Add left power percent track
               if (pt.lpSpecified)
               {
                  activity.LeftPowerPercentTrack.Add(curUtcTime, (float)pt.lp);
               }
               // Add total hemoglobin concentration track
               if (pt.thbSpecified)
               {
                  activity.TotalHemoglobinConcentrationTrack.Add(curUtcTime, (float)pt.thb);
               }
               // Add saturated hemoglobin percent track
               if (pt.smo2Specified)
               {
                  activity.SaturatedHemoglobinPercentTrack.Add(curUtcTime, (float)pt.smo2);
               }
            }

            // Remove empty tracks
            if (activity.GPSRoute.Count == 0)
            {
               // Clearing empty series to null means the activity exposes no track at all for data
               // the file did not contain, rather than an empty one.
               activity.GPSRoute = null;
            }
            if (activity.DistanceMetersTrack.Count == 0)
            {
               activity.DistanceMetersTrack = null;
            }
            if (activity.ElevationMetersTrack.Count == 0)
            {
               activity.ElevationMetersTrack = null;
            }
            if (activity.HeartRatePerMinuteTrack.Count == 0)
            {
               activity.HeartRatePerMinuteTrack = null;
            }
            if (activity.CadencePerMinuteTrack.Count == 0)
            {
               activity.CadencePerMinuteTrack = null;
            }
            if (activity.PowerWattsTrack.Count == 0)
            {
               activity.PowerWattsTrack = null;
            }
            if (activity.TemperatureCelsiusTrack.Count == 0)
            {
               activity.TemperatureCelsiusTrack = null;
            }
            if (activity.VerticalOscillationMillimetersTrack.Count == 0)
            {
               activity.VerticalOscillationMillimetersTrack = null;
            }
            if (activity.GroundContactTimeMillisecondsTrack.Count == 0)
            {
               activity.GroundContactTimeMillisecondsTrack = null;
            }
            if (activity.LeftPowerPercentTrack.Count == 0)
            {
               activity.LeftPowerPercentTrack = null;
            }
            if (activity.TotalHemoglobinConcentrationTrack.Count == 0)
            {
               activity.TotalHemoglobinConcentrationTrack = null;
            }
            if (activity.SaturatedHemoglobinPercentTrack.Count == 0)
            {
               activity.SaturatedHemoglobinPercentTrack = null;
            }
         }

         // Distance markers
         if (inActivity.DistanceMarkers != null && inActivity.DistanceMarkers.Length > 0)
         {
            foreach (Marker marker in inActivity.DistanceMarkers)
            {
               // Markers are appended in file order; no sorting or range check is applied.
               activity.DistanceMarkersMeters.Add((float)marker.dist);
            }
         }

         // Timer history
         if (inActivity.TrackClock != null && inActivity.TrackClock.Length > 0)
         {
            foreach (Pause pause in inActivity.TrackClock)
            {
               // Each pause becomes a start/end range in the activity's timer history, taken as
               // given from the file.
               activity.TimerPauses.Add(new ValueRange<DateTime>(pause.StartTime, pause.EndTime));
            }
         }
      }

      /// <summary>
      /// Copies optional lap values onto a lap already created by ReadActivity; every value is
      /// guarded by its own null or Specified check, so missing data leaves the lap's existing
      /// values.
      /// </summary>
      private void ReadLapInfo(Lap lap, ILapInfo lapInfo)
      {
         // Elevation
         if (lap.Elevation != null)
         {
            // Ascent and descent are added together into one figure: ascend 120 and descend 80
            // give 200. An elevation element with neither flag still sets the change to 0.
            float elevationChange = 0;
            if (lap.Elevation.AscendMetersSpecified)
            {
               elevationChange += (float)lap.Elevation.AscendMeters;
            }
            if (lap.Elevation.DescendMetersSpecified)
            {
               elevationChange += (float)lap.Elevation.DescendMeters;
            }
            lapInfo.ElevationChangeMeters = elevationChange;
         }
         // Heart rate
         if (lap.HeartRate != null && lap.HeartRate.AverageBPMSpecified)
         {
            lapInfo.AverageHeartRatePerMinute = (float)lap.HeartRate.AverageBPM;
         }
         // Cadence
         if (lap.Cadence != null && lap.Cadence.AverageRPMSpecified)
         {
            lapInfo.AverageCadencePerMinute = (float)lap.Cadence.AverageRPM;
         }
         // Power
         if (lap.Power != null && lap.Power.AverageWattsSpecified)
         {
            lapInfo.AveragePowerWatts = (float)lap.Power.AverageWatts;
         }
         // Calories
         if (lap.Calories != null && lap.Calories.TotalCalSpecified)
         {
            lapInfo.TotalCalories = (float)lap.Calories.TotalCal;
         }
         // Distance
         if (lap.Distance != null && lap.Distance.TotalMetersSpecified)
         {
            lapInfo.TotalDistanceMeters = (float)lap.Distance.TotalMeters;
         }
         // Rest lap
         if (lap.RestSpecified)
         {
            lapInfo.Rest = lap.Rest;
         }
         // Notes
         if (lap.Notes != null)
         {
            lapInfo.Notes = lap.Notes;
         }

         // Pool lengths
         if (lap.PoolLengths != null)
         {
            foreach (PoolLength len in lap.PoolLengths)
            {
               // Pool lengths are added to the lap in file order from start time and duration
               // seconds, and the optional fields below are then set on each.
               IPoolLengthInfo lenInfo = lapInfo.PoolLengths.Add(len.StartTime, TimeSpan.FromSeconds((double)len.DurationSeconds));

               if (len.DistanceMetersSpecified)
               {
                  lenInfo.TotalDistanceMeters = (float)len.DistanceMeters;
               }
               if (len.StrokeCountSpecified)
               {
                  lenInfo.StrokeCount = (int)len.StrokeCount;
               }
               if (len.StrokeTypeSpecified)
               {
                  // Each XML stroke type maps to the same-named application stroke type; any value
                  // not listed falls to default and leaves StrokeType unchanged.
                  switch (len.StrokeType)
                  {
                     case (StrokeType.Backstroke):
                        lenInfo.StrokeType = SwimStroke.Type.Backstroke;
                        break;
                     case (StrokeType.Breaststroke):
                        lenInfo.StrokeType = SwimStroke.Type.Breaststroke;
                        break;
                     case (StrokeType.Butterfly):
                        lenInfo.StrokeType = SwimStroke.Type.Butterfly;
                        break;
                     case (StrokeType.Drill):
                        lenInfo.StrokeType = SwimStroke.Type.Drill;
                        break;
                     case (StrokeType.Freestyle):
                        lenInfo.StrokeType = SwimStroke.Type.Freestyle;
                        break;
                     case (StrokeType.Mixed):
                        lenInfo.StrokeType = SwimStroke.Type.Mixed;
                        break;
                     default:
                        break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Resolves the file's category reference against the caller's categories, preferring the id
      /// and falling back to the name; if neither matches, the activity's category is not touched.
      /// </summary>
      private void ReadActivityCategory(Category category, IActivity activity)
      {
         if (category == null || categories == null)
         {
            return;
         }

         // Find Category by reference id first
         if (category.Id != null && category.Id.Length > 0)
         {
            // A match by id wins outright and returns early, so the name is never consulted for
            // it.
            IActivityCategory activityCategory = DravoVanSoftware.SportTracks.Data.ActivityCategory.FindCategoryById(categories, category.Id);
            if (activityCategory != null)
            {
               activity.Category = activityCategory;
               return;
            }
         }

         // Try to find category by name instead
         if (category.Name != null && category.Name.Length > 0)
         {
            // Reached only when the id is absent or matched nothing.
            IActivityCategory activityCategory = DravoVanSoftware.SportTracks.Data.ActivityCategory.FindCategoryByName(categories, category.Name, false);
            if (activityCategory != null)
            {
               activity.Category = activityCategory;
            }
         }
      }

      /// <summary>
      /// Linear scan returning the first item whose ReferenceId equals the id under ordinal,
      /// case-sensitive string comparison, or null when none does.
      /// </summary>
      private IEquipmentItem FindEquipmentById(string id)
      {
         foreach (IEquipmentItem item in equipment)
         {
            if (item.ReferenceId == id)
            {
               return item;
            }
         }
         return null;
      }

      #endregion
   }
}
