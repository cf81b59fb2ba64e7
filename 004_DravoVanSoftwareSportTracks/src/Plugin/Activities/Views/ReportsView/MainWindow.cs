/*
 * Hosts the activity reports view. The top pane holds a button bar, a filter selector and a
 * grouped activity list, and the bottom pane holds a page selector that switches between details,
 * charts, map and plugin pages. The host pushes Application, Preferences and OwningView into the
 * control, and most members then read the application and preferences fields without a null check,
 * so both must be assigned before the view is used. Picking rows in the list moves the application
 * calendar, calendar changes select the matching list row, and logbook or category changes repaint
 * the calendar's highlighted and marked dates. Edited filter criteria are pushed into the filter
 * history before a report switch, a search, a history pick, hiding the view or disposal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Activities.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Actions;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.UI.Views;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Controls.FilterSelector;
using Length = DravoVanSoftware.Common.Data.Measurement.Length;
using Speed = DravoVanSoftware.Common.Data.Measurement.Speed;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView
{
	/// <summary>
	/// Provides functionality for displaying the main window of the activity reports view
	/// </summary>
	internal class MainWindow : UserControl, IViewMainWindow, ISelectionProvider
	{
		#region Non-UI Members

		/// <summary>
		/// Wires the button bar, filter selector and activity list to this control and builds the
		/// three built-in detail pages; plugin pages are appended later when OwningView is
		/// assigned.
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();

			// Set up controls that require multiple classes to interface with each other
			listButtons.MainWindow = this;
			// Until Preferences has been assigned, toggling the search area only changes the
			// button bar and is not persisted.
			listButtons.SearchExpandedChanged += delegate(object sender, EventArgs e)
			{
				if (preferences != null)
					preferences.ReportsView.SearchExpanded = listButtons.SearchExpanded;
			};

			filterSelector.SearchFieldsChanged += new EventHandler(OnFilterSelectorSearchFieldsChanged);

			// The details page is kept in a field because Preferences, OwningView and ItemAdded
			// talk to it directly; the charts page and map page are only reachable through
			// allDetailPages.
			detailPage = new ActivityReportDetailsPage();
			ActivityReportChartsPage chartsPage = new ActivityReportChartsPage();
			ActivityReportMapPage mapPage = new ActivityReportMapPage();
			// The details and map pages read the selection through this control's
			// ISelectionProvider members, so they follow whatever rows are selected in the
			// activity list.
			detailPage.SelectionProvider = this;
			mapPage.SelectionProvider = this;

			activitiesList.SelectedItemsChanged += new EventHandler(OnActivitiesListSelectedItemsChanged);
			activitiesList.KeyDown += new KeyEventHandler(OnActivitiesListKeyDown);
			activitiesList.DoubleClick += new EventHandler(OnActivitiesListDoubleClick);

			// The selector shows the current page's content inside detailPanel, below the selector
			// row.
			pageSelector.PageContentPanel = detailPanel;
			pageSelector.Pages = new IDialogPage[] { detailPage, chartsPage, mapPage };
			foreach (IDialogPage page in pageSelector.Pages)
			{
				if (page is IDetailPage)
					((IDetailPage)page).PageMaximized = false;	// Make sure localization of footer is pushed to client controls

				// Track changes
				page.PropertyChanged += new PropertyChangedEventHandler(OnDetailPagePropertyChanged);
			}
			// This is a fixed-size array, so adding to it would throw NotSupportedException;
			// OwningView replaces it with a List copy before AddPluginPages appends to it.
			allDetailPages = new IDetailPage[] { detailPage, chartsPage, mapPage };

			// Runs when the control is disposed so that a filter edited but never searched on
			// still reaches the history.
			this.Disposed += delegate(object sender, EventArgs e)
			{
				// Save the current filter when window is disposed
				SaveCurrentFilterToHistory();
			};
		}

		/// <summary>
		/// Write-only. Each assignment appends the plugin pages for the given view to the page
		/// selector and to allDetailPages, then hands the view to every page that derives from
		/// ActivityReportPage.
		/// </summary>
		public IActivityReportsView OwningView
		{
			set
			{
				// Add in any additional plugin pages to detail area
				detailPage.AddPluginPages();

				// Need to modify the reference to the array, so it doesn't affect other MainWindow instances
				allDetailPages = new List<IDetailPage>(allDetailPages);
				// Plugin pages are registered per reports view, so the value is passed to look up
				// the pages that belong to it.
				AddPluginPages(pageSelector, ExtendDetailPagesManager.Instance.GetActivityReportPages(value), new PropertyChangedEventHandler(OnDetailPagePropertyChanged));

				// This loop runs after the plugin pages are added, so plugin pages that derive
				// from ActivityReportPage also receive the view.
				foreach (IDetailPage page in allDetailPages)
				{
					if (page is ActivityReportPage)
						((ActivityReportPage)page).View = value;
				}
			}
		}

		/// <summary>
		/// Builds a new list from the selector's current pages plus the plugin pages and assigns it
		/// back as a whole, instead of adding to Pages in place. Each plugin page is also recorded
		/// in allDetailPages so that theme and culture changes reach it. When the handler is null,
		/// the pages are added without being tracked.
		/// </summary>
		private void AddPluginPages(PageSelectorButtonBar pageSelectorBanner, IList<IDetailPage> pluginDetailPages, PropertyChangedEventHandler pagePropertyChangedHandler)
		{
			// Add the specified detail pages to the page selector
			IList<IDialogPage> combinedPages = new List<IDialogPage>(pageSelectorBanner.Pages);
			foreach (IDetailPage page in pluginDetailPages)
			{
				combinedPages.Add(page);
				allDetailPages.Add(page);
				page.PageMaximized = false; // Make sure localization of footer is pushed to client controls

				// Track changes
				if (pagePropertyChangedHandler != null)
					page.PropertyChanged += pagePropertyChangedHandler;
			}
			pageSelectorBanner.Pages = combinedPages;
		}

		/// <summary>
		/// Returns null until Application has been assigned.
		/// </summary>
		public ILogbook Logbook
		{
			get { if (application == null) return null; return application.Logbook; }
		}

		/// <summary>
		/// The field is stored first because RefreshControls and every later step read it. The
		/// list, filter selector and pages receive the logbook and application here; later logbook
		/// swaps are handled in application_PropertyChanged.
		/// </summary>
		public IApplication Application
		{
			set
			{
				application = value;
				RefreshControls();
				// Filter history is only offered to licensed users; application_PropertyChanged
				// updates this when IsLicensed changes.
				listButtons.AllowFilterHistory = application.IsLicensed;
				filterSelector.Logbook = application.Logbook;
				activitiesList.Logbook = application.Logbook;
				foreach (IDetailPage page in allDetailPages)
				{
					if (page is ActivityReportPage)
						((ActivityReportPage)page).Application = value;
				}

				// Track changes
				application.Calendar.SelectedChanged += new EventHandler(Calendar_SelectedChanged);
				application.SystemPreferences.PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
				application.DisplayOptions.PropertyChanged += new PropertyChangedEventHandler(DisplayOptions_PropertyChanged);
				application.PropertyChanged += application_PropertyChanged;
			}
		}

		/// <summary>
		/// A bookmark whose id matches an activity selects that activity's day, and "mode=add"
		/// additionally resets the view for a newly added item via ItemAdded. Any other bookmark,
		/// including one whose id matches nothing, keeps the calendar's current date.
		/// </summary>
		public void ShowPage(string bookmark)
		{
			ViewBookmarkParameters bookmarkParams = ViewBookmarkParameters.FromString(bookmark);
			IGPSRouteItem routeItem = BookmarkRouteItem(bookmarkParams);
			if (routeItem is IActivity)
			{
				SetSelectedActivity((IActivity)routeItem);

				if (bookmarkParams.HasParam("mode"))
				{
					// Just added an activity
					string mode = bookmarkParams.ParamValue("mode");
					if (mode == "add")
						ItemAdded();
				}
			}
			else
			{
				// Stay with current date (in case we were just to this page)
				SetSelectedToCalendarDate();
			}

			// Make sure things are up to date
			RefreshControls();
			// RefreshControls only repaints the calendar marks while the control is visible, so
			// this call makes sure they are repainted on every show.
			RefreshCalendarMarks();
		}

		/// <summary>
		/// Returning true lets the host unload the view; the edited filter is saved to history
		/// first.
		/// </summary>
		public bool HidePage()
		{
			SaveCurrentFilterToHistory();
			return true; // Unload this view
		}

		/// <summary>
		/// The theme is stored because the popups, menus and dialogs created later in SelectReport,
		/// SaveReport, SelectGroupBy and SelectFromFilterHistory are themed from this field.
		/// </summary>
		public void ThemeChanged(ITheme visualTheme)
		{
			theme = visualTheme;
			listButtons.ThemeChanged(visualTheme);
			filterSelector.ThemeChanged(visualTheme);
			activitiesList.ThemeChanged(visualTheme);
			pageSelector.ThemeChanged(visualTheme);
			foreach (IDetailPage page in allDetailPages)
				page.ThemeChanged(visualTheme);
		}

		public void UICultureChanged(CultureInfo culture)
		{
			activitiesList.UICultureChanged(culture);
			listButtons.UICultureChanged(culture);
			filterSelector.UICultureChanged(culture);
			pageSelector.UICultureChanged(culture);
			foreach (IDetailPage page in allDetailPages)
				page.UICultureChanged(culture);
		}

		#endregion

		#region Public ISelectionProvider Implementation

		/// <summary>
		/// Delegates to the activity list and is hidden from the designer so the list's selection
		/// is never serialized into designer code.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual IList SelectedItems
		{
			get { return activitiesList.SelectedItems; }
			set { activitiesList.SelectedItems = value; }
		}

		/// <summary>
		/// Raised by OnActivitiesListSelectedItemsChanged after the calendar has been moved to the
		/// selected day.
		/// </summary>
		public event EventHandler SelectedItemsChanged;

		#endregion

		#region Public Operations

		public string ReportName
		{
			get { return activeReport.Name; }
		}

		/// <summary>
		/// The shared DefaultNewReport instance is used directly, but any saved report is copied
		/// into a fresh working object, so filter and list edits change only the copy until
		/// SaveReport writes them back. The previous list controller is disposed before a new one
		/// binds the list to the working report's list preferences. The setter reads preferences,
		/// so Preferences must already be assigned, which the Preferences setter itself guarantees.
		/// </summary>
		public ActivityReportPreferences ActiveReport
		{
			get { return activeReport; }
			set
			{
				if (listPreferencesController != null)
					listPreferencesController.Dispose();

				if (value == preferences.ReportsView.DefaultNewReport)
				{
					activeReport = value;
				}
				else
				{
					activeReport = new ActivityReportPreferences();
					value.CopyTo(activeReport);
				}

				// The filter selector edits the working report's criteria object directly.
				filterSelector.Criteria = activeReport.FilterCriteria;
				listPreferencesController = new ConfiguredTreeListPreferencesController(activitiesList, activeReport.ListPreferences);

				if (ActiveReportChanged != null)
					ActiveReportChanged(this, new EventArgs());
			}
		}
		public event EventHandler ActiveReportChanged;

		// Handles a search from the search text box
		public void DoSearch(string text)
		{
			// Now update filter
			if (activeReport != null)
			{
				activeReport.FilterCriteria.SetEnteredText(application == null ? null : application.Logbook, text);
				// Each search is offered to the history right away; SaveCurrentFilterToHistory
				// only stores it if the selector reports an edit.
				SaveCurrentFilterToHistory();
			}
		}

		// Handles clicking on the preset report button
		public void SelectReport(Rectangle selectButtonRect)
		{
			SelectReportPopup popup = new SelectReportPopup();
			popup.ThemeChanged(theme);
			List<ActivityReportPreferences> availableReports = new List<ActivityReportPreferences>();
			availableReports.Add(preferences.ReportsView.DefaultNewReport);
			availableReports.AddRange(preferences.ReportsView.AllReports);
			popup.AvailableItems = availableReports;
			popup.Selected = preferences.ReportsView.ActiveReport != preferences.ReportsView.DefaultNewReport ? preferences.ReportsView.ActiveReport : null;
			popup.ItemSelected += delegate(object sender, SelectReportPopup.ItemSelectedEventArgs e)
			{
				// Saved before switching so the outgoing report's edited filter is not lost.
				SaveCurrentFilterToHistory();
				// When the default report is chosen, ActiveReport keeps that same instance, so the
				// Clear below empties the shared default report's criteria and the user starts
				// with no filter.
				bool defaultNewReport = e.Item == preferences.ReportsView.DefaultNewReport;
				ActiveReport = e.Item;
				if (activeReport != null)
				{
					if (defaultNewReport)
						activeReport.FilterCriteria.Clear();
				}
				// The preferences record the stored report that was picked, while activeReport
				// holds the working copy made by the setter.
				preferences.ReportsView.ActiveReport = e.Item;
			};
			popup.SaveReportClicked += delegate(object sender, EventArgs e)
			{
				SaveReport();
			};
			popup.OrganizeReportsClicked += delegate(object sender, EventArgs e)
			{
				OrganizeReports();
			};
			// Shifts the popup 2 pixels down so it opens just below the button.
			selectButtonRect.Offset(0, 2);
			popup.Popup(selectButtonRect);
		}

		/// <summary>
		/// Does nothing without an active report. An unlicensed user who already has a saved report
		/// must accept the trial warning before continuing. The dialog either names an existing
		/// report to overwrite or supplies a name for a new one.
		/// </summary>
		public void SaveReport()
		{
			if (activeReport == null)
				return;

			if (!application.IsLicensed && preferences.ReportsView.AllReports.Count > 0)
			{
				if (Licensing.ShowTrialError_OverwriteSavedActivityReport() != DialogResult.OK)
					return;
			}

			SaveReportDialog dialog = new SaveReportDialog();
			dialog.ThemeChanged(theme);
			dialog.AllReports = preferences.ReportsView.AllReports;
			dialog.Report = preferences.ReportsView.ActiveReport;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				if (dialog.ReportToUpdate != null)
				{
					ActivityReportPreferences reportToUpdate = dialog.ReportToUpdate;
					string name = reportToUpdate.Name; // User can freely toggle between the report to update and setting a new name
					activeReport.FireBeforeSave(); // Request that plugin pages save their state
					// The name is read before CopyTo and assigned after it, so the stored report
					// keeps its own name unless the dialog asked to use a new name.
					activeReport.CopyTo(reportToUpdate);
					if (dialog.UseReportName)
						name = dialog.ReportName;
					reportToUpdate.Name = name;
					// Reassigning makes a fresh working copy of the just-saved report and rebinds
					// the filter selector and list controller to it.
					this.ActiveReport = reportToUpdate;
					preferences.ReportsView.ActiveReport = reportToUpdate;
				}
				else
				{
					ActivityReportPreferences newReport = new ActivityReportPreferences();
					activeReport.FireBeforeSave(); // Request that plugin pages save their state
					activeReport.CopyTo(newReport);
					newReport.Name = dialog.ReportName;
					// A new report is appended to the saved list and then becomes the active one
					// through the same copy path.
					preferences.ReportsView.AllReports.Add(newReport);
					this.ActiveReport = newReport;
					preferences.ReportsView.ActiveReport = newReport;
				}
			}
		}

		/// <summary>
		/// The current filter is saved to history before it is cleared, so it can be picked again
		/// later.
		/// </summary>
		public void ClearSearch()
		{
			// Save current filter
			SaveCurrentFilterToHistory();

			// Now clear out the filters
			if (activeReport != null)
				activeReport.FilterCriteria.Clear();
		}

		public void OrganizeReports()
		{
			application.ShowView(OrganizeReportsView.ViewId, null);
		}

		/// <summary>
		/// Builds a context menu with one item per available grouping and checks the item whose id
		/// matches the active report's GroupBy. For unlicensed users, only trial grouping ids can
		/// be chosen. The other items are faded to alpha 100 and show a lock image, and clicking
		/// one shows the trial error instead of changing the grouping.
		/// </summary>
		public void SelectGroupBy(Rectangle selectButtonRect)
		{
			// Find the current setting
			IList<GroupByInfo> groupByAvailable = new List<GroupByInfo>(activitiesList.AllGroupByAvailable);
			GroupByInfo currentGroupBy = null;
			foreach (GroupByInfo groupBy in groupByAvailable)
			{
				if (groupBy.Id == activeReport.ListPreferences.GroupBy)
				{
					currentGroupBy = groupBy;
					break;
				}
			}

			ContextMenuStrip menu = new ContextMenuStrip();
			menu.ShowCheckMargin = false;
			menu.ShowImageMargin = !application.IsLicensed;
			menu.Renderer = new ThemedContextMenuStripRenderer(theme) { ShowRowSelectedWhenChecked = true };
			foreach (GroupByInfo info in groupByAvailable)
			{
				string text = info.Text;
				// A per-iteration copy captured by the click delegate, so each menu item sets its
				// own grouping id.
				GroupByInfo selectedItem = info;
				// Decided when the menu is built, so a licence change while the menu is open does
				// not affect it.
				bool canSelect = application.IsLicensed || Licensing.TrialReportGroupByIds.Contains(selectedItem.Id);
				ToolStripMenuItem item = new ToolStripMenuItem(text, null, delegate(object sender, EventArgs e)
				{
					if (canSelect)
						activeReport.ListPreferences.GroupBy = selectedItem.Id;
					else
						Licensing.ShowTrialError_CantGroupByReports(selectedItem.Text);
				});
				item.Margin = new Padding(0);
				item.Checked = ((currentGroupBy != null) && (currentGroupBy.Id == info.Id));
				if (!canSelect)
					item.ForeColor = Color.FromArgb(100, item.ForeColor);
				if (!application.IsLicensed)
					item.Image = canSelect ? Resources.Image_16_Blank : Resources.Image_16_GreyLock;
				menu.Items.Add(item);
			}
			// Opens the menu at the button's bottom-left corner.
			Point menuTopLeft = new Point(selectButtonRect.Left, selectButtonRect.Bottom);
			menu.Show(menuTopLeft.X, menuTopLeft.Y);
		}

		// Handles clicking on the grayed search box, when there is a filter history (via dropdown)
		public void SelectFromFilterHistory(Rectangle searchTextBoxRect)
		{
			if (preferences == null || preferences.ReportsView.FilterHistory.Count == 0)
				return;

			TreeListPopup popup = ControlUtils.ConfigureTreeListPopup<ActivityFilterCriteria>(theme,
				preferences.ReportsView.FilterHistory, this, null,
				delegate(ActivityFilterCriteria selectedItem)
				{
					SaveCurrentFilterToHistory();
					activeReport.FilterCriteria.CopyFrom(selectedItem);
				}
			);

			popup.Popup(searchTextBoxRect);
		}

		/// <summary>
		/// Clears the filter so the new item cannot be hidden by it, switches to the first page,
		/// restores every page that was maximized, and moves focus into the details page.
		/// </summary>
		public virtual void ItemAdded()
		{
			// Clear search first
			if (activeReport != null)
				activeReport.FilterCriteria.Clear();

			// Automatically default to the first page
			if (pageSelector.Pages.Count > 0)
				pageSelector.CurrentPage = pageSelector.Pages[0];

			// Always make sure the detail page is restored
			foreach (IDialogPage page in pageSelector.Pages)
			{
				if (page is IDetailPage)
					((IDetailPage)page).PageMaximized = false;	// Restoring will also assign priority to the detail page
			}
			// Starting from null with forward set selects the details page's first tab stop,
			// including nested children.
			detailPage.SelectNextControl(null, true, true, true, true); // Set focus to detail panel
		}

		/// <summary>
		/// Positions the popup relative to the subtitle: for example, with left-to-right layout a
		/// rectangle at (100, 20) with width 200 becomes (105, 29) with width 197, and in
		/// right-to-left layout X moves 5 to the left instead. Categories with subcategories start
		/// expanded. Picking a category sets the display option, whose property change reaches
		/// DisplayOptions_PropertyChanged and refreshes the list.
		/// </summary>
		public void OpenActivityCategoriesFilterPopup(Rectangle subTitleRect)
		{
			if (application.Logbook == null)
				return;

			Rectangle popupRect = subTitleRect;
			popupRect.Offset((this.RightToLeft == RightToLeft.No) ? 5 : -5, 9);
			popupRect.Width -= 3;

			TreeListPopup popup = new TreeListPopup();
			popup.RightToLeft = this.RightToLeft;
			popup.Height = 400;
			popup.ThemeChanged(application.VisualTheme);
			popup.Tree.Columns.Add(new Column("Name"));
			popup.Tree.RowData = application.Logbook.ActivityCategories;
			popup.Tree.ContentProvider = new ActivityCategoryContentProvider();
			popup.Tree.ShowPlusMinus = false;
			popup.FitContent = true;
			if (application.DisplayOptions.SelectedCategoryFilter != null)
				popup.Tree.Selected = new object[] { application.DisplayOptions.SelectedCategoryFilter };

			// Expand root nodes by default
			IList expanded = new ArrayList();
			foreach (IActivityCategory category in DravoVanSoftware.SportTracks.Data.ActivityCategory.AllCategories(application.Logbook.ActivityCategories))
			{
				if (category.SubCategories.Count > 0)
					expanded.Add(category);
			}
			popup.Tree.Expanded = expanded;
			popup.ItemSelected += delegate(object sender, TreeListPopup.ItemSelectedEventArgs e)
			{
				if (e.Item is IActivityCategory)
				{
					// Set visible to show only that activity category
					application.DisplayOptions.SelectedCategoryFilter = (IActivityCategory)e.Item;
				}
			};
			popup.Popup(popupRect);
		}

		public void SetActivities(IList<IActivity> activities)
		{
			activitiesList.SetActivities(activities);
		}

		/// <summary>
		/// The search area state is applied before the change subscription is added. ActiveReport
		/// is assigned only after the preferences field is set, because its setter reads
		/// preferences. The details page receives the preferences last.
		/// </summary>
		internal ActivityPreferences Preferences
		{
			set
			{
				preferences = value;

				// Doesn't get set yet in time to be used
				listButtons.SearchExpanded = preferences.ReportsView.SearchExpanded;
				filterSelector.Visible = preferences.ReportsView.SearchExpanded;
				filterSelector.SearchFields = preferences.ReportsView.SearchFields;

				// Track changes
				preferences.ReportsView.PropertyChanged += new PropertyChangedEventHandler(OnReportsViewPropertyChanged);

				// Ties the splitter position to the ReportsView preference named ListHeight.
				new SplitContainerController(mainSplitContainer, preferences.ReportsView, "ListHeight");

				// This overrides the default preferences for all the settings within the preferences
				this.ActiveReport = preferences.ReportsView.ActiveReport;

				// Now set the preferences for the detail page component
				detailPage.Preferences = value;
			}
		}

		internal ReportsActivityList ActivitiesListControl
		{
			get { return activitiesList; }
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// A hidden view ignores calendar changes; ShowPage resynchronises when the view is shown
		/// again.
		/// </summary>
		private void Calendar_SelectedChanged(object sender, EventArgs e)
		{
			if (this.Visible)
				SetSelectedToCalendarDate();
		}

		/// <summary>
		/// Only distance, elevation, energy and temperature unit changes refresh the list; other
		/// preference changes are ignored here.
		/// </summary>
		private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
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
				case "SelectedCategoryFilter":
				case "SelectedClimbZone":
					RefreshControls();
					break;
			}
		}
		/// <summary>
		/// On a logbook swap, the handler is detached from the old logbook's activity collection
		/// before it is attached to the new one, so only the current logbook triggers calendar
		/// repaints.
		/// </summary>
		private void application_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Logbook":
					if (logbook != null)
						logbook.Activities.CollectionChanged -= OnLogbookActivitiesCollectionChanged;

					logbook = application.Logbook;
					if (logbook != null)
						logbook.Activities.CollectionChanged += OnLogbookActivitiesCollectionChanged;
					filterSelector.Logbook = application.Logbook;
					activitiesList.Logbook = application.Logbook;
					RefreshControls();
					break;
				case "IsLicensed":
					listButtons.AllowFilterHistory = application.IsLicensed;
					break;
			}
		}

		private void OnReportsViewPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "SearchExpanded":
					filterSelector.Visible = preferences.ReportsView.SearchExpanded;
					break;
				case "SearchFields":
					filterSelector.SearchFields = preferences.ReportsView.SearchFields;
					break;
			}
		}

		/// <summary>
		/// Only adds, removes and replacements repaint the calendar, and only while visible; other
		/// collection actions are ignored.
		/// </summary>
		private void OnLogbookActivitiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs<IActivity> e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
					if (this.Visible)
						RefreshCalendarMarks();
					break;
			}
		}

		private void OnFilterSelectorSearchFieldsChanged(object sender, EventArgs e)
		{
			if (preferences != null)
				preferences.ReportsView.SearchFields = filterSelector.SearchFields;
		}

		/// <summary>
		/// A single selected activity moves the calendar to its local start date, and a single
		/// selected day group moves it to that day. Any other selection leaves the calendar
		/// unchanged.
		/// </summary>
		private void OnActivitiesListSelectedItemsChanged(object sender, EventArgs e)
		{
			IActivity selectedActivity = Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<IActivity>(activitiesList.SelectedItems);
			GroupedActivities selectedGroup = Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<GroupedActivities>(activitiesList.SelectedItems);
			if (selectedActivity != null)
			{
				application.Calendar.Selected = Activity.LocalTime(selectedActivity, selectedActivity.StartTime).Date;
			}
			else if ((selectedGroup != null) && (selectedGroup.GroupItem is GroupedActivities.DayGroup))
			{
				application.Calendar.Selected = ((GroupedActivities.DayGroup)selectedGroup.GroupItem).Date;
			}

			if (SelectedItemsChanged != null)
				SelectedItemsChanged(sender, e); // Forward the event
		}

		/// <summary>
		/// The Delete key runs the remove action with this control as its selection source, so it
		/// acts on the list's selected items.
		/// </summary>
		private void OnActivitiesListKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete && application != null)
			{
				// User has asked to remove an activity
				RemoveActivityAction removeAction = new RemoveActivityAction(application, this);
				removeAction.Run(Rectangle.Empty);
			}
		}

		private void OnActivitiesListDoubleClick(object sender, EventArgs e)
		{
			ShowSelectedActivityInDailyView();
		}

		private void OnDetailPagePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "PageMaximized":
					// We don't really need to do anything yet
					break;
			}
		}

		#endregion

		#region Private Operations

		/// <summary>
		/// Records the criteria only when the filter selector reports an edit, so an untouched
		/// filter is never added to the history. This reads preferences without a null check.
		/// </summary>
		private void SaveCurrentFilterToHistory()
		{
			if ((activeReport != null) && filterSelector.FilterEdited)
				preferences.ReportsView.AddToFilterHistory(activeReport.FilterCriteria);
		}

		/// <summary>
		/// Category-dependent values come from the selected category filter, or from the system
		/// preferences when there is none. Calendar marks are repainted only while visible.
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

			if (this.Visible)
				RefreshCalendarMarks();
		}

		protected void SetSelectedToCalendarDate()
		{
			activitiesList.SelectRow(application.Calendar.Selected.Date);
		}

		/// <summary>
		/// The calendar is set first, and the list row is then selected by that date rather than by
		/// the activity itself.
		/// </summary>
		private void SetSelectedActivity(IActivity activity)
		{
			application.Calendar.Selected = Activity.LocalTime(activity, activity.StartTime).Date;

			activitiesList.SelectRow(application.Calendar.Selected.Date);
		}

		/// <summary>
		/// With no display filter, this falls back to the My Categories root in the logbook. It
		/// returns null when there is no logbook or that root is not found.
		/// </summary>
		private IActivityCategory SelectedCategoryFilter
		{
			get
			{
				// Use selected filter, or root category if unset
				IActivityCategory category = application.DisplayOptions.SelectedCategoryFilter;
				if ((category == null) && (application.Logbook != null))
					category = DravoVanSoftware.SportTracks.Data.ActivityCategory.FindCategoryById(application.Logbook.ActivityCategories, DravoVanSoftware.SportTracks.Data.ActivityCategory.MyCategories_ID);
				return category;
			}
		}

		/// <summary>
		/// With no category, this falls back to one unit of the system distance units, so a pace
		/// distance of exactly 1 is used.
		/// </summary>
		private Length SelectedCategoryPaceDistance
		{
			get
			{
				if (SelectedCategoryFilter == null)
					return new Length(1, application.SystemPreferences.DistanceUnits);
				return SelectedCategoryFilter.PaceDistance;
			}
		}
		private Length SelectedCategorySpeedDistance
		{
			get
			{
				if (SelectedCategoryFilter == null)
					return new Length(1, application.SystemPreferences.DistanceUnits);
				return SelectedCategoryFilter.SpeedDistance;
			}
		}
		private Length.Units SelectedCategoryDistanceUnits
		{
			get
			{
				if (SelectedCategoryFilter == null)
					return application.SystemPreferences.DistanceUnits;
				return SelectedCategoryFilter.DistanceUnits;
			}
		}
		private Length.Units SelectedCategoryElevationUnits
		{
			get
			{
				if (SelectedCategoryFilter == null)
					return application.SystemPreferences.ElevationUnits;
				return SelectedCategoryFilter.ElevationUnits;
			}
		}
		/// <summary>
		/// With no category, this returns the enum's default value.
		/// </summary>
		private Speed.Units SelectedCategorySpeedUnits
		{
			get
			{
				if (SelectedCategoryFilter == null)
					return default(Speed.Units);
				return SelectedCategoryFilter.SpeedUnits;
			}
		}

		/// <summary>
		/// Returns route item in the logbook referenced by the specified view bookmark
		/// </summary>
		/// <param name="bookmarkParams">view bookmark params</param>
		/// <returns>matched reference</returns>
		private IGPSRouteItem BookmarkRouteItem(ViewBookmarkParameters bookmarkParams)
		{
			// Figure out what activity we should show
			if ((application.Logbook != null) && (bookmarkParams.HasParam("id")))
			{
				// Search for it, since its date is unknown
				string id = bookmarkParams.ParamValue("id");
				// Linear scan returning the first activity whose reference id matches, ignoring
				// case under the invariant culture. It returns null when there is no logbook, no
				// id parameter or no match.
				foreach (IActivity activity in application.Logbook.Activities)
				{
					if (activity.ReferenceId.Equals(id, StringComparison.InvariantCultureIgnoreCase))
					{
						return activity;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Highlights each distinct local start date of activities that fall under the selected
		/// category, so two rides on the same day give one highlighted date. Marks each athlete
		/// diary date flagged as sick, missed workout or injured. Both lists are empty when there
		/// is no logbook.
		/// </summary>
		private void RefreshCalendarMarks()
		{
			// Activities
			ILogbook logbook = application.Logbook;
			IList<DateTime> highlightedDates = new List<DateTime>();
			if (logbook != null)
			{
				IActivityCategory category = SelectedCategoryFilter;
				foreach (IActivity activity in logbook.Activities)
				{
					if (DravoVanSoftware.SportTracks.Data.ActivityCategory.IsDecendant(category, activity.Category))
					{
						DateTime dayOfActivity = Activity.LocalTime(activity, activity.StartTime).Date;
						if (!highlightedDates.Contains(dayOfActivity))
							highlightedDates.Add(dayOfActivity);
					}
				}
			}

			// Additional notation
			IAthlete athlete = application.Logbook == null ? null : application.Logbook.Athlete;
			IList<DateTime> markedDates = new List<DateTime>();
			if (athlete != null)
			{
				IList<DateTime> dates = athlete.InfoEntries.EntryDates;
				foreach (DateTime date in dates)
				{
					IAthleteInfoEntry entry = athlete.InfoEntries.EntryForDate(date);
					if (entry.Sick || entry.MissedWorkout || entry.Injured)
						markedDates.Add(date);
				}
			}

			application.Calendar.SetHighlightedDates(highlightedDates);
			application.Calendar.SetMarkedDates(markedDates);
		}

		private void ShowSelectedActivityInDailyView()
		{
			// Opens the daily view with an "id=" bookmark carrying the selected activity's
			// reference id, the same parameter BookmarkRouteItem reads. Nothing happens unless
			// exactly one activity is resolved from the selection.
			IActivity selectedActivity = Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<IActivity>(this.SelectedItems);
			if (selectedActivity != null)
			{
				string bookmark = "id=" + selectedActivity.ReferenceId;
				ActivitiesPlugin.Instance.Application.ShowView(StandardViewIds.DailyActivity, bookmark);
			}
		}

		#endregion

		#region Private Members

		private IApplication application;
		private ITheme theme;
		private ActivityPreferences preferences;
		private ILogbook logbook;
		/// <summary>
		/// Starts with a new report so ReportName and the search members have an object to work
		/// with before Preferences assigns the real one.
		/// </summary>
		private ActivityReportPreferences activeReport = ActivityReportPreferences.NewActivityReport();
		private ConfiguredTreeListPreferencesController listPreferencesController;
		private ActivityReportDetailsPage detailPage;
		/// <summary>
		/// Immediately replaced by the constructor's array, then by a List in OwningView.
		/// </summary>
		private IList<IDetailPage> allDetailPages = new List<IDetailPage>();

		#endregion

		#region Component Designer generated code

		private IContainer components = null;
		private SplitContainer mainSplitContainer;
		private TableLayoutPanel bottomTableLayoutPanel;
		private System.Windows.Forms.Panel detailPanel;
		private TableLayoutPanel topTableLayoutPanel;
		private MainWindowButtonPanel listButtons;
		private ActivityFilterSelector filterSelector;
		private ReportsActivityList activitiesList;
		private PageSelectorButtonBar pageSelector;

		/// <summary>
		/// Only the designer component container is disposed here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The top pane stacks a 24-pixel button row, an auto-sized filter row and the list filling
		/// the rest. The bottom pane stacks a 34-pixel page selector over the detail panel. Panel1
		/// is fixed, so resizing the control changes only the detail area's height.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
			this.bottomTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.detailPanel = new System.Windows.Forms.Panel();
			this.topTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.listButtons = new MainWindowButtonPanel();
			this.filterSelector = new DravoVanSoftware.SportTracks.UI.Controls.FilterSelector.ActivityFilterSelector();
			this.activitiesList = new ReportsActivityList();
			this.pageSelector = new DravoVanSoftware.SportTracks.UI.Controls.PageSelectorButtonBar();
			this.mainSplitContainer.Panel1.SuspendLayout();
			this.mainSplitContainer.Panel2.SuspendLayout();
			this.mainSplitContainer.SuspendLayout();
			this.bottomTableLayoutPanel.SuspendLayout();
			this.topTableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainSplitContainer
			// 
			this.mainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.mainSplitContainer.Location = new System.Drawing.Point(0, 0);
			this.mainSplitContainer.Name = "mainSplitContainer";
			this.mainSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.mainSplitContainer.Panel1.Controls.Add(this.topTableLayoutPanel);
			this.mainSplitContainer.Panel2.Controls.Add(this.bottomTableLayoutPanel);
			this.mainSplitContainer.Size = new System.Drawing.Size(800, 600);
			this.mainSplitContainer.SplitterDistance = 300;
			this.mainSplitContainer.SplitterWidth = 3;
			this.mainSplitContainer.TabIndex = 0;
			// 
			// bottomTableLayoutPanel
			// 
			this.bottomTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.bottomTableLayoutPanel.ColumnCount = 1;
			this.bottomTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.bottomTableLayoutPanel.Controls.Add(this.detailPanel, 0, 1);
			this.bottomTableLayoutPanel.Controls.Add(this.pageSelector, 0, 0);
			this.bottomTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.bottomTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.bottomTableLayoutPanel.Name = "bottomTableLayoutPanel";
			this.bottomTableLayoutPanel.RowCount = 2;
			this.bottomTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
			this.bottomTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.bottomTableLayoutPanel.Size = new System.Drawing.Size(800, 297);
			this.bottomTableLayoutPanel.TabIndex = 0;
			// 
			// detailPanel
			// 
			this.detailPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.detailPanel.Location = new System.Drawing.Point(0, 34);
			this.detailPanel.Margin = new System.Windows.Forms.Padding(0);
			this.detailPanel.Name = "detailPanel";
			this.detailPanel.Size = new System.Drawing.Size(800, 263);
			this.detailPanel.TabIndex = 0;
			// 
			// topTableLayoutPanel
			// 
			this.topTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.topTableLayoutPanel.ColumnCount = 1;
			this.topTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.topTableLayoutPanel.Controls.Add(this.listButtons, 0, 0);
			this.topTableLayoutPanel.Controls.Add(this.filterSelector, 0, 1);
			this.topTableLayoutPanel.Controls.Add(this.activitiesList, 0, 2);
			this.topTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.topTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.topTableLayoutPanel.Name = "topTableLayoutPanel";
			this.topTableLayoutPanel.RowCount = 3;
			this.topTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
			this.topTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.topTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.topTableLayoutPanel.Size = new System.Drawing.Size(800, 300);
			this.topTableLayoutPanel.TabIndex = 2;
			// 
			// listButtons
			// 
			this.listButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listButtons.Location = new System.Drawing.Point(0, 0);
			this.listButtons.Margin = new System.Windows.Forms.Padding(0);
			this.listButtons.Name = "listButtons";
			this.listButtons.Size = new System.Drawing.Size(800, 24);
			this.listButtons.TabIndex = 1;
			// 
			// filterSelector
			// 
			this.filterSelector.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.filterSelector.AutoSize = true;
			this.filterSelector.BackColor = System.Drawing.Color.LemonChiffon;
			this.filterSelector.Location = new System.Drawing.Point(0, 24);
			this.filterSelector.Margin = new System.Windows.Forms.Padding(1, 0, 2, 0);
			this.filterSelector.Name = "filterSelector";
			this.filterSelector.Size = new System.Drawing.Size(800, 20);
			this.filterSelector.TabIndex = 2;
			// 
			// activitiesList
			// 
			this.activitiesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.activitiesList.BackColor = System.Drawing.Color.Transparent;
			this.activitiesList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
			this.activitiesList.CheckBoxes = false;
			this.activitiesList.DefaultIndent = 15;
			this.activitiesList.DefaultRowHeight = -1;
			this.activitiesList.GroupBy = "";
			this.activitiesList.HeaderRowHeight = 21;
			this.activitiesList.Location = new System.Drawing.Point(0, 44);
			this.activitiesList.Margin = new System.Windows.Forms.Padding(0);
			this.activitiesList.MultiSelect = true;
			this.activitiesList.Name = "activitiesList";
			this.activitiesList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Auto;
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
			this.activitiesList.Size = new System.Drawing.Size(800, 256);
			this.activitiesList.SortAscend = true;
			this.activitiesList.SortColumn = "";
			this.activitiesList.TabIndex = 3;
			// 
			// pageSelector
			// 
			this.pageSelector.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pageSelector.BackColor = System.Drawing.Color.Transparent;
			this.pageSelector.Location = new System.Drawing.Point(0, 0);
			this.pageSelector.Margin = new System.Windows.Forms.Padding(0);
			this.pageSelector.Name = "pageSelector";
			this.pageSelector.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.pageSelector.Size = new System.Drawing.Size(800, 34);
			this.pageSelector.TabIndex = 4;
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
			this.bottomTableLayoutPanel.ResumeLayout(false);
			this.topTableLayoutPanel.ResumeLayout(false);
			this.topTableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
