/*
 * Keeps the app's in-memory set of registered cycle computers, keyed by device ID and rebuilt from
 * the cache database in Prepare. It also keeps a separate map of units found during a BLE scan.
 * Selection, deletion and search calls update the database and these maps, then raise events for
 * the UI. The constructor subscribes to account, rider and app-config changes, and each change is
 * pushed over BLE to the registered units. One lazily created static BLE accessor is shared by all
 * callers, and log files are trimmed here by age and total size.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using DeviceApp.Model.CycleComputer.Config.Log;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Model.SyvoTor.JSON;
using DeviceApp.Model.DataProvider;
using DeviceApp.Model.DeviceApp;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceApp.Model.CycleComputer
{
    public class CycleComputerAccessor : SyvoTorAccessor.IChangedAccountListener
    {
        /// <summary>
        /// Registered units keyed by DeviceID, including soft-deleted entries (DeleteFlag set),
        /// which most getters filter out. Prepare replaces the whole dictionary rather than
        /// refilling it.
        /// </summary>
        private ConcurrentDictionary<string, CycleComputer> RegisteredCycleComputers = new ConcurrentDictionary<string, CycleComputer>();
        /// <summary>
        /// Units seen during the current scan, added under their BLE id and cleared at each
        /// StartSearch. An entry may be the same instance as a registered, soft-deleted unit.
        /// </summary>
        private ConcurrentDictionary<string, CycleComputer> DiscoveredCycleComputers = new ConcurrentDictionary<string, CycleComputer>();

        /// <summary>
        /// Static, so one instance created by the first GetBLEAccessor call serves every accessor
        /// and every static caller.
        /// </summary>
        private static ICycleComputerBLEAccessor BLEAccessor;

        /// <summary>
        /// Static, so it reflects the last StartSearch or StopSearch made on any instance.
        /// </summary>
        public static bool IsSearching { get; private set; }

        /// <summary>
        /// BLE search Event 
        /// Called only during search.
        /// </summary>
        public event EventHandler<CycleComputerEventArgs> DiscoveredEvent;

        /// <summary>
        /// BLE search Event 
        /// Called only during search.
        /// </summary>
        public event EventHandler ScanTimeoutElapsed;

        public event EventHandler<CycleComputerEventArgs> ChangedCurrentCycleComputerEvent;

        public event EventHandler<CycleComputerEventArgs> DeleteCycleComputerEvent;

        public event EventHandler ExceededUnuploadedLogs;

        /// <summary>
        /// 1024² × 100 = 104,857,600 bytes (100 MiB), the size cap used by
        /// CheckAndDeleteExcessiveLogs.
        /// </summary>
        private static readonly int LogSizeUpperLimit = (int)Math.Pow(1024, 2) * 100;

        public static event EventHandler<bool> ConnfigStatus;

        public CycleComputerAccessor()
        {
            App.GetSyvoTorAccessor().RegisterChangedAccountListener(this);
            App.GetSyvoTorAccessor().ChangedRider += ChangedRider;

            App.GetDeviceAppConfigAccessor().ChangedConfig += ChangedDeviceAppConfig;
        }

        /// <summary>
        /// Must run before the lookup methods return anything: it creates the BLE accessor, then
        /// rebuilds the registered map from every cached record, soft-deleted ones included.
        /// ToDictionary throws if two cached records share a DeviceID. Logs are then trimmed with
        /// notification on.
        /// </summary>
        public void Prepare()
        {
            GetBLEAccessor();

            var registered = Enumerable.ToDictionary(DataProviderAccessor.GetCacheDataProvider().GetCycleComputer(), t => t.DeviceID, t => new CycleComputer(t));
            RegisteredCycleComputers = new ConcurrentDictionary<string, CycleComputer>(registered);

            CheckAndDeleteExcessiveLogs();
        }

        public bool IsBleOn()
        {
            return GetBLEAccessor().IsBleOn();
        }

        /// <summary>
        /// Lazy creation on first use; later calls return the same static instance.
        /// </summary>
        public static ICycleComputerBLEAccessor GetBLEAccessor()
        {
            if (BLEAccessor != null)
                return BLEAccessor;

            BLEAccessor = new CycleComputerBLEAccessor();

            return BLEAccessor;
        }

        /// <summary>
        /// 現在選択している(=接続済みの)CycleComputerを取得する
        /// </summary>
        /// <returns></returns>
        public CycleComputer GetCurrentCycleComputer()
        {
            // Returns the first non-deleted entry flagged IsConnect. ConcurrentDictionary has no
            // defined order, so the result is only well defined while at most one unit is flagged.
            return Enumerable.FirstOrDefault(RegisteredCycleComputers.Values, c => c.Value.IsConnect && !c.Value.DeleteFlag);
        }


        /// <summary>
        /// 現在選択しているCycleComputer(=一つ)のデータベースを更新し、IsConnectを変更する
        /// </summary>
        /// <param name="cycleComputer"> 対象のCycleComputer</param>
        /// <param name="isOn">trueの場合に繋ぐ</param>
        public async Task SwitchCurrentCycleComputerAsync(CycleComputer cycleComputer, bool isOn)
        {
            // A null argument skips all database and BLE work but still raises
            // ChangedCurrentCycleComputerEvent with a null unit.
            if (cycleComputer != null)
            {
                try
                {
                    CycleComputer oldCurrentCycleComputer = null;
                    // Both writes run inside one cache transaction. An exception thrown there
                    // stops the remaining writes, is caught below, and makes the method return
                    // without raising the change event.
                    DataProviderAccessor.GetCacheDataProvider().UsingTransaction((provider) =>
                    {
                        if (isOn)
                        {
                            // OffにされたCA600のIsConnectをfalseに。
                            foreach (CycleComputer c in RegisteredCycleComputers.Values)
                            {
                                if (c == null)
                                    continue;

                                // Only the first other unit still flagged IsConnect is cleared,
                                // saved and remembered (break), so one previous selection is
                                // handed over.
                                if (!c.DeviceID.Equals(cycleComputer.DeviceID))
                                {
                                    if (!c.Value.IsConnect)
                                        continue;

                                    c.Value.IsConnect = false;
                                    if (!provider.RegisterCycleComputerConfig(c.Value))
                                        throw new Exception("DeviceID[" + c.DeviceID + "] cannot Register(IsConnect).");

                                    oldCurrentCycleComputer = c;
                                    break;
                                }
                            }
                        }

                        // The target's flag is written after any previous unit was cleared.
                        cycleComputer.Value.IsConnect = isOn;
                        if (!provider.RegisterCycleComputerConfig(cycleComputer.Value))
                            throw new Exception("DeviceID[" + cycleComputer.DeviceID + "] cannot Register(IsConnect).");
                    });

                    // BLE disconnects run only after the transaction succeeded. Turning off
                    // disconnects the target itself. Turning on disconnects only the previous
                    // unit; the target is not connected here.
                    if (!isOn)
                    {
                        await cycleComputer.DisconnectAsync();
                        // 接続中ならオフに
                    }
                    else
                    {
                        // オンにするCA600以外は接続中ならオフにして(データベースは、変更しない)
                        if (oldCurrentCycleComputer != null)
                        {
                            if (oldCurrentCycleComputer != null)
                                await oldCurrentCycleComputer.DisconnectAsync();
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    return;
                }

            }

            // Raised only on success or for a null argument, with the unit passed in.
            ChangedCurrentCycleComputerEvent?.Invoke(this, new CycleComputerEventArgs(cycleComputer, ERROR.SUCCESS));
        }

        /// <summary>
        /// CycleComputer一覧を取得する。
        /// </summary>
        /// <returns></returns>
        public IList<CycleComputer> GetRegisteredCycleComputer()
        {
            // Same order as the include-deleted list, minus soft-deleted units.
            return GetRegisteredCycleComputerIncludeDeleted()
                .Where(t => !t.Value.DeleteFlag)
                .ToList();
        }

        /// <summary>
        /// CycleComputer一覧を取得する。
        /// </summary>
        /// <returns></returns>
        public IList<CycleComputer> GetRegisteredCycleComputerIncludeDeleted()
        {
            // Connected units first, then the newest LatestConnectionDateTime, then ascending ID.
            // This gives a stable order even though the dictionary has none.
            return RegisteredCycleComputers.Values
                .OrderByDescending(t => t.Value.IsConnect)
                .ThenByDescending(t => t.Value.LatestConnectionDateTime)
                .ThenBy(t => t.ID)
                .ToList();
        }

        public CycleComputer GetRegisteredCycleComputer(string deviceId)
        {
            var register = GetRegisteredCycleComputerIncludeDeleted(deviceId);
            if (register != null)
            {
                // A soft-deleted entry is reported as not found.
                return register.Value.DeleteFlag ? null : register;
            }

            return null;
        }

        public CycleComputer GetRegisteredCycleComputerIncludeDeleted(string deviceId)
        {
            // A null deviceId makes TryGetValue throw ArgumentNullException.
            if (RegisteredCycleComputers.TryGetValue(deviceId, out CycleComputer ret))
            {
                return ret;
            }

            return null;
        }

        /// <summary>
        /// CycleComputerの削除
        /// </summary>
        /// <param name="cycleComputer"></param>
        /// <param name="isSaveConfig"></param>
        /// <returns></returns>
        public async Task<bool> DeleteCycleComputer(CycleComputer cycleComputer, bool isSaveConfig)
        {
            try
            {
                // Set before disconnecting, so the getters, GetCurrentCycleComputer and Discovered
                // already treat the unit as gone. The catch resets it if any later step fails.
                cycleComputer.Value.DeleteFlag = true;
                await cycleComputer.DisconnectAsync();

                CycleComputerLog.Delete(cycleComputer.DeviceID);

                // With isSaveConfig true the record is soft-deleted: it stays in the database and
                // in the map with DeleteFlag set and IsConnect false, so a later scan can reuse
                // it. With false the database row and the unit's data-field directory are removed,
                // and the unit is dropped from the map. Logs are deleted in both cases.
                if (isSaveConfig)
                {
                    cycleComputer.Value.IsConnect = false;
                    if (!DataProviderAccessor.GetCacheDataProvider().RegisterCycleComputerConfig(cycleComputer.Value))
                        throw new Exception("Cannot Delete CyccleComputer : " + cycleComputer.DeviceID);
                }
                else
                {
                    if (!DataProviderAccessor.GetCacheDataProvider().DeleteCycleComputer(cycleComputer.ID))
                        throw new Exception("Cannot Delete CyccleComputer : " + cycleComputer.DeviceID);

                    if (!DeviceAppPath.DeleteDirectory(Path.Combine(DeviceAppPath.GetDataFieldDirectory(), cycleComputer.DeviceID)))
                        throw new Exception("Cannot Delete CyccleComputer DataField File : " + cycleComputer.DeviceID);
                }

                if (!isSaveConfig)
                {
                    if (RegisteredCycleComputers.TryRemove(cycleComputer.DeviceID, out CycleComputer removed))
                    {
                        Logger.I("Cycle computer is removed " + removed.DeviceID);
                    }
                }

                // Raised before Dispose, so handlers can still read the unit.
                DeleteCycleComputerEvent?.Invoke(this, new CycleComputerEventArgs(cycleComputer, ERROR.SUCCESS));

                // Only a hard-deleted unit is disposed; a soft-deleted instance stays in the map.
                if(!isSaveConfig)
                    cycleComputer.Dispose();
            }
            catch (Exception e)
            {
                // Any failure restores DeleteFlag and rethrows, so true is returned only when
                // every step succeeded.
                cycleComputer.Value.DeleteFlag = false;
                Logger.LogException(e);
                throw; // rethrow
            }

            return true;
        }

        /// <summary>
        /// Inserts under DeviceID. When the ID already exists, the stored instance is kept and only
        /// its values are replaced from the argument; the argument instance is not stored.
        /// </summary>
        public void Add(CycleComputer cycleComputer)
        {
            // Updateする場合も考慮する。
            RegisteredCycleComputers.AddOrUpdate(cycleComputer.DeviceID, cycleComputer, (key, existingVal) =>
            {
                // CycleComputerを初めてPrepareした時に
                // RegisteredCycleComputer内のCA600とDevice内のCA600とでは2つインスタンスは作られる
                // Device内のCA600の情報で上書きするとRegisteredCycleComputername内のCycleComputerを参照している箇所で不具合が生じる。
                existingVal.Value.Copy(cycleComputer.Value);

                return existingVal;
            });
        }

        public async Task StartSearch()
        {
            Logger.I("Start CA600 device search");
            // Set before the awaits, so it is already true while the current unit disconnects.
            IsSearching = true;
            CycleComputer current = GetCurrentCycleComputer();
            // The selected unit is disconnected before scanning; its IsConnect flag in the
            // database is left as it is.
            if (current != null)
                await current?.DisconnectAsync();

            // メモリ上のCAをすべて削除するのは、GetConnectionStatus()のStartSearchを実行するまでの間に
            // bleの切断コールバックを受けている可能性があるので、再度検索する

            foreach (CycleComputer cycom in DiscoveredCycleComputers.Values)
            {
                // Discovered entries that are also registered share the registered instance, so
                // only scan-only instances are disposed.
                if (!RegisteredCycleComputers.ContainsKey(cycom.DeviceID))
                {
                    cycom.Dispose();
                }
            }

            DiscoveredCycleComputers.Clear();
            // Handlers are attached at each start and detached in StopSearch. StopSearch's freshly
            // built Discovered delegate still removes this one, because delegates with the same
            // target and method compare equal.
            GetBLEAccessor().Discovered += new EventHandler<CycleComputerBLEEventArgs>(Discovered);
            GetBLEAccessor().ScanTimeoutElapsed += OnScanTimeoutElapsed;
            await GetBLEAccessor().StartSearchAsync();
        }

        public async Task StopSearch()
        {
            Logger.I("Stop CA600 device search");
            IsSearching = false;
            // ハンドラはFragment側でインスタンスを使い回すため、必ず解除する
            GetBLEAccessor().Discovered -= new EventHandler<CycleComputerBLEEventArgs>(Discovered);
            GetBLEAccessor().ScanTimeoutElapsed -= OnScanTimeoutElapsed;
            await GetBLEAccessor().StopSearchAsync();
        }

        public void Discovered(object sender, CycleComputerBLEEventArgs e)
        {
            // The advertised name is used as the DeviceID; an advertisement without one is
            // ignored.
            if (string.IsNullOrEmpty(e.Name))
            {
                Logger.W("CycleComputer DeviceId does not have : BleID(" + e.Id + ")");
                return;
            }

            CycleComputer registeredCycleComputer = GetRegisteredCycleComputerIncludeDeleted(e.Name);
            // A live registered unit is not offered again. A soft-deleted one falls through and is
            // offered with its existing instance.
            if (registeredCycleComputer != null && !registeredCycleComputer.Value.DeleteFlag)
            {
                Logger.W("CycleComputer Already Registered : BleID(" + e.Id + "), DeviceId(" + e.Name + ")");
                return;
            }

            if (DiscoveredCycleComputers.ContainsKey(e.Name))
                return;

            EventHandler<CycleComputerEventArgs> discoverdEvent = DiscoveredEvent;
            // With no subscriber nothing is cached, so a unit first seen while nobody listens is
            // offered on a later advertisement.
            if (discoverdEvent == null)
                return;

            if (registeredCycleComputer != null)
            {
                // Entries are added under the BLE id. TryAdd fails for an id already present, so
                // the event fires at most once per id per scan.
                if (DiscoveredCycleComputers.TryAdd(e.Id, registeredCycleComputer))
                    discoverdEvent?.Invoke(this, new CycleComputerEventArgs(registeredCycleComputer, e.Error));

                return;
            }

            // A unit never registered gets a new instance built from its name and BLE id.
            CycleComputer newCycleComputer = new CycleComputer(e.Name, e.Id);
            if (DiscoveredCycleComputers.TryAdd(e.Id, newCycleComputer))
                discoverdEvent?.Invoke(this, new CycleComputerEventArgs(newCycleComputer, e.Error));
        }

        /// <summary>
        /// Re-raises the BLE accessor's scan timeout with this accessor as sender.
        /// </summary>
        private void OnScanTimeoutElapsed(object sender, EventArgs e)
        {
            ScanTimeoutElapsed?.Invoke(this, e);
        }

        /// <summary>
        /// Async void event handler. Each non-deleted registered unit gets a rider config filled
        /// from the new users JSON and written to the device. A failed write is logged and the loop
        /// goes on to the next unit.
        /// </summary>
        private async void ChangedRider(object sender, UsersJson json)
        {
            IList<CycleComputer> handledItems = this.GetRegisteredCycleComputer();

            foreach (CycleComputer item in handledItems)
            {
                RiderConfig config = item.CreateRiderConfig();

                config.SyncFromSyvoTorCache(new Users(json));

                try
                {
                    await config.SyncToCycleComputerAsync();
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
        }

        public async Task<ERROR_CODE> ChangedAccountAsync(AccountJson accountJson)
        {
            // Throws NotSupportedException when the cache holds no SyvoTor account for the user
            // ID.
            SyvoTorAccountTable account = DataProviderAccessor.GetCacheDataProvider().GetSyvoTorAccount(accountJson.userId);
            if (account == null)
            {
                //UserのAccountが引渡っていない。
                throw new NotSupportedException();
            }

            ERROR_CODE ret = ERROR_CODE.NO_ERROR;
            IList<CycleComputer> handledItems = this.GetRegisteredCycleComputer();

            //接続されている全てのSyvoTorに対してログイン処理を行う
            foreach (CycleComputer cycom in handledItems)
            {
                // Only units whose status is CONNECTED are logged in; the rest are skipped.
                if (cycom.GetConnectionStatus() != DEVICE_STATUS.CONNECTED)
                {
                    continue;
                }

                try
                {
                    ret = await GetBLEAccessor().LoginSyvoTorAsync(cycom.BleID, account);
                    Logger.I($"[{cycom.DeviceID}:{cycom.BleID}] Cyclo-Sphere login : {ret}");
                }
                catch (TimeoutException e)
                {
                    Logger.LogException(e);
                    ret = ERROR_CODE.TIME_OUT;
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    ret = ERROR_CODE.UNKNOWN_ERROR;
                }
            }

            // Each unit overwrites ret, so the result is that of the last connected unit tried, or
            // NO_ERROR when none is connected. Timeouts map to TIME_OUT and other exceptions to
            // UNKNOWN_ERROR.
            return ret;
        }

        /// <summary>
        /// async void: each unit's sync failure is logged and the loop continues.
        /// </summary>
        private async void ChangedDeviceAppConfig(object sender, DeviceAppConfig config)
        {
            IList<CycleComputer> handledItems = this.GetRegisteredCycleComputer();

            foreach (CycleComputer cycom in handledItems)
            {
                // とりあえずアプリのトップ画面で Units 部分を変更するので System Config 1 / System Config 3 を書き込む

                try
                {
                    // If the System Config 1 write throws, the System Config 3 write is skipped
                    // for that unit and the next unit is tried.
                    SystemConfig1 cc1Config = cycom.CreateSystemConfig1();
                    cc1Config.Value.UnitType = config.UnitType;
                    await cc1Config.SyncToCycleComputerAsync();

                    SystemConfig3 cc3Config = cycom.CreateSystemConfig3();
                    cc3Config.Value.DateType = config.DateType;
                    await cc3Config.SyncToCycleComputerAsync();
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
        }

        /// <summary>
        /// Serialised by a lock on this instance. Logs with status LOADED are deleted by age or
        /// size. Other logs are only counted, which can raise ExceededUnuploadedLogs.
        /// </summary>
        public void CheckAndDeleteExcessiveLogs(bool isNotifyExceededUnuploadedLogs = true)
        {
            lock (this)
            {
                // The sort key is 0 for logs that are not LOADED and 1 for LOADED ones, so all
                // non-LOADED logs come first, each group newest first. Their sizes are therefore
                // summed before any LOADED log is checked against the limit.
                IOrderedEnumerable<CycleComputerLog> allLogs = CycleComputerLog.AllLogs.OrderBy(log => Convert.ToInt32(log.UploadStatus == UPLOAD_STATUS.LOADED)).ThenByDescending(log => log.LogDate);

                long totalCachedLogSize = 0;
                long totalUnuploadedLogSize = 0;
                bool isNotifyOnce = false;

                //アップロード期限が切れているデータは削除
                DateTime oldLogThreshold = System.DateTime.UtcNow.AddDays(-14d);

                foreach (CycleComputerLog log in allLogs)
                {
                    if (log.UploadStatus == UPLOAD_STATUS.LOADED)
                    {
                        // A LOADED log dated at or before 14 days back from now (UTC) is deleted
                        // whatever its size, and its size is not counted.
                        if (log.LogDate <= oldLogThreshold)
                        {
                            log.Delete();
                        }
                        else
                        {
                            // Deleted logs' sizes stay in the running total, so once the limit is
                            // passed every older LOADED log is deleted as well. Example: with 60
                            // MiB of non-LOADED logs counted, LOADED logs of 30 MiB then 20 MiB
                            // reach 90 MiB (kept) and then 110 MiB. That is over the 100 MiB
                            // limit, so the 20 MiB log and all older LOADED logs are deleted.
                            totalCachedLogSize += log.LogFileInfo.Length;
                            if ((totalCachedLogSize + totalUnuploadedLogSize) > LogSizeUpperLimit)
                            {
                                log.Delete();
                            }
                        }
                    }
                    else
                    {
                        // Non-LOADED logs are never deleted. With notification off they are not
                        // counted either, so the limit then applies to LOADED logs alone.
                        if (!isNotifyExceededUnuploadedLogs)
                            continue;

                        totalUnuploadedLogSize += log.LogFileInfo.Length;

                        // Raises ExceededUnuploadedLogs at most once per call, when non-LOADED
                        // logs alone pass the limit.
                        if (!(totalUnuploadedLogSize > LogSizeUpperLimit) || isNotifyOnce)
                        {
                            continue;
                        }
                        else
                        {
                            isNotifyOnce = true;
                            ExceededUnuploadedLogs?.Invoke(this, new System.EventArgs());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static relay: logs the result and forwards it to ConnfigStatus subscribers, passing the
        /// caller's sender through.
        /// </summary>
        public static void NotifyConfigStatus(object sender, bool result)
        {
            Logger.I($"StartConfigAsync : Result({result})");

            ConnfigStatus?.Invoke(sender, result);
        }
    }
}
