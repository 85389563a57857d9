/*
 * Drives the wizard and device-list behaviour of page G003. WizardHandling reads the WizardManage
 * stage flags, newest stage first, to choose a popup or finish the wizard. Finishing stops
 * configuration and sends finish-initialized to a cycle computer that is looked up in
 * Application.Current.Properties by TransitionSource. The list tap and new-device handlers set
 * TransitionSource and that shared entry before they navigate. OnDisappearing detaches the event
 * handlers on bleObjects, and SortBleObjects orders devices for display.
 */
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Log;
using DeviceApp.Model.PMS;
using DeviceApp.Resource;
using DeviceApp.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CacheDataProvider;
using Plugin.Connectivity;

namespace DeviceApp.View
{
    public partial class G003 : ControlAppContentPage
    {
        /// <summary>
        /// initialize wizard setting.
        /// show finish initialization or next(cooperative service setting or detail setting), return to main.
        /// </summary>
        private async Task WizardHandling()
        {
            // Outside a running wizard this method does nothing.
            if (!WizardManage.IsWizardRunning)
            {
                return;
            }

            // Stages are tested from latest to earliest: outside-service done, then notification
            // done, then SyvoTor login done; if none is set, the wizard is ended with a warning.
            if (WizardManage.CompleteOutsideServiceSetting)  // can't config --> wizard configuration session had already been competion
            {
                if (WizardManage.IsCycleComputerInitialized)    // can't config --> wizard setting is completed all.
                {
                    await DisplayAlert(string.Empty, AppResources.C019SetupFinishedPopup, AppResources.OK);
                }
                else   // can't config --> it has not send FinishInitialized yet.
                {
                    await DisplayAlert(string.Empty, AppResources.C019SetupFinishedPopup + AppResources.Reboot, AppResources.OK);
                }

                // This closing order (stop config, send finish-initialized, record the device id,
                // firmware notice, end wizard) matches the Cancel branch of ShowCooperatePopup, so
                // change both together.
                await CycleComputerEndConfigdAsync(TransitionSource);
                await SendFinishInitializedAsync(TransitionSource);
                TransitionSourceDeviceId = WizardManage.TargetCycleComputer.BleID;
                await NotificationFirmwareUpdate();
                WizardManage.EndWizard();
            }
            else if (WizardManage.CompleteNotificationSetting)  // show confirm popup, come to C009 or C010, finish wizard setting
            {
                // not match device name ... because G003 is shown depended on receiving advertising data again in case that belonging to other groups.
                // Therefore, if not connect, when next advertising data of configared device is come, G003 is closed.
                // Wi-Fiの接続状態に依って表示していたら表示されるまで時間が掛かる為、Connected時に遷移するように変更
                // if connect for SyvoTor
                if (WizardManage.TargetCycleComputer.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    // If the target is not connected, this branch does nothing and the wizard
                    // stays at this stage.
                    await ShowCooperatePopup();
                }
            }
            else if (WizardManage.CompleteSyvoTorLoginSetting)
            {
                if (WizardManage.TargetCycleComputer.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    await ShowDetailSettingPopup();
                }
            }
            else
            {
                Logger.W("illegal wizard status");
                WizardManage.EndWizard();
            }
        }

        private async Task SendFinishInitializedAsync(G003TransitionSource source)
        {
            // A source of G005 reads the update target and any other source reads the
            // configuration target; a stored value of another type becomes null through as.
            Model.CycleComputer.CycleComputer target = null;

            if (source == G003TransitionSource.G005)
            {
                target = Application.Current.Properties[PropertiesKey.UpdateTargetCycleComputer] as Model.CycleComputer.CycleComputer;
            }
            else
            {
                target = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as Model.CycleComputer.CycleComputer;
            }

            // With no target, a completed task is awaited, so nothing is sent.
            await (target?.SendFinishInitializedAsync() ?? Task.CompletedTask);
        }

        private async Task CycleComputerEndConfigdAsync(G003TransitionSource source)
        {
            Model.CycleComputer.CycleComputer target = null;

            if (source == G003TransitionSource.G005)
            {
                target = Application.Current.Properties[PropertiesKey.UpdateTargetCycleComputer] as Model.CycleComputer.CycleComputer;
            }
            else
            {
                target = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as Model.CycleComputer.CycleComputer;
            }

            // With no target, a completed task is awaited and no stop is requested.
            await (target?.StopConfigAsync() ?? Task.CompletedTask);
        }

        /// <summary>
        /// 引数のステータス情報のファームウエア、メンテナンス情報を基に表示するメッセージを判定して返す。
        /// </summary>       
        private string GetFirmwareAndMaintenanceInfo(PedallingMonitorSensor pms)
        {
            // An empty version string means no update; the string must not be null, because its
            // Length is read below.
            string firmwareVersion = pms.GetUpdateFirmwareVersion();
            var maintenanceInfo = pms.GetMaintenanceInfo();
            /* 以下、詳細の説明
            1．firmwareUpdate & maintenanceInfo
            2．firmwareUpdate & NoMaintenanceInfo
            3．NoFirmwareUpdate & maintenanceInfo
            4．NoFirmwareUpdate & NoMaintenanceInfo
            */

            // DFU　Mode はVersion固定値でかえってくるため、特別に先出しする
            if (IsDFU(pms))
            {
                // DFU is checked before the version because in that mode the reported version is
                // fixed, so FailedUpdatePMS wins over every other case.
                DebugModeUtility.WriteDLog($"DFU mode[{pms.DeviceID}]");
                return AppResources.FailedUpdatePMS;
            }

            // 1．firmwareUpdate & maintenanceInfo
            if (firmwareVersion.Length > 0 && maintenanceInfo != null && maintenanceInfo.Message.Length > 0)
            {
                // Cases 1 and 2 give the same text, so an update outranks maintenance: a non-empty
                // version with message "abc" gives FirmwareUpdateAvailable, an empty version with
                // "abc" gives MaintenanceInformation, and both empty give an empty string.
                return AppResources.FirmwareUpdateAvailable;
            }
            // 2．firmwareUpdate & NoMaintenanceInfo
            else if (firmwareVersion.Length > 0)
            {
                return AppResources.FirmwareUpdateAvailable;
            }
            // 3．NoFirmwareUpdate & maintenanceInfo
            else if (maintenanceInfo != null && maintenanceInfo.Message.Length > 0)
            {
                return AppResources.MaintenanceInformation;
            }
            else
            {
                return string.Empty;
            }
        }

        // DFU　Mode はVersion固定値でかえってくるため、特別に先出しする
        private bool IsDFU(PedallingMonitorSensor pms)
        {
            // All three must hold: an initialized, connected sensor that reports no maintenance
            // info is taken to be in DFU mode, while a sensor not yet initialized is never treated
            // as DFU.
            return pms.HasCompletedInitializeServices        // Firmware / Maintenance取得完了してから
                    && pms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED    // 接続済
                    && pms.GetMaintenanceInfo() == null;  // MaintenanceInfoがない
        }

        override protected void OnDisappearing()
        {
            base.OnDisappearing();

            // The event is reached through the type name, so it is static; its subscription would
            // keep this page referenced if it were not removed.
            CycleComputerLog.UploadStateChanged -= OnChangedLogState;

            // ToList iterates over a copy, so the loop does not depend on bleObjects staying
            // unchanged while handlers are removed.
            foreach (var bleObject in bleObjects.ToList())
            {
                if (bleObject.Type == BLE_OBJECT_TYPE.CYCLE_COMPUTER)
                {
                    // The as cast means an object typed CYCLE_COMPUTER that is not a CycleComputer
                    // is skipped silently.
                    var cycleComputer = bleObject as CycleComputer;
                    if (cycleComputer != null)
                    {
                        cycleComputer.ChangeConnectionStateEvent -= ChageConnectionStateCycleComputer;
                        cycleComputer.LogDownUploader.DownloadStateChanged -= OnChangedLogState;
                    }
                }
                else
                {
                    // Every non-cycle-computer type is handled as a sensor, and the handler on its
                    // paired sensor is removed as well.
                    var pMS = bleObject as PedallingMonitorSensor;
                    if (pMS != null)
                    {
                        pMS.ChangeConnectionStateEvent -= ChageConnectionStatePMS;
                        if (pMS.pairPMS != null)
                        {
                            pMS.pairPMS.ChangeConnectionStateEvent -= ChageConnectionStatePMS;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 端末一覧のセルタップで、C001かS001へ遷移する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void List_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A stack deeper than NaviStackCount means another page is already on top, so a second
            // tap cannot push a duplicate page.
            if (Navigation.NavigationStack.Count > NaviStackCount)
            {
                return;
            }

            // An item that is not DeviceListData throws NullReferenceException here, and a null
            // BleObjet throws NotSupportedException.
            var bleObject = (e.Item as DeviceListData).BleObjet;
            if (bleObject == null)
            {
                throw new NotSupportedException();
            }

            // Both branches set C001 as the source, so SendFinishInitializedAsync and
            // CycleComputerEndConfigdAsync later read the configuration target, not the update
            // target.
            TransitionSource = G003TransitionSource.C001;
            if (bleObject.Type == BLE_OBJECT_TYPE.CYCLE_COMPUTER)
            {
                // Opening a cycle computer from the list abandons any running wizard.
                if (WizardManage.IsWizardRunning)
                {
                    WizardManage.EndWizard();
                }

                // The explicit casts throw InvalidCastException if Type does not match the
                // object's runtime class.
                Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] = (CycleComputer)bleObject;
                C001.FromG003 = true;       // select g003

                await Navigation.SafePushAsync(new C001());
            }
            else
            {
                Application.Current.Properties[PropertiesKey.ConfigurationTargetPMS] = (PedallingMonitorSensor)bleObject;
                await Navigation.SafePushAsync(new S001());
            }
        }

        /// <summary>新しい機器を登録ボタンが押された時に呼ばれます。機器登録画面へ遷移します。</summary>
        private async void NewDeviceButton_Clicked(object sender, EventArgs e)
        {
            // The G004 source also makes later finish steps read the configuration target.
            TransitionSource = G003TransitionSource.G004;
            await Navigation.SafePushModalAsync(new G004());
        }

        /// <summary>
        /// Confirmation popup.
        /// if select "Go detail settings" that navigate to C010, return "Finish wizard" then call method ShowCooperatePopup(). 
        /// </summary>
        private async Task ShowDetailSettingPopup()
        {
            // ↓Page C009<->C010の導線で、何度もConfigurationしないように表示するPopupを分ける処理
            if (await this.DisplayAlert(
                message: AppResources.G003CycleComputerSetupConfirm,
                accept: AppResources.G003GoToDetailSettings,
                cancel: AppResources.G003FinishWizard,
                title: string.Empty
                ))
            {
                // Accept opens detail settings; this path sets no wizard flag.
                await Navigation.SafePushModalAsync(new C010());
            }
            else
            {
                // Setting this flag moves WizardHandling to the notification branch on later
                // calls, and the cooperate popup follows at once.
                WizardManage.CompleteNotificationSetting = true;
                await ShowCooperatePopup();
            }
        }

        /// <summary>
        /// Confirmation popup. 
        /// if select "Go to Cooperate service" that navigate to C009(Cooperative service setting), call Cooperative service.
        /// </summary>
        private async Task ShowCooperatePopup()
        {
            if (await DisplayAlert(string.Empty, AppResources.G003CooperateWithOtherServicesConfirm, AppResources.OK, AppResources.Cancel))
            {
                // The wizard flag is set before C009 is pushed.
                WizardManage.StartConfigForWizard = true;
                await Navigation.SafePushAsync(new C009(true));
            }
            else
            {
                // Setting this flag sends later WizardHandling calls to the finishing branch; the
                // rest repeats that branch's closing order.
                WizardManage.CompleteOutsideServiceSetting = true;

                if (WizardManage.IsCycleComputerInitialized)
                {
                    await DisplayAlert(string.Empty, AppResources.C019SetupFinishedPopup, AppResources.OK);
                }
                else
                {
                    await DisplayAlert(string.Empty, AppResources.C019SetupFinishedPopup + AppResources.Reboot, AppResources.OK);
                }

                await CycleComputerEndConfigdAsync(TransitionSource);
                await SendFinishInitializedAsync(TransitionSource);
                TransitionSourceDeviceId = WizardManage.TargetCycleComputer.BleID;
                await NotificationFirmwareUpdate();
                WizardManage.EndWizard();
            }
        }

        private void OnConfigStatus(object sender, bool result)
        {
            // Keeps the most recent result reported by the config status event.
            ConfigResult = result;
        }

        private List<IBLEObject> SortBleObjects(IList<IBLEObject> unsortedList)
        {
            // Both queries are lazy and are only enumerated when the final ToList runs.
            var connected = unsortedList.Where(obj => obj.IsConnect);
            var disConnected = unsortedList.Where(obj => !obj.IsConnect);

            // Connected devices go cycle computers first, then paired sensors, then unpaired
            // sensors by SortSensorType descending. For example, [unpaired sort 1, CC, paired,
            // unpaired sort 3] becomes [CC, paired, sort 3, sort 1].
            connected = new List<IBLEObject>()
                                .Concat(connected.Where(obj => obj.Type == BLE_OBJECT_TYPE.CYCLE_COMPUTER)) // CC
                                .Concat(connected.Where(obj => obj.Type == BLE_OBJECT_TYPE.PMS && (obj as PedallingMonitorSensor).pairPMS != null))   // Pair
                                .Concat(connected.Where(obj => obj.Type == BLE_OBJECT_TYPE.PMS && (obj as PedallingMonitorSensor).pairPMS == null).OrderByDescending(obj => (obj as PedallingMonitorSensor).SortSensorType));  // PMS
            // Disconnected devices come after all connected ones, most recently connected first.
            disConnected = disConnected.OrderByDescending(obj => obj.LatestConnectionDateTime);

            // ToList runs the whole chain once and returns a new list, so the input list is not
            // reordered.
            var result = new List<IBLEObject>()
                                .Concat(connected)
                                .Concat(disConnected).ToList();
            return result;
        }
    }
}
