/*
 * Shows a route map under a one-row toolbar of pointer-mode selection, lap marker, refresh,
 * save-image, fit and zoom buttons, and forwards most properties and all four item and status
 * events to the inner RouteControl. The instance constructor builds the selectable pointer modes
 * from the plugin manager's providers and keeps the add-route mode apart in its own field. The
 * Items setter switches into that add-route mode whenever a single shown item has no GPS data, and
 * StartAddRouteMode then centres the map by UI culture or by other logbook data before moving to
 * edit mode. The showAddRoute flag and the select style together decide whether the combo button
 * or the tool strip is visible, and RefreshPointerModeButton re-lays out the mode toolbar panel
 * after every mode change. Static tables map culture names to the map area shown first when adding
 * a route.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Forms;
using DravoVanSoftware.Common.Visuals.Mapping;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;

using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Routes.Preferences;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
	/// <summary>
	/// A RouteControl with buttons on top
	/// </summary>
	public partial class RouteControlWithToolbar : UserControl
	{
    /// <summary>
    /// Kept for the context menu renderer, the lap popup and the save dialog, all created later; it
    /// stays null until ThemeChanged is first called.
    /// </summary>
    private ITheme theme;
    /// <summary>
    /// The selectable modes for the menu and the tool strip; the add-route mode is never in this
    /// list.
    /// </summary>
    private IList<IRouteControlPointerMode> pointerModes;
    /// <summary>
    /// Caches each mode's toolbar control after it is first created; a null control is cached too,
    /// so CreateToolbarControl runs at most once per mode.
    /// </summary>
    private IDictionary<IRouteControlPointerMode, Control> pointerModeControls;
    private Control currentPointerModeControl;
    /// <summary>
    /// True while the shown items are a single displayed item with no GPS points; it makes the
    /// combo button show in place of the tool strip and turns the button's click into
    /// StartAddRouteMode.
    /// </summary>
    private bool showAddRoute;
    private IRouteControlPointerMode addRoutePointerMode;
    /// <summary>
    /// The mode that was active when the add-route state began, restored by the Items setter when
    /// that state ends.
    /// </summary>
    private IRouteControlPointerMode addRoutePriorPointerMode;
    private PointerModeToolStrip pointerModeToolStrip;

    /// <summary>
    /// The order matters: both lists exist before InitializeComponent, the buttons exist before
    /// DisplayMap touches them, and the tool strip exists before PointerMode is set, because
    /// RefreshPointerModeButton uses it.
    /// </summary>
    public RouteControlWithToolbar()
		{
			// Matches the starting layout, where toolsPanel is visible and routePanel starts at
			// its bottom.
			this.showMapTools = true;
			// An empty name still gives SetFilename a string to combine with the folder.
			this.itemName = "";

			this.pointerModes = new List<IRouteControlPointerMode>();
      this.pointerModeControls = new Dictionary<IRouteControlPointerMode, Control>();

      InitializeComponent();      

			// Hides the map and disables every toolbar button except pointerModeButton until a
			// caller turns the map on.
			DisplayMap = false;
			refreshButton.CenterImage = CommonResources.Images.Refresh16;
			saveImageButton.CenterImage = CommonResources.Images.Save16;

			// lapTypeButton is anchored to the right, so a resize moves it and the panel between
			// the mode selector and it must be resized too.
			this.Resize += new EventHandler(delegate(Object sender, EventArgs e)
			{
					RefreshPointerModeToolbarPanel();
			});

      this.pointerModeButton.Click += new EventHandler(pointerModeButton_Click);
      this.lapTypeButton.Click += new EventHandler(lapTypeButton_Click);
      // The refresh, save, fit and zoom buttons hand straight to the route control, except save,
      // which first asks for a file.
      this.refreshButton.Click += new EventHandler(delegate(Object sender, EventArgs e)
      {
        this.routeControl.RefreshMap();
      });
			this.saveImageButton.Click += new EventHandler(delegate(Object sender, EventArgs e)
			{
				SaveImage();
			});
      this.fitToWindowButton.Click += new EventHandler(delegate(Object sender, EventArgs e)
      {
        this.routeControl.FitToWindow();
      });
      this.zoomOutButton.Click += new EventHandler(delegate(Object sender, EventArgs e)
      {
        this.routeControl.ZoomOut();
      });
      this.zoomInButton.Click += new EventHandler(delegate(Object sender, EventArgs e)
      {
        this.routeControl.ZoomIn();
      });
      this.routeControl.DownloadStatusChanged += new EventHandler(this.routeControl_DownloadStatusChanged);
      this.routeControl.SelectedItemsChanged += new EventHandler(this.routeControl_SelectedItemsChanged);
      this.routeControl.ItemClick += new RouteControlEvents.ItemEventHandler(this.routeControl_ItemClick);
      this.routeControl.ItemDoubleClick += new RouteControlEvents.ItemEventHandler(this.routeControl_ItemDoubleClick);

			// Built from a private provider so the add-route mode never shows in the menu or the
			// tool strip; any plugin provider sharing its ID is skipped in the loop below for the
			// same reason.
			this.addRoutePointerMode = new AddRoutePointerModeProvider().CreateControlPointerMode(this.routeControl);
			List<IRouteControlPointerMode> newPointerModes = new List<IRouteControlPointerMode>();
			foreach(IRouteControlPointerModeProvider provider in MappingPluginsManager.Instance.AllRouteControlPointerModeProviders)
			{
				if (provider.Id != AddRoutePointerModeProvider.ID)
					newPointerModes.Add(provider.CreateControlPointerMode(this.routeControl));
			}
      this.pointerModes = newPointerModes;
      // The tool strip gets the same list, so each of its items maps to exactly one selectable
      // mode.
      pointerModeToolStrip = new PointerModeToolStrip(this, pointerModes);
      pointerModeToolStripContainer.TopToolStripPanel.Controls.Add(pointerModeToolStrip);
      // select the explore mode
      this.PointerMode = FindPointerModeByGuid(ExplorePointerMode.ID, pointerModes);
    }

    /// <summary>
    /// Stores the theme for objects created later and passes it to the tool strip and the map
    /// panel; the buttons are not re-themed here.
    /// </summary>
    public void ThemeChanged(ITheme visualTheme)
    {
			theme = visualTheme;
			pointerModeToolStrip.ThemeChanged(visualTheme);
      routePanel.ThemeChanged(visualTheme);
    }

    /// <summary>
    /// Tooltips are reassigned from the resources in the new culture, and the mode button is
    /// refreshed so its text and fitted width follow the provider name.
    /// </summary>
    public void UICultureChanged(CultureInfo culture)
    {
			pointerModeToolStrip.UICultureChanged(culture);
      toolTip.SetToolTip(lapTypeButton, CommonResources.Text.LabelSplits);
      toolTip.SetToolTip(refreshButton, CommonResources.Text.ActionRefresh);
			toolTip.SetToolTip(saveImageButton, CommonResources.Text.ActionSaveImage);
      toolTip.SetToolTip(fitToWindowButton, Properties.Resources.Common_Action_FitToWindow);
      toolTip.SetToolTip(zoomOutButton, CommonResources.Text.ActionZoomOut);
      toolTip.SetToolTip(zoomInButton, CommonResources.Text.ActionZoomIn);

      this.RefreshPointerModeButton();
    }

    /// <summary>
    /// Hiding the button does not widen the mode toolbar panel, because that width is measured from
    /// lapTypeButton.Left whether it is visible or not.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool HasLapTypeButton
    {
      set { this.lapTypeButton.Visible = value; }
      get { return this.lapTypeButton.Visible; }
    }

		public enum PointerModeSelectStyles
		{
			Combo,
			ToolStrip
		}
		/// <summary>
		/// Starts as Combo, the enum's first value, which matches the starting layout where the
		/// tool strip container is hidden and the button shown.
		/// </summary>
		private PointerModeSelectStyles pointerModeSelectStyle;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PointerModeSelectStyles PointerModeSelectStyle
		{
			get
			{
				return this.pointerModeSelectStyle;
			}
			set
			{
				// Only a real change re-shows controls, so setting Combo on a new control does
				// nothing.
				if (this.pointerModeSelectStyle != value)
				{
					this.pointerModeSelectStyle = value;
					this.ShowPointerModeSelectControls(this.pointerModeSelectStyle);
				}
			}
		}
		/// <summary>
		/// The add-route mode is not in the tool strip, so in ToolStrip style the combo button
		/// stands in for the strip while showAddRoute is true.
		/// </summary>
		private void ShowPointerModeSelectControls(PointerModeSelectStyles style)
		{
			switch (style)
			{
				case RouteControlWithToolbar.PointerModeSelectStyles.Combo:
					this.pointerModeButton.Visible = true;
					this.pointerModeToolStripContainer.Visible = false;
					break;
				case RouteControlWithToolbar.PointerModeSelectStyles.ToolStrip:
					this.pointerModeButton.Visible = this.showAddRoute;
					this.pointerModeToolStripContainer.Visible = !this.showAddRoute;
					break;
			}
			// RefreshPointerModeButton sets both visibilities again from the same rules and
			// re-lays out the toolbar panel.
			this.RefreshPointerModeButton();
		}

		private bool showMapTools;
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public bool ShowMapTools
		{
			get
			{
				return this.showMapTools;
			}
			set
			{
				// Returning early avoids moving routePanel when nothing changed.
				if (this.showMapTools == value)
					return;

				this.showMapTools = value;
				// With tools shown and a 524 by 245 control, top is 23 and routePanel gets (0, 23,
				// 524, 222); with tools hidden it fills (0, 0, 524, 245).
				int top = this.showMapTools ? this.toolsPanel.Bottom : 0;
				this.routePanel.Bounds = new System.Drawing.Rectangle(0, top, this.Width, this.Height - top);
				this.toolsPanel.Visible = this.showMapTools;
			}
		}

    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    public bool DisplayMap
    {
      // Shows or hides the map and enables or disables every map button with it; pointerModeButton
      // keeps its state so add-route can still start from a hidden map.
      set 
      { 
        routeControl.DisplayMap = value;
        routeControl.Visible = value;
  			this.lapTypeButton.Enabled = value;
  			this.refreshButton.Enabled = value;
        this.saveImageButton.Enabled = value;
  			this.fitToWindowButton.Enabled = value;
  			this.zoomOutButton.Enabled = value;
  			this.zoomInButton.Enabled = value;        
      }
      // Reads back the route control's flag, not the state of the buttons.
      get { return routeControl.DisplayMap; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    public IMapControl MapControl
    {
      set { routeControl.MapControl = value; }
      get { return routeControl.MapControl; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    public IRouteControlPointerMode PointerMode
    {
      // The route control is set first because both refresh calls read the mode back from it.
      set
      {
        routeControl.PointerMode = value;
        RefreshPointerModeButton();
        RefreshPointerModeToolbarControl();
      }
      get { return routeControl.PointerMode; }
    }

		private string itemName;
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public string ItemName
		{
			get
			{
				return this.itemName;
			}
			set
			{
				this.itemName = value;
			}
		}

    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    public IList<IRouteControlItem> Items
    {
      // For example, one displayed item whose GPSRoute is null or empty gives true, while two
      // items or one item with points gives false. The mode only changes on a transition, and it
      // changes before the route control receives the new items.
      set
      {
				bool newShowAddRoute = value != null && value.Count == 1 && 
					value[0].DisplayRoute && (value[0].Item.GPSRoute == null || value[0].Item.GPSRoute.Count == 0);
				if (newShowAddRoute != showAddRoute)
				{
					showAddRoute = newShowAddRoute;
					if (newShowAddRoute)
					{
            // Remembers the current mode so leaving the add-route state can bring it back.
            addRoutePriorPointerMode = PointerMode;
						PointerMode = addRoutePointerMode;
					}
					else
					{
						PointerMode = addRoutePriorPointerMode;
					}
				}
				routeControl.Items = value; 
			}
      get { return routeControl.Items; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    public IList<IRouteControlSelection> SelectedItems
    {
      set { routeControl.SelectedItems = value; }
      get { return routeControl.SelectedItems; }
    }

    public void EnsureVisible(IList<IRouteControlSelection> selections)
    {
      routeControl.EnsureVisible(selections);
    }

    /// <summary>
    /// Read straight from the route control; DownloadStatusChanged signals when it changes.
    /// </summary>
    public double DownloadStatus
    {
      get { return routeControl.DownloadStatus; }
    }

    #region Events
    /// <summary>
    /// Event to handle when the download status changes
    /// </summary>
    public event EventHandler DownloadStatusChanged;

    /// <summary>
    /// Event to handle when the selected item changes
    /// </summary>
    public event EventHandler SelectedItemsChanged;

    /// <summary>
    /// Event for when an item on the route has been clicked
    /// </summary>
    public event RouteControlEvents.ItemEventHandler ItemClick;

    /// <summary>
    /// Event for when an item on the route has been double clicked
    /// </summary>
    public event RouteControlEvents.ItemEventHandler ItemDoubleClick;
    #endregion

		/// <summary>
		/// Returns false when not in the add-route state so the caller shows the mode menu instead.
		/// If the extend dialog returns None it stops at once and still returns true, leaving the
		/// state and mode as they were.
		/// </summary>
		public bool StartAddRouteMode()
		{
			if (!this.showAddRoute)
				return false;
			if (EditPointerMode.OpenExtendRouteDialog(FirstRouteItem, false,
        DravoVanSoftware.SportTracks.Data.Preferences.RouteEditingPreferences.ExtendFromTypes.Finish) == DravoVanSoftware.SportTracks.Data.Preferences.RouteEditingPreferences.ExtendFromTypes.None)
				return true;
			// Chosen from the UI culture through DefaultAddRouteBounds, then possibly replaced by
			// a location taken from other logbook data.
			IGPSBounds addRouteBounds = this.DefaultAddRouteBounds;
			// GPS bounds check uses transform straight to points without page scaling
			// so values generated directly from the GPS routes should be right.

			IGPSLocation center = addRouteBounds.Center;
			// Zoom to fit the culture bounds; GetItemsLocation overwrites both center and zoom
			// only when it finds points.
			double zoom = MapControl.ComputeZoomToFit(addRouteBounds);
			GetItemsLocation(ref center, ref zoom); // Outputs center/zoom if found a suitable item
			MapControl.SetLocation(center, zoom);

			// The edit mode is looked up among the selectable modes and gives null if no provider
			// with that ID is registered.
			IRouteControlPointerMode editPointerMode = FindPointerModeByGuid(EditPointerMode.ID, this.pointerModes);
			// Set the showAddRoute to false before changing the pointer mode. This is mostly done
			// to prevent the shortcut keys in the plugin appear to do something if the user presses
			// them, so this stops the add route mode (which is indicated by a modal dialog box) if
			// the user changed pointer mode.
			this.showAddRoute = false;
			this.PointerMode = editPointerMode;
			this.addRoutePriorPointerMode = this.PointerMode;
      // Turns the map and its buttons on so the newly positioned map can be edited.
      this.DisplayMap = true;
			return true;
		}

    /// <summary>
    /// The list of route control pointer modes
    /// </summary>
    public IList<IRouteControlPointerMode> PointerModes
    {
      // The same list instance the tool strip and the menu are built from.
      get { return pointerModes; }
    }

    #region Toolbar events
    /// <summary>
    /// In the add-route state the click starts adding a route and no menu is shown.
    /// </summary>
    private void pointerModeButton_Click(object sender, EventArgs e)
    {
			if (this.StartAddRouteMode())
				return;

			// The menu is rebuilt on every click, so it always reflects the current mode list,
			// check state and theme.
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.RightToLeft = this.RightToLeft;
			menu.ShowCheckMargin = false;
			ThemedContextMenuStripRenderer renderer = new ThemedContextMenuStripRenderer(theme);
			renderer.ShowRowSelectedWhenChecked = true;
		  menu.Renderer = renderer;

      foreach (IRouteControlPointerMode mode in pointerModes)
      {
        // A fresh local per iteration gives each menu handler its own mode; older C# compilers
        // shared one foreach variable across iterations in closures.
        IRouteControlPointerMode menuPointerMode = mode; // For lambda
        ToolStripMenuItem menuItem = new ToolStripMenuItem(mode.Provider.Name, null,
          delegate(Object sender2, EventArgs e2)
          {
            this.PointerMode = menuPointerMode;
          });
        menuItem.Image = mode.Provider.Image;
        // Reference equality with the route control's active mode decides the check mark, so while
        // in add-route mode no item is checked.
        menuItem.Checked = (this.routeControl.PointerMode == mode);
        menu.Items.Add(menuItem);
      }

      // Left-to-right aligns the menu with the button's left edge; right-to-left aligns its right
      // edge, e.g. Right 90 and menu width 150 gives x = 90 - 150 - 2 = -62 in the parent's
      // coordinates.
      Int32 menuX = pointerModeButton.Parent.RightToLeft == RightToLeft.No ? pointerModeButton.Left : pointerModeButton.Right - menu.Width - 2;
      menu.Show(pointerModeButton.Parent.PointToScreen(new System.Drawing.Point(menuX, pointerModeButton.Bottom)));
    }

    /// <summary>
    /// The popup opens with "none" selected when lap markers are hidden; its callback writes both
    /// the marker visibility preference and the selected laps type.
    /// </summary>
    private void lapTypeButton_Click(object sender, EventArgs e)
    {
      SplitsMarkerPopup.OpenPopup(theme, lapTypeButton, 
        !RoutesPreferences.Instance.RouteControl.ShowLapMarkersOnRoute,
        ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType,
        delegate(bool none, ActivityLapsType lapType) {
          RoutesPreferences.Instance.RouteControl.ShowLapMarkersOnRoute = !none;
          ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType = lapType;
        });
    }
    #endregion

    #region Route control events
    /// <summary>
    /// These four handlers re-raise route control events unchanged, so sender is the inner route
    /// control and not this control.
    /// </summary>
    private void routeControl_DownloadStatusChanged(object sender, EventArgs e)
    {
      if (DownloadStatusChanged != null)
        DownloadStatusChanged(sender, e);
    }

    private void routeControl_SelectedItemsChanged(object sender, EventArgs e)
    {
      if (SelectedItemsChanged != null)
        SelectedItemsChanged(sender, e);
    }

    private void routeControl_ItemClick(object sender, RouteControlEvents.ItemEventArgs e)
    {
      if (ItemClick != null)
        ItemClick(sender, e);
    }

    private void routeControl_ItemDoubleClick(object sender, RouteControlEvents.ItemEventArgs e)
    {
      if (ItemDoubleClick != null)
        ItemDoubleClick(sender, e);
    }
    #endregion

    #region Pointer modes
    /// <summary>
    /// A linear search over the given list comparing provider IDs, returning the first match or
    /// null.
    /// </summary>
    private IRouteControlPointerMode FindPointerModeByGuid(Guid id, IList<IRouteControlPointerMode> pointerModes)
    {
      foreach (IRouteControlPointerMode routeControlPointerMode in pointerModes)
      {
        if (routeControlPointerMode.Provider.Id == id)
          return routeControlPointerMode;
      }
      return null;
    }

    /// <summary>
    /// Reads routeControl.PointerMode without a null check, so it needs a mode set before it runs.
    /// </summary>
    private void RefreshPointerModeButton()
    {
      pointerModeButton.Text = routeControl.PointerMode.Provider.Name;
      pointerModeButton.LeftImage = routeControl.PointerMode.Provider.Image;
      // Sizes the button to its text and image with 90 as the width limit, leaving room for the
      // other toolbar buttons.
      ControlUtils.FitControlToContents<DravoVanSoftware.Common.Visuals.Button> ( new DravoVanSoftware.Common.Visuals.Button[] { pointerModeButton } , 90);
			// Max size possible without lapTypeButton; should be proportional (90/125)
			this.pointerModeButton.Visible = this.pointerModeSelectStyle == PointerModeSelectStyles.Combo || this.showAddRoute;
			this.pointerModeToolStripContainer.Width = this.toolsPanel.Width - 125;
			// The container is narrowed to the sum of its item widths so the mode toolbar panel
			// can start right after the last item.
			this.pointerModeToolStripContainer.Width = this.pointerModeToolStrip.CalculateItemWidth();
			this.pointerModeToolStripContainer.Visible = this.pointerModeSelectStyle == PointerModeSelectStyles.ToolStrip && !this.showAddRoute;
			// Updates the strip's check marks to the active mode.
			this.pointerModeToolStrip.ActivePointerMode = this.routeControl.PointerMode;
			// The left control's width may have changed, so the panel to its right is moved and
			// resized.
			RefreshPointerModeToolbarPanel();
		}

		private void RefreshPointerModeToolbarPanel()
		{
			// The initial value covers a style that no case handles.
			Control leftControl = this.pointerModeButton;
			switch (this.pointerModeSelectStyle)
			{
				case RouteControlWithToolbar.PointerModeSelectStyles.Combo:
					leftControl = this.pointerModeButton;
					break;
				case RouteControlWithToolbar.PointerModeSelectStyles.ToolStrip:
					leftControl = this.pointerModeToolStripContainer;
					break;
			}
			// For example, a button with Right 90 and lapTypeButton.Left 381 gives a panel at x
			// 91, width 381 - 2 - 90 = 289 and the full toolbar height of 23.
			int width = this.lapTypeButton.Left - 2 - leftControl.Right;
			this.pointerToolbarPanel.Bounds = new System.Drawing.Rectangle(leftControl.Right + 1, 0, width, 23);
		}

    /// <summary>
    /// Hides the previous mode's control, creates the new mode's control the first time it is
    /// needed and docks it to fill pointerToolbarPanel, then shows it; a mode with no control
    /// leaves the panel empty.
    /// </summary>
    private void RefreshPointerModeToolbarControl()
    {
      if (currentPointerModeControl!=null)
        currentPointerModeControl.Visible = false;

      IRouteControlPointerMode thisMode = this.PointerMode;
      if (!pointerModeControls.ContainsKey(thisMode))
      {
        Control c = thisMode.CreateToolbarControl();
        if (c!=null)
        {
          c.Dock = DockStyle.Fill;
          pointerToolbarPanel.Controls.Add(c);
        }
        // Stored even when null, so ContainsKey stops later calls to CreateToolbarControl for that
        // mode.
        pointerModeControls.Add(thisMode, c);
      }

      currentPointerModeControl = pointerModeControls[thisMode];

      if (currentPointerModeControl!=null)
        currentPointerModeControl.Visible = true;
    }
    #endregion

    #region Pointer mode toolbar class
    /// <summary>
    /// One checked button per selectable mode; clicking one runs a PointerModeSelectAction that
    /// sets the outer control's mode.
    /// </summary>
    class PointerModeToolStrip : ActionToolStrip
    {
      private IDictionary<IRouteControlPointerMode, ActionToolStripItem> itemsByPointerMode
        = new Dictionary<IRouteControlPointerMode, ActionToolStripItem>();
      public PointerModeToolStrip(RouteControlWithToolbar routeControl, IList<IRouteControlPointerMode> pointerModes)
      {
        this.RenderStyle = RenderStyles.SportTracksButton;
        foreach (IRouteControlPointerMode mode in pointerModes) {
          ActionToolStripItem item = new ActionToolStripItem(new PointerModeSelectAction(routeControl, mode));
          Items.Add(item);
          itemsByPointerMode.Add(mode, item);
        }
        // Only the first item gets the 1 and 2 vertical margins.
        if (Items.Count > 0)
          Items[0].Margin = new Padding(0, 1, 0, 2);
      }

      /// <summary>
      /// Checks only the item whose key equals the value; a mode not in the strip, such as the
      /// add-route mode, leaves every item unchecked.
      /// </summary>
      public IRouteControlPointerMode ActivePointerMode
      {
        set 
        {
          foreach (KeyValuePair<IRouteControlPointerMode, ActionToolStripItem> pair in itemsByPointerMode) {
            pair.Value.Checked = (pair.Key == value);
          }
        }
      }
      /// <summary>
      /// For example, three items 23 wide with zero side margins give 5 + 3 * 23 = 74.
      /// </summary>
      public Int32 CalculateItemWidth()
      {
        Int32 width = 5; // Start and end margins
        foreach (ToolStripItem item in itemsByPointerMode.Values)
        {
          width += item.Width + item.Margin.Left + item.Margin.Right;
        }
        return width;
      }
    }

    /// <summary>
    /// Runs through the outer control's PointerMode setter, not the route control's, so the button,
    /// tool strip and toolbar panel all refresh.
    /// </summary>
    class PointerModeSelectAction : IAction, INotifyPropertyChanged
    {
      #region INotifyPropertyChanged Members
      public event PropertyChangedEventHandler PropertyChanged;
      #endregion

      private RouteControlWithToolbar routeControl;
      private IRouteControlPointerMode mode;
      public PointerModeSelectAction(RouteControlWithToolbar routeControl, IRouteControlPointerMode mode)
      {
        this.routeControl = routeControl;
        this.mode = mode;
      }

      #region IAction Members

      public virtual IList<string> MenuPath
      {
        get { return null; }
      }

      public virtual bool Enabled
      {
        get { return true; }
      }

      public virtual bool Visible
      {
        get { return true; }
      }

      public bool HasMenuArrow
      {
        get { return false; }
      }

      public System.Drawing.Image Image
      {
        get { return mode.Provider.Image; }
      }

      public void Refresh()
      {
      }

      public void Run(System.Drawing.Rectangle rectButton)
      {
        // The rectangle of the clicked button is not used.
        routeControl.PointerMode = mode;
      }

      public string Title
      {
        get { return mode.Provider.Name; }
      }

      #endregion
    }
    #endregion

		#region Save image
		/// <summary>
		/// The dialog is fixed to the current map size and pre-filled with the item name; nothing
		/// is saved if the dialog is not accepted with OK.
		/// </summary>
		private void SaveImage()
		{
			SaveRouteImage sri = new SaveRouteImage(routeControl.Size);
			sri.ThemeChanged(this.theme);
			sri.SetFilename(this.itemName);
			if (sri.ShowDialog() != DialogResult.OK)
        return;
			// Update image buffer
			routeControl.Refresh();
      routeControl.SaveImage(sri.FileName, sri.ImageFormat);
    }
    #endregion

    #region Get Location

    /// <summary>
    /// Keyed by full culture name such as "de-AT"; looked up before the neutral table, which is
    /// keyed by language such as "de".
    /// </summary>
    private static IDictionary<string, IGPSBounds> neutralLocaleAddRouteBounds = new Dictionary<string, IGPSBounds>();
    private static IDictionary<string, IGPSBounds> localeAddRouteBounds = new Dictionary<string, IGPSBounds>();
    private static IGPSBounds defaultAddRouteBounds;

    /// <summary>
    /// Each entry lists its north-west corner first, then its south-east one. Dictionary.Add throws
    /// on a repeated key, so adding a duplicate culture name here makes the type fail to
    /// initialize.
    /// </summary>
    static RouteControlWithToolbar()
    {
      neutralLocaleAddRouteBounds = new Dictionary<string, IGPSBounds>();
      localeAddRouteBounds = new Dictionary<string, IGPSBounds>();

      // Default to roughly Europe
      defaultAddRouteBounds = new GPSBounds(
        new GPSLocation(55.7023f, -9.1406f),
        new GPSLocation(37.1603f, 21.3574f));

      // Catalan
      neutralLocaleAddRouteBounds.Add("ca", new GPSBounds(
        new GPSLocation(42.6985f, -1.3842f),
        new GPSLocation(38.1691f, 3.3398f)));

      // Czech
      neutralLocaleAddRouteBounds.Add("cs", new GPSBounds(
        new GPSLocation(50.993f, 12.1069f),
        new GPSLocation(48.5675f, 18.7976f)));

      // Danish
      neutralLocaleAddRouteBounds.Add("da", new GPSBounds(
        new GPSLocation(57.7158f, 8.0859f),
        new GPSLocation(54.5465f, 12.854f)));
        
      // German
      neutralLocaleAddRouteBounds.Add("de", new GPSBounds(
        new GPSLocation(54.5593f, 5.2075f),
        new GPSLocation(47.1299f, 15.1171f)));

      // Greek
      neutralLocaleAddRouteBounds.Add("el", new GPSBounds(
        new GPSLocation(41.7221f, 19.5337f),
        new GPSLocation(36.4389f, 26.7846f)));

      // Spanish
      neutralLocaleAddRouteBounds.Add("es", new GPSBounds(
        new GPSLocation(43.6758f, -9.2724f),
        new GPSLocation(36.1201f, 3.3398f)));

      // French
      neutralLocaleAddRouteBounds.Add("fr", new GPSBounds(
        new GPSLocation(50.9999f, -4.3725f),
        new GPSLocation(42.5854f, 8.02f)));

      // Finnish
      neutralLocaleAddRouteBounds.Add("fi", new GPSBounds(
        new GPSLocation(66.4782f, 21.2695f),
        new GPSLocation(60.0648f, 30.6738f)));

      // Hebrew
      neutralLocaleAddRouteBounds.Add("he", new GPSBounds(
        new GPSLocation(34.6332f, 34.0246f),
        new GPSLocation(29.5448f, 36.3867f)));

      // Icelandic
      neutralLocaleAddRouteBounds.Add("is", new GPSBounds(
        new GPSLocation(66.0893f, -23.0273f),
        new GPSLocation(63.4308f, -14.0625f)));

      // Italian
      neutralLocaleAddRouteBounds.Add("it", new GPSBounds(
        new GPSLocation(46.9052f, 6.5698f),
        new GPSLocation(37.3177f, 18.5229f)));

      // Japanese
      neutralLocaleAddRouteBounds.Add("ja", new GPSBounds(
        new GPSLocation(45.4293f, 129.1992f),
        new GPSLocation(31.241f, 142.7344f)));

      // Korean
      neutralLocaleAddRouteBounds.Add("ko", new GPSBounds(
        new GPSLocation(38.3933f, 125.8813f),
        new GPSLocation(34.3978f, 129.4189f)));

      // Norwegian
      neutralLocaleAddRouteBounds.Add("no", new GPSBounds(
        new GPSLocation(66.3727f, 4.3066f),
        new GPSLocation(58.4937f, 12.2168f)));

      // Dutch
      neutralLocaleAddRouteBounds.Add("nl", new GPSBounds(
        new GPSLocation(53.4946f, 3.2519f),
        new GPSLocation(50.993f, 6.9433f)));

      // Polish
      neutralLocaleAddRouteBounds.Add("pl", new GPSBounds(
        new GPSLocation(54.572f, 14.1284f),
        new GPSLocation(49.2678f, 24.0381f)));

      // Portuguese
      neutralLocaleAddRouteBounds.Add("pt", new GPSBounds(
        new GPSLocation(42.0491f, -9.4482f),
        new GPSLocation(37.1077f, -6.4819f)));

      // Russian
      neutralLocaleAddRouteBounds.Add("ru", new GPSBounds(
        new GPSLocation(68.6565f, 28.8281f),
        new GPSLocation(42.9403f, 143.2617f)));

      // Slovenian
      neutralLocaleAddRouteBounds.Add("sl", new GPSBounds(
        new GPSLocation(46.9915f, 13.3484f),
        new GPSLocation(45.3984f, 16.5509f)));

      // Swedish
      neutralLocaleAddRouteBounds.Add("sv", new GPSBounds(
        new GPSLocation(64.0914f, 11.6894f),
        new GPSLocation(55.7765f, 18.6328f)));


      // Austrian German
      localeAddRouteBounds.Add("de-AT", new GPSBounds(
        new GPSLocation(48.9658f, 9.5691f),
        new GPSLocation(46.453f, 17.0837f)));
        
      // Schweiz German
      localeAddRouteBounds.Add("de-CH", new GPSBounds(
        new GPSLocation(47.7836f, 5.9875f),
        new GPSLocation(45.8594f, 10.448f)));

      // Luxembourg German
      localeAddRouteBounds.Add("de-LU", new GPSBounds(
        new GPSLocation(50.1698f, 5.7513f),
        new GPSLocation(49.4717f, 6.5039f)));

      // Australian English
      localeAddRouteBounds.Add("en-AU", new GPSBounds(
        new GPSLocation(-10.74697f, 112.8515f),
        new GPSLocation(-39.2322f, 153.3691f)));

      // Canadian English
      localeAddRouteBounds.Add("en-CA", new GPSBounds(
        new GPSLocation(60.0648f, -135.5273f),
        new GPSLocation(42.1634f, -53.0859f)));

      // British English
      localeAddRouteBounds.Add("en-GB", new GPSBounds(
        new GPSLocation(56.5836f, -6.6577f),
        new GPSLocation(50.4295f, 1.6479f)));

      // Ireland English
      localeAddRouteBounds.Add("en-IE", new GPSBounds(
        new GPSLocation(55.2415f, -10.5469f),
        new GPSLocation(51.4129f, -5.8667f)));

      // New Zealand English
      localeAddRouteBounds.Add("en-NZ", new GPSBounds(
        new GPSLocation(-34.7416f, 165.6738f),
        new GPSLocation(-47.0402f, 178.4179f)));

      // U.S.A English
      localeAddRouteBounds.Add("en-US", new GPSBounds(
        new GPSLocation(48.9802f, -124.9804f),
        new GPSLocation(24.8465f, -67.4121f)));

      // South Africa English
      localeAddRouteBounds.Add("en-ZA", new GPSBounds(
        new GPSLocation(-22.5125f, 15.9082f),
        new GPSLocation(-34.8138f, 32.8711f)));

      // Argentinian Spanish
      localeAddRouteBounds.Add("es-AR", new GPSBounds(
        new GPSLocation(-21.943f, -73.7402f),
        new GPSLocation(-52.4292f, -53.2617f)));

      // Mexican Spanish
      localeAddRouteBounds.Add("es-MX", new GPSBounds(
        new GPSLocation(32.7688f, -117.5976f),
        new GPSLocation(14.2644f, -87.1875f)));

      // Belgium French
      localeAddRouteBounds.Add("fr-BE", new GPSBounds(
        new GPSLocation(51.5087f, 2.4939f),
        new GPSLocation(49.5394f, 6.3611f)));

      // Canadian French
      localeAddRouteBounds.Add("fr-CA", new GPSBounds(
        new GPSLocation(48.1074f, -79.1015f),
        new GPSLocation(44.0244f, -70.3784f)));

      // Schweiz French
      localeAddRouteBounds.Add("fr-CH", new GPSBounds(
        new GPSLocation(47.7836f, 5.9875f),
        new GPSLocation(45.8594f, 10.448f)));

      // Luxembourg French
      localeAddRouteBounds.Add("fr-LU", new GPSBounds(
        new GPSLocation(50.1698f, 5.7513f),
        new GPSLocation(49.4717f, 6.5039f)));

      // Schweiz Italian
      localeAddRouteBounds.Add("it-CH", new GPSBounds(
        new GPSLocation(47.7836f, 5.9875f),
        new GPSLocation(45.8594f, 10.448f)));

      // Belgium Dutch
      localeAddRouteBounds.Add("nl-BE", new GPSBounds(
        new GPSLocation(51.5087f, 2.4939f),
        new GPSLocation(49.5394f, 6.3611f)));

      // Brazilian Portuguese
      localeAddRouteBounds.Add("pt-BR", new GPSBounds(
        new GPSLocation(3.9519f, -74.1797f),
        new GPSLocation(-32.8427f, -34.9804f)));

      // Simplified Chinese
      localeAddRouteBounds.Add("zh-CN", new GPSBounds(
        new GPSLocation(53.1731f, 73.0371f),
        new GPSLocation(19.808f, 134.6484f)));

      // Hong Kong Traditional Chinese
      localeAddRouteBounds.Add("zh-HK", new GPSBounds(
        new GPSLocation(22.53539f, 113.837585f),
        new GPSLocation(22.172144f, 114.39926f)));

      // Taiwan Traditional Chinese
      localeAddRouteBounds.Add("zh-TW", new GPSBounds(
        new GPSLocation(25.2695f, 119.9762f),
        new GPSLocation(21.9481f, 121.9922f)));
    }

    /// <summary>
    /// For example, "de-AT" is found exactly, "de-BE" falls back to "de", and "en-IN" finds no "en"
    /// entry and gets the default; the invariant culture's empty name also gets the default.
    /// </summary>
    IGPSBounds DefaultAddRouteBounds
    {
      // The exact locale is a much more narrow target than the language, so try to get
      // a locale that matches exactly first (e.g. "en-US"), then try the neutral language
      // (e.g. "en"), then fall back to the default bounds.
      get
      {
        string fullCultureName = Thread.CurrentThread.CurrentUICulture.Name;
        if (localeAddRouteBounds.ContainsKey(fullCultureName))
          return localeAddRouteBounds[fullCultureName];

        string neutralCultureName = fullCultureName.Split('-')[0];
        if (neutralLocaleAddRouteBounds.ContainsKey(neutralCultureName))
          return neutralLocaleAddRouteBounds[neutralCultureName];

        return defaultAddRouteBounds;
      }
    }

    /// <summary>
    /// Changes center and zoom only when there are items and points were found, fitting the map
    /// around those points; otherwise the caller's values stay as they were.
    /// </summary>
    void GetItemsLocation(ref IGPSLocation center, ref double zoom)
    {
      IList<IRouteControlItem> items = this.Items;
      if (items.Count > 0)
      {
        IRouteControlItem firstItem = items[0];
        IList<IGPSPoint> points = new List<IGPSPoint>();
        if (firstItem.Item is IRoute)
        {
          // Since we cannot tell where a route is going to start, we take all route starting points
          // so if user selects e.g. Copenhagen, it is likely that we find a suitable route.
          foreach (IRoute route in Application.Instance.Logbook.Routes)
          {
            if (route.GPSRoute != null && route.GPSRoute.Count > 0)
            {
              // Only the first point of each route that has points is used.
              points.Add(route.GPSRoute[0].Value);
            }
          }
        }
        else if (firstItem.Item is IActivity)
        {
          // For activities, try to find one from same location, that recently have been
          // visted, that is has a location tag being the same, and where there also are some
          // GPS data. If no such activities, then settle with the first with GPS data from the
          // same location tag.
          IActivity refActivity = (IActivity)firstItem.Item;
          // Activities are taken from the reference activity's category, with the third argument
          // passed to the category lookup as true.
          IList<IActivity> activities = ActivityCategory.ActivitiesForCategory(
            Application.Instance.Logbook.Activities, refActivity.Category, true);
          
          // SortedList keys must be unique, so equal start times are bumped by one tick, e.g. two
          // at 10:00 become 10:00 and 10:00 plus one tick.
          SortedList<DateTime, IActivity> sortedActivities = new SortedList<DateTime, IActivity>();
          foreach (IActivity activity in activities)
          {
            DateTime startTime = activity.StartTime;
            while (sortedActivities.ContainsKey(startTime))
              startTime = startTime.AddTicks(1);
            sortedActivities.Add(startTime, activity);
          }
          // Activities that started after three months before today count as recent.
          DateTime minimumDateTimePrefered = DateTime.Today.AddMonths(-3);
          // Go backwards from latest first
          IList<IActivity> recentWithMatchingLocations = new List<IActivity>();
          // Walks from newest to oldest, keeping recent matches that have GPS points. At the first
          // older match it adds that activity only if nothing was kept yet and it has points, then
          // stops once anything is kept; an empty reference location matches every activity.
          for (int i = sortedActivities.Values.Count - 1; i >= 0; i--)
          {
            IActivity activity = sortedActivities.Values[i];
            if (refActivity.Location.Length == 0 || activity.Location.Equals(refActivity.Location, StringComparison.CurrentCultureIgnoreCase))
            {
              if (activity.StartTime > minimumDateTimePrefered)
              {
                if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
                  recentWithMatchingLocations.Add(activity);
              }
              else
              {
                // If we did not have any matches in the last ones, then take the latest we finds
                if (recentWithMatchingLocations.Count == 0 && activity.GPSRoute != null && activity.GPSRoute.Count > 0)
                  recentWithMatchingLocations.Add(activity);
                if (recentWithMatchingLocations.Count > 0)
                  break;
              }
            }
          }
          foreach (IActivity activity in recentWithMatchingLocations)
            points.Add(activity.GPSRoute[0].Value);
        }

        // The bounds cover the start points of all routes or kept activities.
        IGPSBounds bounds = GPSBounds.FromGPSPoints(points);
        if (bounds != null)
        {
          center = bounds.Center;
          zoom = MapControl.ComputeZoomToFit(bounds);
				}
			}
		}

		/// <summary>
		/// Null when there are no items; otherwise the first item's data, passed to the
		/// extend-route dialog.
		/// </summary>
		private IGPSRouteItem FirstRouteItem
		{
			get
			{
				IList<IRouteControlItem> items = this.Items;
				if (items.Count <= 0)
					return null;
				return items[0].Item;
      }
		}
    #endregion

		/// <summary>
		/// Supplies the add-route mode, which appears only on the combo button while a single item
		/// has no GPS data; the mode class declares no members of its own.
		/// </summary>
		class AddRoutePointerModeProvider : IRouteControlPointerModeProvider
		{
      /// <summary>
      /// Compared in the instance constructor to keep any plugin provider with this ID out of the
      /// selectable modes.
      /// </summary>
      public static Guid ID = new Guid("789bfee8-7649-403d-8838-7e826c1b92bd");
			class AddRoutePointerMode : PointerModeBase, IRouteControlPointerMode
			{
				public AddRoutePointerMode(IRouteControlPointerModeProvider provider, IRouteControl control) : base(provider, control) {}
			}
			#region IRouteControlPointerModeProvider Members
			public Guid Id
			{
				get { return AddRoutePointerModeProvider.ID; }
			}

			public string Name
			{
				get { return Properties.Resources.UI_Views_Routes_AddNewRoute_Title; }
			}

			public System.Drawing.Image Image
			{
				get { return CommonResources.Images.DocumentAdd16; }
			}

			public IRouteControlPointerMode CreateControlPointerMode(IRouteControl control)
			{
				return new AddRoutePointerMode(this, control);
			}
			#endregion
		}

		/// <summary>
		/// Offers one fixed image size and remembers the last accepted folder across dialogs in a
		/// static field, starting from the user's personal folder.
		/// </summary>
		class SaveRouteImage : Common.Visuals.Forms.SaveImageDialog
		{
      static string lastFolder = null;
			public SaveRouteImage(System.Drawing.Size imageSize)
			{
        if (lastFolder == null)
          lastFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

				IDictionary<ImageSizeType, System.Drawing.Size> imageSizes = new Dictionary<ImageSizeType, System.Drawing.Size>();
				// The only size is the map size passed in, and size changes are turned off.
				imageSizes.Add(ImageSizeType.Custom, imageSize);
				this.ImageSizes = imageSizes;
				this.ImageSize = ImageSizeType.Custom;
				this.CanChangeImageSize = false;
			}
			public void SetFilename(string description)
			{
        // Characters not allowed in a path are replaced with '-' before the name is joined to the
        // remembered folder.
        this.FileName = System.IO.Path.Combine(lastFolder, PathUtils.ReplaceIllegalChars(description, '-'));
			}
			/// <summary>
			/// The folder is only remembered when the base dialog accepts the OK, so a cancelled or
			/// rejected choice keeps the previous folder.
			/// </summary>
			protected override bool ProcessOkButton()
			{
				if (base.ProcessOkButton())
				{
          lastFolder = System.IO.Path.GetDirectoryName(this.FileName);
					return true;
				}
				return false;
			}
		}
  }
}
