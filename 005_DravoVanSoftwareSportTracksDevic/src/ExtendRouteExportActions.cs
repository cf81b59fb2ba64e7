using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Device.GarminGPS;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI
{
  /// <summary>
  /// Offers sending a route to a device as a course; a device takes one course at a time, so a
  /// selection of several routes gets no action. The routes view asks for its Export menu once,
  /// through IExtendRouteViewActions, so that action sends the route selected when it runs.
  /// </summary>
  class ExtendRouteExportActions : IExtendRouteExportActions, IExtendRouteViewActions
  {
    public IList<IAction> GetActions(IRouteView view, ExtendViewActions.Location location)
    {
      IList<IAction> actions = new List<IAction>();
      if (location == ExtendViewActions.Location.Export)
      {
        actions.Add(new SelectedRouteToDevice(view.SelectionProvider));
      }
      return actions;
    }

    private class SelectedRouteToDevice : IAction
    {
      private readonly ISelectionProvider selection;

      public SelectedRouteToDevice(ISelectionProvider selection)
      {
        this.selection = selection;
      }

      private IAction Action
      {
        get
        {
          IList items = selection.SelectedItems;
          return items != null && items.Count == 1 && items[0] is IRoute ? new ExportRouteToDevice((IRoute)items[0]) : null;
        }
      }

      public string Title { get { return CommonResources.Text.LabelDevice; } }
      public Image Image { get { return GarminGPS.Properties.Resources.Image_16_Device; } }
      public bool Enabled { get { IAction action = Action; return action != null && action.Enabled; } }
      public bool Visible { get { return true; } }
      public bool HasMenuArrow { get { return false; } }
      public void Refresh() { }
      public void Run(Rectangle rect)
      {
        IAction action = Action;
        if (action != null && action.Enabled)
        {
          action.Run(rect);
        }
      }
      public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
    }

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
