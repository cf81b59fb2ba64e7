#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Properties;
using PrefData = DravoVanSoftware.SportTracks.Data.Preferences;

#endregion

namespace DravoVanSoftware.SportTracks.UI.Controls
{
   /// <summary>
   /// Provides a configurable TreeList.
   /// 
   ///   * Various column configuration and actions (selectable columns, column sorting and resizing).
   ///   * Various row display options for the data in the list (configurable group-by layouts).
   ///   * Various row interactions (quick open object, context menu).
   ///   
   /// For all of this to work, the table that inherits from this class must call RefreshRowData
   /// when it displays new data.
   /// </summary>
   internal class ConfiguredTreeList : TreeList
   {
      #region Private Fields
      private EventHandler VisibleColumnsChangedHandler;
      private EventHandler SortInfoChangedHandler;
      private EventHandler GroupByChangedHandler;

      private ITheme theme;

      private int numLockedColumns;
      private IDictionary<string, IListColumnDefinition> availableColumns = new Dictionary<string, IListColumnDefinition>();
      private IList<ListColumnPreferences> visibleColumns = new List<ListColumnPreferences>();

      private string sortColumnId = "";
      private bool sortAscend = true;

      private IList<GroupByInfo> availableGroupBy = new List<GroupByInfo> ();
      private string groupBy = "";

      /// <summary>
      /// Determines whether we need to recalculate the row data.
      /// </summary>
      private bool needRowRefresh = true;
      #endregion

      #region Public Methods
      /// <summary>
      /// Create a ConfigureTreeList.
      /// </summary>
      public ConfiguredTreeList()
      {
         ColumnClicked += new ColumnEventHandler(OnColumnClicked);
         ColumnResized += new ColumnEventHandler(OnColumnResized);
      }

      public override void ThemeChanged(ITheme visualTheme)
      {
         base.ThemeChanged(visualTheme);
         // The theme is stored before RefreshContextMenu because the new menu is built with it.
         theme = visualTheme;
         RefreshContextMenu();
      }

      public ITheme VisualTheme
      {
         get
         {
            return theme;
         }
      }

      public virtual void UICultureChanged(CultureInfo culture)
      {
         // Column headers take their text from the definitions, so the columns are rebuilt to pick
         // up the new culture.
         RefreshColumns();
         RefreshContextMenu();
      }

      /// <summary>
      /// Get or set the set of available columns for this list.
      /// Invalidates and updates the list.
      /// </summary>
      [
         Browsable (false),
         DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)
      ]
      public ICollection<IListColumnDefinition> AvailableColumns
      {
         get
         {
            return this.availableColumns.Values;
         }
         set
         {
            // Dictionary.Add throws on a duplicate Id. The dictionary has already been cleared by
            // then, so it keeps only the definitions added before the duplicate, and
            // RefreshColumns is not reached.
            this.availableColumns.Clear();
            foreach (IListColumnDefinition columnDefinition in value)
               this.availableColumns.Add(columnDefinition.Id, columnDefinition);
            RefreshColumns();
         }
      }

      /// <summary>
      /// Get or set the visible columns, as a list of column preferences.
      /// Invalidates and updates the list.
      /// </summary>
      [
         Browsable (false),
         DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)
      ]
      public IList<ListColumnPreferences> VisibleColumns
      {
         get
         {
            // Returns fresh copies holding only Id and Width. Editing the returned list or its
            // items does not affect the control; changes must go back through the setter or
            // SetColumnInfo.
            return this.CopyList(this.visibleColumns);
         }
         set
         {
            this.SetColumnInfo (value, this.numLockedColumns);
         }
      }

      public virtual void SetColumnInfo (IList<ListColumnPreferences> visibleColumns, int numLockedColumns)
      {
         // The control keeps its own copies because OnColumnResized writes widths into them.
         // Without the copy, resizing would change the caller's preference objects.
         this.visibleColumns = this.CopyList(visibleColumns);
         this.numLockedColumns = numLockedColumns;
         RefreshColumns();
      }

      /// <summary>
      /// Get or set the sort column.
      /// Invalidates and updates the list.
      /// 
      /// Set to null to turn off sorting.
      /// </summary> 
      public string SortColumn
      {
         get
         {
            return this.sortColumnId;
         }
         set
         {
            if (this.sortColumnId != value)
               SetSortInfo(value, this.sortAscend);
         }
      }

      /// <summary>
      /// Get or set the sort direction.
      /// Invalidates and updates the list.
      /// </summary> 
      public bool SortAscend
      {
         get
         {
            return this.sortAscend;
         }
         set
         {
            if (this.sortAscend != value)
               SetSortInfo(this.sortColumnId, value);
         }
      }

      /// <summary>
      /// Get or set the sort column and direction.
      /// Invalidates and updates the list.
      /// 
      /// Set columnId to null to clear the sorting.
      /// </summary> 
      public virtual void SetSortInfo(string columnId, bool sortAscend)
      {
         this.sortColumnId = columnId;
         this.sortAscend = sortAscend;
         SetSortIndicator(columnId, sortAscend);
         // Always schedules a row refresh, even if the values did not change. The SortColumn and
         // SortAscend setters avoid this by comparing first.
         RefreshRowData();
      }

      [
         Browsable (false),
         DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)
      ]
      public IList<GroupByInfo> AvailableGroupBy
      {
         get
         {
            return availableGroupBy;
         }
         set
         {
            // The caller's list is stored as is, not copied. Changing its contents later does not
            // rebuild the menu until the property is set again.
            availableGroupBy = value;
            RefreshContextMenu();
         }
      }

      /// <summary>
      /// Get or set the group by descriptor.
      /// Updates the list.
      /// </summary>
      public string GroupBy
      {
         get
         {
            return groupBy;
         }
         set
         {
            if (groupBy != value)
               SetGroupBy(value);
         }
      }

      /// <summary>
      /// Schedule a row data refresh.
      /// </summary>
      public void RefreshRowData()
      {
         this.needRowRefresh = true;
         Invalidate ();
      }

      /// <summary>
      /// Schedule a row data refresh, whose scheduling and
      /// execution depends upon the flag passed in.
      /// </summary>
      public void RefreshRowData(bool refreshImmediately)
      {
         if (refreshImmediately)
            this.DoRefreshRowData();
         else
            RefreshRowData();
      }

      /// <summary>
      /// Select the first row in the list, if any.
      /// The row data must not have been cleared yet for this to work.
      /// </summary>
      public void SelectFirstRow()
      {
         // Only the first root element is selected. If the list is empty or its first element is
         // null, the current selection is left unchanged.
         IList elements = this.ContentProvider.GetElements (this.RowData);
         if (elements != null)
         {
            IEnumerator elementsEnumerator = elements.GetEnumerator();
            if (elementsEnumerator.MoveNext ())
            {
               object element = elementsEnumerator.Current;
               if (element != null)
               {
                  this.Selected = new object[] {element};
               }
            }
         }
      }

      /// <summary>
      /// Expand the root level rows.
      /// The row data must not have been cleared yet for this to work.
      /// </summary>
      public void ExpandRootLevelRows()
      {
         IList elements = this.ContentProvider.GetElements (this.RowData);
         if ((elements != null) && (elements.Count > 0))
         {
            // Starts from the rows that are already expanded and adds each root element only once,
            // so nested rows stay open. An empty or null element list leaves Expanded unchanged.
            ArrayList newExpanded = new ArrayList ();
            newExpanded.AddRange (Expanded);
            foreach (object element in elements)
            {
               if (!newExpanded.Contains (element))
                  newExpanded.Add (element);
            }
            Expanded = newExpanded;
         }
      }

      /// <summary>
      /// Pops up a settings dialog box to configure columns and such.
      /// </summary>
      public virtual void OpenSettingsDialog ()
      {
         DravoVanSoftware.Common.Visuals.Forms.ListSettingsDialog settings = new DravoVanSoftware.Common.Visuals.Forms.ListSettingsDialog ();
         settings.ThemeChanged(theme);
         settings.AllowFixedColumnSelect = true;
         // Only let user select group by if there are multiple options
         if (AvailableGroupBy.Count > 1)
         {
             IList<IListGroupByDefinition> groupByList = new List<IListGroupByDefinition>();
             foreach (GroupByInfo info in AvailableGroupBy)
                 groupByList.Add(info);
             settings.AvailableGroupBy = groupByList;
             settings.SelectedGroupBy = GroupBy;
         }
         settings.AvailableColumns = AvailableColumns;
         settings.SelectedColumns = GetColumnIds(this.visibleColumns);
         settings.AllowFixedColumnSelect = CanSelectFixedColumns;
         settings.NumFixedColumns = this.numLockedColumns;

         if (settings.ShowDialog () == DialogResult.OK)
         {
            // Passes the current columns so that columns the user keeps retain their widths.
            IList<ListColumnPreferences> newVisibleColumns = SelectNewColumns (this.visibleColumns, settings.SelectedColumns, AvailableColumns);
            int newNumFixed = settings.NumFixedColumns;

            SetColumnInfo (newVisibleColumns, newNumFixed);

            if (VisibleColumnsChangedHandler != null)
               VisibleColumnsChangedHandler (this, new EventArgs());

            //if there was a group by list available, then update it's value too
            if (AvailableGroupBy.Count > 1)
            {
                // The GroupBy setter calls SetGroupBy only when the value differs. GroupByChanged
                // is still raised on every OK, as VisibleColumnsChanged is above, even if nothing
                // changed.
                GroupBy = settings.SelectedGroupBy;

                if (GroupByChangedHandler != null)
                    GroupByChangedHandler(this, new EventArgs());
            }
         }
      }

      #region Events

      // visible columns changed

      public event EventHandler VisibleColumnsChanged
      {
         add
         {
            EventHandler oldEventHandler;
            EventHandler curEventHandler = VisibleColumnsChangedHandler;
            // Lock-free subscribe: the delegate is combined from a snapshot, and CompareExchange
            // stores it only if the field still holds that snapshot. If another thread changed the
            // field in between, the loop retries with the new value, so no concurrent add or
            // remove is lost.
            do
            {
               oldEventHandler = curEventHandler;
               EventHandler newEventHandler = (EventHandler) System.Delegate.Combine(oldEventHandler, value);
               curEventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref VisibleColumnsChangedHandler, newEventHandler, oldEventHandler);
            }
            while (curEventHandler != oldEventHandler);
         }
         remove
         {
            EventHandler oldEventHandler;
            EventHandler curEventHandler = VisibleColumnsChangedHandler;
            do
            {
               // Same retry loop as add. Removing a handler that was never added leaves the
               // delegate unchanged, and the exchange still succeeds.
               oldEventHandler = curEventHandler;
               EventHandler newEventHandler = (EventHandler) System.Delegate.Remove(oldEventHandler, value);
               curEventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref VisibleColumnsChangedHandler, newEventHandler, oldEventHandler);
            }
            while (curEventHandler != oldEventHandler);
         }
      }

      public event EventHandler SortInfoChanged
      {
         add
         {
            EventHandler oldEventHandler;
            EventHandler curEventHandler = this.SortInfoChangedHandler;
            do
            {
               oldEventHandler = curEventHandler;
               EventHandler newEventHandler = (EventHandler) System.Delegate.Combine(oldEventHandler, value);
               curEventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.SortInfoChangedHandler, newEventHandler, oldEventHandler);
            }
            while (curEventHandler != oldEventHandler);
         }
         remove
         {
            EventHandler oldEventHandler;
            EventHandler curEventHandler = this.SortInfoChangedHandler;
            do
            {
               oldEventHandler = curEventHandler;
               EventHandler newEventHandler = (EventHandler) System.Delegate.Remove(oldEventHandler, value);
               curEventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.SortInfoChangedHandler, newEventHandler, oldEventHandler);
            }
            while (curEventHandler != oldEventHandler);
         }
      }

      public event EventHandler GroupByChanged
      {
         add
         {
            EventHandler oldEventHandler;
            EventHandler curEventHandler = GroupByChangedHandler;
            do
            {
               oldEventHandler = curEventHandler;
               EventHandler newEventHandler = (EventHandler)System.Delegate.Combine(oldEventHandler, value);
               curEventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref GroupByChangedHandler, newEventHandler, oldEventHandler);
            }
            while (curEventHandler != oldEventHandler);
         }
         remove
         {
            EventHandler oldEventHandler;
            EventHandler curEventHandler = GroupByChangedHandler;
            do
            {
               oldEventHandler = curEventHandler;
               EventHandler newEventHandler = (EventHandler)System.Delegate.Remove(oldEventHandler, value);
               curEventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref GroupByChangedHandler, newEventHandler, oldEventHandler);
            }
            while (curEventHandler != oldEventHandler);
         }
      }
      #endregion
      #endregion

      #region Protected Methods
      /// <summary>
      /// The ConfiguredTreeList overrides OnPaint in order
      /// to re-calculate the rows when necessary (scheduled through
      /// a RefreshRowData and done under protection of DoRefreshRowData).
      /// </summary>
      protected override void OnPaint(PaintEventArgs e)
      {
         if (this.needRowRefresh)
         {
            // The flag is cleared before the refresh runs, so a RefreshRowData call made during
            // DoRefreshRowData sets it again and is picked up on the next paint. Any number of
            // RefreshRowData calls before a paint lead to a single DoRefreshRowData.
            this.needRowRefresh = false;
            DoRefreshRowData();
         }

         base.OnPaint(e);
      }

      /// <summary>
      /// A property indicating whether or not fixed columns
      /// can be selected in the settings dialog.
      /// Default: true.
      /// </summary>
      protected virtual bool CanSelectFixedColumns
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// Called to test whether a column can be selected (to show/hide). 
      /// </summary> 
      protected virtual bool CanSortColumn(string columnId)
      {
         // With the default of false, columns are not selectable and header clicks are ignored.
         // Derived lists must override this to allow sorting.
         return false;
      }

      /// <summary>
      /// Set a new GroupBy. 
      /// </summary>
      protected virtual void SetGroupBy(string groupBy)
      {
         this.groupBy = groupBy;
         // The context menu is rebuilt so the check mark moves to the new grouping.
         RefreshContextMenu();
         RefreshRowData();
      }

      /// <summary>
      /// Clear the columns list and re-create it.
      /// Keep sorting, group by and rows as-is.
      /// </summary>
      protected virtual void RefreshColumns()
      {
         try
         {
            // EndUpdate runs in the finally block, so an exception while rebuilding does not leave
            // the list stuck in update mode.
            BeginUpdate();

            Columns.Clear();
            DoCreateTreeColumns();

            // Applied after the columns exist, because Columns.Clear and the rebuild replace the
            // column set.
            NumLockedColumns = this.numLockedColumns;
         }
         finally
         {
            EndUpdate();
         }
      }

      /// <summary>
      /// Get the column ids from the visible colum info
      /// </summary>
      /// <param name="visibleColumns"></param>
      /// <returns></returns>
      protected virtual IList<string> GetColumnIds (IList<ListColumnPreferences> visibleColumns)
      {
         return ListColumnPreferences.ColumnIds (visibleColumns);
      }

      /// <summary>
      /// We want to remember column width info, so that as the user clicks back and forth in the nav window, the columns stay the same width.
      /// So don't use the generated static method, use the method below.  
      /// </summary>
      /// <returns>The new columns</returns>
      protected virtual IList<ListColumnPreferences> SelectNewColumns (IList<ListColumnPreferences> current, IList<string> newIds, ICollection<IListColumnDefinition> allItems)
      {
         return ListColumnInfo.NewColumns (current, newIds, allItems);
      }

      /// <summary>
      /// Recreate the columns for the TreeList from the visibleColumns array
      /// (which contain all info regarding column widths).
      /// </summary>
      protected virtual void DoCreateTreeColumns()
      {
         bool firstColumn = true;
         foreach (ListColumnPreferences columnInfo in this.visibleColumns)
         {
            // Visible ids with no matching definition are skipped. firstColumn is cleared only
            // when a column is actually added.
            if (this.availableColumns.ContainsKey(columnInfo.Id))
            {
               // The first column created is always left-aligned, whatever its definition says.
               // For visible ids [A, unknown, B], A is Near, the unknown id is skipped, and B uses
               // its own Align.
               StringAlignment align = firstColumn ? StringAlignment.Near : this.availableColumns[columnInfo.Id].Align;
               Column newCol = new Column(this.availableColumns[columnInfo.Id].Id, this.availableColumns[columnInfo.Id].Text(columnInfo.Id), columnInfo.Width, align);
               newCol.CanSelect = this.CanSortColumn (columnInfo.Id);
               this.Columns.Add(newCol);
               firstColumn = false;
            }
         }
      }

      /// <summary>
      /// Recreates the row data from scratch. Can update ContentProviders as well.
      /// </summary>
      protected virtual void DoRefreshRowData()
      {
      }

      /// <summary>
      /// Empty the row data, in order to disable this list from being painted (when on an not selected SidebarPage).
      /// </summary>
      protected virtual void ClearRowData()
      {
         // With RowData null, the list has no rows to paint. Callers of SelectFirstRow and
         // ExpandRootLevelRows must run before this.
         RowData = null;
         Selected = null;
      }

      /// <summary>
      /// Creates the context menu.
      /// </summary>
      protected virtual void RefreshContextMenu()
      {
        // Reset the context menu each time
        this.ContextMenuStrip = new STContextMenu(theme);
        this.ContextMenuStrip.Items.Add(CreateCopyTextToClipboardMenuItem());
        this.ContextMenuStrip.Items.Add(new ToolStripSeparator());

        // Only show the group by menu if more than one value was added
        ToolStripMenuItem groupByItem = CreateGroupByMenuItem();
        if (groupByItem != null)
            this.ContextMenuStrip.Items.Add(groupByItem);
        
        this.ContextMenuStrip.Items.Add(CreateListSettingsMenuItem());
      }

      /// <summary>
      /// Creates a menu item that will copy the visible text in the view columns.
      /// </summary>
      protected ToolStripMenuItem CreateCopyTextToClipboardMenuItem()
      {
         return TreeListActions.CopyTextToClipboard.MenuItem(this);
      }

      /// <summary>
      /// Creates a menu that lets you select the current grouping algorithm.
      /// </summary>
      protected ToolStripMenuItem CreateGroupByMenuItem()
      {
         // With zero or one grouping there is nothing to choose, so no Group By menu is built and
         // RefreshContextMenu leaves it out.
         if (AvailableGroupBy.Count > 1)
         {
             IList<GroupByInfo> list = AvailableGroupBy;

             ToolStripMenuItem[] items = new ToolStripMenuItem[list.Count];
             for (int i = 0; i < list.Count; i++)
             {
                 GroupByInfo info = list[i];
                 // canSelect and info are declared inside the loop, so each menu delegate captures
                 // its own values. The entry for the current grouping is shown checked, and
                 // clicking it does nothing.
                 bool canSelect = (groupBy.ToString() != info.Id);

                 items[i] = new ToolStripMenuItem(info.Text, null, delegate(object sender, EventArgs e)
                 {
                     if (canSelect)
                     {
                         GroupBy = info.Id;
                         if (GroupByChangedHandler != null)
                             GroupByChangedHandler(this, new EventArgs());
                     }
                 });
                 items[i].Checked = !canSelect;
             }

             return new ToolStripMenuItem(CommonResources.Text.LabelGroupBy, CommonResources.Images.Hierarchy16, items);
         }
         else
             return null;
      }

      /// <summary>
      /// Creates a menu that lets you bring up the dialog to show/hide
      /// columns and reorder them.
      /// </summary>
      protected ToolStripMenuItem CreateListSettingsMenuItem()
      {
         return new ToolStripMenuItem(Resources.Common_Action_ListSettings, CommonResources.Images.Table16, delegate(object sender, EventArgs e)
         {
            OpenSettingsDialog();
         });
      }

      /// <summary>
      /// This method is called when a column is clicked.
      /// Invalidates and updates the list.
      /// </summary>
      protected virtual void OnColumnClicked(object sender, ColumnEventArgs e)
      {
         if (e.Column == null || !CanSortColumn(e.Column.Id))
            return;

         // Clicking the current sort column flips its direction, and clicking a different column
         // starts ascending. For example, Time, then Time again, then Distance gives Time
         // ascending, Time descending, then Distance ascending.
         if (string.Equals(this.sortColumnId, e.Column.Id))
            this.sortAscend = !this.sortAscend;
         else
         {
            this.sortColumnId = e.Column.Id;
            this.sortAscend = true;
         }
         SetSortInfo(this.sortColumnId, this.sortAscend);

         // Only user clicks raise SortInfoChanged. Setting SortColumn, SortAscend or calling
         // SetSortInfo from code does not.
         if (this.SortInfoChangedHandler != null)
            this.SortInfoChangedHandler(this, new EventArgs());
      }

      /// <summary>
      /// This methodc is called when the columns are resized.
      /// </summary>
      protected virtual void OnColumnResized(object sender, ColumnEventArgs e)
      {
         if (e.Column == null)
            return;
         // Only the first column with a matching Id is updated. VisibleColumnsChanged is raised
         // only when the width actually changed.
         foreach (ListColumnPreferences columnInfo in this.visibleColumns)
            if (columnInfo.Id == e.Column.Id)
            {
               if (columnInfo.Width == e.Column.Width)
                  break;
               columnInfo.Width = e.Column.Width;
               if (this.VisibleColumnsChangedHandler != null)
                  this.VisibleColumnsChangedHandler (this, new EventArgs());
               break;
            }
      }
      #endregion


      #region Private Methods

      /// <summary>
      /// Builds new preference objects carrying only Id and Width, so the copy shares no objects
      /// with its source.
      /// </summary>
      private IList<ListColumnPreferences> CopyList (IList<ListColumnPreferences> columns)
      {
         IList<ListColumnPreferences> copy = new List<ListColumnPreferences>();
         foreach (ListColumnPreferences columnInfo in columns) 
            copy.Add (new ListColumnPreferences (columnInfo.Id, columnInfo.Width));
         return copy;
      }

      #endregion
   }
}
