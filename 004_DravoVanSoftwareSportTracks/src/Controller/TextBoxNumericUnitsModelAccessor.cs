/*
 * Binds a text box to a numeric model property that is stored in one unit and shown in another.
 * The abstract generic base holds the display settings: model units, display units,
 * blank-for-zero, empty value, number format and rounding precision. Every setter except
 * EmptyValue calls UpdateControl, but only when the stored value actually changes. The weight
 * subclass starts with kilograms for both units and one decimal place. It parses trimmed text in
 * display units back into model units, and it converts, rounds and formats the model value for
 * display.
 */
using System;
using System.Text;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Controller
{
    internal abstract class TextBoxNumericUnitsModelAccessor<UnitsType, PropertyType>
        : TextBoxModelAccessor<PropertyType>
    {
        /// <summary>
        /// Sentinel for DisplayRoudingPrecision meaning the display value is not passed to
        /// Math.Round; smaller values are clamped up to it.
        /// </summary>
        public const int NoRounding = -1;

        private bool displayEmptyAsBlank = false;
        private float emptyValue = 0;
        private int displayRoudingPrecision;
        private UnitsType modelValueUnits = default(UnitsType);
        private UnitsType displayUnits = default(UnitsType);
        private string formatString = "N0";

        public TextBoxNumericUnitsModelAccessor(TextBox textBox,
            object model, string modelPropertyName)
            : base(textBox, model, modelPropertyName)
        {
            this.UpdateStyle = UpdateStyleType.Validated;
        }

        #region Customization Properties

        /// <summary>
        /// The units that the model value is stored in
        /// </summary>
        public virtual UnitsType ModelValueUnits
        {
            get { return modelValueUnits; }
            set
            {
                // Skipping equal values avoids a redundant UpdateControl when the same units are
                // assigned again.
                if (modelValueUnits.Equals(value))
                    return;

                modelValueUnits = value;
                UpdateControl();
            }
        }

        /// <summary>
        /// The units that the value should be displayed in
        /// </summary>
        public virtual UnitsType DisplayUnits
        {
            get { return displayUnits; }
            set
            {
                if (displayUnits.Equals(value))
                    return;

                displayUnits = value;
                UpdateControl();
            }
        }

        /// <summary>
        /// Whether a zero value is displayed as an empty text box
        /// </summary>
        public virtual bool DisplayZeroAsBlank
        {
            get { return displayEmptyAsBlank; }
            set
            {
                if (displayEmptyAsBlank == value)
                    return;

                displayEmptyAsBlank = value;
                UpdateControl();
            }
        }

        /// <summary>
        /// The value to represent that the control should be an empty value -
        /// typically zero.
        /// </summary>
        public virtual float EmptyValue
        {
            get { return emptyValue; }
            set
            {
                // Unlike the other setters this does not refresh the control; the value is read
                // when blank text is converted back into a model value.
                emptyValue = value;
            }
        }

        /// <summary>
        /// The number format used to display the value
        /// </summary>
        public virtual string FormatString
        {
            get { return formatString; }
            set
            {
                if (formatString == value)
                    return;

                formatString = value;
                UpdateControl();
            }
        }

        public virtual int DisplayRoudingPrecision
        {
            get { return displayRoudingPrecision; }
            set
            {
                // Anything below NoRounding is clamped, so -5 is stored as -1 and rounding is
                // skipped, while 0 rounds to whole units.
                if (value < NoRounding)
                    value = NoRounding;
                if (displayRoudingPrecision == value)
                    return;

                displayRoudingPrecision = value;
                UpdateControl();
            }
        }

        #endregion
    }

    internal class TextBoxWeightModelAccessor :
        TextBoxNumericUnitsModelAccessor<Weight.Units, float>
    {
        public TextBoxWeightModelAccessor(TextBox textBox,
            object model, string modelPropertyName)
            : base(textBox, model, modelPropertyName)
        {
            // Each setter refreshes the control only if the new value differs from what was
            // already stored.
            this.ModelValueUnits = Weight.Units.Kilogram;
            this.DisplayUnits = Weight.Units.Kilogram;
            this.FormatString = "N1";
            this.DisplayRoudingPrecision = 1;
        }

        /// <summary>
        /// Blank text yields EmptyValue. If parsing or conversion throws, the exception is
        /// swallowed and the current model value is returned unchanged, so invalid text leaves the
        /// model as it was.
        /// </summary>
        protected override float DoGetControlValue()
        {
            float modelValue = this.ModelValue;
            try
            {
                float newValue = EmptyValue;
                string enteredText = TextBox.Text.Trim();
                if (enteredText.Length > 0)
                {
                    // The parsed result is treated as kilograms and then converted to the model's
                    // units; with both units in kilograms, "72.5" gives 72.5.
                    newValue = (float)Weight.Convert(
                        Weight.ParseWeightKilograms(enteredText, DisplayUnits),
                        Weight.Units.Kilogram, this.ModelValueUnits);
                }
                if (newValue != modelValue)
                    modelValue = newValue;
            }
            catch
            {
            }
            return modelValue;
        }

        protected override void DoSetControlValue(float value)
        {
            // NaN always shows as blank; zero shows as blank only when DisplayZeroAsBlank is set,
            // and is otherwise formatted like any other value.
            if( float.IsNaN(value) ||
                (value == 0 && DisplayZeroAsBlank) )
            {
                TextBox.Text = "";
                return;
            }

            // The value is converted to display units before rounding, so precision applies to the
            // shown number. With precision 1, 72.46 becomes 72.5 and is then formatted with
            // FormatString, which this constructor sets to N1.
            double displayValue = Weight.Convert(value, this.ModelValueUnits, DisplayUnits);
            if (DisplayRoudingPrecision != NoRounding)
                displayValue = Math.Round(displayValue, DisplayRoudingPrecision);
            TextBox.Text = Weight.ToString(displayValue, DisplayUnits, FormatString);
        }
    }
}
