namespace DravoVanSoftware.Common.Data.GPS
{
	/// <summary>
	/// The route the program creates for activities and routes; it can start as a copy.
	/// </summary>
	public class GPSRoute2 : GPSRoute
	{
		public GPSRoute2()
		{
		}

		/// <summary>
		/// A copy of the source points, times and AllowMultipleAtSameTime.
		/// </summary>
		public GPSRoute2(IGPSRoute source)
		{
			AllowMultipleAtSameTime = source.AllowMultipleAtSameTime;
			foreach (ITimeValueEntry<IGPSPoint> entry in source)
				Add(source.EntryDateTime(entry), entry.Value);
		}
	}
}
