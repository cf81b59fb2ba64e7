/*
 * Hosts an athlete-history chart under a banner and an optional toolbar, and keeps the chart's
 * main type, secondary types and toolbar visibility in step with the page's chart preferences in
 * both directions. The chart choices are the plugin's standard providers plus one provider for
 * each number or time-span custom field defined on athlete info entries in the current logbook.
 * That list is rebuilt when the logbook changes, when its field definitions are added or removed,
 * or when a tracked definition changes a property. The selection provider's single selected item
 * is turned into a date range and passed to the chart.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.SportTracks.UI.Controls.Chart.AthleteHistoryChartDataProviders;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Preferences;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Views.DailyActivityView;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using System.Globalization;
using DravoVanSoftware.Common.Visuals;
using System.Drawing;
using System.ComponentModel;
using DravoVanSoftware.Common.Visuals.Util;
using System.Reflection;

namespace DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Pages
{
    internal class AthleteHistoryChartPage : AthleteHistoryDetailPage
    {
        /// <summary>
        /// Connects the banner to the chart; it offers the chart types and raises
        /// ShowChartToolsChanged when the tools are toggled.
        /// </summary>
        private ChartTypeBannerController<IAthleteHistoryChartDataProvider> chartBannerController;
        private ChartPagePreferences preferences;
        /// <summary>
        /// Height of the toolbar row as laid out by InitializeComponent (22), captured so
        /// ShowChartTools can restore it after collapsing the row to 0.
        /// </summary>
        private float chartToolsRowHeight;
        /// <summary>
        /// Definitions whose PropertyChanged is currently subscribed, kept so those handlers can be
        /// removed before the list is replaced.
        /// </summary>
        private IList<ICustomDataFieldDefinition> fields = new List<ICustomDataFieldDefinition>();
        /// <summary>
        /// Logbook whose definition collection is subscribed. It is needed because by the time
        /// OnLogbookChanged runs, Logbook already returns the new logbook.
        /// </summary>
        private ILogbook currentLogbook;

        private System.ComponentModel.IContainer components;
        protected DravoVanSoftware.Common.Visuals.ActionBanner chartBanner;
        protected DravoVanSoftware.Common.Visuals.Button maximizeViewButton;
        private System.Windows.Forms.TableLayoutPanel chartLayoutPanel;
        private DravoVanSoftware.SportTracks.UI.Controls.Chart.AthleteHistoryChart chart;
        private DravoVanSoftware.SportTracks.Plugin.Athlete.Views.DailyActivityView.ChartPageChartToolbar chartToolbar;
        private DravoVanSoftware.Common.Visuals.Panel chartPanel;

        public AthleteHistoryChartPage() : base(new Guid("479f2232-b072-429e-9ba0-a2f1d8af4138"))
        {
            InitializeComponent();

            maximizeViewButton.CenterImage = CommonResources.Images.View2PaneLowerHalf16;
            // Must run after InitializeComponent; the toolbar's cell gives its row, and that row's
            // style holds the height.
            chartToolsRowHeight = chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height;

            chartBannerController = new ChartTypeBannerController<IAthleteHistoryChartDataProvider>(chartBanner, chart);
            // These three handlers copy user changes from the chart and banner into preferences,
            // which is assigned only by the Preferences setter, so that setter has to run before
            // any of these events fire.
            chartBannerController.ShowChartToolsChanged += new System.EventHandler(delegate(System.Object sender, System.EventArgs e)
            {
            	preferences.ShowChartTools = chartBannerController.ShowChartTools;
            });
            chart.TypeChanged += new System.EventHandler(delegate(System.Object sender, System.EventArgs e)
            {
            	preferences.ChartType = chart.Type;
            });
            chart.SecondaryTypesChanged += new System.EventHandler(delegate(System.Object sender, System.EventArgs e)
            {
            	preferences.SecondaryChartTypes = chart.SecondaryTypes;
            });

            SetAvailableCharts(Logbook);
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);

            // The panel's background is set to the theme's window colour after its own
            // ThemeChanged call.
            chartPanel.ThemeChanged(visualTheme);
            chartPanel.BackColor = visualTheme.Window;
            chartBannerController.ThemeChanged(visualTheme);
            chartToolbar.ThemeChanged(visualTheme);
            chart.ThemeChanged(visualTheme);
        }

        public override void UICultureChanged(CultureInfo culture)
        {
            base.UICultureChanged(culture);

            chartBannerController.UICultureChanged(culture);
            chartToolbar.UICultureChanged(culture);
            chart.UICultureChanged(culture);
        }

        /// <summary>
        /// Takes the chart-page section of the athlete preferences and applies its stored type,
        /// secondary types and tool visibility before listening for later changes.
        /// </summary>
        internal AthletePreferences Preferences
        {
            set
            {
                preferences = value.AthleteView.ChartPage;
                chart.Type = preferences.ChartType;
                chart.SecondaryTypes = preferences.SecondaryChartTypes;
                ShowChartTools = preferences.ShowChartTools;
                preferences.PropertyChanged += new PropertyChangedEventHandler(Preferences_PropertyChanged);
            }
        }

        protected override void OnApplicationPropertyChanged(string propertyName)
        {
            // A change in licence state reloads the chart data; other property names go straight
            // to the base.
            if (propertyName == "IsLicensed")
            {
                chart.RefreshData(false);
            }
            base.OnApplicationPropertyChanged(propertyName);
        }

        /// <summary>
        /// The old logbook is unsubscribed first, then providers are rebuilt and the chart is reset
        /// before the base runs, and only then is the new logbook subscribed and remembered.
        /// </summary>
        protected override void OnLogbookChanged()
        {
            if (currentLogbook != null)
            {
                currentLogbook.CustomDataFieldDefinitions.CollectionChanged -= new NotifyCollectionChangedEventHandler<ICustomDataFieldDefinition>(OnLogbookCustomDataFieldDefinitionsChanged);
            }

            SetAvailableCharts(Logbook);
            // MinValue for both dates is the same "no range" value that GetSelectedDates produces.
            chart.SetAthlete(Athlete, DateTime.MinValue, DateTime.MinValue);

            base.OnLogbookChanged();

            currentLogbook = Logbook;

            if (currentLogbook != null)
            {
                currentLogbook.CustomDataFieldDefinitions.CollectionChanged += new NotifyCollectionChangedEventHandler<ICustomDataFieldDefinition>(OnLogbookCustomDataFieldDefinitionsChanged);
            }
        }

        protected override void OnSelectionProviderChanged()
        {
            SetChartDateSelection();
            base.OnSelectionProviderChanged();
        }

        protected override void OnSelectedItemsChanged()
        {
            SetChartDateSelection();
            base.OnSelectedItemsChanged();
        }

        protected override void OnAthleteDataChanged(object sender, PropertyChangedEventArgs e)
        {
            chart.RefreshData(false);
            base.OnAthleteDataChanged(sender, e);
        }

        /// <summary>
        /// Copies the standard providers into a new list so that adding custom providers leaves the
        /// plugin's shared list unchanged. Custom fields of other data types are skipped. For
        /// example, two number fields and one text field give the standard providers followed by
        /// two Custom_Number entries. The local fields variable hides the class field, so tracked
        /// subscriptions are untouched.
        /// </summary>
        private void SetAvailableCharts(ILogbook logbook)
        {
            List<IAthleteHistoryChartDataProvider> providers = new List<IAthleteHistoryChartDataProvider>(AthletePlugin.Instance.StandardChartProviders);
            
            if (logbook != null)
            {
                IList<ICustomDataFieldDefinition> fields = CustomDataFieldDefinition.FieldDefinitionsForObjectType(logbook.CustomDataFieldDefinitions, typeof(IAthleteInfoEntry));
                foreach (ICustomDataFieldDefinition field in fields)
                {
                    if (field.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.NumberDataTypeId)
                    {
                        providers.Add(new Custom_Number(field.Id, field.Name));
                    }
                    else if (field.DataType.Id == CustomDataFieldDefinitions.StandardDataTypes.TimeSpanDataTypeId)
                    {
                        providers.Add(new Custom_TimeSpan(field.Id, field.Name));
                    }
                }
            }

            // The banner's main types and the chart's secondary types get the same list.
            chartBannerController.AvailableChartTypes = providers;
            chart.AvailableSecondaryTypes = providers;
            chartToolbar.Chart = chart;
        }

        /// <summary>
        /// Pushes preference changes made elsewhere into the chart; property names not listed are
        /// ignored.
        /// </summary>
        private void Preferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ChartType":
                    chart.Type = preferences.ChartType;
                    break;
                case "SecondaryChartTypes":
                    chart.SecondaryTypes = preferences.SecondaryChartTypes;
                    break;
                case "ShowChartTools":
                    ShowChartTools = preferences.ShowChartTools;
                    break;
            }
        }

        /// <summary>
        /// Hides the toolbar by collapsing its layout row to zero height, so the chart row fills
        /// the space, and restores the captured height to show it.
        /// </summary>
        bool ShowChartTools
        {
            set 
            {
                chartBannerController.ShowChartTools = value;
                chartLayoutPanel.RowStyles[chartLayoutPanel.GetCellPosition(chartToolbar).Row].Height = value ? chartToolsRowHeight : 0;
            }
        }

        /// <summary>
        /// The single selected object is converted to a start and end date for the chart.
        /// </summary>
        private void SetChartDateSelection()
        {
            DateTime start;
            DateTime end;
            GetSelectedDates(Common.Visuals.Util.CollectionUtils.GetSingleItemOfType<object>(SelectionProvider.SelectedItems), out start, out end);
            chart.SetSelectedDates(start, end);
        }

        /// <summary>
        /// A non-MinValue DateTime is first replaced by the athlete's entry for that day; if that
        /// lookup gives neither an entry nor a group, both dates stay MinValue. A single entry
        /// gives its date with no end. A group gives its start date and an end one day past its
        /// last date, so the end is exclusive: a group running Monday to Sunday yields start Monday
        /// and end the next Monday. A group whose start and end are the same day is treated like a
        /// single date.
        /// </summary>
        private void GetSelectedDates(object selectedItem, out DateTime start, out DateTime end)
        {
            if (selectedItem is DateTime && (DateTime)selectedItem != DateTime.MinValue && Athlete != null)
            {
                selectedItem = Athlete.InfoEntries.EntryForDate((DateTime)selectedItem);
            }

            start = DateTime.MinValue;
            end = DateTime.MinValue;

            if (selectedItem is IAthleteInfoEntry)
            {
                IAthleteInfoEntry entry = (IAthleteInfoEntry)selectedItem;
                start = entry.Date;
                end = DateTime.MinValue;
            }
            else if (selectedItem is GroupedAthleteInfoEntries)
            {
                GroupedAthleteInfoEntries entries = (GroupedAthleteInfoEntries)selectedItem;
                start = entries.StartDate;
                if (entries.EndDate != start)
                {
                    end = entries.EndDate.AddDays(1);
                }
            }
        }


        /// <summary>
        /// Re-subscribes to every athlete-entry definition after the collection changes, then
        /// rebuilds the providers.
        /// </summary>
        private void OnLogbookCustomDataFieldDefinitionsChanged(object sender, NotifyCollectionChangedEventArgs<ICustomDataFieldDefinition> e)
        {
            foreach (ICustomDataFieldDefinition field in fields)
            {
                field.PropertyChanged -= OnCustomDataFieldDefinitionPropertyChanged;
            }

            // The tracked list is rebuilt from all of the logbook's definitions, filtered to
            // athlete-entry definitions. With no logbook, the list is empty.
            fields = Logbook == null ? new List<ICustomDataFieldDefinition>() : CustomDataFieldDefinition.FieldDefinitionsForObjectType(Logbook.CustomDataFieldDefinitions, typeof(IAthleteInfoEntry));

            foreach (ICustomDataFieldDefinition field in fields)
            {
                field.PropertyChanged += OnCustomDataFieldDefinitionPropertyChanged;
            }

            // The collection event may arrive on another thread, so the rebuild is run
            // synchronously on the control's thread when InvokeRequired is true.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate { SetAvailableCharts(Logbook); }));
            }
            else
            {
                SetAvailableCharts(Logbook);
            }
        }

        /// <summary>
        /// SetAvailableCharts reads each definition's name and data type, so any property change on
        /// a tracked definition triggers a full rebuild, again on the control's thread.
        /// </summary>
        private void OnCustomDataFieldDefinitionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate { SetAvailableCharts(Logbook); }));
            }
            else
            {
                SetAvailableCharts(Logbook);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Toolbar sits in row 0 with an absolute 22-pixel height and the chart in row 1 taking the
        /// remaining height; the banner's maximize button starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.chartBanner = new DravoVanSoftware.Common.Visuals.ActionBanner();
            this.maximizeViewButton = new DravoVanSoftware.Common.Visuals.Button();
            this.chartLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.chart = new DravoVanSoftware.SportTracks.UI.Controls.Chart.AthleteHistoryChart();
            this.chartToolbar = new DravoVanSoftware.SportTracks.Plugin.Athlete.Views.DailyActivityView.ChartPageChartToolbar();
            this.chartPanel = new DravoVanSoftware.Common.Visuals.Panel();
            this.chartBanner.SuspendLayout();
            this.chartLayoutPanel.SuspendLayout();
            this.chartPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // chartBanner
            // 
            this.chartBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.chartBanner.BackColor = System.Drawing.Color.Transparent;
            this.chartBanner.Controls.Add(this.maximizeViewButton);
            this.chartBanner.HasMenuButton = true;
            this.chartBanner.Location = new System.Drawing.Point(0, 0);
            this.chartBanner.Name = "chartBanner";
            this.chartBanner.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chartBanner.Size = new System.Drawing.Size(600, 22);
            this.chartBanner.Style = DravoVanSoftware.Common.Visuals.ActionBanner.BannerStyle.HeaderContent;
            this.chartBanner.TabIndex = 2;
            this.chartBanner.Text = "Chart";
            this.chartBanner.UseStyleFont = true;
            // 
            // maximizeViewButton
            // 
            this.maximizeViewButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.maximizeViewButton.BackColor = System.Drawing.Color.Transparent;
            this.maximizeViewButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(50)))), ((int)(((byte)(120)))));
            this.maximizeViewButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.maximizeViewButton.HyperlinkStyle = false;
            this.maximizeViewButton.ImageMargin = 2;
            this.maximizeViewButton.LeftImage = null;
            this.maximizeViewButton.Location = new System.Drawing.Point(7904, 0);
            this.maximizeViewButton.Name = "maximizeViewButton";
            this.maximizeViewButton.PushStyle = true;
            this.maximizeViewButton.RightImage = null;
            this.maximizeViewButton.Size = new System.Drawing.Size(21, 21);
            this.maximizeViewButton.TabIndex = 13;
            this.maximizeViewButton.TextAlign = System.Drawing.StringAlignment.Center;
            this.maximizeViewButton.TextLeftMargin = 2;
            this.maximizeViewButton.TextRightMargin = 2;
            this.maximizeViewButton.Visible = false;
            // 
            // chartLayoutPanel
            // 
            this.chartLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.chartLayoutPanel.ColumnCount = 1;
            this.chartLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.chartLayoutPanel.Controls.Add(this.chart, 0, 1);
            this.chartLayoutPanel.Controls.Add(this.chartToolbar, 0, 0);
            this.chartLayoutPanel.Location = new System.Drawing.Point(0, 23);
            this.chartLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.chartLayoutPanel.Name = "chartLayoutPanel";
            this.chartLayoutPanel.RowCount = 2;
            this.chartLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.chartLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.chartLayoutPanel.Size = new System.Drawing.Size(600, 124);
            this.chartLayoutPanel.TabIndex = 12;
            // 
            // chart
            // 
            this.chart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.chart.BackColor = System.Drawing.Color.Transparent;
            this.chart.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.None;
            this.chart.Location = new System.Drawing.Point(3, 22);
            this.chart.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.chart.Name = "chart";
            this.chart.Padding = new System.Windows.Forms.Padding(5);
            this.chart.Size = new System.Drawing.Size(594, 99);
            this.chart.TabIndex = 3;
            // 
            // chartToolbar
            // 
            this.chartToolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.chartToolbar.BottomBorder = true;
            this.chartToolbar.Location = new System.Drawing.Point(3, 0);
            this.chartToolbar.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.chartToolbar.Name = "chartToolbar";
            this.chartToolbar.Size = new System.Drawing.Size(594, 22);
            this.chartToolbar.TabIndex = 2;
            // 
            // chartPanel
            // 
            this.chartPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.chartPanel.BackColor = System.Drawing.Color.Transparent;
            this.chartPanel.BorderColor = System.Drawing.Color.Gray;
            this.chartPanel.Controls.Add(this.chartBanner);
            this.chartPanel.Controls.Add(this.chartLayoutPanel);
            this.chartPanel.HeadingBackColor = System.Drawing.Color.LightBlue;
            this.chartPanel.HeadingFont = null;
            this.chartPanel.HeadingLeftMargin = 0;
            this.chartPanel.HeadingText = null;
            this.chartPanel.HeadingTextColor = System.Drawing.Color.Black;
            this.chartPanel.HeadingTopMargin = 3;
            this.chartPanel.Location = new System.Drawing.Point(0, 0);
            this.chartPanel.Name = "chartPanel";
            this.chartPanel.Size = new System.Drawing.Size(600, 147);
            this.chartPanel.TabIndex = 13;
            // 
            // AthleteHistoryChartPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.chartPanel);
            this.Name = "AthleteHistoryChartPage";
            this.Size = new System.Drawing.Size(600, 147);
            this.chartBanner.ResumeLayout(false);
            this.chartLayoutPanel.ResumeLayout(false);
            this.chartPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
