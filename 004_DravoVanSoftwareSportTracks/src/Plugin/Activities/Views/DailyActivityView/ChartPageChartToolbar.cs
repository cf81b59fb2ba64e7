/*
 * Adds a laps button and a show-zones button to the configured chart toolbar, placing them in
 * columns 3 and 4 of the inherited table layout. Each button's visibility flag hides it and
 * collapses its column to zero width so no gap remains. Clicks are re-raised as LapsButtonClick
 * and ShowZonesButtonClick. The ShowZones flag only swaps the show-zones button's image; the owner
 * must set it in response to the click.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
{
    class ChartPageChartToolbar : ConfiguredChartToolBar
    {
        #region Events

        public event EventHandler LapsButtonClick;
        public event EventHandler ShowZonesButtonClick;

        #endregion

        #region Members

        /// <summary>
        /// All three flags start false, so the refresh calls in the constructor hide both buttons
        /// even though InitializeComponent made them visible.
        /// </summary>
        private bool showZonesButtonVisible;
        private bool showZones;
        private bool lapsButtonVisible;
        protected DravoVanSoftware.Common.Visuals.Button lapsButton;
        protected DravoVanSoftware.Common.Visuals.Button showZonesButton;

        #endregion

        #region Constructors

        public ChartPageChartToolbar()
        {
            InitializeComponent();
            // Clicks go through the virtual On methods so subclasses can intercept them before the
            // events are raised.
            lapsButton.Click += (sender, e) => OnLapsButtonClick(sender, e);
            showZonesButton.Click += (sender, e) => OnShowZonesButtonClick(sender, e);
            RefreshLapsButton();
            RefreshShowZonesButton();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hidden from the designer's property grid and never written into designer code.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LapsButtonVisible
        {
            get
            {
                return lapsButtonVisible;
            }
            set
            {
                lapsButtonVisible = value;
                RefreshLapsButton();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowZonesButtonVisible
        {
            get
            {
                return showZonesButtonVisible;
            }
            set
            {
                showZonesButtonVisible = value;
                RefreshShowZonesButton();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowZones
        {
            get
            {
                return showZones;
            }
            set
            {
                showZones = value;
                RefreshShowZonesButton();
            }
        }

        /// <summary>
        /// Exposes the laps button typed only as a Control.
        /// </summary>
        public Control LapsButton
        {
            get
            {
                return lapsButton;
            }
        }

        #endregion

        #region Private Methods

        public override void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            base.UICultureChanged(culture);
            // The base class updates its own tooltips first; these two are then set from the
            // current resources.
            toolTip.SetToolTip(lapsButton,
                global::DravoVanSoftware.SportTracks.Properties.Resources.Common_Label_Splits);
            toolTip.SetToolTip(showZonesButton,
                 global::DravoVanSoftware.SportTracks.Properties.Resources.Common_Action_ShowZones);
        }

        protected override void RefreshButtonState()
        {
            base.RefreshButtonState();
            // Both added buttons follow the inherited ButtonsDisabled flag along with the base
            // buttons.
            lapsButton.Enabled = !ButtonsDisabled;
            showZonesButton.Enabled = !ButtonsDisabled;
        }

        protected virtual void OnLapsButtonClick(object sender, EventArgs e)
        {
            if (LapsButtonClick != null)
                LapsButtonClick(sender, e);
        }

        protected virtual void OnShowZonesButtonClick(object sender, EventArgs e)
        {
            if (ShowZonesButtonClick != null)
                ShowZonesButtonClick(sender, e);
        }

        private void RefreshLapsButton()
        {
            RefreshShowButton(lapsButton, lapsButtonVisible);
        }

        private void RefreshShowZonesButton()
        {
            RefreshShowButton(showZonesButton, showZonesButtonVisible);
            // The image is updated even while the button is hidden, so it is correct once the
            // button is shown.
            showZonesButton.CenterImage = showZones ? Properties.Resources.Image_16_ChartZoneBand : Properties.Resources.Image_16_ChartZoneBandOff;
        }

        /// <summary>
        /// Setting the column width to zero when hidden closes the gap; showing restores
        /// DefaultButtonColumnWidth. GetColumn finds the right column only because
        /// InitializeComponent added the button to the panel.
        /// </summary>
        private void RefreshShowButton(DravoVanSoftware.Common.Visuals.Button button, bool visible)
        {
            button.Visible = visible;
            float columnWidth = visible ? DefaultButtonColumnWidth : 0.0f;
            tableLayoutPanel.ColumnStyles[tableLayoutPanel.GetColumn(button)].Width = columnWidth;
        }

        /// <summary>
        /// Adds the buttons to row 0 of the tableLayoutPanel inherited from the base class, which
        /// must already exist when this runs from the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lapsButton = new DravoVanSoftware.Common.Visuals.Button();
            this.showZonesButton = new DravoVanSoftware.Common.Visuals.Button();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lapsButton
            // 
            this.lapsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lapsButton.BackColor = System.Drawing.Color.Transparent;
            this.lapsButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.lapsButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_LapMarker;
            this.lapsButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.lapsButton.HyperlinkStyle = false;
            this.lapsButton.ImageMargin = 2;
            this.lapsButton.LeftImage = null;
            this.lapsButton.Location = new System.Drawing.Point(158, 0);
            this.lapsButton.Margin = new System.Windows.Forms.Padding(0);
            this.lapsButton.Name = "lapsButton";
            this.lapsButton.PushStyle = true;
            this.lapsButton.RightImage = null;
            this.lapsButton.Size = new System.Drawing.Size(21, 21);
            this.lapsButton.TabIndex = 25;
            this.lapsButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.lapsButton.TextLeftMargin = 2;
            this.lapsButton.TextRightMargin = 2;
            this.lapsButton.Visible = true;
            // 
            // showZonesButton
            // 
            this.showZonesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.showZonesButton.BackColor = System.Drawing.Color.Transparent;
            this.showZonesButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.showZonesButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_ChartZoneBand;
            this.showZonesButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.showZonesButton.HyperlinkStyle = false;
            this.showZonesButton.ImageMargin = 2;
            this.showZonesButton.LeftImage = null;
            this.showZonesButton.Location = new System.Drawing.Point(183, 0);
            this.showZonesButton.Margin = new System.Windows.Forms.Padding(0);
            this.showZonesButton.Name = "showZonesButton";
            this.showZonesButton.PushStyle = true;
            this.showZonesButton.RightImage = null;
            this.showZonesButton.Size = new System.Drawing.Size(21, 21);
            this.showZonesButton.TabIndex = 26;
            this.showZonesButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.showZonesButton.TextLeftMargin = 2;
            this.showZonesButton.TextRightMargin = 2;
            this.showZonesButton.Visible = true;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Controls.Add(this.lapsButton, 3, 0);
            this.tableLayoutPanel.Controls.Add(this.showZonesButton, 4, 0);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
