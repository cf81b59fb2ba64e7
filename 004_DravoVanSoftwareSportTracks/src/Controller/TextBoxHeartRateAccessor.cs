using System;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.Controller
{
    /// <summary>
    /// Maps a heart rate in bpm to a text box, formatted through the logbook athlete and the chosen
    /// percent type.
    /// </summary>
    class TextBoxHeartRateAccessor : TextBoxModelAccessor<float>
    {
        /// <summary>
        /// The Logbook whose athlete this Accessor uses to format the heart rate.
        /// </summary>
        ILogbook logbook;

        /// <summary>
        /// The HR type to convert the value to.
        /// </summary>
        HeartRate.PercentTypes heartRatePercentType;

        #region Public Properties

        public DravoVanSoftware.Common.Data.Fitness.ILogbook Logbook
        {
            set
            {
                logbook = value;
               /// Immediately update the control with the new Logbook-based value.
                UpdateControl();
            }
        }

        public DravoVanSoftware.Common.Data.Fitness.HeartRate.PercentTypes HeartRatePercentType
        {
            get
            {
                return heartRatePercentType;
            }

            set
            {
                if (heartRatePercentType != value)
                {
                    heartRatePercentType = value;
                    UpdateControl();
                }
            }
        }

        #endregion

        public TextBoxHeartRateAccessor(TextBox textBox, object model, string propertyName)
            : base(textBox, model, propertyName)
        {
            // The model is written only on validation, so partial text typed while editing is not
            // parsed.
            UpdateStyle = UpdateStyleType.Validated;

            TextBox.GotFocus += new EventHandler(TextBox_GotFocus);
            // Unhooks the focus handler when the text box is disposed.
            TextBox.Disposed += delegate(object sender, EventArgs e)
                { TextBox.GotFocus -= new EventHandler(TextBox_GotFocus); };
        }

        protected override float DoGetControlValue()
        {
            float newBpm = float.NaN;

            string text = TextBox.Text.Trim();
            if (text.Length > 0)
            {
                // Negative input is clamped to zero; text that cannot be parsed keeps the model value.
                float parsedBpm;
                newBpm = float.TryParse(text, out parsedBpm) ? Math.Max(0, parsedBpm) : ModelValue;
            }

            return newBpm;
        }

        protected override void DoSetControlValue(float value)
        {
            RefreshTextBoxText(this.HeartRatePercentType, value);
        }

        #region Private Members

        /// <summary>
        /// When the text box gets focus, show more detail.
        /// </summary>
        private void TextBox_GotFocus(object sender, EventArgs e)
        {
            // Read-only or disabled boxes keep the configured format, since they cannot be edited.
            if (TextBox.ReadOnly || !TextBox.Enabled)
            {
                return;
            }

            // UseCurrent shows the detailed format while editing, whatever HeartRatePercentType is
            // set to.
            RefreshTextBoxText(HeartRate.PercentTypes.UseCurrent, ModelValue);
        }

        private void RefreshTextBoxText(HeartRate.PercentTypes heartRatePercentType, float value)
        {
            TextBox.Text = HeartRate.ToString(value, this.LogbookAthlete, heartRatePercentType, false, true);
        }

        /// <summary>
        /// The athlete (null if none) of the Logbook this accessor uses.
        /// </summary>
        private IAthlete LogbookAthlete
        {
            get
            {
                // Without a logbook the value is formatted with a null athlete.
                if(logbook == null)
                    return null;
                return logbook.Athlete;
            }
        }

        #endregion
    }
}
