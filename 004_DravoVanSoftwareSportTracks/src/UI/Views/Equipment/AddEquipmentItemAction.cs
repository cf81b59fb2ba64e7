/*
 * Action that adds a new equipment item to the logbook of the equipment plugin's application. Run
 * creates an item tied to that logbook and appends it to the logbook's equipment collection, and
 * does nothing when there is no logbook. The selection provider passed to the constructor is read
 * only by a helper that returns the single selected item.
 */
using System.Drawing;
using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Equipment
{
  class AddEquipmentItemAction : Actions.ActionBase
  {
    IApplication application;
    Plugin.Equipment.EquipmentPlugin plugin = Plugin.Equipment.EquipmentPlugin.Instance;
    ISelectionProvider selectionProvider;

    public AddEquipmentItemAction(IApplication application, ISelectionProvider selectionProvider)
    {
      this.application = application;
      this.selectionProvider = selectionProvider;
    }

    #region IAction Members
    public override string Title
    {
      get { return Resources.UI_Views_Equipment_AddEquipmentItemAction_Text; }
    }

    public override System.Drawing.Image Image
    {
      get
      {
        return CommonResources.Images.DocumentAdd16;
      }
    }

    object SelectedItem
    {
      get
      {
        System.Collections.IList selectedItems = selectionProvider.SelectedItems;
        // Returns null unless exactly one item is selected; both no selection and a multiple
        // selection give null.
        if (selectedItems != null && selectedItems.Count == 1)
          return selectedItems[0];
        return null;
      }
    }

    public override void Run(Rectangle rectButton)
    {
      // Reads the logbook through the plugin singleton's application, not through the application
      // passed to the constructor.
      ILogbook logbook = Plugin.Equipment.EquipmentPlugin.Instance.Application.Logbook;
      if(logbook != null)
      {
        // The item is built with the same logbook it is then added to, so both steps target one
        // logbook.
        Data.EquipmentItem newItem = new EquipmentItem(logbook);
        logbook.Equipment.Add(newItem);
      }
    }
    #endregion
  }
}
