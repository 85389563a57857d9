/*
 * Checks that the default page sets built for a cycle computer carry the expected names, and that
 * each page lists exactly the cell IDs of its layout class, found by reflection. It then lowers
 * the unit's protocol version to check the limited-parts test for two page sets.
 */
using System;
using System.Linq;
using System.Reflection;
using CacheDataProvider.Table;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.DataField;
using DeviceApp.Resource;
using DeviceApp.View.DataFieldLayouts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace DeviceApp.Tests
{
    public partial class ResourceTests
    {
        [Fact]
        public void DefaultPageSetsCarryThePartsOfTheirLayouts()
        {
            // The value is discarded; the read is there only for its side effect before
            // Application.Current is used below.
            _ = TestApp.FirstScreen;
            var device = new CycleComputer(new CycleComputerTable { DeviceID = "T", BleID = "T", ProtocolVersion = "P_004.004" });
            Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] = device;

            var sets = PageSetManager.GetDefaultPageSet(true);

            Assert.Equal(Define.CYCLE_COMPUTER_PAGESET, sets.Select(s => s.PageSet.Name));
            foreach (var page in sets.SelectMany(s => s.PageSet.Pages))
            {
                // The layout number is padded to two digits, so a LayoutType of "7" resolves to
                // the type LayoutType07.
                var layout = (LayoutTypeBase)Activator.CreateInstance(typeof(LayoutTypeBase).Assembly
                    .GetType("DeviceApp.View.DataFieldLayouts.LayoutType" + int.Parse(page.LayoutType).ToString("00")));
                // Compared in order, so the page's part IDs must follow the layout's cell order.
                Assert.Equal(layout.Cells.Select(c => c.CellId.ToString()), page.Parts.Select(p => p.ID));
            }

            // A course map in a half-height cell needs P_003.000: page set 1 has one, the training set none.
            device.Value.ProtocolVersion = "P_002.000";
            Assert.True(PageSetManager.IsExistLimitedDataFieldPartsInPageSet(0, device));
            Assert.False(PageSetManager.IsExistLimitedDataFieldPartsInPageSet(6, device));
        }
    }
}
