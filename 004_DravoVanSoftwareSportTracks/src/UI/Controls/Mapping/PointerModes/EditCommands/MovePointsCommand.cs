/*
 * Records a batch of GPS point moves on one route as an undoable edit. The constructor copies the
 * new points and snapshots the current values at the same indexes, along with the selection at
 * that moment. Do writes the new points and applies the selection supplied by the caller. Undo
 * writes back the snapshot and restores the saved selection.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes.EditCommands
{
  public class MovePointsCommand : IEditCommand
  {
    private IRouteControl control;
    private IList<IRouteControlSelection> controlSelection;
    private IRouteControlItem routeItem;
    /// <summary>
    /// Keyed by point index in the route; Do writes these values.
    /// </summary>
    private IDictionary<int, IGPSPoint> editPoints = new Dictionary<int, IGPSPoint>();
    /// <summary>
    /// Filled in the constructor with fresh GPSPoint copies of the route's values at each edited
    /// index, so the later in-place writes in Do cannot change what Undo restores.
    /// </summary>
    private IDictionary<int, IGPSPoint> originalPoints = new Dictionary<int, IGPSPoint>();
    private IList<IRouteControlSelection> newSelectedItems;

    public MovePointsCommand(IRouteControl control, IRouteControlItem routeItem, IDictionary<int, IGPSPoint> editPoints, IList<IRouteControlSelection> newSelectedItems)
    {
      this.control = control;
      // Copied into a new list when the command is built, so Undo restores the selection that
      // existed before the edit.
      this.controlSelection = new List<IRouteControlSelection>(control.SelectedItems);
      this.routeItem = routeItem;
      foreach (KeyValuePair<int, IGPSPoint> entry in editPoints)
      {
        this.editPoints.Add(entry.Key, entry.Value);
        IGPSPoint point = routeItem.Item.GPSRoute[entry.Key].Value;
        originalPoints.Add(entry.Key, new GPSPoint(point.LatitudeDegrees, point.LongitudeDegrees, point.ElevationMeters));
      }
      this.newSelectedItems = newSelectedItems;
    }

    public string CommandText
    {
      get
      {
        // Zero or one edited point both use the singular text; two or more fill the count into the
        // plural format.
        if (editPoints.Count > 1)
          return string.Format(Resources.Visuals_MapControl_MovePointsCommand_Many_Text, editPoints.Count);
        else
          return Resources.Visuals_MapControl_MovePointsCommand_One_Text;
      }
    }

    public void Do()
    {
      IGPSRoute route = routeItem.Item.GPSRoute;
      foreach (KeyValuePair<int, IGPSPoint> entry in editPoints)
      {
        route.StartTime.AddSeconds(route[entry.Key].ElapsedSeconds);
        route.SetValueAt(entry.Key, entry.Value);
      }
      // Assigns the route back to its own property after the in-place edits so that the property
      // setter runs again.
      routeItem.Item.GPSRoute = routeItem.Item.GPSRoute;

      this.control.SelectedItems = newSelectedItems;
    }

    public void Undo()
    {
      IGPSRoute route = routeItem.Item.GPSRoute;
      foreach (KeyValuePair<int, IGPSPoint> entry in originalPoints)
      {
        route.StartTime.AddSeconds(route[entry.Key].ElapsedSeconds);
        route.SetValueAt(entry.Key, entry.Value);
      }
      routeItem.Item.GPSRoute = routeItem.Item.GPSRoute;

      this.control.SelectedItems = controlSelection;
    }
  }
}
