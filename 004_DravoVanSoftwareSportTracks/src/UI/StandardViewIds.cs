/*
 * Holds fixed Guid identifiers for the built-in views, one public static field per view.
 */
using System;
using System.Windows.Forms;

namespace DravoVanSoftware.SportTracks.UI
{
    class StandardViewIds
    {
        public static Guid DailyActivity = new Guid("1dc82ca0-88aa-45a5-a6c6-c25f56ad1fc3");
        public static Guid Reports = new Guid("99498256-cf51-11db-9705-005056c00008");
        public static Guid Browser = new Guid("f8a828fc-c497-11db-96fe-005056c00008");
        public static Guid Routes = new Guid("e9a99ef8-c497-11db-96fe-005056c00008");
        public static Guid Athlete = new Guid("709e607b-cb51-431c-ba3f-197ab4df3de0");
        public static Guid Equipment = new Guid("92e1a9b4-de58-11db-9705-00e08161165f");
        public static Guid Categories = new Guid("2cfdc5ac-d8d0-11db-9705-005056c00008");

        /// <summary>
        /// Id for the logbook properties view, kept apart from the main view ids above.
        /// </summary>
        public static Guid LogbookProperties = new Guid("74a895da-8b22-4238-81bc-d93b69f04d8c");
    }
}
