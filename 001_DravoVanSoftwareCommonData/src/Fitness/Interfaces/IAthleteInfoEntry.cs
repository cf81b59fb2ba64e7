using System;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// What the athlete recorded for one day. Unset numbers read as NaN (0 for Mood and
	/// SleepQuality), unset texts as empty strings.
	/// </summary>
	public interface IAthleteInfoEntry : IExtensionData, ICustomDataValueCollection
	{
		DateTime Date { get; }

		/// <summary>
		/// Removes everything recorded for the day.
		/// </summary>
		void Clear();

		float WeightKilograms { get; set; }
		float BodyFatPercentage { get; set; }
		float BMI { get; set; }
		float Skinfold { get; set; }
		float RestingHeartRatePerMinute { get; set; }
		float MaximumHeartRatePerMinute { get; set; }
		float SystolicBloodPressure { get; set; }
		float DiastolicBloodPressure { get; set; }
		float CaloriesConsumed { get; set; }
		int Mood { get; set; }
		float SleepHours { get; set; }
		int SleepQuality { get; set; }
		bool Injured { get; set; }
		string InjuredText { get; set; }
		bool Sick { get; set; }
		string SickText { get; set; }
		bool MissedWorkout { get; set; }
		string MissedWorkoutText { get; set; }
		string DiaryText { get; set; }
		IWebImage Photo { get; set; }
	}
}
