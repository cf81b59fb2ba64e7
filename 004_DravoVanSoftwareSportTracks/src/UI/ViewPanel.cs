/*
 * Defines the layout states a view panel can be in and chooses the toolbar image for each state.
 */
using System.Drawing;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI
{
  public class ViewPanel
  {
    // Indicates the state of the panel in the view
    public enum PanelState
    {
      /// <summary>
      /// Only the first two values are numbered explicitly; the rest follow on from 1, so Panel1 is
      /// 2 and Panel3LowerLeft is 9.
      /// </summary>
      Maximized = 0,
      Restored = 1,
      Panel1,
      Panel2UpperHalf,
      Panel2LowerHalf,
      Panel2RightHalf,
      Panel2LeftHalf,
      Panel3UpperHalf,
      Panel3LowerRight,
      Panel3LowerLeft
    }
    

    /// <summary>
    /// Restored has no case of its own, so it and any value outside the enum fall through to the
    /// restore image.
    /// </summary>
    public static Image ImageForPanelState(PanelState state)
    {
			switch (state)
			{
				case PanelState.Maximized:
				  return CommonResources.Images.ViewMaximize16;
				case PanelState.Panel1:
					return CommonResources.Images.View1Pane16;
				case PanelState.Panel2UpperHalf:
					return CommonResources.Images.View2PaneUpperHalf16;
				case PanelState.Panel2LowerHalf:
					return CommonResources.Images.View2PaneLowerHalf16;
				case PanelState.Panel2RightHalf:
					return CommonResources.Images.View2PaneRightHalf16;
				case PanelState.Panel2LeftHalf:
					return CommonResources.Images.View2PaneLeftHalf16;
				case PanelState.Panel3UpperHalf:
					return CommonResources.Images.View3PaneUpperHalf16;
				case PanelState.Panel3LowerRight:
					return CommonResources.Images.View3PaneLowerRight16;
				case PanelState.Panel3LowerLeft:
					return CommonResources.Images.View3PaneLowerLeft16;
				default:
					return CommonResources.Images.ViewRestore16;
			}
    }
  }
}
