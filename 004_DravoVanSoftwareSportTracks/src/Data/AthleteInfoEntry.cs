/*
 * Presents one day of an athlete's records as an object. The entry stores only the athlete and the
 * date. Every property, extension and custom data call forwards to the Athlete with that date as
 * the key, so entries built for the same athlete and date read and write the same stored values.
 * Most getters go through GetValueWithTrialCheck and most setters through a Set…WithTrialCheck
 * method typed to the value. Each getter supplies a type-specific fallback: float.NaN for
 * measurements, 0 for Mood and SleepQuality, false for flags, an empty string for text, and null
 * for Photo.
 */
using System;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.Data
{
	class AthleteInfoEntry : IAthleteInfoEntry
	{
		Athlete athlete;
		DateTime date;

		public AthleteInfoEntry(Athlete athlete, DateTime date)
		{
			this.athlete = athlete;
			this.date = date;
		}

		public DateTime Date { get { return date; } }
		/// <summary>
		/// Clearing acts on the athlete's stored entry for this date; the entry object itself has
		/// nothing to reset.
		/// </summary>
		public void Clear() { athlete.ClearEntry(date); }
		public float WeightKilograms { get { return athlete.GetValueWithTrialCheck<float>(athlete.weight, date, float.NaN); } set { athlete.SetFloatValueWithTrialCheck(athlete.weight, date, value); } }
		public float BodyFatPercentage { get { return athlete.GetValueWithTrialCheck<float>(athlete.bodyFatPct, date, float.NaN); } set { athlete.SetFloatValueWithTrialCheck(athlete.bodyFatPct, date, value); } }
		public float BMI { get { return athlete.GetValueWithTrialCheck<float>(athlete.bmi, date, float.NaN); } set { athlete.SetFloatValueWithTrialCheck(athlete.bmi, date, value); } }
		public float Skinfold { get { return athlete.GetValueWithTrialCheck<float>(athlete.skinfold, date, float.NaN); } set { athlete.SetFloatValueWithTrialCheck(athlete.skinfold, date, value); } }
		/// <summary>
		/// Resting heart rate is read from and written to the athlete's minHR store.
		/// </summary>
		public float RestingHeartRatePerMinute { get { return athlete.GetValueWithTrialCheck<float>(athlete.minHR, date, float.NaN); } set { athlete.SetFloatValueWithTrialCheck(athlete.minHR, date, value); } }
		public float MaximumHeartRatePerMinute { get { return athlete.GetValueWithTrialCheck<float>(athlete.maxHR, date, float.NaN); } set { athlete.SetFloatValueWithTrialCheck(athlete.maxHR, date, value); } }
		public float SystolicBloodPressure { get { return athlete.GetValueWithTrialCheck<float>(athlete.systolicBP, date, float.NaN); } set { athlete.SetFloatValueWithTrialCheck(athlete.systolicBP, date, value); } }
		public float DiastolicBloodPressure { get { return athlete.GetValueWithTrialCheck<float>(athlete.diastolicBP, date, float.NaN); } set { athlete.SetFloatValueWithTrialCheck(athlete.diastolicBP, date, value); } }
		public float CaloriesConsumed { get { return athlete.GetValueWithTrialCheck<float>(athlete.calories, date, float.NaN); } set { athlete.SetFloatValueWithTrialCheck(athlete.calories, date, value); } }
		/// <summary>
		/// Integer fields fall back to 0, so an unset value is indistinguishable from a stored 0.
		/// </summary>
		public int Mood { get { return athlete.GetValueWithTrialCheck<int>(athlete.mood, date, 0); } set { athlete.SetIntValueWithTrialCheck(athlete.mood, date, value); } }
		public float SleepHours { get { return athlete.GetValueWithTrialCheck<float>(athlete.sleepHours, date, float.NaN); } set { athlete.SetFloatValueWithTrialCheck(athlete.sleepHours, date, value); } }
		public int SleepQuality { get { return athlete.GetValueWithTrialCheck<int>(athlete.sleepQuality, date, 0); } set { athlete.SetIntValueWithTrialCheck(athlete.sleepQuality, date, value); } }
		/// <summary>
		/// Flags fall back to false when no value is found for the date.
		/// </summary>
		public bool Injured { get { return athlete.GetValueWithTrialCheck<bool>(athlete.injured, date, false); } set { athlete.SetBoolValueWithTrialCheck(athlete.injured, date, value); } }
		public string InjuredText { get { return athlete.GetValueWithTrialCheck<string>(athlete.injuredText, date, ""); } set { athlete.SetStringValueWithTrialCheck(athlete.injuredText, date, value); } }
		public bool Sick { get { return athlete.GetValueWithTrialCheck<bool>(athlete.sick, date, false); } set { athlete.SetBoolValueWithTrialCheck(athlete.sick, date, value); } }
		public string SickText { get { return athlete.GetValueWithTrialCheck<string>(athlete.sickText, date, ""); } set { athlete.SetStringValueWithTrialCheck(athlete.sickText, date, value); } }
		public bool MissedWorkout { get { return athlete.GetValueWithTrialCheck<bool>(athlete.missed, date, false); } set { athlete.SetBoolValueWithTrialCheck(athlete.missed, date, value); } }
		public string MissedWorkoutText { get { return athlete.GetValueWithTrialCheck<string>(athlete.missedText, date, ""); } set { athlete.SetStringValueWithTrialCheck(athlete.missedText, date, value); } }
		public string DiaryText { get { return athlete.GetValueWithTrialCheck<string>(athlete.diaryText, date, ""); } set { athlete.SetStringValueWithTrialCheck(athlete.diaryText, date, value); } }
		/// <summary>
		/// The getter asks for a CachedImage, while the setter goes through SetWebImageValue
		/// instead of a trial-checked setter.
		/// </summary>
		public IWebImage Photo { get { return athlete.GetValueWithTrialCheck<CachedImage>(athlete.photos, date, null); } set { athlete.SetWebImageValue(athlete.photos, date, value); } }

		public override string ToString()
		{
			// The date is formatted with the current culture's short date pattern.
			return date.ToShortDateString();
		}

		/// <summary>
		/// Extension data and text are keyed by both the date and the caller's Guid, so separate
		/// ids keep separate payloads on the same day.
		/// </summary>
		public byte[] GetExtensionData(Guid id) { return athlete.GetEntryExtensionData(date, id); }
		public string GetExtensionText(Guid id) { return athlete.GetEntryExtensionText(date, id); }
		public void SetExtensionData(Guid id, byte[] data) { athlete.SetEntryExtensionData(date, id, data); }
		public void SetExtensionText(Guid id, string text) { athlete.SetEntryExtensionText(date, id, text); }

		/// <summary>
		/// Custom fields use the trial-checked athlete methods, keyed by date and field definition.
		/// </summary>
		public object GetCustomDataValue(ICustomDataFieldDefinition fieldDefinition)
		{
			return athlete.GetCustomDataValueWithTrialCheck(date, fieldDefinition);
		}
		public void SetCustomDataValue(ICustomDataFieldDefinition fieldDefinition, object value)
		{
			athlete.SetCustomDataValueWithTrialCheck(date, fieldDefinition, value);
		}
	}
}
