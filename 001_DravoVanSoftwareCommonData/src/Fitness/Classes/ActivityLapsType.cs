namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// Which laps an activity is split into: its recorded laps, regular laps of a fixed
	/// distance, or laps at the activity's custom distance markers.
	/// </summary>
	public struct ActivityLapsType
	{
		public enum LapKind
		{
			Recorded = 0,
			/// <summary>A lap every DistanceMeters.</summary>
			Distance = 1,
			/// <summary>Laps at the activity's distance markers.</summary>
			Custom = 2,

			RecordedLaps = Recorded,
			DistanceLaps = Distance,
			Odometer = Distance,
			CustomDistance = Custom,
			CustomDistanceLaps = Custom,
		}

		private LapKind kind;
		private double distanceMeters;

		public ActivityLapsType(LapKind kind, double distanceMeters)
		{
			this.kind = kind;
			this.distanceMeters = distanceMeters;
		}

		public LapKind Kind
		{
			get { return kind; }
		}

		/// <summary>
		/// Lap length for the Distance kind, 0 for the others.
		/// </summary>
		public double DistanceMeters
		{
			get { return distanceMeters; }
		}

		public static ActivityLapsType RecordedLapsType
		{
			get { return new ActivityLapsType(LapKind.Recorded, 0); }
		}

		public static ActivityLapsType CustomDistanceType
		{
			get { return new ActivityLapsType(LapKind.Custom, 0); }
		}

		public static ActivityLapsType RegularDistanceType(double distanceMeters)
		{
			return new ActivityLapsType(LapKind.Distance, distanceMeters);
		}
	}
}
