using System.Collections.Generic;

using DravoVanSoftware.Common.Data.Measurement;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    /// <summary>
    /// Filter on a distance with less, more, about, exactly and between comparison.
    /// </summary>
    public class DistanceFilterPartControl : TextBoxOperatorFilterPartControl
    {
        public DistanceFilterPartControl()
        {
            Width = 280;
        }

        protected override bool IsValidFilterPart(IActivityFilterPart part)
        {
            // Speed and pace filters derive from DistanceFilter but belong to their own controls.
            return (part == null || (part is DistanceFilter && !(part is SpeedFilter))) && base.IsValidFilterPart(part);
        }

        #region TextBoxOperatorFilterPartControl Implementation Methods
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

        protected override void OnTextBoxTextChanged(object sender, System.EventArgs e)
        {
            if (RefreshingControl || !HasFilterCriteria) return;

            DistanceFilter current = FilterPart as DistanceFilter;
            // An existing filter's operator takes priority over the selector's.
            OperatorTypes op = current != null ? current.OperatorType : CurrentOperator;

            IList<Token> values = ParseTextToTokens(TextBox.Text);
            ReplaceFilterPart(CreateDistanceFilterPart(SearchField, op, values));
        }

        protected override void ChangeOperatorType(OperatorTypes operatorType)
        {
            DistanceFilter curFilter = FilterPart as DistanceFilter;
            if (curFilter != null)
            {
                if (curFilter.OperatorType == operatorType) return;

                // The first value of the current filter seeds the new one.
                Length length = curFilter.Value1Length;
                if (curFilter.AboutValueLength != null)
                    length = curFilter.AboutValueLength;
                if (curFilter.ValuesLength.Count > 0)
                    length = curFilter.ValuesLength[0];

                IActivityFilterPart newFilter;
                if (operatorType == OperatorTypes.Between)
                {
                    newFilter = new DistanceFilter(SearchField, length, length);
                }
                else
                {
                    newFilter = new DistanceFilter(SearchField, operatorType, length);
                }
                ReplaceFilterPart(newFilter);
            }
            // The operator is remembered even without a filter, so the first typed text uses it.
            CurrentOperator = operatorType;
            RefreshControls();
        }
        #endregion
    }
}
