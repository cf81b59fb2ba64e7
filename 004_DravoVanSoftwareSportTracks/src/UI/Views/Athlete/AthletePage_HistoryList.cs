/*
 * Shows the athlete's dated info entries as rows in a tree list, either as a flat sorted list or
 * grouped by week, month or year and month. It follows the application's logbook, changes to the
 * athlete's info entries, the weight-unit preference and the calendar selection, and each change
 * that alters the rows goes through RefreshHistoryListRowData. Tree selection and calendar
 * selection are kept in step both ways, and bIgnoreTreeSelectionChange stops a selection made from
 * the calendar from being written back to it. Columns, sort and grouping live in the static
 * ListOptions shared by every instance, and the context menu and settings dialog edit them. The
 * nested label provider turns entries and groups into cell text and icons, and the row renderer
 * marks group rows that cannot be expanded.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;

using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Athlete;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.UI.Views;

using GroupBy = DravoVanSoftware.SportTracks.Data.GroupedAthleteInfoEntries.GroupBy;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.UI.Views.Athlete
{
   internal partial class AthletePage_HistoryList : UserControl, IDialogPage, INotifyPropertyChanged, ISelectionProvider
   {
      /// <summary>
      /// Columns, sort, grouping and height of this list, kept for the program's run. The athlete
      /// plug-in's own list preferences hold another column type.
      /// </summary>
      internal static readonly ListOptions ListOptions = CreateListOptions();

      /// <summary>
      /// Builds options sorted on the Date column with no grouping, fills AllColumns with the
      /// athlete history column definitions, and then takes the visible columns from the default
      /// column preferences.
      /// </summary>
      private static ListOptions CreateListOptions()
      {
         // GroupBy is stored as the enum name string, so every reader turns it back into the enum
         // with Enum.Parse.
         ListOptions options = new ListOptions(MainView.ColumnIds.Date, GroupBy.None.ToString());
         // AllColumns is keyed by column id; ConfigureTreeColumns, RefreshTreeColumnNames and the
         // settings dialog all look up definitions there.
         Plugin.Athlete.Views.AthleteView.AthleteHistoryList.AddDefaultColumns(options.AllColumns, DravoVanSoftware.Common.Data.Measurement.Energy.Units.Calories);
         // The columns shown at first are those the athlete view shows at first.
         options.Columns = ListItemOptions.NewItems(options.Columns,
            DravoVanSoftware.SportTracks.Data.Preferences.ListColumnPreferences.ColumnIds(Plugin.Athlete.Views.AthleteView.AthleteHistoryList.DefaultColumnPreferences),
            options.AllColumns.Values);
         return options;
      }

      /// <summary>
      /// Order matters here: the comparer comes first, then the event hooks, then the providers and
      /// columns, and last the grouping and logbook, which fill the rows.
      /// </summary>
      public AthletePage_HistoryList()
      {
         InitializeComponent();
         // Create returns null for a column it cannot sort, and the default comparer is used then,
         // so the comparer field is never left null.
         this.comparer = AthleteInfoEntryComparer.Create(logbook, ListOptions.SortColumn, ListOptions.SortAscend);
         if (this.comparer == null)
         {
            this.comparer = AthleteInfoEntryComparer.Default();
         }
         // The application hooks are only made when an application exists; the preferences field
         // is only set inside this block.
         if (AthletePlugin.Instance.Application != null)
         {
            AthletePlugin.Instance.Application.PropertyChanged += new PropertyChangedEventHandler(Application_PropertyChanged);
            this.preferences = AthletePlugin.Instance.Application.SystemPreferences;
            this.preferences.PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
            AthletePlugin.Instance.Application.Calendar.SelectedChanged += new EventHandler(Calendar_SelectedChanged);
         }
         // The label provider has to exist before SetGroupBy runs below, because SetGroupBy writes
         // its GroupBy.
         this.treeHistoryLabelProvider = new GroupedAthleteInfoEntriesLabelProvider();
         this.treeHistoryList.ContentProvider = new GroupedItemContentProvider<IAthleteInfoEntry>();
         this.treeHistoryList.LabelProvider = this.treeHistoryLabelProvider;
         this.treeHistoryList.RowDataRenderer = new AthleteHistoryRowDataRenderer(this.treeHistoryList);
         // Columns are built from the shared ListOptions, so widths and order saved by another
         // instance are applied here.
         this.ConfigureTreeColumns(ListOptions.Columns, ListOptions.NumLockedColumns);
         this.treeHistoryList.ColumnClicked += new TreeList.ColumnEventHandler(treeHistoryList_ColumnClicked);
         this.treeHistoryList.ColumnResized += new TreeList.ColumnEventHandler(treeHistoryList_ColumnResized);
         this.treeHistoryList.SelectedChanged += new EventHandler(treeHistoryList_SelectedChanged);
         this.treeHistoryList.KeyDown += new KeyEventHandler(treeHistoryList_KeyDown);
         // SetGroupBy does nothing when the parsed value equals the current field. In that case
         // the rows come from SetLogbook on the next line, and the context menu comes from
         // ThemeChanged or UICultureChanged.
         this.SetGroupBy((GroupBy)Enum.Parse(typeof(GroupBy), ListOptions.GroupBy));
         // Loads the rows and then selects the row for the calendar's current day.
         this.SetLogbook(AthletePlugin.Instance.Application.Logbook);
      }

      #region IDialogPage Members

      public string PageName { get { return CommonResources.Text.LabelHistory; } }

      #endregion

      #region IPage Members

      /// <summary>
      /// The page has no status, its title is its page name, its control is itself, it may always
      /// be hidden, and ShowPage ignores the bookmark.
      /// </summary>
      public IPageStatus Status { get { return null; } }
      public string Title { get { return PageName; } }
      public Control CreatePageControl() { return this; }
      public bool HidePage() { return true; }
      public void ShowPage(string bookmark) { }
      /// <summary>
      /// The theme is kept because the context menu and the settings dialog are both built with it;
      /// the menu is rebuilt so that it takes the new theme.
      /// </summary>
      public void ThemeChanged(ITheme visualTheme)
      {
         this.theme = visualTheme;

         this.treeHistoryList.ThemeChanged(visualTheme);
         RefreshTreeContextMenu();
      }

      /// <summary>
      /// Column headers are read again from their definitions, and the menu is rebuilt so that its
      /// labels use the new culture.
      /// </summary>
      public void UICultureChanged(System.Globalization.CultureInfo culture)
      {
         RefreshTreeColumnNames();
         RefreshTreeContextMenu();
      }

      #endregion

      #region INotifyPropertyChanged Members

      public event PropertyChangedEventHandler PropertyChanged;

      #endregion

      #region ISelectionProvider Members

      /// <summary>
      /// Passes straight through to the tree. The items can be info entries or group rows.
      /// </summary>
      public IList SelectedItems
      {
          get
          {
              return this.treeHistoryList.Selected;
          }
          set
          {
              this.treeHistoryList.Selected = value;
          }
      }

      /// <summary>
      /// Returns the first selected row, or null when nothing is selected. The row can be a
      /// GroupedAthleteInfoEntries rather than an entry.
      /// </summary>
      public object SelectedItem
      {
          get
          {
              IList selected = this.treeHistoryList.Selected;
              if (selected != null && selected.Count > 0)
              {
                  return selected[0];
              }
              return null;
          }
      }

      public event EventHandler SelectedChanged;

      /// <summary>
      /// Subscribers through ISelectionProvider are attached to the public SelectedChanged event,
      /// so both receive the same notifications.
      /// </summary>
      event EventHandler ISelectionProvider.SelectedItemsChanged
      {
          add { SelectedChanged += value; }
          remove { SelectedChanged -= value; }
      }

      #endregion

      /// <summary>
      /// Selects the row that matches the calendar's day again and raises SelectedChanged.
      /// </summary>
      public void AddedItem()
      {
          this.SelectTreeRowFromCalendarSelection();
      }

      #region Private members

      /// <summary>
      /// Stores the splitter position as the list height in the shared options.
      /// </summary>
      void splitContainerMain_SplitterMoved(object sender, SplitterEventArgs e)
      {
         ListOptions.Height = e.SplitY;
      }

      /// <summary>
      /// A new logbook means a new athlete, so the rows are rebuilt from it.
      /// </summary>
      void Application_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == Application.PropertyName.Logbook)
         {
            SetLogbook(AthletePlugin.Instance.Application.Logbook);
         }
      }

      /// <summary>
      /// Weight text is converted to the preferred units when each cell is drawn, so a repaint is
      /// enough and no rows need rebuilding.
      /// </summary>
      void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == DravoVanSoftware.SportTracks.Data.Settings.SystemPreferences.PropertyName.WeightUnits)
         {
            this.treeHistoryList.Invalidate();
         }
      }

      void Calendar_SelectedChanged(object sender, EventArgs e)
      {
         SelectTreeRowFromCalendarSelection();
      }

      /// <summary>
      /// Only changes to InfoEntries rebuild the rows, and the rebuild also selects again from the
      /// calendar.
      /// </summary>
      void Athlete_DataChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == DravoVanSoftware.SportTracks.Data.Athlete.PropertyName.InfoEntries)
         {
            RefreshHistoryListRowData(true);
         }
      }

      /// <summary>
      /// Lets the user edit columns, the locked column count and grouping. On OK the columns are
      /// rebuilt at once.
      /// </summary>
      void treeHistoryList_ContextMenu_ListSettings(object sender, EventArgs e)
      {
         DravoVanSoftware.Common.Visuals.Forms.ListSettingsDialog form = new DravoVanSoftware.Common.Visuals.Forms.ListSettingsDialog();
         form.ThemeChanged(theme);

         form.AllowFixedColumnSelect = true;

         form.AvailableGroupBy = new List<IListGroupByDefinition>(GroupByItems);
         form.SelectedGroupBy = ListOptions.GroupBy.ToString();

         form.AvailableColumns = ListOptions.AllColumns.Values;
         form.SelectedColumns = ListItemOptions.ItemIds(ListOptions.Columns);
         form.NumFixedColumns = ListOptions.NumLockedColumns;

         if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
         {
            // NewItems gets the current column list together with the chosen ids and the
            // definitions, just as CreateListOptions does.
            ListOptions.Columns = ListItemOptions.NewItems(ListOptions.Columns, form.SelectedColumns, ListOptions.AllColumns.Values);
            ListOptions.NumLockedColumns = form.NumFixedColumns;
            ConfigureTreeColumns(ListOptions.Columns, ListOptions.NumLockedColumns);

            // Enum.Parse throws for a name that is not a GroupBy member. The catch swallows that,
            // and the column change above stays applied.
            try
            {
               ListOptions.GroupBy = form.SelectedGroupBy;
               this.SetGroupBy((GroupBy)Enum.Parse(typeof(GroupBy), ListOptions.GroupBy));
            }
            catch
            {
            }
         }
      }

      /// <summary>
      /// The menu item's Tag holds the GroupBy name that RefreshTreeContextMenu put there.
      /// </summary>
      void treeHistoryList_ContextMenu_GroupBy(object sender, EventArgs e)
      {
          ToolStripMenuItem menu = (ToolStripMenuItem)sender;
          ListOptions.GroupBy = (string)menu.Tag;

          SetGroupBy((GroupBy)Enum.Parse(typeof(GroupBy), ListOptions.GroupBy));
      }

      /// <summary>
      /// Clicking the current sort column flips its direction, and any other column starts
      /// ascending. Example: sorted by Date ascending, clicking Date gives descending, and then
      /// clicking Weight gives Weight ascending.
      /// </summary>
      void treeHistoryList_ColumnClicked(object sender, TreeList.ColumnEventArgs e)
      {
         if (e.Column != null)
         {
            AthleteInfoEntryComparer newComparer = null;

            if (ListOptions.SortColumn.Equals(e.Column.Id))
            {
               ListOptions.SortAscend = !ListOptions.SortAscend;
            }
            else
            {
               ListOptions.SortAscend = true;
            }

            // The sort column and comparer only change when Create supports the clicked column.
            // SortAscend has already been updated above in either case.
            newComparer = AthleteInfoEntryComparer.Create(logbook, e.Column.Id, ListOptions.SortAscend);
            if (newComparer != null)
            {
               ListOptions.SortColumn = e.Column.Id;
               this.comparer = newComparer;


               // Passing false keeps the current selection instead of taking it again from the
               // calendar.
               RefreshHistoryListRowData(false);
            }
         }
      }

      /// <summary>
      /// The width is written into the matching ListItemOptions, so ConfigureTreeColumns recreates
      /// the column at that width later.
      /// </summary>
      void treeHistoryList_ColumnResized(object sender, TreeList.ColumnEventArgs e)
      {
         if (e.Column != null)
         {
            foreach (ListItemOptions columnOptions in ListOptions.Columns)
            {
               if (columnOptions.Id == e.Column.Id)
               {
                  columnOptions.Width = e.Column.Width;
                  break;
               }
            }
         }
      }

      /// <summary>
      /// A selection made by the user moves the calendar: an entry moves it to its day, and a group
      /// moves it to the day it starts. The flag is set only while
      /// SelectTreeRowFromCalendarSelection sets the tree selection, so a selection that came from
      /// the calendar is not written back.
      /// </summary>
      void treeHistoryList_SelectedChanged(object sender, EventArgs e)
      {
         if (bIgnoreTreeSelectionChange)
            return;

         object selected = SelectedItem;
         if (selected is IAthleteInfoEntry)
         {
            AthletePlugin.Instance.Application.Calendar.Selected = ((IAthleteInfoEntry)selected).Date.Date;
         }
         else if (selected is GroupedAthleteInfoEntries)
         {
            AthletePlugin.Instance.Application.Calendar.Selected = ((GroupedAthleteInfoEntries)selected).StartDate.Date;
         }

         // The event is still forwarded to listeners even when the selected row is neither an
         // entry nor a group.
         if (SelectedChanged != null)
         {
            SelectedChanged(this, e);
         }
      }

      /// <summary>
      /// Delete runs ClearAthleteInfoAction with this control as its selection source; Run gets
      /// Rectangle.Empty.
      /// </summary>
      void treeHistoryList_KeyDown(object sender, KeyEventArgs e)
      {
         if (e.KeyCode == Keys.Delete)
         {
            ClearAthleteInfoAction clearInfoAction = new ClearAthleteInfoAction(AthletePlugin.Instance.Application, this);
            clearInfoAction.Run(Rectangle.Empty);
         }
      }

      /// <summary>
      /// Stores the logbook, listens to its athlete's property changes, and rebuilds the rows with
      /// the calendar selection.
      /// </summary>
      private void SetLogbook(ILogbook logbook)
      {
          this.logbook = logbook;

          if (logbook != null && logbook.Athlete != null)
          {
              logbook.Athlete.PropertyChanged += new PropertyChangedEventHandler(Athlete_DataChanged);
          }

          RefreshHistoryListRowData(true);
      }

      /// <summary>
      /// Does nothing when the grouping is unchanged. The plus/minus boxes are only shown when
      /// grouped, and the menu is rebuilt so that its check mark moves.
      /// </summary>
      private void SetGroupBy(GroupBy groupBy)
      {
         if (this.groupBy != groupBy)
         {
            this.groupBy = groupBy;
            this.treeHistoryLabelProvider.GroupBy = groupBy;
            this.treeHistoryList.ShowPlusMinus = (groupBy != GroupBy.None);
            this.RefreshHistoryListRowData(true);
            RefreshTreeContextMenu();
         }
      }


      /// <summary>
      /// Returns an info entry only. It returns null when there is no selection or when a group row
      /// is selected.
      /// </summary>
      IAthleteInfoEntry SelectedIAthleteInfoEntry()
      {
         object selected = this.SelectedItem;
         if (selected is IAthleteInfoEntry)
         {
            return (IAthleteInfoEntry)selected;
         }
         else
         {
            return null;
         }
      }

      #region Support for the context menu

      /// <summary>
      /// Built anew on each get. Each id is a GroupBy enum name, so Enum.Parse can read it back.
      /// The four choices feed both the Group By menu and the settings dialog.
      /// </summary>
      private IList<GroupByInfo> GroupByItems
      {
         get
         {
            IList<GroupByInfo> list = new List<GroupByInfo>();
            list.Add(new GroupByInfo(GroupBy.None.ToString(), CommonResources.Text.LabelNone, false));
            list.Add(new GroupByInfo(GroupBy.Week.ToString(), CommonResources.Text.LabelWeek, false));
            list.Add(new GroupByInfo(GroupBy.Month.ToString(), CommonResources.Text.LabelMonth, false));
            list.Add(new GroupByInfo(GroupBy.YearMonth.ToString(), CommonResources.Text.LabelYearMonth, false));

            return list;
         }
      }

      /// <summary>
      /// Replaces the whole menu each time it runs: copy text, a separator, a Group By submenu with
      /// the current grouping checked, and list settings.
      /// </summary>
      private void RefreshTreeContextMenu()
      {
         this.treeHistoryList.ContextMenuStrip = new STContextMenu(theme);
         this.treeHistoryList.ContextMenuStrip.Items.Add(TreeListActions.CopyTextToClipboard.MenuItem(treeHistoryList));
         this.treeHistoryList.ContextMenuStrip.Items.Add(new ToolStripSeparator());

         // GroupBy
         IList<GroupByInfo> groupByItems = GroupByItems;
         ToolStripMenuItem[] groupByMenus = new ToolStripMenuItem[groupByItems.Count];
         for (int i = 0; i < groupByItems.Count; i++)
         {
            groupByMenus[i] = new ToolStripMenuItem(groupByItems[i].Text, null, treeHistoryList_ContextMenu_GroupBy);
            groupByMenus[i].Tag = groupByItems[i].Id;
            // The current grouping is matched by comparing its enum name to the item id.
            groupByMenus[i].Checked = (this.groupBy.ToString() == groupByItems[i].Id);
         }
         this.treeHistoryList.ContextMenuStrip.Items.Add(new ToolStripMenuItem(CommonResources.Text.LabelGroupBy, CommonResources.Images.Hierarchy16, groupByMenus));

         // ListSettings
         this.treeHistoryList.ContextMenuStrip.Items.Add(new ToolStripMenuItem(DravoVanSoftware.SportTracks.Properties.Resources.Common_Action_ListSettings, CommonResources.Images.Table16, treeHistoryList_ContextMenu_ListSettings));
      }
      #endregion

      #region Support for the tree

      /// <summary>
      /// Clears the tree's columns and adds each requested column found in AllColumns. Unknown ids
      /// are skipped. BeginUpdate and EndUpdate wrap the rebuild, and EndUpdate sits in finally so
      /// it runs even if a step throws.
      /// </summary>
      private void ConfigureTreeColumns(IList<ListItemOptions> columns, int numLocked)
      {
         try
         {
            this.treeHistoryList.BeginUpdate();
            this.treeHistoryList.Columns.Clear();

            IDictionary<String, IListColumnDefinition> availableColumns = ListOptions.AllColumns;

            bool first = true;
            foreach (ListItemOptions columnOptions in columns)
            {
               if (availableColumns.ContainsKey(columnOptions.Id))
               {
                  // The first column that is actually added is always left-aligned, whatever its
                  // definition says. Example: if the ids are Date and Weight but Date has no
                  // definition, then Weight is first and is set to Near.
                  StringAlignment align = (first ? StringAlignment.Near : availableColumns[columnOptions.Id].Align);
                  TreeList.Column col = new TreeList.Column(availableColumns[columnOptions.Id].Id, availableColumns[columnOptions.Id].Text(columnOptions.Id), columnOptions.Width, align);
                  // A column can only be clicked when the comparer supports it for the current
                  // logbook, which matches the null check in treeHistoryList_ColumnClicked.
                  col.CanSelect = AthleteInfoEntryComparer.IsValidColumn(logbook, columnOptions.Id);
                  this.treeHistoryList.Columns.Add(col);
                  first = false;
               }
            }
            this.treeHistoryList.NumLockedColumns = numLocked;
         }
         finally
         {
            this.treeHistoryList.EndUpdate();
         }
      }

      /// <summary>
      /// Only renames the existing columns from their definitions; widths, order and alignment stay
      /// as they are.
      /// </summary>
      private void RefreshTreeColumnNames()
      {
         foreach (TreeList.Column col in this.treeHistoryList.Columns)
         {
            if (ListOptions.AllColumns.ContainsKey(col.Id))
            {
               col.Text = ListOptions.AllColumns[col.Id].Text(col.Id);
            }
         }
      }

      /// <summary>
      /// Rebuilds the rows from the athlete's entry dates. With no logbook or no dates, the rows
      /// are cleared and listeners are told the selection is gone.
      /// </summary>
      private void RefreshHistoryListRowData(bool bSetSelectionFromCalendar)
      {
          IList<DateTime> dates = null;
          if (logbook != null)
          {
              dates = logbook.Athlete.InfoEntries.EntryDates;
          }

          if (dates == null || dates.Count == 0)
          {
             this.treeHistoryList.RowData = null;
             // When nothing is selected, clearing the selection is skipped and SelectedChanged is
             // raised here instead.
             if (this.SelectedItem != null)
             {
                this.treeHistoryList.Selected = null;
             }
             else if (SelectedChanged != null)
             {
                SelectedChanged(this, null);
             }
             return;
          }

         try
         {
            this.treeHistoryList.BeginUpdate();
            // The sort arrow follows the stored options, even when the last click did not change
            // the comparer.
            this.treeHistoryList.SetSortIndicator(ListOptions.SortColumn, ListOptions.SortAscend);

            if (logbook != null)
            {
                // Group rows compute their totals and averages through this athlete.
                this.treeHistoryLabelProvider.Athlete = logbook.Athlete;
            }
            else
            {
               this.treeHistoryLabelProvider.Athlete = null;
            }

            // Entries are kept in comparer order. SortedList.Add throws if the comparer reports
            // two entries as equal, so the comparer has to order any two entries from different
            // dates apart.
            SortedList<IAthleteInfoEntry, IAthleteInfoEntry> sortedInfoEntries = new SortedList<IAthleteInfoEntry, IAthleteInfoEntry>(this.comparer);

            IAthleteInfoEntry value;
            foreach (DateTime date in dates)
            {
                value = logbook.Athlete.InfoEntries.EntryForDate(date);
                sortedInfoEntries.Add(value, value);
            }

            // Flat mode puts the CurrentGroup row first and then every entry in sorted order.
            // Grouped mode hands the sorted entries to GroupItems.
            if (this.groupBy == GroupBy.None)
            {
               ArrayList list = new ArrayList();
               list.Add(GroupedAthleteInfoEntries.CurrentGroup(this.comparer));
               foreach (object o in sortedInfoEntries.Values)
               {
                  list.Add(o);
               }
               this.treeHistoryList.RowData = list;
            }
            else
            {
               this.treeHistoryList.RowData = GroupedAthleteInfoEntries.GroupItems(sortedInfoEntries.Values, this.groupBy, this.comparer);
            }
            // Keeps the current selection scrolled into view after the rows are replaced.
            this.treeHistoryList.EnsureVisible(SelectedItem);
            if (bSetSelectionFromCalendar)
            {
                SelectTreeRowFromCalendarSelection();
            }

         }
         finally
         {
            this.treeHistoryList.EndUpdate();
         }
      }

      /// <summary>
      /// True only while SelectTreeRowFromCalendarSelection sets the tree selection;
      /// treeHistoryList_SelectedChanged checks it.
      /// </summary>
      bool bIgnoreTreeSelectionChange = false;

      /// <summary>
      /// Selects the row whose day matches the calendar's selected day, or clears the selection. It
      /// raises SelectedChanged at the end in every case.
      /// </summary>
      private void SelectTreeRowFromCalendarSelection()
      {
         DateTime selectedDate = AthletePlugin.Instance.Application.Calendar.Selected.Date;
         
         // DateTime.MinValue is treated as no selected date, and the selection is cleared then.
         if (this.logbook != null && this.logbook.Athlete != null && selectedDate != DateTime.MinValue)
         {
            try
            {
               this.bIgnoreTreeSelectionChange = true;
               IAthleteInfoEntry matchingEntry = FindTreeEntryByDate(selectedDate);
               if (matchingEntry != null)
               {
                  this.treeHistoryList.Selected = new object[] { matchingEntry };
               }
               else
               {
                  this.treeHistoryList.Selected = null;
               }
            }
            finally
            {
               this.bIgnoreTreeSelectionChange = false;
            }
         }
         else
         {
            this.treeHistoryList.Selected = null;
         }

         if (SelectedChanged != null)
         {
            SelectedChanged(this, null);
         }
      }

      /// <summary>
      /// The row data's shape depends on the grouping mode, so SetGroupBy sets groupBy before it
      /// rebuilds the rows.
      /// </summary>
      private IAthleteInfoEntry FindTreeEntryByDate(DateTime date)
      {
         if (this.treeHistoryList.RowData == null)
            return null;

         if (this.groupBy == GroupBy.None)
         {
            // The flat list also holds the CurrentGroup row, and FindListEntryByDate skips it by
            // checking the type.
            return FindListEntryByDate(date, (ArrayList)this.treeHistoryList.RowData);
         }
         else
         {
            return FindEntryByDate(date, (IList<GroupedItem<IAthleteInfoEntry>>)this.treeHistoryList.RowData);
         }
      }

      /// <summary>
      /// Scans in order and returns the first entry on the same calendar day. The time of day is
      /// ignored, so an evening entry still matches the selected day.
      /// </summary>
      private IAthleteInfoEntry FindEntryByDate(DateTime date, ICollection<IAthleteInfoEntry> entries)
      {
         foreach (IAthleteInfoEntry entry in entries)
         {
            if (entry.Date.Year == date.Year && entry.Date.Month == date.Month && entry.Date.Day == date.Day)
               return entry;
         }
         return null;
      }

      private IAthleteInfoEntry FindListEntryByDate(DateTime date, ArrayList entries)
      {
         foreach (Object o in entries)
         {
             if (o is IAthleteInfoEntry)
            {
               IAthleteInfoEntry entry = (IAthleteInfoEntry)o;
               if (entry.Date.Year == date.Year && entry.Date.Month == date.Month && entry.Date.Day == date.Day)
                  return entry;
            }
         }
         return null;
      }

      /// <summary>
      /// Searches depth-first: each group's own items, then its subgroups, then the next group. The
      /// first match in row order wins.
      /// </summary>
      private IAthleteInfoEntry FindEntryByDate(DateTime date, IList<GroupedItem<IAthleteInfoEntry>> groups)
      {
         foreach (GroupedItem<IAthleteInfoEntry> group in groups)
         {
            IAthleteInfoEntry entry = FindEntryByDate(date, group.Items.Values);
            if (entry == null && group.SubGroups.Count > 0)
               entry = FindEntryByDate(date, group.SubGroups);
            if (entry != null)
               return entry;
         }
         return null;
      }

      #endregion

      private void OnPropertyChanged(string propertyName)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
         }
      }

      /// <summary>
      /// Starts as the default comparer so a comparer exists even before the constructor body runs.
      /// </summary>
      private System.Collections.Generic.IComparer<IAthleteInfoEntry> comparer = AthleteInfoEntryComparer.Default();

      private ITheme theme;
      private ILogbook logbook;
      private ISystemPreferences preferences;

      private GroupBy groupBy;
      private GroupedAthleteInfoEntriesLabelProvider treeHistoryLabelProvider;

      #endregion

      /// <summary>
      /// Specialized LabelProvider to draw TreeView rows
      /// </summary>
      class GroupedAthleteInfoEntriesLabelProvider : TreeList.DefaultLabelProvider
      {
         public IAthlete Athlete { set { this.athlete = value; } }

         /// <summary>
         /// An entry row shows its own values. A group row uses the athlete's latest entry as of
         /// the group's end date for point values such as weight or BMI. Its calories, mood, sleep,
         /// injury, sickness, missed workout and diary columns are computed over the group's date
         /// range instead. Any other element gets blank text.
         /// </summary>
         public override string GetText(object element, TreeList.Column column)
         {
            IAthleteInfoEntry infoEntry = null;
            GroupedAthleteInfoEntries groupedInfoEntries = null;
            if (element is IAthleteInfoEntry)
            {
               infoEntry = (IAthleteInfoEntry)element;
            }
            else if (element is GroupedAthleteInfoEntries)
            {
               groupedInfoEntries = (GroupedAthleteInfoEntries)element;

               // Use the latest entry as of the end of the group
               infoEntry = AthletePlugin.Instance.Application.Logbook.Athlete.InfoEntries.LastEntryAsOfDate(groupedInfoEntries.EndDate);
            }
            else
            {
               return "";
            }

            if (element is GroupedAthleteInfoEntries)
            {
               // The first column of a group row shows the group name, whatever that column's id
               // is, and shows the none label when the name is blank.
               int i = column.Parent.Columns.IndexOf(column);
               if (i == 0)
               {
                  string name = ((GroupedAthleteInfoEntries)element).GroupName;
                  if (name.Trim().Length == 0)
                  {
                     name = CommonResources.Text.LabelNoneParens;
                  }
                  return name;
               }
            }

            // Only entry rows show a date; group rows leave this column blank.
            if (column.Id == MainView.ColumnIds.Date)
            {
                if (element is IAthleteInfoEntry)
                {
                    return ((IAthleteInfoEntry)element).Date.ToShortDateString();
                }
                else
                {
                    return "";
                }
            }
            else if (column.Id == MainView.ColumnIds.Weight)
            {
               // We actually want the selected units, not the units of the info entry
               Weight.Units units = AthletePlugin.Instance.Application.SystemPreferences.WeightUnits;
               // Weight is stored in kilograms and shown in the preferred units with one decimal.
               // Example: 70 kg with pounds selected converts to about 154.3. A NaN weight is
               // shown blank.
               if (float.IsNaN(infoEntry.WeightKilograms))
               {
                  return "";
               }
               else
               {
                  return Weight.ToString(Weight.Convert(infoEntry.WeightKilograms, Weight.Units.Kilogram, units), units, "N1");
               }
            }
            else if (column.Id == MainView.ColumnIds.BodyFatPct)
            {
               return FloatToString(infoEntry.BodyFatPercentage, "N1");
            }
            else if (column.Id == MainView.ColumnIds.BMI)
            {
               return FloatToString(infoEntry.BMI, "N1");
            }
            else if (column.Id == MainView.ColumnIds.Skinfold)
            {
               return FloatToString(infoEntry.Skinfold, "");
            }
            else if (column.Id == MainView.ColumnIds.RestingHeartRate)
            {
               return FloatToString(infoEntry.RestingHeartRatePerMinute, "");
            }
            else if (column.Id == MainView.ColumnIds.MaximumHeartRate)
            {
               return FloatToString(infoEntry.MaximumHeartRatePerMinute, "");
            }
            else if (column.Id == MainView.ColumnIds.BloodPressure)
            {
               // Shows both values as "systolic / diastolic". When one of them is NaN, only the
               // other is shown, without the slash. Example: a NaN systolic with a diastolic of 80
               // gives "80".
               string systolic = FloatToString(infoEntry.SystolicBloodPressure, "");
               string diastolic = FloatToString(infoEntry.DiastolicBloodPressure, "");
               if (systolic.Length > 0 && diastolic.Length > 0)
                  systolic = systolic + " / ";
               systolic = systolic + diastolic;
               return systolic;
            }
            else if (column.Id == MainView.ColumnIds.CaloriesConsumed)
            {
               // A group's value is its total over its date range, and an entry's is its own
               // value. Non-NaN values are converted from calories to the preferred energy unit
               // and shown with no decimals. A group stays blank when no athlete is set.
               float value = float.NaN;
               if (groupedInfoEntries != null)
               {
                  if (this.athlete != null)
                  {
                     value = DravoVanSoftware.SportTracks.Data.Athlete.TotalCalories(this.athlete, groupedInfoEntries.StartDate, groupedInfoEntries.EndDate);
                  }
               }
               else
               {
                  value = infoEntry.CaloriesConsumed;
               }
               if (!float.IsNaN(value))
               {
                  value = (float)Energy.Convert(value, Energy.Units.Calorie, AthletePlugin.Instance.Application.SystemPreferences.EnergyUnits);
               }
               return FloatToString(value, "N0");
            }
            else if (column.Id == MainView.ColumnIds.Mood)
            {
               // The value stays 0 for a group when no athlete is set, and that 0 is still passed
               // to MoodText.
               int value = 0;
               if (groupedInfoEntries != null)
               {
                  if (this.athlete != null)
                  {
                     value = DravoVanSoftware.SportTracks.Data.Athlete.AverageMood(this.athlete, groupedInfoEntries.StartDate, groupedInfoEntries.EndDate);
                  }
               }
               else
               {
                  value = infoEntry.Mood;
               }
               return DravoVanSoftware.SportTracks.Data.Athlete.MoodText(value);
            }
            else if (column.Id == MainView.ColumnIds.SleepHours)
            {
               float value = float.NaN;
               if (groupedInfoEntries != null)
               {
                  if (this.athlete != null)
                  {
                     value = DravoVanSoftware.SportTracks.Data.Athlete.AverageSleepHours(this.athlete, groupedInfoEntries.StartDate, groupedInfoEntries.EndDate);
                  }
               }
               else
               {
                  value = infoEntry.SleepHours;
               }
               return FloatToString(value, "");
            }
            else if (column.Id == MainView.ColumnIds.SleepQuality)
            {
               // Sleep quality is turned into text through the same MoodText mapping as mood.
               int value = 0;
               if (groupedInfoEntries != null)
               {
                  if (this.athlete != null)
                  {
                     value = DravoVanSoftware.SportTracks.Data.Athlete.AverageSleepQuality(this.athlete, groupedInfoEntries.StartDate, groupedInfoEntries.EndDate);
                  }
               }
               else
               {
                  value = infoEntry.SleepQuality;
               }
               return DravoVanSoftware.SportTracks.Data.Athlete.MoodText(value);
            }
            else if (column.Id == MainView.ColumnIds.Injured)
            {
               // A group shows a count of days in the range, and an entry shows its text or Yes.
               // The same pattern is used for sickness and missed workouts.
               if (groupedInfoEntries != null)
               {
                  if (this.athlete != null)
                  {
                     return DaysText(DravoVanSoftware.SportTracks.Data.Athlete.TotalInjuredDays(this.athlete, groupedInfoEntries.StartDate, groupedInfoEntries.EndDate));
                  }
                  else
                  {
                     return "";
                  }
               }
               else
               {
                  return TextOrYes(infoEntry.InjuredText, infoEntry.Injured);
               }
            }
            else if (column.Id == MainView.ColumnIds.Sick)
            {
               if (groupedInfoEntries != null)
               {
                  if (this.athlete != null)
                  {
                     return DaysText(DravoVanSoftware.SportTracks.Data.Athlete.TotalSickDays(this.athlete, groupedInfoEntries.StartDate, groupedInfoEntries.EndDate));
                  }
                  else
                  {
                     return "";
                  }
               }
               else
               {
                  return TextOrYes(infoEntry.SickText, infoEntry.Sick);
               }
            }
            else if (column.Id == MainView.ColumnIds.MissedWorkout)
            {
               if (groupedInfoEntries != null)
               {
                  if (this.athlete != null)
                  {
                     return DaysText(DravoVanSoftware.SportTracks.Data.Athlete.TotalMissedDays(this.athlete, groupedInfoEntries.StartDate, groupedInfoEntries.EndDate));
                  }
                  else
                  {
                     return "";
                  }
               }
               else
               {
                  return TextOrYes(infoEntry.MissedWorkoutText, infoEntry.MissedWorkout);
               }
            }
            else if (column.Id == MainView.ColumnIds.Diary)
            {
               // A group shows how many diary entries fall in its range, and an entry shows its
               // own diary text.
               if (groupedInfoEntries != null)
               {
                  if (this.athlete != null)
                  {
                     return EntriesText(DravoVanSoftware.SportTracks.Data.Athlete.TotalDiaryEntries(this.athlete, groupedInfoEntries.StartDate, groupedInfoEntries.EndDate));
                  }
                  else
                  {
                     return "";
                  }
               }
               else
               {
                  return infoEntry.DiaryText;
               }
            }
            else if (column.Id == MainView.ColumnIds.Photo)
            {
               // With a photo the text is null, not empty. The camera icon for this column comes
               // from GetImage.
               if (infoEntry.Photo == null)
               {
                  return "";
               }
               return null;
            }

            // Columns not handled above fall back to the default provider.
            return base.GetText(element, column);
         }

         /// <summary>
         /// A group row shows the camera icon if any entry it contains has a photo. The scan stops
         /// at the first entry that has one.
         /// </summary>
         public override Image GetImage(object element, TreeList.Column column)
         {
            if (column.Id == MainView.ColumnIds.Photo)
            {
               bool hasPhoto = false;
               if (element is IAthleteInfoEntry)
               {
                  IAthleteInfoEntry infoEntry = (IAthleteInfoEntry)element;
                  hasPhoto = (infoEntry.Photo != null);
               }
               else if (element is GroupedAthleteInfoEntries)
               {
                  GroupedAthleteInfoEntries groupedInfoEntries = (GroupedAthleteInfoEntries)element;
                  foreach (IAthleteInfoEntry infoEntry in groupedInfoEntries.AllContainedItems)
                  {
                     if (infoEntry.Photo != null)
                     {
                        hasPhoto = true;
                        break;
                     }
                  }
               }

               if (hasPhoto)
               {
                  return DravoVanSoftware.Common.Visuals.CommonResources.Images.Camera16;
               }
            }

            return base.GetImage(element, column);
         }

         public GroupedAthleteInfoEntries.GroupBy GroupBy
         {
            set
            {
               this.groupBy = value;
            }
         }

         /// <summary>
         /// NaN becomes blank text, and an empty format uses the default float formatting.
         /// </summary>
         private string FloatToString(float value, string format)
         {
            if (float.IsNaN(value))
            {
               return "";
            }
            return value.ToString(format);
         }

         /// <summary>
         /// More than one day uses the formatted plural text, exactly one uses the singular text,
         /// and zero or a negative count is blank. Example: 3 gives the N-days text with 3 filled
         /// in.
         /// </summary>
         private string DaysText(int total)
         {
            if (total > 1)
            {
               return string.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Athlete_MainWindow_treeHistory_NDaysColumn_Text, total);
            }
            else if (total > 0)
            {
               return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Athlete_MainWindow_treeHistory_1DayColumn_Text;
            }
            else
            {
               return "";
            }
         }

         /// <summary>
         /// Follows the same rule as DaysText: more than one entry is plural, one is singular, and
         /// zero or less is blank.
         /// </summary>
         private string EntriesText(int total)
         {
            if (total > 1)
            {
               return string.Format(DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Athlete_MainWindow_treeHistory_NEntriesColumn_Text, total);
            }
            else if (total > 0)
            {
               return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Athlete_MainWindow_treeHistory_1EntryColumn_Text;
            }
            else
            {
               return "";
            }
         }

         /// <summary>
         /// An empty or null text becomes Yes when the flag is set. Any other text
         /// is shown as is.
         /// </summary>
         private string TextOrYes(string text, bool value)
         {
            // When the flag is false and the text is null, the result is an empty string rather
            // than null.
            if ((text == null || text.Length == 0) && value == true)
            {
               return DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelYes;
            }

            return text ?? "";
         }

         /// <summary>
         /// Set through the Athlete setter during each row rebuild. While it is null, group
         /// aggregate columns stay blank or at their default value.
         /// </summary>
         IAthlete athlete;
         GroupedAthleteInfoEntries.GroupBy groupBy;
      }

      /// <summary>
      /// Gives group rows that cannot be expanded their own look, while every other row is drawn as
      /// usual.
      /// </summary>
      class AthleteHistoryRowDataRenderer : TreeList.DefaultRowDataRenderer
      {
         public AthleteHistoryRowDataRenderer(TreeList tree) : base(tree)
         {
         }

         /// <summary>
         /// A group row that cannot be expanded gets the second group background, and every other
         /// row gets no decoration.
         /// </summary>
         protected override RowDecoration GetRowDecoration(object element)
         {
            if (element is GroupedAthleteInfoEntries && !((GroupedAthleteInfoEntries)element).IsExpandable)
            {
               return RowDecoration.GroupBackgroundType2;
            }
            else
            {
               return RowDecoration.None;
            }
         }

         /// <summary>
         /// Every cell of a group row that cannot be expanded is drawn bold, and all other cells
         /// keep the default style.
         /// </summary>
         protected override FontStyle GetCellFontStyle(object element, TreeList.Column column)
         {
            if (element is GroupedAthleteInfoEntries && !((GroupedAthleteInfoEntries)element).IsExpandable)
            {
               return FontStyle.Bold;
            }
            else
            {
               return base.GetCellFontStyle(element, column);
            }
         }
      }
   }
}
