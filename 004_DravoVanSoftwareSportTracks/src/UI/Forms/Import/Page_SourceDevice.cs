/*
 * Shows a wizard page where the user picks the fitness device to import from, then builds the
 * import task for it. Rows come from two sources: the plugin devices in fitnessDevicesById, keyed
 * by Id, and the user's IConfiguredDevice entries in preferences.FitnessDevices, which pair an Id
 * with a configuration string. The filter option decides which of these RefreshDeviceList binds to
 * the tree. Each selection change refreshes the toolbar and context menu and raises
 * PropertyChanged for CanNext. ConfigureImportTask turns the selection into a DeviceImporter on
 * the wizard, first configuring and storing a plain device if needed. That importer runs the
 * device import, then writes each imported activity not already on disk as a fitlog XML file under
 * the user data folder.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using System.Collections;
using DravoVanSoftware.Common.Data;
using System.ComponentModel;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.UI.Controls;
using System.Windows.Forms;
using System.Collections.Generic;
using Page_SelectSource = DravoVanSoftware.SportTracks.UI.Forms.Import.Page_SelectSource;

namespace DravoVanSoftware.SportTracks.UI.Forms.Import
{
  using Application = global::DravoVanSoftware.SportTracks.Application;
  internal class Page_SourceDevice : UserControl, Page_SelectSource.IImportSourcePage, INotifyPropertyChanged
  {
    /// <summary>
    /// Backing delegate for PropertyChanged; the custom add and remove accessors swap it without
    /// locks.
    /// </summary>
    private PropertyChangedEventHandler propertyChangedEvent;
    private ImportDataWizard wizard;
    private ITheme theme;
    /// <summary>
    /// Assigned only when Application.Instance exists. Its FitnessDevices list is what MyDevices
    /// shows and what configure, add and remove edit in place.
    /// </summary>
    private SystemPreferences preferences;

    private System.ComponentModel.IContainer components;
    private DravoVanSoftware.Common.Visuals.TreeList treeDevices;
    protected DravoVanSoftware.Common.Visuals.Button btnRemove;
    private System.Windows.Forms.ToolTip toolTip;
    protected DravoVanSoftware.Common.Visuals.Button btnAddDevice;
    protected DravoVanSoftware.Common.Visuals.Button btnMyDevices;
    private System.Windows.Forms.Label labelFolder;
    protected DravoVanSoftware.Common.Visuals.Button btnConfigure;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;

    public Page_SourceDevice(ImportDataWizard wizard)
    {
      this.wizard = wizard;
      InitializeComponent();
      btnRemove.LeftImage = CommonResources.Images.Delete16;
      btnAddDevice.LeftImage = CommonResources.Images.DocumentAdd16;
      btnMyDevices.LeftImage = CommonResources.Images.Favorite16;
      btnConfigure.LeftImage = CommonResources.Images.Settings16;

      if (Application.Instance != null)
      {
          preferences = (SystemPreferences)Application.Instance.SystemPreferences;
      }

      // The index is filled here. The label provider and every comparer hold this same dictionary
      // instance rather than a copy.
      LoadFitnessDevices(wizard.FitnessDevices);
      // With no configured devices, the page opens on the full device list rather than an empty
      // one. This overrides the field initializer, which runs before the constructor body.
      if (preferences.FitnessDevices.Count == 0)
        filterOption = ImportDataWizard.DeviceFilterOptions.AllDevices;

      treeDevices.Columns.Add(new DravoVanSoftware.Common.Visuals.TreeList.Column());
      treeDevices.LabelProvider = new DeviceLabelProvider(fitnessDevicesById);
      btnMyDevices.Click += btnMyDevices_Click;
      btnAddDevice.Click += btnAddDevice_Click;
      btnConfigure.Click += btnConfigure_Click;
      btnRemove.Click += btnRemove_Click;
      treeDevices.SelectedItemsChanged += treeDevices_SelectedChanged;
      treeDevices.DoubleClick += treeDevices_DoubleClick;

      // Builds the first context menu; with nothing selected it has no items.
      RefreshTreeContextMenu();
    }

    public bool ShowDeviceToolbar
    {
      set
      {
        labelFolder.Visible = value;
        // Collapses the toolbar row of the table layout to zero height. 28 is the same height the
        // designer gives that row.
        tableLayoutPanelMain.RowStyles[0].Height = value ? 28 : 0;
      }
    }

    private ImportDataWizard.DeviceFilterOptions filterOption = ImportDataWizard.DeviceFilterOptions.MyDevices;
    public ImportDataWizard.DeviceFilterOptions DeviceFilterOption
    {
      set
      {
        // Setting the current value again does nothing, so the tree is not rebuilt and the
        // selection is not lost.
        if (filterOption != value)
        {
          filterOption = value;
          RefreshDeviceList();
          RefreshFilterOption();
        }
      }
    }

    private bool allowConfigureDevice = true;
    public bool AllowConfigureDevice
    {
      set
      {
        if (value != allowConfigureDevice)
        {
          allowConfigureDevice = value;
          RefreshTreeContextMenu();
        }
      }
    }

    private bool allowRemoveDevice = true;
    public bool AllowRemoveDevice
    {
      set
      {
        if (value != allowRemoveDevice)
        {
          allowRemoveDevice = value;
          RefreshTreeContextMenu();
        }
      }
    }

    public bool CanFinish
    {
       // This page never ends the wizard; the user must move on to the next page.
       get { return false; }
    }

    public bool CanNext
    {
      get
      {
        // Exactly one row must be selected. A plain device is always accepted because
        // ConfigureImportTask configures it. A configured entry is accepted only if its Id matches
        // a loaded device; otherwise it is drawn with the error image.
        if (treeDevices.Selected.Count == 1)
        {
          object d = treeDevices.Selected[0];
          return (d is IFitnessDevice) || (d is IConfiguredDevice && fitnessDevicesById.ContainsKey(((IConfiguredDevice)d).Id));
        }
        return false;
      }
    }

    public bool CanPrev
    {
      get { return true; }
    }

    public System.Windows.Forms.Control CreatePageControl()
    {
      return this;
    }

    /// <summary>
    /// Static, so every instance of this page shares it. ShowPage uses it to reselect the device
    /// the user last left the page on.
    /// </summary>
    private static IConfiguredDevice lastDevice = null;
    /// <summary>
    /// Remembers the selection only if it is a configured entry with a known device. Returning true
    /// means leaving the page is never blocked.
    /// </summary>
    public bool HidePage()
    {
      if (treeDevices.Selected.Count == 1)
      {
        object d = treeDevices.Selected[0];
        if (d is IConfiguredDevice)
        {
          IConfiguredDevice c = (IConfiguredDevice)d;
          if (fitnessDevicesById.ContainsKey(c.Id))
          {
            lastDevice = c;
          }
        }
      }
      return true;
    }

    public string PageName { get { return Title; } }

    /// <summary>
    /// Rebuilds the list on every visit and ignores the bookmark. If nothing is selected after the
    /// rebuild, the My devices views select the remembered device if it is still configured, else
    /// the first configured one. AllDevices leaves the tree unselected.
    /// </summary>
    public void ShowPage(string bookmark)
    {
      RefreshDeviceList();
      RefreshFilterOption();
      if (treeDevices.Selected.Count == 0)
      {
        switch (filterOption)
        {
          case ImportDataWizard.DeviceFilterOptions.MyDevices:
          case ImportDataWizard.DeviceFilterOptions.MyDevicesOrDefault:
            if (preferences.FitnessDevices.Count > 0)
            {
              if (preferences.FitnessDevices.Contains(lastDevice))
              {
                treeDevices.Selected = new object[] { lastDevice };
              }
              else
              {
                treeDevices.Selected = new object[] { preferences.FitnessDevices[0] };
              }
            }
            break;
        }
      }
    }

    public DravoVanSoftware.Common.Visuals.IPageStatus Status
    {
      get { return null; }
    }

    public void ThemeChanged(ITheme visualTheme)
    {
      theme = visualTheme;
      treeDevices.ThemeChanged(visualTheme);
      RefreshTreeContextMenu();
    }

    /// <summary>
    /// Empty, so PageName is empty too.
    /// </summary>
    public string Title { get { return ""; } }

    /// <summary>
    /// Replaces the designer's fixed tooltip text with localized resources, and re-reads the
    /// localized label text through RefreshFilterOption.
    /// </summary>
    public void UICultureChanged(CultureInfo culture)
    {
      toolTip.SetToolTip(btnMyDevices, Properties.Resources.UI_Forms_Import_Page_SourceDevice_btnMyDevices_Tooltip);
      toolTip.SetToolTip(btnAddDevice, Properties.Resources.UI_Forms_Import_Page_SourceDevice_btnAddDevice_Tooltip);
      toolTip.SetToolTip(btnConfigure, Properties.Resources.UI_Forms_Import_Page_SourceDevice_btnConfigure_Tooltip);
      toolTip.SetToolTip(btnRemove, Properties.Resources.UI_Forms_Import_Page_SourceDevice_btnRemove_Tooltip);
      RefreshFilterOption();
    }

    /// <summary>
    /// Returns false with no task set in these cases: the selection is not a single row, the user
    /// cancels configuration, configuring throws, or the device Id is unknown.
    /// </summary>
    public bool ConfigureImportTask()
    {
      // get device
      if (treeDevices.Selected.Count != 1)
        return false;

      object d = treeDevices.Selected[0];

      IConfiguredDevice device = null;
      if (d is IConfiguredDevice)
      {
        device = (IConfiguredDevice)d;
      }
      else if (d is IFitnessDevice)
      {
        // if user selects an uninitialized IFitnessDevice device, open settings before proceeding.
        try
        {
          IFitnessDevice fitnessDevice = (IFitnessDevice)d;
          // Null means there is no existing configuration. A null result is treated as the user
          // cancelling.
          string configurationInfo = fitnessDevice.Configure(null);
          if (configurationInfo == null)
            return false;

          // create a new configured device
          device = new GPSDevice(fitnessDevice.Id, configurationInfo);
          bool addNew = true;
          // Reuses an existing entry with the same Id and an identical configuration string.
          // Picking the same plain device and settings again therefore adds no duplicate.
          foreach (IConfiguredDevice cd in preferences.FitnessDevices)
          {
            if (cd.Id == device.Id && cd.Configuration == device.Configuration)
            {
              device = cd;
              addNew = false;
              break;
            }
          }
          if (addNew)
          { // add the device to the preferences
            preferences.FitnessDevices.Add(device);
          }

          // refresh display
          if (filterOption == ImportDataWizard.DeviceFilterOptions.AllDevices)
            filterOption = ImportDataWizard.DeviceFilterOptions.MyDevices;
          // The filter field is set directly, so these two calls run once rather than also through
          // the setter. The view is switched away from AllDevices so the new configured entry is
          // listed and can be selected.
          RefreshDeviceList();
          RefreshFilterOption();
          treeDevices.Selected = new object[] { device };
        }
        catch (Exception ex)
        {
          // Any failure while configuring is logged, and the user stays on this page.
          Logger.GetLogger(this.GetType()).Error(ex);
          return false;
        }
      }

      // An entry whose Id has no loaded device cannot be imported.
      if (device != null && fitnessDevicesById.ContainsKey(device.Id))
      {
        // Pairs the loaded device for that Id with the stored configuration captured now. Later
        // edits to the entry do not reach this importer.
        wizard.ImportTask = new DeviceImporter(fitnessDevicesById[device.Id], device.Configuration);        
        return true;
      }

      return false;
    }

    #region INotifyPropertyChanged Members
    /// <summary>
    /// Reads the current delegate, builds the combined one, and stores it only if no other thread
    /// changed the field in between; otherwise it retries. Remove follows the same pattern.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        PropertyChangedEventHandler handler;
        do
        {
          handler = propertyChangedEvent;
          PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(handler, value);
          if (Interlocked.CompareExchange(ref propertyChangedEvent, newHandler, handler) == handler)
            break;
        }
        while (true);
      }
      remove
      {
        PropertyChangedEventHandler handler;
        do
        {
          handler = propertyChangedEvent;
          PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(handler, value);
          if (Interlocked.CompareExchange(ref propertyChangedEvent, newHandler, handler) == handler)
            break;
        }
        while (true);
      }
    }
    #endregion

    /// <summary>
    /// CanNext depends on the selection, so listeners such as the wizard's Next button are told to
    /// recheck it.
    /// </summary>
    private void treeDevices_SelectedChanged(object sender, EventArgs e)
    {
      RefreshFilterOption();
      RefreshTreeContextMenu();
      OnPropertyChanged("CanNext");
    }

    private void treeDevices_DoubleClick(object sender, EventArgs e)
    {
      // Double-clicking moves forward only when Next itself would be allowed.
      if (treeDevices.Selected.Count > 0 && CanNext)
      {
        wizard.GoNext();
      }
    }

    private void btnMyDevices_Click(object sender, EventArgs e)
    {
      // Goes through the setter, so the list is rebuilt only if the filter actually changes.
      DeviceFilterOption = ImportDataWizard.DeviceFilterOptions.MyDevices;
      treeDevices.Focus();
    }

    private void btnAddDevice_Click(object sender, EventArgs e)
    {
      DeviceFilterOption = ImportDataWizard.DeviceFilterOptions.AllDevices;
      treeDevices.Focus();
    }

    /// <summary>
    /// Shared by the toolbar button and the context menu item. A null result from Configure means
    /// cancel and leaves the settings untouched. On success the configuration is changed on the
    /// same object held in preferences, and only its row is redrawn so the description updates.
    /// </summary>
    private void btnConfigure_Click(object sender, EventArgs e)
    {
      // get device
      if (treeDevices.Selected.Count == 1)
      {
        object d = treeDevices.Selected[0];
        if (d is IConfiguredDevice)
        {
          IConfiguredDevice dev = (IConfiguredDevice)d;
          if (fitnessDevicesById.ContainsKey(dev.Id))
          {
            string config = fitnessDevicesById[dev.Id].Configure(dev.Configuration);
            if (config != null)
            {
              dev.Configuration = config;
              treeDevices.RefreshElements(new object[] { dev });
            }
          }
        }
      }
      treeDevices.Focus();
    }

    private void btnRemove_Click(object sender, EventArgs e)
    {
      if (treeDevices.Selected.Count == 1)
      {
        object o = treeDevices.Selected[0];
        if (o is IConfiguredDevice)
        {
          // The neighbour row is found before removal, while the element is still in the tree.
          object nextSelected = treeDevices.FindNextSelectedAfterDelete(o);
          preferences.FitnessDevices.Remove((IConfiguredDevice)o);
          RefreshDeviceList();
          if (nextSelected != null)
            treeDevices.Selected = new object[] { nextSelected };
          else
            treeDevices.Selected = null;
        }
      }
    }

    #region Private Methods

    #region Devices

    /// <summary>
    /// Maps device Id to the loaded plugin device; configured entries are resolved through it by
    /// Id.
    /// </summary>
    Dictionary<Guid, IFitnessDevice> fitnessDevicesById = new Dictionary<Guid, IFitnessDevice>();
    private void LoadFitnessDevices(IList<IFitnessDevice> fitnessDevices)
    {
      // all devices
      foreach (IFitnessDevice fitnessDevice in fitnessDevices)
      {
        try
        {
          // Dictionary.Add throws on a repeated Id. That is caught and logged, so the first device
          // with a given Id wins and later ones are skipped.
          fitnessDevicesById.Add(fitnessDevice.Id, fitnessDevice);
        }
        catch (Exception e)
        {
          Logger.GetLogger(this.GetType()).Error(e);
        }
      }
    }

    /// <summary>
    /// EndUpdate sits in finally so the tree leaves update mode even if building the list throws.
    /// </summary>
    private void RefreshDeviceList()
    {
      try
      {
        treeDevices.BeginUpdate();
        switch (filterOption)
        {
          case ImportDataWizard.DeviceFilterOptions.AllDevices:
            List<object> IFitnessDeviceList = new List<object>();
            foreach (IFitnessDevice device in fitnessDevicesById.Values)
            {
              IFitnessDeviceList.Add(device);
            }
            IFitnessDeviceList.Sort(new FitnessDeviceNameComparer(fitnessDevicesById));
            treeDevices.RowData = IFitnessDeviceList;
            break;
          case ImportDataWizard.DeviceFilterOptions.MyDevices:
            // Binds the preferences list itself, unsorted, in the order the user added devices.
            treeDevices.RowData = preferences.FitnessDevices;
            break;
          // Lists every configured entry, plus a plain row for each loaded device that has no
          // configured entry. For example, with entry A for Id 1 and loaded devices 1 and 2, the
          // rows are A and device 2, sorted by name.
          case ImportDataWizard.DeviceFilterOptions.MyDevicesOrDefault:
            List<object> configuredAndDefaultDevices = new List<object>();
            List<Guid> configuredDeviceIds = new List<Guid>();
            foreach (IConfiguredDevice device in preferences.FitnessDevices)
            {
              configuredDeviceIds.Add(device.Id);
              configuredAndDefaultDevices.Add(device);
            }
            foreach (IFitnessDevice fitnessDevice in fitnessDevicesById.Values)
            {
              if (!configuredDeviceIds.Contains(fitnessDevice.Id))
              {
                configuredAndDefaultDevices.Add(fitnessDevice);
              }
            }
            configuredAndDefaultDevices.Sort(new FitnessDeviceNameComparer(fitnessDevicesById));
            treeDevices.RowData = configuredAndDefaultDevices;
            break;
        }
      }
      finally
      {
        treeDevices.EndUpdate();
      }
    }

    /// <summary>
    /// Orders rows by device name; a configured entry uses the name of its loaded device.
    /// String.CompareTo is culture-sensitive.
    /// </summary>
    private class FitnessDeviceNameComparer : IComparer<object>
    {
      private readonly IDictionary<Guid, IFitnessDevice> fitnessDevicesById;

      public FitnessDeviceNameComparer(IDictionary<Guid, IFitnessDevice> fitnessDevicesById)
      {
        this.fitnessDevicesById = fitnessDevicesById;
      }

      public int Compare(object x, object y)
      {
        string s1 = SortName(x);
        string s2 = SortName(y);
        return s1.CompareTo(s2);
      }

      private string SortName(object obj)
      {
        if (obj is IFitnessDevice)
        {
          return ((IFitnessDevice)obj).Name;
        }
        else if (obj is IConfiguredDevice)
        {
          IConfiguredDevice configuredDevice = (IConfiguredDevice)obj;
          if (fitnessDevicesById.ContainsKey(configuredDevice.Id))
          {
            return fitnessDevicesById[configuredDevice.Id].Name;
          }
        }
        // Exception case, sort to top
        return "_";
      }
    }

    /// <summary>
    /// Supplies each row's icon and multi-line text from the same Id index used elsewhere.
    /// </summary>
    private class DeviceLabelProvider : DravoVanSoftware.Common.Visuals.TreeList.ILabelProvider
    {
      private readonly IDictionary<Guid, IFitnessDevice> fitnessDevicesById;

      public DeviceLabelProvider(IDictionary<Guid, IFitnessDevice> fitnessDevicesById)
      {
        this.fitnessDevicesById = fitnessDevicesById;
      }

      #region ILabelProvider Members

      public Image GetImage(object element, DravoVanSoftware.Common.Visuals.TreeList.Column column)
      {
        if (element is IFitnessDevice)
        {
          return ((IFitnessDevice)element).Image;
        }
        else if (element is IConfiguredDevice)
        {
          IConfiguredDevice d = (IConfiguredDevice)element;
          if (fitnessDevicesById.ContainsKey(d.Id))
            return fitnessDevicesById[d.Id].Image;
          // A configured entry whose device is no longer loaded is flagged with the error image.
          return Properties.Resources.Image_24_RedRoundError;
        }
        return null;
      }

      public string GetText(object element, DravoVanSoftware.Common.Visuals.TreeList.Column column)
      {
        if (element is IFitnessDevice)
        {
          // The leading newline pushes a plain device's one-line name down, so it lines up with
          // two-line configured rows in the 50-pixel rows.
          return Environment.NewLine + ((IFitnessDevice)element).Name;
        }
        else if (element is IConfiguredDevice)
        {
          IConfiguredDevice d = (IConfiguredDevice)element;
          if (fitnessDevicesById.ContainsKey(d.Id))
          {
            // For example, "Name" plus a newline plus "Port" splits into 2 parts, which is under
            // 3, so a newline is prepended, giving three lines.
            string s = fitnessDevicesById[d.Id].ConfiguredDescription(d.Configuration);
            // Add extra new line if description has fewer than 3 lines, to match 2 rows needed for GPSDevice
            if (s.Split(new string[] { Environment.NewLine}, StringSplitOptions.None).Length < 3)
              s = Environment.NewLine + s;
            return s;
          }
          // Unknown devices get the same leading newline as plain ones.
          return Environment.NewLine + Properties.Resources.UI_Forms_Import_Page_SourceDevice_UnknownDevice_Text;
        }
        return "";
      }

      #endregion
    }

    /// <summary>
    /// The import task handed to the wizard. It holds the device and configuration string chosen on
    /// this page.
    /// </summary>
    private class DeviceImporter : ImportDataWizard.IImportTask
    {
      private IFitnessDevice fitnessDevice;
      private string configurationInfo;
      public DeviceImporter(IFitnessDevice fitnessDevice, string configurationInfo)
      {
        this.fitnessDevice = fitnessDevice;
        this.configurationInfo = configurationInfo;
      }

      #region IImportTask Members

      /// <summary>
      /// Wraps the wizard in a saver so every activity the device adds is recorded. Saving runs
      /// whatever the device import returned, and that result is passed back unchanged.
      /// </summary>
      public bool Import(ImportDataWizard wizard)
      {
        ActivityImportSaver saver = new ActivityImportSaver(wizard);
        bool ret = fitnessDevice.Import(configurationInfo, wizard, saver);
        saver.SaveImportedActivities(fitnessDevice);
        return ret;
      }
      public bool SkipSelectItems
      {
        get
        {
          return false;
        }
      }
      #endregion

      /// <summary>
      /// Forwards AddActivity to the wizard and keeps a list of the activities created, so they can
      /// be written to disk afterwards.
      /// </summary>
      private class ActivityImportSaver : DravoVanSoftware.Common.Visuals.Fitness.IImportResults
      {
        private DravoVanSoftware.Common.Visuals.Fitness.IImportResults parent;

        public ActivityImportSaver(DravoVanSoftware.Common.Visuals.Fitness.IImportResults parent)
        {
          this.parent = parent;
        }

        private IList<DravoVanSoftware.Common.Data.Fitness.IActivity> activitiesImported = new List<DravoVanSoftware.Common.Data.Fitness.IActivity>();
        public DravoVanSoftware.Common.Data.Fitness.IActivity AddActivity(DateTime start)
        {
          DravoVanSoftware.Common.Data.Fitness.IActivity activity = parent.AddActivity(start);
          this.activitiesImported.Add(activity);
          return activity;
        }

        /// <summary>
        /// Returns early with nothing imported, so no folder is created. Directory.CreateDirectory
        /// also creates the missing Imported parent folder.
        /// </summary>
        public void SaveImportedActivities(IFitnessDevice fitnessDevice)
        {
          if (this.activitiesImported.Count == 0)
            return;

          //Imported\device_name
          string saveFolderPath = Path.Combine(Application.Instance.Configuration.UserDataFolder, "Imported");
          // Each device gets its own folder named after the device, with characters not allowed in
          // paths replaced by '-'.
          string deviceFolderName = PathUtils.ReplaceIllegalChars(fitnessDevice.Name, '-');
          saveFolderPath = Path.Combine(saveFolderPath, deviceFolderName);

          if (!Directory.Exists(saveFolderPath))
          {
            Directory.CreateDirectory(saveFolderPath);
          }

          foreach (var activity in this.activitiesImported)
          {
            // The file name is built from the start time, so activities without one are not saved.
            if (activity.StartTime == DateTime.MinValue)
            {
              continue;
            }

            //Construct filename
            string fileName = activity.StartTime.Year.ToString() + "-" + activity.StartTime.Month.ToString("00") + "-" + activity.StartTime.Day.ToString("00") + "T" +
                              activity.StartTime.Hour.ToString("00") + "-" + activity.StartTime.Minute.ToString("00") + "-" + activity.StartTime.Second.ToString("00") + "Z.fitlog";
            // Names follow the pattern year-MM-ddTHH-mm-ssZ.fitlog, with each field after the year
            // padded to two digits, using the start time as stored.
            string savePath = Path.Combine(saveFolderPath, fileName);

            //Check if it's not already serialized
            if (File.Exists(savePath))
            {
              // An existing file is never overwritten. Of two activities starting in the same
              // second for one device, only the first is kept.
              continue;
            }

            //Convert to xml file
            Xml.DravoVanSoftware.FitnessLogbook.v3.FitnessWorkbook workbook = DravoVanSoftware.SportTracks.Xml.DravoVanSoftware.FitnessLogConvert.ToFitnessWorkbook(
              DravoVanSoftware.SportTracks.Application.Instance.Logbook, //Logbook
              activity); //Activity

            //XML Serialize workbook
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(workbook.GetType());
            // Writes UTF-8 XML straight to the target path, and the writer is closed once the
            // workbook is serialized.
            System.Xml.XmlTextWriter savePathWriter = new System.Xml.XmlTextWriter(savePath, Encoding.UTF8);

            serializer.Serialize(savePathWriter, workbook);
            savePathWriter.Close();
          }
        }
      }
    }
    #endregion
    #endregion

    #region Private Methods
    /// <summary>
    /// Highlights the button for the current filter; MyDevicesOrDefault highlights neither. It also
    /// re-enables Remove and Configure for the current selection, and MyDevicesOrDefault shares the
    /// All devices label.
    /// </summary>
    private void RefreshFilterOption()
    {
      btnMyDevices.Selected = (filterOption == ImportDataWizard.DeviceFilterOptions.MyDevices);
      btnAddDevice.Selected = (filterOption == ImportDataWizard.DeviceFilterOptions.AllDevices);
      btnRemove.Enabled = CanRemoveSelectedDevice;
      btnConfigure.Enabled = CanConfigureSelectedDevice;

      switch (filterOption)
      {
        case ImportDataWizard.DeviceFilterOptions.AllDevices:
        case ImportDataWizard.DeviceFilterOptions.MyDevicesOrDefault:
          labelFolder.Text = Properties.Resources.UI_Forms_Import_Page_SourceDevice_AllDevices_Text;
          break;
        case ImportDataWizard.DeviceFilterOptions.MyDevices:
          labelFolder.Text = Properties.Resources.UI_Forms_Import_Page_SourceDevice_MyDevices_Text;
          break;
      }
    }

    /// <summary>
    /// Rebuilt from scratch with the current theme on each call. It offers only the actions allowed
    /// for the selection, and they call the same handlers as the toolbar buttons.
    /// </summary>
    private void RefreshTreeContextMenu()
    {
      treeDevices.ContextMenuStrip = new STContextMenu(theme);
      if (CanConfigureSelectedDevice)
      {
        treeDevices.ContextMenuStrip.Items.Add(new System.Windows.Forms.ToolStripMenuItem(Properties.Resources.Actions_OtherTasks_OpenSettingsView_Title,
                                                                                       CommonResources.Images.Settings16,
                                                                                       new EventHandler(btnConfigure_Click)));
      }
      if (CanRemoveSelectedDevice)
      {
        treeDevices.ContextMenuStrip.Items.Add(new System.Windows.Forms.ToolStripMenuItem(CommonResources.Text.ActionRemove,
                                                                                       CommonResources.Images.Delete16,
                                                                                       new EventHandler(btnRemove_Click)));
      }
    }
    
    /// <summary>
    /// Raised from the selection handler with the name of the property that changed.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
      if (propertyChangedEvent != null)
        propertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Configuring needs the permission flag and one selected configured entry whose device is
    /// loaded, since the loaded device opens the settings.
    /// </summary>
    private bool CanConfigureSelectedDevice
    {
      get
      {
        return allowConfigureDevice 
            && treeDevices.Selected.Count == 1 
            && treeDevices.Selected[0] is IConfiguredDevice 
            && fitnessDevicesById.ContainsKey(((IConfiguredDevice)treeDevices.Selected[0]).Id);
      }
    }

    /// <summary>
    /// Unlike configuring, removal does not need a known device Id, so entries for missing devices
    /// can still be deleted.
    /// </summary>
    private bool CanRemoveSelectedDevice
    {
      get
      {
        return allowRemoveDevice && treeDevices.Selected.Count == 1 && treeDevices.Selected[0] is IConfiguredDevice;
      }
    }
    #endregion

    #region Component Designer generated code
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The table has five columns: the label, then four 24-pixel buttons in row 0, with the tree
    /// spanning all columns in row 1. Row 0's 28 pixels is what ShowDeviceToolbar collapses.
    /// MultiSelect is off, so the user can pick at most one row.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.treeDevices = new DravoVanSoftware.Common.Visuals.TreeList();
      this.btnRemove = new DravoVanSoftware.Common.Visuals.Button();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.btnAddDevice = new DravoVanSoftware.Common.Visuals.Button();
      this.btnMyDevices = new DravoVanSoftware.Common.Visuals.Button();
      this.btnConfigure = new DravoVanSoftware.Common.Visuals.Button();
      this.labelFolder = new System.Windows.Forms.Label();
      this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanelMain.SuspendLayout();
      this.SuspendLayout();
      // 
      // treeDevices
      // 
      this.treeDevices.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.treeDevices.BackColor = System.Drawing.Color.Transparent;
      this.treeDevices.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.SmallRoundShadow;
      this.treeDevices.CheckBoxes = false;
      this.tableLayoutPanelMain.SetColumnSpan(this.treeDevices, 5);
      this.treeDevices.DefaultIndent = 15;
      this.treeDevices.DefaultRowHeight = 50;
      this.treeDevices.HeaderRowHeight = 21;
      this.treeDevices.Location = new System.Drawing.Point(0, 28);
      this.treeDevices.Margin = new System.Windows.Forms.Padding(0);
      this.treeDevices.MultiSelect = false;
      this.treeDevices.Name = "treeDevices";
      this.treeDevices.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.None;
      this.treeDevices.NumLockedColumns = 0;
      this.treeDevices.RowAlternatingColors = false;
      this.treeDevices.RowHotlightColor = System.Drawing.Color.FromArgb(200, 51, 94, 168);
      this.treeDevices.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
      this.treeDevices.RowHotlightMouse = false;
      this.treeDevices.RowSelectedColor = System.Drawing.SystemColors.Highlight;
      this.treeDevices.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
      this.treeDevices.RowSeparatorLines = false;
      this.treeDevices.ShowLines = false;
      this.treeDevices.ShowPlusMinus = false;
      this.treeDevices.Size = new System.Drawing.Size(483, 265);
      this.treeDevices.TabIndex = 5;
      // 
      // btnRemove
      // 
      this.btnRemove.BackColor = System.Drawing.Color.Transparent;
      this.btnRemove.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
      this.btnRemove.CenterImage = null;
      this.btnRemove.DialogResult = System.Windows.Forms.DialogResult.None;
      this.btnRemove.Enabled = false;
      this.btnRemove.HyperlinkStyle = false;
      this.btnRemove.ImageMargin = 2;
      this.btnRemove.LeftImage = null;
      this.btnRemove.Location = new System.Drawing.Point(459, 1);
      this.btnRemove.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
      this.btnRemove.Name = "btnRemove";
      this.btnRemove.PushStyle = true;
      this.btnRemove.RightImage = null;
      this.btnRemove.Size = new System.Drawing.Size(24, 24);
      this.btnRemove.TabIndex = 4;
      this.btnRemove.TextAlign = System.Drawing.StringAlignment.Near;
      this.btnRemove.TextLeftMargin = 2;
      this.btnRemove.TextRightMargin = 2;
      this.toolTip.SetToolTip(this.btnRemove, "Remove device");
      // 
      // btnAddDevice
      // 
      this.btnAddDevice.BackColor = System.Drawing.Color.Transparent;
      this.btnAddDevice.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
      this.btnAddDevice.CenterImage = null;
      this.btnAddDevice.DialogResult = System.Windows.Forms.DialogResult.None;
      this.btnAddDevice.HyperlinkStyle = false;
      this.btnAddDevice.ImageMargin = 2;
      this.btnAddDevice.LeftImage = null;
      this.btnAddDevice.Location = new System.Drawing.Point(411, 1);
      this.btnAddDevice.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
      this.btnAddDevice.Name = "btnAddDevice";
      this.btnAddDevice.PushStyle = true;
      this.btnAddDevice.RightImage = null;
      this.btnAddDevice.Size = new System.Drawing.Size(24, 24);
      this.btnAddDevice.TabIndex = 2;
      this.btnAddDevice.TextAlign = System.Drawing.StringAlignment.Near;
      this.btnAddDevice.TextLeftMargin = 2;
      this.btnAddDevice.TextRightMargin = 2;
      this.toolTip.SetToolTip(this.btnAddDevice, "Show all devices");
      // 
      // btnMyDevices
      // 
      this.btnMyDevices.BackColor = System.Drawing.Color.Transparent;
      this.btnMyDevices.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
      this.btnMyDevices.CenterImage = null;
      this.btnMyDevices.DialogResult = System.Windows.Forms.DialogResult.None;
      this.btnMyDevices.HyperlinkStyle = false;
      this.btnMyDevices.ImageMargin = 2;
      this.btnMyDevices.LeftImage = null;
      this.btnMyDevices.Location = new System.Drawing.Point(387, 1);
      this.btnMyDevices.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
      this.btnMyDevices.Name = "btnMyDevices";
      this.btnMyDevices.PushStyle = true;
      this.btnMyDevices.RightImage = null;
      this.btnMyDevices.Size = new System.Drawing.Size(24, 24);
      this.btnMyDevices.TabIndex = 1;
      this.btnMyDevices.TextAlign = System.Drawing.StringAlignment.Near;
      this.btnMyDevices.TextLeftMargin = 2;
      this.btnMyDevices.TextRightMargin = 2;
      this.toolTip.SetToolTip(this.btnMyDevices, "Show my devices");
      // 
      // btnConfigure
      // 
      this.btnConfigure.BackColor = System.Drawing.Color.Transparent;
      this.btnConfigure.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
      this.btnConfigure.CenterImage = null;
      this.btnConfigure.DialogResult = System.Windows.Forms.DialogResult.None;
      this.btnConfigure.HyperlinkStyle = false;
      this.btnConfigure.ImageMargin = 2;
      this.btnConfigure.LeftImage = null;
      this.btnConfigure.Location = new System.Drawing.Point(435, 1);
      this.btnConfigure.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
      this.btnConfigure.Name = "btnConfigure";
      this.btnConfigure.PushStyle = true;
      this.btnConfigure.RightImage = null;
      this.btnConfigure.Size = new System.Drawing.Size(24, 24);
      this.btnConfigure.TabIndex = 3;
      this.btnConfigure.TextAlign = System.Drawing.StringAlignment.Near;
      this.btnConfigure.TextLeftMargin = 2;
      this.btnConfigure.TextRightMargin = 2;
      this.toolTip.SetToolTip(this.btnConfigure, "Device settings");
      // 
      // labelFolder
      // 
      this.labelFolder.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.labelFolder.Location = new System.Drawing.Point(0, 7);
      this.labelFolder.Margin = new System.Windows.Forms.Padding(0, 7, 0, 0);
      this.labelFolder.Name = "labelFolder";
      this.labelFolder.Size = new System.Drawing.Size(387, 16);
      this.labelFolder.TabIndex = 0;
      this.labelFolder.Text = "My devices:";
      // 
      // tableLayoutPanelMain
      // 
      this.tableLayoutPanelMain.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.tableLayoutPanelMain.ColumnCount = 5;
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 24F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 24F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 24F));
      this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 24F));
      this.tableLayoutPanelMain.Controls.Add(this.labelFolder, 0, 0);
      this.tableLayoutPanelMain.Controls.Add(this.treeDevices, 0, 1);
      this.tableLayoutPanelMain.Controls.Add(this.btnRemove, 4, 0);
      this.tableLayoutPanelMain.Controls.Add(this.btnConfigure, 3, 0);
      this.tableLayoutPanelMain.Controls.Add(this.btnMyDevices, 1, 0);
      this.tableLayoutPanelMain.Controls.Add(this.btnAddDevice, 2, 0);
      this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
      this.tableLayoutPanelMain.RowCount = 2;
      this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
      this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanelMain.Size = new System.Drawing.Size(483, 293);
      this.tableLayoutPanelMain.TabIndex = 6;
      // 
      // Page_SourceDevice
      // 
      this.Controls.Add(this.tableLayoutPanelMain);
      this.Name = "Page_SourceDevice";
      this.Size = new System.Drawing.Size(483, 293);
      this.tableLayoutPanelMain.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion
  }
}
