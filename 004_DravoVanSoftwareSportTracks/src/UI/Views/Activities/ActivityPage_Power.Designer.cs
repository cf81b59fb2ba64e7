using System;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using System.ComponentModel;
using System.Drawing;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.UI.Controls;
using DravoVanSoftware.SportTracks.UI.Forms;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.Plugin.Activities;
using DravoVanSoftware.SportTracks.Data;

namespace DravoVanSoftware.SportTracks.UI.Views.Activities
{
    partial class ActivityPage_Power
    {
        #region Designer code

        private System.ComponentModel.IContainer components = null;
        private DravoVanSoftware.Common.Visuals.TextBox txtMaxPower;
        private System.Windows.Forms.Label labelMaxPower;
        private DravoVanSoftware.Common.Visuals.TextBox txtAvgPower;
        private System.Windows.Forms.Label labelAvgPower;
        private DravoVanSoftware.SportTracks.UI.Controls.ActivityDetailChartWithBanner chart;
        private System.Windows.Forms.SplitContainer splitTableChart;
        private DravoVanSoftware.Common.Visuals.TreeList treeZones;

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
            txtMaxPower = new DravoVanSoftware.Common.Visuals.TextBox();
            txtMaxPower.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            labelMaxPower = new System.Windows.Forms.Label();
            txtAvgPower = new DravoVanSoftware.Common.Visuals.TextBox();
            txtAvgPower.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            labelAvgPower = new System.Windows.Forms.Label();
            this.splitTableChart = new System.Windows.Forms.SplitContainer();
            this.treeZones = new DravoVanSoftware.Common.Visuals.TreeList();
            this.chart = new DravoVanSoftware.SportTracks.UI.Controls.ActivityDetailChartWithBanner();

            (this.splitTableChart.Panel1).SuspendLayout();
            (this.splitTableChart.Panel2).SuspendLayout();
            (this.splitTableChart).SuspendLayout();
            this.SuspendLayout();

            //
            // labelMaxPower
            //
            this.labelMaxPower.Location = new System.Drawing.Point(210, 3);
            this.labelMaxPower.Name = "labelMaxPower";
            this.labelMaxPower.Size = new System.Drawing.Size(122, 14);
            this.labelMaxPower.TabIndex = 2;
            this.labelMaxPower.Text = "Max power:";
            //
            // txtMaxPower
            //
            this.txtMaxPower.AcceptsReturn = false;
            this.txtMaxPower.AcceptsTab = false;
            this.txtMaxPower.BackColor = System.Drawing.Color.White;
            this.txtMaxPower.BorderColor = System.Drawing.Color.FromArgb((int)(((byte)(123))), (int)(((byte)(114))), (int)(((byte)(108))));
            this.txtMaxPower.ButtonImage = null;
            this.txtMaxPower.Location = new System.Drawing.Point(338, 0);
            this.txtMaxPower.Multiline = false;
            this.txtMaxPower.Name = "txtMaxPower";
            this.txtMaxPower.ReadOnly = false;
            this.txtMaxPower.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtMaxPower.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtMaxPower.Size = new System.Drawing.Size(54, 19);
            this.txtMaxPower.TabIndex = 3;
            //
            // labelAvgPower
            //
            this.labelAvgPower.Location = new System.Drawing.Point(0, 3);
            this.labelAvgPower.Name = "labelAvgPower";
            this.labelAvgPower.Size = new System.Drawing.Size(122, 14);
            this.labelAvgPower.TabIndex = 0;
            this.labelAvgPower.Text = "Avg power:";
            //
            // txtAvgPower
            //
            this.txtAvgPower.AcceptsReturn = false;
            this.txtAvgPower.AcceptsTab = false;
            this.txtAvgPower.BackColor = System.Drawing.Color.White;
            this.txtAvgPower.BorderColor = System.Drawing.Color.FromArgb((int)(((byte)(123))), (int)(((byte)(114))), (int)(((byte)(108))));
            this.txtAvgPower.ButtonImage = null;
            this.txtAvgPower.Location = new System.Drawing.Point(128, 0);
            this.txtAvgPower.Multiline = false;
            this.txtAvgPower.Name = "txtAvgPower";
            this.txtAvgPower.ReadOnly = false;
            this.txtAvgPower.ReadOnlyColor = System.Drawing.SystemColors.Control;
            this.txtAvgPower.ReadOnlyTextColor = System.Drawing.SystemColors.ControlLight;
            this.txtAvgPower.Size = new System.Drawing.Size(54, 19);
            this.txtAvgPower.TabIndex = 1;
            //
            // splitTableChart
            //
            this.splitTableChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitTableChart.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitTableChart.Location = new System.Drawing.Point(0, 0);
            this.splitTableChart.Name = "splitTableChart";
            this.splitTableChart.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitTableChart.Panel1.Controls.Add(this.treeZones);
            this.splitTableChart.Panel1.Controls.Add(this.labelMaxPower);
            this.splitTableChart.Panel1.Controls.Add(this.txtAvgPower);
            this.splitTableChart.Panel1.Controls.Add(this.txtMaxPower);
            this.splitTableChart.Panel1.Controls.Add(this.labelAvgPower);
            this.splitTableChart.Panel1MinSize = 60;
            this.splitTableChart.Panel2.Controls.Add(this.chart);
            this.splitTableChart.Size = new System.Drawing.Size(392, 279);
            this.splitTableChart.SplitterDistance = 128;
            this.splitTableChart.SplitterWidth = 3;
            this.splitTableChart.TabIndex = 9;
            //
            // treeZones
            //
            this.treeZones.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeZones.BackColor = System.Drawing.Color.Transparent;
            this.treeZones.Border = DravoVanSoftware.Common.Visuals.ControlBorder.Style.Custom;
            this.treeZones.CheckBoxes = false;
            this.treeZones.DefaultIndent = 15;
            this.treeZones.DefaultRowHeight = -1;
            this.treeZones.HeaderRowHeight = 21;
            this.treeZones.Location = new System.Drawing.Point(0, 23);
            this.treeZones.MultiSelect = false;
            this.treeZones.Name = "treeZones";
            this.treeZones.NumHeaderRows = DravoVanSoftware.Common.Visuals.TreeList.HeaderRows.Auto;
            this.treeZones.NumLockedColumns = 0;
            this.treeZones.RowAlternatingColors = true;
            this.treeZones.RowHotlightColor = System.Drawing.Color.FromArgb((int)(((byte)(200))), (int)(((byte)(51))), (int)(((byte)(94))), (int)(((byte)(168))));
            this.treeZones.RowHotlightColorText = System.Drawing.SystemColors.HighlightText;
            this.treeZones.RowHotlightMouse = false;
            this.treeZones.RowSelectedColor = System.Drawing.SystemColors.Highlight;
            this.treeZones.RowSelectedColorText = System.Drawing.SystemColors.HighlightText;
            this.treeZones.RowSeparatorLines = true;
            this.treeZones.ShowLines = false;
            this.treeZones.ShowPlusMinus = false;
            this.treeZones.Size = new System.Drawing.Size(392, 104);
            this.treeZones.TabIndex = 4;
            //
            // chart
            //
            this.chart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chart.Location = new System.Drawing.Point(0, 0);
            this.chart.Name = "chart";
            this.chart.SecondaryCharts = new DravoVanSoftware.SportTracks.UI.Controls.ActivityDetailChart.SecondaryChartType[0];
            this.chart.ShowChartTools = true;
            this.chart.Size = new System.Drawing.Size(392, 148);
            this.chart.TabIndex = 5;
            this.chart.Type = DravoVanSoftware.SportTracks.UI.Controls.ActivityChartBase.ChartType.SpeedTime;
            this.chart.ZoneCategory = null;
            //
            // ActivityPage_Power
            //
            this.Controls.Add(this.splitTableChart);
            this.MinimumSize = new System.Drawing.Size(392, 100);
            this.Name = "ActivityPage_Power";
            this.Size = new System.Drawing.Size(392, 279);

            (this.splitTableChart.Panel1).ResumeLayout(false);
            (this.splitTableChart.Panel2).ResumeLayout(false);
            (this.splitTableChart).ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
