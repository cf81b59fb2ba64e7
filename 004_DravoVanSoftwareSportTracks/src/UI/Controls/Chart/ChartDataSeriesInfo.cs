/*
 * Holds one chart series: how it is drawn (series type and colour) and its values keyed by an
 * x-axis value of type XAxisType. The values are given at construction and may be null.
 * ValuePoints exposes a per-instance point list that starts empty, and nothing here fills it.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals.Chart;
using ZedGraph;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
   public class ChartDataSeriesInfo<XAxisType>
   {
      /// <summary>
      /// Chains to the three-argument constructor with null, so Values is null for a series built
      /// this way.
      /// </summary>
      public ChartDataSeriesInfo(ChartDataSeriesType type, System.Drawing.Color color) :
         this(type, color, null)
      { }

      PointPairList pointPairList = new PointPairList();

      public ChartDataSeriesInfo(ChartDataSeriesType type, System.Drawing.Color color, IDictionary<XAxisType, float> values)
      {
         this.type = type;
         this.color = color;
         this.values = values;
      }

      public ChartDataSeriesType ChartType
      {
         get { return this.type; }
      }

      public System.Drawing.Color Color
      {
         get { return this.color; }
      }

      public IDictionary<XAxisType, float> Values
      {
         get { return this.values; }
      }

      public PointPairList ValuePoints
		{
			get { return pointPairList; }
		}

		private ChartDataSeriesType type;
      private System.Drawing.Color color;
      private IDictionary<XAxisType, float> values;
   }
}
