using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.UI;
using System.Drawing;

namespace DravoVanSoftware.SportTracks.Actions
{
    /// <summary>
    /// A type of action that performs the same function as a menu.
    /// </summary>
    internal abstract class ActionMenuAction : ActionBase
    {
        public ActionMenuAction()
        {
            // Starts disabled with a menu arrow; a subclass enables it from Refresh once it has
            // something to offer.
            HasMenuArrow = true;
            Enabled = false;
        }

        /// <summary>
        /// A menu over a fixed list of actions, which a subclass sets through Actions.
        /// </summary>
        public ActionMenuAction(DravoVanSoftware.Common.Visuals.Fitness.IApplication application)
            : this()
        {
        }
        
        /// <summary>
        /// True keeps the menu shown even when it has no actions to offer; otherwise an empty menu
        /// is left out.
        /// </summary>
        public bool AlwaysVisible
        {
            get { return alwaysVisible; }
            set { alwaysVisible = value; }
        }
        private bool alwaysVisible;

        public override bool Visible
        {
            get
            {
                IList<IAction> actions = Actions;
                return alwaysVisible || (actions != null && actions.Count > 0);
            }
        }

        public override void Run(Rectangle rectButton)
        {
            // Kept so a chosen item can be positioned relative to the button after the menu
            // closes.
            actionRect = rectButton;
            IList<IAction> actions = Actions;
            // With no actions, no menu opens and the click does nothing.
            if (actions != null && actions.Count > 0)
            {
                ContextMenuStrip contextMenu = new ContextMenuStrip();
                contextMenu.ShowImageMargin = false;
                contextMenu.ShowCheckMargin = false;
                // The image and check margins are hidden so items start at the left padding; the
                // renderer follows the current visual theme.
                contextMenu.Renderer = new ThemedToolStripRenderer(Application.Instance.VisualTheme);

                // One Graphics is created per menu to measure every title, and disposed once the
                // items are built.
                using (Graphics g = contextMenu.CreateGraphics())
                {
                    foreach (IAction action in actions)
                    {   
                        ToolStripLabel menuItem = new ToolStripLabel(action.Title, action.Image, true, new EventHandler(popupItem_Select));
                        menuItem.Padding = new Padding(10, 0, 5, 0);
                        menuItem.Tag = action;
                        menuItem.Margin = new Padding(0, 3, 0, 3);
                        menuItem.Enabled = action.Enabled;

                        // Adjust the menu item width to match the icon + title.
                        menuItem.Width = (int)g.MeasureString(menuItem.Text, menuItem.Font).Width + 3;

                        contextMenu.Items.Add(menuItem);
                    }
                }

                // Put the menu on the top right side of the export button.
                contextMenu.Show(rectButton.Right + 3, rectButton.Top);
            }
        }

        /// <summary>
        /// The rectangle passed on is offset from the button's right edge by the item's bounds, so
        /// a nested menu action opens beside the item that was chosen.
        /// </summary>
        void popupItem_Select(object sender, EventArgs e)
        {
            if (sender is ToolStripItem)
            {
                ToolStripItem tsi = (ToolStripItem)sender;
                if (tsi.Tag is IAction)
                {
                    IAction action = ((IAction)tsi.Tag);
                    action.Run(new Rectangle(actionRect.Right + tsi.Bounds.X,
                        actionRect.Top + tsi.Bounds.Y, tsi.Bounds.Width, tsi.Bounds.Height));
                }
            }
        }

        /// <summary>
        /// Setting the list enables the menu when it has something to offer.
        /// </summary>
        virtual protected IList<IAction> Actions
        {
            get { return actions; }
            set
            {
                actions = value;
                Enabled = actions != null && actions.Count > 0;
            }
        }

        private IList<IAction> actions;
        private Rectangle actionRect;
    }
}
