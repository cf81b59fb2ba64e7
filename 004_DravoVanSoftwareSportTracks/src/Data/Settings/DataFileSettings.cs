using System;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.Data.Settings
{
    /// <summary>
    /// Where logbooks and their backups go, how many backups are kept and whether closing asks
    /// before saving. Like the other settings sections, each real change notifies the owning
    /// SystemPreferences with a "DataFileSettings."-prefixed name, then its own listeners.
    /// </summary>
    class DataFileSettings : INotifyPropertyChanged
    {
        private SystemPreferences preferences;
        private bool promptToSave = true;
        private int numBackupCopies = 3;
        private string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private string backupFolder = "";

        public DataFileSettings(SystemPreferences preferences)
        {
            this.preferences = preferences;
        }

        public bool PromptToSave
        {
            get { return promptToSave; }
            set { if (value != promptToSave) { promptToSave = value; Changed("PromptToSave"); } }
        }

        /// <summary>
        /// Backups kept of each logbook; 0 turns backups off.
        /// </summary>
        public int NumBackupCopies
        {
            get { return numBackupCopies; }
            set { if (value != numBackupCopies) { numBackupCopies = value; Changed("NumBackupCopies"); } }
        }

        public string DataFolder
        {
            get { return dataFolder; }
            set { if (value != dataFolder) { dataFolder = value ?? ""; Changed("DataFolder"); } }
        }

        /// <summary>
        /// Empty means beside the logbook.
        /// </summary>
        public string BackupFolder
        {
            get { return backupFolder; }
            set { if (value != backupFolder) { backupFolder = value ?? ""; Changed("BackupFolder"); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string propertyName)
        {
            if (preferences != null)
                preferences.NotifyPropertyChanged("DataFileSettings." + propertyName);
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
