using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.UI.Comparer;
using Logger = DravoVanSoftware.Common.Data.Logger;
using Settings = DravoVanSoftware.SportTracks.Properties.Settings;

namespace DravoVanSoftware.SportTracks.UI.Forms.Import
{
	using Application = global::DravoVanSoftware.SportTracks.Application;
	/// <summary>
	/// Wizard form for importing data from fitness devices and files.
	/// </summary>
	internal class ImportDataWizard : Wizard, IJobMonitor, IImportResults
	{
		private const float SetCallForegroundThreadFlag = -1f;
		private const float SetAsyncImportCompletedFlag = -2f;
		private const float SetAsyncImportFailedFlag = -3f;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timerTurnPage;

		private Data.Settings.SystemPreferences preferences;

		//Pages
		private Page_SelectSource pageSelectSource;
		private Page_ImportProgress pageImportProgress;
		private Page_SelectItemsToImport pageSelectItems;
		private Page_ReviewItemDetails pageItemDetails;

		//Import task configuration
		private IImportTask importTask;

		//Import progress status
		private float lastPercentComplete;
		private bool bCancelled;
		private bool bImportFailed;
		private bool bImporting;
		private string importError;
		private bool reallyDone;
		private bool calledImportAgain;

		//Results of import
		private List<IActivity> importedActivities;
		private IList selectedItems;
		private IDictionary<object, string> importDetails;
		private IDictionary<object, ImportItemAction> importActions;
		private IDictionary<IActivity, IList<IEquipmentItem>> activityEquipment;

		/// <summary>
		/// Dispose code.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timerTurnPage = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(465, 398);
			// 
			// btnNext
			// 
			this.btnNext.Location = new System.Drawing.Point(303, 398);
			// 
			// panelMain
			// 
			this.panelMain.Size = new System.Drawing.Size(528, 327);
			// 
			// btnPrev
			// 
			this.btnPrev.Location = new System.Drawing.Point(222, 398);
			// 
			// btnFinish
			// 
			this.btnFinish.Location = new System.Drawing.Point(384, 398);
			// 
			// bannerPage
			// 
			this.bannerPage.Size = new System.Drawing.Size(547, 40);
			// 
			// timerTurnPage
			// 
			this.timerTurnPage.Interval = 1000;
			// 
			// ImportDataWizard
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(552, 426);
			this.MinimumSize = new System.Drawing.Size(550, 460);
			this.Name = "ImportDataWizard";
			this.RightToLeftLayout = true;
			this.ShowIcon = true;
			this.Text = "Import Data";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ImportDataWizard()
		{
			reallyDone = true;
			importedActivities = new List<IActivity>();
			selectedItems = new ArrayList();
			importDetails = new Dictionary<object, string>();
			importActions = new Dictionary<object, ImportItemAction>();
			activityEquipment = new Dictionary<IActivity, IList<IEquipmentItem>>();

			InitializeComponent();

			if (Application.Instance != null)
			{
				preferences = (Data.Settings.SystemPreferences)Application.Instance.SystemPreferences;
			}
			this.Icon = Properties.Resources.Icon_16_Import;
			Text = Properties.Resources.UI_Forms_Import_ImportDataWizard_Text;

			//Initialize pages
			pageSelectSource = new Page_SelectSource(this);
			pageImportProgress = new Page_ImportProgress(this);
			pageSelectItems = new Page_SelectItemsToImport(this);
			pageItemDetails = new Page_ReviewItemDetails(this);

			this.Pages = new IWizardPage[] {
				pageSelectSource, pageImportProgress, pageSelectItems, pageItemDetails };

			timerTurnPage.Tick += new EventHandler(timerTurnPage_Tick);

			RestoreFormSize();
			FormClosing += new FormClosingEventHandler(OnFormClosing);
			//handle the right to left case
			RightToLeft =
				System.Threading.Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft ?
				RightToLeft.Yes : RightToLeft.No;

		}

		public enum ImportSourceTypes
		{
			Device,
			File
		}

		public ImportSourceTypes ImportSourceType
		{
			set { pageSelectSource.ImportSourceType = value; }
		}

		public bool ShowDeviceToolbar
		{
			set { pageSelectSource.ShowDeviceToolbar = value; }
		}

		public enum DeviceFilterOptions
		{
			AllDevices,
			MyDevices,
			MyDevicesOrDefault
		}

		public DeviceFilterOptions DeviceFilterOption
		{
			set { pageSelectSource.DeviceFilterOption = value; }
		}

		public bool AllowConfigureDevice
		{
			set { pageSelectSource.AllowConfigureDevice = value; }
		}

		public bool AllowRemoveDevice
		{
			set { pageSelectSource.AllowRemoveDevice = value; }
		}

		public bool ShowImportSourceSelectionButtons
		{
			get { return pageSelectSource.ShowImportSourceSelectionButtons; }
			set { pageSelectSource.ShowImportSourceSelectionButtons = value; }
		}


		public Data.Settings.ImportPreferences.ImportSourceType LastImportSourceType
		{
			get
			{
				// preferences is null when no Application instance exists; getters fall back to
				// defaults and setters do nothing.
				if (preferences == null)
					return Data.Settings.ImportPreferences.ImportSourceType.Device;
				return preferences.ImportPreferences.LastImportSourceType;
			}
			set
			{
				if (preferences != null)
					preferences.ImportPreferences.LastImportSourceType = value;
			}
		}

		public string LastImportFolder
		{
			get
			{
				if (preferences == null)
					return "C:\\";
				return preferences.ImportPreferences.LastImportFolder;
			}
			set
			{
				if (preferences != null)
					preferences.ImportPreferences.LastImportFolder = value;
			}
		}

		/// <summary>
		/// Previous button is not valid while importing.
		/// </summary>
		protected override bool CanPrev
		{
			get
			{
				if (ActivePage == pageImportProgress)
				{
					if (bImporting)
						return false;
				}
				return base.CanPrev;
			}
		}

		/// <summary>
		/// Next button is not valid while importing.
		/// </summary>
		protected override bool CanNext
		{
			get
			{
				if (ActivePage == pageImportProgress)
				{
					// After a failed import, the user can only go back or cancel.
					if (bImporting || bImportFailed)
						return false;
				}
				return base.CanNext;
			}
		}

		/// <summary>
		/// Finish button is not valid while importing.
		/// </summary>
		protected override bool CanFinish
		{
			get
			{
				// Blocked on every page, not just the progress page.
				if (bImporting)
					return false;
				return base.CanFinish;
			}
		}

		/// <summary>
		/// Show the previous page.
		/// </summary>
		protected override void PrevClicked()
		{
			// Stops a pending page turn from firing after leaving.
			timerTurnPage.Enabled = false;

			if (ActivePage == pageSelectItems)
			{
				// Going back from the item list skips the progress page.
				ShowPage(pageSelectSource);
			}
			else
			{
				base.PrevClicked();
			}
		}


		/// <summary>
		/// Show the next page.
		/// </summary>
		protected override void NextClicked()
		{
			if (ActivePage == pageSelectSource)
			{
				// A false result keeps the user on the source page with nothing started.
				if (!pageSelectSource.ConfigureImportTask())
					return;

				//If this task is instant, the next page will flip away in a second.
				timerTurnPage.Enabled = true;
				// Progress is reset before the timer compares it to 0.5.
				PercentComplete = 0f;
				StartImport();
			}
			else
			{
				base.NextClicked();
			}
		}

		protected override void FinishClicked()
		{
			ILogbook logbook = Application.Instance.Logbook;
			if (logbook != null)
			{
				IList<IActivity> imported = new List<IActivity>();
				IList newActivities = new ArrayList();
				IList updatedActivities = new ArrayList();
				foreach (IActivity activity in importedActivities)
				{
					if (selectedItems.Contains(activity))
					{
						// Items with no action default to creating a new activity.
						if (!ImportActions.ContainsKey(activity))
							importActions.Add(activity, ImportItemAction.CreateNewActivity());

						ImportItemAction importAction = ImportActions[activity];
						if (importAction.ActionOption == ImportItemAction.Option.CreateNew)
						{
							// Equipment held aside in PreprocessImportedItems is attached only
							// now, and only to new activities.
							if (activityEquipment.ContainsKey(activity))
							{
								foreach (IEquipmentItem item in activityEquipment[activity])
									activity.EquipmentUsed.Add(item);
							}

							//skip events - OK since it can't create a duplicate laps object
							((Logbook)logbook).InternalAddActivity((Activity)activity);
							newActivities.Add(activity);
							imported.Add(activity);
						}
						else if (importAction.ActionOption == ImportItemAction.Option.UpdateExisting)
						{
							if (importAction.ToUpdate != null)
							{
								//If the existing activity doesn't have laps, and the imported one does, copy that over.
								TimeSpan existingTime = TimeSpan.Zero;
								float existingDistance = 0;
								foreach (ILapInfo info in importAction.ToUpdate.Laps)
								{
									existingTime += info.TotalTime;
									existingDistance += info.TotalDistanceMeters;
									if (existingDistance != 0 || existingTime.TotalSeconds != 0)
										break;
								}

								// Laps are copied only when the existing laps add up to zero time
								// and distance (no laps counts) and the imported laps do not. Each
								// loop stops at the first lap that makes its total non-zero.
								if (existingDistance == 0 && existingTime.TotalSeconds == 0)
								{
									TimeSpan time = TimeSpan.Zero;
									float distance = 0;
									foreach (ILapInfo info in activity.Laps)
									{
										time += info.TotalTime;
										distance += info.TotalDistanceMeters;
										if (distance > 0 || time.TotalSeconds > 0)
											break;
									}

									//Only update existing if imported one is non-zero
									if (distance > 0 || time.TotalSeconds > 0)
									{
										// Existing laps are replaced wholesale, including pool
										// lengths.
										importAction.ToUpdate.Laps.Clear();
										foreach (ILapInfo lap in activity.Laps)
										{
											ILapInfo newLap = importAction.ToUpdate.Laps.Add(lap.StartTime, lap.TotalTime);
											newLap.AverageCadencePerMinute = lap.AverageCadencePerMinute;
											newLap.AverageHeartRatePerMinute = lap.AverageHeartRatePerMinute;
											newLap.AveragePowerWatts = lap.AveragePowerWatts;
											newLap.ElevationChangeMeters = lap.ElevationChangeMeters;
											newLap.Notes = lap.Notes;
											foreach (IPoolLengthInfo poolInfo in lap.PoolLengths)
											{
												IPoolLengthInfo newPoolInfo = newLap.PoolLengths.Add(poolInfo.StartTime, poolInfo.TotalTime);
												newPoolInfo.DistanceUnits = poolInfo.DistanceUnits;
												newPoolInfo.StrokeCount = poolInfo.StrokeCount;
												newPoolInfo.StrokeType = poolInfo.StrokeType;
												newPoolInfo.TotalDistanceMeters = poolInfo.TotalDistanceMeters;
											}
											newLap.Rest = lap.Rest;
											newLap.TotalCalories = lap.TotalCalories;
											newLap.TotalDistanceMeters = lap.TotalDistanceMeters;
										}
									}
								}

								// Now copy over all the net stuff
								if (importAction.UpdateGPS)
									importAction.ToUpdate.GPSRoute = (IGPSRoute) CopyAndSetStartTime(importAction.AdjustTrackStartTimes, importAction.ToUpdate.StartTime, activity.GPSRoute, new GPSRouteFactory());
								// Each track is copied only if its flag is set and the imported
								// track exists.
								if (importAction.UpdateElevation && activity.ElevationMetersTrack != null)
									importAction.ToUpdate.ElevationMetersTrack = (INumericTimeDataSeries) CopyAndSetStartTime(importAction.AdjustTrackStartTimes, importAction.ToUpdate.StartTime, activity.ElevationMetersTrack, new NumericTimeDataSeriesFactory());
								if (importAction.UpdateDistance && activity.DistanceMetersTrack != null)
									importAction.ToUpdate.DistanceMetersTrack = (IDistanceDataTrack) CopyAndSetStartTime(importAction.AdjustTrackStartTimes, importAction.ToUpdate.StartTime, activity.DistanceMetersTrack, new DistanceDataTrackFactory());
								if (importAction.UpdateHRM && activity.HeartRatePerMinuteTrack != null)
									importAction.ToUpdate.HeartRatePerMinuteTrack = (INumericTimeDataSeries) CopyAndSetStartTime(importAction.AdjustTrackStartTimes, importAction.ToUpdate.StartTime, activity.HeartRatePerMinuteTrack, new NumericTimeDataSeriesFactory());
								if (importAction.UpdateCadence && activity.CadencePerMinuteTrack != null)
									importAction.ToUpdate.CadencePerMinuteTrack = (INumericTimeDataSeries) CopyAndSetStartTime(importAction.AdjustTrackStartTimes, importAction.ToUpdate.StartTime, activity.CadencePerMinuteTrack, new NumericTimeDataSeriesFactory());
								if (importAction.UpdatePower)
								{
									if (activity.PowerWattsTrack != null)
										importAction.ToUpdate.PowerWattsTrack = (INumericTimeDataSeries) CopyAndSetStartTime(importAction.AdjustTrackStartTimes, importAction.ToUpdate.StartTime, activity.PowerWattsTrack, new NumericTimeDataSeriesFactory());
									if (activity.LeftPowerPercentTrack != null)
										importAction.ToUpdate.LeftPowerPercentTrack = (INumericTimeDataSeries) CopyAndSetStartTime(importAction.AdjustTrackStartTimes, importAction.ToUpdate.StartTime, activity.LeftPowerPercentTrack, new NumericTimeDataSeriesFactory());
								}
								if (importAction.UpdateTemperature && activity.TemperatureCelsiusTrack != null)
									importAction.ToUpdate.TemperatureCelsiusTrack = (INumericTimeDataSeries) CopyAndSetStartTime(importAction.AdjustTrackStartTimes, importAction.ToUpdate.StartTime, activity.TemperatureCelsiusTrack, new NumericTimeDataSeriesFactory());
								if (importAction.UpdateRunningDynamics)
								{
									if (activity.VerticalOscillationMillimetersTrack != null)
										importAction.ToUpdate.VerticalOscillationMillimetersTrack = (INumericTimeDataSeries) CopyAndSetStartTime(importAction.AdjustTrackStartTimes, importAction.ToUpdate.StartTime, activity.VerticalOscillationMillimetersTrack, new NumericTimeDataSeriesFactory());
									if (activity.GroundContactTimeMillisecondsTrack != null)
										importAction.ToUpdate.GroundContactTimeMillisecondsTrack = (INumericTimeDataSeries) CopyAndSetStartTime(importAction.AdjustTrackStartTimes, importAction.ToUpdate.StartTime, activity.GroundContactTimeMillisecondsTrack, new NumericTimeDataSeriesFactory());
								}
								// Hemoglobin tracks have no flag: whenever the import has data,
								// they replace the existing track.
								if (activity.SaturatedHemoglobinPercentTrack != null && activity.SaturatedHemoglobinPercentTrack.Count > 0)
									importAction.ToUpdate.SaturatedHemoglobinPercentTrack = (INumericTimeDataSeries) CopyAndSetStartTime(importAction.AdjustTrackStartTimes, importAction.ToUpdate.StartTime, activity.SaturatedHemoglobinPercentTrack, new NumericTimeDataSeriesFactory());
								if (activity.TotalHemoglobinConcentrationTrack != null && activity.TotalHemoglobinConcentrationTrack.Count > 0)
									importAction.ToUpdate.TotalHemoglobinConcentrationTrack = (INumericTimeDataSeries) CopyAndSetStartTime(importAction.AdjustTrackStartTimes, importAction.ToUpdate.StartTime, activity.TotalHemoglobinConcentrationTrack, new NumericTimeDataSeriesFactory());

								//Note - not copied - CustomTrack, Source, Device, and Weather
							}

							//No events for these since we need to fire the event manually outside of this loop
							updatedActivities.Add(importAction.ToUpdate);
						}
					}
					else if (!logbook.ExcludedOnPriorImport.Contains(activity.StartTime))
					{
						// Start times of unchecked items are remembered so a later import of the
						// same data is not preselected.
						logbook.ExcludedOnPriorImport.Add(activity.StartTime);
					}
				}

				//Allow data scanners to do something with these imported items.
				DataImporterManager.Instance.InvokeAfterImport(newActivities, updatedActivities);

				//If import went well and the logbook currently is showing the DailyView, then open one of the imported activities.
				if (Application.Instance.ActiveView.Id == StandardViewIds.DailyActivity && imported.Count > 0)
				{
					//Open the latest imported activity.
					IActivity latest = imported[0];
					for (int i=1; i<imported.Count; i++)
					{
						// With >=, among equal start times the later one in the list is opened.
						if (imported[i].StartTime >= latest.StartTime)
							latest = imported[i];
					}
					string param = "id=" + latest.ReferenceId + "&mode=add";
					Application.Instance.ShowView(StandardViewIds.DailyActivity, param);
				}
			}

			base.FinishClicked();
		}

		protected override void CancelClicked()
		{
			if (bImporting)
			{
				// While importing, cancel only raises the flag the task reads through Cancelled.
				// SetCompleted later calls CancelClicked again with bImporting false, which
				// closes.
				bCancelled = true;
				btnCancel.Enabled = false;
			}
			else
			{
				base.CancelClicked();
			}
		}

		protected void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			SaveFormSize();
		}

		protected virtual void RestoreFormSize()
		{
			if (preferences != null)
			{
				Size = preferences.ImportPreferences.ImportWindowSize;
			}
		}

		protected virtual void SaveFormSize()
		{
			if (preferences != null)
			{
				preferences.ImportPreferences.ImportWindowSize = Size;
			}
		}

		internal IList<IFitnessDevice> FitnessDevices
		{
			get { return DataImporterManager.Instance.FitnessDevices; }
		}

		internal IList<IFileImporter> FileImporters
		{
			get { return DataImporterManager.Instance.FileImporters; }
		}

		internal IList<IActivity> ImportedActivities
		{
			get { return importedActivities; }
		}

		internal IList SelectedItems
		{
			get { return selectedItems; }
			set 
			{
				// null is replaced with an empty list so later Contains and Clear calls never see
				// null.
				if (value == null)
					value = new ArrayList();
				selectedItems = value; 
			}
		}

		internal IDictionary<object, string> ImportDetails
		{
			get { return importDetails; }
		}

		internal IDictionary<object, ImportItemAction> ImportActions
		{
			get { return importActions; }
		}

		internal IDictionary<IActivity, IList<IEquipmentItem>> ActivityEquipment
		{
			get { return activityEquipment; }
		}

		//For each selected item that has an update action, return whether it is valid.  It is valid if it has an id to update.
		//All selected items are valid otherwise.
		internal bool AreImportActionsValid
		{
			get
			{
				foreach (IActivity activity in importedActivities)
				{
					if (selectedItems.Contains(activity))
					{
						// The indexer throws if a selected activity has no action;
						// PreprocessImportedItems gives every imported activity one.
						ImportItemAction action = importActions[activity];
						if (action.ActionOption == ImportItemAction.Option.UpdateExisting && action.ToUpdate == null)
							return false;
					}
				}
				return true;
			}
		}

		internal IImportTask ImportTask
		{
			set { importTask = value; }
		}

		public bool Cancelled
		{
			get { return bCancelled; }
		}

		public string ErrorText
		{
			set { importError = value; }
		}

		public float PercentComplete
		{
			set
			{
				// Negative values are control signals from the import task, not progress. -1
				// defers completion: reallyDone is cleared, so Finish does nothing and RunImport
				// reruns the task on the UI thread once Import returns. -2 ends a deferred import
				// as a success and -3 as a failure. Any other value is stored as progress.
				if (value == SetCallForegroundThreadFlag)
				{
					reallyDone = false;
					Finish();
				}
				else if (value == SetAsyncImportCompletedFlag)
				{
					reallyDone = true;
					Finish();
				}
				else if (value == SetAsyncImportFailedFlag)
				{
					bImportFailed = true;
					reallyDone = true;
					Finish();
				}
				else
				{
					lastPercentComplete = value;
					pageImportProgress.SetPercentComplete(value);
				}
			}
		}

		public string StatusText
		{
			set { pageImportProgress.SetStatusText(value); }
		}

		//Fires a second after the import starts.  A short import has already moved on to the next page;
		//if the import is still running, show the progress page.
		private void timerTurnPage_Tick(object sender, EventArgs e)
		{
			// One-shot. The progress page is shown only if the import is still running and under
			// half done.
			timerTurnPage.Enabled = false;

			//If we're not currently importing... don't do anything.
			if (bImporting && lastPercentComplete < 0.5)
				ShowPage(pageImportProgress);
		}

		private void StartImport()
		{
			lastPercentComplete = 0;
			bCancelled = false;
			bImportFailed = false;
			this.bImporting = true;
			importError = null;
			// reallyDone defaults to true; only the -1 signal clears it.
			reallyDone = true;
			calledImportAgain = false;
			RefreshButtons();

			importedActivities.Clear();
			selectedItems.Clear();

			// With Import_debug, the import runs on the UI thread and blocks it until done.
			if (Settings.Default.Import_debug)
				RunImport(null);
			else
				new Thread(new ParameterizedThreadStart(RunImport)) {
					// A background thread does not keep the process alive. The cultures are copied
					// so the task formats text like the UI thread.
					IsBackground = true, CurrentCulture = Thread.CurrentThread.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentUICulture, Priority = ThreadPriority.Highest
				}.Start();
		}

		//Do the import in the background.
		private void RunImport(object state)
		{
			try
			{
				if (importTask != null)
				{
					bImportFailed = !importTask.Import(this);
					if (bImportFailed)
						reallyDone = true;
					ImportComplete();
				}
			}
			catch (Exception e)
			{
				Logger.GetLogger(GetType()).Error(e);
				reallyDone = true;
				bImportFailed = true;
				importError = e.Message;
				// Calls SetCompleted directly, bypassing Finish, so the failure is shown even
				// after a -1 signal.
				SetCompleted();
			}
		}

		public void ImportComplete()
		{
			//This might be called in response to the user cancelling, so Finish works on the UI thread
			if (reallyDone)
			{
				Finish();
				return;
			}

			// calledImportAgain limits the UI-thread rerun to one. A task that sends -1 again on
			// that pass does not loop, so completion must then come from the -2 or -3 signal.
			if (!calledImportAgain)
				CallImportAgain();
		}

		private void Finish()
		{
			if (reallyDone)
				SetCompleted();
		}

		//Some of the import actions need to interact directly with the UI - just call it again so we're on the UI thread
		private delegate void CallImportAgainDelegate(object state);
		private void CallImportAgain()
		{
			calledImportAgain = true;
			if (InvokeRequired)
			{
				Invoke(new CallImportAgainDelegate(RunImport), new object[] { null });
			}
			else
			{
				RunImport(null);
			}
		}

		/// <summary>
		/// Copy the data series and change the start time.
		/// </summary>
		private ITimeDataSeries<T> CopyAndSetStartTime<T>(bool bAdjust, DateTime startTime, ITimeDataSeries<T> source, DataSeriesFactory<T> factory)
		{
			// When no shift is needed, the imported series object itself is returned and assigned
			// to the existing activity. Example: imported start 10:00, existing start 11:00; a
			// point at 90 s elapsed becomes 11:01:30.
			if (!bAdjust || source.StartTime == startTime)
				return source;

			ITimeDataSeries<T> copy = factory.Create();
			foreach (ITimeValueEntry<T> entry in source)
			{
				copy.Add(startTime.AddSeconds(entry.ElapsedSeconds), entry.Value);
			}
			return copy;
		}

		private delegate void SetCompletedCallback();

		//This can be called from the import thread, and it invokes onto the UI thread as required.
		internal void SetCompleted()
		{
			try
			{
				if (InvokeRequired)
				{
					// Invoke blocks the import thread until the UI thread has run SetCompleted.
					Invoke(new SetCompletedCallback(SetCompleted));
				}
				else
				{
					// bImporting must be cleared before CancelClicked below, or it would only set
					// the flag again.
					bImporting = false;
					timerTurnPage.Enabled = false;
					RefreshButtons();

					if (bCancelled)
					{
						//Just let the cancel button finish
						CancelClicked();
					}
					else if (bImportFailed)
					{
						ShowPage(pageImportProgress);
						StatusText = Properties.Resources.UI_Forms_Import_ImportDataWizard_ImportResult_Failed_Text;
						// 1f is a normal progress value, not a signal; the bar shows full.
						PercentComplete = 1f;
						if (importError != null)
							MessageDialog.Show(importError, Properties.Resources.UI_Forms_Import_ImportDataWizard_ImportResult_Error_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{
						StatusText = Properties.Resources.UI_Forms_Import_ImportDataWizard_ImportResult_Complete_Text;
						// With zero activities, the wizard stays on the progress page.
						if (importedActivities.Count == 0)
						{
							ShowPage(pageImportProgress);
							MessageDialog.Show(Properties.Resources.UI_Forms_Import_ImportDataWizard_ImportError_NoData_Text, Properties.Resources.UI_Forms_Import_ImportDataWizard_ImportResult_Complete_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						else if (PreprocessImportedItems() && importTask.SkipSelectItems)  //Note - Conditional AND operator
						{
							ShowPage(pageItemDetails);
						}
						else
						{
							ShowPage(pageSelectItems);
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.GetLogger(GetType()).Error(e);
			}
		}

		private void SplitActivities(float splitSeconds)
		{
			{
				IList<IActivity> toSplit = new List<IActivity>(importedActivities);
				while (toSplit.Count > 0)
				{
					IList<IActivity> newActivities = new List<IActivity>();
					foreach (IActivity activity in toSplit)
					{
						if (activity.GPSRoute != null)
						{
							//elapsedSeconds must be on a monotonic increasing chart, need to reset when split is found
							ulong elapsedSeconds = 0;
							for (int i = 1; i < activity.GPSRoute.Count; i++)
							{
								// elapsedSeconds holds the previous point's offset (0 before point
								// 1). A gap of at least splitSeconds starts a new activity.
								// Example: SplitActivityHours 2 gives 7200; points at 1000 s and
								// 9000 s differ by 8000, so the split falls between them.
								if ((float)(activity.GPSRoute[i].ElapsedSeconds - elapsedSeconds) >= splitSeconds)
								{
									Application.CreateNonCachedActivityInfo(activity);

									// Split at the previous point in case we're seperating during a pause
									DateTime baseStartTime = activity.GPSRoute.StartTime;
									DateTime splitTime = baseStartTime.AddSeconds(activity.GPSRoute[i - 1].ElapsedSeconds);
									DateTime continueTime = activity.GPSRoute.StartTime.AddSeconds(activity.GPSRoute[i].ElapsedSeconds);

									IActivity copyActivity = new Activity();
									Activity.CopyTo(activity, copyActivity);

									// The original keeps everything up to point i-1 and the copy
									// everything from point i, so the gap itself belongs to
									// neither.
									Activity.TrimAfterTime(activity, splitTime);
									Activity.TrimBeforeTime(copyActivity, continueTime);
									// A remainder of one point or none is dropped. Kept copies are
									// checked again in the next round of the outer loop, which is
									// how a recording with several gaps is split repeatedly. The
									// loop ends when a round produces no copies.
									if (copyActivity.GPSRoute.Count > 1)
										newActivities.Add(copyActivity);
									// Only the first gap of each activity is handled per round;
									// after trimming, any later gaps exist only in the copy.
									break;
								}
								else
								{
									elapsedSeconds = activity.GPSRoute[i].ElapsedSeconds;
								}
							}
						}
					}

					importedActivities.AddRange(newActivities);
					toSplit = newActivities;
				}
			}
		}

		/// <summary>
		/// Return true if none of the imported items needs to be reviewed.
		/// </summary>
		private bool PreprocessImportedItems()
		{
			ISystemPreferences preferences = Application.Instance.SystemPreferences;
			ILogbook logbook = Application.Instance.Logbook;
			IActivityCategory defaultCategory = ActivityCategory.FindCategoryById(logbook.ActivityCategories, ActivityCategory.MyCategories_ID);

			//For all imported activities that have no category, use the default category.
			foreach (IActivity imported in importedActivities)
			{
				if (imported.Category == null)
					imported.Category = defaultCategory;
			}

			//Split?  Do this _before_ pulling out equipment and resting laps.
			if (preferences.ImportSettings.SplitActivity && preferences.ImportSettings.SplitActivityHours > 0)
			{
				// Hours to seconds, e.g. 1.5 h gives 5400 s. Splitting must come before the steps
				// below so that every piece, new copies included, gets its own ActivityEquipment
				// entry and the lap and distance clean-up.
				SplitActivities(preferences.ImportSettings.SplitActivityHours * 3600);
			}

			//Extract the equipment and add it back in to the list of imported equipment
			foreach (IActivity activity in importedActivities)
			{
				// Equipment from the device is moved out of the activity into ActivityEquipment.
				// FinishClicked puts it back only for activities created new, so an update never
				// adds equipment to the existing activity. Calories are also computed while no
				// equipment is attached.
				if (!ActivityEquipment.ContainsKey(activity))
					ActivityEquipment.Add(activity, new List<IEquipmentItem>());
				// Removal goes through a separate list because removing inside the foreach would
				// change the collection being enumerated.
				IList<IEquipmentItem> itemsToRemove = new List<IEquipmentItem>();
				foreach (IEquipmentItem item in activity.EquipmentUsed)
				{
					itemsToRemove.Add(item);
					ActivityEquipment[activity].Add(item);
				}

				foreach (IEquipmentItem item in itemsToRemove)
					activity.EquipmentUsed.Remove(item);
			}

			//If every lap is a rest, then unset the property on all laps.
			foreach (IActivity activity in importedActivities)
			{
				// An activity with no laps counts as all rest, which changes nothing since there
				// is nothing to reset.
				bool bRest = true;
				foreach (ILapInfo lapInfo in activity.Laps)
				{
					if (!lapInfo.Rest)
					{
						bRest = false;
						break;
					}
				}
				if (bRest)
				{
					foreach (ILapInfo lapInfo in activity.Laps)
					{
						lapInfo.Rest = false;
					}
				}
			}

			//If we have a distance track, but all values are zero, remove the track.
			foreach (IActivity activity in importedActivities)
			{
				if (activity.DistanceMetersTrack != null)
				{
					bool bHaveDistance = false;
					foreach (ITimeValueEntry<float> entry in activity.DistanceMetersTrack)
					{
						if (entry.Value != 0)
						{
							bHaveDistance = true;
							break;
						}
					}
					// Removing an all-zero track also means ShouldUpdateTrack never offers it to
					// an existing activity.
					if (!bHaveDistance)
						activity.DistanceMetersTrack = null;
				}
			}

			//Prefill category and location
			if (preferences.ImportSettings.PrefillCategory)
			{
				//Only use activities in within the last 3 months to pre-fill category.
				DateTime earliest = DateTime.Today.AddMonths(-3);
				//At most, fill category based on 40 previous activities.
				int maxActivities = 40;

				SortedList<DateTime, IActivity> earliestActivities = new SortedList<DateTime, IActivity>();
				//Make sure the activities are unique - some may be at the same time because they were in different categories
				foreach (IActivity hist in logbook.Activities)
				{
					if (hist.StartTime >= earliest && ActivityCategory.IsDecendant(defaultCategory, hist.Category))
					{
						// Activities with equal start times get their key nudged forward one tick
						// at a time so none are lost. Example: three at 08:00 use 08:00, +1 tick
						// and +2 ticks.
						DateTime key = hist.StartTime;
						while (earliestActivities.ContainsKey(key))
							key = key.AddTicks(1);
						earliestActivities.Add(key, hist);
					}
				}

				//For each category in the history, keep track of the activities that fall in that category (or its subcategories).
				IList<IActivity> processedHistory = new List<IActivity>();
				IDictionary<IActivityCategory, ActivitiesCollection> categoryMap =
					new Dictionary<IActivityCategory, ActivitiesCollection>();
				foreach (IActivity hist in earliestActivities.Values)
				{
					IActivityCategory cat = hist.Category;
					// Activities filed directly in the default category are left out of the
					// comparison, since picking the default would change nothing.
					if (cat != defaultCategory && !processedHistory.Contains(hist))
						processedHistory.Add(hist);

					// An activity counts for its own category and each ancestor up to, but not
					// including, the default category, so a parent category pools its children.
					while (cat != defaultCategory && cat != null)
					{
						if (!categoryMap.ContainsKey(cat))
							categoryMap.Add(cat, new ActivitiesCollection());
						// Values come in ascending start time, so the 40-per-category cap keeps
						// the earliest ones in the window.
						if (categoryMap[cat].Activities.Count < maxActivities)
							categoryMap[cat].Activities.Add(hist);
						cat = cat.Parent;
					}
				}

				//For each imported activity, look at its pace, and compare to the pace for the category
				//to decide which category the activity should be filed under.  We've precalculated the
				//average pace for all activities in a particular category.  Compute the sum of the variances
				//for the first N activities in a category and pick the category with the lowest variance.
				foreach (IActivity activity in importedActivities)
				{
					if (activity.Category == null)
						activity.Category = defaultCategory;

					//Don't need to fill in category, do computation
					ActivityInfo ait = Application.CreateNonCachedActivityInfo(activity);
					// Only activities still on the default category get a guess; a category set by
					// the importer is kept.
					if (activity.Category == null || activity.Category == defaultCategory)
					{
						// Zero-time activities get no guess. The "pace" is speed in metres per
						// second, e.g. 10000 m in 3000 s gives 3.33.
						if (ait.Time.TotalSeconds > 0)
						{
							//Use DistanceMeters for speed info, even if distance is 0 - people may still
							//be doing the same workout even if its indoor.
							double pace = ait.DistanceMeters / ait.Time.TotalSeconds;

							//Skip any activities with zero time.
							Dictionary<IActivity, double> varianceSquared = new Dictionary<IActivity, double>();
							foreach (IActivity act in processedHistory)
							{
								ActivityInfo info = ActivityInfoCache.Instance.GetInfo(act);
								if (info.Time.TotalSeconds > 0)
								{
									double otherPace = info.DistanceMeters / info.Time.TotalSeconds;
									// History activities with zero time have no entry here and are
									// ignored in the averages below.
									varianceSquared.Add(act, (otherPace - pace) * (otherPace - pace));
								}
							}

							//Now, find the category where the average variance is at a minimum.  If less than
							//some number of history activities just... don't do anything.
							double minVariance = double.PositiveInfinity;
							IActivityCategory minActivityCategory = null;
							foreach (KeyValuePair<IActivityCategory, ActivitiesCollection> kvp in categoryMap)
							{
								ActivitiesCollection collection = kvp.Value;
								// A category needs at least 5 history activities to be a
								// candidate.
								if (collection.Activities.Count > 4)
								{
									double variance = 0;
									int nVariances = 0;
									foreach (IActivity hist in collection.Activities)
									{
										if (varianceSquared.ContainsKey(hist))
										{
											variance += varianceSquared[hist];
											nVariances++;
										}
									}

									if (nVariances > 0)
									{
										// Mean squared speed difference. Example: imported 3.0 m/s
										// against history 2.8 and 3.4 gives (0.04 + 0.16) / 2 =
										// 0.10. On a tie, the category enumerated first is kept.
										variance /= nVariances;
										if (minActivityCategory == null || variance < minVariance)
										{
											minActivityCategory = kvp.Key;
											minVariance = variance;
										}
									}
								}
							}

							// With no candidate, the activity stays on the default category.
							if (minActivityCategory != null)//If we found a category with a minimum variance, use that.
							{
								activity.Category = minActivityCategory;
							}
						}
					}
				}
			}

			//Calculate and add calories now that we know the category.
			foreach (IActivity activity in importedActivities)
			{
				//Set the category
				if (activity.Category == null)
					activity.Category = defaultCategory;

				//Need to delay setting calories until we have a category
				if (activity.TotalCalories == 0 && activity.Category.CalorieCalculationMethod != null)
					activity.TotalCalories = (float)activity.Category.CalorieCalculationMethod.CalculateCaloriesExpended(logbook.Athlete, activity, activity.Category.CalorieCalculationOptions);

				//Add equipment
				//Do this after calculating calories - we might remove the weight of the equipment if necessary.
				IList<IEquipmentItem> equipment = ActivityEquipment[activity];
				// Equipment is prefilled by category only when the device supplied none.
				if (equipment.Count == 0)
				{
					AddEquipmentUsed(equipment, logbook.Equipment, activity.Category);
				}
			}

			//Look at the locations of recent activities to suggest a location to use.
			if (preferences.ImportSettings.PrefillLocation)
			{
				DateTime earliest = DateTime.Today.AddMonths(-6);
				int maxActivities = 60;

				SortedList<DateTime, IActivity> earliestActivities = new SortedList<DateTime, IActivity>();
				//Make sure the activities are unique - some may be at the same time because they were in different categories
				foreach (IActivity hist in logbook.Activities)
				{
					if (hist.StartTime >= earliest && ActivityCategory.IsDecendant(defaultCategory, hist.Category))
					{
						DateTime key = hist.StartTime;
						while (earliestActivities.ContainsKey(key))
							key = key.AddTicks(1);
						earliestActivities.Add(key, hist);
					}
				}

				//For each location in the history, keep track of the activities that fall in that location (or its sub-locations).
				IDictionary<Location, ActivitiesCollection> locationMap = new Dictionary<Location, ActivitiesCollection>();
				foreach (IActivity hist in earliestActivities.Values)
				{
					// Each activity counts for its location and every parent location, with at
					// most 60 per location.
					Location loc = Data.Location.Parse(hist.Location);
					while (loc != null)
					{
						if (!locationMap.ContainsKey(loc))
							locationMap.Add(loc, new ActivitiesCollection());
						if (locationMap[loc].Activities.Count < maxActivities)
							locationMap[loc].Activities.Add(hist);
						loc = loc.Parent;
					}
				}

				foreach (IActivity activity in importedActivities)
				{
					//Don't overwrite location if it's already been set.
					if (activity.Location.Trim().Length != 0)
						continue;

					//If this activity has no GPS, continue on
					if (activity.GPSRoute == null || activity.GPSRoute.Count <= 0)
						continue;

					IGPSBounds bounds = GPSBounds.FromGPSRoute(activity.GPSRoute);
					// Areas are longitude span times latitude span in square degrees. They are
					// used only to compare with each other.
					double routeArea = bounds.LongitudeDegrees * bounds.LatitudeDegrees;
					double maxIntersect = -1;
					double minUnionArea = double.PositiveInfinity;
					Location minUnionLocaion = null;
					double minDistance = double.PositiveInfinity;
					Location minDistanceLocation = null;
					foreach (KeyValuePair<Location, ActivitiesCollection> kvp in locationMap)
					{
						ActivitiesCollection collection = kvp.Value;
						// Locations whose collection has no bounds take part in neither test.
						if (collection.Bounds == null) continue;
						IGPSBounds collectionBounds = collection.Bounds;
						double collectionArea = collectionBounds.LongitudeDegrees * collectionBounds.LatitudeDegrees;
						IGPSBounds intersect = collectionBounds.Intersect(bounds);

						//To compare among multiple intersection bounds, first find the intersection
						//location that the route is the most inside of, then find the one that has
						//the tightest bounds.
						if (intersect != null)
						{
							double intersectArea = intersect.LongitudeDegrees * intersect.LatitudeDegrees;
							// Among intersecting locations, the largest overlap wins, and >= lets
							// a later equal overlap replace an earlier one. When the route lies
							// wholly inside (overlap equals route area), the smallest such
							// location wins, so a child location beats its larger parent.
							if (intersectArea >= maxIntersect)
							{
								maxIntersect = intersectArea;

								//If it's inside, we want this one.  If this one is equal, compare by union area
								if (intersectArea == routeArea)
								{
									if (collectionArea < minUnionArea)
									{
										minUnionArea = collectionArea;
										minUnionLocaion = kvp.Key;
									}
								}
								else //If this one has a larger intersection area, use this one
								{
									minUnionLocaion = kvp.Key;
								}
							}
						} 
						else //If there are no insersections, for non-empty locations, find the center of
							 //the route bounds and the center of the location and find the distance between the two.
							 //To behave nicely, return location only if the distance is less than 10 km.
						{
							// The nearest centre is remembered here but used only if no location
							// intersected the route, and only within 10000 m.
							IGPSLocation routeCenter = GPSBounds.FromGPSRoute(activity.GPSRoute).Center;
							GPSPoint routeCenterNode = new GPSPoint(routeCenter.LatitudeDegrees, routeCenter.LongitudeDegrees, float.NaN);

							IGPSLocation collectionCenter = collectionBounds.Center;
							double distance = routeCenterNode.DistanceMetersToPoint(new GPSPoint(collectionCenter.LatitudeDegrees, collectionCenter.LongitudeDegrees, float.NaN));
							if (distance < minDistance)
							{
								minDistance = distance;
								minDistanceLocation = kvp.Key;
							}
						}
					}

					if (minUnionLocaion != null)
					{
						activity.Location = minUnionLocaion.FullPath;
					}
					else if (minDistanceLocation != null && minDistance <= 10000)
					{
						activity.Location = minDistanceLocation.FullPath;
					}
				}
			}

			//After category prefilling.
			DataImporterManager.Instance.InvokeBeforeImport(new ArrayList(importedActivities));

			// Set whenever an item is left unselected by default. It makes this method return
			// false so the user reviews the list.
			bool bHaveNewActivities = false;
			//Select the activities to import by default, and set whether to update an existing one, or create a new activity.
			foreach (IActivity activity in importedActivities)
			{
				try
				{
					// Start times recorded in FinishClicked when the user left an item unchecked
					// in an earlier import. Such items are not preselected.
					if (logbook.ExcludedOnPriorImport.Contains(activity.StartTime))
					{
						ImportDetails.Add(activity, Properties.Resources.UI_Forms_Import_ImportDataWizard_Details_ExcludedPrior_Text);
						ImportActions.Add(activity, ImportItemAction.CreateNewActivity());
						bHaveNewActivities = true;
					}
					else
					{
						//Find the existing activity on the same day with the closest start time.
						IActivity sameDayActivity = null;
						double minStartTimeDiff = double.PositiveInfinity;
						// Days are compared in each activity's own local time.
						DateTime localTime = Activity.LocalTime(activity, activity.StartTime).Date;
						foreach (IActivity hist in logbook.Activities)
						{
							DateTime otherDate = Activity.LocalTime(hist, hist.StartTime).Date;
							if (localTime == otherDate)
							{
								double startTimeDiff = double.PositiveInfinity;
								// An existing activity without a start time gets an infinite
								// difference. A timed one on the same day always replaces it; if
								// none exists, it fails the 600 s test and the import is treated
								// as new. Ties go to the later one in logbook order.
								if (hist.HasStartTime)
									startTimeDiff = Math.Abs((hist.StartTime - activity.StartTime).TotalSeconds);

								if (sameDayActivity == null || startTimeDiff <= minStartTimeDiff)
								{
									sameDayActivity = hist;
									minStartTimeDiff = startTimeDiff;
								}
							}
						}

						// Within 600 s (10 minutes) of an existing activity, the import is treated
						// as the same workout.
						if (sameDayActivity != null)
						{
							//Don't consider a different time activity as a match
							if (minStartTimeDiff <= 600)
							{
								//Don't worry about information like name and subsport, etc, as that might have been changed by the user in the logbook.
								//Only update if there is less data in the existing logbook's activity (i.e., only replenish if null data)
								if (GPSTrackChanged(sameDayActivity.GPSRoute, activity.GPSRoute)
									&& (ShouldUpdateTrack(sameDayActivity.GPSRoute, activity.GPSRoute)
									|| ShouldUpdateTrack(sameDayActivity.ElevationMetersTrack, activity.ElevationMetersTrack)
									|| ShouldUpdateTrack(sameDayActivity.DistanceMetersTrack, activity.DistanceMetersTrack)
									|| ShouldUpdateTrack(sameDayActivity.HeartRatePerMinuteTrack, activity.HeartRatePerMinuteTrack)
									|| ShouldUpdateTrack(sameDayActivity.CadencePerMinuteTrack, activity.CadencePerMinuteTrack)
									|| ShouldUpdateTrack(sameDayActivity.PowerWattsTrack, activity.PowerWattsTrack)
									|| ShouldUpdateTrack(sameDayActivity.TemperatureCelsiusTrack, activity.TemperatureCelsiusTrack)
									|| ShouldUpdateTrack(sameDayActivity.VerticalOscillationMillimetersTrack, activity.VerticalOscillationMillimetersTrack)
									|| ShouldUpdateTrack(sameDayActivity.GroundContactTimeMillisecondsTrack, activity.GroundContactTimeMillisecondsTrack)
									|| ShouldUpdateTrack(sameDayActivity.LeftPowerPercentTrack, activity.LeftPowerPercentTrack)
									))
								{
									// Preselected as an update only when the GPS track differs and
									// the existing activity lacks at least one track the import
									// has.
									selectedItems.Add(activity);
									ImportItemAction which = ImportItemAction.UpdateExistingActivity(activity, sameDayActivity);
									ImportDetails.Add(activity, which.Description);
									ImportActions.Add(activity, which);
								}
								else
								{
									// Same workout with nothing to add: left unselected, but
									// already set up as an update in case the user ticks it.
									ImportDetails.Add(activity, Properties.Resources.UI_Forms_Import_ImportDataWizard_Details_SameDate_Text);
									ImportActions.Add(activity, ImportItemAction.UpdateExistingActivity(activity, sameDayActivity));
									bHaveNewActivities = true;
								}
							}
							else //Not within 10 minutes of an existing activity, import as new.
							{
								selectedItems.Add(activity);
								ImportDetails.Add(activity, ActivityCategory.FullCategoryPath(activity.Category) + Environment.NewLine + activity.Location);
								ImportActions.Add(activity, ImportItemAction.CreateNewActivity());
							}

						}
						else //No existing activity on the same day, import as a new activity
						{
							selectedItems.Add(activity);
							ImportDetails.Add(activity, ActivityCategory.FullCategoryPath(activity.Category) + Environment.NewLine + activity.Location);
							ImportActions.Add(activity, ImportItemAction.CreateNewActivity());
						}
					}
				}
				catch (Exception) //surround each activity - just report an error if one item fails
				{
					// If matching fails, the item falls back to creating a new activity and is
					// left unselected.
					ImportDetails.Add(activity, ActivityCategory.FullCategoryPath(activity.Category) + Environment.NewLine + activity.Location);
					ImportActions.Add(activity, ImportItemAction.CreateNewActivity());
				}
			}

			//Sort the imported activities
			importedActivities.Sort(ActivityComparer.Default());
			return !bHaveNewActivities;
		}

		private void AddEquipmentUsed(IList<IEquipmentItem> equipment, IEnumerable<IEquipmentItem> equipmentItems, IActivityCategory category)
		{
			foreach (IEquipmentItem item in equipmentItems)
			{
				// Items not in use are skipped along with all their sub-parts. The Contains check
				// keeps an item reached through more than one parent from being added twice.
				if (item.InUse)
				{
					if (item.PrefillCategories.Contains(category) && !equipment.Contains(item))
					{
						equipment.Add(item);
					}

					if (item.SubParts.Count > 0)
					{
						AddEquipmentUsed(equipment, item.SubParts, category);
					}
				}
			}
		}

		/// <summary>
		/// Compares only the start time and the first two points. A one-point route equal to the
		/// other's first point counts as unchanged; a null or empty route on either side counts as
		/// changed.
		/// </summary>
		private static bool GPSTrackChanged(ITimeDataSeries<IGPSPoint> toUpdate, ITimeDataSeries<IGPSPoint> updateFrom)
		{
			if (toUpdate != null && toUpdate.Count > 0 && updateFrom != null && updateFrom.Count > 0 && toUpdate.StartTime == updateFrom.StartTime
				&& toUpdate[0].Value.LatitudeDegrees == updateFrom[0].Value.LatitudeDegrees
				&& toUpdate[0].Value.LongitudeDegrees == updateFrom[0].Value.LongitudeDegrees)
			{
				if (toUpdate.Count > 1 && updateFrom.Count > 1)
				{
					if (toUpdate[1].ElapsedSeconds == updateFrom[1].ElapsedSeconds
						&& toUpdate[1].Value.LatitudeDegrees == updateFrom[1].Value.LatitudeDegrees
						&& toUpdate[1].Value.LongitudeDegrees == updateFrom[1].Value.LongitudeDegrees)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		private static bool ShouldUpdateTrack<T>(ITimeDataSeries<T> toUpdate, ITimeDataSeries<T> updateFrom)
		{
			// True only when the existing track is null or empty and the imported one has data, so
			// the default flags never overwrite existing data.
			return (toUpdate == null || toUpdate.Count == 0) && updateFrom != null && updateFrom.Count > 0;
		}

		public IActivity AddActivity(DateTime start)
		{
			IActivity activity = new Activity();
			// Stored in UTC. The offset comes from the machine's time zone at that instant, e.g. 2
			// h for UTC+2.
			start = start.ToUniversalTime();
			activity.StartTime = start;
			activity.TimeZoneUtcOffset = start.ToLocalTime() - start;
			activity.Category = ActivityCategory.FindCategoryById(Application.Instance.Logbook.ActivityCategories, ActivityCategory.MyCategories_ID);

			Data.Settings.SystemPreferences preferences = (Data.Settings.SystemPreferences)Application.Instance.SystemPreferences;
			IWeatherInfo weather = WeatherProviderManager.Instance.GetWeatherInfo(preferences.WeatherLocation, preferences.WeatherConfiguration, activity.StartTime, null);
			if (weather != null)
			{
				Activity.CopyWeatherInfo(weather, activity.Weather);
			}

			// Every activity created here becomes part of the import results.
			importedActivities.Add(activity);
			return activity;
		}

		private interface DataSeriesFactory<T>
		{
			ITimeDataSeries<T> Create();
		}

		private class GPSRouteFactory : DataSeriesFactory<IGPSPoint>
		{
			public ITimeDataSeries<IGPSPoint> Create()
			{
				return new GPSRoute2();
			}
		}

		private class NumericTimeDataSeriesFactory : DataSeriesFactory<float>
		{
			public ITimeDataSeries<float> Create()
			{
				return new NumericTimeDataSeries2();
			}
		}

		private class DistanceDataTrackFactory : DataSeriesFactory<float>
		{
			public ITimeDataSeries<float> Create()
			{
				return new DistanceDataTrack2();
			}
		}

		internal interface IImportTask
		{
			bool Import(ImportDataWizard wizard);
			bool SkipSelectItems { get; }
		}

		internal class ImportItemAction
		{
			public enum Option
			{
				CreateNew,
				UpdateExisting
			}

			private Option option;
			private IActivity toUpdate = null;
			private bool updateGPS;
			private bool updateElevation;
			private bool updateDistance;
			private bool updateHRM;
			private bool updateCadence;
			private bool updatePower;
			private bool updateTemperature;
			private bool updateRunningDynamics;
			/// <summary>
			/// Imported tracks are shifted to the existing activity's start unless this is turned
			/// off.
			/// </summary>
			private bool adjustTrackStartTimes = true;

			private ImportItemAction(Option option)
			{
				this.option = option;
			}

			public static ImportItemAction CreateNewActivity()
			{
				return new ImportItemAction(Option.CreateNew);
			}

			public static ImportItemAction UpdateExistingActivity(IActivity activity, IActivity toUpdate)
			{
				ImportItemAction item = new ImportItemAction(Option.UpdateExisting);
				item.SetToUpdate(activity, toUpdate);
				return item;
			}

			public Option ActionOption
			{
				get { return option; }
				// Switching to UpdateExisting here leaves ToUpdate unset; AreImportActionsValid
				// rejects such items.
				set { option = value; }
			}

			public IActivity ToUpdate
			{
				get { return toUpdate; }
			}

			public void SetToUpdate(IActivity activity, IActivity toUpdate)
			{
				this.toUpdate = toUpdate;
				// Each flag starts true only for tracks the existing activity lacks; the user may
				// change them afterwards. Power covers both power tracks and running dynamics
				// covers both of its tracks, matching how FinishClicked copies them.
				updateGPS = ShouldUpdateTrack(toUpdate.GPSRoute, activity.GPSRoute);
				updateElevation = ShouldUpdateTrack(toUpdate.ElevationMetersTrack, activity.ElevationMetersTrack);
				updateDistance = ShouldUpdateTrack(toUpdate.DistanceMetersTrack, activity.DistanceMetersTrack);
				updateHRM = ShouldUpdateTrack(toUpdate.HeartRatePerMinuteTrack, activity.HeartRatePerMinuteTrack);
				updateCadence = ShouldUpdateTrack(toUpdate.CadencePerMinuteTrack, activity.CadencePerMinuteTrack);
				updatePower = ShouldUpdateTrack(toUpdate.PowerWattsTrack, activity.PowerWattsTrack)
					|| ShouldUpdateTrack(toUpdate.LeftPowerPercentTrack, activity.LeftPowerPercentTrack);
				updateTemperature = ShouldUpdateTrack(toUpdate.TemperatureCelsiusTrack, activity.TemperatureCelsiusTrack);
				updateRunningDynamics = ShouldUpdateTrack(toUpdate.VerticalOscillationMillimetersTrack, activity.VerticalOscillationMillimetersTrack)
					|| ShouldUpdateTrack(toUpdate.GroundContactTimeMillisecondsTrack, activity.GroundContactTimeMillisecondsTrack);

				//Note - no update flags for these tracks - they don't come from other sources.
				//SaturatedHemoglobinPercentTrack, TotalHemoglobinConcentrationTrack

				//Note - don't care about CustomTrack, Source, Device, and Weather - those are per activity.  Weather... maybe, but they are from
				//different sites and might want to view the original info, even if the times are slightly different.  Note - not copied!
			}

			public bool UpdateGPS
			{
				get { return updateGPS; }
				set { updateGPS = value; }
			}

			public bool UpdateElevation
			{
				get { return updateElevation; }
				set { updateElevation = value; }
			}

			public bool UpdateDistance
			{
				get { return updateDistance; }
				set { updateDistance = value; }
			}

			public bool UpdateHRM
			{
				get { return updateHRM; }
				set { updateHRM = value; }
			}

			public bool UpdateCadence
			{
				get { return updateCadence; }
				set { updateCadence = value; }
			}

			public bool UpdatePower
			{
				get { return updatePower; }
				set { updatePower = value; }
			}

			public bool UpdateTemperature
			{
				get { return updateTemperature; }
				set { updateTemperature = value; }
			}

			public bool UpdateRunningDynamics
			{
				get { return updateRunningDynamics; }
				set { updateRunningDynamics = value; }
			}

			/// <summary>
			/// In some cases, the source activity may have a time zone that is not correct for that location.  In those cases,
			/// we may want to adjust the imported track start times to match the time zone of our existing activity.  In other
			/// cases, our activity's time zone may be wrong, and we want to keep the imported track start times.  This property
			/// controls which behavior the import will use.
			/// </summary>
			public bool AdjustTrackStartTimes
			{
				get { return adjustTrackStartTimes; }
				set { adjustTrackStartTimes = value; }
			}

			public string Description
			{
				get
				{
					if (option == ImportItemAction.Option.UpdateExisting)
					{
						string text = DravoVanSoftware.SportTracks.Properties.Resources.UI_Forms_Import_ImportDataWizard_Action_Desc_UpdateActivity_Text + " ";
						if (toUpdate != null)
						{
							DateTime startDate = Activity.LocalTime(toUpdate, toUpdate.StartTime);
							text += startDate.ToString("ddd") + " " + startDate.ToShortDateString();
							// The date is in the existing activity's local time; the time is added
							// only if that activity has a start time.
							if (toUpdate.HasStartTime)
								text += " - " + startDate.ToShortTimeString();
						}
						else
						{
							text += DravoVanSoftware.SportTracks.Properties.Resources.UI_Forms_Import_ImportDataWizard_Action_Desc_UpdateActivityNone_Text;
						}
						string itemText = "";
						itemText = AppendItemText(itemText, UpdateGPS, DravoVanSoftware.SportTracks.Properties.Resources.Data_Activity_Track_GPS);
						itemText = AppendItemText(itemText, UpdateElevation, DravoVanSoftware.SportTracks.Properties.Resources.Data_Activity_Track_Elevation);
						itemText = AppendItemText(itemText, UpdateDistance, DravoVanSoftware.SportTracks.Properties.Resources.Data_Activity_Track_Distance);
						itemText = AppendItemText(itemText, UpdateHRM, DravoVanSoftware.SportTracks.Properties.Resources.Data_Activity_Track_HeartRate);
						itemText = AppendItemText(itemText, UpdateCadence, DravoVanSoftware.SportTracks.Properties.Resources.Data_Activity_Track_Cadence);
						itemText = AppendItemText(itemText, UpdatePower, DravoVanSoftware.SportTracks.Properties.Resources.Data_Activity_Track_Power);
						// Only six flags appear here; temperature and running dynamics are not
						// listed.
						if (itemText.Length > 0)
							text += Environment.NewLine + itemText;
						return text;
					}
					return DravoVanSoftware.SportTracks.Properties.Resources.UI_Forms_Import_ImportDataWizard_Action_Desc_CreateNewActivity_Text;
				}
			}

			public static string ActionOptionText(ImportItemAction.Option option)
			{
				switch (option)
				{
					case ImportItemAction.Option.UpdateExisting:
						return DravoVanSoftware.SportTracks.Properties.Resources.UI_Forms_Import_ImportDataWizard_ActionOption_UpdateActivity_Text;
					default:
						return DravoVanSoftware.SportTracks.Properties.Resources.UI_Forms_Import_ImportDataWizard_ActionOption_CreateNewActivity_Text;
				}
			}

			private static string AppendItemText(string text, bool bChecked, string itemText)
			{
				if (bChecked)
				{
					if (text.Length > 0)
						text += ", ";
					text += itemText;
				}
				return text;
			}
		}
	}
}
