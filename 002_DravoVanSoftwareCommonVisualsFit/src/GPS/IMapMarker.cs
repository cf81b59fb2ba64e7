#region Using directives

using System.Drawing;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;

#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness.GPS
{
	/// <summary>
	/// An IMapMarker is at a fixed GPS coordinate,
	/// with an indicator and an information window
	/// </summary>
	public interface IMapMarker
	{
		IGPSLocation GPSLocation { get; }
		Image MarkerImage { get; }

		Size InfoSize(IMapDrawContext drawContext, bool bSelected);
		void DrawInfo(IMapDrawContext drawContext,
			Rectangle infoRect, bool bSelected);
	}
}
