using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks
{
    /// <summary>
    /// The program's main form: the side bar (calendar, upgrade button, views and tasks) at the
    /// left, and at the right the view navigator's heading with back/forward buttons over the
    /// panel that hosts the active view. The jobs queued at start run once it is shown; closing
    /// it saves the logbook first, and a cancelled save keeps it open.
    /// </summary>
    internal class MainWindow : Form
    {
        private SideBar sideBar;
        private ViewNavigator viewNavigator;
        private System.Windows.Forms.Panel viewContentPanel;
        private Licensing.LicenseInfo licenseStatus;

        public MainWindow()
        {
            InitializeComponent();
            viewNavigator.ViewContentPanel = viewContentPanel;
            viewNavigator.ViewChanged += new EventHandler(viewNavigator_ViewChanged);
        }

        /// <summary>Shows a view with its bookmark; the navigator keeps the history.</summary>
        public void GoToView(IView view, string bookmark)
        {
            if (view != null)
                viewNavigator.GoTo(view, bookmark);
        }

        public IView ActiveView
        {
            get { return viewNavigator.CurrentView; }
        }

        public ICalendar Calendar
        {
            get { return sideBar.Calendar; }
        }

        internal Licensing.LicenseInfo LicenseStatus
        {
            set
            {
                licenseStatus = value;
                sideBar.LicenseStatus = value;
                RefreshTitle();
            }
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            ITheme t = DefaultTheme.Instance(visualTheme);
            BackColor = t.Window;
            viewContentPanel.BackColor = t.Window;
            sideBar.ThemeChanged(visualTheme);
            viewNavigator.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(CultureInfo culture)
        {
            sideBar.UICultureChanged(culture);
            viewNavigator.UICultureChanged(culture);
            RefreshTitle();
        }

        /// <summary>
        /// Once the window is up, the jobs queued at start run: loading the logbook, or the new
        /// logbook wizard when there is none.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Jobs.JobManager.Instance.RunScheduledJobs();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel && Application.Instance != null && !Application.Instance.SaveLogbook(false))
                e.Cancel = true;
        }

        private void viewNavigator_ViewChanged(object sender, EventArgs e)
        {
            sideBar.SetCurrentView(viewNavigator.CurrentView);
            if (Application.Instance != null)
                Application.Instance.OnPropertyChanged(Application.PropertyName.ActiveView);
        }

        private void RefreshTitle()
        {
            Text = Application.ApplicationTitle;
            if (licenseStatus != null && !licenseStatus.IsActivated)
                Text += " - " + String.Format(Properties.Resources.UI_Forms_TrialSplashScreen_trialVersionLabel, Application.ApplicationTitle);
        }

        private void InitializeComponent()
        {
            sideBar = new SideBar();
            viewNavigator = new ViewNavigator();
            viewContentPanel = new System.Windows.Forms.Panel();
            SuspendLayout();

            sideBar.Dock = DockStyle.Left;
            sideBar.Width = 178;
            sideBar.Name = "sideBar";

            viewNavigator.Dock = DockStyle.Top;
            viewNavigator.Name = "viewNavigator";

            viewContentPanel.Dock = DockStyle.Fill;
            viewContentPanel.AutoScroll = true;
            viewContentPanel.Name = "viewContentPanel";

            // Docking runs from the last control added: the side bar takes the left, the
            // navigator the top of the rest, and the content panel fills what remains.
            Controls.Add(viewContentPanel);
            Controls.Add(viewNavigator);
            Controls.Add(sideBar);
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(1000, 700);
            MinimumSize = new Size(640, 480);
            StartPosition = FormStartPosition.CenterScreen;
            Name = "MainWindow";
            Text = Application.ApplicationTitle;
            ResumeLayout(false);
        }
    }
}
