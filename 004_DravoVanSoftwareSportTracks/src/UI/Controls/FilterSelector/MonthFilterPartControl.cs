/*
 * Edits a month-of-year activity filter in a read-only text box whose combo button opens a
 * checkbox list of the twelve month names in the current culture. The months of the existing
 * MonthOfYearFilter start out checked. When the user confirms, a new filter part is built from the
 * checked months, it replaces the current one, and the controls are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;

using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
  public class MonthFilterPartControl : TextBoxFilterPartControl
  {
    public MonthFilterPartControl()
    {
      TextBox.ReadOnly = true;
      this.Width = 300;
    }

    #region TextBoxPartControl overrides
    protected override bool HasComboButton
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// A null part, meaning no month filter, is valid here, as is any MonthOfYearFilter, provided
    /// the base checks also pass.
    /// </summary>
    protected override bool IsValidFilterPart(IActivityFilterPart part)
    {
      return ((part == null)
        || (part as MonthOfYearFilter != null))
        && base.IsValidFilterPart(part);
    }


    protected override void OnTextBoxButtonClick(object sender, EventArgs e)
    {
      MonthOfYearFilter filterPart = FilterPart as MonthOfYearFilter;
      // Without an existing month filter, nothing starts out checked.
      IList<int> checkedIndices = filterPart != null ? filterPart.EditorMonths : new int[0];

      IList<LabeledItem<int>> comboBoxItems = new List<LabeledItem<int>> { };
      IList<LabeledItem<int>> panelItems = new List<LabeledItem<int>>() { };
      for (int i = 1; i <= 12; i++)
      {
        // Item values are month numbers from 1 to 12, while MonthNames is zero-based, hence the i
        // - 1.
        LabeledItem<int> monthItem = new LabeledItem<int>(i, DateTimeFormatInfo.CurrentInfo.MonthNames[i - 1]);
        comboBoxItems.Add(monthItem);
        if (checkedIndices.Contains(i))
        {
          panelItems.Add(monthItem);
        }
      }

      SelectFromCheckboxList(Theme, TextBox, comboBoxItems, panelItems, delegate(IList<LabeledItem<int>> selectedChecked)
      {
        ReplaceFilterPart(BuildFilterPart(selectedChecked));
        RefreshControls();
      });
    }
    #endregion

    #region Private methods
    /// <summary>
    /// No checked month returns null, which removes the filter. One month uses the Exactly
    /// operator, and several months use the list constructor; for example, March and July give [3,
    /// 7].
    /// </summary>
    private IActivityFilterPart BuildFilterPart(IList<LabeledItem<int>> checkedItems)
    {
      if (checkedItems.Count == 0)
      {
        return null;
      }
      if (checkedItems.Count == 1)
      {
        return new MonthOfYearFilter(SearchField, OperatorTypes.Exactly, checkedItems[0].Item);
      }
      else
      {
        IList<int> checkedIndices = new List<int>();
        foreach (LabeledItem<int> item in checkedItems)
        {
          checkedIndices.Add(item.Item);
        }
        return new MonthOfYearFilter(SearchField, checkedIndices);
      }
    }
    #endregion
  }
}
