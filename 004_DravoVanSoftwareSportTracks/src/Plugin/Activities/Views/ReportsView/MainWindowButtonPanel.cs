/*
 * The toolbar above the reports list: a select-report button, three icon buttons, a stretching
 * search box, a clear button and an expand button, each in its own cell of a one-row table. Every
 * action is forwarded to the MainWindow set through the write-only property, and each handler
 * checks it for null first. Calls that open a menu pass the button's bounds in screen coordinates.
 * The expand button toggles SearchExpanded, which updates its chevron and raises
 * SearchExpandedChanged only when the value really changes.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView
{
    /// <summary>
    /// The row above the reports list: select, save and organize reports, the list's grouping,
    /// the search box (with its history) and the button that shows or hides the search fields.
    /// Each button calls the main window; clicks before MainWindow is set do nothing.
    /// </summary>
    internal class MainWindowButtonPanel : UserControl
    {
        /// <summary>
        /// Set only through the MainWindow property and null until then, which is why every handler
        /// checks it.
        /// </summary>
        private MainWindow mainWindow;
        private bool searchExpanded;
        private bool allowFilterHistory = true;

        private TableLayoutPanel tableLayoutPanel;
        private DravoVanSoftware.Common.Visuals.Button selectReportButton;
        private DravoVanSoftware.Common.Visuals.Button saveReportButton;
        private DravoVanSoftware.Common.Visuals.Button organizeReportsButton;
        private DravoVanSoftware.Common.Visuals.Button groupByButton;
        private DravoVanSoftware.Common.Visuals.TextBox searchTextBox;
        private DravoVanSoftware.Common.Visuals.Button clearSearchButton;
        private DravoVanSoftware.Common.Visuals.Button expandSearchButton;

        public MainWindowButtonPanel()
        {
            InitializeComponent();
            // Images are set here because the buttons only exist once InitializeComponent has run.
            selectReportButton.LeftImage = Resources.Image_16_Reports;
            saveReportButton.CenterImage = CommonResources.Images.Save16;
            organizeReportsButton.CenterImage = CommonResources.Images.Settings16;
            groupByButton.CenterImage = CommonResources.Images.Hierarchy16;
            clearSearchButton.CenterImage = CommonResources.Images.Clear16;
            // searchExpanded starts false, so the button first shows the down chevron.
            RefreshExpandButton();

            selectReportButton.Click += delegate { if (mainWindow != null) mainWindow.SelectReport(ScreenRect(selectReportButton)); };
            saveReportButton.Click += delegate { if (mainWindow != null) mainWindow.SaveReport(); };
            organizeReportsButton.Click += delegate { if (mainWindow != null) mainWindow.OrganizeReports(); };
            groupByButton.Click += delegate { if (mainWindow != null) mainWindow.SelectGroupBy(ScreenRect(groupByButton)); };
            clearSearchButton.Click += delegate
            {
                // The box is cleared even when no main window is set.
                searchTextBox.Text = "";
                if (mainWindow != null) mainWindow.ClearSearch();
            };
            // Enter runs the search; the box's button opens the filter history.
            searchTextBox.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter && mainWindow != null)
                {
                    mainWindow.DoSearch(searchTextBox.Text);
                    // The key is marked handled only when a search actually runs; otherwise Enter
                    // passes on as usual.
                    e.Handled = true;
                }
            };
            searchTextBox.ButtonClick += delegate
            {
                // The history opens only when it is allowed and a main window is set.
                if (allowFilterHistory && mainWindow != null) mainWindow.SelectFromFilterHistory(ScreenRect(searchTextBox));
            };
            // Goes through the property so the chevron and the event follow the change.
            expandSearchButton.Click += delegate { SearchExpanded = !SearchExpanded; };
        }

        public event EventHandler SearchExpandedChanged;

        internal MainWindow MainWindow
        {
            set { mainWindow = value; }
        }

        /// <summary>
        /// Whether the search fields below the row are shown.
        /// </summary>
        public bool SearchExpanded
        {
            get { return searchExpanded; }
            set
            {
                // Assigning the current value does nothing: no redraw and no event.
                if (searchExpanded != value)
                {
                    searchExpanded = value;
                    RefreshExpandButton();
                    if (SearchExpandedChanged != null) SearchExpandedChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Whether the search box offers the filter history (not in the trial).
        /// </summary>
        public bool AllowFilterHistory
        {
            get { return allowFilterHistory; }
            set
            {
                allowFilterHistory = value;
                // Removes the box's button image when history is not allowed; the click handler
                // also checks the flag.
                searchTextBox.ButtonImage = value ? Resources.Image_16_DownDoubleChevronBlack : null;
            }
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            searchTextBox.ThemeChanged(visualTheme);
            // visualTheme is used without a null check.
            ForeColor = visualTheme.ControlText;
        }

        public void UICultureChanged(CultureInfo culture)
        {
            selectReportButton.Text = Resources.UI_Views_Activities_Reports_SelectReportAction_Text;
            // Only the select button has text, so it alone is relabelled and resized to fit; the
            // other buttons stay 24 by 24.
            ControlUtils.FitControlToContents<DravoVanSoftware.Common.Visuals.Button>(new DravoVanSoftware.Common.Visuals.Button[] { selectReportButton });
        }

        private void RefreshExpandButton()
        {
            expandSearchButton.CenterImage = searchExpanded ? Resources.Image_16_UpDoubleChevronBlack : Resources.Image_16_DownDoubleChevronBlack;
        }

        private static Rectangle ScreenRect(Control control)
        {
            // Bounds are in the parent's coordinates, so the parent converts them to the screen;
            // the control must have a parent.
            return control.Parent.RectangleToScreen(control.Bounds);
        }

        /// <summary>
        /// Column 0 sizes to the select button, five columns are 24 pixels, and the search box
        /// takes what is left. At 800 pixels wide with a 100-pixel select button, the search cell
        /// is 800 - 100 - 5 × 24 = 580 pixels, less 6 for the box's margins.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel = new TableLayoutPanel();
            selectReportButton = new DravoVanSoftware.Common.Visuals.Button();
            saveReportButton = new DravoVanSoftware.Common.Visuals.Button();
            organizeReportsButton = new DravoVanSoftware.Common.Visuals.Button();
            groupByButton = new DravoVanSoftware.Common.Visuals.Button();
            searchTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
            clearSearchButton = new DravoVanSoftware.Common.Visuals.Button();
            expandSearchButton = new DravoVanSoftware.Common.Visuals.Button();
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();

            tableLayoutPanel.ColumnCount = 7;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 24F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 24F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 24F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 24F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 24F));
            tableLayoutPanel.RowCount = 1;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Margin = new Padding(0);
            tableLayoutPanel.Controls.Add(selectReportButton, 0, 0);
            tableLayoutPanel.Controls.Add(saveReportButton, 1, 0);
            tableLayoutPanel.Controls.Add(organizeReportsButton, 2, 0);
            tableLayoutPanel.Controls.Add(groupByButton, 3, 0);
            tableLayoutPanel.Controls.Add(searchTextBox, 4, 0);
            tableLayoutPanel.Controls.Add(clearSearchButton, 5, 0);
            tableLayoutPanel.Controls.Add(expandSearchButton, 6, 0);

            foreach (Control control in new Control[] { selectReportButton, saveReportButton, organizeReportsButton, groupByButton, clearSearchButton, expandSearchButton })
            {
                control.BackColor = Color.Transparent;
                control.Margin = new Padding(0);
                control.Size = new Size(24, 24);
            }
            selectReportButton.Size = new Size(100, 24);
            searchTextBox.Dock = DockStyle.Fill;
            searchTextBox.Margin = new Padding(3, 2, 3, 2);

            Controls.Add(tableLayoutPanel);
            Name = "MainWindowButtonPanel";
            Size = new Size(800, 24);
            tableLayoutPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
