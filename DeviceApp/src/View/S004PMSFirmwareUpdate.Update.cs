/*
 * Runs the firmware update page for pedalling monitor sensors. DoUpdate checks the battery and
 * asks the user to confirm, downloads the firmware package if it isn't stored yet, then hands the
 * update to the sensor. The page keeps the left and right status icons, update buttons, version
 * labels and download button in step with that work. DoUpdate records the sensor in UpdatingPMS
 * and sets State, and the refresh methods read both to decide what each row shows.
 * OnChageConnectionState runs its work on the main thread and ignores events while State is
 * UPDATING. When State is PREPARE it chains to the next update through DoNextUpdate, or calls
 * Completed.
 */
using DeviceApp.Common;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Model.PMS;
using DeviceApp.Resource;
using DeviceApp.ViewModel;
using System;
using System.Collections.Concurrent;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Model.Common;
using Rg.Plugins.Popup.Extensions;
using DeviceApp.View.MenuItems;
using DeviceApp.View.Controls;

namespace DeviceApp.View
{
    public partial class S004PMSFirmwareUpdate : ControlAppContentPage
    {
        /// <summary>
        /// The method is async void, so the caller can't await it or catch its exceptions. When
        /// isRetry is true, the confirmation dialog is skipped and confirm keeps its initial true,
        /// so the update starts straight away.
        /// </summary>
        private async void DoUpdate(PedallingMonitorSensor pms, bool isRetry = false)
        {
            // GetMaintenanceInfo(true) is preferred as the battery source.
            // GetMaintenanceInfo(false) is consulted only when the first returns null.
            MaintenanceInfo info = pms.GetMaintenanceInfo(true);
            MaintenanceInfo fallbackInfo = pms.GetMaintenanceInfo(false);
            CacheDataProvider.BATTERY_STATUS battery = CacheDataProvider.BATTERY_STATUS.OK;
            if (info != null)
            {
                battery = info.BatteryState;
            }
            else if ( fallbackInfo != null)
            {
                battery = fallbackInfo.BatteryState;
            }

            // The enum compares so that values above OK are refused; with no maintenance
            // info at all, the default OK passes this check and the update goes ahead.
            if (battery > CacheDataProvider.BATTERY_STATUS.OK)
            {
                await DisplayAlert("", AppResources.LowBatteryRemainWarning, AppResources.OK);
                return;
            }

            bool confirm = true;
            // The cancel flag and error code are reset before each attempt. That way
            // UpdateStatusLabel's success check reflects this run and not an earlier one.
            IsCancel = false;
            Error = DeviceApp.Model.ERROR.SUCCESS;

            // Read once, before the dialog. It picks both the dialog wording and whether the
            // download step below runs.
            bool isDownloaded = SyvoTorViewModel.IsDownloadedPMSFirmware(FirmwareInfo);
            if (!isRetry)
            {
                string alert = string.Empty;
                if (ConnectToVeri)
                {
                    alert = isDownloaded ? AppResources.S004UpdateAlertForDebug : AppResources.S004DownloadUpdateAlertForDebug;
                    // In ConnectToVeri mode the chosen version number is put on its own line above
                    // the alert text, so the user sees which firmware will be installed.
                    alert = selectedVersionNo.Value + "\n" + alert;
                }
                else { 
                    alert = isDownloaded ? AppResources.S004UpdateAlert : AppResources.S004DownloadUpdateAlert;
                }
                confirm = await DisplayAlert("", alert, AppResources.S004Update, AppResources.Cancel);

                // If the page left the foreground while the dialog was open, nothing starts, even
                // when the user pressed Update.
                if (!IsForeground)
                {
                    return;
                }
            }
            if (confirm)
            {
                // These are set before the download, so the button refreshes below already treat
                // this sensor as the one in progress.
                UpdatingPMS = pms;
                State = STATUS.UPDATING;
                if (!isDownloaded)
                {
                    // Passing true keeps this sensor from being labelled Updating while only the
                    // package is being fetched.
                    this.UpdateButton(true);
                    bool res = await SyvoTorViewModel.DownloadPMSFirmwareAsync(FirmwareInfo);
                    this.UpdateButton();
                    if (!res)
                    {
                        // A failed download rolls back the sensor and state to IDLE and refreshes
                        // the buttons. The user can then press Update again.
                        UpdatingPMS = null;
                        State = STATUS.IDLE;
                        this.UpdateButton();
                        return;
                    }
                }
                // The bar is reset to zero and shown before progress events can arrive from the
                // sensor.
                progressBar.Progress = 0;
                progressBar.IsVisible = DownloadMSG.IsVisible = true;
                // 接続処理の認証処理が走るのを回避するために、処理中のCancel
                App.GetBLEConnector().SetProcessing(BLEConnector.PROCESSING_TYPE.FIRMWARE_UPDATE);
                // タスクを走らせないようにキャンセルしておく
                await App.GetBLEConnector().CancelConnect(true);
                // Removing before adding keeps exactly one subscription when DoUpdate runs again
                // on the same sensor, for example on a retry. Otherwise each progress event would
                // be handled twice.
                pms.FirmwareUpdteProgressEvent -= OnFirmwareUpdateProgressEvent;
                pms.FirmwareUpdteProgressEvent += OnFirmwareUpdateProgressEvent;
                this.UpdateStatusLabel();
                this.UpdateButton();
                await pms.UpdateFirmwareAsync(FirmwareInfo.firmware_version);
                // This flag is set only after the awaited sensor update call has returned.
                IsWizartAndUpdate = true;
            }
        }

        /// <summary>
        /// UpdateDownloadButton re-reads whether the firmware is stored. The button therefore shows
        /// Downloaded only if the download actually succeeded.
        /// </summary>
        public async void Download_Button(object sender, EventArgs e)
        {
            bool result = await SyvoTorViewModel.DownloadPMSFirmwareAsync(FirmwareInfo);
            UpdateDownloadButton();
        }

        /// <summary>
        /// A sensor that is the one being updated counts as connected even when its status says
        /// otherwise. A null sensor leaves its row untouched.
        /// </summary>
        private void UpdateStatusIcon()
        {
            if(LeftPms != null)
            {
                 if (LeftPms.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED || (UpdatingPMS != null && UpdatingPMS.DeviceID.Equals(LeftPms.DeviceID)))
                 {
                    leftIcon.Source = "p0511_icon.png";
                    leftIcon.IsVisible = true;
                    leftState.Text = AppResources.Connected;
                    leftIndicator.IsVisible = false;
                }
                 else
                 {
                    leftIcon.Source = "";
                    leftIcon.IsVisible = false;
                    leftState.Text = AppResources.Searching;
                    leftIndicator.IsVisible = true;
                }
            }
            if (RightPms != null)
            {
                if (RightPms.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED || (UpdatingPMS != null && UpdatingPMS.DeviceID.Equals(RightPms.DeviceID)))
                {
                    rightStateIcon.Source = "p0511_icon.png";
                    rightStateIcon.IsVisible = true;
                    rightState.Text = AppResources.Connected;
                    rightIndicator.IsVisible = false;
                }
                else
                {
                    rightStateIcon.Source = "";
                    rightStateIcon.IsVisible = false;
                    rightState.Text = AppResources.Searching;
                    rightIndicator.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// The right button is refreshed, then the left, then Close and Next, then the download
        /// button. All four depend on UpdatingPMS and the update state.
        /// </summary>
        private void UpdateButton(bool isDownloading = false)
        {
            this.DoUpdateUpdateButton(this.RightPms, isDownloading);
            this.DoUpdateUpdateButton(this.LeftPms, isDownloading);
            this.EnableCloseAndNext();
            this.UpdateDownloadButton();
        }

        /// <summary>
        /// A PMS_R sensor drives the right button, and any other sensor type drives the left one.
        /// The version is the selected firmware in ConnectToVeri mode and the sensor's offered
        /// update version otherwise. An empty version means there is nothing to install. Outside
        /// ConnectToVeri mode this shows a greyed, disabled Latest. In ConnectToVeri mode it shows
        /// a disabled Update.
        /// </summary>
        private void DoUpdateUpdateButton(PedallingMonitorSensor pms, bool isDownloading = false)
        {
            if (pms != null)
            {
                if (pms.SensorType == CacheDataProvider.SENSOR_TYPE.PMS_R)
                {
                    CustomButton button = this.rightUpdateButton;
                    string version = ConnectToVeri? FirmwareInfo.firmware_version : pms.GetUpdateFirmwareVersion();
                    if (string.IsNullOrEmpty(version))
                    {
                        if (ConnectToVeri)
                        {
                            button.Text = AppResources.S004Update;
                            button.IsEnabled = false;
                        }
                        else
                        {
                            button.Text = AppResources.S004Latest;
                            button.CustomTextColor = (Color)converter.ConvertFromInvariantString(Text002Color);
                            button.IsEnabled = false;
                        }
                    }
                    else
                    {
                        // While an update runs, the sensor being updated shows Updating unless
                        // only the download is in progress. Other sensors found in Targets show
                        // waiting. A sensor in neither keeps its previous text and enabled state.
                        if (IsUpdating())
                        {
                            if (UpdatingPMS != null && UpdatingPMS.DeviceID.Equals(pms.DeviceID) && !isDownloading)
                            {
                                button.Text = AppResources.S004Updating;
                                button.CustomTextColor = Color.Red;
                                button.IsEnabled = false;
                            }
                            else
                            {
                                if (Targets.ContainsKey(pms.DeviceID))
                                {
                                    button.Text = AppResources.S004UpdateWaiting;
                                    button.CustomTextColor = Color.Red;
                                    button.IsEnabled = false;
                                }
                            }
                        }
                        else
                        {
                            button.Text = AppResources.S004Update;
                            button.CustomTextColor = Color.Red;
                            // When idle, Update can be pressed only while this sensor is
                            // connected.
                            button.IsEnabled = pms.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED;
                        }
                    }
                }
                else
                {
                    // Mirrors the right-hand branch exactly, but for the left button.
                    CustomButton button = this.leftUpdateButton;
                    string version = ConnectToVeri ? FirmwareInfo.firmware_version : pms.GetUpdateFirmwareVersion();
                    if (string.IsNullOrEmpty(version))
                    {
                        if (ConnectToVeri)
                        {
                            button.Text = AppResources.S004Update;
                            button.IsEnabled = false;
                        }
                        else
                        {
                            button.Text = AppResources.S004Latest;
                            button.CustomTextColor = (Color)converter.ConvertFromInvariantString(Text002Color);
                            button.IsEnabled = false;
                        }
                    }
                    else
                    {
                        if (IsUpdating())
                        {
                            if (UpdatingPMS != null && UpdatingPMS.DeviceID.Equals(pms.DeviceID) && !isDownloading)
                            {
                                button.Text = AppResources.S004Updating;
                                button.CustomTextColor = Color.Red;
                                button.IsEnabled = false;
                            }
                            else
                            {
                                if (Targets.ContainsKey(pms.DeviceID))
                                {
                                    button.Text = AppResources.S004UpdateWaiting;
                                    button.CustomTextColor = Color.Red;
                                    button.IsEnabled = false;
                                }
                            }
                        }
                        else
                        {
                            button.Text = AppResources.S004Update;
                            button.CustomTextColor = Color.Red;
                            button.IsEnabled = pms.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// CloseMenu may be absent, so it is null-checked. Next is touched only while visible, so a
        /// hidden Next keeps whatever enabled state it had.
        /// </summary>
        private void EnableCloseAndNext()
        {
            if (this.CloseMenu != null)
            {
                this.CloseMenu.IsEnabled = !this.IsUpdating();
            }
            if (this.Next.IsVisible == true)
            {
                this.Next.IsEnabled = !this.IsUpdating();
            }
        }


        /// <summary>
        /// The checks run in order: empty version, empty model number, then already downloaded.
        /// Each one disables the button and returns early. Example: with latest version "1.2" and a
        /// model number present but nothing stored, the button is enabled and reads Download.
        /// </summary>
        private void UpdateDownloadButton()
        {
            string version = ConnectToVeri ? this.selectedVersionNo.Value : this.latestVersionNo.Value;
            if (string.IsNullOrEmpty(version))
            {
                this.downloadStateButton.IsEnabled = false;
                this.downloadStateButton.Text = AppResources.S004Download;
                return;
            }

            if(string.IsNullOrEmpty(this.FirmwareInfo.model_number))
            {
                this.downloadStateButton.IsEnabled = false;
                this.downloadStateButton.Text = AppResources.S004Download;
                return;
            }

            if (SyvoTorViewModel.IsDownloadedPMSFirmware(this.FirmwareInfo))
            {
                this.downloadStateButton.IsEnabled = false;
                this.downloadStateButton.Text = AppResources.S004Downloaded;
                return;
            }

            this.downloadStateButton.IsEnabled = true;
            this.downloadStateButton.Text = AppResources.S004Download;
        }

        /// <summary>
        /// A sensor in DFU mode shows dashes instead of its firmware version. A missing sensor
        /// hides its label rather than clearing it.
        /// </summary>
        private void UpdateVersionLabel()
        {
            if (RightPms != null)
            {
                this.rightVersionNo.Text = IsDFUMode(RightPms) ? AppResources.DashDash : RightPms.FirmwareVersion;
            }
            else
            {
                this.rightVersionNo.IsVisible = false;
            }
            if (LeftPms != null)
            {
                this.leftVersionNo.Text = IsDFUMode(LeftPms) ? AppResources.DashDash : LeftPms.FirmwareVersion;
            }
            else
            {
                this.leftVersionNo.IsVisible = false;
            }
        }

        /// <summary>
        /// When the run is completed with an error other than SUCCESS, the message text is left
        /// unchanged. It is cleared only when nothing is updating and nothing is completed.
        /// </summary>
        private void UpdateStatusLabel()
        {
            if (IsUpdating())
            {
                if (this.UpdatingPMS != null)
                {
                    this.DownloadMSG.Text = UpdatingPMS.DeviceID + " " + AppResources.S004Message;
                }
            }
            else
            {
                if (this.IsCompleted())
                {
                    if (this.Error == DeviceApp.Model.ERROR.SUCCESS)
                    {
                        this.DownloadMSG.Text = AppResources.ProcessDone;
                    }
                }
                else
                {
                    this.DownloadMSG.Text = "";
                }
            }
        }
        public void OnChageConnectionState(object o, PedallingMonitorSensorEventArgs eventArgs)
        {
            // Work is posted to the main thread because it changes page controls.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // During an update, connection changes are ignored, so the rows keep showing the
                // update view.
                if (State == STATUS.UPDATING)
                {
                    return;
                }

                this.UpdateStatusIcon();

                // A sensor judged to be in DFU mode shows FirmwareError as its model and dashes as
                // its version.
                bool failure = IsDFUMode(eventArgs.PMS);
                if (eventArgs.PMS.SensorType == CacheDataProvider.SENSOR_TYPE.PMS_L)
                {
                    leftModelNumber.Text = failure ? AppResources.FirmwareError : eventArgs.PMS.PMSModel.ToModelName(eventArgs.PMS.SensorType);
                    leftVersionNo.Text = failure ? AppResources.DashDash : eventArgs.PMS.FirmwareVersion;
                }
                else if (eventArgs.PMS.SensorType == CacheDataProvider.SENSOR_TYPE.PMS_R)
                {
                   rightModelNumber.Text = failure ? AppResources.FirmwareError : eventArgs.PMS.PMSModel.ToModelName(eventArgs.PMS.SensorType);
                   rightVersionNo.Text = failure ? AppResources.DashDash : eventArgs.PMS.FirmwareVersion;
                }

                UpdateButton();

                // Only the PREPARE state continues to chained updates. Any other state stops after
                // refreshing the page.
                if (State != STATUS.PREPARE)
                {
                    return;
                }
                
                // When DoNextUpdate returns false, Completed is awaited instead.
                if (!await DoNextUpdate(eventArgs.PMS))
                {
                    await Completed();
                }
                return;

            });
        }



        async void Next_Clicked(object sender, System.EventArgs e)
        {
            // The PW530 model goes on to zero point calibration; every other model goes to mode
            // selection.
            if (this.Pms.PMSModel == CacheDataProvider.PMS_MODEL.PW530)
            {
                await NavigationU.SafePushAsync(this.Navigation, new S002PmsZeroPointCalibrate(this.Pms, true));
            }
            else
            {
                await NavigationU.SafePushAsync(this.Navigation, new S003ModeSelection(this.Pms, true));
            }
        }


        /// <summary>
        /// The result is true only when the sensor has finished initializing services, is
        /// connected, and still has no maintenance info from GetMaintenanceInfo(true). Example:
        /// connected and initialized but with null info gives true and writes a debug log line. The
        /// same sensor not yet initialized gives false.
        /// </summary>
        private bool IsDFUMode(PedallingMonitorSensor pms)
        {
            bool failure = pms.HasCompletedInitializeServices && pms.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED && pms.GetMaintenanceInfo(true) == null;
            if (failure)
            {
                DebugModeUtility.WriteDLog("DFU mode[" + pms.DeviceID + "]");
            }
            return failure;
        }
    }
}
