using System;

namespace DravoVanSoftware.Common.Visuals.Mapping
{
	/// <summary>
	/// Makes map controls of one kind of map.
	/// </summary>
	public interface IMapControlProvider
	{
		Guid Id { get; }
		string Name { get; }
		/// <summary>
		/// Creates a new control on every call.
		/// </summary>
		IMapControl CreateControl();
	}
}
