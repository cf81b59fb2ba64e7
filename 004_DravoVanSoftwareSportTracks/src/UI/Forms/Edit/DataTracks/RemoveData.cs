/*
 * Confirmation dialog for removing the data points in a selected span of a track, with a checkbox
 * to also remove that span of time. The caller sets AllowRemoveTime, then calls SetTimeSpan, which
 * reads that flag, and ThemeChanged, which stores the theme that OnPaint draws with. After the
 * dialog closes, the caller reads DialogResult (Yes or No) and RemoveTime. The checkbox state is
 * kept in a static field, so each new dialog starts with the last choice made.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Forms.Edit.DataTracks
{
  public partial class RemoveData : Form
  {
    /// <summary>
    /// Shared by all instances: the constructor seeds the checkbox from it and the CheckedChanged
    /// handler writes it back.
    /// </summary>
    private static bool removeTime;
    private bool allowRemoveTime = true;
    private ITheme theme;

    public RemoveData()
    {
      InitializeComponent();
      Text = Properties.Resources.Common_Prompt_ConfirmRemove_Title;
      chkRemoveTime.Text = Properties.Resources.UI_Forms_Edit_DataTracks_RemoveData_chkRemoveTime_Text;
      chkRemoveTime.Checked = removeTime;
      btnYes.Text = CommonResources.Text.ActionYes;
      btnNo.Text = CommonResources.Text.ActionNo;

      chkRemoveTime.CheckedChanged += new EventHandler(chkRemoveTime_CheckedChanged);
      btnYes.Click += new EventHandler(btnYes_Click);
      btnNo.Click += new EventHandler(btnNo_Click);
    }

    public bool AllowRemoveTime
    {
      set { allowRemoveTime = value; }
    }

    public bool RemoveTime
    {
      get { return chkRemoveTime.Checked; }
    }

    #region Presentation

    public void ThemeChanged(ITheme theme)
    {
      this.theme = theme;

      BackColor = theme.Control;
      labelRemove.ForeColor = theme.ControlText;
      chkRemoveTime.ForeColor = theme.ControlText;
    }

    /// <summary>
    /// Times are shown as offsets from trackStart: for a track starting at 10:00, a selection from
    /// 10:05 to 10:20 shows as 5 and 20 minutes. A "|" in the range text becomes a line break.
    /// </summary>
    public void SetTimeSpan(DateTime trackStart, DateTime trackEnd, DateTime selectStart, DateTime selectEnd)
    {
      if (selectStart != selectEnd)
        labelRemove.Text = String.Format(Properties.Resources.UI_Forms_Edit_DataTracks_RemoveData_RemoveRange_Text.Replace("|", Environment.NewLine),
          Common.Data.Measurement.Time.ToString(selectStart - trackStart),
          Common.Data.Measurement.Time.ToString(selectEnd - trackStart));
      else
        labelRemove.Text = String.Format(Properties.Resources.UI_Forms_Edit_DataTracks_RemoveData_RemovePoint_Text,
            Common.Data.Measurement.Time.ToString(selectEnd - trackStart));

      // A selection that touches either end of the track forces the checkbox on and locks it.
      // Setting Checked fires CheckedChanged, so the forced value is also remembered for later
      // dialogs. A single point away from both ends hides the box.
      if (!allowRemoveTime)
        chkRemoveTime.Visible = false;
      else if (selectStart == trackStart || selectEnd == trackEnd)
      {
        chkRemoveTime.Checked = true;
        chkRemoveTime.Enabled = false;
      }
      else if (selectStart == selectEnd)
        chkRemoveTime.Visible = false;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      e.Graphics.DrawImage(CommonResources.Images.Yeild32, 10, 10);
      MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
    }

    #endregion

    #region Control Methods

    private void chkRemoveTime_CheckedChanged(object sender, EventArgs e)
    {
      removeTime = chkRemoveTime.Checked;
    }

    private void btnYes_Click(object sender, EventArgs e)
    {
      DialogResult = btnYes.DialogResult;
      Close();
    }

    private void btnNo_Click(object sender, EventArgs e)
    {
      DialogResult = btnNo.DialogResult;
      Close();
    }

    #endregion
  }
}
