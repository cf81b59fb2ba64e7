/*
 * Shows the logbook's custom data field definitions in a two-level tree, with four fixed object
 * types as top rows and their definitions as children, and lets the user add, remove and reorder
 * them while an embedded details page edits the selected one. The constructor builds the list of
 * object types and one empty bucket per type. RefreshDataFieldsTree refills those buckets from the
 * logbook, and the nested content provider reads them to give the tree its children and parents.
 * After a button handler changes logbook.CustomDataFieldDefinitions, it calls RefreshControls so
 * the buckets, the tree and the button states are rebuilt in that order. Selection changes move a
 * PropertyChanged listener to the newly selected definition, so that renames repaint the tree and
 * raise "Status".
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Properties;
using System.Globalization;
using CommonResources = DravoVanSoftware.Common.Visuals.CommonResources;
using Resources = DravoVanSoftware.SportTracks.Properties.Resources;

using CollectionUtils = DravoVanSoftware.SportTracks.Util.CollectionUtils;
namespace DravoVanSoftware.SportTracks.UI.Views.LogbookProperties
{
  partial class CustomDataFieldsPage : UserControl, ISettingsPage, INotifyPropertyChanged
  {
    /// <summary>
    /// A new Guid is built on every call, but from the same string, so every call returns an equal
    /// value.
    /// </summary>
    public static Guid ViewId { get { return new Guid("dbf38d42-6711-4007-a50b-3cbb698f852b"); } }

    public Guid Id { get { return ViewId; } }
    public IList<ISettingsPage> SubPages { get { return null; } }
    public string PageName { get { return Resources.UI_Views_LogbookProperties_CustomDataFieldsPage_Title; } }
    public string Title { get { return PageName; } }
    public Control CreatePageControl() { return this; }
    /// <summary>
    /// Delegates to the details page and returns null when none is attached.
    /// </summary>
    public IPageStatus Status { get { return ((detailsPage != null) ? detailsPage.Status : null); } }

    protected ILogbook logbook;
    private ICustomDataFieldDefinition selectedFieldDefinition;
    private CustomDataFieldDetailsPage detailsPage;
    /// <summary>
    /// Starts empty and is replaced in the constructor; ThemeChanged walks it. The details page is
    /// left out because it gets its own ThemeChanged call.
    /// </summary>
    private IList<Control> allControls = new List<Control>();

    public CustomDataFieldsPage()
    {
      InitializeComponent();
      // The details page receives Application.Instance even when it is null; only the code below
      // guards against null.
      customDataFieldDetailsPage.Application = Application.Instance;

      // The order of these adds sets the order of the top-level rows. It also decides the default
      // selection, since RefreshDataFieldsTree falls back to index 0.
      fieldDefinitionObjectTypes.Add(CustomDataFieldDefinitions.StandardObjectType(typeof(IActivity)));
      fieldDefinitionObjectTypes.Add(CustomDataFieldDefinitions.StandardObjectType(typeof(IEquipmentItem)));
      fieldDefinitionObjectTypes.Add(CustomDataFieldDefinitions.StandardObjectType(typeof(IAthleteInfoEntry)));
      fieldDefinitionObjectTypes.Add(CustomDataFieldDefinitions.StandardObjectType(typeof(IRoute)));

      // Buckets must exist before Logbook is assigned below. RefreshDataFieldsTree only clears and
      // refills keys that are already present and never adds new ones.
      foreach (ICustomDataFieldObjectType type in fieldDefinitionObjectTypes)
      {
        fieldDefinitionsByType.Add(type, new List<ICustomDataFieldDefinition>());
      }

      removeButton.LeftImage = CommonResources.Images.Delete16;
      addButton.LeftImage = AddButtonImage;
      if (Application.Instance != null)
      {
        Application.Instance.PropertyChanged += new PropertyChangedEventHandler(OnApplicationPropertyChanged);
      }

      fieldsTreeList.Columns.Add(new TreeList.Column("Name", null, 0, StringAlignment.Near));
      fieldsTreeList.SelectedItemsChanged += new EventHandler(OnFieldsTreeSelectedItemsChanged);
      fieldsTreeList.ContentProvider = new CustomDataFieldsTreeContentProvider(this);
      moveUpButton.Click += new EventHandler(OnMoveUpButtonClick);
      moveDownButton.Click += new EventHandler(OnMoveDownButtonClick);
      removeButton.Click += new EventHandler(OnRemoveButtonClick);
      addButton.Click += new EventHandler(OnAddButtonClick);

      // Replaces the empty list from the field initializer.
      allControls = new Control[] { fieldsTreeList, moveUpButton, moveDownButton, removeButton, addButton, detailBanner};

      if (null != Application.Instance)
      {
        // The setter runs RefreshControls at once, while detailsPage is still null. The details
        // page is wired to the tree only on the next line.
        Logbook = Application.Instance.Logbook;
      }
      DetailsPage = customDataFieldDetailsPage;
    }

    /// <summary>
    /// The refresh runs first so the type rows exist before one is selected. Without a matching
    /// "Type=" entry, the current selection is kept.
    /// </summary>
    public void ShowPage(string bookmark)
    {
      RefreshControls();
      // Select the correct category here
      ICustomDataFieldObjectType type = GetTypeFromBookmark(bookmark);
      if (type != null)
        fieldsTreeList.Selected = new object[] { type };
      if (detailsPage != null) detailsPage.ShowPage(bookmark);
    }

    public bool HidePage()
    {
      // Returns true when no details page is attached; otherwise the details page decides whether
      // the page may be hidden.
      return (detailsPage == null) || detailsPage.HidePage();
    }

    public void ThemeChanged(ITheme visualTheme)
    {
      ControlUtils.ThemeChanged<Control>(visualTheme, allControls);
      if (detailsPage != null) detailsPage.ThemeChanged(visualTheme);
    }

    public virtual void UICultureChanged(System.Globalization.CultureInfo culture) {
      toolTip.SetToolTip(moveUpButton, CommonResources.Text.ActionMoveUp);
      toolTip.SetToolTip(moveDownButton, CommonResources.Text.ActionMoveDown);
      toolTip.SetToolTip(removeButton, CommonResources.Text.ActionRemove);
      addButton.Text = Resources.UI_Views_LogbookProperties_btnAdd_Text;
      detailBanner.Text = Resources.UI_Views_LogbookProperties_bannerDetail_Text;

      // The add button's text has just changed with the culture, so the four buttons are packed
      // again in the Right direction.
      ControlPackManager<Control> packer = new ControlPackManager<Control>(new Control[] { moveUpButton, moveDownButton, removeButton, addButton });
      packer.PackDirection = ControlPackManager<Control>.Direction.Right;
      packer.PackControls();

      RefreshControls();
      if (detailsPage != null) detailsPage.UICultureChanged(culture);
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The setter refreshes even when the same logbook is assigned again. Assigning null leaves
    /// every bucket empty.
    /// </summary>
    protected virtual ILogbook Logbook
    {
      get { return logbook; }
      set { logbook = value; RefreshControls(); }
    }

    /// <summary>
    /// The old page is detached from the tree before the new one is attached, so only one details
    /// page follows the tree's selection.
    /// </summary>
    protected CustomDataFieldDetailsPage DetailsPage
    {
      get { return detailsPage; }
      set
      {
        if (detailsPage != null)
          detailsPage.SelectionProvider = null;
        detailsPage = value;
        if (detailsPage != null)
          detailsPage.SelectionProvider = fieldsTreeList;
      }
    }

    /// <summary>
    /// Returns the first definition among the selected rows. The result is null when a type row is
    /// selected or nothing is selected.
    /// </summary>
    protected virtual ICustomDataFieldDefinition SelectedFieldDefinition
    {
      get
      {
        return CollectionUtils.GetFirstItemOfType<ICustomDataFieldDefinition>(fieldsTreeList.SelectedItems);
      }
    }

    protected virtual void RefreshControls()
    {
      RefreshDataFieldsTree();
      RefreshButtonState();
    }

    protected virtual void RefreshDataFieldsTree()
    {
      // Only a call that got true from BeginUpdate calls EndUpdate. If
      // RefreshControlsAndSelectFieldDefinition has already begun an update, this nested refresh
      // leaves ending it to that outer call.
      bool readdedRows = false;
      try
      {
        readdedRows = fieldsTreeList.BeginUpdate();

        // Remove all the old rows from the list
        foreach (KeyValuePair<ICustomDataFieldObjectType, IList<ICustomDataFieldDefinition>> typeAndFieldDefinitionList in fieldDefinitionsByType)
        {
          // Each bucket is cleared and refilled in place, so the dictionary keeps the same list
          // objects that the content provider hands out.
          typeAndFieldDefinitionList.Value.Clear();
          if (logbook != null)
          {
            foreach (ICustomDataFieldDefinition fieldDefinition in CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeAndFieldDefinitionList.Key.Type))
              typeAndFieldDefinitionList.Value.Add(fieldDefinition);
          }
        }

        fieldsTreeList.RowData = fieldDefinitionObjectTypes;
        // Every type row is expanded on each refresh, so all definitions stay visible.
        fieldsTreeList.Expanded = new ArrayList((ICollection)fieldDefinitionObjectTypes);
        // Falls back to a default only when nothing is selected. If the first type has definitions
        // A and B, A is selected; if it has none, the type row itself is selected.
        if (fieldsTreeList.Selected == null || (fieldsTreeList.Selected.Count == 0 && fieldDefinitionObjectTypes.Count > 0))
        {
          ICustomDataFieldObjectType firstType = fieldDefinitionObjectTypes[0];
          IList<ICustomDataFieldDefinition> firstFieldDefinitions = FieldDefinitionListForObjectType(firstType);
          object firstSelection = firstType;
          if (firstFieldDefinitions.Count > 0)
            firstSelection = firstFieldDefinitions[0];
          fieldsTreeList.Selected = new object[] { firstSelection };
        }
      }
      finally
      {
        if (readdedRows) fieldsTreeList.EndUpdate();
      }
    }

    protected virtual void RefreshButtonState()
    {
      // Find the information about the currently-selected item.
      ICustomDataFieldDefinition fieldDefinition = SelectedFieldDefinition;
      bool canMoveUp = false;
      bool canMoveDown = false;
      // When fieldDefinition is null this list is empty, so IndexOf and Count need no null check.
      IList<ICustomDataFieldDefinition> siblings = Siblings(fieldDefinition);

      // Now set the enabled state of the buttons.
      // First, Up.
      canMoveUp = (fieldDefinition != null) && siblings.IndexOf(fieldDefinition) > 0;

      // Now, Down.
      canMoveDown = (fieldDefinition != null) && siblings.IndexOf(fieldDefinition) < siblings.Count - 1;

      // Adding needs any selected row, whether a type or a definition. Removing needs a selected
      // definition.
      addButton.Enabled = fieldsTreeList.SelectedItems.Count > 0;
      removeButton.Enabled = (fieldDefinition != null);
      moveUpButton.Enabled = canMoveUp;
      moveDownButton.Enabled = canMoveDown;
    }

    protected virtual void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "Logbook":
          Logbook = Application.Instance.Logbook;
          break;
        case "IsLicensed":
          // The add button swaps between its add image and a lock image as the licence state
          // changes.
          addButton.LeftImage = AddButtonImage;
          break;
      }
    }

    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// The selectedFieldDefinition field holds the definition that currently has the listener, so
    /// the old listener can be removed before the new one is added. Removing through a new delegate
    /// instance works because delegates compare equal by target and method.
    /// </summary>
    protected virtual void OnFieldsTreeSelectedItemsChanged(object sender, EventArgs e)
    {
      RefreshButtonState();
      if (null != selectedFieldDefinition)
      {
        selectedFieldDefinition.PropertyChanged -= new PropertyChangedEventHandler(OnFieldDefinitionPropertyChanged);
      }
      selectedFieldDefinition = this.SelectedFieldDefinition;
      if (null != selectedFieldDefinition)
      {
        selectedFieldDefinition.PropertyChanged += new PropertyChangedEventHandler(OnFieldDefinitionPropertyChanged);
      }
    }

    protected virtual void OnFieldDefinitionPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only renames matter here; other property changes are handled by the details page.
      if (e.PropertyName == "Name")
      {
        OnFieldDefinitionNameEdited(sender, new EventArgs());
      }
    }

    protected virtual void OnFieldDefinitionNameEdited(object sender, EventArgs e)
    {
      // Soft refresh of the treelist so the names update.
      fieldsTreeList.Invalidate();
      // Hard refresh of the things that rely on name edits.
      OnPropertyChanged("Status");
    }

    protected virtual void OnMoveUpButtonClick(object sender, EventArgs e)
    {
      if (logbook == null) return;
      ICustomDataFieldDefinition fieldDefinition = SelectedFieldDefinition;
      if (fieldDefinition == null)
        return;
      ICustomDataFieldDefinitionList fieldDefinitions = logbook.CustomDataFieldDefinitions;
      // The tree is rebuilt only when MoveUp reports that a move happened.
      if (fieldDefinitions.MoveUp(fieldDefinition))
      {
        RefreshControls();
      }
    }

    protected virtual void OnMoveDownButtonClick(object sender, EventArgs e)
    {
      if (logbook == null) return;
      ICustomDataFieldDefinition fieldDefinition = SelectedFieldDefinition;
      if (fieldDefinition == null)
        return;
      ICustomDataFieldDefinitionList fieldDefinitions = logbook.CustomDataFieldDefinitions;
      // The tree is rebuilt only when MoveDown reports that a move happened.
      if (fieldDefinitions.MoveDown(fieldDefinition))
      {
        RefreshControls();
      }
    }

    protected virtual void OnRemoveButtonClick(object sender, EventArgs e)
    {
      if (logbook == null) return;
      ICustomDataFieldDefinition fieldDefinition = SelectedFieldDefinition;
      if (fieldDefinition == null)
        return;

      // The prompt appears only when the field already holds data; otherwise removal goes ahead
      // without asking.
      if (!RemoveFieldDefinitionPrompt()) return;
      // The next selection is found before removal, while the definition is still a row in the
      // tree.
      object nextSelected = fieldsTreeList.FindNextSelectedAfterDelete(fieldDefinition);
      ICustomDataFieldDefinitionList fieldDefinitions = logbook.CustomDataFieldDefinitions;
      fieldDefinitions.Remove(fieldDefinition);
      RefreshControlsAndSelectFieldDefinition(nextSelected);
    }

    protected virtual void OnAddButtonClick(object sender, EventArgs e)
    {
      if (logbook == null) return;

      // An unlicensed user gets the trial error and nothing is added, even if a row is selected.
      if (!Application.Instance.IsLicensed)
      {
        Util.Licensing.ShowTrialError_CantAddCustomField();
        return;
      }

      // A selected type row names the type directly. A selected definition lends its own
      // ObjectType instead.
      ICustomDataFieldObjectType objectType = CollectionUtils.GetFirstItemOfType<ICustomDataFieldObjectType>(fieldsTreeList.SelectedItems);
      if (objectType == null)
      {
        ICustomDataFieldDefinition oldFieldDefinition = SelectedFieldDefinition;
        if (oldFieldDefinition != null) objectType = oldFieldDefinition.ObjectType;
      }
      if (objectType == null)
        return;

      ICustomDataFieldDefinitionList fieldDefinitions = logbook.CustomDataFieldDefinitions;
      // A new field always starts as the standard text data type with the default new-field name.
      ICustomDataFieldDefinition fieldDefinition = fieldDefinitions.Add(objectType, CustomDataFieldDefinitions.StandardDataType(CustomDataFieldDefinitions.StandardDataTypes.TextDataTypeId), Resources.Data_CustomDataField_NewField_Text);

      RefreshControlsAndSelectFieldDefinition(fieldDefinition);
      if (detailsPage != null)
        detailsPage.ItemAdded();
    }

    #region Helper functions
    /// <summary>
    /// The selection is set inside the update before the refresh. RefreshDataFieldsTree replaces a
    /// selection only when it is null or empty, so the chosen object survives the refresh.
    /// </summary>
    protected void RefreshControlsAndSelectFieldDefinition(object selection)
    {
      bool gotLock = false;
      try
      {
        gotLock = fieldsTreeList.BeginUpdate();
        fieldsTreeList.Selected = new object[] { selection };
        RefreshControls();
      }
      finally
      {
        if (gotLock) fieldsTreeList.EndUpdate();
      }
    }

    protected virtual bool RemoveFieldDefinitionPrompt()
    {
      // Reads the tree's current selection rather than taking a parameter, so it must be called
      // while the definition to remove is still selected.
      bool hasData = CustomDataFieldDefinition.HasData(Logbook, SelectedFieldDefinition);
      if (!hasData) return true;
      DialogResult result = MessageDialog.Show(Resources.UI_Views_LogbookProperties_CustomDataFieldsPage_FieldHasData_Error, Resources.Common_Prompt_ConfirmRemove_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
      return (result == DialogResult.Yes);
    }

    /// <summary>
    /// Shows the add image when licensed and the grey lock otherwise. It is read again on every
    /// "IsLicensed" change.
    /// </summary>
    private Image AddButtonImage
    {
      get { return (Application.Instance.IsLicensed) ? CommonResources.Images.DocumentAdd16 : Resources.Image_16_GreyLock; }
    }

    private IList<ICustomDataFieldDefinition> Siblings(ICustomDataFieldDefinition selected)
    {
      if (selected == null)
      {
        return new List<ICustomDataFieldDefinition>();
      }

      return FieldDefinitionListForObjectType(selected.ObjectType);
    }
    #endregion

    #region Reflective-tree management
    private IList<ICustomDataFieldObjectType> fieldDefinitionObjectTypes = new List<ICustomDataFieldObjectType>();
    private IDictionary<ICustomDataFieldObjectType, IList<ICustomDataFieldDefinition>> fieldDefinitionsByType = new Dictionary<ICustomDataFieldObjectType, IList<ICustomDataFieldDefinition>>();

    /// <summary>
    /// Feeds the tree from the page's buckets. Object types are parents, and definitions are their
    /// children.
    /// </summary>
    private class CustomDataFieldsTreeContentProvider : TreeList.DefaultContentProvider
    {
      private CustomDataFieldsPage page;
      public CustomDataFieldsTreeContentProvider(CustomDataFieldsPage page) { this.page = page; }

      public override bool HasChildren(object element)
      {
        if (element is ICustomDataFieldObjectType)
        {
          return page.FieldDefinitionListForObjectType((ICustomDataFieldObjectType)element).Count > 0;
        }

        return base.HasChildren(element);
      }

      public override IList GetChildren(object parentElement)
      {
        if (parentElement is ICustomDataFieldObjectType)
        {
          // Hands the tree an ArrayList copy rather than the live bucket.
          return new ArrayList((ICollection)page.FieldDefinitionListForObjectType((ICustomDataFieldObjectType)parentElement));
        }

        return base.GetChildren(parentElement);
      }

      public override object GetParent(object element)
      {
        if (element is ICustomDataFieldDefinition)
        {
          // The parent is found by matching the CLR Type. A definition whose ObjectType is a
          // different instance still maps to the row's own type object.
          return page.ObjectTypeForFieldDefinition((ICustomDataFieldDefinition)element);
        }

        return base.GetParent(element);
      }
    }

    /// <summary>
    /// Returns the row object whose CLR Type matches, or null if none of the four types match.
    /// </summary>
    private ICustomDataFieldObjectType ObjectTypeForFieldDefinition(ICustomDataFieldDefinition fieldDefinition)
    {
      foreach (ICustomDataFieldObjectType type in fieldDefinitionObjectTypes)
      {
        if (type.Type == fieldDefinition.ObjectType.Type)
          return type;
      }
      return null;
    }

    /// <summary>
    /// Matches on Type instead of looking up the dictionary key. Any object-type instance for the
    /// same CLR type therefore finds its bucket, and null is returned when none matches.
    /// </summary>
    private IList<ICustomDataFieldDefinition> FieldDefinitionListForObjectType(ICustomDataFieldObjectType type)
    {
      foreach (KeyValuePair<ICustomDataFieldObjectType, IList<ICustomDataFieldDefinition>> pair in fieldDefinitionsByType)
      {
        if (pair.Key.Type == type.Type)
          return pair.Value;
      }
      return null;
    }
  
    #endregion     
    #region Bookmarks

    // Bookmarks should always be in short format: "Type={0}"
    private ICustomDataFieldObjectType GetTypeFromBookmark(string bookmark) {
			if (bookmark != null) 
			{
            // Example: "Type=Ns.IRoute&X=1" splits into two settings. The first splits into
            // ["Type", "Ns.IRoute"] and is compared with each type's FullName. A setting with a
            // second '=' gives three pieces and is skipped.
            string[] settingNames = bookmark.Split('&');
			foreach (string setting in settingNames) 
			{
				string[] pieces = setting.Split('=');
				if(pieces.Length == 2 && pieces[0] == "Type") 
				{
					string typeName = pieces[1];
					foreach (ICustomDataFieldObjectType type in fieldDefinitionObjectTypes)
					{
						if (type.Type.FullName == typeName)
							 return type;
					}
				}
            }
			}
      // A null bookmark, an unknown type name, or no "Type" key all give null, and ShowPage then
      // keeps its selection.
      return null;
    }

    #endregion
  }
}
