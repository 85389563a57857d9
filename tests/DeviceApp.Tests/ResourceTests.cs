/*
 * Checks that a settings search for "threshold" gives three numbered hits, all on C049, whose
 * breadcrumb shows the subcategory in parentheses.
 */
using System.Linq;
using DeviceApp.Model;
using DeviceApp.Resource;
using Xunit;

namespace DeviceApp.Tests
{
    public partial class ResourceTests
    {
        [Fact]
        public void SettingsSearchNumbersTheThresholdsAndShowsTheirSubCategory()
        {
            var hits = CycleComputerMenuSearcher.Search("threshold");

            // Sequence equality is ordered, so hits must come numbered 1, 2, 3.
            Assert.Equal(new[] { "1", "2", "3" }.Select(n => AppResources.Threshold + n), hits.Select(h => h.ItemName));
            Assert.All(hits, h => Assert.Equal("C049", h.ScreenId));
            Assert.All(hits, h => Assert.Equal(AppResources.C001CycleComputerSettings + " > " + AppResources.Alerts + "(" + AppResources.Intensity + ")", h.Breadcrumbs));
        }
    }
}
