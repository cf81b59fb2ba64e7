/*
 * Keeps the chosen column ids in one ordered list and rebuilds both list boxes from it after every
 * change, so the boxes only ever show that list and AvailableColumns. Every edit, from a property
 * setter or from the add, remove, up and down handlers, goes through RefreshLists. RefreshLists
 * prunes unknown ids and then calls RefreshButtons, which enables buttons, caps the locked-column
 * count and shows or hides the optional controls. Set AvailableColumns and SelectedColumns before
 * NumFixedColumns, and AvailableGroupBy before SelectedGroupBy, because the later setters are
 * limited by what the earlier ones leave in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals.Forms
{
    /// <summary>
    /// Lets the user choose and order the columns of a list, the number of locked columns and
    /// the grouping. Columns move between the available and the selected list with the add and
    /// remove buttons and are ordered with up and down. OK stays disabled while nothing is
    /// selected, unless AllowZeroSelected.
    /// </summary>
    public class ListSettingsDialog : Form
    {
        /// <summary>
        /// Definitions of every column that may be shown. It is never null, since the setter swaps
        /// null for an empty list, and its order fixes the order of the available list.
        /// </summary>
        private ICollection<IListColumnDefinition> availableColumns = new List<IListColumnDefinition>();
        /// <summary>
        /// Ids of the chosen columns in display order. The list boxes are rebuilt from this list
        /// and never read back into it.
        /// </summary>
        private readonly List<string> selectedColumns = new List<string>();
        /// <summary>
        /// Kept as given, possibly null; RefreshButtons shows the grouping controls only when it
        /// has entries.
        /// </summary>
        private IList<IListGroupByDefinition> availableGroupBy;
        private bool allowFixedColumnSelect;
        private bool allowZeroSelected;
        /// <summary>
        /// The last theme passed to ThemeChanged, kept for OnPaint; null until ThemeChanged is
        /// first called.
        /// </summary>
        private ITheme theme;

        private readonly Label availableLabel = new Label();
        private readonly ListBox availableList = new ListBox();
        private readonly Label selectedLabel = new Label();
        private readonly ListBox selectedList = new ListBox();
        private readonly Button addButton = new Button();
        private readonly Button removeButton = new Button();
        private readonly Button upButton = new Button();
        private readonly Button downButton = new Button();
        private readonly Label lockedLabel = new Label();
        private readonly NumericUpDown lockedUpDown = new NumericUpDown();
        private readonly Label groupByLabel = new Label();
        private readonly ComboBox groupByComboBox = new ComboBox();
        private readonly Button okButton = new Button();
        private readonly Button cancelButton = new Button();

        public ListSettingsDialog()
        {
            SuspendLayout();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 350);

            availableLabel.SetBounds(12, 10, 180, 18);
            availableList.SetBounds(12, 30, 180, 210);
            addButton.SetBounds(200, 80, 60, 23);
            removeButton.SetBounds(200, 110, 60, 23);
            selectedLabel.SetBounds(268, 10, 180, 18);
            selectedList.SetBounds(268, 30, 180, 210);
            upButton.SetBounds(268, 244, 88, 23);
            downButton.SetBounds(360, 244, 88, 23);
            lockedLabel.SetBounds(12, 250, 110, 18);
            lockedUpDown.SetBounds(125, 247, 50, 20);
            groupByLabel.SetBounds(12, 278, 110, 18);
            groupByComboBox.SetBounds(125, 275, 180, 21);
            groupByComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            okButton.SetBounds(292, 318, 75, 23);
            cancelButton.SetBounds(373, 318, 75, 23);
            // Cancel closes through its DialogResult alone, while OK sets its result in the click
            // handler below.
            cancelButton.DialogResult = DialogResult.Cancel;

            // Double-clicking an entry does the same as the add or remove button.
            addButton.Click += delegate { MoveToSelected(); };
            removeButton.Click += delegate { MoveToAvailable(); };
            upButton.Click += delegate { MoveSelected(-1); };
            downButton.Click += delegate { MoveSelected(1); };
            availableList.DoubleClick += delegate { MoveToSelected(); };
            selectedList.DoubleClick += delegate { MoveToAvailable(); };
            // Selection changes only toggle the buttons; they do not rebuild the lists.
            availableList.SelectedIndexChanged += delegate { RefreshButtons(); };
            selectedList.SelectedIndexChanged += delegate { RefreshButtons(); };
            okButton.Click += delegate
            {
                DialogResult = DialogResult.OK;
                Close();
            };

            Controls.AddRange(new Control[] { availableLabel, availableList, addButton, removeButton, selectedLabel, selectedList,
                upButton, downButton, lockedLabel, lockedUpDown, groupByLabel, groupByComboBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ResumeLayout(false);

            Text = CommonResources.ResourceManager.GetString("Forms_ListSettingsDialog_Title");
            availableLabel.Text = CommonResources.ResourceManager.GetString("Forms_ListSettingsDialog_Available");
            selectedLabel.Text = CommonResources.ResourceManager.GetString("Forms_ListSettingsDialog_Selected");
            addButton.Text = CommonResources.ResourceManager.GetString("Forms_ListSettingsDialog_Add") + " >";
            removeButton.Text = "< " + CommonResources.Text.ActionRemove;
            upButton.Text = CommonResources.Text.ActionMoveUp;
            downButton.Text = CommonResources.Text.ActionMoveDown;
            lockedLabel.Text = CommonResources.ResourceManager.GetString("Forms_ListSettingsDialog_LockedColumns");
            groupByLabel.Text = CommonResources.Text.LabelGroupBy + ":";
            okButton.Text = CommonResources.Text.ActionOk;
            cancelButton.Text = CommonResources.Text.ActionCancel;
            // Runs once with empty data. This disables every move button and OK, sets the
            // locked-column maximum to 0, and hides the locked and grouping controls, since both
            // flags start false and no groupings are set.
            RefreshLists();
        }

        #region Properties

        /// <summary>Shows the number of locked columns to choose.</summary>
        public bool AllowFixedColumnSelect
        {
            get { return allowFixedColumnSelect; }
            // The setter refreshes the buttons at once, so visibility and OK follow the new flag.
            set { allowFixedColumnSelect = value; RefreshButtons(); }
        }

        /// <summary>Accepts an empty selection.</summary>
        public bool AllowZeroSelected
        {
            get { return allowZeroSelected; }
            set { allowZeroSelected = value; RefreshButtons(); }
        }

        public string SelectedItemListLabel
        {
            get { return selectedLabel.Text; }
            set { selectedLabel.Text = value; }
        }

        public string AddButtonLabel
        {
            get { return addButton.Text; }
            set { addButton.Text = value; }
        }

        public ICollection<IListColumnDefinition> AvailableColumns
        {
            get { return availableColumns; }
            set
            {
                // Rebuilding the lists also drops any selected ids that the new columns do not
                // define.
                availableColumns = value ?? new List<IListColumnDefinition>();
                RefreshLists();
            }
        }

        /// <summary>Ids of the selected columns, in order; ids of unknown columns are dropped.</summary>
        public IList<string> SelectedColumns
        {
            // Returns a copy, so changes to the returned list do not reach the dialog.
            get { return new List<string>(selectedColumns); }
            set
            {
                selectedColumns.Clear();
                if (value != null)
                {
                    // Ids are taken as given. Unknown ones survive only while AvailableColumns is
                    // empty, and until then they are listed under their raw id.
                    selectedColumns.AddRange(value);
                }
                RefreshLists();
            }
        }

        public int NumFixedColumns
        {
            get { return (int)lockedUpDown.Value; }
            // Clamped to the up-down's current range, whose maximum is the number of selected
            // columns. For example, with 3 columns selected, setting 5 gives 3; before any columns
            // are selected, it gives 0.
            set { lockedUpDown.Value = Math.Max(lockedUpDown.Minimum, Math.Min(lockedUpDown.Maximum, value)); }
        }

        /// <summary>The groupings to choose from; null or empty hides the choice.</summary>
        public IList<IListGroupByDefinition> AvailableGroupBy
        {
            get { return availableGroupBy; }
            set
            {
                availableGroupBy = value;
                // Clearing the items also clears the choice, so SelectedGroupBy reads null until
                // it is set again.
                groupByComboBox.Items.Clear();
                if (value != null)
                {
                    foreach (IListGroupByDefinition groupBy in value)
                    {
                        // Each grouping is stored as an Item, so the box shows Text while
                        // SelectedGroupBy hands back Id.
                        groupByComboBox.Items.Add(new Item(groupBy.Id, groupBy.Text));
                    }
                }
                RefreshButtons();
            }
        }

        /// <summary>Id of the grouping chosen.</summary>
        public string SelectedGroupBy
        {
            get
            {
                Item item = groupByComboBox.SelectedItem as Item;
                return item != null ? item.Id : null;
            }
            set
            {
                // An id with no match leaves the current choice unchanged. If several entries
                // share the id, the last one wins, because the loop does not stop at the first
                // match.
                for (int i = 0; i < groupByComboBox.Items.Count; i++)
                {
                    if (((Item)groupByComboBox.Items[i]).Id == value)
                    {
                        groupByComboBox.SelectedIndex = i;
                    }
                }
            }
        }

        #endregion

        public void ThemeChanged(ITheme visualTheme)
        {
            theme = visualTheme;
            // Colors come from DefaultTheme.Instance, while the theme as passed is kept for
            // painting.
            ITheme t = DefaultTheme.Instance(visualTheme);
            BackColor = t.Window;
            // Only labels and buttons placed directly on the form are recolored; the list boxes,
            // the up-down and the combo box keep their own colors.
            foreach (Control control in Controls)
            {
                if (control is Label)
                {
                    control.ForeColor = t.ControlText;
                }
                else if (control is Button)
                {
                    control.ForeColor = t.ControlText;
                    ((Button)control).BorderColor = t.Border;
                }
            }
            Invalidate();
        }

        /// <summary>
        /// A linear search by id that returns null when no definition matches. RefreshLists uses
        /// that null both to prune ids and to fall back to the raw id as display text.
        /// </summary>
        private IListColumnDefinition FindColumn(string id)
        {
            foreach (IListColumnDefinition column in availableColumns)
            {
                if (column.Id == id)
                {
                    return column;
                }
            }
            return null;
        }

        private void RefreshLists()
        {
            // Pruning is skipped while no columns are defined, so ids set before AvailableColumns
            // survive until it arrives. For example, selected a and x with columns a and b leaves
            // a selected and b available.
            if (availableColumns.Count > 0)
            {
                selectedColumns.RemoveAll(delegate(string id) { return FindColumn(id) == null; });
            }
            availableList.Items.Clear();
            foreach (IListColumnDefinition column in availableColumns)
            {
                // Available entries keep AvailableColumns order and skip anything already
                // selected.
                if (!selectedColumns.Contains(column.Id))
                {
                    availableList.Items.Add(new Item(column.Id, column.Text(column.Id)));
                }
            }
            // Clearing a list box drops its highlight, so callers that want an entry highlighted
            // must select it again after this returns.
            selectedList.Items.Clear();
            foreach (string id in selectedColumns)
            {
                IListColumnDefinition column = FindColumn(id);
                // The display text comes from the column's Text method, called with the column's
                // id.
                selectedList.Items.Add(new Item(id, column != null ? column.Text(id) : id));
            }
            RefreshButtons();
        }

        private void RefreshButtons()
        {
            addButton.Enabled = availableList.SelectedIndex >= 0;
            removeButton.Enabled = selectedList.SelectedIndex >= 0;
            // Up needs an entry above the highlighted one and down needs one below. For example,
            // with 3 columns selected and index 2 highlighted, only up and remove are enabled.
            upButton.Enabled = selectedList.SelectedIndex > 0;
            downButton.Enabled = selectedList.SelectedIndex >= 0 && selectedList.SelectedIndex < selectedList.Items.Count - 1;
            lockedLabel.Visible = lockedUpDown.Visible = allowFixedColumnSelect;
            // Lowering the up-down's maximum below its value pulls the value down with it, so the
            // locked count never exceeds the number of selected columns.
            lockedUpDown.Maximum = Math.Max(0, selectedColumns.Count);
            bool groupBy = availableGroupBy != null && availableGroupBy.Count > 0;
            groupByLabel.Visible = groupByComboBox.Visible = groupBy;
            // OK also turns off when the last column is removed, unless an empty selection is
            // allowed.
            okButton.Enabled = allowZeroSelected || selectedColumns.Count > 0;
        }

        private void MoveToSelected()
        {
            Item item = availableList.SelectedItem as Item;
            if (item != null)
            {
                // The new column is appended at the end and then highlighted there, ready to be
                // moved up.
                selectedColumns.Add(item.Id);
                RefreshLists();
                selectedList.SelectedIndex = selectedList.Items.Count - 1;
            }
        }

        private void MoveToAvailable()
        {
            Item item = selectedList.SelectedItem as Item;
            if (item != null)
            {
                // Remove takes the first matching id. The column then reappears in the available
                // list at its place in AvailableColumns order.
                selectedColumns.Remove(item.Id);
                RefreshLists();
            }
        }

        private void MoveSelected(int offset)
        {
            int index = selectedList.SelectedIndex;
            int target = index + offset;
            // Out-of-range moves do nothing. For example, index 2 with offset -1 gives target 1:
            // the id is removed at 2 and inserted at 1, which swaps it with its upper neighbour.
            if (index < 0 || target < 0 || target >= selectedColumns.Count)
            {
                return;
            }
            string id = selectedColumns[index];
            selectedColumns.RemoveAt(index);
            selectedColumns.Insert(target, id);
            RefreshLists();
            // Highlights the moved entry again, so repeated clicks keep moving the same column.
            selectedList.SelectedIndex = target;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Paints the button row background using the stored theme.
            MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
        }

        /// <summary>
        /// A list entry that pairs a column or grouping id with its display text; the list boxes
        /// and the combo box show its ToString.
        /// </summary>
        private class Item
        {
            public readonly string Id;
            private readonly string text;

            public Item(string id, string text)
            {
                Id = id;
                this.text = text;
            }

            public override string ToString()
            {
                return text;
            }
        }
    }
}
