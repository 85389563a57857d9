/*
 * Bridges one BLE bike computer to the app's cache-table types by giving each known GATT
 * characteristic its own handler object and exposing those handlers behind one set of async
 * methods and events. A caller constructs the object with a plugin IDevice and then awaits
 * InitializeAsync. That method looks up the required services one by one, creates handlers by
 * matching characteristic UUIDs, requests an MTU and finally marks the object initialized. Until
 * that happens every handler field is null, so public calls return fallback values and event
 * subscriptions are dropped. DeviceStatus combines the live link state with the initialized flag,
 * and Dispose releases the handlers it lists while leaving the IDevice to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using DeviceApp.Model.BLE.CycleComputer.Characteristic.Device;
using DeviceApp.Model.BLE.CycleComputer.Characteristic.DeviceInformation;
using DeviceApp.Model.BLE.CycleComputer.Characteristic.FileControl;
using DeviceApp.Model.BLE.CycleComputer.Characteristic.LivePartner;
using DeviceApp.Model.BLE.CycleComputer.Characteristic.Map;
using DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting;
using DeviceApp.Model.BLE.CycleComputer.Characteristic.WifiSearch;
using DeviceApp.Model.Weather;

using CacheDataProvider;
using Table = CacheDataProvider.Table;
using DeviceApp.Model.BLE.CycleComputer.Characteristic;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;

namespace DeviceApp.Model.BLE.CycleComputer
{
    /// <summary>
    /// Wraps one connected bike computer. InitializeAsync discovers the required services and
    /// builds one handler per known characteristic. Each public method forwards to its handler, or
    /// returns a fixed fallback when that characteristic was not found. The IDevice passed in is
    /// used but never disposed here.
    /// </summary>
    public class CycleComputerDevice : IDisposable
    {
        /// <summary>
        /// 512 is the largest ATT attribute value length, so it is the most worth asking for. The
        /// peer decides the actual MTU.
        /// </summary>
        private static readonly int requestMTUSize = 512;

        /// <summary>
        /// Services that must all be present for InitializeAsync to succeed. 0x1800 and 0x1818 are
        /// the Bluetooth SIG Generic Access and Cycling Power services; the rest are the device's
        /// own services. Adding an entry here makes it mandatory for every device.
        /// </summary>
        private static Guid[] CycleComputerServices = new Guid[]
        {
            CycleComputerBLEUUID.DeviceInformationUUID,
            new Guid("00001800-0000-1000-8000-00805f9b34fb"), 
            new Guid("00001818-0000-1000-8000-00805f9b34fb"),
            CycleComputerBLEUUID.BikeUUID,
            CycleComputerBLEUUID.SettingUUID,
            CycleComputerBLEUUID.WifiSearchUUID,
            CycleComputerBLEUUID.LivePartnerConfigUUID,
            CycleComputerBLEUUID.DeviceUUID,
            CycleComputerBLEUUID.MapUUID,
            CycleComputerBLEUUID.FileControlUUID,
        };

        /// <summary>
        /// Set only by the constructor and never replaced, so one instance always talks to the same
        /// peer. DeviceStatus, InitializeAsync and the MTU request all read it. A null device is
        /// stored without a check and fails at its first use.
        /// </summary>
        public IDevice BleDevice { get; }

        /// <summary>
        /// Zero until InitializeAsync completes the MTU request. On Android it holds the granted
        /// MTU minus 4.
        /// </summary>
        public int DeviceMTUSize { get; private set; }

        /// <summary>
        /// Only InitializeAsync writes this, and only ever to true. Nothing here resets it, so
        /// after a later disconnect and reconnect of the same IDevice, DeviceStatus reports
        /// CONNECTED as soon as the link is Connected again.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// Each handler stays null when its characteristic was not discovered. Every public method
        /// below tolerates that by returning a fallback instead of throwing.
        /// </summary>
        private Display display;
        /// <summary>
        /// Named like its type. It wraps the characteristic matched by GPSUUID and backs
        /// ReadGPSAsync and WriteGPSAsync.
        /// </summary>
        private GPSConfig GPSConfig;
        /// <summary>
        /// Backs ReadSoundAsync and WriteSoundAsync, which move the same table type in opposite
        /// directions.
        /// </summary>
        private Sound sound;
        private ChainRing chainRing;
        private SprocketGear sprocketGear;
        /// <summary>
        /// bikeInformation1 and bikeInformation2 come from two separate UUIDs. Their writes differ
        /// in result type: bool for the first, ERROR_CODE for the second.
        /// </summary>
        private BikeInformation1 bikeInformation1;
        private BikeInformation2 bikeInformation2;
        /// <summary>
        /// Read-only handler. Only ReadReSenderANTDeviceAsync uses it, with -1 as its fallback.
        /// </summary>
        private ReSenderANTDevice reSenderANTDevice;
        /// <summary>
        /// Also read-only. Its text result falls back to an empty string.
        /// </summary>
        private ReSenderBLEDevice reSenderBLEDevice;
        private BikeConfig bikeConfig;
        private BikeTool bikeTool;
        private SpeedPriority speedPriority;
        /// <summary>
        /// Read-only. ReadSensorNumbersAsync is its single caller.
        /// </summary>
        private SensorNumbers sensorNumbers;
        private SensorDetails sensorDetails;
        private SensorManufacturerName sensorManufacturerName;
        private SensorModelNumber sensorModelNumber;
        /// <summary>
        /// sensorAdd, sensorDelete and sensorSettings each back one write that returns ERROR_CODE,
        /// with no read counterpart in this class.
        /// </summary>
        private SensorAdd sensorAdd;
        private SensorDelete sensorDelete;
        private SensorSettings sensorSettings;
        /// <summary>
        /// Also the source of the SensorDiscovered event, so the search methods and the event
        /// listeners depend on the same handler.
        /// </summary>
        private FindSensor findSensor;
        /// <summary>
        /// Backs the focused-bike read and write. Its read falls back to 0 rather than -1.
        /// </summary>
        private BikeFocus bikeFocus;
        private LightSensorDetails lightSensorDetails;
        private SensorDetailsExtends sensorDetailsExtends;
        /// <summary>
        /// Read-only. Backs ReadStatusDataAsync.
        /// </summary>
        private Status status;
        /// <summary>
        /// Serves the BatteryDataNotified event and three methods: start, stop and a one-off read.
        /// </summary>
        private Battery battery;
        /// <summary>
        /// Backs the current-setting status read, which returns bool, and the write, which takes a
        /// timezone string and returns ERROR_CODE.
        /// </summary>
        private SettingControl settingControl;
        private Initialize initialize;
        /// <summary>
        /// Backs LogCountNotified plus the unuploaded-log start, stop and count methods.
        /// </summary>
        private LogNotification logNotification;
        private CurrentPageSet currentPageSet;
        /// <summary>
        /// Used only by StartFirmwareUpadteAsync in this class.
        /// </summary>
        private FirmwareUpdate firmwareUpdate;
        private ANCSConfig ancsConfig;
        private ANCSforAndroid ancsforAndroid;
        private Approval approval;
        /// <summary>
        /// Source of HeartBeated. Also backs the heartbeat start, stop and send methods.
        /// </summary>
        private HeartBeat heartBeat;
        /// <summary>
        /// Backs SendBondingRequestAsync only.
        /// </summary>
        private CreateBond createBond;
        /// <summary>
        /// Source of LocationNotified. Also backs its start and stop methods.
        /// </summary>
        private LocationNotification locationNotification;
        /// <summary>
        /// protocolVersion, virtualPowerSetting and weatherInformation are assigned together in one
        /// discovery branch from one characteristic, so after a normal pass either all three are
        /// set or none is.
        /// </summary>
        private ProtocolVersion protocolVersion;
        private VirtualPowerSetting virtualPowerSetting;
        private WeatherInformation weatherInformation;
        /// <summary>
        /// manufacturerName through serialNumber are the five text reads that fall back to an empty
        /// string.
        /// </summary>
        private ManufacturerName manufacturerName;
        private SoftwareRevision softwareRevision;
        private HardwareRevision hardwareRevision;
        private ModelNumber modelNumber;
        private SerialNumber serialNumber;
        /// <summary>
        /// fileList, fileRemove, ready, download and upload make up the file-transfer group. Each
        /// comes from its own UUID.
        /// </summary>
        private FileList fileList;
        private FileRemove fileRemove;
        /// <summary>
        /// ready produces the ReadyData that download consumes. The two are separate
        /// characteristics, so either can be missing on its own.
        /// </summary>
        private Ready ready;
        private Download download;
        /// <summary>
        /// One handler serves all seven upload methods. Each of them takes an explicit MTU size
        /// from the caller.
        /// </summary>
        private Upload upload;
        private LivePartnerAlert livePartnerAlert;
        /// <summary>
        /// Source of PartnerDiscovered. Also backs the live-partner search start and stop.
        /// </summary>
        private FindPartner findPartner;
        private PartnerDetails partnerDetails;
        private AddPartner addPartner;
        private DeletePartner deletePartner;
        private PartnerSettings partnerSettings;
        /// <summary>
        /// continentList, areaDetailsList, deleteArea, deleteAllArea, updateArea, addArea and
        /// freeSpace are the map-area group.
        /// </summary>
        private ContinentList continentList;
        private AreaDetailsList areaDetailsList;
        private DeleteArea deleteArea;
        private DeleteAllArea deleteAllArea;
        private UpdateArea updateArea;
        private AddArea addArea;
        private FreeSpace freeSpace;
        /// <summary>
        /// Backs the SyvoTor sync config read and its ERROR_CODE write.
        /// </summary>
        private SyvoTorSyncConfig syvoTorSyncConfig;
        private DeviceConfig deviceConfig;
        private LogConfig logConfig;
        private Average average;
        /// <summary>
        /// Named like its type, as GPSConfig is. Backs ReadMMPAsync and WriteMMPAsync.
        /// </summary>
        private MMP MMP;
        /// <summary>
        /// Backs the live-segment table read and write. Live-segment directories are uploaded
        /// through upload instead.
        /// </summary>
        private LiveSegment liveSegment;
        /// <summary>
        /// The systemConfig1 and systemConfig2 writes return bool, while the systemConfig3 write
        /// returns ERROR_CODE.
        /// </summary>
        private SystemConfig1 systemConfig1;
        private SystemConfig2 systemConfig2;
        private SystemConfig3 systemConfig3;
        private RiderInformation riderInformation;
        /// <summary>
        /// syvoTorLogin, syvoTorLogout and syvoTorNickName back the login, the logout and the
        /// nickname read.
        /// </summary>
        private SyvoTorLogin syvoTorLogin;
        private TrainingSetting trainingSetting;
        private TrainingAlert trainingAlert;
        private NavigationSetting navigationSetting;
        /// <summary>
        /// Read-only. Its fallback is new DateTime(0).
        /// </summary>
        private AGPSTransferDateTime agpsTransferDateTime;
        private BLEChannelSetting bleChannelSetting;
        /// <summary>
        /// Read-only. It is separate from the GPSConfig handler, which comes from a different UUID
        /// and backs different tables.
        /// </summary>
        private GPSInformation gpsInformation;
        private SyvoTorLogout syvoTorLogout;
        private SyvoTorNickName syvoTorNickName;
        /// <summary>
        /// Source of WifiDiscovered. findWifi, connectWifi, removeWifi and wifiConfig make up the
        /// Wi-Fi group.
        /// </summary>
        private FindWifi findWifi;
        private ConnectWifi connectWifi;
        private RemoveWifi removeWifi;
        private WifiConfig wifiConfig;

        /// <summary>
        /// Each event forwards to the handler that owns the notification. The handler has to exist
        /// when the subscription is made. Before InitializeAsync has created it, or when its
        /// characteristic was never discovered, add and remove are silently ignored, and such a
        /// subscription never fires even after a later initialization.
        /// </summary>
        public event EventHandler<SensorDiscoveredEventArgs> SensorDiscovered
        {
            // Subscribe only after InitializeAsync has returned NO_ERROR. Earlier subscriptions
            // are dropped without error.
            add { if (findSensor != null) findSensor.SensorDiscovered += value; }
            // Removal targets the same handler. A listener added before initialization and removed
            // afterwards meets a handler it was never attached to, and the -= then finds nothing
            // to remove.
            remove { if (findSensor != null) findSensor.SensorDiscovered -= value; }
        }

        /// <summary>
        /// Subscribing only attaches the listener to logNotification.
        /// StartUnuploadedLogNotificationAsync is a separate call that these accessors never make,
        /// and both need InitializeAsync to have created the handler.
        /// </summary>
        public event EventHandler<LogCountNotifiedEventArgs> LogCountNotified
        {
            add { if (logNotification != null) logNotification.LogCountNotified += value; }
            remove { if (logNotification != null) logNotification.LogCountNotified -= value; }
        }

        /// <summary>
        /// Listeners attach to findWifi, the same handler that StartSearchingWifiAsync and
        /// StopSearchingWifiAsync drive.
        /// </summary>
        public event EventHandler<WifiDiscoveredEventArgs> WifiDiscovered
        {
            add { if (findWifi != null) findWifi.WifiDiscovered += value; }
            remove { if (findWifi != null) findWifi.WifiDiscovered -= value; }
        }

        /// <summary>
        /// Listeners attach to findPartner, which the live-partner search methods also use.
        /// </summary>
        public event EventHandler<LivePartnerDiscoveredEventArgs> PartnerDiscovered
        {
            add { if (findPartner != null) findPartner.PartnerDiscovered += value; }
            remove { if (findPartner != null) findPartner.PartnerDiscovered -= value; }
        }

        /// <summary>
        /// Listeners attach to battery. StartBatteryNotificationAsync is a separate call that these
        /// accessors never make.
        /// </summary>
        public event EventHandler<BatteryNotifiedEventArgs> BatteryDataNotified
        {
            add { if (battery != null) battery.BatteryDataNotified += value; }
            remove { if (battery != null) battery.BatteryDataNotified -= value; }
        }

        /// <summary>
        /// A plain EventHandler with no payload, attached to heartBeat.
        /// </summary>
        public event EventHandler HeartBeated
        {
            add { if (heartBeat != null) heartBeat.HeartBeated += value; }
            remove { if (heartBeat != null) heartBeat.HeartBeated -= value; }
        }

        /// <summary>
        /// Listeners attach to locationNotification. StartLocationNotificationAsync and
        /// StopLocationNotificationAsync use the same handler.
        /// </summary>
        public event EventHandler<LocationNotifiedEventArgs> LocationNotified
        {
            add { if (locationNotification != null) locationNotification.LocationNotified += value; }
            remove { if (locationNotification != null) locationNotification.LocationNotified -= value; }
        }

        /// <summary>
        /// Computed on every access with no caching, so two reads can differ without any call into
        /// this class in between.
        /// </summary>
        public CacheDataProvider.DEVICE_STATUS DeviceStatus
        {
            get
            {
                // Read from BleDevice.State on every access, so it follows link changes without
                // being refreshed.
                switch (BleDevice.State)
                {
                    // Traced: Connected with isInitialized true gives CONNECTED. Connected with it
                    // false gives CONNECTING, the same value the Connecting case returns, so
                    // callers cannot tell those two apart from this property alone.
                    case Plugin.BLE.Abstractions.DeviceState.Connected:
                        // A link that is up does not count as CONNECTED until InitializeAsync has
                        // finished discovery and the MTU request. Until then it reports
                        // CONNECTING, so callers don't use handlers that are still null.
                        return isInitialized ? CacheDataProvider.DEVICE_STATUS.CONNECTED : CacheDataProvider.DEVICE_STATUS.CONNECTING;
                    case Plugin.BLE.Abstractions.DeviceState.Connecting:
                        return CacheDataProvider.DEVICE_STATUS.CONNECTING;
                    case Plugin.BLE.Abstractions.DeviceState.Disconnected:
                    // Limited is treated like a lost link. The status only returns to CONNECTED
                    // through a fresh Connected state with initialization already done.
                    case Plugin.BLE.Abstractions.DeviceState.Limited:
                        return CacheDataProvider.DEVICE_STATUS.DISCONNECTED;
                    // Reached only by a DeviceState value other than the four handled ones.
                    default:
                        return CacheDataProvider.DEVICE_STATUS.INVALID;
                }
            }
        }

        /// <summary>
        /// Zero until InitializeAsync completes. Set together with isInitialized, so a non-zero
        /// value implies initialization succeeded.
        /// </summary>
        public int CharacteristicCount { get; private set; }

        /// <summary>
        /// No Bluetooth traffic happens here. All handlers stay null until InitializeAsync
        /// succeeds, so every call before that returns its fallback.
        /// </summary>
        public CycleComputerDevice(IDevice device)
        {
            this.BleDevice = device;
        }

        /// <summary>
        /// The CancellationTokenSource parameter lets this method be passed straight to
        /// TaskSerializer.Run as a method group, in the same shape as the lambdas above.
        /// </summary>
        private Task<int> RequestMTUAsync(System.Threading.CancellationTokenSource canceller)
        {
            // Returns the plugin's result for the 512-byte request. InitializeAsync stores it in
            // DeviceMTUSize before the Android adjustment.
            return this.BleDevice.RequestMtuAsync(requestMTUSize);
        }

        /// <summary>
        /// Returns NO_ERROR only when all required services were found, characteristics were mapped
        /// and the MTU request completed. A failure at the MTU step surfaces as an exception, not
        /// as an ERROR_CODE.
        /// </summary>
        public async Task<ERROR_CODE> InitializeAsync()
        {
            // Counts characteristics across all services. It reaches CharacteristicCount only if
            // the method runs to the end, so any exception during discovery or the MTU step leaves
            // that property at zero.
            int characteristicsCount = 0;

            // Filled in CycleComputerServices order. The characteristic loop walks it in that same
            // order, which decides which handler survives when one UUID is exposed by two
            // services.
            var services = new List<IService>();
            try
            {
                // Every service in CycleComputerServices is required. The first one that is
                // missing or whose lookup throws ends initialization with SERVICE_NOT_FOUND,
                // before any characteristic handler is created.
                foreach (var guid in CycleComputerServices)
                {
                    try
                    {
                        // Each service lookup is given up to 180 seconds. With ten required
                        // services, a slow peer can hold InitializeAsync for a long time before it
                        // fails.
                        var service = await TaskSerializer.Run(
                            canceller => this.BleDevice.GetServiceAsync(guid, canceller.Token),
                            TimeSpan.FromSeconds(180));
                        // A null service and an exception from the lookup are reported the same
                        // way: logged, then returned as SERVICE_NOT_FOUND rather than propagated.
                        if (service == null)
                        {
                            Logger.W("Service Not Found : Service["+guid.ToString()+"]");
                            return ERROR_CODE.SERVICE_NOT_FOUND;
                        }
                        // Only non-null services are added, so the discovery loop below needs no
                        // null check.
                        services.Add(service);
                    }
                    catch (Exception e)
                    {
                        Logger.W("Service Not Found : Service["+guid.ToString()+"]");
                        Logger.LogException(e);
                        return ERROR_CODE.SERVICE_NOT_FOUND;
                    }
                }
            }
            catch (TimeoutException)
            {
                throw;
            }

            // Characteristics are enumerated only after all required services were found. A device
            // lacking any of them ends up with no handlers at all, rather than a partial set.
            foreach (var service in services)
            {
                // Characteristics are fetched service by service through TaskSerializer.Run with
                // no timeout argument, unlike the 180-second service lookup. An exception here
                // ends InitializeAsync with handlers from earlier services already built but
                // isInitialized still false.
                foreach (var ch in await TaskSerializer.Run(
                    canceller => service.GetCharacteristicsAsync()))
                {
                    // Handlers are picked by exact characteristic UUID. An unmatched
                    // characteristic is ignored. If the same UUID appears twice, the later one
                    // replaces the handler made from the earlier one.
                    if (ch.Id == CycleComputerBLEUUID.DisplayUUID)
                        this.display = new Display(ch);
                    else if (ch.Id == CycleComputerBLEUUID.ChainRingUUID)
                        this.chainRing = new ChainRing(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SprocketGearUUID)
                        this.sprocketGear = new SprocketGear(ch);
                    else if (ch.Id == CycleComputerBLEUUID.GPSUUID)
                        this.GPSConfig = new GPSConfig(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SoundUUID)
                        this.sound = new Sound(ch);
                    else if (ch.Id == CycleComputerBLEUUID.BikeInformation1UUID)
                        this.bikeInformation1 = new BikeInformation1(ch);
                    else if (ch.Id == CycleComputerBLEUUID.BikeInformation2UUID)
                        this.bikeInformation2 = new BikeInformation2(ch);
                    else if (ch.Id == CycleComputerBLEUUID.ReSenderANTDeviceUUID)
                        this.reSenderANTDevice = new ReSenderANTDevice(ch);
                    else if (ch.Id == CycleComputerBLEUUID.ReSenderBLEDeviceUUID)
                        this.reSenderBLEDevice = new ReSenderBLEDevice(ch);
                    else if (ch.Id == CycleComputerBLEUUID.BikeConfigUUID)
                        this.bikeConfig = new BikeConfig(ch);
                    else if (ch.Id == CycleComputerBLEUUID.BikeToolUUID)
                        this.bikeTool = new BikeTool(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SpeedPriorityUUID)
                        this.speedPriority = new SpeedPriority(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SensorNumberUUID)
                        this.sensorNumbers = new SensorNumbers(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SensorDetailsUUID)
                        this.sensorDetails = new SensorDetails(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SensorManufacturerNameUUID)
                        this.sensorManufacturerName = new SensorManufacturerName(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SensorModelNumberUUID)
                        this.sensorModelNumber = new SensorModelNumber(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SensorAddUUID)
                        this.sensorAdd = new SensorAdd(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SensorDeleteUUID)
                        this.sensorDelete = new SensorDelete(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SensorSettingsUUID)
                        this.sensorSettings = new SensorSettings(ch);
                    else if (ch.Id == CycleComputerBLEUUID.FindSensorUUID)
                        this.findSensor = new FindSensor(ch);
                    else if (ch.Id == CycleComputerBLEUUID.BikeFocusUUID)
                        this.bikeFocus = new BikeFocus(ch);
                    else if (ch.Id == CycleComputerBLEUUID.LightSensorDetailsUUID)
                        this.lightSensorDetails = new LightSensorDetails(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SensorDetailsExtendsUUID)
                        this.sensorDetailsExtends = new SensorDetailsExtends(ch);
                    else if (ch.Id == CycleComputerBLEUUID.StatusUUID)
                        this.status = new Status(ch);
                    else if (ch.Id == CycleComputerBLEUUID.BatteryUUID)
                        this.battery = new Battery(ch);
                    else if (ch.Id == CycleComputerBLEUUID.ControlUUID)
                        this.settingControl = new SettingControl(ch);
                    else if (ch.Id == CycleComputerBLEUUID.InitializeUUID)
                        this.initialize = new Initialize(ch);
                    else if (ch.Id == CycleComputerBLEUUID.LogNotificationUUID)
                        this.logNotification = new LogNotification(ch);
                    else if (ch.Id == CycleComputerBLEUUID.CurrentPageSetUUID)
                        this.currentPageSet = new CurrentPageSet(ch);
                    else if (ch.Id == CycleComputerBLEUUID.FirmwareUpdateUUID)
                        this.firmwareUpdate = new FirmwareUpdate(ch);
                    else if (ch.Id == CycleComputerBLEUUID.ANCSConfigUUID)
                        this.ancsConfig = new ANCSConfig(ch);
                    else if (ch.Id == CycleComputerBLEUUID.ANCSforAndroidUUID)
                        this.ancsforAndroid = new ANCSforAndroid(ch);
                    else if (ch.Id == CycleComputerBLEUUID.ApprovalUUID)
                        this.approval = new Approval(ch);
                    else if (ch.Id == CycleComputerBLEUUID.HeartBeatUUID)
                        this.heartBeat = new HeartBeat(ch);
                    else if (ch.Id == CycleComputerBLEUUID.CreateBondUUID)
                        this.createBond = new CreateBond(ch);
                    else if (ch.Id == CycleComputerBLEUUID.GenericCommunicationUUID)
                    {
                        // One characteristic backs three handlers here. Protocol version, virtual
                        // power and weather traffic all go through the same characteristic, so
                        // they share its notifications and its write channel.
                        this.protocolVersion = new ProtocolVersion(ch);
                        // If the generic UUID shows up again in a later service, all three
                        // handlers are rebuilt together from that later characteristic.
                        this.virtualPowerSetting = new VirtualPowerSetting(ch);
                        this.weatherInformation = new WeatherInformation(ch);
                    }
                    else if (ch.Id == CycleComputerBLEUUID.LocationNotificationUUID)
                        this.locationNotification = new LocationNotification(ch);
                    else if (ch.Id == CycleComputerBLEUUID.ManufacturerNameUUID)
                        this.manufacturerName = new ManufacturerName(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SoftwareRevisionUUID)
                        this.softwareRevision = new SoftwareRevision(ch);
                    else if (ch.Id == CycleComputerBLEUUID.HardwareRevisionUUID)
                        this.hardwareRevision = new HardwareRevision(ch);
                    else if (ch.Id == CycleComputerBLEUUID.ModelNumberUUID)
                        this.modelNumber = new ModelNumber(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SerialNumberUUID)
                        this.serialNumber = new SerialNumber(ch);
                    else if (ch.Id == CycleComputerBLEUUID.FileListUUID)
                        this.fileList = new FileList(ch);
                    else if (ch.Id == CycleComputerBLEUUID.FileRemoveUUID)
                        this.fileRemove = new FileRemove(ch);
                    else if (ch.Id == CycleComputerBLEUUID.ReadyUUID)
                        this.ready = new Ready(ch);
                    else if (ch.Id == CycleComputerBLEUUID.DownloadUUID)
                        this.download = new Download(ch);
                    else if (ch.Id == CycleComputerBLEUUID.UploadUUID)
                        this.upload = new Upload(ch);
                    else if (ch.Id == CycleComputerBLEUUID.LivePartnerAlertUUID)
                        this.livePartnerAlert = new LivePartnerAlert(ch);
                    else if (ch.Id == CycleComputerBLEUUID.FindPartnerUUID)
                        this.findPartner = new FindPartner(ch);
                    else if (ch.Id == CycleComputerBLEUUID.PartnerDetailsListUUID)
                        this.partnerDetails = new PartnerDetails(ch);
                    else if (ch.Id == CycleComputerBLEUUID.AddPartnerUUID)
                        this.addPartner = new AddPartner(ch);
                    else if (ch.Id == CycleComputerBLEUUID.DeletePartnerUUID)
                        this.deletePartner = new DeletePartner(ch);
                    else if (ch.Id == CycleComputerBLEUUID.PartnerSettingsUUID)
                        this.partnerSettings = new PartnerSettings(ch);
                    else if (ch.Id == CycleComputerBLEUUID.ContinentListUUID)
                        this.continentList = new ContinentList(ch);
                    else if (ch.Id == CycleComputerBLEUUID.AreaDetailListUUID)
                        this.areaDetailsList = new AreaDetailsList(ch);
                    else if (ch.Id == CycleComputerBLEUUID.DeleteAreaUUID)
                        this.deleteArea = new DeleteArea(ch);
                    else if (ch.Id == CycleComputerBLEUUID.DeleteAllAreaUUID)
                        this.deleteAllArea = new DeleteAllArea(ch);
                    else if (ch.Id == CycleComputerBLEUUID.UpdateAreaUUID)
                        this.updateArea = new UpdateArea(ch);
                    else if (ch.Id == CycleComputerBLEUUID.AddAreaUUID)
                        this.addArea = new AddArea(ch);
                    else if (ch.Id == CycleComputerBLEUUID.FreeSpaceUUID)
                        this.freeSpace = new FreeSpace(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SyvoTorSyncConfigUUID)
                        this.syvoTorSyncConfig = new SyvoTorSyncConfig(ch);
                    else if (ch.Id == CycleComputerBLEUUID.DeviceConfigUUID)
                        this.deviceConfig = new DeviceConfig(ch);
                    else if (ch.Id == CycleComputerBLEUUID.LogConfigUUID)
                        this.logConfig = new LogConfig(ch);
                    else if (ch.Id == CycleComputerBLEUUID.AverageUUID)
                        this.average = new Average(ch);
                    else if (ch.Id == CycleComputerBLEUUID.MMPUUID)
                        this.MMP = new MMP(ch);
                    else if (ch.Id == CycleComputerBLEUUID.LiveSegmentUUID)
                        this.liveSegment = new LiveSegment(ch);
                    else if (ch.Id == CycleComputerBLEUUID.System1ConfigUUID)
                        this.systemConfig1 = new SystemConfig1(ch);
                    else if (ch.Id == CycleComputerBLEUUID.System2ConfigUUID)
                        this.systemConfig2 = new SystemConfig2(ch);
                    else if (ch.Id == CycleComputerBLEUUID.System3ConfigUUID)
                        this.systemConfig3 = new SystemConfig3(ch);
                    else if (ch.Id == CycleComputerBLEUUID.RiderInformationUUID)
                        this.riderInformation = new RiderInformation(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SyvoTorLoginUUID)
                        this.syvoTorLogin = new SyvoTorLogin(ch);
                    else if (ch.Id == CycleComputerBLEUUID.TrainingSettingUUID)
                        this.trainingSetting = new TrainingSetting(ch);
                    else if (ch.Id == CycleComputerBLEUUID.TrainingAlertUUID)
                        this.trainingAlert = new TrainingAlert(ch);
                    else if (ch.Id == CycleComputerBLEUUID.NavigationSettingUUID)
                        this.navigationSetting = new NavigationSetting(ch);
                    else if (ch.Id == CycleComputerBLEUUID.AGPSTransferDateUUID)
                        this.agpsTransferDateTime = new AGPSTransferDateTime(ch);
                    else if (ch.Id == CycleComputerBLEUUID.BLEChannelSettingUUID)
                        this.bleChannelSetting = new BLEChannelSetting(ch);
                    else if (ch.Id == CycleComputerBLEUUID.GPSInformationUUID)
                        this.gpsInformation = new GPSInformation(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SyvoTorLogoutUUID)
                        this.syvoTorLogout = new SyvoTorLogout(ch);
                    else if (ch.Id == CycleComputerBLEUUID.SyvoTorNickNameUUID)
                        this.syvoTorNickName = new SyvoTorNickName(ch);
                    else if (ch.Id == CycleComputerBLEUUID.FindWifiUUID)
                        this.findWifi = new FindWifi(ch);
                    else if (ch.Id == CycleComputerBLEUUID.ConnectWifiUUID)
                        this.connectWifi = new ConnectWifi(ch);
                    else if (ch.Id == CycleComputerBLEUUID.RemoveWifiUUID)
                        this.removeWifi = new RemoveWifi(ch);
                    else if (ch.Id == CycleComputerBLEUUID.WifiConfigUUID)
                        this.wifiConfig = new WifiConfig(ch);
                    // Every characteristic is counted, including those that match no UUID below.
                    // CharacteristicCount is therefore the total seen across all services, not the
                    // number of handlers created.
                    ++characteristicsCount;
                }
            }

            // The MTU request runs after characteristic discovery. The value stored is whatever
            // the peer granted, which may be less than requestMTUSize.
            this.DeviceMTUSize = await TaskSerializer.Run<int>(this.RequestMTUAsync);

            // Device here is Xamarin.Forms.Device, a static platform check, not BleDevice.
            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android the usable size is taken as 4 bytes less than the negotiated MTU. For
                // example, a granted 512 is stored as 508 and a granted 185 as 181. Other
                // platforms keep the figure as granted, so DeviceMTUSize differs by platform for
                // the same peer.
                this.DeviceMTUSize -= 4;
            }

            // This is set only after every service was found and the MTU request returned. If
            // InitializeAsync returns early or throws, the flag stays false and a connected device
            // keeps reporting CONNECTING.
            isInitialized = true;
            // Example: services exposing 3, 0 and 14 characteristics give 17 here, however many
            // handlers were created.
            this.CharacteristicCount = characteristicsCount;
            // The logged MTU is the value after any Android adjustment, so a granted 247 appears
            // there as 243.
            Logger.I(string.Format("CycleComputerDevice(Name:{0}) Initialized : MTUSize[{1}], Characteristics[{2}]",
                this.BleDevice.Name, this.DeviceMTUSize,characteristicsCount));
            return ERROR_CODE.NO_ERROR;
        }

        #region Device Control

        /// <summary>
        /// Only characteristic handlers are disposed. BleDevice belongs to the caller and stays
        /// connected. The null checks let Dispose run safely after a failed or skipped
        /// InitializeAsync and more than once.
        /// </summary>
        public void Dispose()
        {
            // Handlers are released group by group: bike, sensor and display handlers first, then
            // the setting and generic-characteristic handlers, then file transfer, partners, map
            // areas, statistics and account. The last group includes every handler behind this
            // class's events.
            this.bikeInformation2?.Dispose();

            this.sensorAdd?.Dispose();
            this.sensorDetails?.Dispose();
            this.sensorDelete?.Dispose();
            this.sensorManufacturerName?.Dispose();
            this.sensorModelNumber?.Dispose();
            this.sensorSettings?.Dispose();
            this.sound?.Dispose();
            this.display?.Dispose();
            this.lightSensorDetails?.Dispose();
            this.sensorDetailsExtends?.Dispose();

            this.firmwareUpdate?.Dispose();
            this.settingControl?.Dispose();
            // protocolVersion and virtualPowerSetting share one characteristic, but each handler
            // is disposed on its own.
            this.protocolVersion?.Dispose();
            this.virtualPowerSetting?.Dispose();

            this.download?.Dispose();
            this.fileList?.Dispose();
            this.ready?.Dispose();
            this.upload?.Dispose();

            this.addPartner?.Dispose();
            this.partnerDetails?.Dispose();

            this.addArea?.Dispose();
            this.areaDetailsList?.Dispose();
            this.continentList?.Dispose();
            this.deleteAllArea?.Dispose();
            this.deleteArea?.Dispose();
            this.updateArea?.Dispose();

            // No field is cleared after its Dispose call, so a public method called after Dispose
            // still forwards to the disposed handler rather than returning its fallback.
            this.average?.Dispose();
            this.syvoTorLogin?.Dispose();
            this.syvoTorSyncConfig?.Dispose();
            this.MMP?.Dispose();
            this.riderInformation?.Dispose();
            this.systemConfig3?.Dispose();

            this.currentPageSet?.Dispose();
            this.syvoTorLogout?.Dispose();
            this.connectWifi?.Dispose();
            this.wifiConfig?.Dispose();
            // This method itself does not detach listeners added through the event accessors
            // before it disposes these handlers.
            this.battery?.Dispose();
            this.findPartner?.Dispose();
            this.findSensor?.Dispose();
            this.findWifi?.Dispose();
            this.logNotification?.Dispose();
            this.heartBeat?.Dispose();
            this.locationNotification?.Dispose();
        }

        public Task<Table.BikeDisplayTable> ReadDisplayAsync(int bikeID)
        {
            // Facade rule used throughout this region: a missing characteristic gives null for
            // tables and data objects, false for bool results, CHARACTERISTIC_NOT_FOUND for
            // ERROR_CODE results, an empty string for text and -1 for counts. No call here throws
            // for a missing characteristic.
            return this.display?.ReadDisplayAsync(bikeID) ?? Task.FromResult<Table.BikeDisplayTable>(null);
        }
        /// <summary>
        /// Goes to the same display handler as ReadDisplayAsync. No bikeID parameter is taken, so
        /// any bike identity for the write has to travel inside displayTable.
        /// </summary>
        public Task<bool> WriteDisplayAsync(Table.BikeDisplayTable displayTable)
        {
            return this.display?.WriteDisplayAsync(displayTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Same per-bike read pattern as ReadDisplayAsync, backed by the handler for ChainRingUUID.
        /// </summary>
        public Task<Table.BikeChainRingTable> ReadChainRingAsync(int bikeID)
        {
            return this.chainRing?.ReadChainRingAsync(bikeID) ?? Task.FromResult<Table.BikeChainRingTable>(null);
        }
        /// <summary>
        /// Pairs with ReadChainRingAsync on one handler, so a device lacking ChainRingUUID makes
        /// the read give null and this write give false.
        /// </summary>
        public Task<bool> WriteChainRingAsync(Table.BikeChainRingTable gearTable)
        {
            return this.chainRing?.WriteChainRingAsync(gearTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Backed by SprocketGearUUID. As with the chain-ring pair, the read takes bikeID and the
        /// write takes only the table.
        /// </summary>
        public Task<Table.BikeSprocketGearTable> ReadSprocketGearAsync(int bikeID)
        {
            return this.sprocketGear?.ReadSprocketGearAsync(bikeID) ?? Task.FromResult<Table.BikeSprocketGearTable>(null);
        }
        public Task<bool> WriteSprocketGearAsync(Table.BikeSprocketGearTable sprocketGearTable)
        {
            return this.sprocketGear?.WriteSprocketGearAsync(sprocketGearTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Forwards to the field named GPSConfig, not to gpsInformation. The two come from
        /// different UUIDs and back different tables.
        /// </summary>
        public Task<Table.BikeGPSTable> ReadGPSAsync(int bikeID)
        {
            return this.GPSConfig?.ReadGPSAsync(bikeID) ?? Task.FromResult<Table.BikeGPSTable>(null);
        }
        /// <summary>
        /// Bool result, so a false here cannot be told apart from a false returned by the handler
        /// itself.
        /// </summary>
        public Task<bool> WriteGPSAsync(Table.BikeGPSTable GPSTable)
        {
            return this.GPSConfig?.WriteGPSAsync(GPSTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Backed by SoundUUID, with the usual per-bike read and table write.
        /// </summary>
        public Task<Table.BikeSoundTable> ReadSoundAsync(int bikeID)
        {
            return this.sound?.ReadSoundAsync(bikeID) ?? Task.FromResult<Table.BikeSoundTable>(null);
        }
        public Task<bool> WriteSoundAsync(Table.BikeSoundTable soundTable)
        {
            return this.sound?.WriteSoundAsync(soundTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// First of two bike-information pairs, each on its own UUID.
        /// </summary>
        public Task<Table.BikeInformation1Table> ReadBikeInformation1Async(int bikeID)
        {
            return this.bikeInformation1?.ReadBikeInformation1Async(bikeID) ?? Task.FromResult<Table.BikeInformation1Table>(null);
        }
        /// <summary>
        /// Returns bool, where the second pair's write returns ERROR_CODE, so callers handle the
        /// two results differently.
        /// </summary>
        public Task<bool> WriteBikeInformation1Async(Table.BikeInformation1Table bikeInformation1Table)
        {
            return this.bikeInformation1?.WriteBikeInformation1Async(bikeInformation1Table) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Reads the second bike-information table for bikeID. Null when BikeInformation2UUID was
        /// absent.
        /// </summary>
        public Task<Table.BikeInformation2Table> ReadBikeInformation2Async(int bikeID)
        {
            return this.bikeInformation2?.ReadBikeInformation2Async(bikeID) ?? Task.FromResult<Table.BikeInformation2Table>(null);
        }
        public Task<ERROR_CODE> WriteBikeInformation2Async(Table.BikeInformation2Table bikeInformation2Table)
        {
            // Unlike the bool writers above, this write reports an ERROR_CODE, so a missing
            // characteristic shows up as CHARACTERISTIC_NOT_FOUND instead of a plain false.
            return this.bikeInformation2?.WriteBikeInformation2Async(bikeInformation2Table) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        public Task<int> ReadReSenderANTDeviceAsync()
        {
            // -1 marks a missing characteristic, a value no real count or index takes.
            return this.reSenderANTDevice?.ReadReSenderANTDeviceAsync() ?? Task.FromResult<int>(-1);
        }
        public Task<string> ReadReSenderBLEDeviceAsync()
        {
            // An empty string stands for a missing characteristic. Callers cannot tell it from a
            // device that reports an empty name.
            return this.reSenderBLEDevice?.ReadReSenderBLEDeviceAsync() ?? Task.FromResult<string>("");
        }
        /// <summary>
        /// Unlike the per-bike reads above, this read takes no bikeID.
        /// </summary>
        public Task<Table.BikeConfigTable> ReadBikeConfigAsync()
        {
            return this.bikeConfig?.ReadBikeConfigAsync() ?? Task.FromResult<Table.BikeConfigTable>(null);
        }
        /// <summary>
        /// Bool result. False also covers a missing BikeConfigUUID.
        /// </summary>
        public Task<bool> WriteBikeConfigAsync(Table.BikeConfigTable bikeConfigTable)
        {
            return this.bikeConfig?.WriteBikeConfigAsync(bikeConfigTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Returns BikeSensorNumbersData rather than a cache table, and has no write counterpart in
        /// this class.
        /// </summary>
        public Task<BikeSensorNumbersData> ReadSensorNumbersAsync(int bikeID)
        {
            return this.sensorNumbers?.ReadSensorNumbersAsync(bikeID) ?? Task.FromResult<BikeSensorNumbersData>(null);
        }
        /// <summary>
        /// Per-bike read on the handler for BikeToolUUID. WriteToolAsync below shares that handler.
        /// </summary>
        public Task<Table.BikeToolTable> ReadToolAsync(int bikeID)
        {
            return this.bikeTool?.ReadToolAsync(bikeID) ?? Task.FromResult<Table.BikeToolTable>(null);
        }
        public Task<bool> WriteToolAsync(Table.BikeToolTable bikeToolTable)
        {
            return this.bikeTool?.WriteToolAsync(bikeToolTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Per-bike read on the SpeedPriorityUUID handler, paired with WriteSpeedPriorityAsync.
        /// </summary>
        public Task<Table.BikeSpeedPriorityTable> ReadSpeedPriorityAsync(int bikeID)
        {
            return this.speedPriority?.ReadSpeedPriorityAsync(bikeID) ?? Task.FromResult<Table.BikeSpeedPriorityTable>(null);
        }
        public Task<bool> WriteSpeedPriorityAsync(Table.BikeSpeedPriorityTable bikeSpeedPriorityTable)
        {
            return this.speedPriority?.WriteSpeedPriorityAsync(bikeSpeedPriorityTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Both bikeID and sensorType are passed through, so one handler answers for different
        /// sensor types.
        /// </summary>
        public Task<BikeSensorDetailsData> ReadSensorDetailsAsync(int bikeID, CacheDataProvider.SENSOR_TYPE sensorType)
        {
            return this.sensorDetails?.ReadSensorDetailsAsync(bikeID, sensorType) ?? Task.FromResult<BikeSensorDetailsData>(null);
        }
        /// <summary>
        /// Same bikeID and sensorType key as ReadSensorDetailsAsync, but on its own characteristic.
        /// </summary>
        public Task<Table.BikeSensorManufacturerNameData> ReadSensorManufacturerNameAsync(int bikeID, CacheDataProvider.SENSOR_TYPE sensorType)
        {
            return this.sensorManufacturerName?.ReadSensorManufacturerNameAsync(bikeID, sensorType) ?? Task.FromResult<Table.BikeSensorManufacturerNameData>(null);
        }
        /// <summary>
        /// The same key pair again, on the SensorModelNumberUUID handler.
        /// </summary>
        public Task<Table.BikeSensorModelNumberData> ReadSensorModelNumberAsync(int bikeID, CacheDataProvider.SENSOR_TYPE sensorType)
        {
            return this.sensorModelNumber?.ReadSensorModelNumberAsync(bikeID, sensorType) ?? Task.FromResult<Table.BikeSensorModelNumberData>(null);
        }
        /// <summary>
        /// The sensor add, delete and settings writes all return ERROR_CODE, so each can report
        /// CHARACTERISTIC_NOT_FOUND on its own.
        /// </summary>
        public Task<ERROR_CODE> WriteSensorAddAsync(BikeSensorAddData bikeSensorAddData)
        {
            return this.sensorAdd?.WriteSensorAddAsync(bikeSensorAddData) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Takes lightId in addition to bikeID and sensorType. All three are forwarded unchanged.
        /// </summary>
        public Task<ERROR_CODE> WriteSensorDeleteAsync(int bikeID, CacheDataProvider.SENSOR_TYPE sensorType, int lightId)
        {
            return this.sensorDelete?.WriteSensorDeleteAsync(bikeID, sensorType, lightId) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        public Task<ERROR_CODE> WriteSensorSettingsAsync(BikeSensorSettingsData bikeSensorSettingsData)
        {
            return this.sensorSettings?.WriteSensorSettingsAsync(bikeSensorSettingsData) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Sensors found by the search arrive through SensorDiscovered, not through this task.
        /// Subscribe to that event after InitializeAsync and before starting.
        /// </summary>
        public Task<bool> StartSearchingSensorAsync()
        {
            return this.findSensor?.StartSearchingSensorAsync() ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Stops through the same findSensor handler. False means either no handler or a false from
        /// it.
        /// </summary>
        public Task<bool> StopSearchingSensorAsync()
        {
            return this.findSensor?.StopSearchingSensorAsync() ?? Task.FromResult<bool>(false);
        }
        public Task<int> ReadFocusedBikeIdAsync()
        {
            // A missing characteristic yields 0, the same value a device could report as a real
            // bike id.
            return this.bikeFocus?.ReadFocusedBikeIdAsync() ?? Task.FromResult<int>((int)0);
        }
        /// <summary>
        /// Bool write of the focused id. It shares bikeFocus with the read, whose fallback is 0.
        /// </summary>
        public Task<bool> WriteFocusedBikeIdAsync(int focusedId)
        {
            return this.bikeFocus?.WriteFocusedBikeIdAsync(focusedId) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// The firmwareVersion string is forwarded with the bike and light ids, so the handler
        /// receives whatever firmware string the caller supplies.
        /// </summary>
        public Task<Table.BikeLightDetailsTable> ReadLightSensorDetailsAsync(int bikeId, int lightId, string firmwareVersion)
        {
            return this.lightSensorDetails?.ReadLightSensorDetailsAsync(bikeId, lightId, firmwareVersion) ?? Task.FromResult<Table.BikeLightDetailsTable>(null);
        }
        /// <summary>
        /// Same firmwareVersion pass-through as the read, but with an ERROR_CODE result.
        /// </summary>
        public Task<ERROR_CODE> WriteLightSensorDetailsAsync(Table.BikeLightDetailsTable lightDetailsTable, string firmwareVersion)
        {
            return this.lightSensorDetails?.WriteLightSensorDetailsAsync(lightDetailsTable, firmwareVersion) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Forwards to the handler built for SensorDetailsExtendsUUID, keyed by bikeId only.
        /// </summary>
        public Task<LightDetailsExtendsData> ReadLightDetailsExtendsAsync(int bikeId)
        {
            return this.sensorDetailsExtends?.ReadLightDetailsExtendsAsync(bikeId) ?? Task.FromResult<LightDetailsExtendsData>(null);
        }
        /// <summary>
        /// Read-only status snapshot. Null when StatusUUID was not found.
        /// </summary>
        public Task<StatusData> ReadStatusDataAsync()
        {
            return this.status?.ReadStatusDataAsync() ?? Task.FromResult<StatusData>(null);
        }
        public Task StartBatteryNotificationAsync()
        {
            // A completed task lets callers await start and stop uniformly. When the
            // characteristic is missing nothing is subscribed and BatteryDataNotified never fires.
            return this.battery?.StartBatteryNotificationAsync() ?? Task.FromResult<object>(null);
        }
        /// <summary>
        /// Also completes at once when no battery handler exists.
        /// </summary>
        public Task StopBatteryNotificationAsync()
        {
            return this.battery?.StopBatteryNotificationAsync() ?? Task.FromResult<object>(null);
        }
        /// <summary>
        /// A one-off read on the handler that also drives BatteryDataNotified. This method does not
        /// call StartBatteryNotificationAsync.
        /// </summary>
        public Task<BatteryData> ReadBatteryDataAsync()
        {
            return this.battery?.ReadBatteryDataAsync() ?? Task.FromResult<BatteryData>(null);
        }
        /// <summary>
        /// Bool read on settingControl. False covers both a missing characteristic and a false from
        /// the handler.
        /// </summary>
        public Task<bool> ReadCurrentSettingStatusAsync()
        {
            return this.settingControl?.ReadCurrentSettingStatusAsync() ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// isSettingnow and timezone go to the handler together. The result is ERROR_CODE, unlike
        /// the bool read.
        /// </summary>
        public Task<ERROR_CODE> WriteCurrentSettingStatusAsync(bool isSettingnow, string timezone)
        {
            return this.settingControl?.WriteCurrentSettingStatusAsync(isSettingnow,timezone) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Distinct from InitializeAsync: it forwards to the handler built for InitializeUUID, so
        /// it needs InitializeAsync to have run first.
        /// </summary>
        public Task<bool> InitializeDeviceAsync()
        {
            return this.initialize?.InitializeDeviceAsync() ?? Task.FromResult<bool>(false);
        }
        public Task StartUnuploadedLogNotificationAsync()
        {
            // As with battery, a missing characteristic completes at once and LogCountNotified
            // never fires.
            return this.logNotification?.StartUnuploadedLogNotificationAsync() ?? Task.FromResult<object>(null);
        }
        /// <summary>
        /// Completes at once when no logNotification handler exists.
        /// </summary>
        public Task StopUnuploadedLogNotificationAsync()
        {
            return this.logNotification?.StopUnuploadedLogNotificationAsync() ?? Task.FromResult<object>(null);
        }
        public Task<int> ReadUnUploadedLogCountAsync()
        {
            // -1 means the characteristic is missing, distinct from a real count of zero
            // unuploaded logs.
            return this.logNotification?.ReadUnUploadedLogCountAsync() ?? Task.FromResult<int>(-1);
        }
        /// <summary>
        /// Read of the page set. The write below accepts the same CurrentPageSetData type.
        /// </summary>
        public Task<CurrentPageSetData> ReadCurrentPageSetAsync()
        {
            return this.currentPageSet?.ReadCurrentPageSetAsync() ?? Task.FromResult<CurrentPageSetData>(null);
        }
        public Task<bool> WriteCurrentPageSetAsync(CurrentPageSetData currentPageSetData)
        {
            return this.currentPageSet?.WriteCurrentPageSetAsync(currentPageSetData) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// version is forwarded unchanged. The ERROR_CODE result separates a missing
        /// FirmwareUpdateUUID from the handler's own results.
        /// </summary>
        public Task<ERROR_CODE> StartFirmwareUpadteAsync(string version)
        {
            return this.firmwareUpdate?.StartFirmwareUpdateAsync(version) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Returns the cache layer's IncomingTable, the same type WriteANCSConfigAsync accepts.
        /// </summary>
        public Task<Table.IncomingTable> ReadANCSConfigAsync()
        {
            return this.ancsConfig?.ReadANCSConfigAsync() ?? Task.FromResult<Table.IncomingTable>(null);
        }
        public Task<bool> WriteANCSConfigAsync(Table.IncomingTable incomingTable)
        {
            return this.ancsConfig?.WriteANCSConfigAsync(incomingTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Forwards the category and three content strings unchanged to the handler for
        /// ANCSforAndroidUUID. Bool result.
        /// </summary>
        public Task<bool> WriteANCSforAndroidAsynd(CacheDataProvider.ANCS_CATEGORY category, string content1, string content2, string content3)
        {
            return this.ancsforAndroid?.WriteANCSforAndroidAsync(category,content1,content2,content3) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Bool result from the approval handler. False when ApprovalUUID was absent.
        /// </summary>
        public Task<bool> SendApprovalRequestAsync()
        {
            return this.approval?.SendApprovalRequestAsync() ?? Task.FromResult<bool>(false);
        }
        public Task StartHeartBeatingNotificationAsync()
        {
            // Start, stop and send all fall back without error when the characteristic is missing,
            // and HeartBeated then never fires.
            return this.heartBeat?.StartHeartBeatingNotificationAsync() ?? Task.FromResult<object>(null);
        }
        public Task StopHeartBeatingNotificationAsync()
        {
            return this.heartBeat?.StopHeatBeatingNotificationAsync() ?? Task.FromResult<object>(null);
        }
        /// <summary>
        /// Sending does not depend on HeartBeated subscribers or on the start call. It forwards to
        /// heartBeat on its own.
        /// </summary>
        public Task<bool> SendHeartBeatingAsync()
        {
            return this.heartBeat?.SendHeartBeatingAsync() ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// The argument is forwarded as given. The class's own isInitialized field is not consulted
        /// here.
        /// </summary>
        public Task<bool> SendBondingRequestAsync(bool isInitialized)
        {
            return this.createBond?.SendBondingRequestAsync(isInitialized) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Reads through the handler on the shared generic characteristic.
        /// </summary>
        public Task<ProtocolVersionData> ReadProtocolVersionDataAsync()
        {
            return this.protocolVersion?.ReadProtocolVersionAsync() ?? Task.FromResult<ProtocolVersionData>(null);
        }
        /// <summary>
        /// Pairs with LocationNotified. This start call and the event accessor each need
        /// locationNotification to exist.
        /// </summary>
        public Task StartLocationNotificationAsync()
        {
            return this.locationNotification?.StartLocationNotificationAsync() ?? Task.FromResult<object>(null);
        }
        public Task StopLocationNotificationAsync()
        {
            return this.locationNotification?.StopLocationNotificationAsync() ?? Task.FromResult<object>(null);
        }
        /// <summary>
        /// Per-bike read on the shared generic characteristic. Its write below reports through
        /// GenericWriteResultData.
        /// </summary>
        public Task<Table.VirtualPowerSettingTable> ReadVirtualPowerSettingAsync(int bikeId)
        {
            return this.virtualPowerSetting?.ReadVirtualPowerSettingAsync(bikeId) ?? Task.FromResult<Table.VirtualPowerSettingTable>(null);
        }
        public Task<GenericWriteResultData> WriteVirtualPowerSettingAsync(Table.VirtualPowerSettingTable virtualPowerSettingTable)
        {
            // Writes on the shared generic characteristic report through GenericWriteResultData. A
            // missing characteristic is wrapped as CHARACTERISTIC_NOT_FOUND rather than returned
            // as null.
            return this.virtualPowerSetting?.WriteVirtualPowerSettingAsync(virtualPowerSettingTable) ?? Task.FromResult(new GenericWriteResultData(ERROR_CODE.CHARACTERISTIC_NOT_FOUND));
        }
        public Task<GenericWriteResultData> WriteWeatherInformationAsync(WeatherInfoDownloader.Result info)
        {
            // The weather write uses the same characteristic as virtual power and the protocol
            // version.
            return this.weatherInformation?.WriteWeatherInformationAsync(info) ?? Task.FromResult(new GenericWriteResultData(ERROR_CODE.CHARACTERISTIC_NOT_FOUND));
        }
        /// <summary>
        /// Manufacturer name, software revision, hardware revision, model number and serial number
        /// share the empty-string fallback, so an empty result can mean the characteristic was
        /// missing.
        /// </summary>
        public Task<string> ReadManufacturerNameAsync()
        {
            return this.manufacturerName?.ReadManufacturerNameAsync() ?? Task.FromResult<string>("");
        }
        public Task<string> ReadSoftwareRevisionAsync()
        {
            return this.softwareRevision?.ReadSoftwareRevisionAsync() ?? Task.FromResult<string>("");
        }
        public Task<string> ReadHardwareRevisionAsync()
        {
            return this.hardwareRevision?.ReadHardwareRevisionAsync() ?? Task.FromResult<string>("");
        }
        public Task<string> ReadModelNumberAsync()
        {
            return this.modelNumber?.ReadModelNumberAsync() ?? Task.FromResult<string>("");
        }
        public Task<string> ReadSerialNumberAsync()
        {
            return this.serialNumber?.ReadSerialNumberAsync() ?? Task.FromResult<string>("");
        }
        public Task<IList<ListedFileData>> GetFileListAsync(CacheDataProvider.FILE_TYPE fileType)
        {
            // Null, not an empty list, means the characteristic is missing. An empty list is a
            // real answer from the device.
            return this.fileList?.GetFileListAsync(fileType) ?? Task.FromResult<IList<ListedFileData>>(null);
        }
        /// <summary>
        /// fileType and fileName are forwarded unchanged. Bool result.
        /// </summary>
        public Task<bool> RemoveFileAsync(CacheDataProvider.FILE_TYPE fileType, string fileName)
        {
            return this.fileRemove?.RemoveFileAsync(fileType, fileName) ?? Task.FromResult<bool>(false);
        }
        public Task<ReadyData> ReadyIOAsync(string fileName, CacheDataProvider.FILE_TYPE FileType)
        {
            // DownloadAsync takes the ReadyData returned here. A null result, including one caused
            // by a missing characteristic, leaves nothing to download.
            return this.ready?.ReadyIOAsync(fileName, FileType) ?? Task.FromResult<ReadyData>(null);
        }
        /// <summary>
        /// destFilePath and isLogFile are forwarded with the ReadyData. A missing DownloadUUID
        /// gives false even when ReadyIOAsync succeeded.
        /// </summary>
        public Task<bool> DownloadAsync(ReadyData readyData, string destFilePath,bool isLogFile)
        {
            return this.download?.DownloadAsync(readyData, destFilePath,isLogFile) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// mtuSize is supplied by the caller rather than read from DeviceMTUSize, so the Android
        /// adjustment applies only when the caller passes that property.
        /// </summary>
        public Task<ERROR_CODE> UploadPageSetFileAsync(string filePath, int mtuSize)
        {
            return this.upload?.UploadPageSetFileAsync(filePath, mtuSize) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Same shape as UploadPageSetFileAsync: a file path, a caller-supplied mtuSize and an
        /// ERROR_CODE result.
        /// </summary>
        public Task<ERROR_CODE> UploadTrainingFileAsync(string filePath, int mtuSize)
        {
            return this.upload?.UploadTrainingFileAsync(filePath, mtuSize) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        public Task<ERROR_CODE> UploadCourseFileAsync(string filePath, int mtuSize)
        {
            return this.upload?.UploadCourseFileAsync(filePath, mtuSize) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        public Task<ERROR_CODE> UploadLiveSegmentDirectoryAsync(string directoryPath, int mtuSize)
        {
            // Takes a directory path, unlike the other upload methods, which take a single file
            // path.
            return this.upload?.UploadLiveSegmentDirectoryAsync(directoryPath, mtuSize) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        public Task<ERROR_CODE> UploadAGPSFileAsync(string filePath, int mtuSize)
        {
            return this.upload?.UploadAGPSFileAsync(filePath, mtuSize) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Goes through the upload handler. It is separate from LoginSyvoTorAsync, which uses the
        /// SyvoTorLoginUUID handler.
        /// </summary>
        public Task<ERROR_CODE> UploadSyvoTorLoginFileAsync(string filePath, int mtuSize)
        {
            return this.upload?.UploadSyvoTorLoginFileAsync(filePath,mtuSize) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Like the other upload methods, returns CHARACTERISTIC_NOT_FOUND when UploadUUID was
        /// absent.
        /// </summary>
        public Task<ERROR_CODE> UploadDebugLogFileAsync(string filePath, int mtuSize)
        {
            return this.upload?.UploadDebugLogFileAsync(filePath, mtuSize) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Reads the live-partner alert table, paired with the bool write below.
        /// </summary>
        public Task<CacheDataProvider.Table.LivePartnerAlertTable> ReadLivePartnerAlertAsync()
        {
            return this.livePartnerAlert?.ReadLivePartnerAlertAsync() ?? Task.FromResult<CacheDataProvider.Table.LivePartnerAlertTable>(null);
        }
        public Task<bool> WriteLivePartnerAlertAsync(CacheDataProvider.Table.LivePartnerAlertTable livePartnerAlertTable)
        {
            return this.livePartnerAlert?.WriteLivePartnerAlertAsync(livePartnerAlertTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Found partners come through PartnerDiscovered, which attaches to this same findPartner
        /// handler.
        /// </summary>
        public Task<bool> StartSearchingLivePartnerAsync()
        {
            return this.findPartner?.StartSearchingLivePartnerAsync() ?? Task.FromResult<bool>(false);
        }
        public Task<bool> StopSearchingLivePartnerAsync()
        {
            return this.findPartner?.StopSearchingLivePartnerAsync() ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// channel is forwarded unchanged. Null when PartnerDetailsListUUID was absent.
        /// </summary>
        public Task<CacheDataProvider.Table.PartnerTable> ReadPartnerDetailsAsync(int channel)
        {
            return this.partnerDetails?.ReadPartnerDetailsAsync(channel) ?? Task.FromResult<CacheDataProvider.Table.PartnerTable>(null);
        }
        public Task<AddedPartnerData> AddLivePartnerAsync(PartnerChannelData partnerChannelData)
        {
            // Null means the characteristic is missing or the add yielded no data. Check it before
            // using the channel details.
            return this.addPartner?.AddPartnerAsync(partnerChannelData) ?? Task.FromResult<AddedPartnerData>(null);
        }
        /// <summary>
        /// Takes a channel number, as ReadPartnerDetailsAsync does. Bool result.
        /// </summary>
        public Task<bool> DeleteLivePartnerAsync(int channelNumber)
        {
            return this.deletePartner?.DeletePartnerAsync(channelNumber) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// channel and partnerNumber go to partnerSettings. False when PartnerSettingsUUID was
        /// absent.
        /// </summary>
        public Task<bool> ChangePartnerNumberAsync(int channel, int partnerNumber)
        {
            return this.partnerSettings?.ChangePartnerNumberAsync(channel, partnerNumber) ?? Task.FromResult(false);
        }
        public Task<IList<string>> ReadContinentNameListAsync()
        {
            // Null means the characteristic is missing, as distinct from an empty continent list.
            return this.continentList?.ReadContinentListNameAsync() ?? Task.FromResult<IList<string>>(null);
        }
        /// <summary>
        /// continent is forwarded unchanged. Null again marks a missing characteristic, as opposed
        /// to an empty list.
        /// </summary>
        public Task<IList<CacheDataProvider.Table.DownloadedMapsTable>> ReadAreaDetailsListAsync(string continent)
        {
            return this.areaDetailsList?.ReadAreaDetailsListAsync(continent) ?? Task.FromResult<IList<CacheDataProvider.Table.DownloadedMapsTable>>(null);
        }
        /// <summary>
        /// Map-area deletes, updates and adds all return ERROR_CODE, each from its own handler.
        /// </summary>
        public Task<ERROR_CODE> DeleteAreaAsync(CacheDataProvider.Table.DownloadedMapsTable mapsTable)
        {
            return this.deleteArea?.DeleteAreaAsync(mapsTable) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Takes a continent name rather than a table.
        /// </summary>
        public Task<ERROR_CODE> DeleteAllAreaAsync(string continentName)
        {
            return this.deleteAllArea?.DeleteAllAreaAsync(continentName) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        public Task<ERROR_CODE> UpdateAreaAsync(CacheDataProvider.Table.DownloadedMapsTable mapsTable)
        {
            return this.updateArea?.UpdateAreaAsync(mapsTable) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Takes a list of tables, unlike the single-table delete and update.
        /// </summary>
        public Task<ERROR_CODE> AddAreaAsync(IList<CacheDataProvider.Table.DownloadedMapsTable> mapsList)
        {
            return this.addArea?.AddAreaAsync(mapsList) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        public Task<int> ReadMapFreeSpaceAsync()
        {
            // -1 marks a missing characteristic, below any real free-space figure.
            return this.freeSpace?.ReadMapFreeSpaceAsync() ?? Task.FromResult<int>(-1);
        }
        public Task<CacheDataProvider.Table.SyvoTorSyncConfigTable> ReadSyvoTorSyncConfigAsync()
        {
            return this.syvoTorSyncConfig?.ReadSyvoTorSyncConfigAsync() ?? Task.FromResult<CacheDataProvider.Table.SyvoTorSyncConfigTable>(null);
        }
        /// <summary>
        /// ERROR_CODE result. The read above returns the same table type.
        /// </summary>
        public Task<ERROR_CODE> WriteSyvoTorSyncCondigAsync(CacheDataProvider.Table.SyvoTorSyncConfigTable syvoTorSyncConfigTable)
        {
            return this.syvoTorSyncConfig?.WriteSyvoTorSyncConfigAsync(syvoTorSyncConfigTable) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Forwards to ReadDeviceAsync on the DeviceConfigUUID handler.
        /// </summary>
        public Task<CacheDataProvider.Table.CycleComputerDeviceTable> ReadDeviceConfigAsync()
        {
            return this.deviceConfig?.ReadDeviceAsync() ?? Task.FromResult<CacheDataProvider.Table.CycleComputerDeviceTable>(null);
        }
        /// <summary>
        /// Bool result from WriteDeviceAsync on the same handler.
        /// </summary>
        public Task<bool> WriteDeviceConfigAsync(CacheDataProvider.Table.CycleComputerDeviceTable cycleComputerDeviceTable)
        {
            return this.deviceConfig?.WriteDeviceAsync(cycleComputerDeviceTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Read and bool write of the log table on the LogConfigUUID handler.
        /// </summary>
        public Task<CacheDataProvider.Table.LogTable> ReadLogAsync()
        {
            return this.logConfig?.ReadLogAsync() ?? Task.FromResult<CacheDataProvider.Table.LogTable>(null);
        }
        public Task<bool> WriteLogAsync(CacheDataProvider.Table.LogTable logTable)
        {
            return this.logConfig?.WriteLogAsync(logTable) ?? Task.FromResult<bool>(false);
        }
        public Task<CacheDataProvider.Table.AverageTable> ReadAverageAsync()
        {
            return this.average?.ReadAverageAsync() ?? Task.FromResult<CacheDataProvider.Table.AverageTable>(null);
        }
        /// <summary>
        /// The average and MMP writes report ERROR_CODE, unlike the bool log write.
        /// </summary>
        public Task<ERROR_CODE> WriteAverageAsync(CacheDataProvider.Table.AverageTable averageTable)
        {
            return this.average?.WriteAverageAsync(averageTable) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        public Task<CacheDataProvider.Table.MMPTable> ReadMMPAsync()
        {
            return this.MMP?.ReadMMPAsync() ?? Task.FromResult<CacheDataProvider.Table.MMPTable>(null);
        }
        public Task<ERROR_CODE> WriteMMPAsync(CacheDataProvider.Table.MMPTable MMPTable)
        {
            return this.MMP?.WriteMMPAsync(MMPTable) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Reads the live-segment table from LiveSegmentUUID. Segment files go through
        /// UploadLiveSegmentDirectoryAsync instead.
        /// </summary>
        public Task<CacheDataProvider.Table.LiveSegmentTable> ReadLiveSegmentAsync()
        {
            return this.liveSegment?.ReadLiveSegmentAsync() ?? Task.FromResult<CacheDataProvider.Table.LiveSegmentTable>(null);
        }
        public Task<bool> WriteLiveSegmentAsync(CacheDataProvider.Table.LiveSegmentTable liveSegmentTable)
        {
            return this.liveSegment?.WriteLiveSegmentAsync(liveSegmentTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// System config 1 and 2 use bool writes. Config 3 below returns ERROR_CODE.
        /// </summary>
        public Task<CacheDataProvider.Table.System1Table> ReadSystemConfig1Async()
        {
            return this.systemConfig1?.ReadSystem1Async() ?? Task.FromResult<CacheDataProvider.Table.System1Table>(null);
        }
        public Task<bool> WriteSystemConfig1Async(CacheDataProvider.Table.System1Table system1Table)
        {
            return this.systemConfig1?.WriteSystem1Async(system1Table) ?? Task.FromResult<bool>(false);
        }
        public Task<CacheDataProvider.Table.System2Table> ReadSystemConfig2Async()
        {
            return this.systemConfig2?.ReadSystem2Async() ?? Task.FromResult<CacheDataProvider.Table.System2Table>(null);
        }
        public Task<bool> WriteSystemConfig2Async(CacheDataProvider.Table.System2Table system2Table)
        {
            return this.systemConfig2?.WriteSystem2Async(system2Table) ?? Task.FromResult<bool>(false);
        }
        public Task<CacheDataProvider.Table.System3Table> ReadSystemConfig3Async()
        {
            return this.systemConfig3?.ReadSystem3Async() ?? Task.FromResult<CacheDataProvider.Table.System3Table>(null);
        }
        /// <summary>
        /// An ERROR_CODE write, in contrast to the two bool system-config writes above.
        /// </summary>
        public Task<ERROR_CODE> WriteSystemConfig3Async(CacheDataProvider.Table.System3Table system3Table)
        {
            return this.systemConfig3?.WriteSystem3Async(system3Table) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        public Task<CacheDataProvider.Table.CycleComputerRiderTable> ReadRiderInformationAsync()
        {
            return this.riderInformation?.ReadRiderInformationAsync() ?? Task.FromResult<CacheDataProvider.Table.CycleComputerRiderTable>(null);
        }
        /// <summary>
        /// ERROR_CODE result for the rider table write.
        /// </summary>
        public Task<ERROR_CODE> WriteRiderInformationAsync(CacheDataProvider.Table.CycleComputerRiderTable riderTable)
        {
            return this.riderInformation?.WriteRiderInformationAsync(riderTable) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Takes no arguments. Returns CHARACTERISTIC_NOT_FOUND when SyvoTorLoginUUID was absent.
        /// </summary>
        public Task<ERROR_CODE> LoginSyvoTorAsync()
        {
            return this.syvoTorLogin?.LoginSyvoTorAsync() ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Read and bool write of the training config on the TrainingSettingUUID handler.
        /// </summary>
        public Task<CacheDataProvider.Table.TrainingConfigTable> ReadTrainingSettingAsync()
        {
            return this.trainingSetting?.ReadTrainingSettingAsync() ?? Task.FromResult<CacheDataProvider.Table.TrainingConfigTable>(null);
        }
        public Task<bool> WriteTrainingSettingAsync(CacheDataProvider.Table.TrainingConfigTable trainingTable)
        {
            return this.trainingSetting?.WriteTrainingSettingAsync(trainingTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Forwards to ReadAlertAsync on the TrainingAlertUUID handler.
        /// </summary>
        public Task<CacheDataProvider.Table.TrainingAlertTable> ReadTrainingAlertAsync()
        {
            return this.trainingAlert?.ReadAlertAsync() ?? Task.FromResult<CacheDataProvider.Table.TrainingAlertTable>(null);
        }
        public Task<bool> WriteTrainingAlertAsync(CacheDataProvider.Table.TrainingAlertTable trainingAlertTable)
        {
            return this.trainingAlert?.WriteAlertAsync(trainingAlertTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Course navigation config read on the NavigationSettingUUID handler, paired with an
        /// ERROR_CODE write.
        /// </summary>
        public Task<CacheDataProvider.Table.CourseConfigTable> ReadCourseNaviConfigAsync()
        {
            return this.navigationSetting?.ReadCourseNaviConfigAsync() ?? Task.FromResult<CacheDataProvider.Table.CourseConfigTable>(null);
        }
        public Task<ERROR_CODE> WriteCourseNaviConfigAsync(CacheDataProvider.Table.CourseConfigTable courseConfigTable)
        {
            return this.navigationSetting?.WriteCourseNaviConfigAsync(courseConfigTable) ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        public Task<DateTime> ReadAGPSTransferDataTimeAsync()
        {
            // new DateTime(0) equals DateTime.MinValue and stands for "no transfer time
            // available".
            return this.agpsTransferDateTime?.ReadAGPSTransferDateTimeAsync() ?? Task.FromResult<DateTime>(new DateTime(0));
        }
        /// <summary>
        /// Read and bool write of the BLE channel setting table.
        /// </summary>
        public Task<CacheDataProvider.Table.BLEChannelSettingTable> ReadBLEChannelSettingAsync()
        {
            return this.bleChannelSetting?.ReadBLEChannelSettingAsync() ?? Task.FromResult<CacheDataProvider.Table.BLEChannelSettingTable>(null);
        }
        public Task<bool> WriteBLEChannelSettingAsync(CacheDataProvider.Table.BLEChannelSettingTable bleChannelSettingTable)
        {
            return this.bleChannelSetting?.WriteBLEChannelSettingAsync(bleChannelSettingTable) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Read-only. This class has no GPS-information write.
        /// </summary>
        public Task<CacheDataProvider.Table.GPSInformationTable> ReadGPSInformationAsync()
        {
            return this.gpsInformation?.ReadGPSInformationAsync() ?? Task.FromResult<CacheDataProvider.Table.GPSInformationTable>(null);
        }
        /// <summary>
        /// Takes no arguments. Returns CHARACTERISTIC_NOT_FOUND when SyvoTorLogoutUUID was absent.
        /// </summary>
        public Task<ERROR_CODE> LogoutSyvoTorAsync()
        {
            return this.syvoTorLogout?.LogoutSyvoTorAsync() ?? Task.FromResult(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// Returns an empty string when SyvoTorNickNameUUID was absent, the same value an empty
        /// nickname would give.
        /// </summary>
        public Task<string> ReadSyvoTorNickNameAsync()
        {
            return this.syvoTorNickName?.ReadSyvoTorNickNameAsync() ?? Task.FromResult<string>("");
        }
        /// <summary>
        /// Networks found arrive through WifiDiscovered, which attaches to this same findWifi
        /// handler.
        /// </summary>
        public Task<bool> StartSearchingWifiAsync()
        {
            return this.findWifi?.StartSearchingWifiAsync() ?? Task.FromResult<bool>(false);
        }
        public Task<bool> StopSearchingWifiAsync()
        {
            return this.findWifi?.StopSearchingWifiAsync() ?? Task.FromResult<bool>(false);
        }
        public Task<ERROR_CODE> ConnectWifiAsync(string accessPointName, string password)
        {
            // Reports CHARACTERISTIC_NOT_FOUND when the characteristic is missing, keeping that
            // case apart from connection results reported by the device.
            return this.connectWifi?.ConnectWifiAsync(accessPointName, password) ?? Task.FromResult<ERROR_CODE>(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        /// <summary>
        /// accessPointName is forwarded unchanged. Bool result, false when RemoveWifiUUID was
        /// absent.
        /// </summary>
        public Task<bool> RemoveWifiAsync(string accessPointName)
        {
            return this.removeWifi?.RemoveWifiAsync(accessPointName) ?? Task.FromResult<bool>(false);
        }
        /// <summary>
        /// Read of the Wi-Fi config table. The write below returns ERROR_CODE.
        /// </summary>
        public Task<CacheDataProvider.Table.WifiConfigTable> ReadWifiConfigAsync()
        {
            return this.wifiConfig?.ReadWifiConfigAsync() ?? Task.FromResult<CacheDataProvider.Table.WifiConfigTable>(null);
        }
        public Task<ERROR_CODE> WriteWifiConfigAsync(CacheDataProvider.Table.WifiConfigTable wifiConfigTable)
        {
            return this.wifiConfig?.WriteWifiConfigAsync(wifiConfigTable) ?? Task.FromResult<ERROR_CODE>(ERROR_CODE.CHARACTERISTIC_NOT_FOUND);
        }
        #endregion
    }
}
