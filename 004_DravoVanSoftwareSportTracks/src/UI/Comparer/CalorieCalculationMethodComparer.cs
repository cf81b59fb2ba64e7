/*
 * Sorts calorie calculation methods alphabetically by name, ignoring case. It implements both the
 * generic and the non-generic comparer interfaces, so typed and untyped lists can share it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.UI.Comparer
{
    /// <summary>
    /// Compares two custom methods by their Name.
    /// </summary>
    internal class CalorieCalculationMethodComparer : IComparer, IComparer<ICalorieCalculationMethod>
    {
        #region IComparer<ICalorieCalculationMethod> Members

        public int Compare(ICalorieCalculationMethod x, ICalorieCalculationMethod y)
        {
            // Both names are lowered with the current culture first, so "Running" and "running"
            // compare equal.
            return x.Name.ToLower().CompareTo(y.Name.ToLower());
        }

        #endregion

        #region IComparer Members

        public int Compare(object x, object y)
        {
            if (x is ICalorieCalculationMethod && y is ICalorieCalculationMethod)
                return Compare((ICalorieCalculationMethod)x, (ICalorieCalculationMethod)y);

            // If either argument is not a calorie method, the two are ordered only by hash code,
            // which has nothing to do with their names.
            return x.GetHashCode().CompareTo(y.GetHashCode());
        }

        #endregion
    }
}
