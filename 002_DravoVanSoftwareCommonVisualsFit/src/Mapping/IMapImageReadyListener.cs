using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// Told by a tile provider when the image for an area has arrived, so that area can be
	/// repainted. May be called from a download thread.
	/// </summary>
	public interface IMapImageReadyListener
	{
		void InvalidateRegion(IGPSBounds bounds);
	}
}
