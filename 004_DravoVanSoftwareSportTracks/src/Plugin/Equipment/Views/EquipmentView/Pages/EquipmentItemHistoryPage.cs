/*
 * Shows the activities an equipment item was used with as a list above a usage chart, and keeps
 * the two selections linked. The base page supplies the selected item, and OnSelectedItemsChanged
 * passes it to the list, the chart and the toolbar. Picking one activity in the list marks its
 * local start date on the chart. Selecting dates on the chart selects the latest activity before
 * the chosen start, and the ignoreControlChange flag stops that list change from echoing back into
 * the chart. Chart type and toolbar visibility are read from and written back to the history-page
 * preferences, which must be set through Preferences before those chart and banner events fire.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Preferences;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages
{
    partial class EquipmentItemHistoryPage : EquipmentItemsDetailPage
    {
        private DravoVanSoftware.SportTracks.Plugin.Equipment.Preferences.HistoryPagePreferences preferences;
        private DravoVanSoftware.SportTracks.UI.Controls.Chart.ChartTypeBannerController<DravoVanSoftware.SportTracks.UI.Controls.Chart.EquipmentUseChart.IEquipmentUseChartDataProvider> chartBannerController;
        /// <summary>
        /// True while the chart is pushing its selection into the list, so the list's selection
        /// event does not move the chart again.
        /// </summary>
        private bool ignoreControlChange;
        /// <summary>
        /// Designer height of the toolbar row, kept so the row can be restored after it has been
        /// collapsed to zero.
        /// </summary>
        private float chartToolsRowHeight;

        public EquipmentItemHistoryPage() :
            base(new Guid("1ee61f42-5adc-4440-b071-601e5e50f874"))
        {
            InitializeComponent();
            this.maximizeViewButton.CenterImage = CommonResources.Images.View2PaneLowerHalf16;
            // Must be read before anything hides the toolbar; the row is found from the toolbar's
            // cell rather than by a fixed index.
            chartToolsRowHeight = this.chartLayoutPanel.RowStyles[this.chartLayoutPanel.GetCellPosition(this.chartToolbar).Row].Height;

            this.chartToolbar.Chart = this.chart;
            chartBannerController = new DravoVanSoftware.SportTracks.UI.Controls.Chart.ChartTypeBannerController<DravoVanSoftware.SportTracks.UI.Controls.Chart.EquipmentUseChart.IEquipmentUseChartDataProvider>(this.chartBanner, chart);
            chartBannerController.AvailableChartTypes = DravoVanSoftware.SportTracks.UI.Controls.Chart.EquipmentUseChart.AllChartProviders;
            // These handlers write into preferences, so they rely on Preferences having been set
            // first.
            chartBannerController.ShowChartToolsChanged += (sender, e) => preferences.ShowChartTools = chartBannerController.ShowChartTools;
            this.activitiesList.DoubleClick += (sender, e) => ShowSelectedActivity();
            this.activitiesList.SelectedItemsChanged += (sender, e) => SetChartSelectionFromList();
            this.chart.SelectedDatesChanged += equipmentUseChart_SelectedDatesChanged;
            this.chart.TypeChanged += (sender, e) => preferences.ChartType = chart.Type;
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);

            this.activitiesList.ThemeChanged(visualTheme);
            this.chartPanel.ThemeChanged(visualTheme);
            this.chartPanel.BackColor = visualTheme.Window;
            chartBannerController.ThemeChanged(visualTheme);
            chart.ThemeChanged(visualTheme);
        }

        public override void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            base.UICultureChanged(culture);

            this.activitiesList.UICultureChanged(culture);
            chartBannerController.UICultureChanged(culture);
            chartToolbar.UICultureChanged(culture);
            chart.UICultureChanged(culture);
        }

        public override string PageName
        {
            get { return Properties.Resources.UI_Views_Equipment_EquipmentPage_History_Title; }
        }

        internal EquipmentPreferences Preferences
        {
            set
            {
                // Only the history-page section is kept. The stored chart type and tools flag are
                // applied before subscribing, so the page matches them without waiting for a
                // change notification.
                preferences = value.EquipmentView.HistoryPage;

                chart.Type = preferences.ChartType;
                this.ShowChartTools = preferences.ShowChartTools;
                preferences.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Preferences_PropertyChanged);

                // These controllers tie the list's settings and the splitter's "Height" to the
                // history list preferences.
                new DravoVanSoftware.SportTracks.Controller.ConfiguredTreeListPreferencesController(this.activitiesList, value.EquipmentView.HistoryPage.List);
                new DravoVanSoftware.SportTracks.Controller.SplitContainerController(this.mainSplitContainer, value.EquipmentView.HistoryPage.List, "Height");
            }
        }

        #region Event handlers and related methods

        protected override void OnApplicationChanged()
        {
            this.activitiesList.DistanceUnits = this.DistanceUnits;
        }

        protected override void OnSystemPreferencesPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "DistanceUnits":
                    this.activitiesList.DistanceUnits = this.DistanceUnits;
                    break;
            }
        }

        protected override void OnSelectedItemsChanged()
        {
            base.OnSelectedItemsChanged();

            this.activitiesList.EquipmentItem = this.SelectedEquipmentItem;
            // The toolbar is usable only while an equipment item is selected.
            chartToolbar.Enabled = (this.SelectedEquipmentItem != null);
            chart.EquipmentItem = this.SelectedEquipmentItem;
        }

        protected override void RefreshControls()
        {
            // Do nothing here
        }

        #endregion

        private void Preferences_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ChartType":
                    chart.Type = preferences.ChartType;
                    break;
                case "ShowChartTools":
                    ShowChartTools = preferences.ShowChartTools;
                    break;
            }
        }

        bool ShowChartTools
        {
            set
            {
                chartBannerController.ShowChartTools = value;
                // Hiding collapses the toolbar row to zero height so the 100% chart row takes the
                // space; showing restores the saved height, which is 22 in the designer layout.
                this.chartLayoutPanel.RowStyles[this.chartLayoutPanel.GetCellPosition(this.chartToolbar).Row].Height = value
                    ? chartToolsRowHeight : 0;
            }
        }

        private void ShowSelectedActivity()
        {
            IActivity activity = SelectedActivity;
            if (activity != null)
            {
                // Opens the daily-activity view on this activity through a bookmark of the form
                // id=<reference id>.
                string Bookmark = "id=" + activity.ReferenceId;
                this.Application.ShowView(StandardViewIds.DailyActivity, Bookmark);
            }
        }

        private IActivity SelectedActivity
        {
            get
            {
                // Yields an activity only when exactly one is selected; none or several give null,
                // so double-click and chart sync then do nothing.
                IList<IActivity> activities = CollectionUtils.GetItemsOfType<IActivity>(this.activitiesList.SelectedItems);
                if (activities.Count == 1)
                {
                    return activities[0];
                }
                return null;
            }
        }

        private void SetChartSelectionFromList()
        {
            // Skips while the chart is itself setting the list selection, and when there is no
            // single selected activity.
            if (ignoreControlChange || SelectedActivity == null) return;

            // The start time is converted to the activity's local time before it is marked on the
            // chart.
            chart.SetSelectedDate(Data.Activity.LocalTime(SelectedActivity, SelectedActivity.StartTime));
        }

        #region Event handlers for controls
        private void equipmentUseChart_SelectedDatesChanged(object sender, DravoVanSoftware.SportTracks.UI.Controls.Chart.EquipmentUseChart.SelectedDatesChangedEventArgs e)
        {
            IEquipmentItem equipmentItem = this.SelectedEquipmentItem;
            if (equipmentItem == null) return;

            try
            {
                ignoreControlChange = true;

                object[] selection = null;
                // A From of DateTime.MinValue leaves selection null, which clears the list
                // selection.
                if (e.From != DateTime.MinValue)
                {
                    IActivity selectedActivity = null;
                    foreach (IActivity activity in equipmentItem.ActivitiesUsedWith)
                    {
                        DateTime time = Data.Activity.LocalTime(activity, activity.StartTime);
                        // Keeps the latest activity strictly before From: with activities at local
                        // 8 and 12 March and a From of 10 March, the 8 March one is chosen, while
                        // a From of 1 March finds none and clears the selection.
                        if (time < e.From && (selectedActivity == null
                            || time > Data.Activity.LocalTime(selectedActivity, selectedActivity.StartTime)))
                        {
                            selectedActivity = activity;
                            selection = new object[] { selectedActivity };
                        }
                    }
                }

                this.activitiesList.Selected = selection;
            }
            finally
            {
                // Reset in finally so an exception cannot leave list-to-chart syncing switched
                // off.
                ignoreControlChange = false;
            }
        }
        #endregion
    }
}
