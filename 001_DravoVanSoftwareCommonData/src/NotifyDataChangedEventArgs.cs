using System.Collections;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// The event that is sent when a collection of data changes.
	/// </summary>
	public enum NotifyDataChangedAction
	{
		/// <summary>
		/// Indictates that items were added.
		/// </summary>
		Add,
		
		/// <summary>
		/// Indicates items were removed.
		/// </summary>
		Remove,
		
		/// <summary>
		/// Indicates items were replaced.
		/// </summary>
		Replace,
		
		/// <summary>
		/// Indicates a property was set.
		/// </summary>
		PropertySet,

		/// <summary>
		/// Indicates many items changed at once (e.g. after an import); the changed items are in NewItems.
		/// </summary>
		Reset
	}
	
	/// <inheritdoc cref="System.EventArgs"/>
	public class NotifyDataChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Which of the lists below carry data depends on this: Add fills NewItems, Remove fills
		/// OldItems, Replace fills both, and PropertySet puts the single edited item in NewItems.
		/// </summary>
		public NotifyDataChangedAction Action;
		public IList NewItems = new ArrayList();
		public IList OldItems = new ArrayList();
		/// <summary>
		/// Names of the edited properties. The queue keeps each name only once per event.
		/// </summary>
		public IList<string> PropertiesSet = new List<string>();

		/// <summary>
		/// Construct a NotifyDataChangedEventArgs
		/// </summary>
		/// <param name="action">Action</param>
		public NotifyDataChangedEventArgs(NotifyDataChangedAction action)
		{
			Action = action;
		}
	}
}
