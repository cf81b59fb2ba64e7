/*
 * Orders actions by title, ignoring case. Equal titles fall back to hash codes, so distinct
 * actions keep separate positions in sorted collections.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Comparer
{
    class ActionNameComparer : IComparer<IAction>
    {
        #region IComparer<IAction> Members

        public int Compare(IAction x, IAction y)
        {
            if (Object.ReferenceEquals(x, y))
                return 0;

            int result = x.Title.ToLower().CompareTo(y.Title.ToLower());
            if (result == 0)
                result = x.GetHashCode().CompareTo(y.GetHashCode());
            // Reached only when two distinct instances tie on both title and hash code.
            if (result == 0)
                result = -1; // Different but same.. change to not equal

            return result;
        }

        #endregion
    }
}
