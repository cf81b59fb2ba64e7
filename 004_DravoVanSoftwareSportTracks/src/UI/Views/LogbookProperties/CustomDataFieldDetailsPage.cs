/*
 * Edits the name and data type of the custom data field definition picked in the selection, and
 * shows an options page for that type below the two boxes. A selection change sets the selected
 * definition; RefreshControls then loads the boxes and calls ShowTypeOptionsPage. That method
 * matches the definition's type to a standard type instance by runtime type, then creates or
 * reuses one options page per type and one control per page, and swaps them inside optionsPanel.
 * Name edits are written straight into the definition and raise NameEdited. A type change from the
 * popup is refused when the logbook already holds data for the field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness.CustomData;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;

using CollectionUtils = DravoVanSoftware.SportTracks.Util.CollectionUtils;
using Panel = System.Windows.Forms.Panel;
namespace DravoVanSoftware.SportTracks.UI.Views.LogbookProperties
{
    internal partial class CustomDataFieldDetailsPage : DetailPageBase
    {
        public CustomDataFieldDetailsPage() : base(PageId)
        {
            InitializeComponent();

            // Captured now so that options pages shown before any UICultureChanged call still
            // receive a culture in ShowCurrentPage.
            uiCulture = Thread.CurrentThread.CurrentUICulture;

            nameTextBox.TextChanged += OnNameTextBoxTextChanged;
            nameTextBox.Validated += OnNameTextBoxValidated;
            typeTextBox.ButtonClick += OnTypeTextBoxButtonClick;

            // The set of controls that ThemeChanged re-themes; optionsPanel and its pages are
            // themed separately.
            allControls = new Control[] { nameLabel, nameTextBox, typeLabel, typeTextBox };
        }

        public static Guid PageId
        {
            // Each call builds a new Guid instance, but the value is always the same; the
            // constructor passes it to the base class.
            get { return new Guid("{EF840BFE-7855-4658-ACE1-FDE95DAC9FDC}"); }
        }

        #region DetailPageBase members

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);

            if (currentOptionsPage != null)
            {
                currentOptionsPage.ThemeChanged(visualTheme);
            }

            ControlUtils.ThemeChanged(visualTheme, allControls);
        }

        public override void UICultureChanged(CultureInfo culture)
        {
            // Stored before forwarding so that an options page shown later gets the newest culture
            // from ShowCurrentPage.
            uiCulture = culture;
            base.UICultureChanged(culture);

            if (currentOptionsPage != null)
            {
                currentOptionsPage.UICultureChanged(culture);
            }

            nameLabel.Text = CommonResources.Text.LabelName + ":";
            typeLabel.Text = CommonResources.Text.LabelType + ":";
        }

        public override IPageStatus Status
        {
            get
            {
                // Reads the text box, not the definition, because an empty box leaves the
                // definition holding savedName; "   " trims to length 0 and is reported here.
                if (SelectedFieldDefinition != null && nameTextBox.Text.Trim().Length == 0)
                {
                    return new PageStatus(Properties.Resources.UI_Views_Categories_Page_ZoneCategoryPageBase_Error_BlankName,
                                          MessageBoxIcon.Error, nameTextBox);
                }

                return base.Status;
            }
        }

        public void ItemAdded()
        {
            // Selecting all text lets the first keystroke replace the name of a newly added field.
            nameTextBox.SelectAll();
            nameTextBox.Focus();
        }

        public event EventHandler NameEdited;

        #endregion

        #region Selection provider members

        protected override void OnSelectionProviderChanged()
        {
            SetSelectedFieldDefinition();
            // The proxy is the provider every options page was created with, so repointing it
            // moves all cached options pages to the new provider.
            pageSelectionProvider.SelectionProvider = SelectionProvider;
            base.OnSelectionProviderChanged();
        }

        protected override void OnSelectedItemsChanged()
        {
            SetSelectedFieldDefinition();
            base.OnSelectedItemsChanged();
        }

        protected override void RefreshControls()
        {
            try
            {
                // Suppresses OnNameTextBoxTextChanged while Text is assigned, so loading a
                // definition neither writes it back nor raises NameEdited; the finally block
                // clears the flag even if ShowTypeOptionsPage throws.
                refreshingControls = true;
                ICustomDataFieldDefinition fieldDefinition = SelectedFieldDefinition;
                nameTextBox.Text = fieldDefinition != null ? fieldDefinition.Name : "";
                typeTextBox.Text = fieldDefinition != null ? fieldDefinition.DataType.Name : "";
                nameTextBox.Enabled = fieldDefinition != null;
                typeTextBox.Enabled = fieldDefinition != null;
                ShowTypeOptionsPage();
            }
            finally
            {
                refreshingControls = false;
            }
        }

        protected ICustomDataFieldDefinition SelectedFieldDefinition
        {
            get { return selectedFieldDefinition; }
        }

        #endregion

        private void SetSelectedFieldDefinition()
        {
            // Only the first ICustomDataFieldDefinition among the selected items counts, or null
            // when there is none. savedName changes only when a different, non-null definition is
            // selected, so clearing the selection keeps the old value.
            ICustomDataFieldDefinition fieldDefinition = CollectionUtils.GetFirstItemOfType<ICustomDataFieldDefinition>(SelectionProvider.SelectedItems);
            if (selectedFieldDefinition != fieldDefinition)
            {
                selectedFieldDefinition = fieldDefinition;
                if (selectedFieldDefinition != null)
                {
                    savedName = selectedFieldDefinition.Name;
                }
            }
        }

        private void OnNameTextBoxTextChanged(object sender, EventArgs e)
        {
            if (refreshingControls)
            {
                return;
            }

            ICustomDataFieldDefinition fieldDefinition = SelectedFieldDefinition;
            if(fieldDefinition != null)
            {
                string name = nameTextBox.Text;
                if (fieldDefinition.Name != name)
                {
                    // An empty box restores savedName instead of blanking the field; with
                    // savedName "Cadence", deleting all text sets Name back to "Cadence" while the
                    // box stays empty until validation.
                    fieldDefinition.Name = (name.Length > 0) ? name : savedName;
                    if (NameEdited != null)
                    {
                        NameEdited(this, new EventArgs());
                    }
                }
            }
        }

        private void OnNameTextBoxValidated(object sender, EventArgs e)
        {
            ICustomDataFieldDefinition fieldDefinition = SelectedFieldDefinition;
            if (fieldDefinition == null)
            {
                return;
            }

            // Copies the definition's name back into the box, so an emptied box shows the restored
            // name again. The TextChanged event this raises finds Name equal to the text and does
            // nothing. The name is then kept as the fallback for later edits.
            nameTextBox.Text = fieldDefinition.Name;
            savedName = fieldDefinition.Name;

            if (NameEdited != null)
            {
                NameEdited(this, new EventArgs());
            }
        }

        private void OnTypeTextBoxButtonClick(object sender, EventArgs e)
        {
            ICustomDataFieldDefinition selected = SelectedFieldDefinition;
            if (selected == null)
                return;

            // The definition's DataType may be a different instance from the standard ones. The
            // popup's current item is therefore the standard instance with the same runtime type;
            // if several share a type, the last one wins.
            IList<ICustomDataFieldDataType> dataTypes = new List<ICustomDataFieldDataType>();
            ICustomDataFieldDataType selectedType = null;
            foreach (ICustomDataFieldDataType dataType in CustomDataFieldDefinitions.AllStandardDataTypes)
            {
                dataTypes.Add(dataType);

                if (selected.DataType.GetType() == dataType.GetType())
                {
                    selectedType = dataType;
                }
            }

            // Captured by both delegates: the selection callback only sets it, and the error
            // dialog waits until the popup has been disposed.
            bool showError = false;

            TreeListPopup popup = null;
            popup = ControlUtils.ConfigureTreeListPopup<ICustomDataFieldDataType>(Theme, dataTypes, typeTextBox, selectedType,
                delegate(ICustomDataFieldDataType selectedValue)
                {
                    // Any change is refused while the logbook holds data for this field, even if
                    // the same type is picked again.
                    if (DravoVanSoftware.SportTracks.Data.CustomDataFieldDefinition.HasData(Logbook, SelectedFieldDefinition))
                    {
                        showError = true;
                        return;
                    }

                    selected.DataType = selectedValue;
                    typeTextBox.Text = selected.DataType.Name;
                    ShowTypeOptionsPage();
                });

            popup.Disposed += delegate(Object sender2, EventArgs e2)
            {
                if (showError)
                {
                    showError = false;
                    MessageDialog.Show(Properties.Resources.UI_Views_LogbookProperties_CustomDataFieldDetailsPage_FieldHasData_Error,
                                        Properties.Resources.UI_Views_LogbookProperties_CustomDataFieldsPage_Title,
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };

            // Bounds are in the parent's coordinates, so the parent converts them to the screen
            // rectangle that the popup opens against.
            popup.Popup(typeTextBox.Parent.RectangleToScreen(typeTextBox.Bounds));
        }

        private void ShowTypeOptionsPage()
        {
            IDetailPage optionsPage = null;

            ICustomDataFieldDefinition fieldDefinition = SelectedFieldDefinition;
            ICustomDataFieldDataType selectedType = null;
            if (fieldDefinition != null)
            {
                foreach (ICustomDataFieldDataType dataType in CustomDataFieldDefinitions.AllStandardDataTypes)
                {
                    if (dataType.GetType() == fieldDefinition.DataType.GetType())
                    {
                        selectedType = dataType;
                    }
                }
            }

            if (selectedType != null)
            {
                // Keyed by the standard type instance, so each type gets at most one options page.
                // When a type has no UI handler, null is cached, the lookup is not repeated, and
                // ShowOptionsPage(null) clears the panel.
                if (!detailPages.ContainsKey(selectedType))
                {
                    CustomDataTypeUI.IUIHandler dataTypeUI = CustomDataTypeUI.Instance.GetUIHandler(selectedType);
                    IDetailPage detailPage = dataTypeUI != null ? dataTypeUI.CreateOptionsPageControl(pageSelectionProvider) : null;
                    detailPages.Add(selectedType, detailPage);
                }
                optionsPage = detailPages[selectedType];
            }

            ShowOptionsPage(optionsPage);
        }

        private void ShowOptionsPage(IDetailPage page)
        {
            if (page == currentOptionsPage)
            {
                return;
            }

            // If the visible page refuses to hide, the switch is dropped and currentOptionsPage
            // keeps its old value.
            if (HideCurrentPage())
            {
                currentOptionsPage = page;
                ShowCurrentPage();
            }
        }

        private void ShowCurrentPage()
        {
            if (currentOptionsPage == currentVisiblePage)
            {
                return;
            }

            // The previous control was already hidden by HideCurrentPage, so only the tracking
            // field needs clearing here.
            if (currentOptionsPage == null)
            {
                currentVisiblePage = null;
                return;
            }

            if (!pageControls.ContainsKey(currentOptionsPage))
            {
                Control c = null;
                try
                {
                    // Each page's control is created once. A creation that throws or returns null
                    // is replaced by an empty Panel, so the page still has a placeholder and
                    // creation is not retried.
                    c = currentOptionsPage.CreatePageControl();
                    if (c == null)
                    {
                        throw new Exception("PageControl() returned a null control.");
                    }
                }
                catch
                {
                    c = new Panel();
                }
                pageControls.Add(currentOptionsPage, c);

                if (c != null)
                {
                    // Added hidden and docked to fill optionsPanel; it becomes visible only when
                    // its page is shown.
                    c.Dock = DockStyle.Fill;
                    c.Visible = false;
                    optionsPanel.Controls.Add(c);
                }
            }

            // Theme and culture are reapplied on every show, because a hidden page that is not
            // current misses the forwarding done in ThemeChanged and UICultureChanged.
            if (Theme != null)
            {
                currentOptionsPage.ThemeChanged(Theme);
            }
            currentOptionsPage.UICultureChanged(uiCulture);
            currentOptionsPage.ShowPage(null);

            if (pageControls.ContainsKey(currentOptionsPage))
            {
                Control c = pageControls[currentOptionsPage];
                c.Visible = true;
                // optionsPanel scrolls once it is smaller than the page control's MinimumSize.
                optionsPanel.AutoScrollMinSize = c.MinimumSize;

                if (currentVisiblePage != null && pageControls.ContainsKey(currentVisiblePage))
                {
                    // The previous control is hidden only after the new one is made visible.
                    pageControls[currentVisiblePage].Visible = false;
                }
                currentVisiblePage = currentOptionsPage;
            }
        }

        private bool HideCurrentPage()
        {
            if (currentVisiblePage == null)
            {
                return true;
            }

            // HidePage returns whether the page agrees to hide; its control is hidden only when it
            // does.
            if (currentVisiblePage.HidePage())
            {
                if (pageControls.ContainsKey(currentVisiblePage))
                {
                    pageControls[currentVisiblePage].Visible = false;
                }
                return true;
            }

            return false;
        }

        #region Cleanup Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion //Cleanup Code

        private IList<IControlModelAccessor> modelAccessors = new List<IControlModelAccessor>();
        private IList<Control> allControls = new List<Control>();

        private CultureInfo uiCulture;

        private ICustomDataFieldDefinition selectedFieldDefinition;

        private bool refreshingControls;
        private string savedName = "";

        /// <summary>
        /// currentOptionsPage is the page asked for, and currentVisiblePage is the one whose
        /// control is showing. They differ while the requested page is null or a switch is under
        /// way.
        /// </summary>
        private IDetailPage currentOptionsPage;
        private IDetailPage currentVisiblePage;
        private SelectionProviderProxy pageSelectionProvider = new SelectionProviderProxy();
        /// <summary>
        /// Entries may map to null for types without an options page; pageControls holds at most
        /// one control per page.
        /// </summary>
        private IDictionary<ICustomDataFieldDataType, IDetailPage> detailPages = new Dictionary<ICustomDataFieldDataType, IDetailPage>();
        private IDictionary<IDetailPage, Control> pageControls = new Dictionary<IDetailPage, Control>();
    }
}
