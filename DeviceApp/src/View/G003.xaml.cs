/*
 * Builds and keeps current the device list screen, one row per registered cycle computer and one
 * row per PMS sensor or left/right PMS pair, and after each appearance it may offer the setup
 * wizard or a firmware update. OnAppearing rebuilds ListData from the sorted registered BLE
 * objects and subscribes the row handlers to each device's events. The handlers then update the
 * matching rows in place. Static transition properties tell OnAppearing which screen and device
 * led here, and StartWizard and NotificationFirmwareUpdate reset them once they have acted.
 * CheckFirmwareUpdateAsync walks the bleObjects list saved by the last appearance and opens at
 * most one update screen per call.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.Log;
using DeviceApp.Model.PMS;
using DeviceApp.Resource;
using DeviceApp.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Clipboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Model.Common;

using PedallingMonitorSensor = DeviceApp.Model.PMS.PedallingMonitorSensor;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class G003 : ControlAppContentPage
    {
        /// <summary>
        /// Shared by all instances and read in OnAppearing: G005 leads to StartWizard, and G002 or
        /// G005 leads to the firmware notice. StartWizard and NotificationFirmwareUpdate set it
        /// back to NONE.
        /// </summary>
        public static G003TransitionSource TransitionSource { get; set; }
        /// <summary>
        /// When non-empty, CheckFirmwareUpdateAsync only offers updates for the object whose BleID
        /// equals it. NotificationFirmwareUpdate clears it to "" afterwards.
        /// </summary>
        public static string TransitionSourceDeviceId { get; set; }
        /// <summary>
        /// Chooses the cycle computer or PMS path in StartWizard, and together with the maintenance
        /// check it decides whether the wizard and firmware notice are skipped.
        /// </summary>
        public static G003TransitionSourceDeviceKind TransitionSourceDeviceKind { get; set; }

        /// <summary>
        /// Bound rows of the list. They are cleared and rebuilt on each appearance, and the
        /// connection and log handlers change existing rows in place instead of replacing them.
        /// </summary>
        public ObservableCollection<DeviceListData> ListData { get; } = new ObservableCollection<DeviceListData>();

        /// <summary>
        /// Registered BLE objects in display order from the last appearance.
        /// CheckFirmwareUpdateAsync iterates over this same list.
        /// </summary>
        private List<IBLEObject> bleObjects = new List<IBLEObject>();

        /// <summary>
        /// When true and the source kind is a cycle computer, StartWizard starts configuration
        /// without asking and opens C025. It is reset to false after that attempt, whatever the
        /// result.
        /// </summary>
        public static bool ForceToSyncWithControlDBData { get; set; } = false;

        /// <summary>
        /// Becomes true after the first appearance, so the terms and conditions check runs once per
        /// page instance.
        /// </summary>
        bool IsAppearing { get; set; } = false;

        /// <summary>
        /// Number of pages on the navigation stack, recorded on each appearance.
        /// </summary>
        int NaviStackCount { get; set; } = 0;

        /// <summary>
        /// Read by StartWizard right after awaiting StartConfigAsync to choose between starting the
        /// wizard and showing the setting-failure alert.
        /// </summary>
        private bool ConfigResult { get; set; }

        public G003()
        {
            // The static config status event holds a reference to this page once the handler is
            // attached.
            InitializeComponent();
            CycleComputerAccessor.ConnfigStatus -= OnConfigStatus;
            CycleComputerAccessor.ConnfigStatus += OnConfigStatus;
            // XAML bindings resolve against the row collection itself, not against the page.
            this.BindingContext = ListData;
            // OnAppearing repeats this call on every appearance.
            App.GetSyncWatcher().SetNavigation(Navigation);
        }

        public void ChageConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
        {
            // Cycle computer rows store DeviceIDWithHeader as DeviceID, so the event is matched on
            // that form of the ID.
            var item = ListData.FirstOrDefault(x => x.DeviceID == e.Cycom.DeviceIDWithHeader);
            if (item != null)
            {
                // Row properties drive bound UI, so the changes are made on the main thread.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    item.UpdateStatus();
                    // A unit that is no longer connected cannot still be downloading, so the
                    // spinner flag is cleared.
                    if (item.DeviceStatus != DEVICE_STATUS.CONNECTED)
                    {
                        item.IsDownloading = false;
                    }

                    var updateVersion = e.Cycom.CreateFirmwareUpdateConfig().GetUpdateFirmwareVersion();
                    // An empty version string means no update. For example, "" gives false and the
                    // label is cleared, while any non-empty version gives the update-available
                    // label.
                    item.HasFirmwareUpdate = !updateVersion.Length.Equals(0);
                    item.FirmwareUpdateMaintenance = item.HasFirmwareUpdate ? AppResources.FirmwareUpdateAvailable : string.Empty;
                });
            }
        }

        /// <summary>
        /// 各PMSの接続状態変更イベントハンドラ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        public void ChageConnectionStatePMS(object sender, PedallingMonitorSensorEventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // A sensor is first looked up as the primary sensor of a row. Only if no row
                // matches is it looked up as the second sensor of a merged pair row.
                var item = ListData.FirstOrDefault(x => x.DeviceID == e.PMS.DeviceID);
                if (item != null)
                {
                    item.UpdateStatus();

                    var updateVersion = e.PMS.GetUpdateFirmwareVersion();
                    item.HasFirmwareUpdate = !updateVersion.Length.Equals(0);

                    MaintenanceInfo maintenanceInfo = e.PMS.GetMaintenanceInfo();
                    // Equivalent to "message present or sensor in DFU". For example, a null
                    // MaintenanceInfo on a sensor in DFU still gives true.
                    item.HasMaintenanceInformation = !(string.IsNullOrEmpty(maintenanceInfo?.Message) && !this.IsDFU(e.PMS));
                    item.FirmwareUpdateMaintenance = GetFirmwareAndMaintenanceInfo(e.PMS);
                    // A failed-update status replaces the model name with the firmware-error text.
                    item.Model = item.FirmwareUpdateMaintenance == AppResources.FailedUpdatePMS ? AppResources.FirmwareError : e.PMS.PMSModel.ToModelName(e.PMS.SensorType);
                    // Mirrors the PW530 battery-only rule used when the list is built, so
                    // events and first display agree.
                    if (e.PMS.PMSModel == PMS_MODEL.PW530 && item.FirmwareUpdateMaintenance == AppResources.MaintenanceInformation
                        && !maintenanceInfo.Message.Contains(AppResources.S007MessageBattery))
                    {
                        item.HasMaintenanceInformation = false;
                        item.FirmwareUpdateMaintenance = string.Empty;
                    }

                    item.SetDeviceIcon();
                }
                else
                {
                    // Second sensor of a merged left/right row. It takes its state directly from
                    // the event, and its maintenance flag ignores DFU.
                    item = ListData.FirstOrDefault(x => x.DeviceID2 == e.PMS.DeviceID);
                    if (item != null)
                    {
                        item.DeviceStatus2 = e.State;

                        var updateVersion = e.PMS.GetUpdateFirmwareVersion();
                        item.HasFirmwareUpdate2 = !updateVersion.Length.Equals(0);

                        MaintenanceInfo maintenanceInfo = e.PMS.GetMaintenanceInfo();
                        item.HasMaintenanceInformation2 = !string.IsNullOrEmpty(maintenanceInfo?.Message);
                        item.FirmwareUpdateMaintenance2 = GetFirmwareAndMaintenanceInfo(e.PMS);
                        item.Model2 = item.FirmwareUpdateMaintenance2 == AppResources.FailedUpdatePMS ? AppResources.FirmwareError : e.PMS.PMSModel.ToModelName(e.PMS.SensorType);
                        item.SetDeviceIcon();
                    }
                }
            });
        }

        public void OnChangedLogState(object sender, DownUpStateChangedEventArgs e)
        {
            // Rows store the unprefixed ID in DeviceIDPlain, and log events carry that form.
            var item = this.ListData.FirstOrDefault(x => x.DeviceIDPlain == e.Log.DeviceID);
            if (item == null)
            {
                return;
            }

            // One handler serves both the per-unit download event and the shared upload event. The
            // flag tells it which row property to set.
            if (e.IsDownload)
            {
                item.IsDownloading = e.InProgress;
            }
            else
            {
                item.IsUploading = e.InProgress;
            }
        }

        private async Task CheckFirmwareUpdateAsync()
        {
            // Holds pair IDs that were already offered together with their partner, so the
            // partner's own entry is not offered a second time.
            var processedList = new List<string>(); //ペアのPMSが兄に処理されているか確認する
            for (var i = 0; i < this.bleObjects.Count; i++)
            {
                var bleObject = this.bleObjects[i];
                if (bleObject.Type == BLE_OBJECT_TYPE.CYCLE_COMPUTER)
                {
                    var cc = bleObject as CycleComputer;
                    // A cycle computer is skipped when another device was named as the source,
                    // when it has no update version, or when the user cancels the prompt. The
                    // prompt appears only if the first two checks pass.
                    if ((!string.IsNullOrEmpty(TransitionSourceDeviceId) && !TransitionSourceDeviceId.Equals(cc.BleID)) ||
                        cc.CreateFirmwareUpdateConfig().GetUpdateFirmwareVersion().Length.Equals(0) ||
                        !await DisplayAlert(string.Empty, string.Format(AppResources.G003FirmwareUpdatePopupMsg, cc.DeviceIDWithHeader), AppResources.OK, AppResources.Cancel))
                    {
                        continue;
                    }

                    // The same unit is stored under both the update and configuration keys before
                    // C016 opens. The break ends the walk, so only one update screen is shown per
                    // call.
                    Application.Current.Properties[PropertiesKey.UpdateTargetCycleComputer] =
                    Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] = cc;
                    await Application.Current.SavePropertiesAsync();
                        await NavigationU.SafePushModalAsync(Navigation, new C016());// C016(ファームウェアアップデートのトップ画面)へ
                    break;
                }

                // Every object that is not a cycle computer is handled as a PMS here.
                var pms = bleObject as PedallingMonitorSensor;
                if (!processedList.Contains(pms.DeviceID))
                {
                    if (!string.IsNullOrEmpty(TransitionSourceDeviceId) && !TransitionSourceDeviceId.Equals(pms.BleID))
                    {
                        continue;
                    }

                    var argPms = new List<PedallingMonitorSensor> { pms };
                    var updateVersion = pms.GetUpdateFirmwareVersion();
                    var pairUpdateVersion = string.Empty;
                    // With a pair, the partner's update version is read and the partner joins the
                    // list handed to the update screen.
                    if (!string.IsNullOrEmpty(pms.PairDeviceId))
                    {
                        pairUpdateVersion = pms.pairPMS.GetUpdateFirmwareVersion();
                        argPms.Add(pms.pairPMS);
                    }

                    if (!updateVersion.Length.Equals(0))
                    {
                        string deviceIdList = string.Empty;

                        // Both sensors need an update. The partner is marked processed, and both
                        // IDs are shown with sensor types in descending order, for example "R-ID,
                        // L-ID" if PMS_R sorts above PMS_L.
                        if (!string.Equals(pairUpdateVersion, string.Empty))
                        {
                            processedList.Add(pms.PairDeviceId);

                            deviceIdList = string.Join(", ", argPms.OrderByDescending(x => x.SensorType).Select(x => x.DeviceID));
                        }
                        else
                        {
                            deviceIdList = pms.DeviceID;
                        }

                        if (!await DisplayAlert(string.Empty, string.Format(AppResources.G003FirmwareUpdatePopupMsg, deviceIdList), AppResources.OK, AppResources.Cancel))
                        {
                            continue;
                        }

                        // The sensor list, not a cycle computer, is stored under the
                        // UpdateTargetCycleComputer key.
                        Application.Current.Properties[PropertiesKey.UpdateTargetCycleComputer] = argPms;
                        await Application.Current.SavePropertiesAsync();
                        await NavigationU.SafePushModalAsync(Navigation, new S004PMSFirmwareUpdate(pms, false)); //S004(PMSアップデート)へ
                        break;
                    }
                    // Only the partner needs an update. The prompt names just the partner, but
                    // both sensors are still passed on, and the primary sensor opens the screen.
                    if (!string.Equals(pairUpdateVersion, string.Empty))
                    {
                        if (!await DisplayAlert(string.Empty, string.Format(AppResources.G003FirmwareUpdatePopupMsg, pms.pairPMS.DeviceID), AppResources.OK, AppResources.Cancel))
                        {
                            continue;
                        }
                        Application.Current.Properties[PropertiesKey.UpdateTargetCycleComputer] = argPms;
                        await Application.Current.SavePropertiesAsync();
                        await NavigationU.SafePushModalAsync(Navigation, new S004PMSFirmwareUpdate(pms, false)); //S004(PMSアップデート)へ
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs only the base appearing logic, with no list rebuild, dialogs or wizard.
        /// </summary>
        public void FakeOnAppearing()
        {
            base.OnAppearing();
        }

        protected override async void OnAppearing()
        {
            App.GetSyncWatcher().SetNavigation(Navigation);

            base.OnAppearing();


            // While the wizard runs and has not asked to return here, the page is only stashed in
            // TemporaryG003 and the rest of appearing is skipped, so the list keeps its old rows.
            if (WizardManage.IsWizardRunning)
            {
                if (!WizardManage.BackToG003)
                {
                    WizardManage.TemporaryG003 = this;
                    return;
                }
                else
                {
                    WizardManage.TemporaryG003 = null;
                }
            }
            // 利用規約
            if (!IsAppearing)
            {
                IsAppearing = true;
                await SyvoTorViewModel.CheckNewTermsAndConditionsAsync(this);
            }

            ListData.Clear();

            // Taken after the await above, so it reflects the stack as it stands once the terms
            // check has finished.
            NaviStackCount = Navigation.NavigationStack.Count;

            // こちらの画面で接続されているサイクルコンピュータが表示するリストに順番表示されるよう SortBDAdd と連動して取得リストを加工
            bleObjects = SortBleObjects(App.GetBLEObjectAccessor().GetRegisterdBleObjects());
            // 接続されているサイクルコンピュータがない場合、[サイクルコンピュータ未登録のご案内] メッセージを表示する
            this.noDeviceLabel.IsVisible = bleObjects.Count == 0;
            // With no registered devices, the info label replaces the list. The loop below then
            // adds nothing.
            this.list.IsVisible = bleObjects.Count != 0;

            //--------------------------------------
            // 念のためイベントハンドラの紐づけを修正を他の画面にもかけておく
            // 画面遷移のたびにハンドラが足されてハンドラが複数紐づくのを回避する
            CycleComputerLog.UploadStateChanged -= OnChangedLogState;
            CycleComputerLog.UploadStateChanged += OnChangedLogState;

            // IDs of sensors already shown as the partner in another row. Their own entries are
            // skipped when reached later in the loop.
            var ignorePMSList = new List<string>(); //セットで表示するため、PMSのセットを作っている箇所()

            for (var i = 0; i < bleObjects.Count; i++) // リストのコンテンツ作成、接続BLE端末リストからVMに値をコピー
            {
                var bleObject = bleObjects[i];

                var device = new DeviceListData(bleObject);

                if (bleObject.Type == BLE_OBJECT_TYPE.CYCLE_COMPUTER)
                {
                    var cc = bleObject as CycleComputer;

                    device.Type = DeviceType.CycleComputer;
                    device.Model = cc.Value.Model;
                    device.DeviceID = cc.DeviceIDWithHeader;
                    device.DeviceIDPlain = cc.DeviceID;

                    string updateVersion = cc.CreateFirmwareUpdateConfig().GetUpdateFirmwareVersion();
                    device.HasFirmwareUpdate = !updateVersion.Length.Equals(0);
                    device.FirmwareUpdateMaintenance = device.HasFirmwareUpdate ? AppResources.FirmwareUpdateAvailable : string.Empty;
                    // Handlers are removed before being added, so a unit seen on several
                    // appearances keeps a single subscription.
                    cc.ChangeConnectionStateEvent -= ChageConnectionStateCycleComputer;
                    cc.ChangeConnectionStateEvent += ChageConnectionStateCycleComputer;
                    cc.LogDownUploader.DownloadStateChanged -= OnChangedLogState;
                    cc.LogDownUploader.DownloadStateChanged += OnChangedLogState; // ダウンロードの状態を監視する
                    device.IsDownloading = cc.LogDownUploader.IsDownloading;
                    // Upload state comes from the shared log collection. For example, any log of
                    // this unit with IsUploading set marks the row as uploading.
                    device.IsUploading = CycleComputerLog.AllLogs.Any(log => log.DeviceID == cc.DeviceID && log.IsUploading);
                }
                else
                {
                    var pms = bleObject as PedallingMonitorSensor;

                    // This sensor was already merged into its partner's row.
                    if (ignorePMSList.Contains(pms.DeviceID))
                    {
                        continue;
                    }

                    device.DeviceID = pms.DeviceID;
                    device.DeviceIDPlain = pms.DeviceID;
                    var updateVersion = pms.GetUpdateFirmwareVersion();
                    device.HasFirmwareUpdate = !updateVersion.Length.Equals(0);

                    MaintenanceInfo maintenanceInfo = pms.GetMaintenanceInfo();
                    // Same rule as in the PMS handler: the flag is true when a message exists or
                    // the sensor is in DFU.
                    device.HasMaintenanceInformation = !(string.IsNullOrEmpty(maintenanceInfo?.Message) && !this.IsDFU(pms));
                    device.FirmwareUpdateMaintenance = GetFirmwareAndMaintenanceInfo(pms);
                    // For the PW530 model only battery-related maintenance messages are
                    // shown; any other message is cleared from the row.
                    if(pms.PMSModel == PMS_MODEL.PW530 && device.FirmwareUpdateMaintenance == AppResources.MaintenanceInformation 
                        && !maintenanceInfo.Message.Contains(AppResources.S007MessageBattery))
                    {
                        device.HasMaintenanceInformation = false;
                        device.FirmwareUpdateMaintenance = string.Empty;
                    }

                    // Same as for cycle computers: the handler is removed before being added on
                    // each appearance.
                    pms.ChangeConnectionStateEvent -= ChageConnectionStatePMS;
                    pms.ChangeConnectionStateEvent += ChageConnectionStatePMS;

                    device.Model = device.FirmwareUpdateMaintenance == AppResources.FailedUpdatePMS ? AppResources.FirmwareError : pms.PMSModel.ToModelName(pms.SensorType);

                    switch (pms.SensorType)
                    {
                        case SENSOR_TYPE.PMS_R:
                            device.Type = DeviceType.PMS_R;
                            break;

                        case SENSOR_TYPE.PMS_L:
                            device.Type = DeviceType.PMS_L;
                            break;

                        default:
                            // A sensor type other than right or left gets no row at all, because
                            // the continue skips the Add below.
                            continue;
                    }

                    if (!string.IsNullOrEmpty(pms.PairDeviceId) )
                    {
                        var pms2 = pms.pairPMS;

                        // The partner is registered by ID but has no object. The row is added as a
                        // single-sensor row and the loop moves on, while the partner's ID is still
                        // ignored so it gets no separate row.
                        if (pms2 == null)
                        {
                            ignorePMSList.Add(pms.PairDeviceId);
                            ListData.Add(device);
                            continue;
                        }

                        // Both sensors share one row. The second sensor's fields use the same
                        // model, failed-update and PW530 battery rules, but its maintenance flag
                        // uses the message alone.
                        device.Type = DeviceType.PMS_LR;
                        device.DeviceID2 = pms2.DeviceID;
                        device.DeviceStatus2 = pms2.GetConnectionStatus();
                        updateVersion = pms2.GetUpdateFirmwareVersion();
                        device.HasFirmwareUpdate2 = !updateVersion.Length.Equals(0);

                        maintenanceInfo = pms2.GetMaintenanceInfo();
                        device.HasMaintenanceInformation2 = !string.IsNullOrEmpty(maintenanceInfo?.Message);
                        device.FirmwareUpdateMaintenance2 = GetFirmwareAndMaintenanceInfo(pms2);
                        device.Model2 = device.FirmwareUpdateMaintenance2 == AppResources.FailedUpdatePMS ? AppResources.FirmwareError : pms2.PMSModel.ToModelName(pms2.SensorType);
                        if (pms2.PMSModel == PMS_MODEL.PW530 && device.FirmwareUpdateMaintenance2 == AppResources.MaintenanceInformation
                        && !maintenanceInfo.Message.Contains(AppResources.S007MessageBattery))
                        {
                            device.HasMaintenanceInformation2 = false;
                            device.FirmwareUpdateMaintenance2 = string.Empty;
                        }

                        // Once merged, the partner is ignored when its own entry comes up, and it
                        // gets the same single subscription as the first sensor.
                        ignorePMSList.Add(pms.PairDeviceId);
                        pms2.ChangeConnectionStateEvent -= ChageConnectionStatePMS;
                        pms2.ChangeConnectionStateEvent += ChageConnectionStatePMS;
                    }
                }
                // Called after every field is set, including the second-sensor fields on a merged
                // row.
                device.SetDeviceIcon();
                ListData.Add(device);
            }

            //ウイザードで各項目の設定ができる端末が接続されている場合はウイザードを起動
            await WizardHandling();
     
            bool maintenanceResult = false;
            // maintenanceResult becomes true when a stored PMS update target, or its partner,
            // returns no maintenance info at all.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(PropertiesKey.UpdateTargetPMS))
            {
                var pms1 = Xamarin.Forms.Application.Current.Properties[PropertiesKey.UpdateTargetPMS] as PedallingMonitorSensor;
                var pms2 = pms1.pairPMS;
                if (pms1.GetMaintenanceInfo() == null)
                {
                    maintenanceResult = true;
                }else if (pms2 != null && pms2.GetMaintenanceInfo() == null)
                {
                    maintenanceResult = true;
                }
                
            }


            // Only when the source kind is PMS and maintenanceResult is true are both the wizard
            // and the firmware notice skipped.
            if (!(TransitionSourceDeviceKind == G003TransitionSourceDeviceKind.PedallingMonitorSensor
            && maintenanceResult))
            {
                // StartWizard may set TransitionSource to NONE (forced sync, or the user accepts),
                // which then also skips the notice check below. After a declined prompt it stays
                // G005, so the notice runs.
                if (TransitionSource == G003TransitionSource.G005)
                {
                    await StartWizard();
                }

                // 新CA起動後初回の表示時、不正なFWを検出していた際にアイコンの個所にお知らせを実施する
                if (TransitionSource == G003TransitionSource.G002 || TransitionSource == G003TransitionSource.G005)
                {
                    // Runs CheckFirmwareUpdateAsync and then clears both transition values, so the
                    // notice is not repeated on the next appearance.
                    await NotificationFirmwareUpdate();
                }
            }

            //セットアップウィザードを終了直後のG003への遷移時に呼ばれる時は、PMSがCOMFORTモード場合にアラート表示する
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(PropertiesKey.SetupWizardFlag)
                && ((bool)Xamarin.Forms.Application.Current.Properties[PropertiesKey.SetupWizardFlag]) == true)
            {
                //セットアップウィザードのフラグをoffにする
                Xamarin.Forms.Application.Current.Properties[PropertiesKey.SetupWizardFlag] = false;

                //左足PMS取得
                var Lps = App.GetPedallingMonitorSensorAccessor().GetCurrentPedallingMonitorSensor(SENSOR_TYPE.PMS_L);
                //右足PMS取得
                var Rps = App.GetPedallingMonitorSensorAccessor().GetCurrentPedallingMonitorSensor(SENSOR_TYPE.PMS_R);

                //PMSペアリング無い場合(初期登録でスキップしたとき)はCYCLING表示
                if (Lps == null ||
                   (Lps != null && Lps.PMSMode == PMS_MODE.PEDALLING_MONITOR_MODE) &&
                   (Rps == null ||
                   (Rps != null && Rps.PMSMode == PMS_MODE.PEDALLING_MONITOR_MODE)))
                {
                    // The condition is true when there is no left sensor, or when the left sensor
                    // is in pedalling monitor mode and the right one is absent or also in that
                    // mode. In that case the main page switches to the live pedaling tab.
                    await DisplayAlert("", AppResources.G003SetupWizardPopup, AppResources.DialogOk);
                    ((TabBarPage)Xamarin.Forms.Application.Current.MainPage).SetLivePedalingPage();
                }
                else
                {
                    await DisplayAlert("", AppResources.G003SetupWizardPopupNotPMSMode, AppResources.DialogOk);
                }
            }

            // Raised after the rebuild and all dialogs have finished.
            this.OnPropertyChanged("ListData");
            // The returned task is not awaited, so appearing finishes without waiting for the scan
            // target to be set.
            App.GetBLEConnector().SetTargetAsync(BLEConnector.TARGET.ALL);//ローダー画面の時に中断していたスキャンを再開
        }

        private async Task NotificationFirmwareUpdate()
        {
            // Awaited first so the transition device ID still limits the prompts. It is cleared
            // only afterwards.
            await CheckFirmwareUpdateAsync();
            TransitionSource = G003TransitionSource.NONE;
            TransitionSourceDeviceId = "";
        }

        private async Task StartWizard()
        {
            // Forced path: no prompt is shown. The stored update target is copied to the
            // configuration key and saved before configuration starts.
            if (TransitionSourceDeviceKind == G003TransitionSourceDeviceKind.CycleComputer && ForceToSyncWithControlDBData)
            {
                CycleComputer cc = Xamarin.Forms.Application.Current.Properties[PropertiesKey.UpdateTargetCycleComputer] as CycleComputer;
                Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] = cc;
                await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                // ConfigResult is read only after this call completes. True starts the wizard and
                // opens C025, false shows the failure alert.
                await cc.StartConfigAsync();
                if (ConfigResult)
                {
                    await WizardManage.StartWizard(cc, true);
                    await NavigationU.SafePushModalAsync(Navigation, new C025(true));
                }
                else
                {
                    // 設定失敗
                    await DisplayAlert("", AppResources.CA600SettingFailure, AppResources.OK);
                }

                ForceToSyncWithControlDBData = false;
                TransitionSource = G003TransitionSource.NONE;
            }
            else
            {
                // The user can accept or decline the wizard. Accepting resets TransitionSource.
                // Declining leaves it unchanged.
                if (await DisplayAlert(string.Empty, AppResources.G003DialogToWizard, AppResources.ToWizard, AppResources.Cancel))
                {
                    if (TransitionSourceDeviceKind == G003TransitionSourceDeviceKind.CycleComputer)
                    {
                        CycleComputer cc = Xamarin.Forms.Application.Current.Properties[PropertiesKey.UpdateTargetCycleComputer] as CycleComputer;
                        Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] = cc;
                        await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                        // Same order as the forced path, but a successful configuration opens C018
                        // instead of C025.
                        await cc.StartConfigAsync();
                        if (ConfigResult)
                        {
                            await WizardManage.StartWizard(cc, true);
                            await NavigationU.SafePushModalAsync(Navigation, new C018());
                        }
                        else
                        {
                            // 設定失敗
                            await DisplayAlert("", AppResources.CA600SettingFailure, AppResources.OK);
                        }
                    }
                    else if (TransitionSourceDeviceKind == G003TransitionSourceDeviceKind.PedallingMonitorSensor)
                    {

                        // The PMS path opens the update screen with true. CheckFirmwareUpdateAsync
                        // opens the same screen with false.
                        PedallingMonitorSensor Pms = Xamarin.Forms.Application.Current.Properties[PropertiesKey.UpdateTargetPMS] as PedallingMonitorSensor;
                        await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                        await NavigationU.SafePushModalAsync(Navigation, new S004PMSFirmwareUpdate(Pms, true));
                    }
                    TransitionSource = G003TransitionSource.NONE;
                }
                else
                {
                    if (TransitionSourceDeviceKind == G003TransitionSourceDeviceKind.CycleComputer)
                    {
                        var cycleComputer = Xamarin.Forms.Application.Current.Properties[PropertiesKey.UpdateTargetCycleComputer] as CycleComputer;
                        // The status may be null. Only an explicit false for IsInitialized shows
                        // the setup-finished and reboot notice, and a null status skips it.
                        var status = await cycleComputer.ReadDeviceStatusAsync();
                        if (status?.IsInitialized == false)
                        {
                            await DisplayAlert(string.Empty, AppResources.C019SetupFinishedPopup + AppResources.Reboot, AppResources.OK);
                        }
                        // Runs whether or not the notice was shown, and receives the current
                        // transition source, which is still unchanged on this path.
                        await CycleComputerEndConfigdAsync(TransitionSource);

                        await SendFinishInitializedAsync(TransitionSource);
                    }
                }
            }
        }
    }
}
