/*
 * Provides a settings page for climb zone categories by reusing ZoneCategoryDetailsPage with
 * climb-specific label and edit rules. The zone list comes from Logbook.ClimbZones, or from the
 * base class when there is no logbook. Zones are ordered by descending value around one flat zone.
 * The edit rules keep the flat zone spanning at least -0.1 to 0.1, and they block renaming,
 * splitting or removing it. A sloped zone can be removed only while another zone of the same
 * direction remains.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
	class ClimbZonesPage : ZoneCategoryPageBase, Common.Visuals.ISettingsPage, INotifyPropertyChanged
	{
		private ZoneCategoryDetailsPage zoneCategoryDetailsPage;
		/// <summary>
		/// Constructor
		/// </summary>
		public ClimbZonesPage()
		{
			// InitializeComponent creates zoneCategoryDetailsPage, so it must run before the lines
			// below use that field.
			InitializeComponent();

			zoneCategoryDetailsPage.ZoneLabelInfo = new ClimbZoneLabelInfo();
            // The label info is set first because the edit info is built from it.
            zoneCategoryDetailsPage.ZoneEditInfo = new ClimbZoneEditInfo(zoneCategoryDetailsPage.ZoneLabelInfo);
			DetailsPage = zoneCategoryDetailsPage;

			zoneCategoryDetailsPage.ZoneCategoryNameEdited += new System.EventHandler(OnZoneCategoryNameEdited);
		}

		/// <summary>
		/// A new Guid is parsed from the same fixed string on every call, so all instances report
		/// the same Id. The details page is also created with this Id.
		/// </summary>
		public static Guid ViewId { get { return new Guid("f7165fbc-4c3c-4152-803f-556e217bb6ef"); } }
		public Guid Id { get { return ViewId; } }

		public override string PageName { get { return Resources.UI_Views_Categories_Page_ClimbZonesPage_Title; } }

		protected override IZoneCategoryList AllZoneCategories
		{
			get
			{
				return (Logbook == null) ? base.AllZoneCategories : Logbook.ClimbZones;
			}
		}

		/// <summary>
		/// The details page is added at child index 0 of panelCategoryDetail and anchored on all
		/// four sides. Layout is suspended while the page is configured and resumed without forcing
		/// an immediate layout pass.
		/// </summary>
		private void InitializeComponent()
		{
			zoneCategoryDetailsPage = new ZoneCategoryDetailsPage(Id);
			panelCategoryDetail.SuspendLayout();
			SuspendLayout();
			// 
			// panelCategoryDetail
			// 
			panelCategoryDetail.Controls.Add(zoneCategoryDetailsPage);
			panelCategoryDetail.Controls.SetChildIndex(zoneCategoryDetailsPage, 0);
			// 
			// zoneCategoryDetailsPage
			// 
			zoneCategoryDetailsPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			zoneCategoryDetailsPage.Application = null;
			zoneCategoryDetailsPage.Location = new System.Drawing.Point(0, 28);
			zoneCategoryDetailsPage.Name = "zoneCategoryDetailsPage";
			zoneCategoryDetailsPage.Size = new System.Drawing.Size(450, 199);
			zoneCategoryDetailsPage.TabIndex = 6;
			// 
			// ClimbZonesPage
			// 
			Name = "ClimbZonesPage";
			panelCategoryDetail.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Each member forwards to the matching static ClimbZone helper, so zone text is formatted
		/// the same way everywhere.
		/// </summary>
		private class ClimbZoneLabelInfo : ZoneCategoryDetailsPage.DefaultLabelInfo
		{
			public override string ValueUnits
			{
				get
				{
					return ClimbZone.ValueUnits;
				}
			}

			public override string RangeValueText(float value)
			{
				return ClimbZone.RangeValueText(value);
			}

			public override string RangeText(INamedLowHighZone zone)
			{
				return ClimbZone.RangeText(zone);
			}
		}

		private class ClimbZoneEditInfo : ZoneCategoryDetailsPage.DefaultEditInfo
		{
			public ClimbZoneEditInfo(ZoneCategoryDetailsPage.INamedLowHighZoneLabelInfo labelInfo) 
				: base(labelInfo, ZoneCategory.ClimbZoneDefaultColor)
			{
				SplitEndIncrementValue = 2.0f;
				RoundingPrecision = 1;
			}

			public override bool ZoneValuesAscending
			{ 
				get
				{ 
					// Zones run from high to low values. This is why GetLowMinMax checks the zone
					// after an ascending zone, and GetHighMinMax checks the zone before a
					// descending zone, for the flat zone.
					return false;
				}
			}

			public override INamedLowHighZone CreateNewZone()
			{
				// A new zone starts unbounded on both sides, with the default name and this info's
				// default color.
				return new ClimbZone(Resources.Data_NamedLowHighZone_DefaultName, ZoneDefaultColor, float.NegativeInfinity, float.PositiveInfinity);
			}
			
			public override float MinimumZoneRange { get { return 0.1f; } }

			public override bool CanModifyName(IZoneCategory category, INamedLowHighZone zone) 
			{
				return !IsFlatZone(zone);
			}
			public override bool CanSplit(IZoneCategory category, INamedLowHighZone zone) 
			{
				return !IsFlatZone(zone);
			}

			/// <summary>
			/// For example, with two ascending zones, one flat zone and one descending zone, either
			/// ascending zone can be removed. The descending zone cannot be removed, and the flat
			/// zone never can.
			/// </summary>
			public override bool CanRemove(IZoneCategory category, INamedLowHighZone zone) 
			{
				if (!IsFlatZone(zone)) {
					if (IsAscendingZone(zone)) {
						return (NumAscendingZones(category) > 1);
					} else if (IsDescendingZone(zone)) {
						return (NumDescendingZones(category) > 1);
					}
				}
				return false;
			}

			/// <summary>
			/// Narrows the allowed range for a zone's low value through ref. The flat zone's low
			/// can go no higher than -0.1. An ascending zone directly above the flat zone has a low
			/// of at least 0.1.
			/// </summary>
			protected override void GetLowMinMax( IZoneCategory category, INamedLowHighZone zone, ref float low, ref float high)
			{
				// Flat zone values are between -0.1 and 0.1
				if(IsFlatZone(zone)) {
					high = Math.Min(high, -0.1f);
				} else if (IsAscendingZone(zone) && category != null) {
					// In an ascending case, the low values for the zone is limited
					// to the minimum needed based on the flat low value
					IList<INamedLowHighZone> zones = category.Zones;
					int i = zones.IndexOf(zone);
					if (i < zones.Count - 1 && IsFlatZone(zones[i + 1])) {
						low = Math.Max(low, 0.1f);
					}
				}
			}

			/// <summary>
			/// Mirrors GetLowMinMax for the high value. The flat zone's high is at least 0.1, and a
			/// descending zone directly below the flat zone has a high of at most -0.1.
			/// </summary>
			protected override void GetHighMinMax(IZoneCategory category, INamedLowHighZone zone, ref float low, ref float high)
			{
				// Flat zone values are between -0.1 and 0.1
				if (IsFlatZone(zone)) {
					low = Math.Max(low, 0.1f);
				} else if (IsDescendingZone(zone) && category != null) {
					// In a descending case, the high values for the zone is limited
					// to the maximum needed based on the flat high value
					IList<INamedLowHighZone> zones = category.Zones;
					int i = zones.IndexOf(zone);
					if (i > 0 && IsFlatZone(zones[i - 1])) {
						high = Math.Min(high, -0.1f);
					}
				}
			}

			/// <summary>
			/// A null zone, or any zone that is not a ClimbZone, counts as neither flat, ascending
			/// nor descending.
			/// </summary>
			private bool IsFlatZone(INamedLowHighZone zone)
			{
				return (zone == null) ? false : (zone is ClimbZone && ((ClimbZone)zone).FlatZone);
			}

			private bool IsAscendingZone(INamedLowHighZone zone)
			{
				return (zone == null) ? false : (zone is ClimbZone && ((ClimbZone)zone).IsAcendingZone);
			}

			private bool IsDescendingZone(INamedLowHighZone zone)
			{
				return (zone == null) ? false : (zone is ClimbZone && ((ClimbZone)zone).IsDecendingZone);
			}

			/// <summary>
			/// Returns 0 for a null category. CanRemove compares this count to 1 to decide whether
			/// a zone can be removed.
			/// </summary>
			private int NumAscendingZones(IZoneCategory category)
			{
				int count = 0;
				if (category != null) {
					foreach (INamedLowHighZone zone in category.Zones) {
						if (IsAscendingZone(zone)) {
							count++;
						}
					}
				}
				return count;
			}

			private int NumDescendingZones(IZoneCategory category)
			{
				int count = 0;
				if (category != null) {
					foreach (INamedLowHighZone zone in category.Zones) {
						if (IsDescendingZone(zone)) {
							count++;
						}
					}
				}
				return count;
			}
		}
	}
}
