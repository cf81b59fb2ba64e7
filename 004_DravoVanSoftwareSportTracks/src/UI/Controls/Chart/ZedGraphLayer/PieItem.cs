using System.Drawing;
using System.Globalization;
using ZedGraph;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// Pie slice whose value label is made by PieValueString, so a subclass can show the value in
    /// its own units; the legend keeps the slice's name.
    /// </summary>
    public class PieItem : ZedGraph.PieItem
    {
        public PieItem(double pieValue, string label)
            : base(pieValue, label)
        {
        }

        /// <summary>
        /// The text of the slice's value label.
        /// </summary>
        protected virtual string PieValueString(double value, NumberFormatInfo labelFormat)
        {
            return value.ToString("F", labelFormat);
        }

        public override void Draw(Graphics g, GraphPane pane, int pos, float scaleFactor)
        {
            if (LabelType != PieLabelType.Value)
            {
                base.Draw(g, pane, pos, scaleFactor);
                return;
            }

            // The slice label shows the Label text when the type is Name: draw with the value
            // text there, then give the name back for the legend.
            NumberFormatInfo labelFormat = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            labelFormat.NumberDecimalDigits = ValueDecimalDigits;
            string name = Label.Text;
            Label.Text = PieValueString(Value, labelFormat);
            LabelType = PieLabelType.Name;
            try
            {
                base.Draw(g, pane, pos, scaleFactor);
            }
            finally
            {
                LabelType = PieLabelType.Value;
                Label.Text = name;
            }
        }
    }
}
