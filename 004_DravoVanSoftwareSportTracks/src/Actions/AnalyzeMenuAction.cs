/*
 * A menu action titled and pictured from shared resources, whose child actions are the list handed
 * to the constructor, kept in the base class's Actions.
 */
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Actions
{
	class AnalyzeMenuAction : ActionMenuAction
	{
		public AnalyzeMenuAction(IApplication application, IList<IAction> actions) : base(application)
		{
			// The list is kept as given, so later changes the caller makes to it are visible
			// through Actions.
			Actions = actions;
		}

		public override string Title { get { return CommonResources.Text.ActionAnalyze; } }
		public override Image Image { get { return CommonResources.Images.Analyze16; } }
	}
}
