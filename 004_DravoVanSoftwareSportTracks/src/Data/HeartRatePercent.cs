using System;

namespace DravoVanSoftware.SportTracks.Data
{
	/// <summary>
	/// Helper class to format heart rate mixed with zone and percent information.
	/// </summary>
	class HeartRatePercent
	{
		/// <summary>
		/// Represents two percent types we can display for heart rate: percent of max or percent of reserve.
		/// </summary>
		internal enum PercentTypes
		{
			None = 0,
			PercentOfMax = 1,
			PercentOfReserve = 2
		}

		#region Heart Rate Using Athlete String Method
		internal static string ToHeartRateText(float heartRate, DravoVanSoftware.Common.Data.Fitness.IAthlete athlete, PercentTypes percentType, bool bUnits, bool bBlankZero)
		{
			// Check if we should be blank due to zero or NaN
			if (bBlankZero)
			{
				// Only the blank-zero option hides NaN and zero; otherwise NaN is shown as "0"
				// below.
				if (float.IsNaN(heartRate) || heartRate == 0.0)
					return "";
			}
			// Otherwise set NaN to zero
			if (float.IsNaN(heartRate))
				heartRate = 0;

			// Format the heart rate
			string sResult = Math.Round(heartRate).ToString("0");
			// Add units if need be
			if (bUnits)
				sResult = sResult + " " + DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelBPM;

			// See if we should format the percent string
			if (percentType != PercentTypes.None && athlete != null)
			{
				// Find resting HR and max HR based on the last update
				DravoVanSoftware.Common.Data.Fitness.IAthleteInfoEntry athInfoEntry = athlete.InfoEntries.LastEntryAsOfDate(DateTime.Today);
				// With no info entry as of today, no percent is appended and only the rate, with
				// units if asked, is returned.
				if (athInfoEntry != null)
				{
					// Handle the cases involving reserve or max HR
					float restingHR = athInfoEntry.RestingHeartRatePerMinute;
					float maxHR = athInfoEntry.MaximumHeartRatePerMinute;
					if (percentType == PercentTypes.PercentOfMax)
					{
						if (!float.IsNaN(maxHR) && maxHR > 0F)
						{
							// Percent of max is not clamped, so rates above max show over 100%;
							// e.g. 190 against max 180 shows 106%.
							double pctMax = 100F * heartRate / maxHR;
							sResult = sResult + " (" + Math.Round(pctMax).ToString("0") + "%)";							
						}
					}
					else if (percentType == PercentTypes.PercentOfReserve)
					{
						// Requiring max above resting keeps the divisor positive, so a zero or
						// inverted range never divides by zero or flips the sign.
						if (!float.IsNaN(restingHR) && restingHR > 0F && !float.IsNaN(maxHR) && maxHR > 0F && maxHR > restingHR)
						{
							// Reserve percent is clamped at zero, so a rate below resting shows
							// 0%; e.g. resting 60, max 180, rate 150 gives 100*90/120 = 75%.
							double pctMax = Math.Max(0, (100F * (heartRate - restingHR) / (maxHR - restingHR)));
							sResult = sResult + " (" + Math.Round(pctMax).ToString("0") + "%)";
						}
					}
				}
			}
			return sResult;
		}
		#endregion		
		#region Percent Utility Methods
		/// <summary>
		/// Returns the percent if the heart rate value can be converted, otherwise returns NaN
		/// </summary>
		/// <param name="heartRate">The numerical value of heart rate to test</param>
		/// <param name="athlete">The current athlete setting from which we're generating the report/graph</param>
		/// <param name="percentType">Whether we want percent of max or percent of reserve</param>
		internal static float ToPercent(float heartRate, DravoVanSoftware.Common.Data.Fitness.IAthlete athlete, PercentTypes percentType)
		{
            // Infinity skips every athlete and percent check and comes back unchanged, so an
            // infinite input yields an infinite percent rather than NaN.
            if (float.IsInfinity(heartRate))
                return heartRate;

			if (athlete == null || percentType == PercentTypes.None)
				return float.NaN;

			float restingHR = float.NaN;
			float maxHR = float.NaN;

			DravoVanSoftware.Common.Data.Fitness.IAthleteInfoEntry athInfoEntry = athlete.InfoEntries.LastEntryAsOfDate(DateTime.Today);
			if (athInfoEntry != null)
			{
				restingHR = athInfoEntry.RestingHeartRatePerMinute;
				maxHR = athInfoEntry.MaximumHeartRatePerMinute;
			}

			// See if we're in the percent of max case
			if (percentType == PercentTypes.PercentOfMax)
			{
				if (float.IsNaN(maxHR) || maxHR <= 0F)
					return float.NaN;
				return 100F * heartRate / maxHR;
			}
			// See if we're in the reserve case
			else if (percentType == PercentTypes.PercentOfReserve)
			{
				if (float.IsNaN(restingHR) || restingHR <= 0F || float.IsNaN(maxHR) || maxHR <= 0F || maxHR <= restingHR)
					return float.NaN;
				// Same clamp and range rules as the text formatter, so the number matches the
				// displayed percent before rounding.
				return Math.Max(0, 100F * (heartRate - restingHR) / (maxHR - restingHR));
			}
			// Reached only for a percent type outside the two handled values.
			return float.NaN;
		}
		#endregion
	}
}
