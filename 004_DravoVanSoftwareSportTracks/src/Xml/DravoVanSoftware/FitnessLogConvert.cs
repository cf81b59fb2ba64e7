/*
 * Builds the serializable v3 fitness logbook object tree from an activity model, copying only
 * values that are present and non-zero. ToFitnessWorkbook wraps one or more activities under a
 * single athlete log, and calls ToActivity for each one. ToActivity copies summary totals, laps
 * with their pool lengths, distance markers, intensity, weather, category, equipment and timer
 * pauses. It then merges the GPS route and every numeric sensor track through the UpdateDataTrack
 * overloads into one time-keyed series, so samples that share a timestamp land in the same track
 * point. That merged series is flattened into the point array, and each point carries its elapsed
 * seconds.
 */
using System;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using v3 = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogbook.v3;

namespace DravoVanSoftware.SportTracks.Xml.DravoVanSoftware
{
    /// <summary>
    /// Method(s) to convert between object model and xml objects
    /// </summary>
    public class FitnessLogConvert
    {
        /// <summary>
        /// Convert an activity to a FitnessWorkbook object.
        /// </summary>
        /// <param name="logbook">Logbook object related to the activity</param>
        /// <param name="activity">Activity to convert</param>
        public static v3.FitnessWorkbook ToFitnessWorkbook(ILogbook logbook, IActivity activity)
        {
            // The workbook holds exactly one athlete log, and the athlete's Id and Name come from
            // the logbook rather than from the activity.
            v3.FitnessWorkbook book = new v3.FitnessWorkbook();
            v3.AthleteLog log = new v3.AthleteLog();
            book.AthleteLog = new v3.AthleteLog[] { log };
            log.Athlete = new v3.Athlete();
            log.Athlete.Id = logbook.ReferenceId;
            log.Athlete.Name = logbook.Athlete.Name;

            // This gives the same result as the list overload called with a one-item list: a
            // one-element Activity array filled by ToActivity.
            log.Activity = new v3.Activity[1];
            log.Activity[0] = ToActivity(activity);
            return book;
        }

        /// <summary>
        /// Convert a list of activities to a FitnessWorkbook object.
        /// </summary>
        public static v3.FitnessWorkbook ToFitnessWorkbook(ILogbook logbook, IList<IActivity> activities)
        {
            v3.FitnessWorkbook book = new v3.FitnessWorkbook();
            v3.AthleteLog log = new v3.AthleteLog();
            book.AthleteLog = new v3.AthleteLog[] { log };
            log.Athlete = new v3.Athlete();
            log.Athlete.Id = logbook.ReferenceId;
            log.Athlete.Name = logbook.Athlete.Name;

            // The array is sized from the list and keeps its order. An empty list yields a log
            // with a zero-length Activity array rather than a null one.
            log.Activity = new v3.Activity[activities.Count];
            for (int i = 0; i < activities.Count; i++)
                log.Activity[i] = ToActivity(activities[i]);

            return book;
        }

        /// <summary>
        /// Convert an activity to an xml-activity
        /// </summary>
        /// <param name="in_activity">Activity to convert</param>
        /// <returns>Converted object</returns>
        public static v3.Activity ToActivity(IActivity in_activity)
        {
            // Convert the root object
            v3.Activity activity = new v3.Activity();
            // Identity, metadata and start time are copied with no checks. Both metadata
            // timestamps have their Specified flags set, so the XmlSerializer convention of
            // skipping a value whose Specified flag is false never leaves them out.
            activity.Id = in_activity.ReferenceId;
            activity.Metadata = new v3.Metadata();
            activity.Metadata.Created = in_activity.Metadata.Created;
            activity.Metadata.CreatedSpecified = true;
            activity.Metadata.Modified = in_activity.Metadata.Modified;
            activity.Metadata.ModifiedSpecified = true;
            activity.Metadata.Source = in_activity.Metadata.Source;
            activity.StartTime = in_activity.StartTime;

            // Only save non-zero duration
            if (in_activity.TotalTimeEntered.TotalSeconds != 0)
            {
                // TotalSeconds is a double and is cast to decimal, so a 30-minute entry gives
                // Duration.TotalSeconds 1800. An entered time of exactly zero leaves Duration
                // null, and the element is omitted.
                activity.Duration = new v3.Duration();
                activity.Duration.TotalSeconds = (decimal)in_activity.TotalTimeEntered.TotalSeconds;
                activity.Duration.TotalSecondsSpecified = true;
            }
            // Only save non-zero distance
            if (in_activity.TotalDistanceMetersEntered != 0)
            {
                // The same rule applies to distance: 5000 m entered gives TotalMeters 5000, and 0
                // leaves Distance null.
                activity.Distance = new v3.Distance();
                activity.Distance.TotalMeters = (decimal)in_activity.TotalDistanceMetersEntered;
                activity.Distance.TotalMetersSpecified = true;
            }
            // Only save non-zero elevation
            if (in_activity.TotalAscendMetersEntered != 0 || in_activity.TotalDescendMetersEntered != 0)
            {
                // The Elevation object is created when either total is non-zero, but each side
                // gets its Specified flag only for its own non-zero value. Ascent 120 with descent
                // 0 writes AscendMeters 120 and no DescendMeters.
                activity.Elevation = new v3.Elevation();
                if (in_activity.TotalAscendMetersEntered != 0)
                {
                    activity.Elevation.AscendMeters = (decimal)in_activity.TotalAscendMetersEntered;
                    activity.Elevation.AscendMetersSpecified = true;
                }
                if (in_activity.TotalDescendMetersEntered != 0)
                {
                    activity.Elevation.DescendMeters = (decimal)in_activity.TotalDescendMetersEntered;
                    activity.Elevation.DescendMetersSpecified = true;
                }
            }
            // Only save non-zero heart rate
            if (in_activity.AverageHeartRatePerMinuteEntered != 0 || in_activity.MaximumHeartRatePerMinuteEntered != 0)
            {
                // This uses the same either-or pattern as elevation. An average of 0 with a
                // maximum of 172 produces a HeartRate with only MaximumBPM specified.
                activity.HeartRate = new v3.HeartRate();
                if (in_activity.AverageHeartRatePerMinuteEntered != 0)
                {
                    activity.HeartRate.AverageBPM = (decimal)in_activity.AverageHeartRatePerMinuteEntered;
                    activity.HeartRate.AverageBPMSpecified = true;
                }
                if (in_activity.MaximumHeartRatePerMinuteEntered != 0)
                {
                    activity.HeartRate.MaximumBPM = (decimal)in_activity.MaximumHeartRatePerMinuteEntered;
                    activity.HeartRate.MaximumBPMSpecified = true;
                }
            }
            // Only save non-zero cadence
            if (in_activity.AverageCadencePerMinuteEntered != 0 || in_activity.MaximumCadencePerMinuteEntered != 0)
            {
                // Cadence follows the same pattern, so a zero average or maximum is left
                // unspecified while its partner can still be written.
                activity.Cadence = new v3.Cadence();
                if (in_activity.AverageCadencePerMinuteEntered != 0)
                {
                    activity.Cadence.AverageRPM = (decimal)in_activity.AverageCadencePerMinuteEntered;
                    activity.Cadence.AverageRPMSpecified = true;
                }
                if (in_activity.MaximumCadencePerMinuteEntered != 0)
                {
                    activity.Cadence.MaximumRPM = (decimal)in_activity.MaximumCadencePerMinuteEntered;
                    activity.Cadence.MaximumRPMSpecified = true;
                }
            }
            // Only save non-zero power
            if (in_activity.AveragePowerWattsEntered != 0 || in_activity.MaximumPowerWattsEntered != 0)
            {
                // Power follows the same pattern for average and maximum watts.
                activity.Power = new v3.Power();
                if (in_activity.AveragePowerWattsEntered != 0)
                {
                    activity.Power.AverageWatts = (decimal)in_activity.AveragePowerWattsEntered;
                    activity.Power.AverageWattsSpecified = true;
                }
                if (in_activity.MaximumPowerWattsEntered != 0)
                {
                    activity.Power.MaximumWatts = (decimal)in_activity.MaximumPowerWattsEntered;
                    activity.Power.MaximumWattsSpecified = true;
                }
            }
            // Only save non-zero calories
            if (in_activity.TotalCalories != 0)
            {
                // Calories are written only when the total is non-zero, as a single TotalCal
                // value.
                activity.Calories = new v3.Calories();
                activity.Calories.TotalCal = (decimal)in_activity.TotalCalories;
                activity.Calories.TotalCalSpecified = true;
            }
            // Empty notes and names are not written, so those properties stay unset in the output.
            if (in_activity.Notes.Length > 0)
                activity.Notes = in_activity.Notes;
            if (in_activity.Name.Length > 0)
                activity.Name = in_activity.Name;

            // Save the laps
            if (in_activity.Laps.Count > 0)
            {
                // The laps array is sized to the lap count and attached before it is filled. With
                // no laps, the Laps property stays unset.
                v3.Lap[] laps = new v3.Lap[in_activity.Laps.Count];
                activity.Laps = laps;
                for (int i = 0; i < in_activity.Laps.Count; i++)
                {
                    laps[i] = new v3.Lap();
                    laps[i].StartTime = in_activity.Laps[i].StartTime;
                    // Duration is written for every lap. The other lap values below are skipped
                    // when the source reports NaN, because NaN means the value is not available.
                    laps[i].DurationSeconds = (decimal)in_activity.Laps[i].TotalTime.TotalSeconds;

                    if (!float.IsNaN(in_activity.Laps[i].TotalDistanceMeters))
                    {
                        laps[i].Distance = new v3.Distance();
                        laps[i].Distance.TotalMeters = (decimal)in_activity.Laps[i].TotalDistanceMeters;
                        laps[i].Distance.TotalMetersSpecified = true;
                    }

                    if (!float.IsNaN(in_activity.Laps[i].ElevationChangeMeters))
                    {
                        // The single signed change is split by sign. Zero or a positive value goes
                        // to AscendMeters, and a negative value goes to DescendMeters copied as
                        // is, so a change of -8 gives DescendMeters -8.
                        laps[i].Elevation = new v3.Elevation();
                        if (in_activity.Laps[i].ElevationChangeMeters >= 0)
                        {
                            laps[i].Elevation.AscendMeters = (decimal)in_activity.Laps[i].ElevationChangeMeters;
                            laps[i].Elevation.AscendMetersSpecified = true;
                        }
                        else
                        {
                            laps[i].Elevation.DescendMeters = (decimal)in_activity.Laps[i].ElevationChangeMeters;
                            laps[i].Elevation.DescendMetersSpecified = true;
                        }
                    }

                    if (!float.IsNaN(in_activity.Laps[i].AverageHeartRatePerMinute))
                    {
                        laps[i].HeartRate = new v3.HeartRate();
                        laps[i].HeartRate.AverageBPM = (decimal)in_activity.Laps[i].AverageHeartRatePerMinute;
                        laps[i].HeartRate.AverageBPMSpecified = true;
                    }

                    if (!float.IsNaN(in_activity.Laps[i].AverageCadencePerMinute))
                    {
                        laps[i].Cadence = new v3.Cadence();
                        laps[i].Cadence.AverageRPM = (decimal)in_activity.Laps[i].AverageCadencePerMinute;
                        laps[i].Cadence.AverageRPMSpecified = true;
                    }

                    if (!float.IsNaN(in_activity.Laps[i].AveragePowerWatts))
                    {
                        laps[i].Power = new v3.Power();
                        laps[i].Power.AverageWatts = (decimal)in_activity.Laps[i].AveragePowerWatts;
                        laps[i].Power.AverageWattsSpecified = true;
                    }

                    if (!float.IsNaN(in_activity.Laps[i].TotalCalories))
                    {
                        laps[i].Calories = new v3.Calories();
                        laps[i].Calories.TotalCal = (decimal)in_activity.Laps[i].TotalCalories;
                        laps[i].Calories.TotalCalSpecified = true;
                    }

                    // Only a rest lap is marked. For other laps RestSpecified stays false and no
                    // Rest value is emitted.
                    if (in_activity.Laps[i].Rest)
                    {
                        laps[i].RestSpecified = true;
                        laps[i].Rest = true;
                    }
                    // Lap notes are null-checked before the length test, and only non-empty notes
                    // are copied.
                    if (in_activity.Laps[i].Notes != null && in_activity.Laps[i].Notes.Length > 0)
                        laps[i].Notes = in_activity.Laps[i].Notes;

                    // Pool lengths
                    if (in_activity.Laps[i].PoolLengths.Count > 0)
                    {
                        // A running index j fills the array because the pool lengths are walked
                        // with foreach rather than by position.
                        v3.PoolLength[] lengths = new v3.PoolLength[in_activity.Laps[i].PoolLengths.Count];
                        int j = 0;
                        foreach (IPoolLengthInfo pool in in_activity.Laps[i].PoolLengths)
                        {
                            v3.PoolLength p = new v3.PoolLength();
                            // Distance and stroke count are flagged as specified for every length,
                            // whatever their values, including zero.
                            p.DistanceMetersSpecified = true;
                            p.StrokeCountSpecified = true;
                            p.StartTime = pool.StartTime;
                            p.DurationSeconds = (decimal)pool.TotalTime.TotalSeconds;
                            p.DistanceMeters = (decimal)pool.TotalDistanceMeters;
                            p.StrokeCount = (decimal)pool.StrokeCount;
                            // An Unknown stroke type leaves StrokeTypeSpecified false. The six
                            // named types map one to one onto the same-named v3 values.
                            if (pool.StrokeType != SwimStroke.Type.Unknown)
                            {
                                p.StrokeTypeSpecified = true;
                                switch (pool.StrokeType)
                                {
                                    case SwimStroke.Type.Backstroke:
                                        p.StrokeType = v3.StrokeType.Backstroke;
                                        break;
                                    case SwimStroke.Type.Breaststroke:
                                        p.StrokeType = v3.StrokeType.Breaststroke;
                                        break;
                                    case SwimStroke.Type.Butterfly:
                                        p.StrokeType = v3.StrokeType.Butterfly;
                                        break;
                                    case SwimStroke.Type.Drill:
                                        p.StrokeType = v3.StrokeType.Drill;
                                        break;
                                    case SwimStroke.Type.Freestyle:
                                        p.StrokeType = v3.StrokeType.Freestyle;
                                        break;
                                    case SwimStroke.Type.Mixed:
                                        p.StrokeType = v3.StrokeType.Mixed;
                                        break;
                                }
                            }
                            lengths[j] = p;
                            j++;
                        }
                        laps[i].PoolLengths = lengths;
                    }
                }
            }

            // Save the distance markers
            if (in_activity.DistanceMarkersMeters.Count > 0)
            {
                // Each entry of DistanceMarkersMeters becomes one marker whose dist holds that
                // distance in meters, in the same order.
                v3.Marker[] markers = new v3.Marker[in_activity.DistanceMarkersMeters.Count];
                activity.DistanceMarkers = markers;
                for (int i = 0; i < in_activity.DistanceMarkersMeters.Count; i++)
                {
                    markers[i] = new v3.Marker();
                    markers[i].dist = (decimal)in_activity.DistanceMarkersMeters[i];
                }
            }

            // Only save non-zero intensity
            if (in_activity.Intensity != 0)
            {
                // The numeric intensity is always written as text in Value, and a descriptive Text
                // is added only for 1 through 10. For example, 5 gives Value "5" plus the helper's
                // text, while 12 or a negative value gives only Value.
                activity.Intensity = new v3.Intensity();
                activity.Intensity.Value = in_activity.Intensity.ToString();
                if (in_activity.Intensity > 0 && in_activity.Intensity <= 10)
                {
                    activity.Intensity.Text = new string[] { global::DravoVanSoftware.SportTracks.Data.Intensity.ToString(in_activity.Intensity) };
                }
            }

            // Save weather condition
            if (!float.IsNaN(in_activity.Weather.TemperatureCelsius)
                || in_activity.Weather.ConditionsText.Length > 0 || in_activity.Weather.Conditions != WeatherConditions.Type.None)
            {
                // Weather is written when at least one part is present: a temperature that is not
                // NaN, non-empty text, or a condition other than None. Each part is then written
                // only if it is itself present.
                activity.Weather = new v3.Weather();
                if (!float.IsNaN(in_activity.Weather.TemperatureCelsius))
                {
                    activity.Weather.Temp = (decimal)in_activity.Weather.TemperatureCelsius;
                }
                if (in_activity.Weather.ConditionsText.Length > 0)
                {
                    activity.Weather.Text = new string[] { in_activity.Weather.ConditionsText };
                }
                // The map is rebuilt on every call and lists fourteen model conditions with their
                // same-named v3 values. A condition absent from it, such as None, leaves
                // ConditionsSpecified false, so only temperature or text can appear.
                Dictionary<WeatherConditions.Type, v3.WeatherCondition> conditionMap = new Dictionary<WeatherConditions.Type, v3.WeatherCondition>();
                conditionMap.Add(WeatherConditions.Type.ChanceRain, v3.WeatherCondition.ChanceRain);
                conditionMap.Add(WeatherConditions.Type.ChanceThunder, v3.WeatherCondition.ChanceThunder);
                conditionMap.Add(WeatherConditions.Type.Clear, v3.WeatherCondition.Clear);
                conditionMap.Add(WeatherConditions.Type.Clouds, v3.WeatherCondition.Clouds);
                conditionMap.Add(WeatherConditions.Type.Haze, v3.WeatherCondition.Haze);
                conditionMap.Add(WeatherConditions.Type.HeavyRain, v3.WeatherCondition.HeavyRain);
                conditionMap.Add(WeatherConditions.Type.LightRain, v3.WeatherCondition.LightRain);
                conditionMap.Add(WeatherConditions.Type.MostClouds, v3.WeatherCondition.MostClouds);
                conditionMap.Add(WeatherConditions.Type.Overcast, v3.WeatherCondition.Overcast);
                conditionMap.Add(WeatherConditions.Type.PartClouds, v3.WeatherCondition.PartClouds);
                conditionMap.Add(WeatherConditions.Type.Rain, v3.WeatherCondition.Rain);
                conditionMap.Add(WeatherConditions.Type.ScatterClouds, v3.WeatherCondition.ScatterClouds);
                conditionMap.Add(WeatherConditions.Type.Snow, v3.WeatherCondition.Snow);
                conditionMap.Add(WeatherConditions.Type.Thunder, v3.WeatherCondition.Thunder);
                if (conditionMap.ContainsKey(in_activity.Weather.Conditions))
                {
                    activity.Weather.ConditionsSpecified = true;
                    activity.Weather.Conditions = conditionMap[in_activity.Weather.Conditions];
                }
            }

            // Category & location
            activity.Category = new v3.Category();
            // Category id and name are written for every activity. Location is written only when
            // its name is non-empty.
            activity.Category.Id = in_activity.Category.ReferenceId;
            activity.Category.Name = in_activity.Category.Name;
            if (in_activity.Location.Length > 0)
            {
                activity.Location = new v3.Location();
                activity.Location.Name = in_activity.Location;
            }

            // Equipment used
            if (in_activity.EquipmentUsed.Count > 0)
            {
                // Each equipment item keeps its reference id and name, in the model's order. With
                // no equipment the property stays unset.
                activity.EquipmentUsed = new v3.EquipmentItem[in_activity.EquipmentUsed.Count];
                for (int i = 0; i < in_activity.EquipmentUsed.Count; i++)
                {
                    v3.EquipmentItem item = new v3.EquipmentItem();
                    item.Id = in_activity.EquipmentUsed[i].ReferenceId;
                    item.Name = in_activity.EquipmentUsed[i].Name;
                    activity.EquipmentUsed[i] = item;
                }
            }

            // Track data
            TimeDataSeries<v3.pt> trackData = new TimeDataSeries<v3.pt>();
			// The order of the merges matters. The GPS route goes first and fills lat, lon and
			// ele. ElevationMetersTrack follows, so at any timestamp where it has a sample, its
			// value replaces the GPS elevation. For example, GPS at t and t+1 with heart rate at
			// t+1 and t+2 yields three points: t with position only, t+1 with position and hr, and
			// t+2 with hr only.
			UpdateDataTrack(trackData, in_activity.GPSRoute);
			UpdateDataTrack(trackData, in_activity.ElevationMetersTrack, TrackDataValue.Elevation);
			UpdateDataTrack(trackData, in_activity.DistanceMetersTrack, TrackDataValue.Distance);
			UpdateDataTrack(trackData, in_activity.HeartRatePerMinuteTrack, TrackDataValue.HeartRate);
			UpdateDataTrack(trackData, in_activity.CadencePerMinuteTrack, TrackDataValue.Cadence);
			UpdateDataTrack(trackData, in_activity.PowerWattsTrack, TrackDataValue.Power);
			UpdateDataTrack(trackData, in_activity.TemperatureCelsiusTrack, TrackDataValue.Temperature);
			UpdateDataTrack(trackData, in_activity.VerticalOscillationMillimetersTrack, TrackDataValue.VerticalOscillation);
			UpdateDataTrack(trackData, in_activity.GroundContactTimeMillisecondsTrack, TrackDataValue.GroundContactTime);
			UpdateDataTrack(trackData, in_activity.LeftPowerPercentTrack, TrackDataValue.LeftPowerPercent);
			UpdateDataTrack(trackData, in_activity.TotalHemoglobinConcentrationTrack, TrackDataValue.TotalHemoglobinConcentration);
			UpdateDataTrack(trackData, in_activity.SaturatedHemoglobinPercentTrack, TrackDataValue.SaturatedHemoglobinPercent);
			// An activity with no samples in any track gets no Track element.
			if (trackData.Count > 0)
			{
				v3.pt[] ptArray = new v3.pt[trackData.Count];
				for (int i = 0; i < trackData.Count; i++)
				{
					// The stored point object itself is reused, and its tm is set from the entry's
					// ElapsedSeconds. Track.StartTime is written from the same series, so the
					// offsets and their start time are written together.
					ptArray[i] = trackData[i].Value;
					ptArray[i].tm = (decimal)trackData[i].ElapsedSeconds;
				}
				activity.Track = new v3.Track();
				activity.Track.StartTime = trackData.StartTime;
				activity.Track.pt = ptArray;
			}

			// Track Clock
			if (in_activity.TimerPauses.Count > 0)
			{
				// Each timer pause range becomes a Pause whose StartTime is the range's Lower
				// bound and whose EndTime is its Upper bound, in the same order.
				v3.Pause[] trackClock = new v3.Pause[in_activity.TimerPauses.Count];
				activity.TrackClock = trackClock;
				for (int i = 0; i < in_activity.TimerPauses.Count; i++)
				{
					trackClock[i] = new v3.Pause();
					trackClock[i].StartTime = in_activity.TimerPauses[i].Lower;
					trackClock[i].EndTime = in_activity.TimerPauses[i].Upper;
				}
			}

			return activity;
		}

        /// <summary>
        /// Merges each GPS point into the shared series at the absolute time given by
        /// EntryDateTime. A null or empty route adds nothing.
        /// </summary>
        private static void UpdateDataTrack(TimeDataSeries<v3.pt> trackData, IGPSRoute data)
        {
            if (data != null && data.Count > 0)
            {
                foreach (ITimeValueEntry<IGPSPoint> entry in data)
                {
                    DateTime time = data.EntryDateTime(entry);
                    UpdateDataTrack(trackData, time, entry.Value);
                }
            }
        }
        /// <summary>
        /// Finds the point for the exact time or creates one, then fills its position. The scan
        /// stops at the first later entry, which relies on the series being visited in ascending
        /// time order. A match means an earlier call already created the point. Because v3.pt is a
        /// reference type, the edits below update the stored point in place. Each lookup can walk
        /// the whole series from the start.
        /// </summary>
        private static void UpdateDataTrack(
            TimeDataSeries<v3.pt> trackData, DateTime time, IGPSPoint point)
        {
            v3.pt trackPoint = null;
            foreach (ITimeValueEntry<v3.pt> entry in trackData)
            {
                DateTime entryTime = trackData.EntryDateTime(entry);
                if (entryTime == time)
                {
                    trackPoint = entry.Value;
                    break;
                }
                else if (entryTime > time)
                    break;
            }
            if (trackPoint == null)
            {
                trackPoint = new v3.pt();
                trackData.Add(time, trackPoint);
            }
            // Latitude and longitude are set on every call. Elevation is set only when the GPS
            // point has one, so a NaN elevation leaves ele unset or untouched.
            trackPoint.lat = (decimal)point.LatitudeDegrees;
            trackPoint.latSpecified = true;
            trackPoint.lon = (decimal)point.LongitudeDegrees;
            trackPoint.lonSpecified = true;
            if (!float.IsNaN(point.ElevationMeters))
            {
                trackPoint.eleSpecified = true;
                trackPoint.ele = (decimal)point.ElevationMeters;
            }
        }

        /// <summary>
        /// Selects which v3.pt field a numeric series fills in the value overload below, with one
        /// member for each merged sensor track.
        /// </summary>
        private enum TrackDataValue
        {
            Elevation,
            Distance,
            HeartRate,
            Cadence,
            Power,
            Temperature,
            VerticalOscillation,
            GroundContactTime,
            LeftPowerPercent,
	        TotalHemoglobinConcentration,
	        SaturatedHemoglobinPercent
        }
        /// <summary>
        /// Merges a numeric sensor series into the shared series. NaN samples are skipped entirely,
        /// so they neither create a point nor clear a value set by another track.
        /// </summary>
        private static void UpdateDataTrack(
            TimeDataSeries<v3.pt> trackData, INumericTimeDataSeries data, TrackDataValue valueType)
        {
            if (data != null && data.Count > 0)
            {
                foreach (ITimeValueEntry<float> entry in data)
                {
                    DateTime time = data.EntryDateTime(entry);
                    if (!float.IsNaN(entry.Value))
                        UpdateDataTrack(trackData, time, entry.Value, valueType);
                }
            }
        }
        /// <summary>
        /// Uses the same find-or-create lookup as the GPS overload, then writes the value into the
        /// one field chosen by valueType and sets its Specified flag. A later call for the same
        /// time and type overwrites the earlier value.
        /// </summary>
        private static void UpdateDataTrack(
            TimeDataSeries<v3.pt> trackData, DateTime time, float value, TrackDataValue valueType)
        {
            v3.pt trackPoint = null;
            foreach (ITimeValueEntry<v3.pt> entry in trackData)
            {
                DateTime entryTime = trackData.EntryDateTime(entry);
                if (entryTime == time)
                {
                    trackPoint = entry.Value;
                    break;
                }
                else if (entryTime > time)
                    break;
            }
            if (trackPoint == null)
            {
                trackPoint = new v3.pt();
                trackData.Add(time, trackPoint);
            }
            switch (valueType)
            {
                // This writes the same ele field that the GPS overload fills, which is why the
                // elevation track, merged after the route, takes precedence.
                case TrackDataValue.Elevation:
                    trackPoint.ele = (decimal)value;
                    trackPoint.eleSpecified = true;
                    break;
                case TrackDataValue.Distance:
                    trackPoint.dist = (decimal)value;
                    trackPoint.distSpecified = true;
                    break;
                case TrackDataValue.HeartRate:
                    trackPoint.hr = (decimal)value;
                    trackPoint.hrSpecified = true;
                    break;
                case TrackDataValue.Cadence:
                    trackPoint.cadence = (decimal)value;
                    trackPoint.cadenceSpecified = true;
                    break;
                case TrackDataValue.Power:
                    trackPoint.power = (decimal)value;
                    trackPoint.powerSpecified = true;
                    break;
                case TrackDataValue.Temperature:
                    trackPoint.temp = (decimal)value;
                    trackPoint.tempSpecified = true;
                    break;
                case TrackDataValue.VerticalOscillation:
                    trackPoint.vo = (decimal)value;
                    trackPoint.voSpecified = true;
                    break;
                case TrackDataValue.GroundContactTime:
                    trackPoint.gct = (decimal)value;
                    trackPoint.gctSpecified = true;
                    break;
                case TrackDataValue.LeftPowerPercent:
                    trackPoint.lp = (decimal)value;
                    trackPoint.lpSpecified = true;
                    break;
                case TrackDataValue.TotalHemoglobinConcentration:
                    trackPoint.thb = (decimal)value;
                    trackPoint.thbSpecified = true;
                    break;
                case TrackDataValue.SaturatedHemoglobinPercent:
                    trackPoint.smo2 = (decimal)value;
                    trackPoint.smo2Specified = true;
                    break;
            }
        }
    }
}
