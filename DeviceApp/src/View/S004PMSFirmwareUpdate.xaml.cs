/*
 * Runs a screen that updates the firmware of a connected pedalling monitor sensor and its paired
 * sensor, shown as a left side and a right side. On the verification server the user picks a
 * firmware from a registered list; otherwise the latest firmware is used, and a one-shot check a
 * second after the page appears offers to start any pending update. Sensors waiting for an update
 * are queued in Targets by device ID. Progress events from the sensors drive State: each sensor
 * that finishes is dropped from the queue, and DoNextUpdate starts the next one, reconnecting
 * first under a 30-second timeout, until Completed releases the BLE firmware-update processing
 * flag. Subscriptions and screen-sleep changes made in OnAppearing are undone by DoDisappearing,
 * which runs when the page disappears outside an update or when Completed runs while the page is
 * not in the foreground.
 */
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.Common;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Model.DataProvider;
using DeviceApp.Model.PMS;
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class S004PMSFirmwareUpdate : ControlAppContentPage
    {
        // Firmware update information.
        public FirmwareInfo FirmwareInfo;

        // Connected PMS.
        private PedallingMonitorSensor Pms;

        // Connection destination PMS for Pair.
        private PedallingMonitorSensor PairPms;

        /// <summary>
        /// The connected sensor and its pair, sorted by side in the constructor; either may stay
        /// null when there is no pair.
        /// </summary>
        private PedallingMonitorSensor LeftPms;
        private PedallingMonitorSensor RightPms;

        // A dictionary stores sensors requiring update.
        private Dictionary<string, PedallingMonitorSensor> Targets = new Dictionary<string, PedallingMonitorSensor>();
        private ColorTypeConverter converter = new ColorTypeConverter();
        private string Text002Color = "#ff505050";

        /// <summary>
        /// Set up for one-side disconnects with a pop-modal transition; started in OnAppearing and
        /// again after completion, stopped in DoDisappearing.
        /// </summary>
        private PMSDisconnectObserver PMSDisconnectObserver;

        private ToolbarItem CloseMenu;

        /// <summary>
        /// Built once per page from the cache for the PMS930 firmware key, with each entry wrapped
        /// as a FirmwareInfo; it is the source of the version picker used on the verification
        /// server.
        /// </summary>
        private IList<FirmwareInfo> RegisteredFirmwareInfoList = DataProviderAccessor.GetCacheDataProvider()
                                .GetFirmwares(SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_PMS930)
                                .Select(t => new FirmwareInfo(t)).ToList();

        /// <summary>
        /// The sensor whose update reported a successful start; cleared when that sensor stops or
        /// reports an error.
        /// </summary>
        private PedallingMonitorSensor UpdatingPMS;
        /// <summary>
        /// True when the page is opened outside the wizard, false when opened from it.
        /// </summary>
        private bool IsWizartAndUpdate;
        /// <summary>
        /// Read by IsUpdating and IsCompleted, by OnDisappearing to decide whether to tear down,
        /// and by Completed to decide whether to act.
        /// </summary>
        private STATUS State;

        /// <summary>
        /// Read by the 30-second reconnect timer; DoNextUpdate sets it true before going on, so a
        /// later call defuses a timeout armed by an earlier one.
        /// </summary>
        private bool IsTimerCancel { get; set; }
        /// <summary>
        /// Once the user declines a retry this stays set, and every later DoNextUpdate call returns
        /// false at once.
        /// </summary>
        private bool IsCancel { get; set; }
        private ERROR Error { get; set; }

        // Flags
        private bool IsUpdating() { return State == STATUS.UPDATING; }

        /// <summary>
        /// COMPLETING and COMPLETEED both count as finished.
        /// </summary>
        private bool IsCompleted() { return State == STATUS.COMPLETEED || State == STATUS.COMPLETING; }

        /// <summary>
        /// True when credential functions use the VERI server; RefreshUI recomputes it, so it
        /// follows server changes while the page is open.
        /// </summary>
        private bool ConnectToVeri = false;

        public S004PMSFirmwareUpdate(PedallingMonitorSensor p, bool isWizard)
        {
            InitializeComponent();

            Pms = p;
            PairPms = Pms.pairPMS;
            // Any sensor type other than PMS_L goes on the right; when a pair exists it fills the
            // opposite side.
            if (Pms.SensorType == SENSOR_TYPE.PMS_L)
            {
                LeftPms = Pms;
                if (PairPms != null) RightPms = PairPms;
            }
            else
            {
                RightPms = Pms;
                if (PairPms != null) LeftPms = PairPms;
            }

            // Inserted at index 0 so Close is the first toolbar item; it pops this modal page.
            CloseMenu = new ToolbarItem { Text = AppResources.Close, Priority = 1 };
            CloseMenu.Clicked += async (s, e) =>
            {
                await NavigationU.SafePopModalAsync(Navigation, typeof(S004PMSFirmwareUpdate));
            };
            ToolbarItems.Insert(0, CloseMenu);

            // Outside the wizard the Next button stays hidden; the wizard shows it.
            IsWizartAndUpdate = true;
            Next.IsVisible = false;
            if (isWizard)
            {
                Next.IsVisible = true;
                IsWizartAndUpdate = false;
            }
            // Side controls stay hidden until OnAppearing knows which sides exist; update buttons
            // use Opacity 0 instead of IsVisible.
            progressBar.IsVisible = false;
            DownloadMSG.IsVisible = false;
            leftUpdateButton.Opacity = 0;
            leftStateIcon.IsVisible = false;
            rightUpdateButton.Opacity = 0;
            rightStateIcon.IsVisible = false;
            NextLayout.IsVisible = isWizard;

            progressBar.ProgressColor = Color.FromRgba(0xb9, 0x14, 0x40, 0xff);
            // Watches the sensor passed in (p), not the pair.
            PMSDisconnectObserver = new PMSDisconnectObserver(
                PMSDisconnectObserver.DISCONNECT_TYPE.ONE_SIDE,
                PMSDisconnectObserver.TRANSITION_TYPE.POP_MODAL,
                p,
                this);

            // Captured here so the first OnAppearing knows whether to keep a FirmwareInfo that is
            // already set.
            ConnectToVeri = SyvoTorAccessor.ServerForCredentialFunctions == SyvoTorAccessor.SOURSE_SERVER.VERI;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // During server maintenance the page shows a message and pops itself, returning before
            // sleep is disabled or any event is hooked.
            if (SyvoTorAccessor.IsMaintenanceNow)
            {
                PopupUtility.PushAndRemovePage(AppResources.ServerMaintenanceMsg,
                            async () => {
                                await NavigationU.SafePopModalAsync(Navigation, typeof(S004PMSFirmwareUpdate));
                            });
                return;
            }

            // Screen sleep stays off while the page is up; DoDisappearing enables it again.
            DependencyService.Get<ISleepScreen>().DisableSleep();

            // On VERI a FirmwareInfo already set, such as a version picked earlier, is kept across
            // appearances; otherwise the latest version is reloaded each time.
            if (ConnectToVeri)
            {
                if(FirmwareInfo == null)
                {
                    FirmwareInfo = App.GetPedallingMonitorSensorAccessor().GetLatestFirmwareVersion();
                }
            }
            else {
                FirmwareInfo = App.GetPedallingMonitorSensorAccessor().GetLatestFirmwareVersion();
            }

            if (LeftPms != null)
            {
                // In DFU mode the model label shows the firmware-error text and the version shows
                // dashes.
                bool isFwErrMode = IsDFUMode(LeftPms);
                leftModelNumber.Text = isFwErrMode ? AppResources.FirmwareError : LeftPms.PMSModel.ToModelName(LeftPms.SensorType);
                leftDeviceId.Text = LeftPms.DeviceID;
                leftVersion.Text = AppResources.S004CurrentVersion;
                // The cast to the cache table type is needed to read FirmwareVersion, and it
                // throws InvalidCastException if the sensor is not that type.
                leftVersionNo.Text = isFwErrMode ? AppResources.DashDash : ((CacheDataProvider.Table.PedallingMonitorSensor)LeftPms).FirmwareVersion;
            }

            if (RightPms != null)
            {
                bool isFwErrMode = IsDFUMode(RightPms);
                rightModelNumber.Text = isFwErrMode ? AppResources.FirmwareError : RightPms.PMSModel.ToModelName(RightPms.SensorType);
                rightDeviceId.Text = RightPms.DeviceID;
                rightVersion.Text = AppResources.S004CurrentVersion;
                rightVersionNo.Text = isFwErrMode ? AppResources.DashDash : ((CacheDataProvider.Table.PedallingMonitorSensor)RightPms).FirmwareVersion;
            }

            UpdateStatusIcon();
            UpdateButton();
            UpdateStatusIcon();
            UpdateStatusLabel();

            // Both sensors share one connection-state handler; these subscriptions are removed in
            // DoDisappearing.
            Pms.ChangeConnectionStateEvent += OnChageConnectionState;
            if(PairPms != null)
            {
                PairPms.ChangeConnectionStateEvent += OnChageConnectionState;
            }

            // Side controls are revealed only for sides that exist.
            if (LeftPms != null)
            {
                leftUpdateButton.Opacity = 1;
                leftStateIcon.IsVisible = true;
            }
            if (RightPms != null)
            {
                rightUpdateButton.Opacity = 1;
                rightStateIcon.IsVisible = true;
            }

            // Both labels start from the same version; RefreshUI then reloads the latest firmware
            // again when not on VERI.
            latestVersionNo.Value = selectedVersionNo.Value = FirmwareInfo.firmware_version;
            RefreshUI();

            // Outside VERI, a one-shot timer (the callback returns false) asks each connected side
            // on the main thread for a pending update version. If either version is non-empty, the
            // user is asked to update; for example, left "x" and right "" prompts the user and
            // queues only the left side.
            if (!ConnectToVeri)
            {
                // Check Firmware update 
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        string leftUpdateVersion = "";
                        string rightUpdateVersion = "";
                        if (LeftPms != null && LeftPms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                        {
                            leftUpdateVersion = LeftPms.GetUpdateFirmwareVersion();
                        }
                        if (RightPms != null && RightPms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                        {
                            rightUpdateVersion = RightPms.GetUpdateFirmwareVersion();
                        }
                        if ((leftUpdateVersion != null && !leftUpdateVersion.Equals(""))
                            || (rightUpdateVersion != null && !rightUpdateVersion.Equals("")))
                        {
                            UpdateAlertAsync(leftUpdateVersion, rightUpdateVersion);
                        }
                    });
                    return false;
                });
            }
            // Observation starts after the labels and handlers are in place.
            PMSDisconnectObserver.StartObserving(true);
        }

        /// <summary>
        /// The prompt wording depends on whether the selected firmware is already downloaded. If
        /// the page has left the foreground by the time the dialog closes, nothing is queued. Each
        /// side with a non-empty version is stored under its DeviceID, so a repeat overwrites
        /// instead of adding a duplicate. The caller only calls this when one version is non-empty,
        /// so Targets has a value for First.
        /// </summary>
        private async void UpdateAlertAsync(string leftUpdateVersion, string rightUpdateVersion)
        {
            bool update = false;

            if (DeviceApp.ViewModel.SyvoTorViewModel.IsDownloadedPMSFirmware(FirmwareInfo))
            {
                update = await DisplayAlert("",
                                                             AppResources.S004UpdateAlert,
                                                             AppResources.S004Update,
                                                             AppResources.Cancel);
            }
            else
            {
                update = await DisplayAlert("",
                                                             AppResources.S004DownloadUpdateAlert,
                                                             AppResources.S004Update,
                                                             AppResources.Cancel);
            }


            if (!IsForeground)
            {
                return;
            }

            if (update)
            {
                if (leftUpdateVersion != null && !leftUpdateVersion.Equals(""))
                {
                    Targets[LeftPms.DeviceID] = LeftPms;
                }
                if (rightUpdateVersion != null && !rightUpdateVersion.Equals(""))
                {
                    Targets[RightPms.DeviceID] = RightPms;
                }
                DoUpdate(Targets.Values.First(), true);
            }
        }

        /// <summary>
        /// In UPDATING, and in any state not listed, handlers and the observer stay attached so
        /// progress can still arrive in the background; Completed does the teardown later when the
        /// page is not in the foreground.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            switch (State)
            {
                case STATUS.WAITTING:
                case STATUS.PREPARE:
                case STATUS.COMPLETING:
                case STATUS.COMPLETEED:
                    DoDisappearing();
                    break;
            }
        }

        /// <summary>
        /// Undoes OnAppearing and also detaches the progress handler from both sensors.
        /// </summary>
        private void DoDisappearing()
        {
            DependencyService.Get<ISleepScreen>().EnableSleep();

            PMSDisconnectObserver.StopObserving();

            Pms.ChangeConnectionStateEvent -= OnChageConnectionState;
            Pms.FirmwareUpdteProgressEvent -= OnFirmwareUpdateProgressEvent;
            if (PairPms != null)
            {
                PairPms.ChangeConnectionStateEvent -= OnChageConnectionState;
                PairPms.FirmwareUpdteProgressEvent -= OnFirmwareUpdateProgressEvent;
            }
        }

        /// <summary>
        /// Outside an update, the firmware-update processing flag is released and the sensor
        /// connection resumed; the UI is then refreshed because the server choice may have changed.
        /// </summary>
        public override void OnResume()
        {
            // Release processing when the update is not performed.
            if (!IsUpdating())
            {
                App.GetBLEConnector().UnsetProcessing(BLEConnector.PROCESSING_TYPE.FIRMWARE_UPDATE);
                App.GetBLEConnector().Connect(BLEConnector.TARGET.PMS);
            }
            RefreshUI();
        }

        /// <summary>
        /// Re-reads the server choice each time, so a switch to or from VERI changes the title, the
        /// version label and the picker.
        /// </summary>
        private void RefreshUI()
        {
            ConnectToVeri = SyvoTorAccessor.ServerForCredentialFunctions == SyvoTorAccessor.SOURSE_SERVER.VERI;

            if (ConnectToVeri)
            {
                Title = AppResources.S004Title + " (veri)";
                latestVersionNo.IsVisible = false;
                selectedVersionNo.IsVisible = true;

                // Removing the handler before adding it keeps a single subscription across
                // repeated refreshes.
                selectedVersionNo.Tapped -= OnTappedSelectedFW;
                selectedVersionNo.Tapped += OnTappedSelectedFW;
            }
            else
            {
                // Outside VERI any earlier pick is replaced by the latest firmware.
                FirmwareInfo = App.GetPedallingMonitorSensorAccessor().GetLatestFirmwareVersion();
                latestVersionNo.Value = FirmwareInfo.firmware_version;

                Title = AppResources.S004Title;
                latestVersionNo.IsVisible = true;
                selectedVersionNo.IsVisible = false;

                selectedVersionNo.Tapped -= OnTappedSelectedFW;
            }

            UpdateDownloadButton();

            // Called for both sides even when one of them is null.
            DoUpdateUpdateButton(LeftPms, false);
            DoUpdateUpdateButton(RightPms, false);
        }

        /// <summary>
        /// Does nothing when no firmware is registered. The starting index is the current version's
        /// position, or -1 from IndexOf when it is not listed. On confirm, the first FirmwareInfo
        /// with the chosen version string is used, so duplicate version strings resolve to the
        /// earliest entry.
        /// </summary>
        private async void OnTappedSelectedFW(object sender, EventArgs e)
        {
            if (RegisteredFirmwareInfoList.Count == 0)
            {
                return;
            }

            List<string> firmwareVersionList = RegisteredFirmwareInfoList
                .Select(info => info.firmware_version)
                .ToList();

            await ShowPickerPopupAsync(string.Empty, firmwareVersionList, firmwareVersionList.IndexOf(FirmwareInfo.firmware_version), async (s, arg) =>
            {
                if (arg.Update)
                {
                    FirmwareInfo = RegisteredFirmwareInfoList
                        .FirstOrDefault(info => info.firmware_version.Equals(firmwareVersionList[arg.SelectedIndex]));

                    selectedVersionNo.Value = firmwareVersionList[arg.SelectedIndex];
                    UpdateDownloadButton();
                }
            });
        }

        /// <summary>
        /// Each event posts two separate main-thread actions: the first handles errors and
        /// progress, the second handles start and stop. On an error the handler is detached from
        /// that sensor and the user may retry. A retry calls DoNextUpdate with no sensor, which
        /// restarts the first queued target; a failed sensor remains queued, because sensors are
        /// only removed after a successful stop. Declining sets IsCancel and completes.
        /// </summary>
        public void OnFirmwareUpdateProgressEvent(object o, FirmwareUpdateEventArgs args)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // If an error occurs, process it immediately.
                if (args.Error != ERROR.SUCCESS)
                {
                    UpdatingPMS = null;
                    args.PMS.FirmwareUpdteProgressEvent -= OnFirmwareUpdateProgressEvent;
                    Error = args.Error;
                    DownloadMSG.Text = AppResources.FirmwareUpdateFailed + Environment.NewLine + args.PMSError.ToString();
                    bool doRetry = await DisplayAlert("",
                                     AppResources.S004ErrorMessage + args.PMSError.ToString(),
                                     AppResources.S004Retry,
                                     AppResources.Cancel);
                    if (!IsForeground)
                    {
                        return;
                    }
                    if (doRetry)
                    {
                        // Retry update
                        await DoNextUpdate();
                    }
                    else
                    {
                        // Completed
                        IsCancel = true;
                        await Completed();
                    }
                    return;
                }

                ///  Update the progress.
                if (args.Progress != int.MaxValue)
                {
                    // Progress arrives as a percentage and the bar takes a fraction, so 45 becomes
                    // 0.45; int.MaxValue carries no progress and leaves the bar unchanged.
                    progressBar.Progress = (double)args.Progress / 100;
                }
            });

            Device.BeginInvokeOnMainThread(async () =>
            {
                switch (args.Operation)
                {
                    // Start
                    case PMS_OPERATION.PMS_OPE_START when args.Error == ERROR.SUCCESS:
                        // A start counts only when it reports success.
                        UpdatingPMS = args.PMS;
                        UpdateStatusLabel();
                        UpdateButton();
                        break;

                    // Complete
                    case PMS_OPERATION.PMS_OPE_STOP:
                        // A stop detaches the handler from that sensor. On success the sensor is
                        // removed from Targets and the next one is started. For example, with left
                        // and right queued, the left stop starts the right; the right stop leaves
                        // the queue empty, so DoNextUpdate returns false and the page completes. A
                        // stop with an error only refreshes the buttons and icons here.
                        State = STATUS.COMPLETING;
                        UpdatingPMS = null;
                        args.PMS.FirmwareUpdteProgressEvent -= OnFirmwareUpdateProgressEvent;

                        // Do the next update if successly updated.
                        if (args.Error == ERROR.SUCCESS)
                        {
                            UpdateVersionLabel();
                            // The next update is performed.
                            if (Targets.ContainsKey(args.PMS.DeviceID))
                            {
                                Targets.Remove(args.PMS.DeviceID);
                            }
                            if (!await DoNextUpdate())
                            {
                                DownloadMSG.Text = AppResources.ProcessDone;
                                await Completed();
                            }
                        }
                        UpdateButton();
                        UpdateStatusIcon();
                        break;
                }
            });
        }

        /// <summary>
        /// Acts only from UPDATING or COMPLETING, so a second call after COMPLETEED does nothing.
        /// When the app is active, the processing flag is released and the sensor reconnected; the
        /// observer restarts if the page is in the foreground. Otherwise the teardown skipped by
        /// OnDisappearing during the update runs here.
        /// </summary>
        private async Task Completed()
        {
            switch (State)
            {
                case STATUS.UPDATING:
                case STATUS.COMPLETING:
                    State = STATUS.COMPLETEED;
                    UpdateButton();
                    UpdateStatusLabel();

                    if (App.IsActive)
                    {
                        App.GetBLEConnector().UnsetProcessing(BLEConnector.PROCESSING_TYPE.FIRMWARE_UPDATE);
                        App.GetBLEConnector().Connect(BLEConnector.TARGET.PMS);
                        if (IsForeground)
                        {
                            PMSDisconnectObserver.StartObserving(true);
                        }
                        else
                        {
                            DoDisappearing();
                        }
                    }
                    else
                    {
                        DoDisappearing();
                    }
                    break;
            }
        }

        /// A method to do the next update.
        private async Task<bool> DoNextUpdate(PedallingMonitorSensor pms = null)
        {
            if (IsCancel)
            {
                return false;
            }

            // Responses of left and right sensors may arrive separately, so discard.
            if (pms != null)
            {
                if (Targets.Count > 0 && !Targets.Values.First().DeviceID.Equals(pms.DeviceID))
                {
                    return true;
                }
            }

            // Cancel reconnection timeout.
            IsTimerCancel = true;

            // Reconnect if the state changes to PST.
            if (Targets.Count > 0 && Targets.Values.First().GetConnectionStatus() != DEVICE_STATUS.CONNECTED)
            {
                State = STATUS.PREPARE;
                UpdateButton();

                if (App.IsActive)
                {
                    // Retry if connection cannot be done within 30 seconds.
                    App.GetBLEConnector().UnsetProcessing(BLEConnector.PROCESSING_TYPE.FIRMWARE_UPDATE);
                    App.GetBLEConnector().Connect(BLEConnector.TARGET.PMS);
                    IsTimerCancel = false;
                    Device.StartTimer(TimeSpan.FromSeconds(30), () =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Ends with an error if the update process fails after 30 seconds.
                            if (!IsTimerCancel)
                            {
                                Logger.D("S004 Retry Timer Expire");
                                DownloadMSG.Text = AppResources.G005DialogConnectionFailed;
                                await DisplayAlert("", AppResources.G005DialogConnectionFailed, AppResources.OK);
                                // COMPLETING is set so that Completed's switch accepts the call
                                // from PREPARE.
                                State = STATUS.COMPLETING;
                                await Completed();
                            }
                        });
                        return false;
                    });
                }
                return true;
            }

            // Do the update process next.
            if (Targets.Count > 0)
            {
                // The head of the queue is connected, so its update starts now.
                DoUpdate(Targets.Values.First(), true);
                return true;
            }

            return false;
        }

        public async void Close_Button(object sender, EventArgs e)
        {
            // Same pop as the Close toolbar item.
            await NavigationU.SafePopModalAsync(Navigation, typeof(S004PMSFirmwareUpdate));
        }

        /// A method when the update button of left sensor is pressed.
        public void LeftUpdate_Button(object sender, EventArgs e)
        {
            // The left sensor is always queued. During another update only its button is
            // refreshed, so DoNextUpdate picks it up later; otherwise its update starts right
            // away.
            Targets[LeftPms.DeviceID] = LeftPms;
            if (IsUpdating())
            {
                DoUpdateUpdateButton(LeftPms, false);
            }
            else
            {
                DoUpdate(LeftPms, false);
            }
        }

        /// A method when the update button of right sensor is pressed.
        public void RightUpdate_Button(object sender, EventArgs e)
        {
            // Mirrors the left button for the right sensor.
            Targets[RightPms.DeviceID] = RightPms;
            if (IsUpdating())
            {
                DoUpdateUpdateButton(RightPms, false);
            }
            else
            {
                DoUpdate(RightPms, false);
            }
        }
    }
}
