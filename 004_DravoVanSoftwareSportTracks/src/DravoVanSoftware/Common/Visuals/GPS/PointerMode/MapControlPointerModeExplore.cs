/*
 * Explore pointer mode for the map control. It supplies the hand cursors while the user presses,
 * moves or releases the mouse, but only when the control has no highlighted object. When something
 * is highlighted, each handler leaves the cursor null. All three handlers return false.
 */
using System;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals.Fitness.GPS;

namespace DravoVanSoftware.Common.Visuals.GPS.PointerMode
{
    internal class MapControlPointerModeExplore : MapControlPointerModeBase, IMapControlPointerMode
    {
        internal MapControlPointerModeExplore(MapControl control) :
            base(control, "Visuals_MapControl_PointerMode_Explore_Text", DravoVanSoftware.SportTracks.Properties.Resources.Image_16_MapPointerExplore) { }

        #region IMapControlPointerMode Members

        /// <summary>
        /// A new Guid is parsed from the same fixed string on each call, so every read yields an
        /// equal value.
        /// </summary>
        public Guid Id { get { return new Guid("ae75d9a2-1c36-4563-be08-b8a846f3467a"); } }

        /// <summary>
        /// Pressing gives the closed-hand cursor, while release and move give the open hand, so the
        /// cursor changes between dragging and idle.
        /// </summary>
        public override bool OnMouseDown(MouseEventArgs e, IMapDrawContext drawContext, IMapControlObject hit, out Cursor cursor)
        {
            if (control.Highlight == null)
                cursor = control.CursorHandClose;
            else
                cursor = null;
            return false;
        }

        public override bool OnMouseUp(MouseEventArgs e, IMapDrawContext drawContext, out Cursor cursor)
        {
            if (control.Highlight == null)
                cursor = control.CursorHandOpen;
            else
                cursor = null;
            return false;
        }

        public override bool OnMouseMove(MouseEventArgs e, IMapDrawContext drawContext, out Cursor cursor)
        {
            if (control.Highlight == null)
                cursor = control.CursorHandOpen;
            else
                cursor = null;
            return false;
        }

        #endregion
    }
}
