/*
 * Connects the app to left- and right-side pedalling monitor sensors over Bluetooth LE, using the
 * Plugin.BLE adapter for scanning, connecting and disconnect events. Only devices whose names
 * match the left or right name patterns are handled. A wrapper per sensor is kept in a dictionary
 * keyed by the BLE id string; it is created when the adapter reports a connection and disposed
 * when it reports a disconnect. Most public operations look up that wrapper, check that it is
 * connected, and then either delegate to it or raise the matching event with an error. The flags
 * isSearching, isPairing, isConnecting and isFirmwareUpdating are shared between the public calls
 * and the adapter event handlers, and they decide which events fire. Firmware updates run through
 * a nested helper that may put the sensor into update mode, scan for it again and reconnect.
 */
using System;
using System.Text;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using DeviceApp.Common;
using CacheDataProvider;
using CacheDataProvider.Table;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.EventArgs;

namespace DeviceApp.Model.BLE.PMS
{
    public class PedallingMonitorSensorBLEAccessor : IPedallingMonitorSensorBLEAccessor
    {

        #region Define

        /// <summary>
        /// Each key is searched for as a substring of the ASCII manufacturer data in GetPMSModel.
        /// The first key found whose model also passes the left/right name check decides the
        /// result.
        /// </summary>
        private static readonly IDictionary<string, PMS_MODEL> MANUFACTURER_DATA = new Dictionary<string, PMS_MODEL>
        {
            { "PM930", PMS_MODEL.PM930 },
            { "PW530", PMS_MODEL.PW530 }
        };

        #endregion

        #region Property

        private IBluetoothLE bluetoothLE;
        private IAdapter bleAdapter;
        /// <summary>
        /// Set by PairingAsync. Cleared by whichever of OnDeviceConnected or OnDeviceDisconnected
        /// next handles a target device, and it decides whether that handler raises Paired or
        /// ChangeConnectionState.
        /// </summary>
        private bool isPairing;
        /// <summary>
        /// Gates the Discovered event. StartSearchAsync sets it and only StopSearchAsync clears it,
        /// so it stays true after a scan ends on its own.
        /// </summary>
        private bool isSearching;
        /// <summary>
        /// Raised and lowered around each UpdateFirmwareAsync call. While it is above zero, both
        /// connection handlers ignore every event, so the reconnects during an update neither
        /// dispose nor replace the sensor wrapper.
        /// </summary>
        private uint isFirmwareUpdating;
        /// <summary>
        /// True during the connect retries in PairingAsync. OnDeviceDisconnected returns early
        /// then, so a failed attempt does not remove a wrapper or end pairing.
        /// </summary>
        private bool isConnecting;
        /// <summary>
        /// Wrappers keyed by the device Guid in string form. Entries are replaced on reconnect and
        /// removed on disconnect, and every per-sensor operation below starts from a lookup here.
        /// </summary>
        private ConcurrentDictionary<string, BLEPedallingMonitorSensor> PairedPedallingMonitorSensors = new ConcurrentDictionary<string, BLEPedallingMonitorSensor>();
        /// <summary>
        /// In seconds. It is used for the pairing connect attempts, for connecting to a known
        /// device and for the reconnect during a firmware update.
        /// </summary>
        public static readonly int CONNECT_TIMEOUT = 30;

        #endregion

        #region Event

        public event EventHandler<PedallingMonitorSensorBLEEventArgs> Discovered;
        public event EventHandler<PedallingMonitorSensorBLEEventArgs> Paired;
        public event EventHandler<LivePedallingBLEEventArgs> LivePedalling;
        public event EventHandler<ForcePreviewBLEEventArgs> ForcePreview;
        public event EventHandler<ZeroCalibrationBLEEventArgs> ZeroCalibration;
        public event EventHandler<FirmwareUpdateBLEEventArgs> FirmwareUpdteProgress;
        public event EventHandler<ChangeModeBLEEventArgs> ChangeMode;
        public event EventHandler<MagnetCalibrationBLEEventArgs> MagnetCalibration;
        public event EventHandler<PedallingMonitorSensorBLEEventArgs> ChangeConnectionState;
        public event EventHandler ScanTimeoutElapsed;

        #endregion

        #region Constructor

        public PedallingMonitorSensorBLEAccessor()
        {
            bluetoothLE = CrossBluetoothLE.Current;
            bleAdapter = bluetoothLE.Adapter;
            // In milliseconds, so an unfinished scan stops after 30 s and raises the adapter's
            // ScanTimeoutElapsed.
            bleAdapter.ScanTimeout = 30000;

            bleAdapter.DeviceDiscovered += (object sender, DeviceEventArgs e) =>
            {
                // Devices still reach the adapter after StopSearchAsync, so this check keeps
                // Discovered from firing outside a search.
                if (!isSearching)
                {
                    return;
                }
                if (!IsTarget(e.Device))
                {
                    return;
                }

                Logger.I($"Discovered, {GetSensorType(e.Device.Name)} (ID:{e.Device.Id}, Name:{e.Device.Name})");

                Discovered?.Invoke(this, new PedallingMonitorSensorBLEEventArgs(e.Device.Id.ToString(), e.Device.Name, GetSensorType(e.Device.Name), GetPMSModel(e.Device.Id.ToString()), ERROR.SUCCESS, new PMSError()));
            };
            bleAdapter.DeviceConnected += OnDeviceConnected;
            bleAdapter.DeviceDisconnected += OnDeviceDisconnected;
            // A lost connection is handled the same way as a normal disconnect: the wrapper is
            // removed and the state change is reported.
            bleAdapter.DeviceConnectionLost += OnDeviceDisconnected;
            // Forwarded whatever isSearching holds, so listeners also see timeouts of scans
            // started by the firmware updater.
            bleAdapter.ScanTimeoutElapsed += (object sender, EventArgs e) =>
            {
                Logger.D($"Scanning PMS is timeout.");
                ScanTimeoutElapsed?.Invoke(this, e);
            };
        }

        #endregion

        #region Connect

        #region Event

        /// <summary>
        /// Builds and initializes a fresh wrapper for each connected target device, then reports
        /// either pairing success or a state change. Because this is async void, every failure is
        /// caught here; the device is then disconnected so that it is not left connected without a
        /// usable wrapper.
        /// </summary>
        public async void OnDeviceConnected(object sender, DeviceEventArgs e)
        {
            try
            {
                if (isFirmwareUpdating > 0)
                {
                    Logger.I($"PMS Connected Ignore BleID({e.Device.Id}, Name({e.Device.Name})");
                    return;
                }
                if (!IsTarget(e.Device))
                {
                    return;
                }

                Logger.I($"PMS Connected BleID({e.Device.Id.ToString()}, Name({e.Device.Name})");

                // A reconnect of a known id first removes and disposes the old wrapper, so that at
                // most one wrapper exists per device.
                if (PairedPedallingMonitorSensors.ContainsKey(e.Device.Id.ToString()))
                {
                    if (PairedPedallingMonitorSensors.TryRemove(e.Device.Id.ToString(), out BLEPedallingMonitorSensor pms))
                    {
                        Logger.I($"PMS ReAdd BleID({e.Device.Id}, Name({e.Device.Name})");
                        pms.Dispose();
                    }
                }

                // TryAdd cannot collide with the removal above unless another connect for the same
                // id runs at the same time; the indexer that follows reads whichever entry is
                // stored.
                PairedPedallingMonitorSensors.TryAdd(e.Device.Id.ToString(), new BLEPedallingMonitorSensor(this, bleAdapter, e.Device , GetSensorType(e.Device.Name), GetPMSModel(e.Device.Id.ToString()))) ;
                BLEPedallingMonitorSensor pedallingMonitorSensor = PairedPedallingMonitorSensors[e.Device.Id.ToString()];
                // Awaited before any event is raised, so listeners hear about a connection only
                // after the wrapper is initialized.
                await pedallingMonitorSensor.InitializeAsync();

                // The first target connection after PairingAsync is reported as Paired and ends
                // pairing; later ones go out as ChangeConnectionState.
                if (isPairing)
                {
                    Paired?.Invoke(this, new PedallingMonitorSensorBLEEventArgs(e.Device.Id.ToString(), e.Device.Name, pedallingMonitorSensor.SensorType, GetPMSModel(e.Device.Id.ToString()), DEVICE_STATUS.CONNECTED, ERROR.SUCCESS, new PMSError()));
                    isPairing = false;
                }
                else
                {
                    ChangeConnectionState?.Invoke(this, new PedallingMonitorSensorBLEEventArgs(e.Device.Id.ToString(), e.Device.Name, pedallingMonitorSensor.SensorType, GetPMSModel(e.Device.Id.ToString()), DEVICE_STATUS.CONNECTED, ERROR.SUCCESS, new PMSError()));
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                try
                {
                    // Any exception, including one from InitializeAsync, leads to a disconnect
                    // through PMSTaskSerializer.Run, as DisconnectAsync does. Errors from that
                    // disconnect are ignored. The wrapper already added stays until
                    // OnDeviceDisconnected removes it.
                    await PMSTaskSerializer.Run((CancellationTokenSource canceller) =>
                    {
                        return bleAdapter.DisconnectDeviceAsync(e.Device);
                    });

                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Handles both DeviceDisconnected and DeviceConnectionLost. It drops the wrapper, then
        /// reports a failed pairing if pairing was under way, or a disconnected state otherwise.
        /// The three early returns run in order: firmware update, non-target name, pairing connect
        /// in progress.
        /// </summary>
        public void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            if (isFirmwareUpdating > 0)
            {
                Logger.I($"PMS Disconnected Ignore BleID({e.Device.Id}, Name({e.Device.Name})");
                return;
            }
            if (!IsTarget(e.Device))
            {
                return;
            }
            if (isConnecting)
            {
                return;
            }

            Logger.I($"PMS Disconnected BleID({e.Device.Id}, Name({e.Device.Name})");

            // TryRemove makes a second disconnect event for the same id a no-op, so a wrapper is
            // disposed once.
            if (PairedPedallingMonitorSensors.TryRemove(e.Device.Id.ToString(), out BLEPedallingMonitorSensor pms))
            {
                pms.Dispose();
            }
            // During pairing, a disconnect means pairing failed, so Paired carries
            // DISCONNECTED_ERROR; otherwise the state change carries SUCCESS.
            if (isPairing)
            {
                Paired?.Invoke(this, new PedallingMonitorSensorBLEEventArgs(e.Device.Id.ToString(), e.Device.Name, GetSensorType(e.Device.Name), GetPMSModel(e.Device.Id.ToString()), DEVICE_STATUS.DISCONNECTED, ERROR.DISCONNECTED_ERROR, new PMSError()));
                isPairing = false;

            }
            else
            {
                ChangeConnectionState?.Invoke(this, new PedallingMonitorSensorBLEEventArgs(e.Device.Id.ToString(), e.Device.Name, GetSensorType(e.Device.Name), GetPMSModel(e.Device.Id.ToString()), DEVICE_STATUS.DISCONNECTED, ERROR.SUCCESS, new PMSError()));
            }
        }

        #endregion

        #region private

        /// <summary>
        /// A device is a target only if it has a name and that name maps to PMS_L or PMS_R.
        /// Checking for null first keeps the regex calls in GetSensorType from getting a null
        /// input.
        /// </summary>
        private bool IsTarget(IDevice device)
        {
            if (device.Name == null)
            {
                Logger.I($"IsTarget, It is not the PMS. (ID:{device.Id})");
                return false;
            }
            SENSOR_TYPE type = GetSensorType(device.Name);
            if (type != SENSOR_TYPE.PMS_L && type != SENSOR_TYPE.PMS_R)
            {
                Logger.I($"IsTarget, It is not the PMS. (ID:{device.Id}, Name:{device.Name})");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Despite the parameter name, every caller here passes a device name. The right-side
        /// pattern is tested first, so a name matching both patterns counts as PMS_R.
        /// </summary>
        public SENSOR_TYPE GetSensorType(string deviceId)
        {
            if (Regex.IsMatch(deviceId, Define.PMS_R_DEVICE_NAME_REGULAR_EXP))
            {
                return SENSOR_TYPE.PMS_R;
            }
            else
            if (Regex.IsMatch(deviceId, Define.PMS_L_DEVICE_NAME_REGULAR_EXP))
            {
                return SENSOR_TYPE.PMS_L;
            }
            else
            {
                return SENSOR_TYPE.UNKNOWN;
            }
        }
        /// <summary>
        /// The model comes from the ASCII manufacturer data of an already discovered device.
        /// Unknown ids, missing data or no matching key give UNKNOWN.
        /// </summary>
        private PMS_MODEL GetPMSModel(string id)
        {
            // Empty or null ids and ids not among the adapter's discovered devices give UNKNOWN,
            // so a device that was never discovered in this session never gets a model.
            if (id == null || id.Length == 0)
            {
                return PMS_MODEL.UNKNOWN;
            }

            Logger.I($"GetPMSClass : BleId({id})");
            // The lookup compares Guid strings, the same form used as dictionary keys, so callers
            // can pass the key directly.
            IDevice device = bleAdapter.DiscoveredDevices
            .FirstOrDefault(d => d.Id.ToString() == id);
            if (device == null)
            {
                return PMS_MODEL.UNKNOWN;
            }
            AdvertisementRecord advertisementRecord = device.AdvertisementRecords.FirstOrDefault(a => a.Type == AdvertisementRecordType.ManufacturerSpecificData);
            if (advertisementRecord == null)
            {
                return PMS_MODEL.UNKNOWN;
            }
            // The raw advertisement bytes are decoded as ASCII and only tested with Contains, so
            // extra bytes around the model key do not stop a match.
            string manufacturerData = Encoding.ASCII.GetString(advertisementRecord.Data);
            // When a key matches but fails the side check, the loop goes on to the next key, and
            // UNKNOWN comes only after every key has been tried.
            foreach (string modelName in MANUFACTURER_DATA.Keys)
            {
                if (manufacturerData.Contains(modelName))
                {
                    PMS_MODEL model = MANUFACTURER_DATA[modelName];
                    // Either model code is accepted for a left-side name, but a right-side name is
                    // accepted only with PM930.
                    if (Regex.IsMatch(device.Name, Define.PMS_L_DEVICE_NAME_REGULAR_EXP))
                    {
                        return model;
                    }
                    else if (Regex.IsMatch(device.Name, Define.PMS_R_DEVICE_NAME_REGULAR_EXP) && model == PMS_MODEL.PM930)
                    {
                        return model;
                    }
                }
            }
            return PMS_MODEL.UNKNOWN;
        }

        #endregion
        #endregion

        #region Search

        /// <summary>
        /// Runs a single low-latency scan and returns only when the scan ends, through the adapter
        /// timeout or StopSearchAsync. Bluetooth being off and a non-PMS type are reported as
        /// exceptions. Scan errors are logged and not rethrown.
        /// </summary>
        public async Task StartSearchAsync(SENSOR_TYPE type)
        {
            Logger.I($"StartSearchAsync : Type({type})");

            if (!bluetoothLE.IsOn)
            {
                throw new DeviceDiscoverException();
            }
            if (type != SENSOR_TYPE.PMS_L && type != SENSOR_TYPE.PMS_R)
            {
                throw new NotSupportedException("SensorType is not PMS_L or PMS_R");
            }

            searchSensorTypes.Clear();
            searchSensorTypes.Add(type);
            // Set before scanning starts so the first discovery callbacks already pass the
            // Discovered gate.
            isSearching = true;
            bleAdapter.ScanMode = ScanMode.LowLatency;
            try
            {
                // ScanToken is a field so that StopSearchAsync can cancel this scan; it is set to
                // null afterwards, so a later stop call does not cancel a disposed source.
                using (ScanToken = new CancellationTokenSource())
                {
                    await bleAdapter.StartScanningForDevicesAsync(null, null, false, ScanToken.Token);
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            finally
            {
                ScanToken = null;
            }
        }

        private CancellationTokenSource ScanToken;
        /// <summary>
        /// Clears isSearching first, so late discoveries are dropped even if stopping fails. It
        /// cancels and stops only while the adapter reports a scan in progress. The type argument
        /// does not change what is stopped.
        /// </summary>
        public async Task StopSearchAsync(SENSOR_TYPE type)
        {
            Logger.I($"StopSearchAsync");

            isSearching = false;

            try
            {
                if (bleAdapter.IsScanning)
                {
                    try
                    {
                        // The cancel can race with the using block in StartSearchAsync that
                        // disposes the source, so its exception is ignored and the explicit stop
                        // still runs.
                        ScanToken?.Cancel();
                    }
                    catch (Exception)
                    {
                    }
                    await bleAdapter.StopScanningForDevicesAsync();
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }
        private List<SENSOR_TYPE> searchSensorTypes = new List<SENSOR_TYPE>();
        /// <summary>
        /// Reports the adapter's own scanning state, which can differ from isSearching after a scan
        /// times out.
        /// </summary>
        public bool IsUnderSearch()
        {
            return bleAdapter.IsScanning;
        }

        #endregion

        #region Pairing

        /// <summary>
        /// Pairs by connecting to an already discovered device. Pairing success is reported by
        /// OnDeviceConnected through isPairing; this method raises Paired itself only on failure. A
        /// malformed id throws in Guid.Parse and is reported as UNKNOWN_ERROR by the outer catch.
        /// If no discovered device has the id, nothing is raised here and isPairing stays set.
        /// </summary>
        public async Task PairingAsync(string id)
        {
            Logger.I($"PairingAsync : BleId({id})");

            string name = "";
            try
            {
                isPairing = true;
                // A snapshot array, so the loop is not affected by the adapter adding devices
                // during the awaits.
                IDevice[] devices = bleAdapter.DiscoveredDevices.ToArray();
                foreach (IDevice device in devices)
                {
                    if (device.Id.Equals(Guid.Parse(id)))
                    {
                        name = device.Name;

                        // The second ConnectParameters argument alternates on every attempt,
                        // starting true: attempts 0, 2 and 4 use true and attempts 1 and 3 use
                        // false.
                        bool isForceTransport = true;
                        isConnecting = true;

                        // Up to five attempts of at most CONNECT_TIMEOUT seconds each. The loop
                        // exits on the first connect that returns without throwing, and the device
                        // state is checked after the loop.
                        for (int i = 0; i < 5; i++)
                        {
                            try
                            {
                                using (Token = new CancellationTokenSource(TimeSpan.FromSeconds(CONNECT_TIMEOUT)))
                                {
                                    await bleAdapter.ConnectToDeviceAsync(device, new ConnectParameters(false, isForceTransport), Token.Token);
                                    break;
                                }
                            }
                            catch (TimeoutException exception)
                            {
                                Logger.W($"{exception.Message}");
                            }
                            catch (DeviceConnectionException e)
                            {
                                Logger.W($"{e.Message}");
                                // Back-off grows by 500 ms per attempt: attempt 0 waits 1000 ms,
                                // attempt 2 waits 2000 ms and attempt 4 waits 3000 ms. A
                                // TimeoutException retries at once with no delay.
                                await Task.Delay((i) * 500 + 1000);
                            }
                            catch (Exception exception)
                            {
                                Logger.LogException(exception);
                                // Any other exception ends the retries and reaches the outer
                                // catch, which raises Paired with UNKNOWN_ERROR.
                                throw;
                            }
                            finally
                            {
                                isForceTransport = !isForceTransport;
                            }
                        }
                        // On success isPairing stays true, so the adapter's connected event makes
                        // OnDeviceConnected raise Paired.
                        if (device.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                        {
                            break;
                        }
                        // All five attempts failed without leaving the device connected, so
                        // pairing ends with UNKNOWN_ERROR.
                        isPairing = false;
                        Paired?.Invoke(this, new PedallingMonitorSensorBLEEventArgs(id, device.Name, GetSensorType(device.Name), GetPMSModel(id), ERROR.UNKNOWN_ERROR, new PMSError()));
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                isPairing = false;
                Logger.LogException(exception);
                Paired?.Invoke(this, new PedallingMonitorSensorBLEEventArgs(id, name, GetSensorType(name), GetPMSModel(id), ERROR.UNKNOWN_ERROR, new PMSError()));
            }
            finally
            {
                // Cleared on every path, so disconnect events are handled normally again once
                // pairing ends.
                isConnecting = false;
            }
        }

        #endregion

        #region Connect/Disconnect

        /// <summary>
        /// Holds the cancellation source of the connect in progress from PairingAsync or
        /// ConnectToKnownDeviceAsync, so that DisconnectAsync can cancel it.
        /// </summary>
        private CancellationTokenSource Token;
        /// <summary>
        /// Connects by Guid without needing a prior scan; the wrapper itself is created by
        /// OnDeviceConnected. It returns true if the sensor is already connected or the connect
        /// call completes. A bad Guid, a timeout or a connect error raises ChangeConnectionState as
        /// DISCONNECTED, with deviceId used as the device name, and returns false.
        /// </summary>
        public async Task<bool> ConnectToKnownDeviceAsync(string id, string deviceId, SENSOR_TYPE sensorType)
        {
            if (id == null || id.Length == 0)
            {
                return false;
            }

            try
            {
                // Skips a second connect when a wrapper exists and its device is connected.
                if (PairedPedallingMonitorSensors.ContainsKey(id))
                {
                    if (PairedPedallingMonitorSensors[id].BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                    {
                        return true;
                    }
                }

                Logger.I($"ConnectToKnownDeviceAsync : BleId({id})");

                searchSensorTypes.Add(sensorType);
                using (Token = new CancellationTokenSource(TimeSpan.FromSeconds(CONNECT_TIMEOUT)))
                {
                    await bleAdapter.ConnectToKnownDeviceAsync(Guid.Parse(id) ,new ConnectParameters(false, true), Token.Token);
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                ChangeConnectionState?.Invoke(this, new PedallingMonitorSensorBLEEventArgs(id, deviceId, GetSensorType(deviceId), GetPMSModel(id), DEVICE_STATUS.DISCONNECTED, ERROR.SUCCESS, new PMSError()));
                return false;
            }
            finally
            {
                // Set to null once the using block has disposed the source, so DisconnectAsync
                // does not cancel a disposed source.
                Token = null;
            }
            return true;
        }

        /// <summary>
        /// Looks the id up among connected devices first, then discovered ones, and disconnects the
        /// first match. An id with no match does nothing.
        /// </summary>
        public async Task DisconnectAsync(string id)
        {
            if (id == null || id.Length == 0)
            {
                return;
            }
            Logger.I($"DisconnectAsync : BleId({id})");

            List<IDevice> devices = new List<IDevice>();
            devices.AddRange(bleAdapter.ConnectedDevices);
            devices.AddRange(bleAdapter.DiscoveredDevices);
            foreach (IDevice device in devices)
            {
                if (id.Equals(device.Id.ToString()))
                {
                    try
                    {
                        // Cancels any connect still pending, so a disconnect requested during a
                        // connect does not wait for it. An already disposed source throws and is
                        // ignored.
                        Token?.Cancel();
                    }
                    catch (Exception)
                    {
                    }
                    await PMSTaskSerializer.Run((CancellationTokenSource canceller) =>
                    {
                        return bleAdapter.DisconnectDeviceAsync(device);
                    });
                    // OnDeviceDisconnected also removes this id, and TryRemove lets whichever runs
                    // second do nothing.
                    PairedPedallingMonitorSensors.TryRemove(id, out BLEPedallingMonitorSensor pms);
                    break;
                }
            }
        }

        /// <summary>
        /// Maps the adapter state of the first device with this id to DEVICE_STATUS. Connected
        /// devices are searched first, so their state wins over a stale discovered entry. Limited
        /// counts as DISCONNECTED, and an id with no match gives INVALID.
        /// </summary>
        public DEVICE_STATUS GetConnectionStatus(string id)
        {
            if (id == null || id.Length == 0)
            {
                return DEVICE_STATUS.INVALID;
            }
            List<IDevice> devices = new List<IDevice>();
            devices.AddRange(bleAdapter.ConnectedDevices);
            devices.AddRange(bleAdapter.DiscoveredDevices);
            DEVICE_STATUS status = DEVICE_STATUS.INVALID;
            foreach (IDevice device in devices)
            {
                if (id.Equals(device.Id.ToString()))
                {
                    switch (device.State)
                    {
                        case DeviceState.Connected:
                            status = DEVICE_STATUS.CONNECTED;
                            break;
                        case DeviceState.Connecting:
                            status = DEVICE_STATUS.CONNECTING;
                            break;
                        case DeviceState.Limited:
                        case DeviceState.Disconnected:
                            status = DEVICE_STATUS.DISCONNECTED;
                            break;
                        default:
                            status = DEVICE_STATUS.INVALID;
                            break;
                    }
                    break;
                }
            }
            Logger.I($"PMS GetConnectionStatus : BleId({id}), State({status})");
            return status;
        }

        #endregion

        #region 

        /// <summary>
        /// Reads device information, battery level and mode in that order from a connected sensor,
        /// then builds the table from the wrapper. An empty id, an unknown id, a sensor that is not
        /// connected, or any read error gives null.
        /// </summary>
        public async Task<DeviceAppPedallingMonitorSensorTable> GetInformationAsync(string id)
        {
            if (id == null || id.Length == 0)
            {
                return null;
            }

            Logger.I($"GetInformationAsync : BleId({id})");

            if (PairedPedallingMonitorSensors.TryGetValue(id, out BLEPedallingMonitorSensor device))
            {
                try
                {
                    if (device.BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                    {
                        await device.ReadDeviceInformationAsync();
                        await device.ReadBatteryLevelAsync();
                        await device.ReadModeAsync();
                        return new DeviceAppPedallingMonitorSensorTable(device);
                    }
                    OnForcePreview(device.BleID, device.DeviceID, PMS_OPERATION.PMS_OPE_START, 0.0f, 0.0f, ERROR.DISCONNECTED_ERROR, new PMSError());
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                }
            }
            return null;
        }
        #endregion

        #region 

        /// <summary>
        /// Start LivePedalling
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task StartLivePedallingAsync(string id)
        {
            if (id == null || id.Length == 0)
            {
                return;
            }
            Logger.I($"StartLivePedallingAsync : BleId({id})");

            // An unknown id returns silently. A known sensor that is not connected gets a
            // LivePedalling event with UNKNOWN_ERROR, null vectors and int.MaxValue in torque,
            // cadence and efficiency.
            if (PairedPedallingMonitorSensors.TryGetValue(id, out BLEPedallingMonitorSensor device))
            {
                if (device.BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                {
                    await device.StartLivePedallingAsync();
                }
                else
                {
                    OnLivePedalling(device.BleID, device.DeviceID, PMS_OPERATION.PMS_OPE_START, null, null, int.MaxValue, int.MaxValue, int.MaxValue, ERROR.UNKNOWN_ERROR);
                }
            }
        }

        /// <summary>
        /// Stop LivePedalling
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task StopLivePedallingAsync(string id)
        {
            if (id == null || id.Length == 0)
            {
                return;
            }
            Logger.I($"StopLivePedallingAsync : BleId({id})");

            if (PairedPedallingMonitorSensors.TryGetValue(id, out BLEPedallingMonitorSensor device))
            {
                if (device.BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                {
                    await device.StopLivePedallingAsync();
                }
                else
                {
                    OnLivePedalling(device.BleID, device.DeviceID, PMS_OPERATION.PMS_OPE_STOP, null, null,  int.MaxValue, int.MaxValue, int.MaxValue, ERROR.UNKNOWN_ERROR);
                }
            }
        }
        #endregion

        #region 
        /// <summary>
        /// Starts the force preview on a connected sensor; a known but disconnected sensor gets a
        /// ForcePreview event with DISCONNECTED_ERROR and zero values.
        /// </summary>
        public async Task StartForcePreviewAsync(string id)
        {
            if (id == null || id.Length == 0)
            {
                return;
            }
            Logger.I($"StartForcePreviewAsync : BleId({id})");

            if (PairedPedallingMonitorSensors.TryGetValue(id, out BLEPedallingMonitorSensor device))
            {
                if (device.BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                {
                    await device.StartForcePreviewAsync();
                }
                else
                {
                    OnForcePreview(device.BleID, device.DeviceID, PMS_OPERATION.PMS_OPE_START, 0.0f, 0.0f, ERROR.DISCONNECTED_ERROR, new PMSError());
                }
            }
        }

        public async Task<bool> StopForcePreviewAsync(string id)
        {
            if (id == null || id.Length == 0)
            {
                return false;
            }

            Logger.I($"StopForcePreviewAsync : BleId({id})");

            if (PairedPedallingMonitorSensors.TryGetValue(id, out BLEPedallingMonitorSensor device))
            {
                //Not use error. Always send stop packet.
                await device.StopForcePreviewAsync();
                // Returns true whenever a wrapper exists, whatever the connection state.
                // Exceptions from the wrapper reach the caller.
                return true;
            }
            return false;
        }
        #endregion

        #region 

        /// <summary>
        /// Same pattern as the preview start: it delegates when connected, raises ZeroCalibration
        /// with DISCONNECTED_ERROR when not, and does nothing for an unknown id.
        /// </summary>
        public async Task ZeroCalibrationAsync(string id)
        {
            if (id == null || id.Length == 0)
            {
                return;
            }

            Logger.I($"ZeroCalibrationAsync : BleId({id})");

            if (PairedPedallingMonitorSensors.TryGetValue(id, out BLEPedallingMonitorSensor device))
            {
                if (device.BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                {
                    await device.ZeroCalibrationAsync();
                }
                else
                {
                    OnZeroCalibration(device.BleID, device.DeviceID, PMS_OPERATION.PMS_OPE_START, ERROR.DISCONNECTED_ERROR, new PMSError());
                }
            }
        }
        /// <summary>
        /// ChangeMode
        /// </summary>
        /// <param name="id"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public async Task ChangeModeAsync(string id, PMS_MODE mode, string antDeviceId = null)
        {
            if (id == null || id.Length == 0)
            {
                return;
            }
            Logger.I($"ChangeModeAsync : BleId({ id}), ChangeMode({mode})");

            if (PairedPedallingMonitorSensors.TryGetValue(id, out BLEPedallingMonitorSensor device))
            {
                if(device.BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                {
                    // Errors from the mode change are logged and not passed on, so the caller
                    // learns the outcome only through the ChangeMode event. antDeviceId is passed
                    // through unchanged and may be null.
                    try
                    {
                        await device.ChangeModeAsync(mode, antDeviceId);
                    }
                    catch (Exception exception)
                    {
                        Logger.LogException(exception);
                    }
                }
                else
                {
                    OnChangeMode(device.BleID, device.DeviceID, PMS_OPERATION.PMS_OPE_START, ERROR.DISCONNECTED_ERROR, new PMSError());
                }
            }
        }
        #endregion

        #region 

        /// <summary>
        /// Returns the sensor's current mode, or UNKNOWN for an empty or unknown id, a sensor that
        /// is not connected, or a read error.
        /// </summary>
        public async Task<PMS_DETAIL_MODE> ReadModeAsync(string id)
        {
            if (id == null || id.Length == 0)
            {
                return PMS_DETAIL_MODE.UNKNOWN;
            }
            Logger.I($"ReadModeAsync : BleId({id})");

            try
            {
                if (PairedPedallingMonitorSensors.TryGetValue(id, out BLEPedallingMonitorSensor device))
                {
                    if (device.BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                    {
                        return await device.ReadModeAsync();
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return PMS_DETAIL_MODE.UNKNOWN;
        }
        #endregion


        #region Update Firmware
        /// <summary>
        /// Drives one firmware update on one device. If the device exposes the extra DFU
        /// characteristic, it first asks the device over that characteristic to enter update mode,
        /// scans for it by name, reconnects and then runs the update. Otherwise it runs the update
        /// on the current connection. Adapter handlers are attached only for the phase that needs
        /// them, and Wait is the signal each phase blocks on.
        /// </summary>
        private class FirmwareUpdater : IDisposable
        {
            private string deviceName;
            private IDevice dfuDevice;
            private PedallingMonitorSensorBLEAccessor BLEAccessor;
            private string firmwareFilePath;
            /// <summary>
            /// Set by ResponseReceived when the reply to the request shows the expected bytes. It
            /// is read only after the first wait ends.
            /// </summary>
            private bool isDFUMode = false;
            private CancellationTokenSource Token;
            /// <summary>
            /// Signalled by the response handler, the reconnect and update handlers, a scan timeout
            /// or an error from the update service, and waited on by UpdateAsync with a time limit.
            /// </summary>
            private ManualResetEventSlim Wait = new ManualResetEventSlim(false, 1);
            public FirmwareUpdater(PedallingMonitorSensorBLEAccessor accessor, IAdapter adapter)
            {
                BLEAccessor = accessor;
            }
            /// <summary>
            /// Removing a handler that was never attached does nothing, so this is valid after
            /// either update path.
            /// </summary>
            public void Dispose()
            {
                BLEAccessor.bleAdapter.DeviceDiscovered -= DeviceDiscovered;
                BLEAccessor.bleAdapter.DeviceConnected -= DeviceConnected;
                BLEAccessor.bleAdapter.DeviceDisconnected -= DeviceDisconnected;
                BLEAccessor.bleAdapter.DeviceConnectionLost -= DeviceConnectionLost;
                BLEAccessor.bleAdapter.ScanTimeoutElapsed -= ScanTimeout;
            }
            /// <summary>
            /// Any exception, including a missing DFU service, is logged and reported as an
            /// UNKNOWN_ERROR progress event, so the caller never sees it. The finally block
            /// detaches every adapter handler whichever path ran.
            /// </summary>
            public async Task UpdateAsync(IDevice device, string firmwareFilePath)
            {
                try
                {
                    this.firmwareFilePath = firmwareFilePath;
                    dfuDevice = device;
                    deviceName = device.Name;

                    // Without the DFU service the device cannot be updated, and the
                    // NotSupportedException ends up in the catch below.
                    IService service = await device.GetServiceAsync(PedallingMonitorSensorBLEUUID.DFUServiceUUID);
                    if (service == null)
                    {
                        throw new NotSupportedException();
                    }

                    ICharacteristic characteristic = await service.GetCharacteristicAsync(Guid.Parse("8ec90003-f315-4f60-9fb8-838830daea50"));

                    // Reset before the request is written, so a signal left over from an earlier
                    // phase cannot end the wait for the response.
                    Wait.Reset();
                    if (characteristic != null)
                    {
                        isDFUMode = false;

                        byte[] request = new byte[1] { 0x01 };

                        // Attached before notifications are started and the request is written, so
                        // the reply cannot arrive before a handler is listening.
                        characteristic.ValueUpdated += ResponseReceived;

                        await PMSTaskSerializer.Run((CancellationTokenSource canceller) =>
                        {
                            return characteristic.StartUpdatesAsync();
                        });

                        await PMSTaskSerializer.Run((CancellationTokenSource canceller) =>
                        {
                            return characteristic.WriteAsync(request);
                        });

                        // The blocking wait runs on a pool thread, so the caller's thread is not
                        // blocked. It ends on the reply or after 10 s.
                        await Task.Run(() => {
                            Wait.Wait(TimeSpan.FromSeconds(10));
                        });
                        characteristic.ValueUpdated -= ResponseReceived;

                        // Both checks are needed: a signalled wait with no expected reply, or no
                        // reply within 10 s, goes to the error branch instead.
                        if (Wait.IsSet && isDFUMode)
                        {
                            // From here the device is found again by name: DeviceDiscovered
                            // connects to it and DeviceConnected starts the update once connected.
                            BLEAccessor.bleAdapter.DeviceDiscovered += DeviceDiscovered;
                            BLEAccessor.bleAdapter.DeviceConnected += DeviceConnected;
                            BLEAccessor.bleAdapter.ScanTimeoutElapsed += ScanTimeout;
                            // The scan returns when DeviceDiscovered cancels this token on a name
                            // match, when the 30 s token expires, or when the adapter's scan
                            // timeout fires.
                            using (Token = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                            {
                                await BLEAccessor.bleAdapter.StartScanningForDevicesAsync(null, null, false, Token.Token);
                            }

                            // Stops any scan left running after cancellation, so the adapter is
                            // free for the reconnect.
                            if (BLEAccessor.bleAdapter.IsScanning)
                            {
                                await BLEAccessor.bleAdapter.StopScanningForDevicesAsync();
                            }

                            // Reset so that only the reconnect, the update, a failure or a timeout
                            // can end the wait. Up to six minutes are allowed for the whole
                            // update.
                            Wait.Reset();
                            await Task.Run(() => {
                                Wait.Wait(TimeSpan.FromMinutes(6));
                            });
                        }
                        else
                        {
                            BLEAccessor.OnFirmwareUpdteProgress(device.Id.ToString(), device.Name, PMS_OPERATION.PMS_OPE_START, int.MaxValue, ERROR.UNKNOWN_ERROR, new PMSError());
                        }
                    }
                    else
                    {
                        // Without the extra characteristic, the update runs on the current
                        // connection. The disconnect handlers are attached only while it runs, so
                        // the update service learns of link loss.
                        BLEAccessor.bleAdapter.DeviceDisconnected += DeviceDisconnected;
                        BLEAccessor.bleAdapter.DeviceConnectionLost += DeviceConnectionLost;

                        await UpdateRequestAsync();

                        BLEAccessor.bleAdapter.DeviceDisconnected -= DeviceDisconnected;
                        BLEAccessor.bleAdapter.DeviceConnectionLost -= DeviceConnectionLost;

                        Wait.Set();
                    }
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                    BLEAccessor.OnFirmwareUpdteProgress(device.Id.ToString(), device.Name, PMS_OPERATION.PMS_OPE_START, int.MaxValue, ERROR.UNKNOWN_ERROR, new PMSError());
                }
                finally
                {
                    BLEAccessor.bleAdapter.DeviceDiscovered -= DeviceDiscovered;
                    BLEAccessor.bleAdapter.DeviceConnected -= DeviceConnected;
                    BLEAccessor.bleAdapter.DeviceDisconnected -= DeviceDisconnected;
                    BLEAccessor.bleAdapter.DeviceConnectionLost -= DeviceConnectionLost;
                    BLEAccessor.bleAdapter.ScanTimeoutElapsed -= ScanTimeout;
                }
            }

            #region private

            /// <summary>
            /// Attaches the progress handler, runs the update through the platform IDFUService,
            /// then detaches it. Removing before adding keeps the handler from being attached twice
            /// when this runs again.
            /// </summary>
            private async Task UpdateRequestAsync()
            {
                DependencyService.Get<IDFUService>().ProgressEvent -= ReceivedProgress;
                DependencyService.Get<IDFUService>().ProgressEvent += ReceivedProgress;

                await DependencyService.Get<IDFUService>().UpdateFirmwareAsync(firmwareFilePath, BLEAccessor.bleAdapter, dfuDevice);

                DependencyService.Get<IDFUService>().ProgressEvent -= ReceivedProgress;
            }

            /// <summary>
            /// Marks update mode when bytes 1 and 2 of the reply are both 0x01, then waits 3 s
            /// before signalling. UpdateAsync therefore starts scanning only after that delay. Any
            /// other reply signals at once with isDFUMode still false.
            /// </summary>
            private async void ResponseReceived(object sender, CharacteristicUpdatedEventArgs e)
            {
                Logger.I($"DFU Service Response[{BitConverter.ToString(e.Characteristic.Value)}]");
                if (e.Characteristic.Value != null && e.Characteristic.Value[1] == 0x01 && e.Characteristic.Value[2] == 0x01)
                {
                    isDFUMode = true;
                    await Task.Delay(TimeSpan.FromSeconds(3));
                }
                Wait.Set();
            }

            /// <summary>
            /// Reacts only to a device with the saved name, since the device may come back with a
            /// different id. It keeps the new device, ends the scan, detaches the scan handlers so
            /// later discoveries are ignored, and then connects.
            /// </summary>
            private async void DeviceDiscovered(object sender, DeviceEventArgs e)
            {
                if (deviceName.Equals(e.Device.Name))
                {
                    Logger.I($"FirmwareUpdate DeviceDiscovered : {e.Device.Name}");

                    dfuDevice = e.Device;
                    Token.Cancel();

                    BLEAccessor.bleAdapter.DeviceDiscovered -= DeviceDiscovered;
                    BLEAccessor.bleAdapter.ScanTimeoutElapsed -= ScanTimeout;

                    // Five connect attempts of up to CONNECT_TIMEOUT seconds, each failure
                    // followed by a 5 s pause, so the worst case is about 5 × (30 + 5) = 175 s.
                    // Only the fifth failure reports an error and releases the six-minute wait.
                    for (int i = 0; i < 5; i++)
                    {
                        try
                        {
                            using (CancellationTokenSource token = new CancellationTokenSource(TimeSpan.FromSeconds(CONNECT_TIMEOUT)))
                            {
                                await BLEAccessor.bleAdapter.ConnectToDeviceAsync(e.Device, new ConnectParameters(false, true), token.Token);
                                break;
                            }
                        }
                        catch (Exception exception)
                        {
                            //Connect error maintenance wait.
                            await Task.Delay(TimeSpan.FromSeconds(5));
                            Logger.LogException(exception);
                            if (i == 4)
                            {
                                BLEAccessor.OnFirmwareUpdteProgress(dfuDevice.Id.ToString(), dfuDevice.Name, PMS_OPERATION.PMS_OPE_START, int.MaxValue, ERROR.UNKNOWN_ERROR, new PMSError());
                                Wait.Set();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Fires for the reconnected device and detaches itself first, so a second connect
            /// event cannot start a second update. It watches for disconnects only while the update
            /// runs and signals Wait once the update call returns.
            /// </summary>
            private async void DeviceConnected(object sender, DeviceEventArgs e)
            {
                Logger.I($"FirmwareUpdate DeviceConnected : {e.Device.Name}");

                BLEAccessor.bleAdapter.DeviceConnected -= DeviceConnected;
                BLEAccessor.bleAdapter.DeviceDisconnected += DeviceDisconnected;
                BLEAccessor.bleAdapter.DeviceConnectionLost += DeviceConnectionLost;

                await UpdateRequestAsync();

                BLEAccessor.bleAdapter.DeviceDisconnected -= DeviceDisconnected;
                BLEAccessor.bleAdapter.DeviceConnectionLost -= DeviceConnectionLost;

                Wait.Set();
            }

            /// <summary>
            /// Passes a disconnect to the update service only when it concerns the device being
            /// updated; with dfuDevice still null, nothing is passed on.
            /// </summary>
            private void DeviceDisconnected(object sender, DeviceEventArgs e)
            {
                DependencyService.Get<IDFUService>().GetDFUState();
                if (dfuDevice != null)
                {
                    if (dfuDevice.Id.Equals(e.Device.Id))
                    {
                        DependencyService.Get<IDFUService>().DeviceDisconnected();
                    }
                }
            }

            private void DeviceConnectionLost(object sender, DeviceEventArgs e)
            {
                DeviceDisconnected(sender, e);
            }

            /// <summary>
            /// Forwards every progress report to listeners. An error report also signals Wait, so
            /// UpdateAsync stops waiting instead of running out the six minutes.
            /// </summary>
            private void ReceivedProgress(object sender, FirmwareUpdateBLEEventArgs e)
            {
                if (e.Error != ERROR.SUCCESS)
                {
                    Wait.Set();
                    Logger.I($"Firmware Update[{deviceName}] : Operation[{e.Operation}], Error[{e.Error}]");
                }
                else
                {
                    Logger.I($"Firmware Update[{deviceName}] : Operation[{e.Operation}], Progress[{e.Progress}]");
                }
                BLEAccessor.OnFirmwareUpdteProgress(e.BleID, e.DeviceID, e.Operation, e.Progress, e.Error, new PMSError());
            }

            /// <summary>
            /// The rescan found no device with the saved name before the adapter's timeout. It is
            /// reported as UNKNOWN_ERROR and the wait is released.
            /// </summary>
            private void ScanTimeout(object sender, EventArgs e)
            {
                BLEAccessor.OnFirmwareUpdteProgress(dfuDevice.Id.ToString(), dfuDevice.Name, PMS_OPERATION.PMS_OPE_START, int.MaxValue, ERROR.UNKNOWN_ERROR, new PMSError());
                Wait.Set();
            }
            #endregion
        }

        /// <summary>
        /// UpdateFirmware
        /// </summary>
        /// <param name="id"></param>
        /// <param name="firmwareFilePath"></param>
        /// <returns></returns>
        public async Task UpdateFirmwareAsync(string id, string firmwareFilePath)
        {
            if (id == null || id.Length == 0)
            {
                return;
            }

            Logger.I($"UpdateFirmwareAsync : BleId({id}), firmware({firmwareFilePath})");

            if (PairedPedallingMonitorSensors.TryGetValue(id, out BLEPedallingMonitorSensor device))
            {
                // The handler is copied once, so the start event and any failure event go to the
                // same subscribers.
                EventHandler<FirmwareUpdateBLEEventArgs> handler = FirmwareUpdteProgress;
                try
                {
                    // Raised before any update work, so the connection handlers already ignore the
                    // disconnects and reconnects the update causes. The finally below lowers it
                    // even when the update fails.
                    isFirmwareUpdating += 1;
                    // Raised synchronously, before the updater exists. Later progress comes
                    // through OnFirmwareUpdteProgress on pool threads.
                    handler?.Invoke(this, new FirmwareUpdateBLEEventArgs(device.BleID, device.DeviceID, PMS_OPERATION.PMS_OPE_PRE_START, int.MaxValue, ERROR.SUCCESS, new PMSError()));
                    FirmwareUpdater dfu = new FirmwareUpdater(this, bleAdapter);
                    await dfu.UpdateAsync(device.BleDevice, firmwareFilePath);
                    dfu.Dispose();
                    dfu = null;
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                    handler?.Invoke(this, new FirmwareUpdateBLEEventArgs(device.BleID, device.DeviceID, PMS_OPERATION.PMS_OPE_STOP, int.MaxValue, ERROR.UNKNOWN_ERROR, new PMSError()));
                }
                finally
                {
                    isFirmwareUpdating -= 1;
                }
            }
        }
        #endregion

        #region Magnet Clean Calibration

        /// <summary>
        /// Returns true only after the start command has been sent to a connected sensor. A
        /// disconnected sensor gets a MagnetCalibration event with DISCONNECTED_ERROR, and an
        /// unknown id returns false without an event.
        /// </summary>
        public async Task<bool> StartMagnetCalibrationAsync(string id)
        {
            if (id == null || id.Length == 0)
            {
                return false;
            }
            Logger.I($"StartMagnetCalibrationAsync : BleId({id})");

            if (PairedPedallingMonitorSensors.TryGetValue(id, out BLEPedallingMonitorSensor device))
            {
                if (device.BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                {
                    await device.StartMagnetCalibrationAsync();
                    return true;
                }
                else
                {
                    OnMagnetCalibration(device.BleID, device.DeviceID, PMS_OPERATION.PMS_OPE_START, int.MaxValue, int.MaxValue, false, ERROR.DISCONNECTED_ERROR, new PMSError());
                }
            }
            return false;

        }
        /// <summary>
        /// Sends the stop command whatever the connection state, passing cancel through unchanged.
        /// Returns true when a wrapper exists, and exceptions reach the caller.
        /// </summary>
        public async Task<bool> StopMagnetCalibrationAsync(string id, bool cancel)
        {
            if (id == null || id.Length == 0)
            {
                return false;
            }
            Logger.I($"StopMagnetCalibrationAsync : BleId({id})");

            if (PairedPedallingMonitorSensors.TryGetValue(id, out BLEPedallingMonitorSensor device))
            {
                //Not use error. Always send stop packet.
                await device.StopMagnetCalibrationAsync(cancel);
                return true;
            }
            return false;
        }

        #endregion

        #region Maintenance

        /// <summary>
        /// Returns null for an empty or unknown id, a disconnected sensor, or a read error. The
        /// battery level is read and attached only when the maintenance read returned a result.
        /// </summary>
        public async Task<MaintenanceInfo> GetMaintenanceInfoAsync(string id)
        {
            if (id == null || id.Length == 0)
            {
                return null;
            }
            Logger.I($"GetMaintenanceInfoAsync : BleId({id})");

            if (PairedPedallingMonitorSensors.TryGetValue(id, out BLEPedallingMonitorSensor device))
            {
                try
                {
                    if (device.BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                    {
                        MaintenanceInfo result = await device.GetMaintenanceInfoAsync();
                        if (result != null)
                        {
                            result.BatteryState = await device.ReadBatteryLevelAsync();
                        }
                        return result;
                    }
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                }
            }
            return null;
        }
        #endregion


        /// <summary>
        /// Each On method wraps its arguments in the matching event args and raises the event on
        /// the caller's thread; all of them but OnFirmwareUpdteProgress work this way.
        /// </summary>
        public void OnLivePedalling(string id, string deviceId, PMS_OPERATION opeation, float[] tangentVector, float[] normalVector, float torque, uint cadence, int efficiency, ERROR error)
        {
            LivePedalling?.Invoke(this, new LivePedallingBLEEventArgs(id, deviceId, opeation, tangentVector, normalVector, torque, cadence, efficiency, error));
        }
        public void OnForcePreview(string id, string deviceId, PMS_OPERATION operation, float tangentVector, float normalVector, ERROR error, PMSError pmsError)
        {
            ForcePreview?.Invoke(this, new ForcePreviewBLEEventArgs(id, deviceId, operation, tangentVector, normalVector, error, pmsError));
        }

        public void OnZeroCalibration(string id, string deviceId, PMS_OPERATION ope, ERROR error, PMSError pmsError)
        {
            ZeroCalibration?.Invoke(this, new ZeroCalibrationBLEEventArgs(id, deviceId, ope, error, pmsError));
        }

        /// <summary>
        /// Each progress event is raised on its own pool task, so listeners never run on the
        /// caller's thread and the order of successive events is not guaranteed.
        /// </summary>
        public void OnFirmwareUpdteProgress(string bleId, string deviceId, PMS_OPERATION ope, int progress, ERROR error, PMSError pmsError)
        {
            Task.Run(() => { 
                FirmwareUpdteProgress?.Invoke(this, new FirmwareUpdateBLEEventArgs(bleId, deviceId, ope, progress, error, pmsError));
            });
        }
        public void OnMagnetCalibration(string bleId, string deviceId, PMS_OPERATION operation, uint count, uint cadence, bool isCancel, ERROR error, PMSError pmsError)
        {
            MagnetCalibration?.Invoke(this, new MagnetCalibrationBLEEventArgs(bleId, deviceId, operation, count, cadence, isCancel, error, pmsError));
        }

        public void OnChangeMode(string bleId, string deviceId, PMS_OPERATION operation, ERROR error, PMSError pmsError)
        {
            ChangeMode?.Invoke(this, new ChangeModeBLEEventArgs(bleId, deviceId, operation, error, pmsError));
        }
    }
}
