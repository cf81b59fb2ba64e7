/*
 * Plots how much one equipment item has been used over calendar time, as a running total of
 * distance or of activity time across the activities it was used with. Assigning an item or
 * changing Type rebuilds the single data series inside a BeginUpdate/EndUpdate batch. That rebuild
 * sorts the activities by start time, takes the local date of the earliest one as the x origin,
 * and places each point at whole days since that origin plus the hour as a fraction of a day. The
 * stored origin is shared state: RefreshSelectedRanges uses it to turn the selected date into an x
 * value, and the nested ChartSelection uses it to turn a selected x range back into dates for
 * SelectedDatesChanged. The context menu is rebuilt after each data change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Chart.Formatter;
using DravoVanSoftware.SportTracks.Plugin.Equipment;
using DravoVanSoftware.SportTracks.UI.Forms;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// User control whose only child is a LineChart docked to fill it; every public action (zoom,
    /// save, copy, select) forwards to that chart.
    /// </summary>
    internal class EquipmentUseChart : UserControl
    {
        /// <summary>
        /// Has a single member, and every ChartType maps to it, so all selection and axis code
        /// treats x as days since xAxisOrigin.
        /// </summary>
        public enum XAxisTypes
        {
            Time,
        }

        /// <summary>
        /// None yields no title, no series colour and no points; DistanceTime plots running
        /// distance; TimeTime plots running activity time in seconds.
        /// </summary>
        public enum ChartType
        {
            None,
            DistanceTime,
            TimeTime,
        }

        /// <summary>
        /// Carries the dates converted from the chart's selected x range; both are
        /// DateTime.MinValue when nothing is selected or no origin is set.
        /// </summary>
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

        private System.ComponentModel.IContainer components;
        protected DravoVanSoftware.Common.Visuals.Chart.LineChart lineChart;
        /// <summary>
        /// Backing delegate for SelectedDatesChanged; ChartSelection invokes it directly after a
        /// selection changes.
        /// </summary>
        private SelectedDatesChangedHandler selectedDatesChanged = null;

        protected ITheme theme;

        protected IEquipmentItem equipmentItem = null;
        protected ChartType chartType = ChartType.DistanceTime;
        /// <summary>
        /// Maps a chart type to the right-hand axis that shows it; SetDataSeriesColors searches it
        /// for series not on the left axis, and CreateDataSeries replaces it with a fresh empty map
        /// on every rebuild.
        /// </summary>
        protected IDictionary<ChartType, IAxis> rightAxis = new Dictionary<ChartType, IAxis>();
        /// <summary>
        /// Local midnight of the earliest activity's date; DateTime.MinValue means no series has
        /// been built, and both the selection refresh and the date conversion skip their work in
        /// that case.
        /// </summary>
        private DateTime xAxisOrigin = DateTime.MinValue;
        /// <summary>
        /// Date highlighted as a single-point selection; it is kept across rebuilds and reapplied
        /// by RefreshSelectedRanges.
        /// </summary>
        private DateTime selectedDate = DateTime.MinValue;

        /// <summary>
        /// Set when Type changes so the next RefreshData fits the view to the new data; RefreshData
        /// clears it afterwards.
        /// </summary>
        private bool bAutozoomNextRefresh = false;
        /// <summary>
        /// Keeps the selection helper alive; it exists only to handle lineChart selection events.
        /// </summary>
        private ChartSelection chartSelection;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lineChart = new DravoVanSoftware.Common.Visuals.Chart.LineChart();
            this.SuspendLayout();
            // 
            // lineChart
            // 
            this.lineChart.BackColor = System.Drawing.Color.Transparent;
            this.lineChart.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
            this.lineChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lineChart.Location = new System.Drawing.Point(0, 0);
            this.lineChart.Name = "lineChart";
            this.lineChart.Size = new System.Drawing.Size(389, 243);
            this.lineChart.TabIndex = 0;
            this.Controls.Add(this.lineChart);
            this.Name = "ActivityChartBase";
            this.Size = new System.Drawing.Size(389, 243);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Order matters: ChartSelection subscribes to lineChart events in its constructor, so the
        /// chart must be created first.
        /// </summary>
        public EquipmentUseChart()
        {
            InitializeComponent();
            chartSelection = new ChartSelection(this);
        }

        public virtual string ChartTitle
        {
            // Built from the current item and chart type, so it follows the distance units setting
            // each time it is read.
            get { return ChartTitleForType(equipmentItem, chartType); }
        }

        [
        System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
        System.ComponentModel.Browsable(false)
        ]
        public ChartType Type
        {
            get { return chartType; }
            set
            {
                // Rebuilds only on a real change, and arms autozoom before refreshing so the
                // rebuilt series is fitted to the view.
                if (chartType != value)
                {
                    chartType = value;
                    bAutozoomNextRefresh = true;
                    RefreshData();
                }
            }
        }

        public XAxisTypes XAxisType
        {
            get
            {
                return XAxisTypeForChartType(chartType);
            }
        }

        /// <summary>
        /// Every case gives Time, including None, which falls through to the initial value.
        /// </summary>
        public static XAxisTypes XAxisTypeForChartType(ChartType chartType)
        {
            XAxisTypes xAxisType = XAxisTypes.Time;
            switch (chartType)
            {
                case ChartType.DistanceTime:
                case ChartType.TimeTime:
                    xAxisType = XAxisTypes.Time;
                    break;
            }
            return xAxisType;
        }

        /// <summary>
        /// Public form that always passes true for the x-axis-label flag.
        /// </summary>
        public static string ChartTitleForType(IEquipmentItem equipmentItem, ChartType chartType) { return ChartTitleForType(equipmentItem, chartType, true); }
        protected static string ChartTitleForType(IEquipmentItem equipmentItem, ChartType chartType, bool bXAxisLabel)
        {
            string chartTitle = "";

            XAxisTypes xAxisType = XAxisTypeForChartType(chartType);
            switch (chartType)
            {
                case ChartType.DistanceTime:
                    // DistanceTime titles append the user's distance unit name in parentheses to
                    // the total-use label.
                    return Properties.Resources.Common_Label_TotalUse + " (" + Length.LabelPlural(EquipmentPlugin.Instance.Application.SystemPreferences.DistanceUnits) + ")";
                case ChartType.TimeTime:
                    // chartTitle is still empty at this point, so the title is only the
                    // total-use-time label.
                    return Properties.Resources.Common_Label_TotalUseTime + chartTitle;
                default:
                    return "";
            }
        }

        public event SelectedDatesChangedHandler SelectedDatesChanged
        {
            // Add and remove are synchronized on the instance so concurrent subscriptions do not
            // lose handlers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { selectedDatesChanged += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { selectedDatesChanged -= value; }
        }

        /// <summary>
        /// The date is stored before the item is assigned so the setter's selection refresh uses
        /// it; if the same item is passed again the setter does nothing and the new date waits for
        /// the next refresh.
        /// </summary>
        public void SetEquipmentItem(IEquipmentItem equipmentItem, DateTime date)
        {
            selectedDate = date;
            EquipmentItem = equipmentItem;
        }

        /// <summary>
        /// Moves only the highlight, without rebuilding the series.
        /// </summary>
        public void SetSelectedDate(DateTime date)
        {
            bool bBeginUpdateSuccessful = true;
            try
            {
                bBeginUpdateSuccessful = lineChart.BeginUpdate();
                selectedDate = date;
                RefreshSelectedRanges();
            }
            finally
            {
                // EndUpdate runs only when BeginUpdate reported success, keeping the calls paired
                // even if the refresh throws.
                if (bBeginUpdateSuccessful)
                    lineChart.EndUpdate();
            }
        }

        /// <summary>
        /// Rebuilds the series, autozooms only when armed by a Type change, then reapplies the
        /// selected date, so a plain data refresh keeps the user's zoom.
        /// </summary>
        public void RefreshData()
        {
            bool bBeginUpdateSuccessful = true;
            try
            {
                bBeginUpdateSuccessful = lineChart.BeginUpdate();

                CreateDataSeries();

                if (bAutozoomNextRefresh)
                {
                    lineChart.AutozoomToData(true);
                }

                RefreshSelectedRanges();
                RestoreSavedChartSelections();

                bAutozoomNextRefresh = false;
            }
            finally
            {
                if (bBeginUpdateSuccessful)
                    lineChart.EndUpdate();
            }
            // The menu is rebuilt outside the update batch, after the series exist.
            RefreshChartContextMenu();
        }

        public void SaveToImage()
        {
            // Does nothing when no item is shown, because the default file name comes from the
            // item's name.
            if (equipmentItem == null) return;

            SaveChartImage saveImageForm = new SaveChartImage();
            saveImageForm.ThemeChanged(theme);
            saveImageForm.SetFilename(equipmentItem, ChartTitle);
            if (saveImageForm.ShowDialog() == DialogResult.OK)
            {
                // The pixel size is looked up by the size choice the user made in the dialog.
                lineChart.SaveImage(saveImageForm.ImageSizes[saveImageForm.ImageSize], saveImageForm.FileName, saveImageForm.ImageFormat);
            }
        }

        public void FitToWindow()
        {
            lineChart.AutozoomToData(false);
        }

        public void ZoomIn()
        {
            lineChart.ZoomIn();
        }

        public void ZoomOut()
        {
            lineChart.ZoomOut();
        }

        public void CopyToClipboard()
        {
            // Captures the chart at its current on-screen size into a 24-bit bitmap before placing
            // it on the clipboard.
            Bitmap image = new Bitmap(lineChart.Width, lineChart.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            lineChart.DrawToBitmap(image, new Rectangle(0, 0, image.Width - 0, image.Height - 0));
            Clipboard.SetImage(image);
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            lineChart.ThemeChanged(visualTheme);
            // The theme is kept for later dialogs, menus and rebuilds; SetDataSeriesColors returns
            // early until a theme has been set.
            theme = visualTheme;
            SetDataSeriesColors();
        }

        #region Protected methods

        /// <summary>
        /// Clears every series and right axis first, then adds the primary series only when the
        /// item has at least one activity; with no item the chart ends up empty.
        /// </summary>
        protected void CreateDataSeries()
        {
            IDictionary<ChartType, IAxis> newRightAxis = new Dictionary<ChartType, IAxis>();
            lineChart.DataSeries.Clear();
            lineChart.YAxisRight.Clear();

            if (equipmentItem != null && equipmentItem.ActivitiesUsedWith.Count > 0)
            {
                bool bResult;

                bResult = AddPrimaryDataSeries();
            }

            rightAxis = newRightAxis;

            SetDataSeriesColors();
        }

        /// <summary>
        /// Example: a selected date three days after the origin at 18:40 gives x = 3 + 18/24 =
        /// 3.75, since minutes are dropped. A date before the origin, an unset origin or an empty
        /// series gives NaN, which clears the selection.
        /// </summary>
        protected void RefreshSelectedRanges()
        {
            if (equipmentItem != null)
            {
                XAxisTypes xAxisType = XAxisType;
                switch (xAxisType)
                {
                    case XAxisTypes.Time:
                        {
                            foreach (ChartDataSeries dataSeries in lineChart.DataSeries)
                            {
                                float selectedX = float.NaN;
                                if (dataSeries.Points.Count > 0 && xAxisOrigin != DateTime.MinValue && selectedDate >= xAxisOrigin)
                                    selectedX = (float)(selectedDate.Date.Subtract(xAxisOrigin).TotalDays + selectedDate.Hour / 24.0f);
                                dataSeries.SetSelectedRange(selectedX, float.NaN);
                            }
                        }
                        break;
                }
            }
        }

        protected void RestoreSavedChartSelections()
        {
        }

        /// <summary>
        /// Assigning the same reference does nothing; a new item rebuilds the series and always
        /// autozooms, unlike RefreshData.
        /// </summary>
        protected IEquipmentItem EquipmentItem
        {
            get { return equipmentItem; }
            set
            {
                if (equipmentItem != value)
                {
                    equipmentItem = value;
                    bool bBeginUpdateSuccessful = true;
                    try
                    {
                        bBeginUpdateSuccessful = lineChart.BeginUpdate();
                        CreateDataSeries();
                        lineChart.AutozoomToData(true);
                        RefreshSelectedRanges();
                    }
                    finally
                    {
                        if (bBeginUpdateSuccessful)
                            lineChart.EndUpdate();
                    }
                    RefreshChartContextMenu();
                }
            }
        }

        protected bool AutozoomNextRefresh { set { bAutozoomNextRefresh = value; } }

        /// <summary>
        /// A new menu is built on each call using the current theme; with no item the chart has no
        /// context menu at all.
        /// </summary>
        protected void RefreshChartContextMenu()
        {
            if (equipmentItem != null)
            {
                lineChart.ContextMenuStrip = new STContextMenu(theme);
                lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Properties.Resources.Common_Action_FitToWindow, Properties.Resources.Image_16_CenterChart, new EventHandler(lineChart_ContextMenu_CenterChart)));
                lineChart.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Properties.Resources.Common_Action_SaveImage + "...", CommonResources.Images.Save16, new EventHandler(lineChart_ContextMenu_SaveImage)));
                lineChart.ContextMenuStrip.Items.Add(new ToolStripMenuItem(CommonResources.Text.ActionCopy, CommonResources.Images.DocumentCopy16, new EventHandler(lineChart_ContextMenu_Copy)));
            }
            else
            {
                lineChart.ContextMenuStrip = null;
            }
        }

        protected DateTime XAxisOrigin { get { return xAxisOrigin; } }

        /// <summary>
        /// Works out each series' chart type: series on the left axis take the current type, others
        /// are looked up in rightAxis. Series that match no type keep their existing line colour.
        /// </summary>
        protected void SetDataSeriesColors()
        {
            if (theme == null) return;

            ChartType chartType;
            Color axisColor;
            foreach (ChartDataSeries dataSeries in lineChart.DataSeries)
            {
                chartType = ChartType.None;
                if (dataSeries.ValueAxis == lineChart.YAxis)
                {
                    chartType = this.chartType;
                }
                else
                {
                    foreach (KeyValuePair<ChartType, IAxis> axis in rightAxis)
                    {
                        if (axis.Value == dataSeries.ValueAxis)
                        {
                            chartType = axis.Key;
                            break;
                        }
                    }
                }

                axisColor = dataSeries.LineColor;

                switch (chartType)
                {
                    case ChartType.DistanceTime:
                        axisColor = System.Drawing.Color.FromArgb(46, 52, 54);
                        break;
                    case ChartType.TimeTime:
                        axisColor = System.Drawing.Color.FromArgb(85, 87, 83);
                        break;
                }

                dataSeries.LineColor = axisColor;
                // The axis labels take the series colour so the axis can be matched to its line.
                dataSeries.ValueAxis.LabelColor = axisColor;

                if (dataSeries.ValueAxis == lineChart.YAxis)
                {
                    // Only left-axis series get a translucent area fill (alpha 60) and a stronger
                    // selection tint (alpha 130); right-axis series are drawn as slightly thicker
                    // lines instead.
                    dataSeries.FillColor = Color.FromArgb(60, axisColor);
                    dataSeries.SelectedColor = Color.FromArgb(130, axisColor);
                }
                else
                {
                    dataSeries.LineWidth = 1.5f;
                }
            }
        }
        #endregion

        #region Privates

        /// <summary>
        /// Keeps the selected x range the same on every series and reports it to
        /// SelectedDatesChanged subscribers as dates.
        /// </summary>
        private class ChartSelection
        {
            private EquipmentUseChart chart;

            private XAxisTypes xAxisType;
            private float xSelectionStart = float.NaN;
            private float xSelectionEnd = float.NaN;

            public ChartSelection(EquipmentUseChart chart)
            {
                this.chart = chart;
                chart.lineChart.SelectingData += new LineChart.SelectDataHandler(lineChart_SelectingData);
                chart.lineChart.SelectData += new DravoVanSoftware.Common.Visuals.Chart.LineChart.SelectDataHandler(lineChart_SelectData);
            }

            /// <summary>
            /// Runs while the user drags: the dragged series' range is copied to every other series
            /// inside one update batch, then the full SelectData handling runs so listeners see
            /// intermediate ranges too.
            /// </summary>
            private void lineChart_SelectingData(object sender, ChartBase.SelectDataEventArgs e)
            {
                xAxisType = chart.XAxisType;
                e.DataSeries.GetSelectedRange(out xSelectionStart, out xSelectionEnd);
                if (chart.lineChart.DataSeries.Count > 0)
                {
                    bool bBeginUpdateSuccessful = true;
                    try
                    {
                        bBeginUpdateSuccessful = chart.lineChart.BeginUpdate();
                        foreach (ChartDataSeries dataSeries in chart.lineChart.DataSeries)
                        {
                            if (dataSeries != e.DataSeries)
                            {
                                dataSeries.SetSelectedRange(xSelectionStart, xSelectionEnd);
                            }
                        }
                    }
                    finally
                    {
                        if (bBeginUpdateSuccessful)
                            chart.lineChart.EndUpdate();
                    }
                }

                lineChart_SelectData(sender, e);
            }

            /// <summary>
            /// With no series or no item the range is reset to NaN, which clears the selection on
            /// every series and reports MinValue dates.
            /// </summary>
            private void lineChart_SelectData(object sender, ChartBase.SelectDataEventArgs e)
            {
                if (e.DataSeries != null && chart.equipmentItem != null)
                {
                    e.DataSeries.GetSelectedRange(out xSelectionStart, out xSelectionEnd);
                }
                else
                {
                    xSelectionStart = float.NaN;
                    xSelectionEnd = float.NaN;
                }

                // Also clears the selected regions on all series, including the one the user
                // selected.
                SelectOtherDataSeries(xSelectionStart, xSelectionEnd, e.DataSeries);

                // Send events
                if (chart.selectedDatesChanged != null)
                {
                    DateTime from = DateTime.MinValue;
                    DateTime to = DateTime.MinValue;
                    // A NaN end means a single-point selection, so the end date equals the start.
                    // Example: start 2.5 with end NaN reports both dates as the origin plus two
                    // and a half days, noon of the third day.
                    if (chart.XAxisOrigin != DateTime.MinValue && !float.IsNaN(xSelectionStart))
                    {
                        float toDays = xSelectionStart;
                        if (!float.IsNaN(xSelectionEnd)) toDays = xSelectionEnd;
                        DateTime origin = chart.XAxisOrigin;
                        from = origin.AddDays(xSelectionStart);
                        to = chart.XAxisOrigin.AddDays(toDays);
                    }

                    chart.selectedDatesChanged(chart, new SelectedDatesChangedEventArgs(from, to));
                }
            }

            /// <summary>
            /// Records a single-point selection without touching the chart or raising the event.
            /// </summary>
            public void SetSelectedCategory(float categoryNum)
            {
                xSelectionStart = categoryNum;
                xSelectionEnd = float.NaN;

                xAxisType = chart.XAxisType;
            }

            /// <summary>
            /// Skips setting the range on the series that produced the selection, because it
            /// already holds it.
            /// </summary>
            private void SelectOtherDataSeries(float from, float to, ChartDataSeries selectedDataSeries)
            {
                if (chart.lineChart.DataSeries.Count > 0)
                {
                    bool bBeginUpdateSuccessful = true;
                    try
                    {
                        bBeginUpdateSuccessful = chart.lineChart.BeginUpdate();
                        foreach (ChartDataSeries dataSeries in chart.lineChart.DataSeries)
                        {
                            if (dataSeries != selectedDataSeries)
                            {
                                dataSeries.SetSelectedRange(from, to);
                            }
                            dataSeries.ClearSelectedRegions();
                        }
                    }
                    finally
                    {
                        if (bBeginUpdateSuccessful)
                            chart.lineChart.EndUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when no activity exists or no point was produced; in both cases no series
        /// is added. The origin is reset first so an earlier item's origin cannot remain.
        /// </summary>
        private bool AddPrimaryDataSeries()
        {
            xAxisOrigin = DateTime.MinValue;
            
            SortedList<DateTime, IActivity> activities = new SortedList<DateTime, IActivity>();
            foreach (IActivity activity in equipmentItem.ActivitiesUsedWith)
            {
                DateTime key = activity.StartTime;
                while (activities.ContainsKey(key)) key = key.AddTicks(1);
                activities.Add(key, activity);
            }
            if (activities.Count == 0) return false;

            // The earliest key is converted to local time and then truncated to its date, so x
            // values count days from local midnight.
            xAxisOrigin = activities.Keys[0].ToLocalTime().Date;


            ChartDataSeries dataSeries = new ChartDataSeries(lineChart, lineChart.YAxis);
            FillDataSeries(equipmentItem, activities, xAxisOrigin, dataSeries, chartType);

            if (dataSeries.Points.Count > 0)
            {
                lineChart.DataSeries.Add(dataSeries);
                XAxisTypes xAxisType = XAxisType;
                switch (xAxisType)
                {
                    case XAxisTypes.Time:
                        // Set X axis to days
                        lineChart.XAxis.Formatter = new DaysToDate(xAxisOrigin);
                        lineChart.XAxis.ChartLines = true;
                        break;
                }
                return true;
            }
            return false;
        }

        #endregion

        #region DataSeries Factory

        /// <summary>
        /// Produces a cumulative step series: one point per distinct x, holding the total up to and
        /// including every activity at that x. The value axis formatter and label are chosen by
        /// chart type and applied only when points were added.
        /// </summary>
        private static void FillDataSeries(
            IEquipmentItem equipmentItem,
            SortedList<DateTime, IActivity> activities,
            DateTime xAxisOrigin, 
            ChartDataSeries dataSeries,
            ChartType dataSeriesChartType)
        {
            XAxisTypes xAxisType = XAxisTypeForChartType(dataSeriesChartType);

            #region Chart Options and Value Axis
            dataSeries.ChartType = ChartDataSeries.Type.Line;

            IAxisFormatter valueAxisFormatter = new General();
            string valueAxisLabel = "";
            switch (dataSeriesChartType)
            {
                case ChartType.DistanceTime:
                    valueAxisLabel = CommonResources.Text.LabelDistance + " (" + Length.LabelPlural(EquipmentPlugin.Instance.Application.SystemPreferences.DistanceUnits) + ")";
                    dataSeries.ValueAxisLabel = ChartDataSeries.ValueAxisLabelType.Min;
                    break;
                case ChartType.TimeTime:
                    valueAxisLabel = CommonResources.Text.LabelTime;
                    valueAxisFormatter = new SecondsToTime();
                    dataSeries.ValueAxisLabel = ChartDataSeries.ValueAxisLabelType.Min;
                    break;
            }
            #endregion

            #region Add Data
            float prevX;
            switch (dataSeriesChartType)
            {
                case ChartType.DistanceTime:
                    {
                        Length.Units units = EquipmentPlugin.Instance.Application.SystemPreferences.DistanceUnits;
                        prevX = float.NaN;
                        // Distance starts from the item's extra kilometres, in metres, so the
                        // first point already includes use logged outside activities.
                        float distance = equipmentItem.ExtraKilometersUsed * 1000.0f;
                        #region Get data
                        foreach (KeyValuePair<DateTime, IActivity> kvp in activities)
                        {
                            // Time axis
                            DateTime startTime = kvp.Key.ToLocalTime();
                            // Activities starting within the same local hour share an x value and
                            // are merged into one point.
                            float currX = (float)(startTime.Date.Subtract(xAxisOrigin).TotalDays + startTime.Hour / 24.0f);
                            if (!float.IsNaN(prevX))
                            {
                                // A point is written only when x moves on, so the previous x gets
                                // the total that includes all of its activities. Example: 5 extra
                                // km and three 10 km activities at x 0.25, 0.25, 1.5 give points
                                // (0.25, 25) and (1.5, 35) in km.
                                if (currX != prevX)
                                {
                                    AddPoint(dataSeries.Points, prevX, (float)Length.Convert((double)distance, Length.Units.Meter, units));
                                }
                            }
                            prevX = currX;

                            // Value axis - distance
                            ActivityInfo info = DravoVanSoftware.Common.Data.Fitness.ActivityInfoCache.Instance.GetInfo(kvp.Value);
                            distance += (float)info.DistanceMeters;
                        }
                        // Writes the last x with the final total; with no activities prevX is
                        // still NaN and AddPoint skips it.
                        AddPoint(dataSeries.Points, prevX, (float)Length.Convert((double)distance, Length.Units.Meter, units));
                        #endregion
                    }
                    break;
                case ChartType.TimeTime:
                    {
                        prevX = float.NaN;
                        // Running time starts at zero; unlike distance, nothing is carried in from
                        // the item itself.
                        float timeSeconds = 0.0f;
                        #region Get data
                        foreach (KeyValuePair<DateTime, IActivity> kvp in activities)
                        {
                            // Time axis
                            DateTime startTime = kvp.Key.ToLocalTime();
                            float currX = (float)(startTime.Date.Subtract(xAxisOrigin).TotalDays + startTime.Hour / 24.0f);
                            if (!float.IsNaN(prevX))
                            {
                                if (currX != prevX)
                                {
                                    AddPoint(dataSeries.Points, prevX, timeSeconds);
                                }
                            }
                            prevX = currX;

                            // Value axis - time
                            ActivityInfo info = DravoVanSoftware.Common.Data.Fitness.ActivityInfoCache.Instance.GetInfo(kvp.Value);
                            // Seconds are accumulated as float and shown through SecondsToTime on
                            // the value axis.
                            timeSeconds += (float)info.Time.TotalSeconds;
                        }
                        AddPoint(dataSeries.Points, prevX, timeSeconds);
                        #endregion
                    }
                    break;
            }

            // An empty series leaves the axis formatter and label unchanged.
            if (dataSeries.Points.Count > 0)
            {
                dataSeries.ValueAxis.Formatter = valueAxisFormatter;
                dataSeries.ValueAxis.Label = valueAxisLabel;
            }
            #endregion
        }

        #endregion

        #region Add points to the data series
        /// <summary>
        /// Points are keyed by x, so a repeated x makes SortedList.Add throw; that is caught and
        /// only traced, keeping the first point. NaN coordinates are skipped silently.
        /// </summary>
        private static void AddPoint(SortedList<float, System.Drawing.PointF> points, float x, float y)
        {
            if (!float.IsNaN(x) && !float.IsNaN(y))
            {
                try
                {
                    points.Add(x, new PointF(x, y));
                }
                catch
                {
                    System.Diagnostics.Trace.WriteLine("Added a point to a chart that already exists");
                }
            }
        }
        #endregion

        #region Event Handlers
        private void lineChart_ContextMenu_SaveImage(object sender, EventArgs e)
        {
            SaveToImage();
        }

        private void lineChart_ContextMenu_CenterChart(object sender, EventArgs e)
        {
            FitToWindow();
        }

        private void lineChart_ContextMenu_Copy(object sender, EventArgs e)
        {
            CopyToClipboard();
        }
        #endregion

        #region SaveChartImage
        /// <summary>
        /// Static fields keep the last folder, size choice and custom size for later save dialogs
        /// in the same process.
        /// </summary>
        private class SaveChartImage : SaveImage
        {
            private static string lastFolder = null;
            private static ImageSizeType lastImageSize = ImageSizeType.Medium;
            private static Size customSize = new Size(1000, 600);

            public SaveChartImage()
            {
                // The first dialog defaults to the user's personal documents folder.
                if (lastFolder == null)
                    lastFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

                // The Custom entry is removed and re-added with the remembered custom size, then
                // the dictionary is assigned back to ImageSizes.
                IDictionary<ImageSizeType, Size> newImageSizes = ImageSizes;
                newImageSizes.Remove(ImageSizeType.Custom);
                ImageSizes.Add(ImageSizeType.Custom, customSize);
                ImageSizes = newImageSizes;

                ImageSize = lastImageSize;
            }

            public void SetFilename(IEquipmentItem equipmentItem, string chartDescription)
            {
                // The default name is the item's name with illegal path characters replaced by
                // '-', placed in the remembered folder.
                FileName = System.IO.Path.Combine(lastFolder, DravoVanSoftware.SportTracks.Util.PathUtils.ReplaceIllegalChars(equipmentItem.Name, '-'));
            }

            protected override bool ProcessOkButton()
            {
                // Settings are remembered only when the base dialog accepts OK, so a cancelled or
                // rejected save keeps the earlier choices.
                if (base.ProcessOkButton())
                {
                    lastFolder = System.IO.Path.GetDirectoryName(FileName);
                    lastImageSize = ImageSize;
                    customSize = CustomImageSize;
                    return true;
                }
                return false;
            }
        }
        #endregion
    }
}
