namespace DravoVanSoftware.Common.Data.Fitness.CustomData
{
	/// <summary>
	/// Ways of summing up the values of a custom data field over a group of items.
	/// </summary>
	public class CustomDataFieldGroupAggregation
	{
		public enum AggregationType
		{
			None,
			Sum,
			Average,
			TimeWeightedAverage,
			Minimum,
			Maximum,
			First,
			Last,
			/// <summary>Number of items that have a value.</summary>
			CountUsed,
			/// <summary>The value when all items share it, else a mark for several values.</summary>
			SameOrMultipleValues,

			Count = CountUsed,
			Min = Minimum,
			Max = Maximum,
			FirstValue = First,
			LastValue = Last
		}

		/// <summary>
		/// Text shown for an aggregation type.
		/// </summary>
		public static string Label(AggregationType type)
		{
			switch (type)
			{
				case AggregationType.Sum: return "Total";
				case AggregationType.Average: return "Average";
				case AggregationType.TimeWeightedAverage: return "Time weighted average";
				case AggregationType.Minimum: return "Minimum";
				case AggregationType.Maximum: return "Maximum";
				case AggregationType.First: return "First";
				case AggregationType.Last: return "Last";
				case AggregationType.CountUsed: return "Count";
				case AggregationType.SameOrMultipleValues: return "Same or multiple values";
				default: return "None";
			}
		}
	}
}
