/*
 * Edits one part of an activity filter that matches category paths, either as typed text or
 * through a checkbox tree. Typed text is parsed into tokens and becomes a TextFilter on
 * SearchField; empty text removes the part. The combo button builds a tree of the logbook's
 * categories, limited to those related to the application's selected category filter. It
 * pre-checks the categories whose full path appears as a quoted token, and turns the user's
 * checked nodes back into quoted path tokens.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Preferences;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;
using DravoVanSoftware.SportTracks.Properties;

#endregion

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    public class CategoryFilterPartControl : TextBoxFilterPartControl
    {
        public CategoryFilterPartControl()
        {
        }

        protected override bool HasComboButton
        {
            get { return true; }
        }

        protected override bool IsValidFilterPart(IActivityFilterPart part)
        {
            // Only a null part or a TextFilter is accepted, and the base class checks must pass as
            // well.
            return (part == null || part is TextFilter) && base.IsValidFilterPart(part);
        }

        protected override void OnTextBoxTextChanged(object sender, EventArgs e)
        {
            // Skips edits made while the control refreshes itself or while there are no criteria
            // to edit.
            if (RefreshingControl || !HasFilterCriteria) return;

            IList<Token> tokens = ActivityFilterCriteria.ParseTextToTokens(TextBox.Text);
            ReplaceFilterPart(tokens.Count > 0 ? new TextFilter(SearchField, tokens) : null);
        }

        protected override void OnTextBoxButtonClick(object sender, EventArgs e)
        {
            if (Logbook == null) return;

            TextFilter textFilter = FilterPart as TextFilter;
            IList<Token> tokens = (textFilter != null) ? textFilter.Tokens : new Token[] { };
            IList<string> selectedCategories = new List<string>();
            foreach (Token token in tokens)
            {
                // Only quoted tokens count as category selections, so unquoted words the user
                // typed are not pre-checked.
                if (token.Quoted)
                    selectedCategories.Add(token.Text);
            }

            IList<TreeListNode> unsortedItems = new List<TreeListNode>();
            IList<TreeListNode> checkedItems = new List<TreeListNode>();
            AddActivityCategories(Logbook.ActivityCategories, selectedCategories, unsortedItems, checkedItems);

            // sortedItems is a copy of the top-level nodes in their original order.
            IList<TreeListNode> sortedItems = new List<TreeListNode>();
            foreach (TreeListNode x in unsortedItems)
            {
                sortedItems.Add(x);
            }

            SelectFromCheckboxTree(Theme, TextBox, unsortedItems, checkedItems, sortedItems, delegate(IList<TreeListNode> selectedChecked)
            {
                // The refresh shows the newly built tokens in the text box.
                ReplaceFilterPart(BuildFilterPart(selectedChecked));
                RefreshControls();
            }
            );
        }

        private IActivityFilterPart BuildFilterPart(IList<TreeListNode> checkedItems)
        {
            // With nothing checked, the filter part is removed.
            if (checkedItems.Count == 0)
                return null;

            IList<Token> tokens = new List<Token>();
            foreach (TreeListNode node in checkedItems)
            {
                // Each token is quoted, so reopening the tree pre-checks the same categories.
                tokens.Add(new Token(ActivityCategory.FullCategoryPath((IActivityCategory)node.Element), true));
            }
            return new TextFilter(SearchField, tokens);
        }

        private void AddActivityCategories(IEnumerable<IActivityCategory> categories, IList<string> selectedCategories, IList<TreeListNode> items, IList<TreeListNode> checkedNodes)
        {
            // When there is no application instance, there is no filter and every category is
            // offered.
            IActivityCategory filter = (Application.Instance != null) ? Application.Instance.DisplayOptions.SelectedCategoryFilter : null;
            AddActivityCategories(filter, null, categories, selectedCategories, items, checkedNodes);
        }

        private void AddActivityCategories(IActivityCategory filter, TreeListNode parent, IEnumerable<IActivityCategory> categories, IList<string> selectedCategories, IList<TreeListNode> items, IList<TreeListNode> checkedNodes)
        {
            foreach (IActivityCategory category in categories)
            {
                // A category is kept when it and the filter are related by IsDecendant in either
                // direction. When a category is excluded, its whole subtree is skipped.
                if ((filter == null) || (ActivityCategory.IsDecendant(filter, category)) || (ActivityCategory.IsDecendant(category, filter)))
                {
                    string path = ActivityCategory.FullCategoryPath(category);
                    TreeListNode node = new TreeListNode(parent, category);
                    items.Add(node);

                    // Categories are matched by full path string, not by object.
                    if (selectedCategories.Contains(path))
                        checkedNodes.Add(node);

                    if (category.SubCategories.Count > 0)
                        AddActivityCategories(filter, node, category.SubCategories, selectedCategories, node.Children, checkedNodes);
                }
            }
        }
    }
}
