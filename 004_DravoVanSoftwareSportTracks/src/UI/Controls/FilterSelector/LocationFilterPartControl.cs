using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Data;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    /// <summary>
    /// Location filter editor; free text is parsed into tokens, and the combo button opens a
    /// checkbox tree of the logbook's locations.
    /// </summary>
    public class LocationFilterPartControl : TextBoxFilterPartControl
    {
        public LocationFilterPartControl()
        {
        }

        protected override bool HasComboButton
        {
            get { return true; }
        }

        protected override bool IsValidFilterPart(IActivityFilterPart part)
        {
            return (part == null || part is TextFilter) && base.IsValidFilterPart(part);
        }

        protected override void OnTextBoxTextChanged(object sender, System.EventArgs e)
        {
            // Text set by the control itself during a refresh must not rebuild the filter part.
            if (RefreshingControl || !HasFilterCriteria) return;

            IList<Token> tokens = ParseTextToTokens(TextBox.Text);
            // Empty text removes the filter part instead of leaving an empty filter.
            ReplaceFilterPart(tokens.Count > 0 ? new TextFilter(this.SearchField, tokens) : null);
        }

        protected override void OnTextBoxButtonClick(object sender, System.EventArgs e)
        {
            if (Logbook == null) return;

            TextFilter textFilter = FilterPart as TextFilter;
            IList<Token> tokens = textFilter != null ? textFilter.Tokens : new Token[0];

            IList<string> locations = Data.Activity.Locations(Logbook.Activities);
            char hierarchySeparator = ':';
            // Locations are split on ':' into a tree, so each colon level becomes a child node.
            IList<TreeListNode> locationNodes = TreeListUtils.BuildHierarchyNodes(locations, hierarchySeparator);

            // Make a list of selected nodes.
            IList<string> matchItems = new List<string>();
            foreach (Token token in tokens)
            {
                // We only want to check quoted tokens since they would have been inserted by the tree's ToString().
                if (!token.Quoted) continue;
                matchItems.Add(token.Text);
            }

            IList<TreeListNode> checkedNodes = TreeListUtils.FindHierarchyNodes(locationNodes, matchItems, hierarchySeparator);

            // Give the users a Tree with Checkboxes on which they can select multiple locations from.
            SelectFromCheckboxTree(Theme, TextBox, locationNodes, checkedNodes, null, delegate(IList<TreeListNode> selectedChecked)
            {
                ReplaceFilterPart(BuildFilterPart(selectedChecked, hierarchySeparator));
                RefreshControls();
            });
        }


        /// <summary>
        /// Construct the filter part from the list of tree nodes.
        /// </summary>
        private IActivityFilterPart BuildFilterPart(IList<TreeListNode> checkedItems, char hierarchySeparator)
        {
            // Nothing checked removes the filter part.
            if (checkedItems.Count == 0) return null;

            // Convert to text and quote to preserve the hierarchy and spaces.
            IList<Token> tokens = new List<Token>();
            foreach (TreeListNode node in checkedItems)
            {
                // Paths are joined with ": " and marked quoted, so the button handler can find
                // them again among the tokens.
                tokens.Add(new Token(TreeListUtils.HierarchyString(node, hierarchySeparator.ToString() + " "), true));
            }

            return new TextFilter(SearchField, tokens);
        }
    }
}
