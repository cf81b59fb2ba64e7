using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
{
    /// <summary>
    /// Banner above a page's chart: the chart type title and menu of the action banner, and at
    /// its right a button showing how the chart is laid out in the page (lower half or maximized).
    /// </summary>
    internal class ChartPageBanner : ActionBanner
    {
        private DravoVanSoftware.Common.Visuals.Button viewStateButton;
        private ViewPanel.PanelState viewState = ViewPanel.PanelState.Panel2LowerHalf;

        public ChartPageBanner()
        {
            viewStateButton = new DravoVanSoftware.Common.Visuals.Button();
            viewStateButton.Dock = DockStyle.Right;
            viewStateButton.Width = 24;
            viewStateButton.BackColor = Color.Transparent;
            viewStateButton.BorderColor = Color.FromArgb(100, 40, 50, 120);
            viewStateButton.CenterImage = ViewPanel.ImageForPanelState(viewState);
            viewStateButton.Click += delegate(object sender, EventArgs e)
            {
                if (ViewStateButtonClick != null) ViewStateButtonClick(this, e);
            };
            Controls.Add(viewStateButton);
        }

        /// <summary>
        /// Raised when the view state button is clicked; the page decides the new state.
        /// </summary>
        public event EventHandler ViewStateButtonClick;

        /// <summary>
        /// The layout the button shows.
        /// </summary>
        public ViewPanel.PanelState ViewState
        {
            get { return viewState; }
            set
            {
                viewState = value;
                viewStateButton.CenterImage = ViewPanel.ImageForPanelState(value);
            }
        }
    }
}
