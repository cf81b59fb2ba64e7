/*
 * Binds a text box to a TimeSpan model property, using the shared Time helpers to parse and format
 * the text and pushing changes on validation.
 */
using System;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Controller
{
    internal class TextBoxTimeSpanModelAccessor :
        TextBoxModelAccessor<TimeSpan>
    {
        private bool allowNegativeTimeEntry;

        public TextBoxTimeSpanModelAccessor(TextBox textBox,
            object model, string propertyName)
            : base(textBox, model, propertyName)
        {
            UpdateStyle = UpdateStyleType.Validated;
        }

        public bool AllowNegativeTimeEntry
        {
            get
            {
                return allowNegativeTimeEntry;
            }
            set
            {
                allowNegativeTimeEntry = value;
            }
        }

        /// <summary>
        /// The flag is inverted before it reaches the parser; since it defaults to false, the
        /// parser receives true unless negative entry is enabled. Parse errors are not caught here.
        /// </summary>
        protected override TimeSpan DoGetControlValue()
        {
            return Time.ParseTimeSpan(TextBox.Text, !AllowNegativeTimeEntry);
        }

        protected override void DoSetControlValue(TimeSpan value)
        {
            TextBox.Text = Time.ToString(value);
        }
    }
}
