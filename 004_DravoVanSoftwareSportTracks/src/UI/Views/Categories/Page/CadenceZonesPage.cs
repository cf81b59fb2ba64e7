/*
 * Builds the cadence version of the zone category settings page. The constructor creates a details
 * page and gives it cadence label and edit rules. It then hands the page to the base class through
 * DetailsPage and routes the page's name-edit event to the base handler. The category list is the
 * logbook's cadence zones, or the base class's fresh list when no logbook is loaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
	/// <summary>
	/// Zone Details and Edit page for Cadence
	/// </summary>
	class CadenceZonesPage : ZoneCategoryPageBase, ISettingsPage
	{
		#region Members and constructor

		ZoneCategoryDetailsPage zoneCategoryDetailsPage;

		public CadenceZonesPage() : base()
		{
			// Must run first: it creates zoneCategoryDetailsPage, which the next lines
			// dereference.
			InitializeComponent();

			zoneCategoryDetailsPage.ZoneLabelInfo = new CadenceZoneLabelInfo();
			// The edit info is built around the same label info instance, so editing and display
			// share one formatting of cadence values.
			zoneCategoryDetailsPage.ZoneEditInfo = new CadenceZoneEditInfo(zoneCategoryDetailsPage.ZoneLabelInfo);
			DetailsPage = zoneCategoryDetailsPage;
			zoneCategoryDetailsPage.ZoneCategoryNameEdited += new EventHandler(this.OnZoneCategoryNameEdited);
		}
		#endregion

		public static Guid ViewId
		{
			get
			{
				return new Guid("aafd8ed0-b21a-4643-b4ed-a6f868ad6c0e");
			}
		}

		#region ISettingsPage Members

		public Guid Id
		{
			get { return ViewId; }
		}

		public override string PageName
		{
			get { return Properties.Resources.UI_Views_Categories_Page_CadenceZonesPage_Title; }
		}

		#endregion

		#region Properties

		protected override IZoneCategoryList AllZoneCategories
		{
			get
			{
				// The base constructor reads this before Logbook is set, so the null case is
				// reached during construction.
				if (Logbook == null)
					return base.AllZoneCategories;
				return Logbook.CadenceZones;
			}
		}

		#endregion

		#region Private Types
		class CadenceZoneLabelInfo : ZoneCategoryDetailsPage.DefaultLabelInfo
		{
			public override string ValueUnits
			{
				get { return " " + CadenceZone.ValueUnits; }
			}

			public override string RangeValueText(float value)
			{
				return CadenceZone.RangeValueText(value);
			}

			public override string RangeText(INamedLowHighZone zone)
			{
				return CadenceZone.RangeText(zone);
			}
		}

		class CadenceZoneEditInfo : ZoneCategoryDetailsPage.DefaultEditInfo
		{
			public CadenceZoneEditInfo(ZoneCategoryDetailsPage.INamedLowHighZoneLabelInfo labelInfo)
				: base(labelInfo, ZoneCategory.CadenceZoneDefaultColor)
			{
				// Cadence bounds are rounded to whole numbers, cannot go below zero, and use a
				// split end increment of 10.
				SplitEndIncrementValue = 10.0f;
				RoundingPrecision = 0;
				AbsoluteMinimum = 0.0f;
			}
		}
		#endregion

		#region Control Intialization
		private void InitializeComponent()
		{
			this.zoneCategoryDetailsPage = new DravoVanSoftware.SportTracks.UI.Views.Categories.Page.ZoneCategoryDetailsPage(Id);
			this.panelCategoryDetail.SuspendLayout();
			this.SuspendLayout();
			//
			// panelCategoryDetail
			//
			this.panelCategoryDetail.Controls.Add(this.zoneCategoryDetailsPage);
			this.panelCategoryDetail.Controls.SetChildIndex(this.zoneCategoryDetailsPage, 0);
			//
			// zoneCategoryDetailsPage
			//
			this.zoneCategoryDetailsPage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.zoneCategoryDetailsPage.Application = null;
			this.zoneCategoryDetailsPage.Location = new System.Drawing.Point(0, 28);
			this.zoneCategoryDetailsPage.Name = "zoneCategoryDetailsPage";
			this.zoneCategoryDetailsPage.Size = new System.Drawing.Size(450, 199);
			this.zoneCategoryDetailsPage.TabIndex = 6;
			//
			// CadenceZonesPage
			//
			this.Name = "CadenceZonesPage";
			this.panelCategoryDetail.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
