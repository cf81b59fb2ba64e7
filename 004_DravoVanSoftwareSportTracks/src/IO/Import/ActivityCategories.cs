using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.IO.Import
{
    /// <summary>
    /// Finds the logbook categories that stand for a sport named in an imported file, by the
    /// category names used for it (the built-in localized name included).
    /// </summary>
    internal static class ActivityCategories
    {
        internal enum StandardCategory
        {
            Run,
            Bike,
            Swim,
            Walk,
            Rowing,
            XCSki,
            Other,
        }

        /// <summary>
        /// Every category, searched depth first, whose name starts with one of the sport's names,
        /// ignoring case. The matches of the first name come first, so the first entry is the best
        /// one. An empty list when none matches.
        /// </summary>
        internal static IList<IActivityCategory> FindCategories(IEnumerable<IActivityCategory> categories, StandardCategory standard)
        {
            List<IActivityCategory> found = new List<IActivityCategory>();
            foreach (string name in Names(standard))
            {
                AddMatching(categories, name, found);
            }
            return found;
        }

        private static void AddMatching(IEnumerable<IActivityCategory> categories, string name, IList<IActivityCategory> found)
        {
            foreach (IActivityCategory category in categories)
            {
                if (category.Name.StartsWith(name, true, null) && !found.Contains(category))
                {
                    found.Add(category);
                }
                AddMatching(category.SubCategories, name, found);
            }
        }

        private static string[] Names(StandardCategory standard)
        {
            switch (standard)
            {
                case StandardCategory.Run:
                    return new string[] { Properties.Resources.Data_ActivityCategory_MyActivities_Running_Name, "Running", "Run" };
                case StandardCategory.Bike:
                    return new string[] { Properties.Resources.Data_ActivityCategory_MyActivities_Cycling_Name, "Cycling", "Biking", "Bike" };
                case StandardCategory.Swim:
                    return new string[] { Properties.Resources.Data_ActivityCategory_MyActivities_Swimming_Name, "Swimming", "Swim" };
                case StandardCategory.Walk:
                    return new string[] { "Walking", "Walk", "Hiking" };
                case StandardCategory.Rowing:
                    return new string[] { "Rowing", "Row" };
                case StandardCategory.XCSki:
                    return new string[] { "Cross country", "Cross-country", "Skiing", "Ski" };
                default:
                    return new string[] { Properties.Resources.Data_ActivityCategory_MyActivities_Other_Name, "Other", "Misc" };
            }
        }
    }
}
