namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// The numeric series the program creates for activity data tracks; it can start as a copy.
	/// </summary>
	public class NumericTimeDataSeries2 : NumericTimeDataSeries
	{
		public NumericTimeDataSeries2()
		{
		}

		/// <summary>
		/// A copy of the source entries, times and AllowMultipleAtSameTime.
		/// </summary>
		public NumericTimeDataSeries2(INumericTimeDataSeries source)
		{
			AllowMultipleAtSameTime = source.AllowMultipleAtSameTime;
			foreach (ITimeValueEntry<float> entry in source)
				Add(source.EntryDateTime(entry), entry.Value);
		}
	}
}
