/*
 * Imports a Bryton .bdx file, deserialized as GPX-style XML, into at most one activity. Import
 * reads the document, then ImportGPSTrack builds the GPS route from timed track points, and
 * ImportExtensionData adds heart rate, cadence and power samples plus summary and lap totals to
 * that same activity. The activity is created lazily at the first usable timestamp by
 * CreateActivity, which installs an empty route and empty data series. Last, the activity gets the
 * first category whose name starts with one of the bike words, and an empty route is dropped.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Xml.Bryton;

namespace DravoVanSoftware.SportTracks.IO.Import {
	/// <summary>
	/// Importer for BRYTON data files
	/// </summary>
	internal class FileImporter_BDX : IFileImporter {

		#region Private Fields

		/// <summary>
		/// Name prefixes, refilled on every Import call, that SetActivityCategory tries in array
		/// order.
		/// </summary>
		private string[] bikeCategoryNames;

		#endregion

		#region IFileImporter Members

		/// <summary>
		/// GUID of importer
		/// </summary>
		public Guid Id {
			// Returns a new Guid each time, always with the same value.
			get { return new Guid("5604fa70-763b-41ab-9f22-65b5cf49b28e"); }
		}

		/// <summary>
		/// Name of importer
		/// </summary>
		public string Name {
			get { return "Bryton Data File"; }
		}

		/// <summary>
		/// File extension for Bryton data files
		/// </summary>
		public string FileExtension {
			get { return "bdx"; }
		}

		public System.Drawing.Image Image {
			get { return Properties.Resources.Image_24_FileBDX; }
		}

		/// <summary>
		/// Import Bryton data file
		/// </summary>
		public bool Import(string configuration, IJobMonitor monitor, IImportResults importResults) {

			//Define default activity categories
			bikeCategoryNames = new string[] { "bike", "cycling", "ciclisme", "ciclismo", "cyklistika", "cykling", "sykling", "zyklus", "pyöräily", "vélo", "自転車", "사이클링", "fietsen", "kolarstwo", "kolesarjenje", "骑自行车", "自行車" };

			//Read in document
			gpxType gpxDocument = null;
			// The configuration string is used as the path or URI to read; a null XmlResolver
			// stops the reader from fetching external resources such as a DTD.
			using (XmlTextReader xmlTextReader = new XmlTextReader(configuration)) {
				xmlTextReader.XmlResolver = null;
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(gpxType));
				gpxDocument = (gpxType)xmlSerializer.Deserialize(xmlTextReader);
			}

			//Import track
			IActivity activity = null;
			// trk is an array of segments, and points from all segments go into one activity.
			if (gpxDocument.trk != null) {
				activity = ImportGPSTrack(monitor, importResults, gpxDocument.trk);
			}

			//Import extension data
			if (gpxDocument.extensions != null) {
				// The track's activity, or null, is passed in so extension data lands on the same
				// activity; a new one is created only if none exists yet.
				activity = ImportExtensionData(activity, monitor, importResults, gpxDocument.extensions);
			}

			//Set default activity category
			if (activity != null) {
				// With no application instance or logbook, an empty list is searched and the
				// category stays unset.
				ILogbook logbook = Application.Instance != null ? Application.Instance.Logbook : null;
				IEnumerable<IActivityCategory> categories = logbook != null ? (IEnumerable<IActivityCategory>)logbook.ActivityCategories : new List<IActivityCategory>();
				SetActivityCategory(categories, activity, bikeCategoryNames);

				if (activity.GPSRoute.Count == 0)
					activity.GPSRoute = null;				//Seems STS puts up a fuss when zero-lenth GPS routes are added
			}

			// A failed read or deserialization throws, since nothing here catches it; otherwise
			// the result is true.
			return true;
		}

		#endregion

		/// <summary>
		/// Every series is created empty so later code can call Add without null checks. The
		/// activity's start is the first usable timestamp found.
		/// </summary>
		private IActivity CreateActivity(IImportResults importResults, DateTime startTime) {
			IActivity activity = importResults.AddActivity(startTime);
			activity.GPSRoute = new GPSRoute2();
			activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
			activity.CadencePerMinuteTrack = new NumericTimeDataSeries2();
			activity.PowerWattsTrack = new NumericTimeDataSeries2();
			return activity;
		}

		private IActivity ImportGPSTrack(IJobMonitor monitor, IImportResults importResults, trksegType[] trackSegments) {
			IActivity activity = null;
			foreach (trksegType trackSegment in trackSegments) {
				if (trackSegment.trkpt != null) {
					foreach (wptType track in trackSegment.trkpt) {
						// MinValue is the marker for "no usable time"; such points are skipped.
						DateTime time = DateTime.MinValue;
						if (!track.timeSpecified) {
							//Track point doesn't specify time... use time of the previous point
							if (activity != null && activity.GPSRoute.Count > 0) {
								// An untimed point before any timed point is dropped. A later one
								// reuses the last route entry's time, so two entries share a
								// timestamp.
								time = activity.GPSRoute.EntryDateTime(activity.GPSRoute[activity.GPSRoute.Count - 1]);
							}
						}
						else {
							time = track.time;
							if (time.Kind == DateTimeKind.Unspecified) {
								// Times with no kind are taken as local wall time and converted to
								// UTC; for example 10:00 in a UTC+2 zone becomes 08:00Z. Local and
								// Utc kinds are kept unchanged.
								time = DateTime.SpecifyKind(time, DateTimeKind.Local).ToUniversalTime();
							}
						}

						if (time != DateTime.MinValue) {
							if (activity == null) {
								activity = CreateActivity(importResults, time);
							}

							// NaN marks a point with no elevation.
							float elevation = float.NaN;
							if (track.eleSpecified) {
								elevation = (float)track.ele;
							}

							// Latitude, longitude and elevation are narrowed to float for the
							// route.
							IGPSPoint gpsPoint = new GPSPoint((float)track.lat, (float)track.lon, elevation);
							activity.GPSRoute.Add(time, gpsPoint);
						}
					}
				}
			}

			return activity;
		}

		private IActivity ImportExtensionData(IActivity priorActivity, IJobMonitor monitor, IImportResults importResults, gpxextendedType extensions) {

			IActivity activity = priorActivity;

			//Import SSR log data
			if (extensions.ssrlog != null) {
				// ssrlog is an array of arrays; all samples are handled in one flat pass.
				foreach (logptType[] logptTypes in extensions.ssrlog) {
					foreach (logptType logpt in logptTypes) {

						//Get ssr log time in UTC
						DateTime ssrTime = logpt.time;
						if (ssrTime.Kind == DateTimeKind.Unspecified) {
							ssrTime = DateTime.SpecifyKind(ssrTime, DateTimeKind.Local).ToUniversalTime();
						}

						// Unlike track points, a sample never borrows a previous time; a sample
						// that still has MinValue adds nothing.
						if (ssrTime != DateTime.MinValue) {
							if (activity == null) {
								activity = CreateActivity(importResults, ssrTime);
							}

							//Heart Rate
							if (logpt.hrm != null && logpt.hrm.Length > 0) {
								AddDataPoint(activity.HeartRatePerMinuteTrack, ssrTime, logpt.hrm);
							}

							//Cadence
							if (logpt.cad != null && logpt.cad.Length > 0) {
								AddDataPoint(activity.CadencePerMinuteTrack, ssrTime, logpt.cad);
							}

							//Power
							if (logpt.pwr != null && logpt.pwr.Length > 0) {
								AddDataPoint(activity.PowerWattsTrack, ssrTime, logpt.pwr);
							}
						}
					}
				}
			}

			//Import laps
			if (extensions.laps != null) {

				//Summary
				lapType summary = extensions.laps.summary;
				if (summary != null) {
					// The summary start only creates the activity when neither track nor samples
					// did; otherwise it is ignored.
					if (activity == null && summary.startSpecified) {
						DateTime time = summary.start;
						if (time.Kind == DateTimeKind.Unspecified) {
							time = DateTime.SpecifyKind(time, DateTimeKind.Local).ToUniversalTime();
						}
						if (time != DateTime.MinValue) {
							activity = CreateActivity(importResults, time);
						}
					}

					if (activity != null) {
						if (summary.altgainSpecified) {
							activity.TotalAscendMetersEntered = (float)summary.altgain;
						}

						if (summary.altlossSpecified) {
							activity.TotalDescendMetersEntered = (float)summary.altloss;
						}

						if (summary.calorieSpecified) {
							activity.TotalCalories = (float)summary.calorie;
						}

						// Distance and time are strings parsed with XmlConvert (invariant, "."
						// decimal separator); an unparsable value is skipped and leaves the
						// activity field unchanged.
						if (summary.distance != null && summary.distance.Length > 0) {
							try {
								activity.TotalDistanceMetersEntered = (float)XmlConvert.ToDouble(summary.distance);
							}
							catch {
							}
						}

						if (summary.rtime != null && summary.rtime.Length > 0) {
							try {
								// rtime is in seconds; for example "3725.5" becomes 1:02:05.5.
								activity.TotalTimeEntered = TimeSpan.FromSeconds(XmlConvert.ToDouble(summary.rtime));
							}
							catch {
							}
						}
					}
				}

				//Laps
				if (extensions.laps.lap != null) {
					foreach (lapType lap in extensions.laps.lap) {
						DateTime time = lap.start;
						if (time.Kind == DateTimeKind.Unspecified) {
							time = DateTime.SpecifyKind(time, DateTimeKind.Local).ToUniversalTime();
						}
						// A lap whose start time is MinValue is skipped entirely.
						if (time != DateTime.MinValue) {
							float distance = float.NaN;
							TimeSpan time2 = TimeSpan.Zero;

							if (lap.distance != null && lap.distance.Length > 0) {
								try {
									distance = (float)XmlConvert.ToDouble(lap.distance);
								}
								catch {
								}
							}

							if (lap.rtime != null && lap.rtime.Length > 0) {
								try {
									// Without a parsable rtime the lap is added with a zero
									// duration.
									time2 = TimeSpan.FromSeconds(XmlConvert.ToDouble(lap.rtime));
								}
								catch {
								}
							}

							//Only import laps with distance values
							if (!float.IsNaN(distance)) {
								// A file with laps but no track, samples or summary start gets its
								// activity from the first lap start.
								if (activity == null) {
									activity = CreateActivity(importResults, time);
								}
								// Each lap is added with its converted start time and its
								// duration.
								ILapInfo lapInfo = activity.Laps.Add(time, time2);

								if (!float.IsNaN(distance)) {
									lapInfo.TotalDistanceMeters = distance;
								}

								// Elevation change is gain minus loss; gain 120 and loss 45 gives
								// 75, and a lap with neither gets 0.
								float elevation = 0;
								if (lap.altgainSpecified) {
									elevation += (float)lap.altgain;
								}
								if (lap.altlossSpecified) {
									elevation -= (float)lap.altloss;
								}
								lapInfo.ElevationChangeMeters = elevation;

								if (lap.calorieSpecified) {
									lapInfo.TotalCalories = (float)lap.calorie;
								}
							}
						}
					}
				}
			}

			return activity;
		}

		/// <summary>
		/// Adds one parsed value at the given time; empty or unparsable strings add nothing. For
		/// example "142" adds 142.
		/// </summary>
		private void AddDataPoint(INumericTimeDataSeries dataSeries, DateTime time, string value) {
			if (value.Length == 0) return;

			try {
				double convertedValue = XmlConvert.ToDouble(value);
				dataSeries.Add(time, (float)convertedValue);
			}
			catch {
			}
		}

		/// <summary>
		/// For each prefix in turn, walks the category list in order. Each category is tested
		/// first, then its children are searched recursively with the full prefix list, so a child
		/// matching any prefix can win before a later sibling that matches the current one. Returns
		/// true once a category is set.
		/// </summary>
		private static bool SetActivityCategory(IEnumerable<IActivityCategory> categories, IActivity activity, string[] categoryNamePrefills) {

			//Loop through category name prefills
			foreach (string categoryNamePrefill in categoryNamePrefills) {

				//Breadth first search inside of activity categories for one that matches a category name prefill
				foreach (IActivityCategory category in categories) {
					// Case-insensitive prefix test using the current culture (null culture); for
					// example "Cycling - Road" matches "cycling".
					if (category.Name.StartsWith(categoryNamePrefill, true, null)) {
						//Match found, set the activity category
						activity.Category = category;
						return true;
					}

					//Check sub-categories
					if (category.SubCategories.Count > 0) {
						bool result = SetActivityCategory(category.SubCategories, activity, categoryNamePrefills);
						if (result) return true;
					}
				}
			}

			return false;
		}
	}
}
