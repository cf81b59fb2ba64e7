using System.Drawing;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.UI
{
    /// <summary>
    /// A list column shown as speed or as pace: its caption follows the speed units of the
    /// activity's category, and falls back to the speed caption when there is no activity.
    /// </summary>
    internal class SpeedOrPaceColumn : ListColumnInfo
    {
        private readonly string speedResourceId;
        private readonly string paceResourceId;
        private IActivity activity;

        public SpeedOrPaceColumn(string id, string speedResourceId, string paceResourceId, int width, StringAlignment align)
            : this(null, id, speedResourceId, paceResourceId, width, align)
        {
        }

        public SpeedOrPaceColumn(IActivity activity, string id, string speedResourceId, string paceResourceId, int width, StringAlignment align)
            : base(id, "", null, width, align)
        {
            this.activity = activity;
            this.speedResourceId = speedResourceId;
            this.paceResourceId = paceResourceId;
        }

        public override string Text(string columnId)
        {
            return Properties.Resources.ResourceManager.GetString(Units == Speed.Units.Speed ? speedResourceId : paceResourceId);
        }

        public IActivity Activity
        {
            get { return activity; }
            set { activity = value; }
        }

        private Speed.Units Units
        {
            get { return activity == null ? Speed.Units.Speed : activity.Category.SpeedUnits; }
        }
    }
}
