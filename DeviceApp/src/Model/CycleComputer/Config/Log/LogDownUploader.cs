/*
 * Downloads workout logs from a cycle computer over BLE whenever the device reports unuploaded
 * logs, and hands each new log to CycleComputerLog for upload. StartUnUploadLogNotificationAsync
 * attaches a handler for the BLE log count notification and asks the device to send it;
 * StopUnUploadLogNotificationAsync undoes both. Each notification with a nonzero count reads the
 * device's file list, downloads each file into the device's log directory, registers it and starts
 * its upload, raising DownloadStateChanged before and after each file. The inherited Value row
 * supplies the cycle computer ID and whether this app may upload its logs.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;

namespace DeviceApp.Model.CycleComputer.Config.Log
{
    public class LogDownUploader : NonSyncableBase<LogUploadTable>
    {
        /// <summary>
        /// BLE通知で呼び出された際のログファイルダウンロード処理が行われているか
        /// </summary>
        public bool isDownloading = false;

        /// <summary>
        /// 端末ID
        /// </summary>
        public string DeviceID { get; }

        /// <summary>
        /// BleID
        /// </summary>
        public string BleID { get; set; }

        /// <summary>
        /// ダウンロード／アップロード状態変更時に発行
        /// </summary>
        public event EventHandler<DownUpStateChangedEventArgs> DownloadStateChanged;

        /// <summary>
        /// ログダウンロードイベント
        /// </summary>
        public event EventHandler<LogEventArgs> LogDownloaded;

        /// <summary>
        /// ログをダウンロード中かどうか
        /// </summary>
        public bool IsDownloading { get; private set; } = false;

        /// <summary>
        /// BLEの通信用
        /// </summary>
        private ICycleComputerBLEAccessor BleAccessor = CycleComputerAccessor.GetBLEAccessor();

        /// <summary>
        /// BLE通信再連携可能かどうかのフラグ
        /// </summary>
        private bool isEnableDownload = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cycomId">サイクルコンピュータID</param>
        /// <param name="bleId">対象の端末のBLE-ID</param>
        /// <param name="deviceID">端末ID</param>
        public LogDownUploader(int cycomId, string bleId, string deviceID) : base(cycomId)
        {
            DeviceID = deviceID;
            BleID = bleId;
        }

        /// <summary>
        /// 未アップロードのログ数を監視し、数に変更があったらログファイルをダウンロード&アップロード
        /// </summary>
        public async Task StartUnUploadLogNotificationAsync()
        {
            try
            {
                // Only devices set to upload by this app are watched, and isEnableDownload keeps a
                // second call from attaching the handler twice.
                if (Value.ByDeviceApp && !isEnableDownload)
                {
                    Logger.I("Start Log Notification");
                    isEnableDownload = true;
                    // The handler is attached before the device is asked to notify, so a
                    // notification sent straight away is not missed.
                    BleAccessor.LogCountNotified += BleAccessor_LogCountNotified;
                    await BleAccessor.StartUnuploadedLogNotificationAsync(BleID);
                }
            }
            catch (Exception e)
            {
                // On failure the flag and the subscription are undone, so a later call can try
                // again.
                Logger.LogException(e);
                isEnableDownload = false;
                BleAccessor.LogCountNotified -= BleAccessor_LogCountNotified;
            }
        }

        /// <summary>
        /// 未アップロードのログ数の監視を停止する
        /// </summary>
        public async Task StopUnUploadLogNotificationAsync()
        {
            try
            {
                // Acts only after a successful start; otherwise there is nothing to stop.
                if (isEnableDownload)
                {
                    Logger.I("Stop Log Notification");
                    isEnableDownload = false;
                    await BleAccessor.StopUnuploadedLogNotificationAsync(BleID);
                    BleAccessor.LogCountNotified -= BleAccessor_LogCountNotified;
                }
            }
            catch (Exception e)
            {
                Logger.W(e.Message);
            }
        }

        /// <summary>
        /// ログファイルダウンロード通知ハンドラ
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">ログファイル情報</param>
        private async void BleAccessor_LogCountNotified(object sender, LogCountNotifiedEventArgs e)
        {
            // A zero count, or a notification that arrives while a pass is running, is ignored;
            // isDownloading guards the whole pass, while IsDownloading marks one file.
            if (e.UnuploadedLogCount == 0 || isDownloading)
            {
                return;
            }

            isDownloading = true;
            DebugModeUtility.WriteDLog($"Log file download start");
            await StartLogFileDonwloadAsync();
            DebugModeUtility.WriteDLog($"Log file download finish");
            isDownloading = false;
        }

        /// <summary>
        /// ログファイルダウンロードの開始
        /// </summary>
        private async Task StartLogFileDonwloadAsync()
        {
            var logFileList = await GetUnUploadLogFilesAsync();
            // A null list means the BLE request failed; nothing is downloaded and the cleanup at
            // the end is skipped.
            if (logFileList == null)
            {
                return;
            }
            foreach (var logFile in logFileList)
            {
                // Checked before each file, so turning off upload by this app stops the pass
                // between files.
                if (!this.DataProvider.IsEnableUploadByDeviceApp(Value.CycleComputerID))
                {
                    break;
                }

                // Built before the download so that the state events can name the log even when
                // the download fails.
                CycleComputerLog log = new CycleComputerLog(Value.CycleComputerID, DeviceID, logFile.FileName);
                IsDownloading = true;
                DownloadStateChanged?.Invoke(this, new DownUpStateChangedEventArgs(log, true, true));
                if (await DownloadLogFileAsync(logFile.FileName))
                {
                    DebugModeUtility.WriteDLog($"Log file download is success {logFile.FileName}");
                    // A false result means the path is already registered, so no second upload
                    // starts. The new instance is not deleted: its row and file are the
                    // registered log's.
                    if (log.RegisterConfig())
                    {
                        LogDownloaded?.Invoke(this, new LogEventArgs(log));
                        log.StartUpload();
                    }
                }
                else
                {
                    DebugModeUtility.WriteWLog($"Log file download is failure {logFile.FileName}");
                    log.Delete();
                }
                DownloadStateChanged?.Invoke(this, new DownUpStateChangedEventArgs(log, false, true));
                IsDownloading = false;
            }
            // Runs once after all files of the pass, not after each one.
            App.GetCycleComputerAccessor().CheckAndDeleteExcessiveLogs(true);
        }

        /// <summary>
        /// 未アップロードのログファイル一覧を取得
        /// </summary>
        /// <returns>ログが取得できなかったらnullを返す</returns>
        private async Task<IList<ListedFileData>> GetUnUploadLogFilesAsync()
        {
            try
            {
                // Any BLE error becomes null instead of an exception, and the caller then does
                // nothing.
                return await BleAccessor.GetFileListAsync(BleID, FILE_TYPE.LOG_FILE);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// 指定したログファイルをダウンロードし、デバイスディレクトリへ配置する
        /// </summary>
        /// <param name="filename">ダウンロードするログのファイル名</param>
        /// <returns>成否</returns>
        private async Task<bool> DownloadLogFileAsync(string filename)
        {
            try
            {
                var directory = CycleComputerLog.GetLogFileDirectory(DeviceID);
                // The name comes from the device's file list, so the combined path is checked
                // before anything is written.
                var filePath = Path.Combine(directory, filename);
                if (!IsInsideDirectory(directory, filePath))
                {
                    Logger.W($"Log file name is out of the log directory. File={filename}");
                    return false;
                }
                // The BLE accessor writes the file to filePath, and its boolean result becomes the
                // result here.
                return await BleAccessor.FileDownloadAsync(BleID, FILE_TYPE.LOG_FILE, filePath);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// 指定したパスがディレクトリ配下にあるかどうか
        /// </summary>
        /// <param name="directory">ディレクトリ</param>
        /// <param name="path">対象のパス</param>
        /// <returns>配下にあればtrue</returns>
        private static bool IsInsideDirectory(string directory, string path)
        {
            // Both paths are made absolute and the base gets exactly one trailing separator, so
            // "/logs/dev1x/a" is not taken as inside "/logs/dev1".
            var basePath = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            // E.g. directory "/logs/dev1" with name "../dev2/a.log" resolves to
            // "/logs/dev2/a.log", which lacks the "/logs/dev1/" prefix and gives false; the length
            // test rejects the directory itself.
            return fullPath.StartsWith(basePath, StringComparison.Ordinal) && fullPath.Length > basePath.Length;
        }
    }
}
