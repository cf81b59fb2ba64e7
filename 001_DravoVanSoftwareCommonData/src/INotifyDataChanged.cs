namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// Interface that provides notification that a data element has changed.
	/// </summary>
	public interface INotifyDataChanged
	{
		/// <summary>
		/// Register for this event to be notified when items in the data
		/// collection are changed
		/// </summary>
		event NotifyDataChangedEventHandler DataChanged;
		
		/// <summary>
		/// Whether or not to queue events up.
		/// 
		/// This is very useful when firing a lot of event changes at
		/// once, as the listeners can fire their events with less
		/// overhead, ie combining a lot of single moves into one big
		/// move.
		/// </summary>
		bool QueueEvents { get; set; }
	}
}
