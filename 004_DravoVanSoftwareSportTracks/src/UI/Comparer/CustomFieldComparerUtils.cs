/*
 * Supports table columns whose id is "Custom." followed by a custom data field id, which is looked
 * up in the logbook's field definitions. CompareCustomValues orders two value collections by that
 * field's values. When the values tie, it falls back to the caller's default, then to hash codes,
 * and finally to -1, so it never returns 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.SportTracks.UI.Comparer
{
  class CustomFieldComparerUtils
  {
    /// <summary>
    /// A null logbook gives false. For example, "Custom.Weight" yields the field id "Weight" and is
    /// true only if the logbook defines that field; "Custom." alone fails the length check.
    /// </summary>
    public static bool IsCustomFieldColumnId(ILogbook logbook, string columnId)
    {
      if (logbook != null)
      {
        string idPrefix = "Custom.";
        if (columnId.Length > idPrefix.Length && columnId.IndexOf(idPrefix) == 0)
        {
          string fieldId = columnId.Substring(idPrefix.Length);
          CustomDataFieldDefinition fieldDef = CustomDataFieldDefinition.FieldDefinitionForId(logbook, fieldId);
          if (fieldDef != null)
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Parses the id the same way as IsCustomFieldColumnId, but returns the definition, or null
    /// when there is no match.
    /// </summary>
    public static ICustomDataFieldDefinition GetFieldDefinitionForColumnId(ILogbook logbook, string columnId)
    {
      ICustomDataFieldDefinition f = null;
      if (logbook != null)
      {
        string idPrefix = "Custom.";
        if (columnId.Length > idPrefix.Length && columnId.IndexOf(idPrefix) == 0)
        {
          string fieldId = columnId.Substring(idPrefix.Length);
          f = CustomDataFieldDefinition.FieldDefinitionForId(logbook, fieldId);
        }
      }
      return f;
    }

    /// <summary>
    /// A null field skips the value comparison, so the result is decided only by defaultValue and
    /// the tie-breaks.
    /// </summary>
    public static int CompareCustomValues(ICustomDataFieldDefinition customField, ICustomDataValueCollection lhs, ICustomDataValueCollection rhs, int defaultValue)
    {
      int result = defaultValue;

      if (customField != null)
      {
        try
        {
          object customValueL = lhs.GetCustomDataValue(customField);
          object customValueR = rhs.GetCustomDataValue(customField);
          {
            // If only the right value is comparable, the comparison is reversed and negated. For
            // example, with a null left and a right of 5, Int32.CompareTo(null) gives a positive
            // value, so the null value sorts first.
            if (customValueL is IComparable)
              result = ((IComparable)customValueL).CompareTo(customValueR);
                        else if (customValueR is IComparable) {
                             result = ((IComparable)customValueR).CompareTo(customValueL);
                             result = -result;
                        }
                        else if ((customValueL == null) && (customValueR == null)) {
                             result = 0;
                        }
                        else
                             {
                             result = 0;
                        }
          }
        }
        catch { }
      }

      // Equal values, or an exception such as CompareTo rejecting a value of another type (which
      // leaves result at its starting value), defer to the caller's default.
      if (result == 0)
        result = defaultValue;

      // Tells apart two distinct collections when the field and the default give no order.
      if (result == 0)
        result = lhs.GetHashCode().CompareTo(rhs.GetHashCode());  // Make sure we can distinguish between the two

      // Guarantees a nonzero result even when the hash codes are equal.
      if (result == 0)
        result = -1;

      return result;
    }
  }
}
