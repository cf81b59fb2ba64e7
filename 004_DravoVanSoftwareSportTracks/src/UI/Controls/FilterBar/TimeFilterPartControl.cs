/*
 * Filter-bar range control for activity time, typed and shown as hours and minutes but held as
 * whole minutes.
 */
using System;

using static DravoVanSoftware.SportTracks.Data.ActivityFilter;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
	class TimeFilterPartControl : ValueRangeFilterPartControlBase, IFilterPartControl
	{
		public TimeFilterPartControl() {
			SetTextBoxWidth(55);
		}

		override public string LabelText {
			get { return Common.Visuals.CommonResources.Text.LabelTime; }
		}
		/// <summary>
		/// Appends ":00" before parsing so typed "h:mm" gains a seconds field, then rounds the
		/// total to whole minutes.
		/// </summary>
		protected override double ParseText(string text) {
			return Math.Round(DravoVanSoftware.Common.Data.Measurement.Time.ParseTimeSpan(text + ":00", true).TotalMinutes, 0);
		}
		/// <summary>
		/// NaN gives empty text; otherwise unbounded whole hours and two-digit minutes, e.g. 90 →
		/// "1:30", 1500 → "25:00".
		/// </summary>
		protected override string ValueText(double value) {
			if (double.IsNaN(value)) {
				return "";
			}
			TimeSpan ts = TimeSpan.FromMinutes(value);
			return Math.Floor(ts.TotalHours) + ":" + ts.Minutes.ToString("00");
		}
	}
}
