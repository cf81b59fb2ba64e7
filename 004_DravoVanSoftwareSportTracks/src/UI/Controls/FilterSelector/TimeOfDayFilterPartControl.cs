/*
 * Edits a time-of-day filter through a read-only text box and a combo button. The button opens a
 * checkbox list of five fixed times of day and pre-checks those held by the current
 * TimeOfDayFilter. When the user confirms, the checked values replace the filter part and the
 * control is redrawn.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using static DravoVanSoftware.Common.Visuals.TreeList;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    public class TimeOfDayFilterPartControl : TextBoxFilterPartControl
    {
        public TimeOfDayFilterPartControl()
        {
            // The user cannot type a value, so the filter can change only through the checkbox
            // list opened by the combo button.
            TextBox.ReadOnly = true;
            this.Width = 260;
        }

        protected override bool HasComboButton
        {
            get { return true; }
        }

        protected override bool IsValidFilterPart(IActivityFilterPart part)
        {
            // A null part is allowed so that an empty filter still counts as valid. Any other part
            // must be a TimeOfDayFilter and must also pass the base check.
            return (part == null || part is TimeOfDayFilter) && base.IsValidFilterPart(part);
        }

        protected override void OnTextBoxButtonClick(object sender, System.EventArgs e)
        {
            // Make a list of all possible times of day.
            IList<LabeledItem<Time.TimeOfDay>> allTimesOfDay = new LabeledItem<Time.TimeOfDay>[] {
                new LabeledItem<Time.TimeOfDay>(Time.TimeOfDay.Morning, Time.ToString(Time.TimeOfDay.Morning)),
                new LabeledItem<Time.TimeOfDay>(Time.TimeOfDay.Afternoon, Time.ToString(Time.TimeOfDay.Afternoon)),
                new LabeledItem<Time.TimeOfDay>(Time.TimeOfDay.Day, Time.ToString(Time.TimeOfDay.Day)),
                new LabeledItem<Time.TimeOfDay>(Time.TimeOfDay.Evening, Time.ToString(Time.TimeOfDay.Evening)),
                new LabeledItem<Time.TimeOfDay>(Time.TimeOfDay.Night, Time.ToString(Time.TimeOfDay.Night))
            };

            // Compare with what is selected.
            IList<LabeledItem<Time.TimeOfDay>> selectedTimesOfDay = new List<LabeledItem<Time.TimeOfDay>>();

            TimeOfDayFilter filter = FilterPart as TimeOfDayFilter;
            // With no current TimeOfDayFilter, an empty array means that no item is pre-checked.
            IList<Time.TimeOfDay> editorTimesOfDay = filter != null ? filter.EditorTimesOfDay : new Time.TimeOfDay[0];
            // Walking allTimesOfDay rather than editorTimesOfDay keeps the checked items in
            // display order. It also passes the same LabeledItem instances that the list shows.
            // Values outside the five offered are not checked.
            foreach (LabeledItem<Time.TimeOfDay> labeledItem in allTimesOfDay)
                if (editorTimesOfDay.Contains(labeledItem.Item)) selectedTimesOfDay.Add(labeledItem);

            // Using a more limited world view, give the users a List with Checkboxes on which they can select multiple times of days from.
            SelectFromCheckboxList(Theme, TextBox, allTimesOfDay, selectedTimesOfDay, delegate(IList<LabeledItem<Time.TimeOfDay>> selectedChecked)
            {
                // The callback unwraps the checked labels back into raw TimeOfDay values before
                // building the filter.
                IList<Time.TimeOfDay> selectedTimesOfDay2 = new List<Time.TimeOfDay>();
                foreach (LabeledItem<Time.TimeOfDay> labeledItem in selectedChecked)
                    selectedTimesOfDay2.Add(labeledItem.Item);

                ReplaceFilterPart(BuildFilterPart(selectedTimesOfDay2));
                RefreshControls();
            });
        }

        /// <summary>
        /// Construct the filter part from the list of times of day.
        /// </summary>
        private IActivityFilterPart BuildFilterPart(IList<Time.TimeOfDay> checkedItems)
        {
            // An empty selection returns null, which removes the time-of-day part from the filter.
            if (checkedItems.Count == 0)
                return null;

            // A single choice uses the Exactly operator, so checking only Evening gives an
            // "Exactly Evening" filter. Two or more choices use the list constructor.
            if (checkedItems.Count == 1)
                return new TimeOfDayFilter(SearchField, OperatorTypes.Exactly, checkedItems[0]);

            return new TimeOfDayFilter(SearchField, checkedItems);
        }
    }
}
