/*
 * Watches one cycle computer's connection events for a page that cannot show its own disconnect
 * alert. When the device drops from CONNECTED to a disconnected state, it pushes a cancellable
 * searching popup and starts a one-shot timer of SEARCH_TIMEOUT_SECONDS. If the device reconnects
 * first, or the user presses cancel, the timer is cancelled and the popup is removed. If the timer
 * expires uncancelled, the popup is closed and a disconnected alert naming the device ID is shown
 * on the page. StartObserving and StopObserving set IsActive, subscribe to or unsubscribe from the
 * device event, and add or remove this object in the BLE connector, whose OnSleep and OnResume
 * callbacks stop and restart the subscription.
 */
using System;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Resource;
using DeviceApp.View.Popup;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// 画面遷移などにより切断時のアラートが表示できない画面での
    /// 切断時の処理が全く同じになるケースをひとまとめにする
    /// C019画面ではこのクラスを使用しないこと("Disconnection process"を参照)
    /// </summary>
    public class CycleComputerDisconnectObserver : Model.Common.BLEConnector.IObserver, IDisposable
    {
        /// <summary>
        /// 接続先のサイコン情報
        /// </summary>
        private CycleComputer CycleComputer = null;
        /// <summary>
        /// 表示先の画面
        /// </summary>
        private Page Page { get; set; }
        /// <summary>
        /// Observer 開始したか
        /// </summary>
        private bool IsActive { get; set; }

        /// <summary>
        /// CycleComputer観察用バックグラウンド検索中ポップアップ
        /// </summary>
        private ProcessingPopup DeviceDisconnectingPopup = null;
        /// <summary>
        /// CycleComputer観察用バックグラウンド検索タイムアウト
        /// </summary>
        private static readonly UInt32 SEARCH_TIMEOUT_SECONDS = 15;
        /// <summary>
        /// タイマーインスタンス
        /// </summary>
        private Timer timer = null;
        /// <summary>
        /// 前回検出した接続状態
        /// </summary>
        private DEVICE_STATUS lastDeviceState { get; set; }
        /// <summary>
        /// アラート表示中か(overlay対策)
        /// </summary>
        public bool IsDisplay { get; set; }

        /// <summary>
        /// コンストラクタ（cycom, 表示先の画面を指定)
        /// </summary>
        /// <param name="cycom">接続先のサイコン情報</param>
        /// <param name="page">アラートを表示する画面</param>
        public CycleComputerDisconnectObserver(CycleComputer cycom, Page page)
        {
            this.Page = page;
            this.CycleComputer = cycom;
        }

        ~CycleComputerDisconnectObserver()
        {

        }
        public void Dispose()
        {

        }

        /// <summary>
        /// 受信開始（再コネクトと切断を監視）
        /// オブジェクトのIsEnableがfalseでも観察して状態を保持
        /// </summary>
        public void StartObserving(bool isEnableStart = true)
        {
            // IsActive must be set before StartObservationImpl, because that method returns early
            // when inactive; in the reverse order the event would never be subscribed.
            IsActive = true;
            StartObservationImpl();
            // Registering with the BLE connector routes its OnSleep/OnResume to the explicit
            // interface methods below; PopObserver in StopObserving removes it again.
            DeviceApp.App.GetBLEConnector().PushObserver(this);
        }
        /// <summary>
        /// 受信終了
        /// </summary>
        public void StopObserving()
        {
            // Clearing IsActive first makes any handler already queued on the main thread return
            // without acting.
            IsActive = false;
            StopObservationImpl();
            App.GetBLEConnector().PopObserver(this);
        }

        /// <summary>
        /// 接続状態監視
        /// </summary>
        /// <param name="sender">イベント呼び出しもと（CycleComputer）</param>
        /// <param name="e">イベント引数</param>
        private void OnChangeedConnectionStatus(object sender, CycleComputerEventArgs e)
        {
            // While inactive, only the state is recorded, so lastDeviceState stays current and
            // IsLastConnected judges the next transition correctly after the observer or app
            // becomes active again.
            if (!IsActive || !App.IsActive)
            {
                lastDeviceState = e.State;
                return;
            }
            // Runs on the main thread because it pushes popups; lastDeviceState is updated after
            // the call, so inside it IsLastConnected still sees the state from before this event.
            Device.BeginInvokeOnMainThread(() => {
                DoChangeedConnectionStatus(sender, e);
                lastDeviceState = e.State;
            });
        }
        /// <summary>
        /// 状態に応じた処理を行う
        /// </summary>
        /// <param name="sender">イベント呼び出しもと（CycleComputer）</param>
        /// <param name="e">イベント引数</param>
        private async void DoChangeedConnectionStatus(object sender, CycleComputerEventArgs e)
        {
            // Checked again because the observer or app may have gone inactive between queuing and
            // running.
            if (!IsActive || !App.IsActive)
            {
                return;
            }
            // e.State only picks the branch; IsDisconnected reads the live status from the device,
            // which may already differ from the event.
            if (e.State == DEVICE_STATUS.CONNECTED)
            {
                // 再接続通知
                if (!IsDisconnected())
                {
                    // 切断状態でこのビューの観察があれば状態変化通知が行われる
                    TimerCancel();      // 念のためタイマーを停止
                    // A reconnect, or a CONNECTING status, ends the search: no alert will follow.
                    ClosePopup();
                }
            }
            else
            {
                // 切断通知
                if (IsDisconnected() && IsLastConnected() && DeviceDisconnectingPopup == null)
                {
                    // 切断処理開始
                    DeviceDisconnectingPopup = new ProcessingPopup(AppResources.CommonSearchDevice, true);
                    // Reached only when the live status is neither CONNECTED nor CONNECTING, the
                    // previous state was CONNECTED and no popup is up, so repeated disconnect
                    // events do not stack popups and a drop from CONNECTING starts no search.
                    DeviceDisconnectingPopup.CancelButtonClicked += CancelButoon_Clicked;
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(DeviceDisconnectingPopup);
                    TimerCancel();      // 念のためタイマーを停止

                    DeviceApp.Common.Logger.D(string.Format("Cycom Search Timer Start({0})", SEARCH_TIMEOUT_SECONDS));
                    // Each timer holds this observer to close its popup and show the alert; the
                    // previous timer was cancelled first, so only this one can act.
                    timer = new Timer(this);
                    timer.StartTimer();
                }
            }
        }
        /// <summary>
        /// 検索中ポップアップを閉じる
        /// </summary>
        public void ClosePopup()
        {
            // This check is outside the queued action; two quick calls can both queue, so the
            // queued action checks the popup reference again.
            if (DeviceDisconnectingPopup != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Logger.D("Cycom Search Popup Close");
                    ProcessingPopup popup = DeviceDisconnectingPopup;
                    if (popup == null)
                    {
                        return;
                    }
                    // The field is cleared before awaiting removal, so a second queued close
                    // returns early and a new disconnect can create a fresh popup.
                    DeviceDisconnectingPopup = null;
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(popup);
                });
            }
        }
        /// <summary>
        /// 切断されているか
        /// </summary>
        /// <returns></returns>
        private bool IsDisconnected()
        {
            // A null device counts as DISCONNECTED.
            DEVICE_STATUS status = CycleComputer != null ? CycleComputer.GetConnectionStatus() : DEVICE_STATUS.DISCONNECTED;
            return (status != DEVICE_STATUS.CONNECTED && status != DEVICE_STATUS.CONNECTING);
        }
        /// <summary>
        /// 接続状態からなったか
        /// </summary>
        /// <returns></returns>
        private bool IsLastConnected()
        {
            return lastDeviceState == DEVICE_STATUS.CONNECTED;
        }

        /// <summary>
        /// 実際の監視スレッド開始処理
        /// </summary>
        private void StartObservationImpl()
        {
            if (!IsActive)
            {
                return;
            }
            if (CycleComputer != null)
            {
                // Removing before adding keeps exactly one subscription when this runs repeatedly,
                // e.g. on OnResume after StartObserving.
                CycleComputer.ChangeConnectionStateEvent -= OnChangeedConnectionStatus;
                CycleComputer.ChangeConnectionStateEvent += OnChangeedConnectionStatus;
                // The current status becomes the baseline for the first transition.
                lastDeviceState = CycleComputer.GetConnectionStatus();
            }
        }
        /// <summary>
        /// 実際の監視スレッド終了処理
        /// </summary>
        public void StopObservationImpl()
        {
            // Cancelling the timer here means no alert appears after observing stops.
            TimerCancel();      // 念のためタイマーを停止
            ClosePopup();

            if (CycleComputer != null)
            {
                CycleComputer.ChangeConnectionStateEvent -= OnChangeedConnectionStatus;
            }
        }
        private void TimerCancel()
        {
            if (timer != null)
            {
                // Dispose does not stop the platform timer; it only sets isCancel, so the expiry
                // callback later does nothing.
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// BLEConnector.IObserver
        /// Android OnResume用
        /// </summary>
        void Model.Common.BLEConnector.IObserver.OnResume()
        {
            // Re-subscribes only if StartObserving was called and StopObserving was not, because
            // the Impl method checks IsActive.
            StartObservationImpl();
        }
        /// <summary>
        /// BLEConnector.IObserver
        /// Android OnPause用
        /// </summary>
        void Model.Common.BLEConnector.IObserver.OnSleep()
        {
            StopObservationImpl();
            TimerCancel();          // 念のためタイマーを停止
        }

        /// <summary>
        /// ポップアップキャンセルボタン押下時処理
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">引数</param>
        private void CancelButoon_Clicked(object sender, EventArgs e)
        {
            // A user cancel ends the search silently: the cancelled timer will not show the alert.
            TimerCancel();
            ClosePopup();
        }

        /// <summary>
        /// タイマー
        /// </summary>
        private class Timer : IDisposable
        {
            private CycleComputerDisconnectObserver observer;
            /// <summary>
            /// Read by the expiry callback on the main thread; set through Dispose.
            /// </summary>
            public bool isCancel = false;
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public Timer(CycleComputerDisconnectObserver observer)
            {
                this.observer = observer;
            }
            /// <summary>
            /// タイマー起動
            /// </summary>
            public void StartTimer()
            {
                // Device.StartTimer repeats while the callback returns true; returning false makes
                // it fire once after 15 seconds.
                Device.StartTimer(TimeSpan.FromSeconds(SEARCH_TIMEOUT_SECONDS), () =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (!isCancel)
                        {
                            DeviceApp.Common.Logger.D("Cycom Search Timer Expire");
                            observer.ClosePopup();
                            // IsDisplay is public and shared, so if an alert is already showing,
                            // none is stacked on it; it is set before awaiting and reset once the
                            // user dismisses.
                            if (observer.IsDisplay)
                            {
                                return;
                            }
                            observer.IsDisplay = true;
                            await observer.Page.DisplayAlert("", string.Format(AppResources.CycleComputerDisconnected, observer.CycleComputer.DeviceID), AppResources.OK);
                            observer.IsDisplay = false;
                        }
                    });

                    // タイマーストップ
                    return false;

                });
            }
            /// <summary>
            /// タイマー破棄
            /// </summary>
            public void Dispose()
            {
                isCancel = true;
            }
            /// <summary>
            /// タイマー延長
            /// </summary>
            public void Extend()
            {
                // Timerで監視に変更したので、必要ない
            }
        };
    }
}
