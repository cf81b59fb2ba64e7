/*
 * Holds the proxy settings and reports every real change twice: first to the owning
 * SystemPreferences under an InternetSettings-prefixed name, then to its own PropertyChanged
 * listeners under the bare property name. Setters ignore assignments equal to the current value,
 * so neither notification fires for them.
 */
using System.Windows.Forms;

using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Data.Preferences;
using DravoVanSoftware.SportTracks.Data.Settings;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.Data.Settings
{
   class InternetSettings : IInternetSettings, INotifyPropertyChanged
   {
      /// <summary>
      /// These constants match the bare names passed to OnPropertyChanged, so listeners can compare
      /// the event's PropertyName against them.
      /// </summary>
      public class PropertyName
      {
         public const string UseProxy = "UseProxy";
         public const string ProxyHost = "ProxyHost";
         public const string ProxyPort = "ProxyPort";
         public const string ProxyUsername = "ProxyUsername";
         public const string ProxyPassword = "ProxyPassword";
      }

      public InternetSettings(SystemPreferences preferences)
      {
         this.preferences = preferences;
      }

      public bool UseProxy
      {
         get
         {
            return (bUseProxy);
         }
         set
         {
            // Assigning the current value changes nothing and raises nothing.
            if (value != bUseProxy)
            {
               bUseProxy = value;

               // The prefixed name identifies this setting within the system-wide preferences; the
               // preferences are told before local listeners.
               preferences.NotifyPropertyChanged("InternetSettings.UseProxy");
               OnPropertyChanged("UseProxy");
            }
         }
      }

      public string ProxyHost
      {
         get
         {
            return (proxyHost);
         }
         set
         {
            // String != compares contents, so assigning an equal string from another source raises
            // nothing, while a change between null and empty counts as a change.
            if (value != proxyHost)
            {
               proxyHost = value;

               preferences.NotifyPropertyChanged("InternetSettings.ProxyHost");
               OnPropertyChanged("ProxyHost");
            }
         }
      }

      public int ProxyPort
      {
         get
         {
            return (proxyPort);
         }
         set
         {
            if (value != proxyPort)
            {
               proxyPort = value;

               preferences.NotifyPropertyChanged("InternetSettings.ProxyPort");
               OnPropertyChanged("ProxyPort");
            }
         }
      }

      public string ProxyUsername
      {
         get
         {
            return (proxyUsername);
         }
         set
         {
            if (value != proxyUsername)
            {
               proxyUsername = value;

               preferences.NotifyPropertyChanged("InternetSettings.ProxyUsername");
               OnPropertyChanged("ProxyUsername");
            }
         }
      }

      public string ProxyPassword
      {
         get
         {
            return (proxyPassword);
         }
         set
         {
            if (value != proxyPassword)
            {
               proxyPassword = value;

               preferences.NotifyPropertyChanged("InternetSettings.ProxyPassword");
               OnPropertyChanged("ProxyPassword");
            }
         }
      }

      SystemPreferences preferences;
      /// <summary>
      /// Values before any setter runs: proxy off, port 80, and empty host and credentials.
      /// </summary>
      bool bUseProxy = false;
      string proxyHost = "";
      int proxyPort = 80; 
      string proxyUsername = "";
      string proxyPassword = "";

      #region INotifyPropertyChanged Members
      public event PropertyChangedEventHandler PropertyChanged;
      /// <summary>
      /// Because it is internal, other code in the assembly can call it too; with no handler
      /// attached it does nothing.
      /// </summary>
      internal void OnPropertyChanged(string propertyName)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }

      #endregion
   }
}
