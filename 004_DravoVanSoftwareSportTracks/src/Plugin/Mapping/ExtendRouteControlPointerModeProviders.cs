/*
 * Supplies the route control with three pointer-mode providers: explore, edit and measure. Each
 * provider reports an id, a display name and a 16-pixel image. It creates the matching mode object
 * for a given control and passes itself in as that mode's provider.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes;

namespace DravoVanSoftware.SportTracks.Plugin.Mapping
{
   class ExtendRouteControlPointerModeProviders : IExtendRouteControlPointerModeProviders
   {
      public IList<IRouteControlPointerModeProvider> RouteControlPointerModeProviders
      {
         get
         {
            // Each read builds a new array and new provider instances, in the order explore, edit,
            // measure. The result is a fixed-size array, so calling Add or Remove on the returned
            // IList throws NotSupportedException.
            return new IRouteControlPointerModeProvider[] { new ExplorePointerModeProvider(), new EditPointerModeProvider(), new MeasurePointerModeProvider() };
         }
      }

      /// <summary>
      /// The id comes from the explore mode's own ID constant, so the provider and the mode it
      /// creates report the same Guid.
      /// </summary>
      private class ExplorePointerModeProvider : IRouteControlPointerModeProvider
      {
         #region IRouteControlPointerModeProvider Members

         public Guid Id
         {
            get { return ExplorePointerMode.ID; }
         }

         public string Name
         {
            get { return Resources.Visuals_MapControl_PointerMode_Explore_Text; }
         }

         public Image Image
         {
            get { return Resources.Image_16_MapPointerExplore; }
         }

         public IRouteControlPointerMode CreateControlPointerMode(IRouteControl control)
         {
            // Returns a new mode on every call, so each control gets its own explore mode instance
            // tied back to this provider.
            return new ExplorePointerMode(this, control);
         }

         #endregion
      }

      /// <summary>
      /// The name comes from this assembly's resources, but the image is taken from the shared
      /// common resources.
      /// </summary>
      private class EditPointerModeProvider : IRouteControlPointerModeProvider
      {
         #region IRouteControlPointerModeProvider Members

         public Guid Id
         {
            get { return EditPointerMode.ID; }
         }

         public string Name
         {
            get { return Resources.Visuals_MapControl_PointerMode_Edit_Text; }
         }

         public Image Image
         {
            get { return CommonResources.Images.Edit16; }
         }

         public IRouteControlPointerMode CreateControlPointerMode(IRouteControl control)
         {
            return new EditPointerMode(this, control);
         }

         #endregion
      }

      private class MeasurePointerModeProvider : IRouteControlPointerModeProvider
      {
         #region IRouteControlPointerModeProvider Members

         public Guid Id
         {
            // Unlike the other two providers, this id is a fixed literal built on every get, not a
            // constant read from the mode class. It must stay unchanged for this mode to keep its
            // identity.
            get { return new Guid("a07e1cd7-b82e-4e9c-9228-b99917a16566"); }
         }

         public string Name
         {
            get { return Resources.Visuals_MapControl_PointerMode_Measure_Text; }
         }

         public Image Image
         {
            get { return Resources.Image_16_MapPointerMeasure; }
         }

         public IRouteControlPointerMode CreateControlPointerMode(IRouteControl control)
         {
            return new MeasurePointerMode(this, control);
         }

         #endregion
      }

   }
}
