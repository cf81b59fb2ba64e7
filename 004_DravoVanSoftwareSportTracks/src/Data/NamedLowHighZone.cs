/*
 * Stores a named, colored value range behind the INamedLowHighZone interface as plain get/set
 * properties. By default the range runs from negative to positive infinity, so an unconfigured
 * zone spans every float except NaN, and the color is Color.Empty. The constructors set the name
 * and bounds, and the four-argument one chains to the three-argument one before adding the color.
 */
#region Using Directives

using DravoVanSoftware.Common.Data.Fitness;

#endregion

namespace DravoVanSoftware.SportTracks.Data
{
    public class NamedLowHighZone : INamedLowHighZone
    {
        #region Fields

        protected string name = "";
        protected float low = float.NegativeInfinity;
        protected float high = float.PositiveInfinity;
        protected System.Drawing.Color color = System.Drawing.Color.Empty;

        #endregion

        #region Constructors

        public NamedLowHighZone()
        {
        }

        public NamedLowHighZone(string name, float low, float high)
        {
            this.name = name;
            this.low = low;
            this.high = high;
        }

        public NamedLowHighZone(string name, System.Drawing.Color color, float low, float high)
            : this(name, low, high)
        {
            this.color = color;
        }

        #endregion

        #region INamedLowHighZone Members

        public float High
        {
            get { return high; }
            set { high = value; }
        }

        public float Low
        {
            get { return low; }
            set { low = value; }
        }

        public System.Drawing.Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// This is the only virtual member, so subclasses can override how the name is stored or
        /// returned.
        /// </summary>
        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        #endregion
    }
}
