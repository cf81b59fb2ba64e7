using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A popup with the folders of this machine as a tree, loaded as they are expanded. A
    /// double click or Enter on a folder raises ItemSelected with its path and closes.
    /// </summary>
    public class DirectoryTreePopup : PopupFormBase
    {
        public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);

        public class ItemSelectedEventArgs : EventArgs
        {
            private readonly string path;

            public ItemSelectedEventArgs(string path)
            {
                this.path = path;
            }

            public string Path
            {
                get { return path; }
            }
        }

        /// <summary>
        /// A tree of folders; each node's Tag is its full path.
        /// </summary>
        public class DirectoryTree : TreeView
        {
            private const string Placeholder = "...";

            public DirectoryTree()
            {
                HideSelection = false;
                foreach (string root in RootPaths())
                {
                    Nodes.Add(CreateNode(root, root));
                }
            }

            /// <summary>Expands the folders along each path given.</summary>
            public string[] ExpandedPaths
            {
                set
                {
                    if (value == null)
                    {
                        return;
                    }
                    foreach (string path in value)
                    {
                        TreeNode node = FindNode(path);
                        if (node != null)
                        {
                            node.Expand();
                        }
                    }
                }
            }

            /// <summary>The path of the selected folder, or null.</summary>
            public string SelectedPath
            {
                get { return SelectedNode != null ? (string)SelectedNode.Tag : null; }
                set
                {
                    TreeNode node = FindNode(value);
                    if (node != null)
                    {
                        SelectedNode = node;
                        node.EnsureVisible();
                    }
                }
            }

            private static IEnumerable<string> RootPaths()
            {
                if (Path.DirectorySeparatorChar == '/')
                {
                    return new[] { "/" };
                }
                List<string> roots = new List<string>();
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    roots.Add(drive.Name);
                }
                return roots;
            }

            private static TreeNode CreateNode(string text, string path)
            {
                TreeNode node = new TreeNode(text);
                node.Tag = path;
                node.Nodes.Add(Placeholder);
                return node;
            }

            private static void LoadChildren(TreeNode node)
            {
                if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null)
                {
                    return;
                }
                node.Nodes.Clear();
                try
                {
                    string[] folders = Directory.GetDirectories((string)node.Tag);
                    Array.Sort(folders, StringComparer.CurrentCultureIgnoreCase);
                    foreach (string folder in folders)
                    {
                        node.Nodes.Add(CreateNode(System.IO.Path.GetFileName(folder), folder));
                    }
                }
                catch (Exception)
                {
                    // Folders that cannot be read show no children.
                }
            }

            protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
            {
                LoadChildren(e.Node);
                base.OnBeforeExpand(e);
            }

            /// <summary>The node of a path, loading the folders on the way; null when not found.</summary>
            private TreeNode FindNode(string path)
            {
                if (string.IsNullOrEmpty(path))
                {
                    return null;
                }
                string full;
                try
                {
                    full = System.IO.Path.GetFullPath(path).TrimEnd(System.IO.Path.DirectorySeparatorChar);
                }
                catch (Exception)
                {
                    return null;
                }
                TreeNodeCollection nodes = Nodes;
                TreeNode found = null;
                while (true)
                {
                    TreeNode next = null;
                    foreach (TreeNode node in nodes)
                    {
                        string nodePath = ((string)node.Tag).TrimEnd(System.IO.Path.DirectorySeparatorChar);
                        if (string.Equals(nodePath, full, StringComparison.OrdinalIgnoreCase))
                        {
                            return node;
                        }
                        if (full.StartsWith(nodePath + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) || nodePath.Length == 0)
                        {
                            next = node;
                            break;
                        }
                    }
                    if (next == null)
                    {
                        return found;
                    }
                    found = next;
                    LoadChildren(next);
                    nodes = next.Nodes;
                }
            }
        }

        private readonly DirectoryTree tree;

        public DirectoryTreePopup()
        {
            tree = new DirectoryTree();
            tree.Dock = DockStyle.Fill;
            tree.BorderStyle = BorderStyle.None;
            tree.NodeMouseDoubleClick += delegate(object sender, TreeNodeMouseClickEventArgs e) { SelectPath((string)e.Node.Tag); };
            tree.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter && tree.SelectedNode != null)
                {
                    e.Handled = true;
                    SelectPath(tree.SelectedPath);
                }
            };
            Padding = new Padding(1);
            BackColor = ControlBorder.Border;
            Controls.Add(tree);
            Size = new Size(250, 240);
        }

        public event ItemSelectedEventHandler ItemSelected;

        public DirectoryTree Tree
        {
            get { return tree; }
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            if (visualTheme == null)
            {
                return;
            }
            BackColor = visualTheme.Border;
            tree.BackColor = visualTheme.Window;
            tree.ForeColor = visualTheme.ControlText;
        }

        protected override void RefreshPopupSelection()
        {
            tree.Focus();
            if (tree.SelectedNode != null)
            {
                tree.SelectedNode.EnsureVisible();
            }
        }

        private void SelectPath(string path)
        {
            if (ItemSelected != null)
            {
                ItemSelected(this, new ItemSelectedEventArgs(path));
            }
            ClosePopup();
        }
    }
}
