/*
 * Settings page for speed zone categories, built on the shared zone category page. The constructor
 * wires a details page to label and edit helpers that read this page's units each time they are
 * used. The label helper is rebuilt when the speed units or the system distance units change.
 * Zones are stored as speeds, and the edit helper converts values the user enters as speed or
 * pace. Removing a zone that categories use first moves them to another zone.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
	internal partial class SpeedZonesPage : ZoneCategoryPageBase, ISettingsPage
	{
		private SpeedZoneDetailsPage zoneCategoryDetailsPage;

		public SpeedZonesPage()
		{
			InitializeComponent();

			zoneCategoryDetailsPage.Application = Application.Instance;
			zoneCategoryDetailsPage.ZoneLabelInfo = new SpeedZoneLabelInfo(this);
			// The edit helper is given the label helper created just before it, so the label
			// helper must be assigned first.
			zoneCategoryDetailsPage.ZoneEditInfo = new SpeedZoneEditInfo(this, zoneCategoryDetailsPage.ZoneLabelInfo);

			DetailsPage = zoneCategoryDetailsPage;

			zoneCategoryDetailsPage.ZoneCategoryNameEdited += new EventHandler(OnZoneCategoryNameEdited);

			zoneCategoryDetailsPage.SpeedUnitsChanged += new EventHandler(OnSpeedUnitsChanged);

			// Assigning Logbook also copies speed units into the details page through the setter
			// below, which depends on InitializeComponent having run.
			if (Application.Instance != null) Logbook = Application.Instance.Logbook;

			// Watch for changes to distance units.
			if (Application.Instance != null) ((INotifyPropertyChanged)Application.Instance.SystemPreferences).PropertyChanged += new PropertyChangedEventHandler(OnSystemPreferencesPropertyChanged);
		}
		public static Guid ViewId
		{
			get
			{
				return new Guid("e2eb0f42-1f26-42e4-8d81-e13c7fc77e8a");
			}
		}
		public Guid Id
		{
			get
			{
				return ViewId;
			}
		}

		public override string PageName
		{
			get { return Properties.Resources.UI_Views_Categories_Page_SpeedZonesPage_Title; }
		}

		protected override IZoneCategoryList AllZoneCategories
		{
			get { return Logbook != null ? (IZoneCategoryList)Logbook.SpeedZones : base.AllZoneCategories; }
		}

		protected override ILogbook Logbook
		{
			set
			{
				base.Logbook = value;

				// The details page shows the speed units of the category found by MyCategories_ID.
				if (value != null && zoneCategoryDetailsPage != null)
				{
					zoneCategoryDetailsPage.SpeedUnits = ActivityCategory.FindCategoryById(value.ActivityCategories, ActivityCategory.MyCategories_ID).SpeedUnits;
				}
			}
		}

		protected override bool RemoveZoneCategoryPrompt()
		{
			// Refuses removal when there is no logbook or only one speed zone is left, so a second
			// zone always exists to take over references.
			if (Logbook == null || Logbook.SpeedZones.Count <= 1) return false;

			IZoneCategory zone = SelectedZoneCategory;
			if (zone == null) return false;

			// Checks each top-level category and, recursively, all its subcategories for a
			// reference to the zone.
			bool zoneIsUsed = false;
			foreach (IActivityCategory c in logbook.ActivityCategories)
			{
				if (AssignedToCategory(zone, c))
				{
					zoneIsUsed = true;
					break;
				}
			}

			if (zoneIsUsed)
			{
				if (MessageDialog.Show(Properties.Resources.UI_Views_Categories_Page_SpeedZonesPage_Prompt_RemoveUsedZone_Text, Properties.Resources.Common_Prompt_ConfirmRemove_Title, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.Cancel)
				{
					// Move any references onto a different zone
					IZoneCategory newZone = logbook.SpeedZones[0];
					// Takes the first zone, or the second when the first is the one being removed.
					if (newZone == zone)
					{
						newZone = logbook.SpeedZones[1];
					}

					// Set the new reference
					foreach (IActivityCategory c in logbook.ActivityCategories)
					{
						ReassignCategory(zone, c, newZone);
					}

					return true;
				}
				return false;
			}
			else
			{
				return base.RemoveZoneCategoryPrompt();
			}
		}

		protected virtual void OnSpeedUnitsChanged(object sender, EventArgs e)
		{
			RefreshZoneRangeDetails();
		}

		protected virtual void OnSystemPreferencesPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "DistanceUnits")
			{
				RefreshZoneRangeDetails();
			}
		}

		internal Length.Units DistanceUnits
		{
			get { return Application.Instance == null ? Length.Units.Kilometer : Application.Instance.SystemPreferences.DistanceUnits; }
		}

		internal Speed.Units SpeedUnits
		{
			get { return zoneCategoryDetailsPage != null ? zoneCategoryDetailsPage.SpeedUnits : Speed.Units.Speed; }
		}

		internal Length SpeedLength
		{
			get { return new Length(1, Length.LargeUnits(DistanceUnits)); }
		}

		private void RefreshZoneRangeDetails()
		{
			// Assigns a new label helper, which reads the current units on every call; the edit
			// helper keeps the label helper it received at construction.
			zoneCategoryDetailsPage.ZoneLabelInfo = new SpeedZoneLabelInfo(this);
		}

		/// <summary>
		/// True if the category or any descendant uses the zone, searched depth first.
		/// </summary>
		private bool AssignedToCategory(IZoneCategory zone, IActivityCategory category)
		{
			if (category.SpeedZone == zone) return true;

			foreach (IActivityCategory c in category.SubCategories)
			{
				if (AssignedToCategory(zone,  c))	return true;
			}

			return false;
		}

		private void ReassignCategory(IZoneCategory oldZone, IActivityCategory category, IZoneCategory newZone)
		{
			// Categories that use parent settings keep their stored zone, but their subcategories
			// are still visited.
			if (!category.UseParentSettings)
			{
				if (category.SpeedZone == oldZone)
				{
					category.SpeedZone = newZone;
				}
			}

			foreach (IActivityCategory c in category.SubCategories)
			{
				ReassignCategory(oldZone, c, newZone);
			}
		}

		/// <summary>
		/// Formats zone values for display in the page's current units; ValueUnits begins with a
		/// space so it can follow a number.
		/// </summary>
		private class SpeedZoneLabelInfo : ZoneCategoryDetailsPage.DefaultLabelInfo
		{
			private SpeedZonesPage page;

			public SpeedZoneLabelInfo(SpeedZonesPage page)
			{
				this.page = page;
			}

			public override string ValueUnits
			{
				get { return " " + Speed.Label(page.SpeedUnits, new Length(1, Length.LargeUnits(page.DistanceUnits))); }
			}

			public override string RangeValueText(float value)
			{
				return SpeedZone.RangeValueText(value, page.SpeedUnits, page.SpeedLength);
			}

			public override string RangeText(INamedLowHighZone zone)
			{
				return SpeedZone.RangeText(zone, page.SpeedUnits, page.SpeedLength);
			}
		}

		/// <summary>
		/// Edit rules for speed zones. In Speed mode most checks fall back to the base class. In
		/// Pace mode the editable bounds are swapped and limits are computed here.
		/// </summary>
		private class SpeedZoneEditInfo : ZoneCategoryDetailsPage.DefaultEditInfo
		{
			private SpeedZonesPage page;

			public SpeedZoneEditInfo(SpeedZonesPage page, ZoneCategoryDetailsPage.INamedLowHighZoneLabelInfo labelInfo)
				: base(labelInfo, ZoneCategory.SpeedZoneDefaultColor)
			{
				this.page = page;
			}

			public override bool SwitchLowHighValues
			{
				// Speed settings are inverted when viewed as a pace, fix the low high values
				get { return page.SpeedUnits == Speed.Units.Pace; }
			}

			public override float ParseZoneValue(string text)
			{
				// This conversion is dependent on the speed units
				switch (page.SpeedUnits)
				{
					case Speed.Units.Speed:
					{
						float val = 0;
						// Blank input counts as 0, while non-numeric text makes float.Parse throw.
						// Example: 36 entered per hour on kilometers gives 36 / 3600 = 0.01 km/s,
						// stored as 10 m/s.
						if (text.Trim().Length > 0) val = float.Parse(text);

						double valPerSecond = val/60/60;

						return (float)Length.Convert(valPerSecond, page.SpeedLength.ValueUnits, Length.Units.Meter);
					}
					default:
					{
						TimeSpan val = Time.ParseTimeSpan(text, true);
						// A zero or negative pace maps to infinite speed. Example: 300 seconds per
						// kilometer gives 1/300 km/s, about 3.33 m/s.
						if (val.TotalSeconds <= 0) return float.PositiveInfinity;

						double valInMpmm = 1d/val.TotalSeconds;

						return (float)Length.Convert(valInMpmm, page.SpeedLength.ValueUnits, Length.Units.Meter);
					}
				}
			}

			public override float SplitEndIncrement(INamedLowHighZone zone)
			{
				switch (page.SpeedUnits)
				{
					case Speed.Units.Speed:
						// One large unit per hour in stored units, for example 1 km/h is about
						// 0.278 m/s; other unit settings return 1 unconverted.
						return (float)Length.Convert(1 / 3600d, page.SpeedLength.ValueUnits, Length.Units.Meter);
					default:
						return 1;
				}
			}

			public override float MinimumZoneRange
			{
				get
				{
					switch (page.SpeedUnits)
					{
						case Speed.Units.Speed:
							// 0.1 large units per hour; pace allows zero, and any other unit value
							// trips the debug assertion.
							return (float)Length.Convert(0.1 / 3600d, page.SpeedLength.ValueUnits, Length.Units.Meter);
						case Speed.Units.Pace:
							return 0;
						default:
							Debug.Assert(false);
							return 0;
					}
				}
			}

			public override float ZoneSplitValue(float low, float high)
			{
				// Can't just average pace because zones are stored as speed
				switch (page.SpeedUnits)
				{
					case Speed.Units.Speed:
						return (float)Math.Round((low + high) / 2, 1);
					default:
					{
						// Averages times instead of speeds: 2 and 4 m/s on kilometers give 500 and
						// 250 s, mean 375 s, so the split is about 2.67 m/s, not 3.
						double lowSec = 1 / Length.Convert(low, Length.Units.Meter, page.SpeedLength.ValueUnits);
						double highSec = 1 / Length.Convert(high, Length.Units.Meter, page.SpeedLength.ValueUnits);
						double middleSec = (lowSec + highSec) / 2;
						return (float)Length.Convert(1 / middleSec, page.SpeedLength.ValueUnits, Length.Units.Meter);
					}
				}
			}

			protected override void GetLowMinMax(IZoneCategory category, INamedLowHighZone zone, ref float low, ref float high)
			{
				if (page.SpeedUnits == Speed.Units.Speed)
				{
					// Only speed mode clamps the lower bound to 0 or more.
					low = Math.Max(0, low);
				}
			}

			/// <summary>
			/// In speed mode the first zone's low and the last zone's high cannot be edited; pace
			/// swaps these ends, and any other unit value allows no edit.
			/// </summary>
			public override bool CanModifyLow(IZoneCategory category, INamedLowHighZone zone)
			{
				switch (page.SpeedUnits)
				{
					case Speed.Units.Speed:
						return category.Zones.IndexOf(zone) > 0;
					case Speed.Units.Pace:
						return category.Zones.IndexOf(zone) < category.Zones.Count - 1;
				}
				return false;
			}

			public override bool CanModifyHigh(IZoneCategory category, INamedLowHighZone zone)
			{
				switch (page.SpeedUnits)
				{
					case Speed.Units.Speed:
						return category.Zones.IndexOf(zone) < category.Zones.Count - 1;
					case Speed.Units.Pace:
						return category.Zones.IndexOf(zone) > 0;
				}
				return false;
			}

			public override void SetLowValue(IZoneCategory category, INamedLowHighZone zone, float value)
			{
				if (page.SpeedUnits == Speed.Units.Speed)
				{
					base.SetLowValue(category, zone, value);
				}
				else
				{
					// Check low limit
					if (CheckLowValue(category, zone, value))
					{
						// Pace mode validates with the CheckLowValue override below, then writes
						// without a second check.
						SetLowValueNoCheck(category, zone, value);
					}
				}
			}

			public override void SetHighValue(IZoneCategory category, INamedLowHighZone zone, float value)
			{
				if (page.SpeedUnits == Speed.Units.Speed)
				{
					base.SetHighValue(category, zone, value);
				}
				else
				{
					// Check high limit
					if (CheckHighValue(category, zone, value))
					{
						SetHighValueNoCheck(category, zone, value);
					}
				}
			}

			protected override bool CheckLowValue(IZoneCategory category, INamedLowHighZone zone, float value)
			{
				if (page.SpeedUnits == Speed.Units.Speed)
				{
					return base.CheckLowValue(category, zone, value);
				}
				else
				{
					if (category == null) return true;

					value = SetValue(value);

					IList<INamedLowHighZone> zones = category.Zones;
					int ind = zones.IndexOf(zone);

					float minVal = float.NegativeInfinity;

					// Distance limit
					float maxVal = (float)Length.Convert(0.4, Length.Units.Mile, Length.Units.Meter);
					// With a finite high, the cap is the speed whose reciprocal exceeds 1/High by
					// the fixed constant, so it lies just below High. Otherwise the 0.4 mile value
					// in meters remains the cap.
					if (!float.IsPositiveInfinity(zone.High))
					{
						double valInMpmm = 1 / zone.High;
						valInMpmm += 0.001242742408066988;
						maxVal = (float)(1 / valInMpmm);
					}

					// Take into account the next zone's value as well
					if (ind > 0 && zones[ind - 1].Low != 0)
					{
						double valInMpmm = 1 / zones[ind - 1].Low;
						valInMpmm -= 0.001242742408066988;
						minVal = (float)(1 / valInMpmm);
					}

					return CheckMinMax(value, minVal, maxVal);
				}
			}

			protected override bool CheckHighValue(IZoneCategory category, INamedLowHighZone zone, float value)
			{
				if (page.SpeedUnits == Speed.Units.Speed)
				{
					return base.CheckHighValue(category, zone, value);
				}
				else
				{
					if (category == null) return true;

					value = SetValue(value);

					IList<INamedLowHighZone> zones = category.Zones;
					int ind = zones.IndexOf(zone);

					// Mirrors CheckLowValue, but the cap comes from the next zone's high and the
					// floor from this zone's own low.
					float minVal = float.NegativeInfinity;

					// Distance limit
					float maxVal = (float)Length.Convert(0.4, Length.Units.Mile, Length.Units.Meter);

					// Take into account the next zone's value as well
					if (ind < zones.Count - 1 && !float.IsPositiveInfinity(zones[ind + 1].High))
					{
						double valInMpmm = 1 / zones[ind + 1].High;
						valInMpmm += 0.001242742408066988;
						maxVal = (float)(1 / valInMpmm);
					}

					if (zone.Low != 0)
					{
						double valInMpmm = 1 / zone.Low;
						valInMpmm -= 0.001242742408066988;
						minVal = (float)(1 / valInMpmm);
					}

					return CheckMinMax(value, minVal, maxVal);
				}
			}

			private Length.Units DistanceUnits
			{
				get { return page.DistanceUnits; }
			}

			private Speed.Units SpeedUnits
			{
				get { return page.SpeedUnits; }
			}

			private Length SpeedLength
			{
				get { return page.SpeedLength; }
			}
		}
	}
}
