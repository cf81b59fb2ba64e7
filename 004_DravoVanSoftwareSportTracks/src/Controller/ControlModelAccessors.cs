using System.Collections.Generic;

namespace DravoVanSoftware.SportTracks.Controller
{
    /// <summary>
    /// Works on a page's list of control/model accessors at once.
    /// </summary>
    internal static class ControlModelAccessors
    {
        /// <summary>
        /// Points every accessor at the model (null for none) and shows its value in the control.
        /// </summary>
        public static void SetModel(object model, IEnumerable<IControlModelAccessor> accessors)
        {
            foreach (IControlModelAccessor accessor in accessors)
            {
                accessor.Model = model;
                accessor.UpdateControl();
            }
        }

        /// <summary>
        /// Shows each accessor's model value in its control again.
        /// </summary>
        public static void UpdateControls(IEnumerable<IControlModelAccessor> accessors)
        {
            foreach (IControlModelAccessor accessor in accessors)
            {
                accessor.UpdateControl();
            }
        }
    }
}
