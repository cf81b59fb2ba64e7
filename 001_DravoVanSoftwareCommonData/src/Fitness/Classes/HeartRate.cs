using System;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// Heart rate helpers: a rate as percent of the athlete's maximum or of the heart rate reserve.
	/// </summary>
	public static class HeartRate
	{
		/// <summary>
		/// How a heart rate is shown next to its beats per minute. Several names stand for the
		/// same value, as callers spell them differently.
		/// </summary>
		public enum PercentTypes
		{
			None = 0,
			PercentOfMax = 1,
			PercentOfReserve = 2,
			/// <summary>Whatever the current analysis settings choose.</summary>
			UseCurrent = 3,

			Max = PercentOfMax,
			MaxHR = PercentOfMax,
			OfMax = PercentOfMax,
			PercentMax = PercentOfMax,
			PercentOfMaxHeartRate = PercentOfMax,
			Reserve = PercentOfReserve,
			OfReserve = PercentOfReserve,
			PercentReserve = PercentOfReserve,
			PercentOfHeartRateReserve = PercentOfReserve,
		}

		/// <summary>
		/// The rate as a percent of the athlete's latest maximum (PercentOfMax) or of the reserve
		/// between resting and maximum, clamped at 0 (PercentOfReserve). NaN when the athlete,
		/// type or needed rates are missing; an infinite rate comes back unchanged.
		/// </summary>
		public static float ToPercent(float heartRate, IAthlete athlete, PercentTypes percentType)
		{
			if (float.IsInfinity(heartRate))
				return heartRate;
			percentType = Resolve(percentType);
			if (athlete == null || percentType == PercentTypes.None)
				return float.NaN;

			float restingHR, maxHR;
			AthleteRates(athlete, out restingHR, out maxHR);
			if (float.IsNaN(maxHR) || maxHR <= 0F)
				return float.NaN;
			if (percentType == PercentTypes.PercentOfMax)
				return 100F * heartRate / maxHR;
			if (float.IsNaN(restingHR) || restingHR <= 0F || maxHR <= restingHR)
				return float.NaN;
			return Math.Max(0F, 100F * (heartRate - restingHR) / (maxHR - restingHR));
		}

		/// <summary>
		/// The rate rounded to whole beats, with " bpm" when units are asked for, followed by
		/// " (NN%)" when a percent can be worked out. With blankZero, NaN and 0 give "";
		/// otherwise NaN shows as 0.
		/// </summary>
		public static string ToString(float heartRate, IAthlete athlete, PercentTypes percentType, bool units, bool blankZero)
		{
			if (blankZero && (float.IsNaN(heartRate) || heartRate == 0F))
				return "";
			if (float.IsNaN(heartRate))
				heartRate = 0;

			string text = Math.Round(heartRate).ToString("0");
			if (units)
				text += " bpm";
			float percent = ToPercent(heartRate, athlete, percentType);
			if (!float.IsNaN(percent) && !float.IsInfinity(percent))
				text += " (" + Math.Round(percent).ToString("0") + "%)";
			return text;
		}

		/// <summary>
		/// UseCurrent becomes the type of the analysis settings that the activity info cache
		/// uses, or percent of maximum when it has none.
		/// </summary>
		private static PercentTypes Resolve(PercentTypes percentType)
		{
			if (percentType != PercentTypes.UseCurrent)
				return percentType;
			IAnalysisSettings options = ActivityInfoCache.Instance.Options;
			if (options == null)
				return PercentTypes.PercentOfMax;
			return options.HeartRatePercentType == PercentTypes.UseCurrent ? PercentTypes.None : options.HeartRatePercentType;
		}

		private static void AthleteRates(IAthlete athlete, out float restingHR, out float maxHR)
		{
			restingHR = float.NaN;
			maxHR = float.NaN;
			if (athlete.InfoEntries == null)
				return;
			IAthleteInfoEntry entry = athlete.InfoEntries.LastEntryAsOfDate(DateTime.Today);
			if (entry != null)
			{
				restingHR = entry.RestingHeartRatePerMinute;
				maxHR = entry.MaximumHeartRatePerMinute;
			}
		}
	}
}
