/*
 * Inserts one timed point into a route's GPS track as an undoable edit. The constructor saves the
 * control's current selection. Do inserts the point at the index and selects the route at the
 * given distance. Undo removes the point at that same index and restores the saved selection, so
 * it must follow a Do with no other change at that position in between.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Mapping;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.SportTracks.UI.Controls.Mapping.PointerModes.EditCommands
{
    public class InsertPointCommand : IEditCommand
    {
        private IRouteControl control;
        private IList<IRouteControlSelection> controlSelection;
        private IRouteControlItem routeItem;
        private double selectDistance;
        private int index;
        private DateTime time;
        private IGPSPoint point;

        public InsertPointCommand(IRouteControl control, IRouteControlItem routeItem,
            double selectDistance, int index, DateTime time, IGPSPoint point)
        {
            this.control = control;
            // The selection is copied into a new list now, so later selection changes do not alter
            // what Undo restores.
            this.controlSelection = new List<IRouteControlSelection>(control.SelectedItems);
            this.routeItem = routeItem;
            this.selectDistance = selectDistance;
            this.index = index;
            this.time = time;
            this.point = point;
        }

        #region IEditCommand Members

        public string CommandText
        {
            get { return Properties.Resources.Visuals_MapControl_InsertPointCommand_Text; }
        }

        public void Do()
        {
            routeItem.Item.GPSRoute.InsertAtPosition(index, time, point);
            // The route is edited in place and then assigned back, so the GPSRoute setter runs
            // after the change.
            routeItem.Item.GPSRoute = routeItem.Item.GPSRoute;
            control.SelectedItems = new IRouteControlSelection[] { new RouteControlSelection(routeItem, selectDistance) };
        }

        public void Undo()
        {
            routeItem.Item.GPSRoute.RemoveAt(index);
            routeItem.Item.GPSRoute = routeItem.Item.GPSRoute;
            control.SelectedItems = controlSelection;
        }

        #endregion
    }
}
