/*
 * A filter row for one part of an activity search: a remove button, a label naming the searched
 * field, and an editor for that part's value. The base class keeps the logbook, the search field,
 * the shared filter criteria and the row's current filter part, and it draws a hover border around
 * the row. A derived constructor supplies the child controls through the FieldLabel and
 * RemoveButton setters. SearchField must be set before a non-null part is accepted. For custom
 * fields, the text box variant opens a checkbox popup of the logbook's distinct values, builds a
 * TextFilter of quoted tokens from the ticked values, and swaps it into the criteria's part list
 * at the old part's position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    using DravoVanSoftware.Common.Data.Fitness;
    using DravoVanSoftware.Common.Data.Fitness.CustomData;
    using DravoVanSoftware.Common.Data.Measurement;
    using DravoVanSoftware.Common.Visuals.Util;
    using DravoVanSoftware.SportTracks.Data;
    using DravoVanSoftware.SportTracks.Data.Preferences;
    using DravoVanSoftware.SportTracks.UI.Views.LogbookProperties.DataTypePages;

    /// <summary>
    /// Has no child controls of its own; fieldLabel and removeButton stay null until a derived
    /// constructor assigns them, so each method that uses them checks for null first.
    /// </summary>
    public class FilterPartControlBase : UserControl
    {
        public Control Control
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// The theme is stored even when there is no label, because OnPaint derives its border
        /// colour from it; a label assigned later keeps its own colour until the next theme change.
        /// </summary>
        public virtual void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            if (fieldLabel != null)
            {
                fieldLabel.ForeColor = visualTheme.ControlText;
            }
        }

        /// <summary>
        /// Rebuilds both the label text and the editor contents so that text shown from the field
        /// and part is read again under the new culture.
        /// </summary>
        public virtual void UICultureChanged(CultureInfo culture)
        {
            RefreshFieldLabel();
            RefreshControls();
        }

        public ITheme Theme
        {
            get
            {
                return theme;
            }
        }

        /// <summary>
        /// Assigning the same logbook instance again returns early, so OnLogbookChanged runs only
        /// on a real change of reference.
        /// </summary>
        public ILogbook Logbook
        {
            get
            {
                return logbook;
            }
            set
            {
                if (object.ReferenceEquals(logbook, value)) return;
                logbook = value;
                OnLogbookChanged();
            }
        }

        /// <summary>
        /// Unlike Logbook, this setter refreshes the label and the controls on every assignment,
        /// even when the value is the same.
        /// </summary>
        public ActivityFilterCriteria.SearchField SearchField
        {
            get
            {
                return searchField;
            }
            set
            {
                searchField = value;
                RefreshFieldLabel();
                RefreshControls();
            }
        }

        /// <summary>
        /// True once FilterCriteria has been assigned; until then ReplaceFilterPart does nothing.
        /// </summary>
        public bool HasFilterCriteria
        {
            get
            {
                return filterCriteria != null;
            }
        }

        public ActivityFilterCriteria FilterCriteria
        {
            set
            {
                filterCriteria = value;
            }
        }

        /// <summary>
        /// A null part is always accepted and clears the row. A non-null part is refused while
        /// searchField is null, which also keeps IsValidFilterPart from dereferencing a null field.
        /// On refusal the previous part is kept and false is returned.
        /// </summary>
        public virtual bool SetFilterPart(ActivityFilterCriteria.IActivityFilterPart part)
        {
            if ((part != null) && (searchField == null))
            {
                // must define search field before assigning filter
                return false;
            }

            if (IsValidFilterPart(part))
            {
                filterPart = part;
                // When this call comes in while ReplaceFilterPart is assigning the parts, the part
                // is stored but the controls are not redrawn; the caller refreshes afterwards.
                if (!updatingFilter) RefreshControls();
                return true;
            }
            return false;
        }

        public ActivityFilterCriteria.IActivityFilterPart FilterPart
        {
            get
            {
                return filterPart;
            }
        }

        /// <summary>
        /// Returns an empty string for a null field, which FieldLabelText relies on to show no
        /// label at all instead of a lone colon.
        /// </summary>
        public static string SearchFieldLabelText(ActivityFilterCriteria.SearchField field)
        {
            if (field == null) return "";
            return field.FieldDisplayName;
        }

        public event EventHandler RemoveButtonClicked;

        /// <summary>
        /// Hover on the button invalidates the whole row, so OnPaint can draw or erase the
        /// highlight border. A click is raised again as RemoveButtonClicked, with this row as the
        /// sender.
        /// </summary>
        protected DravoVanSoftware.Common.Visuals.Button RemoveButton
        {
            set
            {
                removeButton = value;
                removeButton.CenterImage = CommonResources.Images.Clear16;
                removeButton.MouseEnter += delegate(object sender, EventArgs e) { Invalidate(); };
                removeButton.MouseLeave += delegate(object sender, EventArgs e) { Invalidate(); };
                removeButton.Click += delegate(object sender, EventArgs e)
                {
                    if (RemoveButtonClicked != null) RemoveButtonClicked(this, e);
                };
            }
        }

        protected Label FieldLabel
        {
            set
            {
                fieldLabel = value;
                RefreshFieldLabel();
            }
        }

        /// <summary>
        /// For a field whose display name is "Distance" this gives "Distance:". A null field or an
        /// empty name gives "", not ":".
        /// </summary>
        protected virtual string FieldLabelText
        {
            get
            {
                string searchFieldLabelText = SearchFieldLabelText(searchField);
                if (searchFieldLabelText.Length > 0) return searchFieldLabelText + ":";
                return "";
            }
        }

        protected virtual void OnLogbookChanged()
        {
            if (searchField != null && searchField.IsCustomField)
            {
                // label may change to show info about defined list, even 
                // if search field is unchanged
                RefreshFieldLabel();
            }
        }

        /// <summary>
        /// A null part is always valid. Custom fields match only another custom field with the same
        /// CustomFieldId, so a custom part never fits a built-in field, and the reverse holds too.
        /// Built-in fields match on equal Type. Failing that, a part of Type Data still fits when
        /// its DataType equals this field's DataType.
        /// </summary>
        protected virtual bool IsValidFilterPart(ActivityFilterCriteria.IActivityFilterPart part)
        {
            if (part == null) return true;
            if (part.SearchField.IsCustomField || searchField.IsCustomField)
            {
                return part.SearchField.IsCustomField
                    && searchField.IsCustomField
                    && (part.SearchField.CustomFieldId == searchField.CustomFieldId);
            }
            if (part.SearchField.Type == searchField.Type) return true;
            if (part.SearchField.Type == ActivityFilterCriteria.SearchField.Types.Data)
            {
                return part.SearchField.DataType == searchField.DataType;
            }
            return false;
        }

        /// <summary>
        /// Works on a copy of the criteria's parts and assigns the whole list back. Example: with
        /// [A, B, C] and current part B at index 1, B is removed to give [A, C] and the new part
        /// goes in at index 1, giving [A, N, C]. If the current part is last or absent, the new
        /// part is appended. A null part only removes the current one.
        /// </summary>
        protected void ReplaceFilterPart(ActivityFilterCriteria.IActivityFilterPart part)
        {
            if (filterCriteria == null) return;

            IList<ActivityFilterCriteria.IActivityFilterPart> parts
                = new List<ActivityFilterCriteria.IActivityFilterPart>(filterCriteria.FilterParts);
            int partIndex = parts.IndexOf(filterPart);
            // A part at the last index counts as being at the end, so it is replaced by an append
            // rather than an insert at an index.
            bool atEnd = (partIndex < 0) || !(partIndex < (parts.Count - 1));
            parts.Remove(filterPart);
            if (part != null)
            {
                if (atEnd)
                {
                    parts.Add(part);
                }
                else
                {
                    parts.Insert(partIndex, part);
                }
            }
            // The entered text is cleared and the parts are set while updatingFilter is true, so
            // any SetFilterPart reached meanwhile skips its refresh. The finally block resets the
            // flag even if the assignment throws.
            try
            {
                updatingFilter = true;
                filterCriteria.SetEnteredText(null, null);
                filterCriteria.FilterParts = parts;
            }
            finally
            {
                updatingFilter = false;
            }
        }

        protected virtual void RefreshFieldLabel()
        {
            if (fieldLabel != null)
            {
                fieldLabel.Text = FieldLabelText;
            }
        }

        protected virtual void RefreshControls()
        {
            // NOP - derived classes make this work
        }

        /// <summary>
        /// Cursor.Position is in screen coordinates and is converted into the button's client space
        /// before the hit test. The border covers the whole row, not just the button, and its edge
        /// uses the theme border colour at alpha 180.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (removeButton != null)
            {
                Rectangle removeButtonBounds = removeButton.ClientRectangle;
                if (removeButtonBounds.Contains(removeButton.PointToClient(Cursor.Position)))
                {
                    ControlBorder.DrawBorder(
                        e.Graphics,
                        this.ClientRectangle,
                        ControlBorder.Style.OneRoundedRectangle,
                        Color.FromArgb(180, ControlBorder.BorderColor(theme)),
                        Color.FromArgb(30, 40, 50, 120));
                }
            }
        }

        /// <summary>
        /// Control is instantiated before the search field and logbook
        /// have been defined, so the constructor has to be minimal.
        /// fieldLabel and removeButton have to be defined by the concrete
        /// derived class constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FilterPartControlBase
            // 
            this.Name = "FilterPartControlBase";
            this.Size = new System.Drawing.Size(350, 23);
            this.ResumeLayout(false);
        }

        private ITheme theme;
        private DravoVanSoftware.Common.Visuals.Button removeButton;
        private Label fieldLabel;
        private ILogbook logbook;
        private ActivityFilterCriteria.SearchField searchField;
        private ActivityFilterCriteria filterCriteria;
        private ActivityFilterCriteria.IActivityFilterPart filterPart;
        /// <summary>
        /// True only for the duration of ReplaceFilterPart's assignment of the parts to
        /// filterCriteria.
        /// </summary>
        private bool updatingFilter;
    }

    /// <summary>
    /// The text box shows the part's editor text. When the search field is custom, the text box
    /// gets a drop-down button that opens a value picker.
    /// </summary>
    public class TextBoxFilterPartControl : FilterPartControlBase, IFilterPartControl
    {
        public delegate void ItemCheckedHandler<ItemType>(IList<ItemType> checkedItems);

        /// <summary>
        /// FieldLabel and RemoveButton are assigned after InitializeComponent, because their
        /// setters read and hook the controls it creates.
        /// </summary>
        public TextBoxFilterPartControl()
        {
            InitializeComponent();
            this.FieldLabel = label;
            this.RemoveButton = removeButton;
            textBox.TextChanged += OnTextBoxTextChanged;
            textBox.ButtonClick += OnTextBoxButtonClick;
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);
            textBox.ThemeChanged(visualTheme);
        }

        /// <summary>
        /// Flat checkbox list: no plus/minus glyphs and no pre-expanded items.
        /// </summary>
        public static void SelectFromCheckboxList<ItemType>(
            ITheme theme,
            Control control,
            IList<ItemType> items,
            IList<ItemType> checkedItems,
            ItemCheckedHandler<ItemType> checkedHandler)
        {
            SelectFromCheckboxPopup<ItemType>(
                false,
                theme,
                control,
                items,
                checkedItems,
                null,
                checkedHandler);
        }

        /// <summary>
        /// Tree version: plus/minus glyphs are shown, and checked items are scrolled into view.
        /// </summary>
        public static void SelectFromCheckboxTree<ItemType>(
            ITheme theme,
            Control control,
            IList<ItemType> items,
            IList<ItemType> checkedItems,
            IList<ItemType> expandedItems,
            ItemCheckedHandler<ItemType> checkedHandler)
        {
            SelectFromCheckboxPopup<ItemType>(
                true,
                theme,
                control,
                items,
                checkedItems,
                expandedItems,
                checkedHandler);
        }

        /// <summary>
        /// The handler gets the complete set of checked items, filtered to ItemType, on every check
        /// change, or a single item when one is selected. The popup opens over the control's
        /// bounds, which are mapped to screen coordinates through control.Parent, so the control
        /// must have a parent.
        /// </summary>
        public static void SelectFromCheckboxPopup<ItemType>(
            bool tree,
            ITheme theme,
            Control control,
            IList<ItemType> items,
            IList<ItemType> checkedItems,
            IList<ItemType> expandedItems,
            ItemCheckedHandler<ItemType> checkedHandler)
        {
            TreeListPopup popup = new TreeListPopup();
            popup.Tree.CheckBoxes = true;
            popup.Tree.ShowPlusMinus = tree;
            popup.RightToLeft = control.RightToLeft;

            popup.ThemeChanged(theme);

            popup.Tree.Columns.Add(new TreeList.Column());
            popup.Tree.RowData = items;
            if (checkedItems != null)
            {
                foreach (ItemType item in checkedItems)
                {
                    popup.Tree.SetChecked(item, true);
                    if (tree) popup.Tree.EnsureVisible(item);
                }
            }
            if (expandedItems != null)
            {
                foreach (ItemType item in expandedItems)
                {
                    popup.Tree.SetExpanded(item, true);
                }
            }
            // Set after the EnsureVisible calls, so the popup opens at the first row however far
            // down the checked items are.
            popup.Tree.TopRow = 0;
            // The handler is attached only after the initial SetChecked calls, so pre-ticking the
            // current values does not report a selection back.
            popup.Tree.CheckedChanged += delegate(object checkedChangedSender, TreeList.ItemEventArgs checkedChangedEventArgs)
            {
                checkedHandler(CollectionUtils.GetItemsOfType<ItemType>(popup.Tree.CheckedElements));
            };
            popup.ItemSelected += delegate(object selectedSender, TreeListPopup.ItemSelectedEventArgs selectedEventArgs)
            {
                if (selectedEventArgs.Item is ItemType)
                {
                    checkedHandler(new ItemType[] { (ItemType)selectedEventArgs.Item });
                }
            };
            popup.Popup(control.Parent.RectangleToScreen(control.Bounds));
        }

        /// <summary>
        /// Only custom fields get the drop-down button, matching the condition OnTextBoxButtonClick
        /// checks before opening the popup.
        /// </summary>
        protected virtual bool HasComboButton
        {
            get
            {
                return this.SearchField != null
                    && this.SearchField.IsCustomField;
            }
        }

        /// <summary>
        /// True while RefreshControls writes into the text box, so that a derived
        /// OnTextBoxTextChanged can tell programmatic text changes from user typing.
        /// </summary>
        protected bool RefreshingControl
        {
            get { return refreshingControl; }
        }

        protected DravoVanSoftware.Common.Visuals.TextBox TextBox
        {
            get { return textBox; }
        }

        protected virtual string EditorText
        {
            get
            {
                if (this.FilterPart == null) return "";
                return this.FilterPart.EditorText;
            }
        }

        /// <summary>
        /// The flag is cleared in finally, so a failure while setting the text cannot leave change
        /// handling turned off.
        /// </summary>
        protected override void RefreshControls()
        {
            try
            {
                refreshingControl = true;
                textBox.Text = this.EditorText;
                textBox.ButtonImage = this.HasComboButton
                    ? Properties.Resources.Image_12_MenuCascadeArrowDown
                    : null;
            }
            finally
            {
                refreshingControl = false;
            }
        }

        protected virtual void OnTextBoxTextChanged(object sender, EventArgs e)
        {
            // NOP
        }

        /// <summary>
        /// Does nothing unless there is a logbook and the field is custom with a definition. Only
        /// quoted tokens of the current TextFilter count as already selected; a part of any other
        /// kind starts with nothing ticked. The offered values are the field's unique values across
        /// all activities. When the field's options turn on hierarchy, a tree split on the
        /// hierarchy character is shown; otherwise a flat list is shown.
        /// </summary>
        protected virtual void OnTextBoxButtonClick(object sender, EventArgs e)
        {
            if (this.Logbook != null
                && this.SearchField != null
                && this.SearchField.IsCustomField)
            {
                ICustomDataFieldDefinition customDataFieldDefinition = this.SearchField.CustomField;
                if (customDataFieldDefinition != null)
                {
                    ActivityFilterCriteria.TextFilter textFilter = this.FilterPart as ActivityFilterCriteria.TextFilter;
                    IList<ActivityFilterCriteria.Token> tokens = (textFilter != null)
                        ? textFilter.Tokens
                        : new ActivityFilterCriteria.Token[0];

                    IList<string> uniqueValues 
                        = CustomDataFieldDefinition.GetUniqueValues(customDataFieldDefinition,
                            this.Logbook.Activities, false);

                    TextOptionsPage.TextDataTypeOptions textDataTypeOptions
                        = new TextOptionsPage.TextDataTypeOptions(customDataFieldDefinition.Options);
                    Boolean hierarchy = textDataTypeOptions.Hierarchy;
                    char hierarchySeparator = hierarchy
                        ? textDataTypeOptions.HierarchyChar
                        : '\0';
                    IList<TreeList.TreeListNode> items;
                    items = TreeListUtils.BuildHierarchyNodes(uniqueValues, hierarchySeparator);

                    IList<string> currentSelectedValues = new List<string>();
                    foreach (ActivityFilterCriteria.Token token in tokens)
                    {
                        if (token.Quoted) currentSelectedValues.Add(token.Text);
                    }
                    IList<TreeList.TreeListNode> currentSelectedNodes
                        = TreeListUtils.FindHierarchyNodes(items, currentSelectedValues, hierarchySeparator);

                    if (hierarchy)
                    {
                        SelectFromCheckboxTree<TreeList.TreeListNode>(
                            this.Theme,
                            this.TextBox,
                            items,
                            currentSelectedNodes,
                            null,
                            delegate(IList<TreeList.TreeListNode> selectedChecked)
                            {
                                // Each change of the ticks immediately replaces this row's part in
                                // the criteria and rewrites the text box.
                                ReplaceFilterPart(BuildFilterPart(selectedChecked, hierarchySeparator));
                                RefreshControls();
                            });
                        return;
                    }
                    else
                    {
                        SelectFromCheckboxList<TreeList.TreeListNode>(
                            this.Theme,
                            this.TextBox,
                            items,
                            currentSelectedNodes,
                            delegate(IList<TreeList.TreeListNode> selectedChecked)
                            {
                                ReplaceFilterPart(BuildFilterPart(selectedChecked));
                                RefreshControls();
                            });
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// An empty selection returns null, so ReplaceFilterPart removes the part. Otherwise each
        /// ticked node's element text becomes one quoted token, matching the quoted tokens that
        /// OnTextBoxButtonClick reads back as the current selection.
        /// </summary>
        private ActivityFilterCriteria.IActivityFilterPart BuildFilterPart(IList<TreeList.TreeListNode> checkedItems)
        {
            if (checkedItems.Count == 0) return null;

            IList<ActivityFilterCriteria.Token> tokens = new List<ActivityFilterCriteria.Token>();
            foreach (TreeList.TreeListNode node in checkedItems)
            {
                tokens.Add(new ActivityFilterCriteria.Token(node.Element.ToString(), true));
            }
            return new ActivityFilterCriteria.TextFilter(this.SearchField, tokens);
        }

        /// <summary>
        /// Each token is the node's hierarchy string. TreeListUtils.HierarchyString is given the
        /// separator followed by a space, which for '/' is the string "/ ".
        /// </summary>
        private ActivityFilterCriteria.IActivityFilterPart BuildFilterPart(
            IList<TreeList.TreeListNode> checkedItems,
            char hierarchySeparator)
        {
            if (checkedItems.Count == 0) return null;

            IList<ActivityFilterCriteria.Token> tokens = new List<ActivityFilterCriteria.Token>();
            foreach (TreeList.TreeListNode node in checkedItems)
            {
                tokens.Add(new ActivityFilterCriteria.Token(
                    TreeListUtils.HierarchyString(node, hierarchySeparator + " "),
                    true));
            }
            return new ActivityFilterCriteria.TextFilter(this.SearchField, tokens);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Three columns in one row: a fixed 19-pixel column for the remove button, an auto-sized
        /// column for the label, and the rest for the text box.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label = new System.Windows.Forms.Label();
            this.textBox = new DravoVanSoftware.Common.Visuals.TextBox();
            this.removeButton = new DravoVanSoftware.Common.Visuals.Button();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.ColumnCount = 3;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 19F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.label, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.textBox, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.removeButton, 0, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(2, 2);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(346, 19);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // label
            // 
            this.label.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label.AutoSize = true;
            this.label.Location = new System.Drawing.Point(19, 2);
            this.label.Margin = new System.Windows.Forms.Padding(0, 3, 3, 1);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(1, 16);
            this.label.TabIndex = 0;
            // 
            // textBox
            // 
            this.textBox.AcceptsReturn = false;
            this.textBox.AcceptsTab = false;
            this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox.BackColor = System.Drawing.Color.White;
            this.textBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.textBox.ButtonImage = null;
            this.textBox.Location = new System.Drawing.Point(22, 0);
            this.textBox.Margin = new System.Windows.Forms.Padding(0);
            this.textBox.MaxLength = 32767;
            this.textBox.Multiline = false;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = false;
            this.textBox.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.textBox.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.textBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.textBox.Size = new System.Drawing.Size(324, 19);
            this.textBox.TabIndex = 1;
            this.textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // removeButton
            // 
            this.removeButton.BackColor = System.Drawing.Color.Transparent;
            this.removeButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.removeButton.CenterImage = null;
            this.removeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.removeButton.HyperlinkStyle = false;
            this.removeButton.ImageMargin = 2;
            this.removeButton.LeftImage = null;
            this.removeButton.Location = new System.Drawing.Point(0, 0);
            this.removeButton.Margin = new System.Windows.Forms.Padding(0);
            this.removeButton.Name = "removeButton";
            this.removeButton.PushStyle = true;
            this.removeButton.RightImage = null;
            this.removeButton.Size = new System.Drawing.Size(19, 19);
            this.removeButton.TabIndex = 2;
            this.removeButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.removeButton.TextLeftMargin = 2;
            this.removeButton.TextRightMargin = 2;
            // 
            // TextBoxFilterPartControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "TextBoxFilterPartControl";
            this.Size = new System.Drawing.Size(350, 23);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Set only inside RefreshControls; read through RefreshingControl.
        /// </summary>
        private bool refreshingControl;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label label;
        private DravoVanSoftware.Common.Visuals.TextBox textBox;
        private DravoVanSoftware.Common.Visuals.Button removeButton;
    }
}
