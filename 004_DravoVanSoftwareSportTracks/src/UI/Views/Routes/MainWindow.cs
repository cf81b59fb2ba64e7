/*
 * Lists the logbook's routes in a sortable, optionally grouped tree, shows and edits the selected
 * route's name, location, category, description and photo, and draws that route or a group's
 * routes on a map panel. The constructor builds the child controls and reads the sort, columns,
 * grouping and splitter sizes from the plugin's saved list options. It then subscribes to
 * application, preference, tree, text box, photo and map events and loads the logbook last.
 * Logbook data reaches the tree through RefreshRoutesListRowData. A selection change then drives
 * RefreshSelectedRouteDetails, which fills the fields, the distance and the map. Field edits are
 * written straight back to the selected route, and the logbook's DataChanged event rebuilds the
 * list. The shared bIgnoreImageChange flag keeps photo updates made by code from being written
 * back as if the user had chosen them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.IO;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using static DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSMarkers;

using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Plugin.Routes;
using DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Actions;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Views.Routes
{
  /// <summary>
  /// Exposes the tree's selection through ISelectionProvider, so code given this control (such as
  /// the remove action started by the Delete key) reads the selected rows and hears about selection
  /// changes.
  /// </summary>
  internal class MainWindow : UserControl, ISelectionProvider
  {
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.SplitContainer splitContainerMain;
    private DravoVanSoftware.Common.Visuals.TreeList treeRoutesList;
    private System.Windows.Forms.SplitContainer splitContainerRouteDetail;
    private DravoVanSoftware.Common.Visuals.ActionBanner bannerRouteDetailSummary;
    private System.Windows.Forms.Panel panelDetailInfoContainer;
    private System.Windows.Forms.Label labelName;
    private DravoVanSoftware.Common.Visuals.TextBox txtName;
    private DravoVanSoftware.Common.Visuals.TextBox txtCategory;
    private System.Windows.Forms.Label labelCategory;
    private DravoVanSoftware.Common.Visuals.TextBox txtDescription;
    private System.Windows.Forms.Label labelDescription;
    private DravoVanSoftware.Common.Visuals.TextBox txtLocation;
    private System.Windows.Forms.Label labelLocation;
    private DravoVanSoftware.Common.Visuals.TextBox txtDistance;
    private System.Windows.Forms.Label labelDistance;
    private System.Windows.Forms.Label labelPhoto;
    private DravoVanSoftware.Common.Visuals.ImageSelector selectorPhoto;
    private DravoVanSoftware.SportTracks.UI.Controls.RoutePanelWithBanner panelRoute;

    /// <summary>
    /// Backing delegate for SelectedChanged and for the explicit
    /// ISelectionProvider.SelectedItemsChanged. treeRoutesList_SelectedChanged raises it after the
    /// detail fields have been refreshed.
    /// </summary>
    private EventHandler selectedChanged;
    /// <summary>
    /// Last theme given to ThemeChanged; context menus, location and category popups and the list
    /// settings dialog are created later with it, and it is null until ThemeChanged first runs.
    /// </summary>
    private ITheme theme;
    /// <summary>
    /// Assigned only through SetLogbook and may be null; with no logbook the list is emptied and
    /// the location and category popups return without opening.
    /// </summary>
    private ILogbook logbook;
    /// <summary>
    /// Assigned only when the application exists at construction; RefreshDistance reads the
    /// distance units from it.
    /// </summary>
    private ISystemPreferences preferences;
    /// <summary>
    /// Current grouping of the tree; SetGroupBy compares against it, so asking for the same
    /// grouping again does no work.
    /// </summary>
    private GroupedRoutes.GroupBy groupBy;

    /// <summary>
    /// Orders routes in the flat list and inside each group; a column click replaces it only when
    /// RouteComparer.Create returns a comparer for that column.
    /// </summary>
    private IComparer<IRoute> comparer = RouteComparer.Default();
    /// <summary>
    /// Shared with the tree as its label provider; SetGroupBy keeps its GroupBy in step with the
    /// groupBy field.
    /// </summary>
    private GroupedRoutesLabelProvider treeRoutesLabelProvider = new GroupedRoutesLabelProvider();

    /// <summary>
    /// True while code itself changes selectorPhoto, so selectorPhoto_ImageChanged does not treat
    /// that change as a user choice and replace the route's photo.
    /// </summary>
    private bool bIgnoreImageChange;
    /// <summary>
    /// Set at the end of construction and cleared by the first OnResize, which redraws the map once
    /// the control has its real size.
    /// </summary>
    private bool bRecenterMap;

    public MainWindow()
    {
      InitializeComponent();

      // Builds the sorter from the saved sort column and direction; Create can return null, and
      // then the default order is used instead.
      comparer = RouteComparer.Create(logbook,
        RoutesPlugin.Instance.ListOptions.SortColumn,
        RoutesPlugin.Instance.ListOptions.SortAscend);
      if (comparer == null)
      {
        comparer = RouteComparer.Default();
      }

      // Event handlers
      if (RoutesPlugin.Instance.Application != null) {
        // Lets the view rebind when the application switches to another logbook.
        RoutesPlugin.Instance.Application.PropertyChanged +=
          new PropertyChangedEventHandler(Application_PropertyChanged);

        // The preferences are kept for RefreshDistance, and their change event refreshes
        // unit-dependent text.
        preferences = RoutesPlugin.Instance.Application.SystemPreferences;
        preferences.PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
      }

      // The grouped content provider handles both the flat list of routes and the group rows
      // produced by GroupedRoutes.GroupItems.
      treeRoutesList.ContentProvider = new GroupedItemContentProvider<IRoute>();
      treeRoutesList.LabelProvider = treeRoutesLabelProvider;

      // Initialize tree list columns and sorting
      ConfigureTreeColumns(RoutesPlugin.Instance.ListOptions.Columns, RoutesPlugin.Instance.ListOptions.NumLockedColumns);
      // Starts with the detail fields beside the map; panelRoute_MaximizeViewButtonClick toggles
      // between this state and Panel3LowerRight.
      panelRoute.ViewState = ViewPanel.PanelState.Panel2LowerHalf;

      treeRoutesList.ColumnClicked += new TreeList.ColumnEventHandler(treeRoutesList_ColumnClicked);
      treeRoutesList.ColumnResized += new TreeList.ColumnEventHandler(treeRoutesList_ColumnResized);
      treeRoutesList.SelectedChanged += new EventHandler(treeRoutesList_SelectedChanged);
      treeRoutesList.KeyDown += new KeyEventHandler(treeRoutesList_KeyDown);
      splitContainerMain.SplitterMoved += new SplitterEventHandler(splitContainerMain_SplitterMoved);
      splitContainerRouteDetail.SplitterMoved += new SplitterEventHandler(splitContainerRouteDetail_SplitterMoved);
      txtName.TextChanged += new EventHandler(txtName_TextChanged);
      txtLocation.TextChanged += new EventHandler(txtLocation_TextChanged);
      txtLocation.ButtonClick += new EventHandler(txtLocation_ButtonClick);
      txtCategory.TextChanged += new EventHandler(txtCategory_TextChanged);
      txtCategory.ButtonClick += new EventHandler(txtCategory_ButtonClick);
      txtDescription.TextChanged += new EventHandler(txtDescription_TextChanged);
      selectorPhoto.ImageChanged += new EventHandler(selectorPhoto_ImageChanged);
      selectorPhoto.ImageClicked += new EventHandler(selectorPhoto_ImageClicked);
      panelRoute.MaximizeViewButtonClick += new EventHandler(panelRoute_MaximizeViewButtonClick);
      panelRoute.RouteMouseDoubleClick += new MouseEventHandler(panelRoute_RouteMouseDoubleClick);
      panelRoute.RouteModified += new System.EventHandler(panelRoute_RouteModified);

      // Initial Sizing
      Size = new Size(1600, 1280);
      // Restores the saved list height; splitContainerMain_SplitterMoved writes it back whenever
      // the user drags the splitter.
      splitContainerMain.SplitterDistance = RoutesPlugin.Instance.ListOptions.Height;
      // The saved grouping is stored as an enum member name, and Enum.Parse turns it back; for
      // example "CategoryList" becomes GroupBy.CategoryList. SetGroupBy rebuilds only if this
      // differs from the field's initial value.
      SetGroupBy((GroupedRoutes.GroupBy)Enum.Parse(typeof(GroupedRoutes.GroupBy), RoutesPlugin.Instance.ListOptions.GroupBy));
      // Restores the saved width of the detail fields panel, which
      // splitContainerRouteDetail_SplitterMoved keeps up to date.
      splitContainerRouteDetail.SplitterDistance = RoutesPlugin.Instance.DetailWidth;
      
      // Update from Application data
      PerformLayout();
      // The logbook is loaded after columns, grouping and sizes are set, so the first fill of the
      // tree uses them.
      if (RoutesPlugin.Instance.Application != null) {
        SetLogbook(RoutesPlugin.Instance.Application.Logbook);
      }

      // Set after the first fill so the next resize, once the host has sized the control, centers
      // the map on the selected route.
      bRecenterMap = true;
    }

    #region ISelectionProvider Members

    /// <summary>
    /// Passes straight through to the tree; setting it raises the tree's SelectedChanged, which
    /// refreshes the details and notifies listeners.
    /// </summary>
    public System.Collections.IList SelectedItems
    {
      get
      {
        return treeRoutesList.Selected;
      }
      set
      {
        treeRoutesList.Selected = value;
      }
    }

    public object SelectedItem
    {
      get
      {
        // MultiSelect is off, so the first selected row is the whole selection; it can be an
        // IRoute or a group row.
        System.Collections.IList items = treeRoutesList.Selected;
        return items != null && items.Count > 0 ? items[0] : null;
      }
    }

    /// <summary>
    /// Adding and removing handlers under a lock on this instance keeps concurrent subscriptions
    /// from losing one another's changes to the shared delegate.
    /// </summary>
    public event EventHandler SelectedChanged
    {
      add
      {
        lock (this)
        {
          this.selectedChanged += value;
        }
      }
      remove
      {
        lock (this)
        {
          this.selectedChanged -= value;
        }
      }
    }

    /// <summary>
    /// Forwards to SelectedChanged so both event names share one delegate.
    /// </summary>
    event EventHandler ISelectionProvider.SelectedItemsChanged
    {
      add { SelectedChanged += value; }
      remove { SelectedChanged -= value; }
    }

    #endregion

    public void ThemeChanged(ITheme visualTheme)
    {
      // Stored for the popups, menus and dialog built later, which receive the theme only when
      // they are created.
      theme = visualTheme;

      treeRoutesList.ThemeChanged(visualTheme);
      bannerRouteDetailSummary.ThemeChanged(visualTheme);
      labelName.ForeColor = visualTheme.ControlText;
      txtName.ThemeChanged(visualTheme);
      labelLocation.ForeColor = visualTheme.ControlText;
      txtLocation.ThemeChanged(visualTheme);
      labelCategory.ForeColor = visualTheme.ControlText;
      txtCategory.ThemeChanged(visualTheme);
      labelDistance.ForeColor = visualTheme.ControlText;
      txtDistance.ThemeChanged(visualTheme);
      labelDescription.ForeColor = visualTheme.ControlText;
      txtDescription.ThemeChanged(visualTheme);
      selectorPhoto.ThemeChanged(visualTheme);
      panelRoute.ThemeChanged(visualTheme);

      // The context menu is recreated because STContextMenu receives the theme in its constructor.
      RefreshTreeContextMenu();
    }

    public void UICultureChanged(CultureInfo culture)
    {
      // Column headers and context menu texts come from resources, so they are rebuilt for the new
      // culture along with the labels below.
      RefreshTreeColumnNames();
      RefreshTreeContextMenu();

      bannerRouteDetailSummary.Text = SportTracks.Properties.Resources.UI_Views_Routes_bannerRouteDetailSummary_Text;
      labelName.Text = CommonResources.Text.LabelName + ":";
      labelLocation.Text = CommonResources.Text.LabelLocation + ":";
      labelCategory.Text = CommonResources.Text.LabelCategory + ":";
      labelDistance.Text = CommonResources.Text.LabelDistance + ":";
      labelDescription.Text = CommonResources.Text.LabelDescription + ":";
      labelPhoto.Text = CommonResources.Text.LabelPhoto + ":";
      selectorPhoto.UICultureChanged(culture);
      panelRoute.UICultureChanged(culture);
    }

    public void ShowPage(string bookmark)
    {
      // No bookmarked pages
    }

    #region Private methods and event handlers
    
    // Calling this causes the map to redraw centered on the route
    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);

      if (bRecenterMap)
      {
        // Cleared before RefreshMap so only the first resize after construction recenters; later
        // resizes leave the map view as the user left it.
        bRecenterMap = false;
        RefreshMap();
      }
    }

    private void splitContainerMain_SplitterMoved(object sender, SplitterEventArgs e)
    {
      // The main splitter is horizontal, so SplitY is the height of the route list panel.
      RoutesPlugin.Instance.ListOptions.Height = e.SplitY;
    }

    private void splitContainerRouteDetail_SplitterMoved(object sender, SplitterEventArgs e)
    {
      // The detail splitter is vertical, so SplitX is the width of the fields panel beside the
      // map.
      RoutesPlugin.Instance.DetailWidth = e.SplitX;
    }

    private void Application_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Other application properties are ignored; only a logbook swap rebinds the view and reloads
      // the list.
      if (e.PropertyName == Application.PropertyName.Logbook)
      {
        SetLogbook(RoutesPlugin.Instance.Application.Logbook);
      }
    }

    private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only a change of distance units matters here: it refreshes the detail distance and the
      // column headers, and the repaint makes GetText format distances in the new units.
      if (e.PropertyName == SystemPreferences.PropertyName.DistanceUnits)
      {
        RefreshDistance();
        RefreshTreeColumnNames();
        treeRoutesList.Invalidate();
      }
    }

    private void logbook_DataChanged(object sender, NotifyDataChangedEventArgs e)
    {
      // The list needs rebuilding when the logbook's Routes property itself was set.
      bool dataChanged = e.PropertiesSet.Contains(Logbook.PropertyName.Routes);

      // New activities could have been imported which will also add
      // data series to existing routes
      if (e.Action == NotifyDataChangedAction.Reset)
      {
        // For example, a Reset whose new items hold only activities and whose PropertiesSet lacks
        // Routes leaves dataChanged false and returns without touching the list.
        foreach (Object item in e.NewItems)
        {
          if (item is IRoute)
          {
            dataChanged = true;
            break;
          }
        }
      }

      if (!dataChanged)
      {
        return;
      }

      object selectedItem;
      object nextItem;
      // On Remove the selection is moved before the rows are rebuilt, so the tree is not left with
      // a selected object that has vanished from its row data.
      if (e.Action == NotifyDataChangedAction.Remove)
      {
        // Track if the selected item is being removed
        selectedItem = SelectedItem;
        if (e.OldItems != null && e.OldItems.Contains(selectedItem))
        {
          // Find another presumably appropriate selected item to 
          // switch to in case the current selected item itself is being removed
          nextItem = treeRoutesList.FindNextSelectedAfterDelete(selectedItem);
          if (nextItem != null)
          {
            // Need to select a different row before the old row completely vanishes
            treeRoutesList.Selected = new object[] { nextItem };
          }
          else
          {
            // No other rows remain so clear selection
            treeRoutesList.Selected = null;
          }
        }
      }

      // Rebuilds the rows with the current comparer and grouping; an empty logbook clears the rows
      // and the details instead.
      RefreshRoutesListRowData();

      // Need to perform select and focus after data is set because otherwise
      // the Focus is stuck on old data, not the new data
      if (Visible && e.Action == NotifyDataChangedAction.Add &&
        e.NewItems != null && e.NewItems.Count > 0)
      {
        // Select any new items inserted, which is appropriate for imports and click on new route
        treeRoutesList.Selected = new object[] { e.NewItems[0] };
        if (splitContainerMain.Panel1Collapsed)
        {
          // Make the list visible if it is a totally new route instead of import update
          splitContainerMain.Panel1Collapsed = false;
        }
        if (splitContainerRouteDetail.Panel1Collapsed)
        {
          // Make the name and other fields visible too
          splitContainerRouteDetail.Panel1Collapsed = false;
        }
        // Undoes a maximized map so the newly selected route shows both its fields and its map.
        panelRoute.ViewState = ViewPanel.PanelState.Panel2LowerHalf;

        // Almost all new route data is empty, default to setting the name because
        // it is the most likely route data to want to modify
        txtName.SelectAll();
        // SelectAll before Focus means the user's first keystroke replaces the whole name.
        txtName.Focus();
      }

      // Router callback doesn't tell us which route was updated
      // Naively always reload map data, which should only apply
      // for new GPS routes in a file import, always add action
      if (Visible && e.Action == NotifyDataChangedAction.Reset &&
        e.PropertiesSet.Contains(Data.Route.PropertyName.GPSRoute))
      {
        // Any Reset that set a GPS route redraws the map for whatever is selected, since the event
        // does not say which route changed.
        RefreshMap();
      }
    }

    private void treeRoutesList_ContextMenu_ListSettings(object sender, EventArgs e)
    {
      // Launch modal dialog with list settings
      Common.Visuals.Forms.ListSettingsDialog dialog = new Common.Visuals.Forms.ListSettingsDialog();
      // The dialog gets the same theme as the view, which is null if ThemeChanged has not run yet.
      dialog.ThemeChanged(theme);
      dialog.AllowFixedColumnSelect = true;
      // GroupByItems supplies enum member names as ids, so whichever entry the dialog returns can
      // be parsed back into GroupedRoutes.GroupBy.
      dialog.AvailableGroupBy = new List<IListGroupByDefinition>(GroupByItems);
      dialog.SelectedGroupBy = RoutesPlugin.Instance.ListOptions.GroupBy.ToString();
      dialog.AvailableColumns = RoutesPlugin.Instance.ListOptions.AllColumns.Values;
      // The dialog works with column ids; NewItems below maps the chosen ids back into option
      // objects, drawing on the existing column options and the full column set.
      dialog.SelectedColumns = ListItemOptions.ItemIds(RoutesPlugin.Instance.ListOptions.Columns);
      dialog.NumFixedColumns = RoutesPlugin.Instance.ListOptions.NumLockedColumns;

      // Cancelling leaves columns, locked count and grouping untouched.
      if (dialog.ShowDialog() == DialogResult.OK)
      {
        // Update from dialog
        RoutesPlugin.Instance.ListOptions.Columns =
          ListItemOptions.NewItems(RoutesPlugin.Instance.ListOptions.Columns, dialog.SelectedColumns,
            RoutesPlugin.Instance.ListOptions.AllColumns.Values);
        RoutesPlugin.Instance.ListOptions.NumLockedColumns = dialog.NumFixedColumns;
        // Columns are rebuilt at once from the saved options, so sizes and locked columns match
        // what the dialog returned.
        ConfigureTreeColumns(RoutesPlugin.Instance.ListOptions.Columns, RoutesPlugin.Instance.ListOptions.NumLockedColumns);
        // Any exception from storing or parsing the chosen grouping is caught and ignored, and the
        // groupBy field then keeps its current value.
        try
        {
          RoutesPlugin.Instance.ListOptions.GroupBy = dialog.SelectedGroupBy;
          SetGroupBy((GroupedRoutes.GroupBy)Enum.Parse(typeof(GroupedRoutes.GroupBy), RoutesPlugin.Instance.ListOptions.GroupBy));
        }
        catch { }
      }
    }

    private void treeRoutesList_ContextMenu_GroupBy(object sender, EventArgs e)
    {
      // The sender is a menu item built in RefreshTreeContextMenu, whose Tag holds the enum member
      // name of its grouping.
      ToolStripMenuItem item = (ToolStripMenuItem)sender;
      RoutesPlugin.Instance.ListOptions.GroupBy = (String)item.Tag;
      SetGroupBy((GroupedRoutes.GroupBy)Enum.Parse(typeof(GroupedRoutes.GroupBy), RoutesPlugin.Instance.ListOptions.GroupBy));
    }

    /// <summary>
    /// Clicking the current sort column reverses the direction, and clicking another column sorts
    /// it ascending. For example, a list sorted ascending by column A becomes descending when A is
    /// clicked, then ascending by column B when B is clicked.
    /// </summary>
    private void treeRoutesList_ColumnClicked(object sender, TreeList.ColumnEventArgs e)
    {
      if (e.Column != null)
      {
        // Determine new sort order
        RouteComparer newComparer = null;
        if (RoutesPlugin.Instance.ListOptions.SortColumn.Equals(e.Column.Id))
        {
          RoutesPlugin.Instance.ListOptions.SortAscend = !RoutesPlugin.Instance.ListOptions.SortAscend;
        }
        else
        {
          RoutesPlugin.Instance.ListOptions.SortAscend = true;
        }
        newComparer = RouteComparer.Create(logbook, e.Column.Id, RoutesPlugin.Instance.ListOptions.SortAscend);
        // Create returns null for a column it cannot sort; in that case the saved sort column and
        // the current comparer are kept.
        if (newComparer != null)
        {
          // Save sort order and resort
          RoutesPlugin.Instance.ListOptions.SortColumn = e.Column.Id;
          comparer = newComparer;
          RefreshRoutesListRowData();
        }
      }
    }

    private void treeRoutesList_ColumnResized(object sender, TreeList.ColumnEventArgs e)
    {
      if (e.Column != null)
      {
        // Just store new sizes back in the settings
        foreach (ListItemOptions options in RoutesPlugin.Instance.ListOptions.Columns)
        {
          if (options.Id == e.Column.Id)
          {
            options.Width = e.Column.Width;
            break;
          }
        }
      }
    }

    private void treeRoutesList_SelectedChanged(object sender, EventArgs e)
    {
      // The details are refreshed before outside listeners are told, so they see fields that
      // already match the new selection.
      RefreshSelectedRouteDetails();
      if (selectedChanged != null)
        selectedChanged(this, e);
    }

    private void treeRoutesList_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Delete)
      {
        // The action gets this control as its selection provider and so removes whatever route
        // SelectedItem reports.
        RemoveRouteAction action = new RemoveRouteAction(RoutesPlugin.Instance.Application, this);
        action.Run(Rectangle.Empty);
      }
    }

    private void txtName_TextChanged(object sender, EventArgs e)
    {
      // Group rows and an empty selection give null here, so nothing is written back.
      IRoute route = SelectedRoute();
      if (route == null)
      {
        return;
      }

      string value = txtName.Text;
      // The comparison skips a write when RefreshSelectedRouteDetails loads the route's own name
      // into the box, since that also raises TextChanged.
      if (value != route.Name)
      {
        route.Name = value;
      }
    }

    private void txtLocation_TextChanged(object sender, EventArgs e)
    {
      // Same write-back rule as the name box, applied to the route's Location.
      IRoute route = SelectedRoute();
      if (route == null)
      {
        return;
      }

      string value = txtLocation.Text;
      if (value != route.Location)
      {
        route.Location = value;
      }
    }

    private void txtLocation_ButtonClick(object sender, EventArgs e)
    {
      // Without a logbook there are no routes to offer, so the popup is not shown.
      if (logbook == null)
      {
        return;
      }

      IRoute route = SelectedRoute();
      if (route == null)
      {
        return;
      }

      // Construct popup on demand
      Rectangle r = txtLocation.Parent.RectangleToScreen(txtLocation.Bounds);
      IList<String> list = new List<String>();
      // Gathers the location of every route in the logbook as the popup's choices, with ':' passed
      // to BuildHierarchyNodes as the level separator.
      foreach (IRoute storedRoute in logbook.Routes)
      {
        list.Add(storedRoute.Location);
      }
      string selectedItem = route.Location;

      IList<TreeList.TreeListNode> nodes = TreeListUtils.BuildHierarchyNodes(list, ':');
      {
        TreeListPopup popup = new TreeListPopup();
        popup.Height = 200;
        popup.ThemeChanged(theme);
        popup.Tree.Columns.Add(new TreeList.Column());
        popup.Tree.RowData = nodes;
        popup.Tree.ShowPlusMinus = true;
        popup.FitContent = false;
        {
          // Highlight currently selected item in the popup
          TreeList.TreeListNode node = TreeListUtils.FindHierarchyNode(nodes, selectedItem, ':');
          if (node != null) {
            popup.Tree.Selected = new object[] { node };
          }

          // Each click creates a new popup with its own handler, and a chosen item is handled by
          // popupLocation_ItemSelected.
          popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupLocation_ItemSelected);
          popup.Popup(r);
        }
      }
    }

    private void popupLocation_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
    {
      // The selection is read again when the item is picked, so the value goes to whichever route
      // is selected at that moment.
      IRoute route = SelectedRoute();
      if (route == null)
      {
        return;
      }

      // Only custom tree hirearchy nodes are allowed in popup
      if (e.Item is TreeList.TreeListNode)
      {
        // The chosen node is turned back into text with ": " between levels; setting the text box
        // afterwards raises TextChanged, which finds the values equal and writes nothing more.
        route.Location = TreeListUtils.HierarchyString((TreeList.TreeListNode)e.Item, ": ");
        txtLocation.Text = route.Location;
      }
    }

    private void txtCategory_TextChanged(object sender, EventArgs e)
    {
      // Same write-back rule as the name box, applied to the route's Category.
      IRoute route = SelectedRoute();
      if (route == null)
      {
        return;
      }
      
      string value = txtCategory.Text;
      if (value != route.Category)
      {
        route.Category = value;
      }
    }

    private void txtCategory_ButtonClick(object sender, EventArgs e)
    {
      // Builds the category popup the same way as the location popup, from every route's Category.
      if (logbook == null)
      {
        return;
      }

      IRoute route = SelectedRoute();
      if (route == null)
      {
        return;
      }

      // Construct popup on demand
      Rectangle r = txtCategory.Parent.RectangleToScreen(txtCategory.Bounds);
      IList<String> list = new List<String>();
      foreach (IRoute storedRoute in logbook.Routes)
      {
        list.Add(storedRoute.Category);
      }
      string selectedItem = route.Category;

      IList<TreeList.TreeListNode> nodes = TreeListUtils.BuildHierarchyNodes(list, ':');
      {
        TreeListPopup popup = new TreeListPopup();
        popup.Height = 200;
        popup.ThemeChanged(theme);
        popup.Tree.Columns.Add(new TreeList.Column());
        popup.Tree.RowData = nodes;
        popup.Tree.ShowPlusMinus = true;
        popup.FitContent = false;
        {
          // Highlight currently selected item in the popup
          TreeList.TreeListNode node = TreeListUtils.FindHierarchyNode(nodes, selectedItem, ':');
          if (node != null) {
            popup.Tree.Selected = new object[] { node };
          }

          // The chosen category is handled by popupCategory_ItemSelected.
          popup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupCategory_ItemSelected);
          popup.Popup(r);
        }
      }
    }

    private void popupCategory_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
    {
      IRoute route = SelectedRoute();
      if (route == null)
      {
        return;
      }

      // Only custom tree hirearchy nodes are allowed in popup
      if (e.Item is TreeList.TreeListNode)
      {
        // The node's levels are joined with ": " and stored as the route's category, and the text
        // box is then updated to match.
        route.Category = TreeListUtils.HierarchyString((TreeList.TreeListNode)e.Item, ": ");
        txtCategory.Text = route.Category;
      }
    }

    private void txtDescription_TextChanged(object sender, EventArgs e)
    {
      // Same write-back rule as the name box, applied to the route's Description.
      IRoute route = SelectedRoute();
      if (route == null)
      {
        return;
      }
      
      string value = txtDescription.Text;
      if (value != route.Description)
      {
        route.Description = value;
      }
    }

    private void selectorPhoto_ImageChanged(object sender, EventArgs e)
    {
      // Ignores changes made by RefreshSelectedRouteDetails or DoRefreshLoadedImage while they
      // load a photo into the selector.
      if (bIgnoreImageChange)
      {
        return;
      }

      IRoute route = SelectedRoute();
      if (route == null)
      {
        return;
      }

      string url = selectorPhoto.ImageLocation;
      // An empty or null location means the user removed the photo, so the route's photo is
      // cleared and the selector is refreshed from the cache with no image.
      if (url == null || url.Length == 0)
      {
        // User removed photo
        route.Photo = null;
        ImageCache.RefreshSelectorImageFromCache(route.Photo, selectorPhoto);
        return;
      }

      // Copy the photo into a cached image and trigger a download
      IWebImage photo = new CachedImage(url, Guid.NewGuid().ToString());
      // Each request gets a new Guid string. DoRefreshLoadedImage shows a finished download only
      // if its ReferenceId still matches the route's current photo, so late downloads for another
      // route or an older photo are dropped.
      ImageCache.DownloadImageAndSaveToCache(new RefreshLoadedImageCallback(DoRefreshLoadedImage), photo, selectorPhoto);
      // The photo is set on the route right after the download starts, so the callback compares
      // against this new object.
      route.Photo = photo;
    }

    private void selectorPhoto_ImageClicked(object sender, EventArgs e)
    {
      IRoute route = SelectedRoute();
      if (route == null)
      {
        return;
      }

      // Open link with vanilla browser
      if (route.Photo != null)
      {
        // Clicking the photo opens the application's browser view at the photo's stored Url; with
        // no photo the click does nothing.
        RoutesPlugin.Instance.Application.ShowView(StandardViewIds.Browser, route.Photo.Url);
      }
    }

    private void panelRoute_MaximizeViewButtonClick(object sender, EventArgs e)
    {
      // Toggles between fields-plus-map and a map that fills the detail area; any other panel
      // state is left unchanged.
      switch (panelRoute.ViewState)
      {
        case ViewPanel.PanelState.Panel3LowerRight:
          splitContainerRouteDetail.Panel1Collapsed = false;
          panelRoute.ViewState = ViewPanel.PanelState.Panel2LowerHalf;
          break;
        case ViewPanel.PanelState.Panel2LowerHalf:
          splitContainerRouteDetail.Panel1Collapsed = true;
          panelRoute.ViewState = ViewPanel.PanelState.Panel3LowerRight;
          break;
        default:
          // Not valid to have other states
          break;
      }
    }

    private void panelRoute_RouteMouseDoubleClick(object sender, MouseEventArgs e)
    {
      // A double click selects a route only when it lands on a route marker, which exists only
      // while a group's markers are shown.
      IMapControlObject highlight = panelRoute.Highlight;
      if (highlight is MapMarker)
      {
        // Find which route this marker is for
        IMapMarker marker = ((MapMarker)highlight).Marker;
        if (marker is RouteMapMarker)
        {
          IRoute route = ((RouteMapMarker)marker).Route;
          if (route != null)
          {
            // Select the route
            treeRoutesList.Selected = new object[] { route };
          }
        }
      }
    }

    private void panelRoute_RouteModified(object sender, EventArgs e)
    {
      IRoute route = SelectedRoute();
      if (route != null)
      {
        // Copies the edited GPS track back to the route, then refreshes only that row and the
        // distance box, since the total distance can change.
        route.GPSRoute = panelRoute.GPSRoute;
        treeRoutesList.RefreshElements(new object[] { route });
        RefreshDistance();
      }
    }

    private void SetLogbook(ILogbook logbook)
    {
      this.logbook = logbook;
      // The logbook is watched only when it supports change notification; otherwise the list is
      // filled once here.
      if (logbook is INotifyDataChanged) {
        ((INotifyDataChanged)logbook).DataChanged += new NotifyDataChangedEventHandler(logbook_DataChanged);
      }
      RefreshRoutesListRowData();
    }

    private void SetGroupBy(GroupedRoutes.GroupBy groupBy)
    {
      // Repeating the current grouping skips the rebuild and menu refresh.
      if (this.groupBy != groupBy)
      {
        this.groupBy = groupBy;
        treeRoutesLabelProvider.GroupBy = groupBy;
        // Expand buttons are shown only when rows are grouped, since the flat list has no
        // children.
        treeRoutesList.ShowPlusMinus = groupBy != GroupedRoutes.GroupBy.None;
        RefreshRoutesListRowData();
        // The menu is rebuilt so its check mark moves to the new grouping.
        RefreshTreeContextMenu();
      }
    }

    private IRoute SelectedRoute()
    {
      object item = SelectedItem;
      // Group rows are not IRoute, so the edit handlers get null for them and do nothing.
      return item is IRoute ? ((IRoute)item) : null;
    }

    private IList<GroupByInfo> GroupByItems
    {
      get
      {
        // A new list of five entries is built on each call; each id is an enum member name, which
        // the handlers pass through Enum.Parse.
        IList<GroupByInfo> groupByItems = new List<GroupByInfo>();
        groupByItems.Add(new GroupByInfo(GroupedRoutes.GroupBy.None.ToString(), CommonResources.Text.LabelNone, false));
        groupByItems.Add(new GroupByInfo(GroupedRoutes.GroupBy.LocationList.ToString(), CommonResources.Text.LabelLocation + " (" + CommonResources.Text.LabelList + ")", false));
        groupByItems.Add(new GroupByInfo(GroupedRoutes.GroupBy.LocationHierarchy.ToString(), CommonResources.Text.LabelLocation, false));
        groupByItems.Add(new GroupByInfo(GroupedRoutes.GroupBy.CategoryList.ToString(), CommonResources.Text.LabelCategory + " (" + CommonResources.Text.LabelList + ")", false));
        groupByItems.Add(new GroupByInfo(GroupedRoutes.GroupBy.CategoryHierarchy.ToString(), CommonResources.Text.LabelCategory, false));
        return groupByItems;
      }
    }

    private void RefreshTreeContextMenu()
    {
      // The whole menu is replaced on each call, so the group-by checks and the theme are always
      // taken from current state.
      treeRoutesList.ContextMenuStrip = new STContextMenu(theme);
      treeRoutesList.ContextMenuStrip.Items.Add(TreeListActions.CopyTextToClipboard.MenuItem(treeRoutesList));
      treeRoutesList.ContextMenuStrip.Items.Add(new ToolStripSeparator());
      IList<GroupByInfo> groupByItems = GroupByItems;
      ToolStripMenuItem[] groupByMenuItems = new ToolStripMenuItem[groupByItems.Count];
      for (int i = 0; i < groupByItems.Count; ++i)
      {
        groupByMenuItems[i] = new ToolStripMenuItem(groupByItems[i].Text, null, treeRoutesList_ContextMenu_GroupBy);
        groupByMenuItems[i].Tag = groupByItems[i].Id;
        // Only the entry whose id equals the current grouping's name is checked.
        groupByMenuItems[i].Checked = groupBy.ToString() == groupByItems[i].Id;
      }
      treeRoutesList.ContextMenuStrip.Items.Add(
        new ToolStripMenuItem(CommonResources.Text.LabelGroupBy, CommonResources.Images.Hierarchy16, groupByMenuItems));
      treeRoutesList.ContextMenuStrip.Items.Add(
        new ToolStripMenuItem(SportTracks.Properties.Resources.Common_Action_ListSettings, CommonResources.Images.Table16, 
          treeRoutesList_ContextMenu_ListSettings));
    }

    private void ConfigureTreeColumns(IList<ListItemOptions> columns, int numLocked)
    {
      try
      {
        // BeginUpdate before clearing and EndUpdate in the finally block keep the tree from
        // redrawing part-way through, even if a column throws.
        treeRoutesList.BeginUpdate();
        treeRoutesList.Columns.Clear();

        IDictionary<string, IListColumnDefinition> columnMap = RoutesPlugin.Instance.ListOptions.AllColumns;
        bool isFirstColumn = true;
        foreach (ListItemOptions col in columns)
        {
          // Saved columns whose id is not among the known columns are skipped rather than added.
          if (columnMap.ContainsKey(col.Id))
          {
            // Left align the first column always, because that is where the tree indent will go
            StringAlignment align = isFirstColumn ? StringAlignment.Near : columnMap[col.Id].Align;
            TreeList.Column newColumn = new TreeList.Column(columnMap[col.Id].Id, columnMap[col.Id].Text(col.Id), col.Width, align);
            // CanSelect follows whether RouteComparer accepts the column id.
            newColumn.CanSelect = RouteComparer.IsValidColumn(logbook, col.Id);
            treeRoutesList.Columns.Add(newColumn);
            isFirstColumn = false;
          }
        }
        treeRoutesList.NumLockedColumns = numLocked;
      }
      finally
      {
        treeRoutesList.EndUpdate();
      }
    }

    private void RefreshTreeColumnNames()
    {
      foreach (TreeList.Column col in treeRoutesList.Columns)
      {
        // Only the header texts are replaced, so widths, order and the sort indicator stay as they
        // are.
        if (RoutesPlugin.Instance.ListOptions.AllColumns.ContainsKey(col.Id))
        {
          col.Text = RoutesPlugin.Instance.ListOptions.AllColumns[col.Id].Text(col.Id);
        }
      }
    }

    private void RefreshRoutesListRowData()
    {
      // An empty or missing logbook clears the rows instead of building an empty list.
      if (logbook == null || logbook.Routes.Count == 0)
      {
        treeRoutesList.RowData = null;
        // Must clear the row selected if the row disappears, else crash soon
        if (SelectedItem != null)
        {
          treeRoutesList.Selected = null;
        }
        // Clear the details when no routes remain
        else
        {
          // With no selection to clear, no SelectedChanged will fire, so the details are cleared
          // directly.
          RefreshSelectedRouteDetails();
        }

        return;
      }

      try
      {
        treeRoutesList.BeginUpdate();
        
        // Set data first, helps to compute indents
        treeRoutesList.SetSortIndicator(
          RoutesPlugin.Instance.ListOptions.SortColumn, 
          RoutesPlugin.Instance.ListOptions.SortAscend);
        // True when the tree had no rows before this call, meaning the first fill or the first
        // fill after the list was emptied.
        bool selectAndExpand = treeRoutesList.RowData == null;

        if (groupBy == GroupedRoutes.GroupBy.None)
        {
          // Routes are sorted by the current comparer, and Values yields them in that order.
          SortedList<IRoute, IRoute> data =
            new SortedList<IRoute, IRoute>(comparer);
          foreach (IRoute act in logbook.Routes)
            data.Add(act, act);
          treeRoutesList.RowData = data.Values;
        }
        else
        {
          // GroupItems builds the group rows for the chosen grouping and orders routes inside them
          // with the same comparer.
          treeRoutesList.RowData = GroupedRoutes.GroupItems(logbook.Routes, this.groupBy, comparer);
        }

        // Keeps the previously selected row in view after the rows are replaced.
        treeRoutesList.EnsureVisible(SelectedItem);

        // On first fill select the first row, and expand it if it is the only one
        if (selectAndExpand)
        {
          // Example: grouped by category with a single category, that group is selected and
          // expanded; with two categories the first is selected and neither is expanded.
          System.Collections.IList elements = treeRoutesList.ContentProvider.GetElements(treeRoutesList.RowData);
          if (elements != null)
          {
            System.Collections.IEnumerator e = elements.GetEnumerator();
            if ((e.MoveNext()) && (e.Current != null))
            {
              object element = e.Current;
              treeRoutesList.Selected = new object[] { element };
              if (!e.MoveNext()) { treeRoutesList.Expanded = new object[] { element }; }
            }
          }
        }
      }
      finally
      {
        treeRoutesList.EndUpdate();
      }
    }

    private void RefreshSelectedRouteDetails()
    {
      object item = SelectedItem;
      bool isLeafItem = false;
      // No selection clears every field and the photo.
      if (item == null)
      {
        txtName.Text = "";
        txtLocation.Text = "";
        txtCategory.Text = "";
        txtDescription.Text = "";
        selectorPhoto.ImageLocation = null;
      }
      else if (item is IRoute)
      {
        // Only a route row makes the fields editable and the photo visible.
        isLeafItem = true;
        IRoute route = (IRoute)item;
        txtName.Text = route.Name;
        txtLocation.Text = route.Location;
        txtCategory.Text = route.Category;
        txtDescription.Text = route.Description;
        try
        {
          // Refresh the image from the local disk cache
          bIgnoreImageChange = true;
          // A cache miss clears the selector, then starts a new download under a fresh CachedImage
          // that replaces the route's photo.
          if (!ImageCache.RefreshSelectorImageFromCache(route.Photo, selectorPhoto))
          {
            // Initialize the selector and trigger a refresh to download the image
            // from the Web and save to the local cache
            selectorPhoto.ImageLocation = null;
            IWebImage photo = new CachedImage(route.Photo.Url, Guid.NewGuid().ToString());
            ImageCache.DownloadImageAndSaveToCache(new RefreshLoadedImageCallback(DoRefreshLoadedImage), photo, selectorPhoto);
            route.Photo = photo;
          }
        }
        finally
        {
          bIgnoreImageChange = false;
        }
      }
      else if (item is GroupedItem<IRoute>)
      {
        // A group row shows the group's summary text in the fields, which the code below disables.
        GroupedRoutes group = (GroupedRoutes)item;
        txtName.Text = group.GroupName;
        txtLocation.Text = group.Location;
        txtCategory.Text = group.Category;
        txtDescription.Text = group.Description;
        selectorPhoto.ImageLocation = null;
      }

      txtName.Enabled = isLeafItem;
      txtLocation.Enabled = isLeafItem;
      txtCategory.Enabled = isLeafItem;
      txtDescription.Enabled = isLeafItem;
      // The photo and its label are hidden for groups and for no selection.
      selectorPhoto.Visible = isLeafItem;
      labelPhoto.Visible = isLeafItem;

      // The distance and map follow every selection change, including a change to no selection.
      RefreshDistance();
      RefreshMap();
    }

    private void RefreshDistance()
    {
      // The route's stored meters are converted to the user's units and formatted with that unit's
      // default precision. For a precision of 2 the format is "N2u", whereas the tree shows the
      // same value without the "u".
      Length.Units distanceUnits = preferences.DistanceUnits;
      object item = SelectedItem;
      if (item == null)
      {
        txtDistance.Text = "";
        return;
      }

      if (item is IRoute)
      {
        IRoute route = (IRoute)item;
        txtDistance.Text = Length.ToString(
            Length.Convert(route.TotalDistanceMeters, Length.Units.Meter, distanceUnits),
            distanceUnits, "N" + Length.DefaultDecimalPrecision(distanceUnits).ToString() + "u");
      }
      else if (item is GroupedRoutes)
      {
        GroupedRoutes group = (GroupedRoutes)item;
        txtDistance.Text = Length.ToString(
            Length.Convert(group.TotalDistanceMeters, Length.Units.Meter, distanceUnits),
            distanceUnits, "N" + Length.DefaultDecimalPrecision(distanceUnits).ToString() + "u");
      }
    }

    private void RefreshMap()
    {
      // Layout map
      object item = SelectedItem;
      if (item != null)
      {
        if (item is IRoute)
        {
          // Determine where other routes start
          object group = treeRoutesList.ContentProvider.GetParent(item);
          IList<IRoute> routes = null;
          if (group is GroupedRoutes)
          {
            routes = ((GroupedRoutes)group).AllContainedItems;
          }
          else if (logbook != null)
          {
            routes = logbook.Routes;
          }
          IList<IGPSLocation> gpsStarts = new List<IGPSLocation>();
          // Collects the first GPS point of each of those routes that has any points, and the
          // bounds of these start points are passed to the map panel.
          foreach (IRoute route in routes)
          {
            if (route.GPSRoute != null && route.GPSRoute.Count > 0)
            {
              gpsStarts.Add(route.GPSRoute[0].Value);
            }
          }
          panelRoute.AddRouteBounds = GPSBounds.FromGPSLocations(gpsStarts);

          // Create map
          IRoute route1 = ((IRoute)item);
          // The title falls back from the name to category and location. For example, an empty
          // name with category "Run" and location "Park" gives "Run Park", and all three empty
          // gives the generic route label.
          string name = "";
          if (route1.Name.Length > 0) {
            name = route1.Name;
          }
          else {
            name = route1.Category;
            if (route1.Location.Length > 0) {
              if (name.Length > 0) {
                name += " ";
              }
              name += route1.Location;
            }
          }
          if (name.Length == 0) {
            name = CommonResources.Text.LabelRoute;
          }
          panelRoute.ShowRoute(route1.GPSRoute, name);
        }
        else if (item is GroupedRoutes)
        {
          // A group row shows one marker per contained route that has GPS points; routes without
          // points are left off the map.
          IList<IMapMarker> markers = new List<IMapMarker>();
          GroupedRoutes group = (GroupedRoutes)item;
          foreach (IRoute route in group.AllContainedItems)
          {
            if (route.GPSRoute != null && route.GPSRoute.Count > 0)
            {
              RouteMapMarker marker = new RouteMapMarker(route);
              markers.Add(marker);
            }
          }
          panelRoute.ShowMarkers(markers, group.GroupName);
        }
      }
      else
      {
        // With nothing selected the map is cleared.
        panelRoute.ClearAll();
      }
    }

    // Need to post a delegate to the main thread to refresh the control that
    // displays the image, which has to happen on the main thread
    private delegate void RefreshLoadedImageCallback(IWebImage photo);
    /// <summary>
    /// Runs when a download finishes, and shows the image only if the selected route still holds
    /// the photo that was requested.
    /// </summary>
    private void DoRefreshLoadedImage(IWebImage photo)
    {
      object item = SelectedItem;
      if (item is IRoute)
      {
        IRoute route = (IRoute)item;
        // Still the same route as original request?
        if (route.Photo != null && photo != null && route.Photo.ReferenceId == photo.ReferenceId)
        {
          // Refresh the image from the local disk cache
          try
          {
            // Set so loading the cached file does not raise a write-back through
            // selectorPhoto_ImageChanged.
            bIgnoreImageChange = true;
            // The selector shows the local cache file, while ImageSelectLocation keeps the
            // original Url.
            selectorPhoto.ImageLocation = ImageCache.ImageCacheLocation(route.Photo);
            selectorPhoto.ImageSelectLocation = route.Photo.Url;
          }
          finally
          {
            bIgnoreImageChange = false;
          }
        }
      }
    }

    /// <summary>
    /// Supplies cell text for the tree: group names in the first column and distance and start
    /// location formatted from live preferences, with other cells left to the default provider.
    /// </summary>
    private class GroupedRoutesLabelProvider : TreeList.DefaultLabelProvider
    {
      private GroupedRoutes.GroupBy groupBy;

      /// <summary>
      /// Write-only; SetGroupBy sets it whenever the view's grouping changes.
      /// </summary>
      public GroupedRoutes.GroupBy GroupBy
      {
        set
        {
          groupBy = value;
        }
      }

      public override string GetText(object element, TreeList.Column column)
      {
        if (groupBy != GroupedRoutes.GroupBy.None &&
          element is GroupedRoutes)
        {
          // Only the first column of a group row shows the group's name; the other columns fall
          // through to the checks below.
          int idx = ((TreeList.Column)column).Parent.Columns.IndexOf(column);
          if (idx == 0)
          {
            // Convert blank strings to the text "[None]"
            string text = ((GroupedRoutes)element).GroupName;
            // For example, a group name of "  " trims to empty and shows the "[None]" label
            // instead.
            if (text.Trim().Length == 0)
            {
              text = CommonResources.Text.LabelNoneParens;
            }
            return text;
          }
        }

        if (column.Id == MainView.ColumnIds.TotalDistance)
        {
          // Units are read from the preferences on every call, so the repaint after a unit change
          // shows new values.
          Length.Units distanceUnits = RoutesPlugin.Instance.Application.SystemPreferences.DistanceUnits;
          if (element is IRoute)
          {
            return Length.ToString(
              Length.Convert(((IRoute)element).TotalDistanceMeters, Length.Units.Meter, distanceUnits),
              distanceUnits, "N" + Length.DefaultDecimalPrecision(distanceUnits).ToString());
          }
          else if (element is GroupedRoutes)
          {
            return Length.ToString(
              Length.Convert(((GroupedRoutes)element).TotalDistanceMeters, Length.Units.Meter, distanceUnits),
              distanceUnits, "N" + Length.DefaultDecimalPrecision(distanceUnits).ToString());
          }
        }
        else if (column.Id == MainView.ColumnIds.NumItems)
        {
          // Route rows show a blank item count; group rows fall through to the default provider.
          if (element is IRoute)
          {
            // Always blank for non-group items, else display group number of activities
            return "";
          }
        }
        else if (column.Id == MainView.ColumnIds.StartLocation)
        {
          if (element is IRoute)
          {
            IRoute route = (IRoute)element;
            // The first GPS point is formatted in the user's GPS location units; routes without
            // points show a blank cell.
            if (route.GPSRoute != null && route.GPSRoute.Count > 0)
            {
              return TextUtils.ToString(route.GPSRoute[0].Value, RoutesPlugin.Instance.Application.SystemPreferences.GPSLocationUnits);
            }
          }
          return "";
        }

        // Every other column, and group rows in the distance and count columns, use the default
        // provider's text.
        return base.GetText(element, column);
      }
    }

    #endregion

    #region Component Designer generated code

    /// <summary>
    /// Disposes the components container when disposing and it has been set, then lets the base
    /// class dispose the child controls.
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
    /// Lays the list above the details, with a horizontal split whose list panel keeps a fixed
    /// size. Below, a vertical split holds the fields panel (at least 200 pixels wide) beside the
    /// map, which fills the rest. The constructor later overrides the size and both splitter
    /// positions from saved options.
    /// </summary>
    private void InitializeComponent()
    {
      this.splitContainerMain = new System.Windows.Forms.SplitContainer();
      this.treeRoutesList = new DravoVanSoftware.Common.Visuals.TreeList();
      this.splitContainerRouteDetail = new System.Windows.Forms.SplitContainer();
      this.panelDetailInfoContainer = new System.Windows.Forms.Panel();
      this.selectorPhoto = new DravoVanSoftware.Common.Visuals.ImageSelector();
      this.labelPhoto = new System.Windows.Forms.Label();
      this.txtDistance = new DravoVanSoftware.Common.Visuals.TextBox();
      this.labelDistance = new System.Windows.Forms.Label();
      this.txtDescription = new DravoVanSoftware.Common.Visuals.TextBox();
      this.labelDescription = new System.Windows.Forms.Label();
      this.txtLocation = new DravoVanSoftware.Common.Visuals.TextBox();
      this.labelLocation = new System.Windows.Forms.Label();
      this.txtCategory = new DravoVanSoftware.Common.Visuals.TextBox();
      this.labelCategory = new System.Windows.Forms.Label();
      this.txtName = new DravoVanSoftware.Common.Visuals.TextBox();
      this.labelName = new System.Windows.Forms.Label();
      this.bannerRouteDetailSummary = new DravoVanSoftware.Common.Visuals.ActionBanner();
      this.panelRoute = new DravoVanSoftware.SportTracks.UI.Controls.RoutePanelWithBanner();
      this.splitContainerMain.Panel1.SuspendLayout();
      this.splitContainerMain.Panel2.SuspendLayout();
      this.splitContainerMain.SuspendLayout();
      this.splitContainerRouteDetail.Panel1.SuspendLayout();
      this.splitContainerRouteDetail.Panel2.SuspendLayout();
      this.splitContainerRouteDetail.SuspendLayout();
      this.panelDetailInfoContainer.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainerMain
      // 
      this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
      this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
      this.splitContainerMain.Name = "splitContainerMain";
      this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
      this.splitContainerMain.Panel1.Controls.Add(this.treeRoutesList);
      this.splitContainerMain.Panel2.Controls.Add(this.splitContainerRouteDetail);
      this.splitContainerMain.Size = new System.Drawing.Size(350, 487);
      this.splitContainerMain.SplitterDistance = 150;
      this.splitContainerMain.SplitterWidth = 3;
      this.splitContainerMain.TabIndex = 0;
      // 
      // treeRoutesList
      // 
      this.treeRoutesList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.treeRoutesList.BackColor = System.Drawing.Color.Transparent;
      this.treeRoutesList.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
      this.treeRoutesList.CheckBoxes = false;
      this.treeRoutesList.DefaultIndent = 15;
      this.treeRoutesList.DefaultRowHeight = -1;
      this.treeRoutesList.HeaderRowHeight = 21;
      this.treeRoutesList.Location = new System.Drawing.Point(0, 0);
      this.treeRoutesList.MultiSelect = false;
      this.treeRoutesList.Name = "treeRoutesList";
      this.treeRoutesList.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Auto;
      this.treeRoutesList.NumLockedColumns = 0;
      this.treeRoutesList.RowAlternatingColors = true;
      this.treeRoutesList.RowHotlightColor = System.Drawing.Color.FromArgb(200, 51, 94, 168);
      this.treeRoutesList.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
      this.treeRoutesList.RowHotlightMouse = false;
      this.treeRoutesList.RowSelectedColor = System.Drawing.SystemColors.Highlight;
      this.treeRoutesList.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
      this.treeRoutesList.RowSeparatorLines = true;
      this.treeRoutesList.ShowLines = false;
      this.treeRoutesList.ShowPlusMinus = false;
      this.treeRoutesList.Size = new System.Drawing.Size(350, 150);
      this.treeRoutesList.TabIndex = 1;
      // 
      // splitContainerRouteDetail
      // 
      this.splitContainerRouteDetail.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainerRouteDetail.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
      this.splitContainerRouteDetail.Location = new System.Drawing.Point(0, 0);
      this.splitContainerRouteDetail.Name = "splitContainerRouteDetail";
      this.splitContainerRouteDetail.Panel1.Controls.Add(this.panelDetailInfoContainer);
      this.splitContainerRouteDetail.Panel1.Controls.Add(this.bannerRouteDetailSummary);
      this.splitContainerRouteDetail.Panel1MinSize = 200;
      this.splitContainerRouteDetail.Panel2.Controls.Add(this.panelRoute);
      this.splitContainerRouteDetail.Size = new System.Drawing.Size(350, 334);
      this.splitContainerRouteDetail.SplitterDistance = 200;
      this.splitContainerRouteDetail.SplitterWidth = 3;
      this.splitContainerRouteDetail.TabIndex = 0;
      // 
      // panelDetailInfoContainer
      // 
      this.panelDetailInfoContainer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.panelDetailInfoContainer.AutoScroll = true;
      this.panelDetailInfoContainer.AutoScrollMinSize = new System.Drawing.Size(0, 305);
      this.panelDetailInfoContainer.Controls.Add(this.selectorPhoto);
      this.panelDetailInfoContainer.Controls.Add(this.labelPhoto);
      this.panelDetailInfoContainer.Controls.Add(this.txtDistance);
      this.panelDetailInfoContainer.Controls.Add(this.labelDistance);
      this.panelDetailInfoContainer.Controls.Add(this.txtDescription);
      this.panelDetailInfoContainer.Controls.Add(this.labelDescription);
      this.panelDetailInfoContainer.Controls.Add(this.txtLocation);
      this.panelDetailInfoContainer.Controls.Add(this.labelLocation);
      this.panelDetailInfoContainer.Controls.Add(this.txtCategory);
      this.panelDetailInfoContainer.Controls.Add(this.labelCategory);
      this.panelDetailInfoContainer.Controls.Add(this.txtName);
      this.panelDetailInfoContainer.Controls.Add(this.labelName);
      this.panelDetailInfoContainer.Location = new System.Drawing.Point(0, 27);
      this.panelDetailInfoContainer.Name = "panelDetailInfoContainer";
      this.panelDetailInfoContainer.Size = new System.Drawing.Size(200, 307);
      this.panelDetailInfoContainer.TabIndex = 1;
      // 
      // selectorPhoto
      // 
      this.selectorPhoto.AllowDrop = true;
      this.selectorPhoto.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.selectorPhoto.BackColor = System.Drawing.Color.Transparent;
      this.selectorPhoto.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.LargeRoundShadow;
      this.selectorPhoto.ImageLocation = null;
      this.selectorPhoto.ImageSelectLocation = null;
      this.selectorPhoto.Location = new System.Drawing.Point(103, 115);
      this.selectorPhoto.MaximumImageSize = new System.Drawing.Size(300, 300);
      this.selectorPhoto.MaximumSize = new System.Drawing.Size(800, 200);
      this.selectorPhoto.Name = "selectorPhoto";
      this.selectorPhoto.ReadOnly = false;
      this.selectorPhoto.Size = new System.Drawing.Size(94, 200);
      this.selectorPhoto.TabIndex = 11;
      // 
      // labelPhoto
      // 
      this.labelPhoto.Location = new System.Drawing.Point(0, 118);
      this.labelPhoto.Name = "labelPhoto";
      this.labelPhoto.Size = new System.Drawing.Size(97, 16);
      this.labelPhoto.TabIndex = 10;
      this.labelPhoto.Text = "Photo:";
      // 
      // txtDistance
      // 
      this.txtDistance.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.txtDistance.BackColor = System.Drawing.Color.White;
      this.txtDistance.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
      this.txtDistance.ButtonImage = null;
      this.txtDistance.Enabled = false;
      this.txtDistance.Location = new System.Drawing.Point(103, 69);
      this.txtDistance.Multiline = false;
      this.txtDistance.Name = "txtDistance";
      this.txtDistance.ReadOnly = false;
      this.txtDistance.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.txtDistance.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.txtDistance.Size = new System.Drawing.Size(94, 19);
      this.txtDistance.TabIndex = 7;
      this.txtDistance.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // labelDistance
      // 
      this.labelDistance.Location = new System.Drawing.Point(0, 72);
      this.labelDistance.Name = "labelDistance";
      this.labelDistance.Size = new System.Drawing.Size(97, 16);
      this.labelDistance.TabIndex = 6;
      this.labelDistance.Text = "Distance:";
      // 
      // txtDescription
      // 
      this.txtDescription.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.txtDescription.BackColor = System.Drawing.Color.White;
      this.txtDescription.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
      this.txtDescription.ButtonImage = null;
      this.txtDescription.Location = new System.Drawing.Point(103, 92);
      this.txtDescription.Multiline = false;
      this.txtDescription.Name = "txtDescription";
      this.txtDescription.ReadOnly = false;
      this.txtDescription.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.txtDescription.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.txtDescription.Size = new System.Drawing.Size(94, 19);
      this.txtDescription.TabIndex = 9;
      this.txtDescription.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // labelDescription
      // 
      this.labelDescription.Location = new System.Drawing.Point(0, 95);
      this.labelDescription.Name = "labelDescription";
      this.labelDescription.Size = new System.Drawing.Size(97, 16);
      this.labelDescription.TabIndex = 8;
      this.labelDescription.Text = "Description:";
      // 
      // txtLocation
      // 
      this.txtLocation.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.txtLocation.BackColor = System.Drawing.Color.White;
      this.txtLocation.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
      this.txtLocation.ButtonImage = SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
      this.txtLocation.Location = new System.Drawing.Point(103, 23);
      this.txtLocation.Multiline = false;
      this.txtLocation.Name = "txtLocation";
      this.txtLocation.ReadOnly = false;
      this.txtLocation.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.txtLocation.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.txtLocation.Size = new System.Drawing.Size(94, 19);
      this.txtLocation.TabIndex = 3;
      this.txtLocation.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // labelLocation
      // 
      this.labelLocation.Location = new System.Drawing.Point(0, 26);
      this.labelLocation.Name = "labelLocation";
      this.labelLocation.Size = new System.Drawing.Size(97, 16);
      this.labelLocation.TabIndex = 2;
      this.labelLocation.Text = "Location:";
      // 
      // txtCategory
      // 
      this.txtCategory.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.txtCategory.BackColor = System.Drawing.Color.White;
      this.txtCategory.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
      this.txtCategory.ButtonImage = SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
      this.txtCategory.Location = new System.Drawing.Point(103, 46);
      this.txtCategory.Multiline = false;
      this.txtCategory.Name = "txtCategory";
      this.txtCategory.ReadOnly = false;
      this.txtCategory.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.txtCategory.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.txtCategory.Size = new System.Drawing.Size(94, 19);
      this.txtCategory.TabIndex = 5;
      this.txtCategory.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // labelCategory
      // 
      this.labelCategory.Location = new System.Drawing.Point(0, 49);
      this.labelCategory.Name = "labelCategory";
      this.labelCategory.Size = new System.Drawing.Size(97, 16);
      this.labelCategory.TabIndex = 4;
      this.labelCategory.Text = "Category:";
      // 
      // txtName
      // 
      this.txtName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.txtName.BackColor = System.Drawing.Color.White;
      this.txtName.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
      this.txtName.ButtonImage = null;
      this.txtName.Location = new System.Drawing.Point(103, 0);
      this.txtName.Multiline = false;
      this.txtName.Name = "txtName";
      this.txtName.ReadOnly = false;
      this.txtName.ReadOnlyColor = System.Drawing.SystemColors.Control;
      this.txtName.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
      this.txtName.Size = new System.Drawing.Size(94, 19);
      this.txtName.TabIndex = 1;
      this.txtName.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // labelName
      // 
      this.labelName.Location = new System.Drawing.Point(0, 3);
      this.labelName.Name = "labelName";
      this.labelName.Size = new System.Drawing.Size(97, 16);
      this.labelName.TabIndex = 0;
      this.labelName.Text = "Name:";
      // 
      // bannerRouteDetailSummary
      // 
      this.bannerRouteDetailSummary.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.bannerRouteDetailSummary.BackColor = System.Drawing.Color.Transparent;
      this.bannerRouteDetailSummary.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.bannerRouteDetailSummary.HasMenuButton = false;
      this.bannerRouteDetailSummary.Location = new System.Drawing.Point(0, 0);
      this.bannerRouteDetailSummary.Name = "bannerRouteDetailSummary";
      this.bannerRouteDetailSummary.Size = new System.Drawing.Size(200, 24);
      this.bannerRouteDetailSummary.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header1;
      this.bannerRouteDetailSummary.TabIndex = 0;
      this.bannerRouteDetailSummary.Text = "Summary Info";
      this.bannerRouteDetailSummary.UseStyleFont = true;
      // 
      // panelRoute
      // 
      this.panelRoute.BackColor = System.Drawing.Color.Transparent;
      this.panelRoute.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelRoute.Location = new System.Drawing.Point(0, 0);
      this.panelRoute.Name = "panelRoute";
      this.panelRoute.Size = new System.Drawing.Size(147, 334);
      this.panelRoute.TabIndex = 0;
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
      this.splitContainerRouteDetail.Panel1.ResumeLayout(false);
      this.splitContainerRouteDetail.Panel2.ResumeLayout(false);
      this.splitContainerRouteDetail.ResumeLayout(false);
      this.panelDetailInfoContainer.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion
  }
}
