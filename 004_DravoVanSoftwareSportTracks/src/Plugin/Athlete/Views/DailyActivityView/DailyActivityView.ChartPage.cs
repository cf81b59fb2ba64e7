/*
 * Adds a date zoom button to a chart toolbar. Clicking it builds a drop-down menu of preset date
 * ranges and hides any range that would reach well before the athlete's first info entry. Choosing
 * an entry stores the zoom type in the plugin preferences and applies it to the chart's x axis.
 * The menu opens below the button and follows the button's RightToLeft setting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Views.DailyActivityView;
using DravoVanSoftware.SportTracks.Data.Measurement;
using DravoVanSoftware.SportTracks.Properties;


namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.DailyActivityView {
   internal class ChartPageChartToolbar : ConfiguredChartToolBar {
        public ChartPageChartToolbar() {
            InitializeComponent();
            dateZoomButton.LeftImage = CommonResources.Images.Calendar16;
            dateZoomButton.RightImage = Resources.Image_12_MenuCascadeArrowDown;
            // The click is routed through the virtual OnDateZoomButtonClick so that a subclass can
            // replace how the menu is built.
            dateZoomButton.Click += delegate(object sender, EventArgs e) { OnDateZoomButtonClick(sender, e); };
        }

        /// <summary>
        /// Only forwards to the base class; the zoom menu labels are built fresh on each click.
        /// </summary>
        public override void UICultureChanged(System.Globalization.CultureInfo culture) {
            base.UICultureChanged(culture);
         }

        /// <summary>
        /// Each menu item captures its own zoomType. On click it saves the choice to the
        /// preferences first and then zooms the chart.
        /// </summary>
        void AddMenuItem(ContextMenuStrip menu, ChartDateZoom.ZoomTypes zoomType) {
            string label = ChartDateZoom.Label(zoomType);
            IValueRange<DateTime> range = ChartDateZoom.ZoomDateRange(zoomType);
            ToolStripMenuItem menuItem = new ToolStripMenuItem(label, null, delegate(object sender, EventArgs e) {
                AthletePlugin.Instance.Preferences.AthleteView.ChartPage.Zoom = zoomType;
                UI.Controls.Chart.AthleteHistoryChart.SetXAxisZoom(Chart, zoomType);
            });
            menu.Items.Add(menuItem);
        }

      /// <summary>
      /// The range runs from the first info entry date up to today. With no logbook or no entries,
      /// it falls back to the last month.
      /// </summary>
      private IValueRange<DateTime> MaxRange {
         get {
            if (Application.Instance.Logbook != null) {
               IList<DateTime> entryDates = Application.Instance.Logbook.Athlete.InfoEntries.EntryDates;
               if (entryDates.Count > 0)
                  return new ValueRange<DateTime>(entryDates[0], DateTime.Today);
            }
           return new ValueRange<DateTime>(DateTime.Today.AddMonths(-1), DateTime.Today);
         }
      }

        protected virtual void OnDateZoomButtonClick(object sender, EventArgs e) {
            STContextMenu menu = new STContextMenu(Application.Instance.VisualTheme);
            menu.RightToLeft = this.dateZoomButton.RightToLeft;
            menu.ShowCheckMargin = false;
            menu.ShowImageMargin = false;

            DateTime lowerDateLimit = this.MaxRange.Lower;
            foreach (ChartDateZoom.ZoomTypes zoomType in new ChartDateZoom.ZoomTypes[] { ChartDateZoom.ZoomTypes.LastWeek,
                                                                                         ChartDateZoom.ZoomTypes.LastMonth,
                                                                                         ChartDateZoom.ZoomTypes.LastThreeMonths,
                                                                                         ChartDateZoom.ZoomTypes.LastYear,
                                                                                         ChartDateZoom.ZoomTypes.LastTwoYears,
                                                                                         ChartDateZoom.ZoomTypes.AllDates  }) {
              DateTime startDate = ChartDateZoom.ZoomDateRange(zoomType).Lower;
              // A preset is kept if its start is MinValue, or if its start moved back seven days
              // is still later than the earliest entry. AllDates is always kept. For example, with
              // the first entry two months ago, LastWeek and LastMonth pass, while
              // LastThreeMonths, LastYear and LastTwoYears are dropped.
              if ((startDate == DateTime.MinValue || startDate.AddDays(-7.0) > lowerDateLimit) || zoomType == ChartDateZoom.ZoomTypes.AllDates)
                this.AddMenuItem(menu, zoomType);
            }

            // The anchor is the bottom-left corner of the button for left-to-right layouts and the
            // bottom-right corner otherwise. The drop-down direction is chosen to match.
            Point position = new Point(this.dateZoomButton.RightToLeft == RightToLeft.No ? 0 : this.dateZoomButton.Width, this.dateZoomButton.Height);
            ToolStripDropDownDirection direction = this.dateZoomButton.RightToLeft == RightToLeft.No ? ToolStripDropDownDirection.BelowRight : ToolStripDropDownDirection.BelowLeft;
            menu.Show(this.dateZoomButton.PointToScreen(position), direction);
        }

        #region Component Designer generated methods

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
           this.dateZoomButton = new DravoVanSoftware.Common.Visuals.Button();
           this.tableLayoutPanel.SuspendLayout();
           this.SuspendLayout();
           // 
           // dateZoomButton
           // 
           this.dateZoomButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
           this.dateZoomButton.BackColor = System.Drawing.Color.Transparent;
           this.dateZoomButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
           this.dateZoomButton.CenterImage = null;
           this.dateZoomButton.DialogResult = System.Windows.Forms.DialogResult.None;
           this.dateZoomButton.HyperlinkStyle = false;
           this.dateZoomButton.ImageMargin = 2;
           this.dateZoomButton.LeftImage = null;
           this.dateZoomButton.Location = new System.Drawing.Point(183, 0);
           this.dateZoomButton.Margin = new System.Windows.Forms.Padding(0);
           this.dateZoomButton.Name = "dateZoomButton";
           this.dateZoomButton.PushStyle = true;
           this.dateZoomButton.RightImage = null;
           this.dateZoomButton.Size = new System.Drawing.Size(36, 21);
           this.dateZoomButton.TabIndex = 26;
           this.dateZoomButton.TextAlign = System.Drawing.StringAlignment.Center;
           this.dateZoomButton.TextLeftMargin = 2;
           this.dateZoomButton.TextRightMargin = 2;
           this.dateZoomButton.Visible = true;
           // 
           // tableLayoutPanel
           // 
           this.tableLayoutPanel.Controls.Add(this.dateZoomButton, 4, 0);
           this.tableLayoutPanel.ColumnStyles[4].Width = 40;
           this.tableLayoutPanel.ResumeLayout(false);
           this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// The button is protected so that derived toolbars can reach it.
        /// </summary>
        protected DravoVanSoftware.Common.Visuals.Button dateZoomButton;
   }
}
