using System;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// ZedGraph control with range selection: dragging with the left mouse button over the chart
    /// selects an x range on the curve nearest the pointer. SelectingData is raised while dragging,
    /// SelectData when the button is released. Selected ranges are drawn as a band over the curve,
    /// with the curve's span label above it.
    /// </summary>
    internal class ZedGraphControl : ZedGraph.ZedGraphControl
    {
        /// <summary>
        /// The curve whose selection changed (null when the selection was cleared).
        /// </summary>
        public class SelectDataEventArgs : EventArgs
        {
            public SelectDataEventArgs(CurveItem curve)
            {
                Curve = curve;
            }

            public CurveItem Curve { get; private set; }
        }

        public delegate void SelectDataHandler(object sender, SelectDataEventArgs e);

        /// <summary>Raised while a range is being dragged.</summary>
        public event SelectDataHandler SelectingData;

        /// <summary>Raised when a range selection is finished.</summary>
        public event SelectDataHandler SelectData;

        private CurveItem selectingCurve;
        private double selectStartX;
        private int updateCount;

        public ZedGraphControl()
        {
            // Left drag selects; zooming is done by the wheel and the chart commands.
            ZoomButtons = MouseButtons.None;
            ZoomButtons2 = MouseButtons.None;
            IsShowContextMenu = false;
        }

        /// <summary>
        /// Starts a batch of changes; returns false if one is already open (then only the opener ends it).
        /// </summary>
        public bool BeginUpdate()
        {
            updateCount++;
            return updateCount == 1;
        }

        /// <summary>
        /// Ends a batch of changes, recalculates the axes and redraws.
        /// </summary>
        public void EndUpdate()
        {
            if (updateCount > 0)
                updateCount--;
            if (updateCount == 0)
            {
                AxisChange();
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || ModifierKeys != Keys.None)
                return;
            GraphPane pane = MasterPane.FindChartRect(e.Location);
            if (pane == null || pane != GraphPane)
                return;
            selectingCurve = NearestCurve(pane, e.Location);
            double x, y;
            pane.ReverseTransform(e.Location, out x, out y);
            selectStartX = x;
            foreach (CurveItem curve in pane.CurveList)
                curve.ClearSelectedRange();
            Invalidate();
            if (selectingCurve == null)
                OnSelectData(new SelectDataEventArgs(null));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (selectingCurve == null || (e.Button & MouseButtons.Left) == 0)
                return;
            SelectTo(e.Location);
            OnSelectingData(new SelectDataEventArgs(selectingCurve));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (selectingCurve == null || e.Button != MouseButtons.Left)
                return;
            CurveItem curve = selectingCurve;
            SelectTo(e.Location);
            selectingCurve = null;
            OnSelectData(new SelectDataEventArgs(curve));
        }

        protected virtual void OnSelectingData(SelectDataEventArgs e)
        {
            if (SelectingData != null)
                SelectingData(this, e);
        }

        protected virtual void OnSelectData(SelectDataEventArgs e)
        {
            if (SelectData != null)
                SelectData(this, e);
        }

        /// <summary>
        /// Selects from the drag start to the given point on the curve being dragged.
        /// </summary>
        private void SelectTo(Point location)
        {
            double x, y;
            GraphPane.ReverseTransform(location, out x, out y);
            selectingCurve.ClearSelectedRange();
            if (x != selectStartX)
                selectingCurve.AddSelectedRange(selectStartX, x, GraphPane);
            Invalidate();
        }

        private static CurveItem NearestCurve(GraphPane pane, Point location)
        {
            CurveItem nearest;
            int index;
            if (pane.FindNearestPoint(location, out nearest, out index))
                return nearest;
            // Away from every point the first plotted curve takes the selection.
            foreach (CurveItem curve in pane.CurveList)
                if (!curve.IsPie && curve.IsVisible)
                    return curve;
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawSelections(e.Graphics, GraphPane);
        }

        /// <summary>
        /// Draws each selected range as a band over the chart area, in the curve's colour, with
        /// the curve's span label at its top.
        /// </summary>
        private static void DrawSelections(Graphics g, GraphPane pane)
        {
            if (pane == null)
                return;
            RectangleF rect = pane.Chart.Rect;
            foreach (CurveItem curve in pane.CurveList)
            {
                if (curve.IsPie)
                    continue;
                RangeSelectionList ranges = curve.Selection().RangeSelection;
                if (ranges.Count == 0)
                    continue;
                Axis xAxis = curve.BaseAxis(pane);
                Color color = curve.Color.IsEmpty ? Color.Gray : curve.Color;
                using (Brush brush = new SolidBrush(Color.FromArgb(60, color)))
                {
                    foreach (RangeSelection range in ranges)
                    {
                        float left = xAxis.Scale.Transform(range.Min.X);
                        float right = xAxis.Scale.Transform(range.Max.X);
                        left = Math.Max(rect.Left, Math.Min(left, rect.Right));
                        right = Math.Max(rect.Left, Math.Min(right, rect.Right));
                        if (right > left)
                            g.FillRectangle(brush, left, rect.Top, right - left, rect.Height);
                    }
                }
                string label = curve.CalculateSpanLabel(pane);
                if (!string.IsNullOrEmpty(label))
                {
                    float x = xAxis.Scale.Transform(ranges[0].Min.X);
                    x = Math.Max(rect.Left, Math.Min(x, rect.Right));
                    using (Font font = new Font(FontFamily.GenericSansSerif, 8f))
                    using (Brush textBrush = new SolidBrush(color))
                    {
                        // Kept inside the chart area: a label that would run past the right edge ends there.
                        SizeF size = g.MeasureString(label, font);
                        x = Math.Max(rect.Left, Math.Min(x + 2, rect.Right - size.Width - 2));
                        g.DrawString(label, font, textBrush, x, rect.Top + 2);
                    }
                }
            }
        }
    }
}
