/*
 * Declares a named, identified map layer that paints itself through a draw context and reports
 * which of its objects lie under a point or within a rectangle.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness.GPS
{
	public interface IMapControlLayer
	{
		Guid Id { get; }
		string Name { get; }
		string Path { get; }

		IMapControlObject HitTest(Point ptClient, bool bSelect,
			IMapDrawContext drawContext, out Cursor cursor);
		ICollection<IMapControlObject> HitTest(Rectangle rectClient,
			IMapDrawContext drawContext);
		void Draw(IMapDrawContext drawContext);
	}
}
