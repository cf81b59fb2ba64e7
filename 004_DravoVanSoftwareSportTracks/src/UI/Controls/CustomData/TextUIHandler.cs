/*
 * Provides the UI for a plain-text custom data field: an options page, a text box editor, and the
 * text shown for single items and for grouped rows in lists. CreateEditorControl builds the text
 * box from the field's options and stores an EditorController in its Tag. SetEditorObject later
 * finds that controller through the Tag and points it at a value collection. The controller stores
 * empty text as null. Its drop-down button offers the distinct values already used by logbook
 * objects of the field's type, as a flat list or as a hierarchy. How a group row's text is chosen
 * depends on the field's aggregation mode.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness.CustomData;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Views.LogbookProperties.DataTypePages;
using Resources = DravoVanSoftware.SportTracks.Properties.Resources;

#endregion

namespace DravoVanSoftware.SportTracks.UI.Controls.CustomData
{
	internal class TextUIHandler : CustomDataTypeUI.IUIHandler
	{
        #region CustomDataTypeUI.IUIHandler Members

        public IDetailPage CreateOptionsPageControl(DravoVanSoftware.Common.Visuals.ISelectionProvider selectionProvider)
        {
            // The selection provider is set through an object initializer right after the page is
            // constructed.
            return new TextOptionsPage() { SelectionProvider = selectionProvider };
        }

        /// <summary>
        /// Create a custom data editor control (can be as simple as a TextBox control), 
        /// that manages the IO with the value collection object. 
        /// </summary>
        /// <param name="fieldDefinition"></param>
        /// <returns></returns>
        public System.Windows.Forms.Control CreateEditorControl(ICustomDataFieldDefinition fieldDefinition)
        {
            // The options are parsed again from the field definition's stored option data on every
            // call.
            TextOptionsPage.TextDataTypeOptions options = new TextOptionsPage.TextDataTypeOptions(fieldDefinition.Options);
            DravoVanSoftware.Common.Visuals.TextBox control = new DravoVanSoftware.Common.Visuals.TextBox();
            control.Margin = new Padding(0, 0, 0, 3);
            control.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            int lines = 1;
            if (options.Multiline)
            {
                control.Multiline = true;
                lines = Math.Min(options.Lines, 10); // Do NOT allow more than 10 lines since the TA datagrid may not allow this!
            }
            else
            {
                // Only single-line boxes get the drop-down button that opens the value picker.
                control.ButtonImage = Resources.Image_12_MenuCascadeArrowDown;
            }

            // Each line is 19 pixels high. A single-line box is 19, a 4-line box is 76, and a
            // request for 25 lines is capped at 10, giving 190.
            control.Height = lines * 19;

            // The controller is kept in Tag so that SetEditorObject can find it later from the
            // control alone.
            control.Tag = new EditorController(fieldDefinition, control);
            return control;
        }

        /// <summary>
        /// Update the editor control with a new custom data object value.
        /// </summary>
        /// <param name="fieldDefinition"></param>
        /// <param name="control"></param>
        /// <param name="valueCollection"></param>
        public void SetEditorObject(ICustomDataFieldDefinition fieldDefinition, System.Windows.Forms.Control control, ICustomDataValueCollection valueCollection)
        {
            // A control that carries no EditorController in its Tag is left unchanged.
            EditorController controller = control.Tag as EditorController;
            if (controller != null)
                controller.SetEditorObject(valueCollection);
        }
        #endregion

        #region CustomDataTypeUI.IListColumnUIHandler Members

        public int ListDefaultWidth(ICustomDataFieldDefinition fieldDefinition)
        {
            return 100;
        }

        public StringAlignment ListDefaultTextAlign(ICustomDataFieldDefinition fieldDefinition)
        {
            return StringAlignment.Near;
        }

        public string ListItemText(ICustomDataFieldDefinition fieldDefinition, ICustomDataValueCollection item, bool clipboardFormat)
        {
            // A stored value that is not a string shows as null.
            return item.GetCustomDataValue(fieldDefinition) as string;
        }

        public string ListGroupText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items, bool clipboardFormat) 
        {
            switch (fieldDefinition.GroupAggregation)
            {
                case CustomDataFieldGroupAggregation.AggregationType.SameOrMultipleValues:
                    return ListGroupSameOrMultipleText(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.FirstValue:
                    return ListGroupFirstText(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.LastValue:
                    return ListGroupLastText(fieldDefinition, items);
                default:
                    // Aggregation types with no case here show empty text.
                    return "";
            }
        }

        /// <summary>
        /// Skips null and empty values. For "Red", "", "Red" the result is "Red". For "Red", "Blue"
        /// it returns the localized multiple label in parentheses as soon as the second value
        /// differs. If every value is empty, the result is "".
        /// </summary>
        private string ListGroupSameOrMultipleText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            string result = "";
            foreach (ICustomDataValueCollection collection in items)
            {
                string val = collection.GetCustomDataValue(fieldDefinition) as string;
                if (result.Length > 0 && val != null && val.Length > 0 && val != result)
                    return string.Format("({0})", CommonResources.Text.LabelMultiple);
                if (val != null && val.Length > 0)
                    result = val;
            }

            return result;
        }

        /// <summary>
        /// Keeps the value of the item with the earliest date. Items with a null value or an unset
        /// (MinValue) date are skipped, but empty strings are kept. Because the test is strict,
        /// ties keep the first item seen. For items A at t2 and B at t1, where t1 &lt; t2, the
        /// result is B.
        /// </summary>
        private string ListGroupFirstText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            string result = "";
            DateTime resultTime = DateTime.MinValue;
            foreach (ICustomDataValueCollection collection in items)
            {
                string val = collection.GetCustomDataValue(fieldDefinition) as string;
                if (val == null) continue;

                DateTime time = CustomDataFieldDefinition.ItemDate(collection);
                if (time == DateTime.MinValue) continue;
                if (resultTime == DateTime.MinValue || time < resultTime)
                {
                    result = val;
                    resultTime = time;
                }
            }

            return result;
        }

        /// <summary>
        /// Mirror of ListGroupFirstText, but the latest date wins. For items A at t2 and B at t1,
        /// where t1 &lt; t2, the result is A.
        /// </summary>
        private string ListGroupLastText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            string result = "";
            DateTime resultTime = DateTime.MinValue;
            foreach (ICustomDataValueCollection collection in items)
            {
                string val = collection.GetCustomDataValue(fieldDefinition) as string;
                if (val == null) continue;

                DateTime time = CustomDataFieldDefinition.ItemDate(collection);
                if (time == DateTime.MinValue) continue;
                if (resultTime == DateTime.MinValue || time > resultTime)
                {
                    result = val;
                    resultTime = time;
                }
            }

            return result;
        }
        #endregion

        private class EditorController : TextBoxEditorControllerBase<string, TextBoxStringModelAccessor>
        {
            public EditorController(ICustomDataFieldDefinition fieldDefinition, DravoVanSoftware.Common.Visuals.TextBox textBox) 
                : base(fieldDefinition, textBox)
            {
                // The string matches the name of the ModelValue property below, so keep the two in
                // step.
                ModelAccessor = new TextBoxStringModelAccessor(textBox, this, "ModelValue");
                textBox.ButtonClick += new EventHandler(OnTextBoxButtonClick);
            }

            private void OnTextBoxButtonClick(object sender, EventArgs e)
            {
                // With no bound collection or no logbook, there is nothing to read values from, so
                // the click does nothing.
                if (ValueCollection == null || Logbook == null) return;
                // Values are compared without regard to case.
                IList<string> items = GetUniqueValues(CustomDataFieldDefinition.ObjectsForType(Logbook, FieldDefinition.ObjectType), false);
                TextOptionsPage.TextDataTypeOptions options = new TextOptionsPage.TextDataTypeOptions(FieldDefinition.Options);
                if (options.Hierarchy)
                    ModelAccessor.SelectFromHierarchyTree(Theme, items, options.HierarchyChar);
                else
                    ModelAccessor.SelectFromList(Theme, items);
            }

            public override string ModelValue
            {
                get { return CustomDataValue as string; }
                // Clearing the text stores null rather than an empty string, so the field then
                // holds no value.
                set { CustomDataValue = (value.Length > 0) ? value : null; }
            }

            /// <summary>
            /// Trims each value and skips empty ones. When caseSensitive is false, values are keyed
            /// by their lowercase form and the first spelling seen is kept. For "Bike", " bike ",
            /// "Run" the keys are "bike" and "run", and the result is "Bike", "Run".
            /// </summary>
            private IList<string> GetUniqueValues(System.Collections.IEnumerable items, bool caseSensitive)
            {
                SortedList<string, string> uniqueValues = new SortedList<string, string>();

                foreach (ICustomDataValueCollection value in items)
                {
                    string strValue = value.GetCustomDataValue(FieldDefinition) as string;
                    if (strValue == null) continue;
                    strValue = strValue.Trim();
                    if (strValue.Length == 0) continue;

                    string uniqueStr = (caseSensitive) ? strValue : strValue.ToLower();
                    if (!uniqueValues.ContainsKey(uniqueStr))
                        uniqueValues.Add(uniqueStr, strValue);
                }

                // The values come back ordered by their keys, because SortedList keeps its keys
                // sorted.
                return uniqueValues.Values;
            }
        }
    }

}
