/*
 * Shows one equipment item on its detail info page inside a real form, then closes the form. It
 * then checks the logbook's Modified flag and one numeric field, which catches a write-back caused
 * only by showing or closing.
 */
using System;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView.Pages;
using DravoVanSoftware.Tests.Views;
using Xunit;

namespace DravoVanSoftware.Tests.Equipment
{
    /// <summary>
    /// Merely showing an item leaves the logbook unchanged: closing the window validates every
    /// text box under Mono, and a box nobody typed into writes nothing back.
    /// </summary>
    [Collection("Application instance")]
    public class EquipmentShownTests : TrialApplicationScope
    {
        [Fact]
        public void ShowingAnItemAndClosingLeavesTheLogbookUnchanged()
        {
            Logbook logbook = new Logbook();
            IEquipmentItem shoes = logbook.Equipment.Add();
            shoes.Model = "Racer";
            // Clearing the flag after setup means only what the page does can set it again.
            logbook.Modified = false;

            using (Form form = new Form())
            using (EquipmentItemDetailInfoPage page = new EquipmentItemDetailInfoPage())
            {
                TestSelection selection = new TestSelection();
                // The page gets its item from this selection provider, which is set before its
                // control is created.
                page.SelectionProvider = selection;
                Control control = page.CreatePageControl();
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
                form.Show();
                // Selecting the item after the form is shown loads it into the page's boxes.
                selection.SelectedItems = new object[] { shoes };
                form.Close();
            }

            Assert.False(logbook.Modified);
            // NaN here means no number was written into the expected life field.
            Assert.True(float.IsNaN(shoes.ExpectedLifeKilometers));
        }
    }
}
