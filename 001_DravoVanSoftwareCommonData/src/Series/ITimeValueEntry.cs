namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// One entry of a time data series: a value and its offset from the series start.
	/// </summary>
	public interface ITimeValueEntry<T>
	{
		/// <summary>
		/// Whole seconds from the series' StartTime.
		/// </summary>
		uint ElapsedSeconds { get; }

		T Value { get; }
	}
}
