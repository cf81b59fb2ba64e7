using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Xml;
using System.IO;
using DravoVanSoftware.Common.Visuals;
using System.Management;
using System.Threading;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace DravoVanSoftware.SportTracks.Util
{
   /// <summary>
   /// Holds the trial limits and trial messages, and reads, verifies and saves the license file. It
   /// also derives the install id a license is tied to.
   /// </summary>
   class Licensing
   {
      // Change these values to customize the code to your trial restrictions.
      public static Color TrialPanelMessageBackColor { get { return Color.FromArgb(255, 248, 204); } }
      public static int MaxDaysUseTrial { get { return 14; }}

      public static int MaximumUnpriviledgedPluginCount { get { return 2; } }// the number of plugins allowed for the trial
      public static int MaximumEquipmentItems { get { return 2; } } // the number of equipment items allowed
      public static int MaximumAthleteHistoryMonths { get { return 3; } } // the number of months hidden

      /// <summary>
      /// Returns a fresh array on each get, so a caller cannot change the list others see. Its size
      /// is fixed.
      /// </summary>
      public static IList<String> TrialReportGroupByIds { get {
         return new String[] {
            Data.GroupedActivities.GroupBy.None.ToString(),
            Data.GroupedActivities.GroupBy.Day.ToString(),
            Data.GroupedActivities.GroupBy.Week.ToString(),
            Data.GroupedActivities.GroupBy.Month.ToString(),
            Data.GroupedActivities.GroupBy.YearMonth.ToString()
         };
      }}

      // clear dialogs
      public static void ShowTrialError_TooManyPlugins(int numUnlicensedPluginsNotLoaded)
      {
         ShowTrialError(
            String.Format(Properties.Resources.Licensing_Error_TooManyPlugins_Title, "SportTracks"),
            String.Format(Properties.Resources.Licensing_Error_TooManyPlugins_Text, "SportTracks", MaximumUnpriviledgedPluginCount));
      }

      public static void ShowTrialError_CantAddPlugin(IDialogPage page)
      {
         ShowTrialError(
            page.Title,
            String.Format(Properties.Resources.Licensing_Error_CantAddPlugin_Text, "SportTracks", MaximumUnpriviledgedPluginCount));
      }

      public static void ShowTrialError_CantAddEquipment(IAction addAction)
      {
         ShowTrialError(
            addAction.Title,
            String.Format(Properties.Resources.Licensing_Error_CantAddEquipment_Text, "SportTracks", MaximumEquipmentItems));
      }

      public static void ShowTrialError_CantAddCustomField()
      {
         ShowTrialError(
            Properties.Resources.UI_Views_LogbookProperties_CustomDataFieldsPage_Title,
            String.Format(Properties.Resources.Licensing_Error_CantAddCustomField_Text, "SportTracks"));
      }

      public static void ShowTrialError_CantGroupByReports(string groupByLabel)
      {
         ShowTrialError(
            Properties.Resources.UI_Views_Activities_Reports_MainView_Title,
            String.Format(Properties.Resources.Licensing_Error_CantGroupByReports_Text, "SportTracks", groupByLabel));
      }

      public static void ShowTrialError_CantAutoroute()
      {
         ShowTrialError(
            Properties.Resources.UI_Forms_ExtendRouteDialog_Title,
            String.Format(Properties.Resources.Licensing_Error_CantAutoroute_Text, "SportTracks"));
      }

      public static DialogResult ShowTrialError_OverwriteSavedActivityReport()
      {
         return ShowTrialError(
            Properties.Resources.UI_Views_Activities_Reports_MainView_Title,
            String.Format(Properties.Resources.Licensing_Warning_OverwriteSavedActivityReport_Text, "SportTracks"),
            MessageBoxButtons.OKCancel);
      }

      private static DialogResult ShowTrialError(string title, string text)
      {
         return ShowTrialError(title, text, MessageBoxButtons.OK);
      }

      /// <summary>
      /// All trial messages share the grey lock image. The dialog result is returned so the
      /// OKCancel variant can be acted on.
      /// </summary>
      private static DialogResult ShowTrialError(string title, string text, MessageBoxButtons buttons)
      {
         MessageDialog dialog = new MessageDialog();
         dialog.Image = Properties.Resources.Image_32_GreyLock;
         dialog.Text = title;
         dialog.LabelText = text;
         dialog.Buttons = buttons;
         return dialog.ShowDialog();
      }

      // other trail text messages:
      public static string PluginDisabledTrialText()
      {
         return Properties.Resources.Licensing_Error_PluginDisabled_Text;
      }

      public static string AthleteHistoryTrialLimitedText(IValueRange<DateTime> hiddenDates)
      {
         // The upper bound of the hidden range is shown as a short date.
         return String.Format(Properties.Resources.Licensing_Warning_AthleteHistoryHidden_Text, MaximumAthleteHistoryMonths, hiddenDates.Upper.ToShortDateString());
      }


      /// <summary>
      /// Verifies that the license information is valid. If it cannot be read or decrypted,
      /// an exception will be thrown.
      /// </summary>
      /// <param name="info">The license to verify</param>
      public static void VerifyLicenseInfo(LicenseInfo info)
      {
         // Any exception below marks the info CorruptLicenseFile and is rethrown. A decryptable
         // code whose invoice or install id does not match only sets InvalidLicense and does not
         // throw.
         try 
         {       		
            String swInstallId = SoftwareInstallId;

            // The following checks are prone to break when upgrading/converting
            // to a future version of ST.
            if (info.InvoiceId == null || info.InvoiceId.Length == 0)
               throw new Exception("License invoice id blank.");
            if (info.InstallId == null || info.InstallId.Length == 0)
               throw new Exception("License install id blank.");
            if (info.ActivationCode == null || info.ActivationCode.Length == 0)
               throw new Exception("License activation code blank.");
            // This is an exact, case-sensitive comparison. GetMachineInstallId yields lowercase
            // hex.
            if (info.InstallId != swInstallId)
               throw new Exception("Install id does not match system.");

            String[] decryptData = new String[0];
            try 
            {
               String decryptText = PublicKeyCrypto.Decrypt(info.ActivationCode, PublicKeyCrypto.DefaultPublicKey, PublicKeyCrypto.DefaultModulo);

               // The decrypted text is backslash-separated: invoice id, install id, then expiry.
               // Fields past the third are ignored.
               decryptData = decryptText.Split('\\');

               // Expecting three fields: invoice id, sw install id, expire date
               if (decryptData.Length < 3)
                  throw new Exception();

               // Characters 0-3 are the year, 4-5 the month and 6-7 the day. A string that is too
               // short or holds an impossible day throws, and the catch below reports it as
               // undecryptable.
               String expireDate = decryptData[2];

               // Format (YYYYMMDD)
               info.ExpirationDate = new DateTime(Int32.Parse(expireDate.Substring(0, 4)),
                                                  Int32.Parse(expireDate.Substring(4, 2)),
                                                  Int32.Parse(expireDate.Substring(6, 2)));
            }
            catch 
            {
               throw new Exception("Activation code could not be decrypted");
            }

            // Invoice ids match ignoring dashes and case, while the install id must match exactly.
            if (!InvoiceIdsMatch(decryptData[0], info.InvoiceId) || decryptData[1] != swInstallId)
            {
               info.Status = LicenseStatus.InvalidLicense;
            }
            else
            {
               // Adopts the invoice id as decrypted, which is the form SaveLicenseFile writes
               // next.
               info.InvoiceId = decryptData[0];

               // ExpirationDate has no time part, so the license is still valid on that day itself
               // and becomes Expired from the next day.
               if (DateTime.Today > info.ExpirationDate)
                  info.Status = LicenseStatus.Expired;
               else
                  info.Status = LicenseStatus.ValidLicense;
            }
         }
         catch (Exception e)
         {
            info.Status = LicenseStatus.CorruptLicenseFile;
            throw e;
         }
      }

      /// <summary>
      /// Makes an attempt to connect to the web site and refresh the license.
      /// If the activation code on the server does not match the current license,
      /// it will attempt to save the new license.
      /// </summary>
      /// <param name="info"></param>
      public static void RevalidateLicense(Licensing.LicenseInfo info)
      {
         // Only a valid license with a file on disk is revalidated.
         if (info.Status != Licensing.LicenseStatus.ValidLicense || !File.Exists(LicenseFile))
            return;

         // Every 7 days, revalidate the key online in case it may have been activated.         
         try
         {
            FileInfo fileinfo = new FileInfo(LicenseFile);
            // The file's last write time serves as the last-check time. It changes only when
            // SaveLicenseFile runs, so a failed online attempt is retried on a later call.
            TimeSpan span = DateTime.Now - fileinfo.LastWriteTime;
            if (span.TotalDays > 7)
               ThreadPool.QueueUserWorkItem(new WaitCallback(DoRevalidateLicense), info);
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Check the current license file, verifying the data and if it
      /// is valid or not.
      /// </summary>
      /// <returns></returns>
      public static LicenseInfo CheckLicense()
      {
         // Without a file, this returns NotLicensed with empty fields.
         LicenseInfo info = new LicenseInfo();

         if (!File.Exists(LicenseFile))
         {
            return info;
         }
         // Make sure the information is correct for InstallId, ActivationCode, and Invoice ID
         try
         {
            using (StreamReader sr = new StreamReader(LicenseFile))
            {
               // The line order must match SaveLicenseFile. A missing line reads as null, which
               // VerifyLicenseInfo rejects as blank.
               info.InvoiceId = sr.ReadLine();
               info.InstallId = sr.ReadLine();
               info.ActivationCode = sr.ReadLine();
            }
            VerifyLicenseInfo(info);
         }
         catch (Exception e)
         {
            // The error is logged and info is still returned. A read failure before verification
            // leaves the status at NotLicensed, while a verification failure leaves
            // CorruptLicenseFile.
            Logger.GetLogger(typeof(Licensing.LicenseStatus)).Error("Error processing license file.", e);
         }
         return info;
      }

      public static void SaveLicenseFile(LicenseInfo info)
      {
         // Overwrites the file, which also refreshes the last write time that RevalidateLicense
         // checks.
         using (StreamWriter sw = new StreamWriter(LicenseFile))
         {
            sw.WriteLine(info.InvoiceId);
            sw.WriteLine(info.InstallId);
            sw.WriteLine(info.ActivationCode);
            sw.Close();
         }
      }

      /// <summary>
      /// Returns a unique identifier for the current computer + user. Can cross-reference
      /// with the stored value to determine if the license is valid.
      /// </summary>
      public static string SoftwareInstallId
      {
         get
         {
            return GetMachineInstallId();
         }
      }

      #region protected members

      private static string LicenseFile
      {
         get
         {
            return System.IO.Path.Combine(Application.Instance.Configuration.CommonDataFolder,
               "license.txt");
         }
      }

      /// <summary>
      /// Every failure is swallowed and the file is not rewritten. The info object still keeps the
      /// server's code and whatever status verification set.
      /// </summary>
      private static void DoRevalidateLicense(Object state)
      {
         LicenseInfo info = (LicenseInfo)state;
         try
         {
            // An empty code from the server fails verification as blank.
            info.ActivationCode = Licensing.GetActivationCodeFromServer(info);

            // Verify before saving
            VerifyLicenseInfo(info);

            SaveLicenseFile(info);
         }
         catch (Exception)
         {
            // ignore
         }
      }

      /// <summary>
      /// Contacts a user on the web site to exchange their invoice id
      /// for an activation code for the given install id.
      /// </summary>
      /// <returns></returns>
      public static string GetActivationCodeFromServer(LicenseInfo info)
      {
         string url = ApplicationConfiguration.Instance.ProductActivationUrl(info.InvoiceId);
         WebRequest myReq = ConnectionUtils.CreateHttpWebRequest(url, 30);
         using (Stream stream = myReq.GetResponse().GetResponseStream())
         {
            using (MemoryStream memstream = new MemoryStream())
            {
               // The whole response is copied into memory so the network stream can be closed
               // before the XML is parsed.
               byte[] readBuffer = new byte[256];
               int count = stream.Read(readBuffer, 0, readBuffer.Length);
               while (count > 0)
               {
                  memstream.Write(readBuffer, 0, count);
                  count = stream.Read(readBuffer, 0, readBuffer.Length);
               }
               stream.Close();

               memstream.Position = 0;

               XmlDocument doc = new XmlDocument();
               // Without a resolver, the document does not fetch external DTDs or entities.
               doc.XmlResolver = null;
               doc.Load(memstream);

               // Check for any error messages

               XmlElement root = doc.DocumentElement;
               XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
               // Server elements are qualified with this namespace. The "ns" prefix exists only
               // for these queries.
               nsmgr.AddNamespace("ns", "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD");
               XmlElement errorNode = (XmlElement)root.SelectSingleNode("ns:error", nsmgr);
               if (errorNode != null)
               {
                  // The server's error text becomes the exception message.
                  throw new Exception(errorNode.InnerText);
               }

               XmlElement nonce = (XmlElement)root.SelectSingleNode("ns:code", nsmgr);
               if (nonce != null)
               {
                  return nonce.InnerText;
               }
               return "";
            }
         }
      }

      #endregion

      #region static members

      public static String FormatInstallId(String id)
      {
         // Ids of 32 or more characters are grouped 8-4-4-4-rest, so 32 hex characters become
         // 8-4-4-4-12. Shorter ids are returned unchanged.
         if (id.Length >= 32)
         {
            id = id.Substring(0, 8) + "-" + id.Substring(8, 4) + "-" + id.Substring(12, 4) + "-" + id.Substring(16, 4) + "-" + id.Substring(20);
         }
         return id;
      }

      /// <summary>
      /// This machine install id can be used to lock down a license to machine + user login.
      /// We calculate this by getting the processor id + Windows volume id.
      /// </summary>
      /// <returns></returns>
      private static String GetMachineInstallId()
      {
         // Under Mono, WMI is skipped and the folder-time hash is used directly.
         if (machineInstallId == null && Application.IsMonoRunning)
            machineInstallId = CommonDataFolderCreateTimeHash;

         // The id is computed once per process and cached in machineInstallId.
         if (machineInstallId == null)
         {
            try
            {
               String processorId = "";
               ManagementClass mc = new ManagementClass("win32_processor");
               ManagementObjectCollection moc1 = mc.GetInstances();
               foreach (ManagementObject mo in moc1)
               {
                  // Only the first processor's id is used.
                  if (processorId == "")
                  {
                     //Get only the first CPU's ID
                     processorId = mo.Properties["processorID"].Value.ToString();
                     break;
                  }
               }

               ManagementObject disk;
               String volumeId = "";
               // Uses the first of these drives that reports a serial. If none does, volumeId
               // stays empty and only the processor id and the dash are hashed.
               foreach (String drive in new String[] { "c", "d", "e", "f" }) // loop through a few drives, in case c: doesn't exist, and d: is a dvd, etc.
               {
                  try
                  {
                     disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"");
                     disk.Get();
                     volumeId = disk["VolumeSerialNumber"].ToString();
                     break;
                  }
                  catch
                  {
                     // Volume's VolumeSerialNumber could not be found. Continue on to the next drive.
                  }
               }

               // The MD5 of "processorId-volumeId", as 32 lowercase hex characters.
               machineInstallId = HashString(processorId + "-" + volumeId);
            }
            catch (Exception e)
            {
               // Mono doesn't support the method WMI yet.
               if (!Application.IsMonoRunning)
                  Logger.GetLogger(typeof(Licensing)).Error(e);
               // Any WMI failure falls back to the folder-time hash, so the id then depends on
               // when the common data folder was created.
               machineInstallId = CommonDataFolderCreateTimeHash;
            }
         }
         return machineInstallId;
      }

      /// <summary>
      /// Get a hash of the CommonDataFolder's date, which can be used to identify this installation.
      /// Used for Mono, since we cannot find the machine specific id.
      /// </summary>
      static string CommonDataFolderCreateTimeHash
      {
         get
         {
            DirectoryInfo info = new DirectoryInfo(Application.Instance.Configuration.CommonDataFolder);
            DateTime date = info.CreationTimeUtc;
            // Uses the UTC creation time to the minute. Recreating the folder yields a different
            // id.
            return HashString(date.Year + "." + date.Month + "." + date.Day + "." + date.Hour + "." + date.Minute); 
         }
      }

      private static String HashString(String Value)
      {
         MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
         // Encoding.ASCII turns non-ASCII characters into '?' before hashing.
         Byte[] Data = System.Text.Encoding.ASCII.GetBytes(Value);
         Data = md5.ComputeHash(Data);
         String sResult = "";

         for (int i = 0; i < Data.Length; i++)
         {
            // Two lowercase hex digits per byte, so the 16 MD5 bytes give 32 characters.
            sResult += Data[i].ToString("x2").ToLower();
         }
         return sResult;
      }

      /// <summary>
      /// This attempts to calculate the date the user installed SportTracks (really, the date the 
      /// first file went onto their computer). If it is off, we just return DateTime.Today, which will result
      /// in a new trial.
      /// </summary>
      /// <returns></returns>
      public static DateTime InstallDate
      {
         get
         {
            // Starting from today means the result is never later than today. A failed check
            // leaves the date as it was.
            DateTime earliestDate = DateTime.Today;

            // Check the user's CommonData Directory creation date
            try
            {
               string dir = Application.Instance.Configuration.CommonDataFolder;
               if (Directory.Exists(dir))
               {
                  DirectoryInfo info = new DirectoryInfo(dir);
                  // Local time, with the date part only.
                  DateTime commonDataDate = info.CreationTime.Date;
                  if (commonDataDate < earliestDate)
                     earliestDate = commonDataDate;
               }
            }
            catch
            {
            }

            // Check the system preferences. This may be slow for networked folders.
            try
            {
               string location = SystemPreferences.GetPath();
               if (File.Exists(location))
               {
                  DateTime prefsDate = File.GetCreationTime(location).Date;
                  if (prefsDate < earliestDate)
                     earliestDate = prefsDate;
               }
            }
            catch
            {
            }

            return earliestDate;
         }
      }

      #endregion

      #region helpers

      static bool InvoiceIdsMatch(string i1, string i2)
      {
         // Dashes and case are ignored, so "ab-12" matches "AB12".
         return i1.Replace("-", "").ToUpper().Equals(i2.Replace("-", "").ToUpper());
      }

      #endregion

      #region classes

      public class LicenseInfo
      {
         /// <summary>
         /// IsActivated is true only for ValidLicense and NotRequired. An Expired license is not
         /// activated.
         /// </summary>
         public LicenseStatus Status = LicenseStatus.NotLicensed;
         public bool IsActivated
         {
            get
            {
               return Status == LicenseStatus.ValidLicense || Status == LicenseStatus.NotRequired;
            }
         }
         public String InstallId = "";
         public String InvoiceId = "";
         public String ActivationCode = "";
         /// <summary>
         /// Stays MaxValue until an activation code has been decoded.
         /// </summary>
         public DateTime ExpirationDate = DateTime.MaxValue;
      }

      #endregion

      #region statics

      private static string machineInstallId;

      #endregion

      public enum LicenseStatus { NotRequired, ValidLicense, Expired, NotLicensed, CorruptLicenseFile, InvalidLicense };

   }
}
