/*
 * Binds a Color property of a model to a color selector for the red, green and blue parts and to
 * an optional text box that holds the alpha as a percentage. Picking a color in the selector
 * replaces the model's RGB but keeps its alpha. Validating the text box replaces the model's alpha
 * but keeps its RGB, then rewrites the box from the model. Pushing the model into the controls
 * gives the selector a fully opaque copy and the box the alpha as percent text. While the base
 * class reports it is updating the controls, both handlers return early, so that push does not
 * write back into the model.
 */
using System;
using System.Drawing;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Controller
{
    class ColorSelectorAccessor : ControlModelAccessor<Color>
    {
        private ColorSelector colorSelector;
        private TextBox alphaPercentTextBox;

        public ColorSelectorAccessor(ColorSelector colorSelector, object model, string modelPropertyName) :
            this(colorSelector, null, model, modelPropertyName)
        {
        }
        
        /// <summary>
        /// Used as the alpha only when there is no text box. 255 is fully opaque.
        /// </summary>
        private int defaultAlpha = 255;
        public int DefaultAlpha
        {
            get { return defaultAlpha; }
            set { defaultAlpha = value; }
        }
        
        public ColorSelectorAccessor(ColorSelector colorSelector, TextBox alphaPercentTextBox, object model, string modelPropertyName) :
            base(model, modelPropertyName)
        {
            this.colorSelector = colorSelector;
            this.alphaPercentTextBox = alphaPercentTextBox;
            colorSelector.SelectedChanged += OnColorSelectorSelectedChanged;
            // Unhooking on Disposed stops a disposed selector from holding on to this accessor
            // through its event.
            colorSelector.Disposed += delegate { colorSelector.SelectedChanged -= OnColorSelectorSelectedChanged; };
            if (alphaPercentTextBox != null)
            {
                alphaPercentTextBox.Validated += OnAlphaPercentTextBoxValidated;
                alphaPercentTextBox.Disposed += delegate { alphaPercentTextBox.Validated -= OnAlphaPercentTextBoxValidated; };
            }
        }
        
        protected override Color DoGetControlValue()
        {
            // Without a selection the model's RGB is kept. The alpha comes from the text box, or
            // from defaultAlpha when there is none.
            return Color.FromArgb(ControlAlphaValue,
                colorSelector.Selected.IsEmpty ? ModelValue : colorSelector.Selected);
        }

        protected override void DoSetControlValue(Color value)
        {
            // Alpha is forced to 255 because the selector shows only the RGB part. The real alpha
            // goes to the text box.
            colorSelector.Selected = Color.FromArgb(255, value);
            if (alphaPercentTextBox != null)
            {
                alphaPercentTextBox.Text = ColorAlphaPercentText(value);
            }
        }

        protected virtual void OnColorSelectorSelectedChanged(object sender, EventArgs e)
        {
            if (IsUpdatingControl)
            {
                return;
            }
            // Keeps the model's alpha. For example, a model with A=128 and a red pick gives ARGB
            // (128,255,0,0).
            ModelValue = Color.FromArgb(ModelValue.A, ControlColorValue);
        }
        
        protected virtual void OnAlphaPercentTextBoxValidated(object sender, EventArgs e)
        {
            if (IsUpdatingControl)
            {
                return;
            }
            ModelValue = Color.FromArgb(ControlAlphaValue, ModelValue);
            // Need to update the control with the parsed value, in case user typed it in wrong.
            UpdateControl();
        }

        /// <summary>
        /// Returns the Alpha value (integer from 0-255, inclusive) from the alphaPercentTextBox.
        /// </summary>
        private int ControlAlphaValue
        {
            get
            {
                if (alphaPercentTextBox != null)
                {
                    return ParseAlphaPercentText(alphaPercentTextBox.Text, ModelValue);
                }
                return defaultAlpha;
            }
        }

        /// <summary>
        /// Returns the RGB values from the colorSelector.  If nothing is selected, will return the existing
        /// RGB values.
        /// </summary>
        private Color ControlColorValue
        {
            get
            {
                if (!colorSelector.Selected.IsEmpty)
                {
                    return colorSelector.Selected;
                }
                return ModelValue;
            }
        }

        private int ParseAlphaPercentText(string text, Color defaultVal)
        {
            // The fallback is the model's alpha as a 0–1 fraction. The parsed fraction is scaled
            // by 255 and truncated, so 0.5 gives 127.
            double percentAlpha = TextUtils.ParsePercentText(text, defaultVal.A / 255f, 0, 0.1, 1d);
            return (int)(percentAlpha * 255);
        }

        private string ColorAlphaPercentText(Color color)
        {
            // Dividing by 2.55 turns 0–255 into 0–100. For example, A=128 becomes about 50.2
            // before ToPercentText formats it.
            return TextUtils.ToPercentText(color.A / 2.55f, 0);
        }
    }
}
