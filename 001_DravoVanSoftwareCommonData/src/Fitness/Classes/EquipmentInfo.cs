using System;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// Use and life figures of one equipment item, worked out once from the activities it was used
	/// with. The expected life is measured in the first of kilometres, months or hours that the
	/// item has (a value that is NaN or not above 0 counts as not set).
	/// </summary>
	public class EquipmentInfo
	{
		/// <summary>
		/// Life status: None when no expected life is set, GREEN while more than a tenth of the
		/// life remains, YELLOW for the last tenth, RED once the life is used up.
		/// </summary>
		public enum LifeRemainingStatusType
		{
			None,
			GREEN,
			YELLOW,
			RED,
			NearEnd = YELLOW,
			Expired = RED,
		}

		private enum LifeMeasure { None, Distance, Months, Hours }

		private const double DaysPerMonth = 365.25 / 12;
		private const double NearEndFraction = 0.1;

		private IEquipmentItem item;
		private LifeMeasure measure;
		private double currentUseKilometers;
		private TimeSpan currentUseTime = TimeSpan.Zero;
		private DateTime firstUsed = DateTime.MinValue;
		private DateTime lastUsed = DateTime.MinValue;

		public EquipmentInfo(IEquipmentItem item)
		{
			this.item = item;
			if (IsSet(item.ExpectedLifeKilometers))
				measure = LifeMeasure.Distance;
			else if (IsSet(item.ExpectedLifeMonths))
				measure = LifeMeasure.Months;
			else if (IsSet(item.ExpectedLifeHours))
				measure = LifeMeasure.Hours;

			currentUseKilometers = float.IsNaN(item.ExtraKilometersUsed) ? 0 : item.ExtraKilometersUsed;
			foreach (IActivity activity in item.ActivitiesUsedWith)
			{
				ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
				if (!double.IsNaN(info.DistanceMeters))
					currentUseKilometers += info.DistanceMeters / 1000;
				currentUseTime += info.Time;
				DateTime start = activity.StartTime.ToLocalTime();
				if (firstUsed == DateTime.MinValue || start < firstUsed)
					firstUsed = start;
				if (start > lastUsed)
					lastUsed = start;
			}
		}

		private static bool IsSet(float value)
		{
			return !float.IsNaN(value) && value > 0;
		}

		#region Use

		/// <summary>Kilometres used: the activities' distances plus the extra kilometres entered.</summary>
		public double CurrentUseKilometers
		{
			get { return currentUseKilometers; }
		}

		/// <summary>Total time of the activities the item was used with.</summary>
		public TimeSpan CurrentUseTime
		{
			get { return currentUseTime; }
		}

		/// <summary>Days of use: the item's age.</summary>
		public double CurrentUseDays
		{
			get { return AgeDays; }
		}

		/// <summary>Local start of the most recent activity, or DateTime.MinValue when never used.</summary>
		public DateTime LastUsed
		{
			get { return lastUsed; }
		}

		/// <summary>
		/// Activities a week since the item was bought, or since its first use when no purchase
		/// date is set; 0 when never used.
		/// </summary>
		public double UsagePerWeek
		{
			get
			{
				int count = item.ActivitiesUsedWith.Count;
				if (count == 0)
					return 0;
				double weeks = Math.Max(1, (DateTime.Today - StartDate.Date).TotalDays / 7);
				return count / weeks;
			}
		}

		/// <summary>
		/// Usage class, also the group name when grouping by usage: daily (5 or more a week),
		/// weekly (1 or more), monthly (1 or more in 4 weeks), rarely, or unused.
		/// </summary>
		public string UsageText
		{
			get
			{
				if (item.ActivitiesUsedWith.Count == 0)
					return "Unused";
				double perWeek = UsagePerWeek;
				if (perWeek >= 5)
					return "Daily";
				if (perWeek >= 1)
					return "Weekly";
				if (perWeek >= 0.25)
					return "Monthly";
				return "Rarely";
			}
		}

		/// <summary>The use in the life's measure: distance, age or hours; distance when no life is set.</summary>
		public string TotalUseText(Length.Units units)
		{
			switch (measure)
			{
				case LifeMeasure.Months:
					return Age;
				case LifeMeasure.Hours:
					return HoursText(currentUseTime.TotalHours);
				default:
					return DistanceText(currentUseKilometers, units);
			}
		}

		#endregion

		#region Age

		private DateTime StartDate
		{
			get
			{
				if (item.DatePurchased != DateTime.MinValue)
					return item.DatePurchased.ToLocalTime();
				return firstUsed != DateTime.MinValue ? firstUsed : DateTime.Today;
			}
		}

		/// <summary>Whole days since purchase (or first use); 0 when neither is known.</summary>
		public double AgeDays
		{
			get { return Math.Max(0, Math.Floor((DateTime.Today - StartDate.Date).TotalDays)); }
		}

		/// <summary>The age in years and months, or in days under a month; empty when unknown.</summary>
		public string Age
		{
			get
			{
				if (item.DatePurchased == DateTime.MinValue && firstUsed == DateTime.MinValue)
					return "";
				DateTime start = StartDate.Date;
				int months = (DateTime.Today.Year - start.Year) * 12 + DateTime.Today.Month - start.Month;
				if (DateTime.Today.Day < start.Day)
					months--;
				if (months < 1)
					return Count((int)AgeDays, "day");
				if (months < 12)
					return Count(months, "month");
				string text = Count(months / 12, "year");
				if (months % 12 > 0)
					text += " " + Count(months % 12, "month");
				return text;
			}
		}

		#endregion

		#region Life

		public string ExpectedLifeText(Length.Units units)
		{
			switch (measure)
			{
				case LifeMeasure.Distance:
					return DistanceText(item.ExpectedLifeKilometers, units);
				case LifeMeasure.Months:
					return Count(item.ExpectedLifeMonths, "month");
				case LifeMeasure.Hours:
					return HoursText(item.ExpectedLifeHours);
				default:
					return "";
			}
		}

		/// <summary>Kilometres left of a distance life; NaN for other measures.</summary>
		public double LifeRemainingKilometers
		{
			get { return measure == LifeMeasure.Distance ? item.ExpectedLifeKilometers - currentUseKilometers : double.NaN; }
		}

		/// <summary>Days left of a life in months; NaN for other measures.</summary>
		public double LifeRemainingDays
		{
			get { return measure == LifeMeasure.Months ? item.ExpectedLifeMonths * DaysPerMonth - AgeDays : double.NaN; }
		}

		/// <summary>Hours left of a life in hours; NaN for other measures.</summary>
		public double LifeRemainingHours
		{
			get { return measure == LifeMeasure.Hours ? item.ExpectedLifeHours - currentUseTime.TotalHours : double.NaN; }
		}

		/// <summary>What remains in the life's measure (negative once past it); empty when no life is set.</summary>
		public string LifeRemainingText(Length.Units units)
		{
			switch (measure)
			{
				case LifeMeasure.Distance:
					return DistanceText(LifeRemainingKilometers, units);
				case LifeMeasure.Months:
					return Count(Math.Round(LifeRemainingDays / DaysPerMonth, 1), "month");
				case LifeMeasure.Hours:
					return HoursText(LifeRemainingHours);
				default:
					return "";
			}
		}

		public LifeRemainingStatusType LifeRemainingStatus
		{
			get
			{
				double remaining, total;
				switch (measure)
				{
					case LifeMeasure.Distance:
						remaining = LifeRemainingKilometers;
						total = item.ExpectedLifeKilometers;
						break;
					case LifeMeasure.Months:
						remaining = LifeRemainingDays;
						total = item.ExpectedLifeMonths * DaysPerMonth;
						break;
					case LifeMeasure.Hours:
						remaining = LifeRemainingHours;
						total = item.ExpectedLifeHours;
						break;
					default:
						return LifeRemainingStatusType.None;
				}
				if (remaining <= 0)
					return LifeRemainingStatusType.RED;
				if (remaining <= total * NearEndFraction)
					return LifeRemainingStatusType.YELLOW;
				return LifeRemainingStatusType.GREEN;
			}
		}

		/// <summary>
		/// The day the life runs out: purchase date plus the months for a life in months; for
		/// distance and hours, today plus what remains at the use rate since purchase (or first
		/// use). Today once the life is used up; DateTime.MaxValue when no life is set or the item
		/// has no use to go by.
		/// </summary>
		public DateTime ReplacementDate
		{
			get
			{
				double remaining, used;
				switch (measure)
				{
					case LifeMeasure.Months:
						return DateTime.Today.AddDays(Math.Max(0, LifeRemainingDays));
					case LifeMeasure.Distance:
						remaining = LifeRemainingKilometers;
						used = currentUseKilometers;
						break;
					case LifeMeasure.Hours:
						remaining = LifeRemainingHours;
						used = currentUseTime.TotalHours;
						break;
					default:
						return DateTime.MaxValue;
				}
				if (remaining <= 0)
					return DateTime.Today;
				double days = Math.Max(1, AgeDays);
				if (used <= 0)
					return DateTime.MaxValue;
				double daysLeft = remaining / (used / days);
				if (daysLeft > (DateTime.MaxValue - DateTime.Today).TotalDays - 1)
					return DateTime.MaxValue;
				return DateTime.Today.AddDays(Math.Ceiling(daysLeft));
			}
		}

		#endregion

		private static string DistanceText(double kilometers, Length.Units units)
		{
			return Length.ToString(Length.Convert(kilometers, Length.Units.Kilometer, units), units, "N0u");
		}

		private static string HoursText(double hours)
		{
			return Count(Math.Round(hours, 1), "hour");
		}

		private static string Count(double value, string unit)
		{
			return value.ToString("0.#") + " " + unit + (value == 1 ? "" : "s");
		}
	}
}
