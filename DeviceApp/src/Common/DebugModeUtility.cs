/*
 * Writes timestamped debug log lines to a per-session file and sends finished log files to the
 * given CycleComputer over BLE. StartCollectDebugLog picks the session file path. Every Write*Log
 * method formats its message through Logger and appends it through WriteFile, which does nothing
 * until a path is set and writes only while the EnableDebug config flag is on. StartUploadDebugLog
 * sends and deletes every other file in the log directory. DeleteAllDebugLogs clears the path so
 * writing stops, then removes the files. Popups appear only while EnableDebug is on.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Properties;
using Xamarin.Forms;

namespace DeviceApp.Common
{
    /// <summary>
    /// デバッグモードユーティリティ
    /// </summary>
    public static class DebugModeUtility
    {
        /// <summary>
        /// Empty means no session is active, and WriteFile checks this before anything else.
        /// </summary>
        private static string CurrentDebugLogFullPath = string.Empty;
        /// <summary>
        /// Serializes appends from different threads to the same file.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// デバッグログ出力開始処理
        /// </summary>
        public static void StartCollectDebugLog()
        {
            // The name carries the start time only to the second, so two starts within one second
            // share one file, which StreamWriter then appends to.
            CurrentDebugLogFullPath = Path.Combine(Model.DeviceAppPath.GetDebugLogDirectory(),
                "DebugLog_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".log");
        }

        /// <summary>
        /// デバッグログ転送開始処理
        /// </summary>
        /// <param name="cycom"></param>
        public static async Task StartUploadDebugLog(CycleComputer cycom)
        {
            // Devices below the required protocol version cannot take the log, so nothing is sent
            // or deleted.
            if (cycom.HasOlderdProtocolVersionThan(ProtocolVersionProperties.DebugLogAvailableProtocolVersion))
            {
                ShowPopup("CA600が古いためデバッグログファイルを転送できませんでした。\nP_004.004以降のCA600を接続してください。");
                return;
            }

            // Leaves out the live session file so it is neither sent while being written nor
            // deleted.
            var upLoadLogFileList = new DirectoryInfo(Model.DeviceAppPath.GetDebugLogDirectory()).EnumerateFiles()
                .Where(log => !log.FullName.Equals(CurrentDebugLogFullPath)).ToList();

            foreach (var logInfo in upLoadLogFileList)
            {
                try
                {
                    // A file is deleted only after its upload completes. An IOException leaves it
                    // in place for the next upload, while any other exception ends the loop and
                    // reaches the caller.
                    await CycleComputerAccessor.GetBLEAccessor().DebugLogUploadAsync(cycom.BleID, logInfo.FullName);
                    WriteILog("File upload : [" + FILE_TYPE.DEBUG_LOG + ":" + logInfo.Name + "]", true);
                    logInfo.Delete();
                }
                catch (IOException e)
                {
                    WriteExceptionLog(e);
                }
            }
        }

        /// <summary>
        /// 全デバッグログ削除処理
        /// </summary>
        public static void DeleteAllDebugLogs()
        {
            // Cleared first so later writes return early instead of adding lines to files being
            // deleted. For the same reason, the WriteDLog below never reaches a file.
            CurrentDebugLogFullPath = string.Empty;

            var debugLogFileList = new DirectoryInfo(Model.DeviceAppPath.GetDebugLogDirectory()).EnumerateFiles();
            foreach (var logInfo in debugLogFileList)
            {
                try
                {
                    WriteDLog("Delete debuglog : " + logInfo.Name);
                    logInfo.Delete();
                }
                catch (Exception ex)
                {
                    // A file that cannot be deleted is logged and skipped, and the rest are still
                    // tried.
                    WriteExceptionLog(ex);
                }
            }
        }

        /// <summary>
        /// 例外をログ出力
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="isShowPopup"> ポップアップ表示要否</param>
        public static void WriteExceptionLog(Exception ex, bool isShowPopup = false)
        {
            if (isShowPopup)
            {
                ShowPopup(ex.ToString());
            }
            // Logger.LogException also follows the InnerException chain and echoes the text to
            // Console.Error.
            WriteFile(Logger.LogException(ex));
        }

        /// <summary>
        /// Dログ出力
        /// </summary>
        /// <param name="log"> 出力するログ </param>
        /// <param name="isShowPopup"> ポップアップ表示要否</param>
        public static void WriteDLog(string log, bool isShowPopup = false
            , [CallerFilePath] string filePath = "", [CallerMemberName] string methodName = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (isShowPopup)
            {
                ShowPopup(log);
            }
            // Caller info is passed on so Logger tags the original call site rather than this
            // class.
            WriteFile(Logger.D(log, filePath, methodName, lineNumber));
        }

        /// <summary>
        /// Iログ出力
        /// </summary>
        /// <param name="log"> 出力するログ </param>
        /// <param name="isShowPopup"> ポップアップ表示要否</param>
        public static void WriteILog(string log, bool isShowPopup = false
            , [CallerFilePath] string filePath = "", [CallerMemberName] string methodName = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (isShowPopup)
            {
                ShowPopup(log);
            }
            WriteFile(Logger.I(log, filePath, methodName, lineNumber));
        }

        /// <summary>
        /// Wログ出力
        /// </summary>
        /// <param name="log"> 出力するログ </param>
        /// <param name="isShowPopup"> ポップアップ表示要否</param>
        public static void WriteWLog(string log, bool isShowPopup = false, [CallerFilePath] string filePath = ""
            , [CallerMemberName] string methodName = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (isShowPopup)
            {
                ShowPopup(log);
            }
            WriteFile(Logger.W(log, filePath, methodName, lineNumber));
        }

        /// <summary>
        /// Eログ出力
        /// </summary>
        /// <param name="log"> 出力するログ </param>
        /// <param name="isShowPopup"> ポップアップ表示要否</param>
        public static void WriteELog(string log, bool isShowPopup = false
            , [CallerFilePath] string filePath = "", [CallerMemberName] string methodName = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (isShowPopup)
            {
                ShowPopup(log);
            }
            WriteFile(Logger.E(log, filePath, methodName, lineNumber));
        }

        /// <summary>
        /// 出力先ファイル書き込み処理
        /// </summary>
        /// <param name="message"></param>
        private static void WriteFile(string message)
        {
            // Returns before reading config when no session is active, for example before
            // StartCollectDebugLog or after DeleteAllDebugLogs.
            if (CurrentDebugLogFullPath.Equals(string.Empty))
            {
                return;
            }

            lock(lockObj)
            {
                if (App.GetDeviceAppConfigAccessor().GetDeviceAppConfig().EnableDebug)
                {
                    // Opened in append mode and disposed after each line, so each message reaches
                    // the file before the lock is released.
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(CurrentDebugLogFullPath, true))
                    {
                        sw.WriteLine(message);
                    }
                }
            }
        }

        /// <summary>
        /// デバッグポップアップ出力処理
        /// </summary>
        /// <param name="message"></param>
        private static void ShowPopup(string message)
        {
            if (!App.GetDeviceAppConfigAccessor().GetDeviceAppConfig().EnableDebug)
            {
                return;
            }
            // Queued to the UI thread, and the caller does not wait for the alert to be dismissed.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert("Debug POP", message, "OK");
            });
        }
    }
}
