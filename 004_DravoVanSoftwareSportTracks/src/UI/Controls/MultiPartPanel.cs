/*
 * Hosts one to four docked child panels by nesting SplitContainers according to the chosen layout.
 * Changing PanelStyle disposes every child control, rebuilds the splitters for the new layout and
 * raises PanelStyleChanged. Any content placed in the old panels is therefore gone and must be
 * added again to the panels returned by Panels. Panels lists the leaf panels of the current layout
 * in reading order, and PanelPartImage maps each layout to an icon.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    /// <summary>
    /// A panel with configurable splitters.
    /// </summary>
    public class MultiPartPanel : Panel
    {
        /// <summary>
        /// Configurable layouts
        /// </summary>
        public enum PanelStyles
        {
            One,
            TwoHorizontal,
            TwoVertical,
            ThreeHorizontal,
            ThreeBottomHorizontal,
            ThreeTopHorizontal,
            Four
        }

        /// <summary>
        /// PanelStyle property changed.
        /// </summary>
        public event EventHandler PanelStyleChanged;

        /// <summary>
        /// Starts at One, the first enum value, so the constructor builds no splitters and the
        /// panel itself is the only part.
        /// </summary>
        PanelStyles panelStyle;
        /// <summary>
        /// Each field is null when the current layout does not use that splitter; child2Splitter
        /// exists only for Four.
        /// </summary>
        SplitContainer topSplitter, child1Splitter, child2Splitter;

        /// <summary>
        /// Constructor
        /// </summary>
        public MultiPartPanel()
        {
            SuspendLayout();
            RefreshPanelControls();
            ResumeLayout(true);
        }

        /// <summary>
        /// The layout style of the panel.
        /// </summary>
        public PanelStyles PanelStyle
        {
            get
            {
                return panelStyle;
            }

            set
            {
                // Setting the current style again skips the rebuild, so existing content is kept
                // and the event is not raised.
                if (panelStyle == value)
                {
                    return;
                }

                panelStyle = value;
                SuspendLayout();
                RefreshPanelControls();
                // The event fires while layout is still suspended, so handlers can fill the new
                // panels before the single layout pass at ResumeLayout.
                if (PanelStyleChanged != null)
                {
                    PanelStyleChanged(this, new EventArgs());
                }
                ResumeLayout(true);
            }
        }

        /// <summary>
        /// The main top-level splitter.
        /// </summary>
        public SplitContainer TopSplitter
        {
            get
            {
                return topSplitter;
            }
        }

        /// <summary>
        /// The first child splitter, inside TopSplitter if it exists.
        /// </summary>
        public SplitContainer Child1Splitter
        {
            get
            {
                return child1Splitter;
            }
        }

        /// <summary>
        /// The second child splitter, inside TopSplitter.Panel2 if it exists.
        /// </summary>
        public SplitContainer Child2Splitter
        {
            get
            {
                return child2Splitter;
            }
        }

        /// <summary>
        /// The current panels, from left to right and then top to bottom
        /// </summary>
        public IList<Panel> Panels
        {
            get
            {
                IList<Panel> panels = new List<Panel>();

                switch (panelStyle)
                {
                    case PanelStyles.One:
                        // With a single part, the panel itself is the container rather than a
                        // splitter panel.
                        panels.Add(this);
                        break;
                    case PanelStyles.TwoHorizontal:
                    case PanelStyles.TwoVertical:
                        panels.Add(topSplitter.Panel1);
                        panels.Add(topSplitter.Panel2);
                        break;
                    // ThreeHorizontal is three side-by-side columns: the left one from the top
                    // splitter, the other two from the child splitter nested in its right panel.
                    case PanelStyles.ThreeHorizontal:
                        panels.Add(topSplitter.Panel1);
                        panels.Add(child1Splitter.Panel1);
                        panels.Add(child1Splitter.Panel2);
                        break;
                    // ThreeBottomHorizontal stacks a full-width top panel over a bottom row split
                    // in two, so the top splitter's first panel comes first.
                    case PanelStyles.ThreeBottomHorizontal:
                        panels.Add(topSplitter.Panel1);
                        panels.Add(child1Splitter.Panel1);
                        panels.Add(child1Splitter.Panel2);
                        break;
                    // ThreeTopHorizontal is the mirror case: two panels side by side on top, then
                    // the full-width bottom panel last.
                    case PanelStyles.ThreeTopHorizontal:
                        panels.Add(child1Splitter.Panel1);
                        panels.Add(child1Splitter.Panel2);
                        panels.Add(topSplitter.Panel2);
                        break;
                    // Four is a two-by-two grid, with the top row from child1Splitter and the
                    // bottom row from child2Splitter.
                    case PanelStyles.Four:
                        panels.Add(child1Splitter.Panel1);
                        panels.Add(child1Splitter.Panel2);
                        panels.Add(child2Splitter.Panel1);
                        panels.Add(child2Splitter.Panel2);
                        break;
                }

                return panels;
            }
        }

        /// <summary>
        /// The image used for a single part of the specified panel style.
        /// </summary>
        public static Image PanelPartImage(PanelStyles panelStyle)
        {
            switch (panelStyle)
            {
                case PanelStyles.TwoHorizontal:
                    return Resources.Image_24_MultiPanel_2Horizontal;
                case PanelStyles.TwoVertical:
                    return Resources.Image_24_MultiPanel_2Vertical;
                case PanelStyles.ThreeHorizontal:
                    return Resources.Image_24_MultiPanel_3Horizontal;
                case PanelStyles.ThreeTopHorizontal:
                    return Resources.Image_24_MultiPanel_3TopHorizontal;
                case PanelStyles.ThreeBottomHorizontal:
                    return Resources.Image_24_MultiPanel_3BottomHorizontal;
                case PanelStyles.Four:
                    return Resources.Image_24_MultiPanel_4;
            }

            // One, and any value not listed above, falls back to the single-panel image.
            return Resources.Image_24_MultiPanel_1;
        }

        private void RefreshPanelControls()
        {
            // Clear all controls
            while (Controls.Count > 0)
            {
                // Always takes the first control, so the index stays valid while the collection
                // shrinks. Disposing a container also disposes the controls inside it.
                Control control = Controls[0];
                Controls.RemoveAt(0);
                control.Dispose();
            }

            // Cleared so that layouts without a given splitter do not expose disposed containers
            // through the getters.
            topSplitter = null;
            child1Splitter = null;
            child2Splitter = null;

            // Vertical orientation puts the two panels side by side and Horizontal stacks them.
            // The style names describe how the parts are arranged, which is why TwoHorizontal uses
            // Vertical.
            switch (panelStyle)
            {
                case PanelStyles.TwoHorizontal:
                case PanelStyles.ThreeHorizontal:
                    topSplitter = CreateSplitter(this, Orientation.Vertical);
                    break;
                case PanelStyles.TwoVertical:
                case PanelStyles.ThreeBottomHorizontal:
                case PanelStyles.ThreeTopHorizontal:
                case PanelStyles.Four:
                    topSplitter = CreateSplitter(this, Orientation.Horizontal);
                    break;
            }

            // Child splitters are placed inside a panel of the top splitter, so this step must
            // follow the first switch. One and the two-part styles need no child splitter.
            switch (PanelStyle)
            {
                case PanelStyles.ThreeHorizontal:
                    child1Splitter = CreateSplitter(topSplitter.Panel2, Orientation.Vertical);
                    break;
                case PanelStyles.ThreeBottomHorizontal:
                    child1Splitter = CreateSplitter(topSplitter.Panel2, Orientation.Vertical);
                    break;
                case PanelStyles.ThreeTopHorizontal:
                    child1Splitter = CreateSplitter(topSplitter.Panel1, Orientation.Vertical);
                    break;
                case PanelStyles.Four:
                    child1Splitter = CreateSplitter(topSplitter.Panel1, Orientation.Vertical);
                    child2Splitter = CreateSplitter(topSplitter.Panel2, Orientation.Vertical);
                    break;
            }
        }

        private SplitContainer CreateSplitter(Control parent, Orientation orientation)
        {
            SplitContainer splitter = new SplitContainer();
            // Fill docking makes each splitter occupy its whole parent, which is what lets the
            // nesting form columns, rows or a grid.
            splitter.Dock = DockStyle.Fill;
            splitter.SplitterWidth = 3;

            // Allow either panel to collapse completely
            splitter.Panel1MinSize = 0;
            splitter.Panel2MinSize = 0;

            splitter.Orientation = orientation;
            // Every parent here is empty, either the cleared panel or a freshly created splitter
            // panel, so the new splitter is its only child.
            parent.Controls.Add(splitter);

            return splitter;
        }
    }
}
