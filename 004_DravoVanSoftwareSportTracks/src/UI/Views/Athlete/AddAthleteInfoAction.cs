/*
 * Toolbar action that opens the AddAthleteInfo dialog, defaulted to today and styled with the
 * application's current theme, and hands an accepted date to the view that supplied the selection.
 */
using System;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Athlete;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Actions;
using DravoVanSoftware.SportTracks.Actions;
using System.Windows.Forms;

namespace DravoVanSoftware.SportTracks.UI.Views.Athlete
{
    class AddAthleteInfoAction : Actions.ActionBase
    {
        #region Ctor
        public AddAthleteInfoAction(IApplication application, ISelectionProvider selectionProvider)
        {
            this.application = application;
            this.selectionProvider = selectionProvider;
        }
        #endregion

        public override string Title
        {
            get
            {
                return DravoVanSoftware.SportTracks.Properties.Resources.UI_Views_Athlete_AddAthleteInfoAction_Text;
            }
        }

        public override Image Image
        {
            get
            {
                return CommonResources.Images.DocumentAdd16;
            }
        }

        /// <summary>
        /// Does nothing without an open logbook. A cancelled dialog or a date left at
        /// DateTime.MinValue adds nothing; otherwise selectionProvider must be a MainView of this
        /// namespace, or the cast throws InvalidCastException.
        /// </summary>
        public override void Run(Rectangle rectButton)
        {
            DravoVanSoftware.Common.Data.Fitness.ILogbook logbook = AthletePlugin.Instance.Application.Logbook;
            if (logbook != null)
            {
                AddAthleteInfo dlg = new AddAthleteInfo();
                dlg.ThemeChanged(AthletePlugin.Instance.Application.VisualTheme);
                dlg.Date = System.DateTime.Today;
                
                if (dlg.ShowDialog() == DialogResult.OK && dlg.Date != System.DateTime.MinValue)
                {
                    ((MainView)selectionProvider).AddItem(dlg.Date);
                }
            }
        }

        /// <summary>
        /// Yields the item only when exactly one is selected; no list, an empty one or several
        /// items give null.
        /// </summary>
        private object SelectedItem
        {
            get
            {
                System.Collections.IList list = selectionProvider.SelectedItems;
                if (list != null && list.Count == 1)
                {
                    return list[0];
                }
                return null;
            }
        }

        #region Private members
        IApplication application;
        ISelectionProvider selectionProvider;
        AthletePlugin plugin = AthletePlugin.Instance;
        #endregion
    }
}
