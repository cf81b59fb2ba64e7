using System;
using System.Drawing;

using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Fitness.GPS
{
	/// <summary>
	/// A source of map images, with the projection they are drawn in. Zoom levels follow the
	/// projection: a lower level shows more detail.
	/// </summary>
	public interface IMapProvider : IMapProjection
	{
		Guid Id { get; }
		string Name { get; }
		double MinZoomLevel { get; }
		double MaxZoomLevel { get; }
		/// <summary>
		/// Whether zoom levels between whole numbers can be drawn.
		/// </summary>
		bool FractionalZoom { get; }

		/// <summary>
		/// Draws the map for the view centred on center into the clip part of drawRectangle.
		/// Images not at hand yet are fetched in the background, and listener is told as each one
		/// is ready. Returns the number of images that could not be drawn.
		/// </summary>
		int DrawMap(IMapImageReadyListener listener, Graphics graphics, Rectangle drawRectangle,
			Rectangle clipRectangle, IGPSLocation center, double zoomLevel);
		/// <summary>
		/// Asks for the images of the view to be brought up to date.
		/// </summary>
		void Refresh(Rectangle drawRectangle, IGPSLocation center, double zoomLevel);
		void ClearDownloadQueue();
		int DownloadQueueSize { get; }
		/// <summary>
		/// Where an image passed to IMapImageReadyListener lies in the view, in client pixels;
		/// Rectangle.Empty when it is not in it.
		/// </summary>
		Rectangle MapImagePixelRect(object mapImage, Rectangle drawRectangle, IGPSLocation center, double zoomLevel);
	}
}
