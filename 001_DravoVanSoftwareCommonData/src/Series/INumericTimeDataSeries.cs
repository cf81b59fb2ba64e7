namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// Time series of numbers, interpolated linearly between entries.
	/// </summary>
	public interface INumericTimeDataSeries : ITimeDataSeries<float>
	{
		/// <summary>
		/// A new series where each value is the time-weighted average of the values within
		/// smoothSeconds/2 before and after it.
		/// </summary>
		/// <param name="minAverage">Smallest smoothed value (NaN when empty).</param>
		/// <param name="maxAverage">Largest smoothed value (NaN when empty).</param>
		INumericTimeDataSeries Smooth(int smoothSeconds, out float minAverage, out float maxAverage);
	}
}
