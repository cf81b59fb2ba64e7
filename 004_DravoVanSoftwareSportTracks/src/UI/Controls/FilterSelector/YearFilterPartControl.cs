/*
 * A filter part for an activity's year. Years are typed into the text box or picked from a
 * checkbox list, together with an operator. Typing rebuilds the YearFilter from the integer
 * tokens. The button pre-checks the years the current filter covers and offers every year found in
 * the logbook. Changing the operator rebuilds the filter around a single year. Edits replace the
 * part through ReplaceFilterPart, and CurrentOperator supplies the operator while no YearFilter
 * exists yet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    public class YearFilterPartControl : TextBoxOperatorFilterPartControl
    {
        public YearFilterPartControl() : base()
        {
            BeforeAfter = true;
            Width = 220;
        }

        protected override bool IsValidFilterPart(IActivityFilterPart part)
        {
            return (part == null || part is YearFilter) && base.IsValidFilterPart(part);
        }

        /// <summary>
        /// Less and More are shown as they are; any other operator, such as Exactly or Between, is
        /// shown as List.
        /// </summary>
        protected override DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria.OperatorTypes ApparentOperator(DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria.OperatorTypes operatorType)
        {
            switch (operatorType)
            {
                case OperatorTypes.Less:
                case OperatorTypes.More:
                    return operatorType;

                default:
                    return OperatorTypes.List;
            }
        }

        protected override IList<DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria.OperatorTypes> AvailableOperatorTypes
        {
            get { return new DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria.OperatorTypes[] { OperatorTypes.Less, OperatorTypes.More, OperatorTypes.Exactly }; }
        }

        protected override bool CanEdit(DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria.OperatorTypes operatorType)
        {
            return true;
        }

        protected override void OnTextBoxTextChanged(object sender, EventArgs e)
        {
            if (RefreshingControl || !HasFilterCriteria)
                return;

            YearFilter filter = FilterPart as YearFilter;
            // Tokens that are not integers are dropped, so "2010 abc 2012" yields the values 2010
            // and 2012.
            IList<Token> textTokens = ParseTextToTokens(TextBox.Text);
            IList<int> values = new List<int>();
            int val;
            foreach (Token token in textTokens)
                if (int.TryParse(token.Text, out val))
                    values.Add(val);
            // The operator of an existing filter wins over the one chosen in the control.
            OperatorTypes operatorType = (filter != null) ? filter.OperatorType : this.CurrentOperator;
            IActivityFilterPart replacementFilter = null;
            // Less and More keep only the first value, so typing "2015 2016" under Less gives a
            // filter on 2015 alone.
            if (values.Count == 0)
                replacementFilter = null;
            else if (operatorType == OperatorTypes.Less || operatorType == OperatorTypes.More)
                replacementFilter = new YearFilter(SearchField, operatorType, values[0]);
            else if (values.Count == 2 && DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria.IsRange(textTokens))
                replacementFilter = new YearFilter(SearchField, values[0], values[1]);
            else
                replacementFilter = new YearFilter(SearchField, values);
            ReplaceFilterPart(replacementFilter);
        }

        protected override void OnTextBoxButtonClick(object sender, EventArgs e)
        {
            YearFilter filter = FilterPart as YearFilter;
            IList<int> checkedItems = new List<int>();
            // Pre-checks the years the current filter covers. Between expands to each year from
            // Value1 to Value2 inclusive, so 2012 to 2014 checks 2012, 2013 and 2014. Other
            // operators, such as Less and More, check nothing.
            if (filter != null)
                switch (filter.OperatorType)
                {
                    case OperatorTypes.About:
                    case OperatorTypes.Exactly:
                        checkedItems.Add((int)filter.Value1);
                        break;
                    case OperatorTypes.Between:
                        for (int year = (int)filter.Value1; year <= (int)filter.Value2; ++year)
                            checkedItems.Add(year);
                        break;
                    case OperatorTypes.List:
                        foreach (double value in filter.Values)
                        {
                            double doubleValue = value;
                            checkedItems.Add((int)doubleValue);
                        }
                        break;
                }

            // SortedList keys keep the offered years ascending and free of duplicates.
            SortedList<int, int> allItems = new SortedList<int, int>();
            int thisyear = DateTime.Today.Year;
            if (Logbook != null)
            {
                foreach (IActivity activity in Logbook.Activities)
                {
                    // Years come from each activity's local start time, not its raw StartTime.
                    int year = DravoVanSoftware.SportTracks.Data.Activity.LocalTime(activity, activity.StartTime).Year;
                    if (!allItems.ContainsKey(year))
                        allItems.Add(year, year);
                }
            }
            else
            {
                // Without a logbook, every year from 2000 through the current year is offered.
                for (int year = 2000; year <= thisyear; ++year)
                    allItems.Add(year, year);
            }

            // If we have no data points, add the current year to the list.
            if (allItems.Count == 0)
                allItems.Add(thisyear, thisyear);

            TextBoxFilterPartControl.SelectFromCheckboxList(Theme, TextBox, allItems.Values, checkedItems,
                delegate(IList<int> selectedChecked)
                {
                    // Zero checked years remove the part, one makes an Exactly filter, and more
                    // make a list filter.
                    ReplaceFilterPart(BuildFilterPart(selectedChecked));
                    RefreshControls();
                });
        }

        protected override void ChangeOperatorType(OperatorTypes operatorType)
        {
            YearFilter filter = FilterPart as YearFilter;
            if (filter != null)
            {
                // Returning early also skips RefreshControls, since nothing changed.
                if (filter.OperatorType == operatorType)
                    return;

                // Takes Value1, or the first list value when the filter holds a list, so a list of
                // 2011 and 2013 becomes a single-year filter on 2011 under the new operator.
                int value = (int)filter.Value1;
                if (filter.Values.Count > 0)
                    value = (int)filter.Values[0];

                // A zero year is treated as no value, and the part is removed.
                if (value != 0)
                    ReplaceFilterPart(new YearFilter(SearchField, operatorType, value));
                else
                    ReplaceFilterPart(null);
            }
            // Recorded even without a filter, so the next typed text uses this operator.
            CurrentOperator = operatorType;
            RefreshControls();
        }

        private IActivityFilterPart BuildFilterPart(IList<int> checkedItems)
        {
            if (checkedItems.Count == 0)
                return null;
            else if (checkedItems.Count == 1)
                return new YearFilter(SearchField, OperatorTypes.Exactly, checkedItems[0]);
            else
                return new YearFilter(SearchField, checkedItems);
        }
    }
}
