/*
 * Athlete sex; Unknown is an alias of Undefined.
 */
namespace DravoVanSoftware.Common.Data.Fitness
{
	public enum AthleteSex
	{
		Undefined,
		Male,
		Female,
		/// <summary>Same as Undefined.</summary>
		Unknown = Undefined
	}
}
