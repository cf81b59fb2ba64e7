/*
 * Holds one weight-scale reading; NaN or MinValue marks a field that was not set.
 */
using System;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI.FitFile
{
  class WeightScaleData : IDataRecord
  {
    public DateTime Timestamp = DateTime.MinValue;
    public double WeightKilograms = Double.NaN;
    public double BodyFatPercentage = Double.NaN;
  }
}
