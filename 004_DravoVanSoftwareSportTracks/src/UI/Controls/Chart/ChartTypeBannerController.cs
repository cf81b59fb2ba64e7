/*
 * Links an ActionBanner to a ConfiguredChart. The banner shows the current chart type's name and,
 * when more than one type is available, a menu button. The constructor subscribes to the chart's
 * TypeChanged event and the banner's MenuClicked event, and each subscription is removed when its
 * source is disposed. Each click builds a fresh menu through virtual steps that subclasses can
 * override: chart types, a show/hide tools toggle and a more-charts action. ShowChartTools only
 * stores a flag and raises ShowChartToolsChanged; listeners act on the change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;

using System.Windows.Forms;
using System.Drawing;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    class ChartTypeBannerController<ProviderType> where ProviderType : IChartDataProvider
    {
        private ActionBanner banner;
        private ConfiguredChart<ProviderType> chart;

        /// <summary>
        /// Starts empty, so there is no menu button until a list with at least two types is
        /// assigned.
        /// </summary>
        private IList<ProviderType> availableChartTypes = new List<ProviderType>();

        private bool canChangeShowChartTools = true;
        private bool canSelectMoreCharts = false;

        private bool showChartTools = true;

        /// <summary>
        /// Stays null until ThemeChanged is called. Each new menu's renderer takes whatever is
        /// stored at that moment.
        /// </summary>
        private ITheme theme;

        public ChartTypeBannerController(ActionBanner banner, ConfiguredChart<ProviderType> chart)
        {
            this.banner = banner;
            this.chart = chart;

            chart.TypeChanged += new EventHandler(OnChartTypeChanged);
            // Unsubscribing on dispose stops the chart's event from holding this controller.
            chart.Disposed += delegate(object sender, EventArgs e) { chart.TypeChanged -= OnChartTypeChanged; };

            RefreshBannerText();
            banner.HasMenuButton = CanSelectChartType;

            banner.MenuClicked += OnBannerMenuClicked;
            banner.Disposed += delegate(object sender, EventArgs e) { banner.MenuClicked -= OnBannerMenuClicked; };
        }

        public virtual void ThemeChanged(ITheme theme)
        {
            this.theme = theme;
            banner.ThemeChanged(theme);
        }

        public virtual void UICultureChanged(CultureInfo culture)
        {
            RefreshBannerText();
        }
        
        protected bool CanSelectChartType
        {
            // With zero or one type there is nothing to choose, so the button is hidden and clicks
            // are ignored.
            get { return availableChartTypes.Count > 1; }
        }

        public IList<ProviderType> AvailableChartTypes
        {
            get
            {
                return availableChartTypes;
            }
            set
            {
                // Only assigning a list refreshes the menu button. Editing the current list's
                // contents in place does not.
                availableChartTypes = value;
                banner.HasMenuButton = CanSelectChartType;
            }
        }

        public bool CanChangeShowChartTools
        {
            get
            {
                return canChangeShowChartTools;
            }
            set
            {
                canChangeShowChartTools = value;
            }
        }

        public bool CanSelectMoreCharts
        {
            get
            {
                return canSelectMoreCharts;
            }
            set
            {
                canSelectMoreCharts = value;
            }
        }

        public bool ShowChartTools
        {
            get
            {
                return showChartTools;
            }
            set
            {
                // The event fires only when the value actually changes.
                if (showChartTools != value)
                {
                    showChartTools = value;
                    if (ShowChartToolsChanged != null)
                    {
                        ShowChartToolsChanged(this, new EventArgs());
                    }
                }
            }
        }

        public void RefreshBannerText()
        {
            // With no chart type set, the banner shows empty text.
            banner.Text = (chart.Type != null) ? chart.TypeName : "";
        }

        public event EventHandler ShowChartToolsChanged;

        #region Banner Menu

        protected virtual ContextMenuStrip CreateBannerMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.RightToLeft = banner.RightToLeft;
            menu.ShowCheckMargin = false;
            menu.Renderer = new ThemedContextMenuStripRenderer(theme);

            AddChartTypeMenuItems(menu, AvailableChartTypes);

            if (CanChangeShowChartTools)
            {
                AddShowChartToolsMenuItem(menu);
            }

            if (CanSelectMoreCharts)
            {
                AddSelectMoreChartsMenuItem(menu);
            }

            menu.Width = 100;
            return menu;
        }

        protected virtual void AddChartTypeMenuItems(ContextMenuStrip menu, IList<ProviderType> types)
        {
            foreach (ProviderType type in types)
            {
                AddChartTypeMenuItem(menu, type);
            }
        }

        protected virtual void AddChartTypeMenuItem(ContextMenuStrip menu, ProviderType type)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(
                chart.ProviderTypeName(type),
                null,
                delegate (object sender, EventArgs e) { chart.Type = type; });
            item.Checked = chart.Type.Equals(type);
            menu.Items.Add(item);
        }

        protected virtual void AddShowChartToolsMenuItem(ContextMenuStrip menu)
        {
            menu.Items.Add(new ToolStripSeparator());

            string itemLabel = Resources.UI_Controls_Chart_ShowChartToolsAction_Text;
            // The label offers the opposite of the current state: Hide while the tools are shown.
            if (ShowChartTools) itemLabel = Resources.UI_Controls_Chart_HideChartToolsAction_Text;

            ToolStripMenuItem item = new ToolStripMenuItem(
                itemLabel,
                Resources.Image_16_Wrench,
                delegate (object sender, EventArgs e) { ShowChartTools = !ShowChartTools; });
            menu.Items.Add(item);
        }

        protected virtual void AddSelectMoreChartsMenuItem(ContextMenuStrip menu)
        {
            menu.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem item = new ToolStripMenuItem(
                Resources.Common_Action_ShowMoreCharts,
                Resources.Image_16_Chart,
                delegate (object sender, EventArgs e) { chart.SelectMoreCharts(); });
            menu.Items.Add(item);
        }

        private void OnChartTypeChanged(object sender, EventArgs e)
        {
            RefreshBannerText();
        }

        private void OnBannerMenuClicked(object sender, EventArgs e)
        {
            // The menu never opens with fewer than two chart types, even when the tools or
            // more-charts items are enabled.
            if (!CanSelectChartType)
            {
                return;
            }

            ContextMenuStrip menu = CreateBannerMenu();
            // In a left-to-right parent, the menu's right edge sits 2 px inside the banner's right
            // edge. Otherwise it aligns with the banner's left edge. In both cases it opens 1 px
            // below the banner, converted to screen coordinates.
            int x = banner.Parent.RightToLeft == RightToLeft.No ? banner.Right - menu.Width - 2 : banner.Left;

            menu.Show(banner.Parent.PointToScreen(new Point(x, banner.Bottom + 1)));
        }

        #endregion
    }
}
