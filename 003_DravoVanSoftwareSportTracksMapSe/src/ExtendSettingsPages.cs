/*
 * Supplies the plugin's settings pages as one list holding a single MapOptionsPage. The list is
 * built on first access and then shared by every instance, because the field is static.
 */
using System.Collections.Generic;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.MapServer.Terraserver.Settings;

namespace DravoVanSoftware.SportTracks.MapServer.Terraserver
{
    class ExtendSettingsPages : IExtendSettingsPages
    {
        #region IExtendSettingsPages Members
        static IList<ISettingsPage> pages = null;
        public IList<ISettingsPage> SettingsPages
        {
            get
            {
                LoadPages();
                return pages;
            }
        }
        /// <summary>
        /// Returns at once after the first call, so every caller gets the same list object.
        /// </summary>
        private void LoadPages()
        {
            if (pages != null)
                return;

            pages = new List<ISettingsPage>();
            pages.Add(new MapOptionsPage());
        }
        #endregion
    }
}
