/*
 * Lists the current cycle computer's stored logs with their upload status and progress. It
 * supports deleting a log, retrying an upload, and showing an error popup when an upload fails.
 * OnAttachView and OnDetachView must be called in pairs: attach hooks the download event and every
 * log's progress event and rebuilds the list, and detach unhooks them and clears it. Each row is
 * found through the log object it wraps. On Android, an empty LogContacts row marked IsDummy is
 * appended to the list, and the event hookups skip that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.Log;
using DeviceApp.Resource;
using DeviceApp.View.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using DeviceApp.ViewModel.Types;
using CacheDataProvider;
using System.Collections.ObjectModel;

namespace DeviceApp.ViewModel
{
    public class G008LogUploadListPageViewModel : INotifyPropertyChanged
    {
        public ICommand DeleteCommand { get; }
        public ICommand ReuploadCommand { get; }

        /// <summary>
        /// Holds the error popup shown last, so it can be dismissed before a new one appears and
        /// only one stays on screen.
        /// </summary>
        private ErrorPopup LastErrorPopup;

        private ObservableCollection<LogContacts> logContactsList;
        public ObservableCollection<LogContacts> LogContactsList
        {
            get => logContactsList;
            private set
            {
                logContactsList = value;
                OnPropertyChanged();
            }
        }

        private readonly CycleComputerAccessor accessor = App.GetCycleComputerAccessor();
        private CycleComputer cycleComputer;

        public ICommand ListItemTappedCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public G008LogUploadListPageViewModel(Action listItemTappedCallback)
        {
            ListItemTappedCommand = new Command<object>(sender =>
            {
                listItemTappedCallback?.Invoke();
            });
            // Asks for confirmation before removing anything. The row leaves the list and its
            // progress handler is detached before the log itself is deleted.
            DeleteCommand = new Command<object>(
                async sender =>
                {
                    var deleteTarget = sender as LogContacts;
                    if (deleteTarget != null)
                    {
                        var elementName = deleteTarget.LogFileBaseName;
                        var answer = await Application.Current.MainPage.DisplayAlert(String.Empty,
                            elementName + AppResources.G008AlertLabel,
                            AppResources.OK, AppResources.Cancel);
                        if (!answer) return;

                        LogContactsList.Remove(deleteTarget);
                        deleteTarget.CycleComputerLog.LogUploadProgressChanged -= CycleComputerLog_LogUploadProgressChanged;
                        deleteTarget.CycleComputerLog.Delete();
                    }
                }
            );

            // Taps are ignored while the row reports its retry button as disabled.
            ReuploadCommand = new Command<object>(sender =>
            {
                if (sender is LogContacts target)
                {
                    if (!target.IsReuploadButtonEnabled) return;
                    target.StartUpload();
                }
            });
        }

        /// <summary>
        /// The computer found here is kept so OnDetachView can unhook the same LogDownUploader.
        /// </summary>
        public void OnAttachView()
        {
            cycleComputer = accessor.GetCurrentCycleComputer();
            if (cycleComputer != null)
            {
                cycleComputer.LogDownUploader.LogDownloaded += OnLogDownloadStateChanged;
            }

            // ペア設定の変更により、File.Createの時点よりログが生成される日付が巻き戻ることがあるため、直近のN日だけを残してログを削除する。
            App.GetCycleComputerAccessor().CheckAndDeleteExcessiveLogs(false);

            // The list is rebuilt before progress handlers are attached, so handlers go on the
            // logs now shown.
            LogContactsList = GetAllLogs();
            foreach (var log in LogContactsList)
            {
                if (!log.IsDummy)
                {
                    log.CycleComputerLog.LogUploadProgressChanged += CycleComputerLog_LogUploadProgressChanged;
                }
            }

            if (Xamarin.Forms.Device.RuntimePlatform == Device.Android)
            {
                // 「選択して削除ボタン」を表示するためだけの空アイテムを一番下に追加
                if (LogContactsList.Count > 0)
                {
                    if (!LogContactsList.Any(log => log.IsDummy))
                    {
                        LogContactsList.Add(new LogContacts());
                    }
                }
            }
        }

        public void OnDetachView()
        {
            if (cycleComputer != null)
            {
                cycleComputer.LogDownUploader.LogDownloaded -= OnLogDownloadStateChanged;
            }

            if (LogContactsList != null)
            {
                foreach (var log in LogContactsList)
                {
                    if (!log.IsDummy)
                    {
                        log.CycleComputerLog.LogUploadProgressChanged -= CycleComputerLog_LogUploadProgressChanged;
                    }
                }
            }
            LogContactsList.Clear();
        }

        /// <summary>
        /// A newly downloaded log gets a progress handler, and then the whole list is rebuilt.
        /// Unlike attach, the Android filler row is added even when the list is empty.
        /// </summary>
        private void OnLogDownloadStateChanged(object o, LogEventArgs args)
        {
            args.Log.LogUploadProgressChanged += CycleComputerLog_LogUploadProgressChanged;
            LogContactsList = GetAllLogs();

            if (Xamarin.Forms.Device.RuntimePlatform == Device.Android)
            {
                // 「選択して削除ボタン」を表示するためだけの空アイテムを一番下に追加
                if (!LogContactsList.Any(log => log.IsDummy))
                {
                    LogContactsList.Add(new LogContacts());
                }
            }
        }

        /// <summary>
        /// Finds the row wrapping the reporting log by reference. If that log is not listed, the
        /// update is dropped.
        /// </summary>
        private void CycleComputerLog_LogUploadProgressChanged(object sender, LogEventArgs e)
        {
            var log = LogContactsList.FirstOrDefault(l => ReferenceEquals(l.CycleComputerLog, e.Log));
            if (log != null)
            {
                log.Status = e.Log.UploadStatus;
                // Upload progress arrives as a percentage and is scaled to 0–1 for the view, e.g.
                // 45 → 0.45.
                log.Progress = e.Log.UploadProgress / 100.0;

                if (e.Log.UploadStatus == UPLOAD_STATUS.FAILED ||
                    e.Log.UploadStatus == UPLOAD_STATUS.INVALID ||
                    e.Log.UploadStatus == UPLOAD_STATUS.FAILED_LOGIN ||
                    e.Log.UploadStatus == UPLOAD_STATUS.NETWORK_UNAVAILABLE)
                {
                    string errorMessage = null;
                    switch (e.Log.NetworkStatus)
                    {
                        // For this status, the message depends on whether the network currently
                        // counts as available.
                        case -12:
                            errorMessage = App.GetSyvoTorAccessor().IsAvailableNetwork() ? AppResources.UploadIsWifiOnly : AppResources.NetworkUnavailable;
                            break;
                        case -11:
                            errorMessage = AppResources.FailureInvalidAccount;
                            break;
                        case -13:
                        case 400: // Bad Request
                        case 404: // Not Found
                        case 415: // Unsupported Media Type
                            errorMessage = AppResources.ServerError;
                            break;
                        case 401: // Unauthorized
                            errorMessage = AppResources.FailureInvalidAccount;
                            break;
                        case 130:
                            errorMessage = AppResources.ServerMaintenanceMsg;
                            break;
                        // A status of 200 leaves the message null, so no popup is shown for it.
                        case 200: // OK
                            break;
                        case 402:
                        case 403:
                        // 402, 403 and any unlisted status show the generic network error.
                        default:
                            errorMessage = AppResources.NetworkError;
                            break;
                    }

                    if (errorMessage != null)
                    {
                        // The popup work runs on the main thread because this handler can be
                        // called from the upload's own context.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (LastErrorPopup != null)
                            {
                                LastErrorPopup.Dismiss();
                            }

                            LastErrorPopup = new ErrorPopup(errorMessage);
                            PopupNavigation.Instance.PushAsync(LastErrorPopup);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Builds rows in a fixed status order: NOT_LOADING, LOADING, NETWORK_UNAVAILABLE,
        /// FAILED_LOGIN, FAILED, INVALID, then LOADED. Logs whose status is outside these seven are
        /// left out.
        /// </summary>
        private RangeObservableCollection<LogContacts> GetAllLogs()
        {
            var allLogs = new RangeObservableCollection<LogContacts>();
            // Within a status, pending and failing logs sort by filename ascending, while INVALID
            // and LOADED sort descending. The group ordering by key is undone by the fixed
            // concatenation order below.
            var logList = CycleComputerLog.AllLogs
                .Select(log => new LogContacts(log))
                .GroupBy(x => x.Status)
                .OrderBy(x => x.Key)
                .SelectMany(xs => xs.Key ==
                UPLOAD_STATUS.NOT_LOADING ||
                xs.Key == UPLOAD_STATUS.FAILED ||
                xs.Key == UPLOAD_STATUS.LOADING ||
                xs.Key == UPLOAD_STATUS.FAILED_LOGIN ||
                xs.Key == UPLOAD_STATUS.NETWORK_UNAVAILABLE
                    ? xs.OrderBy(x => x.CycleComputerLog.Filename)
                    : xs.OrderByDescending(x => x.CycleComputerLog.Filename));
            // Each filter re-enumerates the deferred query, reading AllLogs again and creating new
            // LogContacts each time. Because the statuses differ, each log still appears once.
            var logListWaiting = logList.Where(log => log.Status == UPLOAD_STATUS.NOT_LOADING);
            var logListUploading = logList.Where(log => log.Status == UPLOAD_STATUS.LOADING);
            var logListLogLevelOff = logList.Where(log => log.Status == UPLOAD_STATUS.NETWORK_UNAVAILABLE);
            var logListFailure = logList.Where(log => log.Status == UPLOAD_STATUS.FAILED);
            var logListPartialFailure = logList.Where(log => log.Status == UPLOAD_STATUS.INVALID);
            var logListSuccess = logList.Where(log => log.Status == UPLOAD_STATUS.LOADED);
            var logListQuotaExceeded = logList.Where(log => log.Status == UPLOAD_STATUS.FAILED_LOGIN);
            var logSorted = new List<LogContacts>().Concat(logListWaiting)
                                                   .Concat(logListUploading)
                                                   .Concat(logListLogLevelOff)
                                                   .Concat(logListQuotaExceeded)
                                                   .Concat(logListFailure)
                                                   .Concat(logListPartialFailure)
                                                   .Concat(logListSuccess);
            // The rows are added in one range call on a collection the view has not seen yet.
            // Assigning it to LogContactsList then raises one property change.
            allLogs.AddRange(logSorted);

            return allLogs;
        }
    }
}
