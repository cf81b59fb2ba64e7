/*
 * Copies the one selected route into the logbook and opens the routes view on the copy. The
 * constructor subscribes to the selection provider's SelectedItemsChanged event and reports a
 * "Visible" change each time, so the UI reads Visible again. Visible is true only when
 * GetSingleItemOfType returns a route. Run checks the selection again before copying.
 */
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Actions
{
    class DuplicateRouteAction : ActionBase
    {
        private IApplication application;
        private ISelectionProvider selectionProvider;

        public DuplicateRouteAction(ISelectionProvider selectionProvider)
        {
            application = Application.Instance;
            this.selectionProvider = selectionProvider;
            selectionProvider.SelectedItemsChanged += new System.EventHandler(delegate
            {
                // Notifies that "Visible" has changed whenever the selection changes, so the UI
                // re-reads the Visible getter.
                OnPropertyChanged("Visible");
            });
        }

        public override string Title
        {
            get { return CommonResources.Text.ActionDuplicate; }
        }

        public override System.Drawing.Image Image
        {
            get { return CommonResources.Images.DocumentCopy16; }
        }

        public override bool Visible
        {
            get
            {
                return CollectionUtils.GetSingleItemOfType<IRoute>(selectionProvider.SelectedItems) != null;
            }
        }

        public override void Run(System.Drawing.Rectangle rectButton)
        {
            IRoute routeToDuplicate = CollectionUtils.GetSingleItemOfType<IRoute>(selectionProvider.SelectedItems);
            // Guards against the selection changing after the action was shown. In that case
            // nothing is copied and no view opens.
            if (routeToDuplicate == null)
            {
                return;
            }
            IRoute route = application.Logbook.Routes.AddCopy(routeToDuplicate);

            // For a copy whose ReferenceId is "abc", this gives "id=abc&mode=add", which opens the
            // new route in add mode.
            string arguments = "id=" + route.ReferenceId + "&mode=add";
            application.ShowView(StandardViewIds.Routes, arguments);
        }
    }
}
