/*
 * Edit menu entry that shows the shared Edit title and Edit icon and stores the given actions in
 * the Actions member inherited from ActionMenuAction, whose constructor receives the application.
 */
using System.Collections.Generic;
using System.Drawing;

using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Actions
{
   class EditMenuAction : ActionMenuAction
   {
      public EditMenuAction(IApplication application, IList<IAction> actions)
         : base(application)
      {
         Actions = actions;
      }

      public override string Title
      {
         get { return (CommonResources.Text.ActionEdit); }
      }

      public override Image Image
      {
         get { return (CommonResources.Images.Edit16); }
      }
   }
}
