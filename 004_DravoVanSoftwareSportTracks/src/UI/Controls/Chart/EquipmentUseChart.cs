/*
 * Plots how far or how long one equipment item has been used, as a running total by local calendar
 * date, and lets the user mark one day or drag out a date range. Setting EquipmentItem subscribes
 * to the item's change notifications, clears the marked day and refreshes the chart. AddDataSeries
 * asks the current provider (distance or hours) for cumulative points and draws them as one line.
 * A drag selection arrives through SelectData, is reduced to one earliest-to-latest date pair and
 * is passed on through SelectedDatesChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Plugin.Equipment;
using ZedGraph;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// Use of one equipment item over time: the distance or the time accumulated by the
    /// activities it was used with, by date. Dragging over the curve selects a date range, which
    /// is reported through SelectedDatesChanged.
    /// </summary>
    internal class EquipmentUseChart : ConfiguredChart<EquipmentUseChart.IEquipmentUseChartDataProvider>
    {
        /// <summary>
        /// One kind of use chart: its cumulative values by (local) date for an item.
        /// </summary>
        public interface IEquipmentUseChartDataProvider : IChartDataProvider
        {
            /// <summary>
            /// The providers here return one entry per date with use, in ascending date order, each
            /// holding the total up to and including that date; the list is empty when no activity
            /// gives a usable value.
            /// </summary>
            IList<KeyValuePair<DateTime, double>> GetCumulativeData(IEquipmentItem item);
        }

        public class SelectedDatesChangedEventArgs : EventArgs
        {
            public DateTime From;
            public DateTime To;

            public SelectedDatesChangedEventArgs(DateTime from, DateTime to)
            {
                From = from;
                To = to;
            }
        }

        public delegate void SelectedDatesChangedHandler(object sender, SelectedDatesChangedEventArgs e);

        /// <summary>
        /// Shared by every chart instance; index 0, distance, is the kind a new chart starts with.
        /// </summary>
        private static readonly IEquipmentUseChartDataProvider[] allChartProviders =
            new IEquipmentUseChartDataProvider[] { new DistanceTime(), new TimeTime() };

        private IEquipmentItem equipmentItem;
        /// <summary>
        /// DateTime.MinValue stands for no marked day.
        /// </summary>
        private DateTime selectedDate = DateTime.MinValue;

        public EquipmentUseChart()
        {
            GraphPane.XAxis.Type = AxisType.Date;
            GraphPane.XAxis.Title.Text = "";
            GraphPane.YAxis.Scale.FormatAuto = true;
            Type = allChartProviders[0];
            SelectData += OnChartSelectData;
        }

        /// <summary>
        /// The chart kinds, distance first.
        /// </summary>
        public static IEquipmentUseChartDataProvider[] AllChartProviders
        {
            get { return allChartProviders; }
        }

        public event SelectedDatesChangedHandler SelectedDatesChanged;

        public IEquipmentItem EquipmentItem
        {
            get { return equipmentItem; }
            set
            {
                // Re-assigning the same item neither refreshes nor subscribes a second time.
                if (equipmentItem == value)
                    return;
                // Detaching from the previous item stops its changes from redrawing this chart.
                if (equipmentItem != null) equipmentItem.PropertyChanged -= OnEquipmentItemPropertyChanged;
                equipmentItem = value;
                if (equipmentItem != null) equipmentItem.PropertyChanged += OnEquipmentItemPropertyChanged;
                // A day marked for the previous item would be meaningless for the new one, so the
                // mark is cleared.
                selectedDate = DateTime.MinValue;
                RefreshData(true);
                RefreshChartContextMenu();
            }
        }

        // The curve follows the item's use as activities gain or lose it.
        private void OnEquipmentItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes leave the curve as it is.
            if (e.PropertyName == "ActivitiesUsedWith") RefreshData(true);
        }

        /// <summary>
        /// Marks one day on the curve; DateTime.MinValue clears the mark.
        /// </summary>
        public void SetSelectedDate(DateTime date)
        {
            // Dropping the time of day lets the mark span the whole day from midnight;
            // MinValue.Date is still MinValue, so passing it clears the mark.
            selectedDate = date.Date;
            RefreshSelectedRanges();
        }

        public override void SaveToImage()
        {
            // Without an item nothing is saved; otherwise the image is named after the item and
            // chart kind, joined by " - ".
            if (equipmentItem != null)
                SaveToImage(equipmentItem.Name + " - " + Type.Name);
        }

        protected override bool AddDataSeries(ZedGraphControl chart, Axis yAxis, IEquipmentUseChartDataProvider chartDataProvider)
        {
            // Returning false reports that no series was added, either for lack of an item or of
            // data.
            if (equipmentItem == null)
                return false;
            IList<KeyValuePair<DateTime, double>> data = chartDataProvider.GetCumulativeData(equipmentItem);
            if (data.Count == 0)
                return false;
            yAxis.Title.Text = chartDataProvider.ChartAxisLabel;
            PointPairList points = new PointPairList();
            foreach (KeyValuePair<DateTime, double> point in data)
                points.Add(new PointPair(new XDate(point.Key), point.Value));
            // The total carries on to today.
            if (data[data.Count - 1].Key < DateTime.Today)
                points.Add(new PointPair(new XDate(DateTime.Today), data[data.Count - 1].Value));
            AddGraphCurveItem(yAxis, ChartDataSeriesType.Line, points, Color.FromArgb(0, 102, 204));
            return true;
        }

        protected override void RefreshSelectedRanges()
        {
            foreach (CurveItem curve in GraphPane.CurveList)
            {
                curve.ClearSelectedRange();
                if (selectedDate != DateTime.MinValue)
                {
                    // XLDate counts days, so adding 1 makes the selected range cover exactly the
                    // marked day.
                    float day = (float)new XDate(selectedDate).XLDate;
                    curve.AddSelectedRange(day, day + 1, GraphPane);
                }
            }
            Invalidate();
        }

        protected override void RefreshChartContextMenu()
        {
            if (equipmentItem == null)
                ContextMenuStrip = null;
            else
                base.RefreshChartContextMenu();
        }

        private void OnChartSelectData(object sender, ZedGraphControl.SelectDataEventArgs e)
        {
            // If nothing valid is selected, both ends stay MinValue and listeners receive that
            // pair as an empty selection.
            DateTime from = DateTime.MinValue, to = DateTime.MinValue;
            if (e.Curve != null && e.Curve.Selection().RangeSelection != null)
            {
                foreach (RangeSelection range in e.Curve.Selection().RangeSelection)
                {
                    // A range with a NaN end has no usable date and is skipped.
                    if (float.IsNaN(range.Min.X) || float.IsNaN(range.Max.X))
                        continue;
                    DateTime lower = new XDate((double)range.Min.X).DateTime;
                    DateTime upper = new XDate((double)range.Max.X).DateTime;
                    // The result spans all ranges together: ranges over days 3–5 and days 1–2 give
                    // from day 1 and to day 5.
                    if (from == DateTime.MinValue || lower < from)
                        from = lower;
                    if (upper > to)
                        to = upper;
                }
            }
            // The event is raised even when the selection is empty.
            if (SelectedDatesChanged != null)
                SelectedDatesChanged(this, new SelectedDatesChangedEventArgs(from, to));
        }

        /// <summary>
        /// Shared part of the providers: per local date the sum of the item's activities' values,
        /// accumulated in date order.
        /// </summary>
        private abstract class CumulativeProvider : IEquipmentUseChartDataProvider
        {
            public abstract string Id { get; }
            public abstract string Name { get; }
            public abstract string ChartAxisLabel { get; }

            /// <summary>
            /// Returning NaN leaves that activity out of the totals.
            /// </summary>
            protected abstract double ActivityValue(ActivityInfo info);

            public IList<KeyValuePair<DateTime, double>> GetCumulativeData(IEquipmentItem item)
            {
                // SortedList keeps the dates ascending, which the running total below depends on.
                SortedList<DateTime, double> byDate = new SortedList<DateTime, double>();
                foreach (IActivity activity in item.ActivitiesUsedWith)
                {
                    double value = ActivityValue(ActivityInfoCache.Instance.GetInfo(activity));
                    if (double.IsNaN(value))
                        continue;
                    // Activities are grouped by local calendar day, so two rides on one day add up
                    // to a single entry.
                    DateTime date = activity.StartTime.ToLocalTime().Date;
                    double sum;
                    // For a date not yet seen, TryGetValue leaves sum at 0.
                    byDate.TryGetValue(date, out sum);
                    byDate[date] = sum + value;
                }
                IList<KeyValuePair<DateTime, double>> result = new List<KeyValuePair<DateTime, double>>();
                double total = 0;
                // Daily sums of 10, 5 and 7 become the cumulative values 10, 15 and 22.
                foreach (KeyValuePair<DateTime, double> day in byDate)
                {
                    total += day.Value;
                    result.Add(new KeyValuePair<DateTime, double>(day.Key, total));
                }
                return result;
            }
        }

        private class DistanceTime : CumulativeProvider
        {
            public override string Id { get { return "DistanceTime"; } }
            public override string Name { get { return CommonResources.Text.LabelDistance; } }
            public override string ChartAxisLabel { get { return Name + " (" + Length.LabelAbbr(Units) + ")"; } }

            private static Length.Units Units
            {
                get
                {
                    // When no application is available, kilometres are used.
                    return EquipmentPlugin.Instance.Application != null
                        ? EquipmentPlugin.Instance.Application.SystemPreferences.DistanceUnits : Length.Units.Kilometer;
                }
            }

            protected override double ActivityValue(ActivityInfo info)
            {
                // Distances are stored in metres and shown in the user's preferred unit, which
                // also appears in the axis label.
                return Length.Convert(info.DistanceMeters, Length.Units.Meter, Units);
            }
        }

        private class TimeTime : CumulativeProvider
        {
            public override string Id { get { return "TimeTime"; } }
            public override string Name { get { return CommonResources.Text.LabelTime; } }
            public override string ChartAxisLabel { get { return Name + " (h)"; } }

            protected override double ActivityValue(ActivityInfo info)
            {
                // Time is plotted in hours, so a 90-minute activity adds 1.5.
                return info.Time.TotalHours;
            }
        }
    }
}
