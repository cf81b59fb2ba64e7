using System;

using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Controller
{
    /// <summary>
    /// Handles exchanging data between a textbox, which contains
    /// a single directory path, and some model object that is string property.
    /// In addition, supports limited pop-up directory selector.
    /// </summary>
    class TextBoxDirectoryModelAccessor : TextBoxStringModelAccessor
    {
        public TextBoxDirectoryModelAccessor(TextBox textBox, Object model, string modelPropertyName)
            :base(textBox, model, modelPropertyName)
        {
        }

        /// <summary>
        /// Does nothing when no model is bound. The model is written before UpdateControl so the
        /// text box shows the newly chosen path.
        /// </summary>
        public void SelectFromList(ITheme theme)
        {
            if (Model == null)
            {
                return;
            }

            ControlUtils.OpenDirectoryTreePopup(theme, TextBox, ModelValue, delegate(string selectedValue)
            {
                ModelValue = selectedValue;
                UpdateControl();
            });
        }
    }
}
