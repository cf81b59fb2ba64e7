namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// One layer painted by a map control; layers are painted in ascending ZOrder.
	/// </summary>
	public interface IMapDrawLayer
	{
		int ZOrder { get; }
		void Draw(IMapDrawContext drawContext);
	}
}
