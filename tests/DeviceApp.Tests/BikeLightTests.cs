using System.Linq;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.DataProvider;
using DeviceApp.Resource;
using PhoneHost;
using Plugin.BLE.StandIn;
using Xunit;

namespace DeviceApp.Tests
{
    /// <summary>The bike's lights (C040 → C041AllLightMenu → C041BikeLightMenu), as a user runs it from the device tab.</summary>
    public class BikeLightTests
    {
        static string Do(string command) => Phone.Do(command);

        [Fact]
        public void LightTheUnitHearsIsAddedAndItsDaytimeModeChanged()
        {
            TestApp.PairedCycleComputer();
            Do("tap P-000001");
            if (TestApp.WaitFor(3000, "(C001)").Contains(AppResources.C001ConnectToCycleComputer + "\nSwitchId: off"))
                Do("toggle " + AppResources.C001ConnectToCycleComputer);
            TestApp.WaitFor(15000, "\n" + AppResources.Connected + "\n");
            Do("tap " + AppResources.C001CycleComputerSettings);
            var sensors = App.GetCycleComputerAccessor().GetRegisteredCycleComputer("P-000001").CreateCurrentBike().CreateBikeSensors();
            Do("tap " + AppResources.Sensors);
            Do("tap " + AppResources.C040AddSensor);
            TestApp.WaitFor(10000, "#12345", "#23456", "PowerSensor_L00001", "PowerSensor_R00001");
            // Found together, all start checked: only the light stays checked.
            Do("tap PowerSensor_L00001");
            Do("tap PowerSensor_R00001");
            Do("tap #12345");
            Assert.Contains(AppResources.BikeLights + " | " + AppResources.Connected + "(1/1)", Do("tap " + AppResources.C023AddSensor));
            Do("tap " + AppResources.BikeLights);
            Assert.Contains("L1 " + LIGHT_TYPE.HEAD_LIGHT.ToText() + " | #23456 | " + AppResources.Connected, TestApp.WaitFor(10000, "L1 "));
            Do("tap L1 ");
            Do("tap " + AppResources.DaytimeMode);
            Do("pick mode " + AppResources.Flash1);
            Assert.Contains(AppResources.DaytimeMode + "\n" + AppResources.Flash1 + "\n", Do("tap " + AppResources.Update));

            // The unit took light 1's slow flash (the sixth mode) and keeps it; the app's database holds it.
            var received = BikeDevices.CycleComputer.Received(CycleComputerBLEUUID.LightSensorDetailsUUID);
            Assert.Equal((sensors.BikeID, 1, 6), (received[2], received[3], received[10]));
            Assert.Equal(LIGHT_UP_MODE.SLOW_FLASH, DataProviderAccessor.GetCacheDataProvider()
                .GetBikeSensors<BikeLightDetailsTable>(sensors.CycleComputerID, sensors.BikeID).Single().DaytimeMode);
            Do("back");
            Assert.Contains("L1 " + LIGHT_TYPE.HEAD_LIGHT.ToText(), TestApp.WaitFor(10000, "L1 "));
            Assert.Equal(LIGHT_UP_MODE.SLOW_FLASH, DataProviderAccessor.GetCacheDataProvider()
                .GetBikeSensors<BikeLightDetailsTable>(sensors.CycleComputerID, sensors.BikeID).Single().DaytimeMode);

            Do("tap " + AppResources.C041DelectSensor);
            Assert.DoesNotContain(AppResources.BikeLights, Do("answer " + AppResources.OK));
            Do("back");
            // The app keeps the bike's lights row (BikeSensors reuses its id) after the last light goes: drop it for the other tests.
            DataProviderAccessor.GetCacheDataProvider().DeleteBikeSensors<BikeLightTable>(sensors.CycleComputerID, sensors.BikeID);
        }

        /// <summary>The link dropped during the sensor search and back again, a new search on the new link finds the sensors.</summary>
        [Fact]
        public void SearchAfterTheLinkDroppedFindsTheSensors()
        {
            TestApp.PairedCycleComputer();
            Do("tap P-000001");
            if (TestApp.WaitFor(3000, "(C001)").Contains(AppResources.C001ConnectToCycleComputer + "\nSwitchId: off"))
                Do("toggle " + AppResources.C001ConnectToCycleComputer);
            TestApp.WaitFor(15000, "\n" + AppResources.Connected + "\n");
            Do("tap " + AppResources.C001CycleComputerSettings);
            Do("tap " + AppResources.Sensors);
            Do("tap " + AppResources.C040AddSensor);
            TestApp.WaitFor(10000, "#12345");
            Do("bluetooth off");
            TestApp.WaitFor(10000, "alert: ");
            Do("answer " + AppResources.OK);
            Do("bluetooth on");
            TestApp.WaitFor(30000, "(C002)");
            Do("tap " + AppResources.Sensors);
            Do("tap " + AppResources.C040AddSensor);
            Assert.Contains("#12345", TestApp.WaitFor(10000, "#12345"));
            Do("back");
            Do("back");
        }
    }
}
