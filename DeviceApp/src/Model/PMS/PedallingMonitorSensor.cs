/*
 * Wraps one pedalling monitor sensor as a cached table row plus a BLE device. Commands go out
 * through the BLE accessor keyed by BleID, and each accessor handler here drops events for other
 * devices and re-raises its own with this instance as sender. Pairing and reconnection read device
 * information and maintenance data over BLE and check the device-information format for models
 * other than PW530. Pairing then writes the row, the maintenance row and the partner link in one
 * transaction, while reconnection writes them without one. ModeChanger and
 * IsUnderMagnetCalibration carry state between a running command and the connection and
 * calibration events it causes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.PMS;
using DeviceApp.Model.Common;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Model.DataProvider;
using Newtonsoft.Json;

namespace DeviceApp.Model.PMS
{
    public partial class PedallingMonitorSensor : DeviceAppPedallingMonitorSensorTable, IBLEObject, IDisposable
    {
        /// <summary>
        /// Each of these re-raises a BLE accessor event for this sensor only, with the BLE
        /// arguments rewrapped. PairedEvent is raised by the Paired handler on each of its paths
        /// after the BleID filter, for success and failure alike.
        /// </summary>
        public event EventHandler<PedallingMonitorSensorEventArgs> PairedEvent;
        public event EventHandler<LivePedallingEventArgs> LivePedallingEvent;
        public event EventHandler<ForcePreviewEventArgs> ForcePreviewEvent;
        public event EventHandler<ZeroCalibrationEventArgs> ZeroCalibrationEvent;
        public event EventHandler<FirmwareUpdateEventArgs> FirmwareUpdteProgressEvent;
        public event EventHandler<ChangeModeEventArgs> ChangeModeEvent;
        public event EventHandler<MagnetCalibrationEventArgs> MagnetCalibrationEvent;
        public event EventHandler<PedallingMonitorSensorEventArgs> ChangeConnectionStateEvent;
        /// <summary>
        /// Set by ChangeModeAsync before it awaits the change, so that ChageConnectionState hands
        /// connection events to it first; it is disposed and cleared when the change completes.
        /// </summary>
        private ModeChanger ModeChanger;
        /// <summary>
        /// Latest maintenance data read over BLE. SyncAsync and MagnetCalibrationRecieved replace
        /// or clear it, and GetMaintenanceInfo falls back to the cache only while it is null.
        /// </summary>
        private MaintenanceInfo MaintenanceInfo { get; set; }
        /// <summary>
        /// True between StartMagnetCalibrationAsync and StopMagnetCalibrationAsync. While it is
        /// true, a STOP event keeps the MagnetCalibration handler subscribed; once it is false, the
        /// next STOP removes it.
        /// </summary>
        private bool IsUnderMagnetCalibration { get; set; }

        private readonly string pioneerString = "PioneerCorporation";
        /// <summary>
        /// Used by IsValidBLE with Regex.IsMatch, which is not anchored. The firmware pattern is
        /// one digit, a dot and three digits anywhere in the string, so "1.234" and "v1.2345" both
        /// match. The serial pattern is four upper-case letters, six digits and two upper-case
        /// letters, checked against the upper-cased serial.
        /// </summary>
        private readonly string fwVersionFormat = @"[0-9]{1}\.[0-9]{3}";
        private readonly string serialNumberFormat = @"[A-Z]{4}[0-9]{6}[A-Z]{2}";

        private void Handle_Paired(object sender, PedallingMonitorSensorBLEEventArgs e)
        {
        }
        /// <summary>
        /// Partner sensor object. Unpair clears this link on both objects and the PairDeviceId of
        /// both rows, so each side's pairPMS is expected to point back at the other.
        /// </summary>
        public PedallingMonitorSensor pairPMS { get; set; }

        /// <summary>
        /// True only while ConnectToKnownDeviceAsync awaits the BLE connect; the finally block
        /// resets it even when the connect throws.
        /// </summary>
        public bool IsConnecting { get; set; }
        /// <summary>
        /// Set true at the end of a committed pairing in Paired and of a CONNECTED event that
        /// passes validation in ChageConnectionState; a failed validation leaves it unchanged.
        /// </summary>
        public bool HasCompletedInitializeServices { get; private set; }

        /// <summary>
        /// All three constructors subscribe the BLE handlers, so an instance keeps receiving and
        /// forwarding accessor events until Dispose removes them.
        /// </summary>
        public PedallingMonitorSensor()
        {
            RegisterEvent();
        }

        public PedallingMonitorSensor(DeviceAppPedallingMonitorSensorTable table) : base(table)
        {
            RegisterEvent();
        }

        public PedallingMonitorSensor(string deviceId)
        {
            DeviceID = deviceId;
            RegisterEvent();
        }

        /// <summary>
        /// Subscribes five handlers to the accessor from GetBLEAccessor, which raises events for
        /// any device, so each handler filters by its own id. Paired and MagnetCalibration are
        /// subscribed on demand by PairingAsync and the calibration methods instead. A second call
        /// on one instance adds each handler again, and every event is then forwarded twice.
        /// </summary>
        public void RegisterEvent()
        {
            PedallingMonitorSensorAccessor.GetBLEAccessor().ForcePreview += new EventHandler<ForcePreviewBLEEventArgs>(ForcePreview);
            PedallingMonitorSensorAccessor.GetBLEAccessor().ZeroCalibration += new EventHandler<ZeroCalibrationBLEEventArgs>(ZeroCalibration);
            PedallingMonitorSensorAccessor.GetBLEAccessor().FirmwareUpdteProgress += new EventHandler<FirmwareUpdateBLEEventArgs>(FirmwareUpdteProgress);
            PedallingMonitorSensorAccessor.GetBLEAccessor().ChangeConnectionState += new EventHandler<PedallingMonitorSensorBLEEventArgs>(ChageConnectionState);
            PedallingMonitorSensorAccessor.GetBLEAccessor().LivePedalling += new EventHandler<LivePedallingBLEEventArgs>(LivePedalling);
        }
        ~PedallingMonitorSensor()
        {
            Dispose();
        }
        /// <summary>
        /// Unsubscribes by delegate equality: a new delegate with the same target instance and
        /// method removes the one added earlier. Removing one that was never added does nothing,
        /// which covers MagnetCalibration when no calibration ran.
        /// </summary>
        public void Dispose()
        {
            PedallingMonitorSensorAccessor.GetBLEAccessor().ForcePreview -= new EventHandler<ForcePreviewBLEEventArgs>(ForcePreview);
            PedallingMonitorSensorAccessor.GetBLEAccessor().ZeroCalibration -= new EventHandler<ZeroCalibrationBLEEventArgs>(ZeroCalibration);
            PedallingMonitorSensorAccessor.GetBLEAccessor().FirmwareUpdteProgress -= new EventHandler<FirmwareUpdateBLEEventArgs>(FirmwareUpdteProgress);
            PedallingMonitorSensorAccessor.GetBLEAccessor().MagnetCalibration -= new EventHandler<MagnetCalibrationBLEEventArgs>(MagnetCalibrationRecieved);
            PedallingMonitorSensorAccessor.GetBLEAccessor().ChangeConnectionState -= new EventHandler<PedallingMonitorSensorBLEEventArgs>(ChageConnectionState);
            PedallingMonitorSensorAccessor.GetBLEAccessor().LivePedalling -= new EventHandler<LivePedallingBLEEventArgs>(LivePedalling);
        }
    }

    ////////////////////////////////////////////////////////////////////
    #region IBLEObject
    ////////////////////////////////////////////////////////////////////
    public partial class PedallingMonitorSensor
    {
        /// <summary>
        /// The explicit IBLEObject members return the cached base-table values, not live BLE state;
        /// GetConnectionStatus asks the accessor instead.
        /// </summary>
        bool IBLEObject.IsConnect
        {
            get { return base.IsConnect; }
        }

        DateTime IBLEObject.LatestConnectionDateTime
        {
            get { return base.LatestConnectionDateTime; }
        }

        public BLE_OBJECT_TYPE Type { get { return BLE_OBJECT_TYPE.PMS; } }

        public string DeviceIdentifier
        {
            get { return DeviceID; }
            set { DeviceID = value; }
        }

        /// <summary>
        /// Asks the BLE accessor for the live status by BleID rather than reading the cached
        /// IsConnect column, so the two can differ.
        /// </summary>
        public DEVICE_STATUS GetConnectionStatus()
        {
            return PedallingMonitorSensorAccessor.GetBLEAccessor().GetConnectionStatus(BleID);
        }

        /// <summary>
        /// Clears the pairing in both cache rows inside one transaction, writing copies of this
        /// sensor and the partner with an empty PairDeviceId. The in-memory links are cleared only
        /// after the commit, so a failed write or an exception leaves both objects unchanged and
        /// returns false. With no partner it returns true and writes nothing.
        /// </summary>
        public bool Unpair()
        {
            try
            {
                if (pairPMS == null)
                {
                    return true;
                }
                DataProviderAccessor.GetCacheDataProvider().BeginTransaction();
                DeviceAppPedallingMonitorSensorTable parent = new DeviceAppPedallingMonitorSensorTable(this) { PairDeviceId = "" };
                if (DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppPMS(parent))
                {
                    DeviceAppPedallingMonitorSensorTable child = new DeviceAppPedallingMonitorSensorTable(pairPMS) { PairDeviceId = "" };
                    if (DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppPMS(child))
                    {
                        DataProviderAccessor.GetCacheDataProvider().CommitTransaction();
                        pairPMS.PairDeviceId = "";
                        pairPMS.pairPMS = null;
                        PairDeviceId = "";
                        pairPMS = null;
                    }
                    else { DataProviderAccessor.GetCacheDataProvider().RollbackTransaction(); return false; }
                }
                else
                {
                    DataProviderAccessor.GetCacheDataProvider().RollbackTransaction();
                    return false;
                }
            }
            catch (Exception ex)
            {
                DataProviderAccessor.GetCacheDataProvider().RollbackTransaction();
                Logger.LogException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true on every path; a failed connect is only logged, so the outcome has to be
        /// read from GetConnectionStatus or the connection-state event.
        /// </summary>
        public async Task<bool> ConnectToKnownDeviceAsync()
        {
            try
            {
                IsConnecting = true;
                await PedallingMonitorSensorAccessor.GetBLEAccessor().ConnectToKnownDeviceAsync(BleID, DeviceID, SensorType);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            finally
            {
                IsConnecting = false;
            }
            return true;
        }

        /// <summary>
        /// Exceptions from the disconnect are logged, and true is returned whether or not the link
        /// actually dropped.
        /// </summary>
        public async Task<bool> DisconnectAsync()
        {
            try
            {
                await PedallingMonitorSensorAccessor.GetBLEAccessor().DisconnectAsync(BleID);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return true;
        }

        /// <summary>
        /// Removing the handler before adding it keeps at most one Paired subscription even when
        /// pairing is retried. The Paired handler removes itself once it has handled this sensor's
        /// event.
        /// </summary>
        public async Task PairingAsync()
        {
            PedallingMonitorSensorAccessor.GetBLEAccessor().Paired -= new EventHandler<PedallingMonitorSensorBLEEventArgs>(Paired);
            PedallingMonitorSensorAccessor.GetBLEAccessor().Paired += new EventHandler<PedallingMonitorSensorBLEEventArgs>(Paired);
            await PedallingMonitorSensorAccessor.GetBLEAccessor().PairingAsync(BleID);
        }

        /// <summary>
        /// Returns the first firmware entry, in the order GetFirmwares yields them, whose version
        /// sorts after FirmwareVersion under culture-sensitive string.Compare; this is not
        /// necessarily the highest version. Example: with current "1.020", entries ["1.030",
        /// "1.010"] give "1.030", and entries ["1.010"] give an empty string, meaning no update. A
        /// null FirmwareVersion sorts before every string, so the first entry is returned.
        /// </summary>
        public string GetUpdateFirmwareVersion()
        {
            foreach (FirmwareTable firmware in DataProviderAccessor.GetCacheDataProvider().GetFirmwares(SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_PMS930))
            {
                if (string.Compare(firmware.firmware_version, FirmwareVersion) > 0)
                {
                    return firmware.firmware_version;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// isReal defaults to true, and then the in-memory value is returned as is, even when null.
        /// Only with isReal false and no in-memory value is the cached maintenance row for ID
        /// loaded; it is wrapped and returned but not stored in the property. The caller attributes
        /// are filled from the call site and passed on, so log entries show where the request came
        /// from.
        /// </summary>
        public MaintenanceInfo GetMaintenanceInfo(bool isReal = true, [CallerFilePath]string filePath = "", [CallerMemberName]string methodName = "", [CallerLineNumber]int lineNumber = 0)
        {
            DebugModeUtility.WriteDLog($"Get maintenance info [{DeviceID}] : isReal[{isReal}]", false, filePath, methodName, lineNumber);
            MaintenanceInfo mi = null;
            if (MaintenanceInfo == null && !isReal)
            {
                // 接続されていない場合はキャッシュから取得する
                PMSMaintenanceTable pmt = DataProviderAccessor.GetCacheDataProvider().GetPMSMaintenance(ID);
                if (pmt != null)
                {
                    mi = new MaintenanceInfo(pmt, this);
                }
            }
            else
            {
                // データービューからの呼び出しに備えて、プロパティを参照する
                mi = MaintenanceInfo;
            }
            if (mi == null)
            {
                DebugModeUtility.WriteWLog($"Maintenance info is null [{DeviceID}]", false, filePath, methodName, lineNumber);
            }
            return mi;
        }

        /// <summary>
        /// Writes the flag to the cached row fetched by DeviceID first, and updates this object
        /// only when that write succeeds. A false result means no row exists, the write failed or
        /// an exception was logged.
        /// </summary>
        public bool SetConnectFlag(bool flag)
        {
            try
            {
                DeviceAppPedallingMonitorSensorTable parent = DataProviderAccessor.GetCacheDataProvider().GetPMS(DeviceID);
                if (parent == null)
                {
                    return false;
                }
                parent.IsConnect = flag;
                if (DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppPMS(parent))
                {
                    IsConnect = flag;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The live pedalling, force preview and zero calibration wrappers only send the command
        /// and return true whatever happens. Samples and results arrive later through the matching
        /// accessor event and are forwarded by the handlers below.
        /// </summary>
        public async Task<bool> StartLivePedallingAsync()
        {
            try
            {
                await PedallingMonitorSensorAccessor.GetBLEAccessor().StartLivePedallingAsync(BleID);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return true;
        }

        public async Task<bool> StopLivePedallingAsync()
        {
            try
            {
                await PedallingMonitorSensorAccessor.GetBLEAccessor().StopLivePedallingAsync(BleID);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return true;
        }

        public async Task<bool> StartForcePreviewAsync()
        {
            try
            {
                await PedallingMonitorSensorAccessor.GetBLEAccessor().StartForcePreviewAsync(BleID);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return true;
        }

        /// <summary>
        /// When StopForcePreviewAsync returns false, a STOP event with SUCCESS is fed through the
        /// ForcePreview handler on a worker task. It carries this BleID, so it passes the filter
        /// and subscribers still see the preview end.
        /// </summary>
        public async Task<bool> StopForcePreviewAsync()
        {
            try
            {
                if (!await PedallingMonitorSensorAccessor.GetBLEAccessor().StopForcePreviewAsync(BleID))
                {
                    await Task.Run(() =>
                    {
                        ForcePreview(this, new ForcePreviewBLEEventArgs(BleID, DeviceID, PMS_OPERATION.PMS_OPE_STOP, ERROR.SUCCESS, new BLE.PMS.PMSError()));
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return true;
        }

        public async Task<bool> ZeroCalibrationAsync()
        {
            try
            {
                await PedallingMonitorSensorAccessor.GetBLEAccessor().ZeroCalibrationAsync(BleID);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return true;
        }

        /// <summary>
        /// Subscribes OnChangeMode so that the changer's progress reaches ChangeModeEvent; deviceId
        /// is passed through unchanged and defaults to null.
        /// </summary>
        public async Task<bool> ChangeModeAsync(PMS_MODE mode, string deviceId = null)
        {
            try
            {
                ModeChanger = new ModeChanger(this);
                ModeChanger.ChangeModeEvent += OnChangeMode;
                await ModeChanger.ChangeModeAsync(mode, deviceId);
                ModeChanger.Dispose();
                ModeChanger = null;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return true;
        }

        public async Task<PMS_DETAIL_MODE> GetRealModeAsync()
        {
            try
            {
                PMS_DETAIL_MODE mode = await PedallingMonitorSensorAccessor.GetBLEAccessor().ReadModeAsync(BleID);
                // UNKNOWN readings are not cached. The row is written only when the mode changed,
                // and memory is updated only after the cache write succeeds.
                if (mode != PMS_DETAIL_MODE.UNKNOWN && mode != PMSDetailMode)
                {
                    // 違っている場合のみ更新する
                    DeviceAppPedallingMonitorSensorTable parent = new DeviceAppPedallingMonitorSensorTable(this) { PMSDetailMode = mode };
                    // A failed write is not reported: the mode read from the device is still
                    // returned, while PMSDetailMode keeps its old value.
                    if (DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppPMS(parent))
                    {
                        PMSDetailMode = mode;
                    }
                }
                return mode;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            // Reached only after an exception. UNKNOWN tells the caller the mode is unknown.
            return PMS_DETAIL_MODE.UNKNOWN;
        }

        /// <summary>
        /// Builds the package path from the firmware directory, then the firmware key folder, then
        /// the version plus ".zip"; version "1.050" names the file 1.050.zip. Progress and
        /// completion come back through FirmwareUpdteProgress.
        /// </summary>
        public async Task<bool> UpdateFirmwareAsync(string version)
        {
            try
            {
                string dirPath = Path.Combine(DeviceAppPath.GetFirmwareDirectory(), SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_PMS930);
                dirPath = Path.Combine(dirPath, version + ".zip");
                await PedallingMonitorSensorAccessor.GetBLEAccessor().UpdateFirmwareAsync(BleID, dirPath);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return true;
        }

        /// <summary>
        /// The flag is set before subscribing, so a STOP arriving during calibration leaves the
        /// handler in place. If the start command returns false, PRE_STOP and then STOP with
        /// SUCCESS and no cancel are fed through the handler on a worker task. Because that STOP is
        /// uncancelled and successful, the handler reads and caches fresh maintenance data when the
        /// sensor is connected, then reports the STOP.
        /// </summary>
        public async Task<bool> StartMagnetCalibrationAsync()
        {
            try
            {
                IsUnderMagnetCalibration = true;
                PedallingMonitorSensorAccessor.GetBLEAccessor().MagnetCalibration -= new EventHandler<MagnetCalibrationBLEEventArgs>(MagnetCalibrationRecieved);
                PedallingMonitorSensorAccessor.GetBLEAccessor().MagnetCalibration += new EventHandler<MagnetCalibrationBLEEventArgs>(MagnetCalibrationRecieved);
                if (!await PedallingMonitorSensorAccessor.GetBLEAccessor().StartMagnetCalibrationAsync(BleID))
                {
                    await Task.Run(() =>
                    {
                        MagnetCalibrationRecieved(this, new MagnetCalibrationBLEEventArgs(BleID, DeviceID, PMS_OPERATION.PMS_OPE_PRE_STOP, false, ERROR.SUCCESS, new BLE.PMS.PMSError()));
                        MagnetCalibrationRecieved(this, new MagnetCalibrationBLEEventArgs(BleID, DeviceID, PMS_OPERATION.PMS_OPE_STOP, false, ERROR.SUCCESS, new BLE.PMS.PMSError()));
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return true;
        }

        /// <summary>
        /// Clearing the flag first means the STOP event that follows, real or synthesized, removes
        /// the MagnetCalibration handler. The handler is re-added before sending in case it was
        /// already removed, so the stop is still observed. With cancel true, the synthesized STOP
        /// skips the maintenance refresh.
        /// </summary>
        public async Task<bool> StopMagnetCalibrationAsync(bool cancel)
        {
            try
            {
                IsUnderMagnetCalibration = false;
                PedallingMonitorSensorAccessor.GetBLEAccessor().MagnetCalibration -= new EventHandler<MagnetCalibrationBLEEventArgs>(MagnetCalibrationRecieved);
                PedallingMonitorSensorAccessor.GetBLEAccessor().MagnetCalibration += new EventHandler<MagnetCalibrationBLEEventArgs>(MagnetCalibrationRecieved);
                if (!await PedallingMonitorSensorAccessor.GetBLEAccessor().StopMagnetCalibrationAsync(BleID, cancel))
                {
                    await Task.Run(() =>
                    {
                        MagnetCalibrationRecieved(this, new MagnetCalibrationBLEEventArgs(BleID, DeviceID, PMS_OPERATION.PMS_OPE_PRE_STOP, cancel, ERROR.SUCCESS, new BLE.PMS.PMSError()));
                        MagnetCalibrationRecieved(this, new MagnetCalibrationBLEEventArgs(BleID, DeviceID, PMS_OPERATION.PMS_OPE_STOP, cancel, ERROR.SUCCESS, new BLE.PMS.PMSError()));
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return true;
        }

        /// <summary>
        /// Reads device information and maintenance data over BLE into this object only; nothing is
        /// written to the cache, so callers persist it. A null information read leaves the columns
        /// unchanged, while a null maintenance read clears MaintenanceInfo. There is no catch: each
        /// completed run returns true, and read exceptions propagate to the caller, which Paired
        /// turns into a rollback.
        /// </summary>
        public async Task<bool> SyncAsync()
        {
            DeviceAppPedallingMonitorSensorTable inf = await PedallingMonitorSensorAccessor.GetBLEAccessor().GetInformationAsync(BleID);
            if (inf != null)
            {
                BatteryState = inf.BatteryState;
                MakerNumber = inf.MakerNumber;
                ManufacturerName = inf.ManufacturerName;
                FirmwareVersion = inf.FirmwareVersion;
                HardwareVersion = inf.HardwareVersion;
                PMSMode = inf.PMSMode;
                SerialNumber = inf.SerialNumber;
                ModelNumber = inf.ModelNumber;
            }
            BLE.PMS.MaintenanceInfo info = await PedallingMonitorSensorAccessor.GetBLEAccessor().GetMaintenanceInfoAsync(BleID);
            if (info != null)
            {
                MaintenanceInfo = new MaintenanceInfo(info, this);
            }
            else
            {
                MaintenanceInfo = null;
            }

            return true;
        }
    }
    #endregion

    ////////////////////////////////////////////////////////////////////
    #region BLEAccessorイベント
    ////////////////////////////////////////////////////////////////////
    public partial class PedallingMonitorSensor
    {
        /// <summary>
        /// This is an async void handler, so its exceptions cannot reach PairingAsync. Everything
        /// after the BleID filter runs inside the try, and the outcome is reported only through
        /// PairedEvent.
        /// </summary>
        public async void Paired(object sender, PedallingMonitorSensorBLEEventArgs e)
        {
            if (!e.BleID.Equals(BleID))
            {
                // 自分じゃなければ何もしない
                return;
            }
            ERROR error = ERROR.SUCCESS;
            try
            {
                // Any state other than CONNECTED counts as a failed pairing. It is reported with the
                // BLE error and nothing is written to the cache.
                if (e.State != DEVICE_STATUS.CONNECTED)
                {
                    //切断された場合 (ペアリング失敗)
                    PedallingMonitorSensorAccessor.GetBLEAccessor().Paired -= new EventHandler<PedallingMonitorSensorBLEEventArgs>(Paired);
                    PairedEvent?.Invoke(this, new PedallingMonitorSensorEventArgs(this, GetConnectionStatus()
                        , e.Error, new PMSError(e.PMSError)));
                    return;
                }
                // Sensors that are not PW530 must pass the device-information check. A failure
                // shows an error, drops the link and reports SERVICE_NOT_FOUND without touching
                // the cache.
                if (e.PMSModel != PMS_MODEL.PW530)
                {
                    if (!await IsValidBLE())
                    {
                        DebugModeUtility.WriteDLog($"Incorrect BLE-IF : Reconnect PMS info is invalid");
                        await App.ShowMessageForEachErrorAsync(ERROR.SERVICE_NOT_FOUND);
                        await DisconnectAsync();
                        PedallingMonitorSensorAccessor.GetBLEAccessor().Paired -= new EventHandler<PedallingMonitorSensorBLEEventArgs>(Paired);
                        PairedEvent?.Invoke(this, new PedallingMonitorSensorEventArgs(this, GetConnectionStatus()
                            , ERROR.SERVICE_NOT_FOUND, new PMSError(e.PMSError)));
                        return;
                    }
                }

                //ペアリングが成功後，DBに登録する
                DataProviderAccessor.GetCacheDataProvider().BeginTransaction();

                //センサー情報を取得する
                if (!await SyncAsync())
                {
                    throw new Exception("Cannot Read Info : DeviceId : " + DeviceID);
                }

                // The row is registered with the current UTC time and then re-read by DeviceID,
                // because the ID held by the cache row is needed as PMS_ID of the maintenance row.
                DeviceAppPedallingMonitorSensorTable parent = new DeviceAppPedallingMonitorSensorTable(this);
                parent.LatestConnectionDateTime = DateTime.UtcNow;
                if (!DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppPMS(parent))
                {
                    throw new Exception("Cannot Pair(PMS) : DeviceId : " + DeviceID);
                }
                ID = DataProviderAccessor.GetCacheDataProvider().GetPMS(DeviceID).ID;

                //メンテナンス情報があれば保存する
                if (MaintenanceInfo != null)
                {
                    PMSMaintenanceTable maintenance = new PMSMaintenanceTable(MaintenanceInfo);
                    maintenance.PMS_ID = this.ID;
                    if (!DataProviderAccessor.GetCacheDataProvider().RegisterPMSMaintenance(maintenance))
                    {
                        throw new Exception("Cannot Pair(Maintenance) : DeviceId : " + DeviceID);
                    }
                }
                // When a partner id is recorded, the partner row must already exist. Its
                // PairDeviceId is pointed back at this DeviceID in the same transaction, so a
                // missing or unwritable partner rolls back the whole pairing.
                if (PairDeviceId != null && PairDeviceId.Length > 0)
                {
                    //ペアのデータがある場合はペア側にも自分を登録する
                    DeviceAppPedallingMonitorSensorTable table = DataProviderAccessor.GetCacheDataProvider().GetPMS(PairDeviceId);
                    if (table == null)
                    {
                        throw new Exception("Pair PMS is missing. DeviceId : " + PairDeviceId);
                    }
                    table.PairDeviceId = DeviceID;
                    if (!DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppPMS(table))
                    {
                        throw new Exception("Cannot Register Pair : DeviceId : " + DeviceID + ", Pair DeviceId : " + pairPMS.DeviceID);
                    }
                }
                DataProviderAccessor.GetCacheDataProvider().CommitTransaction();
                // The sensor is added to the accessor's dictionary and made current only after the
                // commit, so a pairing that fails before the commit leaves neither in place.
                App.GetPedallingMonitorSensorAccessor().RegisteredPMS[DeviceID] = this;
                App.GetPedallingMonitorSensorAccessor().SetCurrentPedallingMonitorSensor(this, true);
                HasCompletedInitializeServices = true;
            }
            catch (Exception ex)
            {
                // Any failure after BeginTransaction, including a failed sync or a missing
                // partner, is rolled back and reported as DB_ERROR.
                DataProviderAccessor.GetCacheDataProvider().RollbackTransaction();
                Logger.LogException(ex);
                error = ERROR.DB_ERROR;
            }
            // Reached on success and after a rollback. The handler removes itself, so later Paired
            // events for this device are ignored until PairingAsync subscribes again.
            PedallingMonitorSensorAccessor.GetBLEAccessor().Paired -= new EventHandler<PedallingMonitorSensorBLEEventArgs>(Paired);
            PairedEvent?.Invoke(this, new PedallingMonitorSensorEventArgs(this, GetConnectionStatus(), error, new PMSError(e.PMSError)));
        }

        /// <summary>
        /// The live pedalling, force preview and zero calibration handlers share one pattern: they
        /// ignore other BleIDs and re-raise with this as sender. Live pedalling passes its error
        /// without a PMSError wrapper.
        /// </summary>
        public void LivePedalling(object o, LivePedallingBLEEventArgs e)
        {
            if (!e.BleID.Equals(BleID))
            {
                // 自分じゃなければ何もしない
                return;
            }
            LivePedallingEvent?.Invoke(this, new LivePedallingEventArgs(this, e.Operation, e.TangentVector, e.NormalVector, e.Torque
                , e.Cadence, e.Efficiency, e.Error));
        }

        public void ForcePreview(object o, ForcePreviewBLEEventArgs e)
        {
            if (!e.BleID.Equals(BleID))
            {
                // 自分じゃなければ何もしない
                return;
            }
            ForcePreviewEvent?.Invoke(this, new ForcePreviewEventArgs(this, e.Operation, e.TangentVector, e.NormalVector, e.Error, new PMSError(e.PMSError)));
        }

        public void ZeroCalibration(object o, ZeroCalibrationBLEEventArgs e)
        {
            if (!e.BleID.Equals(BleID))
            {
                // 自分じゃなければ何もしない
                return;
            }
            ZeroCalibrationEvent?.Invoke(this, new ZeroCalibrationEventArgs(this, e.Operation, e.Error, new PMSError(e.PMSError)));
        }

        /// <summary>
        /// Filters by DeviceID, unlike the other handlers, which use BleID. On a successful STOP
        /// the version is taken from the first cached firmware entry, which expects the cache to
        /// list at least one entry, since First() throws on an empty sequence.
        /// </summary>
        public void FirmwareUpdteProgress(object o, FirmwareUpdateBLEEventArgs e)
        {
            if (!e.DeviceID.Equals(DeviceID))
            {
                // 自分じゃなければ何もしない
                return;
            }
            if (e.Operation == PMS_OPERATION.PMS_OPE_STOP && e.Error == ERROR.SUCCESS)
            {
                FirmwareVersion = DataProviderAccessor.GetCacheDataProvider().GetFirmwares(SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_PMS930).First().firmware_version;
            }
            FirmwareUpdteProgressEvent?.Invoke(this, new FirmwareUpdateEventArgs(this, e.Operation, e.Progress, e.Error, new PMSError(e.PMSError)));
        }

        /// <summary>
        /// A STOP that succeeds and is not cancelled, with the sensor still connected, refreshes
        /// maintenance data over BLE and writes it under this ID before the event is forwarded.
        /// Subscribers can therefore read the new values with GetMaintenanceInfo. Other operations
        /// are forwarded directly.
        /// </summary>
        public async void MagnetCalibrationRecieved(object o, MagnetCalibrationBLEEventArgs e)
        {
            if (!e.BleID.Equals(BleID))
            {
                // 自分じゃなければ何もしない
                return;
            }
            if ((e.Operation == PMS_OPERATION.PMS_OPE_STOP) && !IsUnderMagnetCalibration)
            {
                // キャリブレーション中でなければ停止を受け取った時点でイベントを解除する
                PedallingMonitorSensorAccessor.GetBLEAccessor().MagnetCalibration -= new EventHandler<MagnetCalibrationBLEEventArgs>(MagnetCalibrationRecieved);
            }
            if (e.Operation == PMS_OPERATION.PMS_OPE_STOP && !e.IsCancel && e.Error == ERROR.SUCCESS)
            {
                // 終了が来て、キャンセルじゃなくて、正常終了の場合はメンテナンス情報を取得する
                if (GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    BLE.PMS.MaintenanceInfo info = await PedallingMonitorSensorAccessor.GetBLEAccessor().GetMaintenanceInfoAsync(BleID);
                    if (info != null)
                    {
                        MaintenanceInfo = null;
                        MaintenanceInfo = new MaintenanceInfo(info, this);
                        PMSMaintenanceTable maintenance = new PMSMaintenanceTable(MaintenanceInfo);
                        maintenance.PMS_ID = this.ID;
                        if (!DataProviderAccessor.GetCacheDataProvider().RegisterPMSMaintenance(maintenance))
                        {
                            //メンテナンス情報の保存に失敗(気にしない)
                        }
                    }
                    else
                    {
                        MaintenanceInfo = null;
                    }

                }
            }
            MagnetCalibrationEvent?.Invoke(this, new MagnetCalibrationEventArgs(this, e.Operation, e.RotationCount, e.Cadence, e.Error, new PMSError(e.PMSError)));
        }

        /// <summary>
        /// Async void handler for every link change. On CONNECTED it syncs, stores the row with a
        /// new timestamp, mirrors the timestamp onto the RegisteredPMS entry, saves maintenance
        /// data and then validates models other than PW530. A failed validation disconnects and
        /// returns before ModeChanger or ChangeConnectionStateEvent see the event. A ModeChanger
        /// that returns true consumes the event, so subscribers are not told.
        /// </summary>
        public async void ChageConnectionState(object o, PedallingMonitorSensorBLEEventArgs e)
        {
            if (!e.BleID.Equals(BleID))
            {
                // 自分じゃなければ何もしない
                return;
            }
            if (e.State == DEVICE_STATUS.CONNECTED)
            {
                // ペアリングされている場合はペアリングからのデータを更新する
                if (await SyncAsync())
                {
                    DeviceAppPedallingMonitorSensorTable parent = new DeviceAppPedallingMonitorSensorTable(this);
                    parent.LatestConnectionDateTime = DateTime.UtcNow;
                    DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppPMS(parent);
                    // The indexer expects this DeviceID to be present in RegisteredPMS, which
                    // Paired adds after a committed pairing.
                    App.GetPedallingMonitorSensorAccessor().RegisteredPMS[parent.DeviceID].LatestConnectionDateTime = parent.LatestConnectionDateTime;
                    //メンテナンス情報があれば保存する
                    if (MaintenanceInfo != null)
                    {
                        PMSMaintenanceTable maintenance = new PMSMaintenanceTable(MaintenanceInfo);
                        maintenance.PMS_ID = this.ID;
                        if (!DataProviderAccessor.GetCacheDataProvider().RegisterPMSMaintenance(maintenance))
                        {
                            //メンテナンス情報の保存に失敗(気にしない)
                        }
                    }
                    else
                    {
                        MaintenanceInfo = null;
                    }

                }
                // ペアリングされて、BLEから正しい情報を読めない場合は不正な接続なので切断する
                if (e.PMSModel != PMS_MODEL.PW530)
                {
                    //メイン値の更新
                    await PedallingMonitorSensorAccessor.GetBLEAccessor().GetInformationAsync(BleID);
                    //一応チェック
                    if (!await IsValidBLE())
                    {
                        DebugModeUtility.WriteDLog($"Incorrect BLE-IF : Reconnect PMS info is invalid");
                        await App.ShowMessageForEachErrorAsync(ERROR.SERVICE_NOT_FOUND);
                        await DisconnectAsync();
                        return;
                    }
                }
                HasCompletedInitializeServices = true;
            }
            else
            {
                // Any state other than CONNECTED clears the flag, so callers must wait for the next
                // Paired event before using services.
                HasCompletedInitializeServices = false;
            }

            if (ModeChanger != null)
            {
                if (await ModeChanger.OnChageConnectionState(o, e)) { return; }
            }
            DebugModeUtility.WriteILog($"Change connection status PMS[{DeviceID}] Connection[{e.State}]");
            ChangeConnectionStateEvent?.Invoke(this, new PedallingMonitorSensorEventArgs(this, e.State, e.Error, new PMSError(e.PMSError)));

        }

        /// <summary>
        /// Filters by the sensor carried in the arguments rather than by the sender, then re-raises
        /// with this as sender.
        /// </summary>
        public void OnChangeMode(object o, ChangeModeEventArgs e)
        {
            if (!e.PMS.BleID.Equals(BleID))
            {
                // 自分じゃなければ何もしない
                return;
            }
            ChangeModeEvent?.Invoke(this, new ChangeModeEventArgs(this, e.Operation, e.Error, new PMSError(e.PMSError)));
        }
        #endregion

    ////////////////////////////////////////////////////////////////////
    #region private
    ////////////////////////////////////////////////////////////////////
    private async Task<bool> IsValidBLE()
        {
            // Reads device information afresh and rejects a null read. Otherwise it accepts only
            // when the manufacturer name equals pioneerString, the model number has the expected
            // prefix, and the firmware and serial strings contain the patterns above. Example:
            // firmware "2.010" with serial "abcd123456ef" passes, because the serial is
            // upper-cased to "ABCD123456EF" before matching.
            DeviceAppPedallingMonitorSensorTable inf = await PedallingMonitorSensorAccessor.GetBLEAccessor().GetInformationAsync(BleID);
            if (inf == null)
            {
                return false;
            }
            //製造元、モデル番号、ファームウェアバージョン、シリアル番号の形式が正しくなければ不正なBLE-IFと判断する
            if (inf.ManufacturerName == pioneerString
                && inf.ModelNumber.StartsWith("SGY-")
                && Regex.IsMatch(inf.FirmwareVersion, fwVersionFormat)
                && Regex.IsMatch(inf.SerialNumber.ToUpper(), serialNumberFormat))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
