/*
 * Pace filter part for the filter bar: typed time text is parsed into a whole number of seconds,
 * and stored seconds are shown again as time text. The units label is built from the pace speed
 * unit and the current system distance-unit preference.
 */
using System;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
	class PaceFilterPartControl : ValueRangeFilterPartControlBase, IFilterPartControl
	{
		public PaceFilterPartControl() { SetTextBoxWidth(50); }
		public override string LabelUnitsText { get { return DravoVanSoftware.SportTracks.Util.TextUtils.SpeedUnits(DravoVanSoftware.Common.Data.Measurement.Speed.Units.Pace, DistanceUnits); } }
		public override string LabelText { get { return CommonResources.Text.LabelPace; } }
		/// <summary>
		/// Rounds to whole seconds, so an entry parsing to 5:30.6 is stored as 331.
		/// </summary>
		protected override double ParseText(string text) { return Math.Round(DravoVanSoftware.Common.Data.Measurement.Time.ParseTimeSpan(text, true).TotalSeconds); }
		protected override string ValueText(double value)
		{
			// NaN stands for no value and is shown as an empty box.
			if (double.IsNaN(value)) return "";
			return DravoVanSoftware.Common.Data.Measurement.Time.ToString(TimeSpan.FromSeconds(value));
		}
		#region private Fields
		/// <summary>
		/// Read from system preferences on each access, so the units label follows later preference
		/// changes.
		/// </summary>
		private DravoVanSoftware.Common.Data.Measurement.Length.Units DistanceUnits
		{
			get { return ActivitiesPlugin.Instance.Application.SystemPreferences.DistanceUnits; }
		}
		#endregion
	}
}
