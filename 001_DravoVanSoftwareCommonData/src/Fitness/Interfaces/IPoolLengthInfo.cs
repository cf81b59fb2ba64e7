using System;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// One length of a pool swim. StrokeCount is 0 for a length with no swimming (a rest).
	/// </summary>
	public interface IPoolLengthInfo
	{
		/// <summary>
		/// Start of the length, in UTC.
		/// </summary>
		DateTime StartTime { get; }

		TimeSpan TotalTime { get; }
		float TotalDistanceMeters { get; set; }

		/// <summary>
		/// Units the pool length was given in.
		/// </summary>
		Length.Units DistanceUnits { get; set; }

		int StrokeCount { get; set; }
		SwimStroke.Type StrokeType { get; set; }
	}
}
