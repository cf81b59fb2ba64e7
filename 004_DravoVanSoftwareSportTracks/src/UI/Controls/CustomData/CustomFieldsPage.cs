/*
 * Builds a scrollable two-column table with one row per logbook custom data field whose object
 * type equals DataObjectType, each row holding a name label and an editor, followed by an edit
 * button row and a filler row. The table is rebuilt when the logbook, its field definition list,
 * any definition's properties, the licence state or DataObjectType changes. If the page is hidden,
 * the rebuild is deferred until it becomes visible. Every rebuild ends in RefreshControls, which
 * binds each editor to the single selected object. With no single object, it shows each handler's
 * combined text for the flattened, de-duplicated selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.UI.Views.LogbookProperties;
using Button = DravoVanSoftware.Common.Visuals.Button;

namespace DravoVanSoftware.SportTracks.UI.Controls.CustomData
{
    class CustomFieldsPage : DetailPageBase
    {
        public CustomFieldsPage()
            : base(Guid.Empty)
        {
            InitializeComponent();
            // Menus stay greyed until a rebuild runs with a logbook present and the application
            // licensed.
            MenuGreyed = true;
        }

        public Type DataObjectType
        {
            set
            {
                dataObjectType = value;
                // Changing the type changes which definitions match, so the table is rebuilt, or
                // marked for rebuild if the page is hidden.
                RefreshCustomDataFieldControls();
            }
        }

        public int LabelColumnWidth
        {
            set
            {
                // Only affects how labels are measured at the next rebuild: names wider than this
                // get double-height labels.
                tableLayoutPanel.ColumnStyles[0].Width = value;
            }
        }


        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 92F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(600, 400);
            this.tableLayoutPanel.TabIndex = 1;
            // 
            // CustomFieldsPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "CustomFieldsPage";
            this.Size = new System.Drawing.Size(600, 400);
            this.ResumeLayout(false);
        }

        #endregion


        #region DetailPageBase members

        public override string PageName
        {
            get { return Properties.Resources.UI_Views_LogbookProperties_CustomDataFieldsPage_Title; }
        }


        /// <summary>
        /// Called when the visual theme has changed.
        /// </summary>
        /// <param name="visualTheme">the new visual theme</param>
        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);

            foreach (var keyValuePair in fieldLabels)
            {
                // Only labels created by the last rebuild are recoloured. New labels take
                // Theme.ControlText when they are created.
                keyValuePair.Value.ForeColor = Theme.ControlText;
            }
        }

        #endregion


        #region Protected/Interface members

        /// <summary>
        /// Returns the list of custom data fields whose editor controls have been created.
        /// </summary>
        public IEnumerable<ICustomDataFieldDefinition> FieldDefinitions
        {
            // Holds only the fields that got an editor at the last rebuild. It is empty before the
            // first rebuild, when no logbook is set, or when unlicensed.
            get { return fieldControls.Keys; }
        }

        /// <summary>
        /// Returns this page's object of interest (an <see cref="IActivity"/>, 
        /// <see cref="IEquipmentItem"/>, or <see cref="IAthleteInfoEntry"/>).
        /// </summary>
        /// <returns>this page's object of interest, or null</returns>
        protected virtual ICustomDataValueCollection SelectedDataObject
        {
            get
            {
                // Null unless the selection holds a single data object. RefreshControls then falls
                // back to combined text.
                return CollectionUtils.GetSingleItemOfType<ICustomDataValueCollection>(SelectionProvider.SelectedItems);
            }
        }

        /// <summary>
        /// Sets the editor control corresponding to the given field
        /// to be an editor for the given item.
        /// </summary>
        /// <param name="field">a custom field</param>
        /// <param name="item">the item edited by this control</param>
        protected virtual void SetEditorObject(ICustomDataFieldDefinition field, ICustomDataValueCollection item)
        {
            // Fields without a control are skipped: fields of another object type, or fields from
            // before a deferred rebuild.
            if (!fieldControls.ContainsKey(field)) return;

            Control editorControl = fieldControls[field];
            // A null handler means no UI exists for this data type. The editor is then a plain
            // Label and is left unbound.
            CustomDataTypeUI.IUIHandler handler = CustomDataTypeUI.Instance.GetUIHandler(field.DataType);
            if (null != handler)
                handler.SetEditorObject(field, editorControl, item);
        }

        #endregion


        #region Actions

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (this.Visible)
            {
                // The flag is cleared first, so the rebuild runs once per pending change rather
                // than on every show.
                if (needControlRefresh)
                {
                    needControlRefresh = false;
                    DoRefreshCustomDataFieldControls();
                }
            }
        }

        /// <summary>
        /// Recursively expands the given selected items into a flat list of 
        /// ICustomDataValueCollection objects.  This is necessary since the selected 
        /// item list may contain grouped items.
        /// </summary>
        /// <param name="genericItems">An enumerable list holding the logbook's
        /// currently selected items.</param>
        /// <returns>A flat list of ICustomDataValueCollection objects, including activities,
        /// athlete entries, and equipment items.</returns>
        private IList<ICustomDataValueCollection> GetAllCustomDataValues(IEnumerable genericItems)
        {
            // The Set drops an object that appears both on its own and inside a group. Each value
            // is then counted once by ListGroupText.
            Set<ICustomDataValueCollection> results = new Set<ICustomDataValueCollection>();
            foreach (object item in genericItems)
            {
                // A plain data object is checked before the grouped forms. Items of any other kind
                // are ignored.
                if (item is ICustomDataValueCollection)
                {
                    ICustomDataValueCollection dataValueCollection = (ICustomDataValueCollection)item;
                    results.Add(dataValueCollection);
                }
                else if (item is IGroupedItem<IActivity>)
                {
                    AddGroupedItemsRecursively(results, (IGroupedItem<IActivity>)item);
                }
                else if (item is IGroupedItem<IAthleteInfoEntry>)
                {
                    AddGroupedItemsRecursively(results, (IGroupedItem<IAthleteInfoEntry>)item);
                }
                else if (item is IGroupedItem<IEquipmentItem>)
                {
                    AddGroupedItemsRecursively(results, (IGroupedItem<IEquipmentItem>)item);
                }
            }
            return results.GetMemberList();
        }

        /// <summary>
        /// Recursively find all items in the groupedItems and adds it to resultSet.
        /// </summary>
        /// <typeparam name="ItemType">The type of items in the original collection (generic).</typeparam>
        /// <param name="groupedItems">The group of items.</param>
        private static void AddGroupedItemsRecursively<ItemType>(Set<ICustomDataValueCollection> resultSet, IGroupedItem<ItemType> groupedItems)
            where ItemType : ICustomDataValueCollection
        {
            // Both Items and SubGroups may be null, so each is checked before it is walked.
            // Nesting is followed to any depth.
            if (groupedItems.Items != null)
                foreach (ItemType item in groupedItems.Items)
                {
                    resultSet.Add(item);
                }

            if (groupedItems.SubGroups != null)
                foreach (IGroupedItem<ItemType> subItem in groupedItems.SubGroups)
                {
                    AddGroupedItemsRecursively(resultSet, subItem);
                }
        }

        protected override void OnLogbookChanged()
        {
            base.OnLogbookChanged();

            // Detaches from the previous logbook, kept in the logbook field, before swapping.
            // Otherwise its definition changes would keep rebuilding this page.
            if (null != logbook)
            {
                logbook.PropertyChanged -= OnLogbookPropertyChanged;
            }
            // Definition listeners belong to the old logbook, so they are dropped before the new
            // logbook's definitions are subscribed.
            RemoveCustomFieldListeners();

            logbook = Logbook;

            if (null != logbook)
            {
                logbook.PropertyChanged += OnLogbookPropertyChanged;
            }
            AddCustomFieldListeners();
            RefreshCustomDataFieldControls();
        }

        /// <summary>
        /// Refresh the values in the custom data field controls.  This will cause the editors to 
        /// display a new set of data.
        /// </summary>
        protected override void RefreshControls()
        {
            base.RefreshControls();

            // Example: with two activities selected, SelectedDataObject is null and allSelected
            // has two entries. Each editor is first cleared with null, then its Text is replaced
            // by the handler's combined text for both.
            ICustomDataValueCollection selectedObject = SelectedDataObject;
            IList<ICustomDataValueCollection> allSelected = GetAllCustomDataValues(SelectionProvider.SelectedItems);

            foreach (ICustomDataFieldDefinition field in FieldDefinitions)
            {
                // Binding must come first. The combined text below then overwrites whatever the
                // cleared editor shows.
                SetEditorObject(field, selectedObject);

                if (null == selectedObject && allSelected.Count > 0)
                {
                    if (fieldControls.ContainsKey(field))
                    {
                        Control control = fieldControls[field];
                        CustomDataTypeUI.IUIHandler handler = CustomDataTypeUI.Instance.GetUIHandler(field.DataType);
                        if (null != handler)
                        {
                            control.Text = handler.ListGroupText(field, allSelected, false);
                        }
                    }
                }
            }
        }

        protected override void OnApplicationPropertyChanged(string propertyName)
        {
            base.OnApplicationPropertyChanged(propertyName);

            // Licensing decides whether any field rows are built and which edit button image is
            // used, so the table is rebuilt.
            if (propertyName == "IsLicensed")
            {
                RefreshCustomDataFieldControls();
            }
        }

        private void OnLogbookPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only a change to the definition list matters here. The listeners are rebuilt so
                // that added definitions are observed and removed ones released.
                case "CustomDataFieldDefinitions":
                    if (InvokeRequired)
                    {
                        // ensure we are on the gui thread...probably should not need this, because the logbook should post
                        // its events to the gui thread. but there has been some issues with events called on the serializer
                        // thread. so guard for now.
                        Invoke((MethodInvoker)(() =>
                        {
                            RemoveCustomFieldListeners();
                            AddCustomFieldListeners();
                            RefreshCustomDataFieldControls();
                        }));
                        break;
                    }

                    RemoveCustomFieldListeners();
                    AddCustomFieldListeners();
                    RefreshCustomDataFieldControls();
                    break;
            }
        }

        private void OnCustomDataFieldDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                // ensure we are on the gui thread...probably should not need this, because the logbook should post
                // its events to the gui thread. but there has been some issues with events called on the serializer
                // thread. so guard for now.
                Invoke((MethodInvoker)(() =>
                {
                    RefreshCustomDataFieldControls();
                }));
                return;
            }
            RefreshCustomDataFieldControls();
        }

        private void RefreshCustomDataFieldControls()
        {
            // The greyed state is updated at once, even when the table rebuild itself is deferred.
            MenuGreyed = logbook == null || !Application.IsLicensed;
            if (Visible)
            {
                DoRefreshCustomDataFieldControls();
            }
            else
            {
                needControlRefresh = true;
            }
        }

        private void DoRefreshCustomDataFieldControls()
        {
            // The designer layout leaves one Percent row style as a filler. Trimming back to that
            // single style restores the empty state before the rows are rebuilt.
            tableLayoutPanel.Controls.Clear();

            // get rid of custom field row style & control
            tableLayoutPanel.RowCount = 1;
            while (tableLayoutPanel.RowStyles.Count != tableLayoutPanel.RowCount)
            {
                tableLayoutPanel.RowStyles.RemoveAt(tableLayoutPanel.RowStyles.Count - 1);
            }

            // label controls are not disposed, so must dispose
            foreach (Control control in fieldLabels.Values)
            {
                control.Dispose();
            }
            fieldLabels.Clear();

            // editor controls are not disposed, so must dispose
            foreach (Control control in fieldControls.Values)
            {
                control.Dispose();
            }
            fieldControls.Clear();

            // edit button created each time, so must dispose
            if (null != editButton)
                editButton.Dispose();

            // Without a logbook the page stays empty, with no field rows and no edit button.
            if (null == logbook)
            {
                return;
            }

            IList<ICustomDataFieldDefinition> definitions = new List<ICustomDataFieldDefinition>();
            // When unlicensed, no definitions are collected, so only the edit button row is built.
            if (Application.IsLicensed)
            {
                foreach (ICustomDataFieldDefinition definition in logbook.CustomDataFieldDefinitions)
                {
                    // The match is exact Type equality, so a definition for a base or derived type
                    // is not shown. With the default typeof(object), only definitions for object
                    // itself match.
                    if (definition.ObjectType.Type == dataObjectType)
                    {
                        definitions.Add(definition);
                    }
                }
            }

            if (definitions.Count > 0)
            {
                tableLayoutPanel.RowCount = definitions.Count + 1;
                // AutoSize styles are inserted at index 0, which keeps the Percent filler style
                // last. Example: 3 definitions give RowCount 4, with rows 0 to 2 auto-sized and
                // row 3 as filler.
                while (tableLayoutPanel.RowStyles.Count != tableLayoutPanel.RowCount)
                {
                    tableLayoutPanel.RowStyles.Insert(0, new RowStyle(SizeType.AutoSize));
                }

                IList<int> definitionHeights = new List<int>();
                using (Graphics g = CreateGraphics())
                {
                    foreach (ICustomDataFieldDefinition definition in definitions)
                    {
                        string definitionName = definition.Name + ":";
                        // Example: a name measuring 119.6 pixels rounds to 121 with the added
                        // pixel. That exceeds the default 92-pixel label column, so the label gets
                        // 28 pixels of height.
                        int strWidth = (int)Math.Round(g.MeasureString(definitionName, Font).Width + 1);
                        if (strWidth <= tableLayoutPanel.ColumnStyles[0].Width)
                        {   // if string will fit tableLayoutPanelColumnStyle 0.Width, don't wrap text
                            definitionHeights.Add(14);
                        }
                        else
                        {   // otherwise wrap text to occupy two lines
                            definitionHeights.Add(28);
                        }
                    }
                }

                int i = 0;
                foreach (ICustomDataFieldDefinition field in definitions)
                {
                    Label l = new Label();
                    l.Text = field.Name + ":";
                    l.AutoSize = false;
                    l.Margin = new Padding(0, 3, 3, 3);
                    // The width set here is the label's current width. The Right anchor then
                    // stretches it across the label column.
                    l.Size = new Size(l.Width, definitionHeights[i]);
                    l.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    l.ForeColor = Theme.ControlText;

                    fieldLabels.Add(field, l);
                    tableLayoutPanel.Controls.Add(l, 0, i);

                    CustomDataTypeUI.IUIHandler handler = CustomDataTypeUI.Instance.GetUIHandler(field.DataType);
                    // Every field gets a control even without a handler, so fieldControls keys
                    // always match fieldLabels keys.
                    Control editor = (null != handler) ? handler.CreateEditorControl(field) : null;
                    if (null == editor)
                    {
                        editor = new Label();
                    }
                    fieldControls.Add(field, editor);
                    tableLayoutPanel.Controls.Add(editor, 1, i);
                    i++;
                }
            }

            editButton = new Button();
            editButton.AutoSize = true;
            editButton.Text = Properties.Resources.UI_Controls_CustomData_CustomFieldsPage_editButton_Text;
            editButton.TextAlign = StringAlignment.Near;
            editButton.LeftImage = EditButtonImage;
            editButton.Click +=
                delegate(object sender, EventArgs e)
                {
                    // When unlicensed, the button shows the lock image and reports a trial error
                    // instead of opening the properties view.
                    if (!Application.IsLicensed)
                    {
                        Util.Licensing.ShowTrialError_CantAddCustomField();
                    }
                    else
                    {
                        String viewDetails;
                        // The view is shown twice: first with only the custom fields page ID, then
                        // with this page's object type appended.
                        viewDetails = "PageId=" + CustomDataFieldsPage.ViewId.ToString();
                        Application.ShowView(StandardViewIds.LogbookProperties, viewDetails);

                        viewDetails = viewDetails + "&Type=" + dataObjectType.FullName;
                        Application.ShowView(StandardViewIds.LogbookProperties, viewDetails);
                    }
                };

            // A new auto-sized row is inserted just before the filler. Example: with 3 fields,
            // RowCount goes from 4 to 5, the button takes row 3 and the filler moves to row 4.
            // With no fields, the button takes row 0.
            tableLayoutPanel.RowCount += 1;
            tableLayoutPanel.RowStyles.Insert(tableLayoutPanel.RowStyles.Count - 1, new RowStyle(SizeType.AutoSize));

            tableLayoutPanel.Controls.Add(editButton, 1, tableLayoutPanel.RowCount - 2);

            // The page, not the table, scrolls. The minimum scroll size tracks the rebuilt table's
            // preferred size.
            AutoScrollMinSize = new Size(tableLayoutPanel.PreferredSize.Width, tableLayoutPanel.PreferredSize.Height);

            // Newly created editors are empty, so they are bound to the current selection straight
            // away.
            RefreshControls();
        }

        /// <summary>
        /// Holds distinct items by grouping them into buckets by hash code and checking Equals
        /// within a bucket. Equal items that share a hash are kept once, and colliding but unequal
        /// items are all kept.
        /// </summary>
        private class Set<ItemType>
        {
            public void Add(ItemType item)
            {
                int hash = item.GetHashCode();
                if (!myBuckets.ContainsKey(hash))
                {
                    myBuckets.Add(hash, new List<ItemType>());
                }
                if (!myBuckets[hash].Contains(item))
                {
                    myBuckets[hash].Add(item);
                }
            }

            public IList<ItemType> GetMemberList()
            {
                IList<ItemType> members = new List<ItemType>();
                // The result holds one entry per distinct item. Its order follows dictionary
                // enumeration, not insertion.
                foreach (IList<ItemType> quickPickList in myBuckets.Values)
                {
                    foreach (ItemType item in quickPickList)
                    {
                        members.Add(item);
                    }
                }
                return members;
            }

            private IDictionary<int, IList<ItemType>> myBuckets = new Dictionary<int, IList<ItemType>>();
        }

        private void RemoveCustomFieldListeners()
        {
            foreach (INotifyPropertyChanged cdfd in observed)
            {
                cdfd.PropertyChanged -= OnCustomDataFieldDefinition_PropertyChanged;
            }
            // The observed list records exactly what was subscribed. It can therefore detach from
            // definitions that are no longer in the logbook.
            observed.Clear();
        }

        private void AddCustomFieldListeners()
        {
            if (null != logbook)
            {
                foreach (ICustomDataFieldDefinition cdfd in logbook.CustomDataFieldDefinitions)
                {
                    // Every definition is observed, not just those of this page's type, because a
                    // change to a definition's object type can change which rows belong here.
                    cdfd.PropertyChanged += OnCustomDataFieldDefinition_PropertyChanged;
                    observed.Add(cdfd);
                }
            }
        }

        private Image EditButtonImage
        {
            get
            {
                if (!Application.IsLicensed)
                {
                    return Properties.Resources.Image_16_GreyLock;
                }
                return CommonResources.Images.Edit16;
            }
        }

        #endregion


        #region Members

        /// <summary>
        /// The type whose custom field definitions this page shows. Definitions are compared with
        /// it by exact equality.
        /// </summary>
        private Type dataObjectType = typeof(object);

        /// <summary>
        /// Both maps are keyed by definition and are rebuilt together. The page owns their controls
        /// and disposes them on each rebuild.
        /// </summary>
        IDictionary<ICustomDataFieldDefinition, Control> fieldLabels = new Dictionary<ICustomDataFieldDefinition, Control>();
        IDictionary<ICustomDataFieldDefinition, Control> fieldControls = new Dictionary<ICustomDataFieldDefinition, Control>();
        /// <summary>
        /// Definitions whose PropertyChanged is currently handled by this page.
        /// </summary>
        IList<INotifyPropertyChanged> observed = new List<INotifyPropertyChanged>();

        /// <summary>
        /// The logbook whose events this page is subscribed to. OnLogbookChanged uses it to detach
        /// before it switches to the new Logbook.
        /// </summary>
        private ILogbook logbook;
        /// <summary>
        /// Control refresh deferred until Visible.
        /// </summary>
        bool needControlRefresh = false;

        /// <summary>
        /// A new edit button is created on each rebuild and the previous one is disposed.
        /// </summary>
        private Button editButton;

        #endregion
    }
}
