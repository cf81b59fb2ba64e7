/*
 * Lets the user edit a numeric activity filter part through the shared text box and operator
 * selector. Each text change is split into tokens, the tokens that parse as doubles are kept, and
 * a new NumberFilter is built according to the operator and how many numbers there are. Changing
 * the operator rebuilds the existing filter from its first value and stores the choice in
 * CurrentOperator, which text edits use when no filter exists yet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    public class NumberFilterPartControl : TextBoxOperatorFilterPartControl
    {
        public NumberFilterPartControl()
            : base()
        {
            Width = 240;
        }

        protected override bool IsValidFilterPart(IActivityFilterPart part)
        {
            // Null counts as valid, so the control can start without a filter part; the base class
            // still applies its own checks.
            return (part == null || part is NumberFilter) && base.IsValidFilterPart(part);
        }

        protected override OperatorTypes DefaultOperator
        {
            get { return OperatorTypes.About; }
        }

        protected override IList<OperatorTypes> AvailableOperatorTypes
        {
            get { return new OperatorTypes[] { OperatorTypes.Less, OperatorTypes.More, OperatorTypes.About, OperatorTypes.Exactly, OperatorTypes.Between }; }
        }

        protected override bool CanEdit(OperatorTypes operatorType)
        {
            return true;
        }

        protected override void OnTextBoxTextChanged(Object sender, EventArgs e)
        {
            if (RefreshingControl || !HasFilterCriteria)
            {
                return;
            }

            NumberFilter numberFilter = FilterPart as NumberFilter;
            IList<Token> tokens = ParseTextToTokens(TextBox.Text);
            IList<double> doubleValues = new List<double>();

            // Turn parsed tokens into a list of doubles
            foreach (Token token in tokens)
            {
                double val;
                // Tokens whose text does not parse are dropped. For example, tokens "5", "abc" and
                // "7" give [5, 7].
                if (double.TryParse(token.Text, out val))
                {
                    doubleValues.Add(val);
                }
            }

            // An existing filter's operator takes precedence, and CurrentOperator is used only
            // before any filter exists.
            OperatorTypes op = (numberFilter != null) ? numberFilter.OperatorType : CurrentOperator;
            IActivityFilterPart filter = null;

            if (doubleValues.Count == 0) // No values, no filter
            {
                filter = null;
            }
            else
            {
                // One-value operators use only the first number. Example: "3 8" with Less gives
                // Less than 3.
                if (op == OperatorTypes.Less || op == OperatorTypes.More || op == OperatorTypes.About || op == OperatorTypes.Exactly)
                { // Those OperatorTypes take 1 value
                    filter = new NumberFilter(SearchField, op, doubleValues[0]);
                }
                else if (doubleValues.Count == 2 && IsRange(tokens))
                { // Between takes 2 values
                    filter = new NumberFilter(SearchField, doubleValues[0], doubleValues[1]);
                }
                else
                { // List
                    filter = new NumberFilter(SearchField, doubleValues);
                }
            }

            // Passes null when the text has no numbers.
            ReplaceFilterPart(filter);
        }

        protected override void ChangeOperatorType(OperatorTypes operatorType)
        {
            NumberFilter numberFilter = FilterPart as NumberFilter;
            if (numberFilter != null)
            {
                // Returning here also skips setting CurrentOperator and the refresh, since nothing
                // changed.
                if (numberFilter.OperatorType == operatorType)
                {
                    return;
                }

                // Later checks overwrite earlier ones, so a list's first value wins over
                // AboutValue, which wins over Value1. Example: list [4, 9] switched to Between
                // gives 4 to 4.
                double value1 = numberFilter.Value1;
                if (!double.IsNaN(numberFilter.AboutValue))
                {
                    value1 = numberFilter.AboutValue;
                }
                if (numberFilter.Values.Count > 0)
                {
                    value1 = numberFilter.Values[0];
                }

                IActivityFilterPart filter;
                if (operatorType == OperatorTypes.Between)
                {
                    filter = new NumberFilter(SearchField, value1, value1);
                }
                else
                {
                    filter = new NumberFilter(SearchField, operatorType, value1);
                }
                ReplaceFilterPart(filter);
            }
            // Runs even without a filter, so the choice is used by the next text edit.
            CurrentOperator = operatorType;
            RefreshControls();
        }
    }
}
