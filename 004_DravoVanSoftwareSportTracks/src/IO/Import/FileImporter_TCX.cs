/*
 * Reads a Garmin Training Center v2 (TCX) file and turns each lap-bearing activity in it into an
 * imported activity with laps, data tracks, timer pauses and a category. Import first loads the
 * whole file to check the root namespace, then deserializes it again through XmlSerializer into
 * TrainingCenterDatabase_t. CountActivities sizes the progress bar, and ReadActivities walks plain
 * activities and then each multisport leg, handing each to ReadActivity and then
 * SetActivityCategory. Import stores the monitor, results, category list and progress counters in
 * fields that the read methods use, so it must run before any of them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Xml.Garmin.v2;
using DravoVanSoftware.SportTracks.Xml.Topografix;

namespace DravoVanSoftware.SportTracks.IO.Import
{
	class FileImporter_TCX : IFileImporter, IDataImporter
	{
		private IList<IActivityCategory> categories = new List<IActivityCategory>();
		/// <summary>
		/// Each sport maps to name prefixes that are tried in order against category names; a sport
		/// missing from this map leaves the activity uncategorized.
		/// </summary>
		private IDictionary<Sport_t,string[]> sportCategoryLookup = new Dictionary<Sport_t, string[]>();
		private IJobMonitor monitor;
		private IImportResults importResults;
		/// <summary>
		/// Progress counters: currentActivity rises once per non-null Activity, even when
		/// ReadActivity returns null, which matches what CountActivities counts. For example, 3
		/// plain activities plus a session with a FirstSport and two NextSports gives 6, so after
		/// the fourth one the monitor shows 4/6 ≈ 0.67.
		/// </summary>
		private int totalActivities;
		private int currentActivity;

		#region IPlugin Members

		public Guid Id
		{
			get
			{
				return new Guid("f6e3e801-218c-4f45-8bae-1da0dd82bb88");
			}
		}
		public String Name
		{
			get
			{
				return "Garmin Training Center Database v2";
			}
		}

		#endregion
		#region IFileImporter Members
		public String FileExtension
		{
			get
			{
				return "tcx";
			}
		}
		public System.Drawing.Image Image
		{
			get
			{
				return DravoVanSoftware.SportTracks.Properties.Resources.Image_24_FileGarmin;
			}
		}
		public bool Import(String configuration, IJobMonitor monitor, IImportResults importResults)
		{
			String sFile = configuration;
			
			this.monitor = monitor;
			this.importResults = importResults;

			// Rebuilt on every call, so a second import into the same instance does not hit
			// Dictionary.Add throwing on a duplicate key.
			this.sportCategoryLookup = new Dictionary<Sport_t, string[]>();
			this.sportCategoryLookup.Add(Sport_t.Running, new String[] { "Running","Run", Properties.Resources.Data_ActivityCategory_MyActivities_Running_Name });
			this.sportCategoryLookup.Add(Sport_t.Biking, new String[] { "Cycling", "Biking", "Bike" });
			this.sportCategoryLookup.Add(Sport_t.Other, new String[] { "Other", "Misc", Properties.Resources.Data_ActivityCategory_MyActivities_Other_Name });

			XmlDocument doc = new XmlDocument();
			// A null resolver stops the document from fetching external entities or DTDs while it
			// is being loaded.
			doc.XmlResolver = null;
			doc.Load(sFile);
			XmlElement root = doc.DocumentElement;
            // Any other root namespace, such as a v1 file, ends the import with an exception
            // before deserialization starts.
            if (root.NamespaceURI != "http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2")
            {
                throw new Exception("Incompatible file version.");
            }

            XmlTextReader reader = null;

			try
			{
				// This is a second, separate read of the file for the serializer; the finally
				// block closes it even when Deserialize throws.
				reader = new XmlTextReader(sFile);
				reader.XmlResolver = null;
				TrainingCenterDatabase_t tcd;
                XmlSerializer ser = new XmlSerializer(typeof(TrainingCenterDatabase_t));
                tcd = (TrainingCenterDatabase_t)ser.Deserialize(reader);
			
				// With no logbook the field keeps its previous value, which is an empty list on
				// first use, so no category can match.
				if (Application.Instance.Logbook != null)
				{
					this.categories = Application.Instance.Logbook.ActivityCategories;
				}

				this.currentActivity = 0;
				this.totalActivities = this.CountActivities(tcd.Activities);
				this.ReadActivities(tcd.Activities);
				return true;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
		}
		#endregion
		#region IDataImporter Members
		private int CountActivities(ActivityList_t activities)
		{
			int numActivities = 0;
			if (activities != null)
			{
				if (activities.Activity != null)
				{
					numActivities += activities.Activity.Length;
				}
				numActivities += this.CountActivities(activities.MultiSportSession);
			}
			return numActivities;
		}
		/// <summary>
		/// Counts the FirstSport and each NextSport that carry an Activity, mirroring the checks in
		/// ReadActivities so that progress ends at 1.0.
		/// </summary>
		private int CountActivities(MultiSportSession_t[] sessions)
		{
			int numActivities = 0;
			if (sessions != null)
			{
				foreach (MultiSportSession_t msSession in sessions)
				{
					if ((msSession.FirstSport != null) && (msSession.FirstSport.Activity != null))
					{
						++numActivities;
					}
					if (msSession.NextSport != null)
					{
						foreach (NextSport_t nextSport in msSession.NextSport)
						{
							if (nextSport.Activity != null)
							{
								++numActivities;
							}
						}
					}
				}
			}
			return numActivities;
		}
		private void ReadActivities(ActivityList_t activities)
		{
			if (activities == null)
			{
				return;
			}
			
			else if (activities != null)
			{
				if (activities.Activity != null)
				{
					foreach (Activity_t activity in activities.Activity)
					{
						IActivity newActivity = this.ReadActivity(activity);
						if (newActivity != null)
						{
							this.SetActivityCategory(this.categories, activity.Sport, newActivity);
						}
						++this.currentActivity;
						this.monitor.PercentComplete = (float)this.currentActivity / (float)this.totalActivities;
					}
				}
				if (activities.MultiSportSession != null)
				{
					foreach (MultiSportSession_t msSession in activities.MultiSportSession)
					{
						// Just ignore the session overview info. It really just clutters things up, when what you care about are the sports.
						if ((msSession.FirstSport != null) && (msSession.FirstSport.Activity != null))
						{
							IActivity newActivity = this.ReadActivity(msSession.FirstSport.Activity);
							if (newActivity != null)
							{
								this.SetActivityCategory(this.categories, msSession.FirstSport.Activity.Sport, newActivity);
							}
							++this.currentActivity;
							this.monitor.PercentComplete = (float)this.currentActivity / (float)this.totalActivities;
						}
						if (msSession.NextSport != null)
						{
							foreach (NextSport_t nextSport in msSession.NextSport)
							{
								if (nextSport.Activity != null)
								{
									IActivity newActivity = this.ReadActivity(nextSport.Activity);
									if (newActivity != null)
									{
										// Pass in the FirstSport when present - for some reason the Next sport activities don't seem to have the Sport value set.
										this.SetActivityCategory(this.categories, ((msSession.FirstSport != null) && (msSession.FirstSport.Activity != null)) ? msSession.FirstSport.Activity.Sport : nextSport.Activity.Sport, newActivity);
									}
									++this.currentActivity;
									this.monitor.PercentComplete = (float)this.currentActivity / (float)this.totalActivities;
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns null when the activity has no laps. The first lap's start time becomes the
		/// activity start. Lap totals are summed into the entered totals, and all trackpoints from
		/// all laps and tracks are concatenated into one set of series.
		/// </summary>
		private IActivity ReadActivity(Activity_t inActivity)
		{
			if ((inActivity != null) && (inActivity.Lap != null) && (inActivity.Lap.Length > 0))
			{
				DateTime startTime = inActivity.Lap[0].StartTime;
				IActivity activity = importResults.AddActivity(startTime);
				activity.HasStartTime = true;
				// State carried across laps and tracks: gapTime is the time of the previous
				// trackpoint and bGap says whether that point carried no data.
				bool bGap = false;
				DateTime gapTime = DateTime.MinValue;

				activity.ElevationMetersTrack = new NumericTimeDataSeries();
				activity.DistanceMetersTrack = new DistanceDataTrack();
				activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries();
				activity.CadencePerMinuteTrack = new NumericTimeDataSeries();
				activity.PowerWattsTrack = new NumericTimeDataSeries();

				activity.Notes = inActivity.Notes;

				for (int lapIndex=0; lapIndex < inActivity.Lap.Length; ++lapIndex)
				{
					ActivityLap_t lap = inActivity.Lap[lapIndex];
					activity.TotalCalories += lap.Calories;
					activity.TotalDistanceMetersEntered += (float) lap.DistanceMeters;
                    // Accumulated in seconds, e.g. laps of 300 s and 420.5 s give 720.5 s.
                    activity.TotalTimeEntered = TimeSpan.FromSeconds(activity.TotalTimeEntered.TotalSeconds + lap.TotalTimeSeconds);
					ILapInfo lapInfo = activity.Laps.Add(lap.StartTime, TimeSpan.FromSeconds(lap.TotalTimeSeconds));
					lapInfo.TotalDistanceMeters = (float) lap.DistanceMeters;
					lapInfo.TotalCalories = (float) lap.Calories;
					lapInfo.Rest = (lap.Intensity == Intensity_t.Resting);
					lapInfo.Notes = lap.Notes;
					if (lap.AverageHeartRateBpm != null)
					{
						lapInfo.AverageHeartRatePerMinute = (float) lap.AverageHeartRateBpm.Value;
					}
					if (lap.CadenceSpecified)
					{
						lapInfo.AverageCadencePerMinute = (float) lap.Cadence;
					}
					
					// We want to show markers for all lap changes but the last one
					if (lapIndex < inActivity.Lap.Length - 1)
					{
						// Markers sit at cumulative distances; laps of 1000, 1500 and 800 m give
						// markers at 1000 and 2500.
						activity.DistanceMarkersMeters.Add(activity.TotalDistanceMetersEntered);
					}


					if ((lap.Track != null))
					{
						// Concatenate all the tracks into one
						foreach (Track_t track in lap.Track)
						{
							if (track.Trackpoint != null)
							{
								for (int trackPointIndex = 0; trackPointIndex < track.Trackpoint.Length; ++trackPointIndex)
								{
									Trackpoint_t trackPt = track.Trackpoint[trackPointIndex];
			
									bool bGapWritten = true;
									// A point earlier than the previous point's time is skipped
									// for every series, and it counts as carrying no data. The
									// first point always passes because gapTime starts at
									// MinValue.
									if (gapTime == DateTime.MinValue || trackPt.Time >= gapTime)
									{
										// A point with a position goes through
										// GpxConvert.AddActivityPoint together with its altitude
										// and altitude flag. Elevation is written directly only
										// when the point has no position.
										if (trackPt.Position != null)
										{
											GpxConvert.AddActivityPoint(
												activity, 
												trackPt.Time,
												true, 
												trackPt.AltitudeMeters, trackPt.AltitudeMetersSpecified,
												trackPt.Position.LatitudeDegrees,
												trackPt.Position.LongitudeDegrees
												);
											bGapWritten = false;
										}
										else if (trackPt.AltitudeMetersSpecified)
										{
											AddTrackPoint(activity.ElevationMetersTrack, trackPt.Time, (float) trackPt.AltitudeMeters);
											bGapWritten = false;
										}
						
										if (trackPt.DistanceMetersSpecified)
										{
											AddTrackPoint(activity.DistanceMetersTrack, trackPt.Time, (float) trackPt.DistanceMeters);
											bGapWritten = false;
										}
										if (trackPt.HeartRateBpm != null)
										{
											AddTrackPoint(activity.HeartRatePerMinuteTrack, trackPt.Time, trackPt.HeartRateBpm.Value);
											bGapWritten = false;
										}
										
										if (trackPt.CadenceSpecified)
										{
											AddTrackPoint(activity.CadencePerMinuteTrack, trackPt.Time, trackPt.Cadence);
											bGapWritten = false;
										}

										// Look for Watts in the Extensions
										if (trackPt.Extensions != null)
										{
											XmlElement[] extensions = trackPt.Extensions.Any;
											if (extensions != null)
											{
												foreach (XmlElement extension in extensions)
												{
													// Only TPX elements in the ActivityExtension v2
													// namespace are read. Watts go to the power track
													// and RunCadence to the cadence track, and a value
													// XmlConvert cannot parse is skipped without
													// counting as data.
													if (extension.NamespaceURI == "http://www.garmin.com/xmlschemas/ActivityExtension/v2" && extension.Name == "TPX")
													{
														if (extension.ChildNodes != null)
														{
															foreach (XmlNode extensionChild in extension.ChildNodes)
															{
																if (extensionChild.Name == "Watts")
																{
																	try
																	{
																		float value = (float) XmlConvert.ToDouble(extensionChild.InnerText);
																		AddTrackPoint(activity.PowerWattsTrack, trackPt.Time, value);
																		bGapWritten = false;
																	}
																	catch
																	{
																	}
																}
																else if (extensionChild.Name == "RunCadence")
																{
																	try
																	{
																		float value = (float) XmlConvert.ToDouble(extensionChild.InnerText);
																		AddTrackPoint(activity.CadencePerMinuteTrack, trackPt.Time, value);
																		bGapWritten = false;
																	}
																	catch
																	{
																	}
																}
															}
														}
													}
												}
											}
										}

										// Two consecutive points without data create a pause. For
										// example, points at 10:00:00 (heart rate), 10:00:05
										// (empty), 10:00:10 (empty) and 10:00:15 (heart rate) give
										// one pause from 10:00:05 to 10:00:10.
										if (bGapWritten)
										{
											if (bGap)
											{
												activity.TimerPauses.Add(new ValueRange<DateTime>(gapTime, trackPt.Time));
											}
										}
									}
									gapTime = trackPt.Time;
									bGap = bGapWritten;
								}
							}
						}
					}
				}
				// Empty series are nulled so they are not kept as tracks and so the UseEnteredData
				// test below sees them as absent.
				if (activity.ElevationMetersTrack.Count == 0) activity.ElevationMetersTrack = null;
				if (activity.DistanceMetersTrack.Count == 0) activity.DistanceMetersTrack = null;
				if (activity.HeartRatePerMinuteTrack.Count == 0) activity.HeartRatePerMinuteTrack = null;
				if (activity.CadencePerMinuteTrack.Count == 0) activity.CadencePerMinuteTrack = null;
				if (activity.PowerWattsTrack.Count == 0) activity.PowerWattsTrack = null;
				// Totals that the laps left at zero are filled from the info computed from the
				// recorded tracks.
				ActivityInfo info = Application.CreateNonCachedActivityInfo(activity);
				if (activity.TotalTimeEntered.TotalSeconds == 0)
				{
					activity.TotalTimeEntered = info.Time;
				}
				if (activity.TotalDistanceMetersEntered == 0)
				{
					activity.TotalDistanceMetersEntered = (float) info.DistanceMeters;
				}
				// Entered data is used only when there is no route and no elevation, distance,
				// heart-rate or cadence track; the power track is not checked.
				activity.UseEnteredData = ((activity.GPSRoute == null) && (activity.ElevationMetersTrack == null) && (activity.DistanceMetersTrack == null) && 
					(activity.HeartRatePerMinuteTrack == null) && (activity.CadencePerMinuteTrack == null));
				return activity;
			}
			return null;
		}
		/// <summary>
		/// Tries each search term in order against the categories at this level with a
		/// case-insensitive prefix match, and recurses into the subcategories of any category that
		/// does not match. The recursive call searches that subtree with every term, so for Biking
		/// a subcategory "Bike Road" under an earlier top-level category wins over a later
		/// top-level "Cycling". Returns true once a category has been assigned.
		/// </summary>
		private bool SetActivityCategory(IList<IActivityCategory> categories, Sport_t sport, IActivity activity)
		{
			if (!this.sportCategoryLookup.ContainsKey(sport))
			{
				return false;
			}
			String[] searchTerms = this.sportCategoryLookup[sport];

			foreach (string searchTerm in searchTerms) 
			{
				foreach(IActivityCategory category in categories) 
				{
					if (category.Name.StartsWith(searchTerm, true, null))
					{
						activity.Category = category;
						return true;
					} 
					else if (category.SubCategories.Count > 0)
					{
						bool bSubCategorySet = this.SetActivityCategory(category.SubCategories, sport, activity);
						if (bSubCategorySet)
						{
							return true;
						}
					}
				}
			}
			return false;

		}
		#endregion

		/// <summary>
		/// Appends only at or after the time of the last entry, so the series stays time-ordered;
		/// an equal time is allowed, and an earlier value is dropped.
		/// </summary>
		private static void AddTrackPoint(INumericTimeDataSeries track, DateTime time, float value)
		{
			if (track.Count == 0 || time >= track.EntryDateTime(track[track.Count - 1]))
			{
				track.Add(time, value);
			}
		}
	}
}
