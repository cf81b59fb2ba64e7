/*
 * A menu action for exporting; its child actions are the list passed in, and its title and
 * 16-pixel image come from shared resources.
 */
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Actions
{
	class ExportMenuAction : ActionMenuAction
	{
		public ExportMenuAction(IApplication application, IList<IAction> actions) : base(application)
		{
			// The caller's list is stored as is.
			Actions = actions;
		}

		public override string Title { get { return CommonResources.Text.ActionExport; } }
		public override Image Image { get { return CommonResources.Images.Export16; } }
	}
}
