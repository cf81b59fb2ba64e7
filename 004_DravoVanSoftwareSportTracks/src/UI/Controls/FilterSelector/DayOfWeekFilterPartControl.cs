/*
 * Lets the user choose a set of weekdays for an activity filter from a checkbox list, and turns
 * the choice into a day-of-week filter part. A button click lists the seven days starting from the
 * system's start of week, with the days already in the current part checked. On confirmation it
 * builds a new part from the checked days, swaps it in and refreshes the controls.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;
using Dayfilter = DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria.DayOfWeekFilter;
using System.Globalization;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    public class DayOfWeekFilterPartControl : TextBoxFilterPartControl
    {
        public DayOfWeekFilterPartControl()
        {
            // The text box only shows the current choice; days are changed through the combo
            // button's list.
            TextBox.ReadOnly = true;

            Width = 260;
        }

        protected override bool HasComboButton
        {
            get
            {
                return true;
            }
        }

        protected override bool IsValidFilterPart(IActivityFilterPart part)
        {
            // Accepts either no part or a day-of-week part, and the base checks must still pass.
            return (part == null || part is Dayfilter) && base.IsValidFilterPart(part);
        }

        protected override void OnTextBoxButtonClick(object sender, EventArgs e)
        {
            Dayfilter dayOfWeek = FilterPart as Dayfilter;

            IList<LabeledItem<DayOfWeek>> items = new List<LabeledItem<DayOfWeek>>();
            IList<LabeledItem<DayOfWeek>> checkedItems = new List<LabeledItem<DayOfWeek>>();

            IList<DayOfWeek> checkedDays = (dayOfWeek != null) ? dayOfWeek.EditorDaysOfWeek : new DayOfWeek[] { };
            // Counts seven days from the configured start of week and wraps after index 6. With a
            // Monday start (1), the order is Monday through Saturday, then Sunday (0).
            int day = (int) Application.Instance.SystemPreferences.StartOfWeek;
            for (int i = 0; i < 7; i++)
            {
                DayOfWeek dayOfWeekValue = (DayOfWeek)day;
                // DayNames is indexed like DayOfWeek, with Sunday at 0, so each label matches its
                // value in the current culture.
                LabeledItem<DayOfWeek> labeledItem = new LabeledItem<DayOfWeek>(dayOfWeekValue, CultureInfo.CurrentCulture.DateTimeFormat.DayNames[day]);
                items.Add(labeledItem);
                if (checkedDays.Contains(dayOfWeekValue))
                {
                    checkedItems.Add(labeledItem);
                }
                day++;
                if (day > 6)
                {
                    day = 0;
                }
            }

            SelectFromCheckboxList(Theme, TextBox, items, checkedItems, delegate(IList<LabeledItem<DayOfWeek>> selectedChecked)
            {
                IList<DayOfWeek> results = new List<DayOfWeek>();
                foreach (LabeledItem<DayOfWeek> labeledItem in selectedChecked)
                {
                    results.Add(labeledItem.Item);
                }
                ReplaceFilterPart(BuildFilterPart(results));
                RefreshControls();
            });
        }

        private IActivityFilterPart BuildFilterPart(IList<DayOfWeek> checkedItems)
        {
            // If nothing is checked, the result is null rather than a filter with an empty day
            // list.
            if (checkedItems.Count == 0)
            {
                return null;
            }
            
            // A single day uses the Exactly operator form; two or more days use the list form.
            if (checkedItems.Count == 1)
            {
                return new Dayfilter(SearchField, OperatorTypes.Exactly, checkedItems[0]);
            }
            
            return new Dayfilter(SearchField, checkedItems);
        }
    }
}
