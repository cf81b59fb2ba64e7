using System;
using System.ComponentModel;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// A lap as recorded by a device or entered by hand. Values not recorded are NaN.
	/// </summary>
	public interface ILapInfo : INotifyPropertyChanged
	{
		/// <summary>
		/// Start of the lap, in UTC.
		/// </summary>
		DateTime StartTime { get; set; }

		TimeSpan TotalTime { get; set; }
		float TotalDistanceMeters { get; set; }
		float ElevationChangeMeters { get; set; }
		float TotalCalories { get; set; }
		float AverageHeartRatePerMinute { get; set; }
		float MaximumHeartRatePerMinute { get; }
		float AverageCadencePerMinute { get; set; }
		float MaximumCadencePerMinute { get; }
		float AveragePowerWatts { get; set; }
		float MaximumPowerWatts { get; }

		/// <summary>
		/// True for a rest lap of an interval workout.
		/// </summary>
		bool Rest { get; set; }

		string Notes { get; set; }
		ILapPoolLengths PoolLengths { get; }
	}
}
