/*
 * Gives a grouped equipment list its tree shape: each equipment item is nested under the item it
 * is part of, and its sub-parts are listed as its children. Elements that are not equipment items,
 * such as group nodes, are left to the base provider.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Content
{
   class GroupedEquipmentItemContentProvider : GroupedItemContentProvider<IEquipmentItem>
   {
      public override object GetParent(object element)
      {
         if (element is IEquipmentItem)
         {
            IEquipmentItem eq = (IEquipmentItem)element;
            // Equipment with no PartOf owner falls back to the base provider's parent, such as its
            // group.
            if (eq.PartOf != null)
            {
               return eq.PartOf;
            }
         }
         return base.GetParent(element);
      }

      public override bool HasChildren(object element)
      {
         if (element is IEquipmentItem)
         {
            return ((IEquipmentItem)element).SubParts.Count > 0;
         }
         return base.HasChildren(element);
      }

      public override IList GetChildren(object parentElement)
      {
         if (parentElement is IEquipmentItem)
         {
            IEquipmentItem eq = (IEquipmentItem) parentElement;
            // Copies SubParts into a new non-generic list, so callers get a list separate from the
            // item's own collection.
            IList items = new ArrayList();
            foreach (IEquipmentItem subPart in eq.SubParts)
            {
               items.Add(subPart);
            }
            return items;
         }
         return base.GetChildren(parentElement);
      }
   }
}
