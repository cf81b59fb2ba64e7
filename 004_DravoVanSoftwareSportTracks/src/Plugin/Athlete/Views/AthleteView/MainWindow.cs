/*
 * Shows an athlete's history: a summary page, a chart and detail pages selected through a banner
 * sit above a list of history entries. A single selected item, either a date or a group of
 * entries, is kept in step with the application calendar and the history list, and
 * SelectedItemsChanged is raised whenever that item changes. Setting Application wires unit,
 * logbook, licence and calendar events, and ShowPage relies on it being set first. SetLogbook
 * moves the athlete subscription, which keeps the calendar highlights, calendar marks and the
 * trial warning row current. Setting OwningView appends plugin detail pages after the built-in
 * ones, so theme and culture changes reach them too.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Pages;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Actions;
using DravoVanSoftware.SportTracks.Controller;
using System.ComponentModel;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Preferences;
using System.Collections;
using System.Globalization;
using DravoVanSoftware.SportTracks.UI.Controls;
using System.Drawing;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Views;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView
{
   /// <summary>
   /// Acts as the selection provider for every page it hosts, so each page reads the current date
   /// or group through SelectedItems.
   /// </summary>
   internal class MainWindow : UserControl, IViewMainWindow, ISelectionProvider
   {
      public MainWindow()
      {
         InitializeComponent();

         // The two left-side pages are built here in code rather than in InitializeComponent, so
         // they exist before the banner and the page list take them.
         historyEntryDetailPage = new AthleteHistoryEntryDetailPage();
         customFieldsPage = new AthleteHistoryEntryCustomFieldsPage();

         summaryInfoPage.SelectionProvider = this;
         historyEntryDetailPage.SelectionProvider = this;
         customFieldsPage.SelectionProvider = this;
         chartPage.SelectionProvider = this;

         historyList.KeyDown += new KeyEventHandler(historyList_KeyDown);
         historyList.SelectedItemsChanged += new EventHandler(OnHistoryListSelectedItemsChanged);
         historyList.SelectDefaultRowHandler += new EventHandler(OnHistoryListSelectDefaultRowHandler);

         leftSideBanner.SelectionProvider = this;
         leftSideBanner.PageContentPanel = leftSidePagesContainer;
         // Only these two pages are switched by the banner; the summary and chart pages stay fixed
         // in the layout.
         leftSideBanner.Pages = new IDialogPage[] { historyEntryDetailPage, customFieldsPage };

         // A fixed-size array; the OwningView setter copies it into a List before plugin pages are
         // added to it.
         allDetailPages = new IDetailPage[] { summaryInfoPage, historyEntryDetailPage, customFieldsPage, chartPage };
      }

      public virtual IAthleteView OwningView
      {
         set
         {
            // Find detail pages from plugins
            allDetailPages = new List<IDetailPage>(allDetailPages);
            AddPluginPages(leftSideBanner, ExtendDetailPagesManager.Instance.GetAthleteDetailPages(value), null);
         }
      }

      /// <summary>
      /// Keeps the banner's existing pages and adds one separator, only when at least one plugin
      /// page exists, before the plugin pages. Each plugin page is also added to allDetailPages and
      /// is reset so it does not start maximized. With a null handler, as passed from OwningView,
      /// no PropertyChanged subscription is made.
      /// </summary>
      private void AddPluginPages(PageSelectorBanner pageSelectorBanner, IList<IDetailPage> pluginDetailPages, PropertyChangedEventHandler pagePropertyChangedHandler)
      {
         IList<IDialogPage> pages = new List<IDialogPage>(pageSelectorBanner.Pages);
         bool separatorAdded = false;
         foreach (IDetailPage page in pluginDetailPages)
         {
            if (!separatorAdded)
            {
               separatorAdded = true;
               pages.Add(new PageSelectorBanner.PageSelectorSeparator());
            }

            pages.Add(page);
            allDetailPages.Add(page);
            page.PageMaximized = false;
            if (pagePropertyChangedHandler != null)
               page.PropertyChanged += pagePropertyChangedHandler;
         }

         pageSelectorBanner.Pages = pages;
      }

      public virtual IApplication Application
      {
         set
         {
            application = value;
            // Copies the current units once; SystemPreferences_PropertyChanged keeps them current
            // afterwards.
            historyList.EnergyUnits = application.SystemPreferences.EnergyUnits;
            historyList.WeightUnits = application.SystemPreferences.WeightUnits;
            foreach (IDetailPage page in allDetailPages)
            {
               // Only pages of this type take the application; all other pages are skipped.
               if (page is AthleteHistoryDetailPage)
               {
                  ((AthleteHistoryDetailPage)page).Application = value;
               }
            }

            application.SystemPreferences.PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
            application.PropertyChanged += new PropertyChangedEventHandler(application_PropertyChanged);

            application.Calendar.SelectedChanged += new EventHandler(Calendar_SelectedChanged);
            // Runs last so the logbook is attached once every handler above is in place.
            SetLogbook(application.Logbook);
         }
      }
      /// <summary>
      /// Moves the selection to the calendar's date, then refreshes the marks, because SetLogbook
      /// refreshes them only while the view is visible.
      /// </summary>
      public virtual void ShowPage(String bookmark)
      {
         DateTime selectedDate = application.Calendar.Selected.Date;
         if (selectedDate != DateTime.MinValue)
            SelectedDate = selectedDate;

         RefreshCalendarMarks();
      }

      /// <summary>
      /// Always returns true; nothing is checked or saved on hide.
      /// </summary>
      public virtual bool HidePage()
      {
         return true;
      }

      public virtual void ThemeChanged(ITheme visualTheme)
      {
         // The trial panel takes its colour from Licensing rather than from the theme.
         viewTrialWarningPanel.BackColor = Licensing.TrialPanelMessageBackColor;
         historyListBanner.ThemeChanged(visualTheme);
         historyList.ThemeChanged(visualTheme);
         leftSideBanner.ThemeChanged(visualTheme);
         foreach (IDetailPage page in allDetailPages)
         {
            page.ThemeChanged(visualTheme);
         }
      }

      public virtual void UICultureChanged(CultureInfo culture)
      {
         historyListBanner.Text = CommonResources.Text.LabelHistory;
         historyList.UICultureChanged(culture);
         leftSideBanner.UICultureChanged(culture);
         foreach (IDetailPage page in allDetailPages)
         {
            page.UICultureChanged(culture);
         }
      }

      #region IMultipleViewItemSelect Members

      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public virtual IList SelectedItems
      {
         // Yields a list of zero or one item: the selected date or group.
         get
         {
            IList list = new ArrayList();
            if (selectedItem != null) list.Add(selectedItem);
            return list;
         }
         set
         {
            // A single date takes precedence; a group is tried only when no date is found, and any
            // other content leaves the selection unchanged.
            DateTime selectedDate = Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<DateTime>(value);
            if (selectedDate != DateTime.MinValue)
            {
               SelectedDate = selectedDate;
            }
            else
            {
               GroupedAthleteInfoEntries selectedGroup = Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<GroupedAthleteInfoEntries>(value);
               if (selectedGroup != null)
               {
                  SelectedGroup = selectedGroup;
               }
            }
         }
      }

      public event EventHandler SelectedItemsChanged;

      /// <summary>
      /// Shows the first banner page and moves focus to its first control so a new entry can be
      /// typed in at once.
      /// </summary>
      public virtual void ItemAdded()
      {
         if (leftSideBanner.Pages.Count > 0)
            leftSideBanner.CurrentPage = leftSideBanner.Pages[0];

         historyEntryDetailPage.SelectNextControl(null, true, true, true, true);
      }

      protected virtual void OnHistoryListSelectedItemsChanged(object sender, EventArgs e)
      {
         // A selected entry is turned into its date; SelectedDate then selects that entry in the
         // list again, and if the list raises this event again the same date stops at the guard in
         // the setter.
         IAthleteInfoEntry selectedEntry = Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<IAthleteInfoEntry>(historyList.SelectedItems);
         if (selectedEntry != null)
         {
            SelectedDate = selectedEntry.Date;
         }
         else
         {
            GroupedAthleteInfoEntries selectedGroup = Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<GroupedAthleteInfoEntries>(historyList.SelectedItems);
            if (selectedGroup != null)
            {
               SelectedGroup = selectedGroup;
            }
         }
      }

      /// <summary>
      /// Reselects the list row for the current date when one exists; otherwise the list keeps its
      /// own choice.
      /// </summary>
      protected virtual void OnHistoryListSelectDefaultRowHandler(object sender, EventArgs e)
      {
         DateTime selectedDate = SelectedDate;
         if (selectedDate != DateTime.MinValue)
         {
            IAthleteInfoEntry selectedEntry = historyList.FindEntryForDate(selectedDate);
            if (selectedEntry != null)
            {
               historyList.SelectedItems = new object[] { selectedEntry };
            }
         }
      }
      #endregion

      internal AthletePreferences Preferences
      {
         set
         {
            preferences = value;

            // The controllers are not stored; they bind the splitter height and the list settings
            // to preferences.AthleteView.List.
            new SplitContainerController(mainSplitContainer, preferences.AthleteView.List, "Height");
            new ConfiguredTreeListPreferencesController(historyList, preferences.AthleteView.List);
            chartPage.Preferences = value;
         }
      }

      private DateTime SelectedDate
      {
         get
         {
            // Returns DateTime.MinValue when a group or nothing is selected.
            return selectedItem as DateTime? ?? DateTime.MinValue;
         }
         set
         {
            // DateTime.Equals(object) is true only for a boxed DateTime with the same value, so a
            // selected group never blocks a new date.
            if (value.Equals(selectedItem))
            {
               return;
            }
            selectedItem = value;
            if (application != null)
               application.Calendar.Selected = value.Date;

            IAthleteInfoEntry selectedEntry = historyList.FindEntryForDate(value);
            // Clears the list selection when no entry exists for that date.
            historyList.SelectedItems = selectedEntry != null ? new object[] { selectedEntry } : null;

            if (SelectedItemsChanged != null)
               SelectedItemsChanged(this, new EventArgs());
         }
      }

      private GroupedAthleteInfoEntries SelectedGroup
      {
         get
         {
            return selectedItem as GroupedAthleteInfoEntries;
         }
         set
         {
            // Compares references, so an equal but separate group object still counts as a change.
            if (selectedItem == value)
               return;

            selectedItem = value;
            if (application != null)
               application.Calendar.Selected = value.StartDate.Date;

            if (SelectedItemsChanged != null)
               SelectedItemsChanged(this, new EventArgs());
         }
      }

      private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Reacts only to these two unit properties; all others are ignored.
         switch (e.PropertyName)
         {
            case "EnergyUnits":
               historyList.EnergyUnits = application.SystemPreferences.EnergyUnits;
               break;
            case "WeightUnits":
               historyList.WeightUnits = application.SystemPreferences.WeightUnits;
               break;
         }
      }

      private void application_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         switch (e.PropertyName)
         {
            case "Logbook":
               SetLogbook(application.Logbook);
               break;
            // A licence change can alter the trial limit, so the trial row, the calendar marks and
            // the list rows are all redrawn.
            case "IsLicensed":
               RefreshTrialLabel();
               RefreshCalendarMarks();
               historyList.RefreshRowData();
               break;
         }
      }

      private void Calendar_SelectedChanged(object sender, EventArgs e)
      {
         DateTime selectedDate = application.Calendar.Selected.Date;
         if (selectedDate != DateTime.MinValue)
         {
            // Calendar changes made by SelectedDate itself come back here with the same date and
            // end at the setter's guard.
            SelectedDate = selectedDate;
         }
      }

      void historyList_KeyDown(object sender, KeyEventArgs e)
      {
         if (e.KeyCode == Keys.Delete && application != null)
         {
            // Delete runs the clear action only once an application is set.
            ClearAthleteInfoAction clearAthleteInfoAction = new ClearAthleteInfoAction(application, this);
            clearAthleteInfoAction.Run(Rectangle.Empty);
         }
      }

      private void OnAthletePropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Make sure we've got a valid handle before trying to 
         // initialize the invoker!
         if (!IsHandleCreated)
            return;

         // Athlete changes may arrive off the UI thread; the call is queued with BeginInvoke and
         // runs this method again on the control's thread.
         if (InvokeRequired)
         {
            MethodInvoker invoker = delegate { OnAthletePropertyChanged(sender, e); };
            BeginInvoke(invoker);
            return;
         }

         if (Visible)
         {
            RefreshCalendarMarks();
         }
         RefreshTrialLabel();
      }

      void SetLogbook(ILogbook logbook)
      {
         historyList.Logbook = logbook;

         // Unhooking the previous athlete first stops its changes from reaching this view after a
         // logbook switch.
         if (athlete != null)
            athlete.PropertyChanged -= new PropertyChangedEventHandler(OnAthletePropertyChanged);

         athlete = logbook == null ? null : logbook.Athlete;

         if (athlete != null)
            athlete.PropertyChanged += new PropertyChangedEventHandler(OnAthletePropertyChanged);

         // Hidden views skip the calendar refresh; ShowPage does it when the view is shown.
         if (Visible)
         {
            RefreshCalendarMarks();
         }
         RefreshTrialLabel();
      }

      /// <summary>
      /// Highlights every date that has an entry and marks those flagged sick, missed workout or
      /// injured. Example: entries on three dates, one of them injured, give three highlighted
      /// dates and one marked date. With no logbook the highlights are cleared and an empty mark
      /// list is set.
      /// </summary>
      void RefreshCalendarMarks()
      {
         if (application == null)
            return;

         IList<DateTime> markedDates = new List<DateTime>();
         if (application.Logbook != null)
         {
            IList<DateTime> highlightedDates = application.Logbook.Athlete.InfoEntries.EntryDates;
            application.Calendar.SetHighlightedDates(highlightedDates);

            IAthleteInfoEntry entry;
            foreach (DateTime date in highlightedDates)
            {
               entry = application.Logbook.Athlete.InfoEntries.EntryForDate(date);
               if (entry.Sick || entry.MissedWorkout || entry.Injured)
               {
                  markedDates.Add(date);
               }
            }
         }
         else
         {
            application.Calendar.SetHighlightedDates(null);
         }
         application.Calendar.SetMarkedDates(markedDates);
      }

      void RefreshTrialLabel()
      {
         DravoVanSoftware.Common.Data.IValueRange<DateTime> trialDates = null;
         // The trial date range is read only through the Data.Athlete type; a null athlete or a
         // null range hides the warning.
         if (athlete != null) trialDates = ((Data.Athlete)athlete).EntryDatesExcludedDuringTrial;
         if (trialDates != null)
         {
            // Row 0 of the top layout holds the trial warning; a height of 20 shows it and 0
            // collapses it.
            topTableLayoutPanel.RowStyles[0].Height = 20;
            viewTrialWarningLabel.Text = Licensing.AthleteHistoryTrialLimitedText(trialDates);
            viewTrialWarningPanel.Visible = true;
         }
         else
         {
            topTableLayoutPanel.RowStyles[0].Height = 0;
            viewTrialWarningPanel.Visible = false;
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary>
      /// Top split panel: trial row across both columns, then summary, page banner and page
      /// container in a 404-pixel left column, with the chart to the right spanning two rows. The
      /// bottom panel holds the history banner and the list.
      /// </summary>
      private void InitializeComponent()
      {
         mainSplitContainer = new SplitContainer();
         topTableLayoutPanel = new TableLayoutPanel();
         summaryInfoPage = new AthleteSummaryInfoPage();
         leftSideBanner = new AthleteInfoDetailPageSelector();
         leftSidePagesContainer = new System.Windows.Forms.Panel();
         chartPage = new AthleteHistoryChartPage();
         viewTrialWarningPanel = new DravoVanSoftware.Common.Visuals.Panel();
         viewTrialWarningTableLayoutPanel = new TableLayoutPanel();
         viewTrialWarningLockPictureBox = new PictureBox();
         viewTrialWarningLabel = new System.Windows.Forms.Label();
         historyList = new AthleteHistoryList();
         historyListBanner = new ActionBanner();
         mainSplitContainer.Panel1.SuspendLayout();
         mainSplitContainer.Panel2.SuspendLayout();
         mainSplitContainer.SuspendLayout();
         topTableLayoutPanel.SuspendLayout();
         viewTrialWarningPanel.SuspendLayout();
         viewTrialWarningTableLayoutPanel.SuspendLayout();
         ((ISupportInitialize)viewTrialWarningLockPictureBox).BeginInit();
         SuspendLayout();
         // 
         // mainSplitContainer
         // 
         mainSplitContainer.Dock = DockStyle.Fill;
         mainSplitContainer.FixedPanel = FixedPanel.Panel1;
         mainSplitContainer.Location = new Point(0, 0);
         mainSplitContainer.Name = "mainSplitContainer";
         mainSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
         mainSplitContainer.Panel1.Controls.Add(topTableLayoutPanel);
         mainSplitContainer.Panel2.Controls.Add(historyList);
         mainSplitContainer.Panel2.Controls.Add(historyListBanner);
         mainSplitContainer.Size = new Size(800, 600);
         mainSplitContainer.SplitterDistance = 300;
         mainSplitContainer.SplitterWidth = 3;
         mainSplitContainer.TabIndex = 0;
         // 
         // topTableLayoutPanel
         // 
         topTableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         topTableLayoutPanel.ColumnCount = 2;
         topTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 404F));
         topTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
         topTableLayoutPanel.Controls.Add(summaryInfoPage, 0, 1);
         topTableLayoutPanel.Controls.Add(leftSideBanner, 0, 2);
         topTableLayoutPanel.Controls.Add(leftSidePagesContainer, 0, 3);
         topTableLayoutPanel.Controls.Add(chartPage, 1, 2);
         topTableLayoutPanel.Controls.Add(viewTrialWarningPanel, 0, 0);
         topTableLayoutPanel.Location = new Point(0, 0);
         topTableLayoutPanel.Margin = new Padding(0);
         topTableLayoutPanel.Name = "topTableLayoutPanel";
         topTableLayoutPanel.RowCount = 4;
         topTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
         topTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
         topTableLayoutPanel.RowStyles.Add(new RowStyle());
         topTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
         topTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
         topTableLayoutPanel.Size = new Size(800, 300);
         topTableLayoutPanel.TabIndex = 0;
         // 
         // summaryInfoPage
         // 
         summaryInfoPage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         summaryInfoPage.Location = new Point(0, 20);
         summaryInfoPage.Margin = new Padding(0);
         summaryInfoPage.Name = "summaryInfoPage";
         summaryInfoPage.Size = new Size(404, 50);
         summaryInfoPage.TabIndex = 0;
         // 
         // leftSideBanner
         // 
         leftSideBanner.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
         leftSideBanner.BackColor = Color.Transparent;
         leftSideBanner.HasMenuButton = false;
         leftSideBanner.Location = new Point(0, 70);
         leftSideBanner.Margin = new Padding(0, 0, 0, 3);
         leftSideBanner.Name = "leftSideBanner";
         leftSideBanner.RightToLeft = RightToLeft.No;
         leftSideBanner.Size = new Size(404, 22);
         leftSideBanner.Style = ActionBanner.BannerStyle.Header2;
         leftSideBanner.TabIndex = 1;
         leftSideBanner.UseStyleFont = true;
         // 
         // leftSidePagesContainer
         // 
         leftSidePagesContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         leftSidePagesContainer.Location = new Point(0, 95);
         leftSidePagesContainer.Margin = new Padding(0);
         leftSidePagesContainer.Name = "leftSidePagesContainer";
         leftSidePagesContainer.Size = new Size(404, 205);
         leftSidePagesContainer.TabIndex = 2;
         // 
         // chartPage
         // 
         chartPage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         chartPage.Location = new Point(409, 70);
         chartPage.Margin = new Padding(5, 0, 0, 0);
         chartPage.Name = "chartPage";
         topTableLayoutPanel.SetRowSpan(chartPage, 2);
         chartPage.Size = new Size(391, 230);
         chartPage.TabIndex = 3;
         // 
         // viewTrialWarningPanel
         // 
         viewTrialWarningPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         viewTrialWarningPanel.BackColor = Color.Transparent;
         viewTrialWarningPanel.Border = ControlBorder.Style.Square;
         viewTrialWarningPanel.BorderColor = Color.Gray;
         topTableLayoutPanel.SetColumnSpan(viewTrialWarningPanel, 2);
         viewTrialWarningPanel.Controls.Add(viewTrialWarningTableLayoutPanel);
         viewTrialWarningPanel.HeadingBackColor = Color.LightBlue;
         viewTrialWarningPanel.HeadingFont = null;
         viewTrialWarningPanel.HeadingLeftMargin = 0;
         viewTrialWarningPanel.HeadingText = null;
         viewTrialWarningPanel.HeadingTextColor = Color.Black;
         viewTrialWarningPanel.HeadingTopMargin = 3;
         viewTrialWarningPanel.Location = new Point(0, 0);
         viewTrialWarningPanel.Margin = new Padding(0, 0, 0, 1);
         viewTrialWarningPanel.Name = "viewTrialWarningPanel";
         viewTrialWarningPanel.Size = new Size(800, 19);
         viewTrialWarningPanel.TabIndex = 5;
         // 
         // viewTrialWarningTableLayoutPanel
         // 
         viewTrialWarningTableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         viewTrialWarningTableLayoutPanel.ColumnCount = 2;
         viewTrialWarningTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
         viewTrialWarningTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
         viewTrialWarningTableLayoutPanel.Controls.Add(viewTrialWarningLockPictureBox, 0, 0);
         viewTrialWarningTableLayoutPanel.Controls.Add(viewTrialWarningLabel, 1, 0);
         viewTrialWarningTableLayoutPanel.Location = new Point(2, 1);
         viewTrialWarningTableLayoutPanel.Margin = new Padding(2);
         viewTrialWarningTableLayoutPanel.Name = "viewTrialWarningTableLayoutPanel";
         viewTrialWarningTableLayoutPanel.RowCount = 1;
         viewTrialWarningTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
         viewTrialWarningTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
         viewTrialWarningTableLayoutPanel.Size = new Size(796, 15);
         viewTrialWarningTableLayoutPanel.TabIndex = 4;
         // 
         // viewTrialWarningLockPictureBox
         // 
         viewTrialWarningLockPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         viewTrialWarningLockPictureBox.Image = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_GreyLock;
         viewTrialWarningLockPictureBox.Location = new Point(0, 0);
         viewTrialWarningLockPictureBox.Margin = new Padding(0);
         viewTrialWarningLockPictureBox.Name = "viewTrialWarningLockPictureBox";
         viewTrialWarningLockPictureBox.Size = new Size(20, 15);
         viewTrialWarningLockPictureBox.TabIndex = 0;
         viewTrialWarningLockPictureBox.TabStop = false;
         // 
         // viewTrialWarningLabel
         // 
         viewTrialWarningLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
         viewTrialWarningLabel.Location = new Point(23, 2);
         viewTrialWarningLabel.Margin = new Padding(3, 2, 3, 0);
         viewTrialWarningLabel.Name = "viewTrialWarningLabel";
         viewTrialWarningLabel.Size = new Size(770, 13);
         viewTrialWarningLabel.TabIndex = 1;
         viewTrialWarningLabel.Text = "";
         // 
         // historyList
         // 
         historyList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         historyList.BackColor = Color.Transparent;
         historyList.Border = ControlBorder.Style.SmallRoundShadow;
         historyList.CheckBoxes = false;
         historyList.DefaultIndent = 15;
         historyList.DefaultRowHeight = -1;
         historyList.GroupBy = "";
         historyList.HeaderRowHeight = 21;
         historyList.Location = new Point(0, 27);
         historyList.MultiSelect = false;
         historyList.Name = "historyList";
         historyList.NumHeaderRows = TreeList.HeaderRows.Auto;
         historyList.NumLockedColumns = 0;
         historyList.RowAlternatingColors = true;
         historyList.RowHotlightColor = Color.FromArgb(200, 51, 153, 255);
         historyList.RowHotlightColorText = SystemColors.HighlightText;
         historyList.RowHotlightMouse = false;
         historyList.RowSelectedColor = SystemColors.Highlight;
         historyList.RowSelectedColorText = SystemColors.HighlightText;
         historyList.RowSeparatorLines = true;
         historyList.ShowLines = false;
         historyList.ShowPlusMinus = false;
         historyList.SimpleMultiSelect = false;
         historyList.Size = new Size(800, 270);
         historyList.SortAscend = true;
         historyList.SortColumn = "";
         historyList.TabIndex = 1;
         // 
         // historyListBanner
         // 
         historyListBanner.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
         historyListBanner.BackColor = Color.Transparent;
         historyListBanner.HasMenuButton = false;
         historyListBanner.Location = new Point(0, 0);
         historyListBanner.Name = "historyListBanner";
         historyListBanner.RightToLeft = RightToLeft.No;
         historyListBanner.Size = new Size(800, 24);
         historyListBanner.Style = ActionBanner.BannerStyle.Header1;
         historyListBanner.TabIndex = 0;
         historyListBanner.UseStyleFont = true;
         // 
         // MainWindow
         // 
         AutoScaleMode = AutoScaleMode.None;
         Controls.Add(mainSplitContainer);
         Name = "MainWindow";
         Size = new Size(800, 600);
         mainSplitContainer.Panel1.ResumeLayout(false);
         mainSplitContainer.Panel2.ResumeLayout(false);
         mainSplitContainer.ResumeLayout(false);
         topTableLayoutPanel.ResumeLayout(false);
         viewTrialWarningPanel.ResumeLayout(false);
         viewTrialWarningTableLayoutPanel.ResumeLayout(false);
         ((ISupportInitialize)viewTrialWarningLockPictureBox).EndInit();
         ResumeLayout(false);
      }

      #endregion

      private IApplication application;
      /// <summary>
      /// Held so that SetLogbook can remove its handler from the previous athlete.
      /// </summary>
      private IAthlete athlete;
      private AthletePreferences preferences;
      private AthleteHistoryEntryDetailPage historyEntryDetailPage;
      private AthleteHistoryEntryCustomFieldsPage customFieldsPage;
      /// <summary>
      /// Holds null, a boxed DateTime or a GroupedAthleteInfoEntries; SelectedDate and
      /// SelectedGroup read it by type.
      /// </summary>
      private object selectedItem;
      /// <summary>
      /// This initial empty list is replaced in the constructor.
      /// </summary>
      private IList<IDetailPage> allDetailPages = new List<IDetailPage>();

      private IContainer components = null;
      private SplitContainer mainSplitContainer;
      private TableLayoutPanel topTableLayoutPanel;
      private AthleteSummaryInfoPage summaryInfoPage;
      private ActionBanner historyListBanner;
      private AthleteHistoryList historyList;
      private AthleteInfoDetailPageSelector leftSideBanner;
      private System.Windows.Forms.Panel leftSidePagesContainer;
      private AthleteHistoryChartPage chartPage;
      private TableLayoutPanel viewTrialWarningTableLayoutPanel;
      private PictureBox viewTrialWarningLockPictureBox;
      private System.Windows.Forms.Label viewTrialWarningLabel;
      private DravoVanSoftware.Common.Visuals.Panel viewTrialWarningPanel;
   }
}
