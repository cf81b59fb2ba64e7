using System;
using System.Drawing;

using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// A source of map tiles. Zoom levels follow the provider's projection; MinimumZoom and
	/// MaximumZoom bound them.
	/// </summary>
	public interface IMapTileProvider
	{
		Guid Id { get; }
		string Name { get; }
		IMapProjection MapProjection { get; }
		double MinimumZoom { get; }
		double MaximumZoom { get; }
		/// <summary>
		/// True when zoom levels between whole numbers can be drawn (by scaling tiles).
		/// </summary>
		bool SupportsFractionalZoom { get; }
		/// <summary>
		/// Number of tiles waiting to be downloaded.
		/// </summary>
		int DownloadQueueSize { get; }

		/// <summary>
		/// Draws the tiles around center into drawRectangle, limited to clipRectangle. Tiles not
		/// yet available are requested and reported to the listener when ready; returns the
		/// number of tiles that could not be drawn.
		/// </summary>
		int DrawMap(IMapImageReadyListener readyListener, Graphics graphics, Rectangle drawRectangle, Rectangle clipRectangle, IGPSLocation center, double zoomLevel);
		/// <summary>
		/// Drops cached tiles of the given view so they are fetched again.
		/// </summary>
		void Refresh(Rectangle drawRectangle, IGPSLocation center, double zoomLevel);
	}
}
