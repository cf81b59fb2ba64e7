/*
 * Keeps the banner text in the form "page title - selection". It remembers the title the base sets
 * and appends the selected date or group name whenever that title or the provider's selection
 * changes. The settingText flag lets OnTextChanged tell its own composed writes apart from new
 * titles. Without it, the composed text would be taken as the title.
 */
using System;
using System.ComponentModel;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI.Controls;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView
{
    /// <summary>
    /// Page selector of the athlete detail pages whose banner text also names what the pages
    /// show: the selected date, or the selected group's name.
    /// </summary>
    internal class AthleteInfoDetailPageSelector : PageSelectorBanner
    {
        private ISelectionProvider selectionProvider;
        private string pageTitle = "";
        private bool settingText;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ISelectionProvider SelectionProvider
        {
            get { return selectionProvider; }
            // Moves the SelectedItemsChanged subscription from the old provider to the new one, so
            // only the current provider drives the banner. Setting null just unsubscribes and
            // leaves the bare title.
            set
            {
                if (selectionProvider != null)
                    selectionProvider.SelectedItemsChanged -= OnSelectedItemsChanged;
                selectionProvider = value;
                if (selectionProvider != null)
                    selectionProvider.SelectedItemsChanged += OnSelectedItemsChanged;
                RefreshBannerText();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // The base sets the current page's title; the selection is added to it.
            if (!settingText)
            {
                pageTitle = Text;
                RefreshBannerText();
            }
            base.OnTextChanged(e);
        }

        private void OnSelectedItemsChanged(object sender, EventArgs e)
        {
            RefreshBannerText();
        }

        private void RefreshBannerText()
        {
            string selected = "";
            // Only a single selected item names the banner. With no items, several items, or an
            // item of another type, the banner shows the bare title. For example, title "Details"
            // with a selected group named Summer gives "Details - Summer". A date is shown in the
            // current culture's short date form.
            if (selectionProvider != null && selectionProvider.SelectedItems != null && selectionProvider.SelectedItems.Count == 1)
            {
                object item = selectionProvider.SelectedItems[0];
                if (item is DateTime)
                    selected = ((DateTime)item).ToShortDateString();
                else if (item is GroupedAthleteInfoEntries)
                    selected = ((GroupedAthleteInfoEntries)item).GroupName;
            }
            // Without this flag, the assignment below would re-enter OnTextChanged, store the
            // composed text as the title and append the selection again on each refresh. The
            // finally block clears the flag even if setting Text throws.
            settingText = true;
            try
            {
                Text = selected.Length > 0 && pageTitle.Length > 0 ? pageTitle + " - " + selected : pageTitle;
            }
            finally
            {
                settingText = false;
            }
        }
    }
}
