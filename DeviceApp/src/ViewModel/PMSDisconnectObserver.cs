/*
 * Watches the connection state of a right and left pedalling monitor sensor pair and, while the
 * pair counts as disconnected, shows a cancellable search popup backed by a timeout.
 * StartObserving subscribes to each sensor's connection event, can replay the current state, and
 * registers with the BLE connector for resume and sleep callbacks; StopObserving undoes this.
 * Events are moved to the main thread, where a disconnect opens the popup and starts a 60-second
 * timer, and a reconnect cancels the timers and closes the popup. On timeout or Cancel the page is
 * navigated according to TRANSITION_TYPE and observing stops. The popup reference is static, so
 * all instances share it.
 */
using System;
using DeviceApp.Common;
using DeviceApp.Model;
using static DeviceApp.Model.Common.BLEConnector;
using CacheDataProvider;
using DeviceApp.Model.PMS;
using DeviceApp.Resource;
using DeviceApp.View.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    public class PMSDisconnectObserver : IObserver, IDisposable
    {
        /// <summary>
        /// BOTH treats the pair as disconnected only when no present sensor is connected; ONE_SIDE
        /// treats it as disconnected as soon as any present sensor is not connected.
        /// </summary>
        public enum DISCONNECT_TYPE
        {
            BOTH = 0,
            ONE_SIDE = 1,
        };

        public enum TRANSITION_TYPE
        {
            NOT_TRANSITION = 0,
            POP = 1,
            POP_ROOT = 2,
            POP_MODAL = 3,
        }

        /// <summary>
        /// Delay of each one-shot timer; an extension starts a fresh full period instead of adding
        /// time to the running one.
        /// </summary>
        private static readonly uint SEARCH_TIMEOUT_SECONDS = 60;// [s]

        /// <summary>
        /// Either side may be null, for example when the pair is missing; every use checks for null
        /// first.
        /// </summary>
        private PedallingMonitorSensor PMS_R;
        private PedallingMonitorSensor PMS_L;

        private DISCONNECT_TYPE DisconnectType { get; set; }
        private TRANSITION_TYPE TransitionType { get; set; }
        private Page Page { get; set; }
        private bool IsEnableStart { get; set; }

        private bool IsActive { get; set; }

        /// <summary>
        /// Static, so a popup opened by one observer stops other instances from opening their own,
        /// and any instance's ClosePopup removes it.
        /// </summary>
        private static ProcessingPopup DeviceDisconnectingPopup = null;

        /// <summary>
        /// timer1 is the initial search timer and timer2 the single extension; disposing one only
        /// sets a flag, so its platform timer still fires once but does nothing.
        /// </summary>
        private Timer timer1 = null;
        private Timer timer2 = null;

        /// <summary>
        /// Roles come from SensorType: anything other than PMS_R is stored as the left sensor, and
        /// the partner comes from pairPMS.
        /// </summary>
        public PMSDisconnectObserver(DISCONNECT_TYPE dType, TRANSITION_TYPE tType, PedallingMonitorSensor pms, Page page)
        {
            DisconnectType = dType;
            TransitionType = tType;
            Page = page;

            if (pms.SensorType == SENSOR_TYPE.PMS_R)
            {
                PMS_R = pms;
                PMS_L = pms.pairPMS;
            }
            else
            {
                PMS_L = pms;
                PMS_R = pms.pairPMS;
            }
        }

        public PMSDisconnectObserver(DISCONNECT_TYPE dType, TRANSITION_TYPE tType, PedallingMonitorSensor pmsR, PedallingMonitorSensor pmsL, Page page)
        {
            DisconnectType = dType;
            TransitionType = tType;
            Page = page;
            PMS_R = pmsR;
            PMS_L = pmsL;
        }

        ~PMSDisconnectObserver()
        {
            Dispose();
        }

        /// <summary>
        /// Holds no cleanup, so event handlers are detached only through StopObserving,
        /// StopObservationImpl or OnSleep.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// IsActive must be set before StartObservationImpl, which returns early otherwise; with
        /// isEnableStart false the current state is not replayed, so the popup waits for the next
        /// real event.
        /// </summary>
        public void StartObserving(bool isEnableStart = true)
        {
            IsActive = true;

            IsEnableStart = isEnableStart;
            StartObservationImpl();
            App.GetBLEConnector().PushObserver(this);
        }

        /// <summary>
        /// IsActive is cleared first so callbacks already queued on the main thread exit at their
        /// own check.
        /// </summary>
        public void StopObserving()
        {
            IsActive = false;

            StopObservationImpl();
            App.GetBLEConnector().PopObserver(this);
        }

        /// <summary>
        /// peripheral状態変更通知 
        /// </summary>
        private void OnChangeedConnectionStatus(object sender, PedallingMonitorSensorEventArgs e)
        {
            if (IsActive == false)
            {
                return;
            }

            // 現時点では何もしない
            if (App.IsActive == false)
            {
                return;
            }

            // Popup and navigation work must run on the UI thread, while sensor events may arrive
            // on another thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                DoChangeedConnectionStatus(sender, e);
            });
        }

        private void DoChangeedConnectionStatus(object sender, PedallingMonitorSensorEventArgs e)
        {
            // もう一度CHECK
            if (IsActive == false)
            {
                return;
            }

            // 現時点では何もしない
            if (App.IsActive == false)
            {
                return;
            }

            // The decision uses IsDisconnected over both sensors, not only the sender; in BOTH
            // mode, R dropping while L stays connected changes nothing.
            if (e.State == DEVICE_STATUS.CONNECTED)
            {
                // 監視対象のデバイスが「切断状態」以外ならスキャン画面を閉じる
                if (IsDisconnected() == false)
                {
                    TimerCancel();
                    ClosePopup();
                }
            }
            else
            {
                // 監視対象のデバイスが「切断状態」ならスキャン画面を開く
                if (IsDisconnected() == true)
                {
                    // Opens a popup only when no observer has one open.
                    if (DeviceDisconnectingPopup == null)
                    {
                        DeviceDisconnectingPopup = new ProcessingPopup(AppResources.CommonSearchDevice, true);
                        DeviceDisconnectingPopup.CancelButtonClicked += CancelButoon_Clicked;
                        PopupNavigation.Instance.PushAsync(DeviceDisconnectingPopup);

                        TimerCancel();
                        Logger.D(string.Format("Device Search Timer Start({0})", SEARCH_TIMEOUT_SECONDS));
                        timer1 = new Timer(this);
                        timer1.StartTimer();
                    }
                    else
                    {
                        // The extension happens once: only while timer1 exists and timer2 does
                        // not. Example: a disconnect at 0 s starts timer1; another at 30 s cancels
                        // it and starts timer2, expiring at 90 s; a third at 50 s leaves timer2
                        // running.
                        if (timer1 != null && timer2 == null)
                        {
                            if (timer1 != null)
                            {
                                timer1.Dispose();
                                timer1 = null;
                            }

                            Logger.D(string.Format("Device Search Timer Extend({0})", SEARCH_TIMEOUT_SECONDS));
                            timer2 = new Timer(this);
                            timer2.StartTimer();
                        }
                    }
                }
            }
        }

        // 明示的にPopupを閉じる
        public void ClosePopup()
        {
            // The static field is cleared at once, so a repeated call or a new disconnect sees no
            // popup, while the actual removal runs later on the main thread.
            var closeTarget = DeviceDisconnectingPopup;
            if (closeTarget == null)
                return;
            DeviceDisconnectingPopup = null;
            Device.BeginInvokeOnMainThread(async () =>
            {
                Logger.D("Device Search Popup Close");
                await PopupNavigation.Instance.RemovePageAsync(closeTarget);
                closeTarget = null;
            });
        }

        /// <summary>
        /// With both sensors null, BOTH reports disconnected and ONE_SIDE reports connected.
        /// </summary>
        private bool IsDisconnected()
        {
            switch (DisconnectType)
            {
                case DISCONNECT_TYPE.BOTH:
                    if (PMS_R != null && PMS_R.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                    {
                        return false;
                    }

                    if (PMS_L != null && PMS_L.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                    {
                        return false;
                    }

                    return true;
                case DISCONNECT_TYPE.ONE_SIDE:
                    if (PMS_R != null && PMS_R.GetConnectionStatus() != DEVICE_STATUS.CONNECTED)
                    {
                        return true;
                    }

                    if (PMS_L != null && PMS_L.GetConnectionStatus() != DEVICE_STATUS.CONNECTED)
                    {
                        return true;
                    }

                    return false;
            }

            return false;
        }

        /// <summary>
        /// Replays are queued on the main thread, so they run after StartObserving has returned and
        /// registered with the connector; OnResume calls this again with the stored IsEnableStart.
        /// </summary>
        private void StartObservationImpl()
        {
            if (IsActive == false)
            {
                return;
            }

            if (PMS_R != null)
            {
                PMS_R.ChangeConnectionStateEvent += OnChangeedConnectionStatus;

                if (IsEnableStart)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DoChangeedConnectionStatus(this, new PedallingMonitorSensorEventArgs(PMS_R, PMS_R.GetConnectionStatus(), ERROR.SUCCESS, new PMSError()));
                    });
                }
            }

            if (PMS_L != null)
            {
                PMS_L.ChangeConnectionStateEvent += OnChangeedConnectionStatus;

                if (IsEnableStart)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DoChangeedConnectionStatus(this, new PedallingMonitorSensorEventArgs(PMS_L, PMS_L.GetConnectionStatus(), ERROR.SUCCESS, new PMSError()));
                    });
                }
            }
        }

        /// <summary>
        /// Does not clear IsActive, so after OnSleep uses it, OnResume can subscribe again.
        /// </summary>
        public void StopObservationImpl()
        {
            TimerCancel();
            ClosePopup();

            if (PMS_R != null)
            {
                PMS_R.ChangeConnectionStateEvent -= OnChangeedConnectionStatus;
            }

            if (PMS_L != null)
            {
                PMS_L.ChangeConnectionStateEvent -= OnChangeedConnectionStatus;
            }
        }

        private void TimerCancel()
        {
            if (timer1 != null)
            {
                timer1.Dispose();
                timer1 = null;
            }

            if (timer2 != null)
            {
                timer2.Dispose();
                timer2 = null;
            }
        }

        #region IObserver

        /// <summary>
        /// Re-subscribes and, if IsEnableStart, re-checks the current state, reopening the popup
        /// when still disconnected; does nothing after StopObserving because IsActive is false.
        /// </summary>
        void IObserver.OnResume()
        {
            StartObservationImpl();
        }

        /// <summary>
        /// Closes the popup, cancels timers and unsubscribes, leaving IsActive unchanged for the
        /// later resume.
        /// </summary>
        void IObserver.OnSleep()
        {
            StopObservationImpl();
            TimerCancel();
        }

        #endregion

        /// <summary>
        /// One-shot timeout whose cancellation is a flag checked when it fires.
        /// </summary>
        private class Timer : IDisposable
        {
            private PMSDisconnectObserver observer;
            public bool isCancel = false;

            public Timer(PMSDisconnectObserver observer)
            {
                this.observer = observer;
            }

            public void StartTimer()
            {
                // Returning false makes Device.StartTimer fire once. On expiry the popup closes
                // and the page navigates; observing stops here only when Navigation returns true,
                // so with NOT_TRANSITION observation continues and a later disconnect reopens the
                // popup.
                Device.StartTimer(TimeSpan.FromSeconds(SEARCH_TIMEOUT_SECONDS), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (isCancel == false)
                        {
                            Logger.D("Device Search Timer Expire");
                            observer.ClosePopup();
                            if (observer.Navigation())
                            {
                                observer.StopObserving();
                            }
                        }
                    });
                    return false;
                });
            }

            public void Dispose()
            {
                isCancel = true;
            }

            public void Extend()
            {
            }
        }

        #region Button function

        /// <summary>
        /// Timers are cancelled first so an expiry cannot navigate a second time; observing stops
        /// whatever Navigation returns.
        /// </summary>
        void CancelButoon_Clicked(object sender, EventArgs e)
        {
            TimerCancel();
            ClosePopup();
            Navigation();
            StopObserving();
        }

        /// <summary>
        /// Returns true for every type except NOT_TRANSITION, even when the stack is empty; in that
        /// case it stops observing itself. The pop calls are started without awaiting them.
        /// </summary>
        private bool Navigation()
        {
            switch (TransitionType)
            {
                case TRANSITION_TYPE.POP:
                    if (Page.Navigation.NavigationStack.Count > 0)
                    {
                        Page.Navigation.PopAsync();
                    }
                    else
                    {
                        Logger.I("Navigation PopAsync Ignore");
                        StopObserving();
                    }
                    return true;
                case TRANSITION_TYPE.POP_ROOT:
                    if (Page.Navigation.NavigationStack.Count > 0)
                    {
                        Page.Navigation.PopToRootAsync();
                    }
                    else
                    {
                        Logger.I("Navigation PopToRootAsync Ignore");
                        StopObserving();
                    }
                    return true;
                case TRANSITION_TYPE.POP_MODAL:
                    if (Page.Navigation.ModalStack.Count > 0)
                    {
                        Page.Navigation.PopModalAsync();
                    }
                    else
                    {
                        Logger.I("Navigation PopModalAsync Ignore");
                        StopObserving();
                    }
                    return true;
            }

            return false;
        }

        #endregion
    }
}
