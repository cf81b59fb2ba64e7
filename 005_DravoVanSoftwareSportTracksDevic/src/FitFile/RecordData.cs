using System;
using DravoVanSoftware.Common.Data.GPS;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI.FitFile
{
  /// <summary>
  /// One track point from a FIT file. Null, NaN and MinValue mark fields the record did not
  /// supply.
  /// </summary>
  public class RecordData : IDataRecord
  {
    public DateTime             Timestamp               = System.DateTime.MinValue;
    public IGPSLocation         Position                = null;
    public float                AltitudeMeters          = float.NaN;
    public double               DistanceMeters          = double.NaN;
    public float                HeartRateBpm            = float.NaN;
    public float                CadenceRpm              = float.NaN;
    public float                PowerWatts              = float.NaN;
  }
}
