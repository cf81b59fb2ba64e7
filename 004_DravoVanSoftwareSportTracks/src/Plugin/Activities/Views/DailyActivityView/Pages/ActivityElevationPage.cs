/*
 * Builds the elevation page of the daily activity view: a climb-zone list above a detail chart, in
 * a horizontal split container. The base ActivityZoneTreeChartPage does the shared work through
 * the overrides here, which supply the list, chart and splitter, the page preferences, and the
 * climb-zone data. The selected climb zone is kept in
 * Application.DisplayOptions.SelectedClimbZone. A category chosen in the list is written there.
 * When that display option changes, the list is synced back and the chart is redrawn. Zone figures
 * for each activity come from ActivityInfoCache, using the selected category.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Plugin.Activities.Preferences;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages
{
   class ActivityElevationPage : ActivityZoneTreeChartPage
   {
      private IContainer components;
      private SplitContainer splitContainer;
      private ZoneInfoList zonesList;
      protected ActivityDetailChartWithBanner chart;

      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
         this.splitContainer = new System.Windows.Forms.SplitContainer();
         this.zonesList = new DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.ZoneInfoList();
         this.chart = new DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.ActivityDetailChartWithBanner();
         this.splitContainer.Panel1.SuspendLayout();
         this.splitContainer.Panel2.SuspendLayout();
         this.splitContainer.SuspendLayout();
         this.SuspendLayout();
         // 
         // splitContainer
         // 
         this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
         this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
         this.splitContainer.Location = new System.Drawing.Point(0, 0);
         this.splitContainer.Name = "splitContainer";
         this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
         // 
         // splitContainer.Panel1
         // 
         this.splitContainer.Panel1.Controls.Add(this.zonesList);
         this.splitContainer.Panel1MinSize = 38;
         // 
         // splitContainer.Panel2
         // 
         this.splitContainer.Panel2.Controls.Add(this.chart);
         this.splitContainer.Size = new System.Drawing.Size(400, 279);
         this.splitContainer.SplitterDistance = 128;
         this.splitContainer.SplitterWidth = 3;
         this.splitContainer.TabIndex = 0;
         // 
         // zonesList
         // 
         this.zonesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.zonesList.BackColor = System.Drawing.Color.Transparent;
         this.zonesList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.Sunken;
         this.zonesList.CheckBoxes = false;
         this.zonesList.DefaultIndent = 15;
         this.zonesList.DefaultRowHeight = -1;
         this.zonesList.GroupBy = "";
         this.zonesList.HeaderRowHeight = 21;
         this.zonesList.Location = new System.Drawing.Point(0, 0);
         this.zonesList.Margin = new System.Windows.Forms.Padding(0);
         this.zonesList.MultiSelect = false;
         this.zonesList.Name = "zonesList";
         this.zonesList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.OneRow;
         this.zonesList.NumLockedColumns = 1;
         this.zonesList.RowAlternatingColors = true;
         this.zonesList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(51)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
         this.zonesList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
         this.zonesList.RowHotlightMouse = false;
         this.zonesList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
         this.zonesList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
         this.zonesList.RowSeparatorLines = true;
         this.zonesList.ShowLines = false;
         this.zonesList.ShowPlusMinus = false;
         this.zonesList.SimpleMultiSelect = false;
         this.zonesList.Size = new System.Drawing.Size(400, 128);
         this.zonesList.SortAscend = true;
         this.zonesList.SortColumn = "";
         this.zonesList.TabIndex = 5;
         // 
         // chart
         // 
         this.chart.Dock = System.Windows.Forms.DockStyle.Fill;
         this.chart.Location = new System.Drawing.Point(0, 0);
         this.chart.Name = "chart";
         this.chart.Size = new System.Drawing.Size(400, 148);
         this.chart.TabIndex = 9;
         // 
         // ActivityElevationPage
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
         this.Controls.Add(this.splitContainer);
         this.Name = "ActivityElevationPage";
         this.splitContainer.Panel1.ResumeLayout(false);
         this.splitContainer.Panel2.ResumeLayout(false);
         this.splitContainer.ResumeLayout(false);
         this.ResumeLayout(false);
      }

      /// <summary>
      /// The fixed Guid is passed to the base constructor. Controls must exist before the handlers
      /// below are attached, so InitializeComponent runs first.
      /// </summary>
      public ActivityElevationPage() : base(new Guid("6aa2fd45-6b12-406c-ba73-a70a985c1dc3"))
      {
         InitializeComponent();
         // Range cells in the zone list are formatted by ClimbZone.RangeText through the nested
         // converter.
         zonesList.RangeTextProvider = new ClimbRangeTextProvider();
         zonesList.VisibleChanged += delegate { RefreshTreeList(); };
         // The chosen category is stored in the display options, which SelectedZoneCategory reads
         // first, and then the tree list is rebuilt from it.
         zonesList.ZoneCategoryChanged += delegate
            {
               Application.DisplayOptions.SelectedClimbZone = zonesList.ZoneCategory;
               RefreshTreeList();
            };
         zonesList.SelectedItemsChanged += delegate { OnListSelectedItemsChanged(); };

         // Each chart type is looked up by name from the plugin, and the array is passed to
         // ConfigureChart in this order.
         ConfigureChart(new IActivityDetailsChartDataProvider[] {
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ElevationDistance"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ElevationTime"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("GradeDistance"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("GradeTime"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneElevationChange"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneSpeed"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneSpeedVsAverage"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneDistance"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneTime")
         });
      }

      public override string PageName
      {
         get { return Properties.Resources.UI_Views_Activities_ActivityPage_Elevation_Title; }
      }

      protected override ZoneChartPagePreferences GetPagePreferences(ActivityPreferences preferences)
      {
         return preferences.DailyActivityView.ElevationPage;
      }

      protected override ZoneInfoList ZonesList
      {
         get { return zonesList; }
      }

      protected override ActivityDetailChartWithBanner Chart
      {
         get { return chart; }
      }

      protected override SplitContainer ListChartSplitContainer
      {
         get { return splitContainer; }
      }

      protected override IZoneCategoryList LogbookZoneCategories
      {
         get
         {
            // Returns null when no logbook is loaded, so the base class gets no categories.
            if (Logbook == null)
            {
               return null;
            }
            return Logbook.ClimbZones;
         }
      }

      protected override IZoneCategory SelectedZoneCategory
      {
         get
         {
            // The lookup order is: the display option if it is set, otherwise the logbook's first
            // climb zone, otherwise null. For example, with no stored choice and a logbook holding
            // three climb zones, ClimbZones[0] is returned.
            if (Application != null && Application.DisplayOptions.SelectedClimbZone != null)
            {
               return Application.DisplayOptions.SelectedClimbZone;
            }
            else if (Logbook != null && Logbook.ClimbZones.Count > 0)
            {
               return Logbook.ClimbZones[0];
            }
            return null;
         }
      }

      protected override ZoneCategoryInfo GetZoneCategoryInfo(IActivity activity)
      {
         IZoneCategory selectedZoneCategory = SelectedZoneCategory;
         // Returns null when there is no activity or no category, so callers must accept a null
         // result.
         if (activity == null || selectedZoneCategory == null)
         {
            return null;
         }
         return ActivityInfoCache.Instance.GetInfo(activity).ClimbZoneInfo(selectedZoneCategory);
      }

      protected override void OnDisplayOptionsPropertyChanged(string propertyName)
      {
         // Only a change of SelectedClimbZone syncs the list and redraws the chart here. The base
         // handler still runs for every property, this one included.
         if (propertyName == "SelectedClimbZone")
         {
            ZonesList.ZoneCategory = SelectedZoneCategory;
            RefreshChart();
         }
         base.OnDisplayOptionsPropertyChanged(propertyName);
      }

      /// <summary>
      /// Adapts ClimbZone.RangeText to the converter interface that the zone list uses for its
      /// range text.
      /// </summary>
      private class ClimbRangeTextProvider : UI.IToStringConverter<INamedLowHighZone>
      {
         #region IToStringConverter<INamedLowHighZone> Members
         public string ToString(INamedLowHighZone value)
         {
            return Data.ClimbZone.RangeText(value);
         }
         #endregion
      }
   }
}
