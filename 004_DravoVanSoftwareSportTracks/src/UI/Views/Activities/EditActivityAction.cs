/*
 * Builds an edit menu action whose submenu entries come from the extension actions manager, chosen
 * by how many activities the selection provider currently yields. Selected items are flattened
 * into a list of activities, and each group is expanded into all of its contained activities. The
 * same flattened list sets the action's enabled state and fills the submenu.
 */
using System.Drawing;
using System.Collections.Generic;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.Plugin;

using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;


namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
  class EditActivityAction : ActionMenuAction
  {
    IApplication application;
    ISelectionProvider selectionProvider;
    ActivitiesPlugin plugin = ActivitiesPlugin.Instance;

    public EditActivityAction(IApplication application, ISelectionProvider selectionProvider)
    {
      this.application = application;
      this.selectionProvider = selectionProvider;
    }

    #region IAction Members
    public override string Title
    {
      get { return CommonResources.Text.ActionEdit; }
    }

    public override System.Drawing.Image Image
    {
      get
      {
        return CommonResources.Images.Edit16;
      }
    }

    public override void Refresh()
    {
      // Enabled whenever flattening yields at least one activity, so a selection of only other
      // kinds of item disables the action, while a selected group counts through the activities it
      // contains.
      Enabled = SelectedActivities.Count > 0;
    }
    #endregion

    protected override IList<IAction> Actions
    {
      get
      {
        IList<IAction> actions = new List<IAction>();
        IList<IActivity> activities = SelectedActivities;
        // Exactly one activity uses the single-activity overload and more than one uses the list
        // overload; with zero, the empty list created above is returned, so the submenu is empty.
        if (activities.Count == 1)
          actions = ExtendActionsManager.Instance.GetActivityEditActions(activities[0]);
        else if (activities.Count > 1)
          actions = ExtendActionsManager.Instance.GetActivityEditActions(activities);

        return actions;
      }
    }

    IList<IActivity> SelectedActivities
    {
      get
      {
        System.Collections.IList selectedItems = selectionProvider.SelectedItems;
        List<IActivity> activities = new List<IActivity>();
        // Items that are neither activities nor groups are skipped.
        foreach (object o in selectedItems)
        {
          if (o is IActivity)
            activities.Add(o as IActivity);
          else if (o is GroupedActivities)
            activities.AddRange((o as GroupedActivities).AllContainedItems);
        }
        return activities;
      }
    }
  }
}
