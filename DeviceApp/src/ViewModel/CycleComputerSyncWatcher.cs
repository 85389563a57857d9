/*
 * Keeps a subscription to the sync events of whichever cycle computer is current, re-subscribing
 * when the accessor reports a change or deletion. On a sync start it shows a processing popup. On
 * a sync end it closes the popup, on Android checks notification access when incoming
 * notifications are enabled, then either starts the setup wizard or refreshes a shown C015 page.
 * SyncWithCycleComputerAsync runs a sync directly with scanning paused, raises this class's own
 * SyncEvent at start and end, and refuses to overlap. The constructor registers for app lifecycle
 * calls, so OnResume syncs a connected device; Start must be called before any device events are
 * handled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.ANCS;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Device;
using DeviceApp.View;
using DeviceApp.View.Popup;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    public class CycleComputerSyncWatcher : IApplicationLifeCycle, IDisposable
    {
        /// <summary>
        /// A non-null Popup means the sync popup is showing; IsCycleComputerSyncProgress reports
        /// exactly this.
        /// </summary>
        private PopupPage Popup = null;
        private INavigation Navigation;
        private CycleComputer CurrentCycleComputer { get; set; }
        /// <summary>
        /// Set once the early checks pass and cleared in finally, so a second call made while the
        /// first is still awaiting returns at once.
        /// </summary>
        private bool IsSyncing = false;

        public CycleComputerSyncWatcher()
        {
            // Registration makes the app call OnResume/OnSleep; Dispose undoes it.
            App.RegisterLifeCycle(this);
        }
        public void Dispose()
        {
            App.UnregisterLifeCycle(this);
        }


        public void SetNavigation(INavigation navigation)
        {
            Navigation = navigation;
        }

        public void Start()
        {
            // Removing before adding keeps one handler each, since Start also runs from
            // OnChangedCurrentCycleComputer.
            DeviceApp.App.GetCycleComputerAccessor().ChangedCurrentCycleComputerEvent -= OnChangedCurrentCycleComputer;
            DeviceApp.App.GetCycleComputerAccessor().ChangedCurrentCycleComputerEvent += OnChangedCurrentCycleComputer;

            DeviceApp.App.GetCycleComputerAccessor().DeleteCycleComputerEvent -= OnDeleteCycleComputer;
            DeviceApp.App.GetCycleComputerAccessor().DeleteCycleComputerEvent += OnDeleteCycleComputer;

            // Null means no current device, and no sync events are handled until the accessor
            // reports a change.
            CurrentCycleComputer = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
            if (CurrentCycleComputer != null)
            {
                CurrentCycleComputer.SyncEvent -= OnSync;
                CurrentCycleComputer.SyncEvent += OnSync;
            }
        }

        public void Stop()
        {
            // Only the current device is unsubscribed; Stop does not clear CurrentCycleComputer.
            DeviceApp.App.GetCycleComputerAccessor().ChangedCurrentCycleComputerEvent -= OnChangedCurrentCycleComputer;
            DeviceApp.App.GetCycleComputerAccessor().DeleteCycleComputerEvent -= OnDeleteCycleComputer;
            if (CurrentCycleComputer != null)
            {
                CurrentCycleComputer.SyncEvent -= OnSync;
            }
        }

        #region Event
        /// <summary>
        /// Raised by SyncWithCycleComputerAsync with the phase (Start or End) and the current
        /// device's bike.
        /// </summary>
        public event EventHandler<Tuple<CycleComputer.Sync, Model.CycleComputer.Config.Bikes.Bike>> SyncEvent;
        /// <summary>
        /// 現在サイコン変更
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="eventArgs"></param>
        private void OnChangedCurrentCycleComputer(object sender, CycleComputerEventArgs eventArgs)
        {
            // The old device must be unsubscribed here, because Start only detaches OnSync from
            // the new current device it reads.
            if (CurrentCycleComputer != null)
            {
                CurrentCycleComputer.SyncEvent -= OnSync;
            }
            Start();
        }
        /// <summary>
        /// サイコン削除イベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="eventArgs"></param>
        private void OnDeleteCycleComputer(object sender, CycleComputerEventArgs eventArgs)
        {
            // Deletion is handled like a change: Start re-reads the current device, which may now
            // be null.
            OnChangedCurrentCycleComputer(sender, eventArgs);
        }
        #endregion Event

        #region Public Func
        /// <summary>
        /// サイコンとの同期処理
        /// 端末で削除されているサイコンの値を接続時に同期して削除
        /// 端末に無いサイコンの値を接続時に同期して追加
        /// </summary>
        /// <param name="cycleComputer">同期対象サイコン</param>
        public async Task SyncWithCycleComputerAsync(CycleComputer cycleComputer, bool syncWithDBData = false)
        {
            if (cycleComputer == null)
            {
                return;
            }
            if (WizardManage.IsWizardRunning)
            {
                return;
            }

            // サイコン登録時にサイコン設定情報の問い合わせを行う場合があるので、中断させる
            if (App.GetBLEConnector().IsAskingReflectDBOrNot)
            {
                // Stops here while the BLE connector is asking whether to reflect DB data, which
                // can happen while a device is being registered.
                DebugModeUtility.WriteILog("End synchronize : Asking reflect DB or not");
                return;
            }

            // 二重実行防止フラグ OnResumeで二重に処理が動く場合がある
            if (IsSyncing)
            {
                DebugModeUtility.WriteILog("End synchronize : Syncing already");
                return;
            }
            // Set only after all early returns, so those returns never leave the flag stuck.
            IsSyncing = true;

            try
            {
                // Raised inside try, so an exception here is logged and the finally block still
                // restarts scanning and raises End.
                SyncEvent?.Invoke(this, new Tuple<CycleComputer.Sync, Model.CycleComputer.Config.Bikes.Bike>(CycleComputer.Sync.Start, CurrentCycleComputer.CreateCurrentBike()));
                // Scanning stays paused for the whole sync and is restarted in finally, whatever
                // the outcome.
                await App.GetBLEConnector().PauseScanningAsync();

                if (syncWithDBData)
                {
                    // With syncWithDBData, stored DB data is written to the device instead of
                    // running the device's own sync.
                    await cycleComputer.ReflectDBDataToCycom(cycleComputer, true);
                }
                else
                {
                    await cycleComputer.SyncWithCycleComputerAsync();
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            finally
            {
                // This only queues the close on the main thread; the method continues without
                // waiting for it.
                ClosePopupAsync();
                await App.GetBLEConnector().ReStartScanningAsync();
                // End uses a null-conditional, so a missing current device gives a null bike
                // rather than an exception.
                SyncEvent?.Invoke(this, new Tuple<CycleComputer.Sync, Model.CycleComputer.Config.Bikes.Bike>(CycleComputer.Sync.End, CurrentCycleComputer?.CreateCurrentBike()));

                // Cleared last, so the guard also covers the scan restart and the End handlers.
                IsSyncing = false;
            }
        }

        /// <summary>
        /// サイコン同期処理中か
        /// </summary>
        /// <returns></returns>
        public bool IsCycleComputerSyncProgress()
        {
            return Popup != null;
        }
        #endregion Public Func

        #region Private Func
        /// <summary>
        /// 同期イベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        void OnSync(object sender, CycleComputerSyncEventArgs args)
        {
            // Device sync events are moved to the main thread because every branch touches UI.
            Device.BeginInvokeOnMainThread(async () =>
            {
                switch (args.Sync)
                {
                    case CycleComputer.Sync.Start:
                        // A repeated Start pushes no second popup.
                        if (Popup == null)
                        {
                            // ForceToSyncWithControlDBData selects the setting-popup text;
                            // otherwise the sync text is used.
                            Popup = new ProcessingPopup(args.ForceToSyncWithControlDBData ? Resource.AppResources.SettingPopup : Resource.AppResources.CycleComputerSync, false);
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(Popup);
                        }
                        break;
                    case CycleComputer.Sync.End:
                        ClosePopupAsync();

                        // 通知機能有効であればチェック
                        IncomingNotification setIncomingNotification = CurrentCycleComputer.CreateIncomingNotification();

                        // Only when incoming notifications are enabled, on Android, and access is
                        // not granted is the user asked: OK opens the settings screen, Cancel
                        // turns the feature off and writes that to the device.
                        if (setIncomingNotification.Value.Validation == true)
                        {
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                IANCSFork ANCSService = DependencyService.Get<IANCSFork>();

                                bool isAccept = ANCSService.EnableAccessToNotification; // アンドロイド機能を取得


                                if (isAccept == false)
                                {
                                    //BubbleAlertAsync画面がよくない　ダイアログ表示する
                                    if (await Application.Current.MainPage.DisplayAlert(string.Empty, Resource.AppResources.C015AndroidSetting, Resource.AppResources.OK, Resource.AppResources.Cancel))
                                    {
                                        ANCSService.ToSetting();

                                    }
                                    else
                                    {
                                        setIncomingNotification.Value.Validation = false;
                                        await setIncomingNotification.SyncToCycleComputerAsync();
                                    }
                                }
                            }
                        }   

                        // ウィザードに入る必要がある
                        if (args.hasFinishInitialSetup == false)
                        {
                            // An unfinished initial setup sends the user into the wizard, passing
                            // on whether DB data drives the sync.
                            await StartWizard(args.ForceToSyncWithControlDBData);
                        }
                        // C015表示中だったら、表示内容を更新する必要がある
                        else
                        {
                            // Only the top modal is checked, and only a C015 shown inside a
                            // ControlAppNavigationPage is refreshed.
                            Page currentModalPage = Application.Current.MainPage.Navigation.ModalStack.LastOrDefault();
                            if (currentModalPage is ControlAppNavigationPage)
                            {
                                Page page = (currentModalPage as ControlAppNavigationPage).CurrentPage;
                                if (page is C015)
                                {
                                    (page as C015).Refresh();
                                }
                            }
                        }
                        break;
                }
            });
        }

        private async Task StartWizard(bool useDBDataForSync)
        {
            // ウィザード処理へ進める
            CycleComputer useableCycleComputer = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
            // The target device is stored under both keys and persisted before navigation begins.
            Application.Current.Properties[PropertiesKey.UpdateTargetCycleComputer] = useableCycleComputer;
            Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] = useableCycleComputer;
            await Application.Current.SavePropertiesAsync();

            TabBarPage tabBarPage = Application.Current.MainPage as TabBarPage;
            if (tabBarPage.IsDeviceTab() == false)
            {
                tabBarPage.SetDevicePage();
            }

            // The static G003 fields are set before navigating so G003 can read them when it
            // appears.
            G003.TransitionSource = G003.G003TransitionSource.G005;
            G003.TransitionSourceDeviceKind = G003.G003TransitionSourceDeviceKind.CycleComputer;
            G003.TransitionSourceDeviceId = useableCycleComputer.BleID;
            G003.ForceToSyncWithControlDBData = useDBDataForSync;

            var currentPage = (Application.Current.MainPage as TabBarPage).CurrentPage;
            INavigation navigation = currentPage.Navigation;

            // Computed before modals are popped, because popping changes the current page.
            bool isG003 = ((currentPage as ControlAppNavigationPage).CurrentPage).GetType() == typeof(G003);

            // BLE切断,再接続時はPushModalAsyncされて再遷移するため、
            // ここでG003,G004,G005,G00T(ウィザード画面)以外のModal画面は
            // 退避されているのでG003に遷移させて
            // この画面に遷移しているG003,G004,G005,G00Tを更新する
            // すべてのModalを破棄していく
            while (navigation.ModalStack.Count > 0)
            {
                // The navigation is re-read after each pop so the loop checks the current tab's
                // modal stack again.
                await navigation.PopModalAsync();
                navigation = (Application.Current.MainPage as TabBarPage).CurrentPage.Navigation;
            }

            // すべてのModal画面を破棄後、Stackに積んでいるspinnerViewを破棄する
            // 親は破棄されていても残る
            await navigation.PopToRootAsync();

            // ウィザード中でPopModalAsyncしないのでModal表示になっていない場合がある
            if (isG003)
            {
                (((Application.Current.MainPage as TabBarPage).CurrentPage as ControlAppNavigationPage).CurrentPage as G003).FakeOnAppearing();
            }


        }

        /// <summary>
        /// サイコン接続後の同期処理終了まちポップアップを閉じる
        /// </summary>
        private void ClosePopupAsync()
        {
            // The close is queued on the main thread, so the popup may still be visible when this
            // method returns.
            Device.BeginInvokeOnMainThread(() =>
            {
                PopupUtility.ClosePopup(ref Popup);
            });
        }

        /// <summary>
        /// IApplicationLifeCycle
        /// Android OnPause用
        /// </summary>
        public void OnSleep()
        {

        }
        /// <summary>
        /// IApplicationLifeCycle
        /// Android OnResume用
        /// </summary>

        public async void OnResume()
        {
            // Only a connected current device is synced on resume; IsSyncing keeps a resume during
            // a sync from starting a second one.
            if (CurrentCycleComputer != null
             && CurrentCycleComputer.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                DebugModeUtility.WriteILog("Call Sync : OnResume");
                await SyncWithCycleComputerAsync(CurrentCycleComputer);
            }
        }



        /// <summary>
        /// 現在の画面内容がCycleComputerに依存するもの（C001配下のすべて）か
        /// </summary>
        /// <returns>依存するならtrue</returns>
        private bool IsInC0XXView()
        {
            // True only on the device tab and when a C001 is in the stack of the navigation given
            // to SetNavigation; without it the result is false.
            if (!(Application.Current.MainPage as TabBarPage).IsDeviceTab())
            {
                return false;
            }

            if (Navigation != null)
            {
                // C001-xxx
                foreach (Page p in Navigation.NavigationStack)
                {
                    if (p.GetType() == typeof(C001))
                    {
                        return true;
                    }
                }
            }

            // G005は？とも思ったが、G005はウィザードで使用中に触ることはないためここでも除いて良いと判定

            return false;
        }

        #endregion Private Func
    }
}
