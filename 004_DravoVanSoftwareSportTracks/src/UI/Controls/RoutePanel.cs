/*
 * A map panel shows one of three things: an activity's GPS route with pause, start, lap and finish
 * markers; a bare route; or a plain set of markers. It can also show a thin toolbar above the map.
 * ShowActivity builds its markers in GetLapMapMarkers and passes them to the private ShowRoute,
 * which loads the map inside a BeginUpdate/EndUpdate pair and decides whether to move the view and
 * whether to enter add-route mode. Every display call ends with RefreshAddRouteMode,
 * RefreshButtons and RefreshContextMenu in that order, so button visibility, enabled state and the
 * context menu follow the new map content. State shared between the handlers is held in activity,
 * bAddRouteMode, displayPointerMode and routeName. Map events are re-raised as the panel's own
 * events, and preference changes are pushed into the map. The nested marker classes work out their
 * position and label lines from the activity when asked, and SaveRouteImage writes the image on a
 * thread-pool thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;
using DravoVanSoftware.Common.Visuals.GPS;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Plugin.Routes;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// A user control that lays the toolbar panel over a MapControl and keeps the two in sync. The
    /// map covers the whole control unless ShowMapTools moves it below the toolbar.
    /// </summary>
    internal class RoutePanel : UserControl
    {
        /// <summary>
        /// Owns the tooltip, so Dispose releases it through this container.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelMapTools;
        private MapControl mapRoute;
        private DravoVanSoftware.Common.Visuals.Button btnZoomIn;
        private DravoVanSoftware.Common.Visuals.Button btnZoomOut;
        private DravoVanSoftware.Common.Visuals.Button btnCenter;
        private System.Windows.Forms.ToolTip toolTip;
        private DravoVanSoftware.Common.Visuals.Button btnRefresh;
        private DravoVanSoftware.Common.Visuals.Button btnPointerMode;
        private DravoVanSoftware.Common.Visuals.Button btnSelectMode;
        private DravoVanSoftware.Common.Visuals.Button btnDelete;
        private DravoVanSoftware.Common.Visuals.Button btnSave;
        private DravoVanSoftware.Common.Visuals.Button btnShowLapType;

        /// <summary>
        /// The last theme passed to ThemeChanged. It is reused for the pointer-mode menu renderer,
        /// the splits popup, the context menu and the save dialog, and it stays null until
        /// ThemeChanged is first called.
        /// </summary>
        private ITheme theme;
        /// <summary>
        /// Stays null when Application.Instance was null at construction time. In that case
        /// preferences_PropertyChanged is never subscribed, and the map keeps its default units.
        /// </summary>
        private ISystemPreferences preferences;
        /// <summary>
        /// Backing value for ShowMapTools. It decides in RefreshMapToolBounds whether the map
        /// starts at the top of the control or below the 23-pixel toolbar.
        /// </summary>
        private bool bShowMapTools;
        /// <summary>
        /// The pointer mode named on btnPointerMode. It is updated on every mode change except a
        /// switch to Select, so while Select is active it still names the mode to return to.
        /// </summary>
        private IMapControlPointerMode displayPointerMode;
        /// <summary>
        /// The activity whose markers are shown. ShowRoute, ShowMarkers and ClearAll set it to
        /// null, which turns RefreshLapMarkers into a no-op.
        /// </summary>
        private IActivity activity;
        /// <summary>
        /// True while the shown route has no bounds. In that state RefreshAddRouteMode hides the
        /// map and every tool except btnPointerMode, which becomes an Add Route button.
        /// </summary>
        private bool bAddRouteMode;

        /// <summary>
        /// Disposes the designer container, and with it the tooltip created against it, before the
        /// base control disposes its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the toolbar and map in designer style. The toolbar is 23 pixels high and its
        /// buttons are 21 by 21, except the 94-pixel pointer-mode button at x 0. Select mode sits
        /// at 97 and delete at 124; from 173 to 301 follow lap type, refresh, save, center, zoom
        /// out and zoom in, all anchored right. Panel and map both start at the origin and overlap;
        /// their final bounds come from RefreshMapToolBounds. Delete is created hidden, and save,
        /// refresh, center and the zoom buttons start disabled.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoutePanel));
            panelMapTools = new System.Windows.Forms.Panel();
            btnShowLapType = new DravoVanSoftware.Common.Visuals.Button();
            btnSave = new DravoVanSoftware.Common.Visuals.Button();
            btnDelete = new DravoVanSoftware.Common.Visuals.Button();
            btnSelectMode = new DravoVanSoftware.Common.Visuals.Button();
            btnPointerMode = new DravoVanSoftware.Common.Visuals.Button();
            btnRefresh = new DravoVanSoftware.Common.Visuals.Button();
            btnCenter = new DravoVanSoftware.Common.Visuals.Button();
            btnZoomOut = new DravoVanSoftware.Common.Visuals.Button();
            btnZoomIn = new DravoVanSoftware.Common.Visuals.Button();
            mapRoute = new MapControl();
            toolTip = new System.Windows.Forms.ToolTip(components);
            panelMapTools.SuspendLayout();
            SuspendLayout();
            // 
            // panelMapTools
            // 
            panelMapTools.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panelMapTools.Controls.Add(btnShowLapType);
            panelMapTools.Controls.Add(btnSave);
            panelMapTools.Controls.Add(btnDelete);
            panelMapTools.Controls.Add(btnSelectMode);
            panelMapTools.Controls.Add(btnPointerMode);
            panelMapTools.Controls.Add(btnRefresh);
            panelMapTools.Controls.Add(btnCenter);
            panelMapTools.Controls.Add(btnZoomOut);
            panelMapTools.Controls.Add(btnZoomIn);
            panelMapTools.Location = new Point(0, 0);
            panelMapTools.Name = "panelMapTools";
            panelMapTools.Size = new Size(325, 23);
            panelMapTools.TabIndex = 25;
            panelMapTools.Visible = false;
            // 
            // btnShowLapType
            // 
            btnShowLapType.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnShowLapType.BackColor = Color.Transparent;
            btnShowLapType.BorderColor = Color.FromArgb(100, 40, 50, 120);
            btnShowLapType.CenterImage = Resources.Image_16_SelectLapMarkerType;
            btnShowLapType.DialogResult = DialogResult.None;
            btnShowLapType.HyperlinkStyle = false;
            btnShowLapType.ImageMargin = 2;
            btnShowLapType.LeftImage = null;
            btnShowLapType.Location = new Point(173, 0);
            btnShowLapType.Name = "btnShowLapType";
            btnShowLapType.PushStyle = true;
            btnShowLapType.RightImage = null;
            btnShowLapType.Size = new Size(21, 21);
            btnShowLapType.TabIndex = 3;
            btnShowLapType.TextAlign = StringAlignment.Center;
            btnShowLapType.TextLeftMargin = 2;
            btnShowLapType.TextRightMargin = 2;
            // 
            // btnSave
            // 
            btnSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSave.BackColor = Color.Transparent;
            btnSave.BorderColor = Color.FromArgb(100, 40, 50, 120);
            btnSave.CenterImage = null;
            btnSave.DialogResult = DialogResult.None;
            btnSave.Enabled = false;
            btnSave.HyperlinkStyle = false;
            btnSave.ImageMargin = 2;
            btnSave.LeftImage = null;
            btnSave.Location = new Point(227, 0);
            btnSave.Name = "btnSave";
            btnSave.PushStyle = true;
            btnSave.RightImage = null;
            btnSave.Size = new Size(21, 21);
            btnSave.TabIndex = 5;
            btnSave.TextAlign = StringAlignment.Center;
            btnSave.TextLeftMargin = 2;
            btnSave.TextRightMargin = 2;
            // 
            // btnDelete
            // 
            btnDelete.BackColor = Color.Transparent;
            btnDelete.BorderColor = Color.FromArgb(100, 40, 50, 120);
            btnDelete.CenterImage = null;
            btnDelete.DialogResult = DialogResult.None;
            btnDelete.HyperlinkStyle = false;
            btnDelete.ImageMargin = 2;
            btnDelete.LeftImage = null;
            btnDelete.Location = new Point(124, 0);
            btnDelete.Name = "btnDelete";
            btnDelete.PushStyle = true;
            btnDelete.RightImage = null;
            btnDelete.Size = new Size(21, 21);
            btnDelete.TabIndex = 2;
            btnDelete.TextAlign = StringAlignment.Center;
            btnDelete.TextLeftMargin = 2;
            btnDelete.TextRightMargin = 2;
            btnDelete.Visible = false;
            // 
            // btnSelectMode
            // 
            btnSelectMode.BackColor = Color.Transparent;
            btnSelectMode.BorderColor = Color.FromArgb(100, 40, 50, 120);
            btnSelectMode.CenterImage = Resources.Image_16_MapPointerSelect;
            btnSelectMode.DialogResult = DialogResult.None;
            btnSelectMode.HyperlinkStyle = false;
            btnSelectMode.ImageMargin = 2;
            btnSelectMode.LeftImage = null;
            btnSelectMode.Location = new Point(97, 0);
            btnSelectMode.Name = "btnSelectMode";
            btnSelectMode.PushStyle = true;
            btnSelectMode.RightImage = null;
            btnSelectMode.Size = new Size(21, 21);
            btnSelectMode.TabIndex = 1;
            btnSelectMode.TextAlign = StringAlignment.Center;
            btnSelectMode.TextLeftMargin = 2;
            btnSelectMode.TextRightMargin = 2;
            // 
            // btnPointerMode
            // 
            btnPointerMode.BackColor = Color.Transparent;
            btnPointerMode.BorderColor = Color.FromArgb(100, 40, 50, 120);
            btnPointerMode.CenterImage = null;
            btnPointerMode.DialogResult = DialogResult.None;
            btnPointerMode.HyperlinkStyle = false;
            btnPointerMode.ImageMargin = 2;
            btnPointerMode.LeftImage = null;
            btnPointerMode.Location = new Point(0, 0);
            btnPointerMode.Name = "btnPointerMode";
            btnPointerMode.PushStyle = true;
            btnPointerMode.RightImage = null;
            btnPointerMode.Size = new Size(94, 21);
            btnPointerMode.TabIndex = 0;
            btnPointerMode.TextAlign = StringAlignment.Near;
            btnPointerMode.TextLeftMargin = 2;
            btnPointerMode.TextRightMargin = 2;
            // 
            // btnRefresh
            // 
            btnRefresh.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnRefresh.BackColor = Color.Transparent;
            btnRefresh.BorderColor = Color.FromArgb(100, 40, 50, 120);
            btnRefresh.CenterImage = null;
            btnRefresh.DialogResult = DialogResult.None;
            btnRefresh.Enabled = false;
            btnRefresh.HyperlinkStyle = false;
            btnRefresh.ImageMargin = 2;
            btnRefresh.LeftImage = null;
            btnRefresh.Location = new Point(200, 0);
            btnRefresh.Name = "btnRefresh";
            btnRefresh.PushStyle = true;
            btnRefresh.RightImage = null;
            btnRefresh.Size = new Size(21, 21);
            btnRefresh.TabIndex = 4;
            btnRefresh.TextAlign = StringAlignment.Center;
            btnRefresh.TextLeftMargin = 2;
            btnRefresh.TextRightMargin = 2;
            // 
            // btnCenter
            // 
            btnCenter.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnCenter.BackColor = Color.Transparent;
            btnCenter.BorderColor = Color.FromArgb(100, 40, 50, 120);
            btnCenter.CenterImage = Resources.Image_16_CenterMap;
            btnCenter.DialogResult = DialogResult.None;
            btnCenter.Enabled = false;
            btnCenter.HyperlinkStyle = false;
            btnCenter.ImageMargin = 2;
            btnCenter.LeftImage = null;
            btnCenter.Location = new Point(254, 0);
            btnCenter.Name = "btnCenter";
            btnCenter.PushStyle = true;
            btnCenter.RightImage = null;
            btnCenter.Size = new Size(21, 21);
            btnCenter.TabIndex = 6;
            btnCenter.TextAlign = StringAlignment.Center;
            btnCenter.TextLeftMargin = 2;
            btnCenter.TextRightMargin = 2;
            // 
            // btnZoomOut
            // 
            btnZoomOut.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnZoomOut.BackColor = Color.Transparent;
            btnZoomOut.BorderColor = Color.FromArgb(100, 40, 50, 120);
            btnZoomOut.CenterImage = Resources.Image_16_ZoomOut;
            btnZoomOut.DialogResult = DialogResult.None;
            btnZoomOut.Enabled = false;
            btnZoomOut.HyperlinkStyle = false;
            btnZoomOut.ImageMargin = 2;
            btnZoomOut.LeftImage = null;
            btnZoomOut.Location = new Point(278, 0);
            btnZoomOut.Name = "btnZoomOut";
            btnZoomOut.PushStyle = true;
            btnZoomOut.RightImage = null;
            btnZoomOut.Size = new Size(21, 21);
            btnZoomOut.TabIndex = 7;
            btnZoomOut.TextAlign = StringAlignment.Center;
            btnZoomOut.TextLeftMargin = 2;
            btnZoomOut.TextRightMargin = 2;
            // 
            // btnZoomIn
            // 
            btnZoomIn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnZoomIn.BackColor = Color.Transparent;
            btnZoomIn.BorderColor = Color.FromArgb(100, 40, 50, 120);
            btnZoomIn.CenterImage = Resources.Image_16_ZoomIn;
            btnZoomIn.DialogResult = DialogResult.None;
            btnZoomIn.Enabled = false;
            btnZoomIn.HyperlinkStyle = false;
            btnZoomIn.ImageMargin = 2;
            btnZoomIn.LeftImage = null;
            btnZoomIn.Location = new Point(301, 0);
            btnZoomIn.Name = "btnZoomIn";
            btnZoomIn.PushStyle = true;
            btnZoomIn.RightImage = null;
            btnZoomIn.Size = new Size(21, 21);
            btnZoomIn.TabIndex = 8;
            btnZoomIn.TextAlign = StringAlignment.Center;
            btnZoomIn.TextLeftMargin = 2;
            btnZoomIn.TextRightMargin = 2;
            // 
            // mapRoute
            // 
            mapRoute.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            mapRoute.BackColor = Color.Transparent;
            mapRoute.Border = (ControlBorder.Style)5;
            mapRoute.Location = new Point(0, 0);
            mapRoute.Name = "mapRoute";
            mapRoute.Size = new Size(325, 233);
            mapRoute.TabIndex = 24;
            // 
            // RoutePanel
            // 
            BackColor = Color.Transparent;
            Controls.Add(panelMapTools);
            Controls.Add(mapRoute);
            Name = "RoutePanel";
            Size = new Size(325, 233);
            panelMapTools.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Base for the suggested file name in the save dialog. ShowRoute and ShowMarkers overwrite
        /// it; until one of them runs, the initial value is used.
        /// </summary>
        private string routeName = "1";
        /// <summary>
        /// The region shown when the user leaves add-route mode through btnPointerMode.
        /// AddRouteBounds falls back to these same corner values when given null.
        /// </summary>
        private IGPSBounds addRouteBounds = new GPSBounds(new GPSLocation(60, -60), new GPSLocation(-60, 60));

        /// <summary>
        /// Wires the toolbar, applies the user's units and route display settings to the map, and
        /// starts in Explore mode. Map event handlers are attached only after EndUpdate, so the
        /// initial pointer-mode assignment does not reach mapRoute_PointerModeChanged. That is why
        /// displayPointerMode and the buttons are set by hand at the end.
        /// </summary>
        public RoutePanel()
        {
            InitializeComponent();

            // These three buttons take their images from the shared resources here rather than in
            // InitializeComponent.
            btnSave.CenterImage = CommonResources.Images.Save16;
            btnDelete.CenterImage = CommonResources.Images.Delete16;
            btnRefresh.CenterImage = CommonResources.Images.Refresh16;
            btnDelete.Visible = false;
            btnPointerMode.Click += new EventHandler(btnPointerMode_Click);
            btnSelectMode.Click += new EventHandler(btnSelectMode_Click);
            btnDelete.Click += new EventHandler(btnDelete_Click);
            btnShowLapType.Click += new EventHandler(btnShowLapType_Click);
            btnRefresh.Click += new EventHandler(btnRefresh_Click);
            btnSave.Click += new EventHandler(btnSave_Click);
            btnCenter.Click += new EventHandler(btnCenter_Click);
            btnZoomIn.Click += new EventHandler(btnZoomIn_Click);
            btnZoomOut.Click += new EventHandler(btnZoomOut_Click);

            try
            {
                // Batches the unit, layer and pointer-mode changes into one update. The finally
                // block guarantees EndUpdate even if reading preferences or building layers
                // throws.
                mapRoute.BeginUpdate();
                
                // Without an application instance (for example when hosted by a designer), the map
                // keeps its defaults and no preference subscription is made.
                if (Application.Instance != null)
                {
                    // Update units to current user settings
                    preferences = Application.Instance.SystemPreferences;
                    // Subscribe before copying the values, so a change raised after this point is
                    // passed on by preferences_PropertyChanged.
                    preferences.PropertyChanged += preferences_PropertyChanged;
                    mapRoute.DistanceUnits = preferences.DistanceUnits;
                    mapRoute.ElevationUnits = preferences.ElevationUnits;
                    mapRoute.GPSLocationUnits = preferences.GPSLocationUnits;

                    // Set route display settings from user preferences
                    mapRoute.GPSRoutes.RouteDisplayOptions.RouteSettings = preferences.RouteSettings;

                    // Set lat/lon lines display settings from user preferences
                    mapRoute.LatLonLines.ShowLines = preferences.RouteSettings.ShowLatLonLines;
                    // Lat/lon line colour and width are copied one by one, matching the separate
                    // property names that preferences_PropertyChanged reacts to.
                    mapRoute.LatLonLines.LineColor = preferences.RouteSettings.LatLonLineColor;
                    mapRoute.LatLonLines.LineWidth = preferences.RouteSettings.LatLonLineWidth;
                }

                // Set map layers for all installed map providers
                mapRoute.Layers = MapProviderManager.Instance.AllMapLayers(mapRoute);

                // Default mode is explore
                mapRoute.PointerMode = mapRoute.PointerModes.Explore;
            }
            finally
            {
                mapRoute.EndUpdate();
            }

            // Attached after EndUpdate, so none of the settings above reach these handlers.
            mapRoute.MouseDoubleClick += new MouseEventHandler(mapRoute_MouseDoubleClick);
            mapRoute.DownloadStatusChanged += new EventHandler(mapRoute_DownloadStatusChanged);
            mapRoute.PointerModeChanged += new EventHandler(mapRoute_PointerModeChanged);
            mapRoute.RouteModified += new EventHandler(mapRoute_RouteModified);
            mapRoute.SelectedChanged += new EventHandler(mapRoute_SelectedChanged);

            // Seeds the non-Select mode from the Explore mode set above, because
            // PointerModeChanged was not yet hooked when it was assigned.
            displayPointerMode = mapRoute.PointerMode;
            RefreshPointerModeButtons();
        }

        /// <summary>
        /// Toggles the toolbar. Only a real change calls RefreshMapToolBounds, so setting the same
        /// value again does not re-lay out the control.
        /// </summary>
        public bool ShowMapTools
        {
            get
            {
                return bShowMapTools;
            }
            set
            {
                if (bShowMapTools != value)
                {
                    bShowMapTools = value;
                    RefreshMapToolBounds();
                }
            }
        }

        /// <summary>
        /// Passed straight through to the map; hidden from the designer so it is never serialized.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IMapProvider MapProvider
        {
            get
            {
                return mapRoute.MapProvider;
            }
            set
            {
                mapRoute.MapProvider = value;
            }
        }

        /// <summary>
        /// Read-only pass-through of the map's MapProviderNone value.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IMapProvider MapProviderNone
        {
            get
            {
                return mapRoute.MapProviderNone;
            }
        }

        /// <summary>
        /// The route currently loaded into the map. It is null after ClearAll or ShowMarkers.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGPSRoute GPSRoute
        {
            get
            {
                return mapRoute.GPSRoute;
            }
        }

        /// <summary>
        /// Write-only. It hands the info text provider to the map's GPS route layer.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSRoutes.IInfoTextProvider InfoProvider
        {
            set
            {
                mapRoute.GPSRoutes.InfoProvider = value;
            }
        }

        /// <summary>
        /// Write-only. A null value restores the same default corners the field starts with, so
        /// btnPointerMode_Click always has bounds to navigate to.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGPSBounds AddRouteBounds
        {
            set
            {
                if (value == null)
                {
                    value = new GPSBounds(new GPSLocation(60, -60), new GPSLocation(-60, 60));
                }

                addRouteBounds = value;
            }
        }

        /// <summary>
        /// Reads and replaces the map's selection. mapRoute_SelectedChanged then refreshes the
        /// delete button and raises SelectedChanged.
        /// </summary>
        public ICollection<IMapControlObject> Selected
        {
            get
            {
                return mapRoute.Selected;
            }
            set
            {
                mapRoute.Selected = value;
            }
        }

        public IMapControlObject Highlight
        {
            get
            {
                return mapRoute.Highlight;
            }
        }

        /// <summary>
        /// Raised, with this panel as sender, whenever the map reports a download status change.
        /// </summary>
        public event EventHandler DownloadStatusChanged;
 
        /// <summary>
        /// Raised, with this panel as sender, when the map reports that the route was edited.
        /// </summary>
        public event EventHandler RouteModified;

        /// <summary>
        /// Raised after the delete button's state is updated. The sender is the map control, not
        /// this panel.
        /// </summary>
        public event EventHandler SelectedChanged;

        /// <summary>
        /// Re-raises the map's mouse double-click, with this panel as sender and the original mouse
        /// arguments.
        /// </summary>
        public event MouseEventHandler RouteMouseDoubleClick;

        /// <summary>
        /// Stores the theme for later popups and dialogs and passes it to the map. The pointer-mode
        /// button is recoloured here because it is the only toolbar button that shows text.
        /// </summary>
        public void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            mapRoute.ThemeChanged(visualTheme);
            btnPointerMode.ForeColor = visualTheme.ControlText;
        }

        /// <summary>
        /// Resets the tooltips and rebuilds the context menu so their texts come from the current
        /// resources. The context menu is rebuilt only while the map has a location.
        /// </summary>
        public void UICultureChanged(CultureInfo culture)
        {
            toolTip.SetToolTip(btnSelectMode, mapRoute.PointerModes.Select.Name);
            toolTip.SetToolTip(btnShowLapType, CommonResources.Text.LabelSplits);
            toolTip.SetToolTip(btnRefresh, CommonResources.Text.ActionRefresh);
            toolTip.SetToolTip(btnSave, Resources.Common_Action_SaveImage);
            toolTip.SetToolTip(btnCenter, Resources.Common_Action_FitToWindow);
            toolTip.SetToolTip(btnZoomIn, CommonResources.Text.ActionZoomIn);
            toolTip.SetToolTip(btnZoomOut, CommonResources.Text.ActionZoomOut);
            RefreshContextMenu();
        }

        /// <summary>
        /// Empties the map and leaves add-route mode. Activity, route, markers and location are
        /// cleared in one update, and then the toolbar and context menu are recomputed from the
        /// emptied map.
        /// </summary>
        public void ClearAll()
        {
            activity = null;
            try
            {
                mapRoute.BeginUpdate();
                mapRoute.GPSRoute = null;
                mapRoute.GPSRoutes.AllowAddRoute = false;
                mapRoute.GPSMarkers.Markers = null;
                mapRoute.GPSLocation = null;
            }
            finally
            {
                mapRoute.EndUpdate();
            }

            // Cleared before RefreshAddRouteMode so the map and tools become visible again even if
            // the previous route had no bounds.
            bAddRouteMode = false;
            RefreshAddRouteMode();
            RefreshButtons();
            RefreshContextMenu();
        }

        /// <summary>
        /// Shows an activity's route with its markers. The view is moved only when a different
        /// activity object is passed, so re-showing the same activity (for example after a lap
        /// change) keeps the user's current pan and zoom.
        /// </summary>
        public void ShowActivity(IActivity activity, string name)
        {
            // A reference comparison of interface values. A null current activity differs from any
            // real activity, so the first call always navigates.
            bool bNavigate = (this.activity != activity);
            this.activity = activity;

            // The activity must not be null: its GPSRoute and markers are read here without a
            // check.
            ShowRoute(activity.GPSRoute, GetLapMapMarkers(activity), name, bNavigate);
        }

        /// <summary>
        /// Builds the marker list in this order: pause markers, then a start marker, one marker for
        /// each finished lap, and finally a finish marker unless the last lap already supplied the
        /// finish flag. For example, with three recorded laps that all have end times and stopped
        /// markers off, the list is start, lap 1, lap 2, and lap 3 drawn with the finish image.
        /// </summary>
        private IList<IMapMarker> GetLapMapMarkers(IActivity activity)
        {
            // Get lap info
            ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
            IList<LapDetailInfo> laps = new List<LapDetailInfo>();
            // When lap markers are switched off, laps stays an empty list, and only pause, start
            // and finish markers are produced.
            if (RoutesPlugin.Instance.Preferences.RouteControl.ShowLapMarkersOnRoute)
            {
                // A lap kind other than these three also leaves laps empty.
                switch (Application.Instance.DisplayOptions.SelectedLapsType.Kind)
                {
                    case ActivityLapsType.LapKind.Recorded:
                        laps = info.RecordedLapDetailInfo;
                        break;
                    case ActivityLapsType.LapKind.Distance:
                        laps = info.DistanceLapDetailInfo(Application.Instance.DisplayOptions.SelectedLapsType.DistanceMeters);
                        break;
                    case ActivityLapsType.LapKind.CustomDistance:
                        laps = info.CustomDistanceLapDetailInfo;
                        break;
                }
            }

            // Pause markers are added even when the activity has no GPS points; their GPSLocation
            // then returns null.
            IList<IMapMarker> markers = new List<IMapMarker>();
            if (Application.Instance.SystemPreferences.RouteSettings.ShowStoppedMarkers)
            {
                foreach (IValueRange<DateTime> pause in info.NonMovingTimes)
                {
                    markers.Add(new PauseMarker(activity, pause));
                }
            }
            // Start, lap and finish markers need at least one route point. Otherwise only pause
            // markers are returned.
            if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
            {
                markers.Add(new StartMarker(activity));

                // Records whether the list's last lap was emitted with the finish image, which
                // makes a separate FinishMarker unnecessary.
                bool bLastLap = false;
                foreach (LapDetailInfo lap in laps)
                {
                    // Laps whose end time is DateTime.MinValue are skipped. If the last lap is one
                    // of them, bLastLap stays false and a FinishMarker is added instead.
                    if (lap.EndTime != DateTime.MinValue)
                    {
                        Image lapImage = LapMarkers.Instance.GetMarkerForLap(lap.LapNumber);

                        // Compares against the last entry of the list, so only the final lap is
                        // given the finish image, whatever its lap number.
                        if (lap == laps[laps.Count - 1])
                        {
                            // Show finish flag for the last lap
                            bLastLap = true;
                            lapImage = Resources.Image_16_LapFinish;
                        }
                        markers.Add(new LapMarker(activity, lap, lapImage));
                    }
                }

                // An empty lap list, or one whose last lap was skipped, ends here with a
                // FinishMarker at the last route point.
                if (!bLastLap)
                {
                    markers.Add(new FinishMarker(activity));
                }
            }

            return markers;
        }

        /// <summary>
        /// Shows a route with no markers and no activity. The view moves only if the route object
        /// differs from the one already loaded.
        /// </summary>
        public void ShowRoute(IGPSRoute route, string name)
        {
            activity = null;
            // Clearing activity first makes RefreshLapMarkers ignore this route.
            ShowRoute(route, null, name, (mapRoute.GPSRoute != route));
        }

        /// <summary>
        /// Loads a route and optional markers into the map in one update, then refreshes the
        /// toolbar and context menu. Add-route mode follows from whether the route yields any
        /// bounds, whether or not navigation happens.
        /// </summary>
        private void ShowRoute(IGPSRoute route, IList<IMapMarker> markers, string name, bool bNavigate)
        {
            try
            {
                // Stored before the map update so a later save suggests this name.
                routeName = name;
                mapRoute.BeginUpdate();
                mapRoute.GPSRoute = route;
                mapRoute.GPSRoutes.AllowAddRoute = true;
                // Null for plain routes, which removes any activity markers left over from an
                // earlier call.
                mapRoute.GPSMarkers.Markers = markers;

                IGPSBounds bounds = GPSBounds.FromGPSRoute(route);
                // No bounds means there is nothing to show, so the panel switches to the Add Route
                // prompt.
                bAddRouteMode = (bounds == null);

                // When navigation is skipped the view stays where it was, even if the new route
                // lies elsewhere.
                if (bNavigate)
                {
                    if (bounds != null)
                    {
                        mapRoute.NavigateTo(bounds.NorthWest, bounds.SouthEast, 0);
                    }
                    else
                    {
                        // With no bounds the map location is cleared, and RefreshButtons then
                        // disables the location-dependent tools.
                        mapRoute.GPSLocation = null;
                    }
                }
            }
            finally
            {
                mapRoute.EndUpdate();
            }

            // Runs after EndUpdate, so these refreshes read the map's final GPSLocation.
            RefreshAddRouteMode();
            RefreshButtons();
            RefreshContextMenu();
        }

        /// <summary>
        /// Shows only markers, and fits the view to all of their locations. The markers argument
        /// must not be null, because it is enumerated directly. AllowAddRoute keeps the value from
        /// the previous call.
        /// </summary>
        public void ShowMarkers(IList<IMapMarker> markers, string name)
        {
            activity = null;
            try
            {
                routeName = name;
                mapRoute.BeginUpdate();
                mapRoute.GPSRoute = null;
                mapRoute.GPSMarkers.Markers = markers;

                // Collects each marker's location so one bounding box can cover them all.
                IList<IGPSLocation> locations = new List<IGPSLocation>();
                foreach (IMapMarker marker in markers)
                {
                    locations.Add(marker.GPSLocation);
                }
                // When GPSBounds.FromGPSLocations returns null, the location is cleared below
                // rather than navigating.
                IGPSBounds bounds = GPSBounds.FromGPSLocations(locations);
                if (bounds != null)
                {
                    // The third argument is 1.5 here, while routes use 0 and leaving add-route
                    // mode uses 8.
                    mapRoute.NavigateTo(bounds.NorthWest, bounds.SouthEast, 1.5);
                }
                else
                {
                    mapRoute.GPSLocation = null;
                }
            }
            finally
            {
                mapRoute.EndUpdate();
            }

            // Markers never trigger add-route mode, whatever route was shown before.
            bAddRouteMode = false;
            RefreshAddRouteMode();
            RefreshButtons();
            RefreshContextMenu();
        }

        /// <summary>
        /// Rebuilds the activity's markers from the current lap and stopped-marker settings without
        /// moving the view. It does nothing once a bare route or markers have replaced the
        /// activity.
        /// </summary>
        public void RefreshLapMarkers()
        {
            if (activity != null)
            {
                mapRoute.GPSMarkers.Markers = GetLapMapMarkers(activity);
            }
        }

        public void SetFocusToMapControl()
        {
            mapRoute.Focus();
        }

        public void FitRouteToWindow()
        {
            mapRoute.FitToWindow();
        }

        /// <summary>
        /// Forwards the distance ranges to the route layer, which highlights them and zooms to them
        /// when asked.
        /// </summary>
        public void SetSelectionDistanceMeters(IList<ValueRange<float>> actualDistances, bool bZoomToSelection)
        {
            mapRoute.GPSRoutes.SetSelectionDistanceMeters(actualDistances, bZoomToSelection);
        }

        /// <summary>
        /// Re-lays out the toolbar and map when the control becomes visible, because its size may
        /// have changed while hidden.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            RefreshMapToolBounds();
        }

        /// <summary>
        /// Keeps the toolbar at full width and the map filling the rest of the control.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RefreshMapToolBounds();
        }

        /// <summary>
        /// Pushes each changed preference into the matching map setting; names not listed are
        /// ignored. The route-settings group reassigns the whole RouteSettings object. A
        /// ShowStoppedMarkers change does not rebuild the pause markers, which are only recreated
        /// by GetLapMapMarkers.
        /// </summary>
        private void preferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Refresh displayed values if system preferences have changed
            if (e.PropertyName == Data.Settings.SystemPreferences.PropertyName.DistanceUnits)
            {
                mapRoute.DistanceUnits = preferences.DistanceUnits;
            }
            else if (e.PropertyName == Data.Settings.SystemPreferences.PropertyName.ElevationUnits)
            {
                mapRoute.ElevationUnits = preferences.ElevationUnits;
            }
            else if (e.PropertyName == Data.Settings.SystemPreferences.PropertyName.GPSLocationUnits)
            {
                mapRoute.GPSLocationUnits = preferences.GPSLocationUnits;
            }
            else if (e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_RouteColor
                || e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_RouteSelectedColor
                || e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_RouteWidth
                || e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_ShowRouteArrows
                || e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_MarkerShape
                || e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_MarkerSize
                || e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_MarkerColor
                || e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_ShowGPSPoints
                || e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_MarkerDetails
                || e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_LapMarkerDetails
                || e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_ShowStoppedMarkers)
            {
                // The same object is reassigned so the route layer picks up any of the grouped
                // display changes at once.
                mapRoute.GPSRoutes.RouteDisplayOptions.RouteSettings = preferences.RouteSettings;
            }
            else if (e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_ShowLatLonLines)
            {
                // Lat/lon line settings are applied one by one, matching how the constructor
                // copies them.
                mapRoute.LatLonLines.ShowLines = preferences.RouteSettings.ShowLatLonLines;
            }
            else if (e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_LatLonLineColor)
            {
                mapRoute.LatLonLines.LineColor = preferences.RouteSettings.LatLonLineColor;
            }
            else if (e.PropertyName == Data.Settings.SystemPreferences.PropertyName.RouteSettings_LatLonLineWidth)
            {
                mapRoute.LatLonLines.LineWidth = preferences.RouteSettings.LatLonLineWidth;
            }
        }

        /// <summary>
        /// Works in three ways. In add-route mode it switches to Edit and shows the default
        /// add-route area. In Select mode it returns to the remembered mode. Otherwise it opens a
        /// drop-down of modes under the button.
        /// </summary>
        private void btnPointerMode_Click(object sender, EventArgs e)
        {
            // If currently in Add Route mode, just switch directly to Edit mode
            if (bAddRouteMode)
            {
                // The flag is cleared first so RefreshAddRouteMode restores the map and tools.
                bAddRouteMode = false;
                displayPointerMode = mapRoute.PointerModes.Edit;
                mapRoute.PointerMode = displayPointerMode;
                // Shows the stored add-route area with 8 as the third argument, so the user has
                // somewhere to start drawing.
                mapRoute.NavigateTo(addRouteBounds.NorthWest, addRouteBounds.SouthEast, 8);

                RefreshAddRouteMode();
                RefreshButtons();
                mapRoute.Focus();

                return;
            }

            // Select is treated as a temporary mode laid over the remembered one, so this button
            // leaves it instead of opening the menu.
            bool bInSelectMode = (mapRoute.PointerMode == mapRoute.PointerModes.Select);

            // If we're already in Select mode, switch back to the real edit mode
            if (bInSelectMode)
            {
                // mapRoute_PointerModeChanged then updates the buttons.
                mapRoute.PointerMode = displayPointerMode;
                return;
            }

            // Prepare a menu
            IMapControlPointerMode[] pointerModes = mapRoute.PointerModes.AllModes;
            // A new menu is built on each click, so the checked item always matches
            // displayPointerMode.
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.ShowCheckMargin = false;
            // Uses the stored theme; it is null if ThemeChanged has not yet been called.
            ThemedToolStripRenderer renderer = new ThemedToolStripRenderer(theme);
            renderer.ShowRowSelectedWhenChecked = true;
            menu.Renderer = renderer;

            // Select mode is left out because it has its own toggle button.
            foreach (IMapControlPointerMode mode in pointerModes)
            {
                // Skip "Select" mode - that's special
                if (mode == mapRoute.PointerModes.Select)
                {
                    continue;
                }

                ToolStripMenuItem item = new ToolStripMenuItem(mode.Name, null, new EventHandler(pointerModeMenu_Select));
                item.Tag = mode;
                item.Image = mode.ToolImage;
                // Only the remembered mode is checked. The renderer highlights checked rows, since
                // the check margin is hidden.
                item.Checked = (displayPointerMode == mode);
                menu.Items.Add(item);
            }

            // Opens just under the button. Its position is turned into screen coordinates from its
            // parent panel's client coordinates.
            menu.Show(btnPointerMode.Parent.PointToScreen(new Point(btnPointerMode.Left, btnPointerMode.Bottom)));
        }

        /// <summary>
        /// Handles a pick from the pointer-mode menu. The chosen mode comes from the item's Tag,
        /// and mapRoute_PointerModeChanged then updates displayPointerMode and the buttons.
        /// </summary>
        private void pointerModeMenu_Select(object sender, EventArgs e)
        {
            // The pointer mode is in the Tag field of the menu item
            if (sender is ToolStripItem)
            {
                ToolStripItem item = (ToolStripItem)sender;
                if (item.Tag is IMapControlPointerMode)
                {
                    // Items without a mode Tag change nothing, but focus still returns to the map.
                    mapRoute.PointerMode = (IMapControlPointerMode)item.Tag;
                }
            }

            mapRoute.Focus();
        }

        /// <summary>
        /// Switches Select on and off. Leaving Select returns to displayPointerMode, which
        /// PointerModeChanged never overwrites with Select.
        /// </summary>
        private void btnSelectMode_Click(object sender, EventArgs e)
        {
            bool bInSelectMode = (mapRoute.PointerMode == mapRoute.PointerModes.Select);

            // If we're already in Select mode, switch back to the real edit mode
            if (bInSelectMode)
            {
                mapRoute.PointerMode = displayPointerMode;
            }
            else
            {
                mapRoute.PointerMode = mapRoute.PointerModes.Select;
            }

            mapRoute.Focus();
        }

        /// <summary>
        /// Focuses the map before deleting, so the map handles the delete as the active control.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            mapRoute.Focus();
            mapRoute.DeleteSelectedItems();
        }

        /// <summary>
        /// Opens the splits popup with the current settings. The popup's none flag is the inverse
        /// of ShowLapMarkersOnRoute. The callback only writes the choice back to the preferences;
        /// the markers are rebuilt by RefreshLapMarkers, not here.
        /// </summary>
        private void btnShowLapType_Click(object sender, EventArgs e)
        {
            SplitsMarkerPopup.OpenPopup(theme, btnShowLapType,
                !RoutesPlugin.Instance.Preferences.RouteControl.ShowLapMarkersOnRoute,
                Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType,
                delegate(bool none, ActivityLapsType lapType)
                {
                    // Stored inverted again, so choosing none turns lap markers off.
                    RoutesPlugin.Instance.Preferences.RouteControl.ShowLapMarkersOnRoute = !none;
                    Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedLapsType = lapType;
                });
        }

        /// <summary>
        /// Reloads the visible map area and returns keyboard focus to the map.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            mapRoute.RefetchVisibleArea();
            mapRoute.Focus();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveToImage();
        }

        private void btnCenter_Click(object sender, EventArgs e)
        {
            mapRoute.FitToWindow();
            mapRoute.Focus();
        }

        private void btnZoomIn_Click(object sender, EventArgs e)
        {
            mapRoute.ZoomIn();
            mapRoute.Focus();
        }

        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            mapRoute.ZoomOut();
            mapRoute.Focus();
        }

        /// <summary>
        /// Re-raises map events as panel events. Each handler checks for subscribers first, because
        /// raising an event with no handlers would throw.
        /// </summary>
        private void mapRoute_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (RouteMouseDoubleClick != null)
            {
                RouteMouseDoubleClick(this, e);
            }
        }

        private void mapRoute_DownloadStatusChanged(object sender, EventArgs e)
        {
            if (DownloadStatusChanged != null)
            {
                DownloadStatusChanged(this, e);
            }
        }

        /// <summary>
        /// Records the new mode unless it is Select, then refreshes the pointer buttons and the
        /// delete button. For example, with the mode sequence Edit, Select, Edit,
        /// displayPointerMode stays Edit throughout.
        /// </summary>
        private void mapRoute_PointerModeChanged(object sender, EventArgs e)
        {
            bool bInSelectMode = (mapRoute.PointerMode == mapRoute.PointerModes.Select);

            // If we're in Select mode, continue to show the last Edit mode
            if (!bInSelectMode)
            {
                displayPointerMode = mapRoute.PointerMode;
            }

            // Pointer buttons first, so the delete button's Edit check sees the updated
            // displayPointerMode.
            RefreshPointerModeButtons();
            RefreshEditModeButtons();
        }

        private void mapRoute_RouteModified(object sender, EventArgs e)
        {
            if (RouteModified != null)
            {
                RouteModified(this, e);
            }
        }

        /// <summary>
        /// Refreshes the delete button before subscribers run, so they see its state for the new
        /// selection.
        /// </summary>
        private void mapRoute_SelectedChanged(object sender, EventArgs e)
        {
            RefreshEditModeButtons();
            if (SelectedChanged != null)
            {
                // Passes the original sender on, unlike the other forwarded events.
                SelectedChanged(sender, e);
            }
        }

        /// <summary>
        /// Context menu actions built by RefreshContextMenu, each calling the same operation as the
        /// matching toolbar button.
        /// </summary>
        private void mapRoute_ContextMenu_Refresh(object sender, EventArgs e)
        {
            mapRoute.RefetchVisibleArea();
        }

        private void mapRoute_ContextMenu_FitToWindow(object sender, EventArgs e)
        {
            FitRouteToWindow();
        }

        private void mapRoute_ContextMenu_SaveImage(object sender, EventArgs e)
        {
            SaveToImage();
        }

        private void mapRoute_ContextMenu_Copy(object sender, EventArgs e)
        {
            CopyToClipboard();
        }

        /// <summary>
        /// The toolbar always spans the width at 23 pixels high. For a 325 by 233 control with
        /// tools shown, the map gets the rectangle 0,23 sized 325 by 210; with tools hidden it
        /// covers 325 by 233.
        /// </summary>
        private void RefreshMapToolBounds()
        {
            // Set in both branches, so the hidden toolbar is already sized for the next time it is
            // shown.
            panelMapTools.Bounds = new Rectangle(0, 0, Width, 23);
            if (bShowMapTools)
            {
                mapRoute.Bounds = new Rectangle(0, panelMapTools.Bottom, Width, Height - panelMapTools.Bottom);
                panelMapTools.Visible = true;
            }
            else
            {
                mapRoute.Bounds = new Rectangle(0, 0, Width, Height);
                panelMapTools.Visible = false;
            }
        }

        /// <summary>
        /// In add-route mode, hides the map and every tool except btnPointerMode, which is
        /// relabelled. Otherwise the pointer buttons are restored from the current mode. Delete
        /// reappears only in Edit mode.
        /// </summary>
        private void RefreshAddRouteMode()
        {
            if (bAddRouteMode)
            {
                btnPointerMode.Selected = false;
                // A fixed text is used here, while other labels come from resources.
                btnPointerMode.Text = "Add Route";
                btnPointerMode.LeftImage = CommonResources.Images.DocumentAdd16;
            }
            else
            {
                RefreshPointerModeButtons();
            }

            btnSelectMode.Visible = !bAddRouteMode;
            // Matches the rule in RefreshEditModeButtons but also requires that add-route mode is
            // off.
            btnDelete.Visible = !bAddRouteMode && displayPointerMode == mapRoute.PointerModes.Edit;
            btnShowLapType.Visible = !bAddRouteMode;
            btnRefresh.Visible = !bAddRouteMode;
            btnSave.Visible = !bAddRouteMode;
            btnCenter.Visible = !bAddRouteMode;
            btnZoomIn.Visible = !bAddRouteMode;
            btnZoomOut.Visible = !bAddRouteMode;
            // Hiding the map leaves only the Add Route button on screen.
            mapRoute.Visible = !bAddRouteMode;
        }

        /// <summary>
        /// The six view tools need a map location to act on. Select, delete and the pointer button
        /// are handled elsewhere.
        /// </summary>
        private void RefreshButtons()
        {
            btnShowLapType.Enabled = (mapRoute.GPSLocation != null);
            btnRefresh.Enabled = (mapRoute.GPSLocation != null);
            btnSave.Enabled = (mapRoute.GPSLocation != null);
            btnCenter.Enabled = (mapRoute.GPSLocation != null);
            btnZoomIn.Enabled = (mapRoute.GPSLocation != null);
            btnZoomOut.Enabled = (mapRoute.GPSLocation != null);
        }

        /// <summary>
        /// Shows which of the two pointer buttons is active. The pointer button always names
        /// displayPointerMode, even while Select is active.
        /// </summary>
        private void RefreshPointerModeButtons()
        {
            bool bInSelectMode = (mapRoute.PointerMode == mapRoute.PointerModes.Select);

            btnSelectMode.Selected = bInSelectMode;
            btnPointerMode.Selected = !bInSelectMode;
            btnPointerMode.Text = displayPointerMode.Name;
            btnPointerMode.LeftImage = displayPointerMode.ToolImage;
        }

        /// <summary>
        /// Delete is shown only in Edit mode. It is enabled there only when a route entry is
        /// selected.
        /// </summary>
        private void RefreshEditModeButtons()
        {
            bool bEditMode = (displayPointerMode == mapRoute.PointerModes.Edit);
            btnDelete.Visible = bEditMode;
            if (btnDelete.Visible)
            {
                // Enabled state is not updated while the button is hidden; it is recomputed the
                // next time it appears.
                btnDelete.Enabled = IsRouteEntrySelected;
            }
        }

        /// <summary>
        /// Builds a new themed context menu for the map with refresh, fit, save and copy. When the
        /// map has no location, no menu is built and the map's current ContextMenuStrip is left as
        /// it is.
        /// </summary>
        private void RefreshContextMenu()
        {
            if (mapRoute.GPSLocation != null)
            {
                // A new menu replaces the old one on each call, so the texts follow the current
                // culture.
                mapRoute.ContextMenuStrip = new STContextMenu(theme);
                mapRoute.ContextMenuStrip.Items.Add(new ToolStripMenuItem(CommonResources.Text.ActionRefresh, CommonResources.Images.Refresh16, mapRoute_ContextMenu_Refresh));
                mapRoute.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Resources.Common_Action_FitToWindow, Resources.Image_16_CenterChart, mapRoute_ContextMenu_FitToWindow));
                mapRoute.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                mapRoute.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Resources.Common_Action_SaveImage + "...", CommonResources.Images.Save16, mapRoute_ContextMenu_SaveImage));
                mapRoute.ContextMenuStrip.Items.Add(new ToolStripMenuItem(CommonResources.Text.ActionCopy, CommonResources.Images.DocumentCopy16, mapRoute_ContextMenu_Copy));
            }
        }

        /// <summary>
        /// Opens the modal save dialog for the map. The file name is taken from routeName and the
        /// preset sizes keep the map's current aspect ratio.
        /// </summary>
        private void SaveToImage()
        {
            SaveRouteImage dialog = new SaveRouteImage(mapRoute);
            dialog.ThemeChanged(theme);
            dialog.SetFilename(routeName);
            dialog.SetImageSize(mapRoute.Size);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Copies the map as shown to the clipboard, as a 24-bit RGB bitmap of the map's current
        /// size.
        /// </summary>
        private void CopyToClipboard()
        {
            Bitmap bitmap = new Bitmap(mapRoute.Width, mapRoute.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            mapRoute.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            Clipboard.SetImage(bitmap);
        }

        /// <summary>
        /// True when any selected object is a route point that is not on a route segment. An empty
        /// selection gives false.
        /// </summary>
        private bool IsRouteEntrySelected
        {
            get
            {
                foreach (IMapControlObject obj in mapRoute.Selected)
                {
                    // Type test and cast in one condition; objects of other types are skipped.
                    if (obj is DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSRoutes.SelectedGPSRoutePoint && !((DravoVanSoftware.Common.Visuals.GPS.MapControlLayer.GPSRoutes.SelectedGPSRoutePoint)obj).IsOnRouteSegment)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Marks a stop in the activity. It sits at the interpolated position at the start of the
        /// pause and is labelled with the pause length.
        /// </summary>
        private class PauseMarker : MultilineMapMarkerBase, IMapMarker, IActivitySelectionTime
        {
            private IActivity activity;
            private IValueRange<DateTime> pause;

            public PauseMarker(IActivity activity, IValueRange<DateTime> pause)
            {
                this.activity = activity;
                this.pause = pause;
            }

            /// <summary>
            /// Computed on each read from the current route. It is null when the activity has no
            /// route or the start of the pause cannot be interpolated.
            /// </summary>
            public IGPSLocation GPSLocation
            {
                get
                {
                    if (activity.GPSRoute != null)
                    {
                        // Uses the lower end of the range, so the marker sits where the stop
                        // began.
                        ITimeValueEntry<IGPSPoint> point = activity.GPSRoute.GetInterpolatedValue(pause.Lower);
                        if (point != null)
                        {
                            return point.Value;
                        }
                    }
                    return null;
                }
            }

            public Image MarkerImage
            {
                get
                {
                    return Resources.Image_16_LapPause;
                }
            }

            public DateTime Time
            {
                get
                {
                    return pause.Lower;
                }
            }

            /// <summary>
            /// One line with the pause duration. For example, a pause from 10:00:00 to 10:02:30
            /// gives a 2 minute 30 second span, formatted by Measurement.Time.ToString.
            /// </summary>
            protected override IList<string> GetText(IMapDrawContext drawContext)
            {
                IList<string> components = new string[] {
                    DravoVanSoftware.Common.Data.Measurement.Time.ToString(pause.Upper - pause.Lower)
                };

                return components;
            }
        }

        /// <summary>
        /// Marks the first route point. Its time is the activity start time.
        /// </summary>
        private class StartMarker : MultilineMapMarkerBase, IMapMarker, IActivitySelectionTime
        {
            private IActivity activity;

            public StartMarker(IActivity activity)
            {
                this.activity = activity;
            }

            /// <summary>
            /// The first route entry's point, or null when the route is missing or empty.
            /// </summary>
            public IGPSLocation GPSLocation
            {
                get
                {
                    if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
                    {
                        return activity.GPSRoute[0].Value;
                    }
                    return null;
                }
            }

            public Image MarkerImage 
            { 
                get 
                {
                    return Resources.Image_16_LapStart;
                }
            }

            /// <summary>
            /// Activity start time as stored, without conversion. Only the label converts it to
            /// local time.
            /// </summary>
            public DateTime Time
            {
                get
                {
                    return activity.StartTime;
                }
            }

            /// <summary>
            /// One line: the start label, two spaces, and the local short start time.
            /// </summary>
            protected override IList<string> GetText(IMapDrawContext drawContext)
            {
                IList<string> components = new string[] { 
                    CommonResources.Text.LabelStart + "  " + activity.StartTime.ToLocalTime().ToShortTimeString() 
                };

                return components;
            }
        }

        /// <summary>
        /// Marks the end of one lap with the image chosen by GetLapMapMarkers. Its label lines
        /// follow the user's lap marker details.
        /// </summary>
        private class LapMarker : MultilineMapMarkerBase, IMapMarker, IActivitySelectionTime
        {
            private IActivity activity;
            private LapDetailInfo lapInfo;
            private Image image;

            public LapMarker(IActivity activity, LapDetailInfo lapInfo, Image image)
            {
                this.activity = activity;
                this.lapInfo = lapInfo;
                this.image = image;
            }

            /// <summary>
            /// Interpolates the route at the lap's end time, clamped to the last route entry. This
            /// assumes the activity still has a GPS route, as it had when the marker was created.
            /// </summary>
            public IGPSLocation GPSLocation
            {
                get
                {
                    DateTime endTime = lapInfo.EndTime;
                    // Clamping applies only when the route has a start time. For example, a lap
                    // ending at 10:05 on a route whose last entry is at 10:03 is placed at 10:03.
                    if (activity.GPSRoute.StartTime != DateTime.MinValue)
                    {
                        DateTime last = activity.GPSRoute.EntryDateTime(activity.GPSRoute[activity.GPSRoute.Count - 1]);
                        if (endTime > last)
                        {
                            endTime = last;
                        }
                    }
                    // Returns null if no point can be interpolated at that time.
                    ITimeValueEntry<IGPSPoint> point = activity.GPSRoute.GetInterpolatedValue(endTime);
                    if (point != null)
                    {
                        return point.Value;
                    }
                    return null;
                }
            }

            public Image MarkerImage
            {
                get
                {
                    return image;
                }
            }

            public DateTime Time
            {
                get
                {
                    return lapInfo.EndTime;
                }
            }

            /// <summary>
            /// Builds one line for each entry in the user's LapMarkerDetails, in that order. With
            /// no application instance it returns no lines.
            /// </summary>
            protected override IList<string> GetText(IMapDrawContext drawContext)
            {
                if (Application.Instance == null)
                {
                    return new string[] {};
                }

                // Create text components out of those user options that have data for this activity
                string[] markerDetails = Application.Instance.SystemPreferences.RouteSettings.LapMarkerDetails;
                IList<string> components = new List<string>();
                // Entries with missing data still add an empty string, so the list holds one item
                // for each recognised detail.
                foreach (string detail in markerDetails)
                {
                    switch (detail)
                    {
                        case "LapNumber":
                            components.Add(String.Format(Resources.UI_Controls_RoutePanel_LapDetailText_LapNum_Text, lapInfo.LapNumber));
                            break;
                        case "EndTime":
                            components.Add(lapInfo.EndTime.ToLocalTime().ToShortTimeString());
                            break;
                        case "TotalDistance":
                            components.Add(DistanceText(drawContext, lapInfo.EndDistanceMeters));
                            break;
                        case "TimeElapsed":
                            components.Add(DravoVanSoftware.Common.Data.Measurement.Time.ToString(lapInfo.EndElapsed));
                            break;
                        case "ElevationChange":
                            components.Add(ElevationChangeText(drawContext));
                            break;
                        case "PaceOrSpeed":
                            components.Add(PaceOrSpeedText(drawContext));
                            break;
                        case "AverageHeartRate":
                            components.Add(HeartRateText(drawContext, lapInfo.AverageHeartRatePerMinute));
                            break;
                        case "AverageCadence":
                            components.Add(CadenceText(drawContext, lapInfo.AverageCadencePerMinute));
                            break;
                        case "AveragePower":
                            components.Add(PowerText(drawContext, lapInfo.AveragePowerWatts));
                            break;
                        case "Notes":
                            components.Add(lapInfo.Notes);
                            break;
                        // Unknown detail names add nothing.
                        default:
                            break;
                    }
                }

                return components;
            }

            /// <summary>
            /// Converts metres into the map's distance units. The format string is N, then the
            /// unit's default precision, then u; for example, precision 2 gives N2u.
            /// </summary>
            protected string DistanceText(IMapDrawContext drawContext, double distanceMeters)
            {
                Length.Units units = drawContext.DistanceUnits;
                // The precision comes from Length.DefaultDecimalPrecision for the chosen unit.
                string format = "N" + Length.DefaultDecimalPrecision(units).ToString() + "u";
                return Length.ToString(Length.Convert(distanceMeters, Length.Units.Meter, units), units, format);
            }

            /// <summary>
            /// The lap's elevation change in the map's elevation units with no decimals, or an
            /// empty string when it is NaN.
            /// </summary>
            protected string ElevationChangeText(IMapDrawContext drawContext)
            {
                if (float.IsNaN(lapInfo.ElevationChangeMeters))
                {
                    return "";
                }

                Length.Units units = drawContext.ElevationUnits;
                double value = Length.Convert(lapInfo.ElevationChangeMeters, Length.Units.Meter, units);
                // Only positive values get a leading plus. Zero and negative values are formatted
                // as they are.
                if (value > 0)
                {
                    return "+" + Length.ToString(value, units, "N0u");
                }
                return Length.ToString(value, units, "N0u");
            }

            /// <summary>
            /// Speed or pace for this lap in the activity category's units. The length argument is
            /// one of the category's distance units.
            /// </summary>
            protected string PaceOrSpeedText(IMapDrawContext drawContext)
            {
                Speed.Units speed = activity.Category.SpeedUnits;
                Length.Units distance = activity.Category.DistanceUnits;
                // Passes lap distance and lap elapsed time, not totals, so the value covers just
                // this lap.
                return TextUtils.ToSpeedText(lapInfo.LapDistanceMeters, lapInfo.LapElapsed, speed, new Length(1, distance));
            }

            /// <summary>
            /// NaN gives an empty line. The heart rate is formatted with the logbook athlete
            /// (possibly null) and the configured percent type.
            /// </summary>
            private string HeartRateText(IMapDrawContext drawContext, float heartRate)
            {
                if (float.IsNaN(heartRate))
                {
                    return "";
                }

                return HeartRatePercent.ToHeartRateText(heartRate, LogbookAthlete, HeartRatePercentType, true, true);
            }

            /// <summary>
            /// Format 0.0, one decimal place; for example 87.26 gives 87.3, followed by the RPM
            /// label. Here only NaN counts as missing.
            /// </summary>
            protected string CadenceText(IMapDrawContext drawContext, float cadence)
            {
                if (float.IsNaN(cadence))
                {
                    return "";
                }
                // The string built here is "0." plus one zero, which is "0.0".
                return cadence.ToString("0." + new string('0', 1)) + " " + CommonResources.Text.LabelRPM;
            }

            protected string PowerText(IMapDrawContext drawContext, float power)
            {
                if (float.IsNaN(power))
                {
                    return "";
                }
                return power.ToString("0." + new string('0', 1)) + " " + CommonResources.Text.LabelWatts;
            }

            /// <summary>
            /// Reads the percent type through a cast to the concrete SystemPreferences class, so
            /// the application's preferences must be of that type.
            /// </summary>
            private static HeartRatePercent.PercentTypes HeartRatePercentType
            {
                get
                {
                    // The cast throws InvalidCastException if the preferences object is another
                    // implementation.
                    return (Data.HeartRatePercent.PercentTypes)((Data.Settings.SystemPreferences)ActivitiesPlugin.Instance.Application.SystemPreferences).AnalysisSettings.HeartRatePercentType;
                }
            }

            /// <summary>
            /// The logbook's athlete, or null when no logbook is open.
            /// </summary>
            private static IAthlete LogbookAthlete
            {
                get
                {
                    if (ActivitiesPlugin.Instance.Application.Logbook != null)
                    {
                        return ActivitiesPlugin.Instance.Application.Logbook.Athlete;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Marks the last route point. It is added only when the last lap did not already carry the
        /// finish flag, and its lines describe the whole activity rather than one lap.
        /// </summary>
        private class FinishMarker : MultilineMapMarkerBase, IMapMarker, IActivitySelectionTime
        {
            private IActivity activity;

            public FinishMarker(IActivity activity)
            {
                this.activity = activity;
            }

            public IGPSLocation GPSLocation
            {
                get
                {
                    if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
                    {
                        return activity.GPSRoute[activity.GPSRoute.Count - 1].Value;
                    }
                    return null;
                }
            }

            public Image MarkerImage
            {
                get
                {
                    return Resources.Image_16_LapFinish;
                }
            }

            /// <summary>
            /// Time of the last route entry, or DateTime.MinValue when the route is missing or
            /// empty.
            /// </summary>
            public DateTime Time
            {
                get
                {
                    if (activity.GPSRoute != null && activity.GPSRoute.Count > 0)
                    {
                        return activity.GPSRoute.EntryDateTime(activity.GPSRoute[activity.GPSRoute.Count - 1]);
                    }
                    return DateTime.MinValue;
                }
            }

            /// <summary>
            /// Same detail keys as LapMarker, but filled from the activity-wide ActivityInfo.
            /// Distance and elevation use the category units rather than the map's.
            /// </summary>
            protected override IList<string> GetText(IMapDrawContext drawContext)
            {
                if (Application.Instance == null)
                {
                    return new string[] {};
                }

                // Create text components out of those user options that have data for this activity
                ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
                string[] markerDetails = Application.Instance.SystemPreferences.RouteSettings.LapMarkerDetails;
                IList<string> components = new List<string>();
                foreach (string detail in markerDetails)
                {
                    switch (detail)
                    {
                        // There is no lap number for the whole activity, so this key adds no line.
                        case "LapNumber":
                            break;
                        case "EndTime":
                            // Time here is this class's own property, the last route entry time.
                            // The elapsed-time case below names Measurement.Time in full to avoid
                            // that clash.
                            components.Add(Time.ToLocalTime().ToShortTimeString());
                            break;
                        case "TotalDistance":
                            components.Add(DistanceText(info.DistanceMeters));
                            break;
                        case "TimeElapsed":
                            components.Add(DravoVanSoftware.Common.Data.Measurement.Time.ToString(info.Time));
                            break;
                        case "ElevationChange":
                            components.Add(ElevationChangeText(info));
                            break;
                        case "PaceOrSpeed":
                            components.Add(PaceOrSpeedText(info));
                            break;
                        case "AverageHeartRate":
                            components.Add(HeartRateText(info.AverageHeartRate));
                            break;
                        case "AverageCadence":
                            components.Add(CadenceText(info.AverageCadence));
                            break;
                        case "AveragePower":
                            components.Add(PowerText(info.AveragePower));
                            break;
                        case "Notes":
                            components.Add(activity.Notes);
                            break;
                        default:
                            break;
                    }
                }

                return components;
            }

            /// <summary>
            /// Total distance in the activity category's units, with the same format rule as
            /// LapMarker.DistanceText.
            /// </summary>
            protected string DistanceText(double distanceMeters)
            {
                Length.Units units = activity.Category.DistanceUnits;
                string format = "N" + Length.DefaultDecimalPrecision(units).ToString() + "u";
                return Length.ToString(Length.Convert(distanceMeters, Length.Units.Meter, units), units, format);
            }

            /// <summary>
            /// Last minus first value of the smoothed elevation track. For example, 100 m at the
            /// start and 135 m at the end gives +35 in metres. An empty track gives an empty
            /// string.
            /// </summary>
            protected string ElevationChangeText(ActivityInfo info)
            {
                if (info.SmoothedElevationTrack.Count > 0)
                {
                    INumericTimeDataSeries track = info.SmoothedElevationTrack;
                    // Net change only: climbs and descents in between cancel out.
                    double elevationChange = track[track.Count - 1].Value - track[0].Value;
                    Length.Units units = activity.Category.ElevationUnits;
                    double value = Length.Convert(elevationChange, Length.Units.Meter, units);
                    if (value > 0)
                    {
                        return "+" + Length.ToString(value, units, "N0u");
                    }
                    return Length.ToString(value, units, "N0u");
                }
                return "";
            }

            protected string PaceOrSpeedText(ActivityInfo info)
            {
                Speed.Units speed = activity.Category.SpeedUnits;
                Length.Units distance = activity.Category.DistanceUnits;
                return TextUtils.ToSpeedText(info.DistanceMeters, info.Time, speed, new Length(1, distance));
            }

            /// <summary>
            /// Unlike LapMarker, zero is also treated as missing, so an activity without heart-rate
            /// data shows an empty line.
            /// </summary>
            private string HeartRateText(float heartRate)
            {
                if (float.IsNaN(heartRate) || heartRate == 0)
                {
                    return "";
                }

                return DravoVanSoftware.SportTracks.Data.HeartRatePercent.ToHeartRateText(heartRate, LogbookAthlete, HeartRatePercentType, true, true);
            }

            /// <summary>
            /// Zero or NaN cadence gives an empty string; otherwise format 0.0 with the RPM label.
            /// </summary>
            protected string CadenceText(float cadence)
            {
                if (float.IsNaN(cadence) || cadence == 0)
                {
                    return "";
                }
                return cadence.ToString("0." + new string('0', 1)) + " " + CommonResources.Text.LabelRPM;
            }

            /// <summary>
            /// Zero or NaN power gives an empty string; otherwise format 0.0 with the watts label.
            /// </summary>
            protected string PowerText(float power)
            {
                if (float.IsNaN(power) || power == 0)
                {
                    return "";
                }
                return power.ToString("0." + new string('0', 1)) + " " + CommonResources.Text.LabelWatts;
            }

            /// <summary>
            /// Same cast-based lookup as LapMarker's; it needs the concrete SystemPreferences type.
            /// </summary>
            private static HeartRatePercent.PercentTypes HeartRatePercentType
            {
                get
                {
                    return (Data.HeartRatePercent.PercentTypes)((Data.Settings.SystemPreferences)ActivitiesPlugin.Instance.Application.SystemPreferences).AnalysisSettings.HeartRatePercentType;
                }
            }

            /// <summary>
            /// Null when no logbook is open. HeartRateText then formats without an athlete.
            /// </summary>
            private static IAthlete LogbookAthlete
            {
                get
                {
                    if (ActivitiesPlugin.Instance.Application.Logbook != null)
                    {
                        return ActivitiesPlugin.Instance.Application.Logbook.Athlete;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Save dialog for the map image. The static fields remember folder, size type and custom
        /// size across instances for the rest of the process.
        /// </summary>
        private class SaveRouteImage : SaveImage
        {
            /// <summary>
            /// Filled with the Personal folder on first use, then replaced by the folder of each
            /// saved file.
            /// </summary>
            static String lastFolder = null;
            static SaveImage.ImageSizeType lastImageSize = ImageSizeType.Medium;
            static Size customSize = new Size(1200, 720);

            /// <summary>
            /// The map rendered by SaveImage on the worker thread.
            /// </summary>
            private MapControl mapControl;

            /// <summary>
            /// Lets the worker thread marshal Close back to the dialog's UI thread through Invoke.
            /// </summary>
            private delegate void CloseAfterSaveCallback();

            /// <summary>
            /// Restores the last folder and size type, and puts the remembered custom size in the
            /// size table.
            /// </summary>
            public SaveRouteImage(MapControl mapControl)
                : base()
            {
                this.mapControl = mapControl;

                if (lastFolder == null)
                {
                    lastFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                // Works on the table returned by ImageSizes: the Custom entry is replaced with the
                // remembered size and the table is assigned back.
                IDictionary<ImageSizeType, Size> customImageSizes = ImageSizes;
                customImageSizes.Remove(ImageSizeType.Custom);
                ImageSizes.Add(ImageSizeType.Custom, customSize);
                ImageSizes = customImageSizes;
                // Reselects the size type used in the previous save.
                ImageSize = lastImageSize;
            }

            /// <summary>
            /// Removes colons first, then passes the rest through PathUtils.ReplaceIllegalChars
            /// with '-'. For example, Run 10:30 becomes Run 1030 before that step, and the result
            /// is placed in the last folder.
            /// </summary>
            public void SetFilename(string chartDescription)
            {
                FileName = System.IO.Path.Combine(lastFolder, PathUtils.ReplaceIllegalChars(chartDescription.Replace(":", ""), '-'));
            }

            /// <summary>
            /// Builds the preset sizes at fixed widths, with heights that keep the map's aspect
            /// ratio and are rounded to tens. For a 325 by 233 map the ratio is about 0.717, giving
            /// heights 140, 290, 570, 1000 and 1430. Custom keeps the remembered size.
            /// </summary>
            public void SetImageSize(Size size)
            {
                IDictionary<ImageSizeType, Size> customImageSizes = new Dictionary<ImageSizeType, Size>();
                double ratioHeightToWidth = 0;
                // Maps of 10 pixels or less in either dimension leave the ratio at 0, so every
                // preset except Custom gets height 0.
                if (size.Width > 10 && size.Height > 10)
                {
                    ratioHeightToWidth = (float)size.Height / (float)size.Width;
                }
                // Each height goes through RoundToTen.
                customImageSizes.Add(ImageSizeType.Thumbnail, new Size(200, RoundToTen(200 * ratioHeightToWidth)));
                customImageSizes.Add(ImageSizeType.Small, new Size(400, RoundToTen(400 * ratioHeightToWidth)));
                customImageSizes.Add(ImageSizeType.Medium, new Size(800, RoundToTen(800 * ratioHeightToWidth)));
                customImageSizes.Add(ImageSizeType.Large, new Size(1400, RoundToTen(1400 * ratioHeightToWidth)));
                customImageSizes.Add(ImageSizeType.Huge, new Size(2000, RoundToTen(2000 * ratioHeightToWidth)));
                customImageSizes.Add(ImageSizeType.Custom, customSize);
                ImageSizes = customImageSizes;
            }

            /// <summary>
            /// When the base check passes, the dialog is marked as saving, the write is queued on
            /// the thread pool, and folder, size type and custom size are remembered for the next
            /// dialog. The worker closes the dialog when it finishes.
            /// </summary>
            protected override bool ProcessOkButton()
            {
                if (base.ProcessOkButton())
                {
                    // Save running on background thread
                    Saving = true;
                    // Runs off the UI thread, so the map is rendered while the dialog stays
                    // responsive.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(SaveImage));

                    // Save image parameters
                    lastFolder = System.IO.Path.GetDirectoryName(FileName);
                    // Stored right after queuing, on the UI thread, so later dialogs start from
                    // these values.
                    lastImageSize = ImageSize;
                    customSize = CustomImageSize;

                    return false;
                }
                return false;
            }

            /// <summary>
            /// Renders and writes the image on the worker thread. The finally block clears Saving
            /// and closes the dialog on its UI thread even if the save throws.
            /// </summary>
            private void SaveImage(object state)
            {
                try
                {
                    // Looks up the pixel size for the selected size type and passes this dialog to
                    // the map's SaveImage.
                    mapControl.SaveImage(ImageSizes[ImageSize], FileName, ImageFormat, this);
                }
                finally
                {
                    Saving = false;
                    // Invoke blocks the worker until Close has run on the UI thread.
                    Invoke(new CloseAfterSaveCallback(CloseAfterSave));
                }
            }

            /// <summary>
            /// Rounds to the nearest multiple of ten. Math.Round sends midpoints to the even value,
            /// so 125 gives 12.5, then 12, then 120, and 286.8 gives 290.
            /// </summary>
            private int RoundToTen(double value)
            {
                return (int)(Math.Round(value / 10) * 10);
            }

            private void CloseAfterSave()
            {
                Close();
            }
        }

        /// <summary>
        /// Gives a marker a point in time; all four nested marker classes implement it.
        /// FinishMarker returns DateTime.MinValue when its activity has no route points.
        /// </summary>
        public interface IActivitySelectionTime
        {
            DateTime Time { get; }
        }
    }
}
