using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Util;

using Speed = DravoVanSoftware.Common.Data.Measurement.Speed;
using Length = DravoVanSoftware.Common.Data.Measurement.Length;

using Panel = System.Windows.Forms.Panel;
namespace DravoVanSoftware.SportTracks.UI.Views.Categories.Page
{
  internal class SpeedZoneDetailsPage : ZoneCategoryDetailsPage
  {
    public event EventHandler SpeedUnitsChanged;

    private SpeedPaceRadioPanel speedPaceRadioPanel;

    public SpeedZoneDetailsPage() : base(new Guid("106b926a-a0b0-4888-8449-9bdbd1ed4071"))
    {
      // Add SpeedPaceRadioPanel
      speedPaceRadioPanel = new SpeedPaceRadioPanel(this);
      // The panel takes cell (1, 1) and spans five columns of the layout.
      tableLayoutPanel.Controls.Add(speedPaceRadioPanel, 1, 1);
      tableLayoutPanel.SetColumnSpan(speedPaceRadioPanel, 5);
      // Re-raises the panel's event from the page; the sender is the radio button.
      speedPaceRadioPanel.SpeedUnitsChanged += delegate(object sender, EventArgs e)
      {
        if (SpeedUnitsChanged != null) SpeedUnitsChanged(sender, e);
      };
    }

    public override void ThemeChanged(ITheme visualTheme)
    {
      base.ThemeChanged(visualTheme);
      speedPaceRadioPanel.ThemeChanged(visualTheme);
    }

    public override void UICultureChanged(System.Globalization.CultureInfo culture)
    {
      base.UICultureChanged(culture);
      speedPaceRadioPanel.UICultureChanged(culture);
    }

    public Speed.Units SpeedUnits
    {
      get { return speedPaceRadioPanel.SpeedUnits; }
      set { speedPaceRadioPanel.SpeedUnits = value; }
    }

    internal Length.Units PaceSpeedDistanceUnits
    {
      // Pace bounds are converted to and from this unit before the arithmetic.
      get { return Length.LargeUnits(DistanceUnits); }
    }

    protected override void OnSplitRangeButtonClick(object sender, EventArgs e)
    {
      // Call the base class version if we're not in pace mode.
      if (SpeedUnits == Speed.Units.Speed)
      {
        // In speed mode, splitting in speed values is enough, so the base split is used.
        base.OnSplitRangeButtonClick(sender, e);
        return;
      }

      // Do nothing if the selected category, or range is null.
      IZoneCategory category = SelectedZoneCategory;
      if (category == null) return;
      IList<INamedLowHighZone> zones = category.Zones;
      INamedLowHighZone selectedRange = SelectedZoneRange;
      // Without zones or a selected range there is nothing to split.
      if (zones == null || selectedRange == null) return;

      // Declare the new zone.
      INamedLowHighZone newZone = ZoneEditInfo.CreateNewZone();

      // Handle infinite speeds specially. It is not possible to split a range
      // that includes infinite speed or trying to split in to zones with zero speed
      if (selectedRange.Low == 0f)
      {
        // The low end of the range is zero speed, a.k.a infinite pace.
        if (float.IsPositiveInfinity(selectedRange.High))
        {
          // A range of [0, +Inf)
          // Arbitrary split point at a pace of 120.

          // Create the new zone.
          newZone.High = float.PositiveInfinity;
          // 0.00833… is 1/120 of a pace distance unit, a pace of 120, converted to kilometres
          // because zone bounds are stored per kilometre.
          newZone.Low = (float)Length.Convert(0.008333333333333333333333333, PaceSpeedDistanceUnits, Length.Units.Kilometer);
          selectedRange.High = newZone.Low;
          zones.Add(newZone);
        }
        else
        {
          // A range of [0, some finite non-zero speed)
          // Arbitrarily add 120 to the pace.

          // Create the new zone.
          newZone.Low = selectedRange.Low;
          // Pace is the reciprocal of speed per pace distance unit, so a High of 1/300 gives pace
          // 300; adding 120 makes 420, and the new boundary is 1/420.
          double pace = 1.0 / Length.Convert(selectedRange.High, Length.Units.Kilometer, PaceSpeedDistanceUnits);
          pace += 120;
          newZone.High = (float)Length.Convert(1 / pace, PaceSpeedDistanceUnits, Length.Units.Kilometer);
          // The new zone becomes [old Low, 1/420) and the selected range keeps [1/420, old High),
          // so no zone is ever split into one of zero width at zero speed.
          selectedRange.Low = newZone.High;
          // A range starting at zero speed is taken to be the first zone, so the new slower zone
          // goes in front to keep zones in ascending speed order.
          zones.Insert(0, newZone);
        }
      }
      else
      {
        // The high end of the range is infinite speed, a.k.a zero pace.
        if (float.IsPositiveInfinity(selectedRange.High))
        {
          // A range of (some non-zero speed, +Inf)
          // Halve the speed

          // Create the new zone.
          newZone.High = float.PositiveInfinity;
          // Despite its name, this value is a pace; halving it doubles the boundary speed, so pace
          // 300 becomes 150 and the new Low is 1/150.
          double speed = 1 / Length.Convert(selectedRange.Low, Length.Units.Kilometer, PaceSpeedDistanceUnits);
          speed /= 2;
          newZone.Low = (float)Length.Convert(1 / speed, PaceSpeedDistanceUnits, Length.Units.Kilometer);
          selectedRange.High = newZone.Low;
          // The new zone holds the top end up to infinite speed, so it is appended last.
          zones.Add(newZone);
        }
        else
        {
          // A normal range.

          // Create the new zone.
          newZone.High = selectedRange.High;
          newZone.Low = ZoneEditInfo.ZoneSplitValue(selectedRange.Low, selectedRange.High);
          selectedRange.High = newZone.Low;
          // Inserting right after the selected range keeps the zones ordered by speed.
          zones.Insert(zones.IndexOf(selectedRange) + 1, newZone);
        }
      }

      // Set the zones on the category.
      category.Zones = zones;

      // Refresh the zone range tree view.
      RefreshZoneRangeTreeAndSetFocus(newZone);
    }

    private class SpeedPaceRadioPanel : Panel
    {
      public event EventHandler SpeedUnitsChanged;

      private SpeedZoneDetailsPage page;

      private Label label;
      private RadioButton paceRadio;
      private RadioButton speedRadio;
      private Speed.Units speedUnits;

      public SpeedPaceRadioPanel(SpeedZoneDetailsPage page)
      {
        this.page = page;

        Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right |AnchorStyles.Top;
        Margin = new Padding(0, 0, 3, 3);
        Size = new System.Drawing.Size(324, 22);

        // Add Label
        label = new Label();
        label.AutoSize = false;
        label.Location = new System.Drawing.Point(0, 8);
        label.Margin = new Padding(0, 8, 3, 3);
        label.Size = new System.Drawing.Size(100, 14);
        Controls.Add(label);

        // Add "pace" radio button
        paceRadio = new RadioButton();
        paceRadio.AutoSize = false;
        paceRadio.Location = new System.Drawing.Point(0, 6);
        paceRadio.Margin = new Padding(0, 6, 3, 3);
        paceRadio.Size = new System.Drawing.Size(100, 17);
        paceRadio.TabIndex = 1;
        paceRadio.TabStop = true;
        paceRadio.UseVisualStyleBackColor = true;
        Controls.Add(paceRadio);

        // Add "speed" radio button
        speedRadio = new RadioButton();
        speedRadio.AutoSize = false;
        speedRadio.Location = new System.Drawing.Point(0, 6);
        speedRadio.Margin = new Padding(0, 6, 3, 3);
        speedRadio.Size = new System.Drawing.Size(100, 17);
        speedRadio.TabIndex = 2;
        speedRadio.TabStop = true;
        speedRadio.UseVisualStyleBackColor = true;
        Controls.Add(speedRadio);

        // Add CheckedChanged event for pace radio button, inside the delegate update the speed units.
        paceRadio.CheckedChanged += delegate(object sender, EventArgs e)
        {
          // Only the pace button is hooked. The two buttons share this panel, so checking either
          // one flips pace and fires this handler.
          speedUnits = paceRadio.Checked ? Speed.Units.Pace : Speed.Units.Speed;
          if (SpeedUnitsChanged != null)
            SpeedUnitsChanged(sender, e);
        };
      }

      public virtual void ThemeChanged(ITheme visualTheme)
      {
        ControlUtils.ThemeChanged(visualTheme, new System.Windows.Forms.Control[] { label, paceRadio, speedRadio });
      }

      public virtual void UICultureChanged(System.Globalization.CultureInfo culture)
      {
        label.Text = CommonResources.Text.LabelShowBy + ":";
        paceRadio.Text = CommonResources.Text.LabelPace;
        speedRadio.Text = CommonResources.Text.LabelSpeed;
        // The label and buttons all start at the same spot; packing lines them up to the right
        // after the texts change.
        PackControls();
      }

      public Speed.Units SpeedUnits
      {
        get { return speedUnits; }
        set
        {
          // The field is set before Checked changes, so a changed value raises SpeedUnitsChanged
          // once through the handler. Setting the current value raises nothing.
          speedUnits = value;
          paceRadio.Checked = (speedUnits == Speed.Units.Pace);
          speedRadio.Checked = (speedUnits == Speed.Units.Speed);
        }
      }

      private void PackControls()
      {
        // Causes the controls to be 'packed' so that they fit neatly in a row.
        ControlPackManager<Control> controlPacker = new ControlPackManager<Control>(new Control[] {
          label, paceRadio, speedRadio
        });
        controlPacker.PackDirection = ControlPackManager<Control>.Direction.Right;
        controlPacker.Padding = 8;
        controlPacker.Margin = 8;
        controlPacker.PackControls();
      }
    }
  }
}
