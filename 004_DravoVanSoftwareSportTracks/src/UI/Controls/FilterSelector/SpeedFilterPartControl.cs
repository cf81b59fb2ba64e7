using System.Collections.Generic;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    /// <summary>
    /// Filter on speed with less, more, about, exactly and between comparison
    /// </summary>
    public class SpeedFilterPartControl : TextBoxOperatorFilterPartControl
    {
        public SpeedFilterPartControl()
        {
            // default width, shouldn't really matter because we are on tablelayoutpanel
            Width = 280;
        }

        protected override bool IsValidFilterPart(DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria.IActivityFilterPart part)
        {
            return (part == null || part is SpeedFilter) && base.IsValidFilterPart(part);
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

            // create a filter based on operator choice, and one or two values
            SpeedFilter current = FilterPart as SpeedFilter;

            // An existing filter's operator takes priority over the selector's.
            OperatorTypes op = current != null ? current.OperatorType : CurrentOperator;

            IList<Token> values = ParseTextToTokens(TextBox.Text);

            IActivityFilterPart newFilter = CreateSpeedFilterPart(SearchField, op, values);
            ReplaceFilterPart(newFilter);
        }

        protected override void ChangeOperatorType(OperatorTypes operatorType)
        {
            SpeedFilter curFilter = FilterPart as SpeedFilter;
            if (curFilter != null)
            {
                if (curFilter.OperatorType == operatorType) return;

                // convert Km value to m/s, because the value1 is stored in Km and the below constructor
                // is a little confused about the unit it take, so we just give it a constant to work with
                Length length = new Length(curFilter.Value1Length.Value * 3600, curFilter.Value1Length.ValueUnits);
                // The value is taken from ValuesLength[0] first, then AboutValueLength, then
                // Value1Length. Each is scaled by 3600 in its own units, e.g. 2.5 becomes 9000.
                if (curFilter.AboutValueLength != null)
                    length = new Length(curFilter.AboutValueLength.Value * 3600, curFilter.AboutValueLength.ValueUnits);
                if (curFilter.ValuesLength.Count > 0)
                    length = new Length(curFilter.ValuesLength[0].Value * 3600, curFilter.ValuesLength[0].ValueUnits);

                IActivityFilterPart newFilter;
                if (operatorType == OperatorTypes.Between)
                {
                    // Switching to Between starts with an empty-width range of length..length.
                    newFilter = new SpeedFilter(SearchField, length, length);
                }
                else
                {
                    newFilter = new SpeedFilter(SearchField, operatorType, length);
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
