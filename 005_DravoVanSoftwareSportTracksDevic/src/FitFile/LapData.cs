/*
 * Holds the summary values of one lap: start time and locations, elapsed and timer time, distance,
 * speed, power, heart rate, cadence, calories, intensity, sport and ascent, filled field by field
 * by whoever builds it.
 */
using System;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI.FitFile
{
  public class LapData : IDataRecord
  {
    public DateTime             StartTime               = System.DateTime.MinValue;
    public IGPSLocation         StartLocation           = null;
    public IGPSLocation         EndLocation             = null;
    public TimeSpan             TotalElapsedTime        = TimeSpan.Zero;
    public TimeSpan             TotalTimerTime          = TimeSpan.Zero;
    public double               DistanceMeters          = 0.0;
    /// <summary>
    /// Averages and maxima start as NaN, so a value never set can be told from a real zero;
    /// distance, calories and ascent start at 0.
    /// </summary>
    public double               AvgSpeedMetersPerSecond = double.NaN;
    public double               MaxSpeedMetersPerSecond = double.NaN;
    public float                AvgPowerWatts           = float.NaN;
    public float                MaxPowerWatts           = float.NaN;
    public float                AvgHeartRateBpm         = float.NaN;
    public float                MaxHeartRateBpm         = float.NaN;
    public float                AvgCadenceRpm           = float.NaN;
    public float                MaxCadenceRpm           = float.NaN;
    public float                Calories                = 0.0f;
    /// <summary>
    /// Intensity and SportType have no initializer, so they take the enum's zero value.
    /// </summary>
    public FitFileData.LapIntensity Intensity;
    public FitFileData.SportType SportType;
    public double               AscendMeters            = 0.0;   // Ascent meters
    public double               DescendMeters           = 0.0;   // Descend meters
  } 
}
