/*
 * Drives the firmware update screen for the cycle computer stored in application properties. It
 * shows the current and target firmware versions and starts an update after a battery check and
 * user confirmation. Two modes exist, chosen by whether credential functions point at the VERI
 * server. In normal mode the target comes from the device's firmware update config; in veri mode
 * the user picks any version from the cached firmware list. OnAttachView must run on appearing; it
 * checks connection and download state before OnAttachViewSecond subscribes to connection changes,
 * which OnDetachView undoes, and any disconnect shows an alert and closes the modal C016 page.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.DataProvider;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using When = System.Windows.Input.ICommand;
using ERROR_CODE = DeviceApp.Model.BLE.CycleComputer.ERROR_CODE;
using Firmware = CacheDataProvider.Table.FirmwareTable;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using DeviceApp.ViewModel.Types;
using CacheDataProvider;
using DeviceApp.Model.SyvoTor;
using System;
using CacheDataProvider.Table;

namespace DeviceApp.ViewModel
{
    // 項番[C-016]
    public class C016ViewModel : NotifyPropertyChangedBase
    {
        private string title = AppResources.FirmwareUpdate;
        public string Title { get { return this.title; } set { if (value != this.title) { this.title = value; OnPropertyChanged(nameof(Title)); } } }

        private string updateButtonText;
        public string UpdateButtonText { get { return this.updateButtonText; } set { this.updateButtonText = value; OnPropertyChanged(nameof(UpdateButtonText)); } }
        private bool updateEnable;
        public bool UpdateEnable { get { return this.updateEnable; } set { this.updateEnable = value; OnPropertyChanged(nameof(UpdateEnable)); } }

        private string currentFirmwareVersion = " ";
        public string CurrentFirmwareVersion { get { return this.currentFirmwareVersion; } set { if (this.currentFirmwareVersion != value) { this.currentFirmwareVersion = value; OnPropertyChanged(nameof(CurrentFirmwareVersion)); } } }

        private string latestFirmwareVersion = " ";
        public string LatestFirmwareVersion { get { return this.latestFirmwareVersion; } set { if (this.latestFirmwareVersion != value) { this.latestFirmwareVersion = value; OnPropertyChanged(nameof(LatestFirmwareVersion)); } } }
        private bool isVisibleLatestFirmware = true;
        public bool IsVisibleLatestFirmware { get { return this.isVisibleLatestFirmware; } set { if (value != this.isVisibleLatestFirmware) { this.isVisibleLatestFirmware = value; OnPropertyChanged(nameof(IsVisibleLatestFirmware)); } } }

        private string selectedFirmwareVersion = " ";
        public string SelectedFirmwareVersion { get { return this.selectedFirmwareVersion; } set { if (this.selectedFirmwareVersion != value) { this.selectedFirmwareVersion = value; OnPropertyChanged(nameof(SelectedFirmwareVersion)); } } }
        private bool isVisibleSelectedFirmware;
        public bool IsVisibleSelectedFirmware { get { return this.isVisibleSelectedFirmware; } set { if (value != this.isVisibleSelectedFirmware) { this.isVisibleSelectedFirmware = value; OnPropertyChanged(nameof(IsVisibleSelectedFirmware)); } } }

        public When UpdateCommand { get; set; }

        public When SelectFirmwareCommand { get; set; }

        CycleComputer cycleComputer;
        private bool isAddHandler = false;
        private Page page;

        /// <summary>
        /// Set by RefreshUI. It decides whether OnAttachViewSecond and UpdateFirmware_Clicked
        /// follow the picker path or the latest-version path.
        /// </summary>
        bool ConnectToVeri;
        /// <summary>
        /// Built once in the constructor from the firmware cache. It is the only source for the
        /// veri picker entries and for the version lookup at update time.
        /// </summary>
        private readonly IList<FirmwareInfo> RegisteredFirmwareInfoList;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="p"></param>
        public C016ViewModel(Page p)
        {
            page = p;
            // Every later member uses cycleComputer without a null check, so this property must
            // hold a CycleComputer before the page is built.
            cycleComputer = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            this.UpdateCommand = new Command(() => UpdateFirmware_Clicked());
            this.SelectFirmwareCommand = new Command(() => SelectedFirmware_Clicked());
            this.UpdateButtonText = AppResources.C016UpdateFirmwareVersion;

            this.RegisteredFirmwareInfoList = DataProviderAccessor
                .GetCacheDataProvider()
                .GetFirmwares(SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_CA600)
                .Select(t => new FirmwareInfo(t)).ToList();

            // Sets the mode, title and visible rows before the view attaches; OnResume repeats the
            // same step.
            RefreshUI();
        }

        /// <summary>
        /// 画面開く時の処理
        /// </summary>
        public void OnAttachView()
        {
            // When the device is not connected, the alert appears after a 500 ms delay and then
            // closes the page. No handler is subscribed on this path, so isAddHandler stays false
            // and OnDetachView has nothing to remove.
            if (cycleComputer.GetConnectionStatus() != DEVICE_STATUS.CONNECTED)
            {
                ShowDisconnectedAlert(AppResources.CycleComputerConnectionCut, 500);
                return;
            }
            // The continuation picks a blocking message in priority order: server maintenance
            // first, then firmware downloading, then map downloading. The device status is read
            // only when no maintenance is running.
            cycleComputer.ReadDeviceStatusAsync().ContinueWith(task =>
            {
                string message = null;
                if (SyvoTorAccessor.IsMaintenanceNow)
                {
                    message = AppResources.ServerMaintenanceMsg;
                }
                else if (task.Result.DownloadingStatus == DOWNLOADING_STATUS.FIRMWARE_DOWNLOADING)
                {
                    message = AppResources.C001FwDownloading;
                }
                else if (task.Result.DownloadingStatus == DOWNLOADING_STATUS.MAP_DOWNLOADING)
                {
                    message = AppResources.C001MapDownloading;
                }
                // Popups, navigation and bound property changes are moved onto the main thread,
                // because the continuation may run elsewhere.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (message != null)
                    {
                        ShowInvalidStatusPopupAndExit(message);
                        return;
                    }
                    OnAttachViewSecond();
                });
                return task.Result;
            });
        }
        public void OnAttachViewSecond()
        {
            // The flag lets OnDetachView unsubscribe only after this subscription has happened.
            this.cycleComputer.ChangeConnectionStateEvent += this.ChangeConnectionStateCycleComputer;
            this.isAddHandler = true;

            this.isAddHandler = true;

            UpdateEnable = true;

            this.CurrentFirmwareVersion = this.cycleComputer.Value.FirmwareVersion;
            // Both the latest and the selected version take the update version from the device's
            // update config. This overwrites what RefreshUI set from GetLatestFirmwareVersion
            // before the button state is worked out.
            this.LatestFirmwareVersion = this.SelectedFirmwareVersion = cycleComputer.CreateFirmwareUpdateConfig().GetUpdateFirmwareVersion();

            if (ConnectToVeri)
            {
                SetSelectedFirmware();
                return;
            }
            SetLatestFirmware();
        }
        /// <summary>
        /// 画面アクティブ時の処理
        /// </summary>
        public void OnResume()
        {
            RefreshUI();
        }

        private void RefreshUI()
        {
            // Veri mode shows the selected-version row and hides the latest row. The title gets a
            // " (veri)" suffix so the mode is visible.
            ConnectToVeri = SyvoTorAccessor.ServerForCredentialFunctions == SyvoTorAccessor.SOURSE_SERVER.VERI;

            if (SyvoTorAccessor.ServerForCredentialFunctions == SyvoTorAccessor.SOURSE_SERVER.VERI)
            {
                Title = AppResources.FirmwareUpdate + " (veri)";
                IsVisibleLatestFirmware = false;
                IsVisibleSelectedFirmware = true;

                this.SelectedFirmwareVersion = cycleComputer.CreateFirmwareUpdateConfig().GetLatestFirmwareVersion();

                SetSelectedFirmware();
                return;
            }

            Title = AppResources.FirmwareUpdate;
            IsVisibleLatestFirmware = true;
            IsVisibleSelectedFirmware = false;

            LatestFirmwareVersion = cycleComputer.CreateFirmwareUpdateConfig().GetLatestFirmwareVersion();
            SetLatestFirmware();
        }

        /// <summary>
        /// Decides whether the update button stays usable in normal mode. Example: current "1.2"
        /// and latest "1.2" disable it with the S004Latest text. Latest "1.3" changes nothing here,
        /// so UpdateEnable keeps its earlier value, which is true after OnAttachViewSecond.
        /// </summary>
        private void SetLatestFirmware()
        {
            // 最新版取得に失敗
            if (string.IsNullOrEmpty(LatestFirmwareVersion))
            {
                this.UpdateEnable = false;
                this.UpdateButtonText = AppResources.S004Latest;
                // Re-reads the latest version once. Even if this succeeds, UpdateEnable stays
                // false from the line above.
                LatestFirmwareVersion = cycleComputer.CreateFirmwareUpdateConfig().GetLatestFirmwareVersion();
            }
            else if (LatestFirmwareVersion.Equals(this.CurrentFirmwareVersion))
            {
                this.UpdateEnable = false;
                this.UpdateButtonText = AppResources.S004Latest;
            }
            // Catches the case where the re-read above still produced no version.
            if (string.IsNullOrEmpty(LatestFirmwareVersion))
            {
                this.UpdateEnable = false;
            }
        }

        /// <summary>
        /// In veri mode an empty selection falls back to the latest version. The button is enabled
        /// only when a non-empty version results, and its text is reset either way, replacing any
        /// S004Latest text set in normal mode.
        /// </summary>
        private void SetSelectedFirmware()
        {
            if (string.IsNullOrEmpty(SelectedFirmwareVersion))
            {
                SelectedFirmwareVersion = cycleComputer.CreateFirmwareUpdateConfig().GetLatestFirmwareVersion();
            }
            if (string.IsNullOrEmpty(SelectedFirmwareVersion))
            {
                UpdateEnable = false;
                UpdateButtonText = AppResources.C016UpdateFirmwareVersion;
                return;
            }
            UpdateEnable = true;
            UpdateButtonText = AppResources.C016UpdateFirmwareVersion;
        }

        private void ShowInvalidStatusPopupAndExit(string message)
        {
            // The popup's callback closes the C016 modal, so the page exits once the message is
            // dismissed.
            PopupUtility.PushAndRemovePage(message, new Func<Task>(async () =>
            {
                await NavigationU.SafePopModalAsync(this.page.Navigation, typeof(C016), true);
            }), false);
        }

        /// <summary>
        /// 画面非表示の処理
        /// </summary>
        public void OnDetachView()
        {
            if (this.isAddHandler)
            {
                this.cycleComputer.ChangeConnectionStateEvent -= this.ChangeConnectionStateCycleComputer;
            }
        }



        /// <summary>
        /// Steps run in this order: battery check, veri warning, update confirmation, busy
        /// indicator, firmware lookup, update start, indicator removal, then one alert chosen by
        /// the returned error code.
        /// </summary>
        private async void UpdateFirmware_Clicked()
        {
            var battery = await cycleComputer.BatteryStatusNotification.ReadBatteryStatusAsync();
            // A level of 50 or below stops the flow before any confirmation is shown.
            if (battery.BatteryLevel < 51)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", AppResources.LowBatteryRemainWarning, AppResources.OK);
                return;
            }
            if (ConnectToVeri)
            {
                // In veri mode, with no registered firmware, the tap ends here without a message.
                if (RegisteredFirmwareInfoList.Count == 0) return;
                bool isOk = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.C016ConfirmVeriServerForDebug, AppResources.OK, AppResources.Cancel);
                if (!isOk) return;
            }
            // In veri mode the prompt starts with the chosen version, so the user sees exactly
            // what will be installed.
            string message = ConnectToVeri ? SelectedFirmwareVersion + "\n" + AppResources.C016AskFWUpdateForDebug : AppResources.C016AskFWUpdate;
            bool result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", message, AppResources.S004Update, AppResources.Cancel);
            if (result)
            {
                // Every path after this point removes the indicator before showing an alert or
                // returning.
                await PopupNavigation.Instance.PushAsync(new ActiveIndicator());

                // FirstOrDefault gives null when no registered entry has the selected version
                // string, and the update is then not started.
                var info = ConnectToVeri ? this.RegisteredFirmwareInfoList.FirstOrDefault(i => i.firmware_version.Equals(SelectedFirmwareVersion))
                                        : cycleComputer.CreateFirmwareUpdateConfig().GetUpdateFirmwareInfo();
                if (info == null)
                {
                    await PopupNavigation.Instance.PopAsync();
                    return;
                }
                ERROR_CODE startUpdate = ERROR_CODE.NO_ERROR;
                // Task.Run moves the update call off the UI thread. Its error code is written into
                // the captured local and read only after the await finishes.
                await Task.Run(async () =>
                {
                    startUpdate = await cycleComputer.CreateFirmwareUpdateConfig().UpdateFirmwareAsync(info.firmware_version);
                });

                await PopupNavigation.Instance.PopAsync();
                // On a connection failure the user can open the Wi-Fi settings page C026;
                // cancelling just returns and leaves this page open.
                if (startUpdate == ERROR_CODE.CONNECTION_FAILED)
                {
                    bool flag = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", AppResources.C016PopupWifiNotConnect, AppResources.C016WifiSetting, AppResources.Cancel);
                    if (flag)
                    {
                        await NavigationU.SafePushAsync(this.page.Navigation, new C026(false, AppResources.Done), true);
                    }
                    return;
                }

                if (startUpdate == ERROR_CODE.TIME_OUT)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", AppResources.Timeout, AppResources.OK);
                    return;
                }
                if (startUpdate == ERROR_CODE.LOGGING)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", AppResources.CannotChangeInLogging, AppResources.OK);
                    return;
                }
                // Any code other than the three handled above, and other than success, gets the
                // generic error message.
                if (startUpdate != ERROR_CODE.NO_ERROR)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", AppResources.UnknownError, AppResources.OK);
                    return;
                }
                if (startUpdate == ERROR_CODE.NO_ERROR)
                {
                    // On success the user is told to restart the device after the update
                    // completes, and the page closes.
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", AppResources.C016PopupStartUpdate + "\n" + AppResources.RestartCA600AfterCompleted, AppResources.OK);
                    await NavigationU.SafePopModalAsync(this.page.Navigation, typeof(C016), true);
                }
            }
        }

        private async void SelectedFirmware_Clicked()
        {
            // Padding is applied only to the displayed list. Example: with "1.0" and "1.0.12",
            // maxLength is 6, so "1.0" is shown as "1.0" followed by three spaces. The selection
            // maps back by index to the unpadded string, so SelectedFirmwareVersion never holds
            // padding.
            var firmwareVersionList = this.RegisteredFirmwareInfoList.Select(info => info.firmware_version).ToList();
            if (firmwareVersionList.Count == 0) return;
            int maxLength = firmwareVersionList.Max(version => version.Length);

            var list = firmwareVersionList.Select(version => version.PadRight(maxLength)).ToList();
            // The initial index is -1 when the current selection is not among the registered
            // versions.
            await ShowPickerPopupAsync(
                AppResources.FWVersion,
                list,
                firmwareVersionList.IndexOf(this.SelectedFirmwareVersion),
                (sender, e) => {
                    if (e.Update)
                    {
                        this.SelectedFirmwareVersion = firmwareVersionList[e.SelectedIndex];
                        SetSelectedFirmware();
                    }
                }
            );        
        }

        /// <summary>
        /// Any state other than CONNECTED shows the disconnect alert on the main thread and then
        /// closes the page.
        /// </summary>
        private void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
        {
            if (e.State == DEVICE_STATUS.CONNECTED)
            {
                return;
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                await ShowDisconnectedAlert(AppResources.CycleComputerConnectionCut);
            });
        }
        /// <summary>
        /// The delay is used only by the OnAttachView path. Connection-change events show the alert
        /// at once.
        /// </summary>
        private async Task ShowDisconnectedAlert(string message, int delay = 0)
        {
            if (delay > 0)
            {
                await Task.Delay(delay);
            }
            await page.DisplayAlert("", message, AppResources.OK);
            await NavigationU.SafePopModalAsync(this.page.Navigation, typeof(C016), true);
        }
    }
}
