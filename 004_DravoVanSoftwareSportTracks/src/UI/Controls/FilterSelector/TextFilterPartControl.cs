/*
 * A text box filter part that turns the typed text into a TextFilter on the search field. It
 * removes the part when the text yields no tokens.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
    public class TextFilterPartControl : TextBoxFilterPartControl
    {
        protected override bool IsValidFilterPart(IActivityFilterPart part)
        {
            return (part == null || part is TextFilter) && base.IsValidFilterPart(part);
        }

        protected override void OnTextBoxTextChanged(object sender, EventArgs e)
        {
            // Ignores edits made while the control refreshes itself, or when no filter criteria
            // are attached.
            if (RefreshingControl || !HasFilterCriteria)
                return;

            IList<Token> textTokens = ParseTextToTokens(TextBox.Text);
            // Empty or blank text gives zero tokens, so null is passed and the part is removed.
            ReplaceFilterPart(textTokens.Count > 0 ? new TextFilter(SearchField, textTokens) : null);
        }
    }
}
