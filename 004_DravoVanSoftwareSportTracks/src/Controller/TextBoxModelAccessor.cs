/*
 * Binds a text box to one property of a model object through the ControlModelAccessor base class.
 * It also adds a float variant that parses, bounds and formats the text. The generic accessor
 * listens to the box's TextChanged and Validated events. Depending on UpdateStyle, it calls
 * OnControlValueChanged on every text change or only after validation, and it ignores boxes that
 * are read-only or disabled. A textEdited flag is cleared each time UpdateControl refills the box,
 * so validating a box the user never touched does not write back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Controller
{
   #region class TextBoxModelAccessor
   internal abstract class TextBoxModelAccessor<PropertyType> : ControlModelAccessor<PropertyType>
   {
      /// <summary>
      /// Picks when typed text reaches the base class: TextChanged on every change of the text,
      /// Validated only once the box has passed validation.
      /// </summary>
      public enum UpdateStyleType
      {
         TextChanged,
         Validated
      }

      #region Properties
      public UpdateStyleType UpdateStyle
      {
         get { return updateStyle; }
         set { updateStyle = value; }
      }

      protected DravoVanSoftware.Common.Visuals.TextBox TextBox
      {
         get { return textBox; }
      }
      #endregion

      #region Constructors
      public TextBoxModelAccessor(DravoVanSoftware.Common.Visuals.TextBox textBox, object model, string modelPropertyName)
         : base(model, modelPropertyName)
      {
         this.textBox = textBox;

         // Both handlers are removed again in the Disposed handler, so the box stops holding
         // references to this accessor once it is disposed.
         textBox.TextChanged += new EventHandler(OnTextBoxTextChanged);
         textBox.Validated += new EventHandler(OnTextBoxValidated);
         textBox.Disposed += new EventHandler(
            delegate(object sender, EventArgs e)
            {
               textBox.TextChanged -= new EventHandler(OnTextBoxTextChanged);
               textBox.Validated -= new EventHandler(OnTextBoxValidated);
            }
         );
      }
      #endregion

      private void OnTextBoxTextChanged(object sender, EventArgs e)
      {
         // Text set on a read-only or disabled box neither marks an edit nor triggers an update.
         if (textBox.ReadOnly || !textBox.Enabled) return;
         // Text changes made while the base class reports IsUpdatingControl are not counted as
         // user edits.
         if (!IsUpdatingControl) textEdited = true;

         if (updateStyle == UpdateStyleType.TextChanged)
            OnControlValueChanged();
      }

      public override void UpdateControl()
      {
         base.UpdateControl();
         // The box now shows the model's value again, so any earlier edit is forgotten; this runs
         // after the base call has written the text.
         textEdited = false;
      }

      private void OnTextBoxValidated(object sender, EventArgs e)
      {
         if (textBox.ReadOnly || !textBox.Enabled) return;

         // Only text typed since the box was filled is written: a form closing under Mono
         // validates every box, and an untouched one must leave the model as it is.
         if (updateStyle == UpdateStyleType.Validated && textEdited)
            OnControlValueChanged();

         // Refilling after validation replaces the typed text with the model's value in this
         // accessor's format, and it clears textEdited.
         UpdateControl();
      }

      private DravoVanSoftware.Common.Visuals.TextBox textBox;
      private UpdateStyleType updateStyle = UpdateStyleType.TextChanged;
      private bool textEdited;
   }
   #endregion
   
   #region class TextBoxFloatModelAccessor
   internal class TextBoxFloatModelAccessor
     : TextBoxModelAccessor<float>
   {
      public TextBoxFloatModelAccessor(DravoVanSoftware.Common.Visuals.TextBox textBox, object model, string modelPropertyName)
         : base(textBox, model, modelPropertyName)
      {
         // The float accessor defaults to Validated, so parsing and bounds checks run once the box
         // is left, not on each keystroke.
         this.UpdateStyle = UpdateStyleType.Validated;
      }

      #region Properties
      public bool DisplayEmptyAsBlank
      {
         get 
         { 
            return displayEmptyAsBlank; 
         }
         set 
         { 
            // The box is redisplayed only when the value actually changes; setting the same value
            // again does nothing.
            if (displayEmptyAsBlank != value )
            { 
               displayEmptyAsBlank = value; 

               UpdateControl();
            }
         }
      }

      /// <summary>
      /// ToFloat returns this for blank text, and ToString treats it as the empty value; it is NaN
      /// by default.
      /// </summary>
      public float EmptyValue
      {
         get { return emptyValue; }
         set { emptyValue = value;}
      }

      /// <summary>
      /// A NaN bound, which is the default, is not checked at all.
      /// </summary>
      public float MinimumValue
      {
         get { return minimumValue; }
         set { minimumValue = value; }
      }

      public float MaximumValue
      {
         get { return maximumValue; }
         set { maximumValue = value; }
      }

      public MinMaxValueViolationTypes MinMaxValueViolation
      {
         get { return minMaxValueViolation; }
         set { minMaxValueViolation = value; }
      }

      /// <summary>
      /// The string is passed to float.ToString, where the default empty string gives the general
      /// format; a change refreshes the box.
      /// </summary>
      public string FormatString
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
      #endregion

      protected override float DoGetControlValue()
      {
         return ToFloat(TextBox.Text);
      }

      protected override void DoSetControlValue(float value)
      {
         TextBox.Text = ToString(value);
      }

      /// <summary>
      /// Null, empty or whitespace-only text maps straight to EmptyValue without any bounds check,
      /// and text that cannot be parsed gives ModelValue.
      /// </summary>
      protected virtual float ToFloat(string value)
      {
         if (value == null) return emptyValue;

         value = value.Trim();
         
         if (value.Length == 0)
            return emptyValue;

         try
         {            
            // The number is parsed as a double using the current culture and then narrowed to
            // float.
            var f = (float) double.Parse(value);

            // Example with MinimumValue 0.25 and input "0.1": ModelValue returns the current model
            // value, MinMaxValue returns 0.25, and EmptyValue returns EmptyValue.
            switch (minMaxValueViolation)
            {
               case MinMaxValueViolationTypes.ModelValue:
                  if ((!float.IsNaN(minimumValue) && f < minimumValue) ||
                      (!float.IsNaN(maximumValue) && f > maximumValue))
                     f = ModelValue;
                  break;

               case MinMaxValueViolationTypes.MinMaxValue:
                  if (!float.IsNaN(minimumValue) && f < minimumValue)
                     f = minimumValue;
                  if (!float.IsNaN(maximumValue) && f > maximumValue)
                     f = maximumValue;
                  break;

               case MinMaxValueViolationTypes.EmptyValue:
                  // Each bound is tested on its own here, but breaking either one gives
                  // EmptyValue.
                  if ((!float.IsNaN(minimumValue) && f < minimumValue))
                     f = emptyValue;
                  if ((!float.IsNaN(maximumValue) && f > maximumValue))
                     f = emptyValue;
                  break;
            }

            return f;
         }
         catch (Exception)
         {
         }

         return ModelValue;
      }

      protected virtual string ToString(float value)
      {
         // With the defaults (EmptyValue NaN, DisplayEmptyAsBlank true), a NaN value shows as a
         // blank box, and ToFloat reads a blank box back as NaN.
         if (displayEmptyAsBlank && IsEmptyValue(value))
            return "";
         else
            return value.ToString(formatString);
      }

      protected virtual bool IsEmptyValue(float value)
      {
         // NaN never equals itself, so a NaN empty value needs its own test; for example, with
         // EmptyValue 0 the value 0 counts as empty but NaN does not.
         return (float.IsNaN(emptyValue) && float.IsNaN(value)) ||
                (!float.IsNaN(emptyValue) && emptyValue == value);
      }

      /// <summary>
      /// These are the ways ToFloat can treat a parsed number that falls outside the minimum and
      /// maximum.
      /// </summary>
      public enum MinMaxValueViolationTypes
      {
         ModelValue,
         MinMaxValue,
         EmptyValue
      }

      #region Member data
      private float emptyValue = float.NaN;
      private bool displayEmptyAsBlank = true;
      private float minimumValue = float.NaN;
      private float maximumValue = float.NaN;
      private MinMaxValueViolationTypes minMaxValueViolation = MinMaxValueViolationTypes.MinMaxValue;
      private string formatString = "";
      #endregion
   }
   #endregion
}
