/*
 * Edits an equipment filter as text tokens, either typed into the text box or picked in a popup
 * with checkboxes that lists the logbook's equipment grouped by whether it is in use. Typing
 * parses the text into tokens and replaces the filter part directly. The popup pre-checks items
 * whose names equal quoted tokens of the current filter. Each checkbox change or single item pick
 * rebuilds a TextFilter of quoted equipment names through BuildFilterPart and refreshes the
 * controls. Empty text or an empty selection replaces the filter part with null, which clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;

using DravoVanSoftware.SportTracks.Data;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
   public class EquipmentFilterPartControl : TextBoxFilterPartControl
   {
      public EquipmentFilterPartControl()
      {
      }

      #region TextBoxFilterPartControl Overrides

      protected override bool HasComboButton
      {
         get
         {
            return true;
         }
      }

      protected override bool IsValidFilterPart(IActivityFilterPart part)
      {
         // Null is accepted because the part may not exist yet; anything else must be a TextFilter
         // and still pass the base check.
         return (part == null || part is TextFilter) && base.IsValidFilterPart(part);
      }


      protected override string EditorText
      {
         get
         {
            TextFilter textFilter = FilterPart as TextFilter;
            if (textFilter == null || textFilter.Tokens.Count==1) // if there is only one item, don't bother showing text
            {
               return base.EditorText;
            }
            else
            {
               // With several tokens, the text box shows the filter's summary text instead of the
               // raw token list.
               return textFilter.MultipleItemsEditorText;
            }
         }
      }

      protected override void OnTextBoxTextChanged(object sender, EventArgs e)
      {
         // Text written while the control refreshes itself is not user input, so it must not
         // replace the filter part.
         if (RefreshingControl || !HasFilterCriteria)
         {
            return;
         }

         IList<Token> tokens = ParseTextToTokens(TextBox.Text);
         // Text that parses to no tokens replaces the filter part with null, which removes the
         // equipment criterion.
         ReplaceFilterPart((tokens.Count > 0) ? (new TextFilter(SearchField, tokens)) : null);
      }

      #endregion

      /// <summary>
      /// Group rows in the popup are labeled with their group name, and equipment rows fall back to
      /// the equipment selector's labels.
      /// </summary>
      private class PopupLabelProvider : EquipmentSelector.SelectorEquipmentItemListLabelProvider
      {
         public PopupLabelProvider(TreeList tree, ImageThumbnailSize imageSize, Common.Data.Measurement.Length.Units distanceUnits)
            : base(tree, imageSize, distanceUnits)
         {
         }

         public override string GetText(object element, TreeList.Column column)
         {
            if (element is GroupedItem<IEquipmentItem>)
            {
               return ((GroupedItem<IEquipmentItem>)element).GroupName;
            }
            else
            {
               return base.GetText(element, column);
            }
         }

      }

      protected override void OnTextBoxButtonClick(object sender, EventArgs e)
      {
         if (Logbook == null)
         {
            return;
         }

         // Kilometers are used when no application instance exists; a selected category filter
         // overrides this with the large unit matching its distance units.
         Common.Data.Measurement.Length.Units distanceUnits = (Application.Instance != null) ? Application.Instance.SystemPreferences.DistanceUnits : Common.Data.Measurement.Length.Units.Kilometer;
         if (Application.Instance != null && Application.Instance.DisplayOptions.SelectedCategoryFilter != null)
         {
            distanceUnits = DravoVanSoftware.Common.Data.Measurement.Length.LargeUnits(Application.Instance.DisplayOptions.SelectedCategoryFilter.DistanceUnits);
         }

         System.Windows.Forms.Control opposite = TextBox;

         TextFilter textFilter = FilterPart as TextFilter;
         // With no text filter, an empty array makes the matching loops below run zero times.
         IList<Token> tokens = (textFilter != null) ? textFilter.Tokens : new Token[] { };

         // get all values that are "quoted =true"
         IList<String> tokenTexts = new List<String>();
         foreach (Token token in tokens)
         {
            // Only quoted tokens are compared with equipment names; BuildFilterPart always writes
            // quoted tokens, so popup selections round-trip, while unquoted typed words check
            // nothing.
            if (token.Quoted)
            {
               tokenTexts.Add(token.Text);
            }
         }

         TreeListPopup popup = new TreeListPopup();
         popup.RightToLeft = opposite.RightToLeft;
         popup.ThemeChanged(Theme);
         popup.Tree.Columns.Add(new TreeList.Column("Name"));
         popup.Tree.CheckBoxes = true;
         popup.Tree.ShowPlusMinus = true;
         IList<GroupedItem<IEquipmentItem>> items = GroupedEquipmentItems.GroupItems(Logbook.Equipment, GroupedEquipmentItems.GroupBy.InUse, Comparer.EquipmentComparer.Create(Logbook, "InUse", true));

         var initiallyChecked = new List<IEquipmentItem>();
         var initiallyExpanded = new ArrayList();

         foreach (IEquipmentItem item in Logbook.Equipment)
         {
            if (tokenTexts.Contains(item.Name))
            {
               initiallyChecked.Add(item);
            }
         }

         foreach (GroupedItem<IEquipmentItem> folder in items)
         {
            // Only groups whose key is the boolean true start expanded, together with every item
            // they contain.
            if (folder.GroupItem is bool && (bool)folder.GroupItem)
            {
               initiallyExpanded.Add(folder);
               foreach (IEquipmentItem item in folder.AllContainedItems)
               {
                  initiallyExpanded.Add(item);
               }
            }

            foreach (IEquipmentItem item in folder.AllContainedItems)
            {
               if (tokenTexts.Contains(item.Name))
               {
                  initiallyChecked.Add(item);
               }
            }
         }

         // Rows and expansion are set before checking, so EnsureVisible works on rows the tree
         // already holds.
         popup.Tree.RowData = items;
         popup.Tree.Expanded = initiallyExpanded;
         foreach (object o in initiallyChecked)
         {
            popup.Tree.SetChecked(o, true);
            popup.Tree.EnsureVisible(o);
         }
         popup.Tree.ContentProvider = new Content.GroupedEquipmentItemContentProvider();
         popup.Tree.LabelProvider = new PopupLabelProvider(popup.Tree, ImageThumbnailSize.Small, distanceUnits);
         popup.Tree.RowDataRenderer = new Content.EquipmentItemListRowDataRenderer(popup.Tree, ImageThumbnailSize.Small);
         // After the EnsureVisible calls, the view is scrolled back to the first row.
         popup.Tree.TopRow = 0;

         popup.MinimumSize = new System.Drawing.Size(0, 400);

         // Every checkbox change rebuilds the filter from all checked elements; GetItemsOfType
         // drops the group rows.
         popup.Tree.CheckedChanged += delegate(object checkedChangedSender, TreeList.ItemEventArgs checkedChangedEventArgs)
         {
            SelectEquipment(CollectionUtils.GetItemsOfType<IEquipmentItem>(popup.Tree.CheckedElements));
         };

         popup.ItemSelected += delegate(object selectedSender, TreeListPopup.ItemSelectedEventArgs selectedEventArgs)
         {
            // Picking one equipment row replaces the filter with just that item; picking a group
            // row changes nothing.
            if (selectedEventArgs.Item is IEquipmentItem)
            {
               SelectEquipment(new IEquipmentItem[] { (IEquipmentItem)selectedEventArgs.Item });
            }

         };
         
         // The text box bounds are in parent coordinates, so the parent converts them to the
         // screen rectangle the popup is placed against.
         popup.Popup(opposite.Parent.RectangleToScreen(opposite.Bounds));
      }

      private void SelectEquipment(IList<IEquipmentItem> selectedChecked)
      {
         ReplaceFilterPart(BuildFilterPart(selectedChecked));
         RefreshControls();
      }

      private IActivityFilterPart BuildFilterPart(IList<IEquipmentItem> checkedItems)
      {
         // For checked items named "Road Bike" and "Trail Shoes", the filter gets two quoted
         // tokens with those exact names, which match them again the next time the popup opens.
         if (checkedItems.Count == 0)
         {
            return null;
         }
         IList<Token> tokens = new List<Token>();
         foreach (IEquipmentItem tagText in checkedItems)
         {
            tokens.Add(new Token(tagText.Name, true));
         }
         return new TextFilter(SearchField, tokens);
      }
   }
}
