/*
 * Shows average and maximum cadence boxes, a cadence zone list and a detail chart on an
 * ActivityZoneTreeChartPage. The constructor binds the boxes through model accessors and fills the
 * control arrays the base page reads. It also hooks the zone list events and hands six chart
 * providers to the chart. The base page calls back through the overridden properties to reach the
 * list, chart, splitter, zone categories and per-activity zone info. The chosen zone category
 * lives in Application.DisplayOptions.SelectedCadenceZone, and the list and chart follow changes
 * to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities.Preferences;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using TextBox = DravoVanSoftware.Common.Visuals.TextBox;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages
{
    partial class ActivityCadencePage : ActivityZoneTreeChartPage
    {
        /// <summary>
        /// Lets the zone list render each zone's range through CadenceZone.RangeText.
        /// </summary>
        class CadenceRangeTextProvider : IToStringConverter<INamedLowHighZone>
        {
            public string ToString(INamedLowHighZone value) {
                return CadenceZone.RangeText(value);
            }
        }

        /// <summary>
        /// For an activity model, shows the average cadence from ActivityInfoCache instead of
        /// reading the named property. Any other model falls back to the base accessor's value.
        /// </summary>
        private class ActivityAvgCadenceAccessor : TextBoxFloatModelAccessor
        {
            public ActivityAvgCadenceAccessor(TextBox textBox, object model, string propertyName)
              : base(textBox, model, propertyName)
            {
                this.EmptyValue     = 0f;
                this.MinimumValue   = 0f;
                this.FormatString   = "0.0";
            }

            protected override float DoGetModelValue()
            {
                if (this.Model is IActivity)
                {
                    return ActivityInfoCache.Instance.GetInfo((IActivity)this.Model).AverageCadence;
                }
                else
                {
                    return base.DoGetModelValue();
                }
            }
        }

        /// <summary>
        /// Works like the average accessor but reads MaximumCadence from the cached activity info.
        /// </summary>
        private class ActivityMaxCadenceAccessor : TextBoxFloatModelAccessor
        {
            public ActivityMaxCadenceAccessor(TextBox textBox, object model, string propertyName)
              : base(textBox, model, propertyName)
            {
                this.EmptyValue     = 0f;
                this.MinimumValue   = 0f;
                this.FormatString   = "0.0";
            }

            protected override float DoGetModelValue()
            {
                if (this.Model is IActivity)
                {
                    return ActivityInfoCache.Instance.GetInfo((IActivity)this.Model).MaximumCadence;
                }
                else
                {
                    return base.DoGetModelValue();
                }
            }
        }

        #region Public properties/methods

        public ActivityCadencePage()
          : base(Guid.Parse("8fa35b37-97b2-430b-b20a-fcbdfc7c1b52"))
        {
            InitializeComponent();

            // Both accessors start with a null model. The property names are the entered cadence
            // values that RefreshMenuGreyed also checks on the activity.
            this.modelAccessors = new IControlModelAccessor[]
            {
                new ActivityAvgCadenceAccessor(avgCadenceTextBox, null, "AverageCadencePerMinuteEntered"),
                new ActivityMaxCadenceAccessor(maxCadenceTextBox, null, "MaximumCadencePerMinuteEntered")
            };

            // These fields belong to the base page. A new box must be added to each array that
            // applies to it, and its label to allLabelControls.
            this.allLabelControls = new Label[]
            {
                avgCadenceLabel,
                maxCadenceLabel
            };
            this.allDataControls = new Control[]
            {
                avgCadenceTextBox,
                maxCadenceTextBox
            };

            this.allTextControls = new TextBox[]
            {
                avgCadenceTextBox,
                maxCadenceTextBox
            };

            zonesList.RangeTextProvider = new CadenceRangeTextProvider();
            zonesList.VisibleChanged += delegate(object sender, EventArgs e) {
                this.RefreshTreeList();
            };
            // Writing the choice to DisplayOptions makes it the selection that
            // SelectedZoneCategory returns, so the refresh that follows uses the new category.
            zonesList.ZoneCategoryChanged += delegate(object sender, EventArgs e) {
                Application.DisplayOptions.SelectedCadenceZone = zonesList.ZoneCategory;
                RefreshTreeList();
            };
            zonesList.SelectedItemsChanged += delegate(object sender, EventArgs e) {
                OnListSelectedItemsChanged();
            };

            this.ConfigureChart(new IActivityDetailsChartDataProvider[] {
                ActivitiesPlugin.Instance.StandardDetailChartProviderForName("CadenceDistance"),
                ActivitiesPlugin.Instance.StandardDetailChartProviderForName("CadenceTime"),
                ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneSpeed"),
                ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneSpeedVsAverage"),
                ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneDistance"),
                ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneTime")
            });
        }

        public override string PageName {
            get {
                return Properties.Resources.UI_Views_Activities_ActivityPage_Cadence_Title;
            }
        }

        /// <summary>
        /// Replaces the designer's fixed label text with the resource strings for the new culture,
        /// each followed by a colon.
        /// </summary>
        public override void UICultureChanged(CultureInfo culture) {
            base.UICultureChanged(culture);
            avgCadenceLabel.Text = CommonResources.Text.LabelAvgCadence + ":";
            maxCadenceLabel.Text = CommonResources.Text.LabelMaxCadence + ":";
        }
        #endregion

        #region Protected properties/methods

        /// <summary>
        /// Runs only when no single activity is selected. The boxes are then filled from a totals
        /// row over all selected activities. With nothing selected at all, the boxes keep whatever
        /// the base refresh left. The max box shows the totals row's MaximumCadence.
        /// </summary>
        protected override void RefreshControls() {
            base.RefreshControls();
            IActivity firstActivity = this.SelectedActivity;
            if (firstActivity == null) {
                IList<IActivity> selectedActivities = this.AllSelectedActivities;
                if (selectedActivities.Count > 0) {
                    // The totals row is built with a null category over the whole selection. For
                    // example, three selected activities give one combined row whose cadence
                    // figures fill both boxes.
                    GroupedActivities totalsRow = GroupedActivities.CreateTotalsRow((IActivityCategory)null, selectedActivities);
                    this.avgCadenceTextBox.Text = TextUtils.ToString(totalsRow.AverageCadence, "0.0");
                    this.maxCadenceTextBox.Text = TextUtils.ToString(totalsRow.MaximumCadence, "0.0");
                }
            }
        }

        /// <summary>
        /// Greying depends on the selected activity, so it is recomputed after the base has handled
        /// the new selection.
        /// </summary>
        protected override void OnSelectedItemsChanged()
        {
            base.OnSelectedItemsChanged ();
            RefreshMenuGreyed ();
        }

        /// <summary>
        /// An edit can add or clear the cadence track or the entered values, so greying is
        /// recomputed after each activity property change.
        /// </summary>
        protected override void OnActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnActivityPropertyChanged (sender, e);
            RefreshMenuGreyed ();
        }

        protected override ZoneChartPagePreferences GetPagePreferences(ActivityPreferences preferences) {
            DailyActivityViewPreferences viewPreferences = preferences.DailyActivityView;
            return viewPreferences.CadencePage;
        }

        /// <summary>
        /// Entry is allowed only for an existing activity that either uses entered data or has no
        /// recorded cadence points. An activity with a non-empty cadence track and UseEnteredData
        /// false is therefore read-only here.
        /// </summary>
        protected override bool DataEntryEnabled(IActivity activity)
        {
            return 
                (activity != null) 
                && (activity.UseEnteredData || activity.CadencePerMinuteTrack == null || activity.CadencePerMinuteTrack.Count == 0); 
        }

        protected override ZoneInfoList ZonesList {
            get { return zonesList; }
        }
        protected override ActivityDetailChartWithBanner Chart {
            get { return chart; }
        }
        protected override SplitContainer ListChartSplitContainer {
            get { return splitContainer; }
        }

         /// <summary>
         /// Null when no logbook is open, so the base page then has no categories to offer.
         /// </summary>
         protected override IZoneCategoryList LogbookZoneCategories {
             get {
                if (Logbook == null) { return null; }
                return Logbook.CadenceZones;
            }
        }
        /// <summary>
        /// Order of preference: the category stored in display options, then the logbook's first
        /// cadence zone category, otherwise null.
        /// </summary>
        protected override IZoneCategory SelectedZoneCategory {
            get {
                if (this.Application != null && Application.DisplayOptions.SelectedCadenceZone != null) { return this.Application.DisplayOptions.SelectedCadenceZone; }
                if (Logbook != null && Logbook.CadenceZones.Count > 0) { return Logbook.CadenceZones[0]; }
                return null;
            }
        }
         /// <summary>
         /// Null when there is no activity or no category. Otherwise returns the cached cadence
         /// zone breakdown for the chosen category.
         /// </summary>
         protected override ZoneCategoryInfo GetZoneCategoryInfo(IActivity activity) {
             
             IZoneCategory category = SelectedZoneCategory;
             if (activity == null || category == null) { return null; }
             return ActivityInfoCache.Instance.GetInfo(activity).CadenceZoneInfo(category);
        }
         /// <summary>
         /// Reacts only to the cadence zone selection and brings the list and chart in line with
         /// it. After that, the base handles the change as it does for every property.
         /// </summary>
         protected override void OnDisplayOptionsPropertyChanged(string propertyName)
        {
            if (propertyName == "SelectedCadenceZone") {
                ZonesList.ZoneCategory = SelectedZoneCategory;
                RefreshChart();
            }
            base.OnDisplayOptionsPropertyChanged(propertyName);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Greys the menu only when one activity is selected, its cadence track is empty, and both
        /// entered cadence values are NaN or zero. With no single selection the menu stays active.
        /// Example: an empty track, an entered average of 0 and an entered maximum of NaN give
        /// greyed, while an entered average of 85 does not.
        /// </summary>
        private void RefreshMenuGreyed()
        {
            IActivity activity = SelectedActivity;
            MenuGreyed = (activity != null) && 
                TimeDataSeries<float>.IsEmpty (activity.CadencePerMinuteTrack) &&
                IsNaNOrZero (activity.AverageCadencePerMinuteEntered) &&
                IsNaNOrZero (activity.MaximumCadencePerMinuteEntered);
        }
        #endregion
    }
}
