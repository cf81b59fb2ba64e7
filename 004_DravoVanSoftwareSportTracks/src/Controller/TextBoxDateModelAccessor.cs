/*
 * Binds a DateTime model property to a text box. It writes the value as a short date and parses
 * typed text back, converting between UTC and local time when LocalTime is on. The constructor
 * makes updates happen on validation. The calendar popup writes its pick straight to the model and
 * then refreshes the box. A configurable EmptyValue stands for a blank box in both directions.
 */
using System;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Controller
{
   /// <summary>
   /// Model accessor for displaying a DateTime in a TextBox.
   /// Provides support for converting a DateTime value (in UTC) to a DateTime in local time.
   /// </summary>
   internal class TextBoxDateModelAccessor: TextBoxModelAccessor<DateTime>
   {
      public TextBoxDateModelAccessor(DravoVanSoftware.Common.Visuals.TextBox textBox, object model, string modelPropertyName)
         : base(textBox, model, modelPropertyName)
      {
         UpdateStyle = UpdateStyleType.Validated;
      }

      public bool LocalTime
      {
         get { return localTime; }
         set { localTime = value; }
      }
      public bool localTime = true;

      public DateTime EmptyValue
      {
         get { return emptyValue; }
         set { emptyValue = value; }
      }
      private DateTime emptyValue = DateTime.MinValue;


      public void SelectFromCalendar(ITheme theme, DayOfWeek startOfWeek)
      {
         // Without a model there is no value to edit, so no popup opens.
         if (Model == null)
            return;

         ControlUtils.OpenCalendarPopup(theme, startOfWeek, TextBox, ModelValue, localTime,
            delegate(DateTime selectedDate)
            {
               // The MinValue sentinel is passed through unconverted, so it is not shifted by the
               // time-zone offset.
               if (selectedDate != DateTime.MinValue && localTime)
                  selectedDate = selectedDate.ToUniversalTime();
               
               ModelValue = selectedDate;
               UpdateControl();
            });
      }

      protected override DateTime DoGetControlValue()
      {
         return ToDateTime(TextBox.Text);
      }

      protected override void DoSetControlValue(DateTime value)
      {
         TextBox.Text = ToString(value);
      }

      protected virtual DateTime ToDateTime(string value)
      {
         if (value == null)
            return emptyValue;
         value = value.Trim();
         if (value.Length == 0)
            return emptyValue;
         try
         {
            DateTime date = DateTime.Parse(value);
            if (localTime)
               date = date.ToUniversalTime();
            return date;
         }
         catch
         {
         }
         // Text that fails to parse returns the current model value, so an invalid entry leaves
         // the model as it was.
         return ModelValue;
      }

      protected virtual string ToString(DateTime value)
      {
         // The comparison runs before any conversion, so with the default MinValue an unset date
         // shows as an empty box.
         if (value == emptyValue)
            return "";
         if (localTime)
            value = value.ToLocalTime();
         // Only the date part is shown, so a round trip through the box resets the time to local
         // midnight.
         return value.ToShortDateString();
      }

   }
}
