/*
 * Replaces an activity's entered total time with the summed time of pool lengths that have
 * strokes, for activities whose laps hold any pool-length data.
 */
using System;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.IO.Import
{
	class FileImporterUtil
	{
		public static void FixPoolDuration (IActivity activity) {
			bool foundPoolData = false;
			TimeSpan poolTime = TimeSpan.Zero;
			foreach (ILapInfo lap in activity.Laps) {
				foreach (IPoolLengthInfo pool in lap.PoolLengths) {
					foundPoolData = true;
					// Lengths with zero strokes still mark pool data but add no time. For example,
					// lengths of 30 s with 12 strokes and 20 s with 0 strokes give a total of 30
					// s.
					if (pool.StrokeCount > 0)
						poolTime += pool.TotalTime;
				}
			}
			if (foundPoolData)
				activity.TotalTimeEntered = poolTime;
		}		
	}
}
