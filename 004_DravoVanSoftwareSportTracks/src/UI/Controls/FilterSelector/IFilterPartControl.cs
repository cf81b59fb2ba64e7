using System;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data.Preferences;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    /// <summary>
    /// One part of the activity filter selector: edits the filter part of one search field.
    /// </summary>
    public interface IFilterPartControl
    {
        /// <summary>The control shown in the selector.</summary>
        Control Control { get; }
        ILogbook Logbook { get; set; }
        ActivityFilterCriteria.SearchField SearchField { get; set; }
        ActivityFilterCriteria FilterCriteria { set; }

        /// <summary>Shows a part of the criteria; false when the part is not one this control edits.</summary>
        bool SetFilterPart(ActivityFilterCriteria.IActivityFilterPart part);

        void ThemeChanged(ITheme visualTheme);
        void UICultureChanged(CultureInfo culture);

        event EventHandler RemoveButtonClicked;
    }
}
