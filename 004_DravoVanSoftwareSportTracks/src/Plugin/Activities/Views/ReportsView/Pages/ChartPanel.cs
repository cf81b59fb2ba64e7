/*
 * One chart on the report charts page, with four chart pages (line, bar, pie, stacked bar) of
 * which one is shown at a time. The constructor gives each page an icon button and shows the first
 * page. ShowPage puts the chosen page and its optional control panel in place, marks its button as
 * selected, and hands it the activities stored by SetActivities, so a page shown later gets the
 * same data. The preferences pick the page whose Id matches and then pass their settings to
 * whichever page is current.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Preferences;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages
{
    /// <summary>
    /// One chart of the report charts page: buttons to choose the kind of chart (line, bar, pie,
    /// stacked bar), the chosen chart's own controls, and the chart of the report's activities.
    /// </summary>
    internal class ChartPanel : UserControl
    {
        private TableLayoutPanel layoutPanel;
        private FlowLayoutPanel typeButtonsPanel;
        private System.Windows.Forms.Panel controlsPanel;
        private System.Windows.Forms.Panel chartContainer;
        /// <summary>
        /// Fixed set of four pages; the first one shown is the line chart.
        /// </summary>
        private IList<ActivityReportChartPage> pages;
        private IDictionary<ActivityReportChartPage, DravoVanSoftware.Common.Visuals.Button> typeButtons = new Dictionary<ActivityReportChartPage, DravoVanSoftware.Common.Visuals.Button>();
        /// <summary>
        /// Never null once the constructor has run.
        /// </summary>
        private ActivityReportChartPage currentPage;

        /// <summary>
        /// Stored so that a page shown later through ShowPage gets the same logbook and activities;
        /// logbook is null until SetActivities is called.
        /// </summary>
        private ILogbook logbook;
        private IList<IActivity> allActivities = new List<IActivity>();
        private IList<IActivity> selectedActivities = new List<IActivity>();

        public ChartPanel()
        {
            InitializeComponent();
            pages = new ActivityReportChartPage[] { new LineChartPage(), new BarChartPage(), new PieChartPage(), new StackedBarChartPage() };
            foreach (ActivityReportChartPage page in pages)
            {
                // A copy per iteration, so each button's click handler shows its own page even
                // where a foreach variable is shared across iterations.
                ActivityReportChartPage buttonPage = page;
                DravoVanSoftware.Common.Visuals.Button button = new DravoVanSoftware.Common.Visuals.Button();
                button.Size = new Size(24, 24);
                button.Margin = new Padding(0);
                button.BackColor = Color.Transparent;
                button.CenterImage = page.Image;
                button.Click += delegate { ShowPage(buttonPage); };
                typeButtons.Add(page, button);
                typeButtonsPanel.Controls.Add(button);
                // Docking is set once here because pages are moved in and out of the container but
                // never recreated.
                page.Dock = DockStyle.Fill;
            }
            // currentPage is still null, so the first page passes ShowPage's same-page check.
            ShowPage(pages[0]);
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            foreach (ActivityReportChartPage page in pages)
            {
                page.ThemeChanged(visualTheme);
            }
        }

        public void UICultureChanged(CultureInfo culture)
        {
            // A null culture is ignored.
            if (culture == null) return;
            foreach (ActivityReportChartPage page in pages)
            {
                page.UICultureChanged(culture);
            }
        }

        /// <summary>
        /// The report's activities, and those selected in its list.
        /// </summary>
        public void SetActivities(ILogbook logbook, IList<IActivity> allActivities, IList<IActivity> selectedActivities)
        {
            this.logbook = logbook;
            this.allActivities = allActivities;
            this.selectedActivities = selectedActivities;
            // Only the current page gets the data now; the others get it from ShowPage when they
            // are shown.
            currentPage.SetActivities(logbook, allActivities, selectedActivities);
        }

        /// <summary>
        /// Shows the kind of chart the preferences name, with their settings.
        /// </summary>
        public ChartsPagePreferences.ChartPreferences ChartPreferences
        {
            set
            {
                // Null leaves the current page and its settings unchanged.
                if (value == null) return;
                foreach (ActivityReportChartPage page in pages)
                {
                    // With no matching Id the current page stays shown and still receives the
                    // settings.
                    if (page.Id == value.ChartTypePageId)
                    {
                        ShowPage(page);
                        break;
                    }
                }
                currentPage.ChartPreferences = value;
            }
        }

        /// <summary>
        /// Stores the shown kind of chart and its settings.
        /// </summary>
        public void GetChartPreferences(ChartsPagePreferences.ChartPreferences preferences)
        {
            // The Id is stored so the ChartPreferences setter can bring back the same kind of
            // chart.
            preferences.ChartTypePageId = currentPage.Id;
            currentPage.GetChartPreferences(preferences);
        }

        private void ShowPage(ActivityReportChartPage page)
        {
            // Showing the current page again does nothing, not even a data refresh.
            if (currentPage == page) return;
            SuspendLayout();
            // Clearing removes the old page and panel without disposing them, so they can be shown
            // again.
            chartContainer.Controls.Clear();
            controlsPanel.Controls.Clear();
            currentPage = page;
            chartContainer.Controls.Add(page);
            Control controls = page.ControlPanel;
            if (controls != null)
            {
                controls.Dock = DockStyle.Fill;
                controlsPanel.Controls.Add(controls);
            }
            foreach (KeyValuePair<ActivityReportChartPage, DravoVanSoftware.Common.Visuals.Button> typeButton in typeButtons)
            {
                // Exactly one button is marked selected: the one for the page just shown.
                typeButton.Value.Selected = typeButton.Key == page;
            }
            // The new page may have missed earlier SetActivities calls, so the stored data is
            // pushed to it.
            page.SetActivities(logbook, allActivities, selectedActivities);
            ResumeLayout(true);
        }

        /// <summary>
        /// The top row is 26 pixels, with the type buttons in a 100-pixel column (four 24-pixel
        /// buttons take 96 and do not wrap) and the page's controls beside them; the chart spans
        /// both columns underneath.
        /// </summary>
        private void InitializeComponent()
        {
            layoutPanel = new TableLayoutPanel();
            typeButtonsPanel = new FlowLayoutPanel();
            controlsPanel = new System.Windows.Forms.Panel();
            chartContainer = new System.Windows.Forms.Panel();
            layoutPanel.SuspendLayout();
            SuspendLayout();

            layoutPanel.ColumnCount = 2;
            layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layoutPanel.RowCount = 2;
            layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            layoutPanel.Dock = DockStyle.Fill;
            layoutPanel.Margin = new Padding(0);
            layoutPanel.Controls.Add(typeButtonsPanel, 0, 0);
            layoutPanel.Controls.Add(controlsPanel, 1, 0);
            layoutPanel.Controls.Add(chartContainer, 0, 1);
            layoutPanel.SetColumnSpan(chartContainer, 2);

            typeButtonsPanel.Dock = DockStyle.Fill;
            typeButtonsPanel.Margin = new Padding(0);
            typeButtonsPanel.WrapContents = false;
            controlsPanel.Dock = DockStyle.Fill;
            controlsPanel.Margin = new Padding(0);
            chartContainer.Dock = DockStyle.Fill;
            chartContainer.Margin = new Padding(0);

            Controls.Add(layoutPanel);
            MinimumSize = new Size(300, 200);
            Name = "ChartPanel";
            Size = new Size(400, 300);
            layoutPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
