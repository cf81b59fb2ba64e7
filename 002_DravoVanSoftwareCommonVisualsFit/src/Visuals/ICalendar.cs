using System;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// The application's calendar: one selected day, plus highlighted and marked days.
    /// </summary>
    public interface ICalendar
    {
        DateTime Selected { get; set; }
        event EventHandler SelectedChanged;
        void SetHighlightedDates(IList<DateTime> dates);
        void SetMarkedDates(IList<DateTime> dates);
    }
}
