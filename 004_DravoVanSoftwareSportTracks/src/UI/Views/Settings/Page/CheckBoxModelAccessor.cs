using System;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Controller;

namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page
{
    /// <summary>
    /// Shows a bool property of the model as a check box and writes it back as soon as the box
    /// is checked or cleared.
    /// </summary>
    internal class CheckBoxModelAccessor : ControlModelAccessor<bool>
    {
        private CheckBox checkBox;

        public CheckBoxModelAccessor(CheckBox checkBox, object model, string modelPropertyName)
            : base(model, modelPropertyName)
        {
            this.checkBox = checkBox;
            checkBox.CheckedChanged += delegate(object sender, EventArgs e) { OnControlValueChanged(); };
        }

        protected override bool DoGetControlValue()
        {
            return checkBox.Checked;
        }

        protected override void DoSetControlValue(bool value)
        {
            checkBox.Checked = value;
        }
    }
}
