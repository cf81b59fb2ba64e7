/*
 * Builds a sidebar that stacks a calendar, a row for the upgrade button and the command panels in
 * a three-row table, and exposes itself as an ICalendar. The constructor hooks up system
 * preferences and command-panel views only when an application instance exists, selects today, and
 * subscribes to day clicks and upgrade clicks. A day click reselects that single date and raises
 * SelectedChanged for handlers added through the explicit interface event. On each resize, the
 * calendar row is set to the largest fixed height step that fits the space left after the reserved
 * command-panel height and the upgrade row. Setting LicenseStatus collapses or restores the
 * upgrade row, which changes the space the next resize leaves for the calendar.
 */
namespace DravoVanSoftware.SportTracks.UI.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DravoVanSoftware.Common.Visuals;
    using DravoVanSoftware.SportTracks.UI.Forms;
    using DravoVanSoftware.SportTracks.UI.Forms.Application;

    class SideBar : UserControl, DravoVanSoftware.Common.Visuals.ICalendar
    {
        #region Private Members
        private DravoVanSoftware.Common.Visuals.Fitness.ISystemPreferences preferences;
        private ITheme theme;
        /// <summary>
        /// Backing delegate for ICalendar.SelectedChanged; in this class it is raised only from
        /// calendar_DayClick, so setting ICalendar.Selected from code does not raise it.
        /// </summary>
        private event EventHandler calendarSelectedChanged;
        private IContainer components;
        private Calendar calendar;
        private System.Windows.Forms.Panel calendarPanel;
        private SideBarCommandPanels commandsPanel;
        private TableLayoutPanel tableLayoutPanel;
        private SideBarBuyNowButton upgradeButton;
        /// <summary>
        /// Fixed pixel height reserved for the command panels when sizing the calendar row; it is
        /// not read from commandsPanel.
        /// </summary>
        private int commandPanelHeight = 282;
        /// <summary>
        /// When false, SizeCalendarToMaxHeight returns at once and the calendar row keeps its
        /// current height.
        /// </summary>
        private bool resizeCalendar = true;
        #endregion

        #region Constructor
        public SideBar()
        {
            InitializeComponent();
            // Without an application instance, preferences stays null, the command panels get no
            // views, and the calendar keeps the Monday week start set in InitializeComponent.
            if (DravoVanSoftware.SportTracks.Application.Instance != null)
            {
                this.preferences = DravoVanSoftware.SportTracks.Application.Instance.SystemPreferences;
                this.preferences.PropertyChanged += SystemPreferences_PropertyChanged;
                this.calendar.StartOfWeek = this.preferences.StartOfWeek;
                this.SetCommandPanelViews(DravoVanSoftware.SportTracks.Application.Instance);
            }
            // Start and end are both today, which matches the single-date select mode.
            this.calendar.SetSelected(DateTime.Today, DateTime.Today);
            this.calendar.DayClick += new Calendar.DayClickHandler(calendar_DayClick);
            this.upgradeButton.Click += OnUpgradeButtonClick;
        }
        #endregion

        #region ICalendar Members
        /// <summary>
        /// Returns the control itself, so callers reach the explicit ICalendar members below.
        /// </summary>
        public ICalendar Calendar
        {
            get { return this; }
        }
        #endregion

        #region Public Methods
        public void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            calendar.ThemeChanged(visualTheme);
            commandsPanel.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            this.calendar.Invalidate();
            this.upgradeButton.Text = Properties.Resources.UI_Sidebar_UpgradeButton_Text;
            this.commandsPanel.UICultureChanged(culture);
        }

        public void SetCurrentView(IView view)
        {
            try
            {
                // Suspending layout lets the view switch lay out once, at ResumeLayout(true).
                this.SuspendLayout();
                this.commandsPanel.SetCurrentView(view);
            }
            finally
            {
                this.ResumeLayout(true);
            }
        }
        #endregion

        #region Overrides
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.SizeCalendarToMaxHeight();
        }
        #endregion

        #region Properties
        internal Util.Licensing.LicenseInfo LicenseStatus
        {
            set
            {
                this.upgradeButton.Visible = ! value.IsActivated;
                // Row 1 holds upgradeButton; height 0 collapses the row, and 40 restores it.
                this.tableLayoutPanel.RowStyles[1].Height = value.IsActivated ? 0 : 40;
            }
        }
        #endregion

        #region Private Methods
        private void calendar_DayClick(object sender, Calendar.DayClickEventArgs e)
        {
            // Both ends are set to the clicked date, so the selection stays a single day before
            // subscribers are notified with the click arguments.
            this.calendar.SetSelected(e.DateClicked, e.DateClicked);
            if (this.calendarSelectedChanged != null)
            {
                this.calendarSelectedChanged(this, e);
            }
        }

        private void SystemPreferences_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to any other preference are ignored here.
            if (e.PropertyName == "StartOfWeek")
            {
                this.calendar.StartOfWeek = this.preferences.StartOfWeek;
            }
        }

        private void OnUpgradeButtonClick(object sender, EventArgs e)
        {
            LicenseActivationWizard licenseWindow = new LicenseActivationWizard();
            // Uses the theme stored by the last ThemeChanged call; theme is still null if
            // ThemeChanged has not been called.
            licenseWindow.ThemeChanged(this.theme);
            licenseWindow.ShowDialog();
        }

        #region Layouts
        private int OtherHeightRequired
        {
            // For example, 282 + 40 = 322 while the upgrade row is shown, or 282 once it is
            // collapsed.
            get { return (int)(this.commandPanelHeight + this.tableLayoutPanel.RowStyles[1].Height); }
        }

        private void SizeCalendarToMaxHeight()
        {
            if (!this.resizeCalendar)
            {
                return;
            }

            int calendarAvailableHeight = this.Height - this.OtherHeightRequired;
            int[] calendarHeights = { 145, 268, 391, 530 };

            // Starts from the largest step, which is kept when the available height is at least
            // 530.
            int calendarHeight = calendarHeights[calendarHeights.Length - 1];
            for (int i = 0; i < calendarHeights.Length - 1; i++)
            {
                // Picks the step just below the first step that does not fit. For example, Height
                // 700 with the upgrade row shown gives 700 - 322 = 378; 378 is not below 268 but
                // is below 391, so the height is 268. Any available height under 268, even a
                // negative one, gives 145.
                if (calendarAvailableHeight < calendarHeights[i + 1])
                {
                    calendarHeight = calendarHeights[i];
                    break;
                }
            }

            // Only row 0 is set; row 2 is percent-sized and takes whatever height remains.
            this.tableLayoutPanel.RowStyles[0].Height = calendarHeight;
        }
        #endregion
        #endregion

        #region Private Methods
        private void SetCommandPanelViews(DravoVanSoftware.Common.Visuals.Fitness.IApplication application)
        {
            // The application is assigned before SetViews, so the panels have it when the views
            // arrive.
            this.commandsPanel.Application = application;
            this.commandsPanel.SetViews(
                ViewManager.Instance.TryGetViewsById(ViewManager.Instance.StandardViewIds),
                ViewManager.Instance.TryGetViewsById(ViewManager.Instance.PluginViewIds));
        }
        #endregion

        #region ICalendar Members

        DateTime ICalendar.Selected
        {
            get { return this.calendar.StartSelection; }
            set
            {
                // Drops the time of day so the selection covers a whole date.
                value = value.Date;
                this.calendar.SetSelected(value, value);
            }
        }

        event EventHandler ICalendar.SelectedChanged
        {
            add { this.calendarSelectedChanged += value; }
            remove { this.calendarSelectedChanged -= value; }
        }

        void ICalendar.SetHighlightedDates(IList<DateTime> dates)
        {
            // Highlighted dates and plain marked dates go to the same calendar call and differ
            // only in marker style.
            this.calendar.SetMarkedDates(dates, DravoVanSoftware.Common.Visuals.Calendar.MarkerStyle.Selected);
        }

        void ICalendar.SetMarkedDates(IList<DateTime> dates)
        {
            this.calendar.SetMarkedDates(dates, DravoVanSoftware.Common.Visuals.Calendar.MarkerStyle.Marked);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.calendarPanel = new System.Windows.Forms.Panel();
            this.calendar = new DravoVanSoftware.Common.Visuals.Calendar();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.commandsPanel = new SideBarCommandPanels();
            this.upgradeButton = new SideBarBuyNowButton();
            this.calendarPanel.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // calendarPanel
            // 
            this.calendarPanel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right));
            this.calendarPanel.Controls.Add(this.calendar);
            this.calendarPanel.Location = new System.Drawing.Point(0, 0);
            this.calendarPanel.Margin = new System.Windows.Forms.Padding(0);
            this.calendarPanel.Name = "calendarPanel";
            this.calendarPanel.Size = new System.Drawing.Size(178, 266);
            this.calendarPanel.TabIndex = 1;
            // 
            // Calendar
            // 
            this.calendar.BackColor = Color.Transparent;
            this.calendar.Border = ((DravoVanSoftware.Common.Visuals.ControlBorder.Style)(((ControlBorder.Style.ThreeD | ControlBorder.Style.Right)
                        | ControlBorder.Style.Bottom)));
            this.calendar.Dock = DockStyle.Fill;
            this.calendar.Location = new System.Drawing.Point(0, 0);
            this.calendar.Margin = new System.Windows.Forms.Padding(0);
            this.calendar.MarkedColor = SystemColors.Control;
            this.calendar.MarkedColorText = Color.Black;
            this.calendar.MonthTitleColor = SystemColors.Control;
            this.calendar.MonthTitleColorText = Color.Black;
            this.calendar.Name = "calendar";
            this.calendar.OneMonthOnly = false;
            this.calendar.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.calendar.SelectedColor = SystemColors.Control;
            this.calendar.SelectedColorText = Color.Black;
            this.calendar.SelectMode = DravoVanSoftware.Common.Visuals.Calendar.SelectModeType.SingleDate;
            this.calendar.Size = new System.Drawing.Size(178, 266);
            this.calendar.StartOfWeek = System.DayOfWeek.Monday;
            this.calendar.TabIndex = 0;
            // 
            // tableLayoutPanel
            // 
            
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.calendarPanel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.commandsPanel, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.upgradeButton, 0, 1);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 266F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(178, 526);
            this.tableLayoutPanel.TabIndex = 4;
            // 
            // commandsPanel
            // 
            this.commandsPanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right);
            this.commandsPanel.BackColor = System.Drawing.Color.Transparent;
            this.commandsPanel.Location = new System.Drawing.Point(0, 306);
            this.commandsPanel.Margin = new System.Windows.Forms.Padding(0);
            this.commandsPanel.Name = "commandsPanel";
            this.commandsPanel.Size = new System.Drawing.Size(178, 220);
            this.commandsPanel.TabIndex = 3;
            // 
            // upgradeButton
            // 
            this.upgradeButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right);
            this.upgradeButton.BackColor = System.Drawing.Color.Transparent;
            this.upgradeButton.BorderColor = System.Drawing.Color.FromArgb(((byte)(100)), ((byte)(40)), ((byte)(50)), ((byte)(120)));
            this.upgradeButton.CenterImage = null;
            this.upgradeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.upgradeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.upgradeButton.ForeColor = System.Drawing.Color.White;
            this.upgradeButton.HyperlinkStyle = false;
            this.upgradeButton.ImageMargin = 2;
            this.upgradeButton.LeftImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_32_WhiteUnlock;
            this.upgradeButton.Location = new System.Drawing.Point(0, 266);
            this.upgradeButton.Margin = new System.Windows.Forms.Padding(0, 0, 1, 3);
            this.upgradeButton.Name = "upgradeButton";
            this.upgradeButton.PushStyle = true;
            this.upgradeButton.RightImage = null;
            this.upgradeButton.Size = new System.Drawing.Size(177, 37);
            this.upgradeButton.TabIndex = 4;
            this.upgradeButton.Text = "Upgrade Now!";
            this.upgradeButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.upgradeButton.TextLeftMargin = 2;
            this.upgradeButton.TextRightMargin = 2;
            // 
            // SideBar
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SideBar";
            this.Size = new System.Drawing.Size(178, 526);
            this.calendarPanel.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
