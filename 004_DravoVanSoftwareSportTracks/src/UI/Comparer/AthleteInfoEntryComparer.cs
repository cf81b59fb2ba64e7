/*
 * Orders athlete info entries by date, or by a logbook custom field with the date comparison
 * handed to the custom-field comparison. Create turns a column id into a comparer, trying custom
 * fields before the names in Columns. Compare swaps its arguments when descending, so one
 * comparison path serves both directions.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Comparer
{
    internal class AthleteInfoEntryComparer : IComparer<IAthleteInfoEntry>
    {
        public enum Columns
        {
            Date
        }

        ICustomDataFieldDefinition customField;
        Columns column;
        bool bAscend;

        /// <summary>
        /// Any exception, including Enum.Parse rejecting an unknown name, makes this return null,
        /// so callers must check the result before sorting with it.
        /// </summary>
        public static AthleteInfoEntryComparer Create(ILogbook logbook, string columnId, bool bAscend)
        {
            try
            {
                ICustomDataFieldDefinition fieldDef = CustomFieldComparerUtils.GetFieldDefinitionForColumnId(logbook, columnId);
                if (fieldDef != null)
                    return new AthleteInfoEntryComparer(fieldDef, bAscend);
                return new AthleteInfoEntryComparer((Columns)Enum.Parse(typeof(Columns), columnId), bAscend);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Date with bAscend false, which Compare turns into newest first.
        /// </summary>
        public static AthleteInfoEntryComparer Default()
        {
            return new AthleteInfoEntryComparer(Columns.Date, false);
        }

        public static bool IsValidColumn(ILogbook logbook, string columnId)
        {
            if (CustomFieldComparerUtils.IsCustomFieldColumnId(logbook, columnId))
                return true;

            // Built-in names are matched with case-sensitive string equality against each Columns
            // value.
            foreach (Columns columns in Enum.GetValues(typeof(Columns)))
            {
                if (columnId.Equals(columns.ToString()))
                    return true;
            }
            return false;
        }

        public int Compare(IAthleteInfoEntry x, IAthleteInfoEntry y)
        {
            if (ReferenceEquals(x, y))
                return 0;

            IAthleteInfoEntry first = x;
            IAthleteInfoEntry second = y;
            // Example: descending, x dated Jan 1 and y dated Jan 2 gives y.Date.CompareTo(x.Date)
            // = 1, so x sorts after y.
            if (!bAscend)
            {
                first = y;
                second = x;
            }

            int comparison;
            
            // The date result is computed in both cases; for a custom field it is passed to
            // CompareCustomValues instead of being returned directly.
            comparison = first.Date.CompareTo(second.Date);
            if (customField != null)
                return CustomFieldComparerUtils.CompareCustomValues(customField, first, second, comparison);
            if (comparison == 0)
                comparison = x.GetHashCode().CompareTo(y.GetHashCode());

            // Distinct entries never compare as 0; equal hash codes give -1.
            if (comparison == 0)
                comparison = -1;
            return comparison;
        }

        private AthleteInfoEntryComparer(Columns column, bool bAscend)
        {
            this.column = column;
            this.bAscend = bAscend;
        }
        private AthleteInfoEntryComparer(ICustomDataFieldDefinition customField, bool bAscend)
        {
            this.customField = customField;
            this.bAscend = bAscend;
        }

    }
}
