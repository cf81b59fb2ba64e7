using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Device.GarminGPS;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI
{
  /// <summary>
  /// Offers sending a route to a device as a course; a device takes one course at a time, so a
  /// selection of several routes gets no action.
  /// </summary>
  class ExtendRouteExportActions : IExtendRouteExportActions
  {
    public IList<IAction> GetActions(IRoute route)
    {
      IList<IAction> actions = new List<IAction>();
      if (route != null)
      {
        actions.Add(new ExportRouteToDevice(route));
      }
      return actions;
    }

    public IList<IAction> GetActions(IList<IRoute> routes)
    {
      if (routes != null && routes.Count == 1)
      {
        return GetActions(routes[0]);
      }
      return new List<IAction>();
    }
  }
}
