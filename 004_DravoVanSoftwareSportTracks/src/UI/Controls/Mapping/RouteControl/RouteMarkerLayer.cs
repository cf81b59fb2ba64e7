/*
 * Draws the route control's point items as clickable map markers, groups markers that fall in the
 * same pixel grid cell into cluster markers, and shows an info box for the current selection. Map
 * zoom, pan, resize, map switches, item changes and selection changes all lead to RefreshOverlays.
 * RefreshOverlays rebuilds markers only when a MarkerCacheInfo snapshot reports a change, and it
 * reuses existing item markers through itemOverlays. Selected clusters are kept by the layer
 * itself, apart from the route control's selection, and are matched again to the new clusters
 * after each rebuild. The ignoreSelectionChange flag stops the layer's own selection writes from
 * feeding back into its selection handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl
{
   internal class RouteMarkerLayer : RouteControlLayerBase, IRouteControlLayer
   {
      /// <summary>
      /// Item markers and cluster markers use the same z-index of 10, so neither kind is drawn
      /// above the other because of these values.
      /// </summary>
      private static int MarkerDefaultZIndex = 10;
      private static int MarkerClusterDefaultZIndex = 10;

      /// <summary>
      /// A grid cell index, used as a dictionary key that groups markers whose pixel positions land
      /// in the same square cell.
      /// </summary>
      private class ClusterPosition
      {
         public const int FineClusterPixelSize = 25;
         public const int CoarseClusterPixelSize = 50;

         public int X;
         public int Y;

         public ClusterPosition(int x, int y)
         {
            X = x;
            Y = y;
         }

         /// <summary>
         /// Gets the cell from the location's pixel position minus pixelOffset, using integer
         /// division by the cell size. For example, an offset of 130 pixels gives cell 5 with the
         /// fine size of 25 and cell 2 with the coarse size of 50. Division truncates toward zero,
         /// so with a cell size of 25, offsets of 30 and -30 give cells 1 and -1.
         /// </summary>
         public static ClusterPosition Calculate(IMapProjection projection, Point pixelOffset, IGPSLocation center, double zoomLevel, IGPSPoint location, int clusterPixelSize)
         {
            Point pt = projection.GPSToPixel(center, zoomLevel, location);
            return new ClusterPosition((pt.X - pixelOffset.X) / clusterPixelSize, (pt.Y - pixelOffset.Y) / clusterPixelSize);
         }

         /// <summary>
         /// Equal positions give equal hashes, which the dictionary lookups in ClusterMarkers
         /// depend on.
         /// </summary>
         public override int GetHashCode()
         {
            return 23 * X + Y;
         }
         public override bool Equals(object obj)
         {
            if (!(obj is ClusterPosition))
               return false;
            ClusterPosition position = (ClusterPosition)obj;
            return (X == position.X && Y == position.Y);
         }
      }

      /// <summary>
      /// Has no Equals override, so dictionaries and the selectedClusters list match clusters by
      /// reference. Each rebuild makes new instances, and RefreshSelectedClusters has to match the
      /// selection to them again.
      /// </summary>
      private class Cluster
      {
         private IList<IRouteControlItem> items = new List<IRouteControlItem>();
         public Cluster()
         {
         }
         public int ItemCount
         {
            get
            {
               return items.Count;
            }
         }
         public void Add(IRouteControlItem item)
         {
            items.Add(item);
         }
         /// <summary>
         /// Throws on an empty cluster; RefreshOverlays reads it only when ItemCount is 1.
         /// </summary>
         public IRouteControlItem FirstItem
         {
            get
            {
               return items[0]; 
            }
         }
         public IList<IRouteControlItem> Items
         {
            get
            {
               return items;
            }
         }
         /// <summary>
         /// Built from the first GPS point of each item, which is also the point each item's marker
         /// is placed at. It is recomputed on every read.
         /// </summary>
         public IGPSBounds Bounds
         {
            get
            {
               IList<IGPSPoint> points = new List<IGPSPoint>();
               foreach (IRouteControlItem item in items)
                  points.Add(item.Item.GPSRoute[0].Value);
               return GPSBounds.FromGPSPoints(points);
            }
         }
         /// <summary>
         /// The centre of Bounds with no elevation (NaN). It is used as the cluster marker's
         /// position and as the double-click zoom target.
         /// </summary>
         public IGPSPoint Location
         {
            get
            {
               IGPSLocation center = Bounds.Center;
               return new GPSPoint(center.LatitudeDegrees, center.LongitudeDegrees, float.NaN);
            }
         }
      }

      /// <summary>
      /// Records the inputs that decide marker layout, so RefreshOverlays can skip a rebuild when
      /// none of them has changed. Items are not recorded, so OnRouteControlItemsChanged discards
      /// the snapshot instead.
      /// </summary>
      private class MarkerCacheInfo
      {
         private IMapControl mapControl;
         private Size controlSize;
         private IGPSLocation center;
         private double zoom;
         private IDictionary<IRouteControlItem, IRouteControlItem> selectedItems = new Dictionary<IRouteControlItem, IRouteControlItem>();
         private IDictionary<Cluster, Cluster> selectedClusters = new Dictionary<Cluster, Cluster>();

         public MarkerCacheInfo(RouteMarkerLayer layer)
         {
            this.mapControl = layer.MapControl;
            // Copies the width and height into a new Size so later resizing of the control is
            // compared against these stored values.
            this.controlSize = new Size(layer.MapControl.Control.Size.Width, layer.MapControl.Control.Size.Height);
            IGPSLocation center = layer.MapControl.Center;
            // Keeps its own GPSLocation built from the degree values rather than holding the map
            // control's Center object.
            this.center = new GPSLocation(center.LatitudeDegrees, center.LongitudeDegrees);
            this.zoom = layer.MapControl.Zoom;
            // Only whole-item selections with GPS data are recorded, the same filter that
            // ClusterMarkers uses to take markers out of clustering.
            foreach (IRouteControlSelection selection in layer.RouteControl.SelectedItems)
               if (IsMarkerSelected(selection) && HasGPSData(selection.Item))
                  selectedItems.Add(selection.Item, selection.Item);

            foreach (Cluster cluster in layer.selectedClusters)
               selectedClusters.Add(cluster, cluster);
         }

         /// <summary>
         /// Returns true for a different map control, size, centre or zoom. For selections, it
         /// returns true only when a current marker selection or a selected cluster is missing from
         /// the snapshot.
         /// </summary>
         public bool Changed(RouteMarkerLayer layer)
         {
            if (!object.ReferenceEquals(layer.MapControl, this.mapControl))
               return true;
            if (layer.MapControl.Control.Size != this.controlSize)
               return true;
            if (!layer.MapControl.Center.Equals(center))
               return true;
            if (layer.MapControl.Zoom != this.zoom)
               return true;
               
            foreach (IRouteControlSelection selection in layer.RouteControl.SelectedItems)
               if (IsMarkerSelected(selection) && HasGPSData(selection.Item) && !selectedItems.ContainsKey(selection.Item))
                  return true;

            foreach (Cluster cluster in layer.selectedClusters)
               if (!selectedClusters.ContainsKey(cluster))
                  return true;

            return false;
         }
      }

      /// <summary>
      /// All state below starts empty. The first RefreshOverlays call always rebuilds, because
      /// cachedInfo is null.
      /// </summary>
      public RouteMarkerLayer(IRouteControlLayerProvider provider, IRouteControl control) : base(provider, control, 0) { }

      /// <summary>
      /// Every overlay this layer currently has on the map, both item and cluster markers.
      /// ClearOverlays removes exactly these.
      /// </summary>
      private IList<IMapOverlay> markerOverlays = new List<IMapOverlay>();
      /// <summary>
      /// Item markers keyed by route item, so a rebuild can reuse a marker instead of recreating
      /// it.
      /// </summary>
      private IDictionary<IGPSRouteItem, IMapOverlay> itemOverlays = new Dictionary<IGPSRouteItem, IMapOverlay>();
      private MapInfoBox selectedInfo = null;
      private MapPolygon multiSelectionBox = null;
      private IList<Cluster> selectedClusters = new List<Cluster>();
      /// <summary>
      /// True while the layer itself assigns RouteControl.SelectedItems, so
      /// OnRouteControlSelectedItemsChanged ignores the event that results.
      /// </summary>
      private bool ignoreSelectionChange = false;
      /// <summary>
      /// Null forces the next RefreshOverlays to rebuild.
      /// </summary>
      private MarkerCacheInfo cachedInfo = null;

      protected override void AddMapControlEventHandlers()
      {
         base.AddMapControlEventHandlers();
         MapControl.MouseUp += OnMapControlMouseUp;
      }
      protected override void RemoveMapControlEventHandlers()
      {
         base.RemoveMapControlEventHandlers();
         MapControl.MouseUp -= OnMapControlMouseUp;
      }
      protected override void OnMapControlZoomChanged(object sender, EventArgs e)
      {
         RefreshOverlays();
      }
      protected override void OnMapControlCenterMoveEnd(object sender, EventArgs e)
      {
         RefreshOverlays();
      }
      protected virtual void OnMapControlMouseUp(object sender, MouseEventArgs e)
      {
         // Also deselect clusters when user clicks on empty map
         if ((Control.ModifierKeys & Keys.Control) == 0 && !RouteControl.HasDraggedMouse && selectedClusters.Count > 0)
         {
            selectedClusters.Clear();
            RefreshOverlays();
         }
      }
      protected override void OnRouteControlResize(object sender, EventArgs e)
      {
         RefreshOverlays();
      }
      protected override void OnRouteControlMapControlChanged(object sender, EventArgs e)
      {
         RefreshOverlays();
      }
      protected override void OnRouteControlItemsChanged(object sender, EventArgs e)
      {
         // The snapshot does not track items, so it is dropped to force a rebuild.
         cachedInfo = null;
         RefreshOverlays();
      }
      protected override void OnRouteControlSelectedItemsChanged(object sender, EventArgs e)
      {
         if (ignoreSelectionChange)return;
         
         // A selection change without Ctrl replaces the selection, so cluster selections go too.
         // With Ctrl held, they are kept alongside it.
         if ((Control.ModifierKeys & Keys.Control) == 0)
            selectedClusters.Clear();
         RefreshOverlays();
      }

      /// <summary>
      /// Rebuilds markers only when needed, but refreshes the info box on every call, because
      /// selection changes alone still need it redrawn.
      /// </summary>
      private void RefreshOverlays()
      {
         if (cachedInfo == null || cachedInfo.Changed(this))
         {
            // A new map control starts with no overlays from this layer, so overlays from the old
            // one are removed and the layer state is reset before building.
            if (MapControlChanged)
            {
               // Map control changed
               ClearInfoBoxOverlay();
               ClearOverlays();
               ResetMapControl();
            }
            // Get all visible markers
            IList<IRouteControlItem> allMarkerItems = GetAllVisibleMarkerItems();

            // Cluster all markers
            IList<IRouteControlItem> markerItems = new List<IRouteControlItem>();
            IList<Cluster> markerClusters = new List<Cluster>();
            // Fills markerItems with the selected markers and markerClusters with the grid
            // clusters.
            ClusterMarkers(allMarkerItems, markerItems, markerClusters);

            // Create map markers for all markers and cluster
            IList<IMapOverlay> newMarkerOverlays = new List<IMapOverlay>();
            IDictionary<IGPSRouteItem, IMapOverlay> newItemOverlays = new Dictionary<IGPSRouteItem, IMapOverlay>();
            ICollection<IMapOverlay> overlaysToAdd = new List<IMapOverlay>();
            IList<Cluster> groupClusters = new List<Cluster>();
            foreach (Cluster cluster in markerClusters)
            {
               // A one-item cluster is shown as an ordinary item marker. Only clusters of two or
               // more get a cluster icon.
               if (cluster.ItemCount == 1)
               {
                  markerItems.Add(cluster.FirstItem);
               }
               else if (cluster.ItemCount > 1)
               {
                  groupClusters.Add(cluster);
                  MapMarker clusterMarker = CreateClusterMapMarker(cluster);
                  newMarkerOverlays.Add(clusterMarker);
                  overlaysToAdd.Add(clusterMarker);
               }
            }
            foreach (IRouteControlItem item in markerItems)
            {
               DravoVanSoftware.Common.Data.Fitness.IGPSRouteItem routeItem = item.Item;
               IMapOverlay overlay = null;
               // A reused marker is taken out of markerOverlays so the ClearOverlays call below
               // leaves it on the map. Cluster markers are never reused and are always recreated.
               if (itemOverlays.ContainsKey(routeItem))
               {
                  overlay = itemOverlays[routeItem];
                  markerOverlays.Remove(overlay);
               }
               else
               {
                  overlay = CreateItemMapMarker(item);
                  overlaysToAdd.Add(overlay);
               }
               newMarkerOverlays.Add(overlay);
               newItemOverlays.Add(routeItem, overlay);
            }

            // Add marker overlays to map control
            MapControl.AddOverlays(overlaysToAdd);

            // Remove marker overlays that were not recreated
            ClearOverlays();

            // Save the new marker overlay
            this.markerOverlays = newMarkerOverlays;
            this.itemOverlays = newItemOverlays;

            // Re-apply cluster selection
            RefreshSelectedClusters(groupClusters);

            // Update cached information
            this.cachedInfo = new MarkerCacheInfo(this);
         }

         // Update selection
         RefreshInfoBoxOverlay();
      }
      /// <summary>
      /// Removes this layer's markers from the map and forgets them. The info box and the selection
      /// box are left alone.
      /// </summary>
      private void ClearOverlays()
      {
         MapControl.RemoveOverlays(markerOverlays);
         markerOverlays.Clear();
         itemOverlays.Clear();
      }

      /// <summary>
      /// Gathers items drawn as point markers. Each one must not be drawn as a route, must have a
      /// GPS route, must have its first point inside the visible map bounds, and must have an icon.
      /// </summary>
      private IList<IRouteControlItem> GetAllVisibleMarkerItems()
      {
         IGPSBounds bounds = MapControlBounds;
         IList<IRouteControlItem> items = new List<IRouteControlItem>();
         foreach (IRouteControlItem item in RouteControl.Items)
            if (
               item.DisplayRoute == false && 
               item.Item.GPSRoute != null && item.Item.GPSRoute.Count > 0 &&
               bounds.Contains(item.Item.GPSRoute[0].Value) &&
               item.Icon != null
            ) {
               items.Add(item);
            }
         return items;
      }
      /// <summary>
      /// Selected markers are never clustered and are always kept, even outside the visible bounds,
      /// because they come from the selection rather than from the visible list. Removing an item
      /// that was not visible does nothing.
      /// </summary>
      private void ClusterMarkers(IList<IRouteControlItem> allMarkerItems, IList<IRouteControlItem> markerItems, IList<Cluster> markerClusters)
      {
         markerItems.Clear();
         markerClusters.Clear();
         // Add markers that were explicitly selected and remove them from the cluster search
         foreach (IRouteControlSelection selection in RouteControl.SelectedItems)
         {
            if (IsMarkerSelected(selection) && HasGPSData(selection.Item))
            {
               markerItems.Add(selection.Item);
               allMarkerItems.Remove(selection.Item);
            }
         }

         // The pixel position of latitude 0, longitude 0 serves as the grid origin, so cells are
         // measured from that point rather than from the control's corner.
         Point pixelOffset = MapControl.MapProjection.GPSToPixel(MapControl.Center, MapControl.Zoom, new GPSPoint(0, 0, 0));
         
         // Cluster nearby markers: Fine cluster first, but if there are too many markers try larger cluster pixel size
         IDictionary<ClusterPosition, Cluster> fineClusters = new Dictionary<ClusterPosition, Cluster>();
         IDictionary<ClusterPosition, Cluster> coarseClusters = new Dictionary<ClusterPosition, Cluster>();
         // Each item is placed in both grids in one pass, so switching to the coarse grid needs no
         // second pass.
         foreach (IRouteControlItem item in allMarkerItems)
         {
            ClusterPosition finePosition = ClusterPosition.Calculate(MapControl.MapProjection, pixelOffset, MapControl.Center, MapControl.Zoom, item.Item.GPSRoute[0].Value, ClusterPosition.FineClusterPixelSize);
            if (!fineClusters.ContainsKey(finePosition))
               fineClusters.Add(finePosition, new Cluster());
            fineClusters[finePosition].Add(item);

            ClusterPosition coarsePosition = ClusterPosition.Calculate(MapControl.MapProjection, pixelOffset, MapControl.Center, MapControl.Zoom, item.Item.GPSRoute[0].Value, ClusterPosition.CoarseClusterPixelSize);
            if (!coarseClusters.ContainsKey(coarsePosition))
               coarseClusters.Add(coarsePosition, new Cluster());
            coarseClusters[coarsePosition].Add(item);
         }

         // Choose which cluster to use
         IDictionary<ClusterPosition, Cluster> useCluster = fineClusters;
         // The threshold counts clusters, not markers. 100 fine clusters stays fine, while 101
         // switches to the 50-pixel grid.
         if (useCluster.Count > 100)
            useCluster = coarseClusters;
         // Convert to flat list
         foreach (Cluster cluster in useCluster.Values)
            markerClusters.Add(cluster);
      }
      /// <summary>
      /// Places the marker at the item's first GPS point and passes clicks and double clicks on to
      /// the route control.
      /// </summary>
      private MapMarker CreateItemMapMarker(IRouteControlItem item)
      {
         IRouteControlItem clickItem = item; // clickItem used in closure below
         MapMarker mapMarker = new MapMarker(
            item.Item.GPSRoute[0].Value,
            item.Icon,
            true,
            MarkerDefaultZIndex
         );
         mapMarker.Click += delegate(object sender, MouseEventArgs e)
         {
            RouteControl.OnItemClick(clickItem);
         };
         mapMarker.DoubleClick += delegate(object sender, MouseEventArgs e)
         {
            RouteControl.OnItemDoubleClick(clickItem);
         };
         return mapMarker;
      }
      private MapMarker CreateClusterMapMarker(Cluster cluster)
      {
         IGPSLocation center = cluster.Location;
         // The icon is chosen by the number of items in the cluster.
         MapIcon clusterIcon = MapIconCache.Instance.GetClusterIcon(cluster.ItemCount);
         MapMarker mapMarker = new MapMarker(
            new GPSPoint(center.LatitudeDegrees, center.LongitudeDegrees, float.NaN),
            clusterIcon,
            true,
            MarkerClusterDefaultZIndex
         );
         mapMarker.Click += delegate(object sender, MouseEventArgs e)
         {
            // First check if ctrl is not pressed
            if ((Control.ModifierKeys & Keys.Control) == 0)
            {
               this.selectedClusters.Clear();
               // Clear selected items in map control
               try
               {
                  // Stops OnRouteControlSelectedItemsChanged from clearing clusters and refreshing
                  // while the selection is being emptied. The finally block resets the flag even
                  // if the assignment throws.
                  ignoreSelectionChange = true;
                  RouteControl.SelectedItems = null;
               }
               finally
               {
                  ignoreSelectionChange = false;
               }
            }

            // Select cluster
            if (selectedClusters.Contains(cluster))
               selectedClusters.Remove(cluster);
            else
               selectedClusters.Add(cluster);
            // Only the info box is refreshed; the markers themselves do not change.
            RefreshInfoBoxOverlay();
         };
         mapMarker.DoubleClick += delegate(object sender, MouseEventArgs e)
         {
            // Zooms to the zoom level that fits the cluster's item points and centres on the
            // cluster's location.
            IGPSBounds bounds = cluster.Bounds;
            double zoom = MapControl.ComputeZoomToFit(bounds);
            MapControl.SetLocation(center, zoom);
         };
         return mapMarker;
      }
      /// <summary>
      /// Carries the cluster selection over to the new clusters. Items from old selected clusters
      /// are pooled with the selected markers. A new cluster counts as selected only if all of its
      /// items are in that pool, and any items left over become ordinary marker selections. For
      /// example, if old cluster {A,B,C} was selected and the new clusters are {A,B} and {C,D},
      /// then {A,B} is selected, C becomes a plain selection and D stays unselected.
      /// </summary>
      private void RefreshSelectedClusters(IList<Cluster> groupClusters)
      {
         // Check if we need to re-select clusters
         if (selectedClusters.Count == 0) return;

         // Index passed in clusters
         IDictionary<IRouteControlItem, IRouteControlItem> itemsToSelect = new Dictionary<IRouteControlItem, IRouteControlItem>();
         foreach (Cluster cluster in selectedClusters)
         {
            foreach (IRouteControlItem item in cluster.Items)
               itemsToSelect.Add(item, item);
         }
         
         // Remove any selected markers in route control selected items that 
         // is part of a cluster from the list
         IList<IRouteControlSelection> others = new List<IRouteControlSelection>();
         foreach (IRouteControlSelection selection in RouteControl.SelectedItems)
         {
            if (IsMarkerSelected(selection))
            {
               if (HasGPSData(selection.Item) && !itemsToSelect.ContainsKey(selection.Item))
                  itemsToSelect.Add(selection.Item, selection.Item);
            }
            else
               others.Add(selection);
         }

         selectedClusters.Clear();
         // If the pool is empty, the route control's selection is left untouched.
         if (itemsToSelect.Count > 0)
         {
            // Go through cluster, check which ones are selected and select
            foreach (Cluster cluster in groupClusters)
            {
               bool isSelected = true;
               foreach (IRouteControlItem item in cluster.Items)
               {
                  if (!itemsToSelect.ContainsKey(item))
                  {
                     isSelected = false;
                     break;
                  }
               }
               if (isSelected)
               {
                  foreach (IRouteControlItem item in cluster.Items)
                     itemsToSelect.Remove(item);
                  selectedClusters.Add(cluster);
               }
            }

            // Build new list of selected items
            IList<IRouteControlSelection> selectedItems = new List<IRouteControlSelection>();
            // Leftover items are selected as whole items, and the range selections set aside
            // earlier are appended after them.
            foreach (IRouteControlItem item in itemsToSelect.Values)
               selectedItems.Add(new RouteControlSelection(item));
            foreach (IRouteControlSelection selection in others)
               selectedItems.Add(selection);

            // Update route control selection
            try
            {
               ignoreSelectionChange = true;
               RouteControl.SelectedItems = selectedItems;
            }
            finally
            {
               ignoreSelectionChange = false;
            }
         }
      }
      /// <summary>
      /// Removes both overlays and sets the references to null, so a later refresh starts with no
      /// info box or selection box.
      /// </summary>
      private void ClearInfoBoxOverlay()
      {
         if (selectedInfo != null)
         {
            MapControl.RemoveOverlay(selectedInfo);
            selectedInfo = null;
         }
         if (multiSelectionBox != null)
         {
            MapControl.RemoveOverlay(multiSelectionBox);
            multiSelectionBox = null;
         }
      }
      /// <summary>
      /// The info box is hidden here and shown again only when there is something to display. The
      /// selection box is always removed and rebuilt.
      /// </summary>
      private void RefreshInfoBoxOverlay()
      {
         if (selectedInfo != null)
            selectedInfo.Visible = false;
         if (multiSelectionBox != null)
         {
            MapControl.RemoveOverlay(multiSelectionBox);
            multiSelectionBox = null;
         }
         
         // Collect all selected items - both through selected items list in route control as well as selected clusters
         IList<IRouteControlItem> selectedItems = new List<IRouteControlItem>();
         IList<IGPSPoint> locations = new List<IGPSPoint>();
         foreach (IRouteControlSelection selection in RouteControl.SelectedItems)
         {
            if (IsMarkerSelected(selection) && HasGPSData(selection.Item))
            {
               selectedItems.Add(selection.Item);
               locations.Add(selection.Item.Item.GPSRoute[0].Value);
            }
         }
         // Add selected clusters
         foreach (Cluster selectedCluster in selectedClusters)
         {
            // The list Contains check skips items that are already counted.
            foreach (IRouteControlItem item in selectedCluster.Items)
            {
               if (!selectedItems.Contains(item))
                  selectedItems.Add(item);
            }
            // Each cluster adds one location, its centre, rather than one per item.
            locations.Add(selectedCluster.Location);
         }

         // Collect data to display in box
         string infoName = "";
         String[] infoValues = new String[0];
         string disposedBy = "";
         IGPSPoint infoPoint = null;
         // Exactly one item gets its details from InfoLinesProvider at its first GPS point.
         if (selectedItems.Count == 1)
         {
            IRouteControlItem selectedItem = selectedItems[0];
            DravoVanSoftware.Common.Data.Fitness.IGPSRouteItem routeItem = selectedItem.Item;
            if (routeItem.GPSRoute != null && routeItem.GPSRoute.Count > 0)
            {
               InfoLinesProvider.GetInfoForSingleMapMarker(selectedItems[0], out infoName, out infoValues, out disposedBy);
               infoPoint = routeItem.GPSRoute[0].Value;
            }
         }
         else if (selectedItems.Count > 1)
         {
            // Two or more items show only a count, for example 3 for three selected markers. The
            // box is placed at the centre of the bounds of the collected locations.
            infoValues = new string[] { String.Format(Resources.UI_Controls_RouteControl_RouteMarkerLayer_NumItemSelected, selectedItems.Count) };
            IGPSBounds bounds = GPSBounds.FromGPSPoints(locations);
            IGPSLocation center = bounds.Center;
            infoPoint = new GPSPoint(center.LatitudeDegrees, center.LongitudeDegrees, float.NaN);
            
            // Show a box around the selected area
            IList<IGPSPoint> boundPoints = new List<IGPSPoint>();
            boundPoints.Add(new GPSPoint(bounds.NorthLatitudeDegrees, bounds.WestLongitudeDegrees, float.NaN));
            boundPoints.Add(new GPSPoint(bounds.NorthLatitudeDegrees, bounds.EastLongitudeDegrees, float.NaN));
            boundPoints.Add(new GPSPoint(bounds.SouthLatitudeDegrees, bounds.EastLongitudeDegrees, float.NaN));
            boundPoints.Add(new GPSPoint(bounds.SouthLatitudeDegrees, bounds.WestLongitudeDegrees, float.NaN));
            // The first corner is repeated to close the ring of the rectangle drawn around the
            // selection.
            boundPoints.Add(new GPSPoint(bounds.NorthLatitudeDegrees, bounds.WestLongitudeDegrees, float.NaN));
            multiSelectionBox = new MapPolygon(boundPoints, 1, Color.FromArgb(80, 0, 0, 0), Color.FromArgb(120, 230, 240, 245));
            MapControl.AddOverlay(multiSelectionBox);
         }

         // Display info for selected items
         if (infoPoint != null)
         {
            // With no name and no values, the info box stays hidden from the start of this method.
            if (infoName.Length > 0 || infoValues.Length > 0)
               UpdateMapInfoBox(ref selectedInfo, infoPoint, infoName, infoValues, disposedBy);
         }
      }

      /// <summary>
      /// A selection with neither time ranges nor distance ranges selects the whole item, which
      /// this layer treats as selecting its marker.
      /// </summary>
      private static bool IsMarkerSelected(IRouteControlSelection selection)
      {
         return selection.TimeRanges == null && selection.DistanceMetersRanges == null;
      }
      /// <summary>
      /// True when the item has at least one GPS point, which is needed because markers are placed
      /// at GPSRoute[0].
      /// </summary>
      private static bool HasGPSData(IRouteControlItem item)
      {
         return item.Item.GPSRoute != null && item.Item.GPSRoute.Count > 0;
      }
   }
}
