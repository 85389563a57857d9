/*
 * Shows the settings menu for one pedalling monitor sensor and, if it has one, its paired partner,
 * with each placed on the left or right side by sensor type. The constructor reads the target
 * sensor from application properties and wires menu taps. Each tap pushes a modal page, guarded by
 * the modal stack, the IsSearch flag and the startup-error flag. OnAppearing and the
 * connection-state handler refresh shared state in a fixed order: side labels, IsSearch through
 * SetConnectionStatus, gray-out of menu items, status marks, then StartUpErrorCheck. Splitting a
 * pair into independent sides either unpairs at once, or first switches the right sensor to single
 * power meter mode and finishes in OnModeChanged.
 */
using DeviceApp.View.MenuItems;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.Common;
using DeviceApp.Model.PMS;
using DeviceApp.Resource;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using CacheDataProvider;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using DeviceApp.View.Popup;

using PedallingMonitorSensor = DeviceApp.Model.PMS.PedallingMonitorSensor;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class S001 : ControlAppContentPage, IDisposable, TabBarPage.IPageChangeListener
    {
        bool IsBackground { get; set; }
        /// <summary>
        /// Pms is the sensor this page was opened for. PairPms is its partner and stays null when
        /// the sensor is unpaired; most methods branch on that null.
        /// </summary>
        PedallingMonitorSensor Pms, PairPms;
        /// <summary>
        /// Both stay null until OnAppearing assigns them from Pms and PairPms by sensor type, so
        /// code run from the constructor sees neither side.
        /// </summary>
        PedallingMonitorSensor LeftPms, RightPms;
        /// <summary>
        /// Sensors whose mode change is still pending. OnModeChanged removes each one on its stop
        /// operation and finishes the whole flow only when the list is empty.
        /// </summary>
        IList<PedallingMonitorSensor> ModeChangeTargets = new List<PedallingMonitorSensor>();

        /// <summary>
        /// True while any shown side is not in the CONNECTED state. Only SetConnectionStatus
        /// sets it to true, so callers must clear it before calling that method.
        /// </summary>
        bool IsSearch;
        /// <summary>
        /// Set by StartUpErrorCheck when a sensor is judged to be in DFU mode. It blocks most menu
        /// navigation, and the same check hides most menu rows.
        /// </summary>
        bool IsStartUpError;
        /// <summary>
        /// Popup shown while a mode change runs. OnModeChanged closes it once ModeChangeTargets is
        /// empty.
        /// </summary>
        Rg.Plugins.Popup.Pages.PopupPage ProcessingPopup;

        public S001()
        {
            InitializeComponent();

            // Registers this page for tab change callbacks through OnChangePage; Dispose removes
            // the registration.
            TabBarPage.RegisterListener(this);

            // The key must hold a PedallingMonitorSensor before this page is built, because Pms is
            // dereferenced on the very next line.
            Pms = App.Current.Properties[PropertiesKey.ConfigurationTargetPMS] as PedallingMonitorSensor;
            PairPms = Pms.pairPMS;

            // The switch gets its value before the handler is attached, so setting the initial
            // state does not run OnToggled.
            sensorConnectSwitch.IsToggled = Pms.IsConnect;
            sensorConnectSwitch.Toggled += OnToggled;

            //Navigations
            zeroCalibration.Tapped += async (s, e) =>
            {
                // A non-empty modal stack makes the tap do nothing, so a second tap cannot push
                // another modal while one is shown.
                if (Navigation.ModalStack.Count > 0)
                {
                    return;
                }

                // IsSearch is true whenever a shown side is not connected, so this action needs
                // every shown side connected and no startup error.
                if (IsSearch || IsStartUpError)
                {
                    return;
                }

                await NavigationU.SafePushModalAsync(Navigation, new S002PmsZeroPointCalibrate(Pms, false));
            };

            modeSelect.Tapped += async (s, e) =>
            {
                if (Navigation.ModalStack.Count > 0)
                {
                    return;
                }

                if (IsSearch || IsStartUpError)
                {
                    return;
                }

                await NavigationU.SafePushModalAsync(Navigation, new S003ModeSelection(Pms, false));
            };

            fwUpdate.Tapped += async (s, e) =>
            {
                if (Navigation.ModalStack.Count > 0)
                {
                    return;
                }

                // This action checks only IsSearch, so it stays reachable with a startup error.
                // The fwUpdate row is also not among the rows StartUpErrorCheck hides.
                if (IsSearch)
                {
                    return;
                }

                await NavigationU.SafePushModalAsync(Navigation, new S004PMSFirmwareUpdate(Pms, false));
            };

            magnetCalibration.Tapped += async (s, e) =>
            {
                if (Navigation.ModalStack.Count > 0)
                {
                    return;
                }

                if (IsSearch || IsStartUpError)
                {
                    return;
                }

                await NavigationU.SafePushModalAsync(Navigation, new S005(Pms, false));
            };

            deviceInfo.Tapped += async (s, e) =>
            {
                if (Navigation.ModalStack.Count > 0)
                {
                    return;
                }

                // Device info is blocked only by the startup error, so it still opens while a side
                // is searching or disconnected.
                if(IsStartUpError)
                {
                    return;
                }

                await NavigationU.SafePushModalAsync(Navigation, new S006DeviceInfo(Pms));
            };

            maintenanceInfo.Tapped += async (s, e) =>
            {
                if (Navigation.ModalStack.Count > 0)
                {
                    return;
                }

                // Maintenance info has no state guard beyond the modal stack, so it opens during
                // search and with a startup error alike.
                await NavigationU.SafePushModalAsync(Navigation, new S007Maintain(Pms));
            };

            manual.Tapped += (s, e) =>
            {
                // The manual opens outside the app, so this handler needs no modal stack guard.
                INativeNavigateService nativeNavigateService = DependencyService.Get<INativeNavigateService>();

                // With a startup error, the PW530 manual link opens whatever Pms.PMSModel reports.
                if(IsStartUpError)
                {
                    nativeNavigateService.ShowWebPageWithExternalBrowzer(AppResources.S001ManualLinkForPW530);
                    return;
                }

                // Models other than PM930 and PW530 fall through the switch and open nothing.
                switch (Pms.PMSModel)
                {
                    case CacheDataProvider.PMS_MODEL.PM930:
                        // On Android the PM930 manual opens in an external PDF viewer; on iOS it
                        // opens in the browser.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            nativeNavigateService.ShowWebPageWithExternalBrowzer(AppResources.S001ManualLink);
                        }
                        else
                        {
                            nativeNavigateService.OpenPDFWithOtherViewerForAndroid(AppResources.S001ManualLink);
                        }
                        break;

                    case CacheDataProvider.PMS_MODEL.PW530:
                        nativeNavigateService.ShowWebPageWithExternalBrowzer(AppResources.S001ManualLinkForPW530);
                        break;
                }
            };

            setupWizard.Tapped += async (s, e) =>
            {
                if (Navigation.ModalStack.Count > 0)
                {
                    return;
                }

                if (IsSearch || IsStartUpError)
                {
                    return;
                }

                // The setup wizard opens the same firmware update page as fwUpdate, but with true
                // as the second argument where fwUpdate passes false.
                await NavigationU.SafePushModalAsync(Navigation, new S004PMSFirmwareUpdate(Pms, true));
            };

            addSensor.Tapped += async (s, e) =>
            {
                if (Navigation.ModalStack.Count > 0)
                {
                    return;
                }

                if (IsSearch || IsStartUpError)
                {
                    return;
                }

                // If PW530 returns.
                if (Pms.PMSModel == CacheDataProvider.PMS_MODEL.PW530)
                {
                    return;
                }

                // No partner yet, so the page offers to add the missing side. A PMS_L sensor is
                // the left one and gets a right partner; any other type gets a left partner. The
                // IsToG003 flag makes OnAppearing pop this page once the add flow returns.
                if (PairPms == null)
                {
                    App.Current.Properties[PropertiesKey.IsToG003] = true;
                    // The static TransitionSource is set before the page is created, telling G005
                    // that it was opened from this page.
                    G005.TransitionSource = G005.G005TransitionSource.S001;
                    if (Pms.SensorType == SENSOR_TYPE.PMS_L)
                    {
                        // The local variable named G005 hides the type name within this block. The
                        // partner page is always built for the PM930 model here.
                        var G005 = new G005(DeviceType.PMS_R, PMS_MODEL.PM930, Pms);
                        G005.AddCloseButton();
                        await NavigationU.SafePushModalAsync(Navigation, G005, false);
                    }
                    else
                    {
                        var G005 = new G005(DeviceType.PMS_L, PMS_MODEL.PM930, Pms);
                        G005.AddCloseButton();
                        await NavigationU.SafePushModalAsync(Navigation, G005, false);
                    }
                }
                else
                {
                    // When both sensors are in pedalling monitor mode, the right sensor is first
                    // switched to single power meter mode and unpairing waits for OnModeChanged.
                    // In any other mode combination, the pair is split right after confirmation.
                    if (Pms.PMSMode == PMS_MODE.PEDALLING_MONITOR_MODE && PairPms.PMSMode == PMS_MODE.PEDALLING_MONITOR_MODE)
                    {
                        // LR independent
                        if (await DisplayAlert("", AppResources.S001LeftRightIndependentDialogSingle, AppResources.OK, AppResources.Cancel))
                        {
                            // Single Mode change
                            // for disable wake up
                            App.GetBLEConnector().SetProcessing(BLEConnector.PROCESSING_TYPE.MODE_CHANGE);
                            // Pending connections are cancelled before the mode change starts.
                            // OnModeChanged reconnects to PMS once every target has stopped.
                            await App.GetBLEConnector().CancelConnect(true);
                            ProcessingPopup = new ProcessingPopup(AppResources.S001SingleChange);
                            await PopupNavigation.Instance.PushAsync(ProcessingPopup);
                            // RightPms is added to the targets and subscribed before
                            // ChangeModeAsync starts, so a stop event raised during the call
                            // already finds it in the list.
                            ModeChangeTargets.Add(RightPms);
                            RightPms.ChangeModeEvent += OnModeChanged;
                            await RightPms.ChangeModeAsync(CacheDataProvider.PMS_MODE.SINGLE_POWER_METER);
                        }
                    }
                    else
                    {
                        if (await DisplayAlert("", AppResources.S001LeftRightIndependentDialog, AppResources.OK, AppResources.Cancel))
                        {
                            // Delete Pair sensor.
                            if (Pms.Unpair())
                            {
                                // The page pops only when Unpair returns true. On false it stays
                                // open and shows no message.
                                await NavigationU.SafePopAsync(Navigation, typeof(S001));
                            }
                        }
                    }
                }
            };

            // For Initially unconnected
            boxLine.IsVisible = false;

            // Errors check
            StartUpErrorCheck();
        }

        /// <summary>
        /// async void lifecycle override. The two flags checked first can close the page before any
        /// refresh or event subscription happens.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // If it's from G003 successfully C003, back to S001
            bool isToG003 = false;
            // ContainsKey is checked first because indexing Properties with a key that was never
            // stored would throw.
            if (App.Current.Properties.ContainsKey(PropertiesKey.IsToG003))
            {
                isToG003 = (bool)App.Current.Properties[PropertiesKey.IsToG003];
            }

            if (isToG003)
            {
                // The flag is cleared before popping, so a later S001 does not close itself on its
                // first appearance.
                App.Current.Properties[PropertiesKey.IsToG003] = false;
                await NavigationU.SafePopAsync(Navigation, typeof(S001));
                return;
            }

            bool isSetupWizard = false;
            if (App.Current.Properties.ContainsKey(PropertiesKey.SetupWizardFlag))
            {
                // This page only reads SetupWizardFlag and never clears it, so the page pops on
                // every appearance while the flag stays true.
                isSetupWizard = (bool)App.Current.Properties[PropertiesKey.SetupWizardFlag];
            }

            if (isSetupWizard)
            {
                await NavigationU.SafePopAsync(Navigation, typeof(S001));
                return;
            }

            // PMS_L marks Pms as the left sensor; any other type places it on the right. The
            // partner fills the other side.
            if(Pms.SensorType == SENSOR_TYPE.PMS_L)
            {
                LeftPms = Pms;
                if (PairPms != null)
                {
                    RightPms = PairPms;
                }
            }
            else
            {
                RightPms = Pms;
                if(PairPms != null)
                {
                    LeftPms = PairPms;
                }
            }

            // A sensor judged to be in DFU mode shows the firmware error text in place of its
            // model name.
            if (LeftPms != null)
            {
                this.leftModelNumber.Text = IsDFUMode(LeftPms) ? AppResources.FirmwareError : LeftPms.PMSModel.ToModelName(LeftPms.SensorType);
                this.leftDeviceId.Text = LeftPms?.DeviceID;
            }
            if(RightPms != null)
            {
                this.rightModelNumber.Text = IsDFUMode(RightPms) ? AppResources.FirmwareError : RightPms.PMSModel.ToModelName(RightPms.SensorType);
                this.rightDeviceId.Text = RightPms?.DeviceID;
            }

            IsSearch = false;
            SetConnectionStatus();

            // These handlers are removed in OnDisappearing, which keeps one subscription per
            // visible period of the page.
            Pms.ChangeConnectionStateEvent += OnChageConnectionState;
            if(PairPms != null)
            {
                PairPms.ChangeConnectionStateEvent += OnChageConnectionState;
            }

            // Every action that needs a connection is grayed out while any shown side is not
            // connected. Magnet calibration also depends on the sensor modes.
            if (IsSearch)
            {
                zeroCalibration.IsGrayOut = true;
                modeSelect.IsGrayOut = true;
                fwUpdate.IsGrayOut = true;
                magnetCalibration.IsGrayOut = true;
                addSensor.IsGrayOut = true;
                setupWizard.IsGrayOut = true;
            }
            else
            {
                zeroCalibration.IsGrayOut = false;
                modeSelect.IsGrayOut = false;
                fwUpdate.IsGrayOut = false;
                magnetCalibration.IsGrayOut = ShouldGrayOutMagnetCalibration();
                addSensor.IsGrayOut = false;
                setupWizard.IsGrayOut = false;
            }

            // With no partner, the row names the missing side, which is the opposite of Pms's own
            // side. With a partner, it offers to split the pair.
            if (PairPms == null)
            {
                if (Pms.SensorType == SENSOR_TYPE.PMS_L)
                {
                    addSensor.Title = AppResources.S001AddRightSensor;
                }
                else
                {
                    addSensor.Title = AppResources.S001AddLeftSensor;
                }
            }
            else
            {
                addSensor.Title = AppResources.S001LeftRightIndependent;
            }

            // Status marks are set after SetConnectionStatus, because IsDFUMode reads the live
            // connection status of each sensor.
            SetUpdateIcon();
            SetMaintenanceIcon();

            //Errors check
            StartUpErrorCheck();

            // For initially connected
            boxLine.IsVisible = true;

            // Wake up device watching follows screen
            App.GetBLEConnector().SetTargetAsync(BLEConnector.TARGET.PMS);
        }

        /// <summary>
        /// Removes both event handlers from Pms and PairPms. That includes the mode handler, which
        /// the constructor attaches to RightPms and which can be either of them.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Pms.ChangeConnectionStateEvent -= OnChageConnectionState;
            Pms.ChangeModeEvent -= OnModeChanged;
            if (PairPms != null)
            {
                PairPms.ChangeConnectionStateEvent -= OnChageConnectionState;
                PairPms.ChangeModeEvent -= OnModeChanged;
            }

       }

        /// <summary>
        /// Called through the listener registered in the constructor. The main page must be a
        /// TabBarPage at that point for the cast to yield a page.
        /// </summary>
        public void OnChangePage()
        {
            ((App.Current.MainPage as TabBarPage)).IsDeviceTab();
        }

        /// <summary>
        /// Work moves onto the main thread because the handler touches UI and navigation. Only the
        /// stop operation acts. With one target RightPms, its stop event takes the count from 1 to
        /// 0, which closes the popup, clears MODE_CHANGE processing and reconnects to PMS.
        /// </summary>
        private void OnModeChanged(object o, ChangeModeEventArgs args)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if(args.Operation != PMS_OPERATION.PMS_OPE_STOP)
                {
                    return;
                }

                // Remove target
                if(ModeChangeTargets.Contains(args.PMS))
                {
                    args.PMS.ChangeModeEvent -= OnModeChanged;
                    ModeChangeTargets.Remove(args.PMS);
                }

                if(ModeChangeTargets.Count == 0)
                {
                    // The popup field is passed by ref so the helper can update it.
                    PopupUtility.ClosePopup(ref ProcessingPopup);
                    App.GetBLEConnector().UnsetProcessing(BLEConnector.PROCESSING_TYPE.MODE_CHANGE);
                    App.GetBLEConnector().Connect(BLEConnector.TARGET.PMS, false);

                    // If error, output alert and return.
                    if (args.Error != ERROR.SUCCESS)
                    {
                        await DisplayAlert("", AppResources.ModeChangeFailed, AppResources.OK);
                    }
                    else
                    {
                        // A successful mode change is followed by unpairing. The page pops only if
                        // Unpair returns true.
                        if (Pms.Unpair())
                        {
                            await NavigationU.SafePopAsync(Navigation, typeof(S001));
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Sets IsStartUpError from the DFU state of Pms, and of PairPms when paired, then shows
        /// the action rows and borders only when there is no error, with AddBorder shown instead on
        /// error. Both branches set the same rows; only the error test differs. It runs from the
        /// constructor, OnAppearing and connection changes, so the rows come back once the error
        /// clears.
        /// </summary>
        private void StartUpErrorCheck()
        {
            if(PairPms != null)
            {
                this.IsStartUpError = IsDFUMode(Pms) || IsDFUMode(PairPms);

                zeroCalibration.IsVisible = !IsStartUpError;
                modeSelect.IsVisible = !IsStartUpError;
                magnetCalibration.IsVisible = !IsStartUpError;
                // In the constructor LeftPms and RightPms are still null, so this falls to the
                // check on Pms's mode alone.
                magnetCalibration.IsGrayOut = ShouldGrayOutMagnetCalibration();
                deviceInfo.IsVisible = !IsStartUpError;
                addSensor.IsVisible = !IsStartUpError;
                setupWizard.IsVisible = !IsStartUpError;
                Border1.IsVisible = !IsStartUpError;
                Border2.IsVisible = !IsStartUpError;
                Border3.IsVisible = !IsStartUpError;
                Border4.IsVisible = !IsStartUpError;
                Border5.IsVisible = !IsStartUpError;
                Border6.IsVisible = !IsStartUpError;
                Border7.IsVisible = !IsStartUpError;
                Border8.IsVisible = !IsStartUpError;
                Border9.IsVisible = !IsStartUpError;
                Space1.IsVisible = !IsStartUpError;
                Space2.IsVisible = !IsStartUpError;
                Space3.IsVisible = !IsStartUpError;

                AddBorder.IsVisible = IsStartUpError;
            }
            else
            {
                this.IsStartUpError = IsDFUMode(Pms);

                zeroCalibration.IsVisible = !IsStartUpError;
                modeSelect.IsVisible = !IsStartUpError;
                magnetCalibration.IsVisible = !IsStartUpError;
                magnetCalibration.IsGrayOut = ShouldGrayOutMagnetCalibration();
                deviceInfo.IsVisible = !IsStartUpError;
                addSensor.IsVisible = !IsStartUpError;
                setupWizard.IsVisible = !IsStartUpError;
                Border1.IsVisible = !IsStartUpError;
                Border2.IsVisible = !IsStartUpError;
                Border3.IsVisible = !IsStartUpError;
                Border4.IsVisible = !IsStartUpError;
                Border5.IsVisible = !IsStartUpError;
                Border6.IsVisible = !IsStartUpError;
                Border7.IsVisible = !IsStartUpError;
                Border8.IsVisible = !IsStartUpError;
                Border9.IsVisible = !IsStartUpError;
                Space1.IsVisible = !IsStartUpError;
                Space2.IsVisible = !IsStartUpError;
                Space3.IsVisible = !IsStartUpError;

                AddBorder.IsVisible = IsStartUpError;
            }

            // This runs after the visibility settings above and overrides them. An unpaired PW530
            // that reports PMS_L also loses mode, magnet and add-sensor rows, even when there is
            // no startup error.
            if (Pms.SensorType == SENSOR_TYPE.PMS_L && PairPms == null && Pms.PMSModel == PMS_MODEL.PW530)
            {
                HideUnavailableItemsForPW530();
            }
        }

        private void OnToggled(object sender, ToggledEventArgs e)
        {
            // Requests connecting or disconnecting through the accessor. The switch is then reset
            // from Pms.IsConnect, so it snaps back if the request did not change that value.
            App.GetPedallingMonitorSensorAccessor().SetCurrentPedallingMonitorSensor(Pms, e.Value);

            sensorConnectSwitch.IsToggled = Pms.IsConnect;
            SetConnectionStatus();
        }

        public void Dispose()
        {
            // Undoes the listener registration made in the constructor.
            TabBarPage.UnregisterListener(this);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Repeats the refresh from OnAppearing on the main thread whenever either sensor reports a
        /// new connection state. Device IDs and titles are not rewritten here.
        /// </summary>
        public void OnChageConnectionState(object o, PedallingMonitorSensorEventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if(LeftPms != null)
                {
                    this.leftModelNumber.Text = IsDFUMode(LeftPms) ? AppResources.FirmwareError : LeftPms.PMSModel.ToModelName(LeftPms.SensorType);
                }
                if (RightPms != null)
                {
                    this.rightModelNumber.Text = IsDFUMode(RightPms) ? AppResources.FirmwareError : RightPms.PMSModel.ToModelName(RightPms.SensorType);
                }

                // IsSearch is cleared first because SetConnectionStatus can only set it. Without
                // this, one earlier disconnect would keep every action grayed out.
                IsSearch = false;
                SetConnectionStatus();

                if (IsSearch)
                {
                    zeroCalibration.IsGrayOut = true;
                    modeSelect.IsGrayOut = true;
                    fwUpdate.IsGrayOut = true;
                    magnetCalibration.IsGrayOut = true;
                    addSensor.IsGrayOut = true;
                    setupWizard.IsGrayOut = true;
                }
                else
                {
                    zeroCalibration.IsGrayOut = false;
                    modeSelect.IsGrayOut = false;
                    fwUpdate.IsGrayOut = false;
                    magnetCalibration.IsGrayOut = ShouldGrayOutMagnetCalibration();
                    addSensor.IsGrayOut = false;
                    setupWizard.IsGrayOut = false;
                }

                SetUpdateIcon();
                SetMaintenanceIcon();

                StartUpErrorCheck();
            });
        }

        /// <summary>
        /// Shows the notice mark on the firmware update row when any sensor has an update version
        /// string or is judged to be in DFU mode. For example, if Pms returns an empty string and
        /// PairPms returns a non-empty one, posUpdate becomes true and the mark is Notice.
        /// </summary>
        private void SetUpdateIcon()
        {
            bool posUpdate;
            bool isDFU;

            if (PairPms != null)
            {
                string firmwareversion1 = Pms.GetUpdateFirmwareVersion();
                string firmwareversion2 = PairPms.GetUpdateFirmwareVersion();

                if (string.IsNullOrEmpty(firmwareversion1) && string.IsNullOrEmpty(firmwareversion2))
                {
                    posUpdate = false;
                }
                else
                {
                    posUpdate = true;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(Pms.GetUpdateFirmwareVersion()))
                {
                    posUpdate = false;
                }
                else
                {
                    posUpdate = true;
                }
            }

            if (PairPms != null)
            {
                isDFU = IsDFUMode(Pms) || IsDFUMode(PairPms);
            }
            else
            {
                isDFU = IsDFUMode(Pms); 
            }

            if (posUpdate || isDFU)
            {
                fwUpdate.StatusMark = AbsMenuItem.STATUS_MARK_TYPE.Notice;
            }
            else
            {
                fwUpdate.StatusMark = AbsMenuItem.STATUS_MARK_TYPE.Hidden;
            }
        }

        /// <summary>
        /// Shows the notice mark on the maintenance row when any sensor has a maintenance alert or
        /// is judged to be in DFU mode, and hides it otherwise.
        /// </summary>
        private void SetMaintenanceIcon()
        {
            if (PairPms != null)
            {
                if (IsAlertMaintenance(Pms) || IsAlertMaintenance(PairPms) || IsDFUMode(Pms) || IsDFUMode(PairPms))
                {
                    maintenanceInfo.StatusMark = AbsMenuItem.STATUS_MARK_TYPE.Notice;
                }
                else
                {
                    maintenanceInfo.StatusMark = AbsMenuItem.STATUS_MARK_TYPE.Hidden;
                }
            }
            else
            {
                if (IsAlertMaintenance(Pms) || IsDFUMode(Pms))
                {
                    maintenanceInfo.StatusMark = AbsMenuItem.STATUS_MARK_TYPE.Notice;
                }
                else
                {
                    maintenanceInfo.StatusMark = AbsMenuItem.STATUS_MARK_TYPE.Hidden;
                }
            }
        }

        /// <summary>
        /// An alert means maintenance info exists and its message is non-empty. A PW530 counts only
        /// when the message contains the battery text, so a PW530 message without that text gives
        /// false.
        /// </summary>
        private bool IsAlertMaintenance(PedallingMonitorSensor pms)
        {
            MaintenanceInfo info = pms.GetMaintenanceInfo(true);
            bool isAlert = info != null && !string.IsNullOrEmpty(info.Message);

            // Only Battery alert for P-eye
            if(pms.PMSModel == PMS_MODEL.PW530 && info?.Message.Contains(AppResources.S007MessageBattery) == false)
            {
                // The comparison with false is true only when info is non-null and the message
                // lacks the battery text. A null info yields null, and isAlert is already false in
                // that case.
                isAlert = false;
            }

            return isAlert;
        }

        /// <summary>
        /// A sensor counts as DFU mode when its services are initialized and it is connected, but
        /// GetMaintenanceInfo(true) returns null. A log line is written on every true result, and
        /// one refresh calls this several times per sensor.
        /// </summary>
        private bool IsDFUMode(PedallingMonitorSensor pms)
        {
            bool isDfu = (pms.HasCompletedInitializeServices &&
            pms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED && pms.GetMaintenanceInfo(true) == null);
            if(isDfu)
            {
                DebugModeUtility.WriteDLog("DFU mode[" + pms.DeviceID + "]");
            }

            return isDfu;
        }

        /// <summary>
        /// Deletes Pms after the user confirms. The page pops only when DeletePMS returns true.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("", AppResources.S001SensorDeleteMessage, AppResources.Delete, AppResources.Cancel))
            {
                if (App.GetPedallingMonitorSensorAccessor().DeletePMS(Pms))
                {
                    await NavigationU.SafePopAsync(Navigation, typeof(S001));
                }
            }
        }

        /// <summary>
        /// Hides the mode, magnet calibration and add-sensor rows with their borders, and shows
        /// AddBorder in their place.
        /// </summary>
        private void HideUnavailableItemsForPW530()
        {
            modeSelect.IsVisible = false;
            magnetCalibration.IsVisible = false;
            addSensor.IsVisible = false;
            Border2.IsVisible = false;
            Border3.IsVisible = false;
            Border7.IsVisible = false;
            Border8.IsVisible = false;
            Space3.IsVisible = false;

            AddBorder.IsVisible = true;
        }

        /// <summary>
        /// Magnet calibration is enabled only when every known side is in pedalling monitor mode and nothing is
        /// searching. With one side null, only Pms is checked.
        /// </summary>
        private bool ShouldGrayOutMagnetCalibration()
        {
            // IsSearch is read here, so this must run after SetConnectionStatus has refreshed it.
            if(IsSearch)
            {
                return true;
            }

            bool shouldGrayOut = false;
            // When both sides are known, both must be in pedalling monitor mode. For example, left
            // in PEDALLING_MONITOR_MODE and right in SINGLE_POWER_METER gives true, so the row is
            // grayed out.
            if(LeftPms != null && RightPms != null)
            {
                shouldGrayOut = (LeftPms.PMSMode != PMS_MODE.PEDALLING_MONITOR_MODE) || (RightPms.PMSMode != PMS_MODE.PEDALLING_MONITOR_MODE);
            }
            else
            {
                shouldGrayOut = (Pms.PMSMode != PMS_MODE.PEDALLING_MONITOR_MODE);
            }

            return shouldGrayOut;
        }

        /// <summary>
        /// The status of each side is set from its connection state. CONNECTED shows as
        /// connected. Otherwise, IsConnect true means searching, with a spinner, and false means
        /// disconnected. Any side that is not connected sets IsSearch.
        /// </summary>
        private void SetConnectionStatus()
        {
            if(LeftPms != null)
            {
                if(LeftPms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    leftStateIcon.Source = "p0511_icon.png";
                    leftStateIcon.IsVisible = true;
                    leftState.Text = AppResources.Connected;
                    leftIndicator.IsVisible = false;
                }
                else
                {
                    // The not-connected icon is assigned in both sub-cases, though it is hidden
                    // while searching, where the activity indicator shows instead.
                    leftStateIcon.Source = "p0513_icon.png";

                    if (LeftPms.IsConnect)
                    {
                        // Searching
                        leftStateIcon.IsVisible = false;
                        leftState.Text = AppResources.Searching;
                        leftIndicator.IsVisible = true;
                    }
                    else
                    {
                        leftStateIcon.IsVisible = true;
                        leftState.Text = AppResources.Disconnected;
                        leftIndicator.IsVisible = false;
                    }

                    IsSearch = true;
                }
            }

            // The right side follows the same rules as the left. Either side alone can set
            // IsSearch.
            if(RightPms != null)
            {
                if (RightPms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    rightStateIcon.Source = "p0511_icon.png";
                    rightStateIcon.IsVisible = true;
                    rightState.Text = AppResources.Connected;
                    rightIndicator.IsVisible = false;
                }
                else
                {
                    rightStateIcon.Source = "p0513_icon.png";

                    if (RightPms.IsConnect)
                    {
                        // Searching
                        rightStateIcon.IsVisible = false;
                        rightState.Text = AppResources.Searching;
                        rightIndicator.IsVisible = true;
                    }
                    else
                    {
                        rightStateIcon.IsVisible = true;
                        rightState.Text = AppResources.Disconnected;
                        rightIndicator.IsVisible = false;
                    }

                    IsSearch = true;
                }
            }
        }
    }
}
