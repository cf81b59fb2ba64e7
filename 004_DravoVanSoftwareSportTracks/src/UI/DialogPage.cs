/*
 * String constants naming the properties whose changes a dialog page reports, so handlers can
 * compare event property names against one shared set.
 */
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI
{
	class DialogPage
	{

		/// <summary>
		/// The different properties that we notify about.
		/// </summary>
		public class PropertyName
		{
			public const string PageName = "PageName";
			public const string Title = "Title";
			public const string Status = "Status";
			public const string MenuPath = "MenuPath";
			public const string MenuEnabled = "MenuEnabled";
			public const string MenuVisible = "MenuVisible";
			public const string PageMaximized = "PageMaximized";
		}
	}
}
