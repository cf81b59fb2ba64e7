/*
 * Builds a recorded route view whose selection holds one 3200 m route. It asks every
 * IExtendRouteViewActions provider in the device plug-in's assembly for its Export actions and
 * expects exactly one: the device action, titled with LabelDevice and enabled.
 */
using System.Collections;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin;
using Xunit;

namespace DravoVanSoftware.Tests.Plugins
{
    /// <summary>
    /// The routes view builds its Export menu from the plug-ins' IExtendRouteViewActions; part
    /// 005 must offer sending the selected route to a device there.
    /// </summary>
    public class RouteToDeviceTests
    {
        [Fact]
        public void RoutesViewExportMenuOffersTheDevice()
        {
            Recorder<IRoute> route = new Recorder<IRoute>();
            route.Values["TotalDistanceMeters"] = 3200f;
            Recorder<ISelectionProvider> selection = new Recorder<ISelectionProvider>();
            // The route is reached only through the view's SelectionProvider.SelectedItems, so the
            // route, selection and view recorders are chained here.
            selection.Values["SelectedItems"] = new ArrayList { route.Object };
            Recorder<IRouteView> view = new Recorder<IRouteView>();
            view.Values["SelectionProvider"] = selection.Object;

            // Only the assembly that holds ExtendFitnessDevices is scanned, so no other plug-in's
            // actions can appear in the list.
            IList<IExtendRouteViewActions> extensions = PluginManager.ConstructExtensionProviders<IExtendRouteViewActions>(
                new[] { typeof(SportTracks.Device.GarminAPI.ExtendFitnessDevices).Assembly }, typeof(IExtendRouteViewActions));
            List<IAction> actions = new List<IAction>();
            foreach (IExtendRouteViewActions extension in extensions)
                actions.AddRange(extension.GetActions(view.Object, ExtendViewActions.Location.Export));

            IAction device = Assert.Single(actions);
            Assert.Equal(CommonResources.Text.LabelDevice, device.Title);
            Assert.True(device.Enabled);
        }
    }
}
