/*
 * Toolbar action that deletes one selected equipment item from the logbook after the user
 * confirms. It starts disabled and re-checks its state each time the selection provider reports a
 * change. It is enabled only when exactly one item is selected and that item is an equipment item.
 */
using System;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

using DravoVanSoftware.SportTracks.Actions;
using DravoVanSoftware.SportTracks.Plugin.Equipment;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Actions
{
	/// <summary>
	/// Removes the currently selected element from the logbook
	/// </summary>
	class RemoveEquipmentItemAction : SportTracks.Actions.ActionBase
	{
		DravoVanSoftware.Common.Visuals.Fitness.IApplication application;
		ISelectionProvider selectionProvider;
		EquipmentPlugin plugin = EquipmentPlugin.Instance;

		public RemoveEquipmentItemAction(DravoVanSoftware.Common.Visuals.Fitness.IApplication application, ISelectionProvider selectionProvider) {
			this.application = application;
			this.selectionProvider = selectionProvider;

			// Disable to start
			Enabled = false;
			selectionProvider.SelectedItemsChanged += delegate { Refresh(); };
		}

		/// <summary>
		/// Returns the single selected item, or null when the selection is null, empty or holds
		/// more than one item.
		/// </summary>
		private object SelectedItem {
			get {
				System.Collections.IList selectedItems = selectionProvider.SelectedItems;
				if (selectedItems != null && selectedItems.Count == 1) {
					return selectedItems[0];
				} else {
					return null;
				}
			}
		}

		#region Action Overrides
		public override string Title {
			get {
				return CommonResources.Text.ActionRemove;
			}
		}
		public override System.Drawing.Image Image {
			get {
				return CommonResources.Images.Delete16;
			}
		}

		public override void Refresh() {
			object obj = SelectedItem;
			Enabled = (obj is IEquipmentItem);
		}
		/// <summary>
		/// Does nothing unless a logbook is loaded, the single selection is an equipment item and
		/// the user answers Yes. The item is first detached from its parent item's SubParts, if it
		/// has a parent, and then removed from the logbook's equipment list.
		/// </summary>
		public override void Run(System.Drawing.Rectangle rectButton) {
			ILogbook logbook = EquipmentPlugin.Instance.Application.Logbook;
			if (logbook != null) {
				object obj = SelectedItem;
				if (obj is IEquipmentItem && MessageDialog.Show(Properties.Resources.UI_Views_Equipment_RemoveEquipmentItemAction_RemoveConfirmationPrompt_Text,
						Properties.Resources.Common_Prompt_ConfirmRemove_Title,
						System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes) {
					IEquipmentItem equipmentItem = (IEquipmentItem)obj;
					if (equipmentItem.PartOf != null) {
						equipmentItem.PartOf.SubParts.Remove(equipmentItem);
					}
					logbook.Equipment.Remove(equipmentItem);
				}
			}
		}
		#endregion
	}
}
