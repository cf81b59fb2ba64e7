/*
 * Duplicates the one equipment item in the current selection and opens the equipment view on the
 * copy in add mode. Visible follows the selection, while Image and Greyed follow CanAdd, which
 * depends on the licence state and the number of equipment items in the current logbook. The
 * action listens for application Logbook and IsLicensed changes and for changes to the current
 * logbook's equipment collection. When the logbook is replaced, it moves that subscription to the
 * new logbook, and it raises property-changed notifications so the UI redraws.
 */
using System.ComponentModel;
using System.Drawing;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.Common.Visuals.Util;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.Util;


namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Actions
{
	class DuplicateEquipmentItemAction : ActionBase
	{
        private IApplication application = Application.Instance;
        private ISelectionProvider selectionProvider;
        private ILogbook logbook;

        public DuplicateEquipmentItemAction(ISelectionProvider selectionProvider)
		{
			this.selectionProvider = selectionProvider;
			// Visible depends only on the selection, so each selection change announces it.
			selectionProvider.SelectedItemsChanged += delegate
			{
				OnPropertyChanged("Visible");
			};
            // Hooks the logbook that is open at construction and sets the initial Image and Greyed
            // state.
            SetLogbook(application.Logbook); 
            application.PropertyChanged += OnApplicationPropertyChanged;
            
		}

		public override string Title
        {
            get { return CommonResources.Text.ActionDuplicate; }
        }

        public override Image Image
        {
            get
            {
                return CanAdd ? DravoVanSoftware.Common.Visuals.CommonResources.Images.DocumentCopy16 : DravoVanSoftware.SportTracks.Properties.Resources.Image_16_GreyLock;
            }
        }

		public override bool Visible
		{
			get
			{
                // The action is shown only when the helper returns a non-null equipment item from
                // the selection.
                return Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<IEquipmentItem>(selectionProvider.SelectedItems) != null;
			}
		}

        public override bool Greyed
        {
            get
            {
                return !CanAdd;
            }
        }

		public override void Run(Rectangle rectButton)
		{
            IEquipmentItem item = Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<IEquipmentItem>(selectionProvider.SelectedItems);
            // With no logbook or no single equipment item, Run does nothing.
            if (application.Logbook == null || item == null)
            {
                return;
            }
            // Like the add action, the trial cap is checked here too: the copy would pass it.
            if (!CanAdd)
            {
                Licensing.ShowTrialError_CantAddEquipment(this);
                return;
            }

            IEquipmentItem newItem = application.Logbook.Equipment.AddCopy(item);
            
            // With a ReferenceId of "abc", this builds "id=abc&mode=add", which opens the new copy
            // for editing.
            string options = "id=" + newItem.ReferenceId + "&mode=add";
            application.ShowView(StandardViewIds.Equipment, options);
        }

        void SetLogbook(ILogbook logbook)
        {
            // Detaches from the previous logbook so that its equipment changes no longer refresh
            // this action.
            if (this.logbook != null)
            {
                this.logbook.Equipment.CollectionChanged -= OnLogbookEquipmentCollectionChanged;
            }

            this.logbook = logbook;

            if (this.logbook != null)
            {
                this.logbook.Equipment.CollectionChanged += OnLogbookEquipmentCollectionChanged;
            }

            RefreshLockedStatus();
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Logbook":
                    SetLogbook(application.Logbook);
                    break;
                case "IsLicensed":
                    RefreshLockedStatus();
                    break;
            }
        }

        void OnLogbookEquipmentCollectionChanged(object sender, NotifyCollectionChangedEventArgs<IEquipmentItem> e)
        {
            RefreshLockedStatus();
        }

        bool CanAdd
        {
            get
            {
                // For an unlicensed user whose logbook already holds
                // Licensing.MaximumEquipmentItems items, this returns false, so the action is
                // greyed and shows the lock image.
                return logbook != null &&
                    (Application.Instance.IsLicensed || logbook.Equipment.Count < Licensing.MaximumEquipmentItems);
            }
        }

        void RefreshLockedStatus()
        {
            // Only Image and Greyed depend on CanAdd; Visible does not.
            OnPropertyChanged("Image");
            OnPropertyChanged("Greyed");
        }
	}
}
