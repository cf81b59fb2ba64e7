using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation
{
    /// <summary>
    /// Checks made before calories are calculated for an activity.
    /// </summary>
    internal static class CalorieCalculationUtil
    {
        /// <summary>
        /// True when the athlete has a weight recorded on or before the activity's start, which
        /// the calculation methods need. Otherwise the user is told so and false is returned.
        /// </summary>
        public static bool CheckValidAthleteWeight(ITheme theme, IAthlete athlete, IActivity activity)
        {
            if (athlete == null || activity == null)
                return false;

            IAthleteInfoEntry entry = athlete.InfoEntries.LastEntryAsOfDate(activity.StartTime);
            float weight = entry == null ? float.NaN : entry.WeightKilograms;
            if (!float.IsNaN(weight) && weight > 0)
                return true;

            MessageDialog.Show(
                Properties.Resources.ResourceManager.GetString("Algorithm_CalorieCalculation_NoAthleteWeight_Text"),
                Properties.Resources.UI_Views_Activities_ActivityPage_Summary_btnCalculateCalories_Tooltip,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }
    }
}
