/*
 * Shows one week of logbook activities in a list, with detail pages on the left and a GPS route
 * page on the right, and keeps the list, the application calendar and the pages in step. The host
 * sets Application, which subscribes to calendar, preference, display-option and logbook-change
 * events; OwningView, which appends plugin pages; and Preferences, which binds splitter and column
 * settings. ShowPage reads a bookmark to pick an activity and a page. Picking a list row moves the
 * calendar date, and date changes go through SetViewDates, which recomputes the week and reloads
 * the list's date range. Every detail page uses this window as its selection provider, so they all
 * see the list's selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Globalization;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Mapping;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Actions;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages;
using DravoVanSoftware.SportTracks.Plugin.Activities.Preferences;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Views;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Controller;
using static DravoVanSoftware.SportTracks.UI.ViewPanel;
using DravoVanSoftware.SportTracks.UI.Content;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView
{
   /// <summary>
   /// Implements ISelectionProvider by forwarding to the activities list, so every page given this
   /// window as SelectionProvider reads and follows the list's selection.
   /// </summary>
   internal class MainWindow : UserControl, IViewMainWindow, ISelectionProvider
   {
      #region Private Members
      private System.ComponentModel.IContainer components;
      private SplitContainer mainSplitContainer;
      private DailyActivityList activitiesList;
      private SplitContainer bottomSplitContainer;
      private ActivitySummaryInfoPage summaryInfoPage;
      protected PageSelectorBanner leftSideBanner;
      private System.Windows.Forms.Panel leftSidePagesContainer;
      private RouteControlSelectorBanner rightSideBanner;
      private ActivityGPSRoutePage gpsRoutePage;
      private TableLayoutPanel leftSideTableLayoutPanel;
      /// <summary>
      /// Start of the week now loaded in the list. It starts at DateTime.MinValue, so the first
      /// SetViewDates call finds a different start and loads a date range.
      /// </summary>
      private DateTime currentStart = DateTime.MinValue;
      /// <summary>
      /// Selection holder for track selections on the route; handed out through
      /// RouteSelectionProvider.
      /// </summary>
      ViewRouteSelectionProvider routeSelectionProvider;
      IApplication application;
      ActivityPreferences preferences;
      /// <summary>
      /// The logbook whose Activities collection this window is subscribed to. It is only assigned
      /// when the application raises a "Logbook" property change.
      /// </summary>
      ILogbook logbook;
      /// <summary>
      /// The single selected activity whose PropertyChanged is subscribed. It is swapped on every
      /// list selection change and cleared when the logbook changes.
      /// </summary>
      IActivity currentActivity;
      private ActivityDetailInfoPage detailInfoPage;
      private ActivitySplitsPage splitsPage;
      private ActivitySpeedPage speedPage;
      private ActivityElevationPage elevationPage;
      private ActivityWorkoutPage workoutPage;
      private ActivityCadencePage cadencePage;
      private ActivityPowerPage powerPage;
      private ActivityCustomFieldsPage customFieldsPage;
      private MainWindowButtonPanel listButtons;
      /// <summary>
      /// Switches the bottom area between the half-width route view and a route view that fills the
      /// area.
      /// </summary>
      private ViewStateManager rightSideViewStateManager;
      /// <summary>
      /// Designer heights of rows 0 and 1 of the left table, kept so they can be restored after a
      /// page is un-maximized sets them to 0.
      /// </summary>
      private int leftSideBannerRowHeight;
      private int leftSideSummaryRowHeight;
      /// <summary>
      /// Every page that receives theme, culture, view and application updates, including the
      /// summary and route pages, which are not in the banner. The constructor replaces it with a
      /// fixed-size array, so it must be copied into a List before Add is called.
      /// </summary>
      protected IList<IDetailPage> allDetailPages = new List<IDetailPage>();
      #endregion

      /// <summary>
      /// Disposes the designer container when disposing explicitly, then lets the base class
      /// release the control and its children.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Windows Form Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
         this.activitiesList = new DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.DailyActivityList();
         this.bottomSplitContainer = new System.Windows.Forms.SplitContainer();
         this.leftSideTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.leftSideBanner = new DravoVanSoftware.SportTracks.UI.Controls.PageSelectorBanner();
         this.leftSidePagesContainer = new System.Windows.Forms.Panel();
         this.summaryInfoPage = new DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages.ActivitySummaryInfoPage();
         this.gpsRoutePage = new DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Pages.ActivityGPSRoutePage();
         this.rightSideBanner = new DravoVanSoftware.SportTracks.UI.Controls.RouteControlSelectorBanner();
         this.listButtons = new DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.MainWindowButtonPanel();
         this.mainSplitContainer.Panel1.SuspendLayout();
         this.mainSplitContainer.Panel2.SuspendLayout();
         this.mainSplitContainer.SuspendLayout();
         this.bottomSplitContainer.Panel1.SuspendLayout();
         this.bottomSplitContainer.Panel2.SuspendLayout();
         this.bottomSplitContainer.SuspendLayout();
         this.leftSideTableLayoutPanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // mainSplitContainer
         // 
         this.mainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
         this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
         this.mainSplitContainer.Location = new System.Drawing.Point(0, 0);
         this.mainSplitContainer.Name = "mainSplitContainer";
         this.mainSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
         // 
         // mainSplitContainer.Panel1
         // 
         this.mainSplitContainer.Panel1.Controls.Add(this.listButtons);
         this.mainSplitContainer.Panel1.Controls.Add(this.activitiesList);
         // 
         // mainSplitContainer.Panel2
         // 
         this.mainSplitContainer.Panel2.Controls.Add(this.bottomSplitContainer);
         this.mainSplitContainer.Size = new System.Drawing.Size(800, 600);
         this.mainSplitContainer.SplitterDistance = 300;
         this.mainSplitContainer.SplitterWidth = 3;
         this.mainSplitContainer.TabIndex = 0;
         // 
         // activitiesList
         // 
         this.activitiesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.activitiesList.BackColor = System.Drawing.Color.Transparent;
         this.activitiesList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.Sunken;
         this.activitiesList.CheckBoxes = false;
         this.activitiesList.DefaultIndent = 15;
         this.activitiesList.DefaultRowHeight = -1;
         this.activitiesList.GroupBy = "";
         this.activitiesList.HeaderRowHeight = 21;
         this.activitiesList.Location = new System.Drawing.Point(0, 24);
         this.activitiesList.MultiSelect = true;
         this.activitiesList.Name = "activitiesList";
         this.activitiesList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Two;
         this.activitiesList.NumLockedColumns = 0;
         this.activitiesList.RowAlternatingColors = true;
         this.activitiesList.RowHotlightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(49)))), ((int)(((byte)(106)))), ((int)(((byte)(197)))));
         this.activitiesList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
         this.activitiesList.RowHotlightMouse = false;
         this.activitiesList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
         this.activitiesList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
         this.activitiesList.RowSeparatorLines = true;
         this.activitiesList.ShowLines = false;
         this.activitiesList.ShowPlusMinus = true;
         this.activitiesList.SimpleMultiSelect = false;
         this.activitiesList.Size = new System.Drawing.Size(800, 276);
         this.activitiesList.SortAscend = true;
         this.activitiesList.SortColumn = "";
         this.activitiesList.TabIndex = 0;
         // 
         // bottomSplitContainer
         // 
         this.bottomSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
         this.bottomSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
         this.bottomSplitContainer.Location = new System.Drawing.Point(0, 0);
         this.bottomSplitContainer.Name = "bottomSplitContainer";
         // 
         // bottomSplitContainer.Panel1
         // 
         this.bottomSplitContainer.Panel1.Controls.Add(this.leftSideTableLayoutPanel);
         this.bottomSplitContainer.Panel1MinSize = 393;
         // 
         // bottomSplitContainer.Panel2
         // 
         this.bottomSplitContainer.Panel2.Controls.Add(this.gpsRoutePage);
         this.bottomSplitContainer.Panel2.Controls.Add(this.rightSideBanner);
         this.bottomSplitContainer.Size = new System.Drawing.Size(800, 297);
         this.bottomSplitContainer.SplitterDistance = 393;
         this.bottomSplitContainer.SplitterWidth = 3;
         this.bottomSplitContainer.TabIndex = 0;
         // 
         // leftSideTableLayoutPanel
         // 
         this.leftSideTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.leftSideTableLayoutPanel.ColumnCount = 1;
         this.leftSideTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.leftSideTableLayoutPanel.Controls.Add(this.leftSideBanner, 0, 0);
         this.leftSideTableLayoutPanel.Controls.Add(this.leftSidePagesContainer, 0, 2);
         this.leftSideTableLayoutPanel.Controls.Add(this.summaryInfoPage, 0, 1);
         this.leftSideTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
         this.leftSideTableLayoutPanel.Name = "leftSideTableLayoutPanel";
         this.leftSideTableLayoutPanel.RowCount = 3;
         this.leftSideTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
         this.leftSideTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 69F));
         this.leftSideTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.leftSideTableLayoutPanel.Size = new System.Drawing.Size(392, 297);
         this.leftSideTableLayoutPanel.TabIndex = 3;
         // 
         // leftSideBanner
         // 
         this.leftSideBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.leftSideBanner.BackColor = System.Drawing.Color.Transparent;
         this.leftSideBanner.HasMenuButton = true;
         this.leftSideBanner.Location = new System.Drawing.Point(0, 0);
         this.leftSideBanner.Margin = new System.Windows.Forms.Padding(0);
         this.leftSideBanner.Name = "leftSideBanner";
         this.leftSideBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.leftSideBanner.Size = new System.Drawing.Size(392, 24);
         this.leftSideBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Toolbar;
         this.leftSideBanner.TabIndex = 1;
         this.leftSideBanner.UseStyleFont = true;
         // 
         // leftSidePagesContainer
         // 
         this.leftSidePagesContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.leftSidePagesContainer.AutoScroll = true;
         this.leftSidePagesContainer.Location = new System.Drawing.Point(0, 93);
         this.leftSidePagesContainer.Margin = new System.Windows.Forms.Padding(0);
         this.leftSidePagesContainer.Name = "leftSidePagesContainer";
         this.leftSidePagesContainer.Size = new System.Drawing.Size(392, 204);
         this.leftSidePagesContainer.TabIndex = 2;
         // 
         // summaryInfoPage
         // 
         this.summaryInfoPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.summaryInfoPage.Location = new System.Drawing.Point(0, 27);
         this.summaryInfoPage.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
         this.summaryInfoPage.Name = "summaryInfoPage";
         this.summaryInfoPage.Size = new System.Drawing.Size(392, 63);
         this.summaryInfoPage.TabIndex = 0;
         // 
         // gpsRoutePage
         // 
         this.gpsRoutePage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.gpsRoutePage.Location = new System.Drawing.Point(0, 24);
         this.gpsRoutePage.Name = "gpsRoutePage";
         this.gpsRoutePage.Size = new System.Drawing.Size(404, 273);
         this.gpsRoutePage.TabIndex = 1;
         // 
         // rightSideBanner
         // 
         this.rightSideBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.rightSideBanner.BackColor = System.Drawing.Color.Transparent;
         this.rightSideBanner.HasMenuButton = true;
         this.rightSideBanner.Location = new System.Drawing.Point(0, 0);
         this.rightSideBanner.Name = "rightSideBanner";
         this.rightSideBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.rightSideBanner.RouteControl = null;
         this.rightSideBanner.Size = new System.Drawing.Size(404, 24);
         this.rightSideBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Toolbar;
         this.rightSideBanner.TabIndex = 0;
         this.rightSideBanner.UseStyleFont = true;
         // 
         // listButtons
         // 
         this.listButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.listButtons.Location = new System.Drawing.Point(0, 0);
         this.listButtons.Name = "listButtons";
         this.listButtons.Size = new System.Drawing.Size(800, 24);
         this.listButtons.TabIndex = 1;
         // 
         // MainWindow
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
         this.Controls.Add(this.mainSplitContainer);
         this.Name = "MainWindow";
         this.Size = new System.Drawing.Size(800, 600);
         this.mainSplitContainer.Panel1.ResumeLayout(false);
         this.mainSplitContainer.Panel2.ResumeLayout(false);
         this.mainSplitContainer.ResumeLayout(false);
         this.bottomSplitContainer.Panel1.ResumeLayout(false);
         this.bottomSplitContainer.Panel2.ResumeLayout(false);
         this.bottomSplitContainer.ResumeLayout(false);
         this.leftSideTableLayoutPanel.ResumeLayout(false);
         this.ResumeLayout(false);

      }
      #endregion

      /// <summary>
      /// Constructor.
      /// </summary>
      public MainWindow()
      {
         // Initialize our part of the GUI controls
         InitializeComponent();
         // Created here rather than in the designer, because it is a private nested type, not a
         // control.
         routeSelectionProvider = new ViewRouteSelectionProvider();
         // Gives the button panel a back-reference to this window.
         listButtons.MainWindow = this;

         // Read before any page can be maximized, because maximizing writes 0 into these row
         // styles. With the designer values these are 24 and 69.
         leftSideBannerRowHeight = (int)leftSideTableLayoutPanel.RowStyles[0].Height;
         leftSideSummaryRowHeight = (int)leftSideTableLayoutPanel.RowStyles[1].Height;

         // These pages are created in code because they are hosted by the left banner, not placed
         // in the designer layout.
         this.detailInfoPage = new ActivityDetailInfoPage();
         this.splitsPage = new ActivitySplitsPage();
         this.speedPage = new ActivitySpeedPage();
         this.elevationPage = new ActivityElevationPage();
         this.workoutPage = new ActivityWorkoutPage();
         this.cadencePage = new ActivityCadencePage();
         this.powerPage = new ActivityPowerPage();
         this.customFieldsPage = new ActivityCustomFieldsPage();

         // Each page reads its selection through this window, and so through the activities list.
         summaryInfoPage.SelectionProvider = this;
         detailInfoPage.SelectionProvider = this;
         splitsPage.SelectionProvider = this;
         speedPage.SelectionProvider = this;
         elevationPage.SelectionProvider = this;
         workoutPage.SelectionProvider = this;
         cadencePage.SelectionProvider = this;
         powerPage.SelectionProvider = this;
         customFieldsPage.SelectionProvider = this;
         gpsRoutePage.SelectionProvider = this;

         activitiesList.KeyDown += new KeyEventHandler(OnActivitiesListKeyDown);
         // List selection drives the calendar date and the current-activity subscription; see
         // OnActivitiesListSelectedItemsChanged.
         activitiesList.SelectedItemsChanged += new EventHandler(OnActivitiesListSelectedItemsChanged);

         // The banner shows whichever page is current inside this scrolling panel. The summary
         // page sits in its own row and is not a banner page.
         leftSideBanner.PageContentPanel = leftSidePagesContainer;
         // The order here is the page order in the banner. Plugin pages are appended later, so
         // Pages[0] stays the detail info page, which ItemAdded relies on.
         leftSideBanner.Pages = new IDialogPage[] {
            detailInfoPage,
            splitsPage, 
            speedPage,
            elevationPage,
            workoutPage,
            cadencePage, 
            powerPage,
            customFieldsPage,
         };

         // Starts every banner page un-maximized and listens for PageMaximized so the layout can
         // hide or show the other panels.
         foreach (IDialogPage page in leftSideBanner.Pages)
         {
            if (page is IDetailPage)
            {
               ((IDetailPage)page).PageMaximized = false;
            }
            page.PropertyChanged += new PropertyChangedEventHandler(OnLeftSidePagePropertyChanged);
         }

         // Lets the right banner's menu act on the route page's map control.
         rightSideBanner.RouteControl = gpsRoutePage.RouteControl;
         gpsRoutePage.ItemDoubleClick += new RouteControlEvents.ItemEventHandler(OnGpsRoutePageItemDoubleClick);

         // The summary and route pages are included so they also receive theme, culture, view and
         // application updates.
         allDetailPages = new IDetailPage[] { summaryInfoPage, detailInfoPage, splitsPage, speedPage,
            elevationPage, workoutPage, cadencePage, powerPage, customFieldsPage, gpsRoutePage
         };

         // The manager offers two states. Panel3LowerRight collapses the left side, so the route
         // page fills the bottom area, and any other state shows both sides.
         rightSideViewStateManager = new ViewStateManager(rightSideBanner,
            new PanelState[] { PanelState.Panel2LowerHalf, PanelState.Panel3LowerRight },
            delegate(object sender, ViewStateManager.ViewStateChangedEventArgs e)
            {
               bottomSplitContainer.Panel1Collapsed = (e.ViewState == PanelState.Panel3LowerRight);
            });
      }

      #region IViewMainWindow Members
      /// <summary>
      /// Appends the plugin detail pages for the given view to the banner and to allDetailPages,
      /// then passes the view to every ActivityDetailPage. Each call appends the plugin pages
      /// again.
      /// </summary>
      public virtual IDailyActivityView OwningView
      {
         set
         {
            // Copy the list before we modify it.
            allDetailPages = new List<IDetailPage>(allDetailPages);
            // Plugin pages get the same PageMaximized handler as the built-in pages.
            AddPluginPages(leftSideBanner, ExtendDetailPagesManager.Instance.GetActivityDetailPages(value), 
               new PropertyChangedEventHandler(OnLeftSidePagePropertyChanged));
            // Set the view for all detail pages
            foreach (IDetailPage page in allDetailPages)
            {
               // Only ActivityDetailPage instances take a View; plugin pages of other types are
               // skipped.
               if (page is ActivityDetailPage)
               {
                  ((ActivityDetailPage)page).View = value;
               }
            }
         }
      }

      /// <summary>
      /// Rebuilds the banner's page list with one separator before the plugin pages, added only if
      /// there is at least one plugin page. For example, 8 built-in pages and 2 plugin pages give
      /// 11 entries: 8 pages, a separator and 2 pages. An empty plugin list leaves the pages
      /// unchanged, apart from being reassigned.
      /// </summary>
      private void AddPluginPages(PageSelectorBanner pageSelectorBanner, IList<IDetailPage> pluginDetailPages, PropertyChangedEventHandler pagePropertyChangedHandler)
      {
         // Works on a copy, then assigns the whole list back to the banner at the end.
         IList<IDialogPage> pages = new List<IDialogPage>(pageSelectorBanner.Pages);

         bool first = true;
         foreach (IDetailPage page in pluginDetailPages)
         {
            if (first)
            {
               first = false;
               pages.Add(new PageSelectorBanner.PageSelectorSeparator());
            }

            pages.Add(page);
            // Plugin pages added here get Application only if this runs before the Application
            // setter, because that setter walks allDetailPages as it is then.
            allDetailPages.Add(page);

            page.PageMaximized = false;
            if (pagePropertyChangedHandler != null)
            {
               page.PropertyChanged += pagePropertyChangedHandler;
            }
         }

         pageSelectorBanner.Pages = pages;
      }

      /// <summary>
      /// Stores the application and pushes units and filters to the list. It hands the logbook to
      /// the list and every ActivityDetailPage, then subscribes to the change events that keep the
      /// view current. It does not set the logbook field or subscribe to collection changes; that
      /// happens only on a later "Logbook" property change.
      /// </summary>
      public virtual IApplication Application
      {
         set
         {
            application = value;
            // The field is assigned first because RefreshControls reads application throughout.
            RefreshControls();
            activitiesList.Logbook = application.Logbook;

            // Set the IApplication object for all detail pages 
            foreach (IDetailPage page in allDetailPages)
            {
               if (page is ActivityDetailPage)
               {
                  ((ActivityDetailPage)page).Application = value;
               }
            }

            application.Calendar.SelectedChanged += new EventHandler(Calendar_SelectedChanged);
            application.SystemPreferences.PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
            application.DisplayOptions.PropertyChanged += new PropertyChangedEventHandler(DisplayOptions_PropertyChanged);
            application.PropertyChanged += new PropertyChangedEventHandler(application_PropertyChanged);
         }
      }

      /// <summary>
      /// Navigates from a bookmark string. If its "id" names an activity, that activity and its
      /// week are selected, and "mode" set to "add" also prepares the view for entry. Otherwise the
      /// week of the current calendar date is shown. A "pageid" then picks the left page, and units
      /// and calendar marks are refreshed.
      /// </summary>
      public virtual void ShowPage(String bookmark)
      {
         ViewBookmarkParameters bookmarkParams = ViewBookmarkParameters.FromString(bookmark);

         // Select an activity?
         IGPSRouteItem reqActivity = BookmarkRouteItem(bookmarkParams);
         // A null result or a route item that is not an activity falls through to showing the
         // calendar date's week.
         if (reqActivity is IActivity)
         {
            SetSelectedActivity((IActivity)reqActivity);

            // Special addition mode?
            if (bookmarkParams.HasParam("mode"))
            {
               String mode = bookmarkParams.ParamValue("mode");
               // Compared case-sensitively, unlike the "id" and "pageid" lookups.
               if (mode == "add")
               {
                  ItemAdded();
               }
            }
         }
         else
         {
            SetSelectedToCalendarDate();
         }

         // Select an activity detail page?
         IDialogPage pageToShow = BookmarkPage(bookmarkParams);
         if (pageToShow != null)
         {
            leftSideBanner.CurrentPage = pageToShow;
         }

         // Runs even when nothing changed, so calendar marks are rebuilt each time the view is
         // shown.
         RefreshControls();
         RefreshCalendarMarks();
      }

      public virtual Boolean HidePage()
      {
         // Always lets the host hide this view.
         return true;
      }

      /// <summary>
      /// Forwards the theme to the toolbars, the list and every entry in allDetailPages, including
      /// plugin pages added by OwningView.
      /// </summary>
      public virtual void ThemeChanged(ITheme visualTheme)
      {
         listButtons.ThemeChanged(visualTheme);
         activitiesList.ThemeChanged(visualTheme);
         leftSideBanner.ThemeChanged(visualTheme);
         rightSideBanner.ThemeChanged(visualTheme);
         foreach (IDetailPage page in allDetailPages)
         {
            page.ThemeChanged(visualTheme);
         }
      }

      public virtual void UICultureChanged(CultureInfo culture)
      {
         listButtons.UICultureChanged(culture);
         activitiesList.UICultureChanged(culture);
         leftSideBanner.UICultureChanged(culture);
         rightSideBanner.UICultureChanged(culture);
         foreach (IDetailPage page in allDetailPages)
         {
            page.UICultureChanged(culture);
         }
      }
      #endregion

      #region ISelectionProvider Members

      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public virtual IList SelectedItems
      {
         // Both directions go straight to the activities list; this window keeps no selection of
         // its own.
         get { return activitiesList.SelectedItems; }
         set { activitiesList.SelectedItems = value; }
      }

      /// <summary>
      /// Raised after the calendar date has been moved to match the list's new selection, with the
      /// list as sender.
      /// </summary>
      public event System.EventHandler SelectedItemsChanged;

      #endregion

      #region Public members

      /// <summary>
      /// Raised by SetViewDates only when the computed week start differs from the previous one.
      /// </summary>
      public event System.EventHandler WeekStartDateChanged;

      public DateTime WeekStartDate
      {
         get { return currentStart; }
      }

      /// <summary>
      /// Moves the calendar 7 days back and then reloads explicitly, so the list follows even when
      /// the calendar handler skips work because the view is hidden. A second reload is cheap,
      /// because SetViewDates skips the range reload when the week start is unchanged.
      /// </summary>
      public void GoBackOneWeek()
      {
         application.Calendar.Selected = SubtractWeek(application.Calendar.Selected.Date);
         SetSelectedToCalendarDate();
      }

      public void GoForwardOneWeek()
      {
         application.Calendar.Selected = AddWeek(application.Calendar.Selected.Date);
         SetSelectedToCalendarDate();
      }

      public void GoToToday()
      {
         application.Calendar.Selected = DateTime.Today;
         SetSelectedToCalendarDate();
      }

      /// <summary>
      /// Prepares the view for entering a new activity. It restores the default split view, shows
      /// the first banner page, un-maximizes every page and puts focus in the summary page.
      /// </summary>
      virtual public void ItemAdded()
      {
         // Show the left panel
         rightSideViewStateManager.ViewState = rightSideViewStateManager.DefaultViewState;
         // Guards the index below for a banner without pages.
         if (leftSideBanner.Pages.Count > 0)
         {
            leftSideBanner.CurrentPage = leftSideBanner.Pages[0];
         }

         foreach (IDialogPage page in leftSideBanner.Pages)
         {
            // Allow pages to show
            if (page is IDetailPage)
            {
               ((IDetailPage)page).PageMaximized = false;
            }
         }

         // Arguments are forward, tab stops only, nested, and wrap, so focus lands on the first
         // tab-stop control inside the summary page.
         summaryInfoPage.SelectNextControl(null, true, true, true, true);
      }

      /// <summary>
      /// Opens a tree popup of the logbook's activity categories under the subtitle area. Picking a
      /// category sets the display-option filter, which triggers DisplayOptions_PropertyChanged and
      /// so RefreshControls.
      /// </summary>
      public void OpenActivityCategoriesFilterPopup(System.Drawing.Rectangle subTitleRect)
      {
         // No logbook means there are no categories to list.
         if (application.Logbook == null) return;

         Rectangle rect = subTitleRect;
         // Shifts 5 px inward (mirrored to -5 for right-to-left) and 9 px down, then narrows by 3.
         // For example, (100, 20, 200, 16) becomes (105, 29, 197, 16) in left-to-right layout.
         rect.Offset((RightToLeft == System.Windows.Forms.RightToLeft.No) ? 5 : -5, 9);
         rect.Width -= 3;

         TreeListPopup popup = new TreeListPopup();
         popup.RightToLeft = this.RightToLeft;
         popup.Height = 400;
         popup.ThemeChanged(application.VisualTheme);
         popup.Tree.Columns.Add(new TreeList.Column("Name"));
         popup.Tree.RowData = application.Logbook.ActivityCategories;
         popup.Tree.ContentProvider = new ActivityCategoryContentProvider();
         popup.Tree.ShowPlusMinus = false;
         popup.FitContent = true;

         // Select the currently selected filter.
         if (application.DisplayOptions.SelectedCategoryFilter != null)
            popup.Tree.Selected = new object[] { application.DisplayOptions.SelectedCategoryFilter };

         // Expand out all the categories that have subcategories.
         IList expanded = new ArrayList();
         // Collects every category that has subcategories so the tree opens fully expanded.
         foreach (IActivityCategory cat in ActivityCategory.AllCategories(application.Logbook.ActivityCategories))
         {
            if (cat.SubCategories.Count > 0)
               expanded.Add(cat);
         }
         popup.Tree.Expanded = expanded;

         popup.ItemSelected += delegate(object sender, TreeListPopup.ItemSelectedEventArgs e)
         {
            // Non-category items are ignored and leave the filter as it was.
            if (e.Item is IActivityCategory)
               application.DisplayOptions.SelectedCategoryFilter = (IActivityCategory)e.Item;
         };
         popup.Popup(rect);
      }

      #endregion

      #region Private members

      /// <summary>
      /// Double-clicking an activity on the map selects it and jumps to its week; other route items
      /// are ignored.
      /// </summary>
      protected void OnGpsRoutePageItemDoubleClick(object sender, RouteControlEvents.ItemEventArgs e)
      {
         if (e.Item.Item is IActivity)
         {
            SetSelectedActivity((IActivity)e.Item.Item);
         }
      }

      /// <summary>
      /// Binds the two splitter positions and the list's column configuration to the stored
      /// preferences, and passes them to the chart, splits, workout and custom-field pages. The
      /// summary, detail info and route pages get none.
      /// </summary>
      internal ActivityPreferences Preferences
      {
         set
         {
            preferences = value;
            // The list splitter position is stored under "Height" and the detail splitter under
            // "DetailWidth".
            new SplitContainerController(mainSplitContainer, preferences.DailyActivityView.List, "Height");
            new SplitContainerController(bottomSplitContainer, preferences.DailyActivityView, "DetailWidth");
            new ConfiguredTreeListPreferencesController(activitiesList, preferences.DailyActivityView.List);
            splitsPage.Preferences = value;
            speedPage.Preferences = value;
            elevationPage.Preferences = value;
            workoutPage.Preferences = value;
            cadencePage.Preferences = value;
            powerPage.Preferences = value;
            customFieldsPage.Preferences = value;
         }
      }

      internal ISelectionProvider<IItemTrackSelectionInfo> RouteSelectionProvider
      {
         get { return routeSelectionProvider; }
      }

      internal IList RouteSelectedItems
      {
         set { }
         get { return null; }
      }
      #endregion

      #region Private Event Handlers
      private void Calendar_SelectedChanged(object sender, EventArgs e)
      {
         // While hidden, date changes are not applied; ShowPage resyncs from the calendar date
         // when the view is shown again.
         if (this.Visible)
            SetSelectedToCalendarDate();
      }

      private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         switch (e.PropertyName)
         {
            // Only unit changes matter here, because they alter the units pushed to the list.
            case "DistanceUnits":
            case "ElevationUnits":
            case "EnergyUnits":
            case "TemperatureUnits":
               RefreshControls();
               break;
         }
      }

      private void DisplayOptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         switch (e.PropertyName)
         {
            // A filter change changes both the list contents and which dates get calendar
            // highlights.
            case "SelectedCategoryFilter":
            case "SelectedClimbZone":
               RefreshControls();
               break;
         }
      }

      /// <summary>
      /// On a logbook switch, drops the listener on the old selected activity and moves the
      /// collection listener from the old logbook to the new one. It then rebinds the list and
      /// refreshes. The new logbook may be null, in which case no collection listener is attached.
      /// </summary>
      private void application_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Logbook changed.
         if (e.PropertyName == "Logbook")
         {
            // Get notified if any activities are edited.
            if (currentActivity != null)
               currentActivity.PropertyChanged -= new PropertyChangedEventHandler(OnActivityPropertyChanged);
            // Cleared so the next selection change does not unsubscribe from an activity of the
            // old logbook.
            currentActivity = null;

            // Get notified if the logbook collection changes.
            if (logbook != null)
               logbook.Activities.CollectionChanged -= OnLogbookActivitiesCollectionChanged;
            logbook = application.Logbook;
            if (logbook != null)
               logbook.Activities.CollectionChanged += OnLogbookActivitiesCollectionChanged;

            // Update activities list
            activitiesList.Logbook = application.Logbook;
            RefreshControls();
         }
      }

      private void OnLogbookActivitiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs<IActivity> e)
      {
         // Only adds, changes and removals can move calendar highlights; other actions are
         // ignored.
         if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Change || e.Action == NotifyCollectionChangedAction.Remove)
         {
            if (this.Visible)
               RefreshCalendarMarks();
         }
      }

      /// <summary>
      /// Reacts to edits of the selected activity. A category edit that falls outside the current
      /// filter switches the filter, and a start-time edit moves the view to the new date.
      /// </summary>
      private void OnActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Only respond to changes while the view is visible.
         if (!IsHandleCreated || !Visible) return;
         // The event may arrive off the UI thread. In that case the call is queued on the
         // control's thread and re-enters this method there.
         if (this.InvokeRequired)
         {
            MethodInvoker invoker = delegate() { OnActivityPropertyChanged(sender, e); };
            this.BeginInvoke(invoker);
            return;
         }

         // Works from the list's current selection, not from sender. If that yields no activity,
         // nothing happens.
         IActivity activity = CollectionUtils.GetSingleItemOfType<IActivity>(activitiesList.SelectedItems);
         if (activity == null)
            return;

         switch (e.PropertyName)
         {
            case "Category":
               // If new category does not fit the filter, switch the filter.
               IActivityCategory filter = SelectedCategoryFilter;
               // For example, with the filter on My Categories and an activity moved into a
               // friends category, the check fails. The filter then becomes the Friends root, or
               // the My Categories root for any other category, so the activity stays visible.
               if (!ActivityCategory.IsDecendant(filter, activity.Category))
               {
                  IActivityCategory selectedCategory = ActivityCategory.FindCategoryById(application.Logbook.ActivityCategories, ActivityCategory.MyCategories_ID);
                  IActivityCategory friendsCategory = ActivityCategory.FindCategoryById(application.Logbook.ActivityCategories, ActivityCategory.MyFriendsCategories_ID);
                  if (ActivityCategory.IsDecendant(friendsCategory, activity.Category))
                     selectedCategory = friendsCategory;
                  application.DisplayOptions.SelectedCategoryFilter = selectedCategory;
               }
               break;
            // A new start time can move the activity to another day or week, so it is reselected
            // and the highlighted dates are rebuilt.
            case "StartTime":
               SetSelectedActivity(activity);
               RefreshCalendarMarks();
               break;
         }
      }

      /// <summary>
      /// Keeps the activity subscription, the calendar date and listeners in step with the list
      /// selection. A single activity moves the calendar to its local start date, and a day group
      /// row moves it to that day.
      /// </summary>
      private void OnActivitiesListSelectedItemsChanged(object sender, EventArgs e)
      {
         IActivity activity = CollectionUtils.GetSingleItemOfType<IActivity>(activitiesList.SelectedItems);
         GroupedActivities multiActivity = CollectionUtils.GetSingleItemOfType<GroupedActivities>(activitiesList.SelectedItems);

         // Unsubscribes first so at most one activity is listened to at a time.
         if (currentActivity != null)
            currentActivity.PropertyChanged -= OnActivityPropertyChanged;
         currentActivity = activity;
         if (currentActivity != null)
            currentActivity.PropertyChanged += OnActivityPropertyChanged;

         if (activity != null)
         {
            // Move the calendar date to this activity.
            application.Calendar.Selected = Data.Activity.LocalTime(activity, activity.StartTime).Date;
         }
         else if (multiActivity != null && multiActivity.GroupItem is GroupedActivities.DayGroup)
         {
            // Covers selecting a day's group row instead of a single activity.
            application.Calendar.Selected = ((GroupedActivities.DayGroup)multiActivity.GroupItem).Date;
         }
         if (SelectedItemsChanged != null) SelectedItemsChanged(sender, e);
      }

      private void OnActivitiesListKeyDown(object sender, KeyEventArgs e)
      {
         // Delete removes the selected activities through RemoveActivityAction, but only once an
         // application has been set.
         if (e.KeyCode == Keys.Delete && application != null)
         {
            RemoveActivityAction action = new RemoveActivityAction(application, this);
            action.Run(Rectangle.Empty);
         }
      }

      /// <summary>
      /// When the current page's PageMaximized changes, collapses or restores the right route
      /// panel, the banner row and the summary row together, so a maximized page fills the whole
      /// bottom area.
      /// </summary>
      private void OnLeftSidePagePropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == "PageMaximized")
         {
            IDialogPage activePage = leftSideBanner.CurrentPage;
            if (activePage is IDetailPage)
            {
               // Layout is suspended so the collapse and the row changes apply in one pass, and
               // the finally block resumes it even if a step throws.
               SuspendLayout();
               try
               {
                  bool isMaximized = ((IDetailPage)activePage).PageMaximized;
                  bottomSplitContainer.Panel2Collapsed = isMaximized;
                  // Setting the height to 0 collapses the absolute-sized row. Hiding the control
                  // keeps it from drawing into that row.
                  leftSideTableLayoutPanel.RowStyles[0].Height = isMaximized ? 0 : leftSideBannerRowHeight;
                  leftSideTableLayoutPanel.GetControlFromPosition(0, 0).Visible = !isMaximized;
                  leftSideTableLayoutPanel.RowStyles[1].Height = isMaximized ? 0 : leftSideSummaryRowHeight;
                  leftSideTableLayoutPanel.GetControlFromPosition(0, 1).Visible = !isMaximized;
               }
               finally
               {
                  ResumeLayout(true);
               }
            }
         }
      }

      #endregion

      #region Private Methods

      #region Refresh
      /// <summary>
      /// Pushes unit, pace and speed settings from the effective category filter (or the system
      /// preferences when there is none), heart-rate type, filter and climb zone to the list. It
      /// needs application to be set.
      /// </summary>
      private void RefreshControls()
      {
         activitiesList.PaceDistance = SelectedCategoryPaceDistance;
         activitiesList.SpeedDistance = SelectedCategorySpeedDistance;
         activitiesList.DistanceUnits = SelectedCategoryDistanceUnits;
         activitiesList.ElevationUnits = SelectedCategoryElevationUnits;
         activitiesList.WeightUnits = application.SystemPreferences.WeightUnits;
         activitiesList.EnergyUnits = application.SystemPreferences.EnergyUnits;
         activitiesList.TemperatureUnits = application.SystemPreferences.TemperatureUnits;
         activitiesList.HeartRatePercentType = application.SystemPreferences.AnalysisSettings.HeartRatePercentType;
         activitiesList.ActivityCategoryFilter = application.DisplayOptions.SelectedCategoryFilter;
         activitiesList.ClimbZone = application.DisplayOptions.SelectedClimbZone;

         // Calendar marks are rebuilt only while visible; ShowPage rebuilds them when the view is
         // shown.
         if (this.Visible)
            RefreshCalendarMarks();
      }
      #endregion

      protected void SetSelectedToCalendarDate()
      {
         // Passing no activity makes SetViewDates select the row for the calendar date instead of
         // a specific activity.
         SetViewDates(application.Calendar.Selected.Date, null);
      }

      // Sets the calendar date (including the view start and end date) and the selected activity item.
      private void SetSelectedActivity(IActivity activity)
      {
         // Uses the activity's local start date, so the calendar shows the day it happened in
         // local time, not its raw timestamp's day.
         application.Calendar.Selected = Data.Activity.LocalTime(activity, activity.StartTime).Date;
         SetViewDates(application.Calendar.Selected.Date, activity);
      }

      /// <summary>
      /// Loads the week containing the date and selects either the given activity or the date's
      /// row, all inside one list update batch. WeekStartDateChanged fires and the range reloads
      /// only when the week start actually changes.
      /// </summary>
      private void SetViewDates(DateTime date, IActivity activity)
      {
         // Starts true, so if BeginUpdate throws, the finally block still calls EndUpdate.
         // Otherwise EndUpdate runs only when BeginUpdate reports that it started a batch.
         bool suspended = true;
         try
         {
            suspended = activitiesList.BeginUpdate();

            DateTime start = StartForDate(date);
            if (currentStart != start)
            {
               currentStart = start;
               if (WeekStartDateChanged != null) WeekStartDateChanged(this, new EventArgs());
               
               // The range ends one tick before the next week. For example, a week starting Monday
               // 00:00 covers up to Sunday 23:59:59.9999999.
               DateTime end = start.AddDays(7).AddTicks(-1);
               activitiesList.SetDateRange(start, end);
            }

            if (activity != null)
               activitiesList.Selected = new object[] { activity };
            else
               activitiesList.SelectRow(application.Calendar.Selected.Date);
         }
         finally
         {
            if (suspended)
               activitiesList.EndUpdate();
         }
      }

      private DateTime AddWeek(DateTime date)
      {
         return date.AddDays(7);
      }

      private DateTime SubtractWeek(DateTime date)
      {
         return date.AddDays(-7);
      }

      // This is the first day of the week containing the given date
      private DateTime StartForDate(DateTime date)
      {
         // Returns the date, without its time, of the most recent week start on or before it. For
         // example, with StartOfWeek value 1 and a Wednesday (DayOfWeek 3), the difference is -2
         // and the result is the Monday before. With a Sunday (0), the difference 1 is positive
         // and becomes -6, also a Monday.
         DateTime startDate = new DateTime(date.Date.Year, date.Date.Month, date.Date.Day);
         int weekdayDifference = (int)application.SystemPreferences.StartOfWeek - (int)startDate.DayOfWeek;
         // A positive difference would land after the date, so 7 is subtracted to use the previous
         // week's start instead.
         if (weekdayDifference > 0) weekdayDifference -= 7;
         startDate = startDate.AddDays(weekdayDifference);
         return startDate;
      }

      /// <summary>
      /// Gets the currently selected category filter, or the My Categories root filter if no filter is selected.
      /// </summary>
      private IActivityCategory SelectedCategoryFilter
      {
         get
         {
            // Can still be null when no filter is chosen and no logbook is loaded.
            IActivityCategory filter = application.DisplayOptions.SelectedCategoryFilter;
            if (filter == null && application.Logbook != null)
               filter = ActivityCategory.FindCategoryById(application.Logbook.ActivityCategories, ActivityCategory.MyCategories_ID);

            return filter;
         }
      }

      private Length SelectedCategoryPaceDistance
      {
         get
         {
            // With no filter, a pace distance of one unit of the system distance units is used.
            if (SelectedCategoryFilter == null)
               return new Length(1, application.SystemPreferences.DistanceUnits);
            else
               return SelectedCategoryFilter.PaceDistance;
         }
      }

      private Length SelectedCategorySpeedDistance
      {
         get
         {
            if (SelectedCategoryFilter == null)
               return new Length(1, application.SystemPreferences.DistanceUnits);
            else
               return SelectedCategoryFilter.SpeedDistance;
         }
      }

      private Length.Units SelectedCategoryDistanceUnits
      {
         get
         {
            if (SelectedCategoryFilter == null)
               return application.SystemPreferences.DistanceUnits;
            else
               return SelectedCategoryFilter.DistanceUnits;
         }
      }

      private Length.Units SelectedCategoryElevationUnits
      {
         get
         {
            if (SelectedCategoryFilter == null)
               return application.SystemPreferences.ElevationUnits;
            else
               return SelectedCategoryFilter.ElevationUnits;
         }
      }

      private Speed.Units SelectedCategorySpeedUnits
      {
         get
         {
            if (SelectedCategoryFilter == null)
               return Speed.Units.MetersPerSecond;
            else
               return SelectedCategoryFilter.SpeedUnits;
         }
      }

      /// <summary>
      /// Finds the activity indicated by the view bookmark parameters, if present.
      /// </summary>
      /// <param name="bookmarkParams">null if no parameters.</param>
      private IGPSRouteItem BookmarkRouteItem(ViewBookmarkParameters bookmarkParams)
      {
         // Searches for the first activity whose ReferenceId matches the "id" value, ignoring
         // case. It returns null if there is no logbook, no id or no match.
         if (application.Logbook != null && bookmarkParams.HasParam("id"))
         {
            String id = bookmarkParams.ParamValue("id");
            foreach (IGPSRouteItem loadActivity in application.Logbook.Activities)
            {
               if (loadActivity.ReferenceId.Equals(id, StringComparison.InvariantCultureIgnoreCase))
               {
                  return loadActivity;
               }
            }
         }

         // If we get here, we didn't find anything
         return null;
      }

      /// <summary>
      /// Finds the detail page indicated by the view bookmark parameters, if present.
      /// </summary>
      private IDialogPage BookmarkPage(ViewBookmarkParameters bookmarkParams)
      {
         // Matches the "pageid" value against each banner page's Id text, ignoring case. Only
         // banner pages are searched, so the summary and route pages cannot be chosen this way.
         if (bookmarkParams.HasParam("pageid"))
         {
            String pageId = bookmarkParams.ParamValue("pageid");
            foreach (IDialogPage page in leftSideBanner.Pages)
            {
               IDetailPage detailPage = page as IDetailPage;
               if (detailPage != null)
               {
                  if (detailPage.Id.ToString().Equals(pageId, StringComparison.InvariantCultureIgnoreCase))
                  {
                     return detailPage;
                  }
               }
            }
         }

         // If we get here, we didn't find anything
         return null;
      }

      /// <summary>
      /// Updates the dates in the calendar where there are activities.
      /// </summary>
      private void RefreshCalendarMarks()
      {
         // Highlights each local date with at least one activity under the effective filter, each
         // date once. It marks each athlete info date flagged sick, missed workout or injured.
         ILogbook logbook = application.Logbook;
         IList<DateTime> dates = new List<DateTime>();
         if (logbook != null)
         {
            // Read once before the loop, not once per activity.
            IActivityCategory filter = SelectedCategoryFilter;
            foreach (IActivity activity in logbook.Activities)
            {
               // Take into account the category filter.
               if (ActivityCategory.IsDecendant(filter, activity.Category))
               {
                  DateTime date = Data.Activity.LocalTime(activity, activity.StartTime).Date;
                  if (!dates.Contains(date))
                  {
                     dates.Add(date);
                  }
               }
            }
         }

         IAthlete athlete = application.Logbook != null ? application.Logbook.Athlete : null;
         IList<DateTime> markedDates = new List<DateTime>();
         if (athlete != null)
         {
            IList<DateTime> ents = athlete.InfoEntries.EntryDates;
            foreach (DateTime date in ents)
            {
               IAthleteInfoEntry entry = athlete.InfoEntries.EntryForDate(date);
               // Only these three flags mark a date; entries with none of them set leave the date
               // unmarked.
               if (entry.Sick || entry.MissedWorkout || entry.Injured)
               {
                  markedDates.Add(date);
               }
            }
         }
         application.Calendar.SetHighlightedDates(dates);
         application.Calendar.SetMarkedDates(markedDates);
      }
      #endregion

      /// <summary>
      /// Holds route track selections. SelectedItemsChanged fires only when a different list
      /// reference is assigned; changing the list's contents in place raises nothing.
      /// </summary>
      private class ViewRouteSelectionProvider : ISelectionProvider<IItemTrackSelectionInfo>
      {
         IList<IItemTrackSelectionInfo> selectedItems = new List<IItemTrackSelectionInfo>();

         public IList<IItemTrackSelectionInfo> SelectedItems
         {
            get { return selectedItems; }
            set
            {
               // Assigning the same list instance again is a no-op and raises no event.
               if (selectedItems == value)
                  return;
               selectedItems = value;

               if (SelectedItemsChanged != null)
                  SelectedItemsChanged(this, new EventArgs());
            }
         }

         public event EventHandler SelectedItemsChanged;
      }
   }
}
