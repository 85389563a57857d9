/*
 * Settings page for the cycle computer stored in the application properties under the
 * configuration-target key. It shows that device's connection, battery and firmware-update state,
 * and opens a modal page for each menu row it is tapped on. The IsBackground flag links the
 * handlers: each handler sets it before pushing a modal, so OnDisappearing keeps the config
 * session and observers running while the page is only covered. Otherwise OnDisappearing stops
 * them, and OnAppearing starts them again. Tab switches reported through OnChangePage start or
 * stop the config session, and a failed config status shows an alert and pops back to the root
 * page.
 */
using System;
using System.Linq;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.ViewModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DeviceApp.Model.CycleComputer.CycleComputerAccessor;
using CacheDataProvider;
using DeviceApp.Resource;
using DeviceApp.Properties;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C001 : ControlAppContentPage, TabBarPage.IPageChangeListener
    {
        /// <summary>
        /// The device every handler on this page works with, read once in the constructor from
        /// Application.Current.Properties.
        /// </summary>
        private readonly CycleComputer cycleComputer;
        /// <summary>
        /// Stays false until the end of the constructor, so OnToggled ignores any Toggled event
        /// raised while the constructor sets the switch's starting value.
        /// </summary>
        private bool IsInitialized;
        /// <summary>
        /// True after this page pushes a modal over itself; OnDisappearing then skips the teardown,
        /// and OnAppearing clears the flag.
        /// </summary>
        private bool IsBackground { get; set; }

        /// <summary>
        /// Created for this device and page; started only while the device's connect flag or the
        /// switch is on, and stopped when leaving, when the switch goes off and while a delete
        /// runs.
        /// </summary>
        private CycleComputerDisconnectObserver DisconnectObserver;
        /// <summary>
        /// Set while the config-failure alert and the pops that follow it are running, so a second
        /// failure report in that window shows no second alert.
        /// </summary>
        private bool isDisplay = false;
        /// <summary>
        /// Static one-shot flag set outside this page; OnAppearing reads it to start a sync and
        /// then resets it to false.
        /// </summary>
        public static bool FromG003 { get; set; } = false;

        public C001()
        {
            InitializeComponent();

            // Lets the tab bar call OnChangePage on this page; the finalizer removes it again.
            TabBarPage.RegisterListener(this);

            this.cycleComputer = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            DisconnectObserver = new CycleComputerDisconnectObserver(this.cycleComputer, this);

            this.cycleComputerSettings.Tapped += this.OnClickedCycleComputerSettings;
            this.agpsSetting.Tapped += this.OnClickedAGPSSetting;
            this.getWindInformation.Tapped += OnClickedWindInformation;
            this.deviceNotification.Tapped += OnClickedDeviceNotificationSetting;
            this.livePartnerSettings.Tapped += OnClickedLivePartnerSettings;
            this.updateFirmware.Tapped += this.OnClickedUpdateFirmware;
            this.deviceInfo.Tapped += OnClickedDeviceInfo;
            this.logUploadSettings.Tapped += this.OnClickedLogUploadSettings;
            this.DataFeildSettingsId.Tapped += this.DataFieldSetting_Clicked;
            this.MapManagement.Tapped += MapManagement_Clicked;
            this.SetupWizard.Tapped += SetupWizard_Clicked;
            this.Manual.Tapped += Manual_Clicked;

            // IsInitialized is still false at this point, so OnToggled ignores any change this
            // assignment raises.
            this.connectSwitch.IsToggled = this.cycleComputer.Value.IsConnect;

            IsInitialized = true;

            // The Wi-Fi row and its separator border are hidden together, so no lone border is
            // left showing.
            wiFiSettings.IsVisible = false;
            borderForWiFiSettings.IsVisible = false;

            #region 設定変更検索
            // A tap anywhere on the search layout opens the search modal through
            // SearchBar_Focused.
            TapGestureRecognizer tapGestureRecognizer =
                new TapGestureRecognizer();

            tapGestureRecognizer.Tapped += SearchBar_Focused;
            SearchLayout.GestureRecognizers.Add(tapGestureRecognizer);
            #endregion

            // 日時・単位設定は一旦非表示
            dateTimeUnit.IsVisible = false;
            borderForDateTimeUnit.IsVisible = false;

            // Removing before adding keeps exactly one copy of the handler on the static event;
            // removing a handler that is not attached does nothing.
            CycleComputerAccessor.ConnfigStatus -= OnConfigStatus;
            CycleComputerAccessor.ConnfigStatus += OnConfigStatus;
        }
        ~C001()
        {
            // Runs only when the object is finalized, and detaches the page from the tab-bar
            // listeners and from the static config-status event.
            TabBarPage.UnregisterListener(this);
            CycleComputerAccessor.ConnfigStatus -= OnConfigStatus;
        }

        /// <summary>
        /// CAの接続状態変更
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ChangeConnectionStateCycleComputer(
            object sender,
            CycleComputerEventArgs e)
        {
            // Only CONNECTED enables the rows. For example, DISCONNECTED gives false, so the setup
            // wizard and map management rows are grayed out.
            this.SetGrayOut(e.State == CacheDataProvider.DEVICE_STATUS.CONNECTED);
        }


        /// <summary>
        /// 接続時にしか利用できない機能のグレーアウト状態の制御
        /// </summary>
        /// <param name="isCycleComputerConnected">CA600の接続状態</param>
        private void SetGrayOut(bool isCycleComputerConnected)
        {
            // The grayout change is posted to the main thread, so the method can be called from
            // event handlers on any thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Setup wizard
                this.SetupWizard.IsGrayOut = !isCycleComputerConnected;

                // Map management
                this.MapManagement.IsGrayOut = !isCycleComputerConnected;
            });
        }

        public void OnBatteryChanged(object sender, DeviceApp.Model.BLE.CycleComputer.EventArgs.BatteryNotifiedEventArgs e)
        {
            // The event's battery data goes straight to SetBatteryStatusInfo, which moves the UI
            // work onto the main thread itself.
            SetBatteryStatusInfo(e.BatteryData);
        }

        public void ChageConnectionStateCycleComputer(
            object sender,
            CycleComputerEventArgs e)
        {
            // Refreshes the status row and the firmware row on the main thread. On a disconnect it
            // also passes a newly built BatteryData, so the battery view is rewritten from default
            // values instead of the last reading.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.SetConnectionStatusInfo();
                SetUpdateFirmwareInfo();
                if (e.State == DEVICE_STATUS.DISCONNECTED)
                {
                    SetBatteryStatusInfo(new BatteryData());
                }
            });
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // When IsBackground is true, a modal pushed by this page is on top, so the config
            // session and the observer stay alive for it. In any other case the page unsubscribes,
            // stops observing and ends the config session if the device is connected.
            if(!IsBackground)
            {
                CycleComputerAccessor.ConnfigStatus -= OnConfigStatus;
                this.DisconnectObserver.StopObserving();
                if (cycleComputer.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    await cycleComputer.StopConfigAsync();
                }
            }

            // All three handlers are removed on every disappearance because OnAppearing adds them
            // again each time. Without this, each return to the page would add another copy, and
            // every handler would run more than once.
            this.cycleComputer.BatteryStatusNotification.BatteryStatusNotificated -= OnBatteryChanged;
            this.cycleComputer.ChangeConnectionStateEvent -= ChageConnectionStateCycleComputer;
            this.cycleComputer.ChangeConnectionStateEvent -= ChangeConnectionStateCycleComputer;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // If a wizard is still running when the page comes back, the page detaches and pops
            // itself instead of refreshing its contents.
            if(WizardManage.IsWizardRunning)
            {
                CycleComputerAccessor.ConnfigStatus -= OnConfigStatus;
                this.DisconnectObserver.StopObserving();
                await NavigationU.SafePopAsync(Navigation, typeof(C001), null, true);
                return;
            }

            // Remove-then-add keeps a single subscription, even though the constructor and earlier
            // appearances also add this handler.
            CycleComputerAccessor.ConnfigStatus -= OnConfigStatus;
            CycleComputerAccessor.ConnfigStatus += OnConfigStatus;

            // The observer follows the stored connect flag, which is the same value the switch
            // shows.
            if (this.cycleComputer.Value.IsConnect)
            {
                this.DisconnectObserver.StartObserving(true);
            }
            else
            {
                this.DisconnectObserver.StopObserving();
            }

            // Cleared here, so the next disappearance that does not go through a modal push
            // performs the full teardown.
            IsBackground = false;

            this.modelName.Text = this.cycleComputer.Value.Model;
            this.deviceId.Text = this.cycleComputer.DeviceIDWithHeader;
            SetConnectionStatusInfo();

            cycleComputer.ChangeConnectionStateEvent += ChageConnectionStateCycleComputer;

            // バッテリ残量通知が変更されたタイミングで、設定画面でもリアルタイム更新
            BatteryData batteryData = await cycleComputer.BatteryStatusNotification.ReadBatteryStatusAsync();
            SetBatteryStatusInfo(batteryData);
            cycleComputer.BatteryStatusNotification.BatteryStatusNotificated += OnBatteryChanged;

            // Each of the three rows below shows ON2 or OFF according to one flag from a config
            // object built from the device.
            if (cycleComputer.CreateAGPSConfig().Value.Validation)
            {
                this.agpsSetting.Value = AppResources.ON2;
            }
            else
            {
                this.agpsSetting.Value = AppResources.OFF;
            }

            if (cycleComputer.CreateWindInformation().Value.EnableAutoWind)
            {
                this.getWindInformation.Value = AppResources.ON2;
            }
            else
            {
                this.getWindInformation.Value = Resource.AppResources.OFF;
            }

            if (cycleComputer.CreateIncomingNotification().Value.Validation)
            {
                this.deviceNotification.Value = Resource.AppResources.ON2;
            }
            else
            {
                this.deviceNotification.Value = Resource.AppResources.OFF;
            }

            this.SetUpdateFirmwareInfo();

            // The config session starts only after the rows are filled. The BLE target is set
            // next, and the grayout then uses the connection status current at that moment.
            await this.cycleComputer.StartConfigAsync();
            App.GetBLEConnector().SetTargetAsync(BLEConnector.TARGET.CYCLE_COMPUTER);
            // When this page is shown, gray out not to be able to listen
            this.SetGrayOut(this.cycleComputer.GetConnectionStatus() == DEVICE_STATUS.CONNECTED);

            // This is the second connection-state handler; OnDisappearing removes both of them.
            this.cycleComputer.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;

            // A sync starts only when FromG003 is set and no cycle-computer sync is already
            // running. The flag is reset either way, so it applies to one appearance only.
            if(FromG003 && !App.GetSyncWatcher().IsCycleComputerSyncProgress())
            {
                DebugModeUtility.WriteILog("Call Sync : Move to C001 from G003");
                App.GetSyncWatcher().SyncWithCycleComputerAsync(cycleComputer);
            }
            FromG003 = false;
        }

        public async void OnChangePage()
        {
            // Tab changes are ignored while this page type is not in its own navigation stack, for
            // example after it has been popped but is still registered as a listener.
            if(!this.IsExistInNavigationStack())
            {
                return;
            }

            // Returning to the device tab restarts the config session, retargets BLE and syncs if
            // no sync is running. Moving to another tab ends the config session, but only if the
            // device is connected.
            if ((Xamarin.Forms.Application.Current.MainPage as TabBarPage).IsDeviceTab())
            {
                await cycleComputer.StartConfigAsync();
                await App.GetBLEConnector().SetTargetAsync(BLEConnector.TARGET.CYCLE_COMPUTER);
                if (!App.GetSyncWatcher().IsCycleComputerSyncProgress())
                {
                    DebugModeUtility.WriteILog("Call Sync : Move to Device tab from other tabs");
                    App.GetSyncWatcher().SyncWithCycleComputerAsync(cycleComputer);
                }
            }
            else
            {
                if (cycleComputer.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    await cycleComputer.StopConfigAsync();
                }
            }
        }

        /// <summary>
        /// Returns early when the page is not in the stack, when the status reports success, or
        /// when an alert is already showing. On failure it alerts, ends the wizard, closes the top
        /// modal if there is one, and pops to the root page.
        /// </summary>
        private async void OnConfigStatus(object sender, bool result)
        {
            if (!this.IsExistInNavigationStack())
            {
                return;
            }

            if(result)
            {
                return;
            }

            if (isDisplay)
            {
                return;
            }

            isDisplay = true;
            await DisplayAlert("", Resource.AppResources.CA600SettingFailure, Resource.AppResources.OK);
            WizardManage.EndWizard();
            if(Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
            await Navigation.PopToRootAsync();
            isDisplay = false;
        }

        /// <summary>
        /// Matches by type, so any instance of this page type in the stack counts, not only this
        /// one.
        /// </summary>
        private bool IsExistInNavigationStack()
        {
            foreach (var p in Navigation.NavigationStack)
            {
                if (p.GetType() == this.GetType())
                {
                    return true;
                }
            }
            return false;
        }

        private void SetBatteryStatusInfo(BatteryData batteryData)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The range is inclusive: 0 and 100 are shown as they are, while 101 or -5 become
                // -1.
                if (0 <= batteryData.BatteryLevel && batteryData.BatteryLevel <= 100)
                {
                    BatteryViewId.Battery = batteryData.BatteryLevel;
                }
                else
                {
                    // 謎のデータが入る時があるので、0%と100%以外を指定した時はアイコンを表示しない
                    Logger.W("Invalid Battery.");
                    BatteryViewId.Battery = -1;
                }

                // The charging flag is applied even when the level was rejected.
                BatteryViewId.IsCharge = batteryData.Charging;
            });
        }

        private void SetConnectionStatusInfo()
        {
            // Three outcomes are possible. CONNECTED shows the icon and the Connected text. A
            // device that is not connected but has its connect flag on shows the Searching text
            // with the activity indicator. A device with the flag off shows the Disconnected text.
            if (cycleComputer.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                deviceStatus.Source = "p0511_icon.png";
                deviceStatus.IsVisible = true;
                deviceStatusText.Text = Resource.AppResources.Connected;
                deviceStatusIndicator.IsVisible = false;
            }
            else
            {
                deviceStatus.Source = "p0513_icon.png";
                if (cycleComputer.IsConnect)
                {
                    deviceStatus.IsVisible = false;
                    deviceStatusText.Text = Resource.AppResources.Searching;
                    deviceStatusIndicator.IsVisible = true;
                }
                else
                {
                    deviceStatus.IsVisible = true;
                    deviceStatusText.Text = Resource.AppResources.Disconnected;
                    deviceStatusIndicator.IsVisible = false;
                }
            }
        }

        private void SetUpdateFirmwareInfo()
        {
            // The row is grayed out unless the device is connected. A Notice mark appears when the
            // firmware-update config returns a non-null, non-empty version string; otherwise the
            // mark is hidden.
            this.updateFirmware.IsGrayOut = (this.cycleComputer.GetConnectionStatus() != CacheDataProvider.DEVICE_STATUS.CONNECTED);
            if (!string.IsNullOrEmpty(this.cycleComputer.CreateFirmwareUpdateConfig().GetUpdateFirmwareVersion()))
            {
                this.updateFirmware.StatusMark = this.updateFirmware.StatusMark = DeviceApp.View.MenuItems.AbsMenuItem.STATUS_MARK_TYPE.Notice;
            }
            else
            {
                this.updateFirmware.StatusMark = this.updateFirmware.StatusMark = DeviceApp.View.MenuItems.AbsMenuItem.STATUS_MARK_TYPE.Hidden;
            }
        }

        private async void OnToggled(object sender, ToggledEventArgs e)
        {
            if (!this.IsInitialized)
            {
                return;
            }

            this.connectSwitch.IsToggled = e.Value;

            // [接続]Toggle.Onになった時は、即座に接続状態ポーリングを開始する(ドメイン仕様書「CycleComputerAccessor_4.4.5」参照)
            // [接続]Toggle.Offになった時は、即座に接続状態ポーリングを停止する(同じく未接続でも「接続されていない」を見せるため)
            if (this.connectSwitch.IsToggled)
            {
                this.DisconnectObserver.StartObserving(true);
            }
            else
            {
                this.DisconnectObserver.StopObserving();
            }

            // A busy popup covers the screen while the accessor switches the connection, so no
            // other taps are taken during the call.
            var popup = new ActiveIndicator();
            await PopupNavigation.Instance.PushAsync(popup);

            // CAの接続切替処理コール
            await App.GetCycleComputerAccessor().SwitchCurrentCycleComputerAsync(this.cycleComputer, e.Value);

            await PopupNavigation.Instance.RemovePageAsync(popup);

            // After the awaits, the status row is refreshed on the main thread to show the state
            // after the switch.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.SetConnectionStatusInfo();
            });
        }

        private async void DeleteDeviceButton_Clicked(object sender, EventArgs e)
        {
            // Cancelling the first confirmation stops the delete before anything changes.
            var ret = await DisplayAlert("", Resource.AppResources.C001ConfirmationPopupMsg1, Resource.AppResources.OK, Resource.AppResources.Cancel);
            if (!ret)
            {
                return;
            }

            // The answer to the second dialog is true for the C001Leave button and false for
            // C001Delete, and it is passed to DeleteCycleComputer unchanged.
            ret = await DisplayAlert("", Resource.AppResources.C001ConfirmationPopupMsg2, Resource.AppResources.C001Leave, Resource.AppResources.C001Delete);

            ActiveIndicator popup = null;
            try
            {
                // Observation is stopped first, so the disconnect observer does not react while
                // the device is being deleted.
                this.DisconnectObserver.StopObserving();

                popup = new ActiveIndicator();
                await PopupNavigation.Instance.PushAsync(popup);
                // A false result restarts the observer. The page still pops afterwards, because
                // only the exception path below returns before the pop.
                if (!(await App.GetCycleComputerAccessor().DeleteCycleComputer(this.cycleComputer, ret)))
                {
                    this.DisconnectObserver.StartObserving(true);
                }
                await PopupNavigation.Instance.RemovePageAsync(popup);
            }
            catch(Exception error)
            {
                Logger.LogException(error);
                // The popup is removed only if it was created and is still on the popup stack. The
                // observer is then restarted, and the page stays open.
                if (popup != null && PopupNavigation.Instance.PopupStack.Contains(popup))
                {
                    await PopupNavigation.Instance.RemovePageAsync(popup);
                }
                this.DisconnectObserver.StartObserving(true);
                return;
            }
            await NavigationU.SafePopAsync(Navigation, typeof(C001), null, true);
        }

        private async void SearchBar_Focused(object sender, EventArgs e)
        {
            // The flag is set before the push, so OnDisappearing leaves the config session running
            // while the search modal is open.
            IsBackground = true;
            await NavigationU.SafePushModalAsync(Navigation, new C001MenuSerchPage(cycleComputer), true);
        }

        private async void OnClickedCycleComputerSettings(object sender, EventArgs e)
        {
            IsBackground = true;
            await NavigationU.SafePushModalAsync(Navigation, new C002(), true);
        }

        private async void DataFieldSetting_Clicked(object sender, EventArgs e)
        {
            // The connection check compares the displayed status text with the Connected resource.
            // If the device is connected and its firmware is older than the stated version, the
            // user is offered the firmware page, which opens animated only on iOS, and the
            // data-field page is not opened.
            if (deviceStatusText.Text == DeviceApp.Resource.AppResources.Connected &&  FirmwareVersionChecker.IsOlder(cycleComputer.Value.FirmwareVersion, FirmwareVersionChecker.CA600Version.V_20190528_03))
            {
                var ret = await DisplayAlert(string.Empty, Resource.AppResources.C001FwUpdateRequired, DeviceApp.Resource.AppResources.OK, Resource.AppResources.Cancel);
                if(ret)
                {
                    IsBackground = true;
                    await NavigationU.SafePushModalAsync(Navigation, new C016(), Device.RuntimePlatform == Device.iOS);
                }
                return;
            }
            IsBackground = true;
            // The page is disabled while the push is awaited, which blocks repeated taps, and
            // enabled again after the push completes.
            this.IsEnabled = false;
            var c005 = new C005(this.cycleComputer);
            // Only on Android is Init called on the new page before it is pushed.
            if (Device.RuntimePlatform == Device.Android)
            {
                c005.Init();
            }
            await NavigationU.SafePushModalAsync(Navigation, c005, Device.RuntimePlatform == Device.iOS);
            this.IsEnabled = true;
        }

        private async void SetupWizard_Clicked(object sender, EventArgs e)
        {
            this.IsEnabled = false;
            // The device status is read first. The wizard is refused while the device is logging,
            // downloading a map or downloading firmware; each case shows its own alert and
            // re-enables the page.
            StatusData status = await cycleComputer.ReadDeviceStatusAsync();

            if(status.IsLogging)
            {
                await DisplayAlert(string.Empty, AppResources.LoggingWizard, AppResources.OK);
                this.IsEnabled = true;
                return;
            }

            if(status.DownloadingStatus == DOWNLOADING_STATUS.MAP_DOWNLOADING)
            {
                await DisplayAlert(string.Empty, AppResources.MapDownloadingWizard, AppResources.OK);
                this.IsEnabled = true;
                return;
            }

            if (status.DownloadingStatus == DOWNLOADING_STATUS.FIRMWARE_DOWNLOADING)
            {
                await DisplayAlert(string.Empty, AppResources.FwDownloadingWizard, AppResources.OK);
                this.IsEnabled = true;
                return;
            }

            // The wizard is started before its modal is pushed. While WizardManage.IsWizardRunning
            // holds, OnAppearing pops this page instead of refreshing it.
            await WizardManage.StartWizard(cycleComputer, true);
            IsBackground = true;
            await NavigationU.SafePushModalAsync(Navigation, new C018(), true);
            this.IsEnabled = true;
        }

        private void Manual_Clicked(object sender, EventArgs e)
        {
            this.IsEnabled = false;
            // The manual link from the resources opens in the external browser through the
            // platform navigation service.
            string url = AppResources.C001ManualLink;
            DependencyService.Get<INativeNavigateService>().ShowWebPageWithExternalBrowzer(url);
            this.IsEnabled = true;
        }

        private async void OnClickedAGPSSetting(object sender, EventArgs e)
        {
            IsBackground = true;
            await NavigationU.SafePushModalAsync(Navigation, new C014(), true);
        }

        private async void OnClickedWindInformation(object sender, EventArgs e)
        {
            // Devices older than the protocol version needed for virtual settings get the
            // firmware-update prompt instead of the wind page; OK opens the firmware page.
            if(cycleComputer.HasOlderdProtocolVersionThan(ProtocolVersionProperties.VirtualSettingAvailableProtocolVersion))
            {
                var ret = await DisplayAlert("", Resource.AppResources.C001FwUpdateRequired, DeviceApp.Resource.AppResources.OK, Resource.AppResources.Cancel);
                if(ret)
                {
                    IsBackground = true;
                    await NavigationU.SafePushModalAsync(Navigation, new C016(), true);
                }
                return;
            }

            IsBackground = true;
            await NavigationU.SafePushModalAsync(Navigation, new C061(), true);
        }

        private async void OnClickedDeviceNotificationSetting(object sender, EventArgs e)
        {
            IsBackground = true;
            await NavigationU.SafePushModalAsync(Navigation, new C015(), true);
        }

        private async void OnClickedLivePartnerSettings(object sender, EventArgs e)
        {
            // If the firmware is older than the stated version and the user chooses OK, a
            // disconnected device gets the connection-cut alert instead of the firmware page. The
            // null-coalescing operator passes an empty string if that resource is null.
            if (FirmwareVersionChecker.IsOlder(cycleComputer.Value.FirmwareVersion, FirmwareVersionChecker.CA600Version.V_20190131_03))
            {
                var ret = await DisplayAlert("", Resource.AppResources.C001FwUpdateRequired, Resource.AppResources.OK, Resource.AppResources.Cancel);
                if(ret)
                {
                    if (cycleComputer.GetConnectionStatus() != CacheDataProvider.DEVICE_STATUS.CONNECTED)
                    {
                        await this.DisplayAlert("", Resource.AppResources.CycleComputerConnectionCut ?? "", AppResources.OK);
                    }
                    else
                    {
                        IsBackground = true;
                        await NavigationU.SafePushModalAsync(Navigation, new C016(), true);
                    }
                }
            }
            else
            {
                IsBackground = true;
                await NavigationU.SafePushModalAsync(Navigation, new C006(), true);
            }
        }

        private async void MapManagement_Clicked(object sender, EventArgs e)
        {
            IsBackground = true;
            await NavigationU.SafePushModalAsync(Navigation, new C010(), true);
        }

        private async void OnClickedUpdateFirmware(object sender, EventArgs e)
        {
            IsBackground = true;
            await NavigationU.SafePushModalAsync(Navigation, new C016(), true);
        }

        private async void OnClickedDeviceInfo(object sender, EventArgs e)
        {
            IsBackground = true;
            await NavigationU.SafePushModalAsync(Navigation, new C017(), true);
        }

        private async void OnClickedLogUploadSettings(object sender, EventArgs e)
        {
            IsBackground = true;
            // This page is the one constructed with the true argument.
            await NavigationU.SafePushModalAsync(Navigation, new C003(true), true);
        }


    }
}
