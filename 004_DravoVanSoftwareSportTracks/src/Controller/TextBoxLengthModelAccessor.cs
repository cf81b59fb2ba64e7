/*
 * Maps a length held in the model's units to text in display units and back, meters and miles by
 * default. Reading parses the text, converts it to model units and keeps the model value if
 * anything throws. Writing converts, optionally rounds and formats.
 */
using System;
using System.Text;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Controller
{
    /// <summary>
    /// Class to map model values in meters to and from a text box. Displayed in miles by default.
    /// </summary>
    class TextBoxLengthModelAccessor : TextBoxNumericUnitsModelAccessor<Length.Units, float>
    {
        public TextBoxLengthModelAccessor(TextBox textBox, object model, string modelPropertyName) :
            base(textBox, model, modelPropertyName)
        {
            ModelValueUnits = Length.Units.Meter;
            DisplayUnits = Length.Units.Mile;
        }

        protected override float DoGetControlValue()
        {
            float value = ModelValue;

            try
            {
                float newValue = EmptyValue;
                string text = TextBox.Text.Trim();
                // Blank text yields EmptyValue.
                if (text.Length > 0)
                {
                    Length.Units units = DisplayUnits;
                    // The units are passed by ref, so the parser may replace the default display
                    // units.
                    double parsedValue = Length.ParseDistanceMeters(text, ref units);
                    // Unparseable text (NaN) also yields EmptyValue rather than the model value.
                    if (!double.IsNaN(parsedValue))
                    {
                        // The parser returns meters, so they are converted to model units.
                        newValue = (float)Length.Convert(parsedValue, Length.Units.Meter, ModelValueUnits);
                    }
                }

                value = newValue;
            }
            catch { }

            return value;
        }

        protected override void DoSetControlValue(float value)
        {
            // NaN, or zero when DisplayZeroAsBlank is set, shows an empty box.
            if (float.IsNaN(value) || (value == 0 && DisplayZeroAsBlank))
            {
                TextBox.Text = "";
                return;
            }
            
            // For example, 1609.344 meters becomes 1 mile.
            double userValue = Length.Convert(value, ModelValueUnits, DisplayUnits);
            
            if (DisplayRoudingPrecision != NoRounding)
            {
                userValue = Math.Round(userValue, DisplayRoudingPrecision);
            }
            
            TextBox.Text = Length.ToString(userValue, DisplayUnits, FormatString);
        }
    }
}
