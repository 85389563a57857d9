/*
 * Collects finished log uploads reported by the static CycleComputerLog.UploadStateChanged event
 * and shows popups listing the files that uploaded and explaining why others failed. Start
 * registers for app life-cycle callbacks and subscribes the handler, and Stop undoes both. While
 * the app is active, each finished upload goes into UploadedLogs, both messages are built from
 * that list, the list is cleared and the popups are shown. While the app is in the background only
 * successful uploads are kept, and OnResume shows them after a five-second delay. Pause and
 * Restart suppress all of this while their count is above zero.
 */
namespace DeviceApp.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using DeviceApp.Model.CycleComputer.Config.Log;
    using DeviceApp.Resource;
    using DeviceApp.View;
    using DeviceApp.View.Popup;

    public class LogUploadWatcher : IApplicationLifeCycle, IDisposable
    {
        /// <summary>
        /// Gets or sets how many times the display is paused.
        /// </summary>
        private uint IsPause { get; set; } = 0;

        /// <summary>
        /// Logs waiting to be reported. AddLog keeps one entry per device ID and filename pair, and
        /// the list is cleared once its messages have been built.
        /// </summary>
        private List<CycleComputerLog> UploadedLogs = new List<CycleComputerLog>();

        public LogUploadWatcher()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Start monitoring
        /// </summary>
        public void Start()
        {
            App.RegisterLifeCycle(this);

            // Monitoring Cache File Upload Status Update
            CycleComputerLog.UploadStateChanged -= this.CycleComputerLog_UploadStateChanged;
            // Removing the handler before adding it means calling Start twice still leaves one
            // subscription, so each event produces one popup.
            CycleComputerLog.UploadStateChanged += this.CycleComputerLog_UploadStateChanged;
        }

        /// <summary>
        /// Stop monitoring
        /// </summary>
        public void Stop()
        {
            App.UnregisterLifeCycle(this);
            CycleComputerLog.UploadStateChanged -= this.CycleComputerLog_UploadStateChanged;
        }

        /// <summary>
        /// Do not display.
        /// </summary>
        public void Pause()
        {
            this.IsPause++;
        }

        /// <summary>
        /// Display from next time.
        /// </summary>
        public void Restart()
        {
            this.IsPause--;
        }

        /// <summary>
        /// Event handler
        /// </summary>
        private void CycleComputerLog_UploadStateChanged(object sender, DownUpStateChangedEventArgs e)
        {
            if (this.IsPause > 0)
            {
                return;
            }

            // Only finished uploads are reported. Download events and in-progress updates are
            // ignored.
            if (!e.IsUpload || e.InProgress)
            {
                return;
            }

            if (App.IsActive)
            {
                this.AddLog(e.Log);

                // Both messages are built from the same list before it is cleared. Logs kept while
                // in the background and the current one are each reported once. Example: the
                // current log succeeded, so the success message lists it, the failure message is
                // empty and PopupMessage skips it.
                var successMassage = this.CreateSuccessMassage();
                var failureMassage = this.CreateFailureMassage();
                this.UploadedLogs.Clear();

                this.PopupMessage(successMassage);
                this.PopupMessage(failureMassage);
            }
            else
            {
                // In the background only successful uploads are kept. Failures raised during that
                // time are dropped without a popup.
                if (e.Log.UploadStatus == CacheDataProvider.UPLOAD_STATUS.LOADED)
                {
                    this.AddLog(e.Log);
                }
            }
        }

        private void AddLog(CycleComputerLog log)
        {
            foreach (var log2 in this.UploadedLogs)
            {
                // Duplicates are matched on DeviceID and Filename. When a match exists, the new
                // log is not added.
                if (log.DeviceID.Equals(log2.DeviceID) && log.Filename.Equals(log2.Filename))
                {
                    return;
                }
            }

            this.UploadedLogs.Add(log);
        }

        public void OnSleep()
        {
        }

        /// <summary>
        /// The delay gives the app time to settle after resuming. If it went inactive again, the
        /// kept logs stay in the list for a later resume. Only the success message is shown here,
        /// because failures were never stored while in the background.
        /// </summary>
        public async void OnResume()
        {
            await Task.Delay(TimeSpan.FromSeconds(5));

            if (!App.IsActive)
            {
                return;
            }

            var message = this.CreateSuccessMassage();

            this.UploadedLogs.Clear();
            this.PopupMessage(message);
        }

        /// <summary>
        /// Display a popup message
        /// </summary>
        private void PopupMessage(string message)
        {
            // An empty string is how both message builders signal that there is nothing to report.
            if (message.Length == 0)
            {
                return;
            }

            // The popup is pushed on the main thread, so this works whatever thread raises the
            // upload event.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                PopupUtility.PushAndRemovePage(message, true);
            });
        }

        /// <summary>
        /// Create message of the log upload is succeeded.
        /// </summary>
        private string CreateSuccessMassage()
        {
            var filenames = string.Empty;

            // Every success is counted, but only the first five filenames are listed, joined by
            // newlines. The sixth adds "..." and later ones are only counted. Example: seven
            // successes give five names, "..." and a total of 7.
            var count = 0u;
            foreach (var log in this.UploadedLogs)
            {
                if (log.UploadStatus == CacheDataProvider.UPLOAD_STATUS.LOADED)
                {
                    count++;
                    if (count <= 5)
                    {
                        if (2 <= count)
                        {
                            filenames += Environment.NewLine;
                        }
                        filenames += log.Filename;
                    }
                    else if (6 == count)
                    {
                        filenames += Environment.NewLine;
                        filenames += "...";
                    }
                }
            }

            if (0 < filenames.Length)
            {
                var total = string.Empty;
                // The total line is added only when two or more logs are reported.
                if (2 <= count)
                {
                    total += Environment.NewLine + Environment.NewLine;
                    total += AppResources.Total + " " + string.Format(AppResources.C033Number, count);
                }
                return AppResources.UploadedLogdataList + Environment.NewLine + Environment.NewLine + filenames + total;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Create message of the log upload is failed.
        /// </summary>
        private string CreateFailureMassage()
        {
            var filenames = string.Empty;
            var isExpired = false;
            var isNotLogin = false;
            var isOffline = false;

            // Only failures that fall to the default case are counted and listed. Offline and
            // login failures just set flags.
            var count = 0u;
            foreach (var log in this.UploadedLogs)
            {
                switch (log.UploadStatus)
                {
                    case CacheDataProvider.UPLOAD_STATUS.LOADED:
                        // skip
                        break;

                    case CacheDataProvider.UPLOAD_STATUS.NETWORK_UNAVAILABLE:
                        // offline error
                        isOffline = true;
                        break;

                    case CacheDataProvider.UPLOAD_STATUS.FAILED_LOGIN:
                        // no log in
                        if (102 == log.JsonStatus)  // expired error
                        {
                            isExpired = true;
                        }
                        else if (-1 == log.JsonStatus)  // not logged in
                        {
                            isNotLogin = true;
                        }
                        break;

                    default:
                        // failure
                        count++;
                        if (count <= 5)
                        {
                            if (2 <= count)
                            {
                                filenames += Environment.NewLine;
                            }
                            filenames += log.Filename;
                        }
                        else if (6 == count)
                        {
                            filenames += Environment.NewLine;
                            filenames += "...";
                        }
                        break;
                }
            }

            // Only one failure message is returned, chosen in this order: expired token, not
            // logged in, offline, then the list of failed files.
            if (isExpired)
            {
                Common.Logger.D("Log upload failed : Expired access token");
                return AppResources.UploadFailedFromExpiredLogin;
            }

            if (isNotLogin)
            {
                Common.Logger.D("Log upload failed : Not login");
                return AppResources.UploadFailedFromNotLogin;
            }

            if (isOffline)
            {
                Common.Logger.D("Log upload failed : Offline");
                // The offline text is followed by a hint about the next upload, picked by the
                // Wi-Fi-only setting in the app config.
                return AppResources.LogUploadFailedFromOffline + "\n"
                     + (App.GetDeviceAppConfigAccessor().GetDeviceAppConfig().IsFileSendWifiOnly ?
                       AppResources.NextUploadMessageForWifiOnly :
                       AppResources.NextUploadMessageForNotWifiOnly);
            }

            if (0 < filenames.Length)
            {
                Common.Logger.D("Log upload failed : failed");
                var total = string.Empty;
                if (2 <= count)
                {
                    total += Environment.NewLine + Environment.NewLine;
                    total += AppResources.Total + " " + string.Format(AppResources.C033Number, count);
                }
                return AppResources.UploadError + Environment.NewLine + Environment.NewLine + filenames + total;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
