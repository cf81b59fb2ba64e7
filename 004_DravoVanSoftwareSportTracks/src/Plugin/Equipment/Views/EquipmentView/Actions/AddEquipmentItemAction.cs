/*
 * Keeps an add-equipment command in step with the current logbook and licence state, and adds a
 * new equipment item when run. The constructor listens for application property changes. A logbook
 * switch moves the equipment-collection subscription to the new logbook, and any equipment or
 * licence change raises Image and Greyed notifications so the lock state can be redrawn. Run
 * applies the same CanAdd rule as those properties, adds the item, selects it through the shared
 * selection provider and then raises ItemAdded.
 */
using System;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Actions
{
    class AddEquipmentItemAction : ActionBase
    {
        private DravoVanSoftware.Common.Visuals.Fitness.IApplication application;
        private ISelectionProvider selectionProvider;
        /// <summary>
        /// Logbook whose Equipment collection is currently subscribed; kept so SetLogbook can
        /// detach from it when the application changes logbooks.
        /// </summary>
        private DravoVanSoftware.Common.Data.Fitness.ILogbook logbook;

        public AddEquipmentItemAction(DravoVanSoftware.Common.Visuals.Fitness.IApplication application,
            ISelectionProvider selectionProvider) : base()
        {
            this.application = application;
            this.selectionProvider = selectionProvider;
            // Goes through SetLogbook rather than assigning the field, so the collection handler
            // is attached and the starting lock state is announced.
            this.SetLogbook(application.Logbook);
            this.application.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnApplicationPropertyChanged);
        }

        public override string Title
        {
            get { return Properties.Resources.UI_Views_Equipment_AddEquipmentItemAction_Text; }
        }

        public override Image Image
        {
            get
            {
                // Shows a lock icon in place of the add icon once adding is refused, matching
                // Greyed.
                if (!CanAdd)
                    return Properties.Resources.Image_16_GreyLock;
                return CommonResources.Images.DocumentAdd16;
            }
        }

        public override bool Greyed
        {
            get { return !CanAdd; }
        }

        public override void Run(Rectangle rectButton)
        {
            if (!CanAdd)
            {
                // Trial user has exceeded the allowed number 
                // of logbook items, show error and do not allow this run
                Util.Licensing.ShowTrialError_CantAddEquipment(this);
                return;
            }
            DravoVanSoftware.Common.Data.Fitness.ILogbook logbook = application.Logbook;
            if (logbook != null)
            {
                DravoVanSoftware.Common.Data.Fitness.IEquipmentItem item = logbook.Equipment.Add();
                // Selecting the new item through the provider hands it to whatever the provider
                // currently points at; ItemAdded fires only after that selection.
                selectionProvider.SelectedItems = new object[] { item };
                if (ItemAdded != null)
                {
                    ItemAdded(this, new EventArgs());
                }
            }
        }

        public event EventHandler ItemAdded;

        private void SetLogbook(DravoVanSoftware.Common.Data.Fitness.ILogbook logbook)
        {
            // Detaches from the previous logbook first so its equipment changes stop refreshing
            // this action; the field is null on the first call from the constructor.
            if (this.logbook != null)
            {
                this.logbook.Equipment.CollectionChanged -= new DravoVanSoftware.Common.Data.NotifyCollectionChangedEventHandler<DravoVanSoftware.Common.Data.Fitness.IEquipmentItem>(OnLogbookEquipmentCollectionChanged);
            }
            this.logbook = logbook;
            if (this.logbook != null)
            {
                this.logbook.Equipment.CollectionChanged += new DravoVanSoftware.Common.Data.NotifyCollectionChangedEventHandler<DravoVanSoftware.Common.Data.Fitness.IEquipmentItem>(OnLogbookEquipmentCollectionChanged);
            }
            RefreshLockedStatus();
        }

        private void OnApplicationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Logbook":
                    this.SetLogbook(this.application.Logbook);
                    break;
                case "IsLicensed":
                    this.RefreshLockedStatus();
                    break;
            }
        }

        private void OnLogbookEquipmentCollectionChanged(object sender, 
            DravoVanSoftware.Common.Data.NotifyCollectionChangedEventArgs<DravoVanSoftware.Common.Data.Fitness.IEquipmentItem> e)
        {
            this.RefreshLockedStatus();
        }

        private bool CanAdd
        {
            get
            {
                // With no logbook adding is never allowed; unlicensed use allows it only while
                // Count is below Util.Licensing.MaximumEquipmentItems, e.g. with a limit of 5 a
                // logbook holding 4 items may add one more, after which Count 5 makes this false.
                return (this.logbook != null)
                    && (Application.Instance.IsLicensed || (this.logbook.Equipment.Count < Util.Licensing.MaximumEquipmentItems));
            }
        }

        private void RefreshLockedStatus()
        {
            // Image and Greyed both derive from CanAdd, so both are announced whenever it may have
            // changed.
            this.OnPropertyChanged("Image");
            this.OnPropertyChanged("Greyed");
        }
    }
}
