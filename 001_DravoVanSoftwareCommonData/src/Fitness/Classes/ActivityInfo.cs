using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// Statistics of one activity worked out from its data tracks under the analysis settings:
	/// times, distances, averages and maxima, climbs, laps and time in zones. Timer pauses always
	/// stop distance; paused time counts only with IncludePaused, and stopped time (moving slower
	/// than the category's stopped speed) only with IncludeStopped. An activity that uses entered
	/// data, or has no track for a figure, gives its entered figure instead. Figures are worked
	/// out on first use and kept; ActivityInfoCache drops the info when the activity changes.
	/// </summary>
	public class ActivityInfo
	{
		/// <summary>
		/// Grade is measured over at least this distance, so that small elevation noise over
		/// a few meters does not give wild grades.
		/// </summary>
		private const double GradeStepMeters = 10;

		private IActivity activity;
		private bool includeStopped = true;
		private bool includePaused;
		private int speedSmoothing, elevationSmoothing, heartRateSmoothing, cadenceSmoothing, powerSmoothing;
		private float cadenceCutoff, powerCutoff;

		private readonly object sync = new object();
		private bool prepared;
		private bool hasAnyTrack;
		private DateTime trackStart, trackEnd;
		private List<TrackSample> actualDistance, nonPausedDistance, movingOnlyDistance, movingDistance;
		private List<TimeRange> pauses, stopped, nonMoving;
		private List<TrackSample> elevation, heartRate, cadence, power, speed, grade;

		private IDistanceDataTrack actualDistanceTrack, movingDistanceTrack;
		private IValueRangeSeries<DateTime> nonMovingTimes;
		private INumericTimeDataSeries elevationTrack, heartRateTrack, cadenceTrack, powerTrack, speedTrack, gradeTrack;
		private IList<LapDetailInfo> recordedLaps, customDistanceLaps;
		private Dictionary<double, IList<LapDetailInfo>> distanceLaps = new Dictionary<double, IList<LapDetailInfo>>();
		private LapDetailInfo restTotal, activeTotal, allActivity;
		private Dictionary<IZoneCategory, ZoneCategoryInfo> heartRateZones = new Dictionary<IZoneCategory, ZoneCategoryInfo>();
		private Dictionary<IZoneCategory, ZoneCategoryInfo> speedZones = new Dictionary<IZoneCategory, ZoneCategoryInfo>();
		private Dictionary<IZoneCategory, ZoneCategoryInfo> climbZones = new Dictionary<IZoneCategory, ZoneCategoryInfo>();
		private Dictionary<IZoneCategory, ZoneCategoryInfo> cadenceZones = new Dictionary<IZoneCategory, ZoneCategoryInfo>();
		private Dictionary<IZoneCategory, ZoneCategoryInfo> powerZones = new Dictionary<IZoneCategory, ZoneCategoryInfo>();

		/// <param name="options">The analysis settings; null counts stopped time, leaves paused
		/// time out, smooths nothing and cuts off nothing.</param>
		public ActivityInfo(IActivity activity, IAnalysisSettings options)
		{
			this.activity = activity;
			if (options != null)
			{
				includeStopped = options.IncludeStopped;
				includePaused = options.IncludePaused;
				speedSmoothing = options.SpeedSmoothingSeconds;
				elevationSmoothing = options.ElevationSmoothingSeconds;
				heartRateSmoothing = options.HeartRateSmoothingSeconds;
				cadenceSmoothing = options.CadenceSmoothingSeconds;
				powerSmoothing = options.PowerSmoothingSeconds;
				cadenceCutoff = options.CadenceCutoff;
				powerCutoff = options.PowerCutoff;
			}
		}

		public IActivity Activity
		{
			get { return activity; }
		}

		/// <summary>
		/// A short name for the activity: its name, or else its local start and its category.
		/// </summary>
		public string Description
		{
			get
			{
				if (!string.IsNullOrEmpty(activity.Name))
					return activity.Name;
				string text = activity.HasStartTime ? activity.StartTime.ToLocalTime().ToString("g") : "";
				if (activity.Category != null && !string.IsNullOrEmpty(activity.Category.Name))
					text = (text + " " + activity.Category.Name).Trim();
				return text;
			}
		}

		#region Tracks and times

		/// <summary>
		/// The earliest start of the data tracks, or the activity's start without tracks.
		/// </summary>
		public DateTime ActualTrackStart
		{
			get { Prepare(); return trackStart; }
		}

		/// <summary>
		/// The latest end of the data tracks, or the start plus the entered time without tracks.
		/// </summary>
		public DateTime ActualTrackEnd
		{
			get { Prepare(); return trackEnd; }
		}

		/// <summary>
		/// Whether any of the GPS, distance, elevation, heart rate, cadence or power tracks has
		/// data.
		/// </summary>
		public bool HasAnyTrackData
		{
			get { Prepare(); return hasAnyTrack; }
		}

		/// <summary>
		/// Whether the distance track, or else the GPS route, gives distances.
		/// </summary>
		public bool HasDistanceData
		{
			get { Prepare(); return actualDistance.Count > 0; }
		}

		public bool HasElevationTrackData
		{
			get { Prepare(); return elevation.Count > 0; }
		}

		/// <summary>
		/// Cumulative distance over time, from the distance track or else the GPS route.
		/// </summary>
		public IDistanceDataTrack ActualDistanceMetersTrack
		{
			get
			{
				Prepare();
				if (actualDistanceTrack == null)
					actualDistanceTrack = TrackMath.ToDistanceTrack(actualDistance);
				return actualDistanceTrack;
			}
		}

		/// <summary>
		/// Cumulative distance that grows only outside NonMovingTimes; samples inside them are
		/// left out.
		/// </summary>
		public IDistanceDataTrack MovingDistanceMetersTrack
		{
			get
			{
				Prepare();
				if (movingDistanceTrack == null)
					movingDistanceTrack = TrackMath.ToDistanceTrack(movingDistance);
				return movingDistanceTrack;
			}
		}

		/// <summary>
		/// The times left out of the analysis: timer pauses unless IncludePaused, stopped times
		/// unless IncludeStopped.
		/// </summary>
		public IValueRangeSeries<DateTime> NonMovingTimes
		{
			get
			{
				Prepare();
				if (nonMovingTimes == null)
					nonMovingTimes = TrackMath.ToRangeSeries(nonMoving);
				return nonMovingTimes;
			}
		}

		/// <summary>
		/// The activity's time: from the first to the last track sample less NonMovingTimes, or
		/// the entered time.
		/// </summary>
		public TimeSpan Time
		{
			get
			{
				Prepare();
				if (activity.UseEnteredData || !hasAnyTrack)
					return activity.TotalTimeEntered;
				return (trackEnd - trackStart) - TrackMath.Overlap(nonMoving, trackStart, trackEnd);
			}
		}

		/// <summary>
		/// Time spent slower than the category's stopped speed outside the pauses, whether or not
		/// it is included; zero with entered data.
		/// </summary>
		public TimeSpan StoppedTime
		{
			get
			{
				Prepare();
				if (activity.UseEnteredData)
					return TimeSpan.Zero;
				return TrackMath.TotalLength(stopped);
			}
		}

		/// <summary>
		/// When the activity ends: the end of its tracks, or its start plus the entered time.
		/// DateTime.MinValue when it has no start time.
		/// </summary>
		public DateTime EndTime
		{
			get
			{
				Prepare();
				if (activity.UseEnteredData || !hasAnyTrack)
					return activity.HasStartTime ? activity.StartTime + activity.TotalTimeEntered : DateTime.MinValue;
				return trackEnd;
			}
		}

		#endregion

		#region Distance and speed

		/// <summary>
		/// The distance covered outside NonMovingTimes, or the entered distance.
		/// </summary>
		public double DistanceMeters
		{
			get
			{
				Prepare();
				if (activity.UseEnteredData || actualDistance.Count == 0)
					return activity.TotalDistanceMetersEntered;
				return LastValue(movingDistance);
			}
		}

		/// <summary>
		/// Distance of the tracks outside timer pauses.
		/// </summary>
		public double DistanceMetersNonPaused
		{
			get { Prepare(); return LastValue(nonPausedDistance); }
		}

		/// <summary>
		/// Distance of the tracks outside timer pauses and stopped times.
		/// </summary>
		public double DistanceMetersMoving
		{
			get { Prepare(); return LastValue(movingOnlyDistance); }
		}

		/// <summary>
		/// DistanceMeters over Time; 0 without time.
		/// </summary>
		public double AverageSpeedMetersPerSecond
		{
			get
			{
				double seconds = Time.TotalSeconds;
				return seconds > 0 ? DistanceMeters / seconds : 0;
			}
		}

		/// <summary>
		/// The highest smoothed speed outside NonMovingTimes; 0 without distance data.
		/// </summary>
		public double FastestSpeedMetersPerSecond
		{
			get
			{
				Prepare();
				float mean, max;
				TrackMath.MeanMax(speed, null, nonMoving, float.NegativeInfinity, out mean, out max);
				return float.IsNaN(max) ? 0 : max;
			}
		}

		/// <summary>
		/// Speed in meters per second, smoothed over SpeedSmoothingSeconds.
		/// </summary>
		public INumericTimeDataSeries SmoothedSpeedTrack
		{
			get
			{
				Prepare();
				if (speedTrack == null)
					speedTrack = TrackMath.ToSeries(speed);
				return speedTrack;
			}
		}

		#endregion

		#region Heart rate, cadence, power

		public float AverageHeartRate
		{
			get { Prepare(); return Summary(heartRate, 0, activity.AverageHeartRatePerMinuteEntered, true); }
		}

		public float MaximumHeartRate
		{
			get { Prepare(); return Summary(heartRate, 0, activity.MaximumHeartRatePerMinuteEntered, false); }
		}

		/// <summary>
		/// Mean cadence of the samples at or above the cadence cutoff.
		/// </summary>
		public float AverageCadence
		{
			get { Prepare(); return Summary(cadence, cadenceCutoff, activity.AverageCadencePerMinuteEntered, true); }
		}

		public float MaximumCadence
		{
			get { Prepare(); return Summary(cadence, cadenceCutoff, activity.MaximumCadencePerMinuteEntered, false); }
		}

		/// <summary>
		/// Mean power of the samples at or above the power cutoff.
		/// </summary>
		public float AveragePower
		{
			get { Prepare(); return Summary(power, powerCutoff, activity.AveragePowerWattsEntered, true); }
		}

		public float MaximumPower
		{
			get { Prepare(); return Summary(power, powerCutoff, activity.MaximumPowerWattsEntered, false); }
		}

		public INumericTimeDataSeries SmoothedHeartRateTrack
		{
			get
			{
				Prepare();
				if (heartRateTrack == null)
					heartRateTrack = TrackMath.ToSeries(heartRate);
				return heartRateTrack;
			}
		}

		public INumericTimeDataSeries SmoothedCadenceTrack
		{
			get
			{
				Prepare();
				if (cadenceTrack == null)
					cadenceTrack = TrackMath.ToSeries(cadence);
				return cadenceTrack;
			}
		}

		public INumericTimeDataSeries SmoothedPowerTrack
		{
			get
			{
				Prepare();
				if (powerTrack == null)
					powerTrack = TrackMath.ToSeries(power);
				return powerTrack;
			}
		}

		#endregion

		#region Elevation

		/// <summary>
		/// Elevation from the elevation track or else the GPS route, smoothed over
		/// ElevationSmoothingSeconds.
		/// </summary>
		public INumericTimeDataSeries SmoothedElevationTrack
		{
			get
			{
				Prepare();
				if (elevationTrack == null)
					elevationTrack = TrackMath.ToSeries(elevation);
				return elevationTrack;
			}
		}

		/// <summary>
		/// Grade as a fraction (0.05 for 5%), each value measured over at least 10 m.
		/// </summary>
		public INumericTimeDataSeries SmoothedGradeTrack
		{
			get
			{
				Prepare();
				if (gradeTrack == null)
					gradeTrack = TrackMath.ToSeries(grade);
				return gradeTrack;
			}
		}

		/// <summary>
		/// Net elevation change over the moving distance, as a fraction; NaN without elevation or
		/// distance.
		/// </summary>
		public float AverageGrade
		{
			get
			{
				Prepare();
				if (elevation.Count < 2 || movingDistance.Count < 2)
					return float.NaN;
				double meters = LastValue(movingDistance) - movingDistance[0].Value;
				if (meters <= 0)
					return float.NaN;
				return (float)((elevation[elevation.Count - 1].Value - elevation[0].Value) / meters);
			}
		}

		/// <summary>
		/// The steepest grade outside NonMovingTimes, as a fraction; NaN without grades.
		/// </summary>
		public float MaximumGrade
		{
			get
			{
				Prepare();
				float mean, max;
				TrackMath.MeanMax(grade, null, nonMoving, float.NegativeInfinity, out mean, out max);
				return max;
			}
		}

		/// <summary>
		/// The elevation gained, or the entered ascent. With a climb zone category, gains made
		/// at a grade whose zone spans level ground (such as a flat zone from -2% to 2%) are left
		/// out.
		/// </summary>
		public double TotalAscendingMeters(IZoneCategory climbZone)
		{
			Prepare();
			if (activity.UseEnteredData || elevation.Count == 0)
				return activity.TotalAscendMetersEntered;
			return Climb(climbZone, true);
		}

		/// <summary>
		/// The elevation lost as a negative number, or the entered descent; the climb zone
		/// category leaves out losses as for TotalAscendingMeters.
		/// </summary>
		public double TotalDescendingMeters(IZoneCategory climbZone)
		{
			Prepare();
			if (activity.UseEnteredData || elevation.Count == 0)
				return activity.TotalDescendMetersEntered;
			return Climb(climbZone, false);
		}

		#endregion

		#region Laps

		/// <summary>
		/// One detail per recorded lap, in order. Each lap runs for its time from its start,
		/// stepping over timer pauses; its distance is the lap's own when it has one, else the
		/// moving distance covered.
		/// </summary>
		public IList<LapDetailInfo> RecordedLapDetailInfo
		{
			get
			{
				if (recordedLaps == null)
					recordedLaps = BuildRecordedLaps();
				return recordedLaps;
			}
		}

		/// <summary>
		/// Laps of the given moving distance each, the last one shorter; empty without distance
		/// data.
		/// </summary>
		public IList<LapDetailInfo> DistanceLapDetailInfo(double lapDistanceMeters)
		{
			Prepare();
			IList<LapDetailInfo> laps;
			lock (sync)
			{
				if (distanceLaps.TryGetValue(lapDistanceMeters, out laps))
					return laps;
				List<double> ends = new List<double>();
				double total = LastValue(movingDistance);
				if (lapDistanceMeters > 0)
				{
					for (double end = lapDistanceMeters; end < total; end += lapDistanceMeters)
						ends.Add(end);
				}
				laps = BuildDistanceLaps(ends);
				distanceLaps[lapDistanceMeters] = laps;
			}
			return laps;
		}

		/// <summary>
		/// Laps ending at the activity's distance markers, then one to the end.
		/// </summary>
		public IList<LapDetailInfo> CustomDistanceLapDetailInfo
		{
			get
			{
				if (customDistanceLaps == null)
				{
					Prepare();
					List<double> ends = new List<double>();
					double total = LastValue(movingDistance);
					if (activity.DistanceMarkersMeters != null)
					{
						foreach (float marker in activity.DistanceMarkersMeters)
						{
							if (marker > 0 && marker < total && !ends.Contains(marker))
								ends.Add(marker);
						}
					}
					ends.Sort();
					customDistanceLaps = BuildDistanceLaps(ends);
				}
				return customDistanceLaps;
			}
		}

		/// <summary>
		/// The recorded rest laps added up: their times and distances summed, their averages
		/// weighted by time.
		/// </summary>
		public LapDetailInfo RestLapsTotalDetail
		{
			get
			{
				if (restTotal == null)
					restTotal = Total(RecordedLapDetailInfo, true);
				return restTotal;
			}
		}

		/// <summary>
		/// The recorded active (not rest) laps added up like RestLapsTotalDetail.
		/// </summary>
		public LapDetailInfo ActiveLapsTotalDetail
		{
			get
			{
				if (activeTotal == null)
					activeTotal = Total(RecordedLapDetailInfo, false);
				return activeTotal;
			}
		}

		/// <summary>
		/// The whole activity as one lap.
		/// </summary>
		public LapDetailInfo AllActivityLapDetail
		{
			get
			{
				if (allActivity == null)
				{
					Prepare();
					allActivity = BuildLap(1, null, trackStart, EndTime == DateTime.MinValue ? trackEnd : EndTime,
						Time, (float)DistanceMeters, false, "", null, null);
				}
				return allActivity;
			}
		}

		#endregion

		#region Zones

		/// <summary>
		/// Time in the category's heart rate zones (beats per minute).
		/// </summary>
		public ZoneCategoryInfo HeartRateZoneInfo(IZoneCategory category)
		{
			Prepare();
			return Zones(heartRateZones, category, heartRate);
		}

		/// <summary>
		/// Time in the category's speed zones (meters per second).
		/// </summary>
		public ZoneCategoryInfo SpeedZoneInfo(IZoneCategory category)
		{
			Prepare();
			return Zones(speedZones, category, speed);
		}

		/// <summary>
		/// Time in the category's climb zones (grade in percent).
		/// </summary>
		public ZoneCategoryInfo ClimbZoneInfo(IZoneCategory category)
		{
			Prepare();
			List<TrackSample> percent = new List<TrackSample>();
			foreach (TrackSample sample in grade)
				percent.Add(new TrackSample(sample.Time, sample.Value * 100));
			return Zones(climbZones, category, percent);
		}

		public ZoneCategoryInfo CadenceZoneInfo(IZoneCategory category)
		{
			Prepare();
			return Zones(cadenceZones, category, cadence);
		}

		public ZoneCategoryInfo PowerZoneInfo(IZoneCategory category)
		{
			Prepare();
			return Zones(powerZones, category, power);
		}

		#endregion

		#region For ZoneInfo

		internal double DistanceMetersIn(IList<TimeRange> ranges)
		{
			if (movingDistance.Count == 0)
				return double.NaN;
			double meters = 0;
			foreach (TimeRange range in ranges)
				meters += Change(movingDistance, range.Lower, range.Upper);
			return meters;
		}

		internal double ElevationChangeMetersIn(IList<TimeRange> ranges)
		{
			double meters = 0;
			foreach (TimeRange range in ranges)
				meters += Change(elevation, range.Lower, range.Upper);
			return meters;
		}

		internal void HeartRateIn(IList<TimeRange> ranges, out float mean, out float max)
		{
			TrackMath.MeanMax(heartRate, ranges, null, float.NegativeInfinity, out mean, out max);
		}

		internal void CadenceIn(IList<TimeRange> ranges, out float mean, out float max)
		{
			TrackMath.MeanMax(cadence, ranges, null, cadenceCutoff, out mean, out max);
		}

		internal void PowerIn(IList<TimeRange> ranges, out float mean, out float max)
		{
			TrackMath.MeanMax(power, ranges, null, powerCutoff, out mean, out max);
		}

		#endregion

		#region Private

		private void Prepare()
		{
			lock (sync)
			{
				if (!prepared)
				{
					Compute();
					prepared = true;
				}
			}
		}

		private void Compute()
		{
			pauses = TrackMath.Read(activity.TimerPauses);
			List<TrackSample> gpsDistance = new List<TrackSample>();
			List<TrackSample> gpsElevation = new List<TrackSample>();
			IGPSRoute route = activity.GPSRoute;
			if (route != null && route.Count > 0)
			{
				double meters = 0;
				IGPSPoint previous = null;
				for (int i = 0; i < route.Count; i++)
				{
					ITimeValueEntry<IGPSPoint> entry = route[i];
					DateTime time = route.StartTime.AddSeconds(entry.ElapsedSeconds);
					if (previous != null)
						meters += previous.DistanceMetersToPoint(entry.Value);
					previous = entry.Value;
					gpsDistance.Add(new TrackSample(time, (float)meters));
					if (!float.IsNaN(entry.Value.ElevationMeters))
						gpsElevation.Add(new TrackSample(time, entry.Value.ElevationMeters));
				}
			}
			List<TrackSample> distanceSamples = TrackMath.Read(activity.DistanceMetersTrack);
			List<TrackSample> elevationSamples = TrackMath.Read(activity.ElevationMetersTrack);
			List<TrackSample> heartRateSamples = TrackMath.Read(activity.HeartRatePerMinuteTrack);
			List<TrackSample> cadenceSamples = TrackMath.Read(activity.CadencePerMinuteTrack);
			List<TrackSample> powerSamples = TrackMath.Read(activity.PowerWattsTrack);

			hasAnyTrack = false;
			trackStart = DateTime.MaxValue;
			trackEnd = DateTime.MinValue;
			foreach (List<TrackSample> samples in new List<TrackSample>[] { gpsDistance, distanceSamples, elevationSamples, heartRateSamples, cadenceSamples, powerSamples })
			{
				if (samples.Count == 0)
					continue;
				hasAnyTrack = true;
				if (samples[0].Time < trackStart)
					trackStart = samples[0].Time;
				if (samples[samples.Count - 1].Time > trackEnd)
					trackEnd = samples[samples.Count - 1].Time;
			}
			if (!hasAnyTrack)
			{
				trackStart = activity.StartTime;
				trackEnd = activity.StartTime + activity.TotalTimeEntered;
			}

			actualDistance = distanceSamples.Count > 0 ? distanceSamples : (gpsDistance.Count > 1 ? gpsDistance : new List<TrackSample>());

			// Stopped: a step between two distance samples outside the pauses that is slower than
			// the category's stopped speed.
			float stoppedSpeed = activity.Category != null ? activity.Category.StoppedMetersPerSecond : 0;
			List<TimeRange> stoppedSteps = new List<TimeRange>();
			for (int i = 1; i < actualDistance.Count; i++)
			{
				TrackSample a = actualDistance[i - 1], b = actualDistance[i];
				double seconds = (b.Time - a.Time).TotalSeconds;
				if (seconds > 0 && (b.Value - a.Value) / seconds < stoppedSpeed)
					stoppedSteps.Add(new TimeRange(a.Time, b.Time));
			}
			stopped = new List<TimeRange>();
			foreach (TimeRange step in TrackMath.Merge(stoppedSteps))
				stopped.AddRange(TrackMath.Subtract(step.Lower, step.Upper, pauses));

			List<TimeRange> excluded = new List<TimeRange>();
			if (!includePaused)
				excluded.AddRange(pauses);
			if (!includeStopped)
				excluded.AddRange(stopped);
			nonMoving = TrackMath.Merge(excluded);

			List<TimeRange> pausedOrStopped = new List<TimeRange>(pauses);
			pausedOrStopped.AddRange(stopped);
			nonPausedDistance = TrackMath.Excluding(actualDistance, pauses);
			movingOnlyDistance = TrackMath.Excluding(actualDistance, TrackMath.Merge(pausedOrStopped));
			movingDistance = TrackMath.Excluding(actualDistance, nonMoving);

			elevation = TrackMath.Smooth(elevationSamples.Count > 0 ? elevationSamples : gpsElevation, elevationSmoothing);
			heartRate = TrackMath.Smooth(heartRateSamples, heartRateSmoothing);
			cadence = TrackMath.Smooth(cadenceSamples, cadenceSmoothing);
			power = TrackMath.Smooth(powerSamples, powerSmoothing);

			List<TrackSample> rawSpeed = new List<TrackSample>();
			for (int i = 1; i < actualDistance.Count; i++)
			{
				TrackSample a = actualDistance[i - 1], b = actualDistance[i];
				double seconds = (b.Time - a.Time).TotalSeconds;
				if (seconds > 0 && !TrackMath.Contains(pauses, a.Time))
					rawSpeed.Add(new TrackSample(b.Time, (float)((b.Value - a.Value) / seconds)));
			}
			speed = TrackMath.Smooth(rawSpeed, speedSmoothing);

			grade = new List<TrackSample>();
			if (actualDistance.Count > 0 && elevation.Count > 1)
			{
				TrackSample from = elevation[0];
				float fromMeters = TrackMath.ValueAt(actualDistance, from.Time);
				for (int i = 1; i < elevation.Count; i++)
				{
					float meters = TrackMath.ValueAt(actualDistance, elevation[i].Time);
					if (float.IsNaN(fromMeters))
					{
						from = elevation[i];
						fromMeters = meters;
						continue;
					}
					if (meters - fromMeters >= GradeStepMeters)
					{
						grade.Add(new TrackSample(elevation[i].Time, (elevation[i].Value - from.Value) / (meters - fromMeters)));
						from = elevation[i];
						fromMeters = meters;
					}
				}
			}
		}

		private float Summary(List<TrackSample> samples, float cutoff, float entered, bool average)
		{
			if (activity.UseEnteredData || samples.Count == 0)
				return entered;
			float mean, max;
			TrackMath.MeanMax(samples, null, nonMoving, cutoff, out mean, out max);
			return average ? mean : max;
		}

		private double Climb(IZoneCategory climbZone, bool ascending)
		{
			double meters = 0;
			for (int i = 1; i < elevation.Count; i++)
			{
				if (TrackMath.Contains(pauses, elevation[i - 1].Time))
					continue;
				double change = elevation[i].Value - elevation[i - 1].Value;
				if (ascending ? change <= 0 : change >= 0)
					continue;
				if (climbZone != null && IsLevelGrade(climbZone, TrackMath.ValueAt(grade, elevation[i].Time) * 100))
					continue;
				meters += change;
			}
			return meters;
		}

		/// <summary>
		/// Whether the grade (in percent) falls in a zone that holds both rising and falling
		/// grades, as a flat zone does.
		/// </summary>
		private static bool IsLevelGrade(IZoneCategory climbZone, float percent)
		{
			if (float.IsNaN(percent) || climbZone.Zones == null)
				return false;
			foreach (INamedLowHighZone zone in climbZone.Zones)
			{
				if (percent >= zone.Low && percent < zone.High)
					return zone.Low < 0 && zone.High > 0;
			}
			return false;
		}

		private ZoneCategoryInfo Zones(Dictionary<IZoneCategory, ZoneCategoryInfo> cache, IZoneCategory category, List<TrackSample> values)
		{
			if (category == null)
				return null;
			lock (sync)
			{
				return BuildZones(cache, category, values);
			}
		}

		/// <summary>
		/// One ZoneInfo per zone, then the total row over the moving time from the first to the
		/// last value.
		/// </summary>
		private ZoneCategoryInfo BuildZones(Dictionary<IZoneCategory, ZoneCategoryInfo> cache, IZoneCategory category, List<TrackSample> values)
		{
			ZoneCategoryInfo info;
			if (cache.TryGetValue(category, out info))
				return info;

			List<ZoneInfo> zones = new List<ZoneInfo>();
			if (category.Zones != null)
			{
				foreach (INamedLowHighZone zone in category.Zones)
					zones.Add(new ZoneInfo(zone, zone.Name, TrackMath.RangesWithin(values, zone.Low, zone.High, nonMoving), this));
			}
			List<TimeRange> all = values.Count > 1
				? TrackMath.Subtract(values[0].Time, values[values.Count - 1].Time, nonMoving)
				: new List<TimeRange>();
			ZoneInfo total = new ZoneInfo(new TotalZone(), "Total", all, this);
			foreach (ZoneInfo zone in zones)
				zone.totalInfo = total;
			zones.Add(total);

			info = new ZoneCategoryInfo(category, zones);
			cache[category] = info;
			return info;
		}

		private IList<LapDetailInfo> BuildRecordedLaps()
		{
			Prepare();
			List<LapDetailInfo> laps = new List<LapDetailInfo>();
			if (activity.Laps == null)
				return laps;
			LapDetailInfo prior = null;
			for (int i = 0; i < activity.Laps.Count; i++)
			{
				ILapInfo lap = activity.Laps[i];
				DateTime end = TrackMath.AddSkipping(lap.StartTime, lap.TotalTime, pauses);
				float meters = lap.TotalDistanceMeters;
				if (float.IsNaN(meters))
					meters = movingDistance.Count > 0 ? (float)Change(movingDistance, lap.StartTime, end) : 0;
				List<IPoolLengthInfo> lengths = new List<IPoolLengthInfo>();
				if (lap.PoolLengths != null)
				{
					foreach (IPoolLengthInfo length in lap.PoolLengths)
						lengths.Add(length);
				}
				prior = BuildLap(i + 1, prior, lap.StartTime, end, lap.TotalTime, meters, lap.Rest, lap.Notes, lengths, lap);
				laps.Add(prior);
			}
			return laps;
		}

		private IList<LapDetailInfo> BuildDistanceLaps(List<double> ends)
		{
			List<LapDetailInfo> laps = new List<LapDetailInfo>();
			if (movingDistance.Count < 2 || activity.UseEnteredData)
				return laps;
			ends = new List<double>(ends);
			ends.Add(LastValue(movingDistance));
			LapDetailInfo prior = null;
			DateTime start = movingDistance[0].Time;
			double startMeters = movingDistance[0].Value;
			foreach (double endMeters in ends)
			{
				DateTime end = endMeters >= LastValue(movingDistance)
					? movingDistance[movingDistance.Count - 1].Time
					: TrackMath.TimeAtValue(movingDistance, endMeters);
				TimeSpan elapsed = (end - start) - TrackMath.Overlap(nonMoving, start, end);
				prior = BuildLap(laps.Count + 1, prior, start, end, elapsed, (float)(endMeters - startMeters), false, "", null, null);
				laps.Add(prior);
				start = end;
				startMeters = endMeters;
			}
			return laps;
		}

		/// <summary>
		/// A lap from start to end; its track figures come from the samples between them outside
		/// NonMovingTimes, or, with entered data or no samples, from the recorded lap.
		/// </summary>
		private LapDetailInfo BuildLap(int number, LapDetailInfo prior, DateTime start, DateTime end, TimeSpan elapsed,
			float meters, bool rest, string notes, IList<IPoolLengthInfo> lengths, ILapInfo lap)
		{
			LapDetailInfo detail = new LapDetailInfo();
			detail.lapNumber = number;
			detail.priorLap = prior;
			detail.startTime = start;
			detail.endTime = end;
			detail.lapElapsed = elapsed;
			detail.startElapsed = prior != null ? prior.EndElapsed : TimeSpan.Zero;
			detail.lapDistanceMeters = meters;
			detail.startDistanceMeters = prior != null ? prior.EndDistanceMeters : 0;
			detail.rest = rest;
			detail.notes = notes ?? "";
			if (lengths != null)
				detail.poolLengths = lengths;

			List<TimeRange> span = new List<TimeRange>();
			span.Add(new TimeRange(start, end));
			bool entered = activity.UseEnteredData;
			float mean, max;
			TrackMath.MeanMax(entered ? new List<TrackSample>() : heartRate, span, nonMoving, float.NegativeInfinity, out mean, out max);
			detail.averageHeartRatePerMinute = Entered(mean, lap != null ? lap.AverageHeartRatePerMinute : float.NaN);
			detail.maximumHeartRatePerMinute = Entered(max, lap != null ? lap.MaximumHeartRatePerMinute : float.NaN);
			TrackMath.MeanMax(entered ? new List<TrackSample>() : cadence, span, nonMoving, cadenceCutoff, out mean, out max);
			detail.averageCadencePerMinute = Entered(mean, lap != null ? lap.AverageCadencePerMinute : float.NaN);
			detail.maximumCadencePerMinute = Entered(max, lap != null ? lap.MaximumCadencePerMinute : float.NaN);
			TrackMath.MeanMax(entered ? new List<TrackSample>() : power, span, nonMoving, powerCutoff, out mean, out max);
			detail.averagePowerWatts = Entered(mean, lap != null ? lap.AveragePowerWatts : float.NaN);
			detail.maximumPowerWatts = Entered(max, lap != null ? lap.MaximumPowerWatts : float.NaN);
			if (!entered)
			{
				detail.startingHeartRatePerMinute = TrackMath.ValueAt(heartRate, start);
				detail.endingHeartRatePerMinute = TrackMath.ValueAt(heartRate, end);
			}
			float change = entered || elevation.Count == 0 ? float.NaN : (float)Change(elevation, start, end);
			detail.elevationChangeMeters = Entered(change, lap != null ? lap.ElevationChangeMeters : float.NaN);
			return detail;
		}

		private static float Entered(float computed, float entered)
		{
			return float.IsNaN(computed) ? entered : computed;
		}

		private static LapDetailInfo Total(IList<LapDetailInfo> laps, bool rest)
		{
			LapDetailInfo total = new LapDetailInfo();
			total.rest = rest;
			double heartRateSum = 0, heartRateSeconds = 0, cadenceSum = 0, cadenceSeconds = 0, powerSum = 0, powerSeconds = 0;
			foreach (LapDetailInfo lap in laps)
			{
				if (lap.Rest != rest)
					continue;
				if (total.startTime == DateTime.MinValue)
					total.startTime = lap.StartTime;
				total.endTime = lap.EndTime;
				total.lapElapsed += lap.LapElapsed;
				total.lapDistanceMeters += lap.LapDistanceMeters;
				if (!float.IsNaN(lap.ElevationChangeMeters))
					total.elevationChangeMeters = (float.IsNaN(total.elevationChangeMeters) ? 0 : total.elevationChangeMeters) + lap.ElevationChangeMeters;
				double seconds = lap.LapElapsed.TotalSeconds;
				Weigh(lap.AverageHeartRatePerMinute, seconds, ref heartRateSum, ref heartRateSeconds);
				Weigh(lap.AverageCadencePerMinute, seconds, ref cadenceSum, ref cadenceSeconds);
				Weigh(lap.AveragePowerWatts, seconds, ref powerSum, ref powerSeconds);
				total.maximumHeartRatePerMinute = Larger(total.maximumHeartRatePerMinute, lap.MaximumHeartRatePerMinute);
				total.maximumCadencePerMinute = Larger(total.maximumCadencePerMinute, lap.MaximumCadencePerMinute);
				total.maximumPowerWatts = Larger(total.maximumPowerWatts, lap.MaximumPowerWatts);
			}
			total.averageHeartRatePerMinute = heartRateSeconds > 0 ? (float)(heartRateSum / heartRateSeconds) : float.NaN;
			total.averageCadencePerMinute = cadenceSeconds > 0 ? (float)(cadenceSum / cadenceSeconds) : float.NaN;
			total.averagePowerWatts = powerSeconds > 0 ? (float)(powerSum / powerSeconds) : float.NaN;
			return total;
		}

		private static void Weigh(float value, double seconds, ref double sum, ref double weight)
		{
			if (float.IsNaN(value) || seconds <= 0)
				return;
			sum += value * seconds;
			weight += seconds;
		}

		private static float Larger(float a, float b)
		{
			if (float.IsNaN(a))
				return b;
			if (float.IsNaN(b))
				return a;
			return Math.Max(a, b);
		}

		/// <summary>
		/// How much a track's value changes from start to end, the times held within the track.
		/// </summary>
		private static double Change(List<TrackSample> samples, DateTime start, DateTime end)
		{
			if (samples.Count == 0 || end <= start)
				return 0;
			DateTime first = samples[0].Time, last = samples[samples.Count - 1].Time;
			if (start < first)
				start = first;
			if (end > last)
				end = last;
			if (end <= start)
				return 0;
			return TrackMath.ValueAt(samples, end) - TrackMath.ValueAt(samples, start);
		}

		private static double LastValue(List<TrackSample> samples)
		{
			return samples.Count > 0 ? samples[samples.Count - 1].Value : 0;
		}

		#endregion

		/// <summary>
		/// The zone of the total row, spanning all values: zones are looked up by it like any other.
		/// </summary>
		private class TotalZone : INamedLowHighZone
		{
			public string Name { get; set; } = "Total";
			public float Low { get; set; } = float.NegativeInfinity;
			public float High { get; set; } = float.PositiveInfinity;
			public System.Drawing.Color Color { get; set; }
		}
	}
}
