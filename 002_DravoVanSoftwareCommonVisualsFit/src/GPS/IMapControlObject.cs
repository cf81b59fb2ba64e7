/*
 * Declares a hit-testable map item: pixel bounds, highlight and selection drawing, and an info box
 * measured by InfoSize and drawn into a given rectangle.
 */
#region Using directives

using System.Drawing;

#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness.GPS
{
	public interface IMapControlObject
	{
		Rectangle PixelBounds(IMapDrawContext drawContext);
		void DrawHighlight(IMapDrawContext drawContext);
		void DrawSelected(IMapDrawContext drawContext);
		Size InfoSize(IMapDrawContext drawContext, bool bSelected);
		void DrawInfo(IMapDrawContext drawContext,
			Rectangle infoRect, bool bSelected);
	}
}
