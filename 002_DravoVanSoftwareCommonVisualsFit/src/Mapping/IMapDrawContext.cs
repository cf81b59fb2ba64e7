using System.Drawing;

using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// State of one paint pass of a map control: Projection, Center and Zoom map GPS locations to
	/// pixel offsets from the middle of DrawRectangle.
	/// </summary>
	public interface IMapDrawContext
	{
		Graphics Graphics { get; }
		Rectangle DrawRectangle { get; }
		Rectangle ClipRectangle { get; }
		IMapProjection Projection { get; }
		IGPSLocation Center { get; }
		double Zoom { get; }
	}
}
