/*
 * The details tab of the reports view, built from three rows: the summary page in a fixed
 * 120-pixel row, a 24-pixel page-selector banner, and a panel that fills the rest with the page
 * chosen in the banner. Two lists track the pages. activityPages holds the eight built-in detail
 * pages, which receive the application, selection provider and preferences. allPages also holds
 * the summary page and any plug-in pages, and all of them receive theme and culture changes.
 * AddPluginPages extends the banner with the extension manager's pages after construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Activities.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView
{
    /// <summary>
    /// Details page of the reports view: the activity selected in the report list with the daily
    /// activity view's pages (summary above; details, splits, speed, elevation, workout, cadence,
    /// power and custom fields below, then plug-in pages).
    /// </summary>
    internal class ActivityReportDetailsPage : ActivityReportPage
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private ActivitySummaryInfoPage summaryInfoPage;
        private PageSelectorBanner pagesBanner;
        private System.Windows.Forms.Panel pagesContainer;
        /// <summary>
        /// Built-in pages in banner order; these, plus the summary page, are the ones given
        /// Application and SelectionProvider.
        /// </summary>
        private IList<ActivityDetailPage> activityPages;
        /// <summary>
        /// Every page that gets theme and culture changes. Plug-in pages are added only here, so
        /// this class never passes them the application or selection provider.
        /// </summary>
        private IList<IDetailPage> allPages = new List<IDetailPage>();

        public ActivityReportDetailsPage()
            : base(new Guid("c2f1d0a7-6b5e-4c3d-9a8f-7e6d5c4b3a21"))
        {
            // summaryInfoPage is created in InitializeComponent, so this call must come before it
            // is added to allPages below.
            InitializeComponent();

            ActivityDetailInfoPage detailInfoPage = new ActivityDetailInfoPage();
            // The detail info page comes first in this array and is therefore the banner's first
            // page.
            activityPages = new ActivityDetailPage[]
            {
                detailInfoPage,
                new ActivitySplitsPage(),
                new ActivitySpeedPage(),
                new ActivityElevationPage(),
                new ActivityWorkoutPage(),
                new ActivityCadencePage(),
                new ActivityPowerPage(),
                new ActivityCustomFieldsPage(),
            };
            // The summary goes into allPages but not into the banner; it stays in the top row.
            allPages.Add(summaryInfoPage);
            foreach (ActivityDetailPage page in activityPages)
            {
                allPages.Add(page);
            }

            // The banner shows the page it selects inside pagesContainer, the bottom row.
            pagesBanner.PageContentPanel = pagesContainer;
            IList<IDialogPage> pages = new List<IDialogPage>();
            foreach (ActivityDetailPage page in activityPages)
            {
                pages.Add(page);
                // Each page starts out not maximized.
                page.PageMaximized = false;
            }
            pagesBanner.Pages = pages;
        }

        public override string PageName
        {
            get { return CommonResources.Text.LabelDetails; }
        }

        /// <summary>
        /// Adds the plug-ins' activity detail pages after the built-in ones.
        /// </summary>
        public void AddPluginPages()
        {
            // The banner's current pages are copied so the built-in ones stay first. Each call
            // appends the plug-in pages again.
            IList<IDialogPage> pages = new List<IDialogPage>(pagesBanner.Pages);
            bool first = true;
            // A separator goes in only before the first plug-in page; with no plug-in pages the
            // banner list is unchanged.
            foreach (IDetailPage page in ExtendDetailPagesManager.Instance.GetActivityDetailPages(null))
            {
                if (first)
                {
                    first = false;
                    pages.Add(new PageSelectorBanner.PageSelectorSeparator());
                }
                pages.Add(page);
                allPages.Add(page);
                page.PageMaximized = false;
            }
            // The whole list is assigned back so the banner takes up the added pages.
            pagesBanner.Pages = pages;
        }

        internal ActivityPreferences Preferences
        {
            // Only three kinds of page take preferences (the zone tree-chart pages such as the
            // workout page, the splits page and the custom fields page); any other page is
            // skipped.
            set
            {
                foreach (ActivityDetailPage page in activityPages)
                {
                    if (page is ActivityZoneTreeChartPage)
                        ((ActivityZoneTreeChartPage)page).Preferences = value;
                    else if (page is ActivitySplitsPage)
                        ((ActivitySplitsPage)page).Preferences = value;
                    else if (page is ActivityCustomFieldsPage)
                        ((ActivityCustomFieldsPage)page).Preferences = value;
                }
            }
        }

        public override ISelectionProvider SelectionProvider
        {
            get { return base.SelectionProvider; }
            // The provider goes to the base, the summary and each built-in page, so they all
            // follow the same selection.
            set
            {
                base.SelectionProvider = value;
                summaryInfoPage.SelectionProvider = value;
                foreach (ActivityDetailPage page in activityPages)
                {
                    page.SelectionProvider = value;
                }
            }
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            // The base, then the banner, then every page in allPages, plug-in pages included.
            base.ThemeChanged(visualTheme);
            pagesBanner.ThemeChanged(visualTheme);
            foreach (IDetailPage page in allPages)
            {
                page.ThemeChanged(visualTheme);
            }
        }

        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);
            pagesBanner.UICultureChanged(culture);
            foreach (IDetailPage page in allPages)
            {
                page.UICultureChanged(culture);
            }
        }

        /// <summary>
        /// Application reaches the summary and the built-in pages only.
        /// </summary>
        protected override void OnApplicationChanged()
        {
            base.OnApplicationChanged();
            summaryInfoPage.Application = Application;
            foreach (ActivityDetailPage page in activityPages)
            {
                page.Application = Application;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Rows are 120 and 24 pixels with the rest to the page container; at the default height of
        /// 400 the container gets 256 pixels.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel = new TableLayoutPanel();
            summaryInfoPage = new ActivitySummaryInfoPage();
            pagesBanner = new PageSelectorBanner();
            pagesContainer = new System.Windows.Forms.Panel();
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();

            tableLayoutPanel.ColumnCount = 1;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel.RowCount = 3;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 120F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Margin = new Padding(0);
            tableLayoutPanel.Controls.Add(summaryInfoPage, 0, 0);
            tableLayoutPanel.Controls.Add(pagesBanner, 0, 1);
            tableLayoutPanel.Controls.Add(pagesContainer, 0, 2);

            summaryInfoPage.Dock = DockStyle.Fill;
            summaryInfoPage.Margin = new Padding(0);
            pagesBanner.Dock = DockStyle.Fill;
            pagesBanner.Margin = new Padding(0);
            pagesContainer.Dock = DockStyle.Fill;
            pagesContainer.Margin = new Padding(0);

            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(tableLayoutPanel);
            Name = "ActivityReportDetailsPage";
            Size = new System.Drawing.Size(400, 400);
            tableLayoutPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
