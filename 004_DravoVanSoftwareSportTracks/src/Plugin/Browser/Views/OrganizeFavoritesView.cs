/*
 * Lays out the favorites tree beside its command buttons, with detail fields below for the
 * selected item's name, URL, folder and homepage flag, plus a status panel for input errors. Edits
 * go straight into the shared plug-in favorites: each handler changes the selected folder or
 * shortcut, then rebuilds the tree or refreshes the fields. RefreshTree reloads the tree from the
 * root and reselects an item. RefreshControls copies that item into the fields while the
 * refreshing flag makes the handlers ignore those writes. ShowPage parses an add bookmark and
 * creates the shortcut it describes before rebuilding the tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Browser.Preferences;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI;

namespace DravoVanSoftware.SportTracks.Plugin.Browser.Views
{
    /// <summary>
    /// Page for organizing the browser favorites: folders and shortcuts can be added, renamed,
    /// moved between folders, reordered and removed, and a shortcut can be made the homepage.
    /// A bookmark made by AddShortcutBookmark adds a new shortcut to the root folder on show.
    /// </summary>
    internal class OrganizeFavoritesView : UserControl, IView, IDialogPage, System.ComponentModel.INotifyPropertyChanged
    {
        private const string AddBookmarkPrefix = "add?";

        public static Guid ViewId
        {
            get { return new Guid("5b1b0e53-0c1a-4d55-9a43-3f3dbd3c4e20"); }
        }

        /// <summary>
        /// The bookmark that asks the view to add a shortcut with this name and URL.
        /// </summary>
        public static string AddShortcutBookmark(string name, string url)
        {
            // Name and URL are percent-escaped, so an "&" or "=" inside them cannot split the
            // bookmark. For example, name "A&B" with url "x" gives "add?name=A%26B&url=x". Null is
            // treated as empty.
            return AddBookmarkPrefix + "name=" + Uri.EscapeDataString(name ?? "") + "&url=" + Uri.EscapeDataString(url ?? "");
        }

        private BrowserPlugin plugin = BrowserPlugin.Instance;
        private bool refreshing;
        private TreeList favoritesTree = new TreeList();
        private ActionBanner detailBanner = new ActionBanner();
        private DravoVanSoftware.Common.Visuals.Button addFolderButton = new DravoVanSoftware.Common.Visuals.Button();
        private DravoVanSoftware.Common.Visuals.Button moveUpButton = new DravoVanSoftware.Common.Visuals.Button();
        private DravoVanSoftware.Common.Visuals.Button moveDownButton = new DravoVanSoftware.Common.Visuals.Button();
        private DravoVanSoftware.Common.Visuals.Button removeButton = new DravoVanSoftware.Common.Visuals.Button();
        private System.Windows.Forms.Label nameLabel = new System.Windows.Forms.Label();
        private System.Windows.Forms.Label urlLabel = new System.Windows.Forms.Label();
        private System.Windows.Forms.Label folderLabel = new System.Windows.Forms.Label();
        private DravoVanSoftware.Common.Visuals.TextBox nameTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
        private DravoVanSoftware.Common.Visuals.TextBox urlTextBox = new DravoVanSoftware.Common.Visuals.TextBox();
        private ComboBox folderComboBox = new ComboBox();
        private CheckBox homepageCheckBox = new CheckBox();
        private UI.Views.PageStatusPanel panelStatus = new UI.Views.PageStatusPanel();

        public OrganizeFavoritesView()
        {
            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 3;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            // Ten rows: the tree spans rows 0 to 4 beside the four buttons, and row 4 is the only
            // stretching row. Then come the banner, the name, URL and folder rows, and the status
            // panel in row 9.
            table.RowCount = 10;
            for (int i = 0; i < 10; i++)
                table.RowStyles.Add(i == 4 ? new RowStyle(SizeType.Percent, 100F) : new RowStyle(SizeType.AutoSize));

            favoritesTree.Dock = DockStyle.Fill;
            favoritesTree.MultiSelect = false;
            favoritesTree.Border = ControlBorder.Style.FixedSingle;
            favoritesTree.Columns.Add(new TreeList.Column("Name", (string)null, 300, StringAlignment.Near));
            favoritesTree.ContentProvider = new FavoritesTreeContentProvider();
            favoritesTree.LabelProvider = new FavoritesTreeLabelProvider();
            table.Controls.Add(favoritesTree, 0, 0);
            table.SetColumnSpan(favoritesTree, 2);
            table.SetRowSpan(favoritesTree, 5);

            DravoVanSoftware.Common.Visuals.Button[] buttons = { addFolderButton, moveUpButton, moveDownButton, removeButton };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].PushStyle = true;
                buttons[i].Size = new Size(154, 23);
                table.Controls.Add(buttons[i], 2, i);
            }
            addFolderButton.LeftImage = CommonResources.Images.Folder16;
            removeButton.LeftImage = CommonResources.Images.Delete16;

            detailBanner.Dock = DockStyle.Fill;
            detailBanner.Style = ActionBanner.BannerStyle.SelectedTab;
            table.Controls.Add(detailBanner, 0, 5);
            table.SetColumnSpan(detailBanner, 3);

            AddDetailRow(table, 6, nameLabel, nameTextBox);
            AddDetailRow(table, 7, urlLabel, urlTextBox);
            AddDetailRow(table, 8, folderLabel, folderComboBox);
            folderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            homepageCheckBox.AutoSize = true;
            // The homepage check box sits in the third column of row 7, beside the URL box.
            table.Controls.Add(homepageCheckBox, 2, 7);
            panelStatus.Dock = DockStyle.Fill;
            table.Controls.Add(panelStatus, 0, 9);
            table.SetColumnSpan(panelStatus, 3);
            Controls.Add(table);

            // A new tree selection rewrites the detail fields and button states.
            favoritesTree.SelectedItemsChanged += delegate(object sender, EventArgs e) { RefreshControls(); };
            addFolderButton.Click += delegate(object sender, EventArgs e) { AddFolder(); };
            moveUpButton.Click += delegate(object sender, EventArgs e) { MoveSelected(-1); };
            moveDownButton.Click += delegate(object sender, EventArgs e) { MoveSelected(1); };
            removeButton.Click += delegate(object sender, EventArgs e) { RemoveSelected(); };
            nameTextBox.TextChanged += OnNameTextChanged;
            urlTextBox.TextChanged += OnUrlTextChanged;
            folderComboBox.SelectedIndexChanged += OnFolderChanged;
            homepageCheckBox.CheckedChanged += OnHomepageCheckedChanged;

            UICultureChanged(System.Globalization.CultureInfo.CurrentUICulture);
        }

        private static void AddDetailRow(TableLayoutPanel table, int row, Control label, Control edit)
        {
            label.Dock = DockStyle.Fill;
            edit.Dock = DockStyle.Fill;
            table.Controls.Add(label, 0, row);
            table.Controls.Add(edit, 1, row);
        }

        #region IView, IDialogPage Members

        public Guid Id
        {
            get { return ViewId; }
        }

        public string Title
        {
            get { return Resources.UI_Views_Browser_OrganizeFavoritesView_Title; }
        }

        public string SubTitle
        {
            get { return null; }
        }

        public string TasksHeading
        {
            get { return Title; }
        }

        public IList<IAction> Actions
        {
            get { return new IAction[0]; }
        }

        public bool SubTitleHyperlink
        {
            get { return false; }
        }

        public void SubTitleClicked(Rectangle subTitleRect)
        {
        }

        public string PageName
        {
            get { return Title; }
        }

        public IPageStatus Status
        {
            get { return null; }
        }

        public Control CreatePageControl()
        {
            return this;
        }

        public void ShowPage(string bookmark)
        {
            object selected = null;
            // Only bookmarks starting with the add prefix create a shortcut. Any other bookmark,
            // or null, just rebuilds the tree with nothing selected.
            if (bookmark != null && bookmark.StartsWith(AddBookmarkPrefix))
            {
                string name = "", url = "";
                // Each part is split on "&" and unescaped on its own. A missing part leaves an
                // empty string, unknown parts are ignored, and a repeated key keeps its last
                // value.
                foreach (string part in bookmark.Substring(AddBookmarkPrefix.Length).Split('&'))
                {
                    if (part.StartsWith("name="))
                        name = Uri.UnescapeDataString(part.Substring(5));
                    else if (part.StartsWith("url="))
                        url = Uri.UnescapeDataString(part.Substring(4));
                }
                // Each showing with such a bookmark adds another shortcut at the end of the root
                // folder and selects it.
                UrlShortcut shortcut = new UrlShortcut(RootFolder, name, url);
                RootFolder.Items.Add(shortcut);
                selected = shortcut;
            }
            RefreshTree(selected);
        }

        public bool HidePage()
        {
            return true;
        }

        public void ThemeChanged(ITheme visualTheme)
        {
            favoritesTree.ThemeChanged(visualTheme);
            detailBanner.ThemeChanged(visualTheme);
            panelStatus.ThemeChanged(visualTheme);
        }

        public void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            addFolderButton.Text = Resources.UI_Views_Browser_OrganizeFavoritesWindow_btnAddFolder_Text;
            moveUpButton.Text = CommonResources.Text.ActionMoveUp;
            moveDownButton.Text = CommonResources.Text.ActionMoveDown;
            removeButton.Text = CommonResources.Text.ActionRemove;
            nameLabel.Text = Resources.UI_Views_Browser_OrganizeFavoritesWindow_labelName_Text;
            urlLabel.Text = Resources.UI_Views_Browser_OrganizeFavoritesWindow_labelUrl_Text;
            folderLabel.Text = Resources.UI_Views_Browser_OrganizeFavoritesWindow_labelFolder_Text;
            homepageCheckBox.Text = Resources.UI_Views_Browser_OrganizeFavoritesWindow_chkHomepage_Text;
            RefreshControls();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        private ShortcutsFolder RootFolder
        {
            get { return plugin.Favorites.RootFolder; }
        }

        /// <summary>
        /// The selected folder or shortcut; the root folder counts as no item.
        /// </summary>
        private IShortcutFolderItem SelectedItem
        {
            get
            {
                IShortcutFolderItem item = DravoVanSoftware.Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<IShortcutFolderItem>(favoritesTree.SelectedItems);
                // Mapping the root to null is what disables renaming, moving and removing it in
                // RefreshControls, and what makes the command handlers return early.
                return item == RootFolder ? null : item;
            }
        }

        private void AddFolder()
        {
            // A new folder goes into the selected folder, the selected shortcut's folder, or the root.
            IShortcutFolderItem item = SelectedItem;
            // For example, a selected shortcut inside folder Work puts the new folder at the end
            // of Work.
            ShortcutsFolder parent = item is ShortcutsFolder ? (ShortcutsFolder)item : (item != null ? item.ParentFolder : RootFolder);
            ShortcutsFolder folder = new ShortcutsFolder(parent, Resources.UI_Views_Browser_OrganizeFavoritesView_NewFolder_Text);
            parent.Items.Add(folder);
            RefreshTree(folder);
        }

        private void MoveSelected(int offset)
        {
            IShortcutFolderItem item = SelectedItem;
            if (item == null)
                return;
            IList items = item.ParentFolder.Items;
            int index = items.IndexOf(item);
            // The bounds check keeps the item inside its folder: moving the first item up or the
            // last item down does nothing. For items [a,b,c], moving b down removes it to give
            // [a,c] and then inserts it at index 2, giving [a,c,b].
            if (index + offset >= 0 && index + offset < items.Count)
            {
                items.RemoveAt(index);
                items.Insert(index + offset, item);
                RefreshTree(item);
            }
        }

        private void RemoveSelected()
        {
            IShortcutFolderItem item = SelectedItem;
            if (item == null)
                return;
            if (MessageDialog.Show(Resources.Common_Prompt_ConfirmRemove_Message, Resources.Common_Prompt_ConfirmRemove_Title,
                MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                // The next selection is found while the item is still in the tree, before it is
                // removed.
                object next = favoritesTree.FindNextSelectedAfterDelete(item);
                item.ParentFolder.Items.Remove(item);
                // A removed shortcut that was the homepage stops being the homepage.
                if (plugin.Favorites.Homepage == item)
                    plugin.Favorites.Homepage = null;
                RefreshTree(next);
            }
        }

        private void OnNameTextChanged(object sender, EventArgs e)
        {
            IShortcutFolderItem item = SelectedItem;
            // A blank name is not stored; the status shows the error instead.
            if (!refreshing && item != null && nameTextBox.Text.Trim().Length > 0)
            {
                // The untrimmed text is stored; trimming is used only to test for blank. The tree
                // is redrawn so it shows the new name.
                item.Name = nameTextBox.Text;
                favoritesTree.Refresh();
            }
            RefreshPageStatus();
        }

        private void OnUrlTextChanged(object sender, EventArgs e)
        {
            UrlShortcut shortcut = SelectedItem as UrlShortcut;
            // A blank URL is not stored either, so the previous URL stays until non-blank text is
            // typed.
            if (!refreshing && shortcut != null && urlTextBox.Text.Trim().Length > 0)
                shortcut.Url = urlTextBox.Text;
            RefreshPageStatus();
        }

        private void OnFolderChanged(object sender, EventArgs e)
        {
            IShortcutFolderItem item = SelectedItem;
            FolderEntry entry = folderComboBox.SelectedItem as FolderEntry;
            // The refreshing check matters because RefreshControls sets the combo box selection
            // while rebuilding it. Choosing the current parent again changes nothing.
            if (!refreshing && item != null && entry != null && entry.Folder != item.ParentFolder)
            {
                item.ParentFolder = entry.Folder;
                // Rebuilding the tree reselects the item and expands its new chain of parent
                // folders.
                RefreshTree(item);
            }
        }

        private void OnHomepageCheckedChanged(object sender, EventArgs e)
        {
            UrlShortcut shortcut = SelectedItem as UrlShortcut;
            if (!refreshing && shortcut != null)
            {
                // Unchecking clears the homepage only when it is this shortcut, so another
                // homepage is left as it is.
                if (homepageCheckBox.Checked)
                    plugin.Favorites.Homepage = shortcut;
                else if (plugin.Favorites.Homepage == shortcut)
                    plugin.Favorites.Homepage = null;
            }
        }

        private void RefreshTree(object selected)
        {
            // The tree is rebuilt from the root on every change. The root and each ancestor of the
            // selection are then expanded, so the selected item is visible.
            favoritesTree.RowData = new object[] { RootFolder };
            favoritesTree.SetExpanded(RootFolder, true);
            if (selected != null)
            {
                for (object parent = ((IShortcutFolderItem)selected).ParentFolder; parent != null; parent = ((IShortcutFolderItem)parent).ParentFolder)
                    favoritesTree.SetExpanded(parent, true);
            }
            // A null selection clears the tree selection, and RefreshControls then shows empty,
            // disabled fields.
            favoritesTree.Selected = selected != null ? new object[] { selected } : null;
            RefreshControls();
        }

        private void RefreshControls()
        {
            refreshing = true;
            try
            {
                IShortcutFolderItem item = SelectedItem;
                UrlShortcut shortcut = item as UrlShortcut;
                // With nothing selected, the banner shows the folder text.
                detailBanner.Text = shortcut != null ? Resources.UI_Views_Browser_OrganizeFavoritesWindow_BannerDetails_Shortcut_Text
                                                     : Resources.UI_Views_Browser_OrganizeFavoritesWindow_BannerDetails_Folder_Text;
                nameTextBox.Text = item != null ? item.Name : "";
                nameTextBox.Enabled = item != null;
                urlTextBox.Text = shortcut != null ? shortcut.Url : "";
                urlTextBox.Enabled = shortcut != null;
                homepageCheckBox.Checked = shortcut != null && plugin.Favorites.Homepage == shortcut;
                homepageCheckBox.Enabled = shortcut != null;

                // The folder list is rebuilt for every selection, because the allowed targets
                // depend on which item would move.
                folderComboBox.Items.Clear();
                if (item != null)
                {
                    AddFolderEntries(RootFolder, "", item);
                    foreach (FolderEntry entry in folderComboBox.Items)
                        if (entry.Folder == item.ParentFolder)
                            folderComboBox.SelectedItem = entry;
                }
                folderComboBox.Enabled = item != null;

                // Index -1 with no item disables both move buttons. For three items, the one at
                // index 1 enables both buttons, and the one at index 2 enables only Move up.
                int index = item != null ? item.ParentFolder.Items.IndexOf(item) : -1;
                moveUpButton.Enabled = index > 0;
                moveDownButton.Enabled = item != null && index < item.ParentFolder.Items.Count - 1;
                removeButton.Enabled = item != null;
                RefreshPageStatus();
            }
            finally
            {
                refreshing = false;
            }
        }

        /// <summary>
        /// Lists the folders an item may move to: every folder but the item itself and its subfolders.
        /// </summary>
        private void AddFolderEntries(ShortcutsFolder folder, string indent, IShortcutFolderItem item)
        {
            if (folder == item)
                return;
            // Each level deeper adds three spaces of indent; a folder two levels below the root is
            // listed with six leading spaces.
            folderComboBox.Items.Add(new FolderEntry(folder, indent + (folder == RootFolder ? Resources.UI_Views_Browser_FavoritesTreeLabelProvider_RootFolder_Text : folder.Name)));
            foreach (object child in folder.Items)
                if (child is ShortcutsFolder)
                    AddFolderEntries((ShortcutsFolder)child, indent + "   ", item);
        }

        private void RefreshPageStatus()
        {
            IPageStatus status = null;
            IShortcutFolderItem item = SelectedItem;
            // The name error comes first, so when both fields are blank only the name error shows.
            // A null status clears the panel.
            if (item != null && nameTextBox.Text.Trim().Length == 0)
                status = new PageStatus(Resources.UI_Views_Browser_OrganizeFavoritesWindow_Error_BlankName, MessageBoxIcon.Error, nameTextBox);
            else if (item is UrlShortcut && urlTextBox.Text.Trim().Length == 0)
                status = new PageStatus(Resources.UI_Views_Browser_OrganizeFavoritesWindow_Error_BlankUrl, MessageBoxIcon.Error, urlTextBox);
            panelStatus.SetPageStatus(status);
        }

        /// <summary>
        /// Pairs a folder with its indented label. The combo box shows the label through ToString,
        /// while Folder gives the move target.
        /// </summary>
        private class FolderEntry
        {
            public readonly ShortcutsFolder Folder;
            private readonly string text;

            public FolderEntry(ShortcutsFolder folder, string text)
            {
                Folder = folder;
                this.text = text;
            }

            public override string ToString()
            {
                return text;
            }
        }
    }
}
