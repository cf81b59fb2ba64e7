using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;

namespace DravoVanSoftware.SportTracks.UI
{
    /// <summary>
    /// Utilities which build and search objects of type TreeListNode.
    /// </summary>
    internal class TreeListUtils
    {
        /// <summary>
        /// Using the specified list of strings, build a set of hierarchical nodes for a tree list.
        /// </summary>
        /// <param name="items">the list of strings</param>
        /// <param name="separator">the separator used to break up a string into nodes at different levels</param>
        public static IList<TreeListNode> BuildHierarchyNodes(IList<string> items, char separator)
        {
            // Note: using SortedDictionary to auto-sort all items
            SortedDictionary<string, string> itemsSorted = new SortedDictionary<string, string>();
            // Duplicate input strings collapse to one key, so repeated paths never produce
            // duplicate nodes; a null item makes the dictionary throw.
            foreach (string item in items)
            {
                if (!itemsSorted.ContainsKey(item))
                {
                    itemsSorted.Add(item, item);
                }
            }

            IList<TreeListNode> nodes = new List<TreeListNode>();
            // Keys come back in ordinal-comparer order, so sibling nodes are added in sorted order
            // and each parent is created before any of its deeper paths.
            foreach (string item in itemsSorted.Keys)
            {
                IList<string> itemParts = GetItemParts(item, separator);
                // A string made only of separators and whitespace yields no parts and adds no
                // node.
                if (itemParts.Count > 0)
                {
                    AddNode(null, nodes, itemParts, 0);
                }
            }
            return nodes;
        }

        /// <summary>
        /// Find the node that corresponds to the specified item/path.
        /// </summary>
        /// <param name="nodes">the set of nodes to search</param>
        /// <param name="item">the item or path of node to find</param>
        /// <param name="separator">the separator used to break up a path into nodes at different levels</param>
        public static TreeListNode FindHierarchyNode(IList<TreeListNode> nodes, string item, char separator)
        {
            // The search path is split and trimmed the same way as when building, so "A / B" finds
            // the node built from "A/B".
            IList<string> itemParts = GetItemParts(item, separator);
            if (itemParts.Count > 0)
            {
                return FindHierarchyNode(nodes, itemParts, 0);
            }
            // An empty path or one made only of separators matches nothing.
            return null;
        }

        /// <summary>
        /// Find the set of nodes that correspond to the specified set of items/paths.
        /// </summary>
        /// <param name="nodes">the set of nodes to search</param>
        /// <param name="items">the set of items or paths to find</param>
        /// <param name="separator">the character used to separate items/parts of a path of node to find</param>
        public static IList<TreeListNode> FindHierarchyNodes(IList<TreeListNode> nodes, IList<string> items, char separator)
        {
            IList<TreeListNode> foundNodes = new List<TreeListNode>();
            foreach (string item in items)
            {
                // Paths that match no node are dropped, so the result can be shorter than the
                // input and keeps the input order.
                TreeListNode node = FindHierarchyNode(nodes, item, separator);
                if (node != null)
                {
                    foundNodes.Add(node);
                }
            }
            return foundNodes;
        }

        /// <summary>
        /// For the specified node, return a string that represents the node's 'path' through
        /// it's hierarchy.  The path is a string representation of the names of all of the nodes
        /// along the path (back up to the top-level node), with each of the names separated by
        /// the specified separator.
        /// </summary>
        /// <param name="node">the node</param>
        /// <param name="separator">the separator used to separate parts of the returned string</param>
        public static string HierarchyString(TreeListNode node, string separator)
        {
            string itemString = "";
            while (node != null)
            {
                // The first pass sets the leaf name without a separator; each parent found while
                // walking upward is then prepended.
                if (itemString.Length > 0)
                {
                    itemString = node.Element.ToString() + separator + itemString;
                }
                else
                {
                    itemString = node.Element.ToString();
                }

                // Stops after the top-level node, whose Parent is null because BuildHierarchyNodes
                // creates top-level nodes with a null parent.
                node = (TreeListNode)node.Parent;
            }
            return itemString;
        }

        /// <summary>
        /// Get an array of parts using the specified character as a separator.
        /// </summary>
        /// <param name="item">the string</param>
        /// <param name="separator">the character used to break up the string item into separate parts</param>
        private static IList<string> GetItemParts(string item, char separator)
        {
            IList<string> itemParts = new List<string>();

            // Break item into its parts (based on separator); trim whitespace from start/end of each part
            string[] itemPartsArray = item.Split(separator);
            foreach (string itemPart in itemPartsArray)
            {
                string itemPartTrimmed = itemPart.Trim();
                if (itemPartTrimmed.Length > 0)
                {
                    itemParts.Add(itemPartTrimmed);
                }
            }
                
            return itemParts;
        }

        /// <summary>
        /// Add the specified part node to the specified node list (if it doesn't already exist).
        /// </summary>
        /// <param name="nodeParent">the parent node to add into (null if none)</param>
        /// <param name="nodes">the node list to add to</param>
        /// <param name="itemParts">the list of item parts (comprising the item's 'path')</param>
        /// <param name="partNum">the current item node part to add (an index into the itemParts list)</param>
        private static void AddNode(TreeListNode nodeParent, IList<TreeListNode> nodes, IList<string> itemParts, int partNum)
        {
            // Find existing node matching part
            TreeListNode node = null;
            // Matching compares the element to the part string exactly, so nodes differing only in
            // case stay separate.
            foreach (TreeListNode nodeCurrent in nodes)
            {
                if (nodeCurrent.Element.Equals(itemParts[partNum]))
                {
                    node = nodeCurrent;
                    break;
                }
            }

            // If no existing node, create new node
            if (node == null)
            {
                // The node is given its parent here, so HierarchyString can later walk back up to
                // the top-level node.
                node = new TreeListNode(nodeParent, itemParts[partNum]);
                nodes.Add(node);
            }

            // Continue to add next part/node (recursively)
            if (partNum < itemParts.Count - 1)
            {
                AddNode(node, node.Children, itemParts, partNum + 1);
            }
        }

        /// <summary>
        /// Find the node that corresponds to the specified set of part names (which together comprise
        /// and 'item path' or 'hierarchy string' for a node).
        /// </summary>
        /// <param name="nodes">the set of nodes to search</param>
        /// <param name="itemParts">the set of item parts of a node to find</param>
        /// <param name="partNum">the current item part number to check</param>
        private static TreeListNode FindHierarchyNode(IList<TreeListNode> nodes, IList<string> itemParts, int partNum)
        {
            foreach (TreeListNode node in nodes)
            {
                // Only the first sibling with a matching name is followed; if a deeper part fails
                // there, null is returned without trying other siblings.
                if (node.Element.Equals(itemParts[partNum]))
                {
                    // A path shorter than the full depth returns the intermediate node, not a
                    // leaf.
                    return partNum < itemParts.Count - 1 ? FindHierarchyNode(node.Children, itemParts, partNum + 1) : node;
                }
            }
            return null;
        }
    }
}
