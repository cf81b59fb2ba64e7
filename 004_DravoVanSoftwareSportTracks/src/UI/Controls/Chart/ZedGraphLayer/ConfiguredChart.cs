/*
 * Draws a ZedGraph chart from a main data provider on the left value axis and any valid secondary
 * providers, each on its own right-hand axis, and offers zoom, fit, image export and clipboard
 * copy. Setting Type or SecondaryTypes calls RefreshData, which clears the pane in ResetChart,
 * rebuilds the curves in CreateDataSeries, can fit the axes, and then rebuilds the context menu.
 * Subclasses supply the curves by overriding AddDataSeries and calling AddGraphCurveItem. The
 * axisProviders map links each axis to its provider and is rebuilt on every refresh. Zoom changes
 * push the previous view on the pane's ZoomStack, so ZoomOut can step back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Forms;
using DravoVanSoftware.SportTracks.Properties;
using ZedGraph;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// A ZedGraph chart showing one main series provider (Type) on the left value axis and any
    /// number of secondary providers on axes to the right.
    /// </summary>
    internal class ConfiguredChart<ProviderType> : ZedGraphControl, IConfiguredChart
        where ProviderType : IChartDataProvider
    {
        private ProviderType chartType;
        private IList<ProviderType> secondaryChartTypes = new List<ProviderType>();
        private IList<ProviderType> availableSecondaryChartTypes = new List<ProviderType>();
        /// <summary>
        /// Filled by CreateDataSeries for each axis that got curves, emptied by ResetChart, and
        /// read by GetProviderForAxis.
        /// </summary>
        private readonly IDictionary<Axis, ProviderType> axisProviders = new Dictionary<Axis, ProviderType>();
        private ITheme theme;
        /// <summary>
        /// True by default, so FitToWindow goes to the selected x range whenever one exists.
        /// </summary>
        private bool fitToSelection = true;
        private ControlBorder.Style border = ControlBorder.Style.None;

        public ConfiguredChart()
        {
            GraphPane.Title.IsVisible = false;
            GraphPane.Legend.IsVisible = false;
            GraphPane.Border.IsVisible = false;
            GraphPane.Chart.Border.Color = Color.Gray;
            GraphPane.XAxis.MajorGrid.IsVisible = true;
            GraphPane.YAxis.MajorGrid.IsVisible = true;
            GraphPane.XAxis.MajorGrid.Color = Color.LightGray;
            GraphPane.YAxis.MajorGrid.Color = Color.LightGray;
            GraphPane.XAxis.Title.FontSpec.IsBold = false;
            GraphPane.YAxis.Title.FontSpec.IsBold = false;
            GraphPane.Margin.All = 4;
            IsShowPointValues = true;
            // Done for every axis here, and again in ResetChart, so each provider starts from the
            // same label format.
            foreach (Axis axis in AllAxes(GraphPane))
                axis.ResetLabelFormat();
        }

        #region Properties
        /// <summary>
        /// Main series provider; setting another one (by Id) redraws and fits the chart.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ProviderType Type
        {
            get { return chartType; }
            set
            {
                // A null assignment is ignored, so the chart keeps its last provider.
                if (value == null)
                    return;
                // Providers are compared by Id, so a new instance with the same Id neither redraws
                // nor raises TypeChanged.
                if (chartType == null || chartType.Id != value.Id)
                {
                    chartType = value;
                    // True refits all axes, because the new provider's values may lie in a
                    // different range.
                    RefreshData(true);
                    if (TypeChanged != null)
                        TypeChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Display name of the main provider.
        /// </summary>
        public string TypeName
        {
            get { return chartType != null ? ProviderTypeName(chartType) : ""; }
        }

        /// <summary>
        /// Providers shown on the right axes; only those in AvailableSecondaryTypes and valid with the main type are drawn.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<ProviderType> SecondaryTypes
        {
            get { return secondaryChartTypes; }
            set
            {
                // Null becomes an empty list, and any other list is kept by reference, not copied.
                // Only RefreshData runs here, with no autozoom and no SecondaryTypesChanged event.
                secondaryChartTypes = value ?? new List<ProviderType>();
                RefreshData(false);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<ProviderType> AvailableSecondaryTypes
        {
            get { return availableSecondaryChartTypes; }
            // Nothing is redrawn here; the "show more charts" menu entry only appears or
            // disappears on the next RefreshChartContextMenu.
            set { availableSecondaryChartTypes = value ?? new List<ProviderType>(); }
        }

        /// <summary>
        /// When set, FitToWindow shows only the selected x range if there is one.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FitToSelection
        {
            get { return fitToSelection; }
            set { fitToSelection = value; }
        }

        /// <summary>
        /// Border drawn around the chart.
        /// </summary>
        [DefaultValue(ControlBorder.Style.None)]
        public ControlBorder.Style Border
        {
            get { return border; }
            set
            {
                border = value;
                Invalidate();
            }
        }

        protected ITheme Theme
        {
            get { return theme; }
        }

        public event EventHandler TypeChanged;
        public event EventHandler SecondaryTypesChanged;
        #endregion

        #region Public methods
        public virtual string ProviderTypeName(ProviderType type)
        {
            return type.Name;
        }

        /// <summary>
        /// Rebuilds the curves from the providers; with autozoom the axes are fitted to the data.
        /// </summary>
        public void RefreshData(bool autozoom)
        {
            // EndUpdate runs in the finally block only when BeginUpdate returned true, so it still
            // runs if building the series throws.
            bool endUpdate = BeginUpdate();
            try
            {
                CreateDataSeries();
                if (autozoom)
                    AutozoomToData();
                RefreshSelectedRanges();
            }
            finally
            {
                if (endUpdate)
                    EndUpdate();
            }
            // Runs after the update block, because the menu entries depend on
            // AvailableSecondaryTypes and the theme rather than on the curves.
            RefreshChartContextMenu();
        }

        /// <summary>
        /// Fits the axes to the data (the view shown after a new data set).
        /// </summary>
        public virtual void AutozoomToData()
        {
            GraphPane pane = GraphPane;
            using (Graphics graphics = CreateGraphics())
            {
                AutozoomAxisToData(graphics, pane, pane.XAxis);
                foreach (YAxis axis in pane.YAxisList)
                    AutozoomAxisToData(graphics, pane, axis);
                foreach (Y2Axis axis in pane.Y2AxisList)
                    AutozoomAxisToData(graphics, pane, axis);
                // One AxisChange after all axes are set lays out the pane with the new ranges.
                pane.AxisChange(graphics);
            }
            Invalidate();
        }

        /// <summary>
        /// Fits the chart to the selected range when FitToSelection is set and a range is
        /// selected, else to all data. The previous view goes on the zoom stack.
        /// </summary>
        public virtual void FitToWindow()
        {
            GraphPane pane = GraphPane;
            // Starting values that any range will replace. Lower stays below upper only when at
            // least one selected range has some width. For example, ranges 10–20 and 15–30 give
            // 10–30, while a single point selection (Min.X equal to Max.X) falls back to all data.
            double lower = double.MaxValue, upper = double.MinValue;
            if (fitToSelection)
            {
                foreach (CurveItem curve in pane.CurveList)
                    foreach (RangeSelection range in curve.Selection().RangeSelection)
                    {
                        lower = Math.Min(lower, Math.Min(range.Min.X, range.Max.X));
                        upper = Math.Max(upper, Math.Max(range.Min.X, range.Max.X));
                    }
            }
            if (lower < upper)
            {
                SetAxisZoom(pane.XAxis, lower, upper);
                return;
            }
            // Pushed before refitting so ZoomOut can return to the previous view. SetAxisZoom
            // pushes its own state in the other branch.
            pane.ZoomStack.Push(pane, ZoomState.StateType.Zoom);
            AutozoomToData();
        }

        public void ZoomIn()
        {
            // A factor of 0.8 shrinks the shown range around the chart centre, and 1.25 in ZoomOut
            // is its inverse (0.8 × 1.25 = 1).
            ZoomPane(GraphPane, 0.8, AxisCenter(), true);
        }

        public void ZoomOut()
        {
            // Zoom states saved earlier are undone first. Only with an empty stack does the view
            // widen around the centre.
            if (!GraphPane.ZoomStack.IsEmpty)
                ZoomOut(GraphPane);
            else
                ZoomPane(GraphPane, 1.25, AxisCenter(), true);
        }

        public void SetAxisZoom(Axis axis, double lower, double upper)
        {
            // The view is saved before the scale changes, so ZoomOut restores it.
            GraphPane.ZoomStack.Push(GraphPane, ZoomState.StateType.Zoom);
            axis.Scale.Min = lower;
            axis.Scale.Max = upper;
            AxisChange();
            Invalidate();
        }

        public virtual void SaveToImage()
        {
            if (chartType != null)
                SaveToImage(chartType.Name);
        }

        public void CopyToClipboard()
        {
            // Math.Max keeps the bitmap at least 1×1, because a Bitmap cannot have zero width or
            // height, as with a collapsed control.
            using (Bitmap bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                Clipboard.SetImage(bitmap);
            }
        }

        /// <summary>
        /// Lets the user pick the secondary charts from AvailableSecondaryTypes.
        /// </summary>
        public void SelectMoreCharts()
        {
            if (chartType == null)
                return;
            // Only providers valid with the main one are offered, and the ones already shown come
            // preselected.
            IList<ProviderType> available = GetValidSecondaryChartDataProviders(chartType, AvailableSecondaryTypes);
            IList<string> selectedIds = new List<string>();
            foreach (ProviderType type in CompatibleSecondaryChartDataProviders)
                selectedIds.Add(type.Id);

            using (ListSettingsDialog dialog = new ListSettingsDialog())
            {
                dialog.Text = Resources.Common_Label_ChartDetails;
                dialog.ThemeChanged(theme);
                dialog.AllowFixedColumnSelect = false;
                dialog.AllowZeroSelected = true;
                dialog.SelectedItemListLabel = Resources.UI_Controls_Chart_SelectMoreCharts_SelectedItems_Text;
                dialog.AddButtonLabel = Resources.UI_Controls_Chart_SelectMoreCharts_AddButton_Text;
                dialog.AvailableColumns = SecondaryListItems(available);
                dialog.SelectedColumns = selectedIds;
                // On Cancel nothing changes and no event is raised.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                selectedIds = dialog.SelectedColumns;
            }

            // Chosen Ids are mapped back to providers in the dialog's order, and an Id with no
            // matching provider is dropped. SecondaryTypesChanged is raised only here, not by the
            // SecondaryTypes setter.
            IList<ProviderType> selected = new List<ProviderType>();
            foreach (string id in selectedIds)
                foreach (ProviderType type in available)
                    if (type.Id == id)
                    {
                        selected.Add(type);
                        break;
                    }
            SecondaryTypes = selected;
            if (SecondaryTypesChanged != null)
                SecondaryTypesChanged(this, EventArgs.Empty);
        }

        public virtual void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            // A null theme is still stored, but the pane keeps its last colours.
            if (theme != null)
            {
                GraphPane.Fill = new Fill(theme.Window);
                GraphPane.Chart.Fill = new Fill(theme.Window);
                GraphPane.Chart.Border.Color = theme.Border;
                foreach (Axis axis in AllAxes(GraphPane))
                {
                    axis.Scale.FontSpec.FontColor = theme.ControlText;
                    axis.Title.FontSpec.FontColor = theme.ControlText;
                    axis.Color = theme.Border;
                }
                GraphPane.Legend.FontSpec.FontColor = theme.ControlText;
                GraphPane.Legend.Fill = new Fill(theme.Window);
            }
            RefreshChartContextMenu();
            Invalidate();
        }

        public virtual void UICultureChanged(CultureInfo culture)
        {
            RefreshData(false);
        }
        #endregion

        #region Protected methods
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Drawn after the base paint, so the border lies over the chart's edge.
            if (border != ControlBorder.Style.None)
                ControlBorder.DrawBorder(e.Graphics, ClientRectangle, border, ControlBorder.BorderColor(theme), Color.Empty);
        }

        protected void SaveToImage(string description)
        {
            using (SaveImageDialog dialog = new SaveImageDialog())
            {
                dialog.ThemeChanged(theme);
                dialog.FileName = description;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                Size size;
                // Falls back to the control's own size when the chosen size is unknown or not
                // positive.
                if (!dialog.ImageSizes.TryGetValue(dialog.ImageSize, out size) || size.Width <= 0 || size.Height <= 0)
                    size = Size;
                using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.Clear(Color.White);
                        // A clone is resized and drawn, so the pane on screen keeps its layout.
                        // The white clear gives the image a background.
                        GraphPane copy = GraphPane.Clone();
                        copy.ReSize(g, new RectangleF(0, 0, size.Width, size.Height));
                        copy.AxisChange(g);
                        copy.Draw(g);
                    }
                    bitmap.Save(dialog.FileName, dialog.ImageFormat);
                }
            }
        }

        /// <summary>
        /// Clears curves, extra axes and graph objects before the series are built again.
        /// </summary>
        protected virtual void ResetChart()
        {
            GraphPane pane = GraphPane;
            pane.CurveList.Clear();
            // ZedGraph keeps one axis on each side at all times.
            while (pane.YAxisList.Count > 1)
                pane.YAxisList.RemoveAt(pane.YAxisList.Count - 1);
            while (pane.Y2AxisList.Count > 1)
                pane.Y2AxisList.RemoveAt(pane.Y2AxisList.Count - 1);
            // Hidden until CreateDataSeries gives it a secondary series.
            pane.Y2Axis.IsVisible = false;
            // Each provider sets up its axis again, so label formats of the last one go.
            foreach (Axis axis in AllAxes(pane))
                axis.ResetLabelFormat();
            axisProviders.Clear();
        }

        /// <summary>
        /// Builds the curves: the main provider on the left axis, then each valid secondary provider on its own right axis.
        /// </summary>
        protected virtual void CreateDataSeries()
        {
            ResetChart();
            if (chartType == null)
                return;

            GraphPane pane = GraphPane;
            Axis yAxis = pane.YAxis;
            // When the main provider adds nothing, no secondary series are built either.
            if (!AddPrimaryDataSeries(this, yAxis, chartType))
                return;
            axisProviders[yAxis] = chartType;

            int usedAxes = 0;
            foreach (ProviderType type in CompatibleSecondaryChartDataProviders)
            {
                // The pane's own right axis takes the first secondary series, new axes the others.
                Y2Axis axis = usedAxes == 0 ? pane.Y2Axis : new Y2Axis();
                // The new axis is added to the list before AddDataSeries runs, because
                // AddGraphCurveItem finds a curve's axis index with IndexOf on that list.
                if (usedAxes > 0)
                {
                    pane.Y2AxisList.Add(axis);
                    axis.ResetLabelFormat();
                }
                axis.IsVisible = true;
                axis.Title.Text = type.ChartAxisLabel;
                axis.Title.FontSpec.IsBold = false;
                axis.MajorTic.IsOpposite = false;
                axis.MinorTic.IsOpposite = false;
                axis.MajorGrid.IsVisible = false;
                if (theme != null)
                    axis.Title.FontSpec.FontColor = theme.ControlText;
                // A failed first secondary only hides the pane's Y2Axis. Since usedAxes stays 0,
                // the next provider reuses that axis. A failed later axis is removed again.
                if (AddDataSeries(this, axis, type))
                {
                    axisProviders[axis] = type;
                    usedAxes++;
                }
                else if (usedAxes > 0)
                    pane.Y2AxisList.Remove(axis);
                else
                    axis.IsVisible = false;
            }
        }

        protected virtual bool AddPrimaryDataSeries(ZedGraphControl chart, Axis yAxis, ProviderType chartDataProvider)
        {
            return AddDataSeries(chart, yAxis, chartDataProvider);
        }

        /// <summary>
        /// Adds the provider's curves on the given value axis; false when it had nothing to show.
        /// </summary>
        protected virtual bool AddDataSeries(ZedGraphControl chart, Axis yAxis, ProviderType chartDataProvider)
        {
            // The base adds nothing and returns false, so CreateDataSeries stops after the main
            // provider unless a subclass overrides this.
            return false;
        }

        /// <summary>
        /// Adds a curve of the given kind on the value axis.
        /// </summary>
        protected CurveItem AddGraphCurveItem(Axis yAxis, ChartDataSeriesType chartType, IPointList points, Color color)
        {
            GraphPane pane = GraphPane;
            CurveItem curve;
            switch (chartType)
            {
                case ChartDataSeriesType.Bar:
                case ChartDataSeriesType.StackedBar:
                    {
                        BarItem bar = new BarItem("", points, color);
                        bar.Bar.Fill = new Fill(color);
                        // Bars are filled with the full colour and get a border at alpha 160.
                        // Filled lines below get a fill at alpha 60, so the grid shows through.
                        bar.Bar.Border.Color = Color.FromArgb(160, color);
                        curve = bar;
                        break;
                    }
                default:
                    {
                        // A lone point makes no line: it gets a dot.
                        LineItem line = new LineItem("", points, color, points.Count == 1 ? SymbolType.Circle : SymbolType.None);
                        line.Line.Width = 1.5f;
                        line.Line.IsAntiAlias = true;
                        line.Line.StepType = (chartType == ChartDataSeriesType.Step || chartType == ChartDataSeriesType.StepFill)
                            ? StepType.ForwardStep : StepType.NonStep;
                        if (chartType == ChartDataSeriesType.Fill || chartType == ChartDataSeriesType.StepFill)
                            line.Line.Fill = new Fill(Color.FromArgb(60, color));
                        curve = line;
                        break;
                    }
            }

            if (yAxis is Y2Axis)
            {
                curve.IsY2Axis = true;
                // IndexOf gives -1 for an axis that is not in the list, and Math.Max turns that
                // into index 0.
                curve.YAxisIndex = Math.Max(0, pane.Y2AxisList.IndexOf((Y2Axis)yAxis));
            }
            else
            {
                curve.IsY2Axis = false;
                curve.YAxisIndex = Math.Max(0, pane.YAxisList.IndexOf(yAxis as YAxis));
            }
            // The main left axis keeps the theme's text colour, while every other axis has its
            // scale coloured like its curve. The last curve added on an axis sets the colour.
            // Without a theme, the main axis takes the curve colour too.
            yAxis.Scale.FontSpec.FontColor = (yAxis == pane.YAxis && theme != null) ? theme.ControlText : color;
            pane.CurveList.Add(curve);
            return curve;
        }

        /// <summary>
        /// The provider whose curves are on the axis (null for the x axis).
        /// </summary>
        protected ProviderType GetProviderForAxis(Axis axis)
        {
            ProviderType type;
            // Returns default(ProviderType) for the x axis or for any axis that got no curves.
            return axisProviders.TryGetValue(axis, out type) ? type : default(ProviderType);
        }

        /// <summary>
        /// Fits one axis to its data; a value axis whose curve forces zero keeps zero in range.
        /// </summary>
        protected virtual void AutozoomAxisToData(Graphics graphics, GraphPane pane, Axis axis)
        {
            axis.ResetAutoScale(pane, graphics);
            // The x axis keeps the plain automatic scale; only value axes get the zero handling
            // below.
            if (axis is XAxis)
                return;
            if (!axis.GetCheckZeroLever())
                KeepOffZero(graphics, pane, axis);
            foreach (CurveItem curve in pane.CurveList)
                if (curve.Selection().ForceZeroYValue && curve.ValueAxis(pane) == axis)
                {
                    // Auto scaling is turned off so the AxisChange call keeps this range, and then
                    // zero is added to it. For example, data 12–40 gives 0–40, and -30 to -5 gives
                    // -30 to 0.
                    axis.Scale.MinAuto = false;
                    axis.Scale.MaxAuto = false;
                    pane.AxisChange(graphics);
                    if (axis.Scale.Min > 0)
                        axis.Scale.Min = 0;
                    if (axis.Scale.Max < 0)
                        axis.Scale.Max = 0;
                    break;
                }
        }

        /// <summary>
        /// Fits the axis to the data of its curves without stretching it to zero.
        /// </summary>
        private static void KeepOffZero(Graphics graphics, GraphPane pane, Axis axis)
        {
            // The values are found only from valid points of non-pie curves on this axis.
            double min = double.MaxValue, max = double.MinValue;
            foreach (CurveItem curve in pane.CurveList)
            {
                if (curve.IsPie || curve.ValueAxis(pane) != axis)
                    continue;
                for (int i = 0; i < curve.Points.Count; i++)
                {
                    PointPair p = curve.Points[i];
                    if (p.IsInvalid)
                        continue;
                    min = Math.Min(min, p.Y);
                    max = Math.Max(max, p.Y);
                }
            }
            // With no points, min ends above max and the auto scale stays. It also stays when the
            // auto range already strictly encloses the data with neither end at zero.
            if (min > max || (axis.Scale.Min < min && axis.Scale.Min != 0 && axis.Scale.Max > max && axis.Scale.Max != 0))
                return;
            // A 5% margin on each side. Data from 100 to 140 gives a margin of 2 and a range of
            // 98–142. Flat data at 100 gives 100 × 0.05 + 1 = 6 and a range of 94–106.
            double grace = (max - min) * 0.05;
            if (grace == 0)
                grace = Math.Abs(min) * 0.05 + 1;
            axis.Scale.MinAuto = false;
            axis.Scale.MaxAuto = false;
            axis.Scale.Min = min - grace;
            axis.Scale.Max = max + grace;
            // The range is fixed before PickScale, so only the steps and labels are chosen for it.
            axis.Scale.PickScale(pane, graphics, 1.0f);
        }

        /// <summary>
        /// The secondary providers that can be shown with the main one (all of them by default).
        /// </summary>
        protected virtual IList<ProviderType> GetValidSecondaryChartDataProviders(ProviderType primary, IList<ProviderType> secondary)
        {
            // Returns a new list, so callers may change it without touching
            // AvailableSecondaryTypes.
            return new List<ProviderType>(secondary);
        }

        /// <summary>
        /// The entries listed for the providers in the "more charts" dialog.
        /// </summary>
        protected virtual IList<IListColumnDefinition> SecondaryListItems(IList<ProviderType> providers)
        {
            IList<IListColumnDefinition> items = new List<IListColumnDefinition>();
            foreach (ProviderType type in providers)
                items.Add(new ProviderColumn(type.Id, ProviderTypeName(type)));
            return items;
        }

        protected IList<ProviderType> CompatibleSecondaryChartDataProviders
        {
            get
            {
                // Keeps the order of SecondaryTypes and drops the main provider's Id and anything
                // not valid. With no main provider the result is empty.
                IList<ProviderType> result = new List<ProviderType>();
                if (chartType == null)
                    return result;
                IList<ProviderType> valid = GetValidSecondaryChartDataProviders(chartType, AvailableSecondaryTypes);
                foreach (ProviderType type in secondaryChartTypes)
                    if (type.Id != chartType.Id && valid.Contains(type))
                        result.Add(type);
                return result;
            }
        }

        /// <summary>
        /// Puts the selected ranges back on the curves after they were rebuilt.
        /// </summary>
        protected virtual void RefreshSelectedRanges()
        {
        }

        /// <summary>
        /// Builds the chart's context menu; subclasses add their items and then call this.
        /// </summary>
        protected virtual void RefreshChartContextMenu()
        {
            // A new menu is built on each call and replaces ContextMenuStrip. The "show more
            // charts" item only appears when secondary providers are available.
            ContextMenuStrip menu = new STContextMenu(theme);
            if (AvailableSecondaryTypes.Count > 0)
                menu.Items.Add(new ToolStripMenuItem(Resources.Common_Action_ShowMoreCharts, Resources.Image_16_Chart, delegate(object sender, EventArgs e) { SelectMoreCharts(); }));
            menu.Items.Add(new ToolStripMenuItem(Resources.Common_Action_FitToWindow, Resources.Image_16_CenterChart, delegate(object sender, EventArgs e) { FitToWindow(); }));
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(new ToolStripMenuItem(CommonResources.Text.ActionSaveImage + "...", CommonResources.Images.Save16, delegate(object sender, EventArgs e) { SaveToImage(); }));
            menu.Items.Add(new ToolStripMenuItem(CommonResources.Text.ActionCopy, CommonResources.Images.DocumentCopy16, delegate(object sender, EventArgs e) { CopyToClipboard(); }));
            ContextMenuStrip = menu;
        }
        #endregion

        /// <summary>
        /// A provider listed in the "more charts" dialog.
        /// </summary>
        private class ProviderColumn : IListColumnDefinition
        {
            private readonly string id;
            private readonly string text;

            public ProviderColumn(string id, string text)
            {
                this.id = id;
                this.text = text;
            }

            public string Id { get { return id; } }
            /// <summary>
            /// Gives the same text for any column Id, with no group and a fixed width of 100.
            /// </summary>
            public string Text(string columnId) { return text; }
            public string GroupName { get { return ""; } }
            public int Width { get { return 100; } }
            public StringAlignment Align { get { return StringAlignment.Near; } }
        }

        private PointF AxisCenter()
        {
            RectangleF rect = GraphPane.Chart.Rect;
            // Centre of the plot area in pixels. For example, a rect at (50, 10) sized 400×200
            // gives (250, 110).
            return new PointF(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }

        private static IEnumerable<Axis> AllAxes(GraphPane pane)
        {
            // Yields the x axis, then all left axes, then all right axes, reading the lists live
            // as it goes.
            yield return pane.XAxis;
            foreach (Axis axis in pane.YAxisList)
                yield return axis;
            foreach (Axis axis in pane.Y2AxisList)
                yield return axis;
        }
    }
}
