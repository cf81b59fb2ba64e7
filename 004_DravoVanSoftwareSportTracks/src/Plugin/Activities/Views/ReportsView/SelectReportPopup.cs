/*
 * A borderless, topmost popup that lists activity report preferences in a single-column tree, with
 * a save button and an organize button above it. The caller fills AvailableItems and may set
 * Selected; when the popup opens, RefreshPopupSelection highlights the current report, and
 * ResizePopupToContents sizes the window. A tree selection made by the user updates Selected and
 * raises ItemSelected. A mouse-up on the tree or a click on either button closes the popup, and
 * the buttons then raise their own events. Colours set in the constructor or by ThemeChanged feed
 * OnPaint.
 */
namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView
{
  #region Using

  using System;
  using System.Collections.Generic;
  using System.Drawing;

  #endregion

  internal partial class SelectReportPopup : DravoVanSoftware.Common.Visuals.PopupFormBase
  {

    #region Public Members

    /// <summary>
    /// Carries the report the user picked in the tree to ItemSelected handlers.
    /// </summary>
    public class ItemSelectedEventArgs : EventArgs
    {
      private DravoVanSoftware.SportTracks.Data.Preferences.ActivityReportPreferences item;

      internal ItemSelectedEventArgs(DravoVanSoftware.SportTracks.Data.Preferences.ActivityReportPreferences item)
      {
        this.item = item;
      }

      public DravoVanSoftware.SportTracks.Data.Preferences.ActivityReportPreferences Item { get { return item; } }
    }
    public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);

    public SelectReportPopup()
    {
      backColor = Color.FromKnownColor(KnownColor.Window);
      borderColor = DravoVanSoftware.Common.Visuals.ControlBorder.Border;
      // Created before InitializeComponent so the AvailableItems setter always has a list to
      // append to.
      availableItems = new List<DravoVanSoftware.SportTracks.Data.Preferences.ActivityReportPreferences>();

      InitializeComponent();

      saveReportButton.LeftImage = DravoVanSoftware.Common.Visuals.CommonResources.Images.Save16;
      saveReportButton.Text = DravoVanSoftware.SportTracks.Properties.Resources.Plugin_Activities_Reports_SelectReportPopup_saveReportButton_Text;
      organizeReportsButton.LeftImage = DravoVanSoftware.Common.Visuals.CommonResources.Images.Folder16;
      organizeReportsButton.Text = DravoVanSoftware.SportTracks.Properties.Resources.Plugin_Activities_Reports_SelectReportPopup_organizeReportsButton_Text;

      // Packs both buttons from the left, so translated texts of any length do not overlap.
      SportTracks.Util.ControlUtils.PackControlsLeft(new DravoVanSoftware.Common.Visuals.Button[] { saveReportButton, organizeReportsButton });

      tree.SelectedItemsChanged += new EventHandler(OnTreeSelectedChanged);
      tree.MouseUp += new System.Windows.Forms.MouseEventHandler(OnTreeMouseUp);
      tree.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(OnControlPreviewKeyDown);
      // Gives the tree one column, so each report occupies one row.
      tree.Columns.Add(new DravoVanSoftware.Common.Visuals.TreeList.Column());

      // Runs after InitializeComponent, so the designer's 250-pixel client height becomes the
      // starting maxHeight; with no border, Height equals ClientSize here.
      maxHeight = Height;
      saveReportButton.Click += new System.EventHandler(OnSaveReportButtonClick);
      organizeReportsButton.Click += new System.EventHandler(OnOrganizeReportsButtonClick);
    }



    /// <summary>
    /// Hides the base Height so that every explicit resize also records the value in maxHeight.
    /// </summary>
    public new int Height
    {
      get
      {
        return base.Height;
      }
      set
      {
        base.Height = value;
        maxHeight = value;
      }
    }

    public IList<DravoVanSoftware.SportTracks.Data.Preferences.ActivityReportPreferences> AvailableItems
    {
      // Appends to the existing list and never clears it. Without a license only the first two
      // reports are added: a list of five gives indices 0 and 1.
      set
      {
        if (SportTracks.Application.Instance.IsLicensed)
        {
          availableItems.AddRange(value);
        }
        else
        {
          for (int i = 0; i < value.Count && i < 2; i++)
          {
            availableItems.Add(value[i]);
          }
        }
        tree.RowData = availableItems;
      }
    }

    public DravoVanSoftware.SportTracks.Data.Preferences.ActivityReportPreferences Selected
    {
      get { return selectedReport; }
      set { selectedReport = value; }
    }

    public event ItemSelectedEventHandler ItemSelected
    {
      add { itemSelectedEventHandler += value; }
      remove { itemSelectedEventHandler -= value; }
    }
    public event EventHandler OrganizeReportsClicked
    {
      add { organizeReportsClickedHandler += value; }
      remove { organizeReportsClickedHandler -= value; }
    }
    public event EventHandler SaveReportClicked
    {
      add { saveReportClickedHandler += value; }
      remove { saveReportClickedHandler -= value; }
    }

    /// <summary>
    /// Apply custom themeing to the popup.
    /// </summary>
    /// <param name="visualTheme">Theme to apply to popup</param>
    public override void ThemeChanged(DravoVanSoftware.Common.Visuals.ITheme visualTheme)
    {
      // Theme values are read only from the result of DefaultTheme.Instance, not from the argument
      // as passed.
      visualTheme = DravoVanSoftware.Common.Visuals.DefaultTheme.Instance(visualTheme);

      borderColor = visualTheme.Border;
      backColor = visualTheme.Window;

      tree.ThemeChanged(visualTheme);
      // Runs after tree.ThemeChanged, so both buttons pick up the tree's newly themed background.
      saveReportButton.BackColor = tree.BackColor;
      organizeReportsButton.BackColor = tree.BackColor;
      Invalidate();
    }

    /// <summary>
    /// Resize the popup to fit after it has been shown.
    /// </summary>
    /// <param name="rect">Activity bounding rectangle</param>
    protected override void ResizePopupToContents(Rectangle rect)
    {
      // Shrinks the popup to 10 pixels wide before the height and width are measured.
      base.Size = new Size(10, maxHeight); 	// So we aren't in the way

      // Calc the full height, including buttons
      int orgMaxHeight = maxHeight; 	// Save, but ensure we can be larger
      // Room for ten rows plus the button strip. A row height of 18 with the designer's 22-pixel
      // button and 2+3 margins gives 180+22+5+3 = 210. This assignment goes through the new Height
      // setter, so the next line restores maxHeight.
      Height = tree.RowDataRenderer.RowHeight(null) * 10 +
        saveReportButton.Height + saveReportButton.Margin.Top + saveReportButton.Margin.Bottom + 3;
      maxHeight = orgMaxHeight;

      // Sort out the width
      int width = saveReportButton.Width + saveReportButton.Margin.Left + saveReportButton.Margin.Right +
                   organizeReportsButton.Width + organizeReportsButton.Margin.Left + organizeReportsButton.Margin.Right;
      // The width is the larger of the two buttons with their margins (80+5 plus 123+1 = 209 at
      // designer sizes) and the widest report name plus 20.
      using (Graphics g = tree.CreateGraphics())
      {
        foreach (DravoVanSoftware.SportTracks.Data.Preferences.ActivityReportPreferences o in availableItems)
        {
          width = Math.Max(width, (int)g.MeasureString(o.Name, tree.Font).Width + 20); 	// 20 for insetting, plus and minus
        }
      }

      // Never narrower than the rectangle passed in, and 10 pixels wider than the measured
      // content.
      base.Width = Math.Max(rect.Width, width + 10);
    }

    protected override void RefreshPopupSelection()
    {
      // With no current report, the tree's selection is left untouched.
      if (selectedReport == null) return;
      try
      {
        // Stops OnTreeSelectedChanged from treating this programmatic selection as a user choice.
        // The finally block clears the flag even if the tree throws.
        refreshingSelection = true;
        tree.Selected = new object[] { selectedReport };
        tree.EnsureVisible(selectedReport);
      }
      finally
      {
        refreshingSelection = false;
      }
    }

    /// <summary>
    /// Draws a border around the popup and a separator line below the buttons.
    /// </summary>
    /// <param name="e">Paint event arguments</param>
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
      base.OnPaint(e);

      // Paint the border around the control
      DravoVanSoftware.Common.Visuals.ControlBorder.DrawBorder(
        e.Graphics, ClientRectangle, DravoVanSoftware.Common.Visuals.ControlBorder.Style.RaisedInner,
        borderColor, backColor);


      // Draws a half-transparent separator one pixel below the save button, across the full width.
      using (Pen pen = new Pen(Color.FromArgb(100, borderColor)))
        e.Graphics.DrawLine(pen, 1, (saveReportButton.Bottom + 1), Width - 1, (saveReportButton.Bottom + 1));
    }

    #endregion

    #region Protected Members

    protected virtual void OnItemSelected(ItemSelectedEventArgs e)
    {
      if (itemSelectedEventHandler != null) itemSelectedEventHandler(this, e);
    }

    #endregion

    #region Private Members

    private void OnTreeSelectedChanged(object sender, EventArgs e)
    {
      // Selection changes are ignored while IsShowing is true or while refreshingSelection is set.
      if (IsShowing || refreshingSelection) // don't handle selected changes while popup is loading or refreshing itself, as it will reset the choice.
        return;

      System.Collections.IList selected = tree.Selected;
      if (selected != null && selected.Count > 0)
      {
        // Only the first selected row is used; an empty selection changes nothing.
        selectedReport = (DravoVanSoftware.SportTracks.Data.Preferences.ActivityReportPreferences)selected[0];
        OnItemSelected(new ItemSelectedEventArgs(selectedReport));
      }
    }

    void OnTreeMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // Any mouse-up on the tree closes the popup, whether or not the selection changed.
      ClosePopup();
    }

    void OnSaveReportButtonClick(object sender, EventArgs e)
    {
      // The popup is closed before the event is raised, so handlers run with it already dismissed.
      ClosePopup();
      if (saveReportClickedHandler != null) saveReportClickedHandler(this, new EventArgs());
    }
    void OnOrganizeReportsButtonClick(object sender, EventArgs e)
    {
      ClosePopup();
      if (organizeReportsClickedHandler != null) organizeReportsClickedHandler(this, new EventArgs());
    }



    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Events and Delegates

    private ItemSelectedEventHandler itemSelectedEventHandler;
    private EventHandler organizeReportsClickedHandler;
    private EventHandler saveReportClickedHandler;

    #endregion

    private Color backColor;
    private Color borderColor;
    /// <summary>
    /// Holds the height last set explicitly through Height, and ResizePopupToContents uses it to
    /// start its measuring.
    /// </summary>
    private int maxHeight;

    /// <summary>
    /// Flag used to prevent the on-change function from doing anything when the Refresh Popup Selection
    /// function is used.
    /// </summary>
    private bool refreshingSelection;

    private DravoVanSoftware.SportTracks.Data.Preferences.ActivityReportPreferences selectedReport;

    private List<DravoVanSoftware.SportTracks.Data.Preferences.ActivityReportPreferences> availableItems;

    #endregion
  }
}
