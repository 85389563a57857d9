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
            UiThread.Install();
            BikeDevices.Install();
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
            Assert.False(((dynamic)await Call(App("Device.Status", Of(CycleComputerBLEUUID.StatusUUID)), "ReadStatusDataAsync")).IsInitialized);

            var information = App("Bike.BikeInformation1", Of(CycleComputerBLEUUID.BikeInformation1UUID));
            var focus = App("Bike.BikeFocus", Of(CycleComputerBLEUUID.BikeFocusUUID));
            Assert.True((bool)await Call(information, "WriteBikeInformation1Async", new BikeInformation1Table { BikeID = 2, TirePerimeter = 2096, BikeName = "Road" }));
            Assert.Null(await Call(information, "ReadBikeInformation1Async", 2));
            Assert.True((bool)await Call(focus, "WriteFocusedBikeIdAsync", 2));
            var bike = (BikeInformation1Table)await Call(information, "ReadBikeInformation1Async", 2);
            Assert.Equal(("Road", 2096.0), (bike.BikeName, bike.TirePerimeter));
            Assert.Equal(new byte[] { 2, 0xE0, 0x51, (byte)'R', (byte)'o', (byte)'a', (byte)'d' }, BikeDevices.CycleComputer.Received(CycleComputerBLEUUID.BikeInformation1UUID));
        }

        static object App(string type, ICharacteristic characteristic)
            => Activator.CreateInstance(typeof(CycleComputerBLEUUID).Assembly.GetType("DeviceApp.Model.BLE.CycleComputer.Characteristic." + type, true), characteristic);

        static async Task<object> Call(object target, string method, params object[] args)
        {
            var task = (Task)target.GetType().GetMethod(method).Invoke(target, args);
            await task;
            return task.GetType().GetProperty("Result").GetValue(task);
        }

        /// <summary>The one piece of a phone platform the app's BLE path needs: TaskSerializer posts each
        /// GATT call with Device.BeginInvokeOnMainThread, run here on one thread of its own.</summary>
        class UiThread : IPlatformServices
        {
            readonly System.Collections.Concurrent.BlockingCollection<Action> queue = new System.Collections.Concurrent.BlockingCollection<Action>();

            public static void Install()
            {
                try { _ = Device.PlatformServices; }
                catch (InvalidOperationException) { Device.PlatformServices = new UiThread(); }
            }

            UiThread() => new Thread(() => { foreach (var action in queue.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();

            public void BeginInvokeOnMainThread(Action action) => queue.Add(action);
            public bool IsInvokeRequired => true;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public Ticker CreateTicker() => null;
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => input;
            public string GetMD5Hash(string input) => input;
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) { }
            public void StartTimer(TimeSpan interval, Func<bool> callback) { }
            public void QuitApplication() { }
        }
    }
}
