using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CacheDataProvider.Table;
using DeviceApp.Model.BLE.CycleComputer;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.StandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace DeviceApp.Tests
{
    public class BleDeviceTests
    {
        // The app's accessor and CycleComputerDevice don't compile yet, so the test takes the path they
        // take with the app's characteristic classes (internal: reached by name).
        [Fact]
        public async Task CycleComputerPassesTheConnectChecksAndKeepsEachBikesSetting()
        {
            _ = TestApp.FirstScreen; // the phone's main thread and the bike devices
            var adapter = CrossBluetoothLE.Current.Adapter;
            adapter.ScanTimeout = 100;
            IDevice found = null;
            adapter.DeviceDiscovered += (s, e) => found = e.Device;
            await adapter.StartScanningForDevicesAsync(new[] { CycleComputerBLEUUID.DeviceUUID });
            Assert.Equal("P-000001", found.Name);
            await adapter.ConnectToDeviceAsync(found);

            var characteristics = new List<ICharacteristic>();
            foreach (var service in new[] { 0x180a, 0x1800, 0x1818 }.Select(n => Guid.Parse($"{n:x8}-0000-1000-8000-00805f9b34fb"))
                .Concat(new[] { CycleComputerBLEUUID.BikeUUID, CycleComputerBLEUUID.SettingUUID, CycleComputerBLEUUID.WifiSearchUUID,
                    CycleComputerBLEUUID.LivePartnerConfigUUID, CycleComputerBLEUUID.DeviceUUID, CycleComputerBLEUUID.MapUUID, CycleComputerBLEUUID.FileControlUUID }))
                characteristics.AddRange(await (await found.GetServiceAsync(service)).GetCharacteristicsAsync());
            ICharacteristic Of(Guid id) => characteristics.Single(c => c.Id == id);

            var version = await Call(App("Device.ProtocolVersion", Of(CycleComputerBLEUUID.GenericCommunicationUUID)), "ReadProtocolVersionAsync");
            Assert.Equal(characteristics.Count, ((dynamic)version).CharacteristicCountInCycom);
            Assert.Equal("P_004.004", ((dynamic)version).ProtocolVersion);

            var information = App("Bike.BikeInformation1", Of(CycleComputerBLEUUID.BikeInformation1UUID));
            var focus = App("Bike.BikeFocus", Of(CycleComputerBLEUUID.BikeFocusUUID));
            Assert.True((bool)await Call(information, "WriteBikeInformation1Async", new BikeInformation1Table { BikeID = 2, TirePerimeter = 2096, BikeName = "Road" }));
            Assert.Null(await Call(information, "ReadBikeInformation1Async", 2));
            Assert.True((bool)await Call(focus, "WriteFocusedBikeIdAsync", 2));
            var bike = (BikeInformation1Table)await Call(information, "ReadBikeInformation1Async", 2);
            Assert.Equal(("Road", 2096.0), (bike.BikeName, bike.TirePerimeter));
            Assert.Equal(new byte[] { 2, 0xE0, 0x51, (byte)'R', (byte)'o', (byte)'a', (byte)'d' }, BikeDevices.CycleComputer.Received(CycleComputerBLEUUID.BikeInformation1UUID));
            await adapter.DisconnectDeviceAsync(found);
        }

        static object App(string type, ICharacteristic characteristic)
            => Activator.CreateInstance(typeof(CycleComputerBLEUUID).Assembly.GetType("DeviceApp.Model.BLE.CycleComputer.Characteristic." + type, true), characteristic);

        static async Task<object> Call(object target, string method, params object[] args)
        {
            var task = (Task)target.GetType().GetMethod(method).Invoke(target, args);
            await task;
            return task.GetType().GetProperty("Result").GetValue(task);
        }
    }
}
