/*
 * Holds one event record: which event, its type, optional data and a timestamp, each starting as
 * INVALID, null or DateTime.MinValue until set.
 */
using System;
namespace DravoVanSoftware.SportTracks.Device.GarminAPI.FitFile
{
  public class EventData : IDataRecord
  {
    public FitFileData.Events    Event      = FitFileData.Events.INVALID; /// event timer
    public FitFileData.EventTypes    EventType  = FitFileData.EventTypes.INVALID;     /// start/stop/marker
    public UInt32?              Data       = null;                /// optional data
    public DateTime             Timestamp  = System.DateTime.MinValue;
	} 
}
