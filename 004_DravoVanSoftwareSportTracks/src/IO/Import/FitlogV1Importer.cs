/*
 * Copies activities from a deserialized FitnessLogbook v1 workbook into an import result set.
 * ReadActivities walks the workbook, then its athlete logs, then their activities in document
 * order. For each activity, ReadActivity creates a result activity at its start time and fills in
 * summary values, laps through ReadLapInfo, intensity, weather, category, equipment, sample
 * tracks, distance markers and timer pauses. Category and equipment are never created here; they
 * are resolved against the collections given to the constructor, and references that match nothing
 * are dropped.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using System.Xml.Serialization;
using DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v1;
using Activity = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v1.Activity;
using EquipmentItem = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v1.EquipmentItem;
using Marker = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v1.Marker;
using DravoVanSoftware.SportTracks.Data;


namespace DravoVanSoftware.SportTracks.IO.Import
{
    class FitlogV1Importer
    {
        IJobMonitor monitor;
        /// <summary>
        /// Source of new activities: each imported activity is created by AddActivity before any of
        /// its fields are set.
        /// </summary>
        IImportResults importResults;
        /// <summary>
        /// Both lookup collections start empty but are replaced by the constructor arguments;
        /// ReadActivityCategory returns early when categories is null.
        /// </summary>
        IEnumerable<IEquipmentItem> equipment = new List<IEquipmentItem>();
        IEnumerable<IActivityCategory> categories = new List<IActivityCategory>();

        /// <summary>
        /// Stores references to the caller's collections rather than copies, so lookups see their
        /// contents at the time each activity is read.
        /// </summary>
        public FitlogV1Importer(IJobMonitor monitor, IImportResults importResults,
            IEnumerable<IEquipmentItem> equipment, IEnumerable<IActivityCategory> categories)
        {
            this.monitor = monitor;
            this.importResults = importResults;
            this.equipment = equipment;
            this.categories = categories;
        }

        /// <summary>
        /// A workbook or athlete log with no activity array is skipped rather than failing.
        /// </summary>
        internal void ReadActivities(FitnessWorkbook fitlog)
        {
            if (fitlog.AthleteLog != null)
                foreach (AthleteLog log in fitlog.AthleteLog)
                {
                    ReadActivities(log);
                }
        }

        private void ReadActivities(AthleteLog log)
        {
            if (log.Activity != null)
                foreach (Activity a in log.Activity)
                {
                    ReadActivity(a);
                }
        }


        /// <summary>
        /// A null entry produces nothing; any other entry yields a result activity even when every
        /// optional element is missing, because AddActivity runs before any field check.
        /// </summary>
        private void ReadActivity(Activity inActivity)
        {
            if (inActivity == null) return;

            DateTime startTime = inActivity.StartTime;
            IActivity activity = importResults.AddActivity(startTime);

            // The Specified flags used by XmlSerializer tell an omitted element apart from a real
            // zero, so a missing duration does not overwrite the total time with 0 seconds; the
            // same guard is used for the other numeric summaries.
            if ((inActivity.Duration != null) && inActivity.Duration.TotalSecondsSpecified)
                activity.TotalTimeEntered = TimeSpan.FromSeconds(inActivity.Duration.TotalSeconds);

            if ((inActivity.Distance != null) && inActivity.Distance.TotalMetersSpecified)
                activity.TotalDistanceMetersEntered = inActivity.Distance.TotalMeters;

            if (inActivity.Elevation != null)
            {
                if(inActivity.Elevation.AscendMetersSpecified)
                    activity.TotalAscendMetersEntered = inActivity.Elevation.AscendMeters;
                if(inActivity.Elevation.DescendMetersSpecified)
                    activity.TotalDescendMetersEntered = inActivity.Elevation.DescendMeters;
            }


            if (inActivity.HeartRate != null)
            {
                if (inActivity.HeartRate.AverageBPMSpecified)
                    activity.AverageHeartRatePerMinuteEntered = inActivity.HeartRate.AverageBPM;
                if (inActivity.HeartRate.MaximumBPMSpecified)
                    activity.MaximumHeartRatePerMinuteEntered = inActivity.HeartRate.MaximumBPM;
            }

            if (inActivity.Cadence != null)
            {
                if (inActivity.Cadence.AverageRPMSpecified)
                    activity.AverageCadencePerMinuteEntered = inActivity.Cadence.AverageRPM;
                if (inActivity.Cadence.MaximumRPMSpecified)
                    activity.MaximumCadencePerMinuteEntered = inActivity.Cadence.MaximumRPM;
            }

            if (inActivity.Power != null)
            {
                if (inActivity.Power.AverageWattsSpecified)
                    activity.AveragePowerWattsEntered = inActivity.Power.AverageWatts;
                if (inActivity.Power.MaximumWattsSpecified)
                    activity.MaximumPowerWattsEntered = inActivity.Power.MaximumWatts;
            }

            if ((inActivity.Calories != null) && inActivity.Calories.TotalCalSpecified)
                activity.TotalCalories = inActivity.Calories.TotalCal;

            if (inActivity.Notes != null)
                activity.Notes = inActivity.Notes;

            if (inActivity.Name != null)
                activity.Name = inActivity.Name;

            if (inActivity.Laps != null)
            {
                foreach (Lap inLap in inActivity.Laps)
                {
                    // Each lap gets its start time and a length built from seconds
                    // (DurationSeconds 90 gives 00:01:30), then receives its per-lap summaries.
                    ILapInfo lapInfo = activity.Laps.Add(inLap.StartTime, TimeSpan.FromSeconds(inLap.DurationSeconds));
                    ReadLapInfo(inLap, lapInfo);
                }
            }


            // Intensity arrives as text; a missing or empty value leaves the activity's intensity
            // untouched.
            if ((inActivity.Intensity!=null) && (inActivity.Intensity.Value!=null) && (inActivity.Intensity.Value.Length>0))
            {
                try
                {
                    // The invariant culture makes a decimal point parse the same on every locale.
                    // The int cast truncates toward zero and the result is clamped to 0..10: "7.8"
                    // gives 7, "12" gives 10, "-3" gives 0. A parse exception is swallowed and
                    // leaves the intensity unchanged.
                    activity.Intensity = Math.Max(0, Math.Min(10, (int)double.Parse(inActivity.Intensity.Value, System.Globalization.CultureInfo.InvariantCulture)));
                }
                catch { } // Ignore bad import data. N.b. don't use anything but target compatible parsers.
            }




            if (inActivity.Weather != null)
            {
                // Temperature is copied whenever a Weather element exists, without a Specified
                // check.
                activity.Weather.TemperatureCelsius = inActivity.Weather.Temp;


				// Maps the file's condition values onto the application's weather types; the map
				// is rebuilt for each activity that has weather.
				IDictionary<WeatherCondition, WeatherConditions.Type> weatherStringMap = new Dictionary<WeatherCondition, WeatherConditions.Type>() {
					{WeatherCondition.ChanceRain, WeatherConditions.Type.ChanceOfRain},
					{WeatherCondition.ChanceThunder, WeatherConditions.Type.ChanceOfThunder},
					{WeatherCondition.Clear, WeatherConditions.Type.Clear},
					{WeatherCondition.Clouds, WeatherConditions.Type.Clouds},
					{WeatherCondition.Haze, WeatherConditions.Type.Haze},
					{WeatherCondition.HeavyRain, WeatherConditions.Type.HeavyRain},
					{WeatherCondition.LightRain, WeatherConditions.Type.LightRain},
					{WeatherCondition.MostClouds, WeatherConditions.Type.MostClouds},
					{WeatherCondition.Overcast, WeatherConditions.Type.Overcast},
					{WeatherCondition.PartClouds, WeatherConditions.Type.PartClouds},
					{WeatherCondition.Rain, WeatherConditions.Type.Rain},
					{WeatherCondition.ScatterClouds, WeatherConditions.Type.ScatterClouds},
					{WeatherCondition.Snow, WeatherConditions.Type.Snow},
					{WeatherCondition.Thunder, WeatherConditions.Type.Thunder}
				};

                // A condition that is not flagged as present, or is absent from the map, leaves
                // the activity's conditions unchanged.
                if (inActivity.Weather.ConditionsSpecified &&
					weatherStringMap.ContainsKey(inActivity.Weather.Conditions))
                    activity.Weather.Conditions = weatherStringMap[inActivity.Weather.Conditions];
                // Only the first text entry is kept.
                if ((inActivity.Weather.Text != null) && (inActivity.Weather.Text.Length > 0))
                    activity.Weather.ConditionsText = inActivity.Weather.Text[0];
            }

            ReadActivityCategory(inActivity.Category, activity);

            if ((inActivity.Location != null) && (inActivity.Location.Name != null))
                activity.Location = inActivity.Location.Name;
			
			// Each reference with a non-empty id is resolved against the known equipment. Unknown
			// ids are skipped without error, so the activity can end up with fewer items than the
			// file lists.
			if ((inActivity.EquipmentUsed != null) && (inActivity.EquipmentUsed.Length > 0)) {
				foreach (EquipmentItem equipmentItem in inActivity.EquipmentUsed) {
					if ((equipmentItem.Id != null) && equipmentItem.Id.Length > 0) {
						IEquipmentItem refEquipmentItem = FindEquipmentById(equipmentItem.Id);
						if (refEquipmentItem != null) {
							activity.EquipmentUsed.Add(refEquipmentItem);
						}
					}
				}
			}
			
            // All six series are created first so the loop can append to them without null checks;
            // the ones left empty are cleared afterwards.
            if (inActivity.Track != null)
            {
                activity.GPSRoute = new GPSRoute2();
                activity.DistanceMetersTrack = new DistanceDataTrack2();
                activity.ElevationMetersTrack = new NumericTimeDataSeries2();
                activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
                activity.CadencePerMinuteTrack = new NumericTimeDataSeries2();
                activity.PowerWattsTrack = new NumericTimeDataSeries2();

                DateTime trackStartTime = inActivity.Track.StartTime;
                // A track with no point array is read as empty, which leaves all six series null.
                foreach (pt pt in inActivity.Track.pt ?? new pt[0])
                {
                    // Point times are offsets in seconds from the track start: a start of 10:00:00
                    // and a tm of 125 give 10:02:05.
                    DateTime time = trackStartTime.AddSeconds((double)pt.tm);

                    // A point joins the GPS route only when it has both latitude and longitude,
                    // carrying its elevation or NaN. Elevation without coordinates goes to the
                    // separate elevation track, so each point's elevation lands in at most one
                    // series.
                    if (pt.latSpecified && pt.lonSpecified)
                    {
                        float lat = (float)pt.lat;
                        float lon = (float)pt.lon;
                        float ele = float.NaN;
                        if (pt.eleSpecified)
                            ele = (float)pt.ele;
                        activity.GPSRoute.Add(time, new GPSPoint(lat, lon, ele));
                    }
                    else if (pt.eleSpecified)
                        activity.ElevationMetersTrack.Add(time, (float)pt.ele);
                    // Distance, heart rate, cadence and power do not depend on position and are
                    // recorded for any point that has them.
                    if (pt.distSpecified)
                        activity.DistanceMetersTrack.Add(time, (float)pt.dist);
                    if (pt.hrSpecified)
                        activity.HeartRatePerMinuteTrack.Add(time, (float)pt.hr);
                    if (pt.cadenceSpecified)
                        activity.CadencePerMinuteTrack.Add(time, (float)pt.cadence);
                    if (pt.powerSpecified)
                        activity.PowerWattsTrack.Add(time, (float)pt.power);
                }
                // Series that got no points are set to null. A file with only heart rate samples
                // keeps just the heart rate track and leaves the other five null.
                if (activity.GPSRoute.Count == 0) activity.GPSRoute = null;
                if (activity.DistanceMetersTrack.Count == 0) activity.DistanceMetersTrack = null;
                if (activity.ElevationMetersTrack.Count == 0) activity.ElevationMetersTrack = null;
                if (activity.HeartRatePerMinuteTrack.Count == 0) activity.HeartRatePerMinuteTrack = null;
                if (activity.CadencePerMinuteTrack.Count == 0) activity.CadencePerMinuteTrack = null;
                if (activity.PowerWattsTrack.Count == 0) activity.PowerWattsTrack = null;
            }

            if ((inActivity.DistanceMarkers != null) && inActivity.DistanceMarkers.Length > 0)
            {
                foreach (Marker mark in inActivity.DistanceMarkers)
                    activity.DistanceMarkersMeters.Add((float)mark.dist);
            }

            if ((inActivity.TrackClock != null) && inActivity.TrackClock.Length > 0)
            {
                // Each clock pause becomes a start-to-end range in the activity's timer pauses.
                foreach (Pause pause in inActivity.TrackClock)
                    activity.TimerPauses.Add(new ValueRange<DateTime>(pause.StartTime, pause.EndTime));
            }

        }

        private void ReadLapInfo(Lap lap, ILapInfo lapInfo)
        {
            if (lap.Elevation != null)
            {
                // Net change is ascent minus descent, so ascend 120 and descend 45 give 75; an
                // Elevation element with neither value flagged sets the change to 0.
                float elevationChange = 0;
                if (lap.Elevation.AscendMetersSpecified)
                    elevationChange += (float)lap.Elevation.AscendMeters;
                if (lap.Elevation.DescendMetersSpecified)
                    elevationChange -= (float)lap.Elevation.DescendMeters;
                lapInfo.ElevationChangeMeters = elevationChange;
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
        }


        /// <summary>
        /// Looks up by id first and falls back to the name only when the id is empty or matches
        /// nothing. If both fail, the activity keeps the category it already had.
        /// </summary>
        private void ReadActivityCategory(Category category, IActivity activity)
        {
            if (category == null || categories == null) return;
            if (category.Id != null && category.Id.Length > 0)
            {
                IActivityCategory result = ActivityCategory.FindCategoryById(categories, category.Id);
                if (result != null)
                {
                    activity.Category = result;
                    return;
                }
            }
            if (category.Name != null && category.Name.Length > 0)
            {
                IActivityCategory result = ActivityCategory.FindCategoryByName(categories, category.Name, false);
                if (result != null)
                    activity.Category = result;
            }
        }


        /// <summary>
        /// Linear search by ReferenceId using ordinal string equality; the first match wins, and
        /// null means no match.
        /// </summary>
        IEquipmentItem FindEquipmentById(string id)
        {
            foreach (IEquipmentItem equipmentItem in equipment)
            {
                if (equipmentItem.ReferenceId == id)
                    return equipmentItem;
            }
            return null;
        }
    }


}
