using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies views for the navigator, kept in the order given.
	/// </summary>
	public interface IExtendViews
	{
		IList<IView> Views { get; }
	}
}
