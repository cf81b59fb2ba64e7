/*
 * Links a text box to a float model property that holds a small length, converting between the
 * model's unit and the unit shown to the user. DoGetControlValue parses the text in the display
 * unit and converts it to the model unit, and DoSetControlValue converts the other way and formats
 * the result. The constructor sets both units to centimetres.
 */
using System;
using System.Text;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data.Measurement;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Controller
{
    class TextBoxSmallLengthModelAccessor : TextBoxNumericUnitsModelAccessor<SmallDistance.DistanceType, float>
    {
        public TextBoxSmallLengthModelAccessor(TextBox textBox, Object model, string modelPropertyName)
            : base(textBox, model, modelPropertyName)
        {
            ModelValueUnits = SmallDistance.DistanceType.Centimeters;
            DisplayUnits = SmallDistance.DistanceType.Centimeters;
        }

        #region Template method

        /// <summary>
        /// Starts from the current model value and returns it unchanged if parsing or conversion
        /// throws, so bad text leaves the model as it was. Blank text yields EmptyValue.
        /// </summary>
        protected override float DoGetControlValue()
        {
            float value = ModelValue;
            try
            {
                float newValue = EmptyValue;
                string txt = TextBox.Text.Trim();
                if (txt.Length > 0)
                {
                    // ParseCentimeters returns centimetres, which is why the conversion below
                    // starts from Length.Units.Centimeter and goes to the model unit.
                    double parsedValue = SmallDistance.ParseCentimeters(this.DisplayUnits, txt);
                    newValue = (float)Length.Convert(parsedValue, Length.Units.Centimeter, SmallDistance.LengthUnits(ModelValueUnits));
                }
                value = newValue;
            }
            catch
            {
            }
            return value;
        }

        protected override void DoSetControlValue(float value)
        {
            // NaN always shows an empty box, and so does zero when DisplayZeroAsBlank is set.
            if (float.IsNaN(value) || (value == 0 && DisplayZeroAsBlank))
            {
                TextBox.Text = "";
            }
            else
            {
                float convertedValue = (float)Length.Convert(value, SmallDistance.LengthUnits(ModelValueUnits), SmallDistance.LengthUnits(DisplayUnits));
                TextBox.Text = SmallDistance.ToString(convertedValue, DisplayUnits);
            }
        }

        #endregion
    }
}
