using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
   /// <summary>
   /// Ensure ContextMenuStrip items are viewed with contiguous margin that doesn't scale with the text size (as is default behavior)
   /// </summary>
   internal class STContextMenu : ContextMenuStrip
   {
      public STContextMenu(ITheme theme)
      {
         ShowCheckMargin = false;
         Renderer = new ThemedContextMenuStripRenderer(theme);
      }

      protected override void OnItemAdded(ToolStripItemEventArgs e)
      {
         // Every added item gets zero padding so row spacing stays fixed instead of growing with
         // the text size.
         e.Item.Padding = new Padding(0);
      }
   }
}
