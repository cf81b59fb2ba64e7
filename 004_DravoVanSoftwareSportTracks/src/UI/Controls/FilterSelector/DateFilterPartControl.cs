using System;
using System.Collections.Generic;
using System.Globalization;

using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    /// <summary>
    /// Filter on the activity date: before, after, on, between two dates or a list of dates.
    /// </summary>
    public class DateFilterPartControl : TextBoxOperatorFilterPartControl
    {
        public DateFilterPartControl()
        {
            BeforeAfter = true;
            Width = 280;
        }

        protected override bool IsValidFilterPart(IActivityFilterPart part)
        {
            return (part == null || part is DateFilter) && base.IsValidFilterPart(part);
        }

        #region TextBoxOperatorFilterPartControl Implementation Methods
        protected override OperatorTypes DefaultOperator
        {
            get { return OperatorTypes.Exactly; }
        }

        protected override IList<OperatorTypes> AvailableOperatorTypes
        {
            get
            {
                return new OperatorTypes[]{
                    OperatorTypes.Less,
                    OperatorTypes.More,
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
        /// Dates are read in the current culture; text that holds no date removes the criterion.
        /// Two dates with a range word between them make a Between filter, several a list.
        /// </summary>
        protected override void OnTextBoxTextChanged(object sender, EventArgs e)
        {
            if (RefreshingControl || !HasFilterCriteria) return;

            DateFilter current = FilterPart as DateFilter;
            OperatorTypes op = current != null ? current.OperatorType : CurrentOperator;

            IList<Token> tokens = ParseTextToTokens(TextBox.Text);
            IList<DateTime> values = new List<DateTime>();
            DateTime value;
            foreach (Token token in tokens)
            {
                if (DateTime.TryParse(token.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
                    values.Add(value.Date);
            }

            IActivityFilterPart newFilter;
            if (values.Count == 0)
                newFilter = null;
            else if (values.Count == 2 && IsRange(tokens))
                newFilter = new DateFilter(SearchField, values[0], values[1]);
            else if (values.Count > 1)
                newFilter = new DateFilter(SearchField, values);
            else
                newFilter = new DateFilter(SearchField, op == OperatorTypes.Between || op == OperatorTypes.List ? OperatorTypes.Exactly : op, values[0]);
            ReplaceFilterPart(newFilter);
        }

        protected override void ChangeOperatorType(OperatorTypes operatorType)
        {
            DateFilter curFilter = FilterPart as DateFilter;
            if (curFilter != null)
            {
                if (curFilter.OperatorType == operatorType) return;

                DateTime date = curFilter.Value1;
                if (curFilter.OperatorType == OperatorTypes.List && curFilter.Values != null && curFilter.Values.Count > 0)
                    date = curFilter.Values[0];

                IActivityFilterPart newFilter;
                if (operatorType == OperatorTypes.Between)
                    newFilter = new DateFilter(SearchField, date, date);
                else
                    newFilter = new DateFilter(SearchField, operatorType, date);
                ReplaceFilterPart(newFilter);
            }
            CurrentOperator = operatorType;
            RefreshControls();
        }
        #endregion
    }
}
