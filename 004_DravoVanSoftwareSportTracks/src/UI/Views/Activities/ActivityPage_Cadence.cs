/*
 * Shows a cadence page for one activity: two text boxes for average and maximum cadence, a table
 * of cadence zones, and a chart, with the table and chart in a split container. Setting Activity
 * or calling RefreshPage reloads all three from the cached ActivityInfo and the selected cadence
 * zone category. Selections move between the table, the chart and the owning panel's route view.
 * The two flags bIgnoreRefresh and bIgnoreCtrlChange stop these updates from feeding back into
 * each other. Column layout, chart type, secondary charts and splitter height are read from and
 * written back to the plugin's CadencePageOptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Data;
using ZoneColumnIds = DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.ZoneInfoList.ColumnIds;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
   public class ActivityPage_Cadence : UserControl, IActivityDetailPage, IDialogPage, INotifyPropertyChanged
   {
      /// <summary>
      /// Builds the controls, wires every handler, and restores saved columns and chart choices
      /// before the first RefreshPage. Activity is still null here, so that first refresh shows
      /// empty text boxes and no zone rows.
      /// </summary>
      public ActivityPage_Cadence()
      {
         InitializeComponent();
         txtAvgCadence.Validated += new EventHandler(txtAvgCadence_Validated);
         txtMaxCadence.Validated += new EventHandler(txtMaxCadence_Validated);
         treeZones.LabelProvider = treeZonesLabelProvider;
         treeZones.RowDataRenderer = new Content.ZoneInfoRowDataRenderer(treeZones);
         // The columns are built before any activity is set, so AllColumns receives null here.
         // Column titles are updated again later by RefreshTreeColumnNames.
         ConfigureTreeColumns(Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.Columns, Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.NumLockedColumns);

         // Limits the chart's type menu to the two cadence charts and the two zone charts.
         chart.MenuCharts = new ActivityChartBase.ChartType[] {
            ActivityChartBase.ChartType.CadenceDistance,
            ActivityChartBase.ChartType.CadenceTime,
            ActivityChartBase.ChartType.ZoneDistance,
            ActivityChartBase.ChartType.ZoneTime
         };
         chart.Type = Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.ChartType;
         chart.SecondaryCharts = Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.SecondaryCharts;
         //When we create this, it will always be in this state (lazy-loaded)
         chart.ViewState = ViewPanel.PanelState.Panel2LowerHalf;
         chart.MaximizeViewButtonClick += new EventHandler(chart_MaximizeViewButtonClick);
         chart.ChartTypeChanged += new EventHandler(chart_ChartTypeChanged);
         chart.SecondaryChartsChanged += new EventHandler(chart_SecondaryChartsChanged);
         chart.SelectedDistanceChanged += new ActivityChartBase.SelectedDistanceChangedHandler(chart_SelectedDistanceChanged);
         chart.SelectedZonesChanged += new ActivityDetailChart.SelectedZonesChangedHandler(chart_SelectedZonesChanged);
         treeZones.ColumnResized += new TreeList.ColumnEventHandler(treeZones_ColumnResized);
         treeZones.SelectedChanged += new EventHandler(treeZones_SelectedChanged);


         this.Resize += new EventHandler(ActivityPage_Cadence_Resize);
         this.splitTableChart.SplitterMoved += new SplitterEventHandler(splitTableChart_SplitterMoved);

         // The page is made large before the saved splitter height is applied, so a height that is
         // taller than the designer size of 279 can still fit. The Resize handler later pulls it
         // back inside the real height.
         Size = new Size(1600, 1280);
         splitTableChart.SplitterDistance = Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.Height;

         PerformLayout();

         RefreshPage();
      }

      #region Public Properties

      #region IDetailPage Members

      public string PageName
      {
         get { return Properties.Resources.UI_Views_Activities_ActivityPage_Cadence_Title; }
      }

      public IPageStatus Status
      {
         get
         {
            return null;
         }
      }

      public string Title
      {
         get { return PageName; }
      }

      /// <summary>
      /// Returning true means the page never refuses to be hidden.
      /// </summary>
      public bool HidePage()
      {
         return true;
      }

      public Control CreatePageControl()
      {
         return this;
      }

      /// <summary>
      /// Bookmarks are ignored; the page's state depends only on the activity and the saved
      /// options.
      /// </summary>
      public void ShowPage(string bookmark)
      {
      }

      /// <summary>
      /// Keeps the theme so that context menus and the list settings dialog created later get the
      /// same colors.
      /// </summary>
      public void ThemeChanged(ITheme visualTheme)
      {
         theme = visualTheme;
         labelAvgCadence.ForeColor = visualTheme.ControlText;
         txtAvgCadence.ThemeChanged(visualTheme);
         labelMaxCadence.ForeColor = visualTheme.ControlText;
         txtMaxCadence.ThemeChanged(visualTheme);
         treeZones.ThemeChanged(visualTheme);
         chart.ThemeChanged(visualTheme);
      }

      /// <summary>
      /// Rebuilds the context menu too, because its item texts come from resources in the new
      /// culture.
      /// </summary>
      public void UICultureChanged(System.Globalization.CultureInfo culture)
      {
         labelAvgCadence.Text = CommonResources.Text.LabelAvgCadence + ":";
         labelMaxCadence.Text = CommonResources.Text.LabelMaxCadence + ":";
         RefreshTreeColumnNames();
         RefreshTreeContextMenu();
         chart.UICultureChanged(culture);
      }
      #endregion

      #region IDialogPage Members

      /// <summary>
      /// Does nothing when the same activity is set again. For a new one it refreshes the page and
      /// then hands the activity to the label provider. The rows are rebuilt after that, so their
      /// text is formatted with the new activity's units. The chart gets the zone category before
      /// SetActivity, and it gets the current zone selection with it.
      /// </summary>
      public IActivity Activity
      {
         set
         {
            if (activity != value)
            {
               activity = value;
               RefreshPage();
               treeZonesLabelProvider.Activity = value;
               RefreshTreeColumnNames();
               RefreshListRowData();
               if (activity != null)
               {
                  ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                  chart.ZoneCategory = info.CadenceZoneInfo(SelectedCadenceZone);
               }
               else
               {
                  chart.ZoneCategory = null;
               }
               chart.SetActivity(value, SelectedZone);
            }
         }
      }

      /// <summary>
      /// A validated handler sets bIgnoreRefresh while it writes an entered cadence into the
      /// activity. Any RefreshPage reached during that write returns here without changing the
      /// controls. The chart's selection is reset to the selected table zone, or to none, without
      /// notifying listeners, and then its data is redrawn.
      /// </summary>
      public void RefreshPage()
      {
         // Don't allow refreshing while ignoring refreshes
         if (bIgnoreRefresh)
            return;

         RefreshTextControls();
         RefreshTreeColumnNames();
         RefreshListRowData();
         chart.SetSelectedRanges(SelectedZone, false);
         if (activity != null)
         {
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            chart.ZoneCategory = info.CadenceZoneInfo(SelectedCadenceZone);
         }
         else
         {
            chart.ZoneCategory = null;
         }
         chart.RefreshData();
      }

      /// <summary>
      /// Receives the route's selection. A call made while this page is itself pushing a selection
      /// to the route is dropped by bIgnoreCtrlChange. A hidden page ignores the call entirely.
      /// </summary>
      public void OnRouteSelectedChanged(ActivityRouteSelectionInfo selectionInfo)
      {
         if (bIgnoreCtrlChange)
            return;

         if (Visible)
         {
            try
            {
               bIgnoreCtrlChange = true;
               // Clearing the table selection happens under the guard, so
               // treeZones_SelectedChanged does not send the zone ranges back to the chart and
               // route.
               treeZones.Selected = null;
               IValueRangeSeries<DateTime> times = selectionInfo.SelectedTimes;
               // Several separate time ranges are sent as a series; with zero or one range, the
               // overall span of the selection is used as a single range.
               if (times.Count > 1)
               {
                  chart.SetSelectedRanges(times, true);
               }
               else
               {
                  IValueRange<DateTime> range = selectionInfo.SelectionTimes;
                  chart.SetSelectedRange(range.Lower, range.Upper);
               }
            }
            finally
            {
               bIgnoreCtrlChange = false;
            }
         }
      }

      /// <summary>
      /// The owning panel receives selected distances from RefreshRouteSelectedDistances. It must
      /// be set before any selection on the table or chart is pushed to it.
      /// </summary>
      public ActivityDetailPagesPanel OwnerPanel
      {
         set { ownerPanel = value; }
      }
      #endregion
      #region IMultipleViewPage Members

      public event EventHandler MaximizeChartViewButtonClick;

      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public ViewPanel.PanelState ChartViewState
      {
         get
         {
            return chart.ViewState;
         }
         set
         {
            chart.ViewState = value;
         }
      }
      #endregion

      #region INotifyPropertyChanged Members

      public event PropertyChangedEventHandler PropertyChanged;

      #endregion

      #endregion

      #region Private Methods

      /// <summary>
      /// Make sure splitter is never say taller than the page
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void ActivityPage_Cadence_Resize(object sender, EventArgs e)
      {
         if (splitTableChart.SplitterDistance > splitTableChart.Height - 10)
         {
            splitTableChart.SplitterDistance = splitTableChart.Height - 10;
         }
      }

      /// <summary>
      /// Saves every splitter move so the next page created opens with the same table height.
      /// </summary>
      void splitTableChart_SplitterMoved(object sender, SplitterEventArgs e)
      {
         Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.Height = e.SplitY;
      }

      #region Text Controls

      /// <summary>
      /// Writes the typed average into the activity's entered average. Nothing is written when
      /// there is no logbook or activity, or when the box is read-only or disabled. Blank text
      /// becomes NaN and clears the entered value, and negative numbers are raised to 0. Text that
      /// float.Parse rejects under the current culture is swallowed by the empty catch, so the
      /// stored value stays unchanged. In every case the box is then rewritten from the stored
      /// value: "-5" shows "0.0", "87.26" shows "87.3", and bad text reverts to the previous value.
      /// </summary>
      private void txtAvgCadence_Validated(object sender, EventArgs e)
      {
         if (Logbook == null || activity == null || txtAvgCadence.ReadOnly || !txtAvgCadence.Enabled)
            return;

         try
         {
            bIgnoreRefresh = true;
            float avgCadence = float.NaN;
            if (txtAvgCadence.Text.Trim().Length > 0)
               avgCadence = Math.Max(0f, float.Parse(txtAvgCadence.Text));

            // NaN never equals NaN, so clearing a value that is already cleared still performs the
            // assignment.
            if (avgCadence != activity.AverageCadencePerMinuteEntered)
            {
               activity.AverageCadencePerMinuteEntered = avgCadence;
            }
         }
         catch
         {
         }
         finally
         {
            bIgnoreRefresh = false;
         }
         txtAvgCadence.Text = ValueToString(activity.AverageCadencePerMinuteEntered);
      }

      /// <summary>
      /// Works the same way as the average handler, but for the entered maximum cadence: blank
      /// clears it, negatives become 0, text that cannot be parsed is dropped, and the box then
      /// shows the stored value with one decimal.
      /// </summary>
      private void txtMaxCadence_Validated(object sender, EventArgs e)
      {
         if (Logbook == null || activity == null || txtMaxCadence.ReadOnly || !txtMaxCadence.Enabled)
            return;

         try
         {
            bIgnoreRefresh = true;
            float maxCadence = float.NaN;
            if (txtMaxCadence.Text.Trim().Length > 0)
               maxCadence = Math.Max(0f, float.Parse(txtMaxCadence.Text));

            if (maxCadence != activity.MaximumCadencePerMinuteEntered)
            {
               activity.MaximumCadencePerMinuteEntered = maxCadence;
            }         
         }
         catch
         {
         }
         finally
         {
            bIgnoreRefresh = false;
         }
         txtMaxCadence.Text = ValueToString(activity.MaximumCadencePerMinuteEntered);
      }
      #endregion

      #region Cadence Zones Table

      /// <summary>
      /// There is one provider per page, and it holds its own activity reference because the nested
      /// class cannot reach the page's fields.
      /// </summary>
      private ActivityCadenceZonesLabelProvider treeZonesLabelProvider = new ActivityCadenceZonesLabelProvider();
      /// <summary>
      /// Turns a ZoneInfo and a column id into cell text, using the activity's category for units.
      /// Anything that is not a ZoneInfo, and any row while no activity is set, gives an empty
      /// string.
      /// </summary>
      private class ActivityCadenceZonesLabelProvider : TreeList.DefaultLabelProvider
      {
         private IActivity activity;
         public override string GetText(object element, TreeList.Column column)
         {
            if (activity == null || !(element is ZoneInfo))
               return "";

            ZoneInfo info = (ZoneInfo)element;
            if (column.Id == ZoneColumnIds.ElevationChange)
            {
               double changeMeters = info.ElevationChangeMeters;
               // The sign is taken from the raw meters and the magnitude is converted separately.
               // A drop of 12 meters is therefore "-" followed by the absolute value in the
               // category's elevation units.
               string sign = changeMeters < 0 ? "-" : (changeMeters > 0 ? "+" : "");
               
               Length.Units elevUnits = activity.Category.ElevationUnits;
               return sign + Length.ToString(Math.Abs(Length.Convert(changeMeters, Length.Units.Meter, elevUnits)), elevUnits, "N" + Length.DefaultDecimalPrecision(elevUnits).ToString() + "u");
            }
            else if (column.Id == ZoneColumnIds.Range)
            {
               // The cast to object makes this a reference comparison, and it is true only for the
               // summary row, which is its own TotalInfo; that row has no range.
               return (object)info.TotalInfo == info ? "" : CadenceZone.RangeText(info.Zone);
            }
            else if(column.Id == ZoneColumnIds.Percent)
            {
               // Percent is a fraction. For example, 0.4567 becomes 45.67, which rounds to 45.7
               // and shows as "45.7 %".
               double percent = Math.Round(info.Percent * 100, 1);
               return percent.ToString("0.0") + " %";
            }
            else if (column.Id == ZoneColumnIds.Time)
            {
               return DravoVanSoftware.Common.Data.Measurement.Time.ToString(info.TotalTime);
            }
            else if (column.Id == ZoneColumnIds.Distance)
            {
               double distanceMeters = info.TotalDistanceMeters;
               // A NaN distance has no return in this branch, so it falls through to the base
               // provider's text.
               if (!double.IsNaN(distanceMeters))
               {
                  IActivityCategory category = activity.Category;
                  Length.Units distUnits = category.DistanceUnits;
                  return Length.ToString(Length.Convert(distanceMeters, Length.Units.Meter, distUnits), distUnits, "N" + Length.DefaultDecimalPrecision(distUnits).ToString() + "u");
               }
            }
            else if (column.Id == ZoneColumnIds.Speed)
            {
               return SportTracks.Util.TextUtils.ToSpeedText(info.TotalDistanceMeters, info.TotalTime, activity.Category.SpeedUnits, new Length(1, activity.Category.DistanceUnits));
            }
            else if (column.Id == ZoneColumnIds.SpeedVsAverage)
            {
               // The summary row covers the whole activity, so its speed compared with the average
               // is left blank.
               if ((object)info.TotalInfo == info)
               {
                  return "";
               }

               ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
               double activityTimeSec = activityInfo.Time.TotalSeconds;
               // Both times must be positive so that neither speed is divided by zero. Example: a
               // zone with 3000 m in 600 s runs at 5 m/s, and an activity with 10000 m in 2500 s
               // averages 4 m/s; both speeds go to ToSpeedChangeText with 2 decimals.
               if (activityTimeSec > 0 && info.TotalTime.TotalSeconds > 0)
               {
                  double infoSpeed = info.TotalDistanceMeters / info.TotalTime.TotalSeconds;
                  double activitySpeed = activityInfo.DistanceMeters / activityTimeSec;
                  return SportTracks.Util.TextUtils.ToSpeedChangeText(activitySpeed, infoSpeed, activity.Category.SpeedUnits, new Length(1, activity.Category.DistanceUnits), 2);
               }
               return "";
            }
            else if (column.Id == ZoneColumnIds.AverageHeartRate)
            {
               // The heart rate is shown in the form the system preferences choose, using the
               // logbook athlete for percentage types.
               return Data.HeartRatePercent.ToHeartRateText((float)info.AverageHeartRate, LogbookAthlete, HeartRatePercentType, false, true);
            }
            else if (column.Id == ZoneColumnIds.MaximumHeartRate)
            {
               return Data.HeartRatePercent.ToHeartRateText((float)info.MaximumHeartRate, LogbookAthlete, HeartRatePercentType, false, true);
            }


            return base.GetText(element, column);
         }

         public IActivity Activity
         {
            set { activity = value; }
         }
         #region Logbook Data Accessors

         /// <summary>
         /// These static accessors repeat the page's own accessors, because the provider has no
         /// reference to the page.
         /// </summary>
         private static ILogbook Logbook
         {
            get
            {
               return Plugin.Activities.ActivitiesPlugin.Instance.Application == null ? null : Plugin.Activities.ActivitiesPlugin.Instance.Application.Logbook;
            }
         }

         private static Data.HeartRatePercent.PercentTypes HeartRatePercentType
         {
            get
            {
               // When no application is set, the percent of maximum heart rate is used.
               return Plugin.Activities.ActivitiesPlugin.Instance.Application == null ? Data.HeartRatePercent.PercentTypes.PercentOfMax : (Data.HeartRatePercent.PercentTypes)((Data.Settings.SystemPreferences)(object)Plugin.Activities.ActivitiesPlugin.Instance.Application.SystemPreferences).AnalysisSettings.HeartRatePercentType;
            }
         }

         private static IAthlete LogbookAthlete
         {
            get
            {
               return (Logbook == null ? null : Logbook.Athlete);
            }
         }
         #endregion
      }

      /// <summary>
      /// Stores the new width on the saved column option with the same id. Only the first match is
      /// updated, and a column that has no option is ignored.
      /// </summary>
      void treeZones_ColumnResized(object sender, TreeList.ColumnEventArgs e)
      {
         if (e.Column != null)
         {
            foreach (Data.ListItemOptions columnOption in Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.Columns)
            {
               if (columnOption.Id == e.Column.Id)
               {
                  columnOption.Width = e.Column.Width;
                  break;
               }
            }
         }
      }

      /// <summary>
      /// A zone picked in the table marks its time ranges on the chart and notifies chart
      /// listeners. Passing NaN for the route means only the zone's own ranges are sent.
      /// </summary>
      void treeZones_SelectedChanged(object sender, EventArgs e)
      {
         if (bIgnoreCtrlChange)
            return;

         chart.SetSelectedRanges(SelectedZone, true);
         if (Visible)
         {
            RefreshRouteSelectedDistances(float.NaN, float.NaN);
         }
      }

      /// <summary>
      /// Opens the column chooser, listing every column available for the current activity. On OK,
      /// the saved column list and the locked-column count are replaced, and the table is rebuilt
      /// from them. Cancel changes nothing.
      /// </summary>
      private void treeZones_ContextMenu_ListSettings(object sender, EventArgs e)
      {
         IDictionary<string, IListColumnDefinition> allColumns = Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.AllColumns(activity);

         Common.Visuals.Forms.ListSettingsDialog dlg = new Common.Visuals.Forms.ListSettingsDialog();
         dlg.ThemeChanged(theme);
         dlg.AllowFixedColumnSelect = true;
         dlg.AvailableColumns = allColumns.Values;
         dlg.SelectedColumns = Data.ListItemOptions.ItemIds(Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.Columns);
         dlg.NumFixedColumns = Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.NumLockedColumns;

         if (dlg.ShowDialog() == DialogResult.OK)
         {
            Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.Columns = Data.ListItemOptions.NewItems(Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.Columns, dlg.SelectedColumns, allColumns.Values);
            Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.NumLockedColumns = dlg.NumFixedColumns;
            ConfigureTreeColumns(Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.Columns, Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.NumLockedColumns);
         }
      }
      #endregion

      #region Chart Handlers

      /// <summary>
      /// The menu item's Tag holds its zone category, as set in RefreshTreeContextMenu. The choice
      /// is stored in the application's display options, so it applies wherever SelectedCadenceZone
      /// is read. The menu is rebuilt to move the check mark, and then the page refreshes with the
      /// new zones.
      /// </summary>
      void treeZones_ContextMenu_ZoneCategory(object sender, EventArgs e)
      {
         ToolStripMenuItem item = (ToolStripMenuItem)sender;

         Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCadenceZone = (IZoneCategory)item.Tag;
         RefreshTreeContextMenu();
         RefreshPage();
      }

      /// <summary>
      /// Hides the table while the chart is in its lower-half state and shows it again in the
      /// lower-left state. In both cases the click is then forwarded to the page's own listeners.
      /// </summary>
      void chart_MaximizeViewButtonClick(object sender, EventArgs e)
      {
         ViewPanel.PanelState state = ChartViewState;
         if (state == ViewPanel.PanelState.Panel2LowerHalf)
         {
            splitTableChart.Panel1Collapsed = true;
         }
         else if (state == ViewPanel.PanelState.Panel3LowerLeft)
         {
            splitTableChart.Panel1Collapsed = false;
         }

         if (MaximizeChartViewButtonClick != null)
            MaximizeChartViewButtonClick(this, e);
      }

      void chart_ChartTypeChanged(object sender, EventArgs e)
      {
         ActivityChartBase.ChartType type = chart.Type;
         Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.ChartType = type;

         // Only charts with a category x axis plot zones, so the zone category is refreshed just
         // for those types. The new type is saved in every case.
         if(ActivityChartBase.XAxisTypeForChartType(type) == ActivityChartBase.XAxisTypes.Category)
         {
            if (activity != null)
            {
               ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
               chart.ZoneCategory = info.CadenceZoneInfo(SelectedCadenceZone);
            }
            else
            {
               chart.ZoneCategory = null;
            }
         }
      }

      void chart_SecondaryChartsChanged(object sender, EventArgs e)
      {
         Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.SecondaryCharts = chart.SecondaryCharts;
      }

      /// <summary>
      /// The table selection is cleared under the guard so treeZones_SelectedChanged does not
      /// overwrite the chart's new range. Because SelectedZone is then null, only the chart's start
      /// and end distances reach the route.
      /// </summary>
      void chart_SelectedDistanceChanged(object sender, ActivityChartBase.SelectedDistanceChangedEventArgs e)
      {
         // Clear selection in zones table
         try
         {
            bIgnoreCtrlChange = true;
            treeZones.Selected = null;
         }
         finally
         {
            bIgnoreCtrlChange = false;
         }

         // Now notify any listeners (like the route) on the selected distances
         RefreshRouteSelectedDistances(e.StartDistance, e.EndDistance);
      }

      /// <summary>
      /// The table allows a single selection, so only the first zone is selected. This runs without
      /// the guard, so treeZones_SelectedChanged then sends that zone's ranges back to the chart
      /// and the route.
      /// </summary>
      void chart_SelectedZonesChanged(object sender, ActivityDetailChart.SelectedZonesChangedEventArgs e)
      {
         if (e.Zones.Count > 0)
         {
            treeZones.Selected = new object[] { e.Zones[0] };
         }
         else
         {
            treeZones.Selected = null;
         }
      }
      #endregion
      #region Refresh

      /// <summary>
      /// The boxes show the computed values from ActivityInfo. The validated handlers, by contrast,
      /// write back the entered values.
      /// </summary>
      private void RefreshTextControls()
      {
         if (activity == null)
         {
            txtAvgCadence.Text = "";
            txtMaxCadence.Text = "";
         }
         else
         {
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            txtAvgCadence.Text = ValueToString(info.AverageCadence);
            txtMaxCadence.Text = ValueToString(info.MaximumCadence);
         }

         //cadence can be entered when cadence values were not collected, or the use entered flag is already checked
         txtAvgCadence.Enabled = activity != null && (activity.UseEnteredData || activity.CadencePerMinuteTrack == null || activity.CadencePerMinuteTrack.Count == 0);
         // Editing is allowed only when there is an activity and either it already uses entered
         // data or it has no recorded cadence track, whether the track is null or empty.
         txtMaxCadence.Enabled = activity != null && (activity.UseEnteredData || activity.CadencePerMinuteTrack == null || activity.CadencePerMinuteTrack.Count == 0);
      }

      /// <summary>
      /// A fresh menu is built on every call, so its items match the current theme, culture,
      /// logbook zones and selection. A zone submenu is added only when the logbook has more than
      /// one cadence zone category; each item in it is checked when it is the selected category.
      /// </summary>
      private void RefreshTreeContextMenu()
      {
         treeZones.ContextMenuStrip = new STContextMenu(theme);
         treeZones.ContextMenuStrip.Items.Add(Actions.TreeListActions.CopyTextToClipboard.MenuItem(treeZones));
         treeZones.ContextMenuStrip.Items.Add(new ToolStripSeparator());
         if (Logbook != null && Logbook.CadenceZones.Count > 1)
         {
            treeZones.ContextMenuStrip.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem[] zoneOptions = new ToolStripMenuItem[Logbook.CadenceZones.Count];
            for (int i = 0; i < Logbook.CadenceZones.Count; i++)
            {
               IZoneCategory zoneCategory = Logbook.CadenceZones[i];
               zoneOptions[i] = new ToolStripMenuItem(zoneCategory.Name, null, treeZones_ContextMenu_ZoneCategory);
               zoneOptions[i].Tag = zoneCategory;
               zoneOptions[i].Checked = SelectedCadenceZone == zoneCategory;
            }

            treeZones.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Properties.Resources.Common_Action_ShowZones, null, zoneOptions));
         }
         treeZones.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Properties.Resources.Common_Action_ListSettings, CommonResources.Images.Table16, treeZones_ContextMenu_ListSettings));
      }

      /// <summary>
      /// Rebuilds the table columns in the saved order and skips ids that are not defined for the
      /// activity. The first column shown is always left-aligned; the rest use their defined
      /// alignment. EndUpdate sits in finally so the table is not left frozen if a column fails to
      /// build.
      /// </summary>
      private void ConfigureTreeColumns(IList<Data.ListItemOptions> columns, int numLocked)
      {
         try
         {
            treeZones.BeginUpdate();

            treeZones.Columns.Clear();
            IDictionary<string, IListColumnDefinition> allColumns = Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.AllColumns(activity);
            bool first = true;
            foreach (Data.ListItemOptions option in columns)
            {
               if (allColumns.ContainsKey(option.Id))
               {
                  StringAlignment align = first ? StringAlignment.Near : allColumns[option.Id].Align;
                  TreeList.Column column = new TreeList.Column(allColumns[option.Id].Id, allColumns[option.Id].Text(option.Id), option.Width, align);
                  treeZones.Columns.Add(column);
                  first = false;
               }
            }
            treeZones.NumLockedColumns = numLocked;
         }
         finally
         {
            treeZones.EndUpdate();
         }
      }

      /// <summary>
      /// Updates only the header texts of the existing columns, since column definitions come from
      /// AllColumns(activity) and the culture; widths and order stay as they are.
      /// </summary>
      private void RefreshTreeColumnNames()
      {
         IDictionary<string, IListColumnDefinition> allColumns = Plugin.Activities.ActivitiesPlugin.Instance.CadencePageOptions.AllColumns(activity);
         foreach (TreeList.Column column in treeZones.Columns)
         {
            if (allColumns.ContainsKey(column.Id))
            {
               column.Text = allColumns[column.Id].Text(column.Id);
            }
         }
      }

      /// <summary>
      /// With no activity, the rows and selection are cleared. Otherwise the rows are the zone
      /// infos for the selected cadence zone category; there are no rows when no logbook or
      /// category gives any.
      /// </summary>
      private void RefreshListRowData()
      {
         if (activity == null)
         {
            treeZones.RowData = null;
            treeZones.Selected = null;
            return;
         }

         try
         {
            treeZones.BeginUpdate();

            ZoneCategoryInfo cadenceZoneInfo = null;
            if (activity != null && Logbook != null)
            {
               // Get cadence zones
               ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
               cadenceZoneInfo = info.CadenceZoneInfo(SelectedCadenceZone);
            }

            if (cadenceZoneInfo != null)
            {
               treeZones.RowData = cadenceZoneInfo.Zones;
            }
            else
            {
               treeZones.RowData = null;
            }
         }
         finally
         {
            treeZones.EndUpdate();
         }
      }

      /// <summary>
      /// Gathers the distances to highlight on the route. A chart range is included when both ends
      /// are numbers. Each time range of the selected zone is converted to meters by interpolating
      /// the distance track, and ranges whose ends have no interpolated value are dropped.
      /// sendWhole stays true unless at least one zone range is converted.
      /// </summary>
      private void RefreshRouteSelectedDistances(float start, float end)
      {
         bool sendWhole = true;
         IList<ValueRange<float>> selectedDistances = new List<ValueRange<float>>();
         if (!float.IsNaN(start) && !float.IsNaN(end))
         {
            selectedDistances.Add(new ValueRange<float>(start, end));
         }

         if (activity != null)
         {
            ZoneInfo selectedZone = SelectedZone;
            if (selectedZone != null)
            {
               ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
               INumericTimeDataSeries distances = info.ActualDistanceMetersTrack;
               foreach (IValueRange<DateTime> range in selectedZone.Times)
               {
                  ITimeValueEntry<float> startEntry = distances.GetInterpolatedValue(range.Lower);
                  ITimeValueEntry<float> endEntry = distances.GetInterpolatedValue(range.Upper);
                  if (startEntry != null && endEntry != null)
                  {
                     selectedDistances.Add(new ValueRange<float>(startEntry.Value, endEntry.Value));
                     sendWhole = false;
                  }
               }
            }
         }

         // The guard is set while the owner panel is told, so a selection it echoes back through
         // OnRouteSelectedChanged is ignored.
         try
         {
            bIgnoreCtrlChange = true;
            ownerPanel.RouteSelectedDistanceChanged(selectedDistances, sendWhole);
         }
         finally
         {
            bIgnoreCtrlChange = false;
         }
      }

      /// <summary>
      /// Raises PropertyChanged with the given property name when anyone is subscribed.
      /// </summary>
      private void OnPropertyChanged(string propertyName)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
      #endregion

      #endregion

      #region Private Properties

      /// <summary>
      /// Returns the first selected row as a ZoneInfo. It is null with no activity or no selection.
      /// </summary>
      private ZoneInfo SelectedZone
      {
         get
         {
            if(activity != null && treeZones.Selected != null && treeZones.Selected.Count > 0)
            {
               return (ZoneInfo)treeZones.Selected[0];
            }
            return null;
         }
      }

      #region Logbook Data Accessors

      private ILogbook Logbook
      {
         get
         {
            // Get from instance to guarantee we get most up-to-date
            return Plugin.Activities.ActivitiesPlugin.Instance.Application == null ? null : Plugin.Activities.ActivitiesPlugin.Instance.Application.Logbook;
         }
      }

      private Data.HeartRatePercent.PercentTypes HeartRatePercentType
      {
         get
         {
            return Plugin.Activities.ActivitiesPlugin.Instance.Application == null ? Data.HeartRatePercent.PercentTypes.PercentOfMax : (Data.HeartRatePercent.PercentTypes)((Data.Settings.SystemPreferences)(object)Plugin.Activities.ActivitiesPlugin.Instance.Application.SystemPreferences).AnalysisSettings.HeartRatePercentType;
         }
      }

      private IAthlete LogbookAthlete
      {
         get
         {
            return (Logbook == null ? null : Logbook.Athlete);
         }
      }

      /// <summary>
      /// Uses the category chosen in the display options, falling back to the logbook's first
      /// cadence zone category. The result is null when neither exists, and the zone info calls
      /// then receive null.
      /// </summary>
      private IZoneCategory SelectedCadenceZone
      {
         get
         {
            IZoneCategory cadenceZone = Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCadenceZone;
            if (cadenceZone == null && Logbook.CadenceZones.Count > 0)
            {
               // Try to get default zone
               cadenceZone = Logbook.CadenceZones[0];
            }
            return cadenceZone;
         }
      }
      #endregion

      #endregion

      #region Private Calculated Fields

      /// <summary>
      /// NaN means no value and gives an empty box. Any other value gets one decimal, so 92.04
      /// shows as "92.0".
      /// </summary>
      private static string ValueToString(float value)
      {
         return float.IsNaN(value) ? "" : value.ToString("0.0");
      }
      #endregion

      #region Private Fields
      private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.Label labelMaxCadence;
      private System.Windows.Forms.Label labelAvgCadence;
      private DravoVanSoftware.SportTracks.UI.Controls.ActivityDetailChartWithBanner chart;
      private DravoVanSoftware.Common.Visuals.TextBox txtAvgCadence;
      private DravoVanSoftware.Common.Visuals.TextBox txtMaxCadence;
      private System.Windows.Forms.SplitContainer splitTableChart;
      private DravoVanSoftware.Common.Visuals.TreeList treeZones;

      /// <summary>
      /// Null until ThemeChanged is first called.
      /// </summary>
      private ITheme theme;
      private IActivity activity;
      /// <summary>
      /// True only while a validated handler writes entered cadence to the activity; RefreshPage
      /// returns early while it is set.
      /// </summary>
      private bool bIgnoreRefresh;
      /// <summary>
      /// True while this page changes the table selection or notifies the route itself, so the
      /// handlers it would trigger return early.
      /// </summary>
      private bool bIgnoreCtrlChange;
      private ActivityDetailPagesPanel ownerPanel;

      #region IDisposable Members

      /// <summary>
      /// Disposes the designer component container when disposing, then the base control.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }
      #endregion

      /// <summary>
      /// Lays out the labels and text boxes above the zone table in the split container's top
      /// panel, with the chart filling the bottom panel. The top panel is fixed, so resizing the
      /// page gives or takes space from the chart. The top panel is also at least 60 pixels high.
      /// </summary>
      private void InitializeComponent()
      {
         this.labelMaxCadence = new System.Windows.Forms.Label();
         this.labelAvgCadence = new System.Windows.Forms.Label();
         this.chart = new DravoVanSoftware.SportTracks.UI.Controls.ActivityDetailChartWithBanner();
         this.txtAvgCadence = new DravoVanSoftware.Common.Visuals.TextBox();
         this.txtMaxCadence = new DravoVanSoftware.Common.Visuals.TextBox();
         this.splitTableChart = new System.Windows.Forms.SplitContainer();
         this.treeZones = new DravoVanSoftware.Common.Visuals.TreeList();
         this.splitTableChart.Panel1.SuspendLayout();
         this.splitTableChart.Panel2.SuspendLayout();
         this.splitTableChart.SuspendLayout();
         this.SuspendLayout();
         // 
         // labelMaxCadence
         // 
         this.labelMaxCadence.Location = new System.Drawing.Point(210, 3);
         this.labelMaxCadence.Name = "labelMaxCadence";
         this.labelMaxCadence.Size = new System.Drawing.Size(122, 14);
         this.labelMaxCadence.TabIndex = 2;
         this.labelMaxCadence.Text = "Max cadence:";
         // 
         // labelAvgCadence
         // 
         this.labelAvgCadence.Location = new System.Drawing.Point(0, 3);
         this.labelAvgCadence.Name = "labelAvgCadence";
         this.labelAvgCadence.Size = new System.Drawing.Size(122, 14);
         this.labelAvgCadence.TabIndex = 0;
         this.labelAvgCadence.Text = "Avg cadence:";
         // 
         // chart
         // 
         this.chart.Dock = System.Windows.Forms.DockStyle.Fill;
         this.chart.Location = new System.Drawing.Point(0, 0);
         this.chart.Name = "chart";
         this.chart.SecondaryCharts = new DravoVanSoftware.SportTracks.UI.Controls.ActivityDetailChart.SecondaryChartType[0];
         this.chart.ShowChartTools = true;
         this.chart.Size = new System.Drawing.Size(392, 148);
         this.chart.TabIndex = 8;
         this.chart.Type = DravoVanSoftware.SportTracks.UI.Controls.ActivityChartBase.ChartType.SpeedTime;
         this.chart.ZoneCategory = null;
         // 
         // txtAvgCadence
         // 
         this.txtAvgCadence.AcceptsReturn = false;
         this.txtAvgCadence.AcceptsTab = false;
         this.txtAvgCadence.BackColor = System.Drawing.Color.White;
         this.txtAvgCadence.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
         this.txtAvgCadence.ButtonImage = null;
         this.txtAvgCadence.Location = new System.Drawing.Point(128, 0);
         this.txtAvgCadence.Multiline = false;
         this.txtAvgCadence.Name = "txtAvgCadence";
         this.txtAvgCadence.ReadOnly = false;
         this.txtAvgCadence.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtAvgCadence.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtAvgCadence.Size = new System.Drawing.Size(54, 19);
         this.txtAvgCadence.TabIndex = 1;
         this.txtAvgCadence.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
         // 
         // txtMaxCadence
         // 
         this.txtMaxCadence.AcceptsReturn = false;
         this.txtMaxCadence.AcceptsTab = false;
         this.txtMaxCadence.BackColor = System.Drawing.Color.White;
         this.txtMaxCadence.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
         this.txtMaxCadence.ButtonImage = null;
         this.txtMaxCadence.Location = new System.Drawing.Point(338, 0);
         this.txtMaxCadence.Multiline = false;
         this.txtMaxCadence.Name = "txtMaxCadence";
         this.txtMaxCadence.ReadOnly = false;
         this.txtMaxCadence.ReadOnlyColor = System.Drawing.SystemColors.Control;
         this.txtMaxCadence.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
         this.txtMaxCadence.Size = new System.Drawing.Size(54, 19);
         this.txtMaxCadence.TabIndex = 3;
         this.txtMaxCadence.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
         // 
         // splitTableChart
         // 
         this.splitTableChart.Dock = System.Windows.Forms.DockStyle.Fill;
         this.splitTableChart.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
         this.splitTableChart.Location = new System.Drawing.Point(0, 0);
         this.splitTableChart.Name = "splitTableChart";
         this.splitTableChart.Orientation = System.Windows.Forms.Orientation.Horizontal;
         // 
         // splitTableChart.Panel1
         // 
         this.splitTableChart.Panel1.Controls.Add(this.treeZones);
         this.splitTableChart.Panel1.Controls.Add(this.labelAvgCadence);
         this.splitTableChart.Panel1.Controls.Add(this.txtMaxCadence);
         this.splitTableChart.Panel1.Controls.Add(this.labelMaxCadence);
         this.splitTableChart.Panel1.Controls.Add(this.txtAvgCadence);
         this.splitTableChart.Panel1MinSize = 60;
         // 
         // splitTableChart.Panel2
         // 
         this.splitTableChart.Panel2.Controls.Add(this.chart);
         this.splitTableChart.Size = new System.Drawing.Size(392, 279);
         this.splitTableChart.SplitterDistance = 128;
         this.splitTableChart.SplitterWidth = 3;
         this.splitTableChart.TabIndex = 9;
         // 
         // treeZones
         // 
         this.treeZones.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.treeZones.BackColor = System.Drawing.Color.Transparent;
         this.treeZones.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.FlatBorder;
         this.treeZones.CheckBoxes = false;
         this.treeZones.DefaultIndent = 15;
         this.treeZones.DefaultRowHeight = -1;
         this.treeZones.HeaderRowHeight = 21;
         this.treeZones.Location = new System.Drawing.Point(0, 23);
         this.treeZones.MultiSelect = false;
         this.treeZones.Name = "treeZones";
         this.treeZones.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Auto;
         this.treeZones.NumLockedColumns = 0;
         this.treeZones.RowAlternatingColors = true;
         this.treeZones.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(94)))), ((int)(((byte)(168)))));
         this.treeZones.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
         this.treeZones.RowHotlightMouse = false;
         this.treeZones.RowSelectedColor = System.Drawing.SystemColors.Highlight;
         this.treeZones.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
         this.treeZones.RowSeparatorLines = true;
         this.treeZones.ShowLines = false;
         this.treeZones.ShowPlusMinus = false;
         this.treeZones.Size = new System.Drawing.Size(392, 104);
         this.treeZones.TabIndex = 5;
         // 
         // ActivityPage_Cadence
         // 
         this.Controls.Add(this.splitTableChart);
         this.MinimumSize = new System.Drawing.Size(392, 100);
         this.Name = "ActivityPage_Cadence";
         this.Size = new System.Drawing.Size(392, 279);
         this.splitTableChart.Panel1.ResumeLayout(false);
         this.splitTableChart.Panel2.ResumeLayout(false);
         this.splitTableChart.ResumeLayout(false);
         this.ResumeLayout(false);
      }

      #endregion
   }
}
