using System;
using System.Collections;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.Tests.Views
{
    /// <summary>A calendar with no control: the view code reads and sets its selected day.</summary>
    internal class TestCalendar : ICalendar
    {
        private DateTime selected = DateTime.Today;

        public DateTime Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                if (SelectedChanged != null) SelectedChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedChanged;

        public void SetHighlightedDates(IList<DateTime> dates)
        {
        }

        public void SetMarkedDates(IList<DateTime> dates)
        {
        }
    }

    /// <summary>A selection the test sets; it tells its listeners of each change.</summary>
    internal class TestSelection : ISelectionProvider
    {
        private IList selected = new object[0];

        public IList SelectedItems
        {
            get { return selected; }
            set
            {
                selected = value;
                if (SelectedItemsChanged != null) SelectedItemsChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedItemsChanged;
    }
}
