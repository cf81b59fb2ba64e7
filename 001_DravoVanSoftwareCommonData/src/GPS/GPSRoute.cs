/*
 * Holds a GPS track as timed points that may share a timestamp, measuring distance as the sum of
 * straight-line legs between consecutive points.
 */
namespace DravoVanSoftware.Common.Data.GPS
{
	/// <inheritdoc cref="IGPSRoute"/>
	public class GPSRoute : TimeDataSeries<IGPSPoint>, IGPSRoute
	{
		private static readonly GPSPoint.ValueInterpolator interpolator = new GPSPoint.ValueInterpolator();

		public GPSRoute()
		{
			AllowMultipleAtSameTime = true;
		}

		public float TotalDistanceMeters
		{
			get
			{
				double meters = 0;
				for (int i = 1; i < Count; i++)
					meters += this[i].Value.DistanceMetersToPoint(this[i - 1].Value);
				return (float)meters;
			}
		}

		public IDistanceDataTrack GetDistanceMetersTrack()
		{
			DistanceDataTrack track = new DistanceDataTrack();
			track.AllowMultipleAtSameTime = AllowMultipleAtSameTime;
			double meters = 0;
			for (int i = 0; i < Count; i++)
			{
				if (i > 0)
					meters += this[i].Value.DistanceMetersToPoint(this[i - 1].Value);
				// Each point gets the running total, so legs of 100 and 50 meters give 0, 100,
				// 150.
				track.Add(EntryDateTime(this[i]), (float)meters);
			}
			return track;
		}

		protected override IGPSPoint Interpolate(IGPSPoint from, IGPSPoint to, double fraction)
		{
			return interpolator.Interpolate(from, to, fraction);
		}
	}
}
