using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks;
using static DravoVanSoftware.SportTracks.Data.GroupedActivities;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using static DravoVanSoftware.SportTracks.UI.Controls.Chart.ActivityReportChartDataProviders;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart
{
   /// <summary>
   /// User controls displayed above the line charts in the activities report.
   /// The controls include a data type selector and group by selector.
   /// </summary>
   public partial class LineChartControls : ChartControlsBase
   {
      #region Private members
      /// <summary>
      /// Until a caller sets Data, the chart shows total distance.
      /// </summary>
      private IActivityReportChartDataProvider data = new TotalDistance(ChartDataSeriesType.Fill);
      private GroupBy groupBy = GroupBy.Week; // for backwards compatibility, default to week
      private IList<IActivityReportChartDataProvider> dataAvailable = new List<IActivityReportChartDataProvider>();
      private IList<GroupBy> groupByAvailable = new List<GroupBy>();
      private IDictionary<GroupBy, GroupByInfo> groupByLookup = new Dictionary<GroupBy, GroupByInfo>();
      #endregion

      #region Public methods

      public LineChartControls()
      {
         InitializeComponent();
         this.groupByButton.LeftImage = CommonResources.Images.Hierarchy16;
         this.dataButton.Click += new EventHandler(OnDataButtonClick);
         this.groupByButton.Click += new EventHandler(OnGroupByButtonClick);
         // Called after InitializeComponent because it sizes and labels the designer's buttons.
         RefreshControls();
      }

      public override void UICultureChanged(System.Globalization.CultureInfo culture)
      {
         base.UICultureChanged(culture);

         // Set after the base call, which itself refreshes the controls.
         this.dataLabel.Text = CommonResources.Text.LabelData + ":";
      }

      public override void ThemeChanged(ITheme visualTheme)
      {
         base.ThemeChanged(visualTheme);

         this.dataLabel.ForeColor = visualTheme.ControlText;
      }

      /// <summary>
      /// The chart provider to show data for
      /// </summary>
      internal IActivityReportChartDataProvider Data
      {
         get
         {
            return data;
         }
         set
         {
            // Reference comparison: assigning the same instance raises no DataChanged. The event
            // fires for any real change, including code assignments.
            if (data == value)
               return;

            data = value;
            // Refreshed before the event so handlers see the updated button text.
            RefreshControls();

            if (DataChanged != null)
               DataChanged(this, new EventArgs());
         }
      }

      /// <summary>
      /// How to group all the chart data when displayed
      /// </summary>
      /// <remarks>
      /// Not all groupings make sense for a time interval chart, so only a small subset
      /// are allowed
      /// </remarks>
      internal GroupBy GroupBy
      {
         get
         {
            return groupBy;
         }
         set
         {
            // Reassigning the current value raises no GroupByChanged.
            if (groupBy == value)
               return;

            groupBy = value;
            RefreshControls();

            if (GroupByChanged != null)
               GroupByChanged(this, new EventArgs());
         }
      }

      /// <summary>
      /// The data that's available to display
      /// </summary>
      internal IList<IActivityReportChartDataProvider> DataAvailable
      {
         set
         {
            // we are assuming we can keep this list and not clone it
            dataAvailable = value;
            RefreshControls();
         }
      }

      /// <summary>
      /// Event to notify that the data provider was changed by the user
      /// </summary>
      public event EventHandler DataChanged;
      /// <summary>
      /// Event to notify that the group by was changed by the user
      /// </summary>
      public event EventHandler GroupByChanged;

      #endregion

      #region UI Methods

      protected override void RefreshControls()
      {
         if (IsDisposed)
            return;

         RefreshDataButtonWidth();
         // Must run before the width and text lookups below, since it rebuilds groupByLookup with
         // the current culture's labels.
         RefreshGroupByAvailable();
         RefreshGroupByButtonWidth();

         dataButton.Text = data != null ? data.FullName : "";
         // A groupBy outside the five registered values leaves the button blank.
         GroupByInfo groupByInfo = groupByLookup.ContainsKey(groupBy) ? groupByLookup[groupBy] : null;
         groupByButton.Text = groupByInfo != null ? groupByInfo.Text : "";
      }

      private void RefreshDataButtonWidth()
      {
         tableLayoutPanel.ColumnStyles[tableLayoutPanel.GetColumn(dataButton)].Width = CalculateButtonWidth(dataButton, dataAvailable);
      }

      private void RefreshGroupByAvailable()
      {
         // Both collections are cleared first because AddGroupByAvailable uses Dictionary.Add,
         // which throws on a duplicate key.
         groupByAvailable.Clear();
         groupByLookup.Clear();
         // Call order is the menu order. None is shown as Activity and YearMonth as Year.
         AddGroupByAvailable(GroupBy.None, new GroupByInfo(GroupBy.None.ToString(), CommonResources.Text.LabelActivity, false));
         AddGroupByAvailable(GroupBy.Day, new GroupByInfo(GroupBy.Day.ToString(), CommonResources.Text.LabelDay, true));
         AddGroupByAvailable(GroupBy.Week, new GroupByInfo(GroupBy.Week.ToString(), CommonResources.Text.LabelWeek, true));
         AddGroupByAvailable(GroupBy.Month, new GroupByInfo(GroupBy.Month.ToString(), CommonResources.Text.LabelMonth, true));
         AddGroupByAvailable(GroupBy.YearMonth, new GroupByInfo(GroupBy.YearMonth.ToString(), CommonResources.Text.LabelYear, true));
      }

      private void RefreshGroupByButtonWidth()
      {
         tableLayoutPanel.ColumnStyles[tableLayoutPanel.GetColumn(groupByButton)].Width = CalculateButtonWidth(groupByButton, groupByLookup.Values);
      }

      private void OnDataButtonClick(object sender, EventArgs e)
      {
         OpenDataProviderMenu(dataButton, data, dataAvailable, delegate(IActivityReportChartDataProvider selected)
         {
            Data = selected;
         });
      }

      private void OnGroupByButtonClick(object sender, EventArgs e)
      {
         GroupByInfo selectedItem = null;
         // When groupBy is not in the lookup, the menu opens with nothing checked.
         if (groupByLookup.ContainsKey(groupBy))
         {
            selectedItem = groupByLookup[groupBy];
         }
         OpenGroupByMenu<GroupBy>(this.groupByButton, selectedItem, this.groupByAvailable, this.groupByLookup, delegate(GroupBy selected)
         {
            // Going through the property raises GroupByChanged only if the choice differs.
            this.GroupBy = selected;
         });
      }

      private void AddGroupByAvailable(GroupBy groupBy, GroupByInfo info)
      {
         // Both collections must stay in step: the menu iterates groupByAvailable and resolves
         // labels from groupByLookup.
         groupByAvailable.Add(groupBy);
         groupByLookup.Add(groupBy, info);
      }

      #endregion
   }
}
