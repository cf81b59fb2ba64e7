using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// One lap of an activity as worked out from its laps or distances and its data tracks:
	/// when and where it starts and ends, its moving time and distance, and its heart rate,
	/// cadence, power and elevation change. Laps of one list are chained through PriorLap.
	/// </summary>
	public class LapDetailInfo
	{
		private static readonly IList<IPoolLengthInfo> noPoolLengths = new List<IPoolLengthInfo>().AsReadOnly();

		internal DateTime startTime = DateTime.MinValue;
		internal DateTime endTime = DateTime.MinValue;
		internal TimeSpan startElapsed;
		internal TimeSpan lapElapsed;
		internal float startDistanceMeters;
		internal float lapDistanceMeters;
		internal float elevationChangeMeters = float.NaN;
		internal float averageHeartRatePerMinute = float.NaN;
		internal float maximumHeartRatePerMinute = float.NaN;
		internal float startingHeartRatePerMinute = float.NaN;
		internal float endingHeartRatePerMinute = float.NaN;
		internal float averageCadencePerMinute = float.NaN;
		internal float maximumCadencePerMinute = float.NaN;
		internal float averagePowerWatts = float.NaN;
		internal float maximumPowerWatts = float.NaN;
		internal bool rest;
		internal string notes = "";
		internal IList<IPoolLengthInfo> poolLengths = noPoolLengths;
		internal int lapNumber;
		internal LapDetailInfo priorLap;

		internal LapDetailInfo()
		{
		}

		/// <summary>
		/// DateTime.MinValue when the lap has no start, as for an empty totals row.
		/// </summary>
		public DateTime StartTime
		{
			get { return startTime; }
		}

		/// <summary>
		/// The start plus the lap's time, with the pauses inside it added.
		/// </summary>
		public DateTime EndTime
		{
			get { return endTime; }
		}

		/// <summary>
		/// Moving time of the laps before this one.
		/// </summary>
		public TimeSpan StartElapsed
		{
			get { return startElapsed; }
		}

		/// <summary>
		/// Moving time of this lap.
		/// </summary>
		public TimeSpan LapElapsed
		{
			get { return lapElapsed; }
		}

		/// <summary>
		/// Moving time up to the end of this lap.
		/// </summary>
		public TimeSpan EndElapsed
		{
			get { return startElapsed + lapElapsed; }
		}

		public float StartDistanceMeters
		{
			get { return startDistanceMeters; }
		}

		public float LapDistanceMeters
		{
			get { return lapDistanceMeters; }
		}

		public float EndDistanceMeters
		{
			get { return startDistanceMeters + lapDistanceMeters; }
		}

		/// <summary>
		/// Elevation at the end less elevation at the start; NaN when unknown.
		/// </summary>
		public float ElevationChangeMeters
		{
			get { return elevationChangeMeters; }
		}

		public float AverageHeartRatePerMinute
		{
			get { return averageHeartRatePerMinute; }
		}

		public float MaximumHeartRatePerMinute
		{
			get { return maximumHeartRatePerMinute; }
		}

		public float StartingHeartRatePerMinute
		{
			get { return startingHeartRatePerMinute; }
		}

		public float EndingHeartRatePerMinute
		{
			get { return endingHeartRatePerMinute; }
		}

		public float AverageCadencePerMinute
		{
			get { return averageCadencePerMinute; }
		}

		public float MaximumCadencePerMinute
		{
			get { return maximumCadencePerMinute; }
		}

		public float AveragePowerWatts
		{
			get { return averagePowerWatts; }
		}

		public float MaximumPowerWatts
		{
			get { return maximumPowerWatts; }
		}

		/// <summary>
		/// A rest interval rather than an active one.
		/// </summary>
		public bool Rest
		{
			get { return rest; }
		}

		public string Notes
		{
			get { return notes; }
		}

		/// <summary>
		/// The swim lengths of a recorded lap; empty for other laps.
		/// </summary>
		public IList<IPoolLengthInfo> PoolLengths
		{
			get { return poolLengths; }
		}

		/// <summary>
		/// 1 for the first lap; 0 for totals rows.
		/// </summary>
		public int LapNumber
		{
			get { return lapNumber; }
		}

		/// <summary>
		/// The lap before this one in the same list, or null for the first.
		/// </summary>
		public LapDetailInfo PriorLap
		{
			get { return priorLap; }
		}
	}
}
