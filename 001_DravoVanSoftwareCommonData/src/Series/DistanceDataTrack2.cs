namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// The distance track the program creates for activities; it can start as a copy of a
	/// numeric series.
	/// </summary>
	public class DistanceDataTrack2 : DistanceDataTrack
	{
		public DistanceDataTrack2()
		{
		}

		/// <summary>
		/// A copy of the source entries, times and AllowMultipleAtSameTime.
		/// </summary>
		public DistanceDataTrack2(INumericTimeDataSeries source)
		{
			AllowMultipleAtSameTime = source.AllowMultipleAtSameTime;
			foreach (ITimeValueEntry<float> entry in source)
				Add(source.EntryDateTime(entry), entry.Value);
		}
	}
}
