/*
 * Shows one week of the current logbook's activities as a tree list, with a row per day, then four
 * totals rows, and a detail panel below that shows the selected activity or group. Selection
 * follows the application calendar in both directions. Calendar changes move the shown week and
 * pick a row, and picking a row moves the calendar date. Logbook change events and the selected
 * activity's own change events drive the rebuilds of rows, details and calendar marks.
 * currentStart holds the first day of the shown week and must be set before rows are built, and
 * bIgnoreSelectedChanged mutes the tree's selection handler while the code sets the selection
 * itself. Splitter positions and column widths are written back into the plugin's daily view
 * options.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Visuals.GPS;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.DailyActivityView.Actions;
using static DravoVanSoftware.SportTracks.Actions.TreeListActions;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Forms;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities.Daily
{
    /// <summary>
    /// Its selection is the tree list's selection, and ISelectionProvider.SelectedItemsChanged is
    /// routed to the public SelectedChanged event.
    /// </summary>
    internal class MainWindow : UserControl, DravoVanSoftware.Common.Visuals.ISelectionProvider
    {
    #region Component Designer generated code

      /// <summary>
      /// Owns the tooltip, so Dispose releases it through this container.
      /// </summary>
      private System.ComponentModel.IContainer components = null;
      private SplitContainer splitContainerMain;
      private TreeList treeActivitiesList;
      private System.Windows.Forms.ToolTip toolTip;
      private ActivityDetailPanel panelActivityDetail;
      private System.Windows.Forms.Label labelViewDates;
      private DravoVanSoftware.Common.Visuals.Button btnBack;
      private DravoVanSoftware.Common.Visuals.Button btnForward;
      private DravoVanSoftware.Common.Visuals.Button btnToday;

      /// <summary>
      /// Only the components container is disposed here; child controls are left to the base
      /// Control.Dispose.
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
      /// Builds a horizontal split: the top panel holds the date label, the back, forward and today
      /// buttons, and the tree list; the bottom panel is filled by the detail panel.
      /// FixedPanel.Panel1 keeps the list height when the control resizes, so extra space goes to
      /// the details. The sizes set here are replaced in the constructor by stored options.
      /// </summary>
      private void InitializeComponent()
      {
        this.components = new System.ComponentModel.Container();
        this.splitContainerMain = new System.Windows.Forms.SplitContainer();
        this.btnToday = new DravoVanSoftware.Common.Visuals.Button();
        this.btnBack = new DravoVanSoftware.Common.Visuals.Button();
        this.btnForward = new DravoVanSoftware.Common.Visuals.Button();
        this.labelViewDates = new System.Windows.Forms.Label();
        this.treeActivitiesList = new DravoVanSoftware.Common.Visuals.TreeList();
        this.panelActivityDetail = new ActivityDetailPanel();
        this.toolTip = new System.Windows.Forms.ToolTip(this.components);
        this.splitContainerMain.Panel1.SuspendLayout();
        this.splitContainerMain.Panel2.SuspendLayout();
        this.splitContainerMain.SuspendLayout();
        this.SuspendLayout();
        // 
        // splitContainerMain
        // 
        this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
        this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
        this.splitContainerMain.Name = "splitContainerMain";
        this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
        this.splitContainerMain.Panel1.Controls.Add(this.btnToday);
        this.splitContainerMain.Panel1.Controls.Add(this.btnBack);
        this.splitContainerMain.Panel1.Controls.Add(this.btnForward);
        this.splitContainerMain.Panel1.Controls.Add(this.labelViewDates);
        this.splitContainerMain.Panel1.Controls.Add(this.treeActivitiesList);
        this.splitContainerMain.Panel2.Controls.Add(this.panelActivityDetail);
        this.splitContainerMain.Size = new System.Drawing.Size(350, 487);
        this.splitContainerMain.SplitterDistance = 150;
        this.splitContainerMain.SplitterWidth = 3;
        this.splitContainerMain.TabIndex = 0;
        // 
        // btnToday
        // 
        this.btnToday.BackColor = System.Drawing.Color.Transparent;
        this.btnToday.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
        this.btnToday.CenterImage = null;
        this.btnToday.DialogResult = System.Windows.Forms.DialogResult.None;
        this.btnToday.HyperlinkStyle = false;
        this.btnToday.ImageMargin = 2;
        this.btnToday.Location = new System.Drawing.Point(250, 0);
        this.btnToday.Name = "btnToday";
        this.btnToday.PushStyle = true;
        this.btnToday.RightImage = null;
        this.btnToday.Size = new System.Drawing.Size(65, 21);
        this.btnToday.TabIndex = 7;
        this.btnToday.Text = "Today";
        this.btnToday.TextAlign = System.Drawing.StringAlignment.Near;
        this.btnToday.TextLeftMargin = 2;
        this.btnToday.TextRightMargin = 2;
        // 
        // btnBack
        // 
        this.btnBack.BackColor = System.Drawing.Color.Transparent;
        this.btnBack.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
        this.btnBack.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Back;
        this.btnBack.DialogResult = System.Windows.Forms.DialogResult.None;
        this.btnBack.HyperlinkStyle = false;
        this.btnBack.ImageMargin = 2;
        this.btnBack.LeftImage = null;
        this.btnBack.Location = new System.Drawing.Point(200, 0);
        this.btnBack.Name = "btnBack";
        this.btnBack.PushStyle = true;
        this.btnBack.RightImage = null;
        this.btnBack.Size = new System.Drawing.Size(21, 21);
        this.btnBack.TabIndex = 5;
        this.btnBack.TextAlign = System.Drawing.StringAlignment.Center;
        this.btnBack.TextLeftMargin = 2;
        this.btnBack.TextRightMargin = 2;
        // 
        // btnForward
        // 
        this.btnForward.BackColor = System.Drawing.Color.Transparent;
        this.btnForward.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
        this.btnForward.CenterImage = DravoVanSoftware.SportTracks.Properties.Resources.Image_16_Forward;
        this.btnForward.DialogResult = System.Windows.Forms.DialogResult.None;
        this.btnForward.HyperlinkStyle = false;
        this.btnForward.ImageMargin = 2;
        this.btnForward.LeftImage = null;
        this.btnForward.Location = new System.Drawing.Point(223, 0);
        this.btnForward.Name = "btnForward";
        this.btnForward.PushStyle = true;
        this.btnForward.RightImage = null;
        this.btnForward.Size = new System.Drawing.Size(21, 21);
        this.btnForward.TabIndex = 6;
        this.btnForward.TextAlign = System.Drawing.StringAlignment.Center;
        this.btnForward.TextLeftMargin = 2;
        this.btnForward.TextRightMargin = 2;
        // 
        // labelViewDates
        // 
        this.labelViewDates.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelViewDates.Location = new System.Drawing.Point(0, 3);
        this.labelViewDates.Name = "labelViewDates";
        this.labelViewDates.Size = new System.Drawing.Size(194, 19);
        this.labelViewDates.TabIndex = 2;
        this.labelViewDates.Text = "Week of {0}";
        // 
        // treeActivitiesList
        // 
        this.treeActivitiesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.treeActivitiesList.BackColor = System.Drawing.Color.Transparent;
        this.treeActivitiesList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
        this.treeActivitiesList.CheckBoxes = false;
        this.treeActivitiesList.DefaultIndent = 15;
        this.treeActivitiesList.DefaultRowHeight = -1;
        this.treeActivitiesList.HeaderRowHeight = 21;
        this.treeActivitiesList.Location = new System.Drawing.Point(0, 24);
        this.treeActivitiesList.MultiSelect = false;
        this.treeActivitiesList.Name = "treeActivitiesList";
        this.treeActivitiesList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Auto;
        this.treeActivitiesList.NumLockedColumns = 0;
        this.treeActivitiesList.RowAlternatingColors = true;
        this.treeActivitiesList.RowHotlightColor = System.Drawing.Color.FromArgb(200, 51, 94, 168);
        this.treeActivitiesList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
        this.treeActivitiesList.RowHotlightMouse = false;
        this.treeActivitiesList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
        this.treeActivitiesList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
        this.treeActivitiesList.RowSeparatorLines = true;
        this.treeActivitiesList.ShowLines = false;
        this.treeActivitiesList.ShowPlusMinus = false;
        this.treeActivitiesList.Size = new System.Drawing.Size(350, 126);
        this.treeActivitiesList.TabIndex = 1;
        // 
        // panelActivityDetail
        // 
        this.panelActivityDetail.DetailWidth = 400;
        this.panelActivityDetail.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelActivityDetail.Location = new System.Drawing.Point(0, 0);
        this.panelActivityDetail.Name = "panelActivityDetail";
        this.panelActivityDetail.Size = new System.Drawing.Size(350, 334);
        this.panelActivityDetail.TabIndex = 0;
        // 
        // MainWindow
        // 
        this.BackColor = System.Drawing.Color.Transparent;
        this.Controls.Add(this.splitContainerMain);
        this.MinimumSize = new System.Drawing.Size(350, 400);
        this.Name = "MainWindow";
        this.Size = new System.Drawing.Size(350, 487);
        this.splitContainerMain.Panel1.ResumeLayout(false);
        this.splitContainerMain.Panel2.ResumeLayout(false);
        this.splitContainerMain.ResumeLayout(false);
        this.ResumeLayout(false);
      }
    #endregion

      /// <summary>
      /// The order of the steps matters: events are wired first, then columns and stored layout,
      /// then the week, and the logbook last. Filling rows uses currentStart, so the week must be
      /// set first.
      /// </summary>
      public MainWindow()
      {
        InitializeComponent();

        // The calendar icon is set here rather than in InitializeComponent.
        btnToday.LeftImage = CommonResources.Images.Calendar16;

        ((INotifyPropertyChanged)ActivitiesPlugin.Instance.Application).PropertyChanged += new PropertyChangedEventHandler(Application_PropertyChanged);
        // Kept so the handler can react to distance unit changes, which rename columns.
        preferences = ActivitiesPlugin.Instance.Application.SystemPreferences;
        ((INotifyPropertyChanged)preferences).PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
        ActivitiesPlugin.Instance.Application.Calendar.SelectedChanged += new EventHandler(Calendar_SelectedChanged);

        ((INotifyPropertyChanged)ActivitiesPlugin.Instance.Application.DisplayOptions).PropertyChanged +=
            delegate(object sender, PropertyChangedEventArgs e)
            {
              // A climb zone change only repaints the rows. Nothing is rebuilt.
              if (e.PropertyName == DravoVanSoftware.SportTracks.Data.Options.DisplayOptions.PropertyName.SelectedClimbZone)
              {
                treeActivitiesList.Invalidate();
              }
            };

        // Configure the list and its columns.
        treeActivitiesList.ContentProvider = new GroupedItemContentProvider<IActivity>();
        // Supplies the first-column text for the daily layout; see DailyActivitiesLabelProvider.
        treeActivitiesLabelProvider = new DailyActivitiesLabelProvider(treeActivitiesList);
        treeActivitiesList.LabelProvider = treeActivitiesLabelProvider;
        treeActivitiesList.RowDataRenderer = new DailyActivitiesListRowDataRenderer(treeActivitiesList);
        // The logbook field is still null at this point. SetLogbook configures the columns again
        // once it is set.
        ConfigureTreeColumns();
        treeActivitiesList.ColumnResized += new TreeList.ColumnEventHandler(treeActivitiesList_ColumnResized);
        treeActivitiesList.SelectedChanged += new EventHandler(treeActivitiesList_SelectedChanged);
        treeActivitiesList.KeyDown += new KeyEventHandler(treeActivitiesList_KeyDown);
        splitContainerMain.SplitterMoved += new SplitterEventHandler(splitContainerMain_SplitterMoved);
        panelActivityDetail.DetailSplitterMoved += new SplitterEventHandler(panelActivityDetail_DetailSplitterMoved);
        panelActivityDetail.RouteMouseDoubleClick += new MouseEventHandler(panelActivityDetail_RouteMouseDoubleClick);
        panelActivityDetail.RouteModified += new EventHandler(panelActivityDetail_RouteModified);

        this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
        this.btnForward.Click += new System.EventHandler(this.btnForward_Click);
        this.btnToday.Click += new System.EventHandler(this.btnToday_Click);

        // The control is enlarged before the stored splitter distance and detail width are
        // applied, so those values fit inside its bounds; docking resizes it later.
        this.Size = new System.Drawing.Size(1600, 1280);

        splitContainerMain.SplitterDistance = ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.Height;
        panelActivityDetail.DetailWidth = ActivitiesPlugin.Instance.DailyViewOptions.DetailPageWidth;
        this.PerformLayout();

        // The week is set first: filling the rows for a logbook needs it.
        SetViewDates(DateTime.Today);

        // Subscribes to the logbook, builds the columns and rows, and may select today's row.
        // bRecenterMap then makes the first OnResize fit the route to the map.
        SetLogbook(ActivitiesPlugin.Instance.Application.Logbook);
        bRecenterMap = true;
      }
    #region Public members

      /// <summary>
      /// Setting this goes straight to the tree, which raises its SelectedChanged and so runs
      /// treeActivitiesList_SelectedChanged.
      /// </summary>
      public IList SelectedItems { get { return treeActivitiesList.Selected; } set { treeActivitiesList.Selected = value; } }
      /// <summary>
      /// Returns the first selected row, or null when the selection is null or empty. Because
      /// MultiSelect is off, there is at most one row in practice.
      /// </summary>
      public object SelectedItem
      {
        get
        {
          IList items = treeActivitiesList.Selected;

          if (items != null && items.Count > 0)
          {
            return items[0];
          }
          return null;
        }
      }

      public event System.EventHandler SelectedChanged;
      /// <summary>
      /// The explicit interface event shares its handler list with SelectedChanged, so subscribers
      /// through either name are raised together.
      /// </summary>
      event System.EventHandler DravoVanSoftware.Common.Visuals.ISelectionProvider.SelectedItemsChanged
      {
        add { SelectedChanged += value; }
        remove { SelectedChanged -= value; }
      }
      /// <summary>
      /// Raised when the selected activity's new category falls outside the current filter and the
      /// filter is reset.
      /// </summary>
      public event System.EventHandler FilterChanged;

      /// <summary>
      /// The theme is stored because the context menu and the list settings dialog are built with
      /// it later; the menu is rebuilt now so that it uses the new theme.
      /// </summary>
      public void ThemeChanged(ITheme visualTheme)
      {
        theme = visualTheme;

        labelViewDates.ForeColor = visualTheme.ControlText;

        treeActivitiesList.ThemeChanged(visualTheme);
        panelActivityDetail.ThemeChanged(visualTheme);
        RefreshTreeContextMenu();
      }

      /// <summary>
      /// The Today button is resized to its measured text width plus 34 pixels, which leaves room
      /// for the icon and margins. For example, text measuring 40.6 px gives int 40 + 34 = 74 px.
      /// The label, column names and menu are then reloaded in the new culture.
      /// </summary>
      public void UICultureChanged(System.Globalization.CultureInfo culture)
      {
        btnToday.Text = CommonResources.Text.LabelToday;
        using (Graphics graphics = this.CreateGraphics())
        {
          btnToday.Width = ((int)graphics.MeasureString(btnToday.Text, btnToday.Font).Width) + 34;
        }
        RefreshViewDatesText();
        RefreshTreeColumnNames();
        RefreshTreeContextMenu();
        panelActivityDetail.UICultureChanged(culture);
      }

      /// <summary>
      /// Marks the page as shown before the work, so that the RefreshCalendarMarks call at the end
      /// is not skipped. The columns are rebuilt first. Then either the bookmark picks the
      /// activity, or the calendar's date does. The selection is changed with
      /// bIgnoreSelectedChanged set, so the handler does not refresh details or write the calendar
      /// back midway. Details are refreshed once after EndUpdate.
      /// </summary>
      public void ShowPage(string bookmark)
      {
        bPageShown = true;

        ConfigureTreeColumns();   // To pick up any new user text columns.

        try
        {
          bIgnoreSelectedChanged = true;
          treeActivitiesList.BeginUpdate();

          // A null bookmark, or one with no matching id, falls back to the calendar's selected
          // date.
          if (bookmark == null || !NavigateToBookmark(bookmark))
          {
            DateTime newSelected = ActivitiesPlugin.Instance.Application.Calendar.Selected;
            DateTime newStart = StartForDate(newSelected);
            // SetViewDates rebuilds rows only when the week changes. In the same week, the rows
            // are rebuilt here so they reflect the logbook as it is now.
            if (currentStart != newStart)
            {
              SetViewDates(newSelected);
            }
            else
            {
              RefreshActivitiesListRowData();
            }
            SelectTreeRowFromCalendarSelection();
          }
        }
        finally
        {
          bIgnoreSelectedChanged = false;
          treeActivitiesList.EndUpdate();
        }

        RefreshSelectedActivityDetails();
        RefreshCalendarMarks();
      }

      /// <summary>
      /// Clearing bPageShown turns RefreshCalendarMarks into a no-op until the next ShowPage.
      /// Hiding is never refused.
      /// </summary>
      public bool HidePage()
      {
        bPageShown = false;
        return true;
      }

      /// <summary>
      /// The filter changes both which activities appear and the column names, and also which
      /// calendar dates are highlighted.
      /// </summary>
      public void CategoryFilterChanged()
      {
        RefreshTreeColumnNames();
        RefreshActivitiesListRowData();
        RefreshCalendarMarks();
      }
    #endregion

    #region Events

      /// <summary>
      /// Fits the route once, on the first resize after construction, when the control has a real
      /// size.
      /// </summary>
      protected override void OnResize(EventArgs e)
      {
        base.OnResize(e);
        if (bRecenterMap)
        {
          bRecenterMap = false;
          panelActivityDetail.FitRouteToWindow();
        }
      }

      /// <summary>
      /// A week change rebuilds the rows. SelectTreeRowFromCalendarSelection leaves the current row
      /// alone if it is already on the new date. This stops a loop when the tree's own handler set
      /// the calendar.
      /// </summary>
      private void Calendar_SelectedChanged(object sender, EventArgs e)
      {
        try
        {
          treeActivitiesList.BeginUpdate();

          SetViewDates(ActivitiesPlugin.Instance.Application.Calendar.Selected.Date);
          SelectTreeRowFromCalendarSelection();
        }
        finally
        {
          treeActivitiesList.EndUpdate();
        }
      }

      private void splitContainerMain_SplitterMoved(object sender, SplitterEventArgs e)
      {
        // SplitY is the new height of the list panel, kept for the next session.
        ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.Height = e.SplitY;
      }

      /// <summary>
      /// Only a logbook swap matters here. SetLogbook subscribes to the new one and rebuilds
      /// everything.
      /// </summary>
      private void Application_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
        if (e.PropertyName == Application.PropertyName.Logbook)
        {
          SetLogbook(ActivitiesPlugin.Instance.Application.Logbook);
        }
      }

      private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
        if (e.PropertyName == global::DravoVanSoftware.SportTracks.Data.Settings.SystemPreferences.PropertyName.DistanceUnits)
        {
          RefreshTreeColumnNames();
          treeActivitiesList.Invalidate();
        }
      }

      /// <summary>
      /// Rows are considered only if the notification lists the Activities property or, for a
      /// property set, carries an activity. Property-set notifications then stop here. Edits to the
      /// selected activity reach currentSelected_DataChanged through its own subscription. Add and
      /// Remove go on only when PropertiesSet names Activities.
      /// </summary>
      private void logbook_DataChanged(object sender, NotifyDataChangedEventArgs e)
      {
        bool refreshRows = e.PropertiesSet.Contains(global::DravoVanSoftware.SportTracks.Data.Logbook.PropertyName.Activities);

        if (e.Action == NotifyDataChangedAction.PropertySet)
        {
          foreach (object obj in e.NewItems)
          {
            if (obj is IActivity)
            {
              refreshRows = true;
              break;
            }
          }
        }

        if (!refreshRows)
        {
          return;
        }

        if (e.Action == NotifyDataChangedAction.PropertySet)
        {
          return;
        }

        // When the removed activity was selected and its day group still has others, the next row
        // is chosen before the rebuild, while the old row still exists in the tree. Otherwise,
        // after the rebuild, the row for the calendar date is picked.
        if (e.Action == NotifyDataChangedAction.Remove)
        {
          object lastSelectedItem = SelectedItem;
          bool bHandled = false;

          // Check if the selected activity is being removed, and there are anymore activities in the group.  If so, find the next
          // activity in the group and select it.
          if (e.OldItems != null && e.OldItems.Contains(lastSelectedItem))
          {
            object parentObj = treeActivitiesList.ContentProvider.GetParent(lastSelectedItem);
            if (parentObj is GroupedActivities && ((GroupedActivities)parentObj).Items.Count > 1)
            {
              object nextSelectedItem = treeActivitiesList.FindNextSelectedAfterDelete(lastSelectedItem);
              if (nextSelectedItem != null)
              {
                treeActivitiesList.Selected = new object[] { nextSelectedItem };
                bHandled = true;
              }
            }
          }

          RefreshActivitiesListRowData();
          if (!bHandled)    // We try to reselect the same thing, but if there wasn't any activities left in the group, let's instead
          {                   //  find an existing selection on the same day
            SelectTreeRowFromCalendarSelection();
          }
        }
        else
        {
          bool bNeedToRefresh = true;

          // Only the first new item is examined. If the control is visible and it is an activity,
          // the view jumps to its week, selects it and resets the detail panels. Any other change,
          // or any change while hidden, just rebuilds the rows.
          if (this.Visible && e.Action == NotifyDataChangedAction.Add
            && e.NewItems != null && e.NewItems.Count > 0 && e.NewItems[0] is IActivity)
          {
            // This is an added activity - check if it is visible to user
            bNeedToRefresh = false;
            IActivity activity = (IActivity)e.NewItems[0];
            DateTime newStart = StartForDate(activity.StartTime);

            if (currentStart != newStart)
            {
              SetViewDates(activity.StartTime);
            }
            else
            {
              RefreshActivitiesListRowData();
            }
            // Make sure it's selected
            treeActivitiesList.Selected = new object[] { e.NewItems[0] };
            ResetPanelLocations();
            panelActivityDetail.AddedItem();
          }

          if (bNeedToRefresh)
          {
            RefreshActivitiesListRowData();
          }
        }

        // Reached by every Add or Remove that touched Activities, so the highlighted days match
        // the logbook.
        RefreshCalendarMarks();
      }

      /// <summary>
      /// Opens the column chooser with the plugin's stored column lists. Only on OK are the choices
      /// saved and the columns rebuilt; cancelling changes nothing.
      /// </summary>
      private void treeActivitiesList_ContextMenu_ListSettings(object sender, EventArgs e)
      {
        DravoVanSoftware.Common.Visuals.Forms.ListSettingsDialog dialog = new DravoVanSoftware.Common.Visuals.Forms.ListSettingsDialog();
        dialog.ThemeChanged(theme);
        dialog.AllowFixedColumnSelect = true;
        dialog.AvailableColumns = ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.GetAvailableColumns(logbook);
        dialog.SelectedColumns = ListItemOptions.ItemIds(ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.GetSelectedOptions());
        dialog.NumFixedColumns = ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.NumLockedColumns;
        if (dialog.ShowDialog() == DialogResult.OK)
        {
          ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.SetSelectedColumns(logbook, dialog.SelectedColumns);
          ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.NumLockedColumns = dialog.NumFixedColumns;
          ConfigureTreeColumns();
        }
      }

      /// <summary>
      /// The whole column list is written back after one width changes. A column whose id matches
      /// no stored option leaves the options untouched.
      /// </summary>
      private void treeActivitiesList_ColumnResized(object sender, TreeList.ColumnEventArgs e)
      {
        if (e.Column != null)
        {
          IList<ListItemOptions> columns = ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.SelectedColumns(logbook);

          foreach (ListItemOptions option in columns)
          {
            if (option.Id == e.Column.Id)
            {
              option.Width = e.Column.Width;
              ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.SetSelectedColumns(columns);
              break;
            }
          }
        }
      }

      /// <summary>
      /// Details refresh first, then listeners are told, then the calendar follows the row. An
      /// activity moves the calendar to its local date. A group moves it only if its GroupItem is a
      /// DateTime, as for the day groups built in CreateRowData. The calendar change comes back
      /// through Calendar_SelectedChanged, which finds this row already on that date and keeps it.
      /// </summary>
      private void treeActivitiesList_SelectedChanged(object sender, EventArgs e)
      {
        if (bIgnoreSelectedChanged)
        {
          return;
        }
        RefreshSelectedActivityDetails();

        if (SelectedChanged != null)
        {
          SelectedChanged(this, e);
        }

        object selected = SelectedItem;
        if (selected is IActivity)
        {
          ActivitiesPlugin.Instance.Application.Calendar.Selected = ((IActivity)selected).StartTime.ToLocalTime().Date;
        }
        else if (selected is GroupedActivities)
        {
          GroupedActivities group = (GroupedActivities)selected;
          if (group.GroupItem is DateTime)
          {
            ActivitiesPlugin.Instance.Application.Calendar.Selected = (DateTime)group.GroupItem;
          }
        }
      }

      protected override bool ProcessDialogKey(Keys keyData)
      {
        return base.ProcessDialogKey(keyData);
      }

      /// <summary>
      /// Left and Right press the back and forward buttons, so the week moves by seven days. Ctrl+D
      /// jumps to today. Delete runs the remove action, which gets this control as its selection
      /// source.
      /// </summary>
      private void treeActivitiesList_KeyDown(object sender, KeyEventArgs e)
      {
        switch (e.KeyCode)
        {
          case Keys.Delete:
            RemoveActivityAction removeAction = new RemoveActivityAction(ActivitiesPlugin.Instance.Application, this);
            removeAction.Run(Rectangle.Empty);
            break;
          case Keys.Left:
            btnBack.PerformClick();
            break;
          case Keys.Right:
            btnForward.PerformClick();
            break;
          case Keys.D:
            if (e.Control)
            {
              btnToday.PerformClick();
            }
            break;

          case Keys.Up:
            break;
        }
      }

      private void panelActivityDetail_DetailSplitterMoved(object sender, SplitterEventArgs e)
      {
        // SplitX is the detail page width, kept for the next session.
        ActivitiesPlugin.Instance.DailyViewOptions.DetailPageWidth = e.SplitX;
      }

      /// <summary>
      /// Reacts only to a double click on a marker that carries an activity. If that activity is
      /// outside the shown week, the calendar and the week move to its local date first. Then the
      /// activity row is selected, all within one tree update.
      /// </summary>
      private void panelActivityDetail_RouteMouseDoubleClick(object sender, MouseEventArgs e)
      {
        IMapControlObject insideTag = panelActivityDetail.RouteHighlight;

        if (insideTag is DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSMarkers.MapMarker)
        {
          IMapMarker marker = ((DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSMarkers.MapMarker)insideTag).Marker;

          if (marker is ActivityMapMarker)
          {
            IActivity activity = ((ActivityMapMarker)marker).Activity;

            if (activity != null)
            {
              try
              {
                treeActivitiesList.BeginUpdate();

                // If the activity is different from the one displayed, update the view to show it
                if (!activitiesThisTime.Contains(activity))
                {
                  ActivitiesPlugin.Instance.Application.Calendar.Selected = activity.StartTime.ToLocalTime().Date;
                  // If the week already matches the new date, SetViewDates does nothing.
                  SetViewDates(ActivitiesPlugin.Instance.Application.Calendar.Selected.Date);
                }

                // Select the activity
                treeActivitiesList.Selected = new object[] { activity };
              }
              finally
              {
                treeActivitiesList.EndUpdate();
              }
            }
          }
        }
      }

      /// <summary>
      /// Copies the edited route from the map into the selected activity. The activity's row, its
      /// ancestors and the totals rows are then repainted, since their figures depend on the route.
      /// </summary>
      private void panelActivityDetail_RouteModified(object sender, EventArgs e)
      {
        IActivity activity = SelectedActivity();
        if (activity != null)
        {
          activity.GPSRoute = panelActivityDetail.GPSRoute;
          RefreshTree(activity, true); // Tell tree to redraw because speed units may have changed
        }
      }

      /// <summary>
      /// Only property sets are handled; other actions are ignored. The detail panel is updated
      /// only while visible. The category, start time and other cases need different rebuilds, so
      /// they are handled apart.
      /// </summary>
      private void currentSelected_DataChanged(object sender, NotifyDataChangedEventArgs e)
      {
        if (e.Action == NotifyDataChangedAction.PropertySet)
        {
          if (this.Visible)
          {
            panelActivityDetail.DataChanged(e.PropertiesSet);
          }

          if (e.PropertiesSet.Contains(DravoVanSoftware.SportTracks.Data.Activity.PropertyName.Category))
          {
            IActivityCategory filterCategory = CategoryFilter;
            // The activity's new category is outside the filter, so the filter is reset to the My
            // Categories root. It goes to the My Friends root instead when the category sits under
            // that one, so that the activity stays listed.
            if (!ActivityCategory.IsDecendant(filterCategory, currentSelected.Category))
            {
              IActivityCategory categoryAll = ActivityCategory.FindCategoryById(logbook.ActivityCategories, ActivityCategory.MyCategories_ID);
              IActivityCategory categoryFriends = ActivityCategory.FindCategoryById(logbook.ActivityCategories, ActivityCategory.MyFriendsCategories_ID);
              if (ActivityCategory.IsDecendant(categoryFriends, currentSelected.Category))
              {
                categoryAll = categoryFriends;
              }
              ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter = categoryAll;

              if (FilterChanged != null)
              {
                FilterChanged(this, null);
              }
            }
            else
            {
              RefreshTree(currentSelected, true);
              RefreshSelectedActivityDetails();
            }
          }
          else if (e.PropertiesSet.Contains(DravoVanSoftware.SportTracks.Data.Activity.PropertyName.StartTime))
          {
            // The start time moved, so the activity may now belong to another week or day. The
            // view and calendar are moved to it and it is reselected. The selection handler is
            // muted during this so it does not run in the middle.
            IActivity activity = currentSelected;
            DateTime newStart = StartForDate(activity.StartTime);
            try
            {
              bIgnoreSelectedChanged = true;
              if (currentStart != newStart)
              {
                SetViewDates(activity.StartTime);
              }
              else
              {
                RefreshActivitiesListRowData();
              }

              RefreshCalendarMarks();

              ActivitiesPlugin.Instance.Application.Calendar.Selected = activity.StartTime.ToLocalTime().Date;
              treeActivitiesList.Selected = new object[] { activity };
            }
            finally
            {
              bIgnoreSelectedChanged = false;
            }
          }
          else
          {
            RefreshTree(currentSelected, true);
            RefreshSelectedActivityDetails();
          }
        }
      }
    #endregion

    #region Navigation methods

      /// <summary>
      /// Moves the calendar seven days back. For example, a selected Wednesday becomes the
      /// Wednesday before it, and the view shows that earlier week with the same weekday row picked
      /// when present.
      /// </summary>
      private void btnBack_Click(object sender, System.EventArgs e)
      {
        DateTime newDate = OffsetDate(ActivitiesPlugin.Instance.Application.Calendar.Selected.Date, false);
        ActivitiesPlugin.Instance.Application.Calendar.Selected = newDate;
        try
        {
          treeActivitiesList.BeginUpdate();
          SetViewDates(newDate);
          SelectTreeRowFromCalendarSelection();
        }
        finally
        {
          treeActivitiesList.EndUpdate();
        }
      }

      /// <summary>
      /// Same as btnBack_Click but seven days forward.
      /// </summary>
      private void btnForward_Click(object sender, System.EventArgs e)
      {
        DateTime newDate = OffsetDate(ActivitiesPlugin.Instance.Application.Calendar.Selected.Date, true);
        ActivitiesPlugin.Instance.Application.Calendar.Selected = newDate;
        try
        {
          treeActivitiesList.BeginUpdate();
          SetViewDates(newDate);
          SelectTreeRowFromCalendarSelection();
        }
        finally
        {
          treeActivitiesList.EndUpdate();
        }
      }

      /// <summary>
      /// Jumps the calendar and view to the week containing today.
      /// </summary>
      private void btnToday_Click(object sender, System.EventArgs e)
      {
        DateTime newDate = DateTime.Today;
        ActivitiesPlugin.Instance.Application.Calendar.Selected = newDate;
        try
        {
          treeActivitiesList.BeginUpdate();
          SetViewDates(newDate);
          SelectTreeRowFromCalendarSelection();
        }
        finally
        {
          treeActivitiesList.EndUpdate();
        }
      }
    #endregion

    #region Private members

      /// <summary>
      /// Kept for the context menu and the list settings dialog, which are built after
      /// ThemeChanged.
      /// </summary>
      private ITheme theme;
      /// <summary>
      /// May be null. The row, column and mark refreshes each handle that case.
      /// </summary>
      private ILogbook logbook;
      private ISystemPreferences preferences;
      private DailyActivitiesLabelProvider treeActivitiesLabelProvider;
      /// <summary>
      /// The activity whose DataChanged this control listens to. It is kept so the handler can be
      /// removed when the selection moves.
      /// </summary>
      private IActivity currentSelected;

      /// <summary>
      /// A null display filter falls back to the My Categories root, so every category under it is
      /// shown.
      /// </summary>
      private IActivityCategory CategoryFilter
      {
        get
        {
          IActivityCategory category = ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;
          if (category == null)
          {
            category = ActivityCategory.FindCategoryById(logbook.ActivityCategories, ActivityCategory.MyCategories_ID); // Show All
          }
          return category;
        }
      }
      /// <summary>
      /// Starts at MinValue, which StartForDate never returns, so the first SetViewDates call
      /// always builds the rows.
      /// </summary>
      private DateTime currentStart = DateTime.MinValue;
      /// <summary>
      /// The last tick of the seventh day. A start at midnight gives an end of 23:59:59.9999999 six
      /// days later, so &lt;= comparisons cover the whole week.
      /// </summary>
      private DateTime CurrentEnd { get { return currentStart.AddDays(7).AddTicks(-1); } }
      private DateTime OffsetDate(DateTime date, bool bForward)
      {
        return (bForward ? date.AddDays(7) : date.AddDays(-7));
      }
      /// <summary>
      /// Drops the time of day and steps back to the nearest day whose number equals StartOfWeek.
      /// The offset ends up between -6 and 0. With StartOfWeek 1 and a date whose DayOfWeek is 3,
      /// the offset is -2. With DayOfWeek 0, it is 1, which becomes -6. When the two match, the
      /// date itself is the start.
      /// </summary>
      private DateTime StartForDate(DateTime date)
      {
        DateTime start = new DateTime(date.Date.Year, date.Date.Month, date.Date.Day);
        int offset = (int)ActivitiesPlugin.Instance.Application.SystemPreferences.StartOfWeek - (int)start.DayOfWeek;
        if (offset > 0) { offset = offset - 7; } // We want to do negative offsets here
        start = start.AddDays(offset);
        return start;
      }
      /// <summary>
      /// The new logbook is subscribed only when it supports INotifyDataChanged. A null logbook
      /// clears the rows through RefreshActivitiesListRowData.
      /// </summary>
      private void SetLogbook(ILogbook logbook)
      {
        this.logbook = logbook;
        if (logbook != null)
        {
          if (logbook is INotifyDataChanged) ((INotifyDataChanged)logbook).DataChanged += new NotifyDataChangedEventHandler(logbook_DataChanged);
        }

        ConfigureTreeColumns();
        RefreshActivitiesListRowData();
        RefreshCalendarMarks();
      }
      /// <summary>
      /// Returns null when a group or totals row is selected.
      /// </summary>
      private IActivity SelectedActivity()
      {
        object selected = SelectedItem;
        return selected is IActivity ? (IActivity)selected : null;
      }
      /// <summary>
      /// Rebuilt whole each time, with a copy-text item, a separator and the list settings item.
      /// </summary>
      private void RefreshTreeContextMenu()
      {
        treeActivitiesList.ContextMenuStrip = new STContextMenu(theme);

        treeActivitiesList.ContextMenuStrip.Items.Add(CopyTextToClipboard.MenuItem(treeActivitiesList));
        treeActivitiesList.ContextMenuStrip.Items.Add(new ToolStripSeparator());

        ToolStripMenuItem configColumnsTreeContextMenu =
          new ToolStripMenuItem(Properties.Resources.Common_Action_ListSettings, CommonResources.Images.Table16,
                                new EventHandler(treeActivitiesList_ContextMenu_ListSettings));
        treeActivitiesList.ContextMenuStrip.Items.Add(configColumnsTreeContextMenu);
      }
      /// <summary>
      /// Columns are rebuilt from the visible options in their stored order. An option id is
      /// matched to a definition by at most its first two dot-separated parts, so "a.b.c" looks up
      /// "a.b". The column still keeps the full id. Options with no definition are skipped. The
      /// first column that is added is always left-aligned.
      /// </summary>
      private void ConfigureTreeColumns()
      {
        IList<ListItemOptions> currentColumns = ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.VisibleColumns(logbook);
        int numLockedColumns = ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.NumLockedColumns;

        try
        {
          treeActivitiesList.BeginUpdate();

          // Get all available columns
          treeActivitiesList.Columns.Clear();
          IDictionary<string, IListColumnDefinition> availColumns = ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.GetAllColumns(logbook);
          bool bFirstColumn = true;
          foreach (ListItemOptions opt in currentColumns)
          {
            string id = opt.Id;
            string[] ids = id.Split('.'); // Trim off any parameters since we support name only matching in ListItemOptions
            if (ids.Length > 1)
            {
              id = ids[0] + "." + ids[1];
            }
            if (availColumns.ContainsKey(id))
            {
              StringAlignment stringAlign = bFirstColumn ? StringAlignment.Near : availColumns[id].Align;
              TreeList.Column column = new TreeList.Column(opt.Id, availColumns[id].Text(opt.Id), opt.Width, stringAlign);
              treeActivitiesList.Columns.Add(column);
              bFirstColumn = false;
            }
          }

          treeActivitiesList.NumLockedColumns = numLockedColumns;
        }
        finally
        {
          treeActivitiesList.EndUpdate();
        }
      }
      /// <summary>
      /// The resource string takes the week's first day as its only argument.
      /// </summary>
      private void RefreshViewDatesText()
      {
        labelViewDates.Text = string.Format(Properties.Resources.UI_Views_Activities_Daily_MainWindow_labelViewDates_Weekly_Text, currentStart.ToShortDateString());
      }
      /// <summary>
      /// Looks definitions up by the part before the first dot only, so "a.b" is looked up as "a".
      /// Columns with no match keep their text.
      /// </summary>
      private void RefreshTreeColumnNames()
      {
        IDictionary<string, IListColumnDefinition> availColumns = ActivitiesPlugin.Instance.DailyViewOptions.ListOptions.GetAllColumns(logbook);
        foreach (TreeList.Column column in treeActivitiesList.Columns)
        {
          string name = column.Id.Split('.')[0]; // Make sure to trim off any sorting information or its won't be associated with the right column
          if (availColumns.ContainsKey(name))
          {
            column.Text = availColumns[name].Text(column.Id);
          }
        }
      }
      /// <summary>
      /// With no logbook, the rows are cleared. If a row was selected, clearing the selection
      /// raises SelectedChanged, which refreshes the details; otherwise the details are refreshed
      /// directly. BeginUpdate's result says whether this call opened the update, and only then
      /// does it close it. So a call made inside an outer BeginUpdate leaves the final EndUpdate to
      /// its caller.
      /// </summary>
      private void RefreshActivitiesListRowData()
      {
        if (logbook == null)
        {
          treeActivitiesList.RowData = null;
          if (SelectedItem != null)
          {
            treeActivitiesList.Selected = null;
          }
          else
          {
            RefreshSelectedActivityDetails();
          }
        }
        else
        {
          bool bEndUpdateFromHere = true;
          try
          {
            bEndUpdateFromHere = treeActivitiesList.BeginUpdate();
            // The first fill after startup also picks the row for the calendar date. Later fills
            // keep whatever the tree still has selected.
            bool bStartup = treeActivitiesList.RowData == null;
            IList<GroupedActivities> rowData = CreateRowData(logbook.Activities, CategoryFilter, currentStart, CurrentEnd);
            IList selectedRows = new System.Collections.ArrayList();
            IList expandedRows = new System.Collections.ArrayList();
            // A day with one activity shows that activity as a top-level row. A day with zero or
            // several activities shows its group row, expanded. Totals rows are added as they are.
            foreach (GroupedActivities group in rowData)
            {
              if (group is TotalsRow)
              {
                selectedRows.Add(group);
              }
              else if (group.Items.Count == 1)
              {
                IEnumerator<IActivity> e = group.Items.Values.GetEnumerator();
                e.MoveNext();
                selectedRows.Add(e.Current);
              }
              else
              {
                selectedRows.Add(group);
                expandedRows.Add(group);
              }
            }
            treeActivitiesList.RowData = selectedRows;
            treeActivitiesList.Expanded = expandedRows;
            treeActivitiesList.EnsureVisible(SelectedItem);
            if (bStartup)
            {
              SelectTreeRowFromCalendarSelection();
            }
          }
          finally
          {
            if (bEndUpdateFromHere)
            {
              treeActivitiesList.EndUpdate();
            }
          }
        }
      }
      /// <summary>
      /// The first column already holds the date, so only the weekday name is shown.
      /// </summary>
      private string DateText(DateTime date)
      {
        return date.ToString("dddd"); // Only display day of the week as date is already displayed in first column
      }
      /// <summary>
      /// Makes seven day groups keyed by midnight, each sorted by start time. Then, in one pass
      /// over the activities allowed by the category filter and compared in local time, it sorts
      /// them into the shown week, the week before, the month in which the shown week ends, and the
      /// month before that. It also replaces activitiesThisTime and totalsRows as a side effect.
      /// </summary>
      private IList<GroupedActivities> CreateRowData(IList<IActivity> activities,
        IActivityCategory categoryFilter, DateTime start, DateTime end)
      {
        IList<GroupedActivities> groups = new List<GroupedActivities>();
        IDictionary<DateTime, GroupedActivities> dateToGroup = new Dictionary<DateTime, GroupedActivities>();

        for (DateTime date = start; date <= end; date = date.AddDays(1))
        {
          GroupedActivities group = new GroupedActivities(
            date.ToShortDateString(), date, DateText(date),
            ActivityComparer.Create(logbook, ActivityComparer.Columns.StartTime.ToString(), true));
          dateToGroup.Add(date, group);
          groups.Add(group);
        }

        DateTime thisWeekStart = OffsetDate(start, false);
        DateTime thisWeekEnd = OffsetDate(end, false);
        // The months come from the week's last day. A week ending in month 7 totals month 7 and
        // month 6, and AddMonths takes month 1 back to month 12 of the previous year.
        DateTime thisMonthStart = new DateTime(end.Year, end.Month, 1);
        DateTime thisMonthEnd = thisMonthStart.AddMonths(1).AddTicks(-1);
        DateTime lastMonthStart = thisMonthStart.AddMonths(-1);
        DateTime lastMonthEnd = lastMonthStart.AddMonths(1).AddTicks(-1);
        activitiesThisTime = new List<IActivity>();
        IList<IActivity> thisWeekActivities = new List<IActivity>();
        IList<IActivity> thisMonthActivities = new List<IActivity>();
        IList<IActivity> lastMonthActivities = new List<IActivity>();

        foreach (IActivity activity in activities)
        {
          if (ActivityCategory.IsDecendant(categoryFilter, activity.Category))
          {
            DateTime activityStartTime = activity.StartTime.ToLocalTime();
            if (activityStartTime >= start && activityStartTime <= end) // If it belongs to a group we could show
            {
              if (dateToGroup.ContainsKey(activityStartTime.Date))
              {
                dateToGroup[activityStartTime.Date].Items.Add(activity, activity);
              }
              activitiesThisTime.Add(activity);
            }

            if (activityStartTime >= thisWeekStart && activityStartTime <= thisWeekEnd)
            {
              thisWeekActivities.Add(activity);
            }
            if (activityStartTime >= thisMonthStart && activityStartTime <= thisMonthEnd)
            {
              thisMonthActivities.Add(activity);
            }
            if (activityStartTime >= lastMonthStart && activityStartTime <= lastMonthEnd)
            {
              lastMonthActivities.Add(activity);
            }
          }
        }

        totalsRows.Clear();

        // The order fixes the rows: the shown week, flagged as the first totals row, then the week
        // before, then this month, then last month. The renderer shadows the row just above the
        // flagged one.
        totalsRows.Add(new TotalsRow("UI_Views_Activities_Daily_MainWindow_ActivitiesList_ThisWeek_Text", true, activitiesThisTime));
        totalsRows.Add(new TotalsRow("UI_Views_Activities_Daily_MainWindow_ActivitiesList_LastWeek_Text", false, thisWeekActivities));

        totalsRows.Add(new MonthTotalsRow(thisMonthStart.Month, thisMonthActivities));
        totalsRows.Add(new MonthTotalsRow(lastMonthStart.Month, lastMonthActivities));

        groups.Add(totalsRows[0]);
        groups.Add(totalsRows[1]);
        groups.Add(totalsRows[2]);
        groups.Add(totalsRows[3]);

        return groups;
      }
      /// <summary>
      /// Does nothing when the date falls in the week already shown. Callers that need fresh rows
      /// in the same week call RefreshActivitiesListRowData themselves.
      /// </summary>
      private void SetViewDates(DateTime date)
      {
        DateTime start = StartForDate(date);
        if (currentStart != start)
        {
          currentStart = start;

          RefreshViewDatesText();
          RefreshActivitiesListRowData();
        }
      }

      /// <summary>
      /// Set once by the constructor and cleared by the first OnResize.
      /// </summary>
      private bool bRecenterMap = false;
      /// <summary>
      /// Gates RefreshCalendarMarks, so the calendar is only marked while this page is shown.
      /// </summary>
      private bool bPageShown = false;
      /// <summary>
      /// Keeps the current row if it is an activity or a day group on the calendar's date.
      /// Otherwise it selects the first row for that date, or clears the selection when none
      /// exists. It does nothing before the rows are first filled.
      /// </summary>
      private void SelectTreeRowFromCalendarSelection()
      {
        DateTime calendarSelectDate = ActivitiesPlugin.Instance.Application.Calendar.Selected;
        DateTime selected = calendarSelectDate.Date;
        if (treeActivitiesList.RowData != null)
        {
          object currentSelected = SelectedItem;
          if (currentSelected is IActivity)
          {
            DateTime selectedStartTime = ((IActivity)currentSelected).StartTime;
            DateTime actStartTime = selectedStartTime.ToLocalTime();
            if (actStartTime.Date == selected.Date)
            {
              return; // Selected already points to selected date
            }
          }
          else if (currentSelected is GroupedActivities)
          {
            GroupedActivities selectedGroup = (GroupedActivities)currentSelected;
            if (selectedGroup.GroupItem is DateTime)
            {
              if (((DateTime)selectedGroup.GroupItem).Date == selected.Date)
              {
                return; // Selected already points to selected date
              }
            }
          }

          currentSelected = FindFirstByDate((IEnumerable)treeActivitiesList.RowData, selected);
          if (currentSelected != null)
          {
            treeActivitiesList.Selected = new object[] { currentSelected };
          }
          else
          {
            treeActivitiesList.Selected = null;
          }
        }
      }
      /// <summary>
      /// Reads "name=value" pairs separated by ';'. Only "id" is understood, in any case, and its
      /// value is matched to ReferenceId ignoring case. For "id=x;other=y", the first activity
      /// whose id is "x" is shown and selected. The result is false when no id matches or there is
      /// no logbook.
      /// </summary>
      private bool NavigateToBookmark(string bookmark)
      {
        string[] parms = bookmark.Split(';');

        foreach (string parm in parms)
        {
          string[] nv = parm.Split('=');
          if (nv.Length > 0)
          {
            switch (nv[0].ToLower())
            {
              case "id":
                if (nv.Length > 1)
                {
                  string id = nv[1];
                  if (logbook != null)
                  {
                    foreach (IActivity activity in logbook.Activities)
                    {
                      if (activity.ReferenceId.Equals(id, StringComparison.InvariantCultureIgnoreCase))
                      {
                        DateTime newStart = StartForDate(activity.StartTime);
                        if (currentStart != newStart)
                        {
                          SetViewDates(activity.StartTime);
                        }
                        else
                        {
                          RefreshActivitiesListRowData();
                        }

                        treeActivitiesList.Selected = new object[] { activity };
                        return true;
                      }
                    }
                  }
                }
                break;
            }
          }
        }
        return false;
      }
      /// <summary>
      /// Searches depth first in row order. Within a group, its activities come first, then its
      /// subgroups, and only then the group itself if its GroupItem equals the date. So a day with
      /// activities yields its first activity, and an empty day yields its group row. Day rows
      /// precede the totals rows, so a match is found under its day first.
      /// </summary>
      private object FindFirstByDate(IEnumerable items, DateTime date)
      {
        foreach (object item in items)
        {
          if (item is DravoVanSoftware.Common.Data.Fitness.IActivity)
          {
            if (((DravoVanSoftware.Common.Data.Fitness.IActivity)item).StartTime.ToLocalTime().Date == date)
            {
              return item;
            }
          }
          else if (item is DravoVanSoftware.SportTracks.Data.GroupedActivities)
          {
            DravoVanSoftware.SportTracks.Data.GroupedActivities group = (DravoVanSoftware.SportTracks.Data.GroupedActivities)item;
            object result = FindFirstByDate(group.Items.Values, date);
            if (result == null)
            {
              result = FindFirstByDate(group.SubGroups, date);
            }
            if (result == null && group.GroupItem is DateTime && ((DateTime)group.GroupItem) == date)
            {
              result = group;
            }
            if (result != null)
            {
              return result;
            }
          }
        }
        return null;
      }
      private IAthlete LogbookAthlete { get { return logbook == null ? null : logbook.Athlete; } }
      /// <summary>
      /// Highlights every distinct local date with an activity the filter allows. Separately it
      /// marks athlete diary dates flagged sick, missed workout or injured. Both lists replace the
      /// calendar's current sets and are empty when there is no logbook or athlete.
      /// </summary>
      private void RefreshCalendarMarks()
      {
        if (!bPageShown)
        {
          return;
        }

        IList<DateTime> highlightedDates = new List<DateTime>();
        if (logbook != null)
        {
          IActivityCategory filterCategory = CategoryFilter;
          foreach (IActivity activity in logbook.Activities)
          {
            if (ActivityCategory.IsDecendant(filterCategory, activity.Category))
            {
              DateTime localDate = activity.StartTime.ToLocalTime().Date;
              if (!highlightedDates.Contains(localDate))
              {
                highlightedDates.Add(localDate);
              }
            }
          }
        }
        IAthlete athlete = LogbookAthlete;
        IList<DateTime> markedDates = new List<DateTime>();
        if (athlete != null)
        {
          IList<DateTime> entryDates = athlete.InfoEntries.EntryDates;
          foreach (DateTime entryDate in entryDates)
          {
            IAthleteInfoEntry entry = athlete.InfoEntries.EntryForDate(entryDate);
            if (entry.Sick || entry.MissedWorkout || entry.Injured)
            {
              markedDates.Add(entryDate);
            }
          }
        }

        ActivitiesPlugin.Instance.Application.Calendar.SetHighlightedDates(highlightedDates);
        ActivitiesPlugin.Instance.Application.Calendar.SetMarkedDates(markedDates);
      }
      /// <summary>
      /// With bAncestors, the element, each parent up to the root, and every totals row are
      /// repainted, since the totals include the element's figures. Without it, only the element's
      /// row is redrawn.
      /// </summary>
      private void RefreshTree(object element, bool bAncestors)
      {
        if (bAncestors)
        {
          ArrayList elements = new ArrayList();
          elements.Add(element);
          object parent = treeActivitiesList.ContentProvider.GetParent(element);
          while (parent != null)
          {
            elements.Add(parent);
            parent = treeActivitiesList.ContentProvider.GetParent(parent);
          }
          elements.AddRange((ICollection)totalsRows);
          treeActivitiesList.RefreshElements(elements);
        }
        else
        {
          treeActivitiesList.RefreshElements(new object[] { element });
        }
      }
      /// <summary>
      /// Moves the DataChanged subscription from the previous activity to the new one. This way,
      /// edits reach currentSelected_DataChanged only for the activity on show. A group or totals
      /// row shows all its contained activities under its name, and no subscription is made for it.
      /// </summary>
      private void RefreshSelectedActivityDetails()
      {
        object selectedItem = SelectedItem;
        if (currentSelected != null)
        {
          if (currentSelected is INotifyDataChanged) ((INotifyDataChanged)currentSelected).DataChanged -= new NotifyDataChangedEventHandler(currentSelected_DataChanged);
          currentSelected = null;
        }

        if (selectedItem == null)
        {
          panelActivityDetail.ClearAll();
        }
        else if (selectedItem is IActivity)
        {
          currentSelected = (IActivity)selectedItem;
          if (currentSelected is INotifyDataChanged) ((INotifyDataChanged)currentSelected).DataChanged += new NotifyDataChangedEventHandler(currentSelected_DataChanged);
          panelActivityDetail.ShowActivity(currentSelected);
        }
        else if (selectedItem is GroupedActivities)
        {
          GroupedActivities group = (GroupedActivities)selectedItem;
          panelActivityDetail.ShowActivityGroup(group.AllContainedItems, group.GroupName);
        }
      }
      private void ResetPanelLocations()
      {
        panelActivityDetail.ResetPanelLocations();
      }
      /// <summary>
      /// Set around programmatic selection changes so that treeActivitiesList_SelectedChanged
      /// returns at once.
      /// </summary>
      private bool bIgnoreSelectedChanged = false;
    #endregion

    #region Total Row Classes

      /// <summary>
      /// Replaced by every CreateRowData. It holds the filtered activities of the shown week, and
      /// the map double click uses it to decide whether the week must move.
      /// </summary>
      private IList<IActivity> activitiesThisTime = new List<IActivity>(); // IActivities used by this-time row
      /// <summary>
      /// Cleared and refilled by CreateRowData with four rows; RefreshTree adds them to every
      /// ancestor repaint.
      /// </summary>
      private IList<TotalsRow> totalsRows = new List<TotalsRow>();
      /// <summary>
      /// A group row that sums a set of activities and cannot be expanded. Its name comes from a
      /// resource id, and month rows override it.
      /// </summary>
      private class TotalsRow : GroupedActivities
      {
        public TotalsRow(string resourceId, bool bFirstTotalsRow, IList<IActivity> activities)
          : base("", activities, "", ActivityComparer.Default())
        {
          this.bFirstTotalsRow = bFirstTotalsRow;
          this.IsExpandable = false;
          this.GroupNameResourceId = resourceId;

          // activities parameter are refs to those in the logbook, so the hashkey won't be what we want, so add them
          // all to our own hash so that Contains and Add works correctly.
          foreach (IActivity activity in activities)
          {
            this.Items.Add(activity, activity);
          }
        }
        /// <summary>
        /// Read by the row renderer to put a shadow above this row.
        /// </summary>
        public bool FirstTotalsRow { get { return bFirstTotalsRow; } }
        private bool bFirstTotalsRow;
      }
      /// <summary>
      /// Names itself by the current culture's month name, so month 3 shows as "March" under an
      /// English culture.
      /// </summary>
      private class MonthTotalsRow : TotalsRow
      {
        public MonthTotalsRow(int monthNumber, IList<IActivity> activities) : base("", false, activities) { this.monthNumber = monthNumber; }
        public override string GroupName { get { return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(monthNumber); } }
        private int monthNumber = 0;
      }
    #endregion

    #region Treelist Row Decoration and Label Providers

      /// <summary>
      /// Draws a shadow under the last row before the first totals row, and blue lines elsewhere.
      /// This separates the days from the totals.
      /// </summary>
      private class DailyActivitiesListRowDataRenderer : ActivityListRowDataRenderer
      {
        public DailyActivitiesListRowDataRenderer(TreeList tree) : base(tree) { }
        protected override TreeList.DefaultRowDataRenderer.RowDecoration
          GetRowDecoration(object element)
        {
          IList objects = (IList)tree.RowData;
          IContentProvider content = tree.ContentProvider;
          // Expanded parents always get blue lines. A leaf or collapsed row is checked up its
          // ancestors: if any step is not its parent's last child, lines are drawn.
          if (!content.HasChildren(element) || !tree.Expanded.Contains(element))
          {
            // Its a non-parent node, but a child of some sort. Check all children
            // from the currently displayed row back up to the root that they are
            // all the last child of their parent. If so, add a shadow, if not
            // add the normal lines.
            object parent = content.GetParent(element);
            while (parent != null)
            {
              IList children = content.GetChildren(parent);
              if (children.IndexOf(element) < children.Count - 1)
              {
                return TreeList.DefaultRowDataRenderer.RowDecoration.BlueLines;
              }
              element = parent;
              parent = content.GetParent(element);
            }

            // The climb ends on the top-level row. With the seven day rows at indexes 0 to 6
            // followed by the first totals row, index 6 gets the shadow.
            int index = objects.IndexOf(element);
            if (index >= 0 && index < objects.Count - 1 && IsFirstTotalRow(objects[index + 1]))
            {
              return TreeList.DefaultRowDataRenderer.RowDecoration.Shadow;
            }
          }
          return TreeList.DefaultRowDataRenderer.RowDecoration.BlueLines;
        }

        /// <summary>
        /// If inserting new decoration rows, return true if this element is the first
        /// totals element..this will cause a shadow to be added before this row.
        /// </summary>
        private bool IsFirstTotalRow(object element)
        {
          return (element is TotalsRow) && ((TotalsRow)element).FirstTotalsRow;
        }
      }
      /// <summary>
      /// Fills the first-column text for activities when the base provider returns null. A
      /// top-level activity, meaning the only one on its day, shows its local weekday name in place
      /// of the day group. A nested activity in the StartTime column shows its local short time, or
      /// the no-start-time text.
      /// </summary>
      private class DailyActivitiesLabelProvider : ActivitiesLabelProvider
      {
        private TreeList tree;
        public DailyActivitiesLabelProvider(TreeList tree) { this.tree = tree; }
        public override string GetColumnZeroText(object element, TreeList.Column column)
        {
          string result = base.GetColumnZeroText(element, column);
          if (result == null && element is IActivity)
          {
            IActivity act = (IActivity)element;
            object parent = tree.ContentProvider.GetParent(element);
            if (parent == null)
            {
              // A parent only node, fill in the time since its the viewable date now
              return act.StartTime.ToLocalTime().ToString("dddd");
            }
            else if (column.Id == "StartTime")
            {
              if (act.HasStartTime)
              {
                return act.StartTime.ToLocalTime().ToShortTimeString();
              }
              else
              {
                return DravoVanSoftware.SportTracks.Properties.Resources.Data_Activity_NoStartTime;
              }
            }
          }
          return result;
        }
      }
    #endregion

    }
}
