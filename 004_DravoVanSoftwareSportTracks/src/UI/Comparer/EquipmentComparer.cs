/*
 * Orders equipment items for a sortable list, either by one of the built-in columns or by a custom
 * data field found for the column id. Create turns a column id into a comparer; it tries the
 * logbook's custom fields first, then the Columns names, and returns null when neither fits.
 * IsValidColumn checks an id the same way without building a comparer. Compare swaps its operands
 * for descending order and compares the chosen column's value. It then breaks ties by lowercase
 * name and then by hash code, so distinct items never compare equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.SportTracks.UI.Comparer
{
    class EquipmentComparer : IComparer<IEquipmentItem>
    {
        /// <summary>
        /// Each name must match a column id exactly, because Create parses ids with Enum.Parse and
        /// IsValidColumn compares them with Equals, and both are case-sensitive.
        /// </summary>
        public enum Columns
        {
            Name,
            Type,
            ExpectedLife,
            LifeRemainingStatus,
            TotalUse,
            TotalUseTime,
            TotalUseDistance,
            LastUsed,
            Usage,
            LifeRemaining,
            ReplacementDate,
            DatePurchased,
            PurchasePrice,
            PurchaseLocation,
            Age,
            Notes,
            InUse
        }

        public static EquipmentComparer Create(ILogbook logbook, string columnId, bool bAscend)
        {
            try
            {
                // A custom field id takes precedence over a built-in column with the same name.
                ICustomDataFieldDefinition field = CustomFieldComparerUtils.GetFieldDefinitionForColumnId(logbook, columnId);
                if (field != null)
                    return new EquipmentComparer(field, bAscend);
                else
                    return new EquipmentComparer((Columns)Enum.Parse(typeof(Columns), columnId), bAscend);
            }
            catch
            {
                // Any exception is caught here, such as Enum.Parse failing on an unknown id, so
                // callers must check for a null result.
                return null;
            }
        }
        public static EquipmentComparer Default()
        {
            return new EquipmentComparer(Columns.Name, true);
        }

        public static bool IsValidColumn(ILogbook logbook, string columnId)
        {
            if (CustomFieldComparerUtils.IsCustomFieldColumnId(logbook, columnId)) return true;
            foreach (Columns type in Enum.GetValues(typeof(Columns)))
                if (columnId.Equals(type.ToString()))
                    return true;
            return false;
        }

        /// <summary>
        /// When this is set, the comparer is in custom-field mode and column is ignored. Only the
        /// second constructor sets it.
        /// </summary>
        private ICustomDataFieldDefinition customField;
        private Columns column;
        private bool bAscend;

        private EquipmentComparer(Columns column, bool bAscend)
        {
            this.column = column;
            this.bAscend = bAscend;
        }

        private EquipmentComparer(ICustomDataFieldDefinition customField, bool bAscend)
        {
            this.customField = customField;
            this.bAscend = bAscend;
        }

        #region IComparer<Type> Members

        public int Compare(IEquipmentItem x, IEquipmentItem y)
        {
            if (x == y) return 0;
            IEquipmentItem e1 = x;
            IEquipmentItem e2 = y;
            // Descending order is done by swapping operands, so every comparison below is
            // reversed, including the name tie-break. The hash tie-break at the end still uses the
            // original x and y, so it is not flipped.
            if (!bAscend)
            {
                e1 = y;
                e2 = x;
            }
            // Always do secondary sort by name
            int retVal = e1.Name.ToLower().CompareTo(e2.Name.ToLower());
            // The name comparison is passed in as the fallback for the custom field comparison.
            // The tie-break cascade below is not reached on this path.
            if (customField != null)
                return CustomFieldComparerUtils.CompareCustomValues(customField, e1, e2, retVal);
            switch (column)
            {
                case Columns.Name:
                    retVal = e1.Name.ToLower().CompareTo(e2.Name.ToLower());
                    break;
                case Columns.Type:
                    retVal = e1.Type.ToLower().CompareTo(e2.Type.ToLower());
                    break;
                case Columns.ExpectedLife: 
                    // Uses the first unit that both items define, checking kilometers, then
                    // months, then hours. If no unit is shared, it compares only whether
                    // kilometers is missing, and false sorts before true. So an item with 500 km
                    // comes before one with NaN km, and two items that both lack kilometers
                    // compare 0 and fall through to the name tie-break.
                    if (!float.IsNaN(e1.ExpectedLifeKilometers) && !float.IsNaN(e2.ExpectedLifeKilometers))
                        retVal = e1.ExpectedLifeKilometers.CompareTo(e2.ExpectedLifeKilometers);
                    else if (!float.IsNaN(e1.ExpectedLifeMonths) && !float.IsNaN(e2.ExpectedLifeMonths))
                        retVal = e1.ExpectedLifeMonths.CompareTo(e2.ExpectedLifeMonths);
                    else if (!float.IsNaN(e1.ExpectedLifeHours) && !float.IsNaN(e2.ExpectedLifeHours))
                        retVal = e1.ExpectedLifeHours.CompareTo(e2.ExpectedLifeHours);
                    else
                        retVal = float.IsNaN(e1.ExpectedLifeKilometers).CompareTo(float.IsNaN(e2.ExpectedLifeKilometers));
                    break;
                case Columns.LifeRemainingStatus:
                    // EquipmentInfo is built afresh for both items on every comparison to get the
                    // derived use and life values.
                    EquipmentInfo infoS1 = new EquipmentInfo(e1);
                    EquipmentInfo infoS2 = new EquipmentInfo(e2);
                    retVal = infoS1.LifeRemainingStatus.CompareTo(infoS2.LifeRemainingStatus);
                    break;
                case Columns.TotalUse: 
                    EquipmentInfo info1 = new EquipmentInfo(e1);
                    EquipmentInfo info2 = new EquipmentInfo(e2);
                    // Use is measured in the unit the expected life is set in, chosen in the same
                    // order as ExpectedLife: kilometers, then days for months, then time for
                    // hours.
                    if (!float.IsNaN(e1.ExpectedLifeKilometers) && !float.IsNaN(e2.ExpectedLifeKilometers))
                        retVal = info1.CurrentUseKilometers.CompareTo(info2.CurrentUseKilometers);
                    else if (!float.IsNaN(e1.ExpectedLifeMonths) && !float.IsNaN(e2.ExpectedLifeMonths))
                        retVal = info1.CurrentUseDays.CompareTo(info2.CurrentUseDays);
                    else if (!float.IsNaN(e1.ExpectedLifeHours) && !float.IsNaN(e2.ExpectedLifeHours))
                        retVal = info1.CurrentUseTime.CompareTo(info2.CurrentUseTime);
                    else
                        retVal = float.IsNaN(e1.ExpectedLifeKilometers).CompareTo(float.IsNaN(e2.ExpectedLifeKilometers));
                    break;
                case Columns.TotalUseTime:
                    EquipmentInfo infoT1 = new EquipmentInfo(e1);
                    EquipmentInfo infoT2 = new EquipmentInfo(e2);
                    retVal = infoT1.CurrentUseTime.CompareTo(infoT2.CurrentUseTime);
                    break;
                case Columns.TotalUseDistance:
                    EquipmentInfo infoD1 = new EquipmentInfo(e1);
                    EquipmentInfo infoD2 = new EquipmentInfo(e2);
                    retVal = infoD1.CurrentUseKilometers.CompareTo(infoD2.CurrentUseKilometers);
                    break;
                case Columns.LastUsed: 
                    EquipmentInfo infoLU1 = new EquipmentInfo(e1);
                    EquipmentInfo infoLU2 = new EquipmentInfo(e2);
                    retVal = infoLU1.LastUsed.CompareTo(infoLU2.LastUsed);
                    break;
                case Columns.Usage: 
                    EquipmentInfo infoUP1 = new EquipmentInfo(e1);
                    EquipmentInfo infoUP2 = new EquipmentInfo(e2);
                    retVal = infoUP1.UsagePerWeek.CompareTo(infoUP2.UsagePerWeek);
                    break;
                case Columns.LifeRemaining: 
                    EquipmentInfo infoRK1 = new EquipmentInfo(e1);
                    EquipmentInfo infoRK2 = new EquipmentInfo(e2);
                    if (!float.IsNaN(e1.ExpectedLifeKilometers) && !float.IsNaN(e2.ExpectedLifeKilometers))
                        retVal = infoRK1.LifeRemainingKilometers.CompareTo(infoRK2.LifeRemainingKilometers);
                    else if (!float.IsNaN(e1.ExpectedLifeMonths) && !float.IsNaN(e2.ExpectedLifeMonths))
                        retVal = infoRK1.LifeRemainingDays.CompareTo(infoRK2.LifeRemainingDays);
                    else if (!float.IsNaN(e1.ExpectedLifeHours) && !float.IsNaN(e2.ExpectedLifeHours))
                        retVal = infoRK1.LifeRemainingHours.CompareTo(infoRK2.LifeRemainingHours);
                    else
                        retVal = float.IsNaN(e1.ExpectedLifeKilometers).CompareTo(float.IsNaN(e2.ExpectedLifeKilometers));
                    break;
                case Columns.ReplacementDate:
                    EquipmentInfo infoRD1 = new EquipmentInfo(e1);
                    EquipmentInfo infoRD2 = new EquipmentInfo(e2);
                    retVal = infoRD1.ReplacementDate.CompareTo(infoRD2.ReplacementDate);
                    break;
                case Columns.DatePurchased:
                    retVal = e1.DatePurchased.CompareTo(e2.DatePurchased);
                    break;
                case Columns.PurchasePrice:
                    // Price is compared as lowercase text, not as a number, so "100" sorts before
                    // "20".
                    retVal = e1.PurchasePrice.ToLower().CompareTo(e2.PurchasePrice.ToLower());
                    break;
                case Columns.PurchaseLocation:
                    retVal = e1.PurchaseLocation.ToLower().CompareTo(e2.PurchaseLocation.ToLower());
                    break;
                case Columns.Age:
                    EquipmentInfo infoA1 = new EquipmentInfo(e1);
                    EquipmentInfo infoA2 = new EquipmentInfo(e2);
                    retVal = infoA1.AgeDays.CompareTo(infoA2.AgeDays);
                    break;
                case Columns.Notes:
                    retVal = e1.Notes.ToLower().CompareTo(e2.Notes.ToLower());
                    break;
                case Columns.InUse:
                    retVal = e1.InUse.CompareTo(e2.InUse);
                    break;
            }
            // Example of the cascade: two items both named "Shoe" with equal column values fall
            // through to their hash codes. Only if those also match is -1 returned, so a
            // non-identical pair never yields 0.
            if (retVal == 0) { //important to return 0 only for identical items, otherwise sorted Dictionary treats non-identical items as duplicates
                retVal = e1.Name.ToLower().CompareTo(e2.Name.ToLower());
                if (retVal == 0)
                    retVal = x.GetHashCode().CompareTo(y.GetHashCode());
                if (retVal == 0)
                    retVal = -1;
            }
            return retVal;
        }

        #endregion
    }
}
