/*
 * Reads a GPS exchange file into a list of activities and hands each one to the import results.
 * Import first tries the 1.1 schema and, if that throws, retries with the 1.0 schema; it rethrows
 * the first error only when both fail. For 1.1 files, tracks and routes are converted first, and
 * then any extension log elements are merged in. The log's heart rate, cadence and power samples
 * go onto the activity whose time span contains each sample.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Xml.Topografix;
using Trace = System.Diagnostics.Trace;
using System.Diagnostics;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.IO.Import
{
	/// <summary>
	/// A file importer for GPX10 (http://www.topografix.com/gpx/1/0) and GPX11 (http://www.topografix.com/gpx/1/1).
	/// </summary>
	class FileImporter_GPX : IFileImporter
	{
		#region IDataImporter Members

		public Guid Id
		{
			get { return new Guid("7f1eefba-73e8-4334-858d-7e4b2572c127"); }
		}

		public string Name
		{
			get { return "GPS eXchange File"; }
		}

		#endregion

		#region IFileImporter Members

		public string FileExtension
		{
			get { return "gpx"; }
		}

		public Image Image
		{
			get { return Resources.Image_24_FileGPX; }
		}

		/// <summary>
		/// The configuration string is used directly as the file path. Returns true whenever no
		/// exception escapes.
		/// </summary>
		public bool Import(string configuration, IJobMonitor monitor, IImportResults importResults)
		{
			string fileName = configuration;

			IList<IActivity> importActivities = new List<IActivity>();

			Exception ex = null;
			try
			{
				importActivities = ImportGpx11File(fileName);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				ex = e;

				// Try to read as GPX 1.0 file.
				try
				{
					importActivities = ImportGpx10File(fileName);
					// Clearing the saved error means a successful 1.0 read hides the 1.1 failure;
					// if the 1.0 read also fails, the 1.1 exception is the one rethrown.
					ex = null;
				}
				catch (Exception e2)
				{
					Trace.WriteLine(e2.ToString());
				}
			}

			if (ex != null)
				throw ex;

			int activityNo = 1;

			foreach (IActivity importActivity in importActivities)
			{
				// An activity with no parsed time still needs a date to be added, so it gets today
				// and is flagged as lacking a real start time.
				if (importActivity.StartTime == DateTime.MinValue)
				{
					importActivity.StartTime = DateTime.Today;
					importActivity.HasStartTime = false;
				}

				IActivity activity = importResults.AddActivity(importActivity.StartTime);

				// Weather is copied out to a temporary object before CopyTo and copied back
				// afterwards, so the new activity keeps the weather it had before the imported
				// data overwrote it.
				IWeatherInfo weatherInfo = new WeatherInfo();
				Activity.CopyWeatherInfo(activity.Weather, weatherInfo);

				Activity.CopyTo(importActivity, activity);

				Activity.CopyWeatherInfo(weatherInfo, activity.Weather);

				// Progress is a fraction from 0 to 1: with 3 activities it reports 0.333, 0.667,
				// then 1.0. An empty list never enters the loop, so there is no division by zero.
				monitor.PercentComplete = (float)activityNo / importActivities.Count;
				activityNo++;
			}

			return true;
		}

		#endregion
		private IList<IActivity> ImportGpx11File(string path)
		{
			GarminGPS.Xml.Topografix.Gpx11.gpxType gpx = null;
			using (XmlTextReader reader = new XmlTextReader(path))
			{
				// With no resolver, the reader does not fetch external DTDs or entities named in
				// the file.
				reader.XmlResolver = null;
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(GarminGPS.Xml.Topografix.Gpx11.gpxType));
				gpx = (GarminGPS.Xml.Topografix.Gpx11.gpxType)xmlSerializer.Deserialize(reader);
			}

			List<IActivity> activities = new List<IActivity>();
			if (gpx == null)
				return activities;

			// Only tracks receive the document-level extensions; routes are converted without
			// them.
			activities.AddRange(GpxConvert.ToActivityList(gpx.trk, gpx.extensions));
			activities.AddRange(GpxConvert.ToActivityList(gpx.rte));

			if ((gpx.extensions != null) && (gpx.extensions.Any != null))
				ReadExtensionInfo(activities, gpx.extensions);

			return activities;
		}

		private IList<IActivity> ImportGpx10File(string path)
		{
			Xml.Topografix.Gpx10.gpx gpx = null;
			using (XmlTextReader reader = new XmlTextReader(path))
			{
				reader.XmlResolver = null;
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(Xml.Topografix.Gpx10.gpx));
				gpx = (Xml.Topografix.Gpx10.gpx)xmlSerializer.Deserialize(reader);
			}

			List<IActivity> activities = new List<IActivity>();
			if (gpx == null)
				return activities;

			activities.AddRange(GpxConvert.Gpx10.ToActivityList(gpx.trk));
			activities.AddRange(GpxConvert.Gpx10.ToActivityList(gpx.rte));

			return activities;
		}

		private void ReadExtensionInfo(IList<IActivity> activities, GarminGPS.Xml.Topografix.Gpx11.extensionsType extensions)
		{
			foreach (XmlElement element in extensions.Any)
			{
				if (element.LocalName == "ssrlog")
					ReadBrytonExtensionInfo(activities, element);
			}
		}

		/// <summary>
		/// Builds a start-to-end time window for each activity that has a real start time. It then
		/// assigns each timestamped log point to the first window containing it, creating the heart
		/// rate, cadence or power series on demand.
		/// </summary>
		private void ReadBrytonExtensionInfo(IList<IActivity> allActivities, XmlElement element)
		{
			IActivity firstActivity = null;
			IDictionary<IActivity, ValueRange<DateTime>> activities = new Dictionary<IActivity, ValueRange<DateTime>>();

			// Find activities with time and mark start/end time.
			foreach (IActivity activity in allActivities)
			{
				// Year 1 means DateTime.MinValue, so activities without a start time cannot be
				// matched by time and are left out.
				if (activity.StartTime.Year == 1)
					continue;

				if (firstActivity == null)
					firstActivity = activity;

				DateTime start = activity.StartTime;
				DateTime end = start;

				// Whole activity.
				DateTime activityEnd = activity.StartTime.Add(activity.TotalTimeEntered);
				if (activityEnd > end)
					end = activityEnd;

				// Detail info.
				SetEndTime(ref end, activity.GPSRoute);
				SetEndTime(ref end, activity.DistanceMetersTrack);
				SetEndTime(ref end, activity.ElevationMetersTrack);
				SetEndTime(ref end, activity.HeartRatePerMinuteTrack);
				SetEndTime(ref end, activity.CadencePerMinuteTrack);
				SetEndTime(ref end, activity.PowerWattsTrack);

				activities.Add(activity, new ValueRange<DateTime>(start, end));
			}

			if (activities.Count == 0)
				return;

			foreach (XmlNode segmentNode in element.ChildNodes)
			{
				if (segmentNode.LocalName != "logseg")
					continue;

				foreach (XmlNode pointNode in segmentNode.ChildNodes)
				{
					if (pointNode.LocalName != "logpt" || !(pointNode is XmlElement))
						continue;

					string timeString = ((XmlElement)pointNode).GetAttribute("time");
					if (timeString.Length <= 0)
						continue;

					try
					{
						// Times are parsed as UTC. A malformed time throws and the catch below
						// skips only that point.
						DateTime time = XmlConvert.ToDateTime(timeString, XmlDateTimeSerializationMode.Utc);

						// Find the right activity ...
						IActivity activity = firstActivity;
						// With a single timed activity, every point goes to it without a range
						// check. With several, a point outside every window also falls back to the
						// first timed activity.
						if (activities.Count > 1)
						{
							foreach (KeyValuePair<IActivity, ValueRange<DateTime>> pair in activities)
							{
								if ((time >= pair.Value.Lower) && (time <= pair.Value.Upper))
								{
									activity = pair.Key;
									break;
								}
							}
						}

						if (activity == null)
							continue;

						// Read detail info.
						foreach (XmlNode detailNode in pointNode.ChildNodes)
						{
							switch (detailNode.LocalName)
							{
								case "hrm":
									if (activity.HeartRatePerMinuteTrack == null)
										activity.HeartRatePerMinuteTrack = new NumericTimeDataSeries2();
									AddDataPoint(activity.HeartRatePerMinuteTrack, time, detailNode);
									break;

								case "cad":
									if (activity.CadencePerMinuteTrack == null)
										activity.CadencePerMinuteTrack = new NumericTimeDataSeries2();
									AddDataPoint(activity.CadencePerMinuteTrack, time, detailNode);
									break;

								case "pwr":
									if (activity.PowerWattsTrack == null)
										activity.PowerWattsTrack = new NumericTimeDataSeries2();
									AddDataPoint(activity.PowerWattsTrack, time, detailNode);
									break;
							}
						}
					}
					catch (Exception) { }
				}
			}
		}

		/// <summary>
		/// The last sample time is taken as StartTime plus TotalElapsedSeconds. For example, a
		/// series starting at 10:00 with 3600 seconds gives 11:00, which replaces end only if it is
		/// later. Null or empty series leave end unchanged.
		/// </summary>
		void SetEndTime<T>(ref DateTime end, ITimeDataSeries<T> dataSeries)
		{
			if ((dataSeries == null) || (dataSeries.Count == 0))
				return;

			DateTime lastTime = dataSeries.StartTime.AddSeconds(dataSeries.TotalElapsedSeconds);

			if (lastTime > end)
				end = lastTime;
		}

		/// <summary>
		/// The value uses XmlConvert's culture-independent number format, so "72" or "72.5" parse
		/// but "72,5" throws. Empty text is skipped, and any parse or add failure is swallowed,
		/// which drops only that sample.
		/// </summary>
		void AddDataPoint(INumericTimeDataSeries dataSeries, DateTime time, XmlNode data)
		{
			try
			{
				string s = data.InnerText;

				if ((s == null) || (s.Length == 0))
					return;

				float value = XmlConvert.ToSingle(s);

				dataSeries.Add(time, value);
			}
			catch (Exception) { }
		}
	}
}
