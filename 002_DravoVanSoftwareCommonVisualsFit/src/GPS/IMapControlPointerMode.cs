/*
 * Declares a switchable mouse tool for the map with an identity and tool image, entry and exit
 * calls, its own drawing, and mouse, key and focus handlers.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness.GPS
{
	public interface IMapControlPointerMode
	{
		Guid Id { get; }
		string Name { get; }
		Image ToolImage { get; }
		void EnterMode();
		void ExitMode();
		void Draw(IMapDrawContext drawContext);
		void OnLostFocus(IMapDrawContext drawContext);
		/// <summary>
		/// Only mouse-down is given the object already hit.
		/// </summary>
		bool OnMouseDown(MouseEventArgs e, IMapDrawContext drawContext,
			IMapControlObject hit, out Cursor cursor);
		bool OnMouseUp(MouseEventArgs e, IMapDrawContext drawContext,
			out Cursor cursor);
		bool OnMouseMove(MouseEventArgs e, IMapDrawContext drawContext,
			out Cursor cursor);
		bool OnKeyDown(KeyEventArgs e);
	}
}
