/*
 * Supplies the editor, list cells and chart values for a numeric custom data field.
 * CreateEditorControl builds a TextBox and stores an EditorController in its Tag, and
 * SetEditorObject later finds that controller through the Tag and hands it the value collection to
 * edit. The nested ModelAccessor converts between the text box text and a nullable double,
 * formatting it with the field's decimal-places and comma options. The list and chart methods
 * switch on the field's group aggregation and compute one double over the items, with NaN meaning
 * "no value". The text variants format that double with the same formatting the editor uses, so a
 * cell and the editor show a value identically.
 */
using System;
using System.Drawing;

using System.Collections.Generic;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.UI.Views.LogbookProperties.DataTypePages;
using DravoVanSoftware.SportTracks.Util;

using DravoVanSoftware.Common.Visuals.Fitness.CustomData;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Controls.CustomData
{
  class NumberUIHandler : CustomDataTypeUI.IUIHandler
  {
    /// <summary>
    /// Ties one field definition to one text box and exposes the field's stored value as a double?
    /// through ModelValue, which the accessor reads and writes by that property name.
    /// </summary>
    private class EditorController : TextBoxEditorControllerBase<double?, IControlModelAccessor>
    {
      public EditorController(ICustomDataFieldDefinition fieldDefinition, TextBox textBox)
        : base(fieldDefinition, textBox)
      {
        // The base constructor has already run at this point, and ModelAccessor's constructor
        // reads controller.TextBox, so the accessor is created here rather than in a field
        // initializer.
        ModelAccessor = new ModelAccessor(this);
      }

      public override double? ModelValue
      {
        get
        {
          object customDataValue = CustomDataValue;
          // A stored value that is missing or is not a double comes back as null through the
          // as-cast, so the editor shows an empty box instead of throwing.
          return customDataValue as double?;
        }
        set
        {
          CustomDataValue = value;
        }
      }
    }

    /// <summary>
    /// Converts between the text box text and the double? model value; the static helpers are also
    /// shared by the list-text methods of the handler.
    /// </summary>
    private class ModelAccessor : TextBoxModelAccessor<double?>
    {
      private EditorController controller;

      public ModelAccessor(EditorController controller)
        : base(controller.TextBox, controller, "ModelValue")
      {
        this.controller = controller;
        UpdateStyle = UpdateStyleType.Validated;
      }

      public static string ValueAsString(
        ICustomDataFieldDefinition fieldDefinition,
        ICustomDataValueCollection valueCollection)
      {
        // A null collection, a missing value or a non-double value all become null, which ToString
        // turns into an empty string.
        double? value = valueCollection != null ? valueCollection.GetCustomDataValue(fieldDefinition) as double? : null;
        return ToString(fieldDefinition, value);
      }

      public static string ToString(ICustomDataFieldDefinition fieldDefinition, double? modelValue)
      {
        if (!modelValue.HasValue)
        {
          return "";
        }
        // The format comes from the field options; for example, 2 decimal places without comma
        // gives "0.00", so 1234.5 prints as "1234.50".
        return modelValue.Value.ToString(FormatString(fieldDefinition));
      }

      protected override double? DoGetControlValue()
      {
        return ToValue(TextBox.Text);
      }

      protected override void DoSetControlValue(double? value)
      {
        // The this-qualified call resolves to the one-argument instance overload, which supplies
        // the controller's field definition to the static formatter.
        TextBox.Text = this.ToString(value);
      }

      /// <summary>
      /// Blank or whitespace-only text maps to null, so clearing the box clears the value rather
      /// than storing zero.
      /// </summary>
      protected virtual double? ToValue(string value)
      {
        if (value == null)
        {
          return null;
        }
        value = value.Trim();
        if (value.Length == 0)
        {
          return null;
        }
        try
        {
          // double.Parse uses the current culture, so the decimal and group separators the user
          // types must match the ones the formatter writes.
          return double.Parse(value);
        }
        catch
        {
        }
        // Text that fails to parse falls back to ModelValue instead of null, so a typo keeps the
        // value already held rather than erasing it.
        return ModelValue;
      }

      protected virtual string ToString(double? value)
      {
        return ToString(controller.FieldDefinition, value);
      }

      private static string FormatString(ICustomDataFieldDefinition fieldDefinition)
      {
        NumberOptionsPage.NumberDataTypeOptions options = new NumberOptionsPage.NumberDataTypeOptions(fieldDefinition.Options);
        // A negative DecimalPlaces option is clamped to 0, so the format strings below never get a
        // negative digit count.
        int decimalPlaces = Math.Max(0, options.DecimalPlaces);
        if (options.Comma)
        {
          // The "N" standard format adds culture group separators; with 2 decimal places, 1234.5
          // becomes "1,234.50" under an English culture.
          return "N" + decimalPlaces.ToString();
        }
        // The custom format pads with one '0' per decimal place; 3 places gives "0.000", so 2.5
        // prints as "2.500".
        string format = "0.";
        if (decimalPlaces > 0)
        {
          format += new string('0', decimalPlaces);
        }
        return format;
      }
    }

    #region CustomDataTypeUI.IUIHandler
    #region Edit
    public IDetailPage CreateOptionsPageControl(DravoVanSoftware.Common.Visuals.ISelectionProvider selectionProvider)
    {
      return new NumberOptionsPage { SelectionProvider = selectionProvider };
    }

    public System.Windows.Forms.Control CreateEditorControl(
      DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataFieldDefinition fieldDefinition)
    {
      TextBox textBox = new TextBox();
      textBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3); //Left, Top, Right and Bottom.
      textBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      textBox.Height = 19;
      // The Tag is the only link between the control and its controller; SetEditorObject depends
      // on it to find the controller again.
      textBox.Tag = new EditorController(fieldDefinition, textBox);
      return textBox;
    }

    public void SetEditorObject(
      DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataFieldDefinition fieldDefinition,
      System.Windows.Forms.Control control,
      DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataValueCollection valueCollection)
    {
      // A control that was not built by CreateEditorControl carries no EditorController in its
      // Tag, and it is silently ignored.
      EditorController controller = control.Tag as EditorController;
      if (controller == null)
      {
        return;
      }
      controller.SetEditorObject(valueCollection);
    }
    #endregion

    #region List
    public int ListDefaultWidth(
      DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataFieldDefinition fieldDefinition)
    {
      return 100;
    }

    public StringAlignment ListDefaultTextAlign(
      DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataFieldDefinition fieldDefinition)
    {
      // Far alignment right-aligns numbers in list columns, which lines up their digits.
      return StringAlignment.Far;
    }

    /// <summary>
    /// Clipboard format is localized, not sortable.
    /// </summary>
    public string ListItemText(
      DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataFieldDefinition fieldDefinition,
      DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataValueCollection item,
      bool clipboardFormat)
    {
      return ModelAccessor.ValueAsString(fieldDefinition, item);
    }

    /// <summary>
    /// Uses the same dispatch as ListGroupText but returns the raw double for charting. Unknown
    /// aggregation types give NaN, CountUsed gives the count, and Sum gives 0 for a group with no
    /// values.
    /// </summary>
    public static double ChartValue(
      DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataValueCollection> items)
    {
      switch (fieldDefinition.GroupAggregation)
      {
        case CustomDataFieldGroupAggregation.AggregationType.CountUsed:
          return ListGroupCount(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.Sum:
          return ListGroupSum(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.Minimum:
          return ListGroupMinimum(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.Maximum:
          return ListGroupMaximum(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.First:
          return ListGroupFirst(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.Last:
          return ListGroupLast(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.Average:
          return ListGroupAverage(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.TimeWeightedAverage:
          return ListGroupTimeWeightedAverage(fieldDefinition, items);

        default:
          return Double.NaN;
      }
    }

    public string ListGroupText(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items,
      bool clipboardFormat)
    {
      // Each case delegates to a text helper. All of them except Count and Sum turn a NaN result
      // into an empty string, so a group without values shows a blank cell.
      switch (fieldDefinition.GroupAggregation)
      {
        case CustomDataFieldGroupAggregation.AggregationType.CountUsed:
          return ListGroupCountText(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.Sum:
          return ListGroupSumText(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.Minimum:
          return ListGroupMinimumText(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.Maximum:
          return ListGroupMaximumText(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.First:
          return ListGroupFirstText(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.Last:
          return ListGroupLastText(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.Average:
          return ListGroupAverageText(fieldDefinition, items);

        case CustomDataFieldGroupAggregation.AggregationType.TimeWeightedAverage:
          return ListGroupTimeWeightedAverageText(fieldDefinition, items);

        default:
          return "";
      }
    }
    #endregion
    #endregion

    #region Private methods
    /// <summary>
    /// Counts every item whose value is non-null, even when the value is not a double; the
    /// aggregations below skip such values.
    /// </summary>
    private static double ListGroupCount(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      int count = 0;
      foreach (DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataValueCollection item in items)
      {
        if (item.GetCustomDataValue(fieldDefinition) != null)
        {
          count++;
        }
      }
      return count;
    }

    private static double ListGroupSum(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      // The sum starts at 0, so an empty group or one without values yields 0 rather than NaN.
      double sum = 0;
      foreach (DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataValueCollection item in items)
      {
        double? value = item.GetCustomDataValue(fieldDefinition) as double?;
        if (value.HasValue)
        {
          sum += value.Value;
        }
      }
      return sum;
    }

    private static double ListGroupMinimum(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      // NaN serves both as the "nothing seen yet" marker and as the result when no item has a
      // value.
      double minimum = Double.NaN;
      foreach (DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataValueCollection item in items)
      {
        double? value = item.GetCustomDataValue(fieldDefinition) as double?;
        if (value.HasValue)
        {
          if (Double.IsNaN(minimum) || value.Value < minimum)
          {
            minimum = value.Value;
          }
        }
      }
      return minimum;
    }

    private static double ListGroupMaximum(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      double maximum = Double.NaN;
      foreach (DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataValueCollection item in items)
      {
        double? value = item.GetCustomDataValue(fieldDefinition) as double?;
        if (value.HasValue)
        {
          if (Double.IsNaN(maximum) || value.Value > maximum)
          {
            maximum = value.Value;
          }
        }
      }
      return maximum;
    }

    private static double ListGroupFirst(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      // Picks the value from the item with the earliest ItemDate. Items whose date is
      // DateTime.MinValue are skipped, and because the comparison is strict, a tie keeps the item
      // enumerated first. For example, values 5 at 10:00 and 7 at 09:00 give 7.
      double first = Double.NaN;
      DateTime firstTime = DateTime.MinValue;
      foreach (DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataValueCollection item in items)
      {
        double? value = item.GetCustomDataValue(fieldDefinition) as double?;
        if (value.HasValue)
        {
          DateTime itemTime = CustomDataFieldDefinition.ItemDate(item);
          if (itemTime != DateTime.MinValue)
          {
            if (firstTime == DateTime.MinValue || itemTime < firstTime)
            {
              first = value.Value;
              firstTime = itemTime;
            }
          }
        }
      }
      return first;
    }

    private static double ListGroupLast(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      // Mirrors ListGroupFirst with the latest date; a strict greater-than comparison again keeps
      // the first-enumerated item among equal times.
      double last = Double.NaN;
      DateTime lastTime = DateTime.MinValue;
      foreach (DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataValueCollection item in items)
      {
        double? value = item.GetCustomDataValue(fieldDefinition) as double?;
        if (value.HasValue)
        {
          DateTime itemTime = CustomDataFieldDefinition.ItemDate(item);
          if (itemTime != DateTime.MinValue)
          {
            if (lastTime == DateTime.MinValue || itemTime > lastTime)
            {
              last = value.Value;
              lastTime = itemTime;
            }
          }
        }
      }
      return last;
    }

    private static double ListGroupAverage(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      double count = 0;
      double sum = 0;
      foreach (DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataValueCollection item in items)
      {
        double? value = item.GetCustomDataValue(fieldDefinition) as double?;
        if (value.HasValue)
        {
          count++;
          sum += value.Value;
        }
      }
      // Counting only items with values, 2, 4 and 9 give 15 / 3 = 5; with no values the count
      // stays 0, and NaN is returned instead of dividing by zero.
      return count != 0.0 ? (sum / count) : double.NaN;
    }

    private static double ListGroupTimeWeightedAverage(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      double count = 0;
      double sum = 0;
      foreach (DravoVanSoftware.Common.Data.Fitness.CustomData.ICustomDataValueCollection item in items)
      {
        double? value = item.GetCustomDataValue(fieldDefinition) as double?;
        if (value.HasValue)
        {
          // Each value is weighted by its item's time weight, and only zero-weight items are
          // excluded. For example, 10 with weight 60 and 20 with weight 30 give (600 + 600) / 90 ≈
          // 13.33.
          double itemTimeWeight = CustomDataFieldDefinition.ItemTimeWeight(item);
          if (itemTimeWeight != 0)
          {
            count += itemTimeWeight;
            sum += itemTimeWeight * value.Value;
          }
        }
      }
      return count != 0.0 ? (sum / count) : double.NaN;
    }

    private static string ListGroupCountText(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      // The count is always whole, so N0 prints it with group separators and no decimals, for
      // example "1,234".
      return ((int)ListGroupCount(fieldDefinition, items)).ToString("N0");
    }

    private static string ListGroupSumText(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      double value = ListGroupSum(fieldDefinition, items);
      // No NaN check is needed here because the sum starts at 0, so an empty group shows a
      // formatted zero.
      return ModelAccessor.ToString(fieldDefinition, value);
    }

    private static string ListGroupMinimumText(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      double value = ListGroupMinimum(fieldDefinition, items);
      // NaN means no item had a value, and the cell is left empty instead of showing "NaN".
      return double.IsNaN(value) ? "" : ModelAccessor.ToString(fieldDefinition, value);
    }

    private static string ListGroupMaximumText(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      double value = ListGroupMaximum(fieldDefinition, items);
      return double.IsNaN(value) ? "" : ModelAccessor.ToString(fieldDefinition, value);
    }

    private static string ListGroupFirstText(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      double value = ListGroupFirst(fieldDefinition, items);
      return double.IsNaN(value) ? "" : ModelAccessor.ToString(fieldDefinition, value);
    }

    private static string ListGroupLastText(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      double value = ListGroupLast(fieldDefinition, items);
      return double.IsNaN(value) ? "" : ModelAccessor.ToString(fieldDefinition, value);
    }

    private static string ListGroupAverageText(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      double value = ListGroupAverage(fieldDefinition, items);
      return double.IsNaN(value) ? "" : ModelAccessor.ToString(fieldDefinition, value);
    }

    private static string ListGroupTimeWeightedAverageText(
      ICustomDataFieldDefinition fieldDefinition,
      System.Collections.Generic.IEnumerable<ICustomDataValueCollection> items)
    {
      double value = ListGroupTimeWeightedAverage(fieldDefinition, items);
      return double.IsNaN(value) ? "" : ModelAccessor.ToString(fieldDefinition, value);
    }
    #endregion
  }
}
