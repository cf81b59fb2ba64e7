/*
 * Removes the selected routes from the logbook after the user confirms a warning prompt. The
 * action subscribes to the selection provider, so Enabled is recomputed at construction and on
 * each selection change. SelectedRoutes narrows the selected items down to routes each time it is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Actions
{
  class RemoveRouteAction : ActionBase
  {
    // -----------
    // Constructor
    // -----------
    public RemoveRouteAction(IApplication application, ISelectionProvider selectionProvider)
    {
      this.application = application;
      this.selectionProvider = selectionProvider;
      // Recomputing on every selection change keeps Enabled in step with whether any routes are
      // selected.
      selectionProvider.SelectedItemsChanged += delegate(Object sender, EventArgs e) { Refresh(); };
      Refresh();
    }

    // ----------
    // Properties
    // ----------
    public override string Title
    {
      get { return CommonResources.Text.ActionRemove; }
    }
        
    public override Image Image
    {
      get { return CommonResources.Images.Delete16; }
    }

    // ----------------
    // Method: Refresh
    // ----------------
    public override void Refresh()
    {
      Enabled = (SelectedRoutes.Count > 0);
    }

    // ------------
    // Method: Run
    // ------------
    public override void Run(System.Drawing.Rectangle rectButton)
    {
      ILogbook logbook = application.Logbook;
      // The list is read once, so the prompt's count and the removal loop use the same routes.
      IList<IRoute> selectedRoutes = SelectedRoutes;
      
      // If enabled, there should be a logbook and selected routes.
      if ((logbook == null) || (selectedRoutes.Count < 1)) return;

      string text = SportTracks.Properties.Resources.UI_Views_Routes_RemoveRouteAction_RemoveConfirmationPrompt_Text;
      // With two or more routes, the multi-route prompt is used and formatted with the route count
      // as its argument.
      if (selectedRoutes.Count > 1)
        text = String.Format(SportTracks.Properties.Resources.UI_Views_Routes_RemoveRouteAction_Multiple_RemoveConfirmationPrompt_Text, selectedRoutes.Count);

      if (MessageDialog.Show(text, CommonResources.Text.ActionRemove, System.Windows.Forms.MessageBoxButtons.YesNo, 
        System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
      {
        // Routes are removed one by one only when the dialog returns Yes; No leaves the logbook
        // unchanged.
        foreach (IRoute route in selectedRoutes)
          logbook.Routes.Remove(route);
      }
    }

    // ------------------------
    // Property: SelectedRoutes
    // ------------------------
    private IList<IRoute> SelectedRoutes
    {
      // This is worked out again on each read from the provider's current selection, so it has no
      // cached state.
      get { return RoutesList.SelectedRoutes(selectionProvider.SelectedItems); }
    }

    // -------
    // Members
    // -------
    private IApplication application;
    private ISelectionProvider selectionProvider;
  }
}
