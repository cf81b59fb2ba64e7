/*
 * A settings page for heart rate zone categories, built on the shared zone category page base. The
 * constructor sets up the details page with heart-rate label formatting and edit limits, then
 * hooks its name-edited event. The zone list comes from the logbook when one is set. Removing a
 * zone that any activity category or subcategory uses asks for confirmation and moves those
 * categories to another zone first; an unused zone goes through the base prompt.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Views.Categories.Page;

namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
    internal class HeartRateZonesPage : ZoneCategoryPageBase, ISettingsPage
    {
        private ZoneCategoryDetailsPage zoneCategoryDetailsPage;

        public HeartRateZonesPage()
        {
            InitializeComponent();
            // The label info must be set first, because the edit info is built from it.
            zoneCategoryDetailsPage.ZoneLabelInfo = new HeartRateZoneLabelInfo();
            zoneCategoryDetailsPage.ZoneEditInfo = new HeartRateZoneEditInfo(zoneCategoryDetailsPage.ZoneLabelInfo);
            DetailsPage = zoneCategoryDetailsPage;
            zoneCategoryDetailsPage.ZoneCategoryNameEdited += new EventHandler(OnZoneCategoryNameEdited);
        }

        /// <summary>
        /// Get the unique GUID for this view.
        /// </summary>
        public static Guid ViewId
        {
            // A new Guid is built on each call, but it always has the same value, so equality
            // checks still hold.
            get { return new Guid("911cdbfe-a0df-40d9-87b3-036e96cd4c12"); }
        }

        #region IDialogPage Members
        public Guid Id
        {
            get { return ViewId; }
        }
        #endregion

        public override string PageName
        {
            get { return Properties.Resources.UI_Views_Categories_Page_HeartRateZonesPage_Title; }
        }

        protected override IZoneCategoryList AllZoneCategories
        {
            // When no logbook is set, the base list is used instead.
            get { return Logbook == null ? base.AllZoneCategories : Logbook.HeartRateZones; }
        }

        protected override bool RemoveZoneCategoryPrompt()
        {
            // Removal is refused when fewer than two zones exist, so a replacement zone is always
            // there and at least one zone remains.
            if (Logbook == null || Logbook.HeartRateZones.Count < 2)
            {
                return false;
            }

            IZoneCategory zoneSelected = SelectedZoneCategory;
            if (zoneSelected == null)
            {
                return false;
            }

            bool removeZoneCategoryWithReassign = false;
            // If there are any activity categories assigned to zone - prompt for removal with reassign
            foreach (IActivityCategory category in Logbook.ActivityCategories)
            {
                if (AssignedToCategory(zoneSelected, category))
                {
                    removeZoneCategoryWithReassign = true;
                    // The search stops at the first category, at any depth, that uses the zone.
                    break;
                }
            }

            if (removeZoneCategoryWithReassign)
            {
                // Any dialog result other than Cancel counts as confirmation.
                if (MessageDialog.Show(Properties.Resources.UI_Views_Categories_Page_HeartRateZonesPage_Prompt_RemoveUsedZone_Text, Properties.Resources.Common_Prompt_ConfirmRemove_Title, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.Cancel)
                {
                    // Pick the first zone that isn't the one we're deleting
                    IZoneCategory newZone = logbook.HeartRateZones[0];
                    // For zones [A, B, C], removing A picks B, and removing B or C picks A.
                    if (newZone == zoneSelected)
                    {
                        newZone = logbook.HeartRateZones[1];
                    }

                    // Reassign all activities using the zone being removed
                    foreach (IActivityCategory category in logbook.ActivityCategories)
                    {
                        ReassignCategory(zoneSelected, category, newZone);
                    }
                    // Once the categories are reassigned, true is returned and the base prompt is
                    // not shown.
                    return true;
                }
                return false;
            }
            else
            {
                return base.RemoveZoneCategoryPrompt();
            }
        }

        private class HeartRateZoneLabelInfo : ZoneCategoryDetailsPage.DefaultLabelInfo
        {
            public override string ValueUnits
            {
                // The leading space separates the number from the unit text.
                get { return " " + Data.HeartRateZone.ValueUnits; }
            }
            public override string RangeValueText(float value)
            {
                return Data.HeartRateZone.RangeValueText(value);
            }
            public override string RangeText(INamedLowHighZone zone)
            {
                return Data.HeartRateZone.RangeText(zone);
            }
        }

        private class HeartRateZoneEditInfo : ZoneCategoryDetailsPage.DefaultEditInfo
        {
            public HeartRateZoneEditInfo(ZoneCategoryDetailsPage.INamedLowHighZoneLabelInfo labelInfo)
                : base(labelInfo, ZoneCategory.HeartRateZoneDefaultColor)
            {
                // Splits end in steps of 10, values round with precision 0, and nothing may go
                // below 0.
                SplitEndIncrementValue = 10f;
                RoundingPrecision = 0;
                AbsoluteMinimum = 0f;
            }
        }

        /// <summary>
        /// Checks the category itself, then searches its subcategories depth-first.
        /// </summary>
        private bool AssignedToCategory(IZoneCategory zone, IActivityCategory category)
        {
            if (category.HeartRateZone == zone)
                return true;
            foreach(IActivityCategory childCategory in category.SubCategories)
            {
                if (AssignedToCategory(zone, childCategory))
                    return true;
            }
            return false;
        }

        private void ReassignCategory(IZoneCategory oldZone, IActivityCategory category, IZoneCategory newZone)
        {
            // A category that uses its parent's settings keeps its own zone value, but its
            // children are still visited.
            if (!category.UseParentSettings && category.HeartRateZone == oldZone)
                category.HeartRateZone = newZone;
            foreach (IActivityCategory childCategory in category.SubCategories)
            {
                ReassignCategory(oldZone, childCategory, newZone);
            }
        }

        /// <summary>
        /// The details page is created with this page's Id and placed at child index 0 of the
        /// detail panel. It is anchored on all four sides so it resizes with the panel, and layout
        /// is suspended while it is set up.
        /// </summary>
        private void InitializeComponent()
        {
            this.zoneCategoryDetailsPage = new DravoVanSoftware.SportTracks.UI.Views.Categories.Page.ZoneCategoryDetailsPage(Id);
            // 
            // panelCategoryDetail
            // 
            this.panelCategoryDetail.SuspendLayout();
            this.SuspendLayout();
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
            // HeartRateZonesPage
            // 
            this.Name = "HeartRateZonesPage";
            this.panelCategoryDetail.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
