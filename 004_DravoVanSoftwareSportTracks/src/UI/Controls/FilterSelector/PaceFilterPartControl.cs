/*
 * Edits the pace criterion of an activity filter through a text box and an operator choice. Typed
 * text and operator changes both build a new pace filter part that takes the current one's place.
 */
using System;
using System.Collections.Generic;
using static DravoVanSoftware.SportTracks.Data.Preferences.ActivityFilterCriteria;

namespace DravoVanSoftware.SportTracks.UI.Controls.FilterSelector
{
  public class PaceFilterPartControl : TextBoxOperatorFilterPartControl
  {
    public PaceFilterPartControl()
    {
      Width = 300;
    }

    protected override bool IsValidFilterPart(IActivityFilterPart part)
    {
      // Null passes the type test, so an empty part is accepted if the base check allows it.
      return (part == null || part is PaceFilter) && base.IsValidFilterPart(part);
    }

    protected override OperatorTypes DefaultOperator
    {
      get { return OperatorTypes.About; }
    }

    protected override IList<OperatorTypes> AvailableOperatorTypes
    {
      get { return new OperatorTypes[] { OperatorTypes.Less, OperatorTypes.More, OperatorTypes.About, OperatorTypes.Exactly, OperatorTypes.Between }; }
    }

    protected override bool CanEdit(OperatorTypes operatorType)
    {
      return true;
    }

    protected override void OnTextBoxTextChanged(object sender, EventArgs e)
    {
      if (RefreshingControl || !HasFilterCriteria)
        return;
      // A PaceFilter is read through its SpeedFilter type; if there is none, the operator last
      // chosen in the control is used.
      SpeedFilter speedFilter = FilterPart as PaceFilter;
      OperatorTypes operatorType = (speedFilter != null) ? speedFilter.OperatorType : CurrentOperator;
      IList<Token> tokens = ParseTextToTokens(TextBox.Text);
      IActivityFilterPart newFilter = CreatePaceFilterPart(SearchField, operatorType, tokens);
      ReplaceFilterPart(newFilter);
    }

    protected override void ChangeOperatorType(OperatorTypes operatorType)
    {
      PaceFilter paceFilter = FilterPart as PaceFilter;
      if (paceFilter != null)
      {
        // An unchanged operator returns before CurrentOperator is set and the controls are
        // refreshed.
        if (paceFilter.OperatorType == operatorType)
          return;
        TimeSpan origTime = paceFilter.OriginalTime;
        DravoVanSoftware.Common.Data.Measurement.Length origDist = paceFilter.OriginalDistance;
        IActivityFilterPart newFilter;
        // Between starts with both bounds at the original time and distance, so the range first
        // covers one pace.
        if (operatorType == OperatorTypes.Between)
          newFilter = new PaceFilter(SearchField, origTime, origDist, origTime, origDist);
        else
          newFilter = new PaceFilter(SearchField, operatorType, origTime, origDist);
        ReplaceFilterPart(newFilter);
      }
      // This is set even with no pace part, so later text edits use the chosen operator.
      CurrentOperator = operatorType;
      RefreshControls();
    }
  }
}
