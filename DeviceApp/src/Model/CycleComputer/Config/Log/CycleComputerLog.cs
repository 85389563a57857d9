/*
 * Keeps one process-wide registry of downloaded workout logs, keyed by full file path and loaded
 * from the cache data provider in the static constructor, and uploads them one at a time to the
 * server from a background loop. Refresh and StartUpload put logs into a shared queue and signal
 * an event. The loop wakes, drains the queue while the static IsUploadNow flag stays set, and
 * uploads each log that is still in an uploadable state. UpdateUploadStatus records each result,
 * persists every state except LOADING, and on a failure kind gives every queued log the same
 * status and empties the queue. Delete removes the database row, the registry entry and the file
 * together.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Model.SyvoTor.JSON;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.DataProvider;

namespace DeviceApp.Model.CycleComputer.Config.Log
{
    /// <summary>
    /// Each instance wraps one LogTransferTable row whose FilePath is normally "deviceId/filename",
    /// from which FullPath, Filename and DeviceID are derived.
    /// </summary>
    public class CycleComputerLog
    {
        /// <summary>
        /// 現在管理している全ての運動ログ
        /// </summary>
        private static readonly ConcurrentDictionary<string, CycleComputerLog> allCycleComputerLogs = new ConcurrentDictionary<string, CycleComputerLog>();

        /// <summary>
        /// 全ての運動ログ
        /// </summary>
        public static IEnumerable<CycleComputerLog> AllLogs => allCycleComputerLogs.Values;

        /// <summary>
        /// 未アップロードの運動ログ
        /// </summary>
        public static IEnumerable<CycleComputerLog> NotSendCycleComputerLogs => AllLogs.Where(log => log.UploadStatus != UPLOAD_STATUS.LOADED);

        /// <summary>
        /// ログダウンロード/アップロード状態変更時に発行
        /// </summary>
        public static event EventHandler<DownUpStateChangedEventArgs> UploadStateChanged;

        /// <summary>
        /// ログファイル名
        /// </summary>
        public string Filename => Path.GetFileName(this.Value.FilePath);

        /// <summary>
        /// フルパス
        /// </summary>
        public string FullPath
        {
            get
            {
                // A rooted stored path is rebuilt under the current workout log directory from its
                // last two parts, e.g. "/old/root/dev1/a.log" becomes the workout directory plus
                // "dev1/a.log".
                if (Path.IsPathRooted(Value.FilePath))
                {
                    return Path.Combine(DeviceAppPath.GetWorkoutLogDirectory(), DeviceID, Filename);
                }
                else
                {
                    // A relative path such as "dev1/a.log" is appended to the workout log
                    // directory as it is.
                    return Path.Combine(DeviceAppPath.GetWorkoutLogDirectory(), Value.FilePath);
                }
            }
        }

        /// <summary>
        /// 現在アップロード中かどうか
        /// </summary>
        public bool IsUploading { get; private set; }

        /// <summary>
        /// アップロード状態
        /// </summary>
        public UPLOAD_STATUS UploadStatus
        {
            get => Value.UploadStatus;
            private set
            {
                // LOADING is never written to the data provider, so a crash mid-upload leaves
                // the last persisted state (normally NOT_LOADING) and the log is picked up again by
                // Refresh.
                if (value != Value.UploadStatus)
                {
                    Value.UploadStatus = value;

                    if (value != UPLOAD_STATUS.LOADING)
                    {
                        // The whole row is written again, so any other field changed on Value is
                        // persisted at the same time.
                        this.DataProvider.RegisterCycleComputerMultipleConfig(Value);
                    }
                }
            }
        }

        /// <summary>
        /// アップロードが終了しているかどうか
        /// </summary>
        public bool IsUploadFinished => UploadStatus == UPLOAD_STATUS.LOADED ||
           UploadStatus == UPLOAD_STATUS.INVALID ||
           UploadStatus == UPLOAD_STATUS.FAILED ||
           UploadStatus == UPLOAD_STATUS.FAILED_LOGIN ||
           UploadStatus == UPLOAD_STATUS.NETWORK_UNAVAILABLE;

        /// <summary>
        /// アップロードの進捗
        /// </summary>
        public int UploadProgress { get; private set; }

        /// <summary>
        /// ネットワークのステータス
        /// </summary>
        public int NetworkStatus;

        /// <summary>
        /// jsonのステータス
        /// </summary>
        public int JsonStatus;

        /// <summary>
        /// データプロバイダ
        /// </summary>
        protected CacheDataProviderAccessor DataProvider { get; } = DataProviderAccessor.GetCacheDataProvider();

        /// <summary>
        /// 端末ID
        /// </summary>
        public string DeviceID
        {
            get
            {
                // The device ID is the name of the folder that holds the file, e.g. "dev1" for
                // "dev1/a.log", which is why the public constructor stores paths as
                // deviceId/filename.
                DirectoryInfo parent = Directory.GetParent(Value.FilePath);
                return parent.Name;
            }
        }

        /// <summary>
        /// ログ状態変化ハンドラ
        /// </summary>
        public event EventHandler<LogEventArgs> LogUploadProgressChanged;

        /// <summary>
        /// ログファイルの情報
        /// </summary>
        public FileInfo LogFileInfo
        {
            get
            {
                if (logFileInfo == null)
                {
                    // Created from FullPath on first access and reused after that.
                    logFileInfo = new FileInfo(FullPath);
                }
                return logFileInfo;
            }
        }
        private FileInfo logFileInfo;

        /// <summary>
        /// ログファイルのサイズ
        /// </summary>
        public long LogFileSize => LogFileInfo.Length;

        /// <summary>
        /// ログ日付
        /// </summary>
        public DateTime LogDate => Value.LogDate;

        /// <summary>
        /// スレッドセーフなアップロードしているログリスト
        /// </summary>
        private static ConcurrentQueue<CycleComputerLog> uploadQueue = new ConcurrentQueue<CycleComputerLog>();

        /// <summary>
        /// アップロードQueueにキューイングされたかで処理待ちするためのイベント
        /// </summary>
        private static readonly ManualResetEventSlim manualResetEvent = new ManualResetEventSlim(false, 1);

        /// <summary>
        /// ログファイルをSyvoTorにアップロードしているかどうか
        /// </summary>
        private static bool IsUploadNow = false;

        /// <summary>
        /// 未アップロードログファイルがあったらキューに入れてアップロードを開始する
        /// </summary>
        public static void Refresh()
        {
            // IsUploadNow is shared with StartUpload, the background loop and UpdateUploadStatus;
            // while it is set a second Refresh does nothing, and the loop clears it once the queue
            // is drained or a failure empties it.
            if (IsUploadNow)
            {
                Logger.I("Already stated uploading unsent logs.");
                return;
            }

            IsUploadNow = true;
            Logger.I("Start uploading unsent logs.");
            // Logs are queued oldest LogDate first; a newly downloaded log keeps DateTime.MaxValue
            // until its upload succeeds, so it is queued last.
            foreach (var log in AllLogs.OrderBy(l => l.LogDate))
            {
                switch (log.UploadStatus)
                {
                    case UPLOAD_STATUS.NOT_LOADING:
                    case UPLOAD_STATUS.FAILED:
                    case UPLOAD_STATUS.FAILED_LOGIN:
                    case UPLOAD_STATUS.NETWORK_UNAVAILABLE:
                        // Logs whose cycle computer does not allow upload by this app keep their
                        // current status and are not queued.
                        if (DataProviderAccessor.GetCacheDataProvider().IsEnableUploadByDeviceApp(log.Value.CycleComputerID))
                        {
                            // Failed states are reset to NOT_LOADING so UploadLogAsyncTask will
                            // accept them again.
                            log.UploadStatus = UPLOAD_STATUS.NOT_LOADING; //未送信扱いにする
                            // Reports progress 0 for each queued log so that listeners see it as
                            // pending before the loop reaches it.
                            UpdateUploadStatus(log, log.UploadStatus, 0, 0, 0);
                            uploadQueue.Enqueue(log);
                        }
                        break;

                    default:
                        break;
                }
            }
            // Set even when nothing was queued; the loop then finds the queue empty and clears
            // IsUploadNow, so the next Refresh can run.
            manualResetEvent.Set();
        }

        /// <summary>
        /// 端末IDに紐づくログを削除する
        /// </summary>
        /// <param name="deviceId">端末ID</param>
        public static void Delete(string deviceId)
        {
            // Each log of the device is removed from the database, the registry and the disk
            // before the device directory itself is removed.
            foreach (CycleComputerLog log in AllLogs)
            {
                if (log.DeviceID == deviceId)
                {
                    log.Delete();
                }
            }
            // GetLogFileDirectory creates the directory when it does not exist, just before it is
            // deleted here.
            DeviceAppPath.DeleteDirectory(GetLogFileDirectory(deviceId));
        }

        /// <summary>
        /// 端末のルートを取得する
        /// </summary>
        /// <param name="deviceId">端末ID</param>
        /// <returns>端末のルートパス</returns>
        public static string GetLogFileDirectory(string deviceId)
        {
            // Used both to build download targets and to delete a device's logs; calling it
            // creates the directory as a side effect.
            string devicePath = Path.Combine(DeviceAppPath.GetWorkoutLogDirectory(), deviceId);
            if (!Directory.Exists(devicePath))
            {
                Directory.CreateDirectory(devicePath);
            }

            return devicePath;
        }

        /// <summary>
        /// アップロード進捗時のハンドラ
        /// </summary>
        /// <param name="sender">イベント起動元</param>
        /// <param name="e">イベントで送られるアップロード結果の情報</param>
        private static void LogUploadToSyvoTorProgressEvent(object sender, LogUploadProgressEventArgs e)
        {
            // Network and JSON statuses are reset to 0 while LOADING, and because LOADING is not
            // persisted only the in-memory state changes.
            UpdateUploadStatus(e.Log, UPLOAD_STATUS.LOADING, 0, 0, e.Progress);
        }

        /// <summary>
        /// アップロード進捗を更新して発行
        /// </summary>
        /// <param name="log">ログオブジェクト</param>
        /// <param name="status">アップロードの状況</param>
        /// <param name="progress">アップロードすすみ率</param>
        private static void UpdateUploadStatus(CycleComputerLog log, UPLOAD_STATUS status, int networkStatus, int jsonStatus, int progress)
        {
            log.UploadProgress = progress;
            // Assigning through the UploadStatus setter persists every state except LOADING.
            log.UploadStatus = status;
            log.NetworkStatus = networkStatus;
            log.JsonStatus = jsonStatus;

            switch (status)
            {
                // Any of these failure kinds ends the batch: clearing the flag makes the loop's
                // while condition fail, and every log still queued gets the same status, which its
                // setter persists.
                case UPLOAD_STATUS.FAILED:
                case UPLOAD_STATUS.FAILED_LOGIN:
                case UPLOAD_STATUS.NETWORK_UNAVAILABLE:
                    IsUploadNow = false;
                    foreach (CycleComputerLog l in uploadQueue)
                    {
                        l.UploadStatus = status;
                    }
                    // The queue is replaced instead of drained; the loop reads the static field at
                    // each TryDequeue and stops anyway because the flag is now false.
                    uploadQueue = new ConcurrentQueue<CycleComputerLog>();
                    break;

                default:
                    break;
            }

            // Only the log passed in raises LogUploadProgressChanged; logs marked in the loop
            // above change status without an event.
            log.LogUploadProgressChanged?.Invoke(log, new LogEventArgs(log));
        }

        static CycleComputerLog()
        {
            // Rows that resolve to the same FullPath are grouped and only the first is kept,
            // because dictionary keys must be unique.
            allCycleComputerLogs = new ConcurrentDictionary<string, CycleComputerLog>(
                DataProviderAccessor.GetCacheDataProvider().GetAllConfig<LogTransferTable>()
                .Select(table => new CycleComputerLog(table)).GroupBy(log => log.FullPath)
                .Select(log => new KeyValuePair<string, CycleComputerLog>(log.Key, log.First())));


            foreach (var log in AllLogs.OrderBy(l => l.LogDate))
            {
                // For a missing file, Delete still removes the row and the registry entry but
                // returns false, as there is no file to delete.
                if (!File.Exists(log.FullPath))
                {
                    Logger.W($"Log file {log.FullPath} is not found, so delete file.");
                    log.Delete();
                    continue;
                }
            }

            // A static constructor runs once, so this handler is attached once and receives
            // progress for every log.
            App.GetSyvoTorAccessor().LogUploadProgress += LogUploadToSyvoTorProgressEvent;

            //ログのアップロードタスクを起動
            Task.Factory.StartNew(async () => 
            {
                try
                {
                    // The loop never ends on its own; each pass waits for Refresh or StartUpload
                    // to signal and then handles everything queued.
                    while (true)
                    {
                        // Reset right after waking, so a Set that arrives during the drain leaves
                        // the event signaled for the next pass instead of being lost.
                        manualResetEvent.Wait(); //有効化されるまで待つ
                        manualResetEvent.Reset();  //reset
                        // IsUploadNow is checked before each dequeue, so a failure recorded by
                        // UpdateUploadStatus stops the drain after the current log.
                        while (IsUploadNow && uploadQueue.TryDequeue(out CycleComputerLog log))
                        {
                            try
                            {
                                await UploadLogAsyncTask(log);
                            }
                            catch (Exception e) when (!(e is ObjectDisposedException))
                            {
                                // An error in one upload is logged and the next log is tried; only
                                // ObjectDisposedException leaves the loop.
                                Logger.LogException(e);
                            }
                        }
                        Logger.I("Stop uploading unsent logs.");
                        // Cleared after every drain so the next Refresh is accepted.
                        IsUploadNow = false;
                    }
                }
                catch (ObjectDisposedException e)
                {
                    // After this the background loop has ended, and nothing in this class starts
                    // it again.
                    Logger.LogException(e);
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 運動ログアップロード用タスク
        /// </summary>
        /// <param name="log">対象ログ</param>
        internal static async Task UploadLogAsyncTask(CycleComputerLog log)
        {
            // A log deleted after it was queued is no longer in the registry and is skipped.
            if (allCycleComputerLogs.ContainsKey(log.FullPath))
            {
                // Status is checked again at dequeue time, so a log queued twice is not uploaded
                // again once it is LOADED or INVALID.
                switch (log.UploadStatus)
                {
                    case UPLOAD_STATUS.NOT_LOADING:
                    case UPLOAD_STATUS.FAILED:
                    case UPLOAD_STATUS.FAILED_LOGIN:
                    case UPLOAD_STATUS.NETWORK_UNAVAILABLE:
                        await log.UploadLogAsync();
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 指定したログデータをSyvoTorにアップロードする
        /// </summary>
        private async Task UploadLogAsync()
        {
            // IsUploading and the two UploadStateChanged events bracket the whole attempt,
            // including the maintenance path.
            IsUploading = true;
            UploadStateChanged?.Invoke(this, new DownUpStateChangedEventArgs(this, true, false));

            // During maintenance the log is marked FAILED with network status 130, which
            // also aborts the rest of the batch.
            if (SyvoTorAccessor.IsMaintenanceNow)
            {
                UpdateUploadStatus(this, UPLOAD_STATUS.FAILED, 130, 0, 0);
            }
            else
            {
                // ログ送信はSyvoTorAccessorから送信を行う
                ResultLogJson json = await App.GetSyvoTorAccessor().UploadLogAsync(this);
                // A null response gives -1 for every status, which ends up in the generic
                // FAILED branch.
                int networkStatus = json?.NetworkStatus ?? -1;

                int status = json?.Status ?? -1;
                // Only the first workout entry is read; an empty list gives no status.
                var workoutStatus = json?.Workouts?.FirstOrDefault()?.Status;

                int fileStataus = workoutStatus ?? -1;
                // Success needs overall status 0 and a workout status of 0 or 112; e.g. status 0
                // with workout status 108 falls through to the last branch and becomes INVALID.
                if (status == 0 && (fileStataus == 0 || fileStataus == 112))
                {
                    //アップロード成功
                    Logger.I($"Success to upload. [{Filename}]");
                    UpdateUploadStatus(this, UPLOAD_STATUS.LOADED, networkStatus, status, 100);

                    //Sendしたタイミングでログの日付を更新しないとデフォルト値の最大値で期間指定でひっかからなくなる
                    this.Value.LogDate = DateTime.UtcNow;
                    // Registered again because LogDate changed after UpdateUploadStatus had
                    // already persisted the LOADED row.
                    this.DataProvider.RegisterCycleComputerMultipleConfig(this.Value);
                }
                else if (networkStatus == -12)
                {
                    //  コネクティビティ的に送付することが出来ない場合
                    Logger.I($"Can't upload. [{Filename}]");
                    UpdateUploadStatus(this, UPLOAD_STATUS.NETWORK_UNAVAILABLE, networkStatus, 0, 0);
                }
                else if (networkStatus == -11 || status == 102)
                {
                    // For both login cases the recorded network status is replaced by 401.
                    UpdateUploadStatus(this, UPLOAD_STATUS.FAILED_LOGIN, 401, status, 100);
                }
                else
                {
                    Logger.W($"Fail to upload. Status={fileStataus} [{Filename}]");
                    switch (fileStataus)
                    {
                        // 108 and 109 give INVALID, which Refresh never queues again; any other
                        // failure gives FAILED, which Refresh retries.
                        case 108:
                        case 109:
                            UpdateUploadStatus(this, UPLOAD_STATUS.INVALID, networkStatus, status, 100);
                            break;

                        default:
                            UpdateUploadStatus(this, UPLOAD_STATUS.FAILED, networkStatus, status, 100);
                            break;
                    }
                }
            }

            UploadStateChanged?.Invoke(this, new DownUpStateChangedEventArgs(this, false, false));
            IsUploading = false;
        }

        /// <summary>
        /// ログファイルをSyvoTorにアップロードする
        /// </summary>
        public void StartUpload()
        {
            Logger.I($"Start uploading selected log : [{Filename}]");

            // Setting the flag here also lets the loop resume after a failure has cleared it,
            // because the loop only drains while the flag is set.
            IsUploadNow = true; //手動でアップロードしたら必ずアップロード開始する
            // Reset to NOT_LOADING so that UploadLogAsyncTask accepts the log even if it was
            // LOADED or INVALID; the setter persists this.
            UploadStatus = UPLOAD_STATUS.NOT_LOADING;
            UploadProgress = 0;
            uploadQueue.Enqueue(this);
            manualResetEvent.Set();
        }

        /// <summary>
        /// 指定したログデータをデータベースに登録する
        /// </summary>
        /// <returns></returns>
        public bool RegisterConfig()
        {
            // TryAdd is the duplicate check: false means a log with this path already exists, and
            // the caller then drops this instance.
            lock (this)
            {
                // The registry entry is added before the database lookup, so another caller with
                // the same path already sees it.
                if (allCycleComputerLogs.TryAdd(FullPath, this))
                {
                    var whichLog = this.DataProvider.GetCycleComputerMultipleConfig<LogTransferTable>(Value.CycleComputerID)?.FirstOrDefault(
                                                log => log.FilePath == Value.FilePath);
                    // A row with the same FilePath can already exist for this cycle computer; then
                    // no second row is written and registration still counts as success.
                    if (whichLog == null)
                    {
                        /* 既に同じキーのログが入っていなかったら登録しておく */
                        return this.DataProvider.RegisterCycleComputerMultipleConfig(this.Value);
                    }
                    Logger.W($"{FullPath} is already registered");
                    return true;
                }
                return false;
            }
        }

        public CycleComputerLog(int cycomId, string deviceId, string filename)
        {
            // LogDate starts at DateTime.MaxValue and is changed to the upload time only after a
            // successful upload.
            Value = new LogTransferTable()
            {
                CycleComputerID = cycomId,
                FilePath = Path.Combine(deviceId, filename),
                LogDate = DateTime.MaxValue
            };
        }

        private CycleComputerLog(LogTransferTable table)
        {
            // Used by the static constructor to wrap rows read from the cache data provider.
            Value = table;
        }

        /// <summary>
        /// Status and LogDate changes are made on this row object and then passed to
        /// RegisterCycleComputerMultipleConfig to persist them.
        /// </summary>
        private readonly LogTransferTable Value;

        /// <summary>
        /// ログデータを削除する
        /// </summary>
        /// <returns>成否</returns>
        public bool Delete()
        {
            lock (this)
            {
                // The database row is removed first; if that fails, the registry entry and the
                // file are left as they are.
                bool isSuccess = this.DataProvider.DeleteLog(Value);

                if (isSuccess)
                {
                    try
                    {
                        // True comes back only when the row, the registry entry and an existing
                        // file were all removed; an absent key or a missing file gives false even
                        // though the row is gone.
                        if (allCycleComputerLogs.TryRemove(FullPath, out _))
                        {
                            if (File.Exists(FullPath))
                            {
                                File.Delete(FullPath);
                                Logger.I($"Delete log file. File={FullPath}");
                                return true;
                            }
                        }
                        return false;
                    }
                    catch (IOException e)
                    {
                        Logger.LogException(e);
                        return false;
                    }
                }
                return false;
            }
        }
    }
    /// <summary>
    /// ダウンロード／アップロード状態変更時の発火イベント
    /// </summary>
    public class DownUpStateChangedEventArgs : LogEventArgs
    {
        /// <summary>
        /// ダウンロードを開始かどうか
        /// </summary>
        public bool InProgress { get; }

        /// <summary>
        /// ダウンロードかどうか
        /// </summary>
        public bool IsDownload { get; }

        /// <summary>
        /// アップロード
        /// </summary>
        public bool IsUpload => !IsDownload;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="log">運動ログファイル</param>
        /// <param name="inProgress">ダウンロードを開始かどうか</param>
        /// <param name="isDownload">ダウンロードかどうか</param>
        public DownUpStateChangedEventArgs(CycleComputerLog log, bool inProgress, bool isDownload)
            : base(log)
        {
            // InProgress true marks the start and false the end of one transfer; LogDownUploader
            // passes isDownload true and CycleComputerLog passes false.
            InProgress = inProgress;
            IsDownload = isDownload;
        }
    }
}
