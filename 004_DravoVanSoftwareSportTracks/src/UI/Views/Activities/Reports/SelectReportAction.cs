/*
 * Shows a themed popup to the right of the clicked button, listing a new-report entry, every
 * report from the activities plugin, a separator and an organize-reports action. Each entry is a
 * label whose Tag holds either a report or an action. One shared click handler checks that Tag and
 * either shows the report in the main view or runs the action. Run keeps the button rectangle in a
 * field so the handler can place a nested action relative to it. The current report gets a marker
 * image and the others a blank one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities.Reports
{
  class SelectReportAction : ActionBase
  {
    MainView view;
    System.Drawing.Rectangle actionRect;

    public SelectReportAction(MainView view)
    {
      this.view = view;
      HasMenuArrow = true;
    }

    public override void Run(Rectangle rectButton)
    {
      // Kept for popupItem_Select, which offsets the clicked item's bounds by this rectangle's
      // right and top edges.
      actionRect = rectButton;
      ContextMenuStrip popup = new ContextMenuStrip();
      popup.ShowImageMargin = false;
      popup.ShowCheckMargin = false;
      popup.Renderer = new ThemedToolStripRenderer(Application.Instance.VisualTheme);
      // This graphics object only measures item text widths and is disposed once all items are
      // built.
      using (Graphics graphics = popup.CreateGraphics())
      {
        popup.Items.Add(CreateMenuItem(graphics, ActivityReport.NewActivityReport()));
        foreach (ActivityReport report in ActivitiesPlugin.Instance.ActivityReports)
          popup.Items.Add(CreateMenuItem(graphics, report));
        popup.Items.Add(new ToolStripSeparator());
        popup.Items.Add(CreateMenuItem(graphics, new OrganizeReportsAction(view)));
      }
      // Opens 3 pixels right of the button, level with its top.
      popup.Show(rectButton.Right + 3, rectButton.Top);
    }

    private void popupItem_Select(object sender, EventArgs e)
    {
      if (sender is ToolStripItem)
      {
        ToolStripItem item = (ToolStripItem)sender;
        // An action entry runs with the item's bounds shifted by the saved button's right and top;
        // for example, a button with right 100 and top 40 and an item at (0,25) of size 80x20 give
        // (100,65,80,20).
        if (item.Tag is IAction)
        {
          ((IAction)item.Tag).Run(new Rectangle(actionRect.Right + item.Bounds.X, actionRect.Top + item.Bounds.Y, item.Bounds.Width, item.Bounds.Height));
        }
        else if (item.Tag is ActivityReport)
        {
          view.ShowReport((ActivityReport)item.Tag);
        }
      }
    }

    #region IAction Members

    public override string Title
    {
      get { return Resources.UI_Views_Activities_Reports_SelectReportAction_Text; }
    }

    public override System.Drawing.Image Image
    {
      get
      {
        return Resources.Image_16_Reports;
      }
    }
    #endregion

    private ToolStripLabel CreateMenuItem(Graphics graphics, ActivityReport report)
    {
      Image image = null;
      // Marks the report equal to the plugin's current report. When the current report is a new
      // report, it also marks the new-report entry, which is a separate instance built in Run.
      if (ActivitiesPlugin.Instance.CurrentReport == report || (ActivitiesPlugin.Instance.CurrentReport.IsNewReport && report.IsNewReport))
        image = Resources.Image_16_Marker_BlueDot;
      else
        image = Resources.Image_16_Blank;
      return CreateMenuItem(graphics, report.Name, image, report);
    }

    private ToolStripLabel CreateMenuItem(Graphics graphics, IAction action)
    {
      return CreateMenuItem(graphics, action.Title, action.Image, action);
    }

    private ToolStripLabel CreateMenuItem(Graphics graphics, string text, Image image, object tag)
    {
      // Created as a link label with popupItem_Select as its click handler, so every entry goes
      // through the same Tag check.
      ToolStripLabel item = new ToolStripLabel(text, image, true, popupItem_Select);
      item.Padding = new Padding(10, 0, 5, 0);
      item.Tag = tag;
      item.Margin = new Padding(0, 3, 0, 3);
      // Width is the measured text width plus 3 pixels; image and padding are not included in the
      // measurement.
      item.Width = (int)graphics.MeasureString(item.Text, item.Font).Width + 3;
      return item;
    }
  }
}
