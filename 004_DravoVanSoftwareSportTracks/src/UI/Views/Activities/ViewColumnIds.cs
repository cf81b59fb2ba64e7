/*
 * Defines the text identifiers of the activity list columns as constants, so each place that names
 * a column uses the same string. The constants cover activity details, distance and time, climb
 * and grade, heart rate, cadence, power, interval rest and active values, and per-zone time
 * percentages.
 */
using System;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    class ViewColumnIds
    {
        // DO NOT CHANGE THE FOLLOWING CONSTANTS!
        public const string StartTime = "StartTime";
        /// <summary>
        /// For most constants the stored text equals the constant's name, as here. The grade, heart
        /// rate, cadence and power maximum entries below differ from this.
        /// </summary>
        public const string DayOfWeek = "DayOfWeek";
        public const string TimeOfDayText = "TimeOfDayText";
        public const string Location = "Location";
        public const string CategoryPath = "CategoryPath";
        public const string CategoryName = "CategoryName";
        public const string Name = "Name";
        public const string Notes = "Notes";
        public const string TotalDistance = "TotalDistance";
        public const string ShortestDistance = "ShortestDistance";
        public const string LongestDistance = "LongestDistance";
        public const string DistanceRange = "DistanceRange";
        public const string TotalTime = "TotalTime";
        public const string EndTime = "EndTime";
        public const string StoppedTime = "StoppedTime";
        public const string Climb = "Climb";
        public const string Ascend = "Ascend";
        public const string Descend = "Descend";
        public const string AvgGrade = "AvgGrade";
        /// <summary>
        /// MaxGrade holds "MaxMaxGrade" while MaxAvgGrade holds "MaxGrade". The same crossing
        /// repeats below for heart rate, cadence and power. Renaming a constant to match its text,
        /// or the reverse, changes which column an identifier refers to.
        /// </summary>
        public const string MaxGrade = "MaxMaxGrade";
        public const string MaxAvgGrade = "MaxGrade";
        public const string TotalCalories = "TotalCalories";
        public const string Intensity = "Intensity";
        public const string AvgPace = "AvgPace";
        public const string AvgSpeed = "AvgSpeed";
        public const string MaxPace = "MaxPace";
        public const string MaxSpeed = "MaxSpeed";
        public const string AvgHR = "AvgHR";
        public const string MaxHR = "MaxMaxHR";
        public const string MaxAvgHR = "MaxHR";
        public const string AvgCadence = "AvgCadence";
        public const string MaxCadence = "MaxMaxCadence";
        public const string MaxAvgCadence = "MaxCadence";
        public const string AvgPower = "AvgPower";
        public const string MaxPower = "MaxMaxPower";
        public const string MaxAvgPower = "MaxPower";       
        public const string Weather = "Weather";
        /// <summary>
        /// Rest-interval columns come in seven measures (time, distance, pace, speed, heart rate,
        /// cadence, power), mirrored one for one by the active-interval columns that follow.
        /// </summary>
        public const string IntervalRestTime = "IntervalRestTime";
        public const string IntervalRestDistance = "IntervalRestDistance";
        public const string IntervalRestAvgPace = "IntervalRestAvgPace";
        public const string IntervalRestAvgSpeed = "IntervalRestAvgSpeed";
        public const string IntervalRestAvgHR = "IntervalRestAvgHR";
        public const string IntervalRestAvgCadence = "IntervalRestAvgCadence";
        public const string IntervalRestAvgPower = "IntervalRestAvgPower";
        public const string IntervalActiveTime = "IntervalActiveTime";
        public const string IntervalActiveDistance = "IntervalActiveDistance";
        public const string IntervalActiveAvgPace = "IntervalActiveAvgPace";
        public const string IntervalActiveAvgSpeed = "IntervalActiveAvgSpeed";
        public const string IntervalActiveAvgHR = "IntervalActiveAvgHR";
        public const string IntervalActiveAvgCadence = "IntervalActiveAvgCadence";
        public const string IntervalActiveAvgPower = "IntervalActiveAvgPower";
        public const string DataTracks = "DataTracks";
        public const string NumActivities = "NumActivities";

        // Common Zone columns
        public const string HeartRateZoneTimePct = "HeartRateZoneTimePct";
        /// <summary>
        /// Each zone constant joins a measure name to "ZoneTimePct", and its value equals its name,
        /// unlike the crossed maximum entries above.
        /// </summary>
        public const string SpeedZoneTimePct = "SpeedZoneTimePct";
        public const string ClimbZoneTimePct = "ClimbZoneTimePct";
        public const string CadenceZoneTimePct = "CadenceZoneTimePct";
        public const string PowerZoneTimePct = "PowerZoneTimePct";
    }
}
