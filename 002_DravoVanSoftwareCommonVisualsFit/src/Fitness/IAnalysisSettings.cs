using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// How activity data is analysed: which times count, how heart rate percentages are taken,
	/// cutoffs below which cadence and power count as none, and smoothing windows in seconds.
	/// </summary>
	public interface IAnalysisSettings
	{
		bool IncludeStopped { get; set; }
		bool IncludePaused { get; set; }
		HeartRate.PercentTypes HeartRatePercentType { get; set; }
		int CadenceCutoff { get; set; }
		int PowerCutoff { get; set; }
		int SpeedSmoothingSeconds { get; set; }
		int ElevationSmoothingSeconds { get; set; }
		int HeartRateSmoothingSeconds { get; set; }
		int CadenceSmoothingSeconds { get; set; }
		int PowerSmoothingSeconds { get; set; }
	}
}
