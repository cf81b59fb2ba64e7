/*
 * A detail page that shows the photo attached to the selected route. A single accessor binds the
 * ImageSelector to the route's "Photo" member. When the selection changes, the accessor is given
 * the new route. On refresh it pushes the value into the control, or clears and hides the control
 * when no route is selected. Clicking the image opens the photo's URL in the application's browser
 * view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Pages
{
    partial class RoutePhotoPage : RouteDetailPage
    {
        IList<IControlModelAccessor> modelAccessors;
        /// <summary>
        /// The fixed Guid is handed to the base page as this page's identifier.
        /// </summary>
        public RoutePhotoPage() : base(new Guid("30f6d546-9eb0-468d-8e5b-3d2fd84f9e62"))
        {
            InitializeComponent();
            photoImageSelector.ImageClicked += new EventHandler(photoImageSelector_ImageClicked);

            // Binds photoImageSelector to the "Photo" member of whatever model
            // ControlModelAccessors.SetModel later supplies.
            modelAccessors = new IControlModelAccessor[]
            { 
                new ImageSelectorModelAccessor(photoImageSelector, null, "Photo"),
            };
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            photoImageSelector.ThemeChanged(visualTheme);
        }

        public override void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            base.UICultureChanged(culture);
            photoImageSelector.UICultureChanged(culture);
        }

        public override string PageName
        {
            get { return DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelPhoto; }
        }

        protected override void OnSelectedItemsChanged()
        {
            // Points the accessors at the new route before the base class reacts, so any refresh
            // it triggers reads the current route.
            ControlModelAccessors.SetModel(SelectedRoute, modelAccessors);
            base.OnSelectedItemsChanged();
        }

        protected override void RefreshControls()
        {
            IRoute route = this.SelectedRoute;
            // With no route, the image location is cleared so a previous route's photo is not left
            // in the hidden control.
            if (route != null)
                ControlModelAccessors.UpdateControls(modelAccessors);
            else
                photoImageSelector.ImageLocation = null;
            photoImageSelector.Visible = route != null;
        }

        private void photoImageSelector_ImageClicked(object sender, EventArgs e)
        {
            IRoute route = this.SelectedRoute;
            if (route == null)
                return;

            // The click does nothing for a route without a photo; otherwise the photo's Url is
            // shown in the Browser view.
            if (route.Photo != null)
                this.Application.ShowView(DravoVanSoftware.SportTracks.UI.StandardViewIds.Browser, route.Photo.Url);
        }
    }
}
