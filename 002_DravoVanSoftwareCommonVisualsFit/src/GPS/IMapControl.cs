/*
 * Describes the map surface that layers, pointer modes and providers work against: repaint calls,
 * client area, display units, the route and location shown, and the selection and highlight.
 */
#region Using directives

using System.Collections.Generic;
using System.Drawing;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;

#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness.GPS
{
	public interface IMapControl
	{
		void Invalidate();
		void Invalidate(Rectangle rectangle);
		void Refresh();

		Rectangle ClientRectangle { get; }

		Length.Units DistanceUnits { get; }
		Length.Units ElevationUnits { get; }
		GPSLocation.Units GPSLocationUnits { get; }
		IGPSRoute GPSRoute { get; set; }
		IGPSLocation GPSLocation { get; set; }
		ICollection<IMapControlObject> Selected { get; set; }
		/// <summary>
		/// Read-only here, whereas Selected can be replaced through its setter.
		/// </summary>
		IMapControlObject Highlight { get; }

		IMapProvider MapProvider { get; set; }
		IMapControlPointerMode PointerMode { get; set; }
	}
}
