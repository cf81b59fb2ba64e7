using System;
using System.Collections.Generic;
using System.Drawing;

namespace DravoVanSoftware.Common.Visuals
{
	/// <summary>
	/// A view of the main window, reached from the navigator: its page plus the title line and
	/// the tasks shown beside it.
	/// </summary>
	public interface IView : IDialogPage
	{
		/// <summary>
		/// Fixed id, by which the host finds the view, e.g. for ShowView.
		/// </summary>
		Guid Id { get; }
		string SubTitle { get; }
		/// <summary>
		/// Whether the subtitle is shown as a link; clicking it calls SubTitleClicked.
		/// </summary>
		bool SubTitleHyperlink { get; }
		/// <summary>
		/// Called when the subtitle link is clicked, with its rectangle in screen coordinates.
		/// </summary>
		void SubTitleClicked(Rectangle subTitleRect);
		/// <summary>
		/// Heading of the tasks shown for this view.
		/// </summary>
		string TasksHeading { get; }
		IList<IAction> Actions { get; }
	}
}
