using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// What an activity did inside one zone of a zone category: when it was there, for how long
	/// and how far, and its heart rate, cadence and power meanwhile. The category's total row is
	/// a ZoneInfo too, with a zone spanning all values, whose TotalInfo is itself.
	/// </summary>
	public class ZoneInfo
	{
		private INamedLowHighZone zone;
		private string name;
		private IValueRangeSeries<DateTime> times;
		private TimeSpan totalTime;
		private double totalDistanceMeters;
		private double elevationChangeMeters;
		private double averageHeartRate, maximumHeartRate;
		private double averageCadence, maximumCadence;
		private double averagePower, maximumPower;
		internal ZoneInfo totalInfo;

		internal ZoneInfo(INamedLowHighZone zone, string name, IList<TimeRange> ranges, ActivityInfo info)
		{
			this.zone = zone;
			this.name = name;
			this.times = TrackMath.ToRangeSeries(ranges);
			this.totalTime = TrackMath.TotalLength(ranges);
			this.totalDistanceMeters = info.DistanceMetersIn(ranges);
			this.elevationChangeMeters = info.ElevationChangeMetersIn(ranges);
			float mean, max;
			info.HeartRateIn(ranges, out mean, out max);
			averageHeartRate = mean;
			maximumHeartRate = max;
			info.CadenceIn(ranges, out mean, out max);
			averageCadence = mean;
			maximumCadence = max;
			info.PowerIn(ranges, out mean, out max);
			averagePower = mean;
			maximumPower = max;
			totalInfo = this;
		}

		/// <summary>
		/// The zone; for the total row one spanning all values.
		/// </summary>
		public INamedLowHighZone Zone
		{
			get { return zone; }
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// The time spans spent in the zone, stopped and paused times left out.
		/// </summary>
		public IValueRangeSeries<DateTime> Times
		{
			get { return times; }
		}

		public TimeSpan TotalTime
		{
			get { return totalTime; }
		}

		/// <summary>
		/// Distance covered in the zone; NaN when the activity has no distance data.
		/// </summary>
		public double TotalDistanceMeters
		{
			get { return totalDistanceMeters; }
		}

		/// <summary>
		/// Net elevation change over the zone's spans; 0 without elevation data.
		/// </summary>
		public double ElevationChangeMeters
		{
			get { return elevationChangeMeters; }
		}

		/// <summary>
		/// Share of the total row's time, as a fraction (0.25 for a quarter).
		/// </summary>
		public double Percent
		{
			get
			{
				double total = totalInfo.totalTime.TotalSeconds;
				return total > 0 ? totalTime.TotalSeconds / total : 0;
			}
		}

		/// <summary>
		/// The category's total row.
		/// </summary>
		public ZoneInfo TotalInfo
		{
			get { return totalInfo; }
		}

		public double AverageHeartRate
		{
			get { return averageHeartRate; }
		}

		public double MaximumHeartRate
		{
			get { return maximumHeartRate; }
		}

		public double AverageCadence
		{
			get { return averageCadence; }
		}

		public double MaximumCadence
		{
			get { return maximumCadence; }
		}

		public double AveragePower
		{
			get { return averagePower; }
		}

		public double MaximumPower
		{
			get { return maximumPower; }
		}
	}
}
