using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Supplies calorie calculation methods.
	/// </summary>
	public interface IExtendCalorieCalculationMethods
	{
		IList<ICalorieCalculationMethod> CalculationMethods { get; }
	}
}
