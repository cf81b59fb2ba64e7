using System;
using System.Text;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;


namespace DravoVanSoftware.SportTracks.Controller
{
	/// <summary>
	/// Provides IControlModelAccessor implementation for the <see cref="TextBox"/> control.
	/// </summary>
	internal class TextBoxTemperatureModelAccessor : TextBoxNumericUnitsModelAccessor<Temperature.Units, float>
	{

		#region Public Methods/Event Handlers

		/// <summary>
		/// Creates a new model accessor using reflection to get/set the specified model's designated property value.
		/// </summary>
		/// <param name="textBox">The control to use for this accessor.</param>
		/// <param name="model">The model object to get/set the property value on.</param>
		/// <param name="modelPropertyName">The name of the property on the model to get/set.</param>
        public TextBoxTemperatureModelAccessor(TextBox textBox, Object model, String modelPropertyName)
			: base(textBox, model, modelPropertyName)
		{
			// Initialize all the abstract base class defaults.
			this.ModelValueUnits = Temperature.Units.Celsius;
			this.DisplayUnits = Temperature.Units.Celsius;
			// NaN marks an empty field: blank text reads back as NaN, and NaN is displayed as
			// blank.
			this.EmptyValue = float.NaN;
			// One decimal place, so 21.46 is shown as 21.5. A value of -1 turns rounding off.
			this.DisplayRoudingPrecision = 1;
			this.FormatString = "u";
		}

		#endregion

		#region Private Members

		#region TextBoxNumericUnitsModelAccessor

		protected override float DoGetControlValue()
		{
			float modelValue = this.ModelValue;
			try
			{
				float enteredValue = this.EmptyValue;
				string enteredValueString = this.TextBox.Text.Trim();
				if ((enteredValueString.Length > 0))
				{
					// Parse the number value from the text.
                    enteredValue = Temperature.ParseTemperatureCelsiusText(enteredValueString, DisplayUnits);

					// Convert the value from the entered units to the field units.
					if (!float.IsNaN(enteredValue))
					{
						// The parser's result is in Celsius whatever DisplayUnits is, so it is
						// converted from Celsius into the model units. A NaN result is left as the
						// empty value.
						enteredValue = (float) Temperature.Convert(enteredValue, Temperature.Units.Celsius, this.ModelValueUnits);
					}
				}

				// If the entered value changes, update the field value.
				if (enteredValue != modelValue)
					modelValue = enteredValue;
			}
			catch
			{
				// Ignore exceptions and leave the value as-is.
			}

			// If parsing throws, the current model value is returned unchanged.
			return modelValue;
		}

		protected override void DoSetControlValue(float value)
		{	
			if (Single.IsNaN(value))
			{	
				this.TextBox.Text = "";
				return;
			}
			
			// Zero is blanked only when DisplayZeroAsBlank is set. A blank box reads back as NaN,
			// not 0.
			if ((DisplayZeroAsBlank) && (value == 0.0f) )
			{	
				this.TextBox.Text = "";
				return;
			}
					
			// Convert the value from the field units to the displayed units.
			double convertedValue = Temperature.Convert(value, this.ModelValueUnits, this.DisplayUnits);
			if (DisplayRoudingPrecision != NoRounding)
				convertedValue = Math.Round(convertedValue, DisplayRoudingPrecision);
			this.TextBox.Text = Temperature.ToString(convertedValue, DisplayUnits, FormatString);
		}

		#endregion

		#endregion
	}
}
