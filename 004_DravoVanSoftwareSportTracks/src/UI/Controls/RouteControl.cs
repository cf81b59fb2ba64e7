/*
 * A Windows Forms user control that shows GPS route items on a map control that can be swapped
 * out, and keeps a selection of those items. The item list and the selection are kept in step:
 * when the items are replaced, each selection is matched to the new items by reference id, the
 * view is refitted and events are raised. The map control is hosted as a child that fills this
 * control, and swapping it carries over the centre and zoom and rewires its mouse, centre-move and
 * download-status events. Layers are built from plugin providers at construction and sorted by z
 * order. Changes to the UI culture preference refresh the map, or defer the refresh until the
 * control is visible.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.Common.Visuals.Mapping;
using System.Drawing.Imaging;
using static DravoVanSoftware.SportTracks.UI.Controls.Mapping.MousePanDragHandler;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
	public class RouteControl : UserControl, IRouteControl
	{
        /// <summary>
        /// Sorts layers by ascending ZOrder, so lower values come first in Layers; the constructor
        /// uses it once.
        /// </summary>
        private class ZOrderRouteControlLayerComparer : IComparer<IRouteControlLayer>
        {
            public int Compare(IRouteControlLayer lhs, IRouteControlLayer rhs)
            {
                return lhs.ZOrder.CompareTo(rhs.ZOrder);
            }
        }

        /// <summary>
        /// Supplies the mode that stands in whenever no pointer mode is chosen. It has an empty
        /// name, no image and no toolbar control.
        /// </summary>
        private class NullPointerModeProvider : IRouteControlPointerModeProvider
        {
            public Guid Id { get { return new Guid("782cac26-aa4e-4101-a0dc-e77eab57e3b2"); } }
            public string Name { get { return ""; } }
            public Image Image { get { return null; } }

            public IRouteControlPointerMode CreateControlPointerMode(IRouteControl control)
            {
                return new NullPointerMode(this, control);
            }

            /// <summary>
            /// The control argument is accepted but not stored; the mode only remembers its
            /// provider.
            /// </summary>
            private class NullPointerMode : IRouteControlPointerMode
            {
                private IRouteControlPointerModeProvider provider;
                public NullPointerMode(IRouteControlPointerModeProvider provider, IRouteControl control)
                {
                    this.provider = provider;
                }

                public IRouteControlPointerModeProvider Provider { get { return provider; } }

                public Control CreateToolbarControl() { return null; }
            }
        }

		/// <summary>
		/// These explicit interface members forward to the inherited Control members, so callers
		/// holding an IRouteControl reach the same state and events.
		/// </summary>
		bool IRouteControl.Visible
		{
			get
			{
				return Visible;
			}
			set
			{
				Visible = value;
			}
		}

		event EventHandler IRouteControl.Resize
		{
			add { Resize += value; }
			remove { Resize -= value; }
		}

		event EventHandler IRouteControl.VisibleChanged
		{
			add { VisibleChanged += value; }
			remove { VisibleChanged -= value; }
		}

        /// <summary>
        /// Cleared on each mouse-down on the map and set when the map centre moves while the left
        /// button is held, so after a release it tells a pan apart from a plain click.
        /// </summary>
        private bool draggedMouse = false;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasDraggedMouse
        {
            get { return draggedMouse; }
        }

        private bool displayMap = false;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DisplayMap
		{
			get {return displayMap;}
			set
			{
				if (displayMap != value)
					displayMap = value;
			}
		}

        /// <summary>
        /// Set when a culture change arrives while the control is hidden; OnVisibleChanged consumes
        /// it.
        /// </summary>
        private bool needsMapRefresh = false;

        private event EventHandler mapControlChanged;
        private IMapControl mapControl = null;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IMapControl MapControl
		{
			get {return mapControl;}
			set
			{
                if (mapControl == value)
                    return;

                // If installing the requested map control throws, the setter falls back to a fresh
                // Rendered2DMapControl; if that also throws, mapControl is left null.
                try
                {
                    SetCurrentMapControl(value);
                }
                catch (Exception x)
                {
                    Trace.WriteLine(x.StackTrace);
                    try
                    {
                        SetCurrentMapControl(new Mapping.Rendered2DMapControl());
                    }
                    catch (Exception x2)
                    {
                        Trace.WriteLine(x2.StackTrace);
                        mapControl = null;
                    }
                }
			}
        }

        private IContainer components;
        /// <summary>
        /// Replaced in the constructor by the sorted list built from the plugin layer providers.
        /// </summary>
        private IList<IRouteControlLayer> layers = new List<IRouteControlLayer>();
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IList<IRouteControlLayer> Layers
        {
            get { return layers; }
        }

        /// <summary>
        /// Created once in the constructor and reused whenever PointerMode is set to null.
        /// </summary>
        private IRouteControlPointerMode nullPointerMode = null;
        private IRouteControlPointerMode pointerMode = null;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IRouteControlPointerMode PointerMode
        {
            get { return pointerMode; }
            set
            {
                if (pointerMode != value)
                {
                    // A null value stands for the shared null mode rather than being stored.
                    if (value == null)
                        value = nullPointerMode;
                    pointerMode = value;
                    // Every mode change leaves mouse dragging enabled on the map, whatever mode is
                    // chosen.
                    mapControl.CanMouseDrag = true;
                    if (pointerModeChanged != null)
                        pointerModeChanged(this, new EventArgs());
                }
            }
        }

		private event EventHandler pointerModeChanged;
		public event EventHandler MapControlChanged
		{
			add { mapControlChanged += value; }
			remove { mapControlChanged -= value; }
		}

		public event EventHandler PointerModeChanged
		{
			add { pointerModeChanged += value; }
			remove { pointerModeChanged -= value; }
		}

        private IList<IRouteControlItem> items = new List<IRouteControlItem>();
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IList<IRouteControlItem> Items
        {
            get { return items; }
            set
            {
                // Null is treated as an empty list.
                if (value == null)
                    value = new IRouteControlItem[0];
                // The comparison goes by reference id and item equality, not by list identity or
                // order, so assigning the same items in a different order changes nothing and
                // raises no event.
                if (!Equal(items, value))
                {
                    items = value;
                    IDictionary<string, IRouteControlItem> itemsByRef = ItemsByReferenceId(items);
                    IList<IRouteControlSelection> newSelectedItems = new List<IRouteControlSelection>();
                    bool modified = false;
                    // A selection survives only if an item with the same reference id is still
                    // present and has the same DisplayRoute flag. It is then rebuilt around the
                    // new item and keeps its time and distance ranges. For example, a selection on
                    // id "A" with DisplayRoute true, against new items where "A" has DisplayRoute
                    // false, is dropped and modified becomes true.
                    foreach (IRouteControlSelection selection in selectedItems)
                    {
                        IGPSRouteItem selectionItem = selection.Item.Item;
                        if (itemsByRef.ContainsKey(selectionItem.ReferenceId))
                        {
                            if (selection.Item.DisplayRoute == itemsByRef[selectionItem.ReferenceId].DisplayRoute)
                            {
                                newSelectedItems.Add(new RouteControlSelection(itemsByRef[selectionItem.ReferenceId],
                                    selection.TimeRanges, selection.DistanceMetersRanges));
                                if (selectionItem != itemsByRef[selectionItem.ReferenceId])
                                    modified = true;
                            }
                            else
                                modified = true;
                        }
                        else
                            modified = true;
                    }
                    // The field is assigned directly rather than through SelectedItems. This way
                    // SelectedItemsChanged fires at most once, after ItemsChanged, and only when
                    // modified was set.
                    selectedItems = newSelectedItems;
                    // The view is refitted on every real change to the item list.
                    FitToWindow();
                    if (ItemsChanged != null)
                        ItemsChanged(this, new EventArgs());
                    if (modified && SelectedItemsChanged != null)
                        SelectedItemsChanged(this, new EventArgs());
                }
            }
        }

        private IList<IRouteControlSelection> selectedItems = new List<IRouteControlSelection>();
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IList<IRouteControlSelection> SelectedItems
        {
            get { return selectedItems; }
            set
            {
                if (value == null)
                    value = new IRouteControlSelection[0];
                // The same order-independent comparison applies here, so an equal list is ignored
                // and no event fires.
                if (!Equal(selectedItems, value))
                {
                    selectedItems = value;
                    if (SelectedItemsChanged != null)
                        SelectedItemsChanged(this, new EventArgs());
                }
            }
        }

		public event DravoVanSoftware.Common.Visuals.Mapping.RouteControlEvents.ItemEventHandler ItemClick;
		public event DravoVanSoftware.Common.Visuals.Mapping.RouteControlEvents.ItemEventHandler ItemDoubleClick;
		public event EventHandler ItemsChanged;
		public event EventHandler SelectedItemsChanged;

        public void RefreshMap()
        {
            mapControl.RefreshMap();
        }

        /// <summary>
        /// Renders the whole control, including the hosted map, into a bitmap of the control's
        /// current size and writes it to the file in the given format.
        /// </summary>
        public void SaveImage(string filename, ImageFormat imageFormat)
        {
            Bitmap image = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(image))
            {
                DrawToBitmap(image, new Rectangle(0, 0, Width, Height));
            }
            image.Save(filename, imageFormat);
        }

        /// <summary>
        /// Gathers points to frame and then moves the map to them. With a selection, the points are
        /// the bounding corners of the selected route segments, the first point of each selected
        /// item that is not drawn as a route, and any single-spot selections. Without a selection,
        /// the points are every point of each displayed route and the first point of every other
        /// item.
        /// </summary>
        public void FitToWindow()
        {
            IList<IGPSPoint> points = new List<IGPSPoint>();
            if (selectedItems.Count > 0)
            {
                IList<IRouteControlSelection> routeSelections = new List<IRouteControlSelection>();
                foreach (IRouteControlSelection selection in selectedItems)
                {
                    IRouteControlItem item = selection.Item;
                    if (item.DisplayRoute)
                    {
                        if (item.Item.GPSRoute != null)
                            routeSelections.Add(selection);
                    }
                    else if (item.Item.GPSRoute != null && item.Item.GPSRoute.Count > 0)
                    {
                        points.Add(item.Item.GPSRoute[0].Value);
                    }
                }

                // An empty item array is passed, so the segments come from the selections alone.
                // Each selected segment adds its four bounding-box corners, with NaN elevation
                // because only latitude and longitude matter for the bounds.
                IList<Mapping.RouteControl.RouteSelectionSegment> segments = Mapping.RouteControl.RouteSelectionSegment.CalculateRouteSelectionSegments(
                    new IRouteControlItem[0], routeSelections);

                foreach (Mapping.RouteControl.RouteSelectionSegment segment in segments)
                {
                    if (segment.Selected)
                    {
                        IGPSBounds bounds = segment.GPSBounds;
                        points.Add(new GPSPoint(bounds.NorthLatitudeDegrees, bounds.EastLongitudeDegrees, float.NaN));
                        points.Add(new GPSPoint(bounds.NorthLatitudeDegrees, bounds.WestLongitudeDegrees, float.NaN));
                        points.Add(new GPSPoint(bounds.SouthLatitudeDegrees, bounds.EastLongitudeDegrees, float.NaN));
                        points.Add(new GPSPoint(bounds.SouthLatitudeDegrees, bounds.WestLongitudeDegrees, float.NaN));
                    }
                }
                foreach (IRouteControlSelection selection in routeSelections)
                {
                    IGPSRoute route = selection.Item.Item.GPSRoute;
                    if (selection.DistanceMetersRanges != null)
                    {
                        // A single distance range whose bounds are equal marks one spot on the
                        // route. That spot is located through GPSUtils.LocateActualTime and added,
                        // so a point selection still affects the fit. For example, a range of
                        // [1500, 1500] metres adds the point 1500 m along the route.
                        if (selection.DistanceMetersRanges.Count == 1 && selection.DistanceMetersRanges[0].Lower == selection.DistanceMetersRanges[0].Upper)
                        {
                            DateTime time;
                            IGPSPoint point;
                            int index;
                            GPSUtils.LocateActualTime(route, selection.DistanceMetersRanges[0].Lower, out time, out point, out index);
                            if (point != null)
                                points.Add(point);
                        }
                    }
                    else
                    {
                        // Time ranges are read only when there are no distance ranges. A
                        // zero-length time range adds the route position interpolated at that
                        // instant.
                        if (selection.TimeRanges != null)
                        {
                            if (selection.TimeRanges.Count == 1 && selection.TimeRanges[0].Lower == selection.TimeRanges[0].Upper)
                            {
                                ITimeValueEntry<IGPSPoint> point = route.GetInterpolatedValue(selection.TimeRanges[0].Lower);
                                if (point != null)
                                    points.Add(point.Value);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (IRouteControlItem item in items)
                {
                    if (item.Item.GPSRoute != null)
                    {
                        if (item.DisplayRoute)
                        {
                            foreach (ITimeValueEntry<IGPSPoint> point in item.Item.GPSRoute)
                            {
                                points.Add(point.Value);
                            }
                        }
                        else
                        {
                            if (item.Item.GPSRoute.Count > 0)
                            {
                                points.Add(item.Item.GPSRoute[0].Value);
                            }
                        }
                    }
                }
            }

            // No points leaves the map unchanged. A single point recentres the map at the current
            // zoom. Two or more points compute bounds, take the zoom that fits them and centre on
            // them.
            if (points.Count > 0)
            {
                if (points.Count > 1)
                {
                    IGPSBounds bounds = GPSBounds.FromGPSPoints(points);
                    double zoom = mapControl.ComputeZoomToFit(bounds);
                    mapControl.SetLocation(bounds.Center, zoom);
                }
                else
                    mapControl.Center = points[0];
            }
        }

        /// <summary>
        /// Unions the bounds of all selected segments, then moves the map only when the selection
        /// is not already in view. When the union collapses to a single point, the map is just
        /// recentred on it. Otherwise it is centred on the union, at the larger of the current zoom
        /// and the zoom that fits the union.
        /// </summary>
        public void EnsureVisible(IList<IRouteControlSelection> selections)
        {
            IList<Mapping.RouteControl.RouteSelectionSegment> segments = Mapping.RouteControl.RouteSelectionSegment.CalculateRouteSelectionSegments(
                new IRouteControlItem[0], selections);

            IGPSBounds selectedBounds = null;
            foreach (Mapping.RouteControl.RouteSelectionSegment segment in segments)
            {
                if (segment.Selected)
                {
                    if (selectedBounds == null)
                        selectedBounds = segment.GPSBounds;
                    else
                        selectedBounds = selectedBounds.Union(segment.GPSBounds);
                }
            }

            if (selectedBounds != null)
            {
                IGPSBounds mapControlBounds = MapControlBounds;
                if (selectedBounds.NorthLatitudeDegrees == selectedBounds.SouthLatitudeDegrees &&
                    selectedBounds.WestLongitudeDegrees == selectedBounds.EastLongitudeDegrees)
                {
                    if (!mapControlBounds.Contains(selectedBounds.NorthWest))
						mapControl.Center = selectedBounds.NorthWest;
                }
                else
                {
                    if (!mapControlBounds.Contains(selectedBounds))
                    {
                        double zoom = Math.Max(mapControl.Zoom, mapControl.ComputeZoomToFit(selectedBounds));
                        mapControl.SetLocation(selectedBounds.Center, zoom);
					}
                }
            }
        }

        public void ZoomIn()
        {
            mapControl.ZoomIn();
        }

        public void ZoomOut()
        {
            mapControl.ZoomOut();
        }

        public double DownloadStatus
        {
            get { return mapControl.DownloadStatus; }
        }

        private event EventHandler downloadStatusChanged;
        public event EventHandler DownloadStatusChanged
        {
            add { downloadStatusChanged += value; }
            remove { downloadStatusChanged -= value; }
        }

        /// <summary>
        /// With Ctrl held, the clicked item's selection is toggled by reference id: every selection
        /// with that id is removed, or a whole-item selection is appended if none existed. Without
        /// Ctrl, the clicked item becomes the only selection. ItemClick fires after the selection
        /// is updated, so handlers already see the new SelectedItems.
        /// </summary>
        public void OnItemClick(IRouteControlItem item)
        {
            if ((ModifierKeys & Keys.Control) != 0)
            {
                IList<IRouteControlSelection> newSelection = new List<IRouteControlSelection>();
                bool found = false;
                foreach (IRouteControlSelection line in SelectedItems)
                {
                    if (line.Item.Item.ReferenceId == item.Item.ReferenceId)
                    {
                        found = true;
                        continue;
                    }
                    newSelection.Add(line);
                }

                if (!found)
                    newSelection.Add(new RouteControlSelection(item));
                SelectedItems = newSelection;
            }
            else
                SelectedItems = new IRouteControlSelection[] { new RouteControlSelection(item) };

            if (ItemClick != null)
                ItemClick(this, new RouteControlEvents.ItemEventArgs(item));
        }

        public void OnItemDoubleClick(IRouteControlItem item)
        {
            if (ItemDoubleClick != null)
                ItemDoubleClick(this, new RouteControlEvents.ItemEventArgs(item));
        }

	    /// <summary>
	    /// Applies a refresh that was deferred while the control was hidden. The flag is cleared
	    /// before refreshing, so the refresh runs once.
	    /// </summary>
	    protected override void OnVisibleChanged(EventArgs e)
	    {
            base.OnVisibleChanged(e);
            if (needsMapRefresh)
            {
                needsMapRefresh = false;
                RefreshMap();
            }
	    }

        /// <summary>
        /// The map control is installed before the null pointer mode is created. The pointer mode
        /// field is set directly, so PointerModeChanged is not raised during construction. Each
        /// provider registered with MappingPluginsManager creates one layer bound to this control.
        /// The preference subscription is made only when an Application instance exists.
        /// </summary>
        public RouteControl()
        {
            InitializeComponent();

            MapControl = new DravoVanSoftware.SportTracks.UI.Controls.Mapping.Rendered2DMapControl();
            nullPointerMode = new NullPointerModeProvider().CreateControlPointerMode(this);
            pointerMode = nullPointerMode;

            List<IRouteControlLayer> newLayers = new List<IRouteControlLayer>();
            foreach (IRouteControlLayerProvider provider in MappingPluginsManager.Instance.AllRouteControlLayerProviders)
                newLayers.Add(provider.CreateControlLayer(this));
            newLayers.Sort(new ZOrderRouteControlLayerComparer());
            layers = newLayers;

            if (Application.Instance != null)
                ((System.ComponentModel.INotifyPropertyChanged)Application.Instance.SystemPreferences).PropertyChanged += SystemPreferences_PropertyChanged;
        }

        /// <summary>
        /// Removes the preference subscription; Dispose(bool) performs the same removal.
        /// </summary>
        public void Dispose()
        {
            if (Application.Instance != null)
                ((System.ComponentModel.INotifyPropertyChanged)Application.Instance.SystemPreferences).PropertyChanged -= SystemPreferences_PropertyChanged;
        }

        /// <summary>
        /// A null property name, meaning all properties changed, or a UICulture change triggers a
        /// refresh. The refresh is deferred through needsMapRefresh while the control is hidden.
        /// </summary>
        private void SystemPreferences_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == null || e.PropertyName == "UICulture")
            {
                if (Visible)
                    RefreshMap();
                else
                    needsMapRefresh = true;
            }
        }

        /// <summary>
        /// Captures the old control's centre and bounds, unhooks its handlers, removes it from
        /// Controls, clears its overlays and disposes it. It then docks and hooks the new control
        /// and restores the old centre, with a zoom that fits the old bounds. MapControlChanged and
        /// DownloadStatusChanged are raised because DownloadStatus now reads from the new control.
        /// On failure mapControl is set to null and the exception is rethrown, so the MapControl
        /// setter can try its fallback.
        /// </summary>
        private void SetCurrentMapControl(IMapControl newMapControl)
        {
            IGPSLocation center = null;
            IGPSBounds bounds = null;
            IMapControl oldMapControl = mapControl;
            if (oldMapControl != null)
            {
                center = oldMapControl.Center;
                bounds = oldMapControl.MapBounds;
                oldMapControl.MouseDown -= mapControl_MouseDown;
                oldMapControl.CenterMove -= mapControl_CenterMove;
                oldMapControl.DownloadStatusChanged -= mapControl_DownloadStatusChanged;
                Controls.Remove(oldMapControl.Control);
                oldMapControl.ClearOverlays();
                oldMapControl.Control.Dispose();
                // The field stays null between detaching the old control and attaching the new
                // one.
                mapControl = null;
            }

            try
            {
                mapControl = newMapControl;
                mapControl.Control.Dock = DockStyle.Fill;
                mapControl.MouseDown += mapControl_MouseDown;
                mapControl.CenterMove += mapControl_CenterMove;
                mapControl.DownloadStatusChanged += mapControl_DownloadStatusChanged;
                Controls.Add(mapControl.Control);

                // The centre is restored before the zoom, so the fitted zoom applies around the
                // previous centre.
                if (center != null)
                    mapControl.Center = center;
                if (bounds != null)
                    mapControl.Zoom = mapControl.ComputeZoomToFit(bounds);

                if (mapControlChanged != null)
                    mapControlChanged(this, new EventArgs());
                if (downloadStatusChanged != null)
                    downloadStatusChanged(this, new EventArgs());

                if (oldMapControl != null)
                    oldMapControl.Control.Dispose();
            }
            catch (Exception x)
            {
                Trace.WriteLine(x.StackTrace);
                mapControl = null;
                throw x;
            }
        }

        /// <summary>
        /// The counts must match first. Then every selection on the right must equal the left
        /// selection with the same reference id. When the left list holds duplicate ids, only the
        /// first selection for each id is compared.
        /// </summary>
        private bool Equal(IList<IRouteControlSelection> left, IList<IRouteControlSelection> right)
        {
            if (left.Count != right.Count)
                return false;

            IDictionary<string, IRouteControlSelection> references = new Dictionary<string, IRouteControlSelection>();
            foreach (IRouteControlSelection selection in left)
            {
                string routeId = selection.Item.Item.ReferenceId;
                if (!references.ContainsKey(routeId))
                    references.Add(routeId, selection);
            }
            foreach (IRouteControlSelection selection in right)
            {
                if (!references.ContainsKey(selection.Item.Item.ReferenceId))
                    return false;
                IRouteControlSelection leftSelection = references[selection.Item.Item.ReferenceId];
                if (!leftSelection.Equals(selection))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same rule for items: equal counts, then each right item must equal the left item found
        /// under its reference id.
        /// </summary>
        private bool Equal(IList<IRouteControlItem> left, IList<IRouteControlItem> right)
        {
            if (left.Count != right.Count)
                return false;

            IDictionary<string, IRouteControlItem> references = ItemsByReferenceId(left);
            foreach (IRouteControlItem selection in right)
            {
                if (!references.ContainsKey(selection.Item.ReferenceId))
                    return false;
                IRouteControlItem leftSelection = references[selection.Item.ReferenceId];
                if (!leftSelection.Equals(selection))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// When ids repeat, the first item wins and later ones are left out of the map.
        /// </summary>
        private IDictionary<string, IRouteControlItem> ItemsByReferenceId(IList<IRouteControlItem> items)
        {
            IDictionary<string, IRouteControlItem> references = new Dictionary<string, IRouteControlItem>();
            foreach (IRouteControlItem item in items)
            {
                string referenceId = item.Item.ReferenceId;
                if (!references.ContainsKey(referenceId))
                    references.Add(referenceId, item);
            }
            return references;
        }

        /// <summary>
        /// Converts pixel offsets from the map centre into GPS positions for the top-left and
        /// bottom-right corners of the client area, each pushed 10 px outward. For example, a
        /// 600x400 area gives offsets (-310, -210) and (310, 210).
        /// </summary>
        private IGPSBounds MapControlBounds
        {
            get
            {
                int width = mapControl.Control.ClientRectangle.Width;
                int height = mapControl.Control.ClientRectangle.Height;
                IGPSLocation nml = mapControl.MapProjection.PixelToGPS(mapControl.Center, mapControl.Zoom, new Point(-width / 2 - 10, -height / 2 - 10));
                IGPSLocation sml = mapControl.MapProjection.PixelToGPS(mapControl.Center, mapControl.Zoom, new Point(width / 2 + 10, height / 2 + 10));
                return new GPSBounds(nml, sml);
            }
        }

        private void mapControl_MouseDown(object sender, MouseEventArgs e)
        {
            draggedMouse = false;
        }
        
        /// <summary>
        /// One cursor object is created per control and reused on every drag move.
        /// </summary>
        private MapCursorProxy closeHandCursor = new MapCursorProxy(new MapCursor(MapCursor.StandardTypes.ClosedHand));

        /// <summary>
        /// A centre move while the left button is down counts as a drag, so the closed-hand cursor
        /// is shown and the drag is recorded for HasDraggedMouse.
        /// </summary>
        private void mapControl_CenterMove(object sender, EventArgs e)
        {
            if ((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
            {
                MapControl.Control.Cursor = closeHandCursor.Cursor;

                draggedMouse = true;
            }
        }

        /// <summary>
        /// Re-raises the map's event to this control's subscribers with the original sender and
        /// arguments.
        /// </summary>
        private void mapControl_DownloadStatusChanged(object sender, EventArgs e)
        {
            if (downloadStatusChanged != null)
                downloadStatusChanged(sender, e);
        }

        /// <summary>
        /// The disposing branch removes the preference subscription as well as disposing the
        /// designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Application.Instance != null)
                ((System.ComponentModel.INotifyPropertyChanged)Application.Instance.SystemPreferences).PropertyChanged -= SystemPreferences_PropertyChanged;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RouteControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "RouteControl";
            this.Size = new System.Drawing.Size(588, 330);
            this.ResumeLayout(false);

        }
	}
}
