/*
 * Imports workouts from a connected GPS fitness device into the host's import results. Import
 * opens a serial or USB device and subscribes handlers that collect track logs and lap records
 * while the device reads run. It then turns the collected tracks into activities and attaches lap
 * data to them, so the track step must run before the lap step. Every time taken from the device
 * is shifted by an optional one-hour daylight saving step and then by a configured hour offset. A
 * shared failure flag, set by the status handler when the user cancels, is checked between reads
 * and decides the result.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using DravoVanSoftware.SportTracks.Device.Garmin.Common;
using DeviceEvents = DravoVanSoftware.SportTracks.Device.Garmin.Common.DeviceEvents;
using DravoVanSoftware.SportTracks.Device.Garmin.Common.DeviceEvents;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.Device.Garmin
{
	internal class ImportJob
	{
		private String sourceDescription;
		private DeviceConfigurationInfo configInfo;
		private IJobMonitor monitor;
		private IImportResults importResults;
		/// <summary>
		/// Holds the progress step (0 to 20) last reported by device_CommandStatus.
		/// </summary>
		private int lastStepComplete = -1;
		/// <summary>
		/// Becomes true at the first Completed status, so later Completed statuses show the
		/// finished text instead of the lap-reading text.
		/// </summary>
		private bool trackReadComplete;
		private bool adjustDaylightSavings = true;
		/// <summary>
		/// Maps each created activity to the index of the track it came from, or -1 when it was
		/// built from lap data alone; lap matching uses this index for product 282.
		/// </summary>
		private IDictionary<IActivity, long> activities = new Dictionary<IActivity, long>();
		/// <summary>
		/// Set by device_CommandStatus on cancellation; ReadDeviceData checks it between reads and
		/// Import returns its negation.
		/// </summary>
		private bool bFailed;

		private IList<ITrackLogData> gpsTracks;
		private IList<ILapData> laps;

		public ImportJob(String sourceDescription, DeviceConfigurationInfo configInfo, IJobMonitor monitor, IImportResults importResults)
		{
			// Newlines are replaced so the description fits on one line when it is formatted into
			// each activity's source metadata.
			this.sourceDescription = sourceDescription.Replace(Environment.NewLine, " ");
			this.configInfo = configInfo;
			this.monitor = monitor;
			this.importResults = importResults;
		}

		public bool Import()
		{
			Device device = null;

			try
			{
				device = OpenDevice(configInfo);
				if (device == null)
				{
					monitor.ErrorText = global::DravoVanSoftware.Common.Visuals.CommonResources.Text.Devices.ImportJob_Status_CouldNotOpenDeviceError;
					return false;
				}

				monitor.StatusText = global::DravoVanSoftware.Common.Visuals.CommonResources.Text.Devices.ImportJob_Status_OpeningDevice;

				IDeviceInfo deviceInfo = device.DeviceInfo;
				// Handlers must be attached before ReadDeviceData, because the reads deliver
				// tracks and laps only through these events.
				device.CommandStatus += new DeviceEvents.CommandStatusHandler(device_CommandStatus);
				device.TrackStart += new DeviceEvents.TrackStartHandler(device_TrackStart);
				device.TrackData += new DeviceEvents.TrackDataHandler(device_TrackData);
				device.LapData += new DeviceEvents.LapDataHandler(device_LapData);

				// The lists are created before the reads start, since device_TrackData and
				// device_LapData append to them.
				gpsTracks = new List<ITrackLogData>();
				laps = new List<ILapData>();

				// XmlConvert.ToInt32 throws on a non-numeric product ID; the catch below shows the
				// stack trace and rethrows.
				int productId = XmlConvert.ToInt32(deviceInfo.ProductID);
				// Product IDs not listed in ReadDeviceData make it return false, so nothing is
				// imported for them.
				if (!ReadDeviceData(device, productId))
				{
					return false;
				}

				// Tracks become activities first, because ProcessLaps matches laps against the
				// activities created here.
				ProcessGPSTracks(productId);
				ProcessLaps(productId);
				SplitActivities();
				TurnOffDevice(device);
			}
			catch(Exception e)
			{
				MessageDialog.Show(e.StackTrace);
				// The exception is rethrown after being shown, so the caller still sees the
				// failure.
				throw e;
			}
			finally
			{
				if(device != null)
				{
					try
					{
						// Runs on every path, including the early returns; any error raised while
						// closing is ignored so that it cannot hide the import result.
						device.Close();
					}
					catch
					{
					}
				}
			}

			return !bFailed;
		}

		/// <summary>
		/// Returns an open device, or null when the port type is not COM or USB or when opening
		/// reports false; in both cases the device is closed first. If opening throws, the device
		/// is closed and the exception is rethrown.
		/// </summary>
		private Device OpenDevice(DeviceConfigurationInfo configInfo)
		{
			Device device = new Device();

			switch (configInfo.PortType)
			{
				case DeviceConfigurationInfo.PortTypes.COM:
					try
					{
						//Open the device
						if (device.OpenSerial(configInfo.ComPort))
						{
							return device;
						}
					}
					catch (Exception e)
					{
						device.Close();
						throw e;
					}
					break;
				case DeviceConfigurationInfo.PortTypes.USB:
					try
					{
						//Open the device
						if (device.OpenUSB())
						{
							return device;
						}
					}
					catch (Exception e)
					{
						device.Close();
						throw e;
					}
					break;

			}

			device.Close();

			return null;
		}

		/// <summary>
		/// Chooses the read order by product: the first group reads only track logs, 282 reads
		/// tracks then laps, and 283, 450 and 484 read laps then tracks. The flag is checked after
		/// the first read so that a cancel skips the second read.
		/// </summary>
		private bool ReadDeviceData(Device device, int productId)
		{
			switch (productId)
			{
				case 130: //Edge 205
				case 179: //Forerunner 305
				case 248: //Forerunner 405
				case 291: //Edge 705
				case 314: //Forerunner 205
				case 315: //Forerunner 305
				case 421: //Edge 305
				{
					device.ReadTrackLogData();
					if (bFailed)
					{
						return false;
					}
					break;
				}
				case 282: //Edge 205
				{
					device.ReadTrackLogData();
					if (bFailed)
					{
						return false;
					}
					device.ReadLapData();
					break;
				}
				case 283: //6XX
				case 450: //705
				case 484: //305
				{
					device.ReadLapData();
					if (bFailed)
					{
						return false;
					}
					device.ReadTrackLogData();
					break;
				}
				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Builds one activity from a track. Points that mark a pause open or close timer pauses.
		/// Other points feed the GPS route, distance, heart rate and cadence series, but only when
		/// their time is not earlier than the series' last entry. The track is skipped when it is
		/// empty or its first point has DateTime.MinValue as its time.
		/// </summary>
		private void AddTrack(ITrackLogData trackData, bool bHasCadence)
		{
			if(trackData.TrackPoints.Count == 0)
			{
				return;
			}

			//Adjust the out of range time
			GPSTrackPoint firstPoint = trackData.TrackPoints[0];
			if(firstPoint.Time == DateTime.MinValue)
			{
				return;
			}

			//Adjust the start time for daylight savings
			DateTime startTime = firstPoint.Time;
			if (adjustDaylightSavings &&
				this.configInfo.AdjustForDaylightSavings &&
				TimeZone.CurrentTimeZone.IsDaylightSavingTime(startTime.ToLocalTime()))
			{
				// The one-hour shift applies only when the point's local time falls in daylight
				// saving time and both the daylight saving flag and the configured option are set.
				startTime = startTime.AddHours(1);
			}

			startTime = startTime.AddHours(configInfo.HoursAdjustment);  // adjust for timezone 

			IActivity activity = importResults.AddActivity(startTime);
			activity.Metadata.Source = String.Format(CommonResources.Text.Devices.ImportJob_ActivityImportSource, sourceDescription);

			activity.UseEnteredData = true;

			//Create the GPS track, distance track, and heart rate track
			activity.GPSRoute = new GPSRoute();
			activity.DistanceMetersTrack = new DistanceDataTrack();
			activity.CadencePerMinuteTrack = new NumericTimeDataSeries();
			activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries();

			IList<DateTime> pauseStarts = new List<DateTime>();
			IList<DateTime> pauseEnds = new List<DateTime>();
			DateTime lastPauseEndTime = DateTime.MinValue;

			//Set all the tracks
            bool pauseFlag = false;
			bool bPause;
			foreach (GPSTrackPoint trackPoint in trackData.TrackPoints)
			{
				//Adjust the time
				if (adjustDaylightSavings &&
					configInfo.AdjustForDaylightSavings &&
					TimeZone.CurrentTimeZone.IsDaylightSavingTime(trackPoint.Time.ToLocalTime()))
				{
					trackPoint.Time = trackPoint.Time.AddHours(1);
				}

				trackPoint.Time = trackPoint.Time.AddHours(configInfo.HoursAdjustment);  // adjust for timezone 

				//Check if there is a pause
				bPause = 
					(trackPoint.Latitude == Double.NegativeInfinity &&
					trackPoint.Longitude == Double.NegativeInfinity &&
					trackPoint.Altitude == 1.0E+25f &&
					trackPoint.HeartBPM == 0 &&
					trackPoint.Cadence == 255 &&
					float.IsNaN(trackPoint.DistanceMeters));
				// A pause starts at the first marker point and ends at the time of the first
				// ordinary point that follows; a pause still open when the track ends gets no end
				// time.
				if (pauseFlag)
				{
					lastPauseEndTime = trackPoint.Time;
					if (!bPause)
					{
						pauseEnds.Add(lastPauseEndTime);
						pauseFlag = false;
					}
				}
				else if (bPause)
				{
					pauseStarts.Add(trackPoint.Time);
					pauseFlag = true;
				}

				if (!bPause)
				{
					//GPS Lat/Long
					if (trackPoint.Latitude != Double.NegativeInfinity && trackPoint.Longitude != Double.NegativeInfinity)
					{
						float altitude = Single.NaN;
						// An altitude of 1.0E+25f is stored as NaN, so the point keeps its
						// position without a height.
						if (trackPoint.Altitude != 1.0E+25f)
						{
							altitude = trackPoint.Altitude;
						}
						GPSPoint locationPoint = new GPSPoint((float)(trackPoint.Latitude), (float)(trackPoint.Longitude), altitude);

						//Add to the GPS location route
						if(activity.GPSRoute == null)
						{
							activity.GPSRoute = new GPSRoute();
						}

						if (LastTrackPointPriorOrOnTime(activity.GPSRoute, trackPoint.Time))
						{
							if (activity.GPSRoute.Count == 0)
							{
								// First entry
								activity.GPSRoute.Add(trackPoint.Time, locationPoint);
							}
							else
							{
								// Make sure that new new point is within a reasonable speed of the last point.
								ITimeValueEntry<IGPSPoint> lastPoint = activity.GPSRoute[activity.GPSRoute.Count - 1];
								TimeSpan diffTime = trackPoint.Time - activity.GPSRoute.EntryDateTime(lastPoint);
								if (diffTime.TotalSeconds > 0)
								{
									double distance = locationPoint.DistanceMetersToPoint(lastPoint.Value);
									double metersPerSecond = distance / diffTime.TotalSeconds;
									// Drops a point that implies more than 70 m/s since the last
									// kept point. For example, 150 m in 2 s is 75 m/s, so that
									// point is dropped. Points with the same or an earlier
									// timestamp skip the speed check and are added.
									if (metersPerSecond <= 70.0)
									{
										activity.GPSRoute.Add(trackPoint.Time, locationPoint); 
									}
								}
								else
								{
									activity.GPSRoute.Add(trackPoint.Time, locationPoint);
								}
							}
						}
					}

					//Add to the distance
					if(!Single.IsNaN(trackPoint.DistanceMeters))
					{
						//watch sends overall activity distance upon connect so ignore that so we can 
						//calculate time properly using start time of activity
						if (activity.DistanceMetersTrack.Count == 0 || trackPoint.DistanceMeters != 0.0)
						{
							if (LastTrackPointPriorOrOnTime(activity.DistanceMetersTrack, trackPoint.Time))
							{
								activity.DistanceMetersTrack.Add(trackPoint.Time, trackPoint.DistanceMeters);
							}
						}
					}

					//Heart Rate
					if(trackPoint.HeartBPM != 0.0)
					{
						if (LastTrackPointPriorOrOnTime(activity.HeartRatePerMinuteTrack, trackPoint.Time))
						{
							activity.HeartRatePerMinuteTrack.Add(trackPoint.Time, trackPoint.HeartBPM);
						}
					}

					if(bHasCadence)
					{
						if(trackPoint.Cadence != 255)
						{
							if (LastTrackPointPriorOrOnTime(activity.CadencePerMinuteTrack, trackPoint.Time))
							{
								activity.CadencePerMinuteTrack.Add(trackPoint.Time, trackPoint.Cadence);
							}
						}
					}
				}
			}

			//Add any pauses
			for (int index = 0; index < pauseEnds.Count; index++)
			{
				activity.TimerPauses.Add(new ValueRange<DateTime>(pauseStarts[index], pauseEnds[index]));
			}

			// Series that received no entries are set to null rather than kept empty.
			if (activity.GPSRoute.Count == 0)
			{
				activity.GPSRoute = null;
			}

			if (activity.DistanceMetersTrack.Count == 0)
			{
				activity.DistanceMetersTrack = null;
			}

			if (activity.HeartRatePerMinuteTrack.Count == 0)
			{
				activity.HeartRatePerMinuteTrack = null;
			}

			if (activity.CadencePerMinuteTrack.Count == 0)
			{
				activity.CadencePerMinuteTrack = null;
			}

			// Entered totals are used only when the activity has no GPS, heart rate, cadence or
			// power data.
			activity.UseEnteredData = (activity.GPSRoute == null || activity.GPSRoute.Count == 0) &&
										(activity.HeartRatePerMinuteTrack == null || activity.HeartRatePerMinuteTrack.Count == 0) &&
										(activity.CadencePerMinuteTrack == null || activity.CadencePerMinuteTrack.Count == 0) &&
										(activity.PowerWattsTrack == null || activity.PowerWattsTrack.Count == 0);

			// Records the device's track index so that lap data for product 282 can be matched
			// back to this activity.
			activities.Add(activity, trackData.Index);
		}

		/// <summary>
		/// True when the series is empty or its last entry is not later than the time, which keeps
		/// every series in non-decreasing time order; equal times are accepted.
		/// </summary>
		private bool LastTrackPointPriorOrOnTime<T>(ITimeDataSeries<T> data, DateTime time)
		{
			return (data.Count == 0 || data.EntryDateTime(data[data.Count-1]) <= time);
		}

		private void ProcessGPSTracks(int productId)
		{
			switch (productId)
			{
				case 130: //Edge 205
				case 179: //Forerunner 305
				case 248: //Forerunner 405
				case 282: //Edge 205
				case 291: //Edge 705
				case 314: //Forerunner 205
				case 315: //Forerunner 305
				case 421: //Edge 305
				{
					foreach (ITrackLogData trackData in gpsTracks)
					{
						//Skip empty tracks from the device - the Edge 205 is bad about sending
						//these
						if (trackData.TrackPoints.Count > 0)
						{
							GPSTrackPoint firstPoint = trackData.TrackPoints[0];
							// A single-point track is kept only if that point has a position,
							// altitude or heart rate; this drops tracks that hold one pause-marker
							// point.
							if(trackData.TrackPoints.Count > 1 ||
								firstPoint.Latitude != Double.NegativeInfinity ||
								firstPoint.Longitude != Double.NegativeInfinity ||
								firstPoint.Altitude != 1.0E+25f ||
								firstPoint.HeartBPM != 0)
							{
								AddTrack(trackData, false);
							}
						}
					}
					break;
				}
				case 283: //6XX
				case 450: //705
				case 484: //305
				{
					//Add each track by itself
					foreach (ITrackLogData trackData in gpsTracks)
					{
						if (trackData.TrackPoints.Count > 0)
						{
							//See if we should add
							bool bHasCadence = false;
							// Cadence is searched for only on products 484 and 450; it stops at
							// the first point whose cadence is not 255. Product 283 always imports
							// without cadence.
							if (productId == 484 || productId == 450)
							{
								foreach (GPSTrackPoint trackPoint in trackData.TrackPoints)
								{
									bHasCadence = trackPoint.Cadence != 255;
									if (bHasCadence)
									{
										break;
									}
								}
							}
							GPSTrackPoint firstPoint = trackData.TrackPoints[0];
							if (trackData.TrackPoints.Count > 1 ||
								firstPoint.Latitude != Double.NegativeInfinity ||
								firstPoint.Longitude != Double.NegativeInfinity ||
								firstPoint.Altitude != 1.0E+25f ||
								firstPoint.HeartBPM != 0 ||
								bHasCadence)
							{
								AddTrack(trackData, bHasCadence);
							}
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Products outside 282, 283, 450 and 484 get no lap processing.
		/// </summary>
		private void ProcessLaps(int productId)
		{
			switch(productId)
			{
				case 282:	//Edge 205
				{
					//Since the Edge 205 doesn't send tracks properly, we need to make a copy of the dictionary
					//to remove items out of it
					IDictionary<IActivity, long> activitiesNeedingLaps = new Dictionary<IActivity, long>();
					foreach (KeyValuePair<IActivity, long> kvp in activities)
					{
						activitiesNeedingLaps.Add(kvp.Key, kvp.Value);
					}

					//Iterate through all laps
					foreach (ILapData lapData in laps)
					{
						Handle201LapData(lapData, activitiesNeedingLaps);
					}
					break;
				}
				case 283:	//6XX
				case 450:	//705
				case 484:  //305
				{
					//On the 705 and 305, the track log index is set to 0 for all lap items, so build the track
					//markers
					foreach (ILapData lapData in laps)
					{
						Handle301LapData(lapData);
					}
					break;
				}
			}
		}

		private void Handle201LapData(ILapData lapData, IDictionary<IActivity, long> activitiesNeedingLaps)
		{
			if (lapData.Laps.Count == 0)
			{
				return;
			}

			// A track index of -1 applies the laps to every activity still waiting for laps, and
			// none of them is removed.
			if (lapData.TrackIndex == -1)
			{
				//No index was specified, so add it to every track
				foreach (KeyValuePair<IActivity, long> activityEntry in activitiesNeedingLaps)
				{
					Apply201LapData(activityEntry, lapData);
				}
			}
			else
			{
				//See if we can find the track
				IActivity matchingActivity = null;
				foreach (KeyValuePair<IActivity, long> activityEntry in activitiesNeedingLaps)
				{
					if (activityEntry.Value == lapData.TrackIndex)
					{
						matchingActivity = activityEntry.Key;
						break;
					}
				}
				if (matchingActivity != null)
				{
					Apply201LapData(new KeyValuePair<IActivity, long>(matchingActivity, lapData.TrackIndex), lapData);
					// Removed so that later lap records cannot apply laps to the same activity a
					// second time.
					activitiesNeedingLaps.Remove(matchingActivity);
				}
				else
				{
					//No matching track found, so make a new activity
					DateTime startTime = lapData.Laps[0].LocationStart.Time;

					//Adjust the start time for daylight savings
					if (adjustDaylightSavings &&
						this.configInfo.AdjustForDaylightSavings &&
						TimeZone.CurrentTimeZone.IsDaylightSavingTime(startTime.ToLocalTime()))
					{
						startTime = startTime.AddHours(1);
					}

					startTime = startTime.AddHours(configInfo.HoursAdjustment);  // adjust for timezone 

					IActivity activity = importResults.AddActivity(startTime);
					activity.Metadata.Source = String.Format(CommonResources.Text.Devices.ImportJob_ActivityImportSource, sourceDescription);

					int totalCalories = 0;
					double totalDistanceEntered = 0.0;
					TimeSpan totalDurationEntered = TimeSpan.Zero;
					foreach (LapInfo lapInfo in lapData.Laps)
					{
						totalCalories += lapInfo.Calories;
						totalDistanceEntered += lapInfo.Distance;
						totalDurationEntered = totalDurationEntered.Add(lapInfo.Duration);
					}
					activity.TotalCalories = (float)totalCalories;
					activity.TotalDistanceMetersEntered = (float)totalDistanceEntered;
					activity.TotalTimeEntered = totalDurationEntered;
					activity.UseEnteredData = true;

					activities.Add(activity, -1);
				}
			}
		}

		/// <summary>
		/// Adjusts each lap's start and end times in place, then gives the lap to the first
		/// activity whose window overlaps it. The window runs from the activity start minus 4
		/// seconds to its actual track end. Because the times are changed in place, this must run
		/// only once for each lap record.
		/// </summary>
		private void Handle301LapData(ILapData lapData)
		{
			foreach (LapInfo lapInfo in lapData.Laps)
			{
				//Adjust the time
				if (adjustDaylightSavings &&
					this.configInfo.AdjustForDaylightSavings &&
					TimeZone.CurrentTimeZone.IsDaylightSavingTime(lapInfo.LocationStart.Time.ToLocalTime()))
				{
					lapInfo.LocationStart.Time = lapInfo.LocationStart.Time.AddHours(1);
					lapInfo.LocationEnd.Time = lapInfo.LocationEnd.Time.AddHours(1);
				}

				lapInfo.LocationStart.Time = lapInfo.LocationStart.Time.AddHours(configInfo.HoursAdjustment);  // adjust for timezone 
				lapInfo.LocationEnd.Time = lapInfo.LocationEnd.Time.AddHours(configInfo.HoursAdjustment);  // adjust for timezone 

				//Look for activities that match
				foreach (IActivity activity in activities.Keys)
				{
					ActivityInfo activityInfo = new ActivityInfo(activity, null);
					DateTime startTime = activity.StartTime.AddSeconds(-4);
					DateTime endTime = activityInfo.ActualTrackEnd;
					DateTime lapStart = lapInfo.LocationStart.Time;
					DateTime lapEnd = lapInfo.LocationEnd.Time;

					// Activities with no track end (DateTime.MinValue) cannot receive laps. A lap
					// matches when its start or its end falls in the window, or when it covers the
					// whole window.
					if (endTime != DateTime.MinValue &&
						((lapStart >= startTime && lapStart <= endTime) ||
						(lapEnd >= startTime && lapEnd <= endTime) ||
						(lapStart <= startTime && lapEnd >= endTime)))
					{
						// Distance markers are cumulative. For example, laps of 1000 m and 800 m
						// add markers 1000 and 1800, and the entered total becomes 1800.
						double lapDistance = activity.TotalDistanceMetersEntered + lapInfo.Distance;
						if (lapDistance != 0)
						{
							activity.DistanceMarkersMeters.Add((float)lapDistance);
							activity.TotalDistanceMetersEntered = (float)lapDistance;
						}

						TimeSpan lapTime = activity.TotalTimeEntered + lapInfo.Duration;
						double lapSeconds = lapTime.TotalSeconds;
						// lapSeconds is the running total, so a zero-length lap is still added
						// once earlier laps have added time.
						if (lapSeconds != 0)
						{
							ILapInfo lap = activity.Laps.Add(lapStart, lapInfo.Duration);
							if (lapInfo.Calories != 0)
							{
								lap.TotalCalories = lapInfo.Calories;
							}
							lap.Rest = lapInfo.Rest;
						}
						activity.TotalTimeEntered = lapTime;
						activity.TotalCalories += lapInfo.Calories;
						break;
					}
				}
			}

            // Remove the extra distance marker durng the workout
            foreach (IActivity activity in activities.Keys)
            {
                if (activity.DistanceMarkersMeters.Count > 0)
                {
                    activity.DistanceMarkersMeters.RemoveAt(activity.DistanceMarkersMeters.Count - 1);
                }
            }
		}

		/// <summary>
		/// Rebuilds the activity's calories, distance markers, laps and entered totals from one lap
		/// record. The start time of the first lap replaces the activity start time. If any single
		/// lap throws, that lap's time and lap entry are skipped, but its calories, distance and
		/// marker are already counted.
		/// </summary>
		private void Apply201LapData(KeyValuePair<IActivity, long> activityEntry, ILapData lapData)
		{
			if (lapData.Laps.Count == 0)
			{
				return;
			}

			//Set the lap data overall as well as the marker for every track
			IActivity activity = activityEntry.Key;

			activity.TotalCalories = 0;
			double lapDistance = 0.0;
			TimeSpan lapTime = TimeSpan.Zero;

			for (int index = 0; index < lapData.Laps.Count; index++)
			{
				LapInfo lapInfo = lapData.Laps[index];
				activity.TotalCalories += lapInfo.Calories;
				lapDistance += lapInfo.Distance;
				// One cumulative marker is added per lap. For example, laps of 1000 m and 500 m
				// give markers 1000 and 1500, and the last one is removed below.
				activity.DistanceMarkersMeters.Add((float)lapDistance);

				try
				{
					DateTime lapStart = lapInfo.LocationStart.Time;

					//Adjust the lap start time for daylight savings
					if (adjustDaylightSavings &&
						this.configInfo.AdjustForDaylightSavings &&
						TimeZone.CurrentTimeZone.IsDaylightSavingTime(lapStart.ToLocalTime()))
					{
						lapStart = lapStart.AddHours(1);
					}

					lapStart = lapStart.AddHours(configInfo.HoursAdjustment);  // adjust for timezone 

					TimeSpan lapDuration = lapInfo.Duration;
					lapTime = lapTime.Add(lapDuration);

					double lapSeconds = lapTime.TotalSeconds;
					if (lapSeconds != 0)
					{
						ILapInfo lap = activity.Laps.Add(lapStart, lapDuration);
						if (lapInfo.Calories != 0)
						{
							lap.TotalCalories = lapInfo.Calories;
						}
					}

					if (index == 0)
					{
						// Make the activity start time the time of the first lap.
						activity.StartTime = lapStart;
					}
				}
				catch { }
			}

			//Remove the extra distance marker
			if (activity.DistanceMarkersMeters.Count > 0 &&
				activity.DistanceMarkersMeters.Count >= lapData.Laps.Count)
			{
				activity.DistanceMarkersMeters.RemoveAt(activity.DistanceMarkersMeters.Count - 1);
			}

			activity.TotalDistanceMetersEntered = (float)lapDistance;
			activity.TotalTimeEntered = lapTime;
			// Entered totals are used only when the activity has no GPS route.
			activity.UseEnteredData = activity.GPSRoute == null || activity.GPSRoute.Count == 0;

		}

		private void SplitActivities()
		{
		}

		private void TurnOffDevice(Device device)
		{
			if(configInfo.TurnOffDevice)
			{
				device.TurnOffDevice();
			}
		}

		/// <summary>
		/// Turns device progress into 20 steps. For example, 37 of 100 gives 0.37 × 20 = 7.4, which
		/// rounds to 7, so 35% is shown. A cancel from the monitor is passed back to the device
		/// through e.Cancel.
		/// </summary>
		private void device_CommandStatus(object sender, CommandStatusEventArgs e)
		{
			switch (e.Status)
			{
				case CommandStatusEventArgs.StatusType.InProgress:
				{
					float percent = 0.0f;
					int steps = 20;
					if (e.Total > 0)
					{
						percent = (float)e.Current / (float)e.Total;
					}

					int numSteps = (int)Math.Round(steps * percent);
					lastStepComplete = numSteps;
					monitor.PercentComplete = (float)numSteps / (float)steps;

					//See if the user has cancelled
					if (monitor.Cancelled)
					{
						e.Cancel = true;
						bFailed = true;
					}

					break;
				}
				case CommandStatusEventArgs.StatusType.Completed:
				{
					//There may be another step to do
					if (trackReadComplete == false)
					{
						trackReadComplete = true;
						monitor.StatusText = Properties.Resources.ImportJob_Status_ReadingLapData;
					}
					else
					{
						monitor.StatusText = global::DravoVanSoftware.Common.Visuals.CommonResources.Text.Devices.ImportJob_Status_ImportComplete;
					}

					break;
				}
				case CommandStatusEventArgs.StatusType.Cancelled:
				{
					bFailed = true;
					monitor.ErrorText = global::DravoVanSoftware.Common.Visuals.CommonResources.Text.Devices.ImportJob_Status_Cancelled;
					break;
				}
				case CommandStatusEventArgs.StatusType.Error:
				{
					// This status does not set the failure flag, so Import can still return true
					// after an error status.
					monitor.StatusText = global::DravoVanSoftware.Common.Visuals.CommonResources.Text.Devices.ImportJob_Status_ImportError;
					break;
				}
			}
		}

		private void device_TrackStart(object sender, TrackStartEventArgs e)
		{
			// The track start time is adjusted the same way as in AddTrack; here it is used only
			// for the status text.
			DateTime trackStartTime = e.GPSPoint.Time;

			//Adjust the start time for daylight savings
			if (adjustDaylightSavings &&
				this.configInfo.AdjustForDaylightSavings &&
				TimeZone.CurrentTimeZone.IsDaylightSavingTime(trackStartTime.ToLocalTime()))
			{
				trackStartTime = trackStartTime.AddHours(1);
			}

			trackStartTime = trackStartTime.AddHours(configInfo.HoursAdjustment);  // adjust for timezone 

			String pretty = trackStartTime.ToLocalTime().ToShortDateString() + " " + trackStartTime.ToLocalTime().ToShortTimeString();
			monitor.StatusText = String.Format(global::DravoVanSoftware.Common.Visuals.CommonResources.Text.Devices.ImportJob_Status_Reading, pretty);
		}

		private void device_TrackData(object sender, TrackDataEventArgs e)
		{
			gpsTracks.Add(e.TrackData);
		}

		private void device_LapData(object sender, LapDataEventArgs e)
		{
			laps.Add(e.LapData);
		}
	}
}
