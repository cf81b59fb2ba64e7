namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// A way of working out the calories an athlete burned in an activity. Activity categories
	/// refer to a method by its ReferenceId.
	/// </summary>
	public interface ICalorieCalculationMethod
	{
		string ReferenceId { get; }
		string Name { get; }

		/// <summary>
		/// Calories (kcal) burned; 0 when they can't be worked out.
		/// </summary>
		/// <param name="configurationOptions">The category's options for this method.</param>
		int CalculateCaloriesExpended(IAthlete athlete, IActivity activity, string configurationOptions);
	}
}
