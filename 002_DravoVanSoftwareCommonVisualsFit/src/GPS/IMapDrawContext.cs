/*
 * Bundles what drawing and hit testing need: the Graphics, draw and clip areas, font, projection
 * with its center and zoom, highlight and selection, and display units.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;

#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness.GPS
{
	public interface IMapDrawContext
	{
		Graphics Graphics { get; }
		Rectangle DrawRectangle { get; }
		Rectangle ClipRectangle { get; }
		Font Font { get; }
		IMapProjection Projection { get; }
		IGPSLocation Center { get; }
		double ZoomLevel { get; }
		IMapControlObject Highlight { get; }
		ICollection<IMapControlObject> Selected { get; }
		Length.Units DistanceUnits { get; }
		Length.Units ElevationUnits { get; }
		GPSLocation.Units GPSLocationUnits { get; }

		/// <summary>
		/// Pairs with PutDrawObject to fetch and hand back disposable drawing resources keyed by
		/// type and id.
		/// </summary>
		IDisposable GetDrawObject(Type objectType, string id);
		void PutDrawObject(Type objectType, string id, IDisposable drawObj);
	}
}
