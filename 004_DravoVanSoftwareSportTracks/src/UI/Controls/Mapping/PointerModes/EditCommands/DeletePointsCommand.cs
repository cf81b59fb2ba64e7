/*
 * Deletes ranges of GPS points from one or more routes in a route control as an undoable edit
 * command. Before anything changes, the constructor copies the index ranges and records each point
 * to be removed, with its time and its range's lower index, and counts them for the command text.
 * Do rebuilds each route without the points that fall in any range, and puts the control's cursor
 * at the distance where the first deleted range began. Undo reinserts the recorded points into the
 * current routes and restores the selection captured at construction.
 */
using System;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals.Mapping;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes.EditCommands
{
  public class DeletePointsCommand : IEditCommand
  {
    public DeletePointsCommand(IRouteControl control, IDictionary<IRouteControlItem, IList<IValueRange<int>>> selectedIndexes)
    {
      this.control = control;
      // The selection is copied now so that Undo can restore what was selected before the delete.
      controlSelection = new List<IRouteControlSelection>(control.SelectedItems);
      foreach (KeyValuePair<IRouteControlItem, IList<IValueRange<int>>> pair in selectedIndexes)
      {
        // Each range list is copied into a new list, so adding or removing ranges in the caller's
        // lists later does not change what Do deletes.
        this.selectedIndexes.Add(pair.Key, new List<IValueRange<int>>(pair.Value));
      }

      //Figure out count, and undo info for each route
      foreach (KeyValuePair<IRouteControlItem, IList<IValueRange<int>>> pair in selectedIndexes)
      {
        IGPSRouteItem route = pair.Key.Item;
        IList<IValueRange<int>> indexes = pair.Value;
        IList<GPSInsertInfo> insertInfos = new List<GPSInsertInfo>();
        foreach (IValueRange<int> range in indexes)
        {
          // Captures the points while the route still holds them. For example, range 3..5 stores
          // three points with InsertIndex 3 and adds 3 to totalPoints.
          GPSInsertInfo info = new GPSInsertInfo(route, range);
          insertInfos.Add(info);
          totalPoints += info.Points.Count;
        }
        undoInfo.Add(route, insertInfos);
      }
    }

    public string CommandText
    {
      get
      {
        // Zero or one point uses the singular text; more points put the count into the plural
        // format.
        if (totalPoints <= 1)
        {
          return Resources.Visuals_MapControl_DeletePointsCommand_One_Text;
        }
        else
        {
          return String.Format(Resources.Visuals_MapControl_DeletePointsCommand_Many_Text, totalPoints);
        }
      }
    }

    public void Do()
    {
      IDictionary<IGPSRouteItem, IGPSRoute> newRoutes = new Dictionary<IGPSRouteItem, IGPSRoute>();
      IList<IRouteControlSelection> newSelection = new List<IRouteControlSelection>();
      foreach (KeyValuePair<IRouteControlItem, IList<IValueRange<int>>> pair in selectedIndexes)
      {
        IGPSRouteItem route = pair.Key.Item;
        IList<IValueRange<int>> indexes = pair.Value;
        // A fresh GPSRoute2 is built instead of editing in place; only the multiple-at-same-time
        // flag is carried over.
        IGPSRoute newGpsRoute = new GPSRoute2();
        newGpsRoute.AllowMultipleAtSameTime = route.GPSRoute.AllowMultipleAtSameTime;

        //Find the smallest index of the ranges
        int smallestIndex = int.MaxValue;
        // Finds the lowest Lower across the ranges. With no ranges it stays int.MaxValue, no index
        // matches it, and no selection is added for that item.
        foreach (IValueRange<int> range in indexes)
        {
          if (range.Lower < smallestIndex) smallestIndex = range.Lower;
        }

        //Figure out time to put cursor at.  We'll go from the beginning by distance to point before the smallest index
        double selectionPosition = double.NaN;
        // Sums the distances between the kept points up to smallestIndex; setting it to NaN at
        // that index freezes the total.
        double distance = 0;
        for(int i=0; i<route.GPSRoute.Count; i++)
        {
          // Example: points 0..9 with range 4..6. selectionPosition becomes the length from point
          // 0 to point 3, and the new route holds points 0-3 and 7-9.
          if (i == smallestIndex)
          {
            selectionPosition = distance;
            distance = double.NaN;  //Stop computing distance till after the cursor index
          }

          //Do not copy indexes in the ranges.
          bool copy = true;
          // An index inside any range is dropped; both bounds are inclusive.
          foreach (IValueRange<int> indexRange in indexes)
          {
            if (i >= indexRange.Lower && i <= indexRange.Upper)
            {
              copy = false;
              break;
            }
          }
          if (copy)
          {
            // The first kept point has no predecessor, so it adds no distance.
            if (!double.IsNaN(distance) && newGpsRoute.Count > 0)
            {
              distance += newGpsRoute[newGpsRoute.Count - 1].Value.DistanceMetersToPoint(route.GPSRoute[i].Value);
            }
            // Each kept point keeps its original entry time.
            newGpsRoute.Add(route.GPSRoute.EntryDateTime(route.GPSRoute[i]), route.GPSRoute[i].Value);
          }
        }

        //Add new route, keeping track of selection
        if (!double.IsNaN(selectionPosition))
        {
          // The cursor is placed at the accumulated distance in meters along the new route.
          newSelection.Add(new RouteControlSelection(pair.Key, selectionPosition));
        }
        newRoutes.Add(route, newGpsRoute);
      }
      // All routes are rebuilt before the selection is set and any route is replaced.
      control.SelectedItems = newSelection;
      foreach (KeyValuePair<IGPSRouteItem, IGPSRoute> pair in newRoutes)
      {
        pair.Key.GPSRoute = pair.Value;
      }
    }

    public void Undo()
    {
      foreach (KeyValuePair<IGPSRouteItem, IList<GPSInsertInfo>> pair in undoInfo)
      {
        IGPSRouteItem route = pair.Key;
        IList<GPSInsertInfo> insertInfos = pair.Value;
        IGPSRoute newGpsRoute = new GPSRoute2();
        // A null route gets the points reinserted into an empty route; otherwise they go into a
        // copy of the current route.
        if (route.GPSRoute != null) newGpsRoute = new GPSRoute2(route.GPSRoute);

        //Insert IGPSPoints
        foreach (GPSInsertInfo insertInfo in insertInfos)
        {
          // Ranges are reinserted in the recorded order, each at its original lower index. This
          // restores the original positions when ranges are ascending and do not overlap. For
          // example, removing 2..3 and 6..7 from ten points and then inserting at 2 and at 6 gives
          // back 0..9.
          int index = insertInfo.InsertIndex;
          foreach (GPSEntry entry in insertInfo.Points)
          {
            newGpsRoute.InsertAtPosition(index, entry.Time, entry.Point);
            index++;
          }
        }

        //Add new route
        route.GPSRoute = newGpsRoute;
      }
      // Restores the selection copied in the constructor.
      control.SelectedItems = controlSelection;
    }

    private class GPSInsertInfo
    {
      public int InsertIndex = 0;
      public IList<GPSEntry> Points = new List<GPSEntry>();

      public GPSInsertInfo(IGPSRouteItem route, IValueRange<int> range)
      {
        // The range's Lower is where the first removed point sat in the original route.
        this.InsertIndex = range.Lower;
        // Bounds are inclusive, so range 3..5 stores points 3, 4 and 5.
        for (int i = range.Lower; i <= range.Upper; i++)
        {
          Points.Add(new GPSEntry(route.GPSRoute, i));
        }
      }
    }

    private class GPSEntry
    {
      public GPSEntry(IGPSRoute route, int index)
      {
        // Time and point are read from the route as it stood when the command was built.
        this.Time = route.EntryDateTime(route[index]);
        this.Point = route[index].Value;
      }
      public DateTime Time;
      public IGPSPoint Point;
    }
    private IRouteControl control;
    private IList<IRouteControlSelection> controlSelection;
    private IDictionary<IRouteControlItem, IList<IValueRange<int>>> selectedIndexes = new Dictionary<IRouteControlItem, IList<IValueRange<int>>>();
    private int totalPoints = 0;
    private IDictionary<IGPSRouteItem, IList<GPSInsertInfo>> undoInfo = new Dictionary<IGPSRouteItem, IList<GPSInsertInfo>>();
  }
}
