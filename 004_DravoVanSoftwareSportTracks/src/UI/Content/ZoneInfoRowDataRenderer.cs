/*
 * Styles zone rows in a tree list, where a row counts as a total row when it is a ZoneInfo whose
 * TotalInfo is itself. Total rows get a bold font. The row just before a total row gets a bold
 * border, which marks the start of the next level.
 */
using System.Drawing;
using System.Collections;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.UI.Content
{
    /// <summary>
    /// Draw rows that are the start of the next level of information as bold
    /// </summary>
    class ZoneInfoRowDataRenderer : DefaultRowDataRenderer
    {
        public ZoneInfoRowDataRenderer(TreeList tree) : base(tree) { }

        protected override RowDecoration GetRowDecoration(object element)
        {
            if (IsNextTotalRow(element))
                return RowDecoration.BoldBorder;
            else
                return RowDecoration.None;
        }

        protected override FontStyle GetCellFontStyle(object element, Column column)
        {
            if (IsTotalRow(element)) return FontStyle.Bold;
            return FontStyle.Regular;
        }

        private bool IsNextTotalRow(object element)
        {
            if (Tree.RowData is IList)
            {
                IList list = (IList)Tree.RowData;
                // An element not found in the list gives -1, so the first row is tested in that
                // case. The last row has no next row and returns false.
                int index = list.IndexOf(element);
                if (index < (list.Count-1))
                {
                    object nextElement = list[index + 1];
                    return (nextElement is ZoneInfo) && ((ZoneInfo)nextElement).TotalInfo == nextElement;
                }
            }
            return false;
        }

        private bool IsTotalRow(object element)
        {
            return (element is ZoneInfo) && ((ZoneInfo)element).TotalInfo == element;
        }
    }
}
