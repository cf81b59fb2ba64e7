using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals
{
	/// <summary>
	/// A page of a view, listed in the view's page menu. Changes of the menu properties raise
	/// PropertyChanged with their names ("MenuEnabled" also for MenuGreyed).
	/// </summary>
	public interface IDetailPage : IDialogPage
	{
		Guid Id { get; }
		/// <summary>
		/// Path of the page in the page menu, outermost first.
		/// </summary>
		IList<string> MenuPath { get; }
		bool MenuEnabled { get; }
		bool MenuVisible { get; }
		/// <summary>
		/// Shown in the menu but greyed, e.g. while the page has nothing to show.
		/// </summary>
		bool MenuGreyed { get; }
		/// <summary>
		/// Whether the page fills the whole view; the view sets it back to false on its own.
		/// </summary>
		bool PageMaximized { get; set; }
	}
}
