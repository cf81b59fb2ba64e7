/*
 * Orders routes for a sortable list, either by one of the built-in Columns or by a logbook custom
 * data field. Create turns a column id into a comparer, trying custom fields first and then the
 * Columns names, and returns null if neither works; IsValidColumn runs the same two checks without
 * building a comparer. Compare swaps its operands for descending order, and for built-in columns
 * it breaks ties by case-insensitive name, then by hash code, so distinct route objects never
 * compare as equal.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;

namespace DravoVanSoftware.SportTracks.UI.Comparer
{
   internal class RouteComparer : IComparer<IRoute>
   {
      /// <summary>
      /// When set, this field takes over from column: Compare returns the custom field result
      /// before the switch is reached.
      /// </summary>
      private readonly ICustomDataFieldDefinition customField;
      private readonly Columns column;
      private readonly bool bAscend;
      
      public enum Columns
      {
        Name, 
        Category,
        Location,
        Description,
        TotalDistance,
        TotalTime
      };

      /// <summary>
      /// Any exception from either lookup is swallowed, so an unknown id gives null rather than
      /// throwing, and callers must check the result.
      /// </summary>
      public static RouteComparer Create(ILogbook logbook, string columnId, bool bAscend)
      {
          try
          {
              ICustomDataFieldDefinition customField = CustomFieldComparerUtils.GetFieldDefinitionForColumnId(logbook, columnId);
              if (customField != null)
                  return new RouteComparer(customField, bAscend);
              else
                  return new RouteComparer((Columns) Enum.Parse(typeof(Columns), columnId), bAscend);
          }
          catch {}
          return null;
      }

      public static RouteComparer Default()
      {
          return new RouteComparer(Columns.Name, true);
      }

      public static bool IsValidColumn(ILogbook logbook, string columnId)
      {
          if (CustomFieldComparerUtils.IsCustomFieldColumnId(logbook, columnId))
              return true;
          // String.Equals is an exact, case-sensitive match, which agrees with the parse in
          // Create, and columnId must not be null.
          foreach (Columns column in Enum.GetValues(typeof(Columns)))
              if (columnId.Equals(column.ToString())) return true;
          return false;
      }

      public int Compare(IRoute x, IRoute y)
      {
         if (ReferenceEquals(x, y))
         {
            return 0;
         }

         IRoute activity1 = x;
         IRoute activity2 = y;

         // Swapping the operands instead of negating a result reverses every comparison below,
         // including the name tie-break, but not the hash step, which uses x and y directly.
         if (!bAscend)
         {
            activity1 = y;
            activity2 = x;
         }

         // The name comparison is computed first so it can be handed to CompareCustomValues, and
         // it also stands as the result for Columns.Name, which has no case in the switch.
         int compareResult = activity1.Name.ToLower().CompareTo(activity2.Name.ToLower());

         if (customField!=null)
            return CustomFieldComparerUtils.CompareCustomValues(customField, activity1, activity2, compareResult);

         switch (column)
         {
            case Columns.Category:
               compareResult = activity1.Category.ToLower().CompareTo(activity2.Category.ToLower());
               break;
            case Columns.Location:
               compareResult = activity1.Location.ToLower().CompareTo(activity2.Location.ToLower());
               break;
            case Columns.Description:
               compareResult = activity1.Description.ToLower().CompareTo(activity2.Description.ToLower());
               break;
            case Columns.TotalDistance:
               compareResult = activity1.TotalDistanceMeters.CompareTo(activity2.TotalDistanceMeters);
               break;
            case Columns.TotalTime:
               compareResult = activity1.TotalTime.CompareTo(activity2.TotalTime);
               break;
         }

         if (compareResult == 0)
         {
            compareResult = activity1.Name.ToLower().CompareTo(activity2.Name.ToLower());
         }

         if (compareResult == 0)
         {
            // Hash codes split routes whose key and name both match, for example two routes named
            // "Loop" with equal distance.
            compareResult = x.GetHashCode().CompareTo(y.GetHashCode());
         }

         if (compareResult == 0)
         {
            // This is reached only when two different objects also share a hash code; forcing -1
            // keeps them from counting as equal.
            compareResult = -1;
         }
         return compareResult;
      }

      private RouteComparer(Columns column, bool bAscend)
      {
         this.column = column;
         this.bAscend = bAscend;
      }

      /// <summary>
      /// This constructor leaves column at its default, but Compare never reads it once customField
      /// is set.
      /// </summary>
      private RouteComparer(ICustomDataFieldDefinition customField, bool bAscend)
      {
          this.customField = customField;
          this.bAscend = bAscend;
      }
   }
}
