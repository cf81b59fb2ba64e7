using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Plugin
{
    internal class ExtendActivityEditActions : IExtendActivityEditActions
    {
        /// <summary>
        /// With several activities selected no edit actions are offered.
        /// </summary>
        public IList<IAction> GetActions(IList<IActivity> activities)
        {
            return new IAction[] {
                    
            };
        }

        /// <summary>
        /// The three actions act on this single activity and are returned in this order.
        /// </summary>
        public IList<IAction> GetActions(IActivity activity)
        {
            return new IAction[] {
                    new Actions.Activity.CopyActivity(activity),
                    new Actions.Activity.EditDataTracks(activity),
                    new Actions.Activity.SplitActivity(activity),
            };
        }
    }
}
