/*
 * Finds, connects to and drives cycle computers over BLE through the shared Plugin.BLE adapter,
 * keeping each registered device as a CycleComputerDevice in ConnectedDevices, keyed by the string
 * form of its BLE id. The constructor hooks the adapter's scan, connect, disconnect and
 * connection-lost events, which add, initialize and dispose devices and re-raise Discovered,
 * Connected, Disconnected and ScanTimeoutElapsed. StartSearchAsync and StopSearchAsync share
 * scanCanceller, while ConnectAsync, ConnectToKnownDeviceAsync and DisconnectAsync share
 * isConnecting, IsConnectMethodUsingKnownDevice and connectCanceller. Most remaining public
 * methods look the device up by id and forward the call, returning a fallback value when it is not
 * registered. Start-notification and start-search methods attach this class's event delegates to
 * the device before starting, their stop counterparts detach them, and a disconnect or lost
 * connection detaches all of them before the device is removed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using DeviceApp.Model.Weather;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Exceptions;
using Xamarin.Forms;

namespace DeviceApp.Model.BLE.CycleComputer
{
    /// <summary>
    /// The constructor adds handlers to the adapter taken from CrossBluetoothLE.Current and the
    /// class never removes them, so every instance reacts to the same adapter events while keeping
    /// its own ConnectedDevices.
    /// </summary>
    public class CycleComputerBLEAccessor : ICycleComputerBLEAccessor
    {
        /// <summary>
        /// Kept in milliseconds because the adapter's ScanTimeout takes milliseconds: 10 * 1000
        /// gives 10 000 ms, so a scan nobody stops ends about ten seconds after it starts.
        /// </summary>
        private static readonly int SCANNING_TIMEOUT = 10 * 1000;
        /// <summary>
        /// A one-element array, because StartScanningForDevicesAsync takes an array of service
        /// UUIDs as its filter. IsCycleComputerDevice compares against element 0 and uses the array
        /// length to get the expected record size of 16 bytes.
        /// </summary>
        private static readonly Guid[] CYCLE_COMPUTER_REPRESENT_UUID = new Guid[] { Guid.Parse("964563a6-8406-11e8-adc0-fa7ae01bbebc") };

        // NOTE: Event registration for connection / discovery.
        public event EventHandler<CycleComputerBLEEventArgs> Discovered;
        /// <summary>
        /// Connected is raised from two places: the adapter's DeviceConnected handler for
        /// scan-based connects, and ConnectToKnownDeviceAsync for known-device connects. In both,
        /// it fires only after InitializeAsync has finished.
        /// </summary>
        public event EventHandler<CycleComputerBLEEventArgs> Connected;
        /// <summary>
        /// Disconnected carries SUCCESS for an ordinary disconnect and BLE_CONNECTION_LOST for a
        /// lost link. It is raised only for ids that were in ConnectedDevices.
        /// </summary>
        public event EventHandler<CycleComputerBLEEventArgs> Disconnected;
        /// <summary>
        /// Raised with null as its args, so handlers receive no EventArgs object.
        /// </summary>
        public event EventHandler ScanTimeoutElapsed;

        // NOTE: Event registration for other services.
        public event EventHandler<SensorDiscoveredEventArgs>   SensorDiscovered;
        /// <summary>
        /// This class never raises this event or the ones below it. The Start methods attach their
        /// current delegate lists to a CycleComputerDevice, which then raises them, and the Stop
        /// methods and the disconnect handlers detach them.
        /// </summary>
        public event EventHandler<LogCountNotifiedEventArgs>   LogCountNotified;
        public event EventHandler<WifiDiscoveredEventArgs>     WifiDiscovered;
        public event EventHandler<LivePartnerDiscoveredEventArgs> PartnerDiscovered;
        public event EventHandler<BatteryNotifiedEventArgs>    BatteryDataNotified;
        /// <summary>
        /// HeartBeated carries no data. StartHeartBeatingNotificationAsync forwards it from the
        /// device.
        /// </summary>
        public event EventHandler                              HeartBeated;
        /// <summary>
        /// LocationNotified is forwarded the same way by StartLocationNotificationAsync, and it is
        /// detached by StopLocationNotificationAsync or on disconnect.
        /// </summary>
        public event EventHandler<LocationNotifiedEventArgs>   LocationNotified;

#pragma warning disable CS1591 // Disable warnings from unwritten XML comment
        /// <summary>
        /// BLEManager is used only to read IsOn and to obtain the adapter.
        /// </summary>
        private readonly IBluetoothLE BLEManager;
        /// <summary>
        /// Every scan, connect and disconnect goes through this adapter. Its DiscoveredDevices and
        /// ConnectedDevices lists are what ConnectAsync and DisconnectAsync search.
        /// </summary>
        private readonly IAdapter CycomBLEAdapter;
        /// <summary>
        /// Non-null while a scan started by StartSearchAsync may still be running. It is cleared by
        /// the ScanTimeoutElapsed handler, by StopSearchAsync, or by the failure path of
        /// StartSearchAsync.
        /// </summary>
        private CancellationTokenSource scanCanceller;
        /// <summary>
        /// True from the start of ConnectAsync's try block until its finally runs. A direct call to
        /// ConnectToKnownDeviceAsync neither checks nor sets it.
        /// </summary>
        private bool isConnecting = false;
        /// <summary>
        /// Holds the 30 second source of the known-device connect in progress, so that
        /// DisconnectAsync can cancel it. It is null when no such connect is running.
        /// </summary>
        private CancellationTokenSource connectCanceller = null;
        /// <summary>
        /// Keys come from Guid.ToString(), which gives lowercase hyphenated text, and lookups use
        /// the id string exactly as given, so an id in another case or format is not found. An
        /// entry lives from TryAdd in a connect path until the disconnect or connection-lost
        /// handler removes it.
        /// </summary>
        private readonly ConcurrentDictionary<string, CycleComputerDevice> ConnectedDevices = new ConcurrentDictionary<string, CycleComputerDevice>();
        /// <summary>
        /// Read by the DeviceConnected handler. It is true only while ConnectToKnownDeviceAsync
        /// runs, and ConnectAsync sets it to false at its start and end.
        /// </summary>
        private bool IsConnectMethodUsingKnownDevice { get; set; }
#pragma warning restore CS1591  // Restore warnings

        /// <summary>
        /// Configures the shared adapter and wires its five adapter handlers. No scan or connect
        /// begins until StartSearchAsync or ConnectAsync is called.
        /// </summary>
        public CycleComputerBLEAccessor()
        {
            // CrossBluetoothLE.Current is the platform's BLE entry point, and its Adapter is kept
            // for the lifetime of this object.
            BLEManager = CrossBluetoothLE.Current;
            CycomBLEAdapter = BLEManager.Adapter;

            // Both settings are written to the adapter itself, not to one scan, so they stay in
            // force for every later scan on it. LowLatency asks the platform for the most frequent
            // scanning, trading battery use for faster discovery.
            CycomBLEAdapter.ScanTimeout = SCANNING_TIMEOUT;
            CycomBLEAdapter.ScanMode = ScanMode.LowLatency;
            // The adapter ends the scan after SCANNING_TIMEOUT (10 000 ms). Clearing scanCanceller
            // here lets the next StartSearchAsync call start again, since that method returns
            // early while a canceller exists.
            CycomBLEAdapter.ScanTimeoutElapsed += (sender, e) =>
            {
                // The null check matters because StopSearchAsync or the failure path of
                // StartSearchAsync may already have disposed and cleared the source.
                if (scanCanceller != null)
                {
                    scanCanceller.Dispose();
                    scanCanceller = null;
                }

                // ScanTimeoutElapsed is raised after the field is cleared, so a handler that calls
                // StartSearchAsync right away is not turned away by the scanCanceller check.
                Logger.I("Scanning CA600 is timeout.");
                ScanTimeoutElapsed?.Invoke(this, null);
            };

            CycomBLEAdapter.DeviceDiscovered += (sender, e) =>
            {
                // Discovery is filtered by the service UUID in the advertisement. Connection
                // events are filtered by device name instead.
                if (!IsCycleComputerDevice(e.Device)) { return; }
                Logger.I($"Find CA600(Name:{e.Device.Name}).");

                // The id passed on is Device.Id.ToString(), the same text form ConnectAsync
                // compares against, so a subscriber can hand it straight to ConnectAsync.
                Discovered?.Invoke(this, new CycleComputerBLEEventArgs(e.Device.Id.ToString(), e.Device.Name, ERROR.SUCCESS));
            };

            // The handler is an async lambda, so the adapter cannot await it. Everything after the
            // first await, including Connected, runs after the handler has already returned to the
            // adapter.
            CycomBLEAdapter.DeviceConnected += async (sender, e) =>
            {
                // ConnectToKnownDeviceAsync registers and initializes the device itself, so the
                // adapter event is ignored while that path is running. Without this, the device
                // would be added and initialized twice.
                if (IsConnectMethodUsingKnownDevice) { return; }
                if (!IsCycleComputerDeviceForConnected(e.Device)) { return; }
                // The id string is built once and used both as the dictionary key and in the event
                // args.
                string bleId = e.Device.Id.ToString();
                // The wrapper is created before TryAdd. When TryAdd fails, this new object is
                // dropped without being initialized.
                var device = new CycleComputerDevice(e.Device);
                // TryAdd keeps a device from being initialized twice when the adapter reports the
                // same connection more than once. Only the first report raises Connected.
                if (ConnectedDevices.TryAdd(bleId, device))
                {
                    Logger.D($"Did connect CA600(Name:{e.Device.Name}).");

                    // NOTE: Initialize device if connected.
                    var error = await device.InitializeAsync();
                    // Connected is raised even when initialization fails. The converted error in
                    // the args tells the subscriber whether the device is usable, and the device
                    // stays in ConnectedDevices either way.
                    Connected?.Invoke(this, new CycleComputerBLEEventArgs(bleId, e.Device.Name, error.Convert()));
                }
                else
                {
                    // Reached when another DeviceConnected report arrives for an id that is
                    // already registered.
                    Logger.W($"CA600(Name:{e.Device.Name}) is already connected.");
                }
            };
            CycomBLEAdapter.DeviceDisconnected += (sender, e) =>
            {
                // Forwarded handlers are detached before the device is removed, because
                // UnregisterAllBLEEvents looks the device up in ConnectedDevices. Swapping these
                // two steps would leave the handlers attached.
                UnregisterAllBLEEvents(e.Device.Id.ToString());
                // TryRemove lets the removal happen once even if both the disconnect and the
                // connection-lost handlers fire for the same device. The later handler finds
                // nothing and takes the else path.
                if (ConnectedDevices.TryRemove(e.Device.Id.ToString(), out CycleComputerDevice device))
                {
                    Logger.D($"Did disconnect CA600(Name:{e.Device.Name}).");
                    // The device is disposed before Disconnected is raised, so subscribers get
                    // only the id and name, and GetConnectionState already reports DISCONNECTED
                    // for this id.
                    device.Dispose();
                    Disconnected?.Invoke(this, new CycleComputerBLEEventArgs(e.Device.Id.ToString(), e.Device.Name, ERROR.SUCCESS));
                }
                else
                {
                    Logger.W($"CA600(Name:{e.Device.Name}) is already disconnected.");
                }
            };

            // The adapter raises this for a link that dropped unexpectedly, not for one closed
            // through DisconnectAsync.
            CycomBLEAdapter.DeviceConnectionLost += (sender, e) =>
            {
                // This follows the same order as the disconnect handler. Lost connections report
                // BLE_CONNECTION_LOST instead of SUCCESS, and if the device is already gone
                // nothing is logged.
                UnregisterAllBLEEvents(e.Device.Id.ToString());
                if (ConnectedDevices.TryRemove(e.Device.Id.ToString(), out CycleComputerDevice device))
                {
                    Logger.I($"Lost connection CA600(Name:{e.Device.Name}).");
                    device.Dispose();
                    // BLE_CONNECTION_LOST in the args is how subscribers tell a lost link from a
                    // requested disconnect, because both arrive through the same Disconnected
                    // event.
                    Disconnected?.Invoke(this, new CycleComputerBLEEventArgs(e.Device.Id.ToString(), e.Device.Name, ERROR.BLE_CONNECTION_LOST));
                }
            };
        }

        /// <summary>
        /// Returns true at the first advertisement record whose single 128-bit UUID equals the
        /// constant. It returns false when the device has no records or none match. Only discovery
        /// uses this check, while connections are checked by name.
        /// </summary>
        private bool IsCycleComputerDevice(IDevice device)
        {
            foreach (var advertisement in device.AdvertisementRecords)
            {
                // Both the complete and the incomplete list types are checked, because a device
                // may advertise only part of its UUID list.
                if (advertisement.Type == AdvertisementRecordType.UuidsComplete128Bit || advertisement.Type == AdvertisementRecordType.UuidsIncomplete128Bit)
                {
                    // Only a record holding exactly one 128-bit UUID is checked: 1 × 16 = 16
                    // bytes. A record that lists several UUIDs is skipped even if it contains
                    // ours.
                    if (advertisement.Data.Length != CYCLE_COMPUTER_REPRESENT_UUID.Length * 16) { continue; }
                    // Advertised 128-bit UUIDs arrive in the order the UUID is written. The first
                    // three Guid fields are rebuilt by reversing 4, 2 and 2 bytes, and the last 8
                    // bytes are passed in the order received. This matches the byte layout
                    // System.Guid expects, so the result can be compared directly with the
                    // string-parsed constant.
                    if (new Guid(
                        BitConverter.ToInt32(advertisement.Data.Skip(0).Take(4).Reverse().ToArray(), 0),   // LE順に格納されているため
                        BitConverter.ToInt16(advertisement.Data.Skip(4).Take(2).Reverse().ToArray(), 0),   // BE順に入れ替える
                        BitConverter.ToInt16(advertisement.Data.Skip(6).Take(2).Reverse().ToArray(), 0),
                        advertisement.Data.Skip(8).ToArray()) == CYCLE_COMPUTER_REPRESENT_UUID[0])
                    {
                        // Reached only when all 16 rebuilt bytes match. As an example of the
                        // rebuild, record bytes starting 0x11 0x22 0x33 0x44 are reversed to 44 33
                        // 22 11. On a little-endian platform BitConverter reads these as
                        // 0x11223344, the first Guid field, shown as 11223344 at the start of the
                        // Guid's string form.
                        return true;
                    }
                }
            }
            // Also reached for a device with an empty record list, or whose UUID records hold more
            // or fewer than 16 bytes.
            return false;
        }

        /// <summary>
        /// A name is accepted only if it matches "P-" followed by exactly six digits, for example
        /// "P-012345". A null or empty name is rejected.
        /// </summary>
        private bool IsCycleComputerDeviceForConnected(IDevice device)
        {
            // A null name becomes an empty string, so the length check and Regex.IsMatch never
            // receive null.
            string name = device.Name ?? string.Empty;
            if (name.Length == 0) { return false;  }

            // The anchors require the whole name to match. "P-012345" passes, while "P-12345",
            // "P-0123456", "p-012345" and "XP-012345" all fail.
            return Regex.IsMatch(name, @"^P-[0-9]{6}$");
        }

        /// <summary>
        /// Completes only when the scan ends, by timeout or by cancellation, because it awaits the
        /// adapter's scan task. Discovered events fire while it is awaiting, and a second call
        /// during a scan returns at once instead of joining it.
        /// </summary>
        public async Task StartSearchAsync()
        {
            // If Bluetooth is off, this throws instead of returning quietly, so callers can tell
            // the user.
            if (!BLEManager.IsOn) { throw new DeviceDiscoverException(); }

            // NOTE: Prevents running parallel.
            if (CycomBLEAdapter.IsScanning || scanCanceller != null) { return; }

            // startedCanceller remembers which source this call created. If StopSearchAsync clears
            // the field and another StartSearchAsync sets a new source before this call fails, the
            // catch block leaves the newer source alone.
            var startedCanceller = scanCanceller = new CancellationTokenSource();

            Logger.D("Start Scanning CA600.");
            // TaskSerializer is given an infinite timeout here. The scan is ended either by the
            // adapter's own ScanTimeout or by scanCanceller.
            try
            {
                // The token handed to the adapter is read from the scanCanceller field inside the
                // lambda, so cancelling that source from StopSearchAsync ends this scan. The
                // canceller argument supplied by TaskSerializer is not used.
                await TaskSerializer.Run((canceller) =>
                    CycomBLEAdapter.StartScanningForDevicesAsync(
                        CYCLE_COMPUTER_REPRESENT_UUID,
                        null,
                        allowDuplicatesKey: false,
                        scanCanceller.Token),
                    Timeout.InfiniteTimeSpan
                );
            }
            catch
            {
                if (scanCanceller == startedCanceller)
                {
                    scanCanceller.Dispose();
                    scanCanceller = null;
                }
                // The original exception reaches the caller after the field is cleared, so a later
                // call can start a fresh scan.
                throw;
            }
        }

        /// <summary>
        /// Cancels the scan token and also asks the adapter to stop, so the scan awaited in
        /// StartSearchAsync is ended by both routes.
        /// </summary>
        public async Task StopSearchAsync()
        {
            // When the adapter is not scanning this returns without touching scanCanceller.
            // Clearing it after a timeout is left to the ScanTimeoutElapsed handler.
            if (!CycomBLEAdapter.IsScanning) { return; }

            if (scanCanceller != null)
            {
                // Cancel comes before Dispose, since a disposed CancellationTokenSource can no
                // longer be cancelled. The scan waiting on this token then ends.
                scanCanceller.Cancel();
                scanCanceller.Dispose();
                scanCanceller = null;
            }

            Logger.D("Stop Scanning CA600.");
            // Like the other adapter calls, this goes through TaskSerializer, and its canceller
            // argument is not used here.
            await TaskSerializer.Run((canceller) =>
                CycomBLEAdapter.StopScanningForDevicesAsync()
            );
        }

        /// <summary>
        /// Reads the status from the registered device and logs every query, without asking the
        /// adapter.
        /// </summary>
        public DEVICE_STATUS GetConnectionState(string id)
        {
            if (ConnectedDevices.TryGetValue(id, out var device))
            {
                var state = device.DeviceStatus;
                Logger.I($"CA600(Name:{device.BleDevice.Name}) : ConnectionState[{state.ToString()}]");
                return state;
            }
            else
            {
                // An id missing from ConnectedDevices reads as DISCONNECTED. This includes a
                // device the adapter has connected but no handler has added yet, and any id whose
                // disconnect handler has run.
                return DEVICE_STATUS.DISCONNECTED;
            }
        }

        /// <summary>
        /// Connects to a device by id. The method returns true when a connection attempt succeeded
        /// or one is already in progress. It returns false when the device is unknown or all 5
        /// attempts fail. Exceptions other than timeout or connection errors are thrown again.
        /// </summary>
        public async Task<bool> ConnectAsync(string id)
        {
            // isConnecting is a plain bool, not a lock. A second call made while the first is
            // running returns true at once without waiting for the outcome.
            if (isConnecting)
            {
                Logger.W($"Device is connecting [{id}]");
                return true;
            }

            try
            {
                // Both flags are set at the top of the try, so the finally below resets them on
                // every exit after this point.
                isConnecting = true;
                // Cleared here because a scan-based connect needs the DeviceConnected handler to
                // register the device, and only ConnectToKnownDeviceAsync may set the flag.
                IsConnectMethodUsingKnownDevice = false;

                // If DependencyService returns null, the ?. and ?? false treat the device as not
                // known, and the method falls through to the adapter lists.
                var iPluginDevice = DependencyService.Get<IPluginDevice>();
                // If the platform reports the device as known, the known-device path is used and
                // the scan results are bypassed.
                if ((iPluginDevice?.IsDeviceExists(id) ?? false))
                {
                    // The known-device result is returned unchanged, and the retry loop below is
                    // not used for known devices.
                    return await ConnectToKnownDeviceAsync( id );
                }

                // A device that the OS or the adapter already lists as connected or paired goes
                // through the known-device path, which registers it directly.
                var connectedDevice = CycomBLEAdapter.GetSystemConnectedOrPairedDevices(new Guid[] { new Guid(id) })
                    .Concat(CycomBLEAdapter.ConnectedDevices)
                    .FirstOrDefault(device => device.Id.ToString() == id);

                // Both lookups compare Id.ToString() with id exactly. The Guid built from id for
                // the system query throws FormatException when id is not GUID text, and that
                // exception leaves this method, since this try has no catch.
                var findDevice = CycomBLEAdapter.DiscoveredDevices
                    .FirstOrDefault(device => device.Id.ToString() == id);

                if (findDevice == null && connectedDevice == null)
                {
                    Logger.W($"Specified CA600 is not discovered [{id}].");
                    return false;
                }

                // A device found in both lists takes the known-device path, so the adapter's scan
                // results are used only for devices that are not already connected or paired.
                if (connectedDevice != null)
                {
                    return await ConnectToKnownDeviceAsync(id);
                }

                // Counts attempts from 0, and is also the multiplier in the backoff delay below.
                int retryCount = 0;
                // The loop makes up to 5 attempts. After a timeout the next attempt starts right
                // away. After a connection error it waits 1000, 1500, 2000, 2500 and then 3000 ms
                // for attempts 0 to 4.
                while (retryCount < 5)
                {
                    try
                    {
                        // findDevice cannot be null here. The check above returned when both
                        // lookups were null, and the branch above returned when connectedDevice
                        // was set.
                        Logger.I($"Will connect CA600(Name:{findDevice.Name}).");
                        // This adapter call uses the canceller token passed in by
                        // TaskSerializer.Run, unlike the scan and the known-device connect, which
                        // use their own field sources.
                        await TaskSerializer.Run((canceller) =>
                            CycomBLEAdapter.ConnectToDeviceAsync(findDevice, new ConnectParameters(autoConnect: false, forceBleTransport: true), canceller.Token)
                        );
                        // Returning true means only that the adapter connected. Registration and
                        // initialization happen later, in the DeviceConnected handler.
                        return true;
                    }
                    catch (TimeoutException tex)
                    {
                        // A timeout is logged, and the loop goes straight to the next attempt with
                        // no delay.
                        Logger.W(tex.Message ?? "");
                    }
                    catch (DeviceConnectionException wex)
                    {
                        Logger.W(wex.Message ?? "");
                        // If every attempt fails this way, the waits add up to 1000 + 1500 + 2000
                        // + 2500 + 3000 = 10 000 ms on top of the five attempts. The last wait
                        // runs even though no attempt follows it.
                        await Task.Delay(retryCount * 500 + 1000);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                        // Any other exception ends the loop at once and reaches the caller, and
                        // the finally below still clears both flags.
                        throw;
                    }

                    // retryCount runs from 0 to 4, so exactly five attempts are made before the
                    // loop ends.
                    retryCount++;
                }

            }
            finally
            {
                // These flags are reset on every exit path, including a thrown exception and the
                // early return taken when a connection is already in progress.
                isConnecting = false;
                IsConnectMethodUsingKnownDevice = false;
            }

            // Reached only after all five attempts failed with a timeout or a connection error.
            return false;
        }

        /// <summary>
        /// Connects by GUID with a 30 second limit, then registers and initializes the device here
        /// rather than in the DeviceConnected handler. The method returns false on any exception,
        /// on timeout, or when the id is already registered.
        /// </summary>
        public async Task<bool> ConnectToKnownDeviceAsync(string id)
        {
            try
            {
                // Set first, so that the handler ignores the adapter's DeviceConnected event
                // raised during the connect below, and the device is registered only once, here.
                IsConnectMethodUsingKnownDevice = true;

                // The canceller is kept in a field so that DisconnectAsync can abort a connect
                // that is still pending. It is nulled in finally once it has been disposed.
                using (connectCanceller = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                {
                    Logger.I($"Will connect CA600(Id:{id}).");
                    // The adapter receives connectCanceller.Token rather than the canceller
                    // TaskSerializer supplies, so the 30 second limit and DisconnectAsync's Cancel
                    // are what can stop this connect. Any exception it throws is caught below and
                    // turned into false.
                    var knownDevice = await TaskSerializer.Run(Canceller =>
                        CycomBLEAdapter.ConnectToKnownDeviceAsync(new Guid(id), new ConnectParameters(autoConnect: false, forceBleTransport: true), connectCanceller.Token)
                    );

                    // A null device means the adapter returned without a connection. The method
                    // then returns false and raises no event.
                    if (knownDevice != null)
                    {
                        string bleId = knownDevice.Id.ToString();
                        // The wrapper is created before TryAdd. If another path already registered
                        // this id, the new object is dropped uninitialized.
                        var device = new CycleComputerDevice(knownDevice);
                        // If the id is already registered, Connected is not raised and the method
                        // returns false even though the link is up.
                        if (ConnectedDevices.TryAdd(bleId, device))
                        {
                            Logger.D($"Did connect CA600(Name:{knownDevice.Name}).");

                            // NOTE: Initialize device if connected.
                            var error = await device.InitializeAsync();

                            // Connected is raised with the converted initialization error, as in
                            // the DeviceConnected handler, so subscribers see the same args from
                            // either connect path.
                            Connected?.Invoke(this, new CycleComputerBLEEventArgs(bleId, knownDevice.Name, error.Convert()));

                            // Here true means the device was registered and InitializeAsync ran.
                            // It does not say whether initialization succeeded, which only the
                            // Connected args report.
                            return true;
                        }
                    }
                }

                // Reached for a null device or for an id already in ConnectedDevices.
                return false;
            }
            catch (Exception ex)
            {
                // This covers cancellation by the 30 second token, a FormatException from new
                // Guid(id), connect failures, and any exception from InitializeAsync or from a
                // Connected subscriber.
                Logger.LogException(ex);
                return false;
            }
            finally
            {
                // The flag is reset here even when ConnectAsync made the call, and ConnectAsync's
                // own finally resets it again.
                IsConnectMethodUsingKnownDevice = false;
                // Nulled after the using block has disposed the source, so DisconnectAsync sees
                // null once this connect is over.
                connectCanceller = null;
            }
        }

        /// <summary>
        /// Looks the device up in the adapter's lists, not in ConnectedDevices. Removing the entry,
        /// disposing the wrapper and raising Disconnected all happen later, in the adapter's
        /// DeviceDisconnected handler.
        /// </summary>
        public async Task<bool> DisconnectAsync(string id)
        {
            // Ids are compared as Guid.ToString() text, the same format as the ConnectedDevices
            // keys.
            var connectedDevice = CycomBLEAdapter.ConnectedDevices.FirstOrDefault(device => device.Id.ToString() == id);
            var findDevice = CycomBLEAdapter.DiscoveredDevices.FirstOrDefault(device => device.Id.ToString() == id);
            // Falls back to a device that was discovered but not reported as connected, so that a
            // connection still being set up can also be torn down.
            connectedDevice = connectedDevice ?? findDevice;
            if (connectedDevice == null)
            {
                Logger.W("Specified CA600 is not found.");
                return false;
            }

            // Next, any pending known-device connect is cancelled. connectCanceller is not tied to
            // an id, so this applies whichever device that connect is aimed at.
            Logger.I($"Will disconnect CA600(Name:{connectedDevice.Name})");

            try
            {
                // Cancelling may throw if the canceller was disposed between the null check and
                // the call. Any exception is ignored, because disconnecting goes ahead either way.
                connectCanceller?.Cancel();
            }
            catch (Exception)
            {   //何もしない。
            }

            try
            {
                // Adapter failures are logged and reported as false instead of being thrown.
                await TaskSerializer.Run((canceller) =>
                    CycomBLEAdapter.DisconnectDeviceAsync(connectedDevice)
                );
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
            // Here true means only that the adapter's disconnect call completed.
            return true;
        }

        /// <summary>
        /// Reads the adapter state on every call, with nothing cached.
        /// </summary>
        public bool IsBleOn() => BLEManager.IsOn;

        /// <summary>
        /// Get a created CycleComputerDevice instance.
        /// </summary>
        /// <param name="id">Search ID</param>
        /// <returns>CycleComputerDevice instance . If the instance was not found, it will return null.</returns>
        private CycleComputerDevice GetCycleComputerDevice(string id)
        {
            // Every miss logs a warning, so any wrapper called with an unregistered id leaves a
            // log line.
            if (ConnectedDevices.TryGetValue(id, out CycleComputerDevice device))
            {
                return device;
            }
            else
            {
                Logger.W("Specified CA600 don't connected.");
                return null;
            }
        }

        /// <summary>
        /// Removes this accessor's forwarded handlers from the device so the device stops raising
        /// them after it is gone. Does nothing if the id is not registered.
        /// </summary>
        private void UnregisterAllBLEEvents(string id)
        {
            CycleComputerDevice device = GetCycleComputerDevice(id);
            if (device != null)
            {
                // Removing a delegate that was never attached leaves the device event unchanged,
                // so each line can run whether or not the matching Start method was called. An
                // accessor event with no subscribers is null, and its line then does nothing.
                device.BatteryDataNotified -= BatteryDataNotified;
                device.LogCountNotified -= LogCountNotified;
                device.PartnerDiscovered -= PartnerDiscovered;
                device.SensorDiscovered -= SensorDiscovered;
                device.WifiDiscovered -= WifiDiscovered;
                device.HeartBeated -= HeartBeated;
                device.LocationNotified -= LocationNotified;
            }
        }

        /// <summary>
        /// The wrappers below return a fallback value (null, false, -1, 0, or an error code) when
        /// the id is not registered, instead of throwing.
        /// </summary>
        public int GetCharacteristicCount(string id) => GetCycleComputerDevice(id)?.CharacteristicCount ?? 0;

        /// <summary>
        /// Each expression wrapper calls the device when GetCycleComputerDevice finds it. Otherwise
        /// ?. yields null and ?? returns an already completed Task holding the fallback, so callers
        /// await both cases the same way and no exception is thrown.
        /// </summary>
        public Task<BikeDisplayTable> ReadDisplayAsync(string id, int bikeID) => GetCycleComputerDevice(id)?.ReadDisplayAsync(bikeID) ?? Task.FromResult<BikeDisplayTable>(null);
        /// <summary>
        /// Write wrappers that return bool give false for an unregistered id, the same value as a
        /// write the device rejected.
        /// </summary>
        public Task<bool> WriteDisplayAsync(string id, BikeDisplayTable displayTable) => GetCycleComputerDevice(id)?.WriteDisplayAsync(displayTable) ?? Task.FromResult(false);
        public Task<BikeChainRingTable> ReadChainRingAsync(string id, int bikeID) => GetCycleComputerDevice(id)?.ReadChainRingAsync(bikeID) ?? Task.FromResult<BikeChainRingTable>(null);
        public Task<bool> WriteChainRingAsync(string id, BikeChainRingTable chainRingTable) => GetCycleComputerDevice(id)?.WriteChainRingAsync(chainRingTable) ?? Task.FromResult(false);
        public Task<BikeSprocketGearTable> ReadSprocketGearAsync(string id, int bikeID) => GetCycleComputerDevice(id)?.ReadSprocketGearAsync(bikeID) ?? Task.FromResult<BikeSprocketGearTable>(null);
        public Task<bool> WriteSprocketGearAsync(string id, BikeSprocketGearTable bikeSprocketGearTable) => GetCycleComputerDevice(id)?.WriteSprocketGearAsync(bikeSprocketGearTable) ?? Task.FromResult(false);
        public Task<BikeGPSTable> ReadGPSAsync(string id, int bikeID) => GetCycleComputerDevice(id)?.ReadGPSAsync(bikeID) ?? Task.FromResult<BikeGPSTable>(null);
        public Task<bool> WriteGPSAsync(string id, BikeGPSTable GPSTable) => GetCycleComputerDevice(id)?.WriteGPSAsync(GPSTable) ?? Task.FromResult(false);
        public Task<BikeSoundTable> ReadSoundAsync(string id, int bikeID) => GetCycleComputerDevice(id)?.ReadSoundAsync(bikeID) ?? Task.FromResult<BikeSoundTable>(null);
        public Task<bool> WriteSoundAsync(string id, BikeSoundTable soundTable) => GetCycleComputerDevice(id)?.WriteSoundAsync(soundTable) ?? Task.FromResult(false);
        public Task<BikeInformation1Table> ReadBikeInformation1Async(string id, int bikeID) => GetCycleComputerDevice(id)?.ReadBikeInformation1Async(bikeID) ?? Task.FromResult<BikeInformation1Table>(null);
        public Task<bool> WriteBikeInformation1Async(string id, BikeInformation1Table bikeInformationTable) => GetCycleComputerDevice(id)?.WriteBikeInformation1Async(bikeInformationTable) ?? Task.FromResult(false);
        public Task<BikeInformation2Table> ReadBikeInformation2Async(string id, int bikeID) => GetCycleComputerDevice(id)?.ReadBikeInformation2Async(bikeID) ?? Task.FromResult<BikeInformation2Table>(null);
        /// <summary>
        /// Most ERROR_CODE wrappers fall back to FAILED_COMMUNICATION, while
        /// WriteCurrentSettingStatusAsync uses NO_CONNECTION.
        /// </summary>
        public Task<ERROR_CODE> WriteBikeInformation2Async(string id, BikeInformation2Table bikeInformation2Table) => GetCycleComputerDevice(id)?.WriteBikeInformation2Async(bikeInformation2Table) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);
        /// <summary>
        /// The int fallback here is -1, so a missing device can be told apart from a real value of
        /// zero.
        /// </summary>
        public Task<int> ReadReSenderANTDeviceAsync(string id) => GetCycleComputerDevice(id)?.ReadReSenderANTDeviceAsync() ?? Task.FromResult(-1);
        /// <summary>
        /// A null string means that no device is registered under this id.
        /// </summary>
        public Task<string> ReadReSenderBLEDeviceAsync(string id) => GetCycleComputerDevice(id)?.ReadReSenderBLEDeviceAsync() ?? Task.FromResult<string>(null);

        public Task<BikeConfigTable> ReadBikeConfigAsync(string id) => GetCycleComputerDevice(id)?.ReadBikeConfigAsync() ?? Task.FromResult<BikeConfigTable>(null);
        /// <summary>
        /// After a successful write, the bike config is read back up to 5 times, 100 ms apart,
        /// until CurrentBikeID matches the value written. The method returns false if it never
        /// matches within about 500 ms plus the read time.
        /// </summary>
        public async Task<bool> WriteBikeConfigAsync(string id, BikeConfigTable bikeConfigTable)
        {
            // Unlike the expression wrappers, this method awaits the device, so the check loop can
            // run after the write.
            CycleComputerDevice cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice == null) { return false; }

            bool result = await cycleComputerDevice.WriteBikeConfigAsync(bikeConfigTable);
            // retryCount-- > 0 tests 5, 4, 3, 2 and 1, so the body runs five times: five reads and
            // five 100 ms waits, the last wait coming after the final miss.
            int retryCount = 5;
            if (result)
            {
                while (retryCount-- > 0)
                {
                    // The device is looked up again on each pass, so a disconnect during the wait
                    // gives a null read rather than a call on a disposed device.
                    var newBikeConfigTable = await (GetCycleComputerDevice(id)?.ReadBikeConfigAsync() ?? Task.FromResult<BikeConfigTable>(null));
                    // Only CurrentBikeID is compared, so other fields of the written table are not
                    // checked. A null read counts as a mismatch and is tried again.
                    if (newBikeConfigTable != null && newBikeConfigTable.CurrentBikeID == bikeConfigTable.CurrentBikeID)
                    {
                        return true;
                    }
                    await Task.Delay(100);
                }
            }

            // Also returned at once, with no read-back, when the write itself reports false.
            return false;
        }

        public Task<BikeToolTable> ReadToolAsync(string id, int bikeID) => GetCycleComputerDevice(id)?.ReadToolAsync(bikeID) ?? Task.FromResult<BikeToolTable>(null);
        public Task<bool> WriteToolAsync(string id, BikeToolTable bikeToolTable) => GetCycleComputerDevice(id)?.WriteToolAsync(bikeToolTable) ?? Task.FromResult(false);
        public Task<BikeSpeedPriorityTable> ReadSpeedPriorityAsync(string id, int bikeID) => GetCycleComputerDevice(id)?.ReadSpeedPriorityAsync(bikeID) ?? Task.FromResult<BikeSpeedPriorityTable>(null);
        public Task<bool> WriteSpeedPriorityAsync(string id, BikeSpeedPriorityTable bikeSpeedPriorityTable) => GetCycleComputerDevice(id)?.WriteSpeedPriorityAsync(bikeSpeedPriorityTable) ?? Task.FromResult(false);
        
        /// <summary>
        /// The sensor reads pass the bike id through unchanged, and the detail reads also pass the
        /// SENSOR_TYPE.
        /// </summary>
        public Task<BikeSensorNumbersData> ReadSensorNumbersAsync(string id, int bikeID) => GetCycleComputerDevice(id)?.ReadSensorNumbersAsync(bikeID) ?? Task.FromResult<BikeSensorNumbersData>(null);
        public Task<BikeSensorDetailsData> ReadSensorDetailsAsync(string id, int bikeID, SENSOR_TYPE sensorType) => GetCycleComputerDevice(id)?.ReadSensorDetailsAsync(bikeID, sensorType) ?? Task.FromResult<BikeSensorDetailsData>(null);
        public Task<BikeSensorManufacturerNameData> ReadSensorManufacturerNameAsync(string id, int bikeID, SENSOR_TYPE sensorType) => GetCycleComputerDevice(id)?.ReadSensorManufacturerNameAsync(bikeID, sensorType) ?? Task.FromResult<BikeSensorManufacturerNameData>(null);
        public Task<BikeSensorModelNumberData> ReadSensorModelNumberAsync(string id, int bikeID, SENSOR_TYPE sensorType) => GetCycleComputerDevice(id)?.ReadSensorModelNumberAsync(bikeID, sensorType) ?? Task.FromResult<BikeSensorModelNumberData>(null);

        public Task<ERROR_CODE> WriteSensorAddAsync(string id, BikeSensorAddData bikeSensorAddTable) => GetCycleComputerDevice(id)?.WriteSensorAddAsync(bikeSensorAddTable) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);
        /// <summary>
        /// lightId defaults to 0 and is passed through with the other arguments.
        /// </summary>
        public Task<ERROR_CODE> WriteSensorDeleteAsync(string id, int bikeID, SENSOR_TYPE sensorType, int lightId = 0) => GetCycleComputerDevice(id)?.WriteSensorDeleteAsync(bikeID, sensorType, lightId) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);

        public Task<ERROR_CODE> WriteSensorSettingsAsync(string id, BikeSensorSettingsData bikeSensorSettingsTable) => GetCycleComputerDevice(id)?.WriteSensorSettingsAsync(bikeSensorSettingsTable) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);

        /// <summary>
        /// The delegate is attached before the device starts searching, so results from the first
        /// moment are forwarded. Calling this twice without the stop call attaches the delegate
        /// twice, and each result is then raised twice.
        /// </summary>
        public Task<bool> StartSearchingSensorAsync(string id)
        {
            CycleComputerDevice cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice is null) { return Task.FromResult(false); }

            // The accessor's current SensorDiscovered delegate is attached, not the event itself.
            // Handlers added after this call will not be forwarded until the next subscribe.
            cycleComputerDevice.SensorDiscovered += this.SensorDiscovered;
            return cycleComputerDevice.StartSearchingSensorAsync();
        }
        /// <summary>
        /// Detaches before stopping, so results the device reports while stopping are not
        /// forwarded. For an unregistered id it returns false and touches no handler.
        /// </summary>
        public Task<bool> StopSearchingSensorAsync(string id)
        {
            CycleComputerDevice cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice is null) { return Task.FromResult(false); }

            cycleComputerDevice.SensorDiscovered -= this.SensorDiscovered;
            return cycleComputerDevice.StopSearchingSensorAsync();
        }

        /// <summary>
        /// Falls back to 0 for an unregistered id, unlike the -1 used by the count reads.
        /// </summary>
        public Task<int> ReadFocusedBikeIdAsync(string id) => GetCycleComputerDevice(id)?.ReadFocusedBikeIdAsync() ?? Task.FromResult(0);
        public Task<bool> WriteForcusedBikeIdAsync(string id, int focusedId) => GetCycleComputerDevice(id)?.WriteFocusedBikeIdAsync(focusedId) ?? Task.FromResult(false);

        /// <summary>
        /// The firmware version string is passed to both light-detail calls together with the ids.
        /// </summary>
        public Task<BikeLightDetailsTable> ReadLightSensorDetailsAsync(string id, int bikeId, int lightId, string firmwareVersion) => GetCycleComputerDevice(id)?.ReadLightSensorDetailsAsync(bikeId, lightId, firmwareVersion) ?? Task.FromResult<BikeLightDetailsTable>(null);
        public Task<ERROR_CODE> WriteLightSensorDetailsAsync(string id, BikeLightDetailsTable lightDetailsTable, string firmwareVersion) => GetCycleComputerDevice(id)?.WriteLightSensorDetailsAsync(lightDetailsTable, firmwareVersion) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);
        /// <summary>
        /// Only light sensors have extended details. Every other sensor type returns null.
        /// </summary>
        public async Task<ISensorDetailsExtends> ReadSensorDetailsExtendsAsync(string id, int bikeId, SENSOR_TYPE sensorType)
        {
            // The device is looked up before the type check, so an unregistered id returns null
            // for every sensor type.
            CycleComputerDevice cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice == null) { return null; }

            if (sensorType == SENSOR_TYPE.LIGHT)
            {
                return await cycleComputerDevice.ReadLightDetailsExtendsAsync(bikeId);
            }

            return null;
        }

        public Task<StatusData> ReadStatusDataAsync(string id) => GetCycleComputerDevice(id)?.ReadStatusDataAsync() ?? Task.FromResult<StatusData>(null);
        /// <summary>
        /// Attaches the forwarded BatteryDataNotified before starting notifications on the device.
        /// For an unregistered id the method does nothing and completes normally.
        /// </summary>
        public async Task StartBatteryNotificationAsync(string id)
        {
            var cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice != null)
            {
                cycleComputerDevice.BatteryDataNotified += BatteryDataNotified;
                await cycleComputerDevice.StartBatteryNotificationAsync();
            }
        }

        /// <summary>
        /// Detaches first and then stops, the reverse of the start method's order.
        /// </summary>
        public async Task StopBatteryNotificationAsync(string id)
        {
            var cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice != null)
            {
                cycleComputerDevice.BatteryDataNotified -= BatteryDataNotified;
                await cycleComputerDevice.StopBatteryNotificationAsync();
            }
        }
        public Task<BatteryData> ReadBatteryDataAsync(string id) => GetCycleComputerDevice(id)?.ReadBatteryDataAsync() ?? Task.FromResult<BatteryData>(null);

        public Task<bool> ReadCurrentSettingStatusAsync(string id) => GetCycleComputerDevice(id)?.ReadCurrentSettingStatusAsync() ?? Task.FromResult(false);
        /// <summary>
        /// This wrapper falls back to NO_CONNECTION rather than FAILED_COMMUNICATION. timezone
        /// defaults to an empty string, which is passed through as is.
        /// </summary>
        public Task<ERROR_CODE> WriteCurrentSettingStatusAsync(string id, bool isSettingNow, string timezone = "") => GetCycleComputerDevice(id)?.WriteCurrentSettingStatusAsync(isSettingNow, timezone) ?? Task.FromResult(ERROR_CODE.NO_CONNECTION);

        /// <summary>
        /// Forwards to the device's InitializeDeviceAsync, which is separate from the
        /// InitializeAsync the connect paths run.
        /// </summary>
        public Task<bool> InitializeDeviceAsync(string id) => GetCycleComputerDevice(id)?.InitializeDeviceAsync() ?? Task.FromResult(false);

        /// <summary>
        /// Uses the same attach-then-start order as the other notification starters, here for
        /// LogCountNotified.
        /// </summary>
        public async Task StartUnuploadedLogNotificationAsync(string id)
        {
            var cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice != null)
            {
                cycleComputerDevice.LogCountNotified += LogCountNotified;
                await cycleComputerDevice.StartUnuploadedLogNotificationAsync();
            }
        }
        /// <summary>
        /// Uses the same detach-then-stop order as the battery stop method.
        /// </summary>
        public async Task StopUnuploadedLogNotificationAsync(string id)
        {
            var cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice != null)
            {
                cycleComputerDevice.LogCountNotified -= LogCountNotified;
                await cycleComputerDevice.StopUnuploadedLogNotificationAsync();
            }
        }
        /// <summary>
        /// -1 marks an unregistered id, so a device that reports zero logs can be told apart from a
        /// missing one.
        /// </summary>
        public Task<int> ReadUnUploadedLogCountAsync(string id) => GetCycleComputerDevice(id)?.ReadUnUploadedLogCountAsync() ?? Task.FromResult(-1);

        public Task<CurrentPageSetData> ReadCurrentPageSetAsync(string id) => GetCycleComputerDevice(id)?.ReadCurrentPageSetAsync() ?? Task.FromResult<CurrentPageSetData>(null);
        public Task<bool> WriteCurrentPageSetAsync(string id, CurrentPageSetData currentPageSetData) => GetCycleComputerDevice(id)?.WriteCurrentPageSetAsync(currentPageSetData) ?? Task.FromResult(false);
        /// <summary>
        /// The version string is passed to the device method unchanged, and a missing device gives
        /// FAILED_COMMUNICATION.
        /// </summary>
        public Task<ERROR_CODE> StartFirmwareUpdateAsync(string id, string version) => GetCycleComputerDevice(id)?.StartFirmwareUpadteAsync(version) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);

        public Task<IncomingTable> ReadANCSConfigAsync(string id) => GetCycleComputerDevice(id)?.ReadANCSConfigAsync() ?? Task.FromResult<IncomingTable>(null);
        public Task<bool> WriteANCSConfigAsync(string id, IncomingTable incomingTable) => GetCycleComputerDevice(id)?.WriteANCSConfigAsync(incomingTable) ?? Task.FromResult(false);
        /// <summary>
        /// The category and the three content strings go to the device as given.
        /// </summary>
        public Task<bool> WriteANCSforAndroidAsync(string id, ANCS_CATEGORY category, string content1, string content2, string content3) => GetCycleComputerDevice(id)?.WriteANCSforAndroidAsynd(category, content1, content2, content3) ?? Task.FromResult(false);
        public Task<bool> SendApprovalRequestAsync(string id) => GetCycleComputerDevice(id)?.SendApprovalRequestAsync() ?? Task.FromResult(false);

        /// <summary>
        /// HeartBeated is attached before notifications start on the device, as in the other
        /// starters.
        /// </summary>
        public async Task StartHeartBeatingNotificationAsync(string id)
        {
            CycleComputerDevice cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice != null)
            {
                cycleComputerDevice.HeartBeated += HeartBeated;
                await cycleComputerDevice.StartHeartBeatingNotificationAsync();
            }
        }
        public async Task StopHeartBeatingNotificationAsync(string id)
        {
            CycleComputerDevice cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice != null)
            {
                cycleComputerDevice.HeartBeated -= HeartBeated;
                await cycleComputerDevice.StopHeartBeatingNotificationAsync();
            }
        }
        public Task<bool> SendHeartBeatingAsync(string id) => GetCycleComputerDevice(id)?.SendHeartBeatingAsync() ?? Task.FromResult(false);
        /// <summary>
        /// isInitialized is passed straight through to the device's bonding request.
        /// </summary>
        public Task<bool> SendBondingRequestAsync(string id, bool isInitialized) => GetCycleComputerDevice(id)?.SendBondingRequestAsync(isInitialized) ?? Task.FromResult(false);

        public Task<ProtocolVersionData> ReadProtocolVersionAsync(string id) => GetCycleComputerDevice(id)?.ReadProtocolVersionDataAsync() ?? Task.FromResult<ProtocolVersionData>(null);
        /// <summary>
        /// Location notifications use the same attach-then-start order, and the stop method
        /// reverses it.
        /// </summary>
        public async Task StartLocationNotificationAsync(string id)
        {
            CycleComputerDevice cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice != null)
            {
                cycleComputerDevice.LocationNotified += LocationNotified;
                await cycleComputerDevice.StartLocationNotificationAsync();
            }
        }
        public async Task StopLocationNotificationAsync(string id)
        {
            CycleComputerDevice cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice != null)
            {
                cycleComputerDevice.LocationNotified -= LocationNotified;
                await cycleComputerDevice.StopLocationNotificationAsync();
            }
        }

        public Task<VirtualPowerSettingTable> ReadVirtualPowerSettingAsync(string id, int bikeId) => GetCycleComputerDevice(id)?.ReadVirtualPowerSettingAsync(bikeId) ?? Task.FromResult<VirtualPowerSettingTable>(null);
        /// <summary>
        /// Generic write results fall back to a new GenericWriteResultData wrapping
        /// FAILED_COMMUNICATION, built on each call.
        /// </summary>
        public Task<GenericWriteResultData> WriteVirtualPowerSettingAsync(string id, VirtualPowerSettingTable virtualPowerSettingTable) => GetCycleComputerDevice(id)?.WriteVirtualPowerSettingAsync(virtualPowerSettingTable) ?? Task.FromResult(new GenericWriteResultData(ERROR_CODE.FAILED_COMMUNICATION));

        /// <summary>
        /// The weather write falls back to CHARACTERISTIC_NOT_FOUND, unlike the virtual power write
        /// just above it.
        /// </summary>
        public Task<GenericWriteResultData> WriteWeatherInformationAsync(string id, WeatherInfoDownloader.Result info) => GetCycleComputerDevice(id)?.WriteWeatherInformationAsync(info) ?? Task.FromResult(new GenericWriteResultData(ERROR_CODE.CHARACTERISTIC_NOT_FOUND));

        /// <summary>
        /// Each device information string is null when no device is registered.
        /// </summary>
        public Task<string> ReadManufacturerNameAsync(string id) => GetCycleComputerDevice(id)?.ReadManufacturerNameAsync() ?? Task.FromResult<string>(null);
        public Task<string> ReadSoftwareRevisionAsync(string id) => GetCycleComputerDevice(id)?.ReadSoftwareRevisionAsync() ?? Task.FromResult<string>(null);
        public Task<string> ReadHardwareRevisionAsync(string id) => GetCycleComputerDevice(id)?.ReadHardwareRevisionAsync() ?? Task.FromResult<string>(null);
        public Task<string> ReadModelNumberAsync(string id) => GetCycleComputerDevice(id)?.ReadModelNumberAsync() ?? Task.FromResult<string>(null);
        public Task<string> ReadSerialNumberAsync(string id) => GetCycleComputerDevice(id)?.ReadSerialNumberAsync() ?? Task.FromResult<string>(null);

        public Task<IList<ListedFileData>> GetFileListAsync(string id, FILE_TYPE fileType) => GetCycleComputerDevice(id)?.GetFileListAsync(fileType) ?? Task.FromResult<IList<ListedFileData>>(null);
        public Task<bool> RemoveFileAsync(string id, FILE_TYPE fileType, string fileName) => GetCycleComputerDevice(id)?.RemoveFileAsync(fileType, fileName) ?? Task.FromResult(false);

        /// <summary>
        /// Asks the device to prepare the file, and downloads it to destFilePath only if
        /// preparation returned data with NO_ERROR. The method returns true only when DownloadAsync
        /// reports success.
        /// </summary>
        public async Task<bool> FileDownloadAsync(string id, FILE_TYPE fileType, string destFilePath)
        {
            CycleComputerDevice device = GetCycleComputerDevice(id);
            if (device == null) { return false; }

            // The device-side name is the file name part of the destination path. For
            // "/data/logs/ride01.log" it is "ride01.log", so the destination must be named after
            // the file to fetch.
            string fileName = Path.GetFileName(destFilePath);

            // Nothing is downloaded unless the device reports it is ready and gives NO_ERROR. Only
            // log files are downloaded as logs (lower priority, longer timeout).
            ReadyData readyData = await device.ReadyIOAsync(fileName, fileType);
            // A null ReadyData means the device did not prepare the file, so nothing is downloaded
            // and false is returned.
            if (readyData == null)
            {
                Logger.I("Download is not ready.");
                return false;
            }
            else
            {
                Logger.I("Download is ready now.");
            }

            bool isSucceed = false;
            // isMoveSDCard is true only for FILE_TYPE.LOG_FILE, and it is handed to DownloadAsync
            // unchanged.
            bool isMoveSDCard = (fileType == FILE_TYPE.LOG_FILE)
                ? true
                : false;

            // Any other error code skips the download, so isSucceed stays false and the failure
            // branch logs it.
            if (readyData.ErrorCode == ERROR_CODE.NO_ERROR)
            {
                Logger.I("Start FileDL : " + fileName);
                isSucceed = await device.DownloadAsync(readyData, destFilePath, isMoveSDCard);
            }

            if (isSucceed)
            {
                // fileName is already a bare name, so Path.GetFileName returns it unchanged here.
                Logger.I("Complete FileDL : " + Path.GetFileName(fileName));
            }
            else
            {
                Logger.W("Failed FileDL : " + Path.GetFileName(fileName));
            }

            return isSucceed;
        }
        /// <summary>
        /// Checks the local file first and the device second. The upload uses the device's MTU size
        /// as read at the moment of the call.
        /// </summary>
        public async Task<ERROR_CODE> PageSetFileUploadAsync(string id, string filePath)
        {
            // A missing source path throws instead of returning an error code. A missing device
            // returns FAILED_COMMUNICATION.
            if (!File.Exists(filePath)) { throw new IOException(filePath); }

            CycleComputerDevice device = GetCycleComputerDevice(id);
            if (device == null) { return ERROR_CODE.FAILED_COMMUNICATION; }

            Logger.I("Start FileUP : " + Path.GetFileName(filePath) + ".");
            // The ERROR_CODE from the device is returned as is.
            return await device.UploadPageSetFileAsync(filePath, device.DeviceMTUSize);
        }

        /// <summary>
        /// Same checks and order as PageSetFileUploadAsync, but calling the training upload on the
        /// device.
        /// </summary>
        public async Task<ERROR_CODE> TrainingFileUploadAsync(string id, string filePath)
        {
            if (!File.Exists(filePath)) { throw new IOException(filePath); }

            CycleComputerDevice device = GetCycleComputerDevice(id);
            if (device == null) { return ERROR_CODE.FAILED_COMMUNICATION; }

            Logger.I("Start FileUP : " + Path.GetFileName(filePath) + ".");
            return await device.UploadTrainingFileAsync(filePath, device.DeviceMTUSize);
        }

        public async Task<ERROR_CODE> CourseFileUploadAsync(string id, string filePath)
        {
            if (!File.Exists(filePath)) { throw new IOException(filePath); }

            CycleComputerDevice device = GetCycleComputerDevice(id);
            if (device == null) { return ERROR_CODE.FAILED_COMMUNICATION; }

            Logger.I("Start FileUP : " + Path.GetFileName(filePath) + ".");
            return await device.UploadCourseFileAsync(filePath, device.DeviceMTUSize);
        }

        /// <summary>
        /// Uses Directory.Exists instead of File.Exists because a whole folder is uploaded. In the
        /// log line, Path.GetFileName("/a/segments") gives "segments", while a path ending in a
        /// separator gives an empty name.
        /// </summary>
        public async Task<ERROR_CODE> LiveSegmentDirectoryUploadAsync(string id, string directoryPath)
        {
            if (!Directory.Exists(directoryPath)) { throw new IOException(directoryPath); }

            CycleComputerDevice device = GetCycleComputerDevice(id);
            if (device == null) { return ERROR_CODE.FAILED_COMMUNICATION; }

            Logger.I("Start FileUP : " + Path.GetFileName(directoryPath) + ".");
            return await device.UploadLiveSegmentDirectoryAsync(directoryPath, device.DeviceMTUSize);
        }

        /// <summary>
        /// Same file check, device lookup and MTU-based upload pattern, here for an AGPS file.
        /// </summary>
        public async Task<ERROR_CODE> AGPSFileUploadAsync(string id, string filePath)
        {
            if (!File.Exists(filePath)) { throw new IOException(filePath); }

            CycleComputerDevice device = GetCycleComputerDevice(id);
            if (device == null) { return ERROR_CODE.FAILED_COMMUNICATION; }

            Logger.I("Start FileUP : " + Path.GetFileName(filePath) + ".");
            return await device.UploadAGPSFileAsync(filePath, device.DeviceMTUSize);
        }

        /// <summary>
        /// Same pattern again, here for a debug log file.
        /// </summary>
        public async Task<ERROR_CODE> DebugLogUploadAsync(string id, string filePath)
        {
            if (!File.Exists(filePath)) { throw new IOException(filePath); }

            CycleComputerDevice device = GetCycleComputerDevice(id);
            if (device == null) { return ERROR_CODE.FAILED_COMMUNICATION; }

            Logger.I("Start FileUP : " + Path.GetFileName(filePath) + ".");
            return await device.UploadDebugLogFileAsync(filePath, device.DeviceMTUSize);
        }

        public Task<LivePartnerAlertTable> ReadLivePartnerAlertAsync(string id) => GetCycleComputerDevice(id)?.ReadLivePartnerAlertAsync() ?? Task.FromResult<LivePartnerAlertTable>(null);
        public Task<bool> WriteLivePartnerAlertAsync(string id, LivePartnerAlertTable livePartnerAlertTable) => GetCycleComputerDevice(id)?.WriteLivePartnerAlertAsync(livePartnerAlertTable) ?? Task.FromResult(false);

        /// <summary>
        /// PartnerDiscovered is attached before the partner search starts, and calling this again
        /// without stopping attaches it a second time.
        /// </summary>
        public Task<bool> StartSearchingLivePartnerAsync(string id)
        {
            CycleComputerDevice cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice is null) { return Task.FromResult(false); }
            
            cycleComputerDevice.PartnerDiscovered += PartnerDiscovered;
            return cycleComputerDevice.StartSearchingLivePartnerAsync();
        }

        /// <summary>
        /// Detaches and then stops. For an unregistered id it returns false and changes nothing.
        /// </summary>
        public Task<bool> StopSearchingLivePartnerAsync(string id)
        {
            CycleComputerDevice cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice is null) { return Task.FromResult(false); }

            cycleComputerDevice.PartnerDiscovered -= PartnerDiscovered;
            return cycleComputerDevice.StopSearchingLivePartnerAsync();
        }

        /// <summary>
        /// The channel is passed as given, and the partner methods below take a channel or channel
        /// number the same way.
        /// </summary>
        public Task<PartnerTable> ReadPartnerDetailsAsync(string id, int channel) => GetCycleComputerDevice(id)?.ReadPartnerDetailsAsync(channel) ?? Task.FromResult<PartnerTable>(null);
        public Task<AddedPartnerData> AddLivePartnerAsync(string id, PartnerChannelData partnerChannelData) => GetCycleComputerDevice(id)?.AddLivePartnerAsync(partnerChannelData) ?? Task.FromResult<AddedPartnerData>(null);
        public Task<bool> DeleteLivePartnerAsync(string id, int channelNumber) => GetCycleComputerDevice(id)?.DeleteLivePartnerAsync(channelNumber) ?? Task.FromResult(false);
        public Task<bool> ChangePartnerNumberAsync(string id, int channel, int partnerNumber) => GetCycleComputerDevice(id)?.ChangePartnerNumberAsync(channel, partnerNumber) ?? Task.FromResult(false);

        /// <summary>
        /// List results fall back to null, not to an empty list.
        /// </summary>
        public Task<IList<string>> ReadContinentNameListAsync(string id) => GetCycleComputerDevice(id)?.ReadContinentNameListAsync() ?? Task.FromResult<IList<string>>(null);
        public Task<IList<DownloadedMapsTable>> ReadAreaDetailsListAsync(string id, string continent) => GetCycleComputerDevice(id)?.ReadAreaDetailsListAsync(continent) ?? Task.FromResult<IList<DownloadedMapsTable>>(null);
        public Task<ERROR_CODE> DeleteAreaAsync(string id, DownloadedMapsTable mapsTable) => GetCycleComputerDevice(id)?.DeleteAreaAsync(mapsTable) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);
        public Task<ERROR_CODE> DeleteAllAreaAsync(string id, string continentName) => GetCycleComputerDevice(id)?.DeleteAllAreaAsync(continentName) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);
        public Task<ERROR_CODE> UpdateAreaAsync(string id, DownloadedMapsTable mapsTable) => GetCycleComputerDevice(id)?.UpdateAreaAsync(mapsTable) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);
        public Task<ERROR_CODE> AddAreaAsync(string id, IList<DownloadedMapsTable> mapsList) => GetCycleComputerDevice(id)?.AddAreaAsync(mapsList) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);
        /// <summary>
        /// -1 means that no device is registered, as distinct from zero free space.
        /// </summary>
        public Task<int> ReadMapFreeSpaceAsync(string id) => GetCycleComputerDevice(id)?.ReadMapFreeSpaceAsync() ?? Task.FromResult(-1);

        public Task<SyvoTorSyncConfigTable> ReadSyvoTorSyncConfigAsync(string id) => GetCycleComputerDevice(id)?.ReadSyvoTorSyncConfigAsync() ?? Task.FromResult<SyvoTorSyncConfigTable>(null);
        public Task<ERROR_CODE> WriteSyvoTorSyncConfigAsync(string id, SyvoTorSyncConfigTable syvoTorSyncConfigTable) => GetCycleComputerDevice(id)?.WriteSyvoTorSyncCondigAsync(syvoTorSyncConfigTable) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);

        public Task<CycleComputerDeviceTable> ReadDeviceConfigAsync(string id) => GetCycleComputerDevice(id)?.ReadDeviceConfigAsync() ?? Task.FromResult<CycleComputerDeviceTable>(null);
        public Task<bool> WriteDeviceConfigAsync(string id, CycleComputerDeviceTable deviceTable) => GetCycleComputerDevice(id)?.WriteDeviceConfigAsync(deviceTable) ?? Task.FromResult(false);

        public Task<LogTable> ReadLogAsync(string id) => GetCycleComputerDevice(id)?.ReadLogAsync() ?? Task.FromResult<LogTable>(null);
        public Task<bool> WriteLogAsync(string id, LogTable logTable) => GetCycleComputerDevice(id)?.WriteLogAsync(logTable) ?? Task.FromResult(false);

        public Task<AverageTable> ReadAverageAsync(string id) => GetCycleComputerDevice(id)?.ReadAverageAsync() ?? Task.FromResult<AverageTable>(null);
        public Task<ERROR_CODE> WriteAverageAsync(string id, AverageTable averageTable) => GetCycleComputerDevice(id)?.WriteAverageAsync(averageTable) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);

        public Task<MMPTable> ReadMMPAsync(string id) => GetCycleComputerDevice(id)?.ReadMMPAsync() ?? Task.FromResult<MMPTable>(null);
        public Task<ERROR_CODE> WriteMMPAsync(string id, MMPTable MMPTable) => GetCycleComputerDevice(id)?.WriteMMPAsync(MMPTable) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);

        public Task<LiveSegmentTable> ReadLiveSegmentAsync(string id) => GetCycleComputerDevice(id)?.ReadLiveSegmentAsync() ?? Task.FromResult<LiveSegmentTable>(null);
        public Task<bool> WriteLiveSegmentAsync(string id, LiveSegmentTable liveSegmentTable) => GetCycleComputerDevice(id)?.WriteLiveSegmentAsync(liveSegmentTable) ?? Task.FromResult(false);

        public Task<System1Table> ReadSystemConfig1Async(string id) => GetCycleComputerDevice(id)?.ReadSystemConfig1Async() ?? Task.FromResult<System1Table>(null);
        public Task<bool> WriteSystemConfig1Async(string id, System1Table system1Table) => GetCycleComputerDevice(id)?.WriteSystemConfig1Async(system1Table) ?? Task.FromResult(false);

        public Task<System2Table> ReadSystemConfig2Async(string id) => GetCycleComputerDevice(id)?.ReadSystemConfig2Async() ?? Task.FromResult<System2Table>(null);
        public Task<bool> WriteSystemConfig2Async(string id, System2Table system2Table) => GetCycleComputerDevice(id)?.WriteSystemConfig2Async(system2Table) ?? Task.FromResult(false);

        public Task<System3Table> ReadSystemConfig3Async(string id) => GetCycleComputerDevice(id)?.ReadSystemConfig3Async() ?? Task.FromResult<System3Table>(null);
        public Task<ERROR_CODE> WriteSystemConfig3Async(string id, System3Table system3Table) => GetCycleComputerDevice(id)?.WriteSystemConfig3Async(system3Table) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);

        public Task<CycleComputerRiderTable> ReadRiderInformationAsync(string id) => GetCycleComputerDevice(id)?.ReadRiderInformationAsync() ?? Task.FromResult<CycleComputerRiderTable>(null);
        public Task<ERROR_CODE> WriteRiderInformationAsync(string id, CycleComputerRiderTable riderTable) => GetCycleComputerDevice(id)?.WriteRiderInformationAsync(riderTable) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);

        /// <summary>
        /// Builds a login XML file, uploads it to the device, deletes the local copy, and then asks
        /// the device to log in. Any upload failure is reported as UPLOADED_DISABLE.
        /// </summary>
        public async Task<ERROR_CODE> LoginSyvoTorAsync(string id, SyvoTorAccountTable account)
        {
            // For an unregistered id this returns FAILED_COMMUNICATION before any file is written.
            CycleComputerDevice device = GetCycleComputerDevice(id);
            if (device == null) { return ERROR_CODE.FAILED_COMMUNICATION; }

            // type stays 0 for MAIL_ADDRESS, which is also the only case that keeps the
            // UserID/UserPassword token built below.
            int type = 0;
            // For the app's own account type the token is "UserID/UserPassword". Facebook uses type 2
            // with the IdToken. Google and any other account type use type 1 with the IdToken.
            string token = $"{account.UserID}/{account.UserPassword}";
            switch (account.AccountType)
            {
                case ACCOUNT_TYPE.MAIL_ADDRESS:
                    break;

                case ACCOUNT_TYPE.FACEBOOK:
                    type = 2;
                    token = account.IdToken;
                    break;

                case ACCOUNT_TYPE.GOOGLE:
                default:
                    type = 1;
                    token = account.IdToken;
                    break;
            }
            // For a Google account the saved document is
            // <login><type>1</type><token>…</token></login> under an XML declaration. XElement
            // escapes characters such as < and & in the token.
            var xml = new XDocument(
                new XDeclaration("1.0", "utf-8", null),
                new XElement("login",
                    new XElement("type", type),
                    new XElement("token", token)
                )
            );

            // A fixed file name in the temp folder is used, so concurrent logins would overwrite
            // each other's file. FileMode.Create truncates any file left over from before.
            string filePath = Path.Combine(Path.GetTempPath(), $"loginInfo.xml");
            // The using block closes the file before the upload opens it again by path.
            using (var stream = new FileStream(filePath, FileMode.Create))
            {
                xml.Save(stream);
            }

            try
            {
                // The upload uses the device's MTU size, like the other file uploads.
                ERROR_CODE error = await device.UploadSyvoTorLoginFileAsync(filePath, device.DeviceMTUSize);
                if (error != ERROR_CODE.NO_ERROR)
                {
                    // Returning from inside the try still runs the finally, so the file is deleted
                    // on this path too, and LoginSyvoTorAsync is not called.
                    return ERROR_CODE.UPLOADED_DISABLE;
                }
            }
            finally
            {
                // The file holds credentials, so it is deleted whether or not the upload succeeds
                // or throws.
                File.Delete(filePath);
            }

            // Reached only after an upload that returned NO_ERROR, and its ERROR_CODE is returned
            // unchanged.
            return await device.LoginSyvoTorAsync();
        }

        public Task<TrainingConfigTable> ReadTrainingSettingAsync(string id) => GetCycleComputerDevice(id)?.ReadTrainingSettingAsync() ?? Task.FromResult<TrainingConfigTable>(null);
        public Task<bool> WriteTrainingSettingAsync(string id, TrainingConfigTable trainingTable) => GetCycleComputerDevice(id)?.WriteTrainingSettingAsync(trainingTable) ?? Task.FromResult(false);

        public Task<TrainingAlertTable> ReadTrainingAlertAsync(string id) => GetCycleComputerDevice(id)?.ReadTrainingAlertAsync() ?? Task.FromResult<TrainingAlertTable>(null);
        public Task<bool> WriteTrainingAlertAsync(string id, TrainingAlertTable trainingAlertTable) => GetCycleComputerDevice(id)?.WriteTrainingAlertAsync(trainingAlertTable) ?? Task.FromResult(false);

        public Task<CourseConfigTable> ReadCourseNaviConfigAsync(string id) => GetCycleComputerDevice(id)?.ReadCourseNaviConfigAsync() ?? Task.FromResult<CourseConfigTable>(null);
        public Task<ERROR_CODE> WriteCourseNaviConfigAsync(string id, CourseConfigTable courseConfigTable) => GetCycleComputerDevice(id)?.WriteCourseNaviConfigAsync(courseConfigTable) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);

        /// <summary>
        /// DateTime with zero ticks stands for "no device", since DateTime cannot be null.
        /// </summary>
        public Task<DateTime> ReadAGPSTransferDateTimeAsync(string id) => GetCycleComputerDevice(id)?.ReadAGPSTransferDataTimeAsync() ?? Task.FromResult(new DateTime(0));

        public Task<BLEChannelSettingTable> ReadBLEChannelSettingAsync(string id) => GetCycleComputerDevice(id)?.ReadBLEChannelSettingAsync() ?? Task.FromResult<BLEChannelSettingTable>(null);
        public Task<bool> WriteBLEChannelSettingAsync(string id, BLEChannelSettingTable bleChannelSettingTable) => GetCycleComputerDevice(id)?.WriteBLEChannelSettingAsync(bleChannelSettingTable) ?? Task.FromResult(false);

        public Task<GPSInformationTable> ReadGPSInformationAsync(string id) => GetCycleComputerDevice(id)?.ReadGPSInformationAsync() ?? Task.FromResult<GPSInformationTable>(null);

        public Task<ERROR_CODE> LogoutSyvoTorAsync(string id) => GetCycleComputerDevice(id)?.LogoutSyvoTorAsync() ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);

        /// <summary>
        /// Falls back to an empty string rather than null, unlike the other string reads.
        /// </summary>
        public Task<string> ReadSyvoTorNickNameAsync(string id) => GetCycleComputerDevice(id)?.ReadSyvoTorNickNameAsync() ?? Task.FromResult("");

        /// <summary>
        /// WifiDiscovered is attached before the Wi-Fi search starts, and the stop method detaches
        /// it before stopping.
        /// </summary>
        public Task<bool> StartSearchingWifiAsync(string id)
        {
            CycleComputerDevice cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice is null) { return Task.FromResult(false); }
            
            cycleComputerDevice.WifiDiscovered += WifiDiscovered;
            return cycleComputerDevice.StartSearchingWifiAsync();
        }

        public Task<bool> StopSearchingWifiAsync(string id)
        {
            CycleComputerDevice cycleComputerDevice = GetCycleComputerDevice(id);
            if (cycleComputerDevice is null) { return Task.FromResult(false); }

            cycleComputerDevice.WifiDiscovered -= WifiDiscovered;
            return cycleComputerDevice.StopSearchingWifiAsync();
        }

        /// <summary>
        /// The access point name and password go to the device as given, and a missing device gives
        /// FAILED_COMMUNICATION.
        /// </summary>
        public Task<ERROR_CODE> ConnectWifiAsync(string id, string accessPointName, string password) => GetCycleComputerDevice(id)?.ConnectWifiAsync(accessPointName, password) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);
        public Task<bool> RemoveWifiAsync(string id, string accessPointName) => GetCycleComputerDevice(id)?.RemoveWifiAsync(accessPointName) ?? Task.FromResult(false);

        public Task<WifiConfigTable> ReadWifiConfigAsync(string id) => GetCycleComputerDevice(id)?.ReadWifiConfigAsync() ?? Task.FromResult<WifiConfigTable>(null);
        public Task<ERROR_CODE> WriteWifiConfigAsync(string id, WifiConfigTable wifiConfigTable) => GetCycleComputerDevice(id)?.WriteWifiConfigAsync(wifiConfigTable) ?? Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);
    }
}
