/*
 * A toolbar or menu action with a localized Properties label and a small settings icon; running it
 * asks the application to open the logbook properties view.
 */
using DravoVanSoftware.Common.Visuals.Fitness;
using System.Drawing;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Actions.OtherTasks
{
    internal class LogbookPropertiesAction : ActionBase
    {
        public override string Title
        {
            get { return CommonResources.Text.LabelProperties; }
        }

        public override System.Drawing.Image Image
        {
            get { return CommonResources.Images.Settings16; }
        }

        /// <summary>
        /// The rectangle argument is not read; the view is chosen by its standard id, with null
        /// passed as the second argument.
        /// </summary>
        public override void Run(Rectangle rect)
        {
            Application.Instance.ShowView(StandardViewIds.LogbookProperties, null);
        }
    }
}
