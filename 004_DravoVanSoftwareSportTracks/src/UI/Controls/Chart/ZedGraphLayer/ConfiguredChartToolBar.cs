/*
 * A strip of buttons (zoom in, zoom out, fit to window, more charts) that forwards each click to
 * the IConfiguredChart set in Chart. The buttons are enabled only while a chart is set and
 * ButtonsDisabled is false. Setting Chart or ButtonsDisabled goes through the virtual
 * RefreshButtonState, so subclasses can also switch their own buttons. ThemeChanged and
 * UICultureChanged must be called from outside to restyle the strip and re-read the tooltips.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// Row of chart commands (zoom in, zoom out, fit to window, more charts) acting on Chart.
    /// Columns 3 and 4 of the layout are left for buttons of subclasses; a column is hidden by
    /// setting its width to zero.
    /// </summary>
    internal class ConfiguredChartToolBar : UserControl
    {
        /// <summary>Width of a layout column holding one button.</summary>
        protected const float DefaultButtonColumnWidth = 25f;

        /// <summary>
        /// Protected so subclasses can place their own buttons in the zero-width columns and give
        /// them tooltips.
        /// </summary>
        protected TableLayoutPanel tableLayoutPanel;
        protected ToolTip toolTip;
        protected DravoVanSoftware.Common.Visuals.Button zoomInButton;
        protected DravoVanSoftware.Common.Visuals.Button zoomOutButton;
        protected DravoVanSoftware.Common.Visuals.Button fitToWindowButton;
        protected DravoVanSoftware.Common.Visuals.Button moreChartsButton;

        private IConfiguredChart chart;
        private bool buttonsDisabled;
        private bool bottomBorder;
        private ITheme theme;

        public ConfiguredChartToolBar()
        {
            InitializeComponent();
            // Each handler checks for a chart at click time, so the buttons do nothing while Chart
            // is null.
            zoomInButton.Click += delegate(object sender, EventArgs e) { if (chart != null) chart.ZoomIn(); };
            zoomOutButton.Click += delegate(object sender, EventArgs e) { if (chart != null) chart.ZoomOut(); };
            fitToWindowButton.Click += delegate(object sender, EventArgs e) { if (chart != null) chart.FitToWindow(); };
            moreChartsButton.Click += delegate(object sender, EventArgs e) { if (chart != null) chart.SelectMoreCharts(); };
            // Not the virtual methods: a subclass's own buttons don't exist yet here.
            SetToolTips();
            SetButtonState();
        }

        /// <summary>
        /// The chart the buttons act on.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IConfiguredChart Chart
        {
            get { return chart; }
            set
            {
                chart = value;
                // The buttons are re-enabled or disabled at once for the new chart, or for null.
                RefreshButtonState();
            }
        }

        /// <summary>
        /// Disables every button, e.g. while there is nothing to chart.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ButtonsDisabled
        {
            get { return buttonsDisabled; }
            set
            {
                buttonsDisabled = value;
                RefreshButtonState();
            }
        }

        /// <summary>
        /// Draws a line along the bottom edge.
        /// </summary>
        [DefaultValue(false)]
        public bool BottomBorder
        {
            get { return bottomBorder; }
            set
            {
                bottomBorder = value;
                Invalidate();
            }
        }

        public virtual void UICultureChanged(CultureInfo culture)
        {
            // Re-reads the tooltip texts so they follow the new UI language.
            SetToolTips();
        }

        private void SetToolTips()
        {
            toolTip.SetToolTip(zoomInButton, CommonResources.Text.ActionZoomIn);
            toolTip.SetToolTip(zoomOutButton, CommonResources.Text.ActionZoomOut);
            toolTip.SetToolTip(fitToWindowButton, Resources.Common_Action_FitToWindow);
            toolTip.SetToolTip(moreChartsButton, Resources.Common_Action_ShowMoreCharts);
        }

        public virtual void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            // A null theme is stored but leaves the current colours. OnPaint then draws the bottom
            // line in SystemColors.ControlDark.
            if (theme != null)
            {
                BackColor = theme.Control;
                ForeColor = theme.ControlText;
            }
            Invalidate();
        }

        /// <summary>
        /// Enables the buttons when there is a chart and they are not disabled.
        /// </summary>
        protected virtual void RefreshButtonState()
        {
            // The base version sets only the four shared buttons. Overrides can add their own and
            // call this too.
            SetButtonState();
        }

        private void SetButtonState()
        {
            bool enabled = chart != null && !buttonsDisabled;
            zoomInButton.Enabled = enabled;
            zoomOutButton.Enabled = enabled;
            fitToWindowButton.Enabled = enabled;
            moreChartsButton.Enabled = enabled;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (bottomBorder)
            {
                using (Pen pen = new Pen(theme != null ? theme.Border : SystemColors.ControlDark))
                    e.Graphics.DrawLine(pen, 0, Height - 1, Width, Height - 1);
            }
        }

        private static DravoVanSoftware.Common.Visuals.Button NewButton(string name, Image image)
        {
            DravoVanSoftware.Common.Visuals.Button button = new DravoVanSoftware.Common.Visuals.Button();
            // Each button is 21×21, which fits inside a 25-pixel column with room to spare.
            button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button.BackColor = Color.Transparent;
            button.BorderColor = Color.FromArgb(100, 40, 50, 120);
            button.CenterImage = image;
            button.ImageMargin = 2;
            button.Margin = new Padding(0);
            button.Name = name;
            button.PushStyle = true;
            button.Size = new Size(21, 21);
            button.TextAlign = StringAlignment.Center;
            return button;
        }

        private void InitializeComponent()
        {
            toolTip = new ToolTip();
            tableLayoutPanel = new TableLayoutPanel();
            zoomInButton = NewButton("zoomInButton", Resources.Image_16_ZoomIn);
            zoomOutButton = NewButton("zoomOutButton", Resources.Image_16_ZoomOut);
            fitToWindowButton = NewButton("fitToWindowButton", Resources.Image_16_CenterChart);
            moreChartsButton = NewButton("moreChartsButton", Resources.Image_16_Chart);
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();

            tableLayoutPanel.BackColor = Color.Transparent;
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Margin = new Padding(0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.RowCount = 1;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tableLayoutPanel.ColumnCount = 7;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, DefaultButtonColumnWidth));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, DefaultButtonColumnWidth));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, DefaultButtonColumnWidth));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 0f));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 0f));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, DefaultButtonColumnWidth));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tableLayoutPanel.Controls.Add(zoomInButton, 0, 0);
            tableLayoutPanel.Controls.Add(zoomOutButton, 1, 0);
            tableLayoutPanel.Controls.Add(fitToWindowButton, 2, 0);
            tableLayoutPanel.Controls.Add(moreChartsButton, 5, 0);

            Controls.Add(tableLayoutPanel);
            Name = "ConfiguredChartToolBar";
            Size = new Size(300, 22);
            tableLayoutPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
