/*
 * Edits an elapsed-time filter part, where the user picks an operator and types one or more
 * durations. Each text change rebuilds the filter and hands it to the base class through
 * ReplaceFilterPart. Typed tokens are parsed as time spans, with unparsable or zero values
 * dropped, and the operator decides whether a single-value, range or value-list filter is built.
 * Switching operators carries the current filter's value over into a new filter of the chosen
 * kind.
 */
using System;
using System.Collections.Generic;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    /// <summary>
    /// Filter on Time (Elapsed) with less, more, between etc. comparison
    /// </summary>
    public class ElapsedTimeFilterPartControl : TextBoxOperatorFilterPartControl
    {
        public ElapsedTimeFilterPartControl()
        {
            // default width, shouldn't really matter because we are on tablelayoutpanel
            Width = 240;
        }

        /// <summary>
        /// Accepts an empty part or an ElapsedTimeFilter, and only if the base class also accepts
        /// it.
        /// </summary>
        protected override bool IsValidFilterPart(DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria.IActivityFilterPart part)
        {
            return (part == null || part is ElapsedTimeFilter) && base.IsValidFilterPart(part);
        }

        #region TextBoxOperatorFilterPartControl Implementation Methods
        /// <summary>
        /// About is used while no filter exists yet to supply its own operator.
        /// </summary>
        protected override OperatorTypes DefaultOperator
        {
            get { return OperatorTypes.About; }
        }

        protected override IList<OperatorTypes> AvailableOperatorTypes
        {
            get
            {
                return new OperatorTypes[]{
                    OperatorTypes.Less,
                    OperatorTypes.More,
                    OperatorTypes.About,
                    OperatorTypes.Exactly,
                    OperatorTypes.Between
                };
            }
        }

        protected override bool CanEdit(OperatorTypes operatorType)
        {
            return true;
        }

        /// <summary>
        /// Skips the rebuild while the base class is refreshing the controls, and when there are no
        /// filter criteria to write into.
        /// </summary>
        protected override void OnTextBoxTextChanged(object sender, EventArgs e)
        {
            if (RefreshingControl || !HasFilterCriteria) return;

            // create a filter based on operator choice, and one or two values
            ElapsedTimeFilter current = FilterPart as ElapsedTimeFilter;

            IList<Token> values = ParseTextToTokens(TextBox.Text);
            IList<TimeSpan> numbers = new List<TimeSpan>();
            foreach (Token t in values)
            {
                try
                {
                    // A token that fails to parse is swallowed by the empty catch, so text such as
                    // a trailing separator does not clear the remaining values.
                    TimeSpan temp = Time.ParseTimeSpan(t.Text, false);
                    // A zero duration is dropped, so text that parses only to zero ends with no
                    // values and therefore no filter.
                    if (temp != TimeSpan.Zero)
                        numbers.Add(temp);
                }
                catch { }
            }

            // The existing filter's operator wins over the control's current operator, so both
            // agree once a filter has been created.
            OperatorTypes op = current != null ? current.OperatorType : CurrentOperator;

            IActivityFilterPart newPart = null;
            // With no usable value the part is replaced by null, so clearing the text removes the
            // filter.
            if (numbers.Count == 0)
            {
                newPart = null;
            } 
            else if (op == OperatorTypes.Less || op == OperatorTypes.More
                || op == OperatorTypes.About || op == OperatorTypes.Exactly)
            {
                // Single-value operators use only the first parsed value, and any further values
                // are ignored.
                newPart = new ElapsedTimeFilter(SearchField, op, numbers[0]);
            }
            else if (numbers.Count == 2 && IsRange(values))
            {
                // This branch is reached only for Between, and only when exactly two values were
                // parsed and IsRange accepts the tokens.
                newPart = new ElapsedTimeFilter(SearchField, numbers[0], numbers[1]);
            }
            else
            {
                // Anything else, such as Between with one value or with three, becomes a filter
                // over the list of parsed values.
                newPart = new ElapsedTimeFilter(SearchField, numbers);
            }

            ReplaceFilterPart(newPart);
        }

        protected override void ChangeOperatorType(OperatorTypes operatorType)
        {
            ElapsedTimeFilter curFilter = FilterPart as ElapsedTimeFilter;
            if (curFilter != null)
            {
                // Returning here also skips the CurrentOperator update and the refresh, which the
                // filter's operator already matches.
                if (curFilter.OperatorType == operatorType) return;

                // Later checks override earlier ones: Value1 is the fallback, a non-NaN AboutValue
                // replaces it, and a non-empty value list wins with its first entry. The stored
                // values are seconds.
                TimeSpan value = TimeSpan.FromSeconds(curFilter.Value1);
                if (!double.IsNaN(curFilter.AboutValue))
                    value = TimeSpan.FromSeconds(curFilter.AboutValue);
                if (curFilter.Values.Count > 0)
                    value = TimeSpan.FromSeconds(curFilter.Values[0]);

                IActivityFilterPart newFilter;
                // Between starts as a zero-width range with the carried value at both ends.
                if (operatorType == OperatorTypes.Between)
                {
                    newFilter = new ElapsedTimeFilter(SearchField, value, value);
                }
                else
                {
                    newFilter = new ElapsedTimeFilter(SearchField, operatorType, value);
                }
                ReplaceFilterPart(newFilter);
            }
            // The operator is stored even when there is no filter, so the next typed text is read
            // with it.
            CurrentOperator = operatorType;
            RefreshControls();
		}
        #endregion

    }
}
