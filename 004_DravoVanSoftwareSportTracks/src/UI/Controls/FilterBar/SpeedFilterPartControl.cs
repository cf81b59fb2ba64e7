/*
 * Value-range filter for speed. Its unit label is built from the application's distance-unit
 * preference, and its values are kept and shown to one decimal place.
 */
using System;
using DravoVanSoftware.Common.Data.Measurement;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Data.Settings;
using static DravoVanSoftware.SportTracks.Data.ActivityFilter;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Plugin.Activities;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
	/// <summary>
	/// Speed filter part
	/// </summary>
	internal class SpeedFilterPartControl : ValueRangeFilterPartControlBase, IFilterPartControl
	{
		public SpeedFilterPartControl()
		{
         SetTextBoxWidth(50);
		}

		#region FilterPartControlBase overrides

		public override string LabelUnitsText
		{
			get { return TextUtils.SpeedUnits(Speed.Units.Speed, DistanceUnits); }
		}

		public override string LabelText { get { return Common.Visuals.CommonResources.Text.LabelSpeed; } }

		#endregion

		protected override double ParseText(string text)
		{
			// Rounds to one decimal: "12.34" becomes 12.3, which ValueText shows as "12.3". Text
			// that does not parse throws to the base TextChanged handler.
			return Math.Round(double.Parse(text), 1);
		}

		protected override string ValueText(double value)
		{
			if (double.IsNaN(value)) return "";
			return value.ToString("0.0");
		}

		private Length.Units DistanceUnits
		{
			get { return ActivitiesPlugin.Instance.Application.SystemPreferences.DistanceUnits; }
		}
	}
}
