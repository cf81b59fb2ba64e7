/*
 * Supplies chart series for an athlete's history, one class per measurement, each turning the
 * athlete's dated info entries into a date-to-value dictionary wrapped in a ChartDataSeriesInfo
 * with a fixed series type and color. A shared base class builds the provider Id from a fixed
 * Guid, sets up a linear value axis titled by ChartAxisLabel, and attaches a span label that shows
 * the change over a selected range. Weight and energy values are converted into the units chosen
 * in the system preferences before charting, while the other values are read straight from each
 * entry. The bar-style providers pad their data with zero points one day outside the range of
 * dates that have values. Custom-field providers resolve a user-defined field by id, falling back
 * to its name, and leave value extraction to subclasses for number and time span fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data.Measurement;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;

using DravoVanSoftware.SportTracks.Data;


namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
  namespace AthleteHistoryChartDataProviders
  {
    /// <summary>
    /// Holds the behaviour shared by every provider here; the base does not declare
    /// IAthleteHistoryChartDataProvider itself, so each subclass declares it and adds its own Name
    /// and GetDataByDate.
    /// </summary>
    public class AthleteHistoryChartDataProviderBase
    {
      public AthleteHistoryChartDataProviderBase(Guid id)
      {
        this.id = id;
      }
      #region Private Members

      /// <summary>
      /// Fixed per provider type, since each subclass passes its own static Guid, so the Id string
      /// is the same across runs.
      /// </summary>
      private Guid id;
      #endregion

      #region IAthleteHistoryChartDataProvider Members

      public virtual string Id
      {
        get
        {
          // Guid.ToString() gives the hyphenated lowercase form, such as the value declared in the
          // Weight class.
          return id.ToString();
        }
      }

      public virtual string MenuGroup
      {
        get
        {
          return "";
        }
      }

      public virtual string ChartAxisLabel
      {
        get
        {
          return "";
        }
      }

      /// <summary>
      /// Because ChartAxisLabel is virtual, the title picks up the subclass label even when a
      /// subclass does not override this method.
      /// </summary>
      public virtual void ConfigureValueAxis(Axis axis)
      {
        axis.Type = AxisType.Linear;
        axis.Title.Text = ChartAxisLabel;
      }

      /// <summary>
      /// Subclasses that must not show a change label (the bar charts and custom fields) override
      /// this with an empty body, so no handler is attached for them.
      /// </summary>
      public virtual void AddCalculateSpanHandler(CurveItem curveItem)
      {
        curveItem.Selection().CalculateSpanLabel += delegate(GraphPane pane, CurveItem curve)
        {
          // The change is the difference of values across the selected range, as computed by the
          // selection helper for the given pane.
          double change = curve.Selection().RangeSelection.Change(pane);
          // A positive change gets an explicit "+" prefix, so a rise of 1.5 shows with a leading
          // plus sign before the axis-formatted number; zero and negative values get no added
          // prefix.
          return (change > 0 ? "+" : "") + curve.ValueAxis(pane).Scale.MakeLabel(pane, 0, change, 1);
        };
      }
      #endregion

    }

    public class Weight : AthleteHistoryChartDataProviderBase, IAthleteHistoryChartDataProvider
    {
      public Weight()
        :
          base(id)
      {
      }
      #region Private Members

      private static Guid id = new Guid("5604e6ad-7de1-4095-883c-4c8b7d4f4b36");
      #endregion

      #region IChartDataProvider Members

      public string Name
      {
        get { return CommonResources.Text.LabelWeight; }
      }
      #endregion

      #region IAthleteHistoryChartDataProvider Members

      public override string ChartAxisLabel
      {
        // The unit part follows the current weight preference, so the label changes if the user
        // switches units without rebuilding the provider.
        get { return Name + " (" + DravoVanSoftware.Common.Data.Measurement.Weight.LabelCap(Application.Instance.SystemPreferences.WeightUnits) + ")"; }
      }

      public override void ConfigureValueAxis(Axis axis)
      {
        base.ConfigureValueAxis(axis);
        // Weight is shown with at least one decimal place on the axis, unlike the other providers,
        // which keep the base axis settings.
        axis.SetMinimumDecimals(1);
      }

      /// <summary>
      /// Only dates with a recorded weight become points; each stored value is in kilograms and is
      /// converted to the preferred units before it is added.
      /// </summary>
      public IList<ChartDataSeriesInfo<DateTime>> GetDataByDate(IAthlete athlete)
      {
        IDictionary<DateTime, float> data = new Dictionary<DateTime, float>();

        float weight;
        foreach (DateTime date in athlete.InfoEntries.EntryDates)
        {
          weight = athlete.InfoEntries.EntryForDate(date).WeightKilograms;
          // Entries with no weight hold NaN and are skipped, so they leave a gap instead of a
          // point.
          if (!float.IsNaN(weight))
          {
            // Example: with pounds as the preference, a stored 70 kg is converted to the pound
            // value before charting, keeping the series in the same units as ChartAxisLabel.
            weight = (float)DravoVanSoftware.Common.Data.Measurement.Weight.Convert(weight, DravoVanSoftware.Common.Data.Measurement.Weight.Units.Kilograms, Application.Instance.SystemPreferences.WeightUnits);

            // Dictionary.Add throws on a repeated key, so this relies on EntryDates listing each
            // date once.
            data.Add(date, weight);
          }
        }

        return new ChartDataSeriesInfo<DateTime>[] { new ChartDataSeriesInfo<DateTime>(ChartDataSeriesType.Fill, Color.FromArgb(46, 52, 54), data) };
      }

      #endregion
    }

    public class BodyFatPct : AthleteHistoryChartDataProviderBase, IAthleteHistoryChartDataProvider
    {
      public BodyFatPct()
        :
          base(id)
      {
      }
      #region Private Members

      private static Guid id = new Guid("d4a849ce-5ded-4ead-9862-1445ed7acd22");
      #endregion

      #region IChartDataProvider Members

      public string Name
      {
        get { return CommonResources.Text.LabelBodyFatPct; }
      }
      #endregion

      #region IAthleteHistoryChartDataProvider Members

      public override string ChartAxisLabel
      {
        get { return Name; }
      }

      public override void ConfigureValueAxis(Axis axis)
      {
        // Only delegates to the base, so the axis is linear and titled with the body fat label.
        base.ConfigureValueAxis(axis);
      }

      /// <summary>
      /// Adds a point for every entry date without filtering, so whatever BodyFatPercentage holds
      /// for a date is passed to the series as is.
      /// </summary>
      public IList<ChartDataSeriesInfo<DateTime>> GetDataByDate(IAthlete athlete)
      {
        IDictionary<DateTime, float> data = new Dictionary<DateTime, float>();

        foreach (DateTime date in athlete.InfoEntries.EntryDates)
        {
          data.Add(date, athlete.InfoEntries.EntryForDate(date).BodyFatPercentage);
        }

        return new ChartDataSeriesInfo<DateTime>[] { new ChartDataSeriesInfo<DateTime>(ChartDataSeriesType.Fill, Color.FromArgb(32, 74, 135), data) };
      }

      #endregion
    }

    public class BMI : AthleteHistoryChartDataProviderBase, IAthleteHistoryChartDataProvider
    {
      public BMI()
        :
          base(id)
      {
      }
      #region Private Members

      private static Guid id = new Guid("aa00a54e-e00a-40e7-b4f8-d70413e2dbaa");
      #endregion

      #region IChartDataProvider Members

      public string Name
      {
        get { return Properties.Resources.Common_Label_BMI; }
      }
      #endregion

      #region IAthleteHistoryChartDataProvider Members

      public override string ChartAxisLabel
      {
        get { return Name; }
      }

      /// <summary>
      /// Like the body fat series, every entry date gets a point with its stored BMI value, with no
      /// filtering or unit conversion.
      /// </summary>
      public IList<ChartDataSeriesInfo<DateTime>> GetDataByDate(IAthlete athlete)
      {
        IDictionary<DateTime, float> data = new Dictionary<DateTime, float>();

        foreach (DateTime date in athlete.InfoEntries.EntryDates)
        {
          data.Add(date, athlete.InfoEntries.EntryForDate(date).BMI);
        }

        return new ChartDataSeriesInfo<DateTime>[] { new ChartDataSeriesInfo<DateTime>(ChartDataSeriesType.Fill, Color.FromArgb(114, 159, 207), data) };
      }
      #endregion
    }

    public class Skinfold : AthleteHistoryChartDataProviderBase, IAthleteHistoryChartDataProvider
    {
      public Skinfold()
        :
          base(id)
      {
      }
      #region Private Members

      private static Guid id = new Guid("a503f743-cf3f-4ef1-971b-bec3880804fa");
      #endregion

      #region IChartDataProvider Members

      public string Name
      {
        get { return Properties.Resources.Common_Label_Skinfold; }
      }
      #endregion

      #region IAthleteHistoryChartDataProvider Members

      public override string ChartAxisLabel
      {
        get { return Name; }
      }

      /// <summary>
      /// Reads the Skinfold value for every entry date unchanged; the axis label is just the name,
      /// with no unit.
      /// </summary>
      public IList<ChartDataSeriesInfo<DateTime>> GetDataByDate(IAthlete athlete)
      {
        IDictionary<DateTime, float> data = new Dictionary<DateTime, float>();

        foreach (DateTime date in athlete.InfoEntries.EntryDates)
        {
          data.Add(date, athlete.InfoEntries.EntryForDate(date).Skinfold);
        }

        return new ChartDataSeriesInfo<DateTime>[] { new ChartDataSeriesInfo<DateTime>(ChartDataSeriesType.Fill, Color.FromArgb(85, 87, 83), data) };
      }
      #endregion
    }

    public class RestingHeartRate : AthleteHistoryChartDataProviderBase, IAthleteHistoryChartDataProvider
    {
      public RestingHeartRate()
        :
          base(id)
      {
      }
      #region Private Members

      private static Guid id = new Guid("d145c6b6-2a4b-435c-ba88-318b75bd41e9");
      #endregion

      #region IChartDataProvider Members

      public string Name
      {
        get { return CommonResources.Text.LabelRestingHR; }
      }
      #endregion

      #region IAthleteHistoryChartDataProvider Members

      public override string ChartAxisLabel
      {
        // The axis label is the general heart rate label rather than Name, so it stays the same as
        // the combined resting and maximum chart.
        get { return CommonResources.Text.LabelHeartRate; }
      }

      public IList<ChartDataSeriesInfo<DateTime>> GetDataByDate(IAthlete athlete)
      {
        return new ChartDataSeriesInfo<DateTime>[] { GetRestingHRDataSeries(athlete, ChartDataSeriesType.Fill) };
      }

      /// <summary>
      /// Public and static so the combined heart rate provider can reuse the same data with a
      /// different series type; the color is fixed while the type comes from the caller.
      /// </summary>
      public static ChartDataSeriesInfo<DateTime> GetRestingHRDataSeries(IAthlete athlete, ChartDataSeriesType type)
      {
        IDictionary<DateTime, float> data = new Dictionary<DateTime, float>();

        foreach (DateTime date in athlete.InfoEntries.EntryDates)
        {
          data.Add(date, athlete.InfoEntries.EntryForDate(date).RestingHeartRatePerMinute);
        }

        return new ChartDataSeriesInfo<DateTime>(type, Color.FromArgb(164, 0, 0), data);
      }
      #endregion
    }

    public class RestingAndMaxHeartRate : AthleteHistoryChartDataProviderBase, IAthleteHistoryChartDataProvider
    {
      public RestingAndMaxHeartRate()
        :
          base(id)
      {
      }
      #region Private Members

      private static Guid id = new Guid("742f3c94-0109-4c60-a9f2-27bed20912f8");
      #endregion

      #region IChartDataProvider Members

      public string Name
      {
        get { return CommonResources.Text.LabelRestingHR + " / " + CommonResources.Text.LabelMaxHR; }
      }
      #endregion

      #region IAthleteHistoryChartDataProvider Members

      public override string ChartAxisLabel
      {
        get { return CommonResources.Text.LabelHeartRate; }
      }

      public IList<ChartDataSeriesInfo<DateTime>> GetDataByDate(IAthlete athlete)
      {
        // The resting series is drawn as a line here instead of the fill used by the single-series
        // provider, so both lines stay visible on one axis.
        return new ChartDataSeriesInfo<DateTime>[] { RestingHeartRate.GetRestingHRDataSeries(athlete, ChartDataSeriesType.Line), GetMaxHRDataSeries(athlete) };
      }

      /// <summary>
      /// Builds the maximum heart rate series from every entry date, drawn as a line in a shade
      /// close to the resting series color.
      /// </summary>
      public static ChartDataSeriesInfo<DateTime> GetMaxHRDataSeries(IAthlete athlete)
      {
        IDictionary<DateTime, float> data = new Dictionary<DateTime, float>();

        foreach (DateTime date in athlete.InfoEntries.EntryDates)
        {
          data.Add(date, athlete.InfoEntries.EntryForDate(date).MaximumHeartRatePerMinute);
        }

        return new ChartDataSeriesInfo<DateTime>(ChartDataSeriesType.Line, Color.FromArgb(204, 0, 0), data);
      }
      #endregion
    }

    public class BloodPressure : AthleteHistoryChartDataProviderBase, IAthleteHistoryChartDataProvider
    {
      public BloodPressure()
        :
          base(id)
      {
      }
      #region Private Members

      private static Guid id = new Guid("4439f66b-ca65-4f1e-947b-1fa8977ab13b");
      #endregion

      #region IChartDataProvider Members

      public string Name
      {
        get { return Properties.Resources.Common_Label_BloodPressure; }
      }
      #endregion

      #region IAthleteHistoryChartDataProvider Members

      public override string ChartAxisLabel
      {
        get { return Name; }
      }

      public IList<ChartDataSeriesInfo<DateTime>> GetDataByDate(IAthlete athlete)
      {
        // Returns two line series, systolic first, sharing the one axis titled with the blood
        // pressure label.
        return new ChartDataSeriesInfo<DateTime>[] {
          GetSystolicBPDataSeries(athlete),
          GetDiastolicBPDataSeries(athlete)
        };
      }

      /// <summary>
      /// Static helpers read each pressure value for every entry date; systolic and diastolic
      /// differ only in the field read and the color.
      /// </summary>
      public static ChartDataSeriesInfo<DateTime> GetSystolicBPDataSeries(IAthlete athlete)
      {
        IDictionary<DateTime, float> data = new Dictionary<DateTime, float>();

        foreach (DateTime date in athlete.InfoEntries.EntryDates)
        {
          data.Add(date, athlete.InfoEntries.EntryForDate(date).SystolicBloodPressure);
        }

        return new ChartDataSeriesInfo<DateTime>(ChartDataSeriesType.Line, Color.FromArgb(193, 125, 17), data);
      }

      public static ChartDataSeriesInfo<DateTime> GetDiastolicBPDataSeries(IAthlete athlete)
      {
        IDictionary<DateTime, float> data = new Dictionary<DateTime, float>();

        foreach (DateTime date in athlete.InfoEntries.EntryDates)
        {
          data.Add(date, athlete.InfoEntries.EntryForDate(date).DiastolicBloodPressure);
        }

        return new ChartDataSeriesInfo<DateTime>(ChartDataSeriesType.Line, Color.FromArgb(143, 89, 2), data);
      }
      #endregion
    }

    public class CaloriesConsumed : AthleteHistoryChartDataProviderBase, IAthleteHistoryChartDataProvider
    {
      public CaloriesConsumed()
        :
          base(id)
      {
      }
      #region Private Members

      private static Guid id = new Guid("1fe526c5-ac5f-4601-bf06-5e884cdc011b");
      #endregion

      #region IChartDataProvider Members

      public string Name
      {
        get
        {
          // The name follows the energy preference, switching to the kilojoule label when
          // kilojoules are selected.
          if (Application.Instance.SystemPreferences.EnergyUnits == Energy.Units.Kilojoules)
          {
            return Properties.Resources.Common_Label_KilojoulesConsumed;
          }
          return Properties.Resources.Common_Label_CaloriesConsumed;
        }
      }
      #endregion

      #region IAthleteHistoryChartDataProvider Members

      public override string ChartAxisLabel
      {
        get { return Energy.Label(Application.Instance.SystemPreferences.EnergyUnits); }
      }

      /// <summary>
      /// Empty on purpose of the override: no change label is attached to the calorie bars.
      /// </summary>
      public override void AddCalculateSpanHandler(CurveItem curveItem)
      {
      }

      /// <summary>
      /// Builds a bar series of consumed energy, tracking the earliest and latest dates that have a
      /// value so it can pad the range afterwards.
      /// </summary>
      public IList<ChartDataSeriesInfo<DateTime>> GetDataByDate(IAthlete athlete)
      {
        IList<DateTime> dates = athlete.InfoEntries.EntryDates;
        IDictionary<DateTime, float> data = new Dictionary<DateTime, float>();

        // With no entry dates the series is returned empty and no padding is added, since dates[0]
        // would otherwise be read from an empty list.
        if (dates.Count > 0)
        {
          // Both bounds start at dates[0] even if that entry has no value, so that date always
          // stays inside the padded range.
          DateTime firstDate = dates[0];
          DateTime lastDate = dates[0];
          float calories;

          foreach (DateTime date in dates)
          {
            calories = athlete.InfoEntries.EntryForDate(date).CaloriesConsumed;
            // Dates without a calorie value (NaN) neither become bars nor move the bounds.
            if (!float.IsNaN(calories))
            {
              if (date < firstDate)
              {
                firstDate = date;
              }

              if (date > lastDate)
              {
                lastDate = date;
              }

              // Stored values are in calories and are converted to the preferred energy unit,
              // matching ChartAxisLabel.
              calories = (float)Energy.Convert(calories, Energy.Units.Calories, Application.Instance.SystemPreferences.EnergyUnits);

              data.Add(date, calories);
            }
          }

          // Adds zero points one day before the earliest and one day after the latest bound. These
          // keys cannot clash with real points: every real key lies between the bounds. Example:
          // values on the 3rd and 5th give extra zeros on the 2nd and 6th. If every value is NaN,
          // only the two zeros around dates[0] remain.
          data.Add(firstDate.AddDays(-1), 0);
          data.Add(lastDate.AddDays(1), 0);
        }

        return new ChartDataSeriesInfo<DateTime>[] { new ChartDataSeriesInfo<DateTime>(ChartDataSeriesType.Bar, Color.FromArgb(92, 53, 102), data) };
      }
      #endregion

    }

    public class SleepHours : AthleteHistoryChartDataProviderBase, IAthleteHistoryChartDataProvider
    {
      public SleepHours()
        :
          base(id)
      {
      }
      #region Private Members

      private static Guid id = new Guid("b68e8df1-bed3-4c52-a41e-edb51a692f06");
      #endregion

      #region IChartDataProvider Members

      public string Name { get { return Properties.Resources.Common_Label_SleepHours; } }
      #endregion

      #region IAthleteHistoryChartDataProvider Members

      public override string ChartAxisLabel { get { return Name; } }

      public override void AddCalculateSpanHandler(CurveItem curveItem) { }

      /// <summary>
      /// Same shape as the calorie series, minus unit conversion: hours are charted as stored, NaN
      /// entries are skipped, and the range is padded with zero bars.
      /// </summary>
      public IList<ChartDataSeriesInfo<DateTime>> GetDataByDate(IAthlete athlete)
      {
        IList<DateTime> dates = athlete.InfoEntries.EntryDates;
        IDictionary<DateTime, float> data = new Dictionary<DateTime, float>();

        if (dates.Count > 0)
        {
          DateTime firstDate = dates[0];
          DateTime lastDate = dates[0];
          float sleepTime;

          foreach (DateTime date in dates)
          {
            sleepTime = athlete.InfoEntries.EntryForDate(date).SleepHours;
            if (!float.IsNaN(sleepTime))
            {
              if (date < firstDate)
              {
                firstDate = date;
              }

              if (date > lastDate)
              {
                lastDate = date;
              }

              data.Add(date, sleepTime);
            }
          }

          // Zero padding one day outside the bounds, as in the calorie provider; the keys fall
          // strictly outside every real point, so Add does not meet a duplicate.
          data.Add(firstDate.AddDays(-1), 0);
          data.Add(lastDate.AddDays(1), 0);
        }

        return new ChartDataSeriesInfo<DateTime>[] { new ChartDataSeriesInfo<DateTime>(ChartDataSeriesType.Bar, Color.FromArgb(78, 154, 6), data) };
      }
      #endregion
    }

    /// <summary>
    /// Base for charts of user-defined fields on athlete info entries; it keeps the field's id and
    /// name from construction and resolves the live field definition again on each use.
    /// </summary>
    public abstract class CustomDataChartProviderBase : AthleteHistoryChartDataProviderBase
    {
      private Guid customFieldId = Guid.Empty;
      private string customFieldName = "";
      /// <summary>
      /// Default line color, which subclasses can replace through DataColor.
      /// </summary>
      private Color dataColor = Color.FromArgb(85, 87, 83);

      public CustomDataChartProviderBase(Guid providerId, Guid customFieldId, string customFieldName)
        : base(providerId)
      {
        this.customFieldId = customFieldId;
        this.customFieldName = customFieldName;
      }

      /// <summary>
      /// Subclasses name the custom data type they can chart; GetDataByDate returns nothing for a
      /// field of any other type.
      /// </summary>
      protected abstract Guid DataTypeId { get; }

      /// <summary>
      /// Called only with a non-empty date list, so implementations may read dates[0] directly.
      /// </summary>
      protected abstract IDictionary<DateTime, float> GetDataValues(ICustomDataFieldDefinition field, IAthlete athlete, IList<DateTime> dates);

      #region IAthleteHistoryChartDataProvider Members

      public override string Id
      {
        get
        {
          ICustomDataFieldDefinition field = CustomField;
          // Appends the field id to the provider id, so each custom field gets its own Id; the
          // resolved field's id is used when found, else the id given at construction.
          return base.Id + "." + (field != null ? field.Id.ToString() : customFieldId.ToString());
        }
      }

      #endregion

      #region IChartDataProvider Members

      public string Name
      {
        get { return CustomFieldName; }
      }

      #endregion

      #region IAthleteHistoryChartDataProvider Members

      public override string ChartAxisLabel
      {
        get { return Name; }
      }

      public override void AddCalculateSpanHandler(CurveItem curveItem)
      {
      }

      #endregion

      public Guid CustomFieldId
      {
        get { return customFieldId; }
      }

      /// <summary>
      /// Prefers the current name of the resolved field, so a renamed field shows its new name; the
      /// stored name is used only when no field resolves.
      /// </summary>
      public string CustomFieldName
      {
        get
        {
          ICustomDataFieldDefinition field = CustomField;

          if (field != null)
          {
            return field.Name;
          }
          else
          {
            return customFieldName;
          }
        }
      }

      public ICustomDataFieldDefinition CustomField
      {
        get
        {
          // Without an application instance there is no logbook to search, so no field is
          // resolved.
          if (Application.Instance == null)
          {
            return null;
          }

          ICustomDataFieldDefinition field = CustomDataFieldDefinition.FieldDefinitionForId(
                          Application.Instance.Logbook, customFieldId.ToString());
          if (field != null)
          {
            return field;
          }

          // Maybe we're not in the same logbook - try by name
          foreach (ICustomDataFieldDefinition match in CustomDataFieldDefinition.FieldDefinitionsForObjectType(Application.Instance.Logbook.CustomDataFieldDefinitions, typeof(IAthleteInfoEntry)))
          {
            // string.Equals here is an ordinal, case-sensitive match, and the first definition
            // with that exact name wins.
            if (customFieldName.Equals(match.Name))
            {
              return match;
            }
          }

          return null;
        }
      }

      /// <summary>
      /// Returns an empty array, not an empty series, when the field cannot be found or its type
      /// does not match DataTypeId.
      /// </summary>
      public IList<ChartDataSeriesInfo<DateTime>> GetDataByDate(IAthlete athlete)
      {
        ICustomDataFieldDefinition field = CustomField;
        if ((field == null) || (field.DataType.Id != DataTypeId))
        {
          return new ChartDataSeriesInfo<DateTime>[0];
        }

        IList<DateTime> dates = athlete.InfoEntries.EntryDates;

        // GetDataValues is skipped when there are no entry dates, which keeps the dates[0] reads
        // in subclasses safe.
        IDictionary<DateTime, float> data = (dates.Count > 0) ? GetDataValues(field, athlete, dates) : new Dictionary<DateTime, float>();

        // Custom fields are always drawn as a single line in DataColor.
        return new ChartDataSeriesInfo<DateTime>[] { new ChartDataSeriesInfo<DateTime>(ChartDataSeriesType.Line, DataColor, data) };
      }

      /// <summary>
      /// The color to use for displaying data in this chart.
      /// </summary>
      protected virtual Color DataColor
      {
        get
        {
          return dataColor;
        }
        set
        {
          dataColor = value;
        }
      }

    }

    public class Custom_Number : CustomDataChartProviderBase, IAthleteHistoryChartDataProvider
    {
      public Custom_Number(Guid customFieldId, string customFieldName)
        : base(ProviderId, customFieldId, customFieldName)
      {
      }

      /// <summary>
      /// Public static so code that creates these providers can use the same provider id that forms
      /// the first part of Id.
      /// </summary>
      public static Guid ProviderId = new Guid("b28f09b3-84b3-4a6c-9119-4d76a15f7577");

      public override void AddCalculateSpanHandler(CurveItem curveItem)
      {
      }


      #region CustomDataChartProviderBase Members

      protected override Guid DataTypeId
      {
        get
        {
          return CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId;
        }
      }

      /// <summary>
      /// Collects numeric values, tracking the earliest and latest dates that have one, then pads
      /// with zero points one day outside those bounds, as the bar providers do.
      /// </summary>
      protected override IDictionary<DateTime, float> GetDataValues(ICustomDataFieldDefinition field, IAthlete athlete, IList<DateTime> dates)
      {
        Dictionary<DateTime, float> data = new Dictionary<DateTime, float>();

        DateTime firstDate = dates[0];
        DateTime lastDate = dates[0];

        double? value;

        foreach (DateTime date in dates)
        {
          // The "as double?" cast yields null when the stored value is missing or is not a boxed
          // double, and such dates are skipped.
          value = athlete.InfoEntries.EntryForDate(date).GetCustomDataValue(field) as double?;
          if (value != null && !double.IsNaN(value.Value))
          {
            if (date < firstDate)
            {
              firstDate = date;
            }
            if (date > lastDate)
            {
              lastDate = date;
            }
            data.Add(date, (float)value.Value);
          }
        }

        // The bounds start at dates[0], so that date stays within the padded range even without a
        // value.
        data.Add(firstDate.AddDays(-1), 0);
        data.Add(lastDate.AddDays(1), 0);

        return data;
      }

      #endregion
    }

    public class Custom_TimeSpan : CustomDataChartProviderBase, IAthleteHistoryChartDataProvider
    {
      public Custom_TimeSpan(Guid customFieldId, string customFieldName)
        : base(ProviderId, customFieldId, customFieldName)
      {
      }

      public static Guid ProviderId = new Guid("2a519bea-05f9-40b9-af02-8d221ede427f");

      /// <summary>
      /// Applies the time-axis formatting on top of the linear base setup, since values are stored
      /// as seconds.
      /// </summary>
      public override void  ConfigureValueAxis(Axis axis)
      {
        base.ConfigureValueAxis(axis);
        axis.SetTimeAxis();
      }
      public override void AddCalculateSpanHandler(CurveItem curveItem)
      {
      }


      #region CustomDataChartProviderBase Members

      protected override Guid DataTypeId
      {
        get
        {
          return CustomDataFieldDefinitions.StandardDataTypes.TimeSpanDataTypeId;
        }
      }

      /// <summary>
      /// Same flow as the number provider, but values come from TimeSpan fields and are stored as
      /// total seconds.
      /// </summary>
      protected override IDictionary<DateTime, float> GetDataValues(ICustomDataFieldDefinition field, IAthlete athlete, IList<DateTime> dates)
      {
        Dictionary<DateTime, float> data = new Dictionary<DateTime, float>();

        DateTime firstDate = dates[0];
        DateTime lastDate = dates[0];

        TimeSpan? value;

        foreach (DateTime date in dates)
        {
          // Null when the entry has no value or it is not a TimeSpan, and such dates are skipped.
          value = athlete.InfoEntries.EntryForDate(date).GetCustomDataValue(field) as TimeSpan?;
          if (value != null)
          {
            if (date < firstDate)
            {
              firstDate = date;
            }
            if (date > lastDate)
            {
              lastDate = date;
            }
            // Example: a value of 1 hour 30 minutes becomes 5400, and the float cast keeps whole
            // seconds exact for typical spans.
            data.Add(date, (float)value.Value.TotalSeconds);
          }
        }

        // Pads with zero points one day before the earliest and after the latest bound, as in the
        // number provider.
        data.Add(firstDate.AddDays(-1), 0);
        data.Add(lastDate.AddDays(1), 0);

        return data;
      }

      #endregion
    }

  }
}
