/*
 * Edits an athlete's profile and one day's health record in a WinForms panel, or shows a read-only
 * summary for a group of days. Name, date of birth and height are read from and written to the
 * logbook's athlete. Every other field maps to the single info entry given to ShowHistoryEntry,
 * while ShowHistoryEntryGroup fills the fields from range aggregates and the latest entry up to
 * the group's end date, with editing disabled. Controls write back on their Validated,
 * CheckedChanged, button or popup events, converting between stored units and the units in the
 * system preferences. RefreshDetailInfo and its helpers push model values back into the controls,
 * raising two ignore flags so that these programmatic updates are not written back as edits.
 * Photos go through an image cache whose downloads report back through a callback matched by
 * reference id.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Chart;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Athlete;
using DravoVanSoftware.SportTracks.Properties;
using DravoVanSoftware.SportTracks.UI.Views.Browser;
using DravoVanSoftware.SportTracks.Util;

#endregion

namespace DravoVanSoftware.SportTracks.UI.Views.Athlete
{
	/// <summary>
	/// Holds at most one of historyEntry or group at a time: ClearAll, ShowHistoryEntry and
	/// ShowHistoryEntryGroup each set one and null the other before RefreshDetailInfo runs, and the
	/// refresh and handler code branches on which one is set.
	/// </summary>
	class AthleteInfoEntryDetailPanel : UserControl
	{
		#region Private Interface

		#region Data Members

		/// <summary>
		/// Designer container, disposed in Dispose only when disposing is true and the field is
		/// non-null.
		/// </summary>
		private IContainer components;
		private DravoVanSoftware.Common.Visuals.TextBox txtName;
		private Label labelName;
		private DravoVanSoftware.Common.Visuals.Button btnSelectDate;
		private DravoVanSoftware.Common.Visuals.TextBox txtDateOfBirth;
		private Label labelDateOfBirth;
		private DravoVanSoftware.Common.Visuals.TextBox txtHeight;
		private Label labelHeight;
		private ActionBanner bannerDetail;
		private System.Windows.Forms.Panel panelDetail;
		private DravoVanSoftware.Common.Visuals.TextBox txtWeight;
		private Label labelWeight;
		private DravoVanSoftware.Common.Visuals.TextBox txtBodyFatPct;
		private Label labelBodyFatPct;
		private DravoVanSoftware.Common.Visuals.TextBox txtSkinfold;
		private Label labelSkinfold;
		private DravoVanSoftware.Common.Visuals.TextBox txtBMI;
		private Label labelBMI;
		private DravoVanSoftware.Common.Visuals.TextBox txtMaxHR;
		private Label labelMaxHR;
		private DravoVanSoftware.Common.Visuals.TextBox txtRestingHR;
		private Label labelRestingHR;
		private DravoVanSoftware.Common.Visuals.TextBox txtDiastolicBP;
		private Label labelBPSlash;
		private DravoVanSoftware.Common.Visuals.TextBox txtSystolicBP;
		private Label labelBloodPressure;
		private DravoVanSoftware.Common.Visuals.TextBox txtMood;
		private Label labelMood;
		private DravoVanSoftware.Common.Visuals.TextBox txtCaloriesConsumed;
		private Label labelCaloriesConsumed;
		private DravoVanSoftware.Common.Visuals.TextBox txtSleepQuality;
		private Label labelSleepQuality;
		private DravoVanSoftware.Common.Visuals.TextBox txtSleepHours;
		private Label labelSleepHours;
		private System.Windows.Forms.CheckBox chkInjured;
		private DravoVanSoftware.Common.Visuals.Button btnInjuredDates;
		private DravoVanSoftware.Common.Visuals.TextBox txtInjured;
		private Label labelInjured;
		private System.Windows.Forms.CheckBox chkMissedWorkout;
		private DravoVanSoftware.Common.Visuals.Button btnMissedWorkoutDates;
		private DravoVanSoftware.Common.Visuals.TextBox txtMissedWorkout;
		private Label labelMissedWorkout;
		private System.Windows.Forms.CheckBox chkSick;
		private DravoVanSoftware.Common.Visuals.Button btnSickDates;
		private DravoVanSoftware.Common.Visuals.TextBox txtSick;
		private Label labelSick;
		private DravoVanSoftware.Common.Visuals.TextBox txtDiary;
		private Label labelDiary;
		private ImageSelector selectorPhoto;

		/// <summary>
		/// System preferences captured in the constructor, only when the application exists; they
		/// supply weight and height units and the week start for the calendar popup, and raise
		/// PropertyChanged when units change.
		/// </summary>
		private DravoVanSoftware.Common.Visuals.Fitness.ISystemPreferences preferences;
		/// <summary>
		/// Logbook whose athlete backs the name, birth date and height fields and the multi-day
		/// edits; replaced by SetLogbook whenever the application reports a new logbook.
		/// </summary>
		private ILogbook logbook;
		/// <summary>
		/// Last theme passed to ThemeChanged, reused to style the popups and dialogs that the
		/// handlers create later.
		/// </summary>
		private ITheme theme;
		/// <summary>
		/// Single day entry being edited; while it is non-null every per-day control is enabled and
		/// writes straight into it.
		/// </summary>
		private IAthleteInfoEntry historyEntry;
		/// <summary>
		/// Group of days being summarised; consulted only while historyEntry is null, and its
		/// StartDate and EndDate bound every aggregate query.
		/// </summary>
		private GroupedAthleteInfoEntries group;
		/// <summary>
		/// Raised while refresh code assigns checkbox states, so the CheckedChanged handlers do not
		/// treat those assignments as edits and rewrite the entry's flags and texts.
		/// </summary>
		private bool bIgnoreCtrlChange;
		/// <summary>
		/// Raised while the panel itself changes selectorPhoto's image, so
		/// selectorPhoto_ImageChanged does not replace the entry's photo in response.
		/// </summary>
		private bool bIgnoreImageChange;

		#endregion

		#region Ctor/Dtor

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Releases the designer components before the base control disposes its children.
			if( disposing && ( components != null ) ) components.Dispose();
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.txtName = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.btnSelectDate = new DravoVanSoftware.Common.Visuals.Button();
            this.txtDateOfBirth = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelDateOfBirth = new System.Windows.Forms.Label();
            this.txtHeight = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelHeight = new System.Windows.Forms.Label();
            this.bannerDetail = new DravoVanSoftware.Common.Visuals.ActionBanner();
            this.panelDetail = new System.Windows.Forms.Panel();
            this.selectorPhoto = new DravoVanSoftware.Common.Visuals.ImageSelector();
            this.txtDiary = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelDiary = new System.Windows.Forms.Label();
            this.chkMissedWorkout = new System.Windows.Forms.CheckBox();
            this.btnMissedWorkoutDates = new DravoVanSoftware.Common.Visuals.Button();
            this.txtMissedWorkout = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelMissedWorkout = new System.Windows.Forms.Label();
            this.chkSick = new System.Windows.Forms.CheckBox();
            this.btnSickDates = new DravoVanSoftware.Common.Visuals.Button();
            this.txtSick = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelSick = new System.Windows.Forms.Label();
            this.chkInjured = new System.Windows.Forms.CheckBox();
            this.btnInjuredDates = new DravoVanSoftware.Common.Visuals.Button();
            this.txtInjured = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelInjured = new System.Windows.Forms.Label();
            this.txtSleepQuality = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelSleepQuality = new System.Windows.Forms.Label();
            this.txtSleepHours = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelSleepHours = new System.Windows.Forms.Label();
            this.txtMood = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelMood = new System.Windows.Forms.Label();
            this.txtCaloriesConsumed = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelCaloriesConsumed = new System.Windows.Forms.Label();
            this.txtDiastolicBP = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelBPSlash = new System.Windows.Forms.Label();
            this.txtSystolicBP = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelBloodPressure = new System.Windows.Forms.Label();
            this.txtMaxHR = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelMaxHR = new System.Windows.Forms.Label();
            this.txtRestingHR = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelRestingHR = new System.Windows.Forms.Label();
            this.txtSkinfold = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelSkinfold = new System.Windows.Forms.Label();
            this.txtBMI = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelBMI = new System.Windows.Forms.Label();
            this.txtBodyFatPct = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelBodyFatPct = new System.Windows.Forms.Label();
            this.txtWeight = new DravoVanSoftware.Common.Visuals.TextBox();
            this.labelWeight = new System.Windows.Forms.Label();
            this.panelDetail.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtName
            // 
            this.txtName.BackColor = System.Drawing.Color.White;
            this.txtName.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtName.ButtonImage = null;
            this.txtName.Location = new System.Drawing.Point(124, 0);
            this.txtName.Multiline = false;
            this.txtName.Name = "txtName";
            this.txtName.ReadOnly = false;
            this.txtName.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtName.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtName.Size = new System.Drawing.Size(259, 19);
            this.txtName.TabIndex = 1;
            this.txtName.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(0, 3);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(118, 16);
            this.labelName.TabIndex = 0;
            this.labelName.Text = "Name:";
            // 
            // btnSelectDate
            // 
            this.btnSelectDate.BackColor = System.Drawing.Color.Transparent;
            this.btnSelectDate.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnSelectDate.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSelectDate.HyperlinkStyle = false;
            this.btnSelectDate.ImageMargin = 2;
            this.btnSelectDate.LeftImage = null;
            this.btnSelectDate.Location = new System.Drawing.Point(207, 23);
            this.btnSelectDate.Name = "btnSelectDate";
            this.btnSelectDate.PushStyle = true;
            this.btnSelectDate.RightImage = null;
            this.btnSelectDate.Size = new System.Drawing.Size(20, 20);
            this.btnSelectDate.TabIndex = 4;
            this.btnSelectDate.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnSelectDate.TextLeftMargin = 2;
            this.btnSelectDate.TextRightMargin = 2;
            // 
            // txtDateOfBirth
            // 
            this.txtDateOfBirth.BackColor = System.Drawing.Color.White;
            this.txtDateOfBirth.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtDateOfBirth.ButtonImage = null;
            this.txtDateOfBirth.Location = new System.Drawing.Point(124, 23);
            this.txtDateOfBirth.Multiline = false;
            this.txtDateOfBirth.Name = "txtDateOfBirth";
            this.txtDateOfBirth.ReadOnly = false;
            this.txtDateOfBirth.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDateOfBirth.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDateOfBirth.Size = new System.Drawing.Size(80, 19);
            this.txtDateOfBirth.TabIndex = 3;
            this.txtDateOfBirth.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelDateOfBirth
            // 
            this.labelDateOfBirth.Location = new System.Drawing.Point(0, 26);
            this.labelDateOfBirth.Name = "labelDateOfBirth";
            this.labelDateOfBirth.Size = new System.Drawing.Size(118, 16);
            this.labelDateOfBirth.TabIndex = 2;
            this.labelDateOfBirth.Text = "Date of birth:";
            // 
            // txtHeight
            // 
            this.txtHeight.BackColor = System.Drawing.Color.White;
            this.txtHeight.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtHeight.ButtonImage = null;
            this.txtHeight.Location = new System.Drawing.Point(323, 23);
            this.txtHeight.Multiline = false;
            this.txtHeight.Name = "txtHeight";
            this.txtHeight.ReadOnly = false;
            this.txtHeight.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtHeight.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtHeight.Size = new System.Drawing.Size(60, 19);
            this.txtHeight.TabIndex = 6;
            this.txtHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelHeight
            // 
            this.labelHeight.Location = new System.Drawing.Point(234, 26);
            this.labelHeight.Name = "labelHeight";
            this.labelHeight.Size = new System.Drawing.Size(86, 14);
            this.labelHeight.TabIndex = 5;
            this.labelHeight.Text = "Height:";
            // 
            // bannerDetail
            // 
            this.bannerDetail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bannerDetail.BackColor = System.Drawing.Color.Transparent;
            this.bannerDetail.HasMenuButton = false;
            this.bannerDetail.Location = new System.Drawing.Point(0, 50);
            this.bannerDetail.Name = "bannerDetail";
            this.bannerDetail.Size = new System.Drawing.Size(384, 22);
            this.bannerDetail.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.Header2;
            this.bannerDetail.TabIndex = 7;
            this.bannerDetail.Text = "actionBanner1";
            this.bannerDetail.UseStyleFont = true;
            // 
            // panelDetail
            // 
            this.panelDetail.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDetail.AutoScroll = true;
            this.panelDetail.AutoScrollMinSize = new System.Drawing.Size(350, 295);
            this.panelDetail.Controls.Add(this.selectorPhoto);
            this.panelDetail.Controls.Add(this.txtDiary);
            this.panelDetail.Controls.Add(this.labelDiary);
            this.panelDetail.Controls.Add(this.chkMissedWorkout);
            this.panelDetail.Controls.Add(this.btnMissedWorkoutDates);
            this.panelDetail.Controls.Add(this.txtMissedWorkout);
            this.panelDetail.Controls.Add(this.labelMissedWorkout);
            this.panelDetail.Controls.Add(this.chkSick);
            this.panelDetail.Controls.Add(this.btnSickDates);
            this.panelDetail.Controls.Add(this.txtSick);
            this.panelDetail.Controls.Add(this.labelSick);
            this.panelDetail.Controls.Add(this.chkInjured);
            this.panelDetail.Controls.Add(this.btnInjuredDates);
            this.panelDetail.Controls.Add(this.txtInjured);
            this.panelDetail.Controls.Add(this.labelInjured);
            this.panelDetail.Controls.Add(this.txtSleepQuality);
            this.panelDetail.Controls.Add(this.labelSleepQuality);
            this.panelDetail.Controls.Add(this.txtSleepHours);
            this.panelDetail.Controls.Add(this.labelSleepHours);
            this.panelDetail.Controls.Add(this.txtMood);
            this.panelDetail.Controls.Add(this.labelMood);
            this.panelDetail.Controls.Add(this.txtCaloriesConsumed);
            this.panelDetail.Controls.Add(this.labelCaloriesConsumed);
            this.panelDetail.Controls.Add(this.txtDiastolicBP);
            this.panelDetail.Controls.Add(this.labelBPSlash);
            this.panelDetail.Controls.Add(this.txtSystolicBP);
            this.panelDetail.Controls.Add(this.labelBloodPressure);
            this.panelDetail.Controls.Add(this.txtMaxHR);
            this.panelDetail.Controls.Add(this.labelMaxHR);
            this.panelDetail.Controls.Add(this.txtRestingHR);
            this.panelDetail.Controls.Add(this.labelRestingHR);
            this.panelDetail.Controls.Add(this.txtSkinfold);
            this.panelDetail.Controls.Add(this.labelSkinfold);
            this.panelDetail.Controls.Add(this.txtBMI);
            this.panelDetail.Controls.Add(this.labelBMI);
            this.panelDetail.Controls.Add(this.txtBodyFatPct);
            this.panelDetail.Controls.Add(this.labelBodyFatPct);
            this.panelDetail.Controls.Add(this.txtWeight);
            this.panelDetail.Controls.Add(this.labelWeight);
            this.panelDetail.Location = new System.Drawing.Point(0, 75);
            this.panelDetail.Name = "panelDetail";
            this.panelDetail.Size = new System.Drawing.Size(384, 295);
            this.panelDetail.TabIndex = 8;
            // 
            // selectorPhoto
            // 
            this.selectorPhoto.AllowDrop = true;
            this.selectorPhoto.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.selectorPhoto.BackColor = System.Drawing.Color.Transparent;
            this.selectorPhoto.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
            this.selectorPhoto.ImageLocation = null;
            this.selectorPhoto.ImageSelectLocation = null;
            this.selectorPhoto.Location = new System.Drawing.Point(0, 228);
            this.selectorPhoto.MaximumImageSize = new System.Drawing.Size(300, 300);
            this.selectorPhoto.Name = "selectorPhoto";
            this.selectorPhoto.ReadOnly = false;
            this.selectorPhoto.Size = new System.Drawing.Size(120, 67);
            this.selectorPhoto.TabIndex = 46;
            // 
            // txtDiary
            // 
            this.txtDiary.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.txtDiary.BackColor = System.Drawing.Color.White;
            this.txtDiary.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtDiary.ButtonImage = null;
            this.txtDiary.Location = new System.Drawing.Point(124, 207);
            this.txtDiary.Multiline = true;
            this.txtDiary.Name = "txtDiary";
            this.txtDiary.ReadOnly = false;
            this.txtDiary.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDiary.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDiary.Size = new System.Drawing.Size(260, 88);
            this.txtDiary.TabIndex = 45;
            this.txtDiary.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelDiary
            // 
            this.labelDiary.Location = new System.Drawing.Point(0, 210);
            this.labelDiary.Name = "labelDiary";
            this.labelDiary.Size = new System.Drawing.Size(120, 14);
            this.labelDiary.TabIndex = 44;
            this.labelDiary.Text = "Diary:";
            // 
            // chkMissedWorkout
            // 
            this.chkMissedWorkout.AutoSize = true;
            this.chkMissedWorkout.Location = new System.Drawing.Point(125, 187);
            this.chkMissedWorkout.Name = "chkMissedWorkout";
            this.chkMissedWorkout.Size = new System.Drawing.Size(15, 14);
            this.chkMissedWorkout.TabIndex = 41;
            this.chkMissedWorkout.UseVisualStyleBackColor = true;
            // 
            // btnMissedWorkoutDates
            // 
            this.btnMissedWorkoutDates.BackColor = System.Drawing.Color.Transparent;
            this.btnMissedWorkoutDates.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnMissedWorkoutDates.HyperlinkStyle = false;
            this.btnMissedWorkoutDates.ImageMargin = 2;
            this.btnMissedWorkoutDates.LeftImage = null;
            this.btnMissedWorkoutDates.Location = new System.Drawing.Point(362, 184);
            this.btnMissedWorkoutDates.Name = "btnMissedWorkoutDates";
            this.btnMissedWorkoutDates.PushStyle = true;
            this.btnMissedWorkoutDates.RightImage = null;
            this.btnMissedWorkoutDates.Size = new System.Drawing.Size(20, 20);
            this.btnMissedWorkoutDates.TabIndex = 43;
            this.btnMissedWorkoutDates.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnMissedWorkoutDates.TextLeftMargin = 2;
            this.btnMissedWorkoutDates.TextRightMargin = 2;
            // 
            // txtMissedWorkout
            // 
            this.txtMissedWorkout.BackColor = System.Drawing.Color.White;
            this.txtMissedWorkout.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtMissedWorkout.ButtonImage = null;
            this.txtMissedWorkout.Location = new System.Drawing.Point(146, 184);
            this.txtMissedWorkout.Multiline = false;
            this.txtMissedWorkout.Name = "txtMissedWorkout";
            this.txtMissedWorkout.ReadOnly = false;
            this.txtMissedWorkout.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtMissedWorkout.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtMissedWorkout.Size = new System.Drawing.Size(211, 19);
            this.txtMissedWorkout.TabIndex = 42;
            this.txtMissedWorkout.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelMissedWorkout
            // 
            this.labelMissedWorkout.Location = new System.Drawing.Point(0, 187);
            this.labelMissedWorkout.Name = "labelMissedWorkout";
            this.labelMissedWorkout.Size = new System.Drawing.Size(120, 14);
            this.labelMissedWorkout.TabIndex = 40;
            this.labelMissedWorkout.Text = "Missed workout:";
            // 
            // chkSick
            // 
            this.chkSick.AutoSize = true;
            this.chkSick.Location = new System.Drawing.Point(125, 164);
            this.chkSick.Name = "chkSick";
            this.chkSick.Size = new System.Drawing.Size(15, 14);
            this.chkSick.TabIndex = 37;
            this.chkSick.UseVisualStyleBackColor = true;
            // 
            // btnSickDates
            // 
            this.btnSickDates.BackColor = System.Drawing.Color.Transparent;
            this.btnSickDates.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnSickDates.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSickDates.HyperlinkStyle = false;
            this.btnSickDates.ImageMargin = 2;
            this.btnSickDates.LeftImage = null;
            this.btnSickDates.Location = new System.Drawing.Point(362, 161);
            this.btnSickDates.Name = "btnSickDates";
            this.btnSickDates.PushStyle = true;
            this.btnSickDates.RightImage = null;
            this.btnSickDates.Size = new System.Drawing.Size(20, 20);
            this.btnSickDates.TabIndex = 39;
            this.btnSickDates.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnSickDates.TextLeftMargin = 2;
            this.btnSickDates.TextRightMargin = 2;
            // 
            // txtSick
            // 
            this.txtSick.BackColor = System.Drawing.Color.White;
            this.txtSick.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtSick.ButtonImage = null;
            this.txtSick.Location = new System.Drawing.Point(146, 161);
            this.txtSick.Multiline = false;
            this.txtSick.Name = "txtSick";
            this.txtSick.ReadOnly = false;
            this.txtSick.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtSick.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtSick.Size = new System.Drawing.Size(211, 19);
            this.txtSick.TabIndex = 38;
            this.txtSick.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelSick
            // 
            this.labelSick.Location = new System.Drawing.Point(0, 164);
            this.labelSick.Name = "labelSick";
            this.labelSick.Size = new System.Drawing.Size(120, 14);
            this.labelSick.TabIndex = 36;
            this.labelSick.Text = "Sick:";
            // 
            // chkInjured
            // 
            this.chkInjured.AutoSize = true;
            this.chkInjured.Location = new System.Drawing.Point(125, 141);
            this.chkInjured.Name = "chkInjured";
            this.chkInjured.Size = new System.Drawing.Size(15, 14);
            this.chkInjured.TabIndex = 33;
            this.chkInjured.UseVisualStyleBackColor = true;
            // 
            // btnInjuredDates
            // 
            this.btnInjuredDates.BackColor = System.Drawing.Color.Transparent;
            this.btnInjuredDates.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.btnInjuredDates.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnInjuredDates.HyperlinkStyle = false;
            this.btnInjuredDates.ImageMargin = 2;
            this.btnInjuredDates.LeftImage = null;
            this.btnInjuredDates.Location = new System.Drawing.Point(362, 138);
            this.btnInjuredDates.Name = "btnInjuredDates";
            this.btnInjuredDates.PushStyle = true;
            this.btnInjuredDates.RightImage = null;
            this.btnInjuredDates.Size = new System.Drawing.Size(20, 20);
            this.btnInjuredDates.TabIndex = 35;
            this.btnInjuredDates.TextAlign = System.Drawing.StringAlignment.Center;
            this.btnInjuredDates.TextLeftMargin = 2;
            this.btnInjuredDates.TextRightMargin = 2;
            // 
            // txtInjured
            // 
            this.txtInjured.BackColor = System.Drawing.Color.White;
            this.txtInjured.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtInjured.ButtonImage = null;
            this.txtInjured.Location = new System.Drawing.Point(146, 138);
            this.txtInjured.Multiline = false;
            this.txtInjured.Name = "txtInjured";
            this.txtInjured.ReadOnly = false;
            this.txtInjured.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtInjured.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtInjured.Size = new System.Drawing.Size(211, 19);
            this.txtInjured.TabIndex = 34;
            this.txtInjured.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelInjured
            // 
            this.labelInjured.Location = new System.Drawing.Point(0, 141);
            this.labelInjured.Name = "labelInjured";
            this.labelInjured.Size = new System.Drawing.Size(120, 14);
            this.labelInjured.TabIndex = 32;
            this.labelInjured.Text = "Injured:";
            // 
            // txtSleepQuality
            // 
            this.txtSleepQuality.BackColor = System.Drawing.Color.White;
            this.txtSleepQuality.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtSleepQuality.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.txtSleepQuality.Location = new System.Drawing.Point(278, 115);
            this.txtSleepQuality.Multiline = false;
            this.txtSleepQuality.Name = "txtSleepQuality";
            this.txtSleepQuality.ReadOnly = true;
            this.txtSleepQuality.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtSleepQuality.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtSleepQuality.Size = new System.Drawing.Size(105, 19);
            this.txtSleepQuality.TabIndex = 31;
            this.txtSleepQuality.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelSleepQuality
            // 
            this.labelSleepQuality.Location = new System.Drawing.Point(190, 118);
            this.labelSleepQuality.Name = "labelSleepQuality";
            this.labelSleepQuality.Size = new System.Drawing.Size(80, 14);
            this.labelSleepQuality.TabIndex = 30;
            this.labelSleepQuality.Text = "Quality:";
            // 
            // txtSleepHours
            // 
            this.txtSleepHours.BackColor = System.Drawing.Color.White;
            this.txtSleepHours.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtSleepHours.ButtonImage = null;
            this.txtSleepHours.Location = new System.Drawing.Point(124, 115);
            this.txtSleepHours.Multiline = false;
            this.txtSleepHours.Name = "txtSleepHours";
            this.txtSleepHours.ReadOnly = false;
            this.txtSleepHours.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtSleepHours.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtSleepHours.Size = new System.Drawing.Size(60, 19);
            this.txtSleepHours.TabIndex = 29;
            this.txtSleepHours.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelSleepHours
            // 
            this.labelSleepHours.Location = new System.Drawing.Point(0, 118);
            this.labelSleepHours.Name = "labelSleepHours";
            this.labelSleepHours.Size = new System.Drawing.Size(120, 14);
            this.labelSleepHours.TabIndex = 28;
            this.labelSleepHours.Text = "Hours sleep:";
            // 
            // txtMood
            // 
            this.txtMood.BackColor = System.Drawing.Color.White;
            this.txtMood.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtMood.ButtonImage = global::DravoVanSoftware.SportTracks.Properties.Resources.Image_12_MenuCascadeArrowDown;
            this.txtMood.Location = new System.Drawing.Point(278, 92);
            this.txtMood.Multiline = false;
            this.txtMood.Name = "txtMood";
            this.txtMood.ReadOnly = true;
            this.txtMood.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtMood.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtMood.Size = new System.Drawing.Size(105, 19);
            this.txtMood.TabIndex = 27;
            this.txtMood.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // labelMood
            // 
            this.labelMood.Location = new System.Drawing.Point(190, 95);
            this.labelMood.Name = "labelMood";
            this.labelMood.Size = new System.Drawing.Size(80, 14);
            this.labelMood.TabIndex = 26;
            this.labelMood.Text = "Mood:";
            // 
            // txtCaloriesConsumed
            // 
            this.txtCaloriesConsumed.BackColor = System.Drawing.Color.White;
            this.txtCaloriesConsumed.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtCaloriesConsumed.ButtonImage = null;
            this.txtCaloriesConsumed.Location = new System.Drawing.Point(124, 92);
            this.txtCaloriesConsumed.Multiline = false;
            this.txtCaloriesConsumed.Name = "txtCaloriesConsumed";
            this.txtCaloriesConsumed.ReadOnly = false;
            this.txtCaloriesConsumed.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtCaloriesConsumed.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtCaloriesConsumed.Size = new System.Drawing.Size(60, 19);
            this.txtCaloriesConsumed.TabIndex = 25;
            this.txtCaloriesConsumed.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelCaloriesConsumed
            // 
            this.labelCaloriesConsumed.Location = new System.Drawing.Point(0, 95);
            this.labelCaloriesConsumed.Name = "labelCaloriesConsumed";
            this.labelCaloriesConsumed.Size = new System.Drawing.Size(120, 14);
            this.labelCaloriesConsumed.TabIndex = 24;
            this.labelCaloriesConsumed.Text = "Calories consumed:";
            // 
            // txtDiastolicBP
            // 
            this.txtDiastolicBP.BackColor = System.Drawing.Color.White;
            this.txtDiastolicBP.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtDiastolicBP.ButtonImage = null;
            this.txtDiastolicBP.Location = new System.Drawing.Point(175, 69);
            this.txtDiastolicBP.Multiline = false;
            this.txtDiastolicBP.Name = "txtDiastolicBP";
            this.txtDiastolicBP.ReadOnly = false;
            this.txtDiastolicBP.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtDiastolicBP.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtDiastolicBP.Size = new System.Drawing.Size(34, 19);
            this.txtDiastolicBP.TabIndex = 23;
            this.txtDiastolicBP.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelBPSlash
            // 
            this.labelBPSlash.Location = new System.Drawing.Point(160, 72);
            this.labelBPSlash.Name = "labelBPSlash";
            this.labelBPSlash.Size = new System.Drawing.Size(12, 16);
            this.labelBPSlash.TabIndex = 22;
            this.labelBPSlash.Text = "/";
            this.labelBPSlash.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtSystolicBP
            // 
            this.txtSystolicBP.BackColor = System.Drawing.Color.White;
            this.txtSystolicBP.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtSystolicBP.ButtonImage = null;
            this.txtSystolicBP.Location = new System.Drawing.Point(124, 69);
            this.txtSystolicBP.Multiline = false;
            this.txtSystolicBP.Name = "txtSystolicBP";
            this.txtSystolicBP.ReadOnly = false;
            this.txtSystolicBP.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtSystolicBP.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtSystolicBP.Size = new System.Drawing.Size(34, 19);
            this.txtSystolicBP.TabIndex = 21;
            this.txtSystolicBP.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelBloodPressure
            // 
            this.labelBloodPressure.Location = new System.Drawing.Point(0, 72);
            this.labelBloodPressure.Name = "labelBloodPressure";
            this.labelBloodPressure.Size = new System.Drawing.Size(120, 14);
            this.labelBloodPressure.TabIndex = 20;
            this.labelBloodPressure.Text = "Blood pressure:";
            // 
            // txtMaxHR
            // 
            this.txtMaxHR.BackColor = System.Drawing.Color.White;
            this.txtMaxHR.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtMaxHR.ButtonImage = null;
            this.txtMaxHR.Location = new System.Drawing.Point(323, 46);
            this.txtMaxHR.Multiline = false;
            this.txtMaxHR.Name = "txtMaxHR";
            this.txtMaxHR.ReadOnly = false;
            this.txtMaxHR.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtMaxHR.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtMaxHR.Size = new System.Drawing.Size(60, 19);
            this.txtMaxHR.TabIndex = 19;
            this.txtMaxHR.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelMaxHR
            // 
            this.labelMaxHR.Location = new System.Drawing.Point(190, 49);
            this.labelMaxHR.Name = "labelMaxHR";
            this.labelMaxHR.Size = new System.Drawing.Size(120, 14);
            this.labelMaxHR.TabIndex = 18;
            this.labelMaxHR.Text = "Max HR:";
            // 
            // txtRestingHR
            // 
            this.txtRestingHR.BackColor = System.Drawing.Color.White;
            this.txtRestingHR.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtRestingHR.ButtonImage = null;
            this.txtRestingHR.Location = new System.Drawing.Point(124, 46);
            this.txtRestingHR.Multiline = false;
            this.txtRestingHR.Name = "txtRestingHR";
            this.txtRestingHR.ReadOnly = false;
            this.txtRestingHR.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtRestingHR.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtRestingHR.Size = new System.Drawing.Size(60, 19);
            this.txtRestingHR.TabIndex = 17;
            this.txtRestingHR.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelRestingHR
            // 
            this.labelRestingHR.Location = new System.Drawing.Point(0, 49);
            this.labelRestingHR.Name = "labelRestingHR";
            this.labelRestingHR.Size = new System.Drawing.Size(120, 14);
            this.labelRestingHR.TabIndex = 16;
            this.labelRestingHR.Text = "Resting HR:";
            // 
            // txtSkinfold
            // 
            this.txtSkinfold.BackColor = System.Drawing.Color.White;
            this.txtSkinfold.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtSkinfold.ButtonImage = null;
            this.txtSkinfold.Location = new System.Drawing.Point(323, 23);
            this.txtSkinfold.Multiline = false;
            this.txtSkinfold.Name = "txtSkinfold";
            this.txtSkinfold.ReadOnly = false;
            this.txtSkinfold.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtSkinfold.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtSkinfold.Size = new System.Drawing.Size(60, 19);
            this.txtSkinfold.TabIndex = 15;
            this.txtSkinfold.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelSkinfold
            // 
            this.labelSkinfold.Location = new System.Drawing.Point(190, 26);
            this.labelSkinfold.Name = "labelSkinfold";
            this.labelSkinfold.Size = new System.Drawing.Size(120, 14);
            this.labelSkinfold.TabIndex = 14;
            this.labelSkinfold.Text = "Skinfold:";
            // 
            // txtBMI
            // 
            this.txtBMI.BackColor = System.Drawing.Color.White;
            this.txtBMI.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtBMI.ButtonImage = null;
            this.txtBMI.Location = new System.Drawing.Point(124, 23);
            this.txtBMI.Multiline = false;
            this.txtBMI.Name = "txtBMI";
            this.txtBMI.ReadOnly = false;
            this.txtBMI.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtBMI.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtBMI.Size = new System.Drawing.Size(60, 19);
            this.txtBMI.TabIndex = 13;
            this.txtBMI.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelBMI
            // 
            this.labelBMI.Location = new System.Drawing.Point(0, 26);
            this.labelBMI.Name = "labelBMI";
            this.labelBMI.Size = new System.Drawing.Size(120, 14);
            this.labelBMI.TabIndex = 12;
            this.labelBMI.Text = "BMI:";
            // 
            // txtBodyFatPct
            // 
            this.txtBodyFatPct.BackColor = System.Drawing.Color.White;
            this.txtBodyFatPct.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtBodyFatPct.ButtonImage = null;
            this.txtBodyFatPct.Location = new System.Drawing.Point(323, 0);
            this.txtBodyFatPct.Multiline = false;
            this.txtBodyFatPct.Name = "txtBodyFatPct";
            this.txtBodyFatPct.ReadOnly = false;
            this.txtBodyFatPct.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtBodyFatPct.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtBodyFatPct.Size = new System.Drawing.Size(60, 19);
            this.txtBodyFatPct.TabIndex = 11;
            this.txtBodyFatPct.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelBodyFatPct
            // 
            this.labelBodyFatPct.Location = new System.Drawing.Point(190, 3);
            this.labelBodyFatPct.Name = "labelBodyFatPct";
            this.labelBodyFatPct.Size = new System.Drawing.Size(120, 14);
            this.labelBodyFatPct.TabIndex = 10;
            this.labelBodyFatPct.Text = "Body fat %:";
            // 
            // txtWeight
            // 
            this.txtWeight.BackColor = System.Drawing.Color.White;
            this.txtWeight.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(114)))), ((int)(((byte)(108)))));
            this.txtWeight.ButtonImage = null;
            this.txtWeight.Location = new System.Drawing.Point(124, 0);
            this.txtWeight.Multiline = false;
            this.txtWeight.Name = "txtWeight";
            this.txtWeight.ReadOnly = false;
            this.txtWeight.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtWeight.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtWeight.Size = new System.Drawing.Size(60, 19);
            this.txtWeight.TabIndex = 9;
            this.txtWeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelWeight
            // 
            this.labelWeight.Location = new System.Drawing.Point(0, 3);
            this.labelWeight.Name = "labelWeight";
            this.labelWeight.Size = new System.Drawing.Size(120, 14);
            this.labelWeight.TabIndex = 8;
            this.labelWeight.Text = "Weight:";
            // 
            // AthleteInfoEntryDetailPanel
            // 
            this.Controls.Add(this.bannerDetail);
            this.Controls.Add(this.panelDetail);
            this.Controls.Add(this.txtHeight);
            this.Controls.Add(this.labelHeight);
            this.Controls.Add(this.btnSelectDate);
            this.Controls.Add(this.txtDateOfBirth);
            this.Controls.Add(this.labelDateOfBirth);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.labelName);
            this.Name = "AthleteInfoEntryDetailPanel";
            this.Size = new System.Drawing.Size(385, 370);
            this.panelDetail.ResumeLayout(false);
            this.panelDetail.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Builds the controls, attaches calendar icons, subscribes to application and preference
		/// changes and wires every edit handler; the final SetLogbook fills the athlete fields.
		/// Without an application, preferences and logbook stay null and nothing is subscribed.
		/// </summary>
		public AthleteInfoEntryDetailPanel()
		{
			InitializeComponent();

			btnSelectDate.CenterImage = CommonResources.Images.Calendar16;

			btnMissedWorkoutDates.CenterImage = CommonResources.Images.Calendar16;
			btnSickDates.CenterImage = CommonResources.Images.Calendar16;
			btnInjuredDates.CenterImage = CommonResources.Images.Calendar16;

			// preferences is assigned only inside this branch, so WeightUnits, HeightUnits and the
			// date popup all depend on it having run.
			if (AthletePlugin.Instance.Application != null)
			{
				AthletePlugin.Instance.Application.PropertyChanged += new PropertyChangedEventHandler(Application_PropertyChanged);

				preferences = AthletePlugin.Instance.Application.SystemPreferences;
				preferences.PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
			}

			// Text fields write back on Validated, which fires after focus leaves a control whose
			// validation succeeded, so typing alone changes nothing in the model.
			txtName.Validated += new EventHandler(txtName_Validated);

			txtDateOfBirth.Validated += new EventHandler(txtDateOfBirth_Validated);
			btnSelectDate.Click += new EventHandler(btnSelectDate_Click);

			txtHeight.Validated += new EventHandler(txtHeight_Validated);

			txtWeight.Validated += new EventHandler(txtWeight_Validated);
			txtBodyFatPct.Validated += new EventHandler(txtBodyFatPct_Validated);
			txtBMI.Validated += new EventHandler(txtBMI_Validated);
			txtSkinfold.Validated += new EventHandler(txtSkinfold_Validated);
			txtRestingHR.Validated += new EventHandler(txtRestingHR_Validated);
			txtMaxHR.Validated += new EventHandler(txtMaxHR_Validated);
			txtSystolicBP.Validated += new EventHandler(txtSystolicBP_Validated);
			txtDiastolicBP.Validated += new EventHandler(txtDiastolicBP_Validated);
			txtCaloriesConsumed.Validated += new EventHandler(txtCaloriesConsumed_Validated);
			// Mood and sleep quality are read-only boxes; their drop-down button opens a list
			// popup instead of accepting typed text.
			txtMood.ButtonClick += new EventHandler(txtMood_ButtonClick);
			txtSleepHours.Validated += new EventHandler(txtSleepHours_Validated);
			txtSleepQuality.ButtonClick += new EventHandler(txtSleepQuality_ButtonClick);

			// Each condition (injured, sick, missed workout) has a checkbox, a free-text reason
			// and a button that applies the condition to a range of days.
			chkInjured.CheckedChanged += new EventHandler(chkInjured_CheckedChanged);
			txtInjured.Validated += new EventHandler(txtInjured_Validated);
			btnInjuredDates.Click += new EventHandler(btnInjuredDates_Click);

			chkSick.CheckedChanged += new EventHandler(chkSick_CheckedChanged);
			txtSick.Validated += new EventHandler(txtSick_Validated);
			btnSickDates.Click += new EventHandler(btnSickDates_Click);

			chkMissedWorkout.CheckedChanged += new EventHandler(chkMissedWorkout_CheckedChanged);
			txtMissedWorkout.Validated += new EventHandler(txtMissedWorkout_Validated);
			btnMissedWorkoutDates.Click += new EventHandler(btnMissedWorkoutDates_Click);

			txtDiary.Validated += new EventHandler(txtDiary_Validated);

			// ImageChanged covers choosing or clearing a photo; ImageClicked opens the current
			// photo in the main view.
			selectorPhoto.ImageChanged += new EventHandler(selectorPhoto_ImageChanged);
			selectorPhoto.ImageClicked += new EventHandler(selectorPhoto_ImageClicked);

			if (AthletePlugin.Instance.Application != null)
			{
				SetLogbook(AthletePlugin.Instance.Application.Logbook);
			}
		}
		#endregion

		#region Public Interface

		/// <summary>
		/// Stores the theme for later popups and dialogs, then recolours each label with the
		/// control text colour and re-themes each custom control.
		/// </summary>
		public void ThemeChanged( ITheme visualTheme )
		{
			theme = visualTheme;

			labelName.ForeColor = visualTheme.ControlText;
			txtName.ThemeChanged(visualTheme);

			labelDateOfBirth.ForeColor = visualTheme.ControlText;
			txtDateOfBirth.ThemeChanged(visualTheme);

			labelHeight.ForeColor = visualTheme.ControlText;
			txtHeight.ThemeChanged(visualTheme);

			bannerDetail.ThemeChanged(visualTheme);

			labelWeight.ForeColor = visualTheme.ControlText;
			txtWeight.ThemeChanged(visualTheme);

			labelBodyFatPct.ForeColor = visualTheme.ControlText;
			txtBodyFatPct.ThemeChanged(visualTheme);

			labelBMI.ForeColor = visualTheme.ControlText;
			txtBMI.ThemeChanged(visualTheme);

			labelSkinfold.ForeColor = visualTheme.ControlText;
			txtSkinfold.ThemeChanged(visualTheme);

			labelRestingHR.ForeColor = visualTheme.ControlText;
			txtRestingHR.ThemeChanged(visualTheme);

			labelMaxHR.ForeColor = visualTheme.ControlText;
			txtMaxHR.ThemeChanged(visualTheme);

			labelBloodPressure.ForeColor = visualTheme.ControlText;
			txtSystolicBP.ThemeChanged(visualTheme);
			labelBPSlash.ForeColor = visualTheme.ControlText;
			txtDiastolicBP.ThemeChanged(visualTheme);

			labelCaloriesConsumed.ForeColor = visualTheme.ControlText;
			txtCaloriesConsumed.ThemeChanged(visualTheme);

			labelMood.ForeColor = visualTheme.ControlText;
			txtMood.ThemeChanged(visualTheme);

			labelSleepHours.ForeColor = visualTheme.ControlText;
			txtSleepHours.ThemeChanged(visualTheme);

			labelSleepQuality.ForeColor = visualTheme.ControlText;
			txtSleepQuality.ThemeChanged(visualTheme);

			labelInjured.ForeColor = visualTheme.ControlText;
			txtInjured.ThemeChanged(visualTheme);

			labelSick.ForeColor = visualTheme.ControlText;
			txtSick.ThemeChanged(visualTheme);

			labelMissedWorkout.ForeColor = visualTheme.ControlText;
			txtMissedWorkout.ThemeChanged(visualTheme);

			labelDiary.ForeColor = visualTheme.ControlText;
			txtDiary.ThemeChanged(visualTheme);

			selectorPhoto.ThemeChanged(visualTheme);
		}

		/// <summary>
		/// Re-reads every label from resources with a trailing colon, then refreshes the texts
		/// built from resources or unit names: the banner, the calories label and the height,
		/// weight, mood and sleep quality values. The calories label is left to
		/// RefreshCaloriesLabel because its wording depends on the energy unit.
		/// </summary>
		public void UICultureChanged( System.Globalization.CultureInfo culture )
		{
			labelName.Text = Resources.UI_Views_Athlete_Name_Text;
			labelDateOfBirth.Text = CommonResources.Text.LabelDateOfBirth + ":";
			labelHeight.Text = CommonResources.Text.LabelHeight + ":";
			labelWeight.Text = CommonResources.Text.LabelWeight + ":";
			labelBodyFatPct.Text = CommonResources.Text.LabelBodyFatPct + ":";
			labelBMI.Text = Resources.Common_Label_BMI + ":";
			labelSkinfold.Text = Resources.Common_Label_Skinfold + ":";
			labelRestingHR.Text = CommonResources.Text.LabelRestingHR + ":";
			labelMaxHR.Text = CommonResources.Text.LabelMaxHR + ":";
			labelBloodPressure.Text = Resources.Common_Label_BloodPressure + ":";
			labelMood.Text = Resources.Common_Label_Mood + ":";
			labelSleepHours.Text = Resources.Common_Label_SleepHours + ":";
			labelSleepQuality.Text = Resources.Common_Label_Quality + ":";
			labelInjured.Text = Resources.Common_Label_Injured + ":";
			labelSick.Text = Resources.Common_Label_Sick + ":";
			labelMissedWorkout.Text = Resources.Common_Label_MissedWorkout + ":";
			labelDiary.Text = Resources.Common_Label_Diary + ":";
			selectorPhoto.UICultureChanged(culture);

			RefreshDetailBanner();
			RefreshCaloriesLabel();
			RefreshHeight();
			RefreshWeight();
			RefreshMood();
			RefreshSleepQuality();
		}

		/// <summary>
		/// Shows an empty panel: with both sources null, RefreshDetailInfo blanks the per-day
		/// fields and disables them.
		/// </summary>
		public void ClearAll()
		{
			historyEntry = null;
			group = null;

			RefreshDetailInfo();
		}

		/// <summary>
		/// Switches to editing one day; clearing group makes every refresh helper take its
		/// single-entry branch.
		/// </summary>
		public void ShowHistoryEntry(IAthleteInfoEntry historyEntry)
		{
			this.historyEntry = historyEntry;
			group = null;

			RefreshDetailInfo();
		}

		/// <summary>
		/// Switches to a read-only summary; with historyEntry cleared the refresh helpers compute
		/// aggregates from group.StartDate to group.EndDate.
		/// </summary>
		public void ShowHistoryEntryGroup(GroupedAthleteInfoEntries group)
		{
			this.group = group;
			historyEntry = null;

			RefreshDetailInfo();
		}

		/// <summary>
		/// Moves focus to weight, the first per-day field.
		/// </summary>
		public void AddedItem()
		{
			txtWeight.Focus();
		}

		/// <summary>
		/// Highlights every date that has an entry on the application calendar and marks the subset
		/// flagged sick, missed workout or injured. For example, entries on three days of which one
		/// is flagged injured give three highlighted dates and one marked date. With no athlete the
		/// highlights are cleared by passing null.
		/// </summary>
		public void RefreshCalendarMarks()
		{
			IAthlete athlete = Athlete;
			IList<DateTime> markedDates = new List<DateTime>();
			if (athlete != null)
			{
				IList<DateTime> highlightedDates = athlete.InfoEntries.EntryDates;
				AthletePlugin.Instance.Application.Calendar.SetHighlightedDates(highlightedDates);
				foreach (DateTime date in highlightedDates)
				{
					// Each lookup uses a date that EntryDates itself listed.
					IAthleteInfoEntry historyEntry = athlete.InfoEntries.EntryForDate(date);
					if (historyEntry.Sick || historyEntry.MissedWorkout || historyEntry.Injured)
					{
						markedDates.Add(date);
					}
				}
			}
			else
			{
				AthletePlugin.Instance.Application.Calendar.SetHighlightedDates(null);
			}
			// Marks are set on every call, to an empty list when nothing qualifies or no athlete
			// exists.
			AthletePlugin.Instance.Application.Calendar.SetMarkedDates(markedDates);
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// A replaced logbook is re-bound through SetLogbook; other application properties are
		/// ignored.
		/// </summary>
		void Application_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == Application.PropertyName.Logbook)
			{
				SetLogbook(AthletePlugin.Instance.Application.Logbook);
			}
		}

		/// <summary>
		/// Only unit changes matter here: elevation units drive the height display, weight units
		/// the weight display, and energy units both the calories label wording and the converted
		/// calories value.
		/// </summary>
		private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == Data.Settings.SystemPreferences.PropertyName.ElevationUnits)
				RefreshHeight();
			else if (e.PropertyName == Data.Settings.SystemPreferences.PropertyName.WeightUnits)
				RefreshWeight();
			else if (e.PropertyName == Data.Settings.SystemPreferences.PropertyName.EnergyUnits)
			{
				RefreshCaloriesLabel();
				RefreshCaloriesConsumed();
			}
		}

		/// <summary>
		/// Any athlete PropertyChanged notification, including one raised by this panel's own
		/// writes, re-reads the athlete fields and then the day or group details.
		/// </summary>
		private void Athlete_DataChanged(object sender, PropertyChangedEventArgs e)
		{
			RefreshAthleteInfo();
			RefreshDetailInfo();
		}

		/// <summary>
		/// Writes the name only when it differs from the athlete's current name; without an athlete
		/// the edit is dropped.
		/// </summary>
		private void txtName_Validated(object sender, EventArgs e)
		{
			if (logbook == null || logbook.Athlete == null)
				return;

			if (logbook.Athlete.Name != txtName.Text)
				logbook.Athlete.Name = txtName.Text;
		}

		/// <summary>
		/// Write-only property shared by the text box, the calendar button and the popup callback.
		/// It stores only the date part of the value, then rewrites the box from the stored value
		/// so the display matches the model; DateTime.MinValue is shown as an empty box.
		/// </summary>
		private DateTime DateOfBirth
		{
			set
			{
				// Without an athlete the value is dropped and the box keeps whatever was typed.
				if (logbook == null || logbook.Athlete == null)
					return;

				if (logbook.Athlete.DateOfBirth.Date != value.Date)
					logbook.Athlete.DateOfBirth = value.Date;

				if (logbook.Athlete.DateOfBirth == DateTime.MinValue)
					txtDateOfBirth.Text = "";
				else
					txtDateOfBirth.Text = logbook.Athlete.DateOfBirth.Date.ToShortDateString();
			}
		}

		/// <summary>
		/// ControlUtils.GetValue receives the current birth date along with the box, and its result
		/// goes through the DateOfBirth setter, which rewrites the box in short date form.
		/// </summary>
		private void txtDateOfBirth_Validated(object sender, EventArgs e)
		{
			this.DateOfBirth = ControlUtils.GetValue(logbook.Athlete.DateOfBirth.Date, txtDateOfBirth);
		}

		/// <summary>
		/// Commits any typed text first, so the calendar popup opens on that date; the popup's
		/// selection delegate then goes through the same DateOfBirth setter.
		/// </summary>
		private void btnSelectDate_Click(object sender, EventArgs e)
		{
			this.DateOfBirth = ControlUtils.GetValue(logbook.Athlete.DateOfBirth.Date, txtDateOfBirth);

			ControlUtils.OpenCalendarPopup(theme, preferences.StartOfWeek, txtDateOfBirth, logbook.Athlete.DateOfBirth, false,
				                             delegate(DateTime selectedDate) { this.DateOfBirth = selectedDate; } );
		}

		/// <summary>
		/// Stores the selected item's date part as the birth date and shows it in short date form;
		/// returns early without an athlete.
		/// </summary>
		private void popupDate_ItemSelected(object sender, CalendarPopup.ItemSelectedEventArgs e)
		{
			if (logbook == null || logbook.Athlete == null)
				return;

			logbook.Athlete.DateOfBirth = ((DateTime)e.Item).Date;
			txtDateOfBirth.Text = logbook.Athlete.DateOfBirth.ToShortDateString();
		}

		/// <summary>
		/// Empty text clears the height to NaN. Otherwise the text is parsed as centimetres using
		/// the distance type derived from the elevation units; a parse failure is swallowed and
		/// RefreshHeight rewrites the box from the stored height, so invalid input reverts.
		/// </summary>
		private void txtHeight_Validated(object sender, EventArgs e)
		{
			if (logbook == null || logbook.Athlete == null)
				return;

			if (txtHeight.Text.Trim().Length == 0)
			{
				logbook.Athlete.HeightCentimeters = float.NaN;
				txtHeight.Text = "";
			}
			else
			{
				try
				{
					float newHeight = Data.Measurement.SmallDistance.ParseCentimeters(Data.Measurement.SmallDistance.DefaultType(HeightUnits), txtHeight.Text);
					if (newHeight != logbook.Athlete.HeightCentimeters)
						logbook.Athlete.HeightCentimeters = newHeight;
				}
				catch
				{
				}

				RefreshHeight();
			}
		}

		/// <summary>
		/// Parses the weight in the preferred units into kilograms, with empty text meaning NaN,
		/// and stores it only if it changed. Parse errors are swallowed, and RefreshWeight then
		/// rewrites the box from the entry, so invalid input reverts.
		/// </summary>
		private void txtWeight_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			float oldWeight = historyEntry.WeightKilograms;
			try
			{
				float newWeight = float.NaN;
				if (txtWeight.Text.Trim().Length > 0)
					newWeight = (float)DravoVanSoftware.Common.Data.Measurement.Weight.ParseWeightKilograms(txtWeight.Text, WeightUnits);
				if (newWeight != oldWeight)
				{
					historyEntry.WeightKilograms = newWeight;
					// BMI is filled in only when the new weight is a number, the athlete has a
					// known positive height and the entry has no BMI yet, so an existing BMI is
					// never overwritten. For example, 70 kg at 175 cm gives 70 / (1.75 × 1.75) ≈
					// 22.9.
					if (!float.IsNaN(newWeight) && logbook != null && logbook.Athlete != null &&
						  !float.IsNaN(logbook.Athlete.HeightCentimeters) && logbook.Athlete.HeightCentimeters > 0 &&
						  float.IsNaN(historyEntry.BMI))
					{
						float heightMeters = logbook.Athlete.HeightCentimeters / 100.0f;
						historyEntry.BMI = newWeight / (heightMeters * heightMeters);
					}
				}
			}
			catch
			{
			}

			RefreshWeight();
		}

		/// <summary>
		/// Pattern shared by the plain numeric fields: empty text stores NaN, other text is parsed
		/// with NumberStyles.Any in the current culture, and the entry changes only when the value
		/// differs. A parse error leaves the entry unchanged and the typed text in place, since
		/// nothing refreshes the box here.
		/// </summary>
		private void txtBodyFatPct_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			float oldBodyFatPct = historyEntry.BodyFatPercentage;
			try
			{
				float newBodyFatPct = float.NaN;
				if (txtBodyFatPct.Text.Trim().Length > 0)
					newBodyFatPct = (float)double.Parse(txtBodyFatPct.Text, System.Globalization.NumberStyles.Any);
				if (newBodyFatPct != oldBodyFatPct)
					historyEntry.BodyFatPercentage = newBodyFatPct;
			}
			catch
			{
			}
		}

		/// <summary>
		/// A typed BMI also stops txtWeight_Validated from recalculating it, because that only
		/// fills a NaN BMI.
		/// </summary>
		private void txtBMI_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			float oldBMI = historyEntry.BMI;
			try
			{
				float newBMI = float.NaN;
				if (txtBMI.Text.Trim().Length > 0)
					newBMI = (float)double.Parse(txtBMI.Text, System.Globalization.NumberStyles.Any);
				if (newBMI != oldBMI)
					historyEntry.BMI = newBMI;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Skinfold is stored as typed, with no unit conversion.
		/// </summary>
		private void txtSkinfold_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			float oldSkinfold = historyEntry.Skinfold;
			try
			{
				float newSkinfold = float.NaN;
				if (txtSkinfold.Text.Trim().Length > 0)
					newSkinfold = (float)double.Parse(txtSkinfold.Text, System.Globalization.NumberStyles.Any);
				if (newSkinfold != oldSkinfold)
					historyEntry.Skinfold = newSkinfold;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Stored per minute with no unit conversion; clearing the box stores NaN.
		/// </summary>
		private void txtRestingHR_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			float oldRestingHR = historyEntry.RestingHeartRatePerMinute;
			try
			{
				float newRestingHR = float.NaN;
				if (txtRestingHR.Text.Trim().Length > 0)
					newRestingHR = (float)double.Parse(txtRestingHR.Text, System.Globalization.NumberStyles.Any);
				if (newRestingHR != oldRestingHR)
					historyEntry.RestingHeartRatePerMinute = newRestingHR;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Follows the resting heart rate handler exactly.
		/// </summary>
		private void txtMaxHR_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			float oldMaxHR = historyEntry.MaximumHeartRatePerMinute;
			try
			{
				float newMaxHR = float.NaN;
				if (txtMaxHR.Text.Trim().Length > 0)
					newMaxHR = (float)double.Parse(txtMaxHR.Text, System.Globalization.NumberStyles.Any);
				if (newMaxHR != oldMaxHR)
					historyEntry.MaximumHeartRatePerMinute = newMaxHR;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Systolic and diastolic values sit in separate boxes and are stored independently, so
		/// either can be NaN while the other is set.
		/// </summary>
		private void txtSystolicBP_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			float oldSystolicBP = historyEntry.SystolicBloodPressure;
			try
			{
				float newSystolicBP = float.NaN;
				if (txtSystolicBP.Text.Trim().Length > 0)
					newSystolicBP = (float)double.Parse(txtSystolicBP.Text, System.Globalization.NumberStyles.Any);
				if (newSystolicBP != oldSystolicBP)
					historyEntry.SystolicBloodPressure = newSystolicBP;
			}
			catch
			{
			}
		}

		private void txtDiastolicBP_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			float oldDiastolicBP = historyEntry.DiastolicBloodPressure;
			try
			{
				float newDiastolicBP = float.NaN;
				if (txtDiastolicBP.Text.Trim().Length > 0)
					newDiastolicBP = (float)double.Parse(txtDiastolicBP.Text, System.Globalization.NumberStyles.Any);
				if (newDiastolicBP != oldDiastolicBP)
					historyEntry.DiastolicBloodPressure = newDiastolicBP;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Parses the text as energy in the preferred units, converted to kilocalories, and stores
		/// it when changed. RefreshCaloriesConsumed then rewrites the box as a whole number in the
		/// preferred units, reverting text that failed to parse.
		/// </summary>
		private void txtCaloriesConsumed_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			float oldCalories = historyEntry.CaloriesConsumed;
			try
			{
				float newCalories = float.NaN;
				if (txtCaloriesConsumed.Text.Trim().Length > 0)
					newCalories = (float)DravoVanSoftware.Common.Data.Measurement.Energy.ParseEnergyKilocalories(txtCaloriesConsumed.Text, AthletePlugin.Instance.Application.SystemPreferences.EnergyUnits);
				if (newCalories != oldCalories)
					historyEntry.CaloriesConsumed = newCalories;
			}
			catch
			{
			}

			RefreshCaloriesConsumed();
		}

		/// <summary>
		/// Builds a one-column popup listing 0 with the none label followed by mood levels 1 to 3,
		/// preselects the row equal to the entry's mood, and opens it at the mood box's screen
		/// bounds. A mood outside 0 to 3 leaves no row preselected.
		/// </summary>
		private void txtMood_ButtonClick(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			TreeListPopup popupMood = new TreeListPopup();
			popupMood.ThemeChanged(theme);
			popupMood.Tree.Columns.Add(new TreeList.Column());
			LabeledItem<int> selectedMood = null;
			IList<LabeledItem<int>> moodValues = new List<LabeledItem<int>>();
			moodValues.Add(new LabeledItem<int>(0, CommonResources.Text.LabelNoneParens));
			for (int mood = 1; mood <= 3; ++mood)
				moodValues.Add(new LabeledItem<int>(mood, Data.Athlete.MoodText(mood)));
			foreach (LabeledItem<int> moodItem in moodValues)
			{
				if (historyEntry.Mood == moodItem.Item)
				{
					selectedMood = moodItem;
					break;
				}
			}
			popupMood.Tree.RowData = moodValues;
			if (selectedMood != null)
				popupMood.Tree.Selected = new object[] { selectedMood };
			popupMood.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupMood_ItemSelected);
			popupMood.Popup(txtMood.Parent.RectangleToScreen(txtMood.Bounds));
		}

		/// <summary>
		/// Stores the chosen level in the entry; this handler does not rewrite txtMood itself.
		/// </summary>
		private void popupMood_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
		{
			LabeledItem<int> item = (LabeledItem<int>)e.Item;
			historyEntry.Mood = item.Item;
		}

		/// <summary>
		/// Sleep hours are stored as typed; in group mode the same box shows an average, but
		/// editing is disabled then.
		/// </summary>
		private void txtSleepHours_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			float oldSleepHours = historyEntry.SleepHours;
			try
			{
				float newSleepHours = float.NaN;
				if (txtSleepHours.Text.Trim().Length > 0)
					newSleepHours = (float)double.Parse(txtSleepHours.Text, System.Globalization.NumberStyles.Any);
				if (newSleepHours != oldSleepHours)
					historyEntry.SleepHours = newSleepHours;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Mirrors the mood popup for sleep quality levels 0 to 3.
		/// </summary>
		private void txtSleepQuality_ButtonClick(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			TreeListPopup popupSleepQuality = new TreeListPopup();
			popupSleepQuality.ThemeChanged(theme);
			popupSleepQuality.Tree.Columns.Add(new TreeList.Column());
			LabeledItem<int> selectedSleepQuality = null;
			IList<LabeledItem<int>> sleepQualityValues = new List<LabeledItem<int>>();
			sleepQualityValues.Add(new LabeledItem<int>(0, CommonResources.Text.LabelNoneParens));
			for (int sleepQuality = 1; sleepQuality <= 3; ++sleepQuality)
				sleepQualityValues.Add(new LabeledItem<int>(sleepQuality, Data.Athlete.SleepQualityText(sleepQuality)));
			foreach (LabeledItem<int> sleepQualityItem in sleepQualityValues)
			{
				if (historyEntry.SleepQuality == sleepQualityItem.Item)
				{
					selectedSleepQuality = sleepQualityItem;
					break;
				}
			}
			popupSleepQuality.Tree.RowData = sleepQualityValues;
			if (selectedSleepQuality != null)
				popupSleepQuality.Tree.Selected = new object[] { selectedSleepQuality };
			popupSleepQuality.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupSleepQuality_ItemSelected);
			popupSleepQuality.Popup(txtSleepQuality.Parent.RectangleToScreen(txtSleepQuality.Bounds));
		}

		/// <summary>
		/// Stores the chosen sleep quality in the entry.
		/// </summary>
		private void popupSleepQuality_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
		{
			LabeledItem<int> item = (LabeledItem<int>)e.Item;
			historyEntry.SleepQuality = item.Item;
		}

		/// <summary>
		/// Unchecking clears the injury text; checking while the text is empty copies the previous
		/// day's injury text, so a continuing injury keeps its description. Skipped while a refresh
		/// is setting the box.
		/// </summary>
		private void chkInjured_CheckedChanged(object sender, EventArgs e)
		{
			if (bIgnoreCtrlChange || historyEntry == null)
				return;

			historyEntry.Injured = chkInjured.Checked;
			if (!historyEntry.Injured && historyEntry.InjuredText.Length > 0)
				historyEntry.InjuredText = "";

			if (historyEntry.Injured && historyEntry.InjuredText.Length == 0)
			{
				// The previous day is this entry's date minus one; if that day's text is empty,
				// this text stays empty.
				IAthleteInfoEntry yesterdayHistoryEntry = this.Athlete.InfoEntries.EntryForDate(historyEntry.Date.AddDays(-1));
				historyEntry.InjuredText = yesterdayHistoryEntry.InjuredText;
			}
		}

		/// <summary>
		/// Non-empty text turns the injured flag on, but clearing the text does not turn it off.
		/// </summary>
		private void txtInjured_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			if (txtInjured.Text != historyEntry.InjuredText)
			{
				historyEntry.InjuredText = txtInjured.Text;
				if (historyEntry.InjuredText.Length > 0 && !historyEntry.Injured)
					historyEntry.Injured = true;
			}
		}

		/// <summary>
		/// Applies the injured flag to consecutive days chosen in a dialog seeded with this entry's
		/// date and text. With EndingOnDate the run ends on the entry's date, otherwise it starts
		/// there; for example NumDays 3 ending on the entry's date starts two days earlier. An
		/// empty dialog comment leaves each day's existing text untouched.
		/// </summary>
		private void btnInjuredDates_Click(object sender, EventArgs e)
		{
			if (historyEntry == null || logbook == null || logbook.Athlete == null)
				return;

			AddMultipleCheckedDays dialog = new AddMultipleCheckedDays();
			dialog.ThemeChanged(theme);
			dialog.Text = Resources.UI_Views_Athlete_AddInjuredDates_Title;
			dialog.DayText = Resources.UI_Views_Athlete_AddInjuredDates_DayText;
			dialog.Date = historyEntry.Date;
			dialog.Comment = historyEntry.InjuredText;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				DateTime startDate = historyEntry.Date;
				if (dialog.StartEndOption == AddMultipleCheckedDays.StartEndOptionType.EndingOnDate)
					startDate = startDate.AddDays(-(dialog.NumDays - 1));

				try
				{
					for (int i = 0; i < dialog.NumDays; ++i)
					{
						IAthleteInfoEntry dayHistoryEntry = logbook.Athlete.InfoEntries.EntryForDate(startDate);
						dayHistoryEntry.Injured = true;
						if (dialog.Comment.Length > 0)
							dayHistoryEntry.InjuredText = dialog.Comment;
						startDate = startDate.AddDays(1);
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Same rules as the injured checkbox, applied to the sick flag and text.
		/// </summary>
		private void chkSick_CheckedChanged(object sender, EventArgs e)
		{
			if (bIgnoreCtrlChange || historyEntry == null)
				return;

			historyEntry.Sick = chkSick.Checked;
			if (!historyEntry.Sick && historyEntry.SickText.Length > 0)
				historyEntry.SickText = "";

			if (historyEntry.Sick && historyEntry.SickText.Length == 0)
			{
				IAthleteInfoEntry yesterdayHistoryEntry = this.Athlete.InfoEntries.EntryForDate(historyEntry.Date.AddDays(-1));
				historyEntry.SickText = yesterdayHistoryEntry.SickText;
			}
		}

		/// <summary>
		/// Non-empty sick text turns the sick flag on; empty text leaves the flag as it was.
		/// </summary>
		private void txtSick_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			if (txtSick.Text != historyEntry.SickText)
			{
				historyEntry.SickText = txtSick.Text;
				if (historyEntry.SickText.Length > 0 && !historyEntry.Sick)
					historyEntry.Sick = true;
			}
		}

		/// <summary>
		/// Same day-range logic as btnInjuredDates_Click, setting the sick flag and, when the
		/// comment is non-empty, the sick text.
		/// </summary>
		private void btnSickDates_Click(object sender, EventArgs e)
		{
			if (historyEntry == null || logbook == null || logbook.Athlete == null)
				return;

			AddMultipleCheckedDays dialog = new AddMultipleCheckedDays();
			dialog.ThemeChanged(theme);
			dialog.Text = Resources.UI_Views_Athlete_AddSickDates_Title;
			dialog.DayText = Resources.UI_Views_Athlete_AddSickDates_DayText;
			dialog.Date = historyEntry.Date;
			dialog.Comment = historyEntry.SickText;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				DateTime startDate = historyEntry.Date;
				if (dialog.StartEndOption == AddMultipleCheckedDays.StartEndOptionType.EndingOnDate)
					startDate = startDate.AddDays(-(dialog.NumDays - 1));

				try
				{
					for (int i = 0; i < dialog.NumDays; ++i)
					{
						IAthleteInfoEntry dayHistoryEntry = logbook.Athlete.InfoEntries.EntryForDate(startDate);
						dayHistoryEntry.Sick = true;
						if (dialog.Comment.Length > 0)
							dayHistoryEntry.SickText = dialog.Comment;
						startDate = startDate.AddDays(1);
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Same rules as the injured checkbox, applied to the missed-workout flag and text.
		/// </summary>
		private void chkMissedWorkout_CheckedChanged(object sender, EventArgs e)
		{
			if (bIgnoreCtrlChange || historyEntry == null)
				return;

			historyEntry.MissedWorkout = chkMissedWorkout.Checked;
			if (!historyEntry.MissedWorkout && historyEntry.MissedWorkoutText.Length > 0)
				historyEntry.MissedWorkoutText = "";

			if (historyEntry.MissedWorkout && historyEntry.MissedWorkoutText.Length == 0)
			{
				IAthleteInfoEntry yesterdayHistoryEntry = this.Athlete.InfoEntries.EntryForDate(historyEntry.Date.AddDays(-1));
				historyEntry.MissedWorkoutText = yesterdayHistoryEntry.MissedWorkoutText;
			}
		}

		/// <summary>
		/// Non-empty text turns the missed-workout flag on; empty text leaves it as it was.
		/// </summary>
		private void txtMissedWorkout_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			if (txtMissedWorkout.Text != historyEntry.MissedWorkoutText)
			{
				historyEntry.MissedWorkoutText = txtMissedWorkout.Text;
				if (historyEntry.MissedWorkoutText.Length > 0 && !historyEntry.MissedWorkout)
					historyEntry.MissedWorkout = true;
			}
		}

		/// <summary>
		/// Same day-range logic as btnInjuredDates_Click, for the missed-workout flag and text.
		/// </summary>
		private void btnMissedWorkoutDates_Click(object sender, EventArgs e)
		{
			if (historyEntry == null || logbook == null || logbook.Athlete == null)
				return;

			AddMultipleCheckedDays dialog = new AddMultipleCheckedDays();
			dialog.ThemeChanged(theme);
			dialog.Text = Resources.UI_Views_Athlete_AddMissedWorkoutDates_Title;
			dialog.DayText = Resources.UI_Views_Athlete_AddMissedWorkoutDates_DayText;
			dialog.Date = historyEntry.Date;
			dialog.Comment = historyEntry.MissedWorkoutText;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				DateTime startDate = historyEntry.Date;
				if (dialog.StartEndOption == AddMultipleCheckedDays.StartEndOptionType.EndingOnDate)
					startDate = startDate.AddDays(-(dialog.NumDays - 1));

				try
				{
					for (int i = 0; i < dialog.NumDays; ++i)
					{
						IAthleteInfoEntry dayHistoryEntry = logbook.Athlete.InfoEntries.EntryForDate(startDate);
						dayHistoryEntry.MissedWorkout = true;
						if (dialog.Comment.Length > 0)
							dayHistoryEntry.MissedWorkoutText = dialog.Comment;
						startDate = startDate.AddDays(1);
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Diary text is copied verbatim when it differs, with no trimming.
		/// </summary>
		private void txtDiary_Validated(object sender, EventArgs e)
		{
			if (historyEntry == null)
				return;

			if (txtDiary.Text != historyEntry.DiaryText)
				historyEntry.DiaryText = txtDiary.Text;
		}

		/// <summary>
		/// Clearing the selector removes the entry's photo and refreshes the selector from the
		/// cache with null. Choosing a file wraps it in a new cached image with a fresh GUID
		/// reference id, starts caching it with DoRefreshLoadedImage as the callback, and stores it
		/// as the entry's photo. Ignored while the panel sets the image itself or when no single
		/// entry is shown.
		/// </summary>
		private void selectorPhoto_ImageChanged(object sender, EventArgs e)
		{
			if (bIgnoreImageChange)
				return;

			if (historyEntry == null)
				return;

			string newFile = selectorPhoto.ImageLocation;
			if (newFile == null || newFile.Length == 0)
			{
				historyEntry.Photo = null;
				ImageCache.RefreshSelectorImageFromCache(historyEntry.Photo, selectorPhoto);
			}
			else
			{
				IWebImage newPhoto = new Data.CachedImage(newFile, System.Guid.NewGuid().ToString());
				ImageCache.DownloadImageAndSaveToCache(new RefreshLoadedImageCallback(DoRefreshLoadedImage), newPhoto, selectorPhoto);
				historyEntry.Photo = newPhoto;
			}
		}

		/// <summary>
		/// In group mode the photo comes from the latest entry as of the group's end date; nothing
		/// happens if the chosen entry has no photo.
		/// </summary>
		private void selectorPhoto_ImageClicked(object sender, EventArgs e)
		{
			IAthleteInfoEntry displayEntry = historyEntry;
			if (displayEntry == null && group != null && logbook != null && logbook.Athlete != null)
				displayEntry = logbook.Athlete.InfoEntries.LastEntryAsOfDate(group.EndDate);
			if (displayEntry != null && displayEntry.Photo != null)
				AthletePlugin.Instance.Application.ShowView(MainView.ViewId, displayEntry.Photo.Url);
		}

		#endregion

		#region Misc Interface

		/// <summary>
		/// Read from preferences on each use, so a units change applies to the next parse or
		/// refresh.
		/// </summary>
		private DravoVanSoftware.Common.Data.Measurement.Weight.Units WeightUnits
		{
			get
			{
				return preferences.WeightUnits;
			}
		}

		/// <summary>
		/// Height uses the elevation units preference; SmallDistance.DefaultType turns it into the
		/// distance type used for both parsing and display.
		/// </summary>
		private DravoVanSoftware.Common.Data.Measurement.Length.Units HeightUnits
		{
			get
			{
				return preferences.ElevationUnits;
			}
		}

		/// <summary>
		/// Reads the athlete from the plugin's current logbook on each access, not from the logbook
		/// field, and returns null if the application or logbook is missing.
		/// </summary>
		private IAthlete Athlete
		{
			get
			{
				if (AthletePlugin.Instance.Application != null &&
					AthletePlugin.Instance.Application.Logbook != null)
					return AthletePlugin.Instance.Application.Logbook.Athlete;
				else
					return null;
			}
		}

		/// <summary>
		/// Stores the logbook, subscribes to its athlete's property changes and refreshes the
		/// athlete fields, height and calendar marks; the per-day fields are not refreshed here.
		/// </summary>
		private void SetLogbook(ILogbook logbook)
		{
			this.logbook = logbook;

			if (logbook != null && logbook.Athlete != null)
			{
				logbook.Athlete.PropertyChanged += new PropertyChangedEventHandler(Athlete_DataChanged);
			}

			RefreshAthleteInfo();
		}

		/// <summary>
		/// Callback type handed to ImageCache downloads; it receives the image whose download
		/// finished.
		/// </summary>
		private delegate void RefreshLoadedImageCallback(IWebImage photo);

		/// <summary>
		/// Applies a finished download only if the shown entry's photo still has the same reference
		/// id, so a late result for a replaced photo or another entry is dropped. The selector is
		/// pointed at the cached file and the original URL with bIgnoreImageChange raised, so those
		/// assignments create no new photo, and the entry takes the returned image object.
		/// </summary>
		private void DoRefreshLoadedImage(IWebImage photo)
		{
			if (historyEntry != null && historyEntry.Photo != null && photo != null)
			{
				if (historyEntry.Photo.ReferenceId == photo.ReferenceId)
				{
					try
					{
						bIgnoreImageChange = true;
						selectorPhoto.ImageLocation = ImageCache.ImageCacheLocation(historyEntry.Photo);
						selectorPhoto.ImageSelectLocation = historyEntry.Photo.Url;
						historyEntry.Photo = photo;
					}
					finally
					{
						bIgnoreImageChange = false;
					}
				}
			}
		}

		/// <summary>
		/// Pushes the current entry or group into every per-day control. For a group, the numeric
		/// fields and diary come from the latest entry as of the end date, sleep hours is the range
		/// average, each condition box is ticked if any day in the range has it, and the reason
		/// texts are blank. With neither source every field is cleared; editing is enabled only for
		/// a single entry.
		/// </summary>
		private void RefreshDetailInfo()
		{
			RefreshDetailBanner();

			try
			{
				// Must be raised before the checkboxes are assigned below, otherwise their
				// handlers would write the refreshed states back and copy the previous day's
				// texts.
				bIgnoreCtrlChange = true;

				IAthleteInfoEntry infoEntry = historyEntry;
				bool bControlsEnabled = infoEntry != null;
				float sleepHours = float.NaN;
				bool bInjured = false;
				bool bSick = false;
				bool bMissedWorkout = false;
				if (infoEntry != null)
				{
					sleepHours = infoEntry.SleepHours;

					bInjured = infoEntry.Injured;
					bSick = infoEntry.Sick;
					bMissedWorkout = infoEntry.MissedWorkout;

					txtInjured.Text = infoEntry.InjuredText;

					txtSick.Text = infoEntry.SickText;

					txtMissedWorkout.Text = infoEntry.MissedWorkoutText;
				}
				else if (group != null && logbook != null && logbook.Athlete != null)
				{
					// From here infoEntry is a snapshot entry, so the shared block below shows its
					// values while bControlsEnabled, taken from historyEntry, keeps editing off.
					infoEntry = logbook.Athlete.InfoEntries.LastEntryAsOfDate(group.EndDate);
					sleepHours = Data.Athlete.AverageSleepHours(logbook.Athlete, group.StartDate, group.EndDate);

					bInjured = (Data.Athlete.TotalInjuredDays(logbook.Athlete, group.StartDate, group.EndDate) > 0);

					bSick = (Data.Athlete.TotalSickDays(logbook.Athlete, group.StartDate, group.EndDate) > 0);

					bMissedWorkout = (Data.Athlete.TotalMissedDays(logbook.Athlete, group.StartDate, group.EndDate) > 0);

					txtInjured.Text = "";

					txtSick.Text = "";

					txtMissedWorkout.Text = "";
				}

				if (infoEntry != null)
				{
					// Body fat and BMI show one decimal; the others use the default format, and
					// NaN shows as empty via RefreshFloatValue.
					RefreshFloatValue(txtBodyFatPct, infoEntry.BodyFatPercentage, "N1");

					RefreshFloatValue(txtBMI, infoEntry.BMI, "N1");

					RefreshFloatValue(txtSkinfold, infoEntry.Skinfold, "");

					RefreshFloatValue(txtRestingHR, infoEntry.RestingHeartRatePerMinute, "");
					RefreshFloatValue(txtMaxHR, infoEntry.MaximumHeartRatePerMinute, "");

					RefreshFloatValue(txtSystolicBP, infoEntry.SystolicBloodPressure, "");
					RefreshFloatValue(txtDiastolicBP, infoEntry.DiastolicBloodPressure, "");

					RefreshFloatValue(txtSleepHours, sleepHours, "");

					txtDiary.Text = infoEntry.DiaryText;
				}
				else
				{
					txtBodyFatPct.Text = "";

					txtBMI.Text = "";

					txtSkinfold.Text = "";

					txtRestingHR.Text = "";
					txtMaxHR.Text = "";

					txtSystolicBP.Text = "";
					txtDiastolicBP.Text = "";

					txtSleepHours.Text = "";

					txtInjured.Text = "";

					txtSick.Text = "";

					txtMissedWorkout.Text = "";
				}

				// The checkboxes are assigned before RefreshCaloriesConsumed runs, because its
				// finally resets bIgnoreCtrlChange to false while this method is still inside its
				// own guarded block.
				chkInjured.Checked = bInjured;
				chkSick.Checked = bSick;
				chkMissedWorkout.Checked = bMissedWorkout;

				RefreshCaloriesConsumed();

				RefreshWeight();

				RefreshMood();

				RefreshSleepQuality();

				RefreshPhoto();

				// The athlete fields (name, birth date, height) are enabled separately by
				// RefreshAthleteInfo.
				txtWeight.Enabled = bControlsEnabled;

				txtBodyFatPct.Enabled = bControlsEnabled;

				txtBMI.Enabled = bControlsEnabled;

				txtSkinfold.Enabled = bControlsEnabled;

				txtRestingHR.Enabled = bControlsEnabled;
				txtMaxHR.Enabled = bControlsEnabled;

				txtSystolicBP.Enabled = bControlsEnabled;
				txtDiastolicBP.Enabled = bControlsEnabled;

				txtCaloriesConsumed.Enabled = bControlsEnabled;

				txtMood.Enabled = bControlsEnabled;

				txtSleepHours.Enabled = bControlsEnabled;

				txtSleepQuality.Enabled = bControlsEnabled;

				chkInjured.Enabled = bControlsEnabled;
				txtInjured.Enabled = bControlsEnabled;
				btnInjuredDates.Enabled = bControlsEnabled;

				chkSick.Enabled = bControlsEnabled;
				txtSick.Enabled = bControlsEnabled;
				btnSickDates.Enabled = bControlsEnabled;

				chkMissedWorkout.Enabled = bControlsEnabled;
				txtMissedWorkout.Enabled = bControlsEnabled;
				btnMissedWorkoutDates.Enabled = bControlsEnabled;

				txtDiary.Enabled = bControlsEnabled;
			}
			finally
			{
				// Lowered in finally so an exception while reading the model cannot leave checkbox
				// edits ignored for good.
				bIgnoreCtrlChange = false;
			}
		}

		/// <summary>
		/// Shows the entry's calories, or in group mode the range total, converted from the Calorie
		/// unit to the preferred energy unit and formatted without decimals; NaN stays empty. The
		/// box is cleared when no entry or snapshot is found.
		/// </summary>
		private void RefreshCaloriesConsumed()
		{
			try
			{
				bIgnoreCtrlChange = true;

				IAthleteInfoEntry infoEntry = historyEntry;
				float calories = float.NaN;
				if (infoEntry != null)
				{
					calories = infoEntry.CaloriesConsumed;
				}
				else if (group != null && logbook != null && logbook.Athlete != null)
				{
					infoEntry = logbook.Athlete.InfoEntries.LastEntryAsOfDate(group.EndDate);
					calories = Data.Athlete.TotalCalories(logbook.Athlete, group.StartDate, group.EndDate);
				}

				if (infoEntry != null)
				{
					if (!float.IsNaN(calories))
						calories = (float)Energy.Convert(calories, Energy.Units.Calorie, AthletePlugin.Instance.Application.SystemPreferences.EnergyUnits);
					RefreshFloatValue(txtCaloriesConsumed, calories, "N0");
				}
				else
				{
					txtCaloriesConsumed.Text = "";
				}
			}
			finally
			{
				bIgnoreCtrlChange = false;
			}
		}

		/// <summary>
		/// Fills name and birth date from the athlete or blanks them, refreshes height, enables the
		/// athlete fields only when an athlete exists, and redraws the calendar marks.
		/// </summary>
		private void RefreshAthleteInfo()
		{
			if (logbook == null || logbook.Athlete == null)
			{
				txtName.Text = "";

				txtDateOfBirth.Text = "";
			}
			else
			{
				txtName.Text = logbook.Athlete.Name;

				if (logbook.Athlete.DateOfBirth != DateTime.MinValue)
					txtDateOfBirth.Text = logbook.Athlete.DateOfBirth.ToShortDateString();
				else
					txtDateOfBirth.Text = "";
			}

			RefreshHeight();

			txtName.Enabled = (logbook != null && logbook.Athlete != null);
			txtDateOfBirth.Enabled = (logbook != null && logbook.Athlete != null);
			btnSelectDate.Enabled = (logbook != null && logbook.Athlete != null);

			txtHeight.Enabled = (logbook != null && logbook.Athlete != null);

			RefreshCalendarMarks();
		}

		/// <summary>
		/// The banner shows the details label alone, or followed by a colon and the entry's short
		/// date or the group name.
		/// </summary>
		private void RefreshDetailBanner()
		{
			string entryText = "";
			if (historyEntry != null)
				entryText = historyEntry.Date.ToShortDateString();
			else if (group != null)
				entryText = group.GroupName;

			bannerDetail.Text = CommonResources.Text.LabelDetails + (entryText.Length > 0 ? ": " + entryText : "");
		}

		/// <summary>
		/// Uses the kilojoules wording only when the energy unit is KiloJoule; any other unit, or
		/// no application, gets the calories wording.
		/// </summary>
		private void RefreshCaloriesLabel()
		{
			if (AthletePlugin.Instance.Application != null && AthletePlugin.Instance.Application.SystemPreferences.EnergyUnits == DravoVanSoftware.Common.Data.Measurement.Energy.Units.KiloJoule)
				labelCaloriesConsumed.Text = Resources.Common_Label_KilojoulesConsumed + ":";
			else
				labelCaloriesConsumed.Text = Resources.Common_Label_CaloriesConsumed + ":";
		}

		/// <summary>
		/// Converts the stored centimetres to inches when the distance type is Inches, then formats
		/// with SmallDistance.ToString for that type; other types receive the centimetre value
		/// unchanged. A NaN height or no athlete gives an empty box.
		/// </summary>
		private void RefreshHeight()
		{
			if (logbook == null || logbook.Athlete == null)
			{
				txtHeight.Text = "";
				return;
			}

			if (!float.IsNaN(logbook.Athlete.HeightCentimeters))
			{
				Data.Measurement.SmallDistance.DistanceType height = Data.Measurement.SmallDistance.DefaultType(HeightUnits);
				float heightValue = logbook.Athlete.HeightCentimeters;
				if (height == Data.Measurement.SmallDistance.DistanceType.Inches)
					heightValue = (float)DravoVanSoftware.Common.Data.Measurement.Length.Convert(heightValue, DravoVanSoftware.Common.Data.Measurement.Length.Units.Centimeter, DravoVanSoftware.Common.Data.Measurement.Length.Units.Inch);
				txtHeight.Text = Data.Measurement.SmallDistance.ToString(heightValue, height);
			}
			else
			{
				txtHeight.Text = "";
			}
		}

		/// <summary>
		/// NaN is the model's marker for no value and shows as an empty box; other values use the
		/// given format, and an empty format gives the default representation.
		/// </summary>
		private void RefreshFloatValue(Control control, float value, string format)
		{
			if (float.IsNaN(value))
				control.Text = "";
			else
				control.Text = value.ToString(format);
		}

		/// <summary>
		/// A single entry shows its own weight, a group the weight of the latest entry as of the
		/// end date. A number is converted from kilograms to the preferred units and formatted with
		/// the N1u format; NaN leaves the box empty.
		/// </summary>
		private void RefreshWeight()
		{
			float weight = float.NaN;
			if (historyEntry != null)
				weight = historyEntry.WeightKilograms;
			else if (group != null && logbook != null && logbook.Athlete != null)
				weight = logbook.Athlete.InfoEntries.LastEntryAsOfDate(group.EndDate).WeightKilograms;
			if (!float.IsNaN(weight))
				txtWeight.Text = DravoVanSoftware.Common.Data.Measurement.Weight.ToString(DravoVanSoftware.Common.Data.Measurement.Weight.Convert(weight, DravoVanSoftware.Common.Data.Measurement.Weight.Units.Kilogram, WeightUnits), WeightUnits, "N1u");
			else
				txtWeight.Text = "";
		}

		/// <summary>
		/// Group mode shows the range's average mood as an integer level; with no source the level
		/// stays 0 and shows MoodText's label for 0.
		/// </summary>
		private void RefreshMood()
		{
			int mood = 0;
			if (historyEntry != null)
				mood = historyEntry.Mood;
			else if (group != null && logbook != null && logbook.Athlete != null)
				mood = Data.Athlete.AverageMood(logbook.Athlete, group.StartDate, group.EndDate);
			txtMood.Text = Data.Athlete.MoodText(mood);
		}

		/// <summary>
		/// Same as RefreshMood, for sleep quality.
		/// </summary>
		private void RefreshSleepQuality()
		{
			int quality = 0;
			if (historyEntry != null)
				quality = historyEntry.SleepQuality;
			else if (group != null && logbook != null && logbook.Athlete != null)
				quality = Data.Athlete.AverageSleepQuality(logbook.Athlete, group.StartDate, group.EndDate);
			txtSleepQuality.Text = Data.Athlete.SleepQualityText(quality);
		}

		/// <summary>
		/// Picks the entry whose photo to show: the single entry, or in group mode the last entry
		/// with a photo among dates up to the group's end. The scan stops at the first date after
		/// EndDate, which relies on EntryDates being in ascending order.
		/// </summary>
		private void RefreshPhoto()
		{
			IAthleteInfoEntry infoEntry = null;
			if (historyEntry != null)
			{
				infoEntry = historyEntry;
			}
			else if (group != null && logbook != null && logbook.Athlete != null)
			{
				IList<DateTime> entryDates = logbook.Athlete.InfoEntries.EntryDates;
				foreach (DateTime date in entryDates)
				{
					if (date > group.EndDate)
						break;
					IAthleteInfoEntry entry = logbook.Athlete.InfoEntries.EntryForDate(date);
					IWebImage entryPhoto = entry.Photo;
					if (entryPhoto != null)
						infoEntry = entry;
				}
			}

			if (infoEntry == null)
			{
				selectorPhoto.ImageLocation = null;
			}
			else
			{
				try
				{
					bIgnoreImageChange = true;
					// On a cache miss the selector is emptied and a fresh cached image with a new
					// GUID reference id replaces the entry's photo, so DoRefreshLoadedImage can
					// match the download when it reports back.
					if (!ImageCache.RefreshSelectorImageFromCache(infoEntry.Photo, selectorPhoto))
					{
						selectorPhoto.ImageLocation = null;
						IWebImage newImage = new Data.CachedImage(infoEntry.Photo.Url, System.Guid.NewGuid().ToString());
						ImageCache.DownloadImageAndSaveToCache(new RefreshLoadedImageCallback(DoRefreshLoadedImage), newImage, selectorPhoto);
						infoEntry.Photo = newImage;
					}
				}
				finally
				{
					bIgnoreImageChange = false;
				}
			}

			// The selector stays visible for a single entry so a photo can be added, but in group
			// mode only when an image is set; it is read-only unless a single entry is shown.
			selectorPhoto.Visible = (historyEntry != null || selectorPhoto.ImageLocation != null);
			selectorPhoto.ReadOnly = (historyEntry == null);
		}

		#endregion

		#endregion
	}
}
