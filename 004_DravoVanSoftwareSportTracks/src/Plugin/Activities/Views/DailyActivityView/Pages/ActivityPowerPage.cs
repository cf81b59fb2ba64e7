/*
 * Drives the power page of the daily activity view: two text boxes for average and maximum power,
 * a list of power zones, and a detail chart. The constructor binds the text boxes through
 * accessors and hooks zone-list events so the list refreshes and the chosen zone category is
 * stored in the application display options. SelectedZoneCategory reads that stored choice first
 * and falls back to the logbook's first power zone category, and both the list and the
 * per-activity zone info depend on it. When SelectedActivity is null but AllSelectedActivities is
 * non-empty, RefreshControls fills the boxes from a totals row instead.
 */
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Plugin.Activities.Preferences;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages
{
   internal class ActivityPowerPage : ActivityZoneTreeChartPage
   {
      public ActivityPowerPage()
         : base(new System.Guid("8341dcc6-579f-49d0-ac79-f5cfad328cd6"))
      {
         InitializeComponent();

         // Models are passed as null here. Each accessor's DoGetModelValue reads from
         // ActivityInfoCache only once Model is an IActivity, and otherwise falls back to the base
         // read of the named entered property.
         modelAccessors = new IControlModelAccessor[] { new ActivityAvgPowerAccessor(avgPowerTextBox, null, "AveragePowerWattsEntered"),
                                                        new ActivityMaxPowerAccessor(maxPowerTextBox, null, "MaximumPowerWattsEntered") };

         allLabelControls = new Label[] { avgPowerLabel, maxPowerLabel };
         allDataControls = new Control[] { avgPowerTextBox, maxPowerTextBox };
         allTextControls = new DravoVanSoftware.Common.Visuals.TextBox[] { avgPowerTextBox, maxPowerTextBox };
         zonesList.RangeTextProvider = new PowerRangeTextProvider();
         zonesList.VisibleChanged += delegate(object sender, System.EventArgs e) { RefreshTreeList(); };
         // The category is written to display options before RefreshTreeList runs, so later reads
         // of SelectedZoneCategory already return the new category.
         zonesList.ZoneCategoryChanged += delegate(object sender, System.EventArgs e) { Application.DisplayOptions.SelectedPowerZone = zonesList.ZoneCategory; RefreshTreeList(); };
         zonesList.SelectedItemsChanged += delegate(object sender, System.EventArgs e) { OnListSelectedItemsChanged(); };

         // Six standard chart providers are looked up by name: two for power over distance and
         // time, and four zone views.
         ConfigureChart(new IActivityDetailsChartDataProvider[] {
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("PowerDistance"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("PowerTime"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneSpeed"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneSpeedVsAverage"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneDistance"),
            ActivitiesPlugin.Instance.StandardDetailChartProviderForName("ZoneTime") });
        }

      #region Component Designer generated code
      private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.SplitContainer splitContainer;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
      private DravoVanSoftware.Common.Visuals.TextBox avgPowerTextBox;
      private System.Windows.Forms.Label maxPowerLabel;
      private DravoVanSoftware.Common.Visuals.TextBox maxPowerTextBox;
      private ZoneInfoList zonesList;
      protected DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.ActivityDetailChartWithBanner chart;
      private System.Windows.Forms.Label avgPowerLabel;

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.avgPowerTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.maxPowerLabel = new System.Windows.Forms.Label();
			this.maxPowerTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
			this.zonesList = new DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.ZoneInfoList();
			this.chart = new DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.ActivityDetailChartWithBanner();
			this.avgPowerLabel = new System.Windows.Forms.Label();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.tableLayoutPanel.SuspendLayout();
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
			this.splitContainer.Panel1.Controls.Add(this.tableLayoutPanel);
			this.splitContainer.Panel1MinSize = 60;
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.chart);
			this.splitContainer.Size = new System.Drawing.Size(400, 279);
			this.splitContainer.SplitterDistance = 128;
			this.splitContainer.SplitterWidth = 3;
			this.splitContainer.TabIndex = 0;
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.ColumnCount = 6;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 128F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 57F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 128F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 54F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.avgPowerLabel, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.avgPowerTextBox, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.maxPowerLabel, 3, 0);
			this.tableLayoutPanel.Controls.Add(this.maxPowerTextBox, 4, 0);
			this.tableLayoutPanel.Controls.Add(this.zonesList, 0, 1);
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 2;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(400, 128);
			this.tableLayoutPanel.TabIndex = 0;
			// 
			// avgPowerTextBox
			// 
			this.avgPowerTextBox.AcceptsReturn = false;
			this.avgPowerTextBox.AcceptsTab = false;
			this.avgPowerTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.avgPowerTextBox.BackColor = System.Drawing.Color.White;
			this.avgPowerTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.avgPowerTextBox.ButtonImage = null;
			this.avgPowerTextBox.Location = new System.Drawing.Point(128, 0);
			this.avgPowerTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.avgPowerTextBox.MaxLength = 32767;
			this.avgPowerTextBox.Multiline = false;
			this.avgPowerTextBox.Name = "avgPowerTextBox";
			this.avgPowerTextBox.PasswordChar = '\0';
			this.avgPowerTextBox.ReadOnly = false;
			this.avgPowerTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.avgPowerTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.avgPowerTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.avgPowerTextBox.Size = new System.Drawing.Size(54, 19);
			this.avgPowerTextBox.TabIndex = 2;
			this.avgPowerTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// maxPowerLabel
			// 
			this.maxPowerLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.maxPowerLabel.Location = new System.Drawing.Point(210, 3);
			this.maxPowerLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.maxPowerLabel.Name = "maxPowerLabel";
			this.maxPowerLabel.Size = new System.Drawing.Size(125, 14);
			this.maxPowerLabel.TabIndex = 3;
			this.maxPowerLabel.Text = "Max power:";
			// 
			// maxPowerTextBox
			// 
			this.maxPowerTextBox.AcceptsReturn = false;
			this.maxPowerTextBox.AcceptsTab = false;
			this.maxPowerTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.maxPowerTextBox.BackColor = System.Drawing.Color.White;
			this.maxPowerTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
			this.maxPowerTextBox.ButtonImage = null;
			this.maxPowerTextBox.Location = new System.Drawing.Point(338, 0);
			this.maxPowerTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.maxPowerTextBox.MaxLength = 32767;
			this.maxPowerTextBox.Multiline = false;
			this.maxPowerTextBox.Name = "maxPowerTextBox";
			this.maxPowerTextBox.PasswordChar = '\0';
			this.maxPowerTextBox.ReadOnly = false;
			this.maxPowerTextBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.maxPowerTextBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.maxPowerTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.maxPowerTextBox.Size = new System.Drawing.Size(54, 19);
			this.maxPowerTextBox.TabIndex = 4;
			this.maxPowerTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// zonesList
			// 
			this.zonesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.zonesList.BackColor = System.Drawing.Color.Transparent;
			this.zonesList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.ListShadow;
			this.zonesList.CheckBoxes = false;
			this.tableLayoutPanel.SetColumnSpan(this.zonesList, 6);
			this.zonesList.DefaultIndent = 15;
			this.zonesList.DefaultRowHeight = -1;
			this.zonesList.GroupBy = "";
			this.zonesList.HeaderRowHeight = 21;
			this.zonesList.Location = new System.Drawing.Point(0, 22);
			this.zonesList.Margin = new System.Windows.Forms.Padding(0);
			this.zonesList.MultiSelect = false;
			this.zonesList.Name = "zonesList";
			this.zonesList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Four;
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
			this.zonesList.Size = new System.Drawing.Size(400, 106);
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
			this.chart.TabIndex = 6;
			// 
			// avgPowerLabel
			// 
			this.avgPowerLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.avgPowerLabel.Location = new System.Drawing.Point(0, 3);
			this.avgPowerLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.avgPowerLabel.Name = "avgPowerLabel";
			this.avgPowerLabel.Size = new System.Drawing.Size(125, 14);
			this.avgPowerLabel.TabIndex = 1;
			this.avgPowerLabel.Text = "Avg power:";
			// 
			// ActivityPowerPage
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.splitContainer);
			this.Name = "ActivityPowerPage";
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.tableLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);

      }
      #endregion

      public override string PageName { get { return Properties.Resources.UI_Views_Activities_ActivityPage_Power_Title; } }


      public override void UICultureChanged(CultureInfo culture)
      {
         base.UICultureChanged(culture);
         // Labels are rebuilt from the shared resource text plus a colon, so they follow the new
         // UI culture.
         avgPowerLabel.Text = CommonResources.Text.LabelAvgPower + ":";
         maxPowerLabel.Text = CommonResources.Text.LabelMaxPower + ":";
      }
      protected override void RefreshControls()
      {
         base.RefreshControls();
         IActivity act = SelectedActivity;

         // With no single activity, the boxes show aggregates over every selected activity. If
         // that list is empty, the boxes keep whatever text they had.
         if (act == null)
         {
            IList<IActivity> actList = AllSelectedActivities;
            if (actList.Count > 0)
            {
               // A null category builds one totals row across the whole list, whatever categories
               // the activities belong to.
               GroupedActivities allActivities = GroupedActivities.CreateTotalsRow((IActivityCategory)null, actList);
               avgPowerTextBox.Text = TextUtils.ToString(allActivities.AveragePower, "0.0");
               // The max box takes the totals row's MaximumPower value.
               maxPowerTextBox.Text = TextUtils.ToString(allActivities.MaximumPower, "0.0");
            }
         }
      }

      protected override void OnSelectedItemsChanged()
      {
         base.OnSelectedItemsChanged();
         RefreshMenuGreyed();
      }


      protected override void OnActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         base.OnActivityPropertyChanged(sender, e);
         RefreshMenuGreyed();
      }

      protected override ZoneChartPagePreferences GetPagePreferences(ActivityPreferences preferences)
      {
         return preferences.DailyActivityView.PowerPage;
      }

      /// <summary>
      /// Formats a zone's range for the zone list by delegating to PowerZone.RangeText.
      /// </summary>
      class PowerRangeTextProvider : IToStringConverter<INamedLowHighZone>
      {
         public string ToString(INamedLowHighZone value)
         {
            return PowerZone.RangeText(value);
         }
      }

      private void RefreshMenuGreyed()
      {
         IActivity act = SelectedActivity;
         // Greys the menu only when an activity is selected and it has no power samples and both
         // entered power values are NaN or zero. For example, an empty track with average 0 and
         // max NaN is greyed, but an entered average of 200 is not. When no activity is selected,
         // the menu is never greyed.
         MenuGreyed = act != null && TimeDataSeries<float>.IsEmpty(act.PowerWattsTrack) && IsNaNOrZero(act.AveragePowerWattsEntered) && IsNaNOrZero(act.MaximumPowerWattsEntered);
      }

      protected override bool DataEntryEnabled(IActivity activity)
      {
         // Entry is allowed when the activity opts into entered data or has no recorded power
         // track (null or zero samples). A null activity always disables entry.
         return activity != null && (activity.UseEnteredData ||
                                     activity.PowerWattsTrack == null ||
                                     activity.PowerWattsTrack.Count == 0);
      }

      /// <summary>
      /// Empty input maps to 0, values below 0 are bounded by MinimumValue, and values are
      /// formatted to one decimal, so 212.34 shows as "212.3".
      /// </summary>
      class ActivityAvgPowerAccessor : TextBoxFloatModelAccessor
      {
         public ActivityAvgPowerAccessor(DravoVanSoftware.Common.Visuals.TextBox textBox, object model, string propertyName) : base(textBox, model, propertyName)
         {
            EmptyValue = 0;
            MinimumValue = 0;
            FormatString = "0.0";
         }

         protected override float DoGetModelValue()
         {
            // For an activity, the box shows the cached AveragePower from ActivityInfoCache rather
            // than the raw entered property named in the constructor.
            if (Model is IActivity)
            {
               return ActivityInfoCache.Instance.GetInfo((IActivity)Model).AveragePower;
            }
            return base.DoGetModelValue();
         }
      }

      class ActivityMaxPowerAccessor : TextBoxFloatModelAccessor
      {
         public ActivityMaxPowerAccessor(DravoVanSoftware.Common.Visuals.TextBox textBox, object model, string propertyName) : base(textBox, model, propertyName)
         {
            EmptyValue = 0;
            MinimumValue = 0;
            FormatString = "0.0";
         }

         protected override float DoGetModelValue()
         {
            if (Model is IActivity)
            {
               // Same as the average accessor, but shows the cached MaximumPower for activity
               // models.
               return ActivityInfoCache.Instance.GetInfo((IActivity)Model).MaximumPower;
            }
            return base.DoGetModelValue();
         }
      }

      protected override ZoneInfoList ZonesList { get { return zonesList; } }
      protected override ActivityDetailChartWithBanner Chart { get { return chart; } }
      protected override SplitContainer ListChartSplitContainer { get { return splitContainer; } }
      /// <summary>
      /// Yields null when no logbook is loaded, rather than failing on the dereference.
      /// </summary>
      protected override IZoneCategoryList LogbookZoneCategories { get { return Logbook != null ? Logbook.PowerZones : null; } }
      protected override IZoneCategory SelectedZoneCategory
      {
         get
         {
            // The order is the user's stored choice first, then the logbook's first power zone
            // category, then null when neither exists, such as an empty PowerZones list.
            if (Application != null && Application.DisplayOptions.SelectedPowerZone != null)
               return Application.DisplayOptions.SelectedPowerZone;
            if (Logbook != null && Logbook.PowerZones.Count > 0)
               return Logbook.PowerZones[0];
            return null;
         }
      }
      protected override ZoneCategoryInfo GetZoneCategoryInfo(IActivity activity)
      {
         IZoneCategory zones = SelectedZoneCategory;
         // Returns null if either the activity or the zone category is missing. Otherwise the
         // cache computes zone info for that activity against the chosen category.
         return activity == null || zones == null ? null : ActivityInfoCache.Instance.GetInfo(activity).PowerZoneInfo(zones);
      }
      protected override void OnDisplayOptionsPropertyChanged(string propertyName)
      {
         // Only a change to SelectedPowerZone resyncs the zone list and chart, and this happens
         // before the base handler runs. Other property names pass straight to the base.
         if (propertyName == "SelectedPowerZone")
         {
            ZonesList.ZoneCategory = SelectedZoneCategory;
            RefreshChart();
         }
         base.OnDisplayOptionsPropertyChanged(propertyName);
      }
   }
}
