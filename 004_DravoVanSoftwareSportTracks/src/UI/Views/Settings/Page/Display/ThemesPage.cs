/*
 * Shows the themes held in the system preferences as a list and makes the picked one the active
 * visual theme. The user can rename it, edit its twelve colors, duplicate it, reset or remove it,
 * and import or export a single theme as XML. Each of the twelve ThemeColorAccessor instances
 * binds one ColorSelector to a named color property of a theme. When the list selection changes,
 * every accessor is pointed at the new theme, and every color edit re-assigns that theme as the
 * preferences' VisualTheme. The refreshingControls flag lets handlers ignore control changes the
 * page makes itself. Status reports an error while the selected theme's name box is blank.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.Common.Visuals.ControlPackManager;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Util;
using Resources = DravoVanSoftware.SportTracks.Properties.Resources;

using CollectionUtils = DravoVanSoftware.SportTracks.Util.CollectionUtils;
namespace DravoVanSoftware.SportTracks.UI.Views.Settings.Page.Display
{
    internal partial class ThemesPage : SettingsPageBase, ISettingsPage
    {
        #region Private Classes

        /// <summary>
        /// Element names used by Export and Import: a "Themes" root element holding one "Theme"
        /// child.
        /// </summary>
        private class xmlTags
        {
            public const string rootElement = "Themes";
            public const string Theme = "Theme";
        }

        #endregion

        #region Member variables

        /// <summary>
        /// The selected theme's name as it was when the theme was selected or the name box last
        /// validated. OnThemeNameTextBoxTextChanged writes it back into the theme when the box is
        /// cleared.
        /// </summary>
        private string savedThemeName = "";

        /// <summary>
        /// Cast to the concrete preferences type, because the page reads and writes Themes and
        /// VisualTheme on it directly.
        /// </summary>
        private Data.Settings.SystemPreferences preferences;

        /// <summary>
        /// Each accessor pairs one ColorSelector with one theme color property name. Its model
        /// stays null until the list selection hands it a theme.
        /// </summary>
        private ThemeColorAccessor backgroundColorAccessor;

        private ThemeColorAccessor textColorAccessor;

        private ThemeColorAccessor windowColorAccessor;

        private ThemeColorAccessor borderColorAccessor;

        private ThemeColorAccessor headingColorAccessor;

        private ThemeColorAccessor headingTextColorAccessor;

        private ThemeColorAccessor subheadingColorAccessor;

        private ThemeColorAccessor subheadingTextColorAccessor;

        private ThemeColorAccessor selectedColorAccessor;

        private ThemeColorAccessor selectedTextColorAccessor;

        private ThemeColorAccessor highlightColorAccessor;

        private ThemeColorAccessor highlightTextColorAccessor;

        /// <summary>
        /// True while the page itself sets the name text or rebinds the list. The selection and
        /// name handlers then skip their work, so a programmatic change is not taken as a user
        /// edit.
        /// </summary>
        private bool refreshingControls;

        #endregion

        /// <summary>
        /// InitializeComponent must run first, because every statement after it uses the controls
        /// it creates.
        /// </summary>
        public ThemesPage()
        {
            InitializeComponent();

            importButton.CenterImage = CommonResources.Images.Import16;
            exportButton.CenterImage = CommonResources.Images.Export16;
            copyThemeButton.LeftImage = CommonResources.Images.DocumentCopy16;
            resetThemeButton.LeftImage = CommonResources.Images.Undo16;

            preferences = (Data.Settings.SystemPreferences)Application.Instance.SystemPreferences;

            // Hook up events.
            resetThemeButton.Click += new EventHandler(OnResetThemeButtonCClick);
            copyThemeButton.Click += new EventHandler(OnCopyThemeButtonClick);
            importButton.Click += new EventHandler(OnImportButtonClick);
            exportButton.Click += new EventHandler(OnExportButtonClick);
            // Adds the single column the theme list displays.
            themesTreeList.Columns.Add(new TreeList.Column());
            themesTreeList.SelectedItemsChanged += new EventHandler(OnThemesTreeListSelectedChanged);
            themeNameTextBox.TextChanged += new EventHandler(OnThemeNameTextBoxTextChanged);
            themeNameTextBox.Validated += new EventHandler(OnThemeNameTextBoxValidated);

            // Register the controls for generic handling.
            this.backgroundColorAccessor = new ThemeColorAccessor(preferences, colorBackground, null, "Control");
            this.textColorAccessor = new ThemeColorAccessor(preferences, colorText, null, "ControlText");
            this.windowColorAccessor = new ThemeColorAccessor(preferences, colorWindow, null, "Window");
            this.borderColorAccessor = new ThemeColorAccessor(preferences, colorBorder, null, "Border");
            this.headingColorAccessor = new ThemeColorAccessor(preferences, colorHeading, null, "MainHeader");
            this.headingTextColorAccessor = new ThemeColorAccessor(preferences, colorHeadingText, null, "MainHeaderText");
            this.subheadingColorAccessor = new ThemeColorAccessor(preferences, colorSubheading, null, "SubHeader");
            this.subheadingTextColorAccessor = new ThemeColorAccessor(preferences, colorSubheadingText, null, "SubHeaderText");
            this.selectedColorAccessor = new ThemeColorAccessor(preferences, colorSelected, null, "Selected");
            this.selectedTextColorAccessor = new ThemeColorAccessor(preferences, colorSelectedText, null, "SelectedText");
            this.highlightColorAccessor = new ThemeColorAccessor(preferences, colorHighlight, null, "Highlight");
            this.highlightTextColorAccessor = new ThemeColorAccessor(preferences, colorHighlightText, null, "HighlightText");
            // Handed to the base page. OnThemesTreeListSelectedChanged walks this same array to
            // re-point each ThemeColorAccessor.
            this.ModelAccessors = new IControlModelAccessor[] {
                this.backgroundColorAccessor, 
                this.textColorAccessor, 
                this.windowColorAccessor, 
                this.borderColorAccessor, 
                this.headingColorAccessor, 
                this.headingTextColorAccessor, 
                this.subheadingColorAccessor, 
                this.subheadingTextColorAccessor, 
                this.selectedColorAccessor, 
                this.selectedTextColorAccessor, 
                this.highlightColorAccessor, 
                this.highlightTextColorAccessor
            };
            this.AllLabelControls = new Label[] {
                this.labelSelectTheme, 
                this.labelName,
                this.labelBackground,
                this.labelText,
                this.labelWindow,
                this.labelBorder,
                this.labelHeading,
                this.labelHeadingText,
                this.labelSubheading,
                this.labelSubheadingText,
                this.labelSelected,
                this.labelSelectedText,
                this.labelSelected,
                this.labelSelectedText,
                this.labelHighlight,
                this.labelHighlightText
            };
            // Along with the twelve color selectors, the name text box is listed as a data
            // control.
            this.AllDataControls = new Control[] { 
                this.themeNameTextBox,
                this.colorBackground,
                this.colorText,
                this.colorWindow,
                this.colorBorder,
                this.colorHeading,
                this.colorHeadingText,
                this.colorSubheading,
                this.colorSubheadingText,
                this.colorSelected,
                this.colorSelectedText,
                this.colorHighlight,
                this.colorHighlightText
            };
        }

        #region Public API

        public Guid Id
        {
            get
            {
                // Builds a new Guid from the same literal on each call, so every call and every
                // instance returns an equal value.
                return new Guid("5b81c5f8-b8a6-11db-96ed-005056c00008");
            }
        }

        public override string PageName
        {
            get { return Resources.UI_Views_Settings_Page_Display_ThemesPage_Title; }
        }

        public override IPageStatus Status
        {
            get
            {
                // The text is trimmed, so "   " counts as blank and gives the error, while " A "
                // does not. With no theme selected there is never an error, and null means the
                // page has no problem to report.
                if (SelectedTheme != null && themeNameTextBox.Text.Trim().Length == 0)
                {
                    return new PageStatus(Resources.UI_Views_Settings_Page_Display_ThemesPage_Error_BlankName,
                        MessageBoxIcon.Error, themeNameTextBox);
                }

                return null;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Rebinds the list to the current theme collection, then selects the active VisualTheme.
        /// If the list raises SelectedItemsChanged for that assignment,
        /// OnThemesTreeListSelectedChanged binds the color accessors to it.
        /// </summary>
        public override void ShowPage(string bookmark)
        {
            base.ShowPage(bookmark);

            this.themesTreeList.RowData = this.preferences.Themes;
            this.themesTreeList.Selected = new object[] { this.preferences.VisualTheme };
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);

            // Applies the page theme to the custom controls passed here: the theme list, the four
            // buttons and the banner.
            ControlUtils.ThemeChanged<Control>(this.Theme, new Control[] { themesTreeList, resetThemeButton, copyThemeButton,
                exportButton, importButton, themeDetailsBanner });
        }

        /// <summary>
        /// Reloads every localized label. The reset button's text is set in RefreshControls
        /// instead, because it reads either Reset or Remove depending on the selected theme.
        /// </summary>
        public override void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            base.UICultureChanged(culture);

            labelSelectTheme.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelSelectTheme_Text;
            this.copyThemeButton.Text = CommonResources.Text.ActionDuplicate;
            this.toolTip.SetToolTip(this.importButton, CommonResources.Text.ActionImport);
            this.toolTip.SetToolTip(this.exportButton, CommonResources.Text.ActionExport);
            themeDetailsBanner.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_bannerThemeDetails_Text;
            labelName.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelName_Text;
            labelBackground.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelBackground_Text;
            labelText.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelText_Text;
            labelWindow.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelWindow_Text;
            labelBorder.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelBorder_Text;
            labelHeading.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelHeading_Text;
            labelHeadingText.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelHeadingText_Text;
            labelSubheading.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelSubheading_Text;
            labelSubheadingText.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelSubheadingText_Text;
            labelSelected.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelSelected_Text;
            labelSelectedText.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelSelectedText_Text;
            labelHighlight.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelHighlight_Text;
            labelHighlightText.Text = Resources.UI_Views_Settings_Page_Display_ThemesPage_labelHighlightText_Text;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The name text is set under refreshingControls, so OnThemeNameTextBoxTextChanged does not
        /// treat it as a rename. The finally block clears the flag even if the assignment throws.
        /// The reset button's text and image are then matched to the selection and the buttons are
        /// repacked.
        /// </summary>
        protected override void RefreshControls()
        {
            base.RefreshControls();

            try
            {
                refreshingControls = true;

                if (SelectedTheme != null)
                {
                    themeNameTextBox.Text = SelectedTheme.Name;
                }
            }
            finally
            {
                refreshingControls = false;
            }

            this.resetThemeButton.Text = ResetThemeButtonText;
            this.resetThemeButton.LeftImage = ResetThemeButtonImage;
            PackButtons();
        }

        #endregion

        #region Private Methods - event handlers

        /// <summary>
        /// Does nothing without a selection. The duplicate gets a name that differs from every
        /// existing theme name, as worked out by TextUtils.CopyOfName. It is added, the list is
        /// rebound, and the copy is selected. The name box is focused with its text selected so the
        /// user can type a new name straight away.
        /// </summary>
        private void OnCopyThemeButtonClick(object sender, EventArgs e)
        {
            if (SelectedTheme != null)
            {
                Theme theme = SelectedTheme.CopyTheme();

                // Rename the theme if a theme already exists with that name
                IList<String> names = new List<String>(preferences.Themes.Count);
                foreach (ITheme t in preferences.Themes)
                    names.Add(t.Name);
                theme.Name = TextUtils.CopyOfName(theme.Name, names);

                preferences.Themes.Add(theme);
                themesTreeList.RowData = preferences.Themes;
                themesTreeList.Selected = new object[] { theme };

                themeNameTextBox.SelectAll();
                themeNameTextBox.Focus();
            }
        }

        /// <summary>
        /// For a system theme, the confirmed action resets its colors and re-applies it. For a user
        /// theme, the confirmed action removes it from the collection.
        /// </summary>
        private void OnResetThemeButtonCClick(object sender, EventArgs e)
        {
            if (SelectedTheme != null)
            {
                if (SelectedTheme.IsSystemTheme)
                {
                    // Reset system theme
                    bool confirmed = MessageDialog.Show(Resources.UI_Views_Settings_Page_Display_ThemesPage_ConfirmReset_Text,
                        Resources.UI_Views_Settings_Page_Display_ThemesPage_ConfirmReset_Title,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                    if (confirmed)
                    {
                        // The theme is reset in place and then re-assigned as VisualTheme.
                        // RefreshSelectedTheme then redraws the controls.
                        SelectedTheme.Reset();
                        this.preferences.VisualTheme = SelectedTheme;
                        RefreshSelectedTheme();
                    }
                }
                else
                {
                    // Remove user theme
                    bool confirmed = MessageDialog.Show(Resources.Common_Prompt_ConfirmRemove_Message,
                        Resources.Common_Prompt_ConfirmRemove_Title,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                    if (confirmed)
                    {
                        // Picks the theme to select after removal: the next one, or the previous
                        // one when the removed theme is last. For [A, B, C], removing B picks C
                        // and removing C picks B. If the selection is not found, Themes[0] stays
                        // the choice.
                        ITheme closestTheme = preferences.Themes[0];
                        for (int i = 0; i < preferences.Themes.Count; i++)
                        {
                            ITheme t = preferences.Themes[i];
                            if (SelectedTheme == t)
                            {
                                if (i == preferences.Themes.Count - 1)
                                {
                                    closestTheme = preferences.Themes[preferences.Themes.Count - 2];
                                    break;
                                }
                                else
                                {
                                    closestTheme = preferences.Themes[i + 1];
                                    break;
                                }
                            }

                        }
                        // The list is rebound under refreshingControls, so any selection change
                        // caused by losing the removed row is ignored. Selecting closestTheme
                        // happens after the flag is cleared, so that change goes through the
                        // selection handler.
                        preferences.Themes.Remove(SelectedTheme);
                        try
                        {
                            refreshingControls = true;
                            this.themesTreeList.RowData = this.preferences.Themes;
                        }
                        finally
                        {
                            refreshingControls = false;
                        }
                        this.themesTreeList.Selected = new object[] { closestTheme };
                    }
                }
            }
        }

        private void OnImportButtonClick(object sender, EventArgs e)
        {
            // Any exception from reading or parsing the chosen file is shown in an error dialog
            // with an empty title, instead of escaping the click handler.
            FileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Theme files (*.xml)|*.xml|All files|*.*";
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    Import(fileDialog.FileName);
                }
                catch (Exception ematch)
                {
                    MessageDialog.Show(ematch.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void OnExportButtonClick(object sender, EventArgs e)
        {
            // With no selection, no dialog opens. The suggested file name is the theme name with
            // illegal characters replaced by '-'. AddExtension with DefaultExt "xml" makes the
            // dialog append ".xml" when the user types no extension.
            if (SelectedTheme == null) return;
            FileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = "All files|*.*";
            string name = PathUtils.ReplaceIllegalChars(SelectedTheme.Name, '-');
            fileDialog.FileName = name;
            fileDialog.AddExtension = true;
            fileDialog.DefaultExt = "xml";
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    Export(fileDialog.FileName);
                }
                catch (Exception ematch)
                {
                    MessageDialog.Show(ematch.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Skipped while the page rebinds the list. Otherwise it re-points every color accessor at
        /// the new theme, and each accessor then shows that theme's color. RefreshSelectedTheme
        /// follows and makes the theme active. The name is saved as the fallback for a cleared name
        /// box, and Status is re-raised.
        /// </summary>
        private void OnThemesTreeListSelectedChanged(object sender, EventArgs e)
        {
            // Ignore if we're the ones changing it.
            if (refreshingControls) return;

            Theme theme = SelectedTheme;

            foreach (IControlModelAccessor accessor in ModelAccessors)
            {
                if (accessor is ThemeColorAccessor)
                    ((ThemeColorAccessor)accessor).SelectedTheme = theme;
            }

            RefreshSelectedTheme();
            savedThemeName = theme.Name;
            OnPropertyChanged("Status");
        }

        /// <summary>
        /// Renames the theme live on every keystroke, unless the page set the text itself. A
        /// cleared box leaves the model with savedThemeName while the box stays empty. For example,
        /// clearing "Dark" keeps the theme named "Dark", and Status then reports the blank-name
        /// error. Status is re-raised in every case, so the error clears as soon as text returns.
        /// </summary>
        private void OnThemeNameTextBoxTextChanged(object sender, EventArgs e)
        {
            string newName = themeNameTextBox.Text;
            if (!refreshingControls)
            {
                if (SelectedTheme != null
                    && SelectedTheme.Name != newName)
                {
                    if (newName.Length > 0)
                    {
                        SelectedTheme.Name = newName;
                    }
                    else
                    {
                        // Don't save empty names -- choose the original name.
                        SelectedTheme.Name = savedThemeName;
                    }
                    themesTreeList.Refresh();
                }
            }
            OnPropertyChanged("Status");
        }

        /// <summary>
        /// Copies the model name back into the box. After a clear, this restores the saved name.
        /// The TextChanged this causes finds the names equal and renames nothing. The validated
        /// name then becomes the new fallback.
        /// </summary>
        private void OnThemeNameTextBoxValidated(object sender, EventArgs e)
        {
            if (SelectedTheme != null)
            {
                themeNameTextBox.Text = SelectedTheme.Name;
                savedThemeName = SelectedTheme.Name;
                OnPropertyChanged("Status");
            }
        }

        #endregion

        #region Private Properties and Methods

        /// <summary>
        /// Returns the first selected item that is a Theme. Callers treat null as no selection.
        /// </summary>
        private Theme SelectedTheme 
        {
            get
            {
                return CollectionUtils.GetFirstItemOfType<Theme>(this.themesTreeList.SelectedItems);
            }
        }

        /// <summary>
        /// Changes the preferences to use the selected theme.
        /// Updates the screen.
        /// </summary>
        private void RefreshSelectedTheme()
        {
            ITheme theme = SelectedTheme;
            // VisualTheme is assigned only when the selection differs from the page's current
            // theme. The controls are refreshed in either case.
            if (this.Theme != theme)
            {
                this.preferences.VisualTheme = theme;
            }
            RefreshControls();
        }

        private void PackButtons()
        {
            // A new manager is built on each call and lays the four buttons out to the right in
            // this order. That keeps them placed correctly after the reset button's text changes.
            ControlPackManager<Control> packManager = new ControlPackManager<Control>(
                new Control[] { resetThemeButton, copyThemeButton, importButton, exportButton });
            packManager.PackDirection = ControlPackManager<Control>.Direction.Right;
            packManager.PackControls();
        }

        private string ResetThemeButtonText
        {
            get
            {
                // "Reset" is shown for a system theme or no selection, and the remove action for a
                // user theme. This matches the two branches of OnResetThemeButtonCClick.
                if ((SelectedTheme == null) || SelectedTheme.IsSystemTheme)
                {
                    return Resources.UI_Views_Settings_Page_Display_ThemesPage_btnResetTheme_Text;
                }
                return CommonResources.Text.ActionRemove;
            }
        }

        private Image ResetThemeButtonImage
        {
            get
            {
                // Uses the same test as ResetThemeButtonText, so the image always matches the
                // text: undo for reset, delete for remove.
                if ((SelectedTheme == null) || SelectedTheme.IsSystemTheme)
                {
                    return CommonResources.Images.Undo16;
                }

                return CommonResources.Images.Delete16;
            }
        }

        private void Export(string filename)
        {
            ITheme theme = SelectedTheme;
            // Writes nothing when no theme is selected.
            if(theme != null)
            {
                XmlDocument xmlDocument = new XmlDocument();
                // Builds a document with a UTF-8 declaration and a "Themes" root carrying the
                // xmlns value that Import registers under the "ns" prefix. WriteXml fills a single
                // "Theme" element beneath that root.
                XmlDeclaration xmlDeclaration = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
                xmlDocument.InsertBefore(xmlDeclaration, xmlDocument.DocumentElement);

                XmlElement xmlRootElement = xmlDocument.CreateElement(xmlTags.rootElement);
                xmlRootElement.SetAttribute("xmlns", "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD");
                xmlDocument.AppendChild(xmlRootElement);

                XmlElement xmlTheme = xmlDocument.CreateElement(xmlTags.Theme);
                ((Theme)theme).WriteXml(xmlDocument, xmlTheme);
                xmlRootElement.AppendChild(xmlTheme);

                // Overwrites the chosen file. Write errors propagate to OnExportButtonClick's
                // error dialog.
                xmlDocument.Save(filename);
            }
        }

        private void Import(string filename)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, external resources referenced by the file are not fetched while it
            // is loaded.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(filename);
            XmlElement xmlRootElement = xmlDocument.DocumentElement;
            XmlNamespaceManager mgr = new XmlNamespaceManager(xmlDocument.NameTable);
            mgr.AddNamespace("ns", "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD");

            // A file whose root element is not named "Themes" is ignored without any message.
            if(xmlRootElement.Name == xmlTags.rootElement)
            {
                // The "ns" prefix maps to the same namespace written by Export. The query finds
                // the first Theme child in that namespace.
                XmlElement xmlTheme = (XmlElement)xmlRootElement.SelectSingleNode("ns:" + xmlTags.Theme, mgr);
                Theme theme = new Theme();
                // Only a theme that ReadXml reports as read successfully is added. A copy of it
                // goes into the collection and is selected. The name box is focused with its text
                // selected, as after a duplicate.
                if(theme.ReadXml(xmlDocument, mgr, xmlTheme))
                {
                    theme = theme.CopyTheme();
                    preferences.Themes.Add(theme);
                    themesTreeList.RowData = preferences.Themes;
                    themesTreeList.Selected = new object[] { theme };
                    themeNameTextBox.SelectAll();
                    themeNameTextBox.Focus();
                }
            }
        }

        #endregion

        /// <summary>
        /// A ColorSelectorAccessor that also keeps the preferences and its current theme, so that
        /// every color edit re-applies that theme as the visual theme.
        /// </summary>
        private class ThemeColorAccessor : ColorSelectorAccessor
        {
            private Data.Settings.SystemPreferences preferences;

            private ITheme selectedTheme;

            public ThemeColorAccessor(Data.Settings.SystemPreferences preferences, ColorSelector colorSelector, 
                ITheme selectedTheme, string modelPropertyName) 
                : base(colorSelector, selectedTheme, modelPropertyName)
            {
                this.preferences = preferences;
                // The same theme is given to the base as its model and kept here, because
                // DoSetModelValue needs it and the base model is typed more generally.
                this.selectedTheme = selectedTheme;
}

            /// <summary>
            /// Write-only. It updates the local theme and the base Model together, then calls
            /// UpdateControl so the selector shows the new theme's color.
            /// </summary>
            public ITheme SelectedTheme
            {
                set
                {
                    selectedTheme = value;
                    Model = value;
                    UpdateControl();
                }
            }

            protected override void DoSetModelValue(Color value)
            {
 	             // The base writes the color to the model first. Re-assigning VisualTheme
 	             // afterwards puts the edited theme back into the preferences as the active theme.
 	             base.DoSetModelValue(value);
                 preferences.VisualTheme = selectedTheme;
            }
        }
    }
}
