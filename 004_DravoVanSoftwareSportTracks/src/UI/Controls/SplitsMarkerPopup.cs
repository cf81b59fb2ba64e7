/*
 * Builds and shows a context menu for choosing either no lap marking or one split type, and
 * reports the choice through the SelectHandler callback. The check marks reflect the current
 * none/lapType state. The menu opens at the top-right corner of the given control.
 */
using System;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Controls {
	class SplitsMarkerPopup {
		public delegate void SelectHandler(bool none, ActivityLapsType lapType);
		
		public static void OpenPopup(ITheme theme, Control control, bool none, ActivityLapsType lapType, SelectHandler selectHandler) {
			ContextMenuStrip popup = new STContextMenu(theme);
			// Choosing "None" passes the caller's current lapType back unchanged, so only the none
			// flag changes.
			ToolStripMenuItem newItem = new ToolStripMenuItem(CommonResources.Text.LabelNone, null, new EventHandler(delegate(object sender, EventArgs e) { selectHandler(true, lapType); }));
            newItem.Checked = none;
			popup.Items.Add(newItem);
			popup.Items.Add(new ToolStripSeparator());
			foreach(ActivitySplit.SplitTypes splitType in Enum.GetValues(typeof(ActivitySplit.SplitTypes))) {
				popup.Items.Add(CreateSplitByItem(splitType, none, lapType, selectHandler));
				// Items are added in enum order, with a separator placed right after Kilometer to
				// group the types before it apart from those after.
				if(splitType==ActivitySplit.SplitTypes.Kilometer) {
					popup.Items.Add(new ToolStripSeparator());
				}
			}          
			// The point (control.Width, 0) is converted to screen coordinates, so the menu appears
			// at the control's right edge.
			popup.Show(control.PointToScreen(new System.Drawing.Point(control.Width, 0)));
		}
		
		private static ToolStripMenuItem CreateSplitByItem(ActivitySplit.SplitTypes splitType, bool none, ActivityLapsType lapType, SelectHandler selectHandler) {
			ToolStripMenuItem newItem = new ToolStripMenuItem(ActivitySplit.SplitText(splitType), null, new EventHandler(delegate(object sender, EventArgs e) { selectHandler(false, ActivitySplit.GetLapsType(splitType)); }));
			newItem.Tag = splitType;
			// At most one split item is checked, and none while "None" is active. The lap type is
			// mapped back to a split type for the comparison.
			newItem.Checked = !none && splitType == ActivitySplit.GetSplitType(lapType);
			return newItem;
		}
	}
}
