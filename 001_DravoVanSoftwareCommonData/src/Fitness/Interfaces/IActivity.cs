using System;
using System.Collections.Generic;
using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// One workout in the logbook: what was entered by hand and the data tracks a device recorded.
	/// Times are in UTC.
	/// </summary>
	public interface IActivity : IGPSRouteItem, INotifyPropertyChanged, IExtensionData, ICustomDataValueCollection
	{
		DateTime StartTime { get; set; }

		/// <summary>
		/// Offset of the local time where the activity took place.
		/// </summary>
		TimeSpan TimeZoneUtcOffset { get; set; }

		/// <summary>
		/// False when only the day of the activity is known.
		/// </summary>
		bool HasStartTime { get; set; }

		string Name { get; set; }
		string Location { get; set; }
		string Notes { get; set; }
		IActivityCategory Category { get; set; }

		/// <summary>
		/// Felt effort from 1 to 10; 0 when not set.
		/// </summary>
		int Intensity { get; set; }

		IWeatherInfo Weather { get; }
		IList<IEquipmentItem> EquipmentUsed { get; }
		IActivityLaps Laps { get; }

		/// <summary>
		/// Distances at which the athlete marked a split.
		/// </summary>
		IList<float> DistanceMarkersMeters { get; }

		/// <summary>
		/// Times when the device timer was stopped.
		/// </summary>
		IValueRangeSeries<DateTime> TimerPauses { get; }

		/// <summary>
		/// True when the summary shows the entered values instead of the ones worked out from the
		/// tracks.
		/// </summary>
		bool UseEnteredData { get; set; }

		float TotalDistanceMetersEntered { get; set; }
		TimeSpan TotalTimeEntered { get; set; }
		float TotalCalories { get; set; }
		float TotalAscendMetersEntered { get; set; }
		float TotalDescendMetersEntered { get; set; }
		float AverageHeartRatePerMinuteEntered { get; set; }
		float MaximumHeartRatePerMinuteEntered { get; set; }
		float AverageCadencePerMinuteEntered { get; set; }
		float MaximumCadencePerMinuteEntered { get; set; }
		float AveragePowerWattsEntered { get; set; }
		float MaximumPowerWattsEntered { get; set; }

		// Recorded data; null when not recorded.
		IDistanceDataTrack DistanceMetersTrack { get; set; }
		INumericTimeDataSeries ElevationMetersTrack { get; set; }
		INumericTimeDataSeries HeartRatePerMinuteTrack { get; set; }
		INumericTimeDataSeries CadencePerMinuteTrack { get; set; }
		INumericTimeDataSeries PowerWattsTrack { get; set; }
		INumericTimeDataSeries TemperatureCelsiusTrack { get; set; }
		INumericTimeDataSeries VerticalOscillationMillimetersTrack { get; set; }
		INumericTimeDataSeries GroundContactTimeMillisecondsTrack { get; set; }
		INumericTimeDataSeries LeftPowerPercentTrack { get; set; }
		INumericTimeDataSeries TotalHemoglobinConcentrationTrack { get; set; }
		INumericTimeDataSeries SaturatedHemoglobinPercentTrack { get; set; }
	}
}
