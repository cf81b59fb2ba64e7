/*
 * Builds and shows a popup menu for switching views. Run lists each standard view the ViewManager
 * can resolve, then, if any plugin view ids exist, a separator followed by the plugin views. Each
 * entry is a clickable label whose Tag holds the view's Guid. Clicking an entry routes through
 * popupItem_Select, which reads that Guid back and asks the application to show the view, holding
 * a wait cursor meanwhile. The action itself has no state, so Refresh does nothing and it is
 * always enabled and visible.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.Actions.OtherTasks
{
	class SelectView : IAction
	{
		public virtual IList<string> MenuPath { get { return null; } }
		public virtual bool Enabled { get { return true; } }
		public virtual bool Visible { get { return true; } }
		public virtual bool HasMenuArrow { get { return true; } }
		public virtual Image Image { get { return Properties.Resources.Image_16_SelectView; } }

		public virtual void Refresh()
		{
			// Nothing to do.  No state to refresh
		}

		public virtual void Run(Rectangle rectButton)
		{
			ViewManager viewManager = ViewManager.Instance;

			ContextMenuStrip popup = new ContextMenuStrip();

			popup.ShowImageMargin = false;
			popup.ShowCheckMargin = false;

			// The renderer follows the application's current visual theme so the popup matches the
			// main window.
			popup.Renderer = new ThemedContextMenuStripRenderer(Application.Instance.VisualTheme);

			IView view;
			foreach (Guid guid in viewManager.StandardViewIds)
			{
				view = ViewManager.Instance.GetViewById(guid);
				// Ids that GetViewById cannot resolve are skipped rather than shown as blank
				// entries.
				if (view != null)
				{
					ToolStripItem item = new ToolStripLabel(view.PageName, null, true, new EventHandler(popupItem_Select));
					// The Guid stored here is what popupItem_Select later checks and passes to
					// ShowView.
					item.Tag = view.Id;
					item.Padding = new Padding(0, 1, 0, 1);
					item.Margin = new Padding(6, 3, 0, 3);
					popup.Items.Add(item);
				}
			}

			IView pluginView;
			ToolStripItem pluginItem;
			{
				IList<Guid> pluginViewIds = ViewManager.Instance.PluginViewIds;
				if (pluginViewIds.Count > 0)
				{
					popup.Items.Add(new ToolStripSeparator());
					foreach (Guid pluginViewId in pluginViewIds)
					{
						pluginView = ViewManager.Instance.GetViewById(pluginViewId);
						if (pluginView != null)
						{
							// Plugin views are wrapped so that one whose PageName throws is logged
							// and left out while the rest of the menu is still built.
							try
							{
								pluginItem = new ToolStripLabel(pluginView.PageName, null, true, new EventHandler(popupItem_Select));
								pluginItem.Tag = pluginView.Id;
								pluginItem.Padding = new Padding(0, 1, 0, 1);
								pluginItem.Margin = new Padding(6, 3, 0, 3);
								popup.Items.Add(pluginItem);
							}
							catch (Exception ex)
							{
								Common.Data.Logger.GetLogger(GetType()).Error("An exception occurred in view.PageName", ex);
							}
						}
					}
				}

				// The popup opens 3 pixels right of the button's right edge, aligned with its top.
				popup.Show(rectButton.Right + 3, rectButton.Top);
			}
		}

		void popupItem_Select(object sender, EventArgs e)
		{
			if (sender is ToolStripItem)
			{
				ToolStripItem item = (ToolStripItem)sender;

				// Items whose Tag is not a Guid are ignored.
				if (item.Tag is Guid)
				{
					// The finally block restores the default cursor even if ShowView throws.
					try
					{
						Application.Instance.MainWindow.Cursor = Cursors.WaitCursor;
						Application.Instance.ShowView((Guid)item.Tag, null);
					}
					finally
					{
						Application.Instance.MainWindow.Cursor = Cursors.Default;
					}
				}
			}
		}

		public virtual string Title { get { return Properties.Resources.Actions_OtherTasks_SelectView_Title; } }

		public event PropertyChangedEventHandler PropertyChanged;
		void OnPropertyChanged(string propertyName) { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
	}
}
