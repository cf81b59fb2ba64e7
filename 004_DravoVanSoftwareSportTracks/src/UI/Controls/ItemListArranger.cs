/*
 * Lets the user choose and order a subset of column definitions across two trees: treeAvailable
 * lists the items not yet chosen, with named groups as expandable rows, and treeSelected lists the
 * chosen items in order. The only state that changes is the ordered id list selectedItemIds, which
 * is checked against allItems and itemsById. Every setter and button action first edits that state
 * and then calls RefreshLists, which rebuilds both trees from scratch and then calls
 * RefreshButtons. Selecting rows in one tree clears the selection in the other. Only the Add,
 * Remove, Up and Down actions raise ListChanged, and each does so after the trees are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data;
using System.Collections;
using System.Drawing;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
   public partial class ItemListArranger : UserControl
   {
      #region internal classes

      /// <summary>
      /// A named bucket of column definitions used to build treeAvailable. Name is null for the
      /// bucket of items that have no group name.
      /// </summary>
      private class ItemGroup
      {
         private string name;
         private SortedList<string, IListColumnDefinition> items = new SortedList<string, IListColumnDefinition>();

         public ItemGroup(string name)
         {
            this.name = name;
         }

         public string Name
         {
            get { return name; }
         }

         /// <summary>
         /// Comes straight from the SortedList, so items are returned in Id order under the default
         /// string comparer, not in insertion order.
         /// </summary>
         public IList<IListColumnDefinition> Items
         {
            get { return items.Values; }
         }

         public override string ToString()
         {
            if (name != null)
               return name;
            return "";
         }

         public void AddItem(IListColumnDefinition item)
         {
            // Items are keyed and ordered by Id; a second item with the same Id is left out, so
            // the first one stays, as in itemsById.
            if (!items.ContainsKey(item.Id))
            {
               items.Add(item.Id, item);
            }
         }
      }

      /// <summary>
      /// Sorts the root rows of treeAvailable, which mix ungrouped definitions and ItemGroup
      /// objects, by their lower-cased ToString text. For example, a definition whose ToString is
      /// "heart rate" sorts before a group named "Power", because "heart rate" is compared with
      /// "power".
      /// </summary>
      private class AvailableRowsComparer : IComparer
      {
         #region IComparer Members

         public int Compare(object x, object y)
         {
            return x.ToString().ToLower().CompareTo(y.ToString().ToLower());
         }

         #endregion
      }

      /// <summary>
      /// A placeholder with an empty Id and empty text. LeftSelected, RightSelected and the row
      /// background painter all skip items with an empty Id, so this item can never be moved or
      /// shown as selected.
      /// </summary>
      private class EmptyInfoItem : IListColumnDefinition
      {
         public override string ToString()
         {
            return "";
         }

         #region IListColumnDefinition Members

         public string Id
         {
            get { return ""; }
         }

         public string Text(string columnId)
         {
            return "";
         }

         public string GroupName
         {
            get { return ""; }
         }

         public int Width
         {
            get { return 0; }
         }

         public StringAlignment Align
         {
            get { return StringAlignment.Near; }
         }

         #endregion
      }

      /// <summary>
      /// Used only by treeSelected. A definition is labelled with Text(Id), and its group name is
      /// put in front when it has one, so a group "Power" with text "Avg" reads "Power - Avg". Any
      /// other element falls back to ToString.
      /// </summary>
      private class TreeLabelProvider : TreeList.ILabelProvider
      {
         #region ILabelProvider Members

         public Image GetImage(object element, TreeList.Column column)
         {
            return null;
         }

         public string GetText(object element, TreeList.Column column)
         {
            if (element is IListColumnDefinition)
            {
               IListColumnDefinition item = (IListColumnDefinition)element;
               string str = item.Text(item.Id);
               if (item.GroupName != null && item.GroupName.Length > 0)
                  str = item.GroupName + " - " + str;
               return str;
            }
            return element.ToString();
         }

         #endregion
      }

      /// <summary>
      /// Draws the rows of treeAvailable. Group rows are drawn as italic names with a bottom border
      /// line, and only real definitions get a selected background. The italic font belongs to this
      /// renderer and is released when the tree is disposed.
      /// </summary>
      private class RowDataRenderer : TreeList.DefaultRowDataRenderer
      {
         private ITheme theme;
         private Font groupFont;

         public RowDataRenderer(TreeList treeList)
            : base(treeList)
         {
            groupFont = new Font(treeList.Font, FontStyle.Italic);
            treeList.Disposed += new EventHandler(treeList_Disposed);
         }

         public void ThemeChanged(ITheme theme)
         {
            this.theme = theme;
         }

         /// <summary>
         /// Walks the visible rows starting at the scroll position and adds up their heights until
         /// the rows or the draw area run out. For example, with VScrollBarPos 3, 16-pixel rows and
         /// a draw area from 0 to 40, rows 3, 4 and 5 are visited at y 0, 16 and 32, and the loop
         /// stops at y 48.
         /// </summary>
         protected override void DrawRowBackground(Graphics graphics, Rectangle clipRect, Rectangle rectDraw)
         {
            IList rows = GetRows();
            Brush backBrush = null;
            try
            {
               for (int y = rectDraw.Top, row = VScrollBarPos; row < rows.Count && y < rectDraw.Bottom; row++)
               {
                  int rowHeight = RowHeight(row);
                  Rectangle rectRow = new Rectangle(rectDraw.Left, y, rectDraw.Width, rowHeight);
                  if (clipRect.IntersectsWith(rectRow))
                  {
                     TreeList.DrawItemState state = RowItemState(row);
                     Brush brush = null;
                     // A selected row gets the highlight only when it is a definition with a
                     // non-empty Id, so group headers and placeholders never look selected. A
                     // single brush is created on first use and shared by all rows.
                     if (state.Selected && rows[row] is IListColumnDefinition && ((IListColumnDefinition)rows[row]).Id.Length > 0)
                     {
                        if (backBrush == null)
                           backBrush = new SolidBrush(RowSelectedColor);
                        graphics.FillRectangle(backBrush, rectRow);
                     }
                     if (brush != null)
                        graphics.FillRectangle(brush, rectRow);
                  }
                  y += rowHeight;
               }
            }
            finally
            {
               // Runs even if a fill throws, so the shared brush is always disposed.
               if (backBrush != null)
                  backBrush.Dispose();
            }
         }

         protected override void DrawCell(Graphics graphics, TreeList.DrawItemState rowState, object element, TreeList.Column column, Rectangle cellRect)
         {
            if (element is ItemGroup)
            {
               ItemGroup group = (ItemGroup)element;
               graphics.DrawString(group.Name, groupFont, Brushes.Black, cellRect);
               Color borderColor = Color.Black;
               // Before ThemeChanged has been called, theme is null and the group underline stays
               // black.
               if (theme != null)
                  borderColor = ControlBorder.BorderColor(theme);
               using (Pen pen = new Pen(borderColor))
               {
                  graphics.DrawLine(pen, cellRect.Left, cellRect.Bottom, cellRect.Right, cellRect.Bottom);
               }
            }
            else
            {
               base.DrawCell(graphics, rowState, element, column, cellRect);
            }
         }

         /// <summary>
         /// Runs when the tree is disposed, because the renderer has no Dispose of its own. Setting
         /// the font to null afterwards keeps a second Disposed call from disposing it again.
         /// </summary>
         private void treeList_Disposed(object sender, EventArgs e)
         {
            if (groupFont != null)
            {
               groupFont.Dispose();
               groupFont = null;
            }
         }
      }

      /// <summary>
      /// Gives treeAvailable its tree shape: an ItemGroup that is in the current group list has its
      /// items as children, and each item knows its group as its parent.
      /// </summary>
      private class ContentProvider : TreeList.DefaultContentProvider
      {
         private IList<ItemGroup> groups = new List<ItemGroup>();
         private IDictionary<IListColumnDefinition, ItemGroup> itemParents = new Dictionary<IListColumnDefinition, ItemGroup>();

         public ContentProvider()
         {
         }


         /// <summary>
         /// Rebuilds the item-to-group map from the new list. An item must appear in only one
         /// group, because Dictionary.Add throws on a repeated key.
         /// </summary>
         public IList<ItemGroup> Groups
         {
            set
            {
               groups = value;
               itemParents.Clear();
               foreach (ItemGroup group in groups)
               {
                  foreach (IListColumnDefinition item in group.Items)
                  {
                     itemParents.Add(item, group);
                  }
               }
            }
         }

         /// <summary>
         /// Returns a fresh ArrayList copy of the group's items, so the tree never holds the
         /// group's live list. Elements that are not current groups get null.
         /// </summary>
         public override IList GetChildren(object parentElement)
         {
            if (parentElement is ItemGroup && groups.Contains((ItemGroup)parentElement))
            {
               ArrayList result = new ArrayList();
               result.AddRange((ICollection)((ItemGroup)parentElement).Items);
               return result;
            }
            return null;
         }

         /// <summary>
         /// A current group counts as expandable only when it holds at least one item.
         /// </summary>
         public override bool HasChildren(object element)
         {
            return (element is ItemGroup && groups.Contains((ItemGroup)element) && ((ItemGroup)element).Items.Count > 0);
         }

         public override object GetParent(object element)
         {
            if (element is IListColumnDefinition && itemParents.ContainsKey((IListColumnDefinition)element))
               return itemParents[(IListColumnDefinition)element];
            return null;
         }
      }

      #endregion

      /// <summary>
      /// The full input collection as given, which may hold several items with the same Id.
      /// </summary>
      private ICollection<IListColumnDefinition> allItems = new List<IListColumnDefinition>();
      /// <summary>
      /// The first item for each Id in allItems. RefreshLists uses it to turn selectedItemIds into
      /// rows.
      /// </summary>
      private IDictionary<string, IListColumnDefinition> itemsById = new Dictionary<string, IListColumnDefinition>();
      /// <summary>
      /// The ordered ids of the chosen columns; their order is the row order of treeSelected. This
      /// is the list that Add, Remove, Up and Down edit.
      /// </summary>
      private IList<string> selectedItemIds = new List<string>();
      /// <summary>
      /// The same instance serves as treeAvailable's content provider. RefreshLists gives it new
      /// groups on every rebuild.
      /// </summary>
      private ContentProvider contentProvider = new ContentProvider();

      /// <summary>
      /// The controls must exist (InitializeComponent) before they can be set up. Text set by the
      /// designer is replaced from resources here. The closing RefreshLists call fills the trees
      /// from the empty starting lists and sets the first button states.
      /// </summary>
      public ItemListArranger()
      {
         InitializeComponent();
         btnRemove.LeftImage = CommonResources.Images.Delete16;
         btnAdd.LeftImage = CommonResources.Images.DocumentAdd16;
         labelSelected.Text = Properties.Resources.UI_Controls_ItemListArranger_labelSelected_Text;
         labelAvailable.Text = Properties.Resources.UI_Controls_ItemListArranger_labelAvailable_Text;
         btnAdd.Text = Properties.Resources.UI_Controls_ItemListArranger_btnAdd_Text;
         btnRemove.Text = CommonResources.Text.ActionRemove;
         treeSelected.Columns.Add(new TreeList.Column());
         treeSelected.LabelProvider = new TreeLabelProvider();
         treeAvailable.Columns.Add(new TreeList.Column());
         treeAvailable.RowDataRenderer = new RowDataRenderer(treeAvailable);
         treeAvailable.ContentProvider = contentProvider;
         treeSelected.SelectedChanged += new EventHandler(treeSelected_SelectedChanged);
         treeSelected.DoubleClick += new EventHandler(treeSelected_DoubleClick);
         treeAvailable.SelectedChanged += new EventHandler(treeAvailable_SelectedChanged);
         treeAvailable.DoubleClick += new EventHandler(treeAvailable_DoubleClick);
         btnAdd.Click += new EventHandler(btnAdd_Click);
         btnRemove.Click += new EventHandler(btnRemove_Click);
         btnUp.Click += new EventHandler(btnUp_Click);
         btnDown.Click += new EventHandler(btnDown_Click);
         RefreshLists();
      }

      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public ICollection<IListColumnDefinition> ItemsAvailable
      {
         set
         {
            // Replaces the item set and rebuilds the trees, but does not raise ListChanged. The
            // value must not be null, because it is enumerated at once.
            allItems = value;
            itemsById.Clear();
            foreach (IListColumnDefinition item in allItems)
            {
               // The first item wins for each Id. Duplicates stay in allItems, and
               // ItemGroup.AddItem leaves out a repeated Id.
               if (!itemsById.ContainsKey(item.Id))
               {
                  itemsById.Add(item.Id, item);
               }
            }
            RefreshLists();
         }
         get { return allItems; }
      }

      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public IList<string> SelectedItems
      {
         set
         {
            // Keeps the caller's list itself, so the later Add, Remove, Insert calls by this
            // control edit that same list. Ids with no match in itemsById are not shown, but they
            // still count in selectedItemIds.Count. Setting it does not raise ListChanged.
            selectedItemIds = value;
            RefreshLists();
         }
         get { return selectedItemIds; }
      }

      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public string SelectedItemListLabel
      {
         set
         {
            labelSelected.Text = value;
         }
      }

      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public string AddButtonLabel
      {
         set
         {
            btnAdd.Text = value;
         }
      }

      /// <summary>
      /// When false, a Remove that would leave no ids is refused. With three ids, removing two is
      /// allowed (3 &gt; 2), but removing all three is refused (3 &gt; 3 is false).
      /// </summary>
      private bool bAllowZeroSelected = false;
      public bool AllowZeroSelected
      {
         set
         {
            bAllowZeroSelected = value;
         }
         get { return bAllowZeroSelected; }
      }

      #region events
      private EventHandler listChanged;
      /// <summary>
      /// The add and remove accessors are synchronized, so two threads subscribing at the same time
      /// cannot lose a handler.
      /// </summary>
      public event EventHandler ListChanged
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add
         {
            listChanged = (EventHandler)System.Delegate.Combine(listChanged, value);
         }
         [MethodImpl(MethodImplOptions.Synchronized)]
         remove
         {
            listChanged = (EventHandler)System.Delegate.Remove(listChanged, value);
         }
      }
      #endregion

      /// <summary>
      /// The cast relies on treeAvailable still using the RowDataRenderer set in the constructor.
      /// That renderer needs the theme to colour the group underlines.
      /// </summary>
      public void ThemeChanged(ITheme theme)
      {
         BackColor = theme.Control;
         labelAvailable.ForeColor = theme.ControlText;
         treeAvailable.ThemeChanged(theme);
         labelSelected.ForeColor = theme.ControlText;
         treeSelected.ThemeChanged(theme);
         btnAdd.ForeColor = theme.ControlText;
         btnRemove.ForeColor = theme.ControlText;

         ((RowDataRenderer)treeAvailable.RowDataRenderer).ThemeChanged(theme);
      }

      /// <summary>
      /// Clearing the other tree's selection means Add and Remove only ever see the tree the user
      /// last picked from.
      /// </summary>
      private void treeSelected_SelectedChanged(object sender, EventArgs e) {
         if (treeSelected.Selected != null && treeSelected.Selected.Count > 0)
            treeAvailable.Selected = null;
         RefreshButtons();
      }

      /// <summary>
      /// Routes a double-click on a chosen row through the Remove button's click handler, so it
      /// runs the same checks as a click.
      /// </summary>
      private void treeSelected_DoubleClick(object sender, EventArgs e)
      {
         if (treeSelected.Selected != null && treeSelected.Selected.Count > 0)
            btnRemove.PerformClick();
      }

      private void treeAvailable_SelectedChanged(object sender, EventArgs e)
      {
         if (treeAvailable.Selected != null && treeAvailable.Selected.Count > 0)
            treeSelected.Selected = null;
         RefreshButtons();
      }

      private void treeAvailable_DoubleClick(object sender, EventArgs e)
      {
         if (treeAvailable.Selected != null && treeAvailable.Selected.Count > 0)
            btnAdd.PerformClick();
      }

      /// <summary>
      /// Ids are added to the end in selection order, and ids already present are skipped. For
      /// example, ids [a,b] with c and a selected become [a,b,c]. The added items are then selected
      /// in treeSelected.
      /// </summary>
      private void btnAdd_Click(object sender, EventArgs e)
      {
         IList<IListColumnDefinition> items = RightSelected;
         if (items.Count > 0)
         {
            object[] selectedArray = new object[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
               if (!selectedItemIds.Contains(items[i].Id))
               {
                  selectedItemIds.Add(items[i].Id);
               }
               selectedArray[i] = items[i];
            }
            try
            {
               // Both trees are held in update mode while they are rebuilt and reselected, and the
               // finally block ends the update even if a step throws.
               treeSelected.BeginUpdate();
               treeAvailable.BeginUpdate();
               RefreshLists();
               treeSelected.Selected = selectedArray;
               OnListChanged();
            }
            finally
            {
               treeSelected.EndUpdate();
               treeAvailable.EndUpdate();
            }
         }
      }

      private void btnRemove_Click(object sender, EventArgs e)
      {
         IList<IListColumnDefinition> items = LeftSelected;
         if (items.Count > 0)
         {
            // This is the same check RefreshButtons uses to enable the button. It is repeated
            // because PerformClick from a double-click also lands here.
            if (selectedItemIds.Count > items.Count || bAllowZeroSelected)
            {
               object[] selectedArray = new object[items.Count];
               for (int i = 0; i < items.Count; i++)
               {
                  selectedItemIds.Remove(items[i].Id);
                  selectedArray[i] = items[i];
               }
               try
               {
                  treeSelected.BeginUpdate();
                  treeAvailable.BeginUpdate();
                  RefreshLists();
                  treeSelected.Selected = null;
                  // The removed items are reselected in treeAvailable so the user can see where
                  // they went, including under their group.
                  treeAvailable.Selected = selectedArray;
                  OnListChanged();
               }
               finally
               {
                  treeSelected.EndUpdate();
                  treeAvailable.EndUpdate();
               }
            }
         }
      }

      private void btnUp_Click(object sender, EventArgs e)
      {
         IListColumnDefinition item = LeftSingleSelected;
         if (item != null)
         {
            // The target index is worked out before the removal. With [a,b,c] and c selected,
            // IndexOf gives 2, so the target is 1; after the removal the list is [a,b], and
            // inserting at 1 gives [a,c,b]. For the first item the index would be -1 and Insert
            // would throw, which is why RefreshButtons disables Up there.
            int index = selectedItemIds.IndexOf(item.Id) - 1;
            selectedItemIds.Remove(item.Id);
            selectedItemIds.Insert(index, item.Id);

            try
            {
               treeSelected.BeginUpdate();
               treeAvailable.BeginUpdate();
               RefreshLists();
               OnListChanged();
            }
            finally
            {
               treeSelected.EndUpdate();
               treeAvailable.EndUpdate();
            }
         }
      }

      private void btnDown_Click(object sender, EventArgs e)
      {
         IListColumnDefinition item = LeftSingleSelected;
         if (item != null)
         {
            // Uses the index after the item's old place, worked out before the removal. [a,b,c]
            // with a selected gives 1; after the removal the list is [b,c], and inserting at 1
            // gives [b,a,c]. For the last item the index would be past the end and Insert would
            // throw, so RefreshButtons disables Down there.
            int index = selectedItemIds.IndexOf(item.Id) + 1;
            selectedItemIds.Remove(item.Id);
            selectedItemIds.Insert(index, item.Id);

            try
            {
               treeSelected.BeginUpdate();
               treeAvailable.BeginUpdate();
               RefreshLists();
               OnListChanged();
            }
            finally
            {
               treeSelected.EndUpdate();
               treeAvailable.EndUpdate();
            }
         }
      }

      /// <summary>
      /// The single selected row in treeSelected, or null when no row, more than one row or a row
      /// that is not a definition is selected.
      /// </summary>
      private IListColumnDefinition LeftSingleSelected
      {
         get
         {
            IList selected = treeSelected.Selected;
            if (selected != null && selected.Count == 1 && selected[0] is IListColumnDefinition)
            {
               return (IListColumnDefinition)selected[0];
            }
            return null;
         }
      }

      /// <summary>
      /// A new filtered list of the definitions selected in treeSelected, built on every call.
      /// </summary>
      private IList<IListColumnDefinition> LeftSelected
      {
         get
         {
            IList<IListColumnDefinition> result = new List<IListColumnDefinition>();
            IList selected = treeSelected.Selected;
            if (selected != null && selected.Count > 0)
            {
               foreach (object o in selected)
               {
                  // Group headers are not IListColumnDefinition and placeholders have an empty Id, so neither
                  // can be moved.
                  if (o is IListColumnDefinition && ((IListColumnDefinition)o).Id.Length > 0)
                  {
                     result.Add((IListColumnDefinition)o);
                  }
               }
            }
            return result;
         }
      }

      /// <summary>
      /// A new list of the definitions selected in treeAvailable, with group headers and
      /// placeholders left out in the same way as in LeftSelected.
      /// </summary>
      private IList<IListColumnDefinition> RightSelected
      {
         get
         {
            IList<IListColumnDefinition> result = new List<IListColumnDefinition>();
            IList selected = treeAvailable.Selected;
            if (selected != null && selected.Count > 0)
            {
               foreach (object o in selected)
               {
                  if (o is IListColumnDefinition && ((IListColumnDefinition)o).Id.Length > 0)
                  {
                     result.Add((IListColumnDefinition)o);
                  }
               }
            }
            return result;
         }
      }

      private void RefreshLists()
      {
         // Keeps the order of selectedItemIds, and ids with no known item are skipped.
         IList<IListColumnDefinition> selectedItems = new List<IListColumnDefinition>();

         foreach (string id in selectedItemIds)
         {
            if (itemsById.ContainsKey(id))
            {
               selectedItems.Add(itemsById[id]);
            }
         }

         ItemGroup defaultGroup = new ItemGroup(null);
         SortedList<string, ItemGroup> names = new SortedList<string, ItemGroup>();
         foreach (IListColumnDefinition item in allItems)
         {
            string groupName = item.GroupName;
            if (groupName == null || groupName.Length == 0)
            {
               // Ungrouped items are added here whether chosen or not, and the chosen ones are
               // filtered out below. Grouped items are filtered at insertion instead.
               defaultGroup.AddItem(item);
            }
            else
            {
               ItemGroup group = null;
               if (names.ContainsKey(groupName))
               {
                  group = names[groupName];
               }
               else
               {
                  group = new ItemGroup(groupName);
                  names.Add(groupName, group);
               }
               if (!selectedItemIds.Contains(item.Id))
               {
                  group.AddItem(item);
               }
            }
         }
         // The root rows of treeAvailable: ungrouped items that are not chosen, plus the groups
         // added below.
         ArrayList availableItems = new ArrayList();
         foreach (IListColumnDefinition item in defaultGroup.Items)
         {
            if (!selectedItemIds.Contains(item.Id))
            {
               availableItems.Add(item);
            }
         }

         IList expandedElements = new ArrayList();
         foreach (ItemGroup group in names.Values)
         {
            // A group whose items are all chosen gets a placeholder child and is left out of the
            // root rows. Only groups that still have items are listed to be expanded.
            if (group.Items.Count == 0)
            {
               group.AddItem(new EmptyInfoItem());
            }
            else
            {
               availableItems.Add(group);
               expandedElements.Add(group);
            }
         }

         availableItems.Sort(new AvailableRowsComparer());

         treeSelected.RowData = selectedItems;
         // The content provider is given the new groups before RowData changes, so the tree's
         // child lookups see groups that match the new rows.
         contentProvider.Groups = names.Values;
         treeAvailable.RowData = null;
         bool wasEmpty = treeAvailable.RowData == null;
         treeAvailable.RowData = availableItems;
         if (wasEmpty)
            treeAvailable.Expanded = expandedElements;
         RefreshButtons();
      }

      private void RefreshButtons()
      {
         // selIndex stays -1 unless exactly one definition is selected in treeSelected. For
         // example, with ids [a,b,c], selecting b gives 1 and enables both Up and Down, while
         // selecting c disables Down.
         IListColumnDefinition selItem = LeftSingleSelected;
         int selIndex = -1;
         if (selItem != null)
         {
            selIndex = selectedItemIds.IndexOf(selItem.Id);
         }
         IList<IListColumnDefinition> leftItems = LeftSelected;

         btnAdd.Enabled = (RightSelected.Count > 0);
         // Remove follows the same rule as btnRemove_Click: some ids must remain unless
         // AllowZeroSelected is set.
         btnRemove.Enabled = (leftItems.Count > 0 && (selectedItemIds.Count > leftItems.Count || bAllowZeroSelected));
         btnUp.Enabled = (selIndex > 0);
         btnDown.Enabled = (selIndex != -1 && selIndex < selectedItemIds.Count - 1);
      }

      private void OnListChanged()
      {
         if (listChanged != null)
         {
            // Passes null as the event arguments, so handlers must not read e.
            listChanged(this, null);
         }
      }
   }
}
