using System;
using System.Collections.Generic;

using DravoVanSoftware.Common.Visuals.Mapping;

namespace DravoVanSoftware.Tests.Maps
{
    /// <summary>
    /// A route control of the test's own: it holds the map, items and selection it is given, and
    /// raises no events.
    /// </summary>
    internal class TestRouteControl : IRouteControl
    {
        public IMapControl MapControl { get; set; }
        public IList<IRouteControlItem> Items { get; set; }
        public IList<IRouteControlSelection> SelectedItems { get; set; } = new List<IRouteControlSelection>();
        public IRouteControlPointerMode PointerMode { get; set; }
        public bool HasDraggedMouse { get { return false; } }
        public bool Visible { get; set; }
        public void OnItemClick(IRouteControlItem item) { }
        public void OnItemDoubleClick(IRouteControlItem item) { }
        public event EventHandler MapControlChanged;
        public event EventHandler PointerModeChanged;
        public event EventHandler ItemsChanged;
        public event EventHandler SelectedItemsChanged;
        public event EventHandler Resize;
        public event EventHandler VisibleChanged;
        public event EventHandler Disposed;
    }
}
