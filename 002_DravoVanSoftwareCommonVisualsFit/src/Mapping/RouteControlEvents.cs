using System;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// Event types of route controls.
	/// </summary>
	public static class RouteControlEvents
	{
		public delegate void ItemEventHandler(object sender, ItemEventArgs e);

		/// <summary>
		/// Names the item an event is about.
		/// </summary>
		public class ItemEventArgs : EventArgs
		{
			private IRouteControlItem item;

			public ItemEventArgs(IRouteControlItem item)
			{
				this.item = item;
			}

			public IRouteControlItem Item
			{
				get { return item; }
			}
		}
	}
}
