/*
 * A tree-list control that shows a folder's subdirectories and files for import, and resolves
 * shortcut (.lnk) files to their targets through the Windows Shell. SetContents stores the path
 * lists and calls RefreshRowData, whose override DoRefreshRowData builds the rows in
 * CreateRowData. Directories become DirectoryRow, shortcuts become FileLinkRow and other files
 * become FileRow. Each group is sorted with ListRowBaseComparer and the groups are joined,
 * directories first when ascending. MyLabelProvider supplies each column's icon and text, reading
 * file info lazily from the rows and caching composited shortcut icons until DisposeLinkImages
 * runs or ExtensionImages is replaced. Column preferences are static and built once in the static
 * constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Shell32;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Controls {
    internal class ImportFileList : UI.Controls.ConfiguredTreeList {
        #region Columns
        /// <summary>
        /// These ids double as sort keys: CanSortColumn accepts a column only if its id equals a
        /// ListRowBaseComparer.Columns name, so renaming one here without the enum makes that
        /// column unsortable.
        /// </summary>
        public class ColumnIds {
            public const string Name = "Name";
            public const string Size = "Size";
            public const string DateModified = "DateModified";
            public const string DateCreated = "DateCreated";
        }

        /// <summary>
        /// Keyed by column Id; AddColumn uses Dictionary.Add, so a duplicate id throws during
        /// construction.
        /// </summary>
        private readonly IDictionary<String, IListColumnDefinition> defaultColumns =
            new Dictionary<String, IListColumnDefinition>();
        #endregion

        /// <summary>
        /// Static, so every instance shares these lists; they are filled by the static constructor
        /// before any instance exists.
        /// </summary>
        private static ICollection<ListColumnPreferences> allColumnPreferences;
        private static IList<ListColumnPreferences> defaultColumnPreferences;
        private MyLabelProvider labelProvider;
        private IList<String> directories = new List<String>();
        private IList<String> files = new List<String>();

        #region Constructors
        /// <summary>
        /// Columns must exist before SetAvailableColumns publishes them. The first label provider
        /// gets an empty extension map, so file rows show the unknown-file icon until
        /// ExtensionImages is set.
        /// </summary>
        public ImportFileList() {
            InitializeComponent();
            CreateDefaultColumns();
            SetAvailableColumns();

            AvailableGroupBy = CreateAvailableGroupBy();

            VisibleColumns = DefaultColumnPreferences;

            labelProvider = new MyLabelProvider(this, new Dictionary<string, Image>());
            LabelProvider = labelProvider;
            ShowPlusMinus = false;
            SortColumn = DefaultSortColumn;
        }
        #endregion

        #region Properties
        public static ICollection<ListColumnPreferences> AllColumnPreferences {
            get { return allColumnPreferences; }
        }

        public static IList<ListColumnPreferences> DefaultColumnPreferences {
            get { return defaultColumnPreferences; }
        }

        public static String DefaultSortColumn {
            get { return ColumnIds.Name; }
        }

        /// <summary>
        /// Write-only. The cached shortcut composites were drawn from the previous extension
        /// images, so they are disposed before the new provider replaces the old one.
        /// </summary>
        public IDictionary<String, Image> ExtensionImages {
            set {
                DisposeLinkImages();
                labelProvider = new MyLabelProvider(this, value);
                LabelProvider = labelProvider;
            }
        }
        #endregion

        public void DisposeLinkImages() {
            labelProvider.DisposeLinkImages();
        }

        /// <summary>
        /// Matches only the lowercase ".lnk", so callers pass an extension that is already
        /// lowercased.
        /// </summary>
        public bool IsLink(string fileExt) {
            // don't look at links in Mono. It crashes
            return (fileExt == ".lnk") && (!(Environment.OSVersion.Platform == PlatformID.Unix));
        }

        /// <summary>
        /// Selection is cleared before the lists change. The given list references are stored as
        /// they are, and RefreshRowData then rebuilds the rows from them.
        /// </summary>
        public void SetContents(IList<String> directories, IList<String> files) {
            Selected = null;
            this.directories = directories;
            this.files = files;

            RefreshRowData();
        }

        /// <summary>
        /// Returns the full paths of selected plain files, plus selected shortcuts whose target is
        /// not a directory. For a shortcut the path is its target, not the .lnk file. Directory
        /// rows are skipped.
        /// </summary>
        public IList<String> SelectedFileNames {
            get {
                IList<string> ret = new List<string>();
                foreach (object selected in SelectedItems) {
                    if (selected is FileRow) {
                        ret.Add(((FileRow)selected).FullName);
                    } else if ((selected is FileLinkRow) && (!((FileLinkRow)selected).IsLinkDirectory)) {
                        ret.Add(((FileLinkRow)selected).FullName);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns a path only when exactly one row is selected and it is a directory or a shortcut
        /// to a directory; any other selection gives null.
        /// </summary>
        public String SelectedSingleDirectory {
            get {
                IList selected = SelectedItems;
                if (selected.Count != 1) return null;

                object obj = selected[0];
                if (obj is DirectoryRow) {
                    return ((DirectoryRow)obj).FullName;
                } else if ((obj is FileLinkRow) && ((FileLinkRow)obj).IsLinkDirectory) {
                    return ((FileLinkRow)obj).FullName;
                }
                return null;
            }
        }

        protected override bool CanSelectFixedColumns {
            get { return false; }
        }

        protected override bool CanSortColumn(string columnId) {
            return ListRowBaseComparer.IsValidColumn(columnId);
        }

        /// <summary>
        /// EndUpdate sits in finally so an exception from CreateRowData still closes the update
        /// begun here. It is skipped when BeginUpdate returned false.
        /// </summary>
        protected override void DoRefreshRowData() {
            bool bDone = true;
            try {
                bDone = BeginUpdate();
                RowData = CreateRowData();
                EnsureVisible(Selected);
            } finally {
                if (bDone) EndUpdate();
            }
        }

        /// <summary>
        /// The menu is rebuilt on every call, so it picks up the current VisualTheme.
        /// </summary>
        protected override void RefreshContextMenu() {
            ContextMenuStrip = new UI.Controls.STContextMenu(VisualTheme);
            ContextMenuStrip.Items.Add(new ToolStripMenuItem(CommonResources.Text.ActionSelectAll, null, OnFilesTreeListSelectAll));
            ContextMenuStrip.Items.Add(new ToolStripMenuItem(CommonResources.Text.ActionSelectNone, null, OnFilesTreeListSelectNone));
            ContextMenuStrip.Items.Add(new ToolStripSeparator());
            ContextMenuStrip.Items.Add(CreateListSettingsMenuItem());
        }

        #region Events
        private void OnFilesTreeListSelectAll(object sender, EventArgs e) {
            SelectAllVisible();
        }

        private void OnFilesTreeListSelectNone(object sender, EventArgs e) {
            SelectNone();
        }
        #endregion

        #region Create Columns
        protected virtual IList<UI.GroupByInfo> CreateAvailableGroupBy() {
            IList<UI.GroupByInfo> groupbyInfos = new List<UI.GroupByInfo>();
            return groupbyInfos;
        }

        /// <summary>
        /// Builds the directory and file groups separately so directories are never interleaved
        /// with files. With SortAscend false the files group comes first, and each group is then
        /// sorted descending by the comparer.
        /// </summary>
        protected virtual IList CreateRowData() {
            List<ListRowBase> dirRows = new List<ListRowBase>();
            foreach (String directory in directories) {
                dirRows.Add(new DirectoryRow(directory));
            }

            // files: sort by settings
            List<ListRowBase> fileRows = new List<ListRowBase>();
            foreach (String file in files) {
                // Lowercased so "X.LNK" is also recognized as a shortcut.
                string sExt = Path.GetExtension(file).ToLower();
                if (IsLink(sExt)) {
                    try {
                        string sTarget = GetShortcutTargetFile(file);
                        // An empty target means the Shell could not find the item. Both that case
                        // and any exception drop the shortcut, and continue ensures a shortcut
                        // never falls through to become a FileRow.
                        if (sTarget.Length > 0) {
                            fileRows.Add(new FileLinkRow(file, sTarget));
                        }
                    } catch (Exception) { // invalid link
                    }
                    continue;
                }
                fileRows.Add(new FileRow(file));
            }

            IList<List<ListRowBase>> listOfRows = new List<List<ListRowBase>>();
            if (SortAscend) {
                listOfRows.Add(dirRows);
                listOfRows.Add(fileRows);
            } else {
                listOfRows.Add(fileRows);
                listOfRows.Add(dirRows);
            }
            // Falls back to ascending by name when SortColumn is not one of the comparer's column
            // names.
            IComparer<ListRowBase> comparer = CreateRowComparer();
            foreach (List<ListRowBase> rows in listOfRows) {
                rows.Sort(comparer);
            }

            return AppendRows(listOfRows);
        }

        protected virtual IComparer<ListRowBase> CreateRowComparer() {
            ListRowBaseComparer comp = ListRowBaseComparer.Create(SortColumn, SortAscend);
            if (comp != null) {
                return comp;
            }
            return ListRowBaseComparer.Default();
        }

        private IList AppendRows(IList<List<ListRowBase>> listOfRows) {
            IList resultRows = new ArrayList();
            foreach (List<ListRowBase> rows in listOfRows) {
                foreach (ListRowBase row in rows) {
                    resultRows.Add(row);
                }
            }
            return resultRows;
        }

        /// <summary>
        /// Resolves a shortcut with Shell32: NameSpace opens the containing folder, ParseName finds
        /// the item, and GetLink's ShellLinkObject.Path gives the target. It returns "" when the
        /// item is not found, and any COM exception propagates to CreateRowData.
        /// </summary>
        private string GetShortcutTargetFile(string shortcutFilename) {
            string pathOnly = Path.GetDirectoryName(shortcutFilename);
            string filenameOnly = Path.GetFileName(shortcutFilename);

            Shell shell = new Shell();
            Folder folder = shell.NameSpace(pathOnly);
            FolderItem folderItem = folder.ParseName(filenameOnly);
            if (folderItem != null) {
                ShellLinkObject link = (ShellLinkObject)folderItem.GetLink;
                return link.Path;
            }

            return "";
        }

        /// <summary>
        /// Widths are 400, 80, 130 and 130. Size alone is right-aligned (StringAlignment.Far) so
        /// the numbers line up.
        /// </summary>
        private void CreateDefaultColumns() {
            AddColumn(defaultColumns, UI.ListColumnInfo.TextFromResource(ColumnIds.Name, "Common_Label_Name", "", 400, StringAlignment.Near));
            AddColumn(defaultColumns, UI.ListColumnInfo.TextFromResource(ColumnIds.Size, "Common_Label_Size", "", 80, StringAlignment.Far));
            AddColumn(defaultColumns, UI.ListColumnInfo.TextFromResource(ColumnIds.DateModified, "Common_Label_DateModified", "", 130, StringAlignment.Near));
            AddColumn(defaultColumns, UI.ListColumnInfo.TextFromResource(ColumnIds.DateCreated, "Common_Label_DateCreated", "", 130, StringAlignment.Near));
        }

        private void AddColumn(IDictionary<String, IListColumnDefinition> columns,
            IListColumnDefinition column) {
            columns.Add(column.Id, column);
        }

        private void SetAvailableColumns() {
            List<IListColumnDefinition> availColumns = new List<IListColumnDefinition>();
            availColumns.AddRange(defaultColumns.Values);
            AvailableColumns = availColumns;
        }

        private void InitializeComponent() {
        }

        /// <summary>
        /// The widths here mirror the column definitions. The default visible set leaves out
        /// DateCreated, which stays selectable through AllColumnPreferences.
        /// </summary>
        static ImportFileList() {
            allColumnPreferences = new List<ListColumnPreferences>();
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Name, 400));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.Size, 80));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.DateModified, 130));
            allColumnPreferences.Add(new ListColumnPreferences(ColumnIds.DateCreated, 130));

            defaultColumnPreferences = ListColumnPreferences.PreferencesForIds(allColumnPreferences,
                new String[] {ColumnIds.Name, ColumnIds.Size, ColumnIds.DateModified});
        }
        #endregion

        /// <summary>
        /// Supplies icons and text per row and column. It owns the shortcut bitmaps it creates but
        /// not the extension images handed to it.
        /// </summary>
        private class MyLabelProvider : TreeList.ILabelProvider {
            private TreeList treeList;
            private IDictionary<string, Image> extensionImages = new Dictionary<string, Image>();
            /// <summary>
            /// Keys are lowercased target extensions, or "\0" for shortcuts to directories. Each
            /// value is a new Bitmap that DisposeLinkImages frees.
            /// </summary>
            private IDictionary<string, Image> linkImages = new Dictionary<string, Image>();

            public MyLabelProvider(TreeList treeList, IDictionary<string, Image> extensionImages) {
                this.treeList = treeList;
                this.extensionImages = extensionImages;
            }

            /// <summary>
            /// Disposes only the composites built in LinkImage; the extension images and resource
            /// images are left alone.
            /// </summary>
            public void DisposeLinkImages() {
                foreach (Image img in linkImages.Values) {
                    img.Dispose();
                }
                linkImages.Clear();
            }

            /// <summary>
            /// Icons are drawn only in the first column, found by reference equality with
            /// Columns[0]. A FileRow whose extension has no image falls through to the unknown-file
            /// icon.
            /// </summary>
            public Image GetImage(object element, TreeList.Column column) {
                if (!Object.ReferenceEquals(column, treeList.Columns[0])) return null;

                if (element is FileRow) {
                    string sExt = Path.GetExtension(((FileRow)element).Name).ToLower();
                    if (extensionImages.ContainsKey(sExt)) return extensionImages[sExt];
                } else if (element is DirectoryRow) {
                    return Resources.Image_24_Folder;
                } else if (element is FileLinkRow) {
                    return LinkImage((FileLinkRow)element);
                }

                return Resources.Image_24_FileUnknown;
            }

            /// <summary>
            /// Text that cannot be read comes back blank: a NaN size, a DateTime.MinValue date or
            /// an unknown column all give "".
            /// </summary>
            public string GetText(object element, TreeList.Column column) {
                ListRowBase row = element as ListRowBase;
                if (row == null) return "";

                switch (column.Id) {
                    case ColumnIds.Name:
                        return row.Name;
                    case ColumnIds.Size: {
                            double fKb = row.SizeKilobytes;
                            if (double.IsNaN(fKb)) return "";
                            // For example 300 bytes is 0.29 KB, which shows as "1 KB"; 1536 bytes
                            // is 1.5 KB and shows as "2 KB".
                            fKb = Math.Ceiling(fKb); // make sure user doesn't see "0 KB" for a small file
                            return TextUtils.ToString(fKb, "N0") + " KB";
                        }
                    case ColumnIds.DateModified: {
                            DateTime dt = row.DateModified;
                            if (dt==DateTime.MinValue) return "";
                            return dt.ToShortDateString() + " " + dt.ToShortTimeString();
                        }
                    case ColumnIds.DateCreated: {
                            DateTime dt = row.DateCreated;
                            if (dt==DateTime.MinValue) return "";
                            return dt.ToShortDateString() + " " + dt.ToShortTimeString();
                        }
                }
                return "";
            }

            /// <summary>
            /// A shortcut takes the icon of its target's extension, with the shortcut overlay drawn
            /// at 0,0 on a copy of it. "\0" can never be an extension, so it safely marks directory
            /// targets.
            /// </summary>
            private Image LinkImage(FileLinkRow link) {
                string key = "\0";
                if (!link.IsLinkDirectory) {
                    key = Path.GetExtension(link.FullName).ToLower();
                }

                // Each key is composed once and reused until DisposeLinkImages clears the cache.
                if (!linkImages.ContainsKey(key)) {
                    Image img = null;
                    if (key == "\0") {
                        img = Resources.Image_24_Folder;
                    } else if (extensionImages.ContainsKey(key)) {
                        img = extensionImages[key];
                    } else {
                        img = Resources.Image_24_FileUnknown;
                    }

                    if (img != null) {
                        Bitmap result = new Bitmap(img);
                        using (Graphics g = Graphics.FromImage(result)) {
                            g.DrawImage(Resources.Image_24_FileShortcut, 0, 0);
                        }
                        linkImages.Add(key, result);
                    }
                }
                // Returns null only when nothing was cached, which happens when the base image
                // found for the key was null.
                if (linkImages.ContainsKey(key)) {
                    return linkImages[key];
                }
                return null;
            }
        }

        /// <summary>
        /// The defaults (empty strings, NaN size, DateTime.MinValue dates) are the "unavailable"
        /// values that GetText shows as blanks.
        /// </summary>
        protected class ListRowBase {
            public virtual string FullName {
                get { return ""; }
            }
            public virtual string Name {
                get { return ""; }
            }
            public virtual double SizeKilobytes {
                get { return Double.NaN; }
            }
            public virtual DateTime DateModified {
                get { return DateTime.MinValue; }
            }
            public virtual DateTime DateCreated {
                get { return DateTime.MinValue; }
            }

            // treat these file info dates as if they are from the file system directly
            protected static DateTime GetExplorerFileDate(DateTime utcDateTime) {
                // Adds the UTC offset in effect now to the stored UTC time. For example, 12:00 UTC
                // at a +2 h offset gives 14:00.
                TimeSpan timeZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                DateTime returnValue = utcDateTime + timeZoneOffset;
                return returnValue;
            }
        }

        /// <summary>
        /// DirectoryInfo is created lazily on the first date request. readDirectoryInfo ensures
        /// only one attempt, so a failure leaves directoryInfo null and the dates read as
        /// DateTime.MinValue.
        /// </summary>
        private class DirectoryRow : ListRowBase {
            private string directory;
            private string name;
            private bool readDirectoryInfo;
            private DirectoryInfo directoryInfo;

            public DirectoryRow(string directory) {
                this.directory = directory;
            }

            public override string FullName {
                get { return directory; }
            }

            /// <summary>
            /// If GetFileName throws, name stays null; this call returns null and the next call
            /// tries again.
            /// </summary>
            public override string Name {
                get {
                    if (name == null) {
                        try {
                            name = Path.GetFileName(directory);
                        } catch (Exception) {
                        }
                    }
                    return name;
                }
            }

            public override DateTime DateModified {
                get {
                    if (!readDirectoryInfo) {
                        ReadDirectoryInfo(directory);
                    }
                    if (directoryInfo == null) return DateTime.MinValue;
                    return GetExplorerFileDate(directoryInfo.LastWriteTimeUtc);
                }
            }

            public override DateTime DateCreated {
                get {
                    if (!readDirectoryInfo) {
                        ReadDirectoryInfo(directory);
                    }
                    if (directoryInfo == null) return DateTime.MinValue;
                    return GetExplorerFileDate(directoryInfo.CreationTimeUtc);
                }
            }

            protected virtual void ReadDirectoryInfo(string directory) {
                readDirectoryInfo = true;
                try {
                    directoryInfo = new DirectoryInfo(directory);
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Shared by plain and shortcut rows. For a shortcut, filename is the .lnk file itself, so
        /// its size and dates describe the shortcut, not its target.
        /// </summary>
        private class FileRowBase : ListRowBase {
            private string filename;
            private string name;
            private bool readFileInfo;
            private FileInfo fileInfo;

            public FileRowBase(string filename) {
                this.filename = filename;
            }

            public override string FullName {
                get { return filename; }
            }

            public override string Name {
                get {
                    if (name == null) {
                        name = ReadName(filename);
                    }
                    return name;
                }
            }

            /// <summary>
            /// The file is read at most once, whichever of size or date is asked for first; 2048
            /// bytes yields 2.0.
            /// </summary>
            public override double SizeKilobytes {
                get {
                    if (!readFileInfo) {
                        ReadFileInfo(filename);
                    }
                    if (fileInfo == null) return Double.NaN;
                    return fileInfo.Length / 1024.0;
                }
            }

            public override DateTime DateModified {
                get {
                    if (!readFileInfo) {
                        ReadFileInfo(filename);
                    }
                    if (fileInfo == null) return DateTime.MinValue;
                    return GetExplorerFileDate(fileInfo.LastWriteTimeUtc);
                }
            }

            public override DateTime DateCreated {
                get {
                    if (!readFileInfo) {
                        ReadFileInfo(filename);
                    }
                    if (fileInfo == null) return DateTime.MinValue;
                    return GetExplorerFileDate(fileInfo.CreationTimeUtc);
                }
            }

            protected virtual string ReadName(string filename) {
                try {
                    return Path.GetFileName(filename);
                } catch (Exception) {
                }
                return "";
            }

            protected virtual void ReadFileInfo(string filename) {
                readFileInfo = true;
                try {
                    fileInfo = new FileInfo(filename);
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Name comes from the shortcut file, while FullName is overridden to the target path,
        /// which is what the selection properties return.
        /// </summary>
        private class FileLinkRow : FileRowBase {
            private string target;
            private bool isLinkDirectory;
            private bool readExists;

            public FileLinkRow(string filename, string target) : base(filename) {
                this.target = target;

                this.isLinkDirectory = Directory.Exists(target);
            }

            public override string FullName {
                get { return target; }
            }

            /// <summary>
            /// The first read re-checks the target on disk and caches the answer; later reads
            /// return the cached value.
            /// </summary>
            public bool IsLinkDirectory {
                get {
                    if (!readExists) {
                        readExists = true;

                        try {
                            isLinkDirectory = Directory.Exists(target);
                        } catch (Exception) { // invalid link
                        }
                    }
                    return isLinkDirectory;
                }
            }

            /// <summary>
            /// Drops the extension, so "Data.lnk" is shown as "Data".
            /// </summary>
            protected override string ReadName(string filename) {
                try {
                    return Path.GetFileNameWithoutExtension(filename);
                } catch (Exception) {
                }
                return "";
            }
        }

        private class FileRow : FileRowBase {
            public FileRow(string filename) : base(filename) {
            }
        }

        /// <summary>
        /// Orders rows by one column and breaks ties by name. It is used only to sort each group
        /// inside CreateRowData.
        /// </summary>
        private class ListRowBaseComparer : IComparer<ListRowBase> {
            public enum Columns {
                Name,
                Size,
                DateModified,
                DateCreated
            };

            private Columns column;
            private bool bAscend;

            /// <summary>
            /// Enum.Parse is case-sensitive here, so an unknown or null id throws. That exception
            /// is caught and null is returned, which makes CreateRowComparer use Default.
            /// </summary>
            public static ListRowBaseComparer Create(string columnId, bool bAscend) {
                try {
                    return new ListRowBaseComparer((Columns)Enum.Parse(typeof(Columns), columnId), bAscend);
                } catch {
                    return null;
                }
            }

            public static ListRowBaseComparer Default() {
                return new ListRowBaseComparer(Columns.Name, true);
            }

            /// <summary>
            /// Uses an exact, case-sensitive match against the enum names.
            /// </summary>
            public static bool IsValidColumn(string columnId) {
                foreach (Columns c in Enum.GetValues(typeof(Columns))) {
                    if (columnId.Equals(c.ToString())) {
                        return true;
                    }
                }
                return false;
            }


            /// <summary>
            /// Descending order is obtained by swapping the operands rather than negating the
            /// result.
            /// </summary>
            public int Compare(ListRowBase x, ListRowBase y) {
                if (Object.ReferenceEquals(x, y)) return 0;

                ListRowBase rowX = x;
                ListRowBase rowY = y;
                if (!bAscend) {
                    rowX = y;
                    rowY = x;
                }

                // This name comparison is overwritten by each case below; all four enum values
                // have a case.
                int iCompare = rowX.Name.ToLower().CompareTo(rowY.Name.ToLower());
                switch (column) {
                    case Columns.Name: // all cases default to sorting by name
                        iCompare = rowX.Name.ToLower().CompareTo(rowY.Name.ToLower());
                        break;
                    case Columns.Size:
                        // double.CompareTo ranks NaN below every number, so rows with unreadable
                        // sizes sort first when ascending.
                        iCompare = rowX.SizeKilobytes.CompareTo(rowY.SizeKilobytes);
                        break;
                    case Columns.DateModified: {
                            DateTime dt = rowX.DateModified;
                            iCompare = dt.CompareTo(rowY.DateModified);
                        }
                        break;
                    case Columns.DateCreated:
                        iCompare = rowX.DateCreated.CompareTo(rowY.DateCreated);
                        break;
                }
                // Ties on the chosen column fall back to a case-insensitive name comparison. For
                // example, two 4 KB files "b.txt" and "A.txt" sort as "A.txt" first when
                // ascending.
                if (iCompare == 0) {
                    iCompare = rowX.Name.ToLower().CompareTo(rowY.Name.ToLower());
                }
                // The hash tie-break uses the unswapped x and y, so it does not reverse with the
                // sort direction.
                if (iCompare == 0) {
                    iCompare = x.GetHashCode().CompareTo(y.GetHashCode());
                }
                // Distinct rows never compare as equal: when names and hashes all match, -1 is
                // returned.
                if (iCompare == 0) {
                    iCompare = -1;
                }

                return iCompare;
            }

            private ListRowBaseComparer(Columns column, bool bAscend) {
                this.column = column;
                this.bAscend = bAscend;
            }
        }
    }
}
