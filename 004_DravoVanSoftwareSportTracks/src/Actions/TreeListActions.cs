/*
 * Wraps a tree list's copy-as-text command in an action that a menu item can run, so clicking the
 * item copies the list's text to the clipboard.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Actions
{
    class TreeListActions
    {
        public class CopyTextToClipboard : ActionBase {
            TreeList list;

            /// <summary>
            /// The item's click is wired to the private InvokeRun of a new action bound to this
            /// list.
            /// </summary>
            public static ToolStripMenuItem MenuItem(TreeList list) {
                CopyTextToClipboard action = new CopyTextToClipboard(list);
                return new ToolStripMenuItem(action.Title, action.Image, new EventHandler(action.InvokeRun));
            }

            private CopyTextToClipboard(TreeList list){
                this.list = list;
            }

            private void InvokeRun(object sender, EventArgs e) {
                // A menu click has no area to pass, so Rectangle.Empty is given; Run ignores its
                // rectangle.
                Run(Rectangle.Empty);
            }

            public override string Title { get { return CommonResources.Text.ActionCopy; } }
            public override Image Image { get { return CommonResources.Images.DocumentCopy16; } }

            /// <summary>
            /// The tab separator places column values tab-separated in the copied text.
            /// </summary>
            public override void Run(Rectangle rect) {
                // Run the clipboard action.
                list.CopyTextToClipboard(true, "\t");
            }
        }
    }
}
