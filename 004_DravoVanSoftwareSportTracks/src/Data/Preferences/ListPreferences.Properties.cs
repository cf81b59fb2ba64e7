using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.Data.Preferences
{
	internal partial class ListPreferences : INotifyPropertyChanged
    {
		/// <summary>
		/// Static set of strings
		/// </summary>
		public class PropertyName
		{
			/// <summary>
			/// These are the names raised through PropertyChanged. Each must match its property
			/// name for bindings to react.
			/// </summary>
			public const string Columns = "Columns";
			public const string Width = "Width";
			public const string Height = "Height";
			public const string NumLockedColumns = "NumLockedColumns";
			public const string SortColumn = "SortColumn";
			public const string SortAscend = "SortAscend";
			public const string GroupBy = "GroupBy";
		}

		/// <summary>
		/// Properties for properly reflecting which columns are set, and in what order, in user prefs
		/// </summary>
		public IList<ListColumnPreferences> Columns
		{
			get { return columns; }
			set
			{
				// Stores the caller's list itself, not a copy.
				columns = value;
				NotifyPropertyChanged(PropertyName.Columns);
			}
		}

		/// <summary>
		/// Properties for setting the dimensions of this page
		/// </summary>
		public int Width
		{
			get { return width; }
			set
			{
				width = value;
				NotifyPropertyChanged(PropertyName.Width);
			}
		}

		public int Height
		{
			get { return height; }
			set
			{
				height = value;
				NotifyPropertyChanged(PropertyName.Height);
			}
		}

		public int NumLockedColumns
		{
			get { return numLockedColumns; }
			set
			{
				numLockedColumns = value;
				NotifyPropertyChanged(PropertyName.NumLockedColumns);
			}
		}

		/// <summary>
		/// Properties that indicate which column the list is currently sorted by
		/// and what kind of sorting order and grouping are currently selected
		/// </summary>
		public string SortColumn
		{
			get { return sortColumn; }
			set
			{
				sortColumn = value;
				NotifyPropertyChanged(PropertyName.SortColumn);
			}
		}

		public bool SortAscend
		{
			get { return sortAscend; }
			set
			{
				sortAscend = value;
				NotifyPropertyChanged(PropertyName.SortAscend);
			}
		}

		public string GroupBy
		{
			get { return groupBy; }
			set
			{
				groupBy = value;
				NotifyPropertyChanged(PropertyName.GroupBy);
			}
		}

		/// <summary>
		/// Deep copy so we don't get aliasing effects when user is playing with properties or preferences
		/// </summary>
		/// <returns></returns>
		public ListPreferences Clone()
		{
			// Sort column and grouping go through the constructor. The clone has no subscribers
			// yet, so its setters below notify nobody.
			ListPreferences clone = new ListPreferences(this.columnDefaults, this.sortColumn, this.groupBy);
			// The list is new, but it holds the same ListColumnPreferences objects as this
			// instance.
			clone.Columns = new List<ListColumnPreferences>(this.columns);
			clone.Width = this.width;
			clone.Height = this.height;
			clone.NumLockedColumns = this.numLockedColumns;
			clone.SortAscend = this.sortAscend;
			return clone;
		}
	}

	internal partial class ListPreferences : INotifyPropertyChanged
	{
		#region INotifyPropertyChanged Members

		private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

		/// <summary>
		/// Notify subclasses that our property(ies) changed
		/// </summary>
		/// <param name="propertyName">The name of the property that changed</param>
		internal void NotifyPropertyChanged(String propertyName)
		{
			// Raised only when something has subscribed; with no subscribers nothing happens.
			if (propertyChanged != null)
				propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Enable subclasses to bind to the PropertyChanged event
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			add { propertyChanged += value; }
			remove { propertyChanged -= value; }
		}
		#endregion
	}
}
