using System;

namespace DravoVanSoftware.Common.Data.Fitness.CustomData
{
	/// <summary>
	/// The kind of logbook item a custom data field belongs to.
	/// </summary>
	public interface ICustomDataFieldObjectType
	{
		/// <summary>
		/// The item interface, for example typeof(IActivity).
		/// </summary>
		Type Type { get; }
	}
}
