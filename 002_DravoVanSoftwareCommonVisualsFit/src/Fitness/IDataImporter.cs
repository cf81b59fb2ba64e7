using System;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Something data can be imported from, known by a fixed id and a display name.
	/// </summary>
	public interface IDataImporter
	{
		Guid Id { get; }
		string Name { get; }
	}
}
