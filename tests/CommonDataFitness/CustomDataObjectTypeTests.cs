using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Fitness.CustomData;
using Xunit;

namespace DravoVanSoftware.Tests.CommonDataFitness
{
    public class CustomDataObjectTypeTests
    {
        /// <summary>
        /// The logbook properties' custom fields list shows each group in its "Name" column
        /// through the tree's default labels.
        /// </summary>
        [Fact]
        public void FieldGroupsShowReadableNames()
        {
            DravoVanSoftware.Common.Visuals.TreeList.DefaultLabelProvider labels = new DravoVanSoftware.Common.Visuals.TreeList.DefaultLabelProvider();
            DravoVanSoftware.Common.Visuals.TreeList.Column column = new DravoVanSoftware.Common.Visuals.TreeList.Column("Name");
            Assert.Equal("Activities", labels.GetText(CustomDataFieldDefinitions.StandardObjectType(typeof(IActivity)), column));
            Assert.Equal("Athlete history", labels.GetText(CustomDataFieldDefinitions.StandardObjectType(typeof(IAthleteInfoEntry)), column));
        }
    }
}
