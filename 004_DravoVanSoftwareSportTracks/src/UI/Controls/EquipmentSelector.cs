/*
 * A WinForms control that shows the chosen equipment items in a box with two stacked buttons on
 * one edge. The top button raises SelectByGroupClicked and the bottom one opens a checkbox tree
 * popup of equipment. Checking items in the popup updates the shared selectedItems list, re-sorts
 * it through the Selected setter and raises SelectedChanged. Painting runs the base OnPaint with
 * paintingBase set so that PaintItem skips drawing. It then draws separator lines and renders the
 * whole selection with EquipmentGroupRenderer in the space left of the buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.Common.Data.Measurement;
using System.Globalization;
using DravoVanSoftware.Common.Visuals.Fitness;
using PublicUIResources = DravoVanSoftware.Common.Visuals.CommonResources;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// Allows for selecting equipment items.  Pops up a list to select individual items by name
    /// or raises an event to select by group.
    /// </summary>
    public class EquipmentSelector : ItemSelectorBase
    {
        private DravoVanSoftware.Common.Visuals.Button selectByGroupButton;
        private DravoVanSoftware.Common.Visuals.Button selectByListButton;
        private ToolTip toolTip;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// A public delegate field rather than an event. It is raised with null EventArgs after
        /// checkbox or menu changes in the popup, but not when Selected is assigned from code.
        /// </summary>
        public EventHandler SelectedChanged;

        /// <summary>
        /// Fires when the user chooses to select equipment by group.
        /// </summary>
        public event EventHandler SelectByGroupClicked;

        public EquipmentSelector()
        {
            InitializeComponent();
            // Hands the base class the initial list instance. PaintItem draws from the
            // selectedItems field itself, not from the item it is passed.
            SelectedItem = selectedItems;
            ButtonImage = null;

            // This image must be set before any paint. OnPaint subtracts its width when laying out
            // the item area.
            selectByGroupButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_EquipmentGroup;
            SetButtonPositions();
            // Forwards the button as sender. The popup's group menu path raises the same event
            // with this control as sender.
            selectByGroupButton.Click += delegate(Object sender, EventArgs e) { if (SelectByGroupClicked != null) SelectByGroupClicked(sender, e); };
            selectByListButton.Click += delegate(Object sender, EventArgs e) { ShowPopup(); };
        }
        
        /// <summary>
        /// Only the group button's tooltip is refreshed, and the culture argument is not read.
        /// </summary>
        public virtual void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            toolTip.SetToolTip(selectByGroupButton, Properties.Resources.UI_Controls_EquipmentSelector_SelectByGroup_Text);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Length.Units DistanceUnits
        {
            get { return distanceUnits; }
            set
            {
                distanceUnits = value;
                Invalidate();
            }
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IEnumerable<IEquipmentItem> AvailableItems
        {
            get { return equipmentItems; }
            set 
            {
                // A null value is stored as an empty list, so ShowPopup can always enumerate
                // equipmentItems.
                if (value == null)
                {
                    value = new List<IEquipmentItem>();
                }
                equipmentItems = value;
                Invalidate();
            }
        }

        private IEnumerable<IEquipmentItem> equipmentItems = new List<IEquipmentItem>();
        private List<IEquipmentItem> selectedItems = new List<IEquipmentItem>();
        /// <summary>
        /// True only while base.OnPaint runs, so any PaintItem call made from the base returns
        /// without drawing.
        /// </summary>
        private bool paintingBase;
        /// <summary>
        /// Set by the popup's group menu item and read once in the popup's Disposed handler.
        /// </summary>
        private bool openGroupSelectionForm;
        private Length.Units distanceUnits = Length.Units.Kilometer;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IList<IEquipmentItem> Selected
        {
            get
            {
                return selectedItems;
            }
            set
            {
                // The field is replaced before value is read. When OnPopupItemsCheckedChanged
                // passes the old field, value still refers to that old list.
                selectedItems = new List<IEquipmentItem>();

                if (value != null)
                {
                    Dictionary<IEquipmentItem, List<IEquipmentItem>> subPartMapping = new Dictionary<IEquipmentItem, List<IEquipmentItem>>();
                    List<IEquipmentItem> mainEquips = new List<IEquipmentItem>();

                    // First find all super equipments
                    foreach (IEquipmentItem item in value)
                    {
                        // An item counts as a main item if it has no parent or its parent is not
                        // in value. A part whose parent is missing is therefore sorted among the
                        // main items. Example: {Bike, Wheel (part of Bike), Shoes} gives
                        // mainEquips {Bike, Shoes} and mapping Bike → [Wheel].
                        if (item.PartOf == null || !value.Contains(item.PartOf))
                        {
                            mainEquips.Add(item);
                        }
                        else
                        {
                            if (!subPartMapping.ContainsKey(item.PartOf))
                            {
                                subPartMapping.Add(item.PartOf, new List<IEquipmentItem>());
                            }
                            subPartMapping[item.PartOf].Add(item);
                        }
                    }
                    // Main items are sorted, then each one's parts are sorted and placed right
                    // after it. The example above becomes Bike, Wheel, Shoes if the comparer
                    // orders Bike before Shoes.
                    mainEquips.Sort(EquipmentComparer.Default());
                    // Then add sub equipments
                    foreach (IEquipmentItem mainEquip in mainEquips)
                    {
                        selectedItems.Add(mainEquip);
                        if (subPartMapping.ContainsKey(mainEquip))
                        {
                            subPartMapping[mainEquip].Sort(EquipmentComparer.Default());
                            foreach (IEquipmentItem equip in subPartMapping[mainEquip])
                            {
                                selectedItems.Add(equip);
                            }
                        }
                    }                    
                }
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                paintingBase = true;
                base.OnPaint(e);
            }
            finally
            {
                paintingBase = false;
            }
            // Skips the custom drawing while the base reports an update in progress. The base
            // content has already been painted above.
            if (IsUpdating) return;
            
            int aggregateWidth = Width - 5 - (selectByGroupButton.CenterImage.Width + 6);

            using (Pen p = new Pen(BorderColor))
            {
                // In left-to-right layout the buttons sit at the right edge, so the vertical
                // separator goes on their left side. In right-to-left layout they sit at x = 0, so
                // the line moves to their right side.
                int vLineX = selectByGroupButton.Left;
                if (RightToLeft == RightToLeft.Yes)
                {
                    vLineX += selectByGroupButton.Width;
                }
                e.Graphics.DrawLine(p, vLineX, 1, vLineX, Height - 2);
                // A horizontal line across the button column at the top of the list button divides
                // the two buttons.
                e.Graphics.DrawLine(p, vLineX, selectByListButton.Top, vLineX + selectByGroupButton.Width, selectByListButton.Top);
            }

            {
                Rectangle itemRect = ClientRectangle;
                itemRect.X = itemRect.X + 2;
                // With Width 200 and a 16 px group image, the width is 200 − 7 − 19 = 174. In
                // right-to-left layout the rectangle is mirrored: Right = 2 + 174 = 176, so X =
                // 200 − 176 − 1 = 23.
                itemRect.Width = Width - 7;
                itemRect.Width -= (selectByGroupButton.CenterImage.Width + 3);
                if (RightToLeft == RightToLeft.Yes)
                {
                    itemRect.X = Width - itemRect.Right - 1;
                }
                PaintItem(e.Graphics, itemRect, SelectedItem, new TreeList.DrawItemState(TreeList.DrawItemState.DrawItemStateBits.Normal));
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            SetButtonPositions();
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            SetButtonPositions();
        }

        protected override void PaintItem(Graphics graphics, Rectangle clientRect, object item, TreeList.DrawItemState itemState)
        {
            // Don't paint the base when we're just painting the default content.
            if (paintingBase) return;

            // A new renderer is built on every paint, so it always uses the current selection,
            // font, theme and distance units.
            EquipmentGroupRenderer renderer = new EquipmentGroupRenderer(this, Font, Theme, selectedItems, DistanceUnits);
            renderer.Paint(graphics, itemState, clientRect);
        }
        
        protected override void ShowPopup()
        {
            TreeListPopup popup = new TreeListPopup();
            popup.RightToLeft = RightToLeft;
            popup.ThemeChanged(Theme);
            popup.Tree.Columns.Add(new Common.Visuals.TreeList.Column("Name"));
            popup.Tree.CheckBoxes = true;

            List<IEquipmentItem> equipmentItemList = new List<IEquipmentItem>();
            List<IEquipmentItem> allItems = new List<IEquipmentItem>();
            foreach (IEquipmentItem item in equipmentItems)
            {
                // Only top-level items are listed, and only those in use or already selected.
                // Their direct parts are collected into allItems for the Select All action.
                if ((item.InUse || selectedItems.Contains(item)) && item.PartOf == null)
                {
                    equipmentItemList.Add(item);
                    allItems.Add(item);
                    foreach (IEquipmentItem subPart in item.SubParts)
                    {
                        allItems.Add(subPart);
                    }
                }
            }
            equipmentItemList.Sort(EquipmentComparer.Default());
            popup.Tree.RowData = equipmentItemList;
            System.Collections.ArrayList expanded = new System.Collections.ArrayList();
            foreach (IEquipmentItem item in equipmentItemList)
            {
                expanded.Add(item);
            }
            // Every listed top-level item starts expanded.
            popup.Tree.Expanded = expanded;
            // Restores the check marks from the current selection before any handlers are
            // attached, so these calls do not reach OnPopupItemsCheckedChanged.
            foreach (IEquipmentItem item in selectedItems)
            {
                popup.Tree.SetChecked(item, true);
            }
    
            popup.Tree.ContentProvider = new GroupedEquipmentItemContentProvider();
            popup.Tree.LabelProvider = new SelectorEquipmentItemListLabelProvider(popup.Tree, ImageThumbnailSize.Small, distanceUnits);
            popup.Tree.RowDataRenderer = new EquipmentItemListRowDataRenderer(popup.Tree, ImageThumbnailSize.Small);
            popup.Tree.BeforeSelectedChange += new TreeList.BeforeSelectedChangeEventHandler(OnPopupItemsBeforeSelectedChange);
            popup.Tree.CheckedChanged += delegate(Object sender, TreeList.ItemEventArgs e) { OnPopupItemsCheckedChanged(popup, e); };
            
            popup.Tree.ContextMenuStrip = new STContextMenu(base.Theme);
            popup.Tree.ContextMenuStrip.ShowCheckMargin = false;
            popup.Tree.ContextMenuStrip.Items.Add(PublicUIResources.Text.ActionSelectAll, PublicUIResources.Images.CheckboxChecked16, delegate(Object sender, EventArgs e) 
            {
                // Select All replaces the selection with allItems in collection order. It skips
                // the parent-then-part sorting that the Selected setter applies.
                foreach (IEquipmentItem item in allItems)
                {
                    popup.Tree.SetChecked(item, true);
                }
               
                selectedItems.Clear();
                selectedItems.AddRange(allItems);
                if (this.SelectedChanged != null) SelectedChanged(this, null);
            });
            popup.Tree.ContextMenuStrip.Items.Add(PublicUIResources.Text.ActionSelectNone, PublicUIResources.Images.CheckboxUnchecked16, delegate(Object sender, EventArgs e) 
            {
                popup.Tree.ClearAllChecked();
                selectedItems.Clear();
                if (SelectedChanged != null) SelectedChanged(this, null);
            });
            popup.Tree.ContextMenuStrip.Items.Add(Properties.Resources.UI_Controls_EquipmentSelector_SelectByGroup_Text, global::DravoVanSoftware.SportTracks.Properties.Resources.Image_16_EquipmentGroup, delegate(Object sender, EventArgs e) 
            {
                // The flag is set before closing and disposing, because SelectByGroupClicked is
                // raised from the Disposed handler after the popup is gone.
                openGroupSelectionForm = true;
                popup.Close();
                popup.Dispose();
            });
            popup.Disposed += delegate(Object sender, EventArgs e)
            {
                if (openGroupSelectionForm)
                {
                    openGroupSelectionForm = false;
                    if (SelectByGroupClicked != null)
                    {
                        SelectByGroupClicked(this, new EventArgs());
                    }
                }
            };
            // Clears any flag left over from an earlier popup before this one is shown.
            openGroupSelectionForm = false;
            
            // Places the popup against this control's screen rectangle, which is computed through
            // Parent.
            popup.Popup(Parent.RectangleToScreen(Bounds));
        }  

        protected void OnPopupItemsBeforeSelectedChange(object sender, TreeList.BeforeSelectedChangeEventArgs e)
        {
            // Replaces any requested row selection in the popup tree with null.
            e.Selected = null;
        }

        protected void OnPopupItemsCheckedChanged(TreeListPopup popup, TreeList.ItemEventArgs e)
        {
            if (e.Item is IEquipmentItem)
            {
                IEquipmentItem item = (IEquipmentItem)e.Item;
                bool selected = popup.Tree.ElementCheckState(item) == System.Windows.Forms.CheckState.Checked;
                bool changed = false;

                if (selected)
                {
                    // The call is placed before "|| changed" so that it always runs. Reversing the
                    // operands would short-circuit and skip the add once changed is already true.
                    changed = AddToSelected(item) || changed;
                    // Checking or unchecking an item cascades to its direct SubParts, in both the
                    // tree check state and the selection.
                    foreach (IEquipmentItem subPart in item.SubParts)
                    {
                        popup.Tree.SetChecked(subPart, true);
                        changed = AddToSelected(subPart) || changed;
                    }
                }
                else
                {
                    changed = RemoveFromSelected(item) || changed;
                    foreach (IEquipmentItem subPart in item.SubParts)
                    {
                        popup.Tree.SetChecked(subPart, false);
                        changed = RemoveFromSelected(subPart) || changed;
                    }
                }
                if (changed)
                {
                    // Goes through the setter to re-sort the list so parts follow their parent,
                    // and to invalidate the control.
                    Selected = selectedItems;
                    if (SelectedChanged != null)
                    {
                        SelectedChanged(this, null);
                    }
                }
            }
        }

        private void SetButtonPositions()
        {
            // Guards against calls from OnResize or OnRightToLeftChanged while the button is not
            // yet created or has already been disposed.
            if (this.selectByGroupButton != null && !this.selectByGroupButton.IsDisposed)
            {
                if (RightToLeft == RightToLeft.Yes)
                {
                    selectByGroupButton.Left = 0;
                    selectByListButton.Left = 0;
                }
                else
                {
                    // Align buttons on the right edge...
                    selectByGroupButton.Left = Width - selectByGroupButton.Width + 1;
                    selectByListButton.Left = Width - selectByListButton.Width + 1;
                }
            }
        }

        /// <summary>
        /// Add an item to the selected equipments
        /// </summary>
        /// <param name="item">The item to add</param>
        /// <returns>true if the item wasn't already in the list</returns>
        private bool AddToSelected(IEquipmentItem item)
        {
            if (!selectedItems.Contains(item))
            {
                selectedItems.Add(item);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes an item from the selected equipments.
        /// </summary>
        /// <param name="item">The item to remove</param>
        /// <returns>True if the item was in the list and removed</returns>
        private bool RemoveFromSelected(IEquipmentItem item)
        {
            if (selectedItems.Contains(item))
            {
                selectedItems.Remove(item);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Designer layout. The buttons' X positions set here are overwritten by SetButtonPositions
        /// on resize and on a right-to-left change.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.selectByGroupButton = new DravoVanSoftware.Common.Visuals.Button();
            this.selectByListButton = new DravoVanSoftware.Common.Visuals.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // selectByGroupButton
            // 
            this.selectByGroupButton.BackColor = System.Drawing.Color.Transparent;
            this.selectByGroupButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.selectByGroupButton.CenterImage = null;
            this.selectByGroupButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.selectByGroupButton.HyperlinkStyle = false;
            this.selectByGroupButton.ImageMargin = 2;
            this.selectByGroupButton.LeftImage = null;
            this.selectByGroupButton.Location = new System.Drawing.Point(183, 0);
            this.selectByGroupButton.Name = "selectByGroupButton";
            this.selectByGroupButton.PushStyle = true;
            this.selectByGroupButton.RightImage = null;
            this.selectByGroupButton.Size = new System.Drawing.Size(19, 27);
            this.selectByGroupButton.TabIndex = 1;
            this.selectByGroupButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.selectByGroupButton.TextLeftMargin = 2;
            this.selectByGroupButton.TextRightMargin = 2;
            // 
            // selectByListButton
            // 
            this.selectByListButton.BackColor = System.Drawing.Color.Transparent;
            this.selectByListButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.selectByListButton.CenterImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.selectByListButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.selectByListButton.HyperlinkStyle = false;
            this.selectByListButton.ImageMargin = 2;
            this.selectByListButton.LeftImage = null;
            this.selectByListButton.Location = new System.Drawing.Point(183, 25);
            this.selectByListButton.Name = "selectByListButton";
            this.selectByListButton.PushStyle = true;
            this.selectByListButton.RightImage = null;
            this.selectByListButton.Size = new System.Drawing.Size(19, 24);
            this.selectByListButton.TabIndex = 2;
            this.selectByListButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.selectByListButton.TextLeftMargin = 2;
            this.selectByListButton.TextRightMargin = 2;
            // 
            // EquipmentSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.selectByListButton);
            this.Controls.Add(this.selectByGroupButton);
            this.Name = "EquipmentSelector";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Size = new System.Drawing.Size(200, 48);
            this.Controls.SetChildIndex(this.selectByGroupButton, 0);
            this.Controls.SetChildIndex(this.selectByListButton, 0);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Popup label provider that shows each equipment item's name on one line and its total-use
        /// text on the next, formatted in the distance units captured at construction.
        /// </summary>
        internal class SelectorEquipmentItemListLabelProvider : EquipmentItemListLabelProviderBase
        {
            private Length.Units distanceUnits;

            public SelectorEquipmentItemListLabelProvider(TreeList treeList, ImageThumbnailSize imageSize, Length.Units distanceUnits) : base(treeList, imageSize) 
            {
                this.distanceUnits = distanceUnits;
            }

            public override string GetText(object element, Common.Visuals.TreeList.Column column)
            {
                if (element is IEquipmentItem)
                {
                    IEquipmentItem equipment = (IEquipmentItem)element;
                    EquipmentInfo equipmentInfo = new EquipmentInfo(equipment);
                    return equipment.Name + System.Environment.NewLine + equipmentInfo.TotalUseText(distanceUnits);
                }
                // Elements that are not equipment items fall back to the base provider's text.
                return base.GetText(element, column);
            }
        }

    }
}
