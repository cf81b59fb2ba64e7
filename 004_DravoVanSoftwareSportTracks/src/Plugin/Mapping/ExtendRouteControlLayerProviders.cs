/*
 * Supplies the route control with five layer providers (GPS track, direction arrows, track points,
 * track markers and route markers), each a small LayerProvider that holds a delegate to build its
 * layer. When the route control asks a provider for a layer, the provider passes itself and the
 * control to its delegate, so each layer is built knowing which provider made it.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping.RouteControl;

namespace DravoVanSoftware.SportTracks.Plugin.Mapping
{
   /// <summary>
   /// The program's own route control layers: routes, direction arrows, GPS points, route markers
   /// (start, finish, laps, pauses) and the markers of the items.
   /// </summary>
   class ExtendRouteControlLayerProviders : IExtendRouteControlLayerProviders
   {
      public IList<IRouteControlLayerProvider> RouteControlLayerProviders
      {
         get
         {
            // A new array of new providers is built on every read, so two reads never return the
            // same provider objects.
            return new IRouteControlLayerProvider[] {
               new LayerProvider(delegate(IRouteControlLayerProvider p, IRouteControl c) { return new RouteGPSTrackLayer(p, c); }),
               new LayerProvider(delegate(IRouteControlLayerProvider p, IRouteControl c) { return new RouteDirectionArrowsLayer(p, c); }),
               new LayerProvider(delegate(IRouteControlLayerProvider p, IRouteControl c) { return new RouteGPSTrackPointsLayer(p, c); }),
               new LayerProvider(delegate(IRouteControlLayerProvider p, IRouteControl c) { return new RouteGPSTrackMarkersLayer(p, c); }),
               new LayerProvider(delegate(IRouteControlLayerProvider p, IRouteControl c) { return new RouteMarkerLayer(p, c); })
            };
         }
      }

      private class LayerProvider : IRouteControlLayerProvider
      {
         /// <summary>
         /// Builds the layer from this provider and the control; it is set once by the constructor.
         /// </summary>
         private Func<IRouteControlLayerProvider, IRouteControl, IRouteControlLayer> create;

         public LayerProvider(Func<IRouteControlLayerProvider, IRouteControl, IRouteControlLayer> create)
         {
            this.create = create;
         }

         public IRouteControlLayer CreateControlLayer(IRouteControl control)
         {
            // Passing this lets the new layer refer back to the provider that created it.
            return create(this, control);
         }
      }
   }
}
