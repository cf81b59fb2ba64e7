/*
 * Supplies the athlete-history charts. Each nested provider reads one or more per-date
 * measurements from an athlete's info entries and returns them as chart series with a fixed color,
 * line style and axis side. It also supplies a name, an axis label and an axis formatter. The
 * outer class keeps one static instance of each provider, so a chart choice can be compared by
 * reference and the first entry serves as the default. Every provider walks InfoEntries.EntryDates
 * and calls EntryForDate for each date, using the date as a dictionary key. Weight and calorie
 * values are converted to the current system preferences each time data is requested.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Chart.Formatter;
using DravoVanSoftware.SportTracks.UI;
using Resources = DravoVanSoftware.SportTracks.Properties.Resources;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete
{
    /// <summary>
    /// Has no instance state: it holds only the static provider table, two static accessors and the
    /// nested provider types.
    /// </summary>
    class AthleteHistoryChartDataProviders
    {
        /// <summary>
        /// One instance of each chart, so the charts can be told apart by reference; weight is the
        /// default.
        /// </summary>
        private static IAthleteHistoryChartDataProvider[] allChartProviders = new IAthleteHistoryChartDataProvider[] {
            new Weight(), new BodyFatPct(), new BMI(), new Skinfold(), new RestingHeartRate(),
            new RestingAndMaxHeartRate(), new BloodPressure(), new CaloriesConsumed(), new SleepHours() };

        /// <summary>
        /// Returns whichever provider sits at index 0 of allChartProviders, so reordering the array
        /// initializer changes the default chart.
        /// </summary>
        public static IAthleteHistoryChartDataProvider DefaultChartType
        {
            get { return allChartProviders[0]; }
        }

        /// <summary>
        /// A new list each time, holding the same instances.
        /// </summary>
        public static IList<IAthleteHistoryChartDataProvider> AllChartProviders
        {
            get { return new List<IAthleteHistoryChartDataProvider>(allChartProviders); }
        }

        /// <summary>
        /// Plots body weight per entry date as a solid line on the primary axis, in the user's
        /// preferred weight units.
        /// </summary>
        public class Weight : IAthleteHistoryChartDataProvider
        {
            /// <summary>
            /// The Guid is parsed once per type. Id returns its string form, which does not change
            /// between runs because the Guid text is fixed in code.
            /// </summary>
            private static Guid id = new Guid("5604e6ad-7de1-4095-883c-4c8b7d4f4b36");
            public string Id
            {
                get { return id.ToString(); }
            }

            public string Name
            {
                get { return CommonResources.Text.LabelWeight; }
            }

            public string ChartAxisLabel
            {
                // The unit part is read from SystemPreferences on every access, so the label
                // follows a change of weight units without recreating the provider.
                get { return Name + " (" + Common.Data.Measurement.Weight.LabelCap(AthletePlugin.Instance.Application.SystemPreferences.WeightUnits) + ")"; }
            }

            public IAxisFormatter ChartAxisFormatter
            {
                get { return new General(1); }
            }

            public IList<IAthleteHistoryChartDataSeries> GetDataByDate(IAthlete athlete)
            {
                IDictionary<DateTime, float> values = new Dictionary<DateTime, float>();

                foreach (DateTime date in athlete.InfoEntries.EntryDates)
                {
                    float weight = athlete.InfoEntries.EntryForDate(date).WeightKilograms;
                    // Entries without a recorded weight hold NaN and are skipped, so those dates
                    // get no point at all.
                    if (float.IsNaN(weight))
                        continue;

                    // Entries store kilograms. The value is converted to the preferred unit here,
                    // so the plotted numbers match the unit shown in ChartAxisLabel.
                    weight = (float)Common.Data.Measurement.Weight.Convert(weight, Common.Data.Measurement.Weight.Units.Kilograms, AthletePlugin.Instance.Application.SystemPreferences.WeightUnits);
                    // Dictionary.Add throws on a repeated key, so this relies on EntryDates
                    // listing each date once; the same holds for every provider below.
                    values.Add(date, weight);
                }

                IList<IAthleteHistoryChartDataSeries> series = new IAthleteHistoryChartDataSeries[] {
                    new AthleteHistoryChartDataSeries(
                        ChartDataSeries.ValueAxisLabelType.Primary,
                        ChartDataSeries.Type.Solid,
                        Color.FromArgb(46, 52, 54),
                        values) };
                // The single-element array is returned as the IList, so callers get a fixed-size
                // list that cannot be added to.
                return series;
            }
        }

        public class BodyFatPct : IAthleteHistoryChartDataProvider
        {
            private static Guid id = new Guid("d4a849ce-5ded-4ead-9862-1445ed7acd22");
            public string Id
            {
                get { return id.ToString(); }
            }

            public string Name
            {
                get { return CommonResources.Text.LabelBodyFatPct; }
            }

            public string ChartAxisLabel
            {
                get { return Name; }
            }

            public IAxisFormatter ChartAxisFormatter
            {
                get { return new Percent(); }
            }

            public IList<IAthleteHistoryChartDataSeries> GetDataByDate(IAthlete athlete)
            {
                IDictionary<DateTime, float> values = new Dictionary<DateTime, float>();

                foreach (DateTime date in athlete.InfoEntries.EntryDates)
                {
                    // Every entry date is added with the body-fat value as stored, with no
                    // filtering or unit conversion. The Percent formatter on the axis handles
                    // display.
                    values.Add(date, athlete.InfoEntries.EntryForDate(date).BodyFatPercentage);
                }
                IList<IAthleteHistoryChartDataSeries> series = new IAthleteHistoryChartDataSeries[] {
                    new AthleteHistoryChartDataSeries(
                        ChartDataSeries.ValueAxisLabelType.Primary,
                        ChartDataSeries.Type.Solid,
                        Color.FromArgb(32, 74, 135),
                        values) };
                return series;
            }
        }

        public class BMI : IAthleteHistoryChartDataProvider
        {
            private static Guid id = new Guid("aa00a54e-e00a-40e7-b4f8-d70413e2dbaa");
            public string Id
            {
                get { return id.ToString(); }
            }

            public string Name
            {
                get { return Resources.Common_Label_BMI; }
            }

            public string ChartAxisLabel
            {
                get { return Name; }
            }

            public IAxisFormatter ChartAxisFormatter
            {
                get { return new General(1); }
            }

            public IList<IAthleteHistoryChartDataSeries> GetDataByDate(IAthlete athlete)
            {
                IDictionary<DateTime, float> values = new Dictionary<DateTime, float>();

                foreach (DateTime date in athlete.InfoEntries.EntryDates)
                {
                    // BMI is taken as stored for every entry date, with no filtering or
                    // conversion.
                    values.Add(date, athlete.InfoEntries.EntryForDate(date).BMI);
                }
                IList<IAthleteHistoryChartDataSeries> series = new IAthleteHistoryChartDataSeries[] {
                    new AthleteHistoryChartDataSeries(
                        ChartDataSeries.ValueAxisLabelType.Primary,
                        ChartDataSeries.Type.Solid,
                        Color.FromArgb(114, 159, 207),
                        values) };
                return series;
            }
        }

        public class Skinfold : IAthleteHistoryChartDataProvider
        {
            private static Guid id = new Guid("a503f743-cf3f-4ef1-971b-bec3880804fa");
            public string Id
            {
                get { return id.ToString(); }
            }

            public string Name
            {
                get { return Resources.Common_Label_Skinfold; }
            }

            public string ChartAxisLabel
            {
                get { return Name; }
            }

            public IAxisFormatter ChartAxisFormatter
            {
                get { return new General(); }
            }

            public IList<IAthleteHistoryChartDataSeries> GetDataByDate(IAthlete athlete)
            {
                IDictionary<DateTime, float> values = new Dictionary<DateTime, float>();

                foreach (DateTime date in athlete.InfoEntries.EntryDates)
                {
                    // Skinfold is taken as stored for every entry date, with no filtering or unit
                    // conversion.
                    values.Add(date, athlete.InfoEntries.EntryForDate(date).Skinfold);
                }
                IList<IAthleteHistoryChartDataSeries> series = new IAthleteHistoryChartDataSeries[] {
                    new AthleteHistoryChartDataSeries(
                        ChartDataSeries.ValueAxisLabelType.Primary,
                        ChartDataSeries.Type.Solid,
                        Color.FromArgb(85, 87, 83),
                        values) };
                return series;
            }
        }

        public class RestingHeartRate : IAthleteHistoryChartDataProvider
        {
            private static Guid id = new Guid("d145c6b6-2a4b-435c-ba88-318b75bd41e9");
            public string Id
            {
                get { return id.ToString(); }
            }

            public string Name
            {
                get { return CommonResources.Text.LabelRestingHR; }
            }
            public string ChartAxisLabel
            {
                // The axis uses the generic heart-rate label rather than Name, the same label
                // RestingAndMaxHeartRate uses.
                get { return CommonResources.Text.LabelHeartRate; }
            }

            public IAxisFormatter ChartAxisFormatter
            {
                get { return new General(); }
            }

            public IList<IAthleteHistoryChartDataSeries> GetDataByDate(IAthlete athlete)
            {
                // The series comes from the shared static helper, which here is asked for the
                // Solid style.
                IList<IAthleteHistoryChartDataSeries> series = new IAthleteHistoryChartDataSeries[] {
                               GetRestingHRDataSeries(athlete, ChartDataSeries.Type.Solid) };

                return series;
            }

            /// <summary>
            /// Also called by RestingAndMaxHeartRate, which passes Horizontal. The line style is
            /// the only thing a caller chooses; the color and the primary axis are fixed here.
            /// </summary>
            public static IAthleteHistoryChartDataSeries GetRestingHRDataSeries(IAthlete athlete, ChartDataSeries.Type type)
            {
                IDictionary<DateTime, float> values = new Dictionary<DateTime, float>();

                foreach (DateTime date in athlete.InfoEntries.EntryDates)
                {
                    values.Add(date, athlete.InfoEntries.EntryForDate(date).RestingHeartRatePerMinute);
                }

                return new AthleteHistoryChartDataSeries(
                    ChartDataSeries.ValueAxisLabelType.Primary,
                    type,
                    Color.FromArgb(164, 0, 0),
                    values);
            }
        }

        public class RestingAndMaxHeartRate : IAthleteHistoryChartDataProvider
        {
            private static Guid id = new Guid("742f3c94-0109-4c60-a9f2-27bed20912f8");
            public string Id
            {
                get { return id.ToString(); }
            }

            public string Name
            {
                get { return CommonResources.Text.LabelRestingHR + " / " + CommonResources.Text.LabelMaxHR; }
            }
            public string ChartAxisLabel
            {
                get { return CommonResources.Text.LabelHeartRate; }
            }

            public IAxisFormatter ChartAxisFormatter
            {
                get { return new General(); }
            }

            public IList<IAthleteHistoryChartDataSeries> GetDataByDate(IAthlete athlete)
            {
                // Resting rate comes first, then maximum rate. Both use the Horizontal style on
                // the primary axis and differ only in shade of red, so they share one scale.
                IList<IAthleteHistoryChartDataSeries> series = new IAthleteHistoryChartDataSeries[] {
                    RestingHeartRate.GetRestingHRDataSeries(athlete, ChartDataSeries.Type.Horizontal),
                    GetMaxHRDataSeries(athlete)
                };

                return series;
            }

            /// <summary>
            /// Follows the resting helper's pattern but reads MaximumHeartRatePerMinute, with the
            /// style fixed to Horizontal.
            /// </summary>
            public static IAthleteHistoryChartDataSeries GetMaxHRDataSeries(IAthlete athlete)
            {
                IDictionary<DateTime, float> values = new Dictionary<DateTime, float>();

                foreach (DateTime date in athlete.InfoEntries.EntryDates)
                {
                    values.Add(date, athlete.InfoEntries.EntryForDate(date).MaximumHeartRatePerMinute);
                }

                return new AthleteHistoryChartDataSeries(
                    ChartDataSeries.ValueAxisLabelType.Primary,
                    ChartDataSeries.Type.Horizontal,
                    Color.FromArgb(204, 0, 0),
                    values);
            }
        }

        public class BloodPressure : IAthleteHistoryChartDataProvider
        {
            private static Guid id = new Guid("4439f66b-ca65-4f1e-947b-1fa8977ab13b");
            public string Id
            {
                get { return id.ToString(); }
            }

            public string Name
            {
                get { return Resources.Common_Label_BloodPressure; }
            }

            public string ChartAxisLabel
            {
                get { return Name; }
            }

            public IAxisFormatter ChartAxisFormatter
            {
                get { return new General(); }
            }

            public IList<IAthleteHistoryChartDataSeries> GetDataByDate(IAthlete athlete)
            {
                // Systolic comes first, then diastolic. Both are Horizontal series on the primary
                // axis and are told apart only by color.
                IList<IAthleteHistoryChartDataSeries> series = new IAthleteHistoryChartDataSeries[] {
                               GetSystolicBPDataSeries(athlete),
                               GetDiastolicBPDataSeries(athlete) };

                return series;
            }

            /// <summary>
            /// Static, so it needs no provider instance. Every entry date is included with its
            /// systolic value as stored.
            /// </summary>
            public static IAthleteHistoryChartDataSeries GetSystolicBPDataSeries(IAthlete athlete)
            {
                IDictionary<DateTime, float> values = new Dictionary<DateTime, float>();

                foreach (DateTime date in athlete.InfoEntries.EntryDates)
                {
                    values.Add(date, athlete.InfoEntries.EntryForDate(date).SystolicBloodPressure);
                }

                return new AthleteHistoryChartDataSeries(
                    ChartDataSeries.ValueAxisLabelType.Primary,
                    ChartDataSeries.Type.Horizontal,
                    Color.FromArgb(193, 125, 17),
                    values);
            }
            /// <summary>
            /// Mirrors the systolic helper, reading DiastolicBloodPressure with a darker color.
            /// </summary>
            public static IAthleteHistoryChartDataSeries GetDiastolicBPDataSeries(IAthlete athlete)
            {
                IDictionary<DateTime, float> values = new Dictionary<DateTime, float>();

                foreach (DateTime date in athlete.InfoEntries.EntryDates)
                {
                    values.Add(date, athlete.InfoEntries.EntryForDate(date).DiastolicBloodPressure);
                }

                return new AthleteHistoryChartDataSeries(
                    ChartDataSeries.ValueAxisLabelType.Primary,
                    ChartDataSeries.Type.Horizontal,
                    Color.FromArgb(143, 89, 2),
                    values);
            }
        }

        public class CaloriesConsumed : IAthleteHistoryChartDataProvider
        {
            private static Guid id = new Guid("1fe526c5-ac5f-4601-bf06-5e884cdc011b");
            public string Id
            {
                get { return id.ToString(); }
            }

            /// <summary>
            /// The name is chosen each time it is read: the kilojoules label when the preference is
            /// Kilojoules, and the calories label for any other energy unit.
            /// </summary>
            public string Name
            {
                get { return AthletePlugin.Instance.Application.SystemPreferences.EnergyUnits == Common.Data.Measurement.Energy.Units.Kilojoules ? Resources.Common_Label_KilojoulesConsumed : Resources.Common_Label_CaloriesConsumed; }
            }

            public string ChartAxisLabel
            {
                get { return Common.Data.Measurement.Energy.Label(AthletePlugin.Instance.Application.SystemPreferences.EnergyUnits); }
            }

            public IAxisFormatter ChartAxisFormatter
            {
                get { return new General(); }
            }

            /// <summary>
            /// Draws consumed energy as bars on the secondary axis, padded with a zero bar one day
            /// before the earliest date and one day after the latest.
            /// </summary>
            public IList<IAthleteHistoryChartDataSeries> GetDataByDate(IAthlete athlete)
            {
                IList<DateTime> entryDates = athlete.InfoEntries.EntryDates;
                IDictionary<DateTime, float> values = new Dictionary<DateTime, float>();
                // With no entry dates the dictionary stays empty, and a single empty series is
                // still returned.
                if (entryDates.Count > 0)
                {
                    // Both bounds start from the first listed date. That date counts toward the
                    // padding range even if its entry is later skipped as NaN.
                    DateTime minDate = entryDates[0];
                    DateTime maxDate = entryDates[0];
                    foreach (DateTime date in entryDates)
                    {
                        float caloriesConsumed = athlete.InfoEntries.EntryForDate(date).CaloriesConsumed;
                        if (float.IsNaN(caloriesConsumed))
                            continue;

                        // Only dates with a recorded value reach these checks, so apart from the
                        // starting date the range spans recorded values only.
                        if (date < minDate)
                        {
                            minDate = date;
                        }
                        
                        if (date > maxDate)
                        {
                            maxDate = date;
                        }

                        // Values are stored in Calories and converted to the preferred energy
                        // unit, matching the unit named by Energy.Label in ChartAxisLabel.
                        caloriesConsumed = (float)Common.Data.Measurement.Energy.Convert(caloriesConsumed, Common.Data.Measurement.Energy.Units.Calories, AthletePlugin.Instance.Application.SystemPreferences.EnergyUnits);
                        values.Add(date, caloriesConsumed);
                    }
                    // Adds zero-valued points just outside the range: entries on days 10 and 12
                    // give extra zeros on days 9 and 13. These keys cannot collide with added
                    // dates, because every added date lies between minDate and maxDate.
                    values.Add(minDate.AddDays(-1), 0);
                    values.Add(maxDate.AddDays(1), 0);
                }

                IList<IAthleteHistoryChartDataSeries> series = new IAthleteHistoryChartDataSeries[] {
                    new AthleteHistoryChartDataSeries(
                        ChartDataSeries.ValueAxisLabelType.Secondary,
                        ChartDataSeries.Type.Bar,
                        Color.FromArgb(92, 53, 102),
                        values) };
                return series;
            }
        }

        /// <summary>
        /// Plots hours of sleep per entry date as bars on the secondary axis, using the same NaN
        /// skipping and zero padding as CaloriesConsumed.
        /// </summary>
        public class SleepHours : IAthleteHistoryChartDataProvider
        {
            private static Guid id = new Guid("b68e8df1-bed3-4c52-a41e-edb51a692f06");
            public string Id
            {
                get { return id.ToString(); }
            }

            public string Name
            {
                get { return Resources.Common_Label_SleepHours; }
            }

            public string ChartAxisLabel
            {
                get { return Name; }
            }

            public IAxisFormatter ChartAxisFormatter
            {
                get { return new General(); }
            }

            public IList<IAthleteHistoryChartDataSeries> GetDataByDate(IAthlete athlete)
            {
                IList<DateTime> entryDates = athlete.InfoEntries.EntryDates;
                IDictionary<DateTime, float> values = new Dictionary<DateTime, float>();
                if (entryDates.Count > 0)
                {
                    DateTime minDate = entryDates[0];
                    DateTime maxDate = entryDates[0];
                    foreach (DateTime date in entryDates)
                    {
                        // Sleep hours are charted as stored, with no unit conversion and no
                        // dependence on preferences.
                        float sleepHours = athlete.InfoEntries.EntryForDate(date).SleepHours;
                        if (float.IsNaN(sleepHours))
                            continue;

                        if (date < minDate)
                        {
                            minDate = date;
                        }

                        if (date > maxDate)
                        {
                            maxDate = date;
                        }

                        values.Add(date, sleepHours);
                    }
                    // Zero padding one day before the earliest and one day after the latest
                    // tracked date; a single entry on day 5 yields zeros on days 4 and 6.
                    values.Add(minDate.AddDays(-1), 0);
                    values.Add(maxDate.AddDays(1), 0);
                }

                // A Bar series on the secondary axis, the same placement as the calories chart.
                IList<IAthleteHistoryChartDataSeries> series = new IAthleteHistoryChartDataSeries[] {
                    new AthleteHistoryChartDataSeries(
                        ChartDataSeries.ValueAxisLabelType.Secondary,
                        ChartDataSeries.Type.Bar,
                        Color.FromArgb(78, 154, 6),
                        values) };
                return series;
            }
        }
    }
}
