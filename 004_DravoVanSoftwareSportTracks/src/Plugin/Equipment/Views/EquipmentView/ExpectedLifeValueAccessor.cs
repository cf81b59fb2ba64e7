/*
 * Binds one text box to an equipment item's expected life, which the item holds as months, hours
 * or kilometers. ExpectedLife picks the measure from which of the item's fields is not NaN: months
 * first, then hours, otherwise distance. Reading, writing and the unit label all follow that
 * choice. Distances are shown rounded in the chosen DistanceUnits and are turned back into
 * kilometers when read from the text box.
 */
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Measurement;
using System;
using System.Windows.Forms;
using System.Globalization;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView
{
  class ExpectedLifeValueAccessor : TextBoxModelAccessor<float>
  {
    public ExpectedLifeValueAccessor(DravoVanSoftware.Common.Visuals.TextBox textBox, object model) :
      base(textBox, model, "")
    {
      UpdateStyle = UpdateStyleType.Validated;
      // NaN means "no value"; DoSetControlValue shows it as an empty box.
      DefaultValue = float.NaN;
    }

    public Length.Units DistanceUnits
    {
      get { return distanceUnits; }
      set
      {
        if (distanceUnits != value)
        {
          distanceUnits = value;
          // Redraws the text so the number matches the new unit. Setting the same unit again does
          // nothing.
          UpdateControl();
        }
      }
    }

    public ExpectedLifeType ExpectedLife
    {
      get
      {
        if (Model == null) 
          return ExpectedLifeType.None;

        IEquipmentItem item = (IEquipmentItem) Model;
        if (!float.IsNaN(item.ExpectedLifeMonths))
          return ExpectedLifeType.Months;
        if (!float.IsNaN(item.ExpectedLifeHours))
          return ExpectedLifeType.Hours;
        // An item whose three fields are all NaN counts as a distance item, so a blank item is
        // edited as a distance.
        return ExpectedLifeType.Distance;
      }
    }

    public string TypeLabelText
    {
      get
      {
        switch (ExpectedLife)
        {
          case ExpectedLifeType.Months:
            return CommonResources.Text.LabelMonths_Lower;
          case ExpectedLifeType.Distance:
            return Length.LabelPlural(distanceUnits);
          case ExpectedLifeType.Hours:
            return Time.LabelPlural(Time.TimeRange.Automatic);
          default:
            return "";
        }
      }
    }

    protected override float DoGetModelValue()
    {
      if (Model == null)
        return float.NaN;

      IEquipmentItem item = (IEquipmentItem) Model;
      switch (ExpectedLife)
      {
        case ExpectedLifeType.Months:
          return item.ExpectedLifeMonths;
        case ExpectedLifeType.Distance:
          // Example: 1000 km shown in miles is about 621.37, which is rounded to 621. A NaN
          // distance shows as 0 rather than an empty box.
          return float.IsNaN(item.ExpectedLifeKilometers) ? 0 : (float) Math.Round(Length.Convert(item.ExpectedLifeKilometers, Length.Units.Kilometer, distanceUnits), 0);
        case ExpectedLifeType.Hours:
          return item.ExpectedLifeHours;
        default:
          return float.NaN;
      }
    }

    protected override void DoSetModelValue(float value)
    {
      IEquipmentItem item = (IEquipmentItem)Model;
      switch (ExpectedLife)
      {
        case ExpectedLifeType.Months:
          item.ExpectedLifeMonths = value;
          break;
        case ExpectedLifeType.Distance:
          // The value is stored as kilometers, which matches what DoGetControlValue returns for
          // distances.
          item.ExpectedLifeKilometers = value;
          break;
        case ExpectedLifeType.Hours:
          item.ExpectedLifeHours = value;
          break;
      }
    }

    protected override float DoGetControlValue()
    {
      // This starting value is the model value (for distances turned back into kilometers). It is
      // returned unchanged if parsing the text throws.
      float value = ModelValue;
      if (ExpectedLife == ExpectedLifeType.Distance)
        value = (float) Length.Convert(value, distanceUnits, Length.Units.Kilometer);

      try
      {
        float val = 0;
        string text = TextBox.Text.Trim();
        if(text.Length > 0)
        {
          switch (ExpectedLife)
          {
            case ExpectedLifeType.Distance:
              Length.Units unit = distanceUnits;
              // The text is read as meters, starting from the display unit, and then converted to
              // kilometers. A NaN result leaves val at 0.
              double d = Length.ParseDistanceMeters(text, ref unit);
              if (!double.IsNaN(d))
                val = (float)Length.Convert(d, Length.Units.Meter, Length.Units.Kilometer);
              break;
            default:
              // NumberStyles.Any accepts signs, group separators and currency symbols of the
              // current culture. Text that doesn't parse throws, and the empty catch keeps the
              // starting value.
              val = (float)double.Parse(text, NumberStyles.Any);
              break;
          }
        }
        // Empty text gives 0 here, not NaN.
        value = val;
      }
      catch
      {
      }
      return value;
    }

    protected override void DoSetControlValue(float value)
    {
      if (float.IsNaN(value))
        TextBox.Text = "";
      else
        TextBox.Text = value.ToString("N0");
    }

    public enum ExpectedLifeType
    {
      /// <summary>
      /// None is returned only when there is no model.
      /// </summary>
      None = 0,
      Distance = 1,
      Months = 2,
      Hours = 3,
    }

    private Length.Units distanceUnits = Length.Units.Kilometer;
  }
}
