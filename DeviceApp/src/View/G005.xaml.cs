/*
 * Scans over Bluetooth for either a cycle computer or a left or right pedalling monitor sensor,
 * lists what it finds, and connects to or pairs with the row the user taps. Appearing or resuming
 * puts the shared BLE connector into pairing mode, stops the sync watcher, subscribes to both
 * accessors' discovery and scan-timeout events and starts a scan; disappearing or sleeping stops
 * the scans, unsubscribes and hands control back to the connector. A tap sets IsConnecting, shows
 * a processing popup and starts the connect or pairing. The device's completion event then closes
 * the popup, stores the device in application properties for G003 and pops this modal page. In a
 * PMS_LR flow, a paired left sensor instead pushes a second instance of this page for the right
 * sensor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Model;
using DeviceApp.Model.Common;
using DeviceApp.Model.PMS;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel.Types;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Plugin.BLE.Abstractions.Exceptions;
using DeviceApp.Common;
using DeviceApp.Resource;
using CacheDataProvider;
using DeviceApp.Model.DataProvider;
using DeviceApp.Model.CycleComputer.Config.Device;
using CycleComputer = DeviceApp.Model.CycleComputer;
using ServiceProvider = DeviceApp.Model.ServiceProvider;

namespace DeviceApp.View
{
    /// <summary>
    /// Pairing(Bluetooth connection / disconnection) screen.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class G005 : ControlAppContentPage
    {
        
        /// <summary>
        /// Blocks a second tap while a connect or pairing is running, stops DoAppearing from
        /// starting a new scan and stops DoDisappearing from restarting the sync watcher. It is
        /// cleared by the connection-state handlers, by PairedPedallingMonitorSensor and in the
        /// finally block of ConnectedCycleComputer.
        /// </summary>
        private bool IsConnecting { get; set; }

        /// <summary>
        /// Binding context of the page: holds the observable rows shown in list and the
        /// activity-indicator flag. ListData is also what the discovery handlers check, by
        /// DeviceID, to skip devices already listed.
        /// </summary>
        private G005Data bundleData;

        /// <summary>
        /// Devices that passed the discovery filters, in the order they were found.
        /// </summary>
        private List<IBLEObject> searchedDeviceList;
        /// <summary>
        /// Kind of device this page instance handles; it selects the scan, the list header, the
        /// discovery filter and what happens on tap and after pairing.
        /// </summary>
        private DeviceType deviceType;

        /// <summary>
        /// Model the sensor list is locked to: discovered sensors of a different known model are
        /// hidden, and sensors reporting UNKNOWN are given this model.
        /// </summary>
        private PMS_MODEL pmsModel;
        /// <summary>
        /// Left sensor already paired on the previous page of a PMS_LR flow, or null. When it is
        /// set, the right sensor tapped here and this left sensor get each other's DeviceID as
        /// PairDeviceId before pairing.
        /// </summary>
        private PedallingMonitorSensor pairLSensor;

        /// <summary>
        /// The "connecting" popup pushed on tap; completion and failure handlers close it through
        /// PopupUtility.ClosePopup, which takes the field by ref.
        /// </summary>
        private PopupPage ProcessingPopup;
        /// <summary>
        /// Whether the tapped cycle computer already had a database record, deleted ones included,
        /// when the connect started. ConnectedCycleComputer reads it to decide whether to offer
        /// reflecting the stored settings onto the device.
        /// </summary>
        private bool RegisteredPrevCycomDB;

        /// <summary>
        /// Static, so it is shared by every instance of this page.
        /// </summary>
        public static G005TransitionSource TransitionSource { get; set; }

        public enum G005TransitionSource
        {
            G004,
            S001
        }

        /// <summary>
        /// Entry for the first page of a flow, with no previously paired left sensor.
        /// </summary>
        public G005(DeviceType type, PMS_MODEL model)
            : this(type, model, null)
        {

        }

        /// <summary>
        /// Builds an empty row list and enables pull to refresh; scanning starts later, in
        /// OnAppearing. The activity indicator runs from the start and is switched off only by a
        /// scan timeout.
        /// </summary>
        public G005(DeviceType type, PMS_MODEL model, PedallingMonitorSensor pairLSensor)
            : base()
        {
            InitializeComponent();

            list.IsPullToRefreshEnabled = true;
            // A pull hides the refresh spinner at once and relies on the activity indicator while
            // Reload restarts the scan.
            list.Refreshing += async (sender, e) =>
            {
                list.IsRefreshing = false;

                await Reload();

                return;
            };

            searchedDeviceList = new List<IBLEObject>();

            this.bundleData = new G005Data
            {
                ListData = new System.Collections.ObjectModel.ObservableCollection<DeviceListData>()
            };

            deviceType = type;
            pmsModel = model;
            this.pairLSensor = pairLSensor;

            bundleData.ActivityIndicatorIsRunning = true;
        }

        /// <summary>
        /// Inserts a Close item at the front of the toolbar. It sets the IsToG003 property to false
        /// and pops this modal page.
        /// </summary>
        public void AddCloseButton()
        {
            ToolbarItem toolbarClose = new ToolbarItem
            {
                Text = AppResources.Close,
                Priority = 1
            };
            toolbarClose.Clicked += async (s, e) =>
            {
                Application.Current.Properties[PropertiesKey.IsToG003] = false;

                await NavigationU.SafePopModalAsync(Navigation, typeof(G005));

                return;
            };
            ToolbarItems.Insert(0, toolbarClose);
        }

        /// <summary>
        /// Shows the activity indicator again and restarts the scan for the current device type.
        /// Rows already listed stay, and rediscovered devices are skipped by the DeviceID checks in
        /// the discovery handlers.
        /// </summary>
        private async Task Reload()
        {
            bundleData.ActivityIndicatorIsRunning = true;

            await ChosenDeviceAsync();
        }

        /// <summary>
        /// For a cycle computer, a tap stops the scan and the sync watcher, subscribes to
        /// ConnectedEvent and connects. For a sensor, a sensor that already has a pairPMS is
        /// refused; otherwise the scan stops and pairing starts. Both paths set IsConnecting before
        /// the first await, so a second tap during the popup push returns early. Other device types
        /// and non-DeviceListData items do nothing.
        /// </summary>
        private async void List_ItemTappedAsync(object sender, ItemTappedEventArgs e)
        {
            DeviceListData tappedData = e.Item as DeviceListData;

            if (tappedData != null)
            {
                IBLEObject target = tappedData.BleObjet;

                switch (deviceType)
                {
                    case DeviceType.CycleComputer:
                        {
                            //duplicate transition prevention
                            if (IsConnecting)
                            {
                                return;
                            }
                            IsConnecting = true;

                            ProcessingPopup = new ProcessingPopup(AppResources.G005ConnectingCycleComputer);
                            await PopupNavigation.Instance.PushAsync(ProcessingPopup);

                            try
                            {
                                // A timeout while stopping the scan is only logged, so the
                                // connection attempt still goes ahead.
                                await App.GetCycleComputerAccessor().StopSearch();
                            }
                            catch (TimeoutException exception)
                            {
                                Logger.LogException(exception);
                            }

                            // syncWatcher stop
                            App.GetSyncWatcher().Stop();

                            // Bluetooth connect
                            CycleComputer.CycleComputer cc = (CycleComputer.CycleComputer)target;

                            // Subscribed before ConnectAsync so the completion cannot be missed;
                            // ConnectedCycleComputer removes this handler as its first step.
                            cc.ConnectedEvent += ConnectedCycleComputer;
                            cc.Value.IsConnect = true;
                            // Captured before ConnectAsync, so it reflects the database as it was
                            // before this connection.
                            RegisteredPrevCycomDB = App.GetCycleComputerAccessor().
                                GetRegisteredCycleComputerIncludeDeleted(cc.Value.DeviceID) != null;
                            await cc.ConnectAsync();

                            break;
                        }
                    case DeviceType.PMS_L:
                    case DeviceType.PMS_LR:
                    case DeviceType.PMS_R:
                        {
                            PedallingMonitorSensor pms = (PedallingMonitorSensor)target;
                            // Sensors already tied to another sensor, drawn dark gray in the list,
                            // are refused before IsConnecting is set, so the user can still tap
                            // another row.
                            if (pms.pairPMS != null)
                            {
                                await DisplayAlert("", AppResources.G005PairPMSError, AppResources.OK);
                                return;
                            }

                            //duplicate transition prevention
                            if (IsConnecting)
                            {
                                return;
                            }
                            IsConnecting = true;
                            var message = AppResources.G005ConnectingPMS;
                            if (pms.PMSModel == PMS_MODEL.PW530)
                            {
                                message = AppResources.G005ConnectingPW530;
                            }
                            ProcessingPopup = new ProcessingPopup(message);
                            await PopupNavigation.Instance.PushAsync(ProcessingPopup);

                            try
                            {
                                await App.GetPedallingMonitorSensorAccessor().StopSearchAsync(deviceType == DeviceType.PMS_L ? SENSOR_TYPE.PMS_L : SENSOR_TYPE.PMS_R);
                            }
                            catch (TimeoutException exception)
                            {
                                Logger.LogException(exception);
                            }

                            // Second step of a PMS_LR flow: both sensors record each other's
                            // DeviceID before the right one is paired.
                            if (pairLSensor != null)
                            {
                                pms.PairDeviceId = pairLSensor?.DeviceID;
                                pairLSensor.PairDeviceId = pms.DeviceID;
                            }

                            // PairedPedallingMonitorSensor removes this subscription when it runs,
                            // whether pairing succeeded or failed.
                            pms.PairedEvent += PairedPedallingMonitorSensor;
                            await pms.PairingAsync();

                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            return;
        }

        /// <summary>
        /// Because the override is async void, the platform does not wait for DoAppearing to
        /// finish.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await DoAppearing();
        }

        /// <summary>
        /// Setup shared by OnAppearing and OnResume. The list is cleared and rebound on each call,
        /// so a page that appears again starts empty and the scan refills it. The scan starts only
        /// when no connect or pairing is running, so returning to the page in the middle of a
        /// connection does not restart scanning.
        /// </summary>
        private async Task DoAppearing()
        {
            App.GetBLEConnector().SetProcessing(BLEConnector.PROCESSING_TYPE.PAIRING);
            await App.GetBLEConnector().CancelConnect(true);

            App.GetSyncWatcher().Stop();

            // Both accessors are subscribed whatever deviceType is; the handlers' own checks
            // decide which devices are listed.
            App.GetCycleComputerAccessor().DiscoveredEvent += DiscoveredCycleComputer;
            App.GetCycleComputerAccessor().ScanTimeoutElapsed += OnScanTimeoutElapsed;

            App.GetPedallingMonitorSensorAccessor().DiscoveredEvent += DiscoveredPedallingMonitorSensorAccessor;
            App.GetPedallingMonitorSensorAccessor().ScanTimeoutElapsed += OnScanTimeoutElapsed;

            if (deviceType == DeviceType.CycleComputer)
            {
                list.Header = string.Format(AppResources.G005ListHeader, deviceType.ToText());
            }
            else
            {
                // Sensor pages show the locked model's name for the right side when deviceType is
                // PMS_R, and for the left side for PMS_L and PMS_LR.
                list.Header = string.Format(AppResources.G005ListHeader, pmsModel.ToModelName(deviceType == DeviceType.PMS_R ? SENSOR_TYPE.PMS_R : SENSOR_TYPE.PMS_L));
            }

            bundleData.ListData.Clear();
            BindingContext = bundleData;

            if (IsConnecting is false)
            {
                // Start searching BLE devices.
                await ChosenDeviceAsync();
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            await DoDisappearing();
        }

        /// <summary>
        /// Teardown shared by OnDisappearing and OnSleep. It stops both scans whatever deviceType
        /// is, logging only timeouts, removes every handler added in DoAppearing, leaves pairing
        /// mode and asks the BLE connector to connect to its current Target.
        /// </summary>
        private async Task DoDisappearing()
        {
            try
            {
                await App.GetCycleComputerAccessor().StopSearch();
                await App.GetPedallingMonitorSensorAccessor().StopSearchAsync(deviceType == DeviceType.PMS_L ? SENSOR_TYPE.PMS_L : SENSOR_TYPE.PMS_R);
            }
            catch (TimeoutException exception)
            {
                Logger.LogException(exception);
            }

            // While a connect is running the watcher stays stopped; ConnectedCycleComputer starts
            // it itself after a successful connection.
            if (IsConnecting is false)
            {
                App.GetSyncWatcher().Start();
            }

            App.GetCycleComputerAccessor().DiscoveredEvent -= DiscoveredCycleComputer;
            App.GetCycleComputerAccessor().ScanTimeoutElapsed -= OnScanTimeoutElapsed;

            App.GetPedallingMonitorSensorAccessor().DiscoveredEvent -= DiscoveredPedallingMonitorSensorAccessor;
            App.GetPedallingMonitorSensorAccessor().ScanTimeoutElapsed -= OnScanTimeoutElapsed;

            App.GetBLEConnector().UnsetProcessing(BLEConnector.PROCESSING_TYPE.PAIRING);
            App.GetBLEConnector().Connect(App.GetBLEConnector().Target);
            return;
        }

        /// <summary>
        /// Resuming the app runs the same setup as appearing, and sleeping runs the same teardown
        /// as disappearing.
        /// </summary>
        public async override void OnResume()
        {
            base.OnResume();
            await DoAppearing();
        }

        public async override void OnSleep()
        {
            base.OnSleep();
            await DoDisappearing();
        }

        /// <summary>
        /// PMS_LR searches for left sensors first; the right sensor is searched on the page pushed
        /// after the left one pairs.
        /// </summary>
        private async Task ChosenDeviceAsync()
        {
            switch (deviceType)
            {
                case DeviceType.CycleComputer:
                    {
                        await ChosenCycleComputerAsync();                        
                        break;
                    }
                case DeviceType.PMS_L:
                case DeviceType.PMS_LR:
                    {
                        await ChosenPedallingMonitorSensorAsync(SENSOR_TYPE.PMS_L);
                        break;
                    }
                case DeviceType.PMS_R:
                    {
                        await ChosenPedallingMonitorSensorAsync(SENSOR_TYPE.PMS_R);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Restarts the cycle computer scan by stopping any running scan first. A
        /// DeviceDiscoverException from StartSearch is handled as Bluetooth being off: the user
        /// gets an alert, and on Android IBluetoothValidator.Validate is called through
        /// DependencyService. Timeouts from either call are only logged.
        /// </summary>
        private async Task ChosenCycleComputerAsync()
        {
            try
            {
                await App.GetCycleComputerAccessor().StopSearch();

                try
                {
                    DebugModeUtility.WriteDLog("Start BLE scanning.");
                    await App.GetCycleComputerAccessor().StartSearch();
                }
                catch (DeviceDiscoverException)
                {
                    await DisplayAlert(
                        "",
                        AppResources.BluetoothDisableMessage,
                        AppResources.OK);
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        DependencyService.Get<IBluetoothValidator>().Validate();
                    }
                }
            }
            catch (TimeoutException exception)
            {
                Logger.LogException(exception);
            }
        }

        /// <summary>
        /// Same stop-then-start pattern and error handling as ChosenCycleComputerAsync, applied to
        /// the given sensor side.
        /// </summary>
        private async Task ChosenPedallingMonitorSensorAsync(SENSOR_TYPE sensorType)
        {
            try
            {
                await App.GetPedallingMonitorSensorAccessor().StopSearchAsync(sensorType);

                try
                {
                    DebugModeUtility.WriteDLog("Start BLE scanning.");
                    await App.GetPedallingMonitorSensorAccessor().StartSearchAsync(sensorType);
                }
                catch (DeviceDiscoverException)
                {
                    await DisplayAlert(
                        "",
                        AppResources.BluetoothDisableMessage,
                        AppResources.OK);
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        DependencyService.Get<IBluetoothValidator>().Validate();
                    }
                }
            }
            catch (TimeoutException exception)
            {
                Logger.LogException(exception);
            }
        }

        /// <summary>
        /// Change the display state of the list corresponding to the device that issued the event.
        /// </summary>
        /// <param name="sender">Event publisher</param>
        /// <param name="e">Device information</param>
        public void ChageConnectionStateCycleComputer(object sender, CycleComputer.CycleComputerEventArgs e)
        {
            // Cycle computer rows are matched by DeviceIDWithHeader, the value
            // DiscoveredCycleComputer stores as the row's DeviceID.
            DeviceListData updated =
                bundleData.ListData.FirstOrDefault(data => data.DeviceID == e.Cycom.DeviceIDWithHeader);
            if (updated != null)
            {
                updated.UpdateStatus();
            }

            // Any state change during a connect clears IsConnecting. On an error it also closes
            // the popup and alerts on the main thread; on success ConnectedCycleComputer does the
            // rest.
            if (IsConnecting)
            {
                IsConnecting = false;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (e.Error != ERROR.SUCCESS)
                    {
                        PopupUtility.ClosePopup(ref ProcessingPopup);
                        await DisplayAlert("", AppResources.G005DialogConnectionFailed, AppResources.OK);
                        return;
                    }
                });
            }
            return;
        }
        public void ChageConnectionStatePMS(object sender, PedallingMonitorSensorEventArgs e)
        {
            // Sensor rows are matched by plain DeviceID, as stored in
            // DiscoveredPedallingMonitorSensorAccessor.
            DeviceListData updated = bundleData.ListData.FirstOrDefault(data => data.DeviceID == e.PMS.DeviceID);
            
            // 更新対象を見つけ次第、更新する
            if (updated != null)
            {
                updated.UpdateStatus();
            }
            
            // No alert is shown here; pairing failures are reported by
            // PairedPedallingMonitorSensor.
            if (IsConnecting is true)
            {
                IsConnecting = false;
            }
            return;
        }

        /// <summary>
        /// Lists a newly found cycle computer unless a row with the same DeviceIDWithHeader already
        /// exists, and subscribes to its state changes so the row can refresh.
        /// </summary>
        public void DiscoveredCycleComputer(object sender, CycleComputer.CycleComputerEventArgs e)
        {
            CycleComputer.CycleComputer cc = e.Cycom;

            if (bundleData.ListData.Any(device => device.DeviceID == cc.DeviceIDWithHeader))
            {
                return;
            }

            searchedDeviceList.Add(cc);

            cc.ChangeConnectionStateEvent += ChageConnectionStateCycleComputer;

            var cycle = new DeviceListData(e.Cycom)
            {
                Type = DeviceType.CycleComputer,
                Model = AppResources.SGX_CA600,
                DeviceID = cc.DeviceIDWithHeader
            };
            bundleData.ListData.Add(cycle);
        }

        /// <summary>
        /// Filters discovered sensors before listing them. On a PMS_L or PMS_LR page a sensor whose
        /// SensorType is PMS_R returns at the first check; on a PMS_R page a PMS_L sensor returns
        /// at the second; on a CycleComputer page neither check returns. A sensor of a known model
        /// other than pmsModel is then dropped, and duplicates by DeviceID are skipped.
        /// </summary>
        public void DiscoveredPedallingMonitorSensorAccessor(object sender, PedallingMonitorSensorEventArgs e)
        {
            if (e.PMS.SensorType != SENSOR_TYPE.PMS_L)
            {
                if (deviceType == DeviceType.PMS_L || deviceType == DeviceType.PMS_LR)
                {
                    return;
                }
            }

            if (e.PMS.SensorType != SENSOR_TYPE.PMS_R)
            {
                if (deviceType == DeviceType.PMS_R)
                {
                    return;
                }
            }

            //不明な機種はフィルタリングしない
            if ((e.PMS.PMSModel != PMS_MODEL.UNKNOWN) && (e.PMS.PMSModel != pmsModel))
            {
                return;
            }

            //不明な機種名はロックした方にする
            if (e.PMS.PMSModel == PMS_MODEL.UNKNOWN)
            {
                // Written to the event's sensor object before the duplicate check, so an
                // already-listed sensor reporting UNKNOWN is also given the locked model.
                e.PMS.PMSModel = pmsModel;
            }

            if (bundleData.ListData.Any(device => device.DeviceID == e.PMS.DeviceID))
            {
                return;
            }

            PedallingMonitorSensor pms = e.PMS;

            pms.ChangeConnectionStateEvent += ChageConnectionStatePMS;

            searchedDeviceList.Add(pms);

            // The row's Type follows the sensor's own side, not the page's deviceType. Sensors
            // that already have a pairPMS are drawn dark gray, matching the refusal on tap.
            var listdata = new DeviceListData(e.PMS)
            {
                Type = pms.SensorType == SENSOR_TYPE.PMS_L ? DeviceType.PMS_L : DeviceType.PMS_R,
                Model = pms.PMSModel.ToModelName(pms.SensorType),
                DeviceID = pms.DeviceID,
                BackgroundColor = e.PMS.pairPMS == null ? Color.White : Color.DarkGray
            };
            bundleData.ListData.Add(listdata);
        }

        /// <summary>
        /// Runs once per connect, since it unsubscribes itself first; all UI work then runs on the
        /// main thread. On failure it logs a hint for SERVICE_NOT_FOUND and lets
        /// App.ShowMessageForEachErrorAsync handle the error, falling back to a generic alert when
        /// that returns false. On success it registers two cooperation configs, then either
        /// reflects the stored settings onto the device or reads and syncs from it, records the
        /// device for G003 and pops the page. The finally block clears IsConnecting on every path.
        /// </summary>
        public void ConnectedCycleComputer(object sender, CycleComputer.CycleComputerEventArgs e)
        {
            e.Cycom.ConnectedEvent -= ConnectedCycleComputer;
            
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    PopupUtility.ClosePopup(ref ProcessingPopup);

                    if (e.Error != ERROR.SUCCESS)
                    {
                        // サービスの見つけられなかった場合は特定のBLE-IFの不具合の可能性がある
                        if (e.Error == ERROR.SERVICE_NOT_FOUND)
                        {
                            DebugModeUtility.WriteDLog("Incorrect BLE-IF : Failed to connect cycom");
                        }

                        // 各エラーに対して必要な処理をし、処理を完了したかを確認
                        // 例：現在と異なる言語のデバイスだった場合の言語インストールの処理
                        if (await App.ShowMessageForEachErrorAsync(e.Error))
                        {
                            // 処理がある場合
                            return;
                        }

                        await DisplayAlert("", AppResources.G005DialogConnectionFailed, AppResources.OK);
                        return;
                    }

                    // syncWatcher stop
                    App.GetSyncWatcher().Stop();

                    // Once connected, state changes from this device no longer refresh its row.
                    e.Cycom.ChangeConnectionStateEvent -= ChageConnectionStateCycleComputer;

                    // Initialize setting values
                    ServiceProvider.CooporationServiceConfig cooperationServiceConfig =
                        App.GetServiceProviderAccessor().GetConfig();
                    TrainingPeaksConfig configTrainingPeak = e.Cycom.CreateTrainingPeaksConfig();
                    configTrainingPeak.Value.TrainingMenu = cooperationServiceConfig.TrainingMenu;
                    configTrainingPeak.RegisterConfig();
                    RideWIthGPSConfig configRideWithGPS = e.Cycom.CreateRideWIthGPSConfig();
                    configRideWithGPS.Value.Route = cooperationServiceConfig.Route;
                    configRideWithGPS.RegisterConfig();

                    bool syncWithDBData = false;
                    // Get connected cycle computer data from DB
                    CycleComputer.CycleComputer registeredCycom =
                        App.GetCycleComputerAccessor().GetRegisteredCycleComputerIncludeDeleted(e.Cycom.DeviceID);
                    // The choice is offered only when a record existed before connecting: OK
                    // returns true and selects reflecting the stored settings onto the device,
                    // while Cancel keeps syncWithDBData false. registeredCycom is used only when
                    // this flag is true.
                    if (RegisteredPrevCycomDB)
                    {
                        DATE_TYPE dateType = registeredCycom.CreateSystemConfig3().Value.DateType;
                        string messageOverwrite =
                            AppResources.WizardConnected + "\n" +
                            string.Format(AppResources.WizardExistSettings, e.Cycom.DeviceIDWithHeader) + "\n";
                        // LatestConnectionDateTime is wrapped in a DateTimeOffset, turned into
                        // local time and formatted with the stored device's date type.
                        messageOverwrite +=
                            AppResources.C019LastestUpdatedDate + " " +
                            dateType.ToDateString(new DateTimeOffset(registeredCycom.Value.LatestConnectionDateTime).LocalDateTime) + 
                            "\n\n";
                        messageOverwrite +=
                            string.Format(AppResources.WizardWhetherToReflect, e.Cycom.DeviceIDWithHeader) +
                            string.Format(AppResources.WizardWillDelete, e.Cycom.DeviceIDWithHeader);

                        syncWithDBData = await DisplayAlert(string.Empty, messageOverwrite, AppResources.OK, AppResources.Cancel);
                    }

                    // Exceptions from either branch are logged and the flow still goes on to G003,
                    // so the popup is always closed.
                    PopupPage popup;
                    if (syncWithDBData)
                    {
                        popup = new ProcessingPopup(AppResources.SettingPopup);
                        await PopupNavigation.Instance.PushAsync(popup);
                        try
                        {
                            await e.Cycom.ReflectDBDataToCycom(registeredCycom);
                        }
                        catch (Exception exception)
                        {
                            Logger.LogException(exception);
                        }
                        PopupUtility.ClosePopup(ref popup);
                    }
                    else
                    {
                        popup = new ProcessingPopup(AppResources.G005AcquiringDataCycleComputer);
                        await PopupNavigation.Instance.PushAsync(popup);
                        try
                        {
                            await e.Cycom.ReadDeviceStatusAsync();
                            await e.Cycom.SyncWithCycleComputerAsync();
                        }
                        catch (Exception exception)
                        {
                            Logger.LogException(exception);
                        }
                        PopupUtility.ClosePopup(ref popup);
                    }

                    // Static fields on G003 carry the source, device kind, BleID and the sync
                    // choice. The device is saved under UpdateTargetCycleComputer before the sync
                    // watcher restarts and the page is popped.
                    G003.TransitionSource = G003.G003TransitionSource.G005;
                    G003.TransitionSourceDeviceKind = G003.G003TransitionSourceDeviceKind.CycleComputer;
                    G003.TransitionSourceDeviceId = e.Cycom.BleID;

                    G003.ForceToSyncWithControlDBData = syncWithDBData;
                    Application.Current.Properties[PropertiesKey.UpdateTargetCycleComputer] = e.Cycom;
                    await Application.Current.SavePropertiesAsync();

                    // syncWatcher start
                    App.GetSyncWatcher().Start();

                    //G003へ遷移
                    await NavigationU.SafePopModalAsync(Navigation, typeof(G005));
                }
                finally
                {
                    IsConnecting = false;
                }
            });
        }

        /// <summary>
        /// Clears IsConnecting at once, before the main-thread work, and removes both handlers from
        /// this sensor. On failure it stops both scans and alerts, leaving the page open; a new
        /// scan needs pull to refresh or appearing again. On success, an UNKNOWN model is replaced
        /// by pmsModel. PMS_L and PMS_R pages hand the sensor to G003 and pop; a PMS_LR page moves
        /// on to the right sensor.
        /// </summary>
        public void PairedPedallingMonitorSensor(object sender, PedallingMonitorSensorEventArgs e)
        {
            IsConnecting = false;

            Device.BeginInvokeOnMainThread(async () =>
            {
                PopupUtility.ClosePopup(ref ProcessingPopup);

                e.PMS.PairedEvent -= PairedPedallingMonitorSensor;
                e.PMS.ChangeConnectionStateEvent -= ChageConnectionStatePMS;

                if (e.Error != ERROR.SUCCESS)
                {
                    try
                    {
                        await App.GetCycleComputerAccessor().StopSearch();
                        await App.GetPedallingMonitorSensorAccessor().StopSearchAsync(deviceType == DeviceType.PMS_L ? SENSOR_TYPE.PMS_L : SENSOR_TYPE.PMS_R);
                    }
                    catch (TimeoutException exception)
                    {
                        Logger.LogException(exception);
                    }

                    await DisplayAlert("", AppResources.G005DialogConnectionFailed, AppResources.OK);
                    return;
                }

                if (e.PMS.PMSModel == PMS_MODEL.UNKNOWN)
                {
                    e.PMS.PMSModel = pmsModel;

                    // The cached record for this DeviceID is updated and registered again, so the
                    // model chosen on this page is stored with it.
                    var pms = DataProviderAccessor.GetCacheDataProvider().GetPMS(e.PMS.DeviceID);
                    pms.PMSModel = pmsModel;
                    DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppPMS(pms);
                }

                switch (deviceType)
                {
                    case DeviceType.PMS_L:
                    case DeviceType.PMS_R:
                        {
                            G003.TransitionSource = G003.G003TransitionSource.G005;
                            G003.TransitionSourceDeviceKind = G003.G003TransitionSourceDeviceKind.PedallingMonitorSensor;
                            G003.TransitionSourceDeviceId = e.PMS.BleID;
                            
                            // Sensors never take the database-overwrite path that the cycle
                            // computer flow can choose.
                            G003.ForceToSyncWithControlDBData = false;
                            Application.Current.Properties[PropertiesKey.UpdateTargetPMS] = e.PMS;
                            await Application.Current.SavePropertiesAsync();

                            //G003へ遷移
                            await NavigationU.SafePopModalAsync(Navigation, typeof(G005));
                            break;
                        }
                    case DeviceType.PMS_LR:
                        {
                            // The new page searches for PMS_R sensors of this sensor's model and
                            // receives this sensor as pairLSensor. The entry just below the pushed
                            // page is then removed from the stack, so going back skips this
                            // left-sensor page.
                            await NavigationU.SafePushSelfAsync(Navigation, new G005(DeviceType.PMS_R, e.PMS.PMSModel, e.PMS));

                            // 一つ前のG005.xamlを非表示
                            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                            break;
                        }
                    default:
                        break;

                }
            });

            return;
        }

        /// <summary>
        /// A scan timeout from either accessor only stops the activity indicator. The found rows
        /// stay, and pull to refresh starts a new scan.
        /// </summary>
        private async void OnScanTimeoutElapsed(object sender, EventArgs e)
        {
            DebugModeUtility.WriteDLog("BLE scanning timeout elapsed.");
            bundleData.ActivityIndicatorIsRunning = false;
        }
    }
}
