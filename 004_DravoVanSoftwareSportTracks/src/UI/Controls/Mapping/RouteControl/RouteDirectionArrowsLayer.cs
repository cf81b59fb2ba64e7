using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using DravoVanSoftware.Common.Data.GPS;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Visuals.Drawing;

using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl
{
   internal class RouteDirectionArrowsLayer : RouteControlLayerBase, IRouteControlLayer
   {
      static private int ArrowDefaultZIndex = 10;
      private class DirectionArrow
      {
         private IGPSPoint location;
         private float angle;

         public DirectionArrow(IGPSPoint location, float angle)
         {
            this.location = location;
            this.angle = angle;
         }

         public IGPSPoint Location
         {
            get { return location; }
         }
         public float Angle
         {
            get { return angle; }
         }
      }
      /// <summary>
      /// Markers this layer has placed on the map; each refresh removes and clears them before
      /// building new ones.
      /// </summary>
      readonly IList<IMapOverlay> arrowOverlays = new List<IMapOverlay>(); 

      private bool routeSettingsChanged;
      private RouteItemsDataChangeListener listener;

      #region Constructors
      public RouteDirectionArrowsLayer(IRouteControlLayerProvider provider, IRouteControl control)
         : base(provider, control, 1)
      {
         ((INotifyPropertyChanged)Application.Instance.SystemPreferences).PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
         listener = new RouteItemsDataChangeListener(control);
         listener.PropertyChanged += new PropertyChangedEventHandler(OnRouteItemsPropertyChanged);
      }
      #endregion

      #region RouteControlLayerBase
      protected override void OnMapControlZoomChanged(object sender, EventArgs e)
      {
         RefreshOverlays();
      }

      protected override void OnMapControlCenterMoveEnd(object sender, EventArgs e)
      {
         RefreshOverlays();
      }

      protected override void OnRouteControlResize(object sender, EventArgs e)
      {
         RefreshOverlays();
      }

      protected override void OnRouteControlVisibleChanged(object sender, EventArgs e)
      {
         // Settings changes made while hidden are held in routeSettingsChanged and applied once
         // the control becomes visible.
         if (RouteControl.Visible && routeSettingsChanged)
         {
            routeSettingsChanged = false;
            RefreshOverlays();
         }
      }

      protected override void OnRouteControlMapControlChanged(object sender, EventArgs e)
      {
         RefreshOverlays();
      }

      protected override void OnRouteControlItemsChanged(object sender, EventArgs e)
      {
         RefreshOverlays();
      }
      private void OnRouteItemsPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Refresh when the color and GPS route changes for item (change has no effect, but less code)
         if (e.PropertyName == "GPSRoute" || // = IActivity.GPSRoute
             e.PropertyName == "GPSRoute" || // = IPlanned.Route 
             e.PropertyName == "Category") // = ICategoryRoute.Category.BuiltInRouteColor
         {
            RefreshOverlays();
         }
      }
      private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // A null property name means every preference may have changed.
         if (e.PropertyName == null || 
             e.PropertyName == "RouteSettings.ShowRouteArrows" ||
             e.PropertyName == "RouteSettings.RouteColor")
         {
            if (RouteControl.Visible)
               RefreshOverlays();
            else
               routeSettingsChanged = true;
         }
      }
      #endregion
      #region Private functions
      private void RefreshOverlays()
      {
         // Remove old overlays
         MapControl.RemoveOverlays(arrowOverlays);
         // Old arrows are cleared before the ShowRouteArrows check, so turning arrows off removes
         // them on the next refresh.
         arrowOverlays.Clear();

         // Check if we need to reset
         if (MapControlChanged)
            ResetMapControl();

         // Check if arrows should be added
         if (!Application.Instance.SystemPreferences.RouteSettings.ShowRouteArrows)
            return; // arrows not allowed

         // Add arrows for each item
         foreach (IRouteControlItem item in RouteControl.Items)
         {
            // Hidden items and items without points are skipped; GetArrows reads route[0] without
            // a check.
            if (item.DisplayRoute && item.Item.GPSRoute != null && item.Item.GPSRoute.Count > 0)
               AddRouteArrowOverlays(item);
         }
      }

      private void AddRouteArrowOverlays(IRouteControlItem item)
      {
         IGPSLocation topLeft;
         double distanceMeters;
         IGPSPoint p1, p2, p3;

         // Initial spacing is the ground distance between the map center and the location of pixel
         // (100, 0) at this zoom. A zero distance becomes 100000, which GetArrows treats as
         // showing no arrows.
         topLeft = MapControl.MapProjection.PixelToGPS(MapControl.Center, MapControl.Zoom, new Point(100,0));
         p1 = new GPSPoint(MapControl.Center.LatitudeDegrees, MapControl.Center.LongitudeDegrees, float.NaN);
         p2 = new GPSPoint(topLeft.LatitudeDegrees, topLeft.LongitudeDegrees, float.NaN);
         distanceMeters = p1.DistanceMetersToPoint(p2);
         if (distanceMeters == 0)
            distanceMeters = 100000;

         // GetArrows returns empty collection when too many arrows,
         //  so increase interval and retry
         IList<DirectionArrow> arrows = new List<DirectionArrow>();
         // Each failed try widens the spacing by 1.6, e.g. 500 m, 800 m, 1280 m. The loop ends at
         // the latest once spacing reaches 100000 m, where GetArrows returns true.
         while (!GetArrows(item, arrows, distanceMeters))
         {
            distanceMeters *= 1.6; // increase interval between arrows
         }
         foreach (DirectionArrow da in arrows)
         {
            MapIcon icon = MapIconCache.Instance.GetRouteDirectionArrow(da.Angle);
            MapMarker m = new MapMarker(da.Location, icon, false, ArrowDefaultZIndex);
            arrowOverlays.Add(m);
         }

         // Add overlays
         MapControl.AddOverlays(arrowOverlays);
      }

      /// <summary>
      /// Limits count only arrows inside the map bounds; the lower one applies when GPS points are
      /// shown.
      /// </summary>
      private const int MAXARROWSPERITEM = 60; // if more than 60, take line off the map
      private const int MAXARROWSPERITEM_WGPSPOINTS = 20; // if more than 20, take line off the map
      private bool GetArrows(IRouteControlItem item, IList<DirectionArrow> arrows, double arrowIntervalDistanceMeters)
      {
         // GPS Points: Set a little lower than arrows
         int maxArrowsPerItem = MAXARROWSPERITEM;
         if (Application.Instance.SystemPreferences.RouteSettings.ShowGPSPoints)
            maxArrowsPerItem = MAXARROWSPERITEM_WGPSPOINTS;

         // Return arrows at least arrowIntervalDistanceMeters apart
         arrows.Clear();
         // This threshold is what ends the retry loop in AddRouteArrowOverlays.
         if (arrowIntervalDistanceMeters >= 100000)
            return true; // if limit is this high, then just return blank
         
         IGPSBounds mapBounds = MapControlBounds;
         IGPSRoute route = item.Item.GPSRoute;
         IGPSPoint prevPoint = route[0].Value;
         double traveledMeters = 0;
         // The first arrow sits one interval along the route, not at its start.
         double nextArrowMeters = arrowIntervalDistanceMeters;
         float lastAngle = 0; 
         for (int j = 1; j < route.Count; j++)
         {
            double prevCurrentDistanceMeters = route[j].Value.DistanceMetersToPoint(prevPoint);
            // Zero-length segments from repeated points are skipped, which keeps the fraction
            // below from dividing by zero; prevPoint still advances.
            if (prevCurrentDistanceMeters > 0)
            {
               // keep track of how far we've gone so far (avoids duplicate arrows on same segment)
               while (traveledMeters + prevCurrentDistanceMeters >= nextArrowMeters)
               {
                  // Check if point is visible
                  double fractionOverSegment = (nextArrowMeters - traveledMeters)/prevCurrentDistanceMeters;
                  // Traveled 900 m, next arrow at 1000 m, segment 250 m gives a fraction of 0.4. A
                  // long segment can hold several arrows, and nextArrowMeters advances for arrows
                  // off the map too, so spacing is measured along the whole route.
                  IGPSPoint gpsCenter = GPSUtils.GetPointOnSegment(prevPoint, route[j].Value, fractionOverSegment);
                  if (mapBounds.Contains(gpsCenter))
                  {
                     // Compute arrow angle.  When two points are really close, sometimes the pixel
                     //  calculation makes them the same, so we'll look at a few more
                     //  points in the future to get a better angle.  Also, not all
                     //  points issued by the Garmin device create usefull headings. For
                     //  example, when simulating a trip with the GPS, the first point
                     //  after the start of the activity always has an angle of NaN.  It's
                     //  better to copy the last usefull one than to just give no angle
                     float angle = 0;
                     angle = GetArrowAngle(MapControl.MapProjection, MapControl.Center, MapControl.Zoom,
                        prevPoint, route[j].Value, 3);
                     // A NaN angle reuses the previous arrow's angle, or 0 before the first arrow.
                     if (Single.IsNaN(angle))
                        angle = lastAngle;
                     
                     arrows.Add(new DirectionArrow(gpsCenter, angle));
                     lastAngle = angle;
                     // The check uses >, so the list reaches the limit plus one before the try
                     // fails and the caller retries wider.
                     if (arrows.Count > maxArrowsPerItem)
                        return false;
                  }
                  nextArrowMeters += arrowIntervalDistanceMeters;
               }
               traveledMeters += prevCurrentDistanceMeters;
            }
            prevPoint = route[j].Value;
         }
         return true;
      }

      /// <summary>
      /// Each recursive call lowers the zoom by another 4, so with n = 3 the projection is tried at
      /// zoom minus 4, 8 and 12; if the last try still gives NaN, NaN is returned.
      /// </summary>
      private float GetArrowAngle(IMapProjection mapProjection, IGPSLocation mapCenter, double mapZoom, IGPSPoint priorPoint, IGPSPoint thisPoint, int n)
      {
         // The angle doesn't match the position a few times. 
         // Changing the zoom level solves the problem
         mapZoom = mapZoom - 4;

         // compute angle in pixel space to avoid spherical distortion
         Point priorPOINT = mapProjection.GPSToPixel(mapCenter, mapZoom, priorPoint);
         Point thisPOINT = mapProjection.GPSToPixel(mapCenter, mapZoom, thisPoint);
         LineF lineF = new LineF(priorPOINT, thisPOINT);
         float angle = lineF.Angle();

         // due to rounding
         if (Single.IsNaN(angle) && n > 1)
            return GetArrowAngle(mapProjection, mapCenter, mapZoom, priorPoint, thisPoint, n - 1);

         return angle;
      }
      #endregion
   }
}
