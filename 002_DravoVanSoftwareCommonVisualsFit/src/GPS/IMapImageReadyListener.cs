/*
 * Receives a callback carrying a map image as an untyped object.
 */
#region Using directives


#endregion

namespace DravoVanSoftware.Common.Visuals.Fitness.GPS
{
	public interface IMapImageReadyListener
	{
		void NotifyMapImageReady(object mapImage);
	}
}
