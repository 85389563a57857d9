/*
 * Represents one cycle computer as a cached table row (Value) plus helper objects for
 * notifications and the config session, all addressed by BleID. The constructor subscribes to the
 * shared BLE accessor's Connected and Disconnected events, and each handler ignores events for
 * other devices. On connect, the handler runs approval and protocol/interface checks, registers
 * the device in the cache DB, retargets the helpers and restarts the config session.
 * SyncWithCycleComputerAsync then reconciles configs between the app DB and the device, while
 * CopyFromAsync and ReflectDBDataToCycom push another CycleComputer's configs and sensors onto
 * this device. The bulk read and sync passes are serialised by a one-slot semaphore taken through
 * UsingSemaphore.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.CycleComputer.Config.Device;
using DeviceApp.Model.ServiceProvider;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.FirmwareUpdate;
using DeviceApp.Model.CycleComputer.Config.Partner;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Model.CycleComputer.Config.WiFi;
using DeviceApp.Model.CycleComputer.Config.Log;
using DeviceApp.Model.CycleComputer.Config.Map;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Model.DataProvider;
using DeviceApp.Model.DeviceApp;
using static DeviceApp.View.FirmwareVersionChecker;
using DeviceApp.Properties;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using CacheDataProvider.Table;
using CacheDataProvider;
using System.IO;
using DeviceApp.Model.DataField;
using Plugin.Connectivity;
using Xamarin.Forms;
using System.Collections.Generic;

namespace DeviceApp.Model.CycleComputer
{
    /// <summary>
    /// Instances built from a table subscribe to the shared accessor's events and must be disposed
    /// to unsubscribe. The parameterless constructor sets neither Value nor the helpers, so members
    /// that read them throw NullReferenceException on such an instance.
    /// </summary>
    public class CycleComputer : Common.IBLEObject, IDisposable
    {
        /// <summary>
        /// Raised with the outcome of a connection attempt. It carries SUCCESS after the full
        /// handshake in CycleComputer_Connected, or an error from the BLE layer, the interface
        /// checks, DB registration, or a false result from ConnectAsync.
        /// </summary>
        public event EventHandler<CycleComputerEventArgs> ConnectedEvent;
        /// <summary>
        /// Raised with CONNECTED after a successful handshake and with DISCONNECTED on a BLE
        /// disconnect. ConnectAsync also raises it with DISCONNECTED_ERROR when it catches an
        /// exception.
        /// </summary>
        public event EventHandler<CycleComputerEventArgs> ChangeConnectionStateEvent;
        /// <summary>
        /// Marks the start and end of a sync pass, both in SyncWithCycleComputerAsync and in
        /// ReflectDBDataToCycom.
        /// </summary>
        public event EventHandler<CycleComputerSyncEventArgs> SyncEvent;
        public enum Sync { Start, End }

        /// <summary>
        /// One slot, taken only through UsingSemaphore. Dispose disposes it, and UsingSemaphore
        /// then returns default instead of running its callback.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Started at the end of a successful sync or reflect and stopped in the disconnect
        /// handler.
        /// </summary>
        private HeartBeatNotification heartBeatNotification;    // Near connection notification
        /// <summary>
        /// The config session. Its IsConfiguring flag decides whether sync passes bracket their
        /// writes with WriteCurrentSettingStatusAsync, and whether a disconnect stamps
        /// LatestConnectionDateTime.
        /// </summary>
        private CycleComputerSettings cycleComputerSettings;    // Save data locally

        /// <summary>
        /// Starts as a copy of the constructor's table. The connect handler replaces the whole
        /// object with the DB row stored under the device name, when such a row exists.
        /// </summary>
        public CacheDataProvider.Table.CycleComputerTable Value { get; private set; }
        public int ID { get { return Value.ID; } }
        public string BleID { get { return Value.BleID; } }
        public string DeviceID { get { return Value.DeviceID; } }

        /// <summary>
        /// Display form of the device id, for example "ID " followed by the DeviceID.
        /// </summary>
        public string DeviceIDWithHeader { get { return "ID " + DeviceID; } }

        public LogDownUploader LogDownUploader { get; private set; }
        public BatteryStatusNotification BatteryStatusNotification { get; private set; }
        public LocationNotification LocationNotification { get; private set; }

        /// <summary>
        /// Runtime link state, set true only at the end of a successful connect handshake and false
        /// in the disconnect handler. IsConnect below is the stored user setting; when it is false,
        /// the connect handler disconnects at once.
        /// </summary>
        public bool IsConnected { get; private set; } = false;
        public bool IsConnect { get { return Value.IsConnect; } }
        public DateTime LatestConnectionDateTime { get { return Value.LatestConnectionDateTime; } }

        /// <summary>
        /// True for the whole of DisconnectAsync. ConnectAsync waits for it to clear before it
        /// starts a new connection.
        /// </summary>
        private bool IsDisconnecting { get; set; } = false;

        public bool IsConnecting { get; set; } = false;

        /// <summary>
        /// Re-entry guard for ReflectDBDataToCycom. A second call made while one is running returns
        /// true without doing anything.
        /// </summary>
        private bool IsReflecting = false;

        /// <summary>
        /// Fetched once, when the field is initialised. Other members call
        /// CycleComputerAccessor.GetBLEAccessor() each time they need the accessor.
        /// </summary>
        BLE.CycleComputer.ICycleComputerBLEAccessor bleAccessor = CycleComputerAccessor.GetBLEAccessor();

        public CycleComputer() { }
        /// <summary>
        /// Subscribes to the accessor events before it creates the helpers. Each helper gets the
        /// BleID and ID as they are now; the connect handler later re-assigns BleID and ID to them,
        /// because the DB row can replace Value.
        /// </summary>
        public CycleComputer(CacheDataProvider.Table.CycleComputerTable obj)
        {
            Value = new CacheDataProvider.Table.CycleComputerTable(obj);

            RegisterEvent();

            BatteryStatusNotification = new BatteryStatusNotification(BleID);
            LogDownUploader = new LogDownUploader(Value.ID, BleID, DeviceID);
            heartBeatNotification = new HeartBeatNotification(BleID);
            cycleComputerSettings = new CycleComputerSettings(BleID);
            LocationNotification = new LocationNotification(Value.ID, BleID);
        }

        /// <summary>
        /// Builds a fresh table holding only DeviceID and BleID, so ID keeps the table's default
        /// until the connect handler reads the registered row back from the DB.
        /// </summary>
        public CycleComputer(string deviceId, string bleId) :
            this(new CacheDataProvider.Table.CycleComputerTable()
            {
                DeviceID = deviceId,
                BleID = bleId,
            })
        { }

        public BLE_OBJECT_TYPE Type => BLE_OBJECT_TYPE.CYCLE_COMPUTER;

        /// <summary>
        /// Read/write alias of Value.DeviceID, exposed through IBLEObject.
        /// </summary>
        public string DeviceIdentifier
        {
            get
            {
                return Value.DeviceID;
            }
            set
            {
                Value.DeviceID = value;
            }
        }

        /// <summary>
        /// Asks the accessor for the live state. This can differ from IsConnected, which changes
        /// only when the handlers run.
        /// </summary>
        public DEVICE_STATUS GetConnectionStatus()
        {
            return CycleComputerAccessor.GetBLEAccessor().GetConnectionState(BleID);
        }

        /// <summary>
        /// The accessor raises these events for every device, so each handler first compares the
        /// event Id with BleID.
        /// </summary>
        void RegisterEvent()
        {
            CycleComputerAccessor.GetBLEAccessor().Connected += CycleComputer_Connected;
            CycleComputerAccessor.GetBLEAccessor().Disconnected += CycleComputer_Disconnected;
        }

        /// <summary>
        /// After this call, UsingSemaphore returns default(T) instead of running its callback,
        /// because the disposed semaphore throws ObjectDisposedException, which it catches.
        /// </summary>
        public void Dispose()
        {
            CycleComputerAccessor.GetBLEAccessor().Connected -= CycleComputer_Connected;
            CycleComputerAccessor.GetBLEAccessor().Disconnected -= CycleComputer_Disconnected;

            semaphore.Dispose();
        }

        /// <summary>
        /// Only starts the BLE connection and returns the accessor's result. Approval, checks and
        /// registration happen later in CycleComputer_Connected when the accessor raises Connected.
        /// A call made while DisconnectAsync is running waits for it first.
        /// </summary>
        public async Task<bool> ConnectAsync()
        {
            try
            {
                IsConnecting = true;
                using (ManualResetEventSlim manualResetEvent = new ManualResetEventSlim(false, 1))
                {
                    // Polls IsDisconnecting every 100 ms on the thread pool. There is no timeout,
                    // so a disconnect that never completes holds this connect back for as long as
                    // it runs.
                    await Task.Run(async () =>
                    {
                        while (IsDisconnecting)
                        {
                            await Task.Delay(100);
                        }
                        manualResetEvent.Set();
                    });
                    manualResetEvent.Wait();
                }

                bool result = await CycleComputerAccessor.GetBLEAccessor().ConnectAsync(BleID);

                if (!result)
                {
                    // A false result from the accessor is reported through ConnectedEvent. An
                    // exception is reported through ChangeConnectionStateEvent in the catch block
                    // below.
                    ConnectedEvent?.Invoke(this, new CycleComputerEventArgs(this, ERROR.DISCONNECTED_ERROR));
                }

                return result;
            }
            catch (Exception e)
            {
                // Logs the exception and returns false instead of throwing. Subscribers see
                // DISCONNECTED_ERROR on the state event, not on ConnectedEvent.
                Logger.LogException(e);
                ChangeConnectionStateEvent?.Invoke(this, new CycleComputerEventArgs(this, ERROR.DISCONNECTED_ERROR));
                return false;
            }
            finally
            {
                // Cleared on every path, including when an exception is caught.
                IsConnecting = false;
            }
        }

        /// <summary>
        /// Pauses the config session before it drops the link. Exceptions from either step reach
        /// the caller, but the finally block still clears IsDisconnecting so that a waiting
        /// ConnectAsync can go on.
        /// </summary>
        public async Task<bool> DisconnectAsync()
        {
            try
            {
                IsDisconnecting = true;
                await cycleComputerSettings.PauseConfigAsync();
                return await CycleComputerAccessor.GetBLEAccessor().DisconnectAsync(BleID);
            }
            finally
            {
                IsDisconnecting = false;
            }
        }


        /// <summary>
        /// Connect handshake, run as an async void event handler. In order, it filters on BleID,
        /// handles a BLE error, honours the IsConnect setting, requests approval, checks the
        /// protocol and interface, registers the device in the DB, retargets the helpers and, on
        /// the first connect only, restarts the config session and raises the success events.
        /// </summary>
        private async void CycleComputer_Connected(object sender, CycleComputerBLEEventArgs e)
        {
            if (!e.Id.Equals(BleID))
            {
                return;
            }

            // A BLE-level failure is reported before the disconnect is requested, so subscribers
            // get the original error code.
            if (e.Error != ERROR.SUCCESS)
            {
                RaiseConnectedEvent(e.Error);
                await DisconnectAsync();
                return;
            }

            // The user has turned the connection off. The handler disconnects without raising
            // ConnectedEvent, so no error is reported for this case.
            if (!Value.IsConnect)   // Disconnect setting value, dissconnect CA600
            {
                await DisconnectAsync();
                return;
            }

            Logger.I($"[{e.Name}:{e.Id}] Cycle Computer connected");

            // check approval
            bool isApproved = await SendApproveRequest();

            // The device counts as a reconnect when a DB row already exists under the advertised
            // name (e.Name, not BleID). The interface check receives this flag.
            bool isReconnect = DataProviderAccessor.GetCacheDataProvider().GetCycleComputer(e.Name) != null;

            // check characteristics and raise dialog
            (ERROR error, ProtocolVersionData versionData) = await CheckBLEIFAndShowPopup(isApproved, isReconnect);
            // Messages are shown before the result is judged. AVAILABLE_UPDATE is therefore shown
            // to the user while the connection still goes ahead.
            await App.ShowMessageForEachErrorAsync(error);
            
            // AVAILABLE_UPDATE is treated like SUCCESS. Every other code is reported and then
            // followed by a disconnect.
            if (error != ERROR.SUCCESS && error != ERROR.AVAILABLE_UPDATE)
            {
                RaiseConnectedEvent(error);
                await DisconnectAsync();
                return;
            }

            // When a row is stored under the name, it replaces Value as a whole, so values held
            // only in the old in-memory object are dropped.
            CacheDataProvider.Table.CycleComputerTable cTable = DataProviderAccessor.GetCacheDataProvider().GetCycleComputer(e.Name);
            if (cTable != null)
            {
                Value = cTable;
            }

            // versionData is non-null here, because CheckBLEIFAndShowPopup returns data only with
            // SUCCESS or AVAILABLE_UPDATE, the two codes that get this far.
            Value.BleID = e.Id.ToString();
            Value.DeleteFlag = false;
            Value.ProtocolVersion = versionData.ProtocolVersion;
            Value.DBVersion = versionData.DBVersion;

            // When the write succeeds, the row is read back by name up to 10 times, sleeping 100
            // ms between tries and blocking the thread, which is about 1 s in all, to learn the
            // DB-assigned CycleComputerID. When the write fails, this block is skipped and ID, the
            // helpers and the app list stay as they were.
            if (DataProviderAccessor.GetCacheDataProvider().RegisterCycleComputerConfig(Value))
            {
                CacheDataProvider.Table.CycleComputerTable registeredCycloshpere = null;
                for (int loop = 0; loop < 10; loop++)
                {
                    registeredCycloshpere = DataProviderAccessor.GetCacheDataProvider().GetCycleComputer(e.Name);
                    if (registeredCycloshpere != null)
                    {
                        break;
                    }
                    Thread.Sleep(100);
                }

                // The row never appeared within the retries, so the device is reported as DB_ERROR
                // and disconnected.
                if (registeredCycloshpere == null)
                {
                    RaiseConnectedEvent(ERROR.DB_ERROR);
                    await DisconnectAsync();
                    return;
                }
                // LogDownUploader and LocationNotification were built with the old ID, so they
                // receive the registered one here. The device is then added to the app's list and
                // made the current cycle computer.
                Value.ID = registeredCycloshpere.CycleComputerID;
                LogDownUploader.Value.CycleComputerID = Value.ID;
                LocationNotification.CycomID = Value.ID;
                App.GetCycleComputerAccessor().Add(this);
                await App.GetCycleComputerAccessor().SwitchCurrentCycleComputerAsync(this, true);
            }

            // The helpers were constructed with the BleID from before the connection. Value.BleID
            // may have changed when the DB row replaced Value, so all five are pointed at the
            // current one.
            BatteryStatusNotification.BleID = BleID;
            LogDownUploader.BleID = BleID;
            heartBeatNotification.BleID = BleID;
            cycleComputerSettings.BleID = BleID;
            LocationNotification.BleID = BleID;

            // A repeated Connected event for a link that is already up skips the session restart
            // and the success events.
            if (!IsConnected)
            {
                IsConnected = true;

                // The time zone comes from a SystemConfig3 built from the ID as it is now, after
                // registration has set it.
                await cycleComputerSettings.ReStartConfigAsync(CreateSystemConfig3().Value.TimeZone);
                RaiseConnectedEvent(ERROR.SUCCESS);
                ChangeConnectionStateEvent?.Invoke(this, new CycleComputerEventArgs(this, DEVICE_STATUS.CONNECTED, ERROR.SUCCESS));
                DebugModeUtility.WriteILog($"Connect CycleComputer : DeviceID[{DeviceID}] BLEID[{BleID}]");
            }
        }

        /// <summary>
        /// Reads the status and the protocol version, and either read may return null. When
        /// approval failed, the result is always an error: SERVICE_NOT_FOUND for missing, invalid
        /// or mismatched data, and otherwise DISCONNECTED_ERROR. When approval succeeded, the
        /// result is SERVICE_NOT_FOUND, AVAILABLE_UPDATE or SUCCESS. No popup is shown here; the
        /// caller shows the messages.
        /// </summary>
        private async Task<(ERROR error, ProtocolVersionData versionData)> CheckBLEIFAndShowPopup(bool isApproved, bool isReconnect)
        {
            StatusData statusData = await ReadDeviceStatusAsync();
            ProtocolVersionData protocolVersioonData = await GetProtocolVersionAsync();

            if (!isApproved)
            {
                DebugModeUtility.WriteWLog("Fail to approval.");
                if (statusData == null)
                {
                    DebugModeUtility.WriteDLog("Incorrect BLE-IF : Status data is null.");
                    return (ERROR.SERVICE_NOT_FOUND, null);
                }

                // For firmware older than V_20190625_03, the protocol version is derived from the
                // system version string instead of being taken from the value read.
                if (CycleComputerUtility.FirmwareVersionChecker.IsOlder(statusData.SystemVersion, CA600Version.V_20190625_03))
                {
                    protocolVersioonData = CycleComputerUtility.ProtocolVersionChecker.GetProtocolVersionOfOldCA600(statusData.SystemVersion);
                }

                if (protocolVersioonData == null)
                {
                    DebugModeUtility.WriteDLog("Incorrect BLE-IF : Protocol data is null.");
                    return (ERROR.SERVICE_NOT_FOUND, null);
                }
                // CA600を認可する操作に失敗した場合、FWバージョンチェックを行う

                if (protocolVersioonData != null || CycleComputerUtility.FirmwareVersionChecker.IsValidFirmware(statusData?.SystemVersion ?? string.Empty))
                {
                    // An invalid protocol version or a mismatched characteristic layout gives
                    // SERVICE_NOT_FOUND. Passing both checks still ends in DISCONNECTED_ERROR
                    // below, because approval failed.
                    if (!CycleComputerUtility.ProtocolVersionChecker.IsValidProtocolVersion(protocolVersioonData?.ProtocolVersion ?? string.Empty))
                    {
                        DebugModeUtility.WriteDLog("Incorrect BLE-IF : Protocol version is invalid.");
                        return (ERROR.SERVICE_NOT_FOUND, null);
                    }

                    if (!CycleComputerUtility.BLEInterfaceChecker.IsMatchBLEIF(this, protocolVersioonData, isReconnect))
                    {
                        DebugModeUtility.WriteDLog("Incorrect BLE-IF : Characteristic count is wrong.");
                        return (ERROR.SERVICE_NOT_FOUND, null);
                    }
                }
                // The interface looked valid, so the failure is put down to approval and reported
                // as a connection error rather than as a wrong device.
                return (ERROR.DISCONNECTED_ERROR, null);
            }

            DebugModeUtility.WriteILog("Success to approval.");
            // On this path a null status is tolerated, and the protocol version read from the
            // device is used as it is.
            if (statusData != null && CycleComputerUtility.FirmwareVersionChecker.IsOlder(statusData.SystemVersion, CA600Version.V_20190625_03))
            {
                protocolVersioonData = CycleComputerUtility.ProtocolVersionChecker.GetProtocolVersionOfOldCA600(statusData.SystemVersion);
            }

            // A null protocol read becomes an empty string, which goes into the validity check.
            if (!CycleComputerUtility.ProtocolVersionChecker.IsValidProtocolVersion(protocolVersioonData?.ProtocolVersion ?? string.Empty))
            {
                DebugModeUtility.WriteDLog($"Incorrect BLE-IF : Protocol version is invalid. [{protocolVersioonData?.ProtocolVersion}]");
                return (ERROR.SERVICE_NOT_FOUND, null);
            }

            if (!CycleComputerUtility.BLEInterfaceChecker.IsMatchBLEIF(this, protocolVersioonData, isReconnect))
            {
                DebugModeUtility.WriteDLog("Incorrect BLE-IF : Characteristic count is wrong.");
                return (ERROR.SERVICE_NOT_FOUND, null);
            }

            // A device protocol version above the app's LatestProtocolVersion gives
            // AVAILABLE_UPDATE, but the data is still returned so that the connection can go on.
            // The order is string order, which matches numeric order only for strings of the same
            // length; for example, "9" sorts after "10".
            if (string.Compare(protocolVersioonData.ProtocolVersion, ProtocolVersionProperties.LatestProtocolVersion) > 0)
            {
                return (ERROR.AVAILABLE_UPDATE, protocolVersioonData);
            }

            DebugModeUtility.WriteDLog($"Correct BLE-IF.");
            return (ERROR.SUCCESS, protocolVersioonData);
        }

        private void RaiseConnectedEvent(ERROR error)
        {
            ConnectedEvent?.Invoke(this, new CycleComputerEventArgs(this, error));
        }

        /// <summary>
        /// Filters on BleID, marks the link down, raises the state event, then stops the heartbeat,
        /// log, battery and location notifications, one after another.
        /// </summary>
        private async void CycleComputer_Disconnected(object sender, CycleComputerBLEEventArgs e)
        {
            if (!e.Id.Equals(BleID))
            {
                return;
            }
            IsConnected = false;

            Logger.I($"[{e.Name}:{e.Id}] Cycle Computer disconnected");

            ChangeConnectionStateEvent?.Invoke(this, new CycleComputerEventArgs(this, DEVICE_STATUS.DISCONNECTED, ERROR.SUCCESS));

            await heartBeatNotification.StopHeartBeatObserver();
            await LogDownUploader.StopUnUploadLogNotificationAsync();
            await BatteryStatusNotification.StopBatteryNotificationAsync();
            await LocationNotification.StopLocationNotificationAsync();

            // Only an open config session stamps the date here. UpdateFinishedSettingDateTime also
            // skips devices that are uninitialised or flagged as deleted.
            if (cycleComputerSettings.IsConfiguring)
            {
                UpdateFinishedSettingDateTime();
            }

            DebugModeUtility.WriteILog($"Disconnect CycleComputer : DeviceID[{DeviceID}] BLEID[{BleID}]");
        }

        /// <summary>
        /// Sets LatestConnectionDateTime to UTC now and persists it. The next date-based sync uses
        /// that value as its reference time. The row is logged on a DB failure, and the in-memory
        /// value keeps the new time.
        /// </summary>
        private void UpdateFinishedSettingDateTime()
        {
            if (Value.IsInitialized && !Value.DeleteFlag)
            {
                Value.LatestConnectionDateTime = DateTime.UtcNow;
                if (DataProviderAccessor.GetCacheDataProvider().RegisterCycleComputerConfig(Value))
                {
                    DebugModeUtility.WriteILog($"Update setting date time [{Value.LatestConnectionDateTime.ToLocalTime()}]");
                }
                else
                {
                    Logger.E(Value);
                }
            }
        }

        /// <summary>
        /// Uses the firmware version stored during the last sync or reflect.
        /// </summary>
        public FirmwareUpdateConfig CreateFirmwareUpdateConfig()
        {
            return new FirmwareUpdateConfig(BleID, Value.FirmwareVersion);
        }

        /// <summary>
        /// Each Create method builds a new object from ID and BleID as they are at that moment. An
        /// object made before registration keeps the old ID.
        /// </summary>
        public AllBikesConfig CreateAllBikesConfig()
        {
            return new AllBikesConfig(this.ID, BleID);
        }

        /// <summary>
        /// Goes through a fresh AllBikesConfig, so the bike chosen is that config's CurrentBikeID.
        /// </summary>
        public Bike CreateCurrentBike()
        {
            return CreateAllBikesConfig().CreateCurrentBike();
        }

        public IncomingNotification CreateIncomingNotification()
        {
            return new IncomingNotification(this.ID, BleID);
        }

        public PageSetConfig CretePageSetConfig()
        {
            return new PageSetConfig(this.ID, this.DeviceID, BleID);
        }

        public LivePartners CreateLivePartners()
        {
            return new LivePartners(this.ID, BleID);
        }

        public PartnerConfig CreatePartnerConfig()
        {
            return new PartnerConfig(this.ID, BleID);
        }

        /// <summary>
        /// Built from ID alone, without the BleID, as are the Strava, TrainingPeaks, RideWithGPS
        /// and wind objects below.
        /// </summary>
        public AGPSConfig CreateAGPSConfig()
        {
            return new AGPSConfig(this.ID);
        }

        public AverageConfig CreateAverageConfig()
        {
            return new AverageConfig(this.ID, BleID);
        }

        public CourseConfig CreateCourseConfig()
        {
            return new CourseConfig(this.ID, BleID);
        }

        public SyvoTorSyncConfig CreateSyvoTorSyncConfig()
        {
            return new SyvoTorSyncConfig(this.ID, BleID);
        }

        public DeviceConfig CreateDeviceConfig()
        {
            return new DeviceConfig(this.ID, BleID);
        }

        public LiveSegmentConfig CreateLiveSegmentConfig()
        {
            return new LiveSegmentConfig(this.ID, BleID);
        }

        public LogConfig CreateLogConfig()
        {
            return new LogConfig(this.ID, BleID);
        }

        public MMPConfig CreateMMPConfig()
        {
            return new MMPConfig(this.ID, BleID);
        }

        public RiderConfig CreateRiderConfig()
        {
            return new RiderConfig(this.ID, BleID);
        }

        public TrainingAlertConfig CreateTrainingAlertConfig()
        {
            return new TrainingAlertConfig(this.ID, BleID);
        }

        public TrainingConfig CreateTrainingConfig()
        {
            return new TrainingConfig(this.ID, BleID);
        }

        public SystemConfig1 CreateSystemConfig1()
        {
            return new SystemConfig1(this.ID, BleID);
        }

        public SystemConfig2 CreateSystemConfig2()
        {
            return new SystemConfig2(this.ID, BleID);
        }

        public SystemConfig3 CreateSystemConfig3()
        {
            return new SystemConfig3(this.ID, BleID);
        }

        public BLEChannelConfig CreateBLEChannelConfig()
        {
            return new BLEChannelConfig(this.ID, BleID);
        }

        public WifiConfig CreateWifiConfig()
        {
            return new WifiConfig(this.ID, BleID);
        }

        public WifiAccessPoints CreateWifiAccessPoints()
        {
            return new WifiAccessPoints(this.ID, BleID);
        }

        public DownloadedMaps CreateDownloadedMaps()
        {
            return new DownloadedMaps(this.ID, BleID);
        }

        /// <summary>
        /// Maps 18 config kinds to new syncable objects and returns null for any other value, NONE
        /// included. Code that enumerates every enum value drops the nulls, so only these 18 kinds
        /// are read, synced or copied at device level.
        /// </summary>
        public ISyncable GenerateSyncalbe(CYCLE_COMPUTER_CONFIGS configs)
        {
            switch (configs)
            {
                case CYCLE_COMPUTER_CONFIGS.INCOMING: return CreateIncomingNotification();
                case CYCLE_COMPUTER_CONFIGS.SYSTEM1: return CreateSystemConfig1();
                case CYCLE_COMPUTER_CONFIGS.SYSTEM2: return CreateSystemConfig2();
                case CYCLE_COMPUTER_CONFIGS.SYSTEM3: return CreateSystemConfig3();
                case CYCLE_COMPUTER_CONFIGS.COURSE_CONFIG: return CreateCourseConfig();
                case CYCLE_COMPUTER_CONFIGS.TRAINING_CONFIG: return CreateTrainingConfig();
                case CYCLE_COMPUTER_CONFIGS.PAGESET_CONFIG: return CretePageSetConfig();
                case CYCLE_COMPUTER_CONFIGS.PARTNER: return CreatePartnerConfig();
                case CYCLE_COMPUTER_CONFIGS.TRAINING_ALERT: return CreateTrainingAlertConfig();
                case CYCLE_COMPUTER_CONFIGS.CYCLO_SPHERE_SYNC: return CreateSyvoTorSyncConfig();
                case CYCLE_COMPUTER_CONFIGS.DEVICE: return CreateDeviceConfig();
                case CYCLE_COMPUTER_CONFIGS.LOG: return CreateLogConfig();
                case CYCLE_COMPUTER_CONFIGS.RIDER: return CreateRiderConfig();
                case CYCLE_COMPUTER_CONFIGS.LIVE_SEGMENT: return CreateLiveSegmentConfig();
                case CYCLE_COMPUTER_CONFIGS.MMP: return CreateMMPConfig();
                case CYCLE_COMPUTER_CONFIGS.AVERAGE: return CreateAverageConfig();
                case CYCLE_COMPUTER_CONFIGS.WIFI_CONFIG: return CreateWifiConfig();
                case CYCLE_COMPUTER_CONFIGS.BLE_CHANNEL: return CreateBLEChannelConfig();
                default: return null;
            }
        }

        public RideWIthGPSConfig CreateRideWIthGPSConfig()
        {
            return new RideWIthGPSConfig(this.ID);
        }

        public StravaConfig CreateStravaConfig()
        {
            return new StravaConfig(this.ID);
        }

        public TrainingPeaksConfig CreateTrainingPeaksConfig()
        {
            return new TrainingPeaksConfig(this.ID);
        }

        public WindInformation CreateWindInformation()
        {
            return new WindInformation(this.ID);
        }

        public GpsInformationConfig CreateGpsInformationConfig()
        {
            return new GpsInformationConfig(this.ID, BleID);
        }

        public AvailableMapSize CreateAvailableMapSize()
        {
            return new AvailableMapSize(this.ID, this.BleID);
        }

        public AGPSTransferDateTimeConfig CreateAGPSTransferDateTimeConfig()
        {
            return new AGPSTransferDateTimeConfig(this.ID, BleID);
        }

        /// <summary>
        /// Main sync after a connect. It returns DISCONNECTED_ERROR when the link is down. If the
        /// app row is initialised, it runs a date-based two-way sync. If only the device is
        /// initialised, it reads everything from the device. If neither is, it writes defaults.
        /// Afterwards it stores the firmware version, persists the row, starts the heartbeat and
        /// stamps the date. A null status read throws on first use, and the catch turns that into
        /// UNKNOWN_ERROR.
        /// </summary>
        public async Task<ERROR> SyncWithCycleComputerAsync()
        {
            try
            {
                if (!IsConnected)
                {
                    return ERROR.DISCONNECTED_ERROR;
                }

                StatusData statusData = await ReadDeviceStatusAsync();
                DateTime start = DateTime.UtcNow;

                if (Value.IsInitialized == true)
                {
                    DebugModeUtility.WriteILog($"Start synchronize. ContApp[{Value.LastConfiguredDateTimeOfAllConfigs.ToLocalTime()}] CA600[{statusData.SystemLastUpdateDate.ToLocalTime()}] Sync[{LatestConnectionDateTime.ToLocalTime()}]");

                    RaiseSyncEvent(statusData.IsInitialized, Sync.Start);

                    // The device is flagged as being configured, with the time zone, for the
                    // length of the sync. This is skipped while a user config session is open.
                    if (!cycleComputerSettings.IsConfiguring)
                    {
                        await CycleComputerAccessor.GetBLEAccessor().WriteCurrentSettingStatusAsync(BleID, true, CreateSystemConfig3().Value.TimeZone);
                    }

                    // The Unix epoch, 1970-01-01 00:00. It is compared with == on both dates, so
                    // the shortcut below is taken only when neither the app nor the device has
                    // ever recorded a config change.
                    DateTime minusTime = DateTimeOffset.FromUnixTimeMilliseconds(0L).DateTime;

                    if (Value.LastConfiguredDateTimeOfAllConfigs == minusTime &&
                        statusData.SystemLastUpdateDate == minusTime)
                    {
                        DebugModeUtility.WriteILog($"Omit Configs Synchronize.");

                        AllBikesConfig allBikesConfig = CreateAllBikesConfig();
                        // Fewer stored bike names than BIKE_NUMBER means the app's bike data is
                        // incomplete, so every bike is read from the device. Otherwise the
                        // all-bikes config is synced by date and the app's current bike is focused
                        // on the device again.
                        if (allBikesConfig.GetAllBikeNames().Length < CacheDataProvider.Define.BIKE_NUMBER)
                        {
                            await ReadBikeServiceAsync();
                        }
                        else
                        {
                            await allBikesConfig.SyncCycleComputerAsync(statusData.SystemLastUpdateDate, LatestConnectionDateTime);
                            await allBikesConfig.WriteFocusedBikeIdAsync(allBikesConfig.Value.CurrentBikeID);
                        }
                        // The page set is synced against its own date even in the shortcut,
                        // because the other configs are skipped.
                        await GenerateSyncalbe(CYCLE_COMPUTER_CONFIGS.PAGESET_CONFIG).SyncCycleComputerAsync(statusData.PageSetLastUpdateDate, Value.LatestConnectionDateTime);
                    }
                    else
                    {
                        // Runs under the semaphore with a 60 s wait. When the lock is not obtained
                        // in time, the pass is skipped silently and this method goes on as if it
                        // had run.
                        await SyncCycleComputerAsync(statusData.SystemLastUpdateDate, statusData.PageSetLastUpdateDate);
                    }

                    if (!cycleComputerSettings.IsConfiguring)
                    {
                        await CycleComputerAccessor.GetBLEAccessor().WriteCurrentSettingStatusAsync(BleID, false, "");
                    }

                    // Background notifications, the debug-log upload and syncAll begin only after
                    // the setting-status flag has been cleared.
                    await LogDownUploader.StartUnUploadLogNotificationAsync();
                    await BatteryStatusNotification.StartBatteryNotificationAsync();
                    await LocationNotification.StartLocationNotificationAsync();
                    DebugModeUtility.StartUploadDebugLog(this);
                    SyncCycleComputer.syncAll();

                    RaiseSyncEvent(statusData.IsInitialized, Sync.End);
                }
                else
                {
                    DebugModeUtility.WriteILog($"First Synchronized.");
                    // The app has no data yet but the device is initialised, so the device wins:
                    // all configs are read, then SystemConfig3 is written back to the device.
                    if (statusData.IsInitialized)
                    {
                        RaiseSyncEvent(statusData.IsInitialized, Sync.Start);

                        if (!cycleComputerSettings.IsConfiguring)
                        {
                            // This overload is called without the time zone argument, and the
                            // closing call below passes none either.
                            await CycleComputerAccessor.GetBLEAccessor().WriteCurrentSettingStatusAsync(BleID, true);
                        }

                        // Bike配下のデータは、AllBikeConfigの現在のBike切り替える時DBのコンフィグはMATCHしている。
                        await ReadAllConfig();
                        await CreateSystemConfig3().SyncToCycleComputerAsync();

                        if (!cycleComputerSettings.IsConfiguring)
                        {
                            await CycleComputerAccessor.GetBLEAccessor().WriteCurrentSettingStatusAsync(BleID, false);
                        }

                        RaiseSyncEvent(statusData.IsInitialized, Sync.End);
                    }
                    else
                    {
                        // Returns before IsInitialized is set, so the next sync runs the
                        // first-sync path again.
                        if (!await DefaultSetting(statusData.SystemVersion))
                        {
                            return ERROR.UNKNOWN_ERROR;
                        }
                    }
                    // Set only in memory here; the registration below persists it.
                    Value.IsInitialized = true;
                }

                Value.FirmwareVersion = statusData.SystemVersion;

                // On a DB failure, the heartbeat is not started and the date is not stamped.
                if (!DataProviderAccessor.GetCacheDataProvider().RegisterCycleComputerConfig(Value))
                {
                    Logger.E(Value);
                    return ERROR.DB_ERROR;
                }

                // The date is stamped after the heartbeat starts, and that date becomes the
                // reference time for the next date-based comparison.
                await heartBeatNotification.StartHeartBeatObserver();
                UpdateFinishedSettingDateTime();

                DebugModeUtility.WriteILog($"End synchronize : {(DateTime.UtcNow - start).TotalMilliseconds}[ms]");

                return ERROR.SUCCESS;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return ERROR.UNKNOWN_ERROR;
            }
        }

        /// <summary>
        /// syncWithDBData is true only when ReflectDBDataToCycom raises the event.
        /// </summary>
        private void RaiseSyncEvent(bool isInitializedCycom, Sync sync, bool syncWithDBData = false)
        {
            SyncEvent?.Invoke(this, new CycleComputerSyncEventArgs(sync, isInitializedCycom, syncWithDBData));
        }

        /// <summary>
        /// First setup of a device that is uninitialised on both sides. It writes the default page
        /// sets under DeviceID, registers one bike row per bike id, reads the device information
        /// and the current bike's device numbers, initialises the system configs from the serial
        /// number and pushes SystemConfig3. Any exception gives false.
        /// </summary>
        private async Task<bool> DefaultSetting(string firmwareVersion)
        {
            try
            {
                // The default page sets are read for the protocol version of the target unit: this one.
                Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] = this;
                PageSetManager.SetPageSets(PageSetManager.GetDefaultPageSet(true), DeviceID);

                // Bike ids are 1-based: with BIKE_NUMBER of 3, rows are registered for ids 1, 2
                // and 3.
                for(int bikeNum = 0; bikeNum < CacheDataProvider.Define.BIKE_NUMBER; bikeNum++)
                {
                    int bikeId = bikeNum + 1;
                    BikeInformation1Table table = new BikeInformation1Table(ID, bikeId);
                    DataProviderAccessor.GetCacheDataProvider().RegisterBikeConfig(table);
                }

                // Must run before the Initialize calls, which take Value.SerialNumber as filled in
                // here.
                await ReadDeviceInformationServiceAsync();

                await CreateCurrentBike().CreateToolConfig().ReadDeviceNumbersAsync();

                CreateSystemConfig1().Initialize(Value.SerialNumber);
                CreateSystemConfig3().Initialize(Value.SerialNumber);

                // SystemConfig2 is initialised only for firmware at or after V_20190326_03; for
                // older firmware it is left untouched.
                if (!CycleComputerUtility.FirmwareVersionChecker.IsOlder(firmwareVersion, CA600Version.V_20190326_03))
                {
                    CreateSystemConfig2().Initialize(Value.SerialNumber);
                }

                await CreateSystemConfig3().SyncToCycleComputerAsync();
            }
            catch(Exception e)
            {
                Logger.LogException(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses string CompareTo, so equal-length version strings are needed for a numeric meaning.
        /// A null stored ProtocolVersion throws.
        /// </summary>
        public bool HasOlderdProtocolVersionThan(string targetProtocolVersion)
        {
            return Value.ProtocolVersion.CompareTo(targetProtocolVersion) < 0;
        }

        /// <summary>
        /// Reads under the semaphore with a 60 s wait. When the lock is not obtained, nothing is
        /// read, and no error is reported. Exceptions are logged and swallowed. The page set files
        /// are read before device information, settings and bikes.
        /// </summary>
        public async Task ReadAllConfig()
        {
            Logger.I("Read all config.");
            try
            {
                await UsingSemaphore(async () =>
                {
                    // FileListとPageSetはセットで取得する
                    await ReadFileListAndDownloadAllAsync();
                    await ReadDeviceInformationServiceAsync();
                    await ReadSettingServiceAsync();
                    await ReadBikeServiceAsync();
                    return true;
                }, milliSeconds: 60000);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Registers the current page set from the device first, then syncs the page set config
        /// from it.
        /// </summary>
        private async Task ReadFileListAndDownloadAllAsync()
        {
            Logger.I("Start all file DL.");

            PageSetConfig pageSetConfig = CretePageSetConfig();

            await pageSetConfig.ReadAndRegisterCurrentPageSetAsync();
            await pageSetConfig.SyncFromCycleComputerAsync();
        }

        /// <summary>
        /// Reads the bike list, then focuses each bike from 1 to BIKE_NUMBER on the device to read
        /// its configs, and finally refocuses the bike that was current. A bike whose focus write
        /// fails is skipped. An area reporting NONE is left out of the per-bike reads.
        /// </summary>
        private async Task ReadBikeServiceAsync()
        {
            Logger.I($"Read all Bike config.");

            AllBikesConfig allBikesConfig = CreateAllBikesConfig();
            await allBikesConfig.SyncFromCycleComputerAsync();

            // Captured before the loop changes the focus, so the device's current bike can be
            // focused again afterwards.
            int allBikesCurrentBikeId = allBikesConfig.Value.CurrentBikeID;

            for (int bikeId = 0; bikeId < CacheDataProvider.Define.BIKE_NUMBER; ++bikeId)
            {
                // Writing the focus tells the device which bike the following reads target. A bike
                // whose focus write fails is skipped.
                if (await allBikesConfig.WriteFocusedBikeIdAsync(bikeId + 1))
                {
                    Bike selectedBike = allBikesConfig.CreateSelectedBike(bikeId + 1);

                    Logger.I($"Read Bike:{selectedBike.BikeID}'s Config.");
                	// The query is lazy, so each read starts only when the foreach reaches it, and
                	// the reads for one bike run one after another.
                	IEnumerable<Task<bool>> tasks = Enum.GetValues(typeof(CYCLE_COMPUTER_CONFIGS))
    		        	.Cast<CYCLE_COMPUTER_CONFIGS>()
    		        	.Select(config => selectedBike.GenerateBikeSyncalbe(config))
    		        	.Where(s => s != null && s.Configs != CYCLE_COMPUTER_CONFIGS.NONE)
    		        	.Select(s => s.SyncFromCycleComputerAsync());

                    foreach (Task<bool> task in tasks)
                    {
                        await task;
                    }
                }
            }

            // Restores the original focus even if some bikes failed. The result of this write is
            // not checked.
            await allBikesConfig.WriteFocusedBikeIdAsync(allBikesCurrentBikeId);
        }

        /// <summary>
        /// Fills Value with four reads in sequence. Nothing is persisted here; callers register
        /// Value later.
        /// </summary>
        private async Task ReadDeviceInformationServiceAsync()
        {
            Logger.I("Read all Device Information.");

            Value.HardwareVersion = await bleAccessor.ReadHardwareRevisionAsync(BleID);
            Value.SerialNumber = await bleAccessor.ReadSerialNumberAsync(BleID);
            Value.Model = await bleAccessor.ReadModelNumberAsync(BleID);
            Value.ManufacturerName = await bleAccessor.ReadManufacturerNameAsync(BleID);
        }

        private async Task ReadSettingServiceAsync()
        {
            Logger.I($"Read all Setting config.");
        	// PAGESET_CONFIG is left out because ReadFileListAndDownloadAllAsync already reads it. The
        	// query is lazy, so the reads run one at a time.
        	IEnumerable<Task<bool>> tasks = Enum.GetValues(typeof(CYCLE_COMPUTER_CONFIGS))
		        .Cast<CYCLE_COMPUTER_CONFIGS>()
		        .Where(x => x != CYCLE_COMPUTER_CONFIGS.PAGESET_CONFIG)
		        .Select(config => GenerateSyncalbe(config))
		        .Where(x => x != null)
		        .Select(s => s.SyncFromCycleComputerAsync());
            // Each read's bool result is discarded, so a failed config does not stop the rest.
            foreach (Task<bool> task in tasks)
            {
                await task;
            }
        }

        /// <summary>
        /// Date-based two-way sync under the lock, waiting up to 60 s. PAGESET_CONFIG is compared against
        /// the page set date, and every other config against the system date. If the app lacks a
        /// full set of bike names, all bikes are read from the device instead and the per-bike
        /// compare is skipped.
        /// </summary>
        private async Task SyncCycleComputerAsync(DateTime systemUpdateDateTime, DateTime pageSetUpdateDateTime)
        {
            await UsingSemaphore(async () =>
            {
                // Device information is refreshed before the configs are compared.
                await ReadDeviceInformationServiceAsync();

                IEnumerable<Task<ERROR_CODE>> tasks = Enum.GetValues(typeof(CYCLE_COMPUTER_CONFIGS))
                    .Cast<CYCLE_COMPUTER_CONFIGS>()
                    .Select(config => GenerateSyncalbe(config))
                    .Where(x => x != null)
                    .Select(s => 
                    {  
                        // PageSetの場合
                        // CycomとDBで食い違いが発生するときがあるので、日付はFW更新最終日にしない
                        // FW更新最終日以前のPageSetを確認する
                        DateTime updateDateTime = (s.Configs == CYCLE_COMPUTER_CONFIGS.PAGESET_CONFIG) ? pageSetUpdateDateTime : systemUpdateDateTime;
                        // LatestConnectionDateTime, the time stamped by the last finished sync or
                        // session, is the reference against which each side's update date is
                        // judged.
                        return s.SyncCycleComputerAsync(updateDateTime, Value.LatestConnectionDateTime);
                    });
                foreach (Task<ERROR_CODE> task in tasks)
                {
                    await task;
                }

                // Sync both configs for currentBikeId
                AllBikesConfig allBikesConfig = CreateAllBikesConfig();
                // With incomplete bike names, the bikes are read from the device and the
                // date-based bike sync is skipped.
                if (allBikesConfig.GetAllBikeNames().Length < CacheDataProvider.Define.BIKE_NUMBER)
                {
                    await ReadBikeServiceAsync();
                    return true;
                }

                await allBikesConfig.SyncCycleComputerAsync(systemUpdateDateTime, Value.LatestConnectionDateTime);

                // Taken after the all-bikes sync, so it holds the current bike of whichever side
                // that sync kept.
                int cycomBikeId = allBikesConfig.Value.CurrentBikeID;

                for (int bikeId = 0; bikeId < CacheDataProvider.Define.BIKE_NUMBER; ++bikeId)
                {
                    if (await allBikesConfig.WriteFocusedBikeIdAsync(bikeId + 1))
                    {
                        Bike selectedBike = allBikesConfig.CreateSelectedBike(bikeId + 1);

                        IEnumerable<Task<ERROR_CODE>> bikeTasks = Enum.GetValues(typeof(CYCLE_COMPUTER_CONFIGS))
                            .Cast<CYCLE_COMPUTER_CONFIGS>()
                            .Select(config => selectedBike.GenerateBikeSyncalbe(config))
                            .Where(s => s != null && s.Configs != CYCLE_COMPUTER_CONFIGS.NONE)
                            .Select(s => s.SyncCycleComputerAsync(systemUpdateDateTime, Value.LatestConnectionDateTime, bikeId + 1));

                        foreach (Task<ERROR_CODE> task in bikeTasks)
                        {
                            await task;
                        }
                    }
                }

                // Restores the focus taken after the all-bikes sync. The result is not checked.
                await allBikesConfig.WriteFocusedBikeIdAsync(cycomBikeId);

                return true;

            }, milliSeconds: 60000);
        }

        /// <summary>
        /// サイコンサービス利用可能範囲までApp側CycleComputerの値をコピーする
        /// </summary>
        /// <param name="copyTarget">App側CycleComputer</param>
        public async Task<bool> CopyFromAsync(CycleComputer copyTarget)
        {
            // Collects the outcome. Each failure is logged and clears the flag, but the copy goes
            // on with the next step.
            bool isSuccess = true;

            try
            {
                try
                {
                    AllBikesConfig allBikesConfig = CreateAllBikesConfig();
                    AllBikesConfig targetAllBikesConfig = copyTarget.CreateAllBikesConfig();

                    // The all-bikes values are copied and written first. CHARACTERISTIC_NOT_FOUND
                    // counts as success, here and for each config below.
                    allBikesConfig.Value.CopyConfig(targetAllBikesConfig.Value);

                    ERROR_CODE allBikeCopyResult = await allBikesConfig.SyncToCycleComputerAsync();

                    switch(allBikeCopyResult)
                    {
                        case ERROR_CODE.NO_ERROR:
                        case ERROR_CODE.CHARACTERISTIC_NOT_FOUND:
                            break; // 正常終了
                        default:
                            Logger.E($"Cannot copy AllBikeConfig.(ERROR_CODE:{allBikeCopyResult})");
                            isSuccess = false; // 他のエラー
                            break;
                    }

                    int bikeId = allBikesConfig.Value.CurrentBikeID;
                    // The source's current bike, written back as the focus after every bike has
                    // been copied.
                    int targetBikeId = targetAllBikesConfig.Value.CurrentBikeID;

                    // for SensorType UNDEFINED
                    for(int i=0; i< CacheDataProvider.Define.BIKE_NUMBER; ++i)
                    {
                        // Focusing a bike means writing the all-bikes config with CurrentBikeID
                        // set to that bike. If the write fails, the whole bike is skipped.
                        allBikesConfig.Value.CurrentBikeID = i + 1;
                        ERROR_CODE focusResult = await allBikesConfig.SyncToCycleComputerAsync();
                        if (focusResult != ERROR_CODE.NO_ERROR)
                        {
                            Logger.E($"Cannot Focus BikeId.(BikeId:{(i + 1)})");
                            isSuccess = false;
                            continue;
                        }

                        Bike selectedBike = allBikesConfig.CreateSelectedBike(i + 1);
                        Bike copyTargetSelectedBike = targetAllBikesConfig.CreateSelectedBike(i + 1);


                        IEnumerable<Task<bool>> bikeTasks = Enum.GetValues(typeof(CYCLE_COMPUTER_CONFIGS))
                                .Cast<CYCLE_COMPUTER_CONFIGS>()
                                .Select(config => selectedBike.GenerateBikeSyncalbe(config))
                                .Where(s => s != null && s.Configs != CYCLE_COMPUTER_CONFIGS.NONE)
                                .Select(async s =>
                                {
                                    // Copies the source bike's config of the same kind into this
                                    // one, then writes it to the device.
                                    s.CopyValue(copyTargetSelectedBike.GenerateBikeSyncalbe(s.Configs));
                                    ERROR_CODE result = await s.SyncToCycleComputerAsync();
                                    if (result == ERROR_CODE.CHARACTERISTIC_NOT_FOUND)
                                    {
                                        Logger.D("Characteristic not found.");
                                        return true;
                                    }
                                    return result == ERROR_CODE.NO_ERROR;
                                });
                        foreach (Task<bool> task in bikeTasks)
                        {
                            bool result = await task;     // ble-share経由でリクエストを実行するので、awaitで実行順を保証させる
                            if (!result)
                            {
                                Logger.E($"Cannot Bike Config Copy.(BikeId:{(i + 1)})");
                                isSuccess = false;
                            }
                        }

                        // Clears the device's sensors for this bike before the source's sensors
                        // are added. Delete failures are logged but do not clear isSuccess.
                        BikeSensors selectedBikeSensors = selectedBike.CreateBikeSensors();
                        IReadOnlyList<ISensorConfigable> sensorConfigables = await selectedBikeSensors.GetSensorConfigables();
                        Logger.D($"BikeId:[{(i + 1)}], Delete Sensor Count:[{sensorConfigables.Count}]");

                        if (sensorConfigables.Count > 0)
                        {
                            // Non-light sensors are deleted concurrently.
                            ERROR_CODE[] deleteResults = await Task.WhenAll(sensorConfigables.Where(d => d.Value.SensorType != SENSOR_TYPE.LIGHT).Select(d => d.DeleteAsync()));
                            if (deleteResults.Any(x => x != ERROR_CODE.NO_ERROR))
                            {
                                Logger.E($"Cannot Delete Bike Sensors.(BikeId:{(i + 1)})");
                            }

                            if (sensorConfigables.Any(s => s.Value.SensorType == SENSOR_TYPE.LIGHT))
                            {
                                // Lights are taken from the first light-type entry and deleted one
                                // by one by LightID. The lambda captures the loop variable i, but
                                // Task.WhenAll is awaited before i changes.
                                IList<BikeLightDetailsSensor> lightSensors = await (sensorConfigables.FirstOrDefault(s => s.Value.SensorType == SENSOR_TYPE.LIGHT) as BikeLightsSensor).GetRegisteredLightDetailsSensors();
                                ERROR_CODE[] lightDeleteResults = await Task.WhenAll(lightSensors.Select(async d =>
                                {
                                    return await bleAccessor.WriteSensorDeleteAsync(BleID, i + 1, SENSOR_TYPE.LIGHT, (d.Value as BikeLightDetailsTable).LightID);
                                }));
                                if (lightDeleteResults.Any(x => x != ERROR_CODE.NO_ERROR))
                                {
                                    Logger.E($"Cannot Delete Light Sensors.(BikeId:{(i + 1)} LightCount:{lightSensors.Count})");
                                }
                            }
                        }

                        // The source bike's registered sensors are copied in, and the non-light
                        // ones are added concurrently. Light sensors are not added here.
                        IReadOnlyList<ISensorConfigable> copyTargetSelectedBikeSensors = copyTargetSelectedBike.CreateBikeSensors().GetRegisteredSensorConfigables();
                        Logger.D($"BikeId:[{(i + 1)}], Add Sensor Count:[{copyTargetSelectedBikeSensors.Count}]");
                        if (copyTargetSelectedBikeSensors.Count > 0)
                        {
                            ERROR_CODE[] addResults = await Task.WhenAll(selectedBikeSensors.CopySensor(copyTargetSelectedBikeSensors).Where(d => d.Value.SensorType != SENSOR_TYPE.LIGHT).Select(d => d.AddAsync()));
                            if (addResults.Any(x => x != ERROR_CODE.NO_ERROR))
                            {
                                Logger.E($"Cannot Add Bike Sensors.(BikeId:{(i + 1)})");
                                isSuccess = false;
                            }
                        }
                    }

                    // Focuses the source's current bike on the device again. The result of the
                    // write is not checked.
                    allBikesConfig.Value.CurrentBikeID = targetBikeId;
                    await allBikesConfig.SyncToCycleComputerAsync();

                    // Device-level configs are copied from the source and written one at a time.
                    // For the page set of a different device, the XML files are copied first.
                    IEnumerable<Task<bool>> tasks = Enum.GetValues(typeof(CYCLE_COMPUTER_CONFIGS))
                        .Cast<CYCLE_COMPUTER_CONFIGS>()
                        .Select(config => GenerateSyncalbe(config))
                        .Where(x => x != null)
                        .Select(async s =>
                        {
                            s.CopyValue(copyTarget.GenerateSyncalbe(s.Configs));

                            if (s.Configs == CYCLE_COMPUTER_CONFIGS.PAGESET_CONFIG)
                            {
                                if (!DeviceID.Equals(copyTarget.DeviceID))
                                {
                                    // Runs synchronously. A copy failure throws inside this async
                                    // lambda and faults its task, so the await below rethrows it
                                    // to the outer catch, which stops the remaining configs.
                                    CopyPageSetFileAsync(copyTarget);
                                }
                            }

                            ERROR_CODE result = await s.SyncToCycleComputerAsync();
                            if (result == ERROR_CODE.CHARACTERISTIC_NOT_FOUND)
                            {
                                Logger.D("Characteristic not found.");
                                return true;
                            }
                            return result == ERROR_CODE.NO_ERROR;
                        });
                    foreach (Task<bool> task in tasks)
                    {
                        bool result = await task;     // ble-share経由でリクエストを実行するので、awaitで実行順を保証させる
                        if (!result)
                        {
                            Logger.E($"Cannot Config Copy.");
                            isSuccess = false;
                        }
                    }

                    // The app-wide unit and date type follow the source's SystemConfig1 and
                    // SystemConfig3.
                    SystemConfig1 systemConfig1 = copyTarget.CreateSystemConfig1();
                    SystemConfig3 systemConfig3 = copyTarget.CreateSystemConfig3();

                    // Update highest record
                    DeviceAppConfig deviceAppConfig = App.GetDeviceAppConfigAccessor().GetDeviceAppConfig();
                    deviceAppConfig.UnitType = systemConfig1.Value.UnitType;
                    deviceAppConfig.DateType = systemConfig3.Value.DateType;
                    App.GetDeviceAppConfigAccessor().RegisteredDeviceAppConfig(deviceAppConfig);

                    // Update SyvoTor Users
                    if (App.GetSyvoTorAccessor().GetAccount(false) != null && CrossConnectivity.Current.IsConnected)
                    {
                        // The cloud user profile is updated only when an account exists and the
                        // network is up. Its errors are logged without affecting isSuccess.
                        try
                        {
                            SyvoTor.Users users = await App.GetSyvoTorAccessor().GetUsersAsync(false);
                            if (users != null)
                            {
                                users.MeasurementUnit = SyvoTor.Users.ConvertToCycleSphereUnitType(systemConfig1.Value.UnitType);
                                users.DateFormat = SyvoTor.Users.ConvertToCycleSphereDateType(systemConfig3.Value.DateType);
                                users.TimeFormat = SyvoTor.Users.ConvertToSyvoTorTimeFormat(systemConfig3.Value.TwentyFourHourClock);
                                users = await App.GetSyvoTorAccessor().PutUsers(users, false);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e);
                        }
                    }

                    // TrainingPeaks/RideWithGPS Login URL
                    CooporationServiceConfig copyTargetServiceProviderConfig = App.GetServiceProviderAccessor().GetConfig();

                    // TrainingMenu and Route come from the app's service provider config, not from
                    // the source object.
                    TrainingPeaksConfig trainingPeaksConfig = CreateTrainingPeaksConfig();
                    trainingPeaksConfig.Value.TrainingMenu = copyTargetServiceProviderConfig.TrainingMenu;
                    trainingPeaksConfig.RegisterConfig();

                    RideWIthGPSConfig RideWithGpsConfig = CreateRideWIthGPSConfig();
                    RideWithGpsConfig.Value.Route = copyTargetServiceProviderConfig.Route;
                    RideWithGpsConfig.RegisterConfig();
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    isSuccess = false;
                }
            }
            finally
            {
                // Stamps the date whether or not the copy succeeded.
                UpdateFinishedSettingDateTime();
            }

            return isSuccess;
        }

        /// <summary>
        /// 自分が管理するサイコン(CycleComputer_Value)の値をサイコン(Value, Config)に反映させる
        /// </summary>
        /// <param name="reflectTarget"></param>
        public async Task<bool> ReflectDBDataToCycom(CycleComputer reflectTarget, bool raiseSyncEvent = false)
        {
            // A reflect already in progress makes this call return true at once.
            if(IsReflecting)
            {
                return true;
            }
            IsReflecting = true;

            bool isSuccess = true;

            // Read outside the try. The finally block needs a non-null status; with a null read,
            // the cleanup ends in an exception to the caller after IsReflecting has been reset.
            StatusData statusData = await ReadDeviceStatusAsync();

            try
            {
                try
                {
                    if (raiseSyncEvent)
                    {
                        // The sync events are raised here only when the caller asks for them, and
                        // they carry syncWithDBData set to true.
                        RaiseSyncEvent(statusData.IsInitialized, Sync.Start, true);
                    }

                    AllBikesConfig allBikesConfig = CreateAllBikesConfig();
                    AllBikesConfig reflectAllBikesConfig = reflectTarget.CreateAllBikesConfig();

                    // Follows the same order as CopyFromAsync: all-bikes values, then each bike's
                    // configs and sensors, then device-level configs.
                    allBikesConfig.Value.CopyConfig(reflectAllBikesConfig.Value);

                    ERROR_CODE allBikeCopyResult = await allBikesConfig.SyncToCycleComputerAsync();

                    switch (allBikeCopyResult)
                    {
                        case ERROR_CODE.NO_ERROR:
                        case ERROR_CODE.CHARACTERISTIC_NOT_FOUND:
                            break; // 正常終了
                        default:
                            Logger.E($"Cannot copy AllBikeConfig.(ERROR_CODE:{allBikeCopyResult})");
                            isSuccess = false; // 他のエラー
                            break;
                    }

                    int bikeId = allBikesConfig.Value.CurrentBikeID;
                    int reflectBikeId = reflectAllBikesConfig.Value.CurrentBikeID;
            
                    // for SensorType UNDEFINED
                    for (int i = 0; i < CacheDataProvider.Define.BIKE_NUMBER; ++i)
                    {
                        // Focuses each bike by writing the all-bikes config. If the write fails,
                        // the bike is skipped.
                        allBikesConfig.Value.CurrentBikeID = i + 1;
                        ERROR_CODE focusResult = await allBikesConfig.SyncToCycleComputerAsync();
                        if (focusResult != ERROR_CODE.NO_ERROR)
                        {
                            Logger.E($"Cannot Focus BikeId.(BikeId:{(i + 1)})");
                            isSuccess = false;
                            continue;
                        }

                        Bike selectedBike = allBikesConfig.CreateSelectedBike(i + 1);
                        Bike copyTargetSelectedBike = reflectAllBikesConfig.CreateSelectedBike(i + 1);


                        IEnumerable<Task<bool>> bikeTasks = Enum.GetValues(typeof(CYCLE_COMPUTER_CONFIGS))
                                .Cast<CYCLE_COMPUTER_CONFIGS>()
                                .Select(config => selectedBike.GenerateBikeSyncalbe(config))
                                .Where(s => s != null && s.Configs != CYCLE_COMPUTER_CONFIGS.NONE)
                                .Select(async s =>
                                {
                                    s.CopyValue(copyTargetSelectedBike.GenerateBikeSyncalbe(s.Configs));
                                    ERROR_CODE result = await s.SyncToCycleComputerAsync();
                                    if (result == ERROR_CODE.CHARACTERISTIC_NOT_FOUND)
                                    {
                                        Logger.D("Characteristic not found.");
                                        return true;
                                    }
                                    return result == ERROR_CODE.NO_ERROR;
                                });
                        foreach (Task<bool> task in bikeTasks)
                        {
                            bool result = await task;     // ble-share経由でリクエストを実行するので、awaitで実行順を保証させる
                            if (!result)
                            {
                                Logger.E($"Cannot Bike Config Copy.(BikeId:{(i + 1)})");
                                isSuccess = false;
                            }
                        }

                        // The source list is taken before this bike's sensors are deleted below.
                        IReadOnlyList<ISensorConfigable> reflectTargetList = copyTargetSelectedBike.CreateBikeSensors().GetRegisteredSensorConfigables();
                        // Add/Delete all sensors
                        BikeSensors selectedBikeSensors = selectedBike.CreateBikeSensors();
                        IReadOnlyList<ISensorConfigable> sensorConfigables = await selectedBikeSensors.GetSensorConfigables();
                        Logger.D($"BikeId:[{(i + 1)}], Delete Sensor Count:[{sensorConfigables.Count}]");

                        if (sensorConfigables.Count > 0)
                        {
                            // Non-light sensors are deleted concurrently, and lights are deleted
                            // below by LightID. Delete failures are only logged.
                            ERROR_CODE[] deleteResults = await Task.WhenAll(sensorConfigables.Where(d => d.Value.SensorType != SENSOR_TYPE.LIGHT).Select(d => d.DeleteAsync()));
                            if (deleteResults.Any(x => x != ERROR_CODE.NO_ERROR))
                            {
                                Logger.E($"Cannot Delete Bike Sensors.(BikeId:{(i + 1)})");
                            }

                            if (sensorConfigables.Any(s => s.Value.SensorType == SENSOR_TYPE.LIGHT))
                            {
                                IList<BikeLightDetailsSensor> lightSensors = await (sensorConfigables.FirstOrDefault(s => s.Value.SensorType == SENSOR_TYPE.LIGHT) as BikeLightsSensor).GetRegisteredLightDetailsSensors();
                                ERROR_CODE[] lightDeleteResults = await Task.WhenAll(lightSensors.Select(async d =>
                                {
                                    return await bleAccessor.WriteSensorDeleteAsync(BleID, i + 1, SENSOR_TYPE.LIGHT, (d.Value as BikeLightDetailsTable).LightID);
                                }));
                                if (lightDeleteResults.Any(x => x != ERROR_CODE.NO_ERROR))
                                {
                                    Logger.E($"Cannot Delete Light Sensors.(BikeId:{(i + 1)} LightCount:{lightSensors.Count})");
                                }
                            }
                        }

                        // Add all sensors
                        Logger.D($"BikeId:[{(i + 1)}], Add Sensor Count:[{reflectTargetList.Count}]");
                        if (reflectTargetList.Count > 0)
                        {
                            // Only non-light sensors are added. An add failure clears isSuccess.
                            ERROR_CODE[] addResults = await Task.WhenAll(selectedBikeSensors.CopySensor(reflectTargetList).Where(d => d.Value.SensorType != SENSOR_TYPE.LIGHT).Select(d => d.AddAsync()));
                            if (addResults.Any(x => x != ERROR_CODE.NO_ERROR))
                            {
                                Logger.E($"Cannot Add Bike Sensors.(BikeId:{(i + 1)})");
                                isSuccess = false;
                            }
                        }
                    }

                    // Restores the source's current bike on the device. The result is not checked.
                    allBikesConfig.Value.CurrentBikeID = reflectBikeId;
                    await allBikesConfig.SyncToCycleComputerAsync();


                    IEnumerable<Task<bool>> tasks = Enum.GetValues(typeof(CYCLE_COMPUTER_CONFIGS))
                        .Cast<CYCLE_COMPUTER_CONFIGS>()
                        .Select(config => GenerateSyncalbe(config))
                        .Where(x => x != null)
                        .Select(async s =>
                        {
                            // A page set copied from a different device also copies its XML files
                            // first. A copy failure ends the config loop through the outer catch.
                            s.CopyValue(reflectTarget.GenerateSyncalbe(s.Configs));

                            if (s.Configs == CYCLE_COMPUTER_CONFIGS.PAGESET_CONFIG)
                            {
                                if (!DeviceID.Equals(reflectTarget.DeviceID))
                                {
                                    CopyPageSetFileAsync(reflectTarget);
                                }
                            }

                            ERROR_CODE result = await s.SyncToCycleComputerAsync();
                            if (result == ERROR_CODE.CHARACTERISTIC_NOT_FOUND)
                            {
                                Logger.D("Characteristic not found.");
                                return true;
                            }
                            return result == ERROR_CODE.NO_ERROR;
                        });

					foreach (Task<bool> task in tasks)
					{
						bool result = await task;     // ble-share経由でリクエストを実行するので、awaitで実行順を保証させる
						if (!result)
						{
							Logger.E($"Cannot Config Copy.");
							isSuccess = false;
						}
					}


                    // The app-wide unit and date type, and the cloud profile, follow the source's
                    // system configs.
                    SystemConfig1 systemConfig1 = reflectTarget.CreateSystemConfig1();
                    SystemConfig3 systemConfig3 = reflectTarget.CreateSystemConfig3();

                    // Update highest record
                    DeviceAppConfig deviceAppConfig = App.GetDeviceAppConfigAccessor().GetDeviceAppConfig();
                    deviceAppConfig.UnitType = systemConfig1.Value.UnitType;
                    deviceAppConfig.DateType = systemConfig3.Value.DateType;
                    App.GetDeviceAppConfigAccessor().RegisteredDeviceAppConfig(deviceAppConfig);

                    // Update SyvoTor Users
                    if (App.GetSyvoTorAccessor().GetAccount(false) != null && CrossConnectivity.Current.IsConnected)
                    {
                        try
                        {
                            SyvoTor.Users users = await App.GetSyvoTorAccessor().GetUsersAsync(false);
                            if (users != null)
                            {
                                users.MeasurementUnit = SyvoTor.Users.ConvertToCycleSphereUnitType(systemConfig1.Value.UnitType);
                                users.DateFormat = SyvoTor.Users.ConvertToCycleSphereDateType(systemConfig3.Value.DateType);
                                users.TimeFormat = SyvoTor.Users.ConvertToSyvoTorTimeFormat(systemConfig3.Value.TwentyFourHourClock);
                                users = await App.GetSyvoTorAccessor().PutUsers(users, false);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e);
                        }
                    }

                    // TrainingPeaks/RideWithGPS Login URL
                    CooporationServiceConfig copyTargetServiceProviderConfig = App.GetServiceProviderAccessor().GetConfig();

                    // TrainingMenu and Route come from the app's service provider config.
                    TrainingPeaksConfig trainingPeaksConfig = CreateTrainingPeaksConfig();
                    trainingPeaksConfig.Value.TrainingMenu = copyTargetServiceProviderConfig.TrainingMenu;
                    trainingPeaksConfig.RegisterConfig();

                    RideWIthGPSConfig RideWithGpsConfig = CreateRideWIthGPSConfig();
                    RideWithGpsConfig.Value.Route = copyTargetServiceProviderConfig.Route;
                    RideWithGpsConfig.RegisterConfig();
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    isSuccess = false;
                }
            }
            finally
            {
                try
                {
                    // An initialised device gets its notifications and syncAll restarted.
                    // Otherwise only the app row is marked initialised; no defaults are written
                    // here.
                    if (statusData.IsInitialized)
                    {
                        await LogDownUploader.StartUnUploadLogNotificationAsync();
                        await BatteryStatusNotification.StartBatteryNotificationAsync();
                        await LocationNotification.StartLocationNotificationAsync();
                        SyncCycleComputer.syncAll();
                    }
                    else
                    {
                        Value.IsInitialized = true;
                    }

                    Value.FirmwareVersion = statusData.SystemVersion;
                    // A DB failure is only logged and does not change the returned result.
                    if (!DataProviderAccessor.GetCacheDataProvider().RegisterCycleComputerConfig(Value))
                    {
                        Logger.E(Value);
                    }

                    await heartBeatNotification.StartHeartBeatObserver();
                    DebugModeUtility.WriteILog($"Reflect settings.");

                    UpdateFinishedSettingDateTime();

                    if (raiseSyncEvent)
                    {
                        RaiseSyncEvent(statusData.IsInitialized, Sync.End, true);
                    }
                }
                finally
                {
                    // Cleared even if the cleanup above throws, so a later reflect can run.
                    IsReflecting = false;
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Synchronous despite its name. Copies each page set XML listed in CYCLE_COMPUTER_PAGESET
        /// from the source's DeviceID folder into this device's folder, overwriting existing files.
        /// On any failure, this device's whole page set folder is deleted and the exception
        /// rethrown. For example, with two names, a failure on the second also removes the first
        /// copied file.
        /// </summary>
        private bool CopyPageSetFileAsync(CycleComputer copyTarget)
        {
            string pageSetPath = Path.Combine(DeviceAppPath.GetDataFieldDirectory(), DeviceID);
            
            try
            {
                string srcPageSetPath = Path.Combine(DeviceAppPath.GetDataFieldDirectory(), copyTarget.DeviceID);
                if (DeviceAppPath.SafeCreateDirectory(pageSetPath))
                {
                    for (int no = 0; no < DataField.Define.CYCLE_COMPUTER_PAGESET.Count; ++no)
                    {
                        string dstFile = System.IO.Path.Combine(pageSetPath, DataField.Define.CYCLE_COMPUTER_PAGESET[no] + ".xml");
                        string srcFile = System.IO.Path.Combine(srcPageSetPath, DataField.Define.CYCLE_COMPUTER_PAGESET[no] + ".xml");
                        try
                        {
                            System.IO.File.Copy(srcFile, dstFile, true);
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e);
                            throw new Exception($"File Copy Failure.(src:[{srcFile}], dest[{dstFile}])");
                        }
                    }
                }
                else
                {
                    throw new Exception($"Failed to create directory. Path={pageSetPath}");
                }
            }
            catch (Exception e)
            {
                DeviceAppPath.DeleteDirectory(pageSetPath);
                Logger.LogException(e);
                throw;
            }

            return true;
        }

        public async Task StartConfigAsync()
        {
            // The session starts with the time zone from a freshly built SystemConfig3.
            await cycleComputerSettings.StartConfigAsync(CreateSystemConfig3().Value.TimeZone);
        }

        public async Task StopConfigAsync()
        {
            await cycleComputerSettings.StopConfigAsync();
            // Closing a session stamps the reference date that the next date-based sync uses.
            UpdateFinishedSettingDateTime();
        }

        public async Task RestartConfigAsync()
        {
            await cycleComputerSettings.ReStartConfigAsync(CreateSystemConfig3().Value.TimeZone);
        }

        public async Task PauseConfigAsync()
        {
            await cycleComputerSettings.PauseConfigAsync();

            // The date is stamped only if the session still reports configuring after the pause
            // call and the link is reported as connected.
            if (cycleComputerSettings.IsConfiguring && GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                UpdateFinishedSettingDateTime();
            }
        }

        public async Task<bool> SendFinishInitializedAsync()
        {
            try
            {
                // An exception is logged and turned into false.
                return await bleAccessor.InitializeDeviceAsync(BleID);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return false;
            }
        }

        public int GetCharacteristicCount()
        {
            return bleAccessor.GetCharacteristicCount(BleID);
        }

        /// <summary>
        /// An exception becomes null, which CheckBLEIFAndShowPopup treats as missing protocol data.
        /// </summary>
        private async Task<ProtocolVersionData> GetProtocolVersionAsync()
        {
            try
            {
                return await bleAccessor.ReadProtocolVersionAsync(BleID);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// An exception becomes null. Callers that read fields of the result throw on null, unless
        /// they check it first.
        /// </summary>
        public async Task<StatusData> ReadDeviceStatusAsync()
        {
            try
            {
                return await bleAccessor.ReadStatusDataAsync(BleID);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return null;
            }
        }

        private async Task<bool> SendApproveRequest()
        {
            try
            {
                // iOS sends a bonding request that carries the initialised flag, and other
                // platforms send an approval request. An exception counts as not approved.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return await bleAccessor.SendBondingRequestAsync(BleID, this.Value.IsInitialized);
                }
                else
                {
                    return await bleAccessor.SendApprovalRequestAsync(BleID);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Runs the callback on the thread pool while holding the single slot. It waits up to
        /// milliSeconds for the slot, and the default of 0 tries once without waiting. On timeout,
        /// it returns default(T) without running the callback. The lock is not reentrant, so a
        /// callback must not call UsingSemaphore again.
        /// </summary>
        public async Task<T> UsingSemaphore<T>(Func<Task<T>> callback, int milliSeconds = 0)
        {
            bool isObtained = false;

            try
            {
                return await Task.Run(async () =>
                {
                    if (await semaphore.WaitAsync(milliSeconds).ConfigureAwait(false))
                    {
                        // Recorded so that the finally block releases the slot only if this call
                        // obtained it.
                        isObtained = true;
                        return await callback();
                    }

                    return default(T);
                });
            }
            catch (ObjectDisposedException)
            {
                // Covers a semaphore disposed by Dispose. An ObjectDisposedException thrown by the
                // callback also ends here as default(T).
                return default(T);
            }
            finally
            {
                try
                {
                    // Errors from releasing a disposed or already full semaphore are swallowed.
                    if (isObtained)
                    {
                        semaphore.Release();
                    }
                }
                catch (ObjectDisposedException) { }
                catch (SemaphoreFullException) { }
            }
            
        }
    }
}
