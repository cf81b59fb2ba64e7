/*
 * Checks for a newer release at most about once a month. CheckForUpdates checks the stored
 * last-check date, records today and starts a background thread. That thread downloads the version
 * XML, reads its CurrentVersion element into an UpdateInfo, and prompts only when an info link is
 * present and the running assembly's version is lower. Any failure while fetching or parsing
 * returns null or is swallowed, so no prompt appears.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Net;
using System.Xml;
using System.IO;
using System.Threading;

using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks
{
	/// <summary>
	/// Handles SportTracks Software Update functionality.
	/// </summary>
	class SoftwareUpdater
	{
		/// <summary>
		/// Holds what was read from the CurrentVersion element: the version, its info and install
		/// links, and the Required flag.
		/// </summary>
		public class UpdateInfo
		{
			public string				InfoUrl = "";
			public string				InstallUrl = "";
			public Version				CurrentVersion = null;
			public bool					Required = false;
		}

		private SystemPreferences		options = null;
		private Thread					updateThread = null;

		public SoftwareUpdater()
		{
		}

		internal void CheckForUpdates(SystemPreferences options)
		{
            this.options = options;
            
            // MinValue means no check has been done. Otherwise a check runs once today is at least
            // one calendar month past the last check. AddMonths clamps to the month's end, so a
            // check on the 31st next runs on the last day of a shorter following month.
            if ((options.LastUpdateCheck == DateTime.MinValue) || (options.LastUpdateCheck.AddMonths(1) <= DateTime.Today))
			{
				// Time to check for updates.
				options.LastUpdateCheck = DateTime.Today;

				// The date was stored before the thread starts, so a failed or slow check still
				// waits another month.
				updateThread = new Thread(new ThreadStart(CheckForUpdatesThread));
				// A background thread does not keep the process alive when the application exits.
				updateThread.IsBackground = true;
				// The caller's cultures are copied so that text produced on the new thread matches
				// the UI language.
				updateThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
				updateThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
				updateThread.Start();
			}
		}


		public void CheckForUpdatesThread()
		{
			try
			{
                UpdateInfo ui = GetLatestVersionUrl(true);
                if (ui != null)
                {
                    Version currentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    // An empty URLInfo attribute means no prompt. Versions compare part by part,
                    // e.g. 3.1.4 is lower than 3.2.
                    if ((ui.InfoUrl.Length > 0) && (currentVersion < ui.CurrentVersion))
                        Application.Instance.PromptToUpdate(ui);
                }
			}
            catch { }
			finally
			{
				// Cleared whether the check succeeded or threw.
				updateThread = null;
			}
		}

		// Returns the latest version information read from the version info XML, or null.
		private UpdateInfo GetLatestVersionUrl(bool autoupdate)
		{
			try
			{
				string xmlUrl = ApplicationConfiguration.Instance.ApplicationVersionInfoUrl(!autoupdate);
                WebRequest request = ConnectionUtils.CreateHttpWebRequest(xmlUrl, 30);

				// The response is copied into memory in 256-byte chunks until Read returns 0. Then
				// the buffer is rewound and parsed from its start.
				using (Stream requestStream = request.GetResponse().GetResponseStream())
				{
					using (MemoryStream tempStream = new MemoryStream())
					{
						byte[] buf = new byte[256];
						int count = requestStream.Read(buf, 0, buf.Length);
						while (count > 0)
						{
							tempStream.Write(buf, 0, count);
							count = requestStream.Read(buf, 0, buf.Length);
						}
						requestStream.Close();
						tempStream.Position = 0;
						
						XmlDocument xmlDoc = new XmlDocument();
						// With no resolver, the loader fetches no external DTDs or entities.
						xmlDoc.XmlResolver = null;
						xmlDoc.Load(tempStream);
						
						XmlElement xmlDocElement = xmlDoc.DocumentElement;
						XmlNamespaceManager xmlns = new XmlNamespaceManager(xmlDoc.NameTable);
						xmlns.AddNamespace("ns", "urn:uuid:D0EB2ED5-49B6-44e3-B13C-CF15BE7DD7DD");
						
						// Only a CurrentVersion child placed directly under the root, in the
						// namespace registered above, is read.
						XmlElement currentVersionElm = (XmlElement)xmlDocElement.SelectSingleNode("ns:CurrentVersion", xmlns);
						
						if (currentVersionElm != null)
						{
							// A missing or malformed Version or Required attribute throws here,
							// and the outer catch turns that into null.
							return new UpdateInfo
							{ 
								CurrentVersion = new Version(currentVersionElm.GetAttribute("Version")),
								InfoUrl = currentVersionElm.GetAttribute("URLInfo"), 
								InstallUrl = currentVersionElm.GetAttribute("URLInstall"),
								Required = XmlConvert.ToBoolean(currentVersionElm.GetAttribute("Required"))
							};

						}

						return null;
					}
				}
			}
			catch { return null; }
		}
	}
}
