namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// What happened to a collection. Clear is another name for Reset, Change for Replace.
	/// </summary>
	public enum NotifyCollectionChangedAction
	{
		/// <summary>
		/// Items were added; they are in NewItems.
		/// </summary>
		Add,

		/// <summary>
		/// Items were removed; they are in OldItems.
		/// </summary>
		Remove,

		/// <summary>
		/// An item was put in the place of another: OldItems holds the old one, NewItems the new.
		/// </summary>
		Replace,

		/// <summary>
		/// An item changed place; it is in both NewItems and OldItems.
		/// </summary>
		Move,

		/// <summary>
		/// The contents changed too much to describe item by item.
		/// </summary>
		Reset,

		Clear = Reset,
		Change = Replace
	}
}
