using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView;
using DravoVanSoftware.SportTracks.Plugin.Athlete.Views.AthleteView.Pages;
using DravoVanSoftware.Tests.ImportExport;
using Xunit;

namespace DravoVanSoftware.Tests.Views.Other
{
    [Collection("Application instance")]
    public class AthletePageMenuTests
    {
        /// <summary>
        /// The athlete view's detail banner, made without a menu as the view makes it, offers its
        /// menu once it holds the details and the custom fields pages.
        /// </summary>
        [Fact]
        public void AthleteDetailBannerOffersItsPages()
        {
            new ImportFixture();
            AthleteInfoDetailPageSelector banner = new AthleteInfoDetailPageSelector();
            banner.HasMenuButton = false;
            banner.Pages = new IDialogPage[] { new AthleteHistoryEntryDetailPage(), new AthleteHistoryEntryCustomFieldsPage() };
            Assert.True(banner.HasMenuButton);
        }
    }
}
