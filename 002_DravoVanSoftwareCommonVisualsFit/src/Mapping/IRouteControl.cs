using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// A map panel showing route items, the selections on them, the layers drawing them and the
	/// active pointer mode.
	/// </summary>
	public interface IRouteControl
	{
		IMapControl MapControl { get; }
		IList<IRouteControlItem> Items { get; }
		IList<IRouteControlSelection> SelectedItems { get; set; }
		IRouteControlPointerMode PointerMode { get; set; }
		/// <summary>
		/// True when the last mouse press turned into a drag of the map.
		/// </summary>
		bool HasDraggedMouse { get; }
		bool Visible { get; set; }

		/// <summary>
		/// Called by a layer when the user clicks an item's marker: updates the selection (Ctrl
		/// toggles the item) and raises the control's item click event.
		/// </summary>
		void OnItemClick(IRouteControlItem item);
		void OnItemDoubleClick(IRouteControlItem item);

		event EventHandler MapControlChanged;
		event EventHandler PointerModeChanged;
		event EventHandler ItemsChanged;
		event EventHandler SelectedItemsChanged;
		event EventHandler Resize;
		event EventHandler VisibleChanged;
		event EventHandler Disposed;
	}
}
