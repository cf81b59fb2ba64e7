/*
 * Produces the text for each cell of a tree list whose rows are either single activities or groups
 * of activities, chosen by the column's id. The display path (GetText) and the clipboard interface
 * both call one private overload that takes a format flag. That overload handles the group name in
 * the first column and the weather column first. It then dispatches on row type to a large switch
 * over column ids. Group rows aggregate over AllContainedItems through ActivityInfoCache, and
 * athlete columns read the logbook athlete's info entries. Unit and distance settings live in
 * fields set through properties before rendering, and without a Logbook the athlete and zone
 * columns come out blank.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using Column = DravoVanSoftware.Common.Visuals.TreeList.Column;
using DefaultLabelProvider = DravoVanSoftware.Common.Visuals.TreeList.DefaultLabelProvider;
using IClipboardTextProvider = DravoVanSoftware.Common.Visuals.TreeList.IClipboardTextProvider;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Util;
using Measurement = DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Visuals.Fitness.CustomData;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Controls
{
	/// <summary>
	/// Serves as both the display label provider and the clipboard text provider for the same tree,
	/// so each column id is formatted in one place for both uses.
	/// </summary>
	internal class GroupedActivitiesLabelProvider : DefaultLabelProvider, IClipboardTextProvider
	{
		private GroupedActivities.GroupBy groupBy;
		/// <summary>
		/// Distance basis handed to TextUtils.ToSpeedText whenever the speed unit is Pace;
		/// speedDistance is used for every other unit.
		/// </summary>
		private Measurement.Length paceDistance = ActivityCategory.DefaultSpeedLength;
		private Measurement.Length speedDistance = ActivityCategory.DefaultSpeedLength;
		/// <summary>
		/// Target unit for every distance column; values arrive in meters and are converted before
		/// formatting.
		/// </summary>
		private Measurement.Length.Units distanceUnits = Measurement.Length.Units.Kilometer;
		private Measurement.Length.Units elevationUnits = Measurement.Length.Units.Meter;
		private Measurement.Weight.Units weightUnits = Measurement.Weight.Units.Kilogram;
		private Measurement.Energy.Units energyUnits = Measurement.Energy.Units.Kilojoule;
		private Measurement.Temperature.Units temperatureUnits = Measurement.Temperature.Units.Celsius;
		/// <summary>
		/// Handed to HeartRate.ToString for every heart rate cell; left unset, it holds the enum's
		/// default value.
		/// </summary>
		private HeartRate.PercentTypes heartRatePercentType;
		/// <summary>
		/// Source of the athlete, zone category lists and custom field definitions; athlete and
		/// zone columns return an empty string while this is null.
		/// </summary>
		private ILogbook logbook;
		/// <summary>
		/// Climb zone category passed to the ascent, descent and climb calculations for both
		/// activities and groups.
		/// </summary>
		private IZoneCategory climbZone = DravoVanSoftware.SportTracks.Data.ClimbZone.DefaultZoneCategory;

		public GroupedActivitiesLabelProvider(TreeList tree) { }

		public ILogbook Logbook
		{
			set { logbook = value; }
			get { return logbook; }
		}

		public GroupedActivities.GroupBy GroupBy
		{
			set { groupBy = value; }
		}

		public Measurement.Length PaceDistance
		{
			get { return paceDistance; }
			set { paceDistance = value; }
		}

		public Measurement.Length SpeedDistance
		{
			get { return speedDistance; }
			set { speedDistance = value; }
		}

		public Measurement.Length.Units DistanceUnits
		{
			get { return distanceUnits; }
			set { distanceUnits = value; }
		}

		public Measurement.Length.Units ElevationUnits
		{
			get { return elevationUnits; }
			set { elevationUnits = value; }
		}

		public Measurement.Energy.Units EnergyUnits
		{
			get { return energyUnits; }
			set { energyUnits = value; }
		}

		public Measurement.Weight.Units WeightUnits
		{
			get { return weightUnits; }
			set { weightUnits = value; }
		}

		public Measurement.Temperature.Units TemperatureUnits
		{
			get { return temperatureUnits; }
			set { temperatureUnits = value; }
		}

		public HeartRate.PercentTypes HeartRatePercentType
		{
			get { return heartRatePercentType; }
			set { heartRatePercentType = value; }
		}

		public IZoneCategory ClimbZone
		{
			set { climbZone = value; }
			get { return climbZone; }
		}

		#region IClipboardTextProvider Members

		/// <summary>
		/// Clipboard copies take the same path as display text, but with the clipboard flag set,
		/// which changes time, notes and data track formatting.
		/// </summary>
		string IClipboardTextProvider.GetText(object element, Column column)
		{
			return GetText(element, column, true);
		}

		#endregion

		/// <summary>
		/// Display text path; the clipboard flag is false, so zero durations can be blanked and
		/// data tracks stay empty.
		/// </summary>
		public override string GetText(object element, Column column)
		{
			return GetText(element, column, false);
		}

		/// <summary>
		/// Fills the ref arguments with weather for a row and returns whether the row type supports
		/// weather at all. Arguments are left as the caller initialized them when no data is found,
		/// so callers must pass NaN or empty defaults that mean "missing".
		/// </summary>
		internal static bool WeatherInfoForRowElement(object element, ref float high, ref float low, ref float actual, ref WeatherConditions.Type conditions, ref string conditionsText)
		{
			// An activity row counts as supported even when it has no weather record; the caller
			// then gets its defaults back and builds an empty string.
			if (element is IActivity)
			{
				IActivity activity = element as IActivity;
				if (activity.Weather != null)
				{
					actual = activity.Weather.TemperatureCelsius;
					conditions = activity.Weather.Conditions;
					conditionsText = activity.Weather.ConditionsText;
				}
				return true;
			}
			else if (element is GroupedActivities)
			{
				// Only day groups get weather, because a single date is needed for the lookup;
				// week, month or category groups fall through and return false.
				object groupItem = (element as GroupedActivities).GroupItem;
				if (groupItem is GroupedActivities.DayGroup)
				{
					DateTime date = (groupItem as GroupedActivities.DayGroup).Date;
					bool isForecast = false;
					// Dates after today first try a forecast, which supplies high and low values
					// rather than an actual temperature.
					if (date > DateTime.Today)
					{
						isForecast = WeatherProviderManager.Instance.GetForecastInfo(
							WeatherLocation, WeatherConfiguration, date, out high, out low, out conditions, out conditionsText);
					}
					// Past dates, and future dates whose forecast lookup failed, fall back to
					// recorded weather for that date, which fills the actual temperature.
					if (!isForecast)
					{
						IWeatherInfo weatherInfo = WeatherProviderManager.Instance.GetWeatherInfo(
							WeatherLocation, WeatherConfiguration, date, null);
						if (weatherInfo != null)
						{
							actual = weatherInfo.TemperatureCelsius;
							conditions = weatherInfo.Conditions;
							conditionsText = weatherInfo.ConditionsText;
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Central text builder. The first-column group name and the weather column are handled
		/// before the type dispatch, so they work for any row type. Any element that is neither a
		/// group nor an activity yields an empty string.
		/// </summary>
		private string GetText(object element, Column column, bool clipboardFormat)
		{
			// Position is found by searching the parent's column list, so whichever column is
			// currently first shows the group name, whatever its id.
			int columnNum = column.Parent.Columns.IndexOf(column);
			if (columnNum == 0)
			{
				string text = GetColumnZeroText(element, column);
				// A null result means the row is not a group, so an activity row continues to its
				// normal column text.
				if (text != null) { return text; }
			}

			if (column.Id == "Weather")
			{
				return WeatherText(element);
			}

			if (element is GroupedActivities)
			{
				// Empty groups show nothing, except for athlete columns, whose values come from
				// athlete entries by date rather than from contained activities.
				if (!IsAthleteInfoColumn(column) && (element as GroupedActivities).AllContainedItems.Count == 0) { return ""; }
				else { return GetText((element as GroupedActivities), column, clipboardFormat); }
			}
			else if (element is IActivity)
			{
				return GetText((element as IActivity), column, clipboardFormat);
			}

			return "";
		}

		/// <summary>
		/// Returns the group's name, or a "none" label when the name is blank or whitespace; any
		/// other element gets null so the caller falls through to normal text.
		/// </summary>
		protected virtual string GetColumnZeroText(object element, Column column)
		{
			if (element is GroupedActivities)
			{
				string groupName = (element as GroupedActivities).GroupName;
				if (groupName.Trim().Length == 0) { groupName = CommonResources.Text.LabelNoneParens; }
				return groupName;
			}
			return null;
		}

		/// <summary>
		/// Group-row text, built by aggregating over AllContainedItems. Averages are recomputed
		/// from summed distance and time, and "Max" columns take the group's largest per-activity
		/// value.
		/// </summary>
		private string GetText(GroupedActivities item, Column column, bool clipboardFormat)
		{
			Measurement.Speed.Units speedUnits;
			// Athlete columns are checked before the switch because they depend on the group's
			// date range, not on activity data.
			if (IsAthleteInfoColumn(column)) { return AthleteInfoTextForGroup(item, column.Id); }
			switch (column.Id)
			{
				case "StartTime":
					return StartTime(item);
				case "DayOfWeek":
				case "TimeOfDayText":
					return ""; // Can't have a meaningful day of the week for a range.
				case "TotalDistance":
					return DistanceText(item.DistanceMeters, distanceUnits);
				case "ShortestDistance":
					return DistanceText(item.ShortestDistanceMeters, distanceUnits);
				case "LongestDistance":
					return DistanceText(item.LongestDistanceMeters, distanceUnits);
				case "DistanceRange":
					// When the shortest and longest distances are equal, DistanceRangeText
					// collapses to a single value instead of a range.
					return DistanceRangeText(item.ShortestDistanceMeters, item.LongestDistanceMeters, distanceUnits);
				case "Climb":
					// The group builds its own climb text from the climb zone and elevation units;
					// the activity row composes it from ascent and descent instead.
					return item.ClimbText(climbZone, elevationUnits);
				case "Ascend":
					return ElevationText(item.TotalAscendingMeters(climbZone));
				case "Descend":
					return ElevationText(item.TotalDescendingMeters(climbZone));
				case "AvgGrade":
					return PercentText(item.AverageGrade);
				case "MaxGrade":
					return PercentText(item.MaximumAverageGrade);
				case "MaxMaxGrade":
					return PercentText(item.MaximumGrade);
				case "TotalTime":
					// Zero total time is blank on screen but still printed on the clipboard, since
					// TimeText always formats when the clipboard flag is set.
					return TimeText(item.Time, false, clipboardFormat);
				case "EndTime":
					return "";
				case "StoppedTime":
					// Stopped time passes showZero, so a group with no stopped time shows a zero
					// duration rather than a blank.
					return TimeText(item.StoppedTime, true, clipboardFormat);
				case "AvgPace":
				case "AvgSpeed":
					// Pace and speed share one computation; only the unit differs, picked from the
					// column id.
					return AvgPaceSpeedText(item, SpeedUnitsForColumn(column.Id));
				case "MaxPace":
				case "MaxSpeed":
					// The fastest average speed among the group is already in meters per second,
					// so the rate overload of SpeedText is used.
					return SpeedText(item.FastestAverageSpeedMetersPerSecond, SpeedUnitsForColumn(column.Id));
				case "TotalCalories":
					// Stored calories are converted to the chosen energy unit and shown with no
					// decimals and group separators.
					return Measurement.Energy.Convert(
						(double)item.TotalCalories, Measurement.Energy.Units.Calorie, energyUnits).ToString("N0");
				case "Intensity":
					return Intensity.ToString(item.AverageIntensity);
				case "AvgHR":
					return HeartRateText(item.AverageHeartRate);
				case "MaxAvgHR":
					return HeartRateText(item.MaximumAverageHeartRate);
				case "MaxHR":
					return HeartRateText(item.MaximumHeartRate);
				case "AvgCadence":
					return BlankZeroText(item.AverageCadence, 1);
				case "MaxCadence":
					return BlankZeroText(item.MaximumAverageCadence, 1);
				case "MaxMaxCadence":
					return BlankZeroText(item.MaximumCadence, 1);
				case "AvgPower":
					return BlankZeroText(item.AveragePower, 1);
				case "MaxPower":
					return BlankZeroText(item.MaximumAveragePower, 1);
				case "MaxMaxPower":
					return BlankZeroText(item.MaximumPower, 1);
				case "NumActivities":
					// Counts contained activities, not subgroups, because AllContainedItems is the
					// flattened activity list.
					return item.AllContainedItems.Count.ToString("N0");

				case "IntervalRestTime":
					return TimeText(item.IntervalRestTime, false, clipboardFormat);
				case "IntervalRestDistance":
					return DistanceText(item.IntervalRestDistanceMeters, distanceUnits);
				case "IntervalRestAvgPace":
				case "IntervalRestAvgSpeed":
					// Rest pace is rebuilt from summed rest-lap distance and time. Averaging
					// per-activity paces would weight short and long rests equally.
					speedUnits = SpeedUnitsForColumn(column.Id);
					double restMeters = 0;
					TimeSpan restTime = TimeSpan.Zero;
					foreach (IActivity activity in item.AllContainedItems)
					{
						ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
						double meters = activityInfo.RestLapsTotalDetail.LapDistanceMeters;
						TimeSpan time = activityInfo.RestLapsTotalDetail.LapElapsed;
						// Activities missing either rest distance or rest time are skipped whole,
						// so their time does not dilute the average. Example: 400 m in 2 min plus
						// 0 m in 1 min gives 400 m over 2 min.
						if (meters > 0.0 && time.TotalSeconds > 0.0)
						{
							restMeters += meters;
							restTime += time;
						}
					}
					// With nothing summed, zero meters and zero time go to ToSpeedText, which
					// decides the empty result.
					return SpeedText(restMeters, restTime, speedUnits);
				case "IntervalRestAvgHR":
					return HeartRateText(item.IntervalRestAverageHeartRate);
				case "IntervalRestAvgCadence":
					return BlankZeroText(item.IntervalRestAverageCadence, 1);
				case "IntervalRestAvgPower":
					return BlankZeroText(item.IntervalRestAveragePower, 1);
				case "IntervalActiveTime":
					return TimeText(item.IntervalActiveTime, false, clipboardFormat);
				case "IntervalActiveDistance":
					return DistanceText(item.IntervalActiveDistanceMeters, distanceUnits);
				case "IntervalActiveAvgPace":
				case "IntervalActiveAvgSpeed":
					speedUnits = SpeedUnitsForColumn(column.Id);
					double activeMeters = 0;
					TimeSpan activeTime = TimeSpan.Zero;
					foreach (IActivity activity in item.AllContainedItems)
					{
						ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(activity);
						double meters = activityInfo.ActiveLapsTotalDetail.LapDistanceMeters;
						TimeSpan time = activityInfo.ActiveLapsTotalDetail.LapElapsed;
						if (meters > 0.0 && time.TotalSeconds > 0.0)
						{
							activeMeters += meters;
							activeTime += time;
						}
					}
					return SpeedText(activeMeters, activeTime, speedUnits);
				case "IntervalActiveAvgHR":
					return HeartRateText(item.IntervalActiveAverageHeartRate);
				case "IntervalActiveAvgCadence":
					return BlankZeroText(item.IntervalActiveAverageCadence, 1);
				case "IntervalActiveAvgPower":
					return BlankZeroText(item.IntervalActiveAveragePower, 1);
				case "SwimLengths":
				case "SwimTotalStrokes":
				case "SwimAverageStrokes":
				case "SwimStrokeType":
				case "SwimSWOLF":
				case "SwimEfficiency":
				case "SwimStrokeRate":
					// Swim columns pool every length from every lap of every contained activity
					// before computing, so group values are over all lengths and not averages of
					// per-activity values.
					return SwimTextValue(item.AllContainedItems, column.Id, clipboardFormat);
				default:
					// Unmatched ids, such as custom field and zone-time columns, are resolved from
					// the column id's dotted structure.
					return DefaultText(item, column, clipboardFormat);
			}
		}

		/// <summary>
		/// Handles dotted column ids for groups. "Custom.&lt;field&gt;" shows a custom data field,
		/// and "&lt;Prefix&gt;.&lt;category&gt;.&lt;zone&gt;" shows time in one zone summed over
		/// the group. Anything else goes to the base provider.
		/// </summary>
		private string DefaultText(GroupedActivities item, Column column, bool clipboardFormat)
		{
			// Splitting on '.' gives two parts for custom fields and three for zone columns; other
			// counts skip both branches.
			string[] parts = column.Id.Split('.');
			if (parts.Length == 2 && parts[0] == "Custom")
			{
				return CustomDataFieldText(item, parts[1], clipboardFormat);
			}

			if (parts.Length == 3)
			{
				// Zone categories come from the logbook, so no percentage can be built without
				// one.
				if (logbook == null) return "";
				int categoryNum;
				int zoneNum;
				// Each zone type repeats the same pattern: parse indices, then sum zone time and
				// total time across activities and format them together.
				if (parts[0] == "HeartRateZoneTimePct")
				{
					IZoneCategoryList categories = logbook.HeartRateZones;
					if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
					{
						TimeSpan zoneTime = TimeSpan.Zero;
						TimeSpan totalTime = TimeSpan.Zero;
						foreach (IActivity activity in item.AllContainedItems)
						{
							// AddZoneTimes adds the category total even when this zone's time is
							// zero, so the percentage denominator covers every activity that has
							// zone data. Example: 10 min in zone of 30 min, plus 0 of 30 min,
							// gives 10/60.
							AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(activity).HeartRateZoneInfo(categories[categoryNum]),
								zoneNum), ref zoneTime, ref totalTime);
						}
						return ZoneTimePercent(zoneTime, totalTime);
					}
					// Invalid category or zone indices give empty text rather than falling through
					// to the base provider.
					return ZoneTimePercent(TimeSpan.Zero, TimeSpan.Zero);
				}
				else if (parts[0] == "SpeedZoneTimePct")
				{
					IZoneCategoryList categories = logbook.SpeedZones;
					if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
					{
						TimeSpan zoneTime = TimeSpan.Zero;
						TimeSpan totalTime = TimeSpan.Zero;
						foreach (IActivity activity in item.AllContainedItems)
						{
							AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(activity).SpeedZoneInfo(categories[categoryNum]),
								zoneNum), ref zoneTime, ref totalTime);
						}
						return ZoneTimePercent(zoneTime, totalTime);
					}
					return ZoneTimePercent(TimeSpan.Zero, TimeSpan.Zero);
				}
				else if (parts[0] == "ClimbZoneTimePct")
				{
					IZoneCategoryList categories = logbook.ClimbZones;
					if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
					{
						TimeSpan zoneTime = TimeSpan.Zero;
						TimeSpan totalTime = TimeSpan.Zero;
						foreach (IActivity activity in item.AllContainedItems)
						{
							AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(activity).ClimbZoneInfo(categories[categoryNum]),
								zoneNum), ref zoneTime, ref totalTime);
						}
						return ZoneTimePercent(zoneTime, totalTime);
					}
					return ZoneTimePercent(TimeSpan.Zero, TimeSpan.Zero);
				}
				else if (parts[0] == "CadenceZoneTimePct")
				{
					IZoneCategoryList categories = logbook.CadenceZones;
					if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
					{
						TimeSpan zoneTime = TimeSpan.Zero;
						TimeSpan totalTime = TimeSpan.Zero;
						foreach (IActivity activity in item.AllContainedItems)
						{
							AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(activity).CadenceZoneInfo(categories[categoryNum]),
								zoneNum), ref zoneTime, ref totalTime);
						}
						return ZoneTimePercent(zoneTime, totalTime);
					}
					return ZoneTimePercent(TimeSpan.Zero, TimeSpan.Zero);
				}
				else if (parts[0] == "PowerZoneTimePct")
				{
					IZoneCategoryList categories = logbook.PowerZones;
					if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
					{
						TimeSpan zoneTime = TimeSpan.Zero;
						TimeSpan totalTime = TimeSpan.Zero;
						foreach (IActivity activity in item.AllContainedItems)
						{
							AddZoneTimes(GetZoneInfo(ActivityInfoCache.Instance.GetInfo(activity).PowerZoneInfo(categories[categoryNum]),
								zoneNum), ref zoneTime, ref totalTime);
						}
						return ZoneTimePercent(zoneTime, totalTime);
					}
					return ZoneTimePercent(TimeSpan.Zero, TimeSpan.Zero);
				}
			}
			// Reached for ids with neither two nor three parts, or for a three-part id whose
			// prefix matches no zone type.
			return base.GetText(item, column);
		}

		/// <summary>
		/// Hands every contained activity, cast to its custom data view, to the field type's UI
		/// handler, which builds one summary string for the group.
		/// </summary>
		private string CustomDataFieldText(GroupedActivities item, string fieldId, bool clipboardFormat)
		{
			ICustomDataFieldDefinition fieldDefinition = CustomDataFieldDefinition.FieldDefinitionForId(logbook, fieldId);
			if (fieldDefinition == null) return "";
			CustomDataTypeUI.IUIHandler uiHandler = CustomDataTypeUI.Instance.GetUIHandler(fieldDefinition.DataType);
			List<ICustomDataValueCollection> values = new List<ICustomDataValueCollection>();
			foreach (IActivity activity in item.AllContainedItems)
			{
				// The cast relies on each activity also implementing ICustomDataValueCollection;
				// an activity that did not would throw here.
				values.Add((ICustomDataValueCollection)activity);
			}
			if (uiHandler == null) return "";
			return uiHandler.ListGroupText(fieldDefinition, values, clipboardFormat);
		}

		/// <summary>
		/// Single-activity text. Data comes from the cached ActivityInfo, looked up once before the
		/// switch and shared by all cases.
		/// </summary>
		private string GetText(IActivity item, Column column, bool clipboardFormat)
		{
			if (IsAthleteInfoColumn(column)) { return AthleteInfoTextForActivity(item, column.Id); }
			ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(item);
			switch (column.Id)
			{
				case "StartTime":
					return StartTime(item);
				case "TimeOfDayText":
					// Activities without a recorded start time show no time of day; only the date
					// is meaningful for them.
					return item.HasStartTime ? TextUtils.ToShortTimeString(Activity.LocalTime(item, item.StartTime)) : "";
				case "CategoryPath":
					return ActivityCategory.CategoryPath(item.Category);
				case "CategoryName":
					return ActivityCategory.CategoryName(item.Category);
				case "DayOfWeek":
					// Day names come from the current thread's culture, indexed by the DayOfWeek
					// enum value, where Sunday is 0.
					return System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.DayNames[(int)Activity.LocalTime(item, item.StartTime).DayOfWeek];
				case "TotalDistance":
				case "ShortestDistance":
				case "LongestDistance":
				case "DistanceRange":
					// For one activity the total, shortest, longest and range are all the same
					// distance.
					return DistanceText(activityInfo.DistanceMeters, distanceUnits);
				case "Climb":
					return DravoVanSoftware.SportTracks.Data.ClimbZone.ClimbText(activityInfo.TotalAscendingMeters(climbZone), activityInfo.TotalDescendingMeters(climbZone),
						elevationUnits);
				case "Ascend":
					return ElevationText(activityInfo.TotalAscendingMeters(climbZone));
				case "Descend":
					return ElevationText(activityInfo.TotalDescendingMeters(climbZone));
				case "AvgGrade":
					return PercentText(activityInfo.AverageGrade);
				case "MaxGrade":
				// With a single activity there is only one maximum, so both max-grade columns show
				// it; the same holds for heart rate, cadence and power below.
				case "MaxMaxGrade":
					return PercentText(activityInfo.MaximumGrade);
				case "TotalTime":
					return TimeText(activityInfo.Time, false, clipboardFormat);
				case "EndTime":
					return TextUtils.ToShortTimeString(Activity.LocalTime(item, activityInfo.EndTime));
				case "StoppedTime":
					return TimeText(activityInfo.StoppedTime, true, clipboardFormat);
				case "AvgPace":
				case "AvgSpeed":
					// Average pace or speed is derived from total distance and total time rather
					// than read as a stored average.
					return SpeedText(activityInfo.DistanceMeters, activityInfo.Time, SpeedUnitsForColumn(column.Id));
				case "MaxPace":
				case "MaxSpeed":
					return SpeedText(activityInfo.FastestSpeedMetersPerSecond, SpeedUnitsForColumn(column.Id));
				case "TotalCalories":
					return Measurement.Energy.Convert(
						(double)item.TotalCalories, Measurement.Energy.Units.Calorie, energyUnits).ToString("N0");
				case "Intensity":
					// Intensity is capped at 10 before formatting, so larger stored values display
					// as 10.
					return Intensity.ToString(Math.Min(item.Intensity, 10));
				case "AvgHR":
					return HeartRateText(activityInfo.AverageHeartRate);
				case "MaxAvgHR":
				case "MaxHR":
					return HeartRateText(activityInfo.MaximumHeartRate);
				case "AvgCadence":
					return BlankZeroText(activityInfo.AverageCadence, 1);
				case "MaxCadence":
				case "MaxMaxCadence":
					return BlankZeroText(activityInfo.MaximumCadence, 1);
				case "AvgPower":
					return BlankZeroText(activityInfo.AveragePower, 1);
				case "MaxPower":
				case "MaxMaxPower":
					return BlankZeroText(activityInfo.MaximumPower, 1);
				case "Notes":
					// Notes are converted for the clipboard so that multi-line text survives a
					// paste; the display returns them unchanged.
					if (clipboardFormat)
					{
						return TextUtils.MultilineTextToClipboard(item.Notes);
					}
					else
					{
						return item.Notes;
					}
				case "DataTracks":
					// Only the clipboard gets a text list of data tracks; on screen the cell text
					// is empty.
					if (clipboardFormat)
					{
						return DataTracksText(item);
					}
					else
					{
						return "";
					}
				case "NumActivities":
					return ""; // Can't have for a single activity.
				case "IntervalRestTime":
					return TimeText(activityInfo.RestLapsTotalDetail.LapElapsed, false, clipboardFormat);
				case "IntervalRestDistance":
					return DistanceText(activityInfo.RestLapsTotalDetail.LapDistanceMeters, distanceUnits);
				case "IntervalRestAvgPace":
				case "IntervalRestAvgSpeed":
					return SpeedText(activityInfo.RestLapsTotalDetail.LapDistanceMeters, activityInfo.RestLapsTotalDetail.LapElapsed,
						SpeedUnitsForColumn(column.Id));
				case "IntervalRestAvgHR":
					return HeartRateText(activityInfo.RestLapsTotalDetail.AverageHeartRatePerMinute);
				case "IntervalRestAvgCadence":
					return BlankZeroText(activityInfo.RestLapsTotalDetail.AverageCadencePerMinute, 1);
				case "IntervalRestAvgPower":
					return BlankZeroText(activityInfo.RestLapsTotalDetail.AveragePowerWatts, 1);
				case "IntervalActiveTime":
					return TimeText(activityInfo.ActiveLapsTotalDetail.LapElapsed, false, clipboardFormat);
				case "IntervalActiveDistance":
					return DistanceText(activityInfo.ActiveLapsTotalDetail.LapDistanceMeters, distanceUnits);
				case "IntervalActiveAvgPace":
				case "IntervalActiveAvgSpeed":
					return SpeedText(activityInfo.ActiveLapsTotalDetail.LapDistanceMeters, activityInfo.ActiveLapsTotalDetail.LapElapsed,
						SpeedUnitsForColumn(column.Id));
				case "IntervalActiveAvgHR":
					return HeartRateText(activityInfo.ActiveLapsTotalDetail.AverageHeartRatePerMinute);
				case "IntervalActiveAvgCadence":
					return BlankZeroText(activityInfo.ActiveLapsTotalDetail.AverageCadencePerMinute, 1);
				case "IntervalActiveAvgPower":
					return BlankZeroText(activityInfo.ActiveLapsTotalDetail.AveragePowerWatts, 1);
				case "SwimLengths":
				case "SwimTotalStrokes":
				case "SwimAverageStrokes":
				case "SwimStrokeType":
				case "SwimSWOLF":
				case "SwimEfficiency":
				case "SwimStrokeRate":
					// A lone activity is wrapped in an array so it shares the group swim logic.
					return SwimTextValue(new IActivity[] { item }, column.Id, clipboardFormat);
				default:
					return DefaultText(item, column, clipboardFormat);
			}
		}

		/// <summary>
		/// Separates speed columns from pace columns. Any id not listed, including non-speed ids,
		/// is treated as Pace, which also picks paceDistance in SpeedText.
		/// </summary>
		private Measurement.Speed.Units SpeedUnitsForColumn(string column)
		{
			switch (column)
			{
				case "AvgSpeed":
				case "MaxSpeed":
				case "IntervalRestAvgSpeed":
				case "IntervalActiveAvgSpeed":
					return Measurement.Speed.Units.MilesPerHour;
			}
			return Measurement.Speed.Units.Pace;
		}

		/// <summary>
		/// Single-activity version of the dotted-id handling. Unlike the group version, a zone with
		/// no time falls through to the base provider instead of returning empty.
		/// </summary>
		private string DefaultText(IActivity item, Column column, bool clipboardFormat)
		{
			string[] parts = column.Id.Split('.');
			if (parts.Length == 2 && parts[0] == "Custom")
			{
				return CustomDataFieldText((ICustomDataValueCollection)item, parts[1], clipboardFormat);
			}

			if (parts.Length == 3)
			{
				if (logbook == null) return "";
				int categoryNum;
				int zoneNum;
				// Cached once here because every zone branch reads it.
				ActivityInfo ai = ActivityInfoCache.Instance.GetInfo(item);
				if (parts[0] == "HeartRateZoneTimePct")
				{
					IZoneCategoryList categories = logbook.HeartRateZones;
					if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
					{
						TimeSpan zoneTime = TimeSpan.Zero;
						TimeSpan totalTime = TimeSpan.Zero;
						// The percentage is returned only when this zone has positive time;
						// otherwise control reaches the base provider at the end.
						if (AddZoneTimes(GetZoneInfo(ai.HeartRateZoneInfo(categories[categoryNum]),
							zoneNum), ref zoneTime, ref totalTime))
						{ return ZoneTimePercent(zoneTime, totalTime); }
					}
				}
				else if (parts[0] == "SpeedZoneTimePct")
				{
					IZoneCategoryList categories = logbook.SpeedZones;
					if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
					{
						TimeSpan zoneTime = TimeSpan.Zero;
						TimeSpan totalTime = TimeSpan.Zero;
						if (AddZoneTimes(GetZoneInfo(ai.SpeedZoneInfo(categories[categoryNum]),
							zoneNum), ref zoneTime, ref totalTime))
						{ return ZoneTimePercent(zoneTime, totalTime); }
					}
				}
				else if (parts[0] == "ClimbZoneTimePct")
				{
					IZoneCategoryList categories = logbook.ClimbZones;
					if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
					{
						TimeSpan zoneTime = TimeSpan.Zero;
						TimeSpan totalTime = TimeSpan.Zero;
						if (AddZoneTimes(GetZoneInfo(ai.ClimbZoneInfo(categories[categoryNum]),
							zoneNum), ref zoneTime, ref totalTime))
						{ return ZoneTimePercent(zoneTime, totalTime); }
					}
				}
				else if (parts[0] == "CadenceZoneTimePct")
				{
					IZoneCategoryList categories = logbook.CadenceZones;
					if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
					{
						TimeSpan zoneTime = TimeSpan.Zero;
						TimeSpan totalTime = TimeSpan.Zero;
						if (AddZoneTimes(GetZoneInfo(ai.CadenceZoneInfo(categories[categoryNum]),
							zoneNum), ref zoneTime, ref totalTime))
						{ return ZoneTimePercent(zoneTime, totalTime); }
					}
				}
				else if (parts[0] == "PowerZoneTimePct")
				{
					IZoneCategoryList categories = logbook.PowerZones;
					if (GetZoneParts(categories, parts[1], parts[2], out categoryNum, out zoneNum))
					{
						TimeSpan zoneTime = TimeSpan.Zero;
						TimeSpan totalTime = TimeSpan.Zero;
						if (AddZoneTimes(GetZoneInfo(ai.PowerZoneInfo(categories[categoryNum]),
							zoneNum), ref zoneTime, ref totalTime))
						{ return ZoneTimePercent(zoneTime, totalTime); }
					}
				}
			}
			// Also reached when a zone id parses but the activity has no time in that zone, or
			// when the zone index is out of range.
			return base.GetText(item, column);
		}

		/// <summary>
		/// Single-item custom field text; returns empty when the field id is unknown or its data
		/// type has no UI handler.
		/// </summary>
		private string CustomDataFieldText(ICustomDataValueCollection item, string fieldId, bool clipboardFormat)
		{
			ICustomDataFieldDefinition fieldDefinition = CustomDataFieldDefinition.FieldDefinitionForId(logbook, fieldId);
			if (fieldDefinition == null) return "";
			CustomDataTypeUI.IUIHandler uiHandler = CustomDataTypeUI.Instance.GetUIHandler(fieldDefinition.DataType);
			if (uiHandler == null) return "";
			return uiHandler.ListItemText(fieldDefinition, item, clipboardFormat);
		}

		/// <summary>
		/// Shows the span of local start dates in the group: one date when all activities share a
		/// day, otherwise "first - last". An empty group gives an empty string.
		/// </summary>
		private string StartTime(GroupedActivities item)
		{
			IList<IActivity> activities = item.AllContainedItems;
			string startString = "";
			if (activities.Count > 0)
			{
				// The first activity seeds both ends, and the loop then widens them, so the order
				// of AllContainedItems does not matter.
				DateTime startDate =
					// Need the local time to get the date.
					Activity.LocalTime(activities[0], activities[0].StartTime).Date, endDate = startDate;
				foreach (IActivity acD in activities)
				{
					DateTime date = Activity.LocalTime(acD, acD.StartTime).Date;
					if (date < startDate) { startDate = date; }
					if (date > endDate) { endDate = date; }
				}
				startString = startDate.ToShortDateString();
				// Dates are compared after truncation to midnight, so activities on the same local
				// day show a single date.
				if (startDate != endDate) { startString += " - " + endDate.ToShortDateString(); }
			}
			return startString;
		}

		/// <summary>
		/// Always shows the local date, and appends the time only when the activity has a real
		/// start time.
		/// </summary>
		private string StartTime(IActivity item)
		{
			DateTime time = Activity.LocalTime(item, item.StartTime);
			string startString = time.ToShortDateString();
			if (item.HasStartTime) { startString += " " + time.ToShortTimeString(); }
			return startString;
		}

		/// <summary>
		/// Group average pace or speed: sums distance and time only over activities that have both,
		/// then divides once in SpeedText. Example: 10 km in 1 h plus an activity with 0 km in 30
		/// min gives 10 km per hour, not 10 km per 1.5 h.
		/// </summary>
		private string AvgPaceSpeedText(GroupedActivities group, Measurement.Speed.Units speedUnits)
		{
			double meters = 0;
			TimeSpan time = TimeSpan.Zero;
			foreach (IActivity item in group.AllContainedItems)
			{
				ActivityInfo activityInfo = ActivityInfoCache.Instance.GetInfo(item);
				double itemMeters = activityInfo.DistanceMeters;
				TimeSpan itemTime = activityInfo.Time;
				if (itemMeters > 0.0 && itemTime.TotalSeconds > 0.0)
				{
					meters += itemMeters;
					time += itemTime;
				}
			}
			return SpeedText(meters, time, speedUnits);
		}

		/// <summary>
		/// NaN distances become empty text; other values are converted from meters and formatted
		/// with the unit.
		/// </summary>
		private string DistanceText(double meters, Measurement.Length.Units units)
		{
			if (!double.IsNaN(meters))
			{
				return Measurement.Length.ToString(Measurement.Length.Convert(meters, Measurement.Length.Units.Meter, units), units);
			}
			return "";
		}

		/// <summary>
		/// Example: 5000 and 5000 give one value, while 3000 and 10000 fill the range format string
		/// with both converted distances.
		/// </summary>
		private string DistanceRangeText(double metersFrom, double metersTo, Measurement.Length.Units units)
		{
			if (metersFrom == metersTo) { return DistanceText(metersFrom, units); }
			return string.Format(Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Range,
				DistanceText(metersFrom, units), DistanceText(metersTo, units));
		}

		/// <summary>
		/// Unlike DistanceText there is no NaN check, and the fixed elevationUnits field is used
		/// rather than a parameter.
		/// </summary>
		private string ElevationText(double meters)
		{
			Measurement.Length.Units units = elevationUnits;
			return Measurement.Length.ToString(Measurement.Length.Convert(meters, Measurement.Length.Units.Meter, units), units);
		}

		/// <summary>
		/// Treats NaN and exact zero as "no data" and returns empty. With decimals of 1 the format
		/// is "0.0", so 85.26 shows as 85.3.
		/// </summary>
		private string BlankZeroText(float value, int decimals)
		{
			if (float.IsNaN(value) || value == 0) { return ""; }
			return value.ToString("0." + new string('0', decimals));
		}

		/// <summary>
		/// The input is a fraction: 0.053 is multiplied to 5.3 and shown as "5.3%".
		/// </summary>
		private string PercentText(float percent)
		{
			if (float.IsNaN(percent)) { return ""; }
			percent *= 100;
			return percent.ToString("0.0") + "%";
		}

		/// <summary>
		/// The clipboard form always prints hours:minutes:seconds with no day part, even for zero.
		/// The display form blanks zero or negative durations unless showZero is set.
		/// </summary>
		private string TimeText(TimeSpan time, bool showZero, bool clipboardFormat)
		{
			if (clipboardFormat)
			{
				// Don't display a day portion when put on the clipboard.
				return Measurement.Time.ToString(time, "0:0:00");
			}

			// A showZero caller, such as stopped time, sees an explicit zero; other durations at
			// zero are left blank.
			if (showZero || time.TotalSeconds > 0.0) { return Measurement.Time.ToString(time); }
			return "";
		}

		/// <summary>
		/// Picks paceDistance for Pace and speedDistance for every other unit, then lets TextUtils
		/// form the rate from distance and time.
		/// </summary>
		private string SpeedText(double meters, TimeSpan time, Measurement.Speed.Units speedUnits)
		{
			Measurement.Length distance = speedUnits == Measurement.Speed.Units.Pace ? paceDistance : speedDistance;
			return TextUtils.ToSpeedText(
				meters, time, speedUnits, distance);
		}

		/// <summary>
		/// Turns a stored rate into the distance-and-time form by treating meters per second as
		/// meters covered in one second.
		/// </summary>
		private string SpeedText(double metersPerSecond, Measurement.Speed.Units speedUnits)
		{
			if (!double.IsNaN(metersPerSecond))
			{
				Measurement.Length distance = speedUnits == Measurement.Speed.Units.Pace ? paceDistance : speedDistance;
				return TextUtils.ToSpeedText(
					metersPerSecond, TimeSpan.FromSeconds(1), speedUnits, distance);
			}
			return "";
		}

		/// <summary>
		/// NaN means no heart rate data; other values are formatted against the logbook athlete and
		/// the chosen percent type, which may show a percentage instead of beats per minute.
		/// </summary>
		private string HeartRateText(float heartRate)
		{
			if (float.IsNaN(heartRate)) { return ""; }
			return HeartRate.ToString(heartRate, LogbookAthlete, heartRatePercentType, false, true);
		}

		/// <summary>
		/// Lists the columns whose values come from athlete info entries rather than activity data;
		/// GetText checks it before every type-specific switch.
		/// </summary>
		private bool IsAthleteInfoColumn(Column column)
		{
			switch (column.Id)
			{
				case "AthleteWeight":
				case "AthleteBodyFat":
				case "AthleteBMI":
				case "AthleteRestingHeartRate":
				case "AthleteMaximumHeartRate":
				case "AthleteBloodPressure":
				case "AthleteCaloriesConsumed":
				case "AthleteMood":
				case "AthleteSleepHours":
				case "AthleteSleepQuality":
				case "AthleteSick":
				case "AthleteInjured":
				case "AthleteMissedWorkout":
					return true;
			}
			return false;
		}

		/// <summary>
		/// These measurements carry over between entries, so a date uses the latest entry on or
		/// before it. Other athlete columns need an entry for the exact day.
		/// </summary>
		private bool UseLastAthleteInfoEntry(string columnId)
		{
			switch (columnId)
			{
				case "AthleteWeight":
				case "AthleteBodyFat":
				case "AthleteBMI":
				case "AthleteRestingHeartRate":
				case "AthleteMaximumHeartRate":
				case "AthleteBloodPressure":
					return true;
			}
			return false;
		}

		/// <summary>
		/// Athlete text for a group row. Date-range groups use the range directly. Other groups,
		/// such as category groups, collect one entry per distinct activity date and summarize
		/// them.
		/// </summary>
		private string AthleteInfoTextForGroup(GroupedActivities group, string columnId)
		{
			IAthlete logbookAthlete = LogbookAthlete;
			if (logbookAthlete == null) return "";
			// Groups whose item is not a date range get null here and take the per-activity-date
			// path below.
			IValueRange<DateTime> timeRange = group.GroupItem as IValueRange<DateTime>;
			if (timeRange != null)
			{
				// Group has a time range, just get the values for that range.
				if (UseLastAthleteInfoEntry(columnId))
				{
					DateTime start = timeRange.Lower;
					// Carried-over values are hidden for ranges that start after today.
					if (start.Date > DateTime.Today) return "";
					// Uses the latest entry as of the range's last day, so a week shows the value
					// in effect at its end.
					return AthleteInfoTextForEntry(logbookAthlete.InfoEntries.LastEntryAsOfDate(timeRange.Upper.Date), columnId);
				}
				else
				{
					switch (columnId)
					{
						case "AthleteCaloriesConsumed":
							// Daily totals and averages are computed by the athlete helpers over
							// the whole range, which can include days without activities.
							float calories = Data.Athlete.TotalCalories(logbookAthlete, timeRange.Lower, timeRange.Upper);
							if (!float.IsNaN(calories))
							{
								calories = (float)Measurement.Energy.Convert(calories, Measurement.Energy.Units.Calorie, energyUnits);
							}
							return TextUtils.ToString(calories, "N0");
						case "AthleteMood":
							return Data.Athlete.MoodText(Data.Athlete.AverageMood(logbookAthlete, timeRange.Lower, timeRange.Upper));
						case "AthleteSleepHours":
							return TextUtils.ToString(Data.Athlete.AverageSleepHours(logbookAthlete, timeRange.Lower, timeRange.Upper), "");
						case "AthleteSleepQuality":
							return Data.Athlete.MoodText(Data.Athlete.AverageSleepQuality(logbookAthlete, timeRange.Lower, timeRange.Upper));
						case "AthleteSick":
							return DaysText(Data.Athlete.TotalSickDays(logbookAthlete, timeRange.Lower, timeRange.Upper));
						case "AthleteInjured":
							return DaysText(Data.Athlete.TotalInjuredDays(logbookAthlete, timeRange.Lower, timeRange.Upper));
						case "AthleteMissedWorkout":
							return DaysText(Data.Athlete.TotalMissedDays(logbookAthlete, timeRange.Lower, timeRange.Upper));
					}
					return "";
				}
			}
			else
			{
				// The useLast flag decides whether each activity date reads the latest earlier
				// entry or only that day's entry.
				return AthleteInfoSummarizeText(GetEntries(logbookAthlete.InfoEntries, group.AllContainedItems,
					UseLastAthleteInfoEntry(columnId)), columnId);
			}
		}

		/// <summary>
		/// Formats one column from a single entry; a null entry, meaning no data for the date,
		/// gives empty text.
		/// </summary>
		private string AthleteInfoTextForEntry(IAthleteInfoEntry entry, string columnId)
		{
			if (entry == null) return "";
			switch (columnId)
			{
				case "AthleteWeight":
					return WeightText(entry.WeightKilograms);
				case "AthleteBodyFat":
					return TextUtils.ToString(entry.BodyFatPercentage, "N1");
				case "AthleteBMI":
					return TextUtils.ToString(entry.BMI, "N1");
				case "AthleteRestingHeartRate":
					return TextUtils.ToString(entry.RestingHeartRatePerMinute, "N1");
				case "AthleteMaximumHeartRate":
					return TextUtils.ToString(entry.MaximumHeartRatePerMinute, "N1");
				case "AthleteBloodPressure":
					string bloodPressure = TextUtils.ToString(entry.SystolicBloodPressure, "");
					string diastolic = TextUtils.ToString(entry.DiastolicBloodPressure, "");
					// The separator is added only when both readings exist, so a lone systolic or
					// diastolic value shows by itself.
					if (bloodPressure.Length > 0 && diastolic.Length > 0) { bloodPressure += " / "; }
					bloodPressure += diastolic;
					return bloodPressure;
				case "AthleteCaloriesConsumed":
					float calories = entry.CaloriesConsumed;
					if (!float.IsNaN(calories))
					{
						calories = (float)Measurement.Energy.Convert(calories, Measurement.Energy.Units.Calorie, energyUnits);
					}
					return TextUtils.ToString(calories, "N0");
				case "AthleteMood":
					return Data.Athlete.MoodText(entry.Mood);
				case "AthleteSleepHours":
					return TextUtils.ToString(entry.SleepHours, "");
				case "AthleteSleepQuality":
					return Data.Athlete.MoodText(entry.SleepQuality);
				case "AthleteSick":
					return TextOrYes(entry.SickText, entry.Sick);
				case "AthleteInjured":
					return TextOrYes(entry.InjuredText, entry.Injured);
				case "AthleteMissedWorkout":
					return TextOrYes(entry.MissedWorkoutText, entry.MissedWorkout);
			}
			return "";
		}

		/// <summary>
		/// Summarizes entries as a number, returning NaN when no value exists. Measurements are
		/// averaged over entries that have them, calories are summed, and sick, injured and missed
		/// flags are counted as days.
		/// </summary>
		public static float AthleteInfoSummarizeValue(ICollection<IAthleteInfoEntry> entries, string columnId)
		{
			switch (columnId)
			{
				case "AthleteWeight":
				case "AthleteBodyFat":
				case "AthleteBMI":
				case "AthleteRestingHeartRate":
				case "AthleteMaximumHeartRate":
				case "AthleteMood":
				case "AthleteSleepHours":
				case "AthleteSleepQuality":
					float sum = 0;
					float count = 0;
					foreach (IAthleteInfoEntry entry in entries)
					{
						float value = float.NaN;
						switch (columnId)
						{
							case "AthleteWeight":
								value = entry.WeightKilograms;
								break;
							case "AthleteBodyFat":
								value = entry.BodyFatPercentage;
								break;
							case "AthleteBMI":
								value = entry.BMI;
								break;
							case "AthleteRestingHeartRate":
								value = entry.RestingHeartRatePerMinute;
								break;
							case "AthleteMaximumHeartRate":
								value = entry.MaximumHeartRatePerMinute;
								break;
							case "AthleteMood":
								value = entry.Mood;
								// A mood of 0 means unset, so it is skipped rather than pulling
								// the average down.
								if (value == 0) { value = float.NaN; }
								break;
							case "AthleteSleepHours":
								value = entry.SleepHours;
								break;
							case "AthleteSleepQuality":
								value = entry.SleepQuality;
								if (value == 0) { value = float.NaN; }
								break;
						}
						if (!float.IsNaN(value))
						{
							count++;
							sum += value;
						}
					}
					// Example: weights 70, NaN and 72 give a sum of 142 over a count of 2, so 71.
					// With no valid entries the result is NaN.
					if (count != 0) { return sum / count; }
					return float.NaN;
				case "AthleteCaloriesConsumed":
					float total = 0;
					foreach (IAthleteInfoEntry entry in entries)
					{
						if (!float.IsNaN(entry.CaloriesConsumed)) { total += entry.CaloriesConsumed; }
					}
					// Unlike the averages, an empty or all-NaN set gives 0 rather than NaN.
					return total;
				case "AthleteSick":
					int sick = 0;
					// Counts entries with the flag set; since GetEntries keeps one entry per date,
					// this equals a count of days.
					foreach (IAthleteInfoEntry entry in entries) { if (entry.Sick) { sick++; } }
					return sick;
				case "AthleteInjured":
					int injured = 0;
					foreach (IAthleteInfoEntry entry in entries) { if (entry.Injured) { injured++; } }
					return injured;
				case "AthleteMissedWorkout":
					int missed = 0;
					foreach (IAthleteInfoEntry entry in entries) { if (entry.MissedWorkout) { missed++; } }
					return missed;
			}
			return float.NaN;
		}

		/// <summary>
		/// Turns the summarized values into display text, formatting each column the way
		/// AthleteInfoTextForEntry formats a single entry.
		/// </summary>
		private string AthleteInfoSummarizeText(ICollection<IAthleteInfoEntry> entries, string columnId)
		{
			switch (columnId)
			{
				case "AthleteWeight":
				case "AthleteBodyFat":
				case "AthleteBMI":
				case "AthleteRestingHeartRate":
				case "AthleteMaximumHeartRate":
				case "AthleteMood":
				case "AthleteSleepHours":
				case "AthleteSleepQuality":
					float value = AthleteInfoSummarizeValue(entries, columnId);
					switch (columnId)
					{
						case "AthleteWeight":
							return WeightText(value);
						case "AthleteBodyFat":
						case "AthleteBMI":
						case "AthleteRestingHeartRate":
						case "AthleteMaximumHeartRate":
							return TextUtils.ToString(value, "N1");
						case "AthleteMood":
						case "AthleteSleepQuality":
							if (float.IsNaN(value)) return Data.Athlete.MoodText(0);
							// The average mood is rounded and clamped to 1 through 3 before its
							// label is looked up. Example: 2.4 becomes 2, and 3.6 becomes 3.
							int mood = Math.Min(3, Math.Max(1, (int)Math.Round(value)));
							return Data.Athlete.MoodText(mood);
						case "AthleteSleepHours":
							return TextUtils.ToString(value, "");
					}
					return "";
				case "AthleteBloodPressure":
					float totalSystolic = 0;
					float totalDiastolic = 0;
					float systolicCount = 0;
					float diastolicCount = 0;
					// Systolic and diastolic values are averaged separately, each over only the
					// entries that have it. One entry missing a diastolic reading does not drop
					// its systolic reading.
					foreach (IAthleteInfoEntry entry in entries)
					{
						float systolic = float.NaN;
						systolic = entry.SystolicBloodPressure;
						if (!float.IsNaN(systolic))
						{
							systolicCount++;
							totalSystolic += systolic;
						}
						systolic = entry.DiastolicBloodPressure;
						if (!float.IsNaN(systolic))
						{
							diastolicCount++;
							totalDiastolic += systolic;
						}
					}
					// The averages are rounded to whole numbers; Math.Round rounds halves to even,
					// so 122.5 becomes 122.
					float combinedSystolic = systolicCount == 0 ? float.NaN : (float)Math.Round(totalSystolic / systolicCount);
					float combinedDiastolic = diastolicCount == 0 ? float.NaN : (float)Math.Round(totalDiastolic / diastolicCount);
					string bloodPressure = TextUtils.ToString(combinedSystolic, "");
					string diastolicString = TextUtils.ToString(combinedDiastolic, "");
					if (bloodPressure.Length > 0 && diastolicString.Length > 0) { bloodPressure += " / "; }
					bloodPressure += diastolicString;
					return bloodPressure;
				case "AthleteCaloriesConsumed":
					value = AthleteInfoSummarizeValue(entries, columnId);
					if (!float.IsNaN(value)) { value = (float)Measurement.Energy.Convert(value, Measurement.Energy.Units.Calorie, energyUnits); }
					return TextUtils.ToString(value, "N0");
				case "AthleteSick":
				case "AthleteInjured":
				case "AthleteMissedWorkout":
					// The counts come back as floats and are cast to whole days for DaysText.
					int days = (int)AthleteInfoSummarizeValue(entries, columnId);
					return DaysText(days);
			}
			return "";
		}

		/// <summary>
		/// Keyed by local start date, so several activities on one day yield one entry, and daily
		/// totals are not counted twice. The values are returned in the dictionary's own order.
		/// </summary>
		private ICollection<IAthleteInfoEntry> GetEntries(IAthleteInfoEntries allAthleteEntries, IList<IActivity> activities, bool useLastEntry)
		{
			// Must also be careful to return one value only, since we may be grouping by date and therefore have multiple
			// items for the same date.
			IDictionary<DateTime, IAthleteInfoEntry> entries = new Dictionary<DateTime, IAthleteInfoEntry>();
			foreach (IActivity item in activities)
			{
				DateTime date = Activity.LocalTime(item, item.StartTime).Date;
				if (!entries.ContainsKey(date))
				{
					IAthleteInfoEntry entry = useLastEntry ? allAthleteEntries.LastEntryAsOfDate(date) :
						allAthleteEntries.EntryForDate(date);
					entries.Add(date, entry);
				}
			}
			return entries.Values;
		}

		/// <summary>
		/// Athlete text for a single activity. The activity's local start date selects either the
		/// latest entry as of that date or that day's entry only.
		/// </summary>
		private string AthleteInfoTextForActivity(IActivity activity, string columnId)
		{
			IAthlete athlete = LogbookAthlete;
			if (athlete == null) return "";
			bool useLastEntry = UseLastAthleteInfoEntry(columnId);
			if (useLastEntry)
			{
				DateTime date = Activity.LocalTime(activity, activity.StartTime);
				// Carried-over values are hidden for activities dated after today, which matches
				// the group version.
				if (date.Date > DateTime.Today) return "";
			}
			IAthleteInfoEntry entry = useLastEntry ? athlete.InfoEntries.LastEntryAsOfDate(
				Activity.LocalTime(activity, activity.StartTime).Date) :
				athlete.InfoEntries.EntryForDate(Activity.LocalTime(activity, activity.StartTime).Date);
			return AthleteInfoTextForEntry(entry, columnId);
		}

		/// <summary>
		/// NaN weights are blank; others are converted from kilograms to the chosen weight unit.
		/// </summary>
		private string WeightText(float kilograms)
		{
			if (float.IsNaN(kilograms)) { return ""; }
			return Measurement.Weight.ToString(Measurement.Weight.Convert(kilograms,
				Measurement.Weight.Units.Kilogram, weightUnits),
				weightUnits);
		}

		/// <summary>
		/// Builds weather text. An actual temperature wins; otherwise a "low / high" pair is shown
		/// with " * " for a missing side, and any conditions text is appended after ". ".
		/// Unsupported rows give empty text.
		/// </summary>
		private string WeatherText(object element) {
			float high = float.NaN;
			float low = float.NaN;
			float actual = float.NaN;
			WeatherConditions.Type conditions = WeatherConditions.Type.Unknown;
			string conditionsText = "";
			if (!WeatherInfoForRowElement(element, ref high, ref low, ref actual, ref conditions, ref conditionsText)) { return ""; }

			Measurement.Temperature.Units units = temperatureUnits;
			StringBuilder result = new StringBuilder();
			// Actual temperature comes from an activity or from recorded weather for a day, so a
			// forecast's high and low are used only when it is absent.
			if (!float.IsNaN(actual))
			{
				result.Append(Measurement.Temperature.ToString(ConvertCelsiusDegrees(actual, units), units, "u"));
			}
			else if (!float.IsNaN(low) || !float.IsNaN(high))
			{
				// Either bound alone is enough to show the pair, and its missing side is marked
				// with " * ".
				if (float.IsNaN(low)) { result.Append(" * "); }
				else { result.Append(Measurement.Temperature.ToString(ConvertCelsiusDegrees(low, units), units, "u")); }
				result.Append(" / ");
				if (float.IsNaN(high)) { result.Append(" * "); }
				else { result.Append(Measurement.Temperature.ToString(ConvertCelsiusDegrees(high, units), units, "u")); }
			}
			// Conditions text alone still appears; the ". " separator is added only after a
			// temperature.
			if (conditionsText.Length > 0)
			{
				if (result.Length > 0) { result.Append(". "); }
				result.Append(conditionsText);
			}
			return result.ToString();
		}

		/// <summary>
		/// Celsius keeps one decimal, and other units are converted and rounded to whole degrees.
		/// Example: 21.37 °C shows 21.4, while 70.47 °F shows 70.
		/// </summary>
		private double ConvertCelsiusDegrees(double value, Measurement.Temperature.Units units)
		{
			if (units == Measurement.Temperature.Units.Celsius) { return Math.Round(value, 1); }
			return Math.Round(Measurement.Temperature.Convert(value, Measurement.Temperature.Units.Celsius, units), 0);
		}

		/// <summary>
		/// Read fresh from system preferences on every call, so a changed location applies to the
		/// next cell drawn.
		/// </summary>
		private static string WeatherLocation
		{
			get { return ((SystemPreferences)ActivitiesPlugin.Instance.Application.SystemPreferences).WeatherLocation; }
		}

		private static string WeatherConfiguration
		{
			get { return ((SystemPreferences)ActivitiesPlugin.Instance.Application.SystemPreferences).WeatherConfiguration; }
		}

		/// <summary>
		/// Lists the non-empty data tracks of an activity, comma-separated, in a fixed order
		/// starting with GPS. A null or zero-count track is left out, and an activity with none
		/// gives an empty string.
		/// </summary>
		private string DataTracksText(IActivity activity)
		{
			string dataTracks = "";
			if (activity.GPSRoute != null && activity.GPSRoute.Count > 0) { dataTracks += Resources.Data_Activity_Track_GPS; }
			if (activity.DistanceMetersTrack != null && activity.DistanceMetersTrack.Count > 0)
			{
				if (dataTracks.Length > 0) { dataTracks += ","; }
				dataTracks += Resources.Data_Activity_Track_Distance;
			}
			if (activity.ElevationMetersTrack != null && activity.ElevationMetersTrack.Count > 0)
			{
				if (dataTracks.Length > 0) { dataTracks += ","; }
				dataTracks += Resources.Data_Activity_Track_Elevation;
			}
			if (activity.HeartRatePerMinuteTrack != null && activity.HeartRatePerMinuteTrack.Count > 0)
			{
				if (dataTracks.Length > 0) { dataTracks += ","; }
				dataTracks += Resources.Data_Activity_Track_HeartRate;
			}
			if (activity.CadencePerMinuteTrack != null && activity.CadencePerMinuteTrack.Count > 0)
			{
				if (dataTracks.Length > 0) { dataTracks += ","; }
				dataTracks += Resources.Data_Activity_Track_Cadence;
			}
			if (activity.PowerWattsTrack != null && activity.PowerWattsTrack.Count > 0)
			{
				if (dataTracks.Length > 0) { dataTracks += ","; }
				dataTracks += Resources.Data_Activity_Track_Power;
			}
			if (activity.TemperatureCelsiusTrack != null && activity.TemperatureCelsiusTrack.Count > 0)
			{
				if (dataTracks.Length > 0) { dataTracks += ","; }
				dataTracks += Resources.Data_Activity_Track_Temperature;
			}
			if (activity.VerticalOscillationMillimetersTrack != null && activity.VerticalOscillationMillimetersTrack.Count > 0)
			{
				if (dataTracks.Length > 0) { dataTracks += ","; }
				dataTracks += Resources.Data_Activity_Track_VerticalOscillation;
			}
			if (activity.GroundContactTimeMillisecondsTrack != null && activity.GroundContactTimeMillisecondsTrack.Count > 0)
			{
				if (dataTracks.Length > 0) { dataTracks += ","; }
				dataTracks += Resources.Data_Activity_Track_GroundContactTime;
			}
			if (activity.LeftPowerPercentTrack != null && activity.LeftPowerPercentTrack.Count > 0)
			{
				if (dataTracks.Length > 0) { dataTracks += ","; }
				dataTracks += Resources.Data_Activity_Track_PowerBalance;
			}
			if (activity.TotalHemoglobinConcentrationTrack != null && activity.TotalHemoglobinConcentrationTrack.Count > 0)
			{
				if (dataTracks.Length > 0) { dataTracks += ","; }
				dataTracks += Resources.Data_Activity_Track_TotalHemoglobinConcentration;
			}
			if (activity.SaturatedHemoglobinPercentTrack != null && activity.SaturatedHemoglobinPercentTrack.Count > 0)
			{
				if (dataTracks.Length > 0) { dataTracks += ","; }
				dataTracks += Resources.Data_Activity_Track_SaturatedHemoglobinPercent;
			}
			return dataTracks;
		}

		/// <summary>
		/// Null when no logbook is set, which every athlete column and HeartRateText receive.
		/// </summary>
		private IAthlete LogbookAthlete
		{
			get
			{
				if (Logbook == null) return null;
				return Logbook.Athlete;
			}
		}

		/// <summary>
		/// Adds the category's whole total time to totalTime every time, but adds this zone's time
		/// and returns true only when that time is positive. A null info, meaning an out-of-range
		/// zone, adds nothing.
		/// </summary>
		private bool AddZoneTimes(ZoneInfo info, ref TimeSpan zoneTime, ref TimeSpan totalTime)
		{
			if (info == null) return false;
			totalTime += info.TotalInfo.TotalTime;
			if (info.TotalTime.TotalSeconds > 0)
			{
				zoneTime += info.TotalTime;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Parses the category and zone indices from the column id, using -1 to mark a parse
		/// failure.
		/// </summary>
		private bool GetZoneParts(IZoneCategoryList categories, string category, string zone, out int categoryNum,
			out int zoneNum)
		{
			categoryNum = -1;
			zoneNum = -1;
			try { categoryNum = int.Parse(category); } catch (Exception) { }
			try { zoneNum = int.Parse(zone); } catch (Exception) { }
			// Only the category index is range-checked here; the zone index is checked later by
			// GetZoneInfo against that category's zone list.
			return categoryNum != -1 && zoneNum != -1 && categoryNum < categories.Count;
		}

		/// <summary>
		/// Returns null for a zone index outside the category's zones, which AddZoneTimes treats as
		/// no data.
		/// </summary>
		private ZoneInfo GetZoneInfo(ZoneCategoryInfo categoryInfo, int zoneNum)
		{
			if (zoneNum >= 0 && zoneNum < categoryInfo.Zones.Count)
			{
				ZoneInfo zoneInfo = categoryInfo.Zones[zoneNum];
				return zoneInfo;
			}
			return null;
		}

		/// <summary>
		/// Shows the zone time, followed by its share of the total after two spaces when the total
		/// is positive. A zone time of zero gives empty text.
		/// </summary>
		private string ZoneTimePercent(TimeSpan zoneTime, TimeSpan totalTime)
		{
			if (zoneTime.TotalSeconds > 0.0)
			{
				string str = Measurement.Time.ToString(zoneTime);
				if (totalTime.TotalSeconds > 0.0)
				{
					// The ratio is rounded to three places before percent formatting. Example: 15
					// min of 60 min gives 0.25, shown as "25.0%".
					double percent = Math.Round(zoneTime.TotalSeconds / totalTime.TotalSeconds, 3);
					str += "  " + percent.ToString("00.0%");
				}
				return str;
			}
			return "";
		}

		/// <summary>
		/// A flag that is false with no note gives an empty string.
		/// </summary>
		private string TextOrYes(string text, bool value)
		{
			// A null or empty note shows "Yes" only when the flag is set.
			// Otherwise the note's own text is shown.
			if ((text == null || text.Length == 0) && value)
			{
				return CommonResources.Text.LabelYes;
			}
			return text == null ? "" : text;
		}

		/// <summary>
		/// Two or more days use the count format, exactly one uses the single-day text, and zero or
		/// less is blank.
		/// </summary>
		private string DaysText(int total)
		{
			if (total > 1)
			{
				return string.Format(Resources.UI_Views_Athlete_MainWindow_treeHistory_NDaysColumn_Text, total);
			}
			if (total > 0)
			{
				return Resources.UI_Views_Athlete_MainWindow_treeHistory_1DayColumn_Text;
			}
			return "";
		}

		/// <summary>
		/// Collects every pool length from every lap of the given activities, then computes the
		/// column's swim statistic over that combined list.
		/// </summary>
		private string SwimTextValue(IList<IActivity> items, string columnId, bool clipboardFormat)
		{
			IList<IPoolLengthInfo> poolLengths = new List<IPoolLengthInfo>();
			foreach (IActivity activity in items)
			{
				foreach (ILapInfo lap in activity.Laps)
				{
					foreach (IPoolLengthInfo poolLength in lap.PoolLengths)
					{
						poolLengths.Add(poolLength);
					}
				}
			}
			// Activities with no pool lengths, such as non-swim activities, give blank swim
			// columns.
			if (poolLengths.Count == 0) return "";
			switch (columnId)
			{
				case "SwimLengths":
					int swimLengths = LapPoolLengths.SwimLengths(poolLengths);
					return swimLengths.ToString();
				case "SwimTotalStrokes":
					return LapPoolLengths.TotalStrokes(poolLengths).ToString();
				case "SwimAverageStrokes":
					double averageStrokesPerLength = LapPoolLengths.AverageStrokesPerLength(poolLengths);
					return averageStrokesPerLength.ToString();
				case "SwimStrokeType":
					return SwimStroke.Label(LapPoolLengths.StrokeType(poolLengths));
				case "SwimSWOLF":
					double averageSWOLF = LapPoolLengths.AverageSWOLF(poolLengths);
					return averageSWOLF.ToString();
				case "SwimEfficiency":
					return LapPoolLengths.AverageEfficiency(poolLengths).ToString();
				case "SwimStrokeRate":
					double strokeRate = LapPoolLengths.StrokeRate(poolLengths);
					if (!double.IsNaN(strokeRate))
					{
						return strokeRate.ToString();
					}
					// A NaN stroke rate breaks out of the switch and ends as an empty string.
					break;
			}
			return "";
		}
	}
}
