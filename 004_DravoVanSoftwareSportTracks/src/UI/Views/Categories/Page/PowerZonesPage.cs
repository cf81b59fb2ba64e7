/*
 * Settings page for power zone categories, built on ZoneCategoryPageBase. The constructor adds a
 * details page inside the base class's detail panel, gives it power-specific formatting and
 * editing rules, and registers it as DetailsPage. The zone list comes from the logbook when one is
 * set.
 */
using System;

namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
    internal class PowerZonesPage : ZoneCategoryPageBase, Common.Visuals.ISettingsPage
    {
        private ZoneCategoryDetailsPage zoneCategoryDetailsPage;

        /// <summary>
        /// The ID for this view.
        /// </summary>
        public static Guid ViewId
        {
            // A new Guid is built from the same string on each call, so the value is stable.
            // InitializeComponent passes it to the details page through Id.
            get { return new Guid("E0F07D22-3190-4b9c-A6E2-B923BD282878"); }
        }

        public Guid Id
        {
            get { return ViewId; }
        }

        public override string PageName
        {
            get { return Properties.Resources.UI_Views_Categories_Page_PowerZonesPage_Title; }
        }

        protected override Common.Data.Fitness.IZoneCategoryList AllZoneCategories
        {
            get
            {
                // With no logbook loaded, the base class's list is used instead.
                if (Logbook == null)
                {
                    return base.AllZoneCategories;
                }
                else
                {
                    return Logbook.PowerZones;
                }
            }
        }

        public PowerZonesPage()
        {
            InitializeComponent();

            // Initialize the details page
            this.zoneCategoryDetailsPage.ZoneLabelInfo = new PowerZoneLabelInfo();
            // The edit info is given the label info just assigned, so both use the same value
            // formatting. This line must therefore run after the previous one.
            this.zoneCategoryDetailsPage.ZoneEditInfo = new PowerZoneEditInfo(zoneCategoryDetailsPage.ZoneLabelInfo);
            DetailsPage = zoneCategoryDetailsPage;
            // Handle the displayed category name being edited
            this.zoneCategoryDetailsPage.ZoneCategoryNameEdited += new EventHandler(OnZoneCategoryNameEdited);
        }

        /// <summary>
        /// SetChildIndex(…, 0) brings the details page to the front of the base panel's z-order.
        /// </summary>
        private void InitializeComponent()
        {
            this.zoneCategoryDetailsPage = new ZoneCategoryDetailsPage(Id);
            this.panelCategoryDetail.SuspendLayout();
            this.SuspendLayout();

            // 
            // zoneCategoryDetailsPage
            // 
            this.panelCategoryDetail.Controls.Add(this.zoneCategoryDetailsPage);
            this.panelCategoryDetail.Controls.SetChildIndex(zoneCategoryDetailsPage, 0);
            this.zoneCategoryDetailsPage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.zoneCategoryDetailsPage.Application = null;
            this.zoneCategoryDetailsPage.Location = new System.Drawing.Point(0, 28);
            this.zoneCategoryDetailsPage.Name = "zoneCategoryDetailsPage";
            this.zoneCategoryDetailsPage.Size = new System.Drawing.Size(450, 199);
            this.zoneCategoryDetailsPage.TabIndex = 6;
            // 
            // PowerZonesPage
            // 
            this.Name = "PowerZonesPage";
            this.panelCategoryDetail.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private class PowerZoneLabelInfo : ZoneCategoryDetailsPage.DefaultLabelInfo
        {
            public override string ValueUnits
            {
                get
                {
                    // A leading space separates the units from the number they follow.
                    return " " + Data.PowerZone.ValueUnits;
                }
            }

            public override string RangeValueText(float value)
            {
                return Data.PowerZone.RangeValueText(value);
            }

            public override string RangeText(Common.Data.Fitness.INamedLowHighZone zone)
            {
                return Data.PowerZone.RangeText(zone);
            }
        }

        private class PowerZoneEditInfo : ZoneCategoryDetailsPage.DefaultEditInfo
        {
            public PowerZoneEditInfo(ZoneCategoryDetailsPage.INamedLowHighZoneLabelInfo labelInfo) :
                base(labelInfo, Data.ZoneCategory.PowerZoneDefaultColor)
            {
                // Power zones are edited in whole numbers, with a floor of 0 and a split step of
                // 10.
                SplitEndIncrementValue = 10f;
                RoundingPrecision = 0;
                AbsoluteMinimum = 0;
            }

            public override float SplitEndIncrement(Common.Data.Fitness.INamedLowHighZone zone)
            {
                // The step is 10 for every zone, whatever its range.
                return 10f;
            }
        }
    }
}
