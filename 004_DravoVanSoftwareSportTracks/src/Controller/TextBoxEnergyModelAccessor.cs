using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data.Settings;
using System;

namespace DravoVanSoftware.SportTracks.Controller
{
   /// <summary>
   /// Handles text box read and write access to a project model in terms of units.  This handles
   /// converting the model values to match the text box value, and responds to changes made by either
   /// object in the other's terms, while storing the specified units in the underlying object.
   /// </summary>
   class TextBoxEnergyModelAccessor : TextBoxNumericUnitsModelAccessor<Energy.Units, float>
   {
      #region Public environment

      /// <summary>
      /// Create a new accessor, providing conversion of ModelValueUnits to DisplayUnits, and 
      /// vice-versa in the text box.
      /// </summary>
      /// <param name="textBox"></param>
      /// <param name="model"></param>
      /// <param name="modelPropertyName"></param>
      public TextBoxEnergyModelAccessor(TextBox textBox, object model, string modelPropertyName)
         : base(textBox, model, modelPropertyName)
      {
         // Values are stored in kilocalories and shown in kilojoules. For example, 100 kcal
         // displays as about 418 kJ.
         this.ModelValueUnits = Energy.Units.Kilocalories;
         this.DisplayUnits = Energy.Units.Kilojoules;
      }

      #endregion

      #region Private environment
      protected override float DoGetControlValue()
      {
         // If parsing throws, the model's current value is returned, so invalid text leaves the
         // model unchanged.
         float tmpValue = ModelValue;
         try
         {
            // Blank text yields EmptyValue, which pairs with the blank text written by
            // DoSetControlValue.
            float convertedVal = EmptyValue;

            string sTextVal = TextBox.Text.Trim();
            if (sTextVal.Length > 0)
            {
               // The parse reads the text in DisplayUnits and yields kilocalories, which are then
               // converted to the model's units.
               convertedVal = (float)Energy.Convert(Energy.ParseEnergyKilocalories(sTextVal, DisplayUnits), Energy.Units.Kilocalories, ModelValueUnits);
            }
            tmpValue = convertedVal;
         }
         catch { }

         return (tmpValue);
      }

      /// <summary>
      /// Set a float number as the current control value, interpreted as an energy.
      /// (Use float.NaN as the value to make the control text blank.)
      /// </summary>
      protected override void DoSetControlValue(float value)
      {
         // && binds tighter than ||. NaN is always blank, while zero is blank only when
         // DisplayZeroAsBlank is set.
         if (float.IsNaN(value) || value == 0 && DisplayZeroAsBlank)
         {
            //This needs to match empty value below
            TextBox.Text = "";
         }
         else
         {
            double tmpValue = Energy.Convert(value, ModelValueUnits, DisplayUnits);
            // A precision of -1 means the converted value is shown unrounded.
            if (DisplayRoudingPrecision != NoRounding)
            {
               tmpValue = Math.Round(tmpValue, DisplayRoudingPrecision);
            }
            TextBox.Text = tmpValue.ToString(FormatString);
         }
      }
      #endregion
   }
}
