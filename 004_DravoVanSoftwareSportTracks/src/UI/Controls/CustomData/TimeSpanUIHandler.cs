/*
 * Provides the grid, chart and editor behaviour for custom data fields that hold time spans.
 * CreateEditorControl builds a text box and stores an EditorController in its Tag, and
 * SetEditorObject later finds that controller through the Tag to load a value collection. The
 * EditorController's ModelAccessor converts between the box's text and the nullable TimeSpan
 * value. For grouped rows, ChartValue and ListGroupText dispatch on the field's GroupAggregation
 * to the same numeric helpers, which work in seconds. Each text variant recomputes the number and
 * formats it back into a TimeSpan string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness.CustomData;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.UI.Views.LogbookProperties.DataTypePages;

namespace DravoVanSoftware.SportTracks.UI.Controls.CustomData
{
    /// <summary>
    /// A TimeSpanUIHandler is used by the custom data system as one of several UI handlers for a specific data type.
    /// This handler is for the datatype of time spans.
    /// </summary>
    internal class TimeSpanUIHandler : CustomDataTypeUI.IUIHandler
    {
        /// <summary>
        /// Returns a fresh options page with the caller's selection provider assigned; the handler
        /// itself keeps no state between calls.
        /// </summary>
        public IDetailPage CreateOptionsPageControl(ISelectionProvider selectionProvider)
        {
            return new TimeSpanOptionsPage() { SelectionProvider = selectionProvider };
        }

        public System.Windows.Forms.Control CreateEditorControl(ICustomDataFieldDefinition fieldDefinition)
        {
            // The box is anchored left and right so its width follows the container, with a
            // 3-pixel bottom margin and a fixed height of 19.
            TextBox ltextBox = new Common.Visuals.TextBox();
            ltextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            ltextBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                | System.Windows.Forms.AnchorStyles.Right));
            ltextBox.Height = 19;

            // The Tag is the only link from the control back to its controller, and
            // SetEditorObject depends on it. Constructing the controller also creates the
            // ModelAccessor that binds the box text to ModelValue.
            ltextBox.Tag = new EditorController(fieldDefinition, ltextBox);
            return ltextBox;
        }

        public void SetEditorObject(ICustomDataFieldDefinition fieldDefinition, System.Windows.Forms.Control control, ICustomDataValueCollection valueCollection)
        {
            // Controls whose Tag is not an EditorController are ignored, so the call does nothing
            // for controls that CreateEditorControl did not build.
            if (!(control.Tag is EditorController))
                return;
            EditorController ltextboxController = control.Tag as EditorController;
            ltextboxController.SetEditorObject(valueCollection);
        }

        /// <summary>
        /// The default list column width is a fixed 80, whatever the field definition.
        /// </summary>
        public int ListDefaultWidth(ICustomDataFieldDefinition fieldDefinition)
        {
            return 80;
        }

        /// <summary>
        /// Far alignment right-aligns time values in list columns under a left-to-right layout.
        /// </summary>
        public StringAlignment ListDefaultTextAlign(ICustomDataFieldDefinition fieldDefinition)
        {
            return StringAlignment.Far;
        }

        /// <summary>
        /// This goes through the same formatter as the editor, so list cells and the editor show
        /// values in the same time format; clipboardFormat has no effect.
        /// </summary>
        public string ListItemText(ICustomDataFieldDefinition fieldDefinition, ICustomDataValueCollection item, bool clipboardFormat)
        {
            return ModelAccessor.ValueAsString(fieldDefinition, item);
        }

        /// <summary>
        /// The result is in seconds for every aggregation except Count, which returns the number of
        /// items holding a value. An unrecognised aggregation type yields NaN.
        /// </summary>
        public static double ChartValue(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            switch (fieldDefinition.GroupAggregation)
            {
                case CustomDataFieldGroupAggregation.AggregationType.Count: return ListGroupCount(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.Sum: return ListGroupSum(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.Min: return ListGroupMinimum(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.Max: return ListGroupMaximum(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.First: return ListGroupFirst(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.Last: return ListGroupLast(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.Average: return ListGroupAverage(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.TimeWeightedAverage: return ListGroupTimeWeightedAverage(fieldDefinition, items);
                default: return double.NaN;
            }
        }

        /// <summary>
        /// This is the text counterpart of ChartValue. Each branch recomputes the numeric result
        /// and formats it, and an unrecognised aggregation yields an empty string.
        /// </summary>
        public string ListGroupText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items, bool clipboardFormat)
        {
            switch (fieldDefinition.GroupAggregation)
            {
                case CustomDataFieldGroupAggregation.AggregationType.Count: return ListGroupCountText(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.Sum: return ListGroupSumText(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.Min: return ListGroupMinimumText(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.Max: return ListGroupMaximumText(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.First: return ListGroupFirstText(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.Last: return ListGroupLastText(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.Average: return ListGroupAverageText(fieldDefinition, items);
                case CustomDataFieldGroupAggregation.AggregationType.TimeWeightedAverage: return ListGroupTimeWeightedAverageText(fieldDefinition, items);
                default: return "";
            }
        }

        /// <summary>
        /// Counts items with any non-null value for the field and does not check that the value is
        /// a TimeSpan. For example, three items where one has no value gives 2.
        /// </summary>
        private static double ListGroupCount(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            int lCount = 0;
            foreach (ICustomDataValueCollection lValueCollection in items)
            {
                if (lValueCollection.GetCustomDataValue(fieldDefinition) != null)
                {
                    ++lCount;
                }
            }
            return lCount;
        }

        /// <summary>
        /// The sum starts at 0, so an empty group or one with no values returns 0 rather than NaN.
        /// For example, values of 90 s and 45 s sum to 135.
        /// </summary>
        private static double ListGroupSum(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            double lGroupValue = 0;

            foreach (ICustomDataValueCollection lValueCollection in items)
            {
                // The `as TimeSpan?` cast gives null both for a missing value and for a value of
                // another type, so both are skipped.
                TimeSpan? lValue = lValueCollection.GetCustomDataValue(fieldDefinition) as TimeSpan?;
                if (lValue != null)
                {
                    lGroupValue += lValue.Value.TotalSeconds;
                }
            }
            return lGroupValue;
        }

        private static double ListGroupMinimum(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // NaN marks that no value has been seen yet, and it stays NaN if no item has a value,
            // which the text helpers turn into an empty string.
            double lGroupValue = double.NaN;

            foreach (ICustomDataValueCollection lValueCollection in items)
            {
                TimeSpan? lValue = lValueCollection.GetCustomDataValue(fieldDefinition) as TimeSpan?;
                if (lValue != null)
                {
                    // The first value replaces the NaN sentinel. After that, only a strictly
                    // smaller value replaces it, so 120, 45, 90 seconds gives 45.
                    if (double.IsNaN(lGroupValue) || lValue.Value.TotalSeconds < lGroupValue)
                    {
                        lGroupValue = lValue.Value.TotalSeconds;
                    }
                }
            }
            return lGroupValue;
        }

        private static double ListGroupMaximum(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            double lGroupValue = double.NaN;

            foreach (ICustomDataValueCollection lValueCollection in items)
            {
                TimeSpan? lValue = lValueCollection.GetCustomDataValue(fieldDefinition) as TimeSpan?;
                if (lValue != null)
                {
                    // This mirrors the minimum: with 120, 45, 90 seconds the result stays at 120.
                    if (double.IsNaN(lGroupValue) || lValue.Value.TotalSeconds > lGroupValue)
                    {
                        lGroupValue = lValue.Value.TotalSeconds;
                    }
                }
            }
            return lGroupValue;
        }

        private static double ListGroupFirst(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // The result is the value of the item with the earliest ItemDate. DateTime.MinValue
            // serves as the "no date chosen yet" sentinel.
            double lGroupValue = double.NaN;
            DateTime lGroupTime = DateTime.MinValue;

            foreach (ICustomDataValueCollection lValueCollection in items)
            {
                TimeSpan? lValue = lValueCollection.GetCustomDataValue(fieldDefinition) as TimeSpan?;
                if (lValue != null)
                {
                    DateTime lDateTime = Data.CustomDataFieldDefinition.ItemDate(lValueCollection);
                    // Items that have a value but whose date comes back as MinValue are skipped
                    // entirely, so a group whose values all lack dates returns NaN.
                    if (lDateTime != DateTime.MinValue)
                    {
                        // The comparison is strict, so when two items share the earliest date, the
                        // one enumerated first wins.
                        if (lGroupTime == DateTime.MinValue || lDateTime < lGroupTime)
                        {
                            lGroupValue = lValue.Value.TotalSeconds;
                            lGroupTime = lDateTime;
                        }
                    }
                }
            }
            return lGroupValue;
        }

        private static double ListGroupLast(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // This is the reverse of First: it keeps the value with the latest ItemDate, skips
            // undated items and lets the first of equally latest items win.
            double lGroupValue = double.NaN;
            DateTime lGroupTime = DateTime.MinValue;

            foreach (ICustomDataValueCollection lValueCollection in items)
            {
                TimeSpan? lValue = lValueCollection.GetCustomDataValue(fieldDefinition) as TimeSpan?;
                if (lValue != null)
                {
                    DateTime lDateTime = Data.CustomDataFieldDefinition.ItemDate(lValueCollection);
                    if (lDateTime != DateTime.MinValue)
                    {
                        if (lGroupTime == DateTime.MinValue || lDateTime > lGroupTime)
                        {
                            lGroupValue = lValue.Value.TotalSeconds;
                            lGroupTime = lDateTime;
                        }
                    }
                }
            }
            return lGroupValue;
        }

        private static double ListGroupAverage(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // This is an unweighted mean of the items that have a value, e.g. 60 s and 120 s gives
            // 90 s.
            double lCount = 0;
            double lGroupValue = 0;

            foreach (ICustomDataValueCollection lValueCollection in items)
            {
                TimeSpan? lValue = lValueCollection.GetCustomDataValue(fieldDefinition) as TimeSpan?;
                if (lValue != null)
                {
                    ++lCount;
                    lGroupValue += lValue.Value.TotalSeconds;
                }
            }
            // With no values the count is 0, and returning NaN avoids dividing by zero and lets
            // the text helper show an empty string.
            if (lCount != 0)
            {
                return lGroupValue / lCount;
            }
            return double.NaN;
        }

        private static double ListGroupTimeWeightedAverage(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // Each value is weighted by ItemTimeWeight. For example, 60 s with weight 1 and 120 s
            // with weight 3 gives (60 + 360) / 4 = 105 s.
            double lWeight = 0;
            double lGroupValue = 0;

            foreach (ICustomDataValueCollection lValueCollection in items)
            {
                TimeSpan? lValue = lValueCollection.GetCustomDataValue(fieldDefinition) as TimeSpan?;
                if (lValue != null)
                {
                    double lWeightValue = Data.CustomDataFieldDefinition.ItemTimeWeight(lValueCollection);
                    // Items with zero weight are left out of both the numerator and the
                    // denominator, so they do not pull the average towards zero.
                    if (lWeightValue != 0)
                    {
                        lWeight += lWeightValue;
                        lGroupValue += (lWeightValue * lValue.Value.TotalSeconds);
                    }
                }
            }
            // If no item contributed any weight, the result is NaN instead of a division by zero.
            if (lWeight != 0)
            {
                return lGroupValue / lWeight;
            }
            return double.NaN;
        }

        private static string ListGroupCountText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // The count is never NaN, so no guard is needed. "N0" formats it as a whole number
            // with the current culture's group separators.
            return ((Int32)ListGroupCount(fieldDefinition, items)).ToString("N0");
        }

        private static string ListGroupSumText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // Because the sum starts at 0, an empty group formats as a zero duration rather than
            // an empty string.
            double lGroupValue = ListGroupSum(fieldDefinition, items);
            if (!double.IsNaN(lGroupValue))
            {
                // TimeSpan.FromSeconds turns the seconds total back into a time span so the shared
                // formatter applies.
                return ModelAccessor.ToString(fieldDefinition, TimeSpan.FromSeconds(lGroupValue));
            }
            return "";
        }

        private static string ListGroupMinimumText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // A NaN minimum, meaning no item had a value, produces an empty cell.
            double lGroupValue = ListGroupMinimum(fieldDefinition, items);
            if (!double.IsNaN(lGroupValue))
            {
                return ModelAccessor.ToString(fieldDefinition, TimeSpan.FromSeconds(lGroupValue));
            }
            return "";
        }

        private static string ListGroupMaximumText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // As with the minimum, a NaN result from a group with no values becomes an empty
            // string.
            double lGroupValue = ListGroupMaximum(fieldDefinition, items);
            if (!double.IsNaN(lGroupValue))
            {
                return ModelAccessor.ToString(fieldDefinition, TimeSpan.FromSeconds(lGroupValue));
            }
            return "";
        }

        private static string ListGroupFirstText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // NaN here also covers groups whose values all lacked a usable item date.
            double lGroupValue = ListGroupFirst(fieldDefinition, items);
            if (!double.IsNaN(lGroupValue))
            {
                return ModelAccessor.ToString(fieldDefinition, TimeSpan.FromSeconds(lGroupValue));
            }
            return "";
        }

        private static string ListGroupLastText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // NaN here also covers groups whose values all lacked a usable item date.
            double lGroupValue = ListGroupLast(fieldDefinition, items);
            if (!double.IsNaN(lGroupValue))
            {
                return ModelAccessor.ToString(fieldDefinition, TimeSpan.FromSeconds(lGroupValue));
            }
            return "";
        }

        private static string ListGroupAverageText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // NaN comes only from a group with no values and becomes an empty string.
            double lGroupValue = ListGroupAverage(fieldDefinition, items);
            if (!double.IsNaN(lGroupValue))
            {
                return ModelAccessor.ToString(fieldDefinition, TimeSpan.FromSeconds(lGroupValue));
            }
            return "";
        }

        private static string ListGroupTimeWeightedAverageText(ICustomDataFieldDefinition fieldDefinition, IEnumerable<ICustomDataValueCollection> items)
        {
            // NaN comes from a group with no values or only zero-weight items and becomes an empty
            // string.
            double lGroupValue = ListGroupTimeWeightedAverage(fieldDefinition, items);
            if (!double.IsNaN(lGroupValue))
            {
                return ModelAccessor.ToString(fieldDefinition, TimeSpan.FromSeconds(lGroupValue));
            }
            return "";
        }

        #region EditorController class
        /// <summary>
        /// Controller for the Custom Field value editor control
        /// </summary>
        private class EditorController : TextBoxEditorControllerBase<TimeSpan?, Controller.IControlModelAccessor>
        {
            /// <summary>
            /// The accessor is built here, passing this controller, and its constructor reads the
            /// controller's TextBox.
            /// </summary>
            public EditorController(ICustomDataFieldDefinition fieldDefinition, TextBox textBox) :
                base(fieldDefinition, textBox)
            {
                ModelAccessor = new ModelAccessor(this);
            }

            /// <summary>
            /// The getter reads a stored value of any other type as null. The property name
            /// "ModelValue" is what the accessor is bound to in its constructor.
            /// </summary>
            public override TimeSpan? ModelValue
            {
                get { return CustomDataValue as TimeSpan?; }
                set { CustomDataValue = value; }
            }


        }
        #endregion

        #region ModelAccessor class
        /// <summary>
        /// Accessor to TimeSpanValue value
        /// </summary>
        private class ModelAccessor : TextBoxModelAccessor<TimeSpan?>
        {
            /// <summary>
            /// This reference is kept so the instance ToString can reach the field definition.
            /// </summary>
            private EditorController controller;

            public ModelAccessor(EditorController controller) :
                base(controller.TextBox, controller, "ModelValue")
            {
                this.controller = controller;
                // The update style is set to Validated in place of the base default.
                UpdateStyle = UpdateStyleType.Validated;
            }

            /// <summary>
            /// Returns the value as a string (for display purposes) in the standard time format
            /// </summary>
            /// <param name="valueCollection">The activity collection</param>
            public static String ValueAsString(ICustomDataFieldDefinition fieldDefinition, ICustomDataValueCollection valueCollection)
            {
                // A null collection, a missing value or a non-TimeSpan value all become null and
                // therefore format as an empty string.
                TimeSpan? lValue = (valueCollection != null) ? valueCollection.GetCustomDataValue(fieldDefinition) as TimeSpan? : null;
                return ToString(fieldDefinition, lValue);
            }

            /// <summary>
            /// Format value as a string using standard format
            /// </summary>
            /// <param name="modelValue">Time span to format</param>
            public static String ToString(ICustomDataFieldDefinition fieldDefinition, TimeSpan? modelValue)
            {
                // The field definition plays no part in the formatting; every time-span field uses
                // the common Time formatter.
                if (!modelValue.HasValue) return "";
                return DravoVanSoftware.Common.Data.Measurement.Time.ToString(modelValue.Value);
            }


            protected override TimeSpan? DoGetControlValue()
            {
                // The box text is parsed on read; see ToValue for how empty and invalid text are
                // handled.
                return ToValue(TextBox.Text);
            }

            protected override void DoSetControlValue(TimeSpan? value)
            {
                // This uses the instance overload, which supplies the controller's field
                // definition.
                TextBox.Text = ToString(value);
            }

            /// <summary>
            /// Convert string in the standard time format into a new TimeSpan value
            /// </summary>
            /// <param name="value">string to convert</param>
            protected virtual TimeSpan? ToValue(string value)
            {
                // Null, empty or whitespace-only text returns null, which clears the field's
                // value.
                if (value == null) return null;
                value = value.Trim();
                if (value.Length == 0) return null;

                try
                {

                    // Parse errors raise exceptions, which are caught below.
                    return DravoVanSoftware.Common.Data.Measurement.Time.ParseTimeSpan(value, false);
                }
                catch 
                {
                }

                // When parsing fails, the exception is swallowed and the accessor's current
                // ModelValue is returned, so invalid text leaves the stored value unchanged
                // instead of clearing it.
                return ModelValue;
            }

            /// <summary>
            /// Format value as a string as appropriate
            /// </summary>
            /// <param name="value">Time span to format</param>
            protected virtual string ToString(TimeSpan? value)
            {
                // This forwards to the static formatter with the controller's field definition, so
                // the editor and the list cells format values the same way.
                return ToString(this.controller.FieldDefinition, value);
            }


        }
        #endregion

    }

}
