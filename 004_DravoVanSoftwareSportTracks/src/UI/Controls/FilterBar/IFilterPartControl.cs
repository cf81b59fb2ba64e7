/*
 * Contract for a filter-bar control that edits one filter part, follows theme and UI culture
 * changes, and raises events on filter change or removal request.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.SportTracks.Data.ActivityFilter;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterBar
{
	interface IFilterPartControl
	{
		Control TheControl { get; }
		IFilterPart FilterPart { get; set; }

		void ThemeChanged(ITheme theme);
		void UICultureChanged(CultureInfo culture);

		event EventHandler FilterChanged;
		event EventHandler RemoveControlClicked;
	}
}
