using System.Collections.Generic;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Preferences;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart
{
    internal class ActivityReportChartPage : DetailPageBase, IDetailPage, IDialogPage, INotifyPropertyChanged, IPageImage
    {
        private ActivityReportChartPage()
            : this(Guid.Empty)
        {
        }

        public ActivityReportChartPage(Guid id)
            : base(id)
        {
        }

        public virtual Image Image
        {
            get
            {
                return null;
            }
        }

        public virtual Control ControlPanel
        {
            get
            {
                return null;
            }
        }

        public virtual IApplication Application
        {
            set
            {
            }
        }

        public virtual void GetChartPreferences(ChartsPagePreferences.ChartPreferences preferences)
        {
        }

        public virtual ChartsPagePreferences.ChartPreferences ChartPreferences
        {
            set
            {
            }
        }

        public virtual void SetActivities(ILogbook logbook, IList<IActivity> allActivities, IList<IActivity> selectedActivities)
        {
        }
    }
}
