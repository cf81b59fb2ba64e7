/*
 * Splits a lower report area into a left-side chart panel and a route map panel and passes theme,
 * culture, activity and report calls down to them. SetActivities and SetSelected go to matching
 * chart and route helpers. The route helpers turn activities that have GPS points into map
 * markers. Each panel's maximize button collapses the other half of the split or restores it.
 * Route double-clicks, route selection changes and splitter moves are raised again as this
 * control's own events, with this control as sender.
 */
using System.Collections.Generic;
using static DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSMarkers;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using DravoVanSoftware.Common.Data.Fitness;
    using DravoVanSoftware.Common.Visuals;
    using DravoVanSoftware.Common.Visuals.Fitness.GPS;
    using DravoVanSoftware.Common.Visuals.GPS.MapControlLayer;
    using DravoVanSoftware.SportTracks.Data;

    internal class MainLowerReportPanel : UserControl
    {
        private System.ComponentModel.IContainer components;
        private SplitContainer splitContainerMain;
        private RoutePanelWithBanner panelRoute;
        private LeftSidePanel panelLeftSide;
        private ITheme theme;

        public MainLowerReportPanel()
        {
            this.InitializeComponent();
            // Handlers are attached only after InitializeComponent, because the split container
            // and both child panels are created there.
            this.splitContainerMain.SplitterMoved += new SplitterEventHandler(this.splitContainerMain_SplitterMoved);

            // Both panels start in Panel2LowerHalf, the state the maximize handlers read as "both
            // halves visible".
            this.panelRoute.ViewState = ViewPanel.PanelState.Panel2LowerHalf;
            this.panelLeftSide.ViewState = ViewPanel.PanelState.Panel2LowerHalf;

            this.panelLeftSide.MaximizeViewButtonClick += new EventHandler(this.panelLeftSide_MaximizeViewButtonClick);
            this.panelRoute.MaximizeViewButtonClick += new EventHandler(this.panelRoute_MaximizeViewButtonClick);

            this.panelRoute.RouteMouseDoubleClick += new MouseEventHandler(this.panelRoute_RouteMouseDoubleClick);
            this.panelRoute.SelectedChanged += new EventHandler(this.panelRoute_SelectedChanged);
        }

        /// <summary>
        /// Panel1 holds the left-side panel, so this is that panel's width in pixels.
        /// FixedPanel.Panel1 keeps the width when the control is resized.
        /// </summary>
        public int DetailWidth
        {
            get { return this.splitContainerMain.SplitterDistance; }
            set { this.splitContainerMain.SplitterDistance = value; }
        }

        /// <summary>
        /// Returns whatever the route panel holds, which SetActivities or SetSelected last
        /// replaced.
        /// </summary>
        public ICollection<IMapControlObject> RouteSelected
        {
            get { return this.panelRoute.Selected; }
        }

        public IMapControlObject RouteHighlight
        {
            get { return this.panelRoute.Highlight; }
        }

        public event MouseEventHandler RouteMouseDoubleClick;

        public event EventHandler RouteSelectedChanged;

        public event SplitterEventHandler DetailSplitterMoved;

        /// <summary>
        /// The theme is stored here and also handed to both child panels.
        /// </summary>
        public void ThemeChanged(ITheme visualTheme)
        {
            this.theme = visualTheme;

            this.panelLeftSide.ThemeChanged(visualTheme);
            this.panelRoute.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            this.panelLeftSide.UICultureChanged(culture);
            this.panelRoute.UICultureChanged(culture);
        }

        /// <summary>
        /// The chart panel is updated first, then the route markers are rebuilt from the full list.
        /// </summary>
        public void SetActivities(IList<IActivity> allActivities, IList<IActivity> selectedActivities)
        {
            this.SetChartActivities(allActivities, selectedActivities);
            this.SetRouteActivities(allActivities, selectedActivities);
        }

        /// <summary>
        /// Only the selection changes here; the route's marker set from the last SetActivities call
        /// is kept.
        /// </summary>
        public void SetSelected(IList<IActivity> selectedActivities)
        {
            this.SetChartSelected(selectedActivities);
            this.SetRouteSelected(selectedActivities);
        }

        public void ShowReport(DravoVanSoftware.SportTracks.Data.ActivityReport report)
        {
            this.panelLeftSide.ShowReport(report);
        }

        public void SaveReportOptions(DravoVanSoftware.SportTracks.Data.ActivityReport report)
        {
            this.panelLeftSide.SaveReportOptions(report);
        }


        public void FitRouteToWindow()
        {
            this.panelRoute.FitRouteToWindow();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainLowerReportPanel));
            this.splitContainerMain = new SplitContainer();
            this.panelRoute = new RoutePanelWithBanner();
            this.panelLeftSide = new LeftSidePanel();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = DockStyle.Fill;
            this.splitContainerMain.FixedPanel = FixedPanel.Panel1;
            this.splitContainerMain.Location = new Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Panel1.Controls.Add(this.panelLeftSide);
            this.splitContainerMain.Panel2.Controls.Add(this.panelRoute);
            this.splitContainerMain.Size = new Size(1212, 333);
            this.splitContainerMain.SplitterDistance = 400;
            this.splitContainerMain.SplitterWidth = 3;
            this.splitContainerMain.TabIndex = 0;
            // 
            // panelRoute
            // 
            this.panelRoute.BackColor = Color.Transparent;
            this.panelRoute.Dock = DockStyle.Fill;
            this.panelRoute.Location = new Point(0, 0);
            this.panelRoute.Name = "panelRoute";
            this.panelRoute.Selected = (ICollection<IMapControlObject>)resources.GetObject("panelRoute.Selected");
            this.panelRoute.Size = new Size(809, 333);
            this.panelRoute.TabIndex = 0;
            // 
            // panelLeftSide
            // 
            this.panelLeftSide.Dock = DockStyle.Fill;
            this.panelLeftSide.Location = new Point(0, 0);
            this.panelLeftSide.Name = "panelLeftSide";
            this.panelLeftSide.Size = new Size(400, 333);
            this.panelLeftSide.TabIndex = 0;
            // 
            // MainLowerReportPanel
            // 
            this.Controls.Add(this.splitContainerMain);
            this.Name = "MainLowerReportPanel";
            this.Size = new Size(1212, 333);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void splitContainerMain_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (this.DetailSplitterMoved != null)
            {
                this.DetailSplitterMoved(this, e);
            }
        }

        /// <summary>
        /// Toggles between split and maximized: from Panel2LowerHalf the route half collapses and
        /// the left panel becomes Panel3LowerLeft, and a second click reverses it. Any other state
        /// is ignored.
        /// </summary>
        private void panelLeftSide_MaximizeViewButtonClick(object sender, EventArgs e)
        {
            switch (this.panelLeftSide.ViewState)
            {
                case ViewPanel.PanelState.Panel3LowerLeft:
                    this.splitContainerMain.Panel2Collapsed = false;
                    this.panelLeftSide.ViewState = ViewPanel.PanelState.Panel2LowerHalf;
                    break;
                case ViewPanel.PanelState.Panel2LowerHalf:
                    this.splitContainerMain.Panel2Collapsed = true;
                    this.panelLeftSide.ViewState = ViewPanel.PanelState.Panel3LowerLeft;
                    break;
            }
        }

        /// <summary>
        /// Mirror of the left-side toggle: it collapses Panel1 instead and uses Panel3LowerRight as
        /// the maximized state.
        /// </summary>
        private void panelRoute_MaximizeViewButtonClick(object sender, EventArgs e)
        {
            switch (this.panelRoute.ViewState)
            {
                case ViewPanel.PanelState.Panel3LowerRight:
                    this.splitContainerMain.Panel1Collapsed = false;
                    this.panelRoute.ViewState = ViewPanel.PanelState.Panel2LowerHalf;
                    break;
                case ViewPanel.PanelState.Panel2LowerHalf:
                    this.splitContainerMain.Panel1Collapsed = true;
                    this.panelRoute.ViewState = ViewPanel.PanelState.Panel3LowerRight;
                    break;
            }
        }

        private void panelRoute_RouteMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.RouteMouseDoubleClick != null)
            {
                this.RouteMouseDoubleClick(this, e);
            }
        }

        private void panelRoute_SelectedChanged(object sender, EventArgs e)
        {
            if (this.RouteSelectedChanged != null)
            {
                // The event arguments are null, so subscribers must not read e.
                this.RouteSelectedChanged(this, null);
            }
        }

        /// <summary>
        /// Only activities whose GPSRoute has at least one point get a marker, so activities
        /// without GPS data can be neither shown nor selected. For example, given three activities
        /// where one has no GPS data, and two selected including that one, this yields 2 markers
        /// and 1 selected entry.
        /// </summary>
        private void SetRouteActivities(IList<IActivity> allActivities, IList<IActivity> selectedActivities)
        {
            IList<IMapMarker> mapMarkers = new List<IMapMarker>();
            IList<IMapControlObject> selectedMapMarkers = new List<IMapControlObject>();

            foreach (IActivity activity in allActivities)
            {
                if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
                {
                    IMapMarker mapMarker = new ActivityMapMarker(activity);
                    mapMarkers.Add(mapMarker);

                    // Membership depends on how the list compares activities for equality.
                    if (selectedActivities.Contains(activity))
                    {
                        // The selected entry wraps the same marker instance that is added to the
                        // shown set.
                        selectedMapMarkers.Add(new MapMarker(mapMarker));
                    }
                }
            }

            // Selection is assigned before the markers are shown under the "Report" key.
            this.panelRoute.Selected = selectedMapMarkers;
            this.panelRoute.ShowMarkers(mapMarkers, "Report");
        }

        private void SetRouteSelected(IList<IActivity> selectedActivities)
        {
            IList<IMapControlObject> selectedMapMarkers = new List<IMapControlObject>();

            // Unlike SetRouteActivities, this creates a new ActivityMapMarker for each selected
            // activity instead of reusing the shown instances. Activities without GPS points are
            // still skipped.
            foreach (IActivity activity in selectedActivities)
            {
                if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
                {
                    IMapMarker mapMarker = new ActivityMapMarker(activity);
                    selectedMapMarkers.Add(new MapMarker(mapMarker));
                }
            }

            this.panelRoute.Selected = selectedMapMarkers;
        }

        private void SetChartActivities(IList<IActivity> allActivities, IList<IActivity> selectedActivities)
        {
            this.panelLeftSide.SetActivities(allActivities, selectedActivities);
        }

        private void SetChartSelected(IList<IActivity> selectedActivities)
        {
            this.panelLeftSide.SetSelected(selectedActivities);
        }
    }
}
