namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// How activity data is analysed: which times count and how much the tracks are smoothed.
	/// </summary>
	public interface IAnalysisSettings
	{
		/// <summary>
		/// True when times the athlete stood still count toward time and averages.
		/// </summary>
		bool IncludeStopped { get; set; }

		/// <summary>
		/// True when times the device timer was paused count.
		/// </summary>
		bool IncludePaused { get; set; }

		HeartRate.PercentTypes HeartRatePercentType { get; set; }

		/// <summary>
		/// Cadence values below this are left out of averages.
		/// </summary>
		int CadenceCutoff { get; set; }

		/// <summary>
		/// Power values below this are left out of averages.
		/// </summary>
		int PowerCutoff { get; set; }

		int SpeedSmoothingSeconds { get; set; }
		int ElevationSmoothingSeconds { get; set; }
		int HeartRateSmoothingSeconds { get; set; }
		int CadenceSmoothingSeconds { get; set; }
		int PowerSmoothingSeconds { get; set; }
	}
}
