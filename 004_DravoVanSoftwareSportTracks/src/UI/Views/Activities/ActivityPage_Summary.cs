/*
 * Shows one activity's summary figures in a WinForms page and writes the user's edits back to that
 * activity. Setting Activity stores the activity and calls RefreshPage. RefreshPage fills each box
 * from the activity and from a cached ActivityInfo, then enables only the boxes that can be
 * edited. Each edit handler parses the box text, writes the value to the activity with
 * bIgnoreRefresh raised, and then redraws only the affected boxes through the Refresh helpers.
 * Units come from the activity's category or from the system preferences, and LabeledItem wraps
 * weather values for the condition popup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.SportTracks.Algorithm.CalorieCalculation;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
	/// <summary>
	/// Displays the editable summary view of an activity.
	/// </summary>
	public class ActivityPage_Summary : UserControl, Common.Visuals.Fitness.IActivityDetailPage, Common.Visuals.IDialogPage, System.ComponentModel.INotifyPropertyChanged
	{
		#region Private Fields

		/// <summary>
		/// Last theme passed to ThemeChanged. It is reused for the weather popup, the weight check
		/// and the name popup, and stays null until ThemeChanged is first called.
		/// </summary>
		private ITheme theme;
		/// <summary>
		/// The activity being shown. When it is null the page is blank, and every edit handler
		/// returns early.
		/// </summary>
		private IActivity activity;
		/// <summary>
		/// Raised around each write to the activity and lowered again in a finally block. While it
		/// is set, any RefreshPage call returns at once, so a refresh during the write cannot
		/// overwrite the boxes that are being committed.
		/// </summary>
		private bool bIgnoreRefresh;

		/// <summary>
		/// Owns the tooltip and is disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelDistance;
		private Common.Visuals.TextBox txtDistance;
		private Common.Visuals.TextBox txtClimb;
		private System.Windows.Forms.Label labelClimb;
		private Common.Visuals.TextBox txtStopped;
		private System.Windows.Forms.Label labelStopped;
		private Common.Visuals.TextBox txtTime;
		private System.Windows.Forms.Label labelTime;
		private Common.Visuals.TextBox txtFastest;
		private System.Windows.Forms.Label labelFastest;
		private Common.Visuals.TextBox txtPace;
		private System.Windows.Forms.Label labelPace;
		private Common.Visuals.TextBox txtAvgHR;
		private System.Windows.Forms.Label labelAvgHR;
		private Common.Visuals.TextBox txtCalories;
		private System.Windows.Forms.Label labelCalories;
		private Common.Visuals.Button btnCalculateCalories;
		private System.Windows.Forms.Label labelWeather;
		private Common.Visuals.Button btnWeatherConditions;
		private Common.Visuals.TextBox txtWeatherTemperature;
		private Common.Visuals.TextBox txtWeatherConditions;
		private System.Windows.Forms.Label labelEquipment;
		private EquipmentSelector selectorEquipment;
		private Common.Visuals.TextBox txtName;
		private System.Windows.Forms.Label labelName;
		private Common.Visuals.TextBox txtNotes;
		private System.Windows.Forms.Label labelNotes;
		private System.Windows.Forms.ToolTip toolTip;

		#endregion // Private Fields

		#region Private Methods

		/// <summary>
		/// Constructs an ActivityPage_Summary.
		/// </summary>
		public ActivityPage_Summary()
		{
			// Must run first, because every following line uses the controls it creates.
			InitializeComponent();
			// The preference subscription is skipped when no application exists. The RefreshPage
			// call below still works in that case, because with a null activity its helpers either
			// avoid Application or check it first.
			if (Plugin.Activities.ActivitiesPlugin.Instance.Application != null)
				Plugin.Activities.ActivitiesPlugin.Instance.Application.SystemPreferences.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
			this.btnCalculateCalories.CenterImage = CommonResources.Images.Calculator16;
			
			// Most fields commit on Validated, which fires when focus leaves the box. The name box
			// instead commits on every keystroke through TextChanged, and its drop-down button
			// opens the list of existing names.
			this.txtDistance.Validated += new System.EventHandler(this.txtDistance_Validated);
			this.txtClimb.Validated += new System.EventHandler(this.txtClimb_Validated);
			this.txtTime.Validated += new System.EventHandler(this.txtTime_Validated);
			this.txtCalories.Validated += new System.EventHandler(this.txtCalories_Validated);
			this.btnCalculateCalories.Click += new System.EventHandler(this.btnCalculateCalories_Click);
			this.txtAvgHR.GotFocus += new System.EventHandler(this.txtAvgHR_GotFocus);
			this.txtAvgHR.Validated += new System.EventHandler(this.txtAvgHR_Validated);
			this.txtWeatherTemperature.Validated += new System.EventHandler(this.txtWeatherTemperature_Validated);
			this.btnWeatherConditions.Click += new System.EventHandler(this.btnWeatherConditions_Click);
			this.txtWeatherConditions.Validated += new System.EventHandler(this.txtWeatherConditions_Validated);
			this.selectorEquipment.SelectedChanged += new System.EventHandler(this.selectorEquipment_SelectedChanged);
			this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
			this.txtName.ButtonClick += new System.EventHandler(this.txtName_ButtonClick);
			this.txtNotes.Validated += new System.EventHandler(this.txtNotes_Validated);
			// The activity is still null here, so this call clears the boxes and disables all
			// editing until an activity is assigned.
			RefreshPage();
		}

		/// <summary>
		/// Interface method to return the name of this page.
		/// </summary>
		/// <value>Name of this detail page.</value>
		public string PageName
		{
			get { return Properties.Resources.UI_Views_Activities_ActivityPage_Summary_Title; }
		}

		/// <summary>
		/// Returns an optional status indicator to display on the detail page tab.
		/// </summary>
		public Common.Visuals.IPageStatus Status
		{
			// This page never shows a status indicator on its tab.
			get { return null; }
		}

		/// <summary>
		/// Title for the page.
		/// </summary>
		public string Title
		{
			get { return PageName; }
		}

		/// <summary>
		/// Ask if this page can hide from being displayed (e.g. if it opts not to display)
		/// </summary>
		/// <returns>True if it can hide, False if not.</returns>
		public bool HidePage()
		{
			// Always reports that the page may be hidden.
			return true;
		}

		/// <summary>
		/// Creates the control associated with this page
		/// </summary>
		/// <returns></returns>
		public System.Windows.Forms.Control CreatePageControl()
		{
			// The page is its own control, so every call returns the same instance.
			return this;
		}

		/// <summary>
		/// Interface method called when the page is shown.
		/// </summary>
		public void ShowPage(string bookmark)
		{
		}

		/// <summary>
		/// Interface method called when the visual theme changes.
		/// </summary>
		/// <param name="visualTheme">Newly affected visual theme.</param>
		public void ThemeChanged(ITheme visualTheme)
		{
			// Stored so the popups and the calorie weight check opened later use the same theme.
			this.theme = visualTheme;

			this.labelDistance.ForeColor = visualTheme.ControlText;
			this.txtDistance.ThemeChanged(visualTheme);

			this.labelClimb.ForeColor = visualTheme.ControlText;
			this.txtClimb.ThemeChanged(visualTheme);

			this.labelTime.ForeColor = visualTheme.ControlText;
			this.txtTime.ThemeChanged(visualTheme);

			this.labelStopped.ForeColor = visualTheme.ControlText;
			this.txtStopped.ThemeChanged(visualTheme);

			this.labelPace.ForeColor = visualTheme.ControlText;
			this.txtPace.ThemeChanged(visualTheme);
			
			this.labelFastest.ForeColor = visualTheme.ControlText;
			this.txtFastest.ThemeChanged(visualTheme);

			this.labelCalories.ForeColor = visualTheme.ControlText;
			this.txtCalories.ThemeChanged(visualTheme);

			this.labelAvgHR.ForeColor = visualTheme.ControlText;
			this.txtAvgHR.ThemeChanged(visualTheme);

			this.labelWeather.ForeColor = visualTheme.ControlText;
			this.txtWeatherTemperature.ThemeChanged(visualTheme);
			this.txtWeatherConditions.ThemeChanged(visualTheme);

			this.labelEquipment.ForeColor = visualTheme.ControlText;
			this.selectorEquipment.ThemeChanged(visualTheme);

			this.labelName.ForeColor = visualTheme.ControlText;
			this.txtName.ThemeChanged(visualTheme);

			this.labelNotes.ForeColor = visualTheme.ControlText;
			this.txtNotes.ThemeChanged(visualTheme);
		}

		/// <summary>
		/// Interface method called when the user interface culture changes.
		/// </summary>
		/// <param name="culture">Newly affected user interface culture.</param>
		public void UICultureChanged(System.Globalization.CultureInfo culture)
		{
			// The calories and pace labels are not set here, because their text depends on the
			// current units. RefreshCaloriesLabel and RefreshPace build those two labels.
			this.labelDistance.Text = CommonResources.Text.LabelDistance+":";
			this.labelClimb.Text = CommonResources.Text.LabelClimb+":";
			this.labelTime.Text = CommonResources.Text.LabelTime+":";
			this.labelStopped.Text = CommonResources.Text.LabelStopped+":";
			this.labelFastest.Text = CommonResources.Text.LabelFastest+":";
			this.labelAvgHR.Text = CommonResources.Text.LabelAvgHR+":";
			this.labelWeather.Text = CommonResources.Text.LabelWeather+":";
			this.labelEquipment.Text = CommonResources.Text.LabelEquipment+":";
			this.labelName.Text = CommonResources.Text.LabelName+":";
			this.labelNotes.Text = CommonResources.Text.LabelNotes+":";
			this.toolTip.SetToolTip(this.btnCalculateCalories, Properties.Resources.UI_Views_Activities_ActivityPage_Summary_btnCalculateCalories_Tooltip);

			// Redraws the unit-dependent text so that it follows the new culture.
			RefreshCaloriesLabel();
			RefreshDistances();
			RefreshPace();
			RefreshWeatherTemperature();
		}

		/// <summary>
		/// Assigns the detail page a new activity to display.
		/// </summary>
		public IActivity Activity
		{
			set
			{
				// Assigning the activity that is already shown does nothing. Call RefreshPage
				// directly to force a redraw.
				if (activity != value)
				{
					activity = value;
					RefreshPage();
				}
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Causes the page to refresh the currently selected activity.
		/// </summary>
		public void RefreshPage()
		{
			// Returns early while an edit handler is writing to the activity.
			if (bIgnoreRefresh)
				return;

			// These flags stay false for a null activity, so distance, climb and time remain
			// disabled.
			bool bDistEnabled = false;
			bool bClimbEnabled = false;
			bool bTimeEnabled = false;

			if(activity == null)
			{
				// Distance, climb, pace, fastest and temperature are not cleared here. The Refresh
				// helpers called below blank them when the activity is null.
				txtTime.Text = "";
				txtStopped.Text = "";
				txtCalories.Text = "";
				txtAvgHR.Text = "";
				txtWeatherConditions.Text = "";
				selectorEquipment.Selected = null;
				txtName.Text = "";
				txtNotes.Text = "";
			}
			else
			{
				ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
				// A field is editable when the activity uses entered data or when its track lacks
				// that data. For example, a track with distance data and UseEnteredData false
				// makes the distance box read-only, because the value is computed from the track.
				bDistEnabled = activity.UseEnteredData || !info.HasDistanceData;
				bClimbEnabled = activity.UseEnteredData || !info.HasElevationTrackData;
				bTimeEnabled = activity.UseEnteredData || !info.HasAnyTrackData;

				txtTime.Text = Time.ToString(info.Time);
				txtStopped.Text = Time.ToString(info.StoppedTime);
				// Calories are stored in Calorie units and converted to the preferred energy
				// units. The "N0" format rounds to a whole number with group separators, so 1234.6
				// becomes "1,235" in an en-US culture.
				txtCalories.Text = Energy.Convert(activity.TotalCalories, Energy.Units.Calorie, Plugin.Activities.ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits).ToString("N0");
				txtAvgHR.Text = HeartRatePercent.ToHeartRateText(info.AverageHeartRate, LogbookAthlete, HeartRatePercentType, false, true);
				txtWeatherConditions.Text = activity.Weather.ConditionsText;
				// The list of choices is reloaded from the logbook before the activity's selection
				// is applied.
				selectorEquipment.AvailableItems = Logbook.Equipment;
				selectorEquipment.Selected = activity.EquipmentUsed;
				txtName.Text = activity.Name;
				txtNotes.Text = activity.Notes;
			}
			// Each helper handles both the null and the non-null activity.
			RefreshDistances();
			RefreshPace();
			RefreshWeatherTemperature();
			RefreshWeatherConditions();

			// Disable edits for computed values
			this.txtDistance.Enabled = bDistEnabled;
			this.txtClimb.Enabled = bClimbEnabled;
			this.txtTime.Enabled = bTimeEnabled;

			// Disable derived/speed, since we can't modify
			this.txtStopped.Enabled = false;
			this.txtPace.Enabled = false;
			this.txtFastest.Enabled = false;

			// Disable if no info to compute
			this.txtCalories.Enabled = (activity != null);
			// The calculate button needs both an activity and a calorie method on its category.
			this.btnCalculateCalories.Enabled = (activity != null && activity.Category.CalorieCalculationMethod != null);
			// Average heart rate can be typed only when the activity uses entered data or has no
			// heart-rate samples. Otherwise the value comes from the track.
			this.txtAvgHR.Enabled = (activity != null && (activity.UseEnteredData || activity.HeartRatePerMinuteTrack == null || activity.HeartRatePerMinuteTrack.Count == 0));
			this.btnWeatherConditions.Enabled = (activity != null);
			this.txtWeatherTemperature.Enabled = (activity != null);
			this.txtWeatherConditions.Enabled = (activity != null);
			this.selectorEquipment.Enabled = (activity != null);
			this.txtName.Enabled = (activity != null);
			this.txtNotes.Enabled = (activity != null);
		}

		/// <summary>
		/// Only energy-unit changes are handled, and only the label is rewritten. The number in
		/// txtCalories is reformatted on the next RefreshPage or calories edit.
		/// </summary>
		private void SystemPreferences_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == DravoVanSoftware.SportTracks.Data.Settings.SystemPreferences.PropertyName.EnergyUnits)
				RefreshCaloriesLabel();
		}

		#region Text Box Modifications

		#region Distance

		private void txtDistance_Validated(object sender, EventArgs e)
		{
			// Skips the edit when no activity is shown or when the distance is computed from the
			// track.
			if (activity == null || !txtDistance.Enabled)
				return;

			// Starts from the stored value, so text that parses to NaN or throws leaves the
			// distance unchanged.
			float dist = activity.TotalDistanceMetersEntered;
			try
			{
				bIgnoreRefresh = true;
				
				// The category's distance units are passed by reference as the units for the
				// parse.
				Length.Units valueUnits = activity.Category.DistanceUnits;
				double value = Length.ParseDistanceMeters(txtDistance.Text, ref valueUnits);
				if (!double.IsNaN(value))
					dist = (float)value;
				
				// Writes only a changed value, so the activity's setter does not run for identical
				// input.
				if (dist != activity.TotalDistanceMetersEntered)
					activity.TotalDistanceMetersEntered = dist;
			}
			catch {}
			finally
			{
				bIgnoreRefresh = false;
			}
			
			// Runs even when parsing threw. The box is rewritten from the activity, so invalid
			// text is replaced by the stored distance in category units. Pace follows, because it
			// depends on distance.
			RefreshDistances();
			RefreshPace();
		}

		private void txtClimb_Validated(object sender, EventArgs e)
		{
			if (activity == null || !txtClimb.Enabled)
				return;

			// The text has the form "up/down", split on '/'. Positive parts add to the ascent and
			// zero or negative parts add to the descent. For example, "120/-80" gives ascent 120
			// and descent -80, and "10/5/-3" gives ascent 15 and descent -3, all in the category's
			// elevation units.
			string climbText = txtClimb.Text.Trim();
			if (climbText.Length == 0)
			{
				// Empty text clears both the entered ascent and the entered descent.
				activity.TotalAscendMetersEntered = 0;
				activity.TotalDescendMetersEntered = 0;
			}
			else
			{
				try
				{
					string[] climbStrings = climbText.Split('/');
					float climbUp = 0;
					float climbDown = 0;
					for (int i = 0; i < climbStrings.Length; i++)
					{
						string climbString = climbStrings[i].Trim();
						if (climbString.Length > 0)
						{
							// Uses the current culture. A part that cannot be parsed throws before
							// either value is assigned, so the activity keeps both of its old
							// values.
							float climb = float.Parse(climbString);
							if (climb > 0)
								climbUp += climb;
							else
								climbDown += climb;
						}
					}

					// Convert to meters
					climbUp = (float)Length.Convert(climbUp, activity.Category.ElevationUnits, Length.Units.Meter);
					// Converts the descent while keeping its sign, so it is stored as a negative
					// number of meters.
					climbDown = (float)Length.Convert(climbDown, activity.Category.ElevationUnits, Length.Units.Meter);

					activity.TotalAscendMetersEntered = climbUp;
					activity.TotalDescendMetersEntered = climbDown;
				}
				catch {}
			}
			
			// Rewrites the climb box from the cached info for the selected climb zone, replacing
			// any invalid text.
			RefreshDistances();
		}

		#endregion

		#region Moving Time

		void txtTime_Validated(object sender, EventArgs e)
		{
			if (activity == null || !txtTime.Enabled)
				return;

			// Kept when ParseTimeSpan throws, so the stored time is unchanged.
			TimeSpan time = activity.TotalTimeEntered;
			try
			{
				bIgnoreRefresh = true;
				
				time = Time.ParseTimeSpan(txtTime.Text, true);
				if (time != activity.TotalTimeEntered)
					activity.TotalTimeEntered = time;
			}
			catch {}
			finally
			{
				bIgnoreRefresh = false;
			}
			
			// Reads the time back from the cache after the write, so the box shows the effective
			// time instead of the raw input.
			ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
			txtTime.Text = Time.ToString(info.Time);
			RefreshPace();
		}
		#endregion

		#region Calories

		private void txtCalories_Validated(object sender, EventArgs e)
		{
			if (activity == null || !txtCalories.Enabled)
				return;

			// Kept when parsing throws. The text is read in the preferred energy units.
			float cals = activity.TotalCalories;
			try
			{
				bIgnoreRefresh = true;
				
				cals = (float)Energy.ParseEnergyKilocalories(txtCalories.Text, Plugin.Activities.ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits);
				if (cals != activity.TotalCalories)
					activity.TotalCalories = cals;
			}
			catch {}
			finally
			{
				bIgnoreRefresh = false;
			}

			// Rewrites the box in the preferred units, replacing invalid input with the stored
			// value.
			txtCalories.Text = Energy.Convert(activity.TotalCalories, Energy.Units.Calorie, Plugin.Activities.ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits).ToString("N0");
		}

		private void btnCalculateCalories_Click(object sender, System.EventArgs e)
		{
			// Nothing happens without a logbook, an activity and a calorie method. The weight
			// check that follows may also stop the calculation.
			if (Logbook == null || activity == null || activity.Category.CalorieCalculationMethod == null)
				return;

			// Confirm calculation
			if (!CalorieCalculationUtil.CheckValidAthleteWeight(theme, Logbook.Athlete, activity))
				return;

			float cals = activity.TotalCalories;
			try
			{
				bIgnoreRefresh = true;
				
				// Computes calories for the logbook athlete and this activity, then stores the
				// result only if it changed.
				cals = activity.Category.CalorieCalculationMethod.CalculateCaloriesExpended(Logbook.Athlete, activity, null);
				if (cals != activity.TotalCalories)
					activity.TotalCalories = cals;
			}
			catch {}
			finally
			{
				bIgnoreRefresh = false;
			}
			txtCalories.Text = Energy.Convert(activity.TotalCalories, Energy.Units.Calorie, Plugin.Activities.ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits).ToString("N0");
		}
		#endregion

		#region AvgHR

		/// <summary>
		/// Shows the cached average as plain beats per minute with no percent type, so the user
		/// edits a number. txtAvgHR_Validated converts it back to the percent display.
		/// </summary>
		private void txtAvgHR_GotFocus(object sender, EventArgs e)
		{
			if(Logbook==null || activity == null || txtAvgHR.ReadOnly || !txtAvgHR.Enabled)
				return;

			ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
			
			// gotfocus, convert from percentage to bpm
			txtAvgHR.Text = HeartRatePercent.ToHeartRateText(info.AverageHeartRate, LogbookAthlete, HeartRatePercent.PercentTypes.None, false, true);   
		}

		void txtAvgHR_Validated(object sender, EventArgs e)
		{

			if (Logbook == null || activity == null || txtAvgHR.ReadOnly || !txtAvgHR.Enabled)
				return;

			try
			{
				bIgnoreRefresh = true;

				//check validity
				//checking for a zero entry is not desired, because we also want to delete data
				float avghr=float.NaN;
				// Empty text leaves NaN, which clears the entered value. A negative number is
				// clamped to 0, so "-5" becomes 0, and text that is not a number throws and writes
				// nothing.
				if (txtAvgHR.Text.Trim().Length > 0)
					avghr = Math.Max(0, float.Parse(txtAvgHR.Text));

				// Because NaN never equals NaN, an empty entry always calls the setter.
				if (avghr != activity.AverageHeartRatePerMinuteEntered)
					activity.AverageHeartRatePerMinuteEntered = avghr;
			}
			catch { }
			finally
			{
				bIgnoreRefresh = false;
			}
			// refresh the AvgHR (to convert back to HeartRateText)
			txtAvgHR.Text = HeartRatePercent.ToHeartRateText(activity.AverageHeartRatePerMinuteEntered, LogbookAthlete, HeartRatePercentType, false, true);

		}
		#endregion

		#region Weather

		private void btnWeatherConditions_Click(object sender, EventArgs e)
		{
			if (this.activity == null)
				return;
			
			// Folds condition variants that have no row of their own onto a listed row, so the
			// popup can preselect the nearest match.
			WeatherConditions.Type cond = this.activity.Weather.Conditions;
			switch (cond)
			{
				case WeatherConditions.Type.HeavyRain:		cond = WeatherConditions.Type.Rain; break;
				case WeatherConditions.Type.ClearDay:
				case WeatherConditions.Type.ClearNight:	cond = WeatherConditions.Type.Clear; break;
				case WeatherConditions.Type.Other:			cond = WeatherConditions.Type.Cloudy; break;
				default: break;
			}
			
			TreeListPopup weatherPopup = new TreeListPopup();
			weatherPopup.ThemeChanged(this.theme);
			weatherPopup.Tree.Columns.Add(new DravoVanSoftware.Common.Visuals.TreeList.Column(null, "", 4, StringAlignment.Center));
			weatherPopup.Tree.LabelProvider = new WeatherConditionsLabelProvider();
			
			LabeledItem<WeatherConditions.Type> selectedCondition = null;
			
			// Eight fixed rows with empty labels. LabeledItem.ToString returns the label, so any
			// visible text comes from the tree's label provider.
			IList<LabeledItem<WeatherConditions.Type>> conditionItems = new List<LabeledItem<WeatherConditions.Type>>();
			conditionItems.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Unspec, ""));
			conditionItems.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Fog, ""));
			conditionItems.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Rain, ""));
			conditionItems.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Clear, ""));
			conditionItems.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Sleet, ""));
			conditionItems.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Cloudy, ""));
			conditionItems.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Snow, ""));
			conditionItems.Add(new LabeledItem<WeatherConditions.Type>(WeatherConditions.Type.Thunderstorm, ""));
			
			// The index is 1-based because it is incremented before the comparison. Rain, the
			// third item, gives selectIdx 3, and selectIdx stays -1 when nothing matches.
			int idx = 0;
			int selectIdx = -1;
			foreach (LabeledItem<WeatherConditions.Type> condItem in conditionItems)
			{
				idx++;
				if (cond == condItem.Item)
				{
					selectedCondition = condItem;
					selectIdx = idx;
					break;
				}
			}
			
			weatherPopup.Tree.RowData = conditionItems;
			if (selectedCondition != null)
				weatherPopup.Tree.Selected = new object[] { selectedCondition };
			
			weatherPopup.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupWeatherConditions_ItemSelected);
			
			// Compute initial location to popup
			Rectangle rect = btnWeatherConditions.Parent.RectangleToScreen(btnWeatherConditions.Bounds);
			rect.X -= 6;
			rect.Width += 11; //add the 3 pixels on left side and the 8 pixels for the scrollbar.
			
			if (selectIdx != -1)
			{
				// Moves the popup up by the selected row's offset so that row appears near the
				// button. With a row height of 16 and selectIdx 3, the offset is 2 + 48 = 50 px.
				// The shift is applied only when the popup's fitted height, clamped between 40 px
				// and the popup height, still ends above the working area's bottom.
				int middleOffsetFromTop = 2 + (selectIdx * weatherPopup.Tree.RowDataRenderer.RowHeight(0));
				int fitHeight = Math.Max(Math.Min(weatherPopup.Height, weatherPopup.Tree.CalcFitHeight(weatherPopup.Height)), 40);
				Rectangle screenBounds = Screen.GetWorkingArea(weatherPopup);
				Point proposedShiftedLocation = new Point(rect.Left, rect.Bottom - middleOffsetFromTop);
				if ((proposedShiftedLocation.Y + fitHeight) < screenBounds.Bottom)
					rect.Y -= middleOffsetFromTop;
			}
			// The popup returns before a choice is made. A choice arrives later through
			// popupWeatherConditions_ItemSelected.
			weatherPopup.Popup(rect);
		}

		private void popupWeatherConditions_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
		{
			// The item is one of the LabeledItem rows set as RowData above.
			LabeledItem<WeatherConditions.Type> cond = (LabeledItem<WeatherConditions.Type>) e.Item;
			
			try
			{
				// There is no catch, so an exception here propagates, but the flag is still
				// lowered by the finally block.
				bIgnoreRefresh = true;
				
				this.activity.Weather.Conditions = cond.Item;
			}
			finally
			{
				bIgnoreRefresh = false;
			}
			// Updates the button icon to match the chosen condition.
			RefreshWeatherConditions();
		}

		private void txtWeatherTemperature_Validated(object sender, EventArgs e)
		{
			if (this.activity == null)
				return;
			
			float temp = this.activity.Weather.TemperatureCelsius;
			try
			{
				bIgnoreRefresh = true;
				
				// Reads the text in the preferred temperature units and returns Celsius. A parse
				// failure keeps the old value.
				temp = Temperature.ParseTemperatureCelsiusText(txtWeatherTemperature.Text, TemperatureUnits);
				if (temp != activity.Weather.TemperatureCelsius)
					activity.Weather.TemperatureCelsius = temp;
			}
			catch {}
			finally
			{
				bIgnoreRefresh = false;
			}
			// Rewrites the box from the stored value, rounded and in the preferred units.
			RefreshWeatherTemperature();
		}

		private void txtWeatherConditions_Validated(object sender, EventArgs e)
		{
			if (this.activity == null)
				return;
			
			// Free text is stored as typed, without parsing, and only when it differs.
			if (txtWeatherConditions.Text != activity.Weather.ConditionsText)
				activity.Weather.ConditionsText = txtWeatherConditions.Text;
		}
		#endregion
		
		#region Equipment
		private void selectorEquipment_SelectedChanged(object sender, EventArgs e)
		{
			if (this.activity == null)
				return;

			// Compares the selector's list with EquipmentUsed. For example, current {A,B} and
			// selected {B,C}: B is matched and taken off selectedList, A is queued in removeList,
			// C is added, then A is removed, leaving {B,C}. Removal is deferred because the first
			// loop enumerates EquipmentUsed itself.
			IList<IEquipmentItem> removeList = new List<IEquipmentItem>();
			IList<IEquipmentItem> selectedList = selectorEquipment.Selected;

			// Remove current items not in the new selections
			foreach (IEquipmentItem item in this.activity.EquipmentUsed)
			{
				if (selectedList.Contains(item))
					selectedList.Remove(item);
				else
					removeList.Add(item);
			}

			// Add the remaining items
			foreach (IEquipmentItem item in selectedList)
				this.activity.EquipmentUsed.Add(item);

			// Remove the current items not selected anymore
			foreach (IEquipmentItem item in removeList)
				this.activity.EquipmentUsed.Remove(item);
		}
		#endregion
		#region Name
		/// <summary>
		/// Commits on every keystroke. The comparison avoids writing again when the text already
		/// matches, as happens after the name popup sets it.
		/// </summary>
		private void txtName_TextChanged(object sender, EventArgs e)
		{
			if (this.activity == null)
				return;
			
			if (txtName.Text != activity.Name)
				activity.Name = txtName.Text;
		}
		
		/// <summary>
		/// Lists the names used by activities in the selected category filter.
		/// </summary>
		private void txtName_ButtonClick(object sender, EventArgs e)
		{
			if (this.activity == null || this.Logbook == null)
				return;

			// Fetch all activity names, using lower-case to prevent duplicates
			SortedList<string, string> namesLower = new SortedList<string, string>();
			// Names are keyed in lower case, so "Morning Run" and "morning run" appear once, and
			// the first spelling seen is kept. The SortedList orders the popup by the lower-case
			// key. Blank names are skipped, and currentName receives the kept spelling of this
			// activity's name so the popup can mark it.
			IList<IActivity> actList = ActivityCategory.ActivitiesForCategory(Logbook.Activities, Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter, true);
			string currentName = null;
			foreach (IActivity act in actList)
			{
				string name = act.Name.Trim();
				if (name.Length > 0)
				{
					string nameLower = name.ToLower(); 
					if (!namesLower.ContainsKey(nameLower))
						namesLower.Add(nameLower, name);
					else
						name = namesLower[nameLower]; //Copy existing case version
					if (this.activity == act)
						currentName = name;
				}
			}

			// Popup list
			ControlUtils.OpenListPopup<string>(this.theme, namesLower.Values, this.txtName, currentName,
				delegate(string selectedName)
				{
					// Runs when a name is picked. The box is then set from the activity, and the
					// TextChanged it raises finds the two names equal, so it writes nothing.
					this.activity.Name = selectedName;
					this.txtName.Text = this.activity.Name;
				});
		}
		#endregion
		#region Notes
		private void txtNotes_Validated(object sender, EventArgs e)
		{
			if (this.activity == null)
				return;

			// Multiline notes are stored as typed when they differ.
			if (txtNotes.Text != activity.Notes)
				activity.Notes = txtNotes.Text;
		}
		#endregion
		
		#endregion // Text Box Modifications
		#endregion
		
		#region Private Properties

		private ILogbook Logbook
		{
			get
			{
				// Reads Application.Logbook without checking Application for null.
				return Plugin.Activities.ActivitiesPlugin.Instance.Application.Logbook;
			}
		}

		private IAthlete LogbookAthlete
		{
			get
			{
				// Returns null when no logbook is loaded.
				return ((Logbook != null) ? Logbook.Athlete : null);
			}
		}

		private Temperature.Units TemperatureUnits
		{
			get
			{
				if (Plugin.Activities.ActivitiesPlugin.Instance.Application != null)
					return Plugin.Activities.ActivitiesPlugin.Instance.Application.SystemPreferences.TemperatureUnits;
				// Falls back to Celsius when no application exists.
				return Temperature.Units.Celsius;
			}
		}

		#endregion // Private Properties

		#region Refresh

		public void RefreshCaloriesLabel()
		{
			// Builds the label from the preferred energy units. This is also called from the
			// preferences handler.
			this.labelCalories.Text = Energy.Label(Plugin.Activities.ActivitiesPlugin.Instance.Application.SystemPreferences.EnergyUnits) + ":";
		}

		private void RefreshDistances()
		{
			if (activity == null)
			{
				txtDistance.Text = "";
				txtClimb.Text = "";
			}
			else
			{
				ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
				Length.Units unit = activity.Category.DistanceUnits;

				// Display with the current activity category
				txtDistance.Text = Length.ToString(Length.Convert(info.DistanceMeters, Length.Units.Meter, unit), unit, "N" + Length.DefaultDecimalPrecision(unit) + "u");
				// The climb text uses the ascent and descent totals for the currently selected
				// climb zone, in the category's elevation units.
				txtClimb.Text = ClimbZone.ClimbText(info.TotalAscendingMeters(Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone), info.TotalDescendingMeters(Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedClimbZone), activity.Category.ElevationUnits);
			}
		}

		private void RefreshPace()
		{
			// Without an application, the pace box and label are left unchanged.
			if (Plugin.Activities.ActivitiesPlugin.Instance.Application == null)
				return;

			Speed.Units speedUnit = Speed.Units.Speed;
			Length.Units distUnit = Plugin.Activities.ActivitiesPlugin.Instance.Application.SystemPreferences.DistanceUnits;
			
			if (activity == null)
			{
				// With no activity, the label units come from the selected category filter, or
				// else from the category found by MyCategories_ID. The boxes themselves are
				// blanked.
				IActivityCategory cat = Plugin.Activities.ActivitiesPlugin.Instance.Application.DisplayOptions.SelectedCategoryFilter;
				if (cat == null && Logbook != null)
					cat = ActivityCategory.FindCategoryById(Logbook.ActivityCategories, ActivityCategory.MyCategories_ID);
				if (cat != null)
				{
					speedUnit = cat.SpeedUnits;
					distUnit = cat.DistanceUnits;
				}
				txtPace.Text = "";
				txtFastest.Text = "";
			}
			else
			{
				speedUnit = activity.Category.SpeedUnits;
				distUnit = activity.Category.DistanceUnits;
				ActivityInfo info = ActivityInfoCache.Instance.GetInfo(activity);
				// Average speed or pace is computed from total distance and moving time per one
				// distance unit.
				txtPace.Text = TextUtils.ToSpeedText(info.DistanceMeters, info.Time, speedUnit, new Length(1, distUnit));
				double speedMetersPerSecond = info.FastestSpeedMetersPerSecond;
				
				if (!double.IsNaN(speedMetersPerSecond))
					txtFastest.Text = TextUtils.ToSpeedText(speedMetersPerSecond, TimeSpan.FromSeconds(1), speedUnit, new Length(1, distUnit));
				else
					txtFastest.Text = "-";
			}
			
			// The label switches between pace and speed wording to match the unit in use.
			if (speedUnit == Speed.Units.Pace)
				this.labelPace.Text = CommonResources.Text.LabelPace + " (" + TextUtils.SpeedUnits(Speed.Units.Pace, distUnit) + "):";
			else
				this.labelPace.Text = CommonResources.Text.LabelSpeed + " (" + TextUtils.SpeedUnits(Speed.Units.Speed, distUnit) + "):";
		}

		private void RefreshWeatherTemperature()
		{
			if (activity == null)
			{
				txtWeatherTemperature.Text = "";
			}
			else
			{
				// Format temperatue in current system temperature units
				if (!float.IsNaN(activity.Weather.TemperatureCelsius))
				{
					// Rounds to one decimal in the preferred units, so 21.67 becomes 21.7. A NaN
					// temperature is shown blank.
					double temp = Math.Round(Temperature.Convert(activity.Weather.TemperatureCelsius, Temperature.Units.Celsius, TemperatureUnits), 1);
					txtWeatherTemperature.Text = Temperature.ToString(temp, TemperatureUnits, "u");
				}
				else
				{
					txtWeatherTemperature.Text = "";
				}
			}
		}

		private void RefreshWeatherConditions()
		{
			// Without an application the icon is left unchanged.
			if (Plugin.Activities.ActivitiesPlugin.Instance.Application == null)
				return;

			if (activity == null || activity.Weather.Conditions == WeatherConditions.Type.Unspec)
			{
				btnWeatherConditions.CenterImage = Properties.Resources.Image_16_Weather_Unspecified;
			}
			else
			{
				try
				{
					// The resource name is "Image_16_Weather_" followed by the enum name. If the
					// lookup throws, the unspecified icon is shown instead.
					btnWeatherConditions.CenterImage = (Bitmap)Properties.Resources.ResourceManager.GetObject("Image_16_Weather_" + activity.Weather.Conditions.ToString());
				}
				catch
				{ btnWeatherConditions.CenterImage = Properties.Resources.Image_16_Weather_Unspecified; }
			}
		}
		#endregion

		/// <summary>
		/// Heart rate percent type from the analysis settings.
		/// </summary>
		private Data.HeartRatePercent.PercentTypes HeartRatePercentType
		{
			// Casts the preferences to the concrete SystemPreferences type to reach
			// AnalysisSettings, then converts its value to the percent type used for heart-rate
			// text.
			get { return (Data.HeartRatePercent.PercentTypes)((Data.Settings.SystemPreferences)Plugin.Activities.ActivitiesPlugin.Instance.Application.SystemPreferences).AnalysisSettings.HeartRatePercentType; }
		}

		/// <summary>
		/// Raises the PropertyChanged event
		/// </summary>
		/// <param name="propertyName"></param>
		private void OnPropertyChanged(string propertyName)
		{
			// Raises PropertyChanged only when something has subscribed.
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed components are released only when disposing is true. The base class is
			// always disposed.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Places labels and boxes in two columns, with labels at x 0 and 200 and boxes at x 92 and
		/// 292, in rows 23 px apart. Tab indices follow the reading order. Event handlers are
		/// attached in the constructor, not here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelDistance = new System.Windows.Forms.Label();
			this.txtDistance = new Common.Visuals.TextBox();
			this.txtClimb = new Common.Visuals.TextBox();
			this.labelClimb = new System.Windows.Forms.Label();
			this.txtStopped = new Common.Visuals.TextBox();
			this.labelStopped = new System.Windows.Forms.Label();
			this.txtTime = new Common.Visuals.TextBox();
			this.labelTime = new System.Windows.Forms.Label();
			this.txtFastest = new Common.Visuals.TextBox();
			this.labelFastest = new System.Windows.Forms.Label();
			this.txtPace = new Common.Visuals.TextBox();
			this.labelPace = new System.Windows.Forms.Label();
			this.txtAvgHR = new Common.Visuals.TextBox();
			this.labelAvgHR = new System.Windows.Forms.Label();
			this.txtCalories = new Common.Visuals.TextBox();
			this.labelCalories = new System.Windows.Forms.Label();
			this.btnCalculateCalories = new Common.Visuals.Button();
			this.labelWeather = new System.Windows.Forms.Label();
			this.btnWeatherConditions = new Common.Visuals.Button();
			this.txtWeatherTemperature = new Common.Visuals.TextBox();
			this.txtWeatherConditions = new Common.Visuals.TextBox();
			this.labelEquipment = new System.Windows.Forms.Label();
			this.txtName = new Common.Visuals.TextBox();
			this.labelName = new System.Windows.Forms.Label();
			this.txtNotes = new Common.Visuals.TextBox();
			this.labelNotes = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.selectorEquipment = new EquipmentSelector();
			this.SuspendLayout();
			// 
			// labelDistance
			// 
			this.labelDistance.Location = new System.Drawing.Point(0, 3);
			this.labelDistance.Name = "labelDistance";
			this.labelDistance.Size = new System.Drawing.Size(86, 14);
			this.labelDistance.TabIndex = 0;
			this.labelDistance.Text = "Distance:";
			// 
			// txtDistance
			// 
			this.txtDistance.AcceptsReturn = false;
			this.txtDistance.AcceptsTab = false;
			this.txtDistance.BackColor = System.Drawing.Color.White;
			this.txtDistance.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.txtDistance.ButtonImage = null;
			this.txtDistance.Location = new System.Drawing.Point(92, 0);
			this.txtDistance.Multiline = false;
			this.txtDistance.Name = "txtDistance";
			this.txtDistance.ReadOnly = false;
			this.txtDistance.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtDistance.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtDistance.Size = new System.Drawing.Size(80, 19);
			this.txtDistance.TabIndex = 1;
			this.txtDistance.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// txtClimb
			// 
			this.txtClimb.AcceptsReturn = false;
			this.txtClimb.AcceptsTab = false;
			this.txtClimb.BackColor = System.Drawing.Color.White;
			this.txtClimb.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.txtClimb.ButtonImage = null;
			this.txtClimb.Location = new System.Drawing.Point(292, 0);
			this.txtClimb.Multiline = false;
			this.txtClimb.Name = "txtClimb";
			this.txtClimb.ReadOnly = false;
			this.txtClimb.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtClimb.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtClimb.Size = new System.Drawing.Size(100, 19);
			this.txtClimb.TabIndex = 4;
			this.txtClimb.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// labelClimb
			// 
			this.labelClimb.Location = new System.Drawing.Point(200, 3);
			this.labelClimb.Name = "labelClimb";
			this.labelClimb.Size = new System.Drawing.Size(86, 14);
			this.labelClimb.TabIndex = 3;
			this.labelClimb.Text = "Climb:";
			// 
			// txtStopped
			// 
			this.txtStopped.AcceptsReturn = false;
			this.txtStopped.AcceptsTab = false;
			this.txtStopped.BackColor = System.Drawing.Color.White;
			this.txtStopped.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.txtStopped.ButtonImage = null;
			this.txtStopped.Location = new System.Drawing.Point(292, 23);
			this.txtStopped.Multiline = false;
			this.txtStopped.Name = "txtStopped";
			this.txtStopped.ReadOnly = false;
			this.txtStopped.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtStopped.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtStopped.Size = new System.Drawing.Size(100, 19);
			this.txtStopped.TabIndex = 8;
			this.txtStopped.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// labelStopped
			// 
			this.labelStopped.Location = new System.Drawing.Point(200, 26);
			this.labelStopped.Name = "labelStopped";
			this.labelStopped.Size = new System.Drawing.Size(86, 14);
			this.labelStopped.TabIndex = 7;
			this.labelStopped.Text = "Stopped:";
			// 
			// txtTime
			// 
			this.txtTime.AcceptsReturn = false;
			this.txtTime.AcceptsTab = false;
			this.txtTime.BackColor = System.Drawing.Color.White;
			this.txtTime.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.txtTime.ButtonImage = null;
			this.txtTime.Location = new System.Drawing.Point(92, 23);
			this.txtTime.Multiline = false;
			this.txtTime.Name = "txtTime";
			this.txtTime.ReadOnly = false;
			this.txtTime.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtTime.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtTime.Size = new System.Drawing.Size(80, 19);
			this.txtTime.TabIndex = 6;
			this.txtTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// labelTime
			// 
			this.labelTime.Location = new System.Drawing.Point(0, 26);
			this.labelTime.Name = "labelTime";
			this.labelTime.Size = new System.Drawing.Size(86, 14);
			this.labelTime.TabIndex = 5;
			this.labelTime.Text = "Time:";
			// 
			// txtFastest
			// 
			this.txtFastest.AcceptsReturn = false;
			this.txtFastest.AcceptsTab = false;
			this.txtFastest.BackColor = System.Drawing.Color.White;
			this.txtFastest.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.txtFastest.ButtonImage = null;
			this.txtFastest.Location = new System.Drawing.Point(292, 46);
			this.txtFastest.Multiline = false;
			this.txtFastest.Name = "txtFastest";
			this.txtFastest.ReadOnly = false;
			this.txtFastest.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtFastest.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtFastest.Size = new System.Drawing.Size(100, 19);
			this.txtFastest.TabIndex = 12;
			this.txtFastest.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// labelFastest
			// 
			this.labelFastest.Location = new System.Drawing.Point(200, 49);
			this.labelFastest.Name = "labelFastest";
			this.labelFastest.Size = new System.Drawing.Size(86, 14);
			this.labelFastest.TabIndex = 11;
			this.labelFastest.Text = "Fastest:";
			// 
			// txtPace
			// 
			this.txtPace.AcceptsReturn = false;
			this.txtPace.AcceptsTab = false;
			this.txtPace.BackColor = System.Drawing.Color.White;
			this.txtPace.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.txtPace.ButtonImage = null;
			this.txtPace.Location = new System.Drawing.Point(92, 46);
			this.txtPace.Multiline = false;
			this.txtPace.Name = "txtPace";
			this.txtPace.ReadOnly = false;
			this.txtPace.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtPace.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtPace.Size = new System.Drawing.Size(80, 19);
			this.txtPace.TabIndex = 10;
			this.txtPace.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// labelPace
			// 
			this.labelPace.Location = new System.Drawing.Point(0, 49);
			this.labelPace.Name = "labelPace";
			this.labelPace.Size = new System.Drawing.Size(86, 14);
			this.labelPace.TabIndex = 9;
			this.labelPace.Text = "Pace:";
			// 
			// txtAvgHR
			// 
			this.txtAvgHR.AcceptsReturn = false;
			this.txtAvgHR.AcceptsTab = false;
			this.txtAvgHR.BackColor = System.Drawing.Color.White;
			this.txtAvgHR.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.txtAvgHR.ButtonImage = null;
			this.txtAvgHR.Location = new System.Drawing.Point(292, 69);
			this.txtAvgHR.Multiline = false;
			this.txtAvgHR.Name = "txtAvgHR";
			this.txtAvgHR.ReadOnly = false;
			this.txtAvgHR.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtAvgHR.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtAvgHR.Size = new System.Drawing.Size(100, 19);
			this.txtAvgHR.TabIndex = 17;
			this.txtAvgHR.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// labelAvgHR
			// 
			this.labelAvgHR.Location = new System.Drawing.Point(200, 72);
			this.labelAvgHR.Name = "labelAvgHR";
			this.labelAvgHR.Size = new System.Drawing.Size(86, 14);
			this.labelAvgHR.TabIndex = 16;
			this.labelAvgHR.Text = "Avg HR:";
			// 
			// txtCalories
			// 
			this.txtCalories.AcceptsReturn = false;
			this.txtCalories.AcceptsTab = false;
			this.txtCalories.BackColor = System.Drawing.Color.White;
			this.txtCalories.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.txtCalories.ButtonImage = null;
			this.txtCalories.Location = new System.Drawing.Point(92, 69);
			this.txtCalories.Multiline = false;
			this.txtCalories.Name = "txtCalories";
			this.txtCalories.ReadOnly = false;
			this.txtCalories.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtCalories.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtCalories.Size = new System.Drawing.Size(80, 19);
			this.txtCalories.TabIndex = 14;
			this.txtCalories.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// labelCalories
			// 
			this.labelCalories.Location = new System.Drawing.Point(0, 72);
			this.labelCalories.Name = "labelCalories";
			this.labelCalories.Size = new System.Drawing.Size(86, 14);
			this.labelCalories.TabIndex = 13;
			this.labelCalories.Text = "Calories:";
			// 
			// btnCalculateCalories
			// 
			this.btnCalculateCalories.BackColor = System.Drawing.Color.Transparent;
			this.btnCalculateCalories.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
			this.btnCalculateCalories.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnCalculateCalories.HyperlinkStyle = false;
			this.btnCalculateCalories.ImageMargin = 2;
			this.btnCalculateCalories.LeftImage = null;
			this.btnCalculateCalories.Location = new System.Drawing.Point(175, 69);
			this.btnCalculateCalories.Name = "btnCalculateCalories";
			this.btnCalculateCalories.PushStyle = true;
			this.btnCalculateCalories.RightImage = null;
			this.btnCalculateCalories.Size = new System.Drawing.Size(20, 20);
			this.btnCalculateCalories.TabIndex = 15;
			this.btnCalculateCalories.TabStop = false;
			this.btnCalculateCalories.TextAlign = System.Drawing.StringAlignment.Center;
			this.btnCalculateCalories.TextLeftMargin = 2;
			this.btnCalculateCalories.TextRightMargin = 2;
			// 
			// labelWeather
			// 
			this.labelWeather.Location = new System.Drawing.Point(0, 95);
			this.labelWeather.Name = "labelWeather";
			this.labelWeather.Size = new System.Drawing.Size(86, 14);
			this.labelWeather.TabIndex = 18;
			this.labelWeather.Text = "Weather:";
			// 
			// btnWeatherConditions
			// 
			this.btnWeatherConditions.BackColor = System.Drawing.Color.Transparent;
			this.btnWeatherConditions.BorderColor = System.Drawing.Color.FromArgb(100, 40, 50, 120);
			this.btnWeatherConditions.CenterImage = Properties.Resources.Image_16_Weather_Unspecified;
			this.btnWeatherConditions.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnWeatherConditions.HyperlinkStyle = false;
			this.btnWeatherConditions.ImageMargin = 2;
			this.btnWeatherConditions.LeftImage = null;
			this.btnWeatherConditions.Location = new System.Drawing.Point(176, 92);
			this.btnWeatherConditions.Name = "btnWeatherConditions";
			this.btnWeatherConditions.PushStyle = true;
			this.btnWeatherConditions.RightImage = null;
			this.btnWeatherConditions.Size = new System.Drawing.Size(20, 20);
			this.btnWeatherConditions.TabIndex = 20;
			this.btnWeatherConditions.TabStop = false;
			this.btnWeatherConditions.TextAlign = System.Drawing.StringAlignment.Center;
			this.btnWeatherConditions.TextLeftMargin = 2;
			this.btnWeatherConditions.TextRightMargin = 2;
			// 
			// txtWeatherTemperature
			// 
			this.txtWeatherTemperature.AcceptsReturn = false;
			this.txtWeatherTemperature.AcceptsTab = false;
			this.txtWeatherTemperature.BackColor = System.Drawing.Color.White;
			this.txtWeatherTemperature.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.txtWeatherTemperature.ButtonImage = null;
			this.txtWeatherTemperature.Location = new System.Drawing.Point(92, 92);
			this.txtWeatherTemperature.Multiline = false;
			this.txtWeatherTemperature.Name = "txtWeatherTemperature";
			this.txtWeatherTemperature.ReadOnly = false;
			this.txtWeatherTemperature.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtWeatherTemperature.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtWeatherTemperature.Size = new System.Drawing.Size(80, 19);
			this.txtWeatherTemperature.TabIndex = 19;
			this.txtWeatherTemperature.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// txtWeatherConditions
			// 
			this.txtWeatherConditions.AcceptsReturn = false;
			this.txtWeatherConditions.AcceptsTab = false;
			this.txtWeatherConditions.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtWeatherConditions.BackColor = System.Drawing.Color.White;
			this.txtWeatherConditions.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.txtWeatherConditions.ButtonImage = null;
			this.txtWeatherConditions.Location = new System.Drawing.Point(200, 92);
			this.txtWeatherConditions.Multiline = false;
			this.txtWeatherConditions.Name = "txtWeatherConditions";
			this.txtWeatherConditions.ReadOnly = false;
			this.txtWeatherConditions.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtWeatherConditions.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtWeatherConditions.Size = new System.Drawing.Size(192, 19);
			this.txtWeatherConditions.TabIndex = 21;
			this.txtWeatherConditions.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// labelEquipment
			// 
			this.labelEquipment.Location = new System.Drawing.Point(0, 118);
			this.labelEquipment.Name = "labelEquipment";
			this.labelEquipment.Size = new System.Drawing.Size(86, 14);
			this.labelEquipment.TabIndex = 22;
			this.labelEquipment.Text = "Equipment:";
			// 
			// txtName
			// 
			this.txtName.AcceptsReturn = false;
			this.txtName.AcceptsTab = false;
			this.txtName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtName.BackColor = System.Drawing.Color.White;
			this.txtName.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.txtName.ButtonImage = Properties.Resources.Image_12_MenuCascadeArrowDown;
			this.txtName.Location = new System.Drawing.Point(92, 167);
			this.txtName.Multiline = false;
			this.txtName.Name = "txtName";
			this.txtName.ReadOnly = false;
			this.txtName.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtName.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtName.Size = new System.Drawing.Size(300, 19);
			this.txtName.TabIndex = 25;
			this.txtName.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point(0, 170);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(86, 14);
			this.labelName.TabIndex = 24;
			this.labelName.Text = "Name:";
			// 
			// txtNotes
			// 
			this.txtNotes.AcceptsReturn = true;
			this.txtNotes.AcceptsTab = false;
			this.txtNotes.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtNotes.BackColor = System.Drawing.Color.White;
			this.txtNotes.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.txtNotes.ButtonImage = null;
			this.txtNotes.Location = new System.Drawing.Point(92, 190);
			this.txtNotes.Multiline = true;
			this.txtNotes.Name = "txtNotes";
			this.txtNotes.ReadOnly = false;
			this.txtNotes.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.txtNotes.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
			this.txtNotes.Size = new System.Drawing.Size(300, 40);
			this.txtNotes.TabIndex = 27;
			this.txtNotes.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// labelNotes
			// 
			this.labelNotes.Location = new System.Drawing.Point(0, 193);
			this.labelNotes.Name = "labelNotes";
			this.labelNotes.Size = new System.Drawing.Size(86, 14);
			this.labelNotes.TabIndex = 26;
			this.labelNotes.Text = "Notes:";
			// 
			// selectorEquipment
			// 
			this.selectorEquipment.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.selectorEquipment.BackColor = System.Drawing.Color.Transparent;
			this.selectorEquipment.BorderColor = System.Drawing.Color.FromArgb(123, 114, 108);
			this.selectorEquipment.ButtonImage = Properties.Resources.Image_12_MenuCascadeArrowDown;
			this.selectorEquipment.Location = new System.Drawing.Point(92, 115);
			this.selectorEquipment.Name = "selectorEquipment";
			this.selectorEquipment.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.selectorEquipment.SelectedItem = null;
			this.selectorEquipment.Size = new System.Drawing.Size(300, 48);
			this.selectorEquipment.TabIndex = 23;
			// 
			// ActivityPage_Summary
			// 
			this.Controls.Add(this.txtNotes);
			this.Controls.Add(this.labelNotes);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.selectorEquipment);
			this.Controls.Add(this.labelEquipment);
			this.Controls.Add(this.txtWeatherConditions);
			this.Controls.Add(this.txtWeatherTemperature);
			this.Controls.Add(this.btnWeatherConditions);
			this.Controls.Add(this.labelWeather);
			this.Controls.Add(this.btnCalculateCalories);
			this.Controls.Add(this.txtAvgHR);
			this.Controls.Add(this.labelAvgHR);
			this.Controls.Add(this.txtCalories);
			this.Controls.Add(this.labelCalories);
			this.Controls.Add(this.txtFastest);
			this.Controls.Add(this.labelFastest);
			this.Controls.Add(this.txtPace);
			this.Controls.Add(this.labelPace);
			this.Controls.Add(this.txtStopped);
			this.Controls.Add(this.labelStopped);
			this.Controls.Add(this.txtTime);
			this.Controls.Add(this.labelTime);
			this.Controls.Add(this.txtClimb);
			this.Controls.Add(this.labelClimb);
			this.Controls.Add(this.txtDistance);
			this.Controls.Add(this.labelDistance);
			this.MinimumSize = new System.Drawing.Size(392, 230);
			this.Name = "ActivityPage_Summary";
			this.Size = new System.Drawing.Size(392, 230);
			this.ResumeLayout(false);
		}

		#endregion
	}

	#region Implementation class

	#region Generic Labeled Object class for popup list
	/// <summary>
	/// Wrapper class to support labeled popup lists.
	/// Notice that is uses ToString as a label provider.  Overridding this could
	/// be used to provide custom labels.
	/// </summary>
	class LabeledItem<T>
	{
		/// <summary>
		/// Set only by the constructor. Label, by contrast, is a public field and can be changed
		/// later.
		/// </summary>
		private T item;

		public LabeledItem(T newItem, string newLabel)
		{
			item = newItem;
			Label = newLabel;
		}

		public T Item { get { return item; } }
		public string Label;

		/// <summary>
		/// Returns the label, so any list that displays items through ToString shows this text.
		/// </summary>
		public override string ToString()
		{
			return Label;
		}
	}
	#endregion // Generic Labeled Object class for popup list

	#endregion
}
