using System.Drawing;

namespace DravoVanSoftware.SportTracks.Data
{
	/// <summary>
	/// Represents a column or value displayed in an ItemList
	/// </summary>
	public interface IListItem
	{
		/// <summary>
		/// The Column ID that will be used to represent this item visually on user lists
		/// </summary>
		string Id { get; }
		
		/// <param name="columnId">
		/// Should return the displayed value of the list item within that column. 
		/// Except in the case of sorting (which should return the underlying value),
		/// Text should equal the 'to-string' output of the IComparable in terms of
		/// sorting. The presenter may chose to operate on the text value to improve performance.
		/// </param>
		string Text(string columnId);

		/// <summary>
		/// Gets the name of the group this pair should belong to
		/// </summary>
		string GroupName { get; }

		/// <summary>
		/// Default column width in pixels and the text alignment within the column.
		/// </summary>
		int Width { get; }
		StringAlignment Align { get; }
	}
}
