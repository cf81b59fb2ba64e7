using System;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// A device the user set up for import: the id of its device type and that type's settings.
	/// </summary>
	public interface IConfiguredDevice
	{
		Guid Id { get; }
		string Configuration { get; set; }
	}
}
