/*
 * Runs magnet calibration on a pedalling monitor sensor and its pair, if any, each placed on the
 * left or right side. When the page appears it subscribes to connection and calibration events,
 * sends a start command to each side and shows an indicator until their start answers arrive. The
 * button then has two roles: it starts counting rotations, and once five rotations are counted on
 * each connected side it saves by sending stop commands. StartStopTargets and SaveTargets hold the
 * sensors whose answers are still pending; event handlers empty them and the rest of the page
 * waits on or checks them. When the page disappears without a completed save, calibration is
 * stopped and the event handlers are removed.
 */
using CacheDataProvider;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Common;
using DeviceApp.ViewModel;
using DeviceApp.Model.Common;
using DeviceApp.Model.PMS;
using DeviceApp.View.Popup;
using static DeviceApp.Model.Common.BLEConnector;
using DeviceApp.Model;
using DeviceApp.Resource;
using System.Threading.Tasks;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class S005 : ControlAppContentPage
    {
        /// <summary>
        /// Pms is the sensor the page was opened with and PairPms is its pair; LeftPms and RightPms
        /// point to these same objects by side.
        /// </summary>
        private PedallingMonitorSensor Pms = null;
        private PedallingMonitorSensor PairPms = null;
        private PedallingMonitorSensor LeftPms = null;
        private PedallingMonitorSensor RightPms = null;
        /// <summary>
        /// Set only when every save answer has arrived; afterwards a reconnect does not restart
        /// calibration and DoDisappearing skips the stop step.
        /// </summary>
        private bool IsCompleted { get; set; }
        /// <summary>
        /// Set in DoDisappearing so that a connect event arriving after the page has left does not
        /// start calibration again.
        /// </summary>
        private bool IsIgnore { get; set; }
        private PMSDisconnectObserver PMSDisconnectObserver;
        /// <summary>
        /// True from the start press until the save finishes; it decides whether a rotation event
        /// sets the baseline or counts progress.
        /// </summary>
        private bool IsStart = false;
        private bool IsWizard = false;
        /// <summary>
        /// CountL is rotations since the start press: if Start_CountL is 12 and an event reports
        /// 17, CountL is 5.
        /// </summary>
        private uint CountL = 0;
        private uint Start_CountL = 0;
        private uint CountR = 0;
        private uint Start_CountR = 0;
        private ToolbarItem CloseMenu = null;
        private ProcessingPopup WarningPopup = null;
        private PopupPage StartStopPopup = null;
        private PopupPage SavePopup = null;
        /// <summary>
        /// Sensors whose start or stop answer has not arrived yet; DoDisappearing polls this list
        /// until it is empty.
        /// </summary>
        private IList<PedallingMonitorSensor> StartStopTargets = new List<PedallingMonitorSensor>();
        /// <summary>
        /// Sensors whose save answer has not arrived; while it is non-empty, OnDisappearing and
        /// OnResume do nothing.
        /// </summary>
        private IList<PedallingMonitorSensor> SaveTargets = new List<PedallingMonitorSensor>();
        /// <summary>
        /// SaveError is reset at each save, and only the first failure of that save is stored,
        /// together with its PMSError.
        /// </summary>
        private ERROR SaveError = ERROR.SUCCESS;
        private PMSError SavePMSError;
        /// <summary>
        /// Starting at uint.MaxValue means the first calibration error on a side opens the warning;
        /// a later error with the same cadence on that side does not reopen it.
        /// </summary>
        private uint LastWarningRightCadence = uint.MaxValue;
        private uint LastWarningLeftCadence = uint.MaxValue;

        public S005(PedallingMonitorSensor p, bool isWizard)
        {
            InitializeComponent();
            IsWizard = isWizard;
            Pms = p;
            PairPms = Pms.pairPMS;
            // Watches the given sensor for a one-side disconnect and pops the modal page when it
            // happens.
            PMSDisconnectObserver = new PMSDisconnectObserver(PMSDisconnectObserver.DISCONNECT_TYPE.ONE_SIDE, PMSDisconnectObserver.TRANSITION_TYPE.POP_MODAL, p, this);

            // Any sensor type other than PMS_L is placed on the right side, and the pair, when
            // present, takes the other side.
            if (Pms.SensorType == SENSOR_TYPE.PMS_L)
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
                if (PairPms != null)
                {
                    LeftPms = PairPms;
                }
            }

            // Outside the wizard, a Close item is placed first in the toolbar; inside the wizard,
            // the Next controls are shown instead.
            if (!isWizard)
            {

                CloseMenu = new ToolbarItem()
                {
                    Text = AppResources.Close,
                    Priority = 1,
                };

                CloseMenu.Clicked += async (s, e) =>
                {
                    await NavigationU.SafePopModalAsync(Navigation, typeof(S005));
                };

                ToolbarItems.Insert(0, CloseMenu);
            }
            else
            {
                next.IsVisible = true;
                NextLayout.IsVisible = true;
            }

            boxLine.IsVisible = false;

        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // The two device panels split the width after a 35-unit margin: a width of 375 gives
            // 170 each.
            leftDevice.WidthRequest = rightDevice.WidthRequest = (Width - 35) / 2;

        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (LeftPms != null)
            {
                leftModelNumber.Text = LeftPms.PMSModel.ToModelName(LeftPms.SensorType);
                leftDeviceId.Text = LeftPms?.DeviceID;
            }
            if (RightPms != null)
            {
                rightModelNumber.Text = RightPms.PMSModel.ToModelName(RightPms.SensorType);
                rightDeviceId.Text = RightPms?.DeviceID;
            }

            UpdateStatusIcon();

            boxLine.IsVisible = true;

            // These subscriptions are removed in DoDisappearing, so each appearance adds exactly
            // one handler per event.
            if (LeftPms != null)
            {
                LeftPms.ChangeConnectionStateEvent += OnChageConnectionState;
                LeftPms.MagnetCalibrationEvent += LeftPms_MagnetCalibrationEvent;
            }
            if (RightPms != null)
            {
                RightPms.ChangeConnectionStateEvent += OnChageConnectionState;
                RightPms.MagnetCalibrationEvent += RightPms_MagnetCalibrationEvent;
            }

            // Returning false makes this a one-shot timer, so the alert is shown once, about a
            // second after the page appears.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", AppResources.S005Popup, AppResources.OK);
                });
                return false;
            });

            PMSDisconnectObserver.StartObserving(true);

            // This indicator stays up until every start answer has arrived, or is closed earlier
            // by a one-side restart or a disconnect.
            StartStopPopup = new ActiveIndicator();
            await PopupNavigation.Instance.PushAsync(StartStopPopup, true);

            // The start commands are sent when the page appears, so sensors are already
            // calibrating before the start button is pressed.
            StartMagnetCalibration();


            IsCompleted = false;
            calibration.Text = AppResources.S005CalibrationStart;
            calibration.IsEnabled = true;

            guide.Value = AppResources.S005Guide;
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();

            // While a save is pending, teardown is left to Completed, which calls DoDisappearing
            // when the app is not active.
            if (SaveTargets.Count() == 0)
            {
                await DoDisappearing();
            }
        }

        /// <summary>
        /// Under an indicator it waits for pending start answers, sends stop to each side, then
        /// waits for those stop answers; the lists are emptied only by calibration events or
        /// disconnects.
        /// </summary>
        private async Task DoDisappearing()
        {
            IsIgnore = true;
            PMSDisconnectObserver.StopObserving();

            if (!IsCompleted)
            {
                ActiveIndicator popup = new ActiveIndicator();
                await PopupNavigation.Instance.PushAsync(popup, true);

                while (StartStopTargets.Count != 0)
                {
                    await Task.Delay(100);
                }
                StopMagnetCalibration();
                while (StartStopTargets.Count != 0)
                {
                    await Task.Delay(100);
                }
                await PopupNavigation.Instance.RemovePageAsync(popup, true);
            }

            if (LeftPms != null)
            {
                LeftPms.ChangeConnectionStateEvent -= OnChageConnectionState;
                LeftPms.MagnetCalibrationEvent -= LeftPms_MagnetCalibrationEvent;
            }
            if (RightPms != null)
            {
                RightPms.ChangeConnectionStateEvent -= OnChageConnectionState;
                RightPms.MagnetCalibrationEvent -= RightPms_MagnetCalibrationEvent;
            }

        }

        /// <summary>
        /// When no save is pending, it clears the calibration processing flag and reconnects, as
        /// Completed does at the end of a save.
        /// </summary>
        public override void OnResume()
        {
            if (SaveTargets.Count == 0)
            {
                App.GetBLEConnector().UnsetProcessing(BLEConnector.PROCESSING_TYPE.MAGNET_CALIBRATION);
                App.GetBLEConnector().Connect(TARGET.PMS);
            }
        }

        public override void OnSleep()
        {
        }

        /// <summary>
        /// The list is rebuilt from both sides; the calls are not awaited, and their answers arrive
        /// as MagnetCalibrationEvent.
        /// </summary>
        private void StartMagnetCalibration()
        {
            StartStopTargets.Clear();
            if (LeftPms != null)
            {
                StartStopTargets.Add(LeftPms);
            }
            if (RightPms != null)
            {
                StartStopTargets.Add(RightPms);
            }

            foreach (var t in StartStopTargets)
            {
                t.StartMagnetCalibrationAsync();
            }
        }

        /// <summary>
        /// Used after a reconnect: the sensor is appended without clearing the list, and the
        /// indicator is closed immediately instead of waiting for the answer.
        /// </summary>
        private void StartMagnetCalibrationOneSide(PedallingMonitorSensor pms)
        {
            StartStopTargets.Add(pms);
            PopupUtility.ClosePopup(ref StartStopPopup);
            pms.StartMagnetCalibrationAsync();

        }

        private void StopMagnetCalibration()
        {
            StartStopTargets.Clear();
            if (LeftPms != null)
            {
                StartStopTargets.Add(LeftPms);
            }
            if (RightPms != null)
            {
                StartStopTargets.Add(RightPms);
            }

            foreach (var t in StartStopTargets)
            {
                // Stop here passes true, while the save in Calibration_Clicked passes false; both
                // answer through the same event.
                t.StopMagnetCalibrationAsync(true);
            }
        }

        void RightPms_MagnetCalibrationEvent(object sender, MagnetCalibrationEventArgs e)
        {
            // All handling runs on the main thread because it changes controls and the shared
            // target lists.
            Device.BeginInvokeOnMainThread(async () =>
            {
                switch (e.Operation)
                {
                    // A start answer clears that sensor's pending entry; the last one closes the
                    // start indicator.
                    case PMS_OPERATION.PMS_OPE_START:
                        if (StartStopTargets.Contains(e.PMS))
                        {
                            StartStopTargets.Remove(e.PMS);
                            if (StartStopTargets.Count == 0)
                            {
                                PopupUtility.ClosePopup(ref StartStopPopup);
                            }
                        }
                        break;
                    // A stop answer for a sensor in SaveTargets counts as a save result; it is
                    // also removed from StartStopTargets, which DoDisappearing waits on.
                    case PMS_OPERATION.PMS_OPE_STOP:
                        if (SaveTargets.Contains(e.PMS))
                        {
                            SaveTargets.Remove(e.PMS);
                            await Completed(e.Error, e.PMSError);
                        }
                        if (StartStopTargets.Contains(e.PMS))
                        {
                            StartStopTargets.Remove(e.PMS);
                        }
                        break;
                }

                // A calibration error opens the warning popup, and any other result closes it.
                if (e.Error == ERROR.MAGNET_CALIBRATION)
                {
                    if (e.Cadence != LastWarningRightCadence)
                    {
                        OpenWarningPopup();
                    }

                    LastWarningRightCadence = e.Cadence;
                }
                else
                {
                    CloseWarningPopup();
                }

                // A rotation count equal to int.MaxValue means there is no count, so counting is
                // skipped.
                if (e.RotationCount == (uint)int.MaxValue)
                {
                    return;
                }

                // Before the start press, each event moves the baseline, so counting begins from
                // the last value seen: with a baseline of 40, a report of 45 shows 5/5.
                if (IsStart)
                {
                    CountR = e.RotationCount - Start_CountR;
                    countR.Text = CountR.ToString() + "/5";
                    // Save is offered when the right side has 5 rotations and the left side is
                    // absent, not connected, or also at 5; with left connected at 3, the left
                    // handler offers Save once it reaches 5.
                    if (RightPms != null && CountR >= 5 && ((LeftPms == null || LeftPms.GetConnectionStatus() != DEVICE_STATUS.CONNECTED) || (LeftPms != null && CountL >= 5)))
                    {
                        calibration.Text = AppResources.S005Save;
                        calibration.IsEnabled = true;
                        guide.Value = AppResources.S005SaveGuide;
                    }
                    if (RightPms == null && CountR >= 5)
                    {
                        calibration.Text = AppResources.S005Save;
                        calibration.IsEnabled = true;
                        guide.Value = AppResources.S005SaveGuide;
                    }
                }
                else
                {
                    countR.Text = e.RotationCount.ToString();
                    Start_CountR = e.RotationCount;
                }
            });
        }

        /// <summary>
        /// Mirrors the right-side handler, using the left counters, the left warning cadence and
        /// the countL label.
        /// </summary>
        void LeftPms_MagnetCalibrationEvent(object sender, MagnetCalibrationEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                switch (e.Operation)
                {
                    case PMS_OPERATION.PMS_OPE_START:
                        if (StartStopTargets.Contains(e.PMS))
                        {
                            StartStopTargets.Remove(e.PMS);
                            if (StartStopTargets.Count == 0)
                            {
                                PopupUtility.ClosePopup(ref StartStopPopup);
                            }
                        }
                        break;
                    case PMS_OPERATION.PMS_OPE_STOP:
                        if (SaveTargets.Contains(e.PMS))
                        {
                            SaveTargets.Remove(e.PMS);
                            await Completed(e.Error, e.PMSError);
                        }
                        if (StartStopTargets.Contains(e.PMS))
                        {
                            StartStopTargets.Remove(e.PMS);
                        }
                        break;
                }

                if (e.Error == ERROR.MAGNET_CALIBRATION)
                {
                    if (e.Cadence != LastWarningLeftCadence)
                    {
                        OpenWarningPopup();
                    }

                    LastWarningLeftCadence = e.Cadence;
                }
                else
                {
                    CloseWarningPopup();
                }

                if (e.RotationCount == (uint)int.MaxValue)
                {
                    return;
                }

                if (IsStart)
                {
                    CountL = e.RotationCount - Start_CountL;
                    countL.Text = CountL.ToString() + "/5";
                    // Same rule from the left: the left side needs 5 rotations, and the right side
                    // must be absent, disconnected or at 5.
                    if(LeftPms != null && CountL >= 5 && ((RightPms == null || RightPms.GetConnectionStatus() != DEVICE_STATUS.CONNECTED) || (RightPms != null&& CountR >= 5)))
                    {
                        calibration.Text = AppResources.S005Save;
                        calibration.IsEnabled = true;
                        guide.Value = AppResources.S005SaveGuide;
                    }
                    if(LeftPms == null && CountL >= 5)
                    {
                        calibration.Text = AppResources.S005Save;
                        calibration.IsEnabled = true;
                        guide.Value = AppResources.S005SaveGuide;
                    }
                }
                else
                {
                    countL.Text = e.RotationCount.ToString();
                    Start_CountL = e.RotationCount;
                }
            });
        }

        /// <summary>
        /// Called once per save answer or disconnect; it finishes only when SaveTargets is empty
        /// and counting is active. For example, if left fails and right succeeds, the failure text
        /// shows the left side's PMSError.
        /// </summary>
        private async Task Completed(ERROR error, PMSError pmsError)
        {
            // The first failed answer of a save is kept, so a later success does not hide it.
            if (SaveError == ERROR.SUCCESS)
            {
                SaveError = error;
                SavePMSError = pmsError;
            }
            if (SaveTargets.Count() == 0 && IsStart)
            {
                IsCompleted = true;
                if (SaveError == ERROR.SUCCESS)
                {
                    calibration.Text = AppResources.S005Saved;
                }
                else
                {
                    // The failure text is the resource text followed by the PMSError's own string
                    // form.
                    calibration.Text = AppResources.Failure + SavePMSError.ToString();

                }
                calibration.IsEnabled = false;
                IsStart = false;

                next.IsEnabled = true;

                // Restores the back button and Close item that were disabled when the save began.
                if (IsWizard)
                {
                    NavigationPage.SetHasBackButton(this, true);
                }
                if (CloseMenu != null)
                {
                    CloseMenu.IsEnabled = true;
                }
                if (IsWizard)
                {
                    next.IsVisible = true;
                    NextLayout.IsVisible = true;
                }

                guide.Value = AppResources.ProcessDone;
                guide.ValueColor = Color.Red;
                guide.HorizontalOptions = LayoutOptions.Center;

                // Closes the save indicator, then undoes the processing flag and connection cancel
                // made before the stop commands.
                PopupUtility.ClosePopup(ref SavePopup);
                // When the app is not active, OnResume will not run this step, so the page
                // teardown runs here instead.
                if (App.IsActive)
                {
                    App.GetBLEConnector().UnsetProcessing(BLEConnector.PROCESSING_TYPE.MAGNET_CALIBRATION);
                    App.GetBLEConnector().Connect(TARGET.PMS);
                }
                else
                {
                    await DoDisappearing();
                }
            }
        }

        /// <summary>
        /// Only one warning popup is kept; the stored reference tells whether it is open.
        /// </summary>
        private void OpenWarningPopup()
        {
            if (WarningPopup != null)
            {
                return; // すでに開いてます
            }
            WarningPopup = new ProcessingPopup(AppResources.S005Popup2, false, true);
            PopupNavigation.Instance.PushAsync(WarningPopup, true);
        }

        /// <summary>
        /// If the popup stack is already empty, only the stored reference is cleared.
        /// </summary>
        private void CloseWarningPopup()
        {
            // The warning popup itself is removed, even when an indicator has been pushed above it.
            if (WarningPopup != null && PopupNavigation.Instance.PopupStack.Count > 0)
            {

                PopupNavigation.Instance.RemovePageAsync(WarningPopup, true);
                WarningPopup = null;
            }
            else if (WarningPopup != null && PopupNavigation.Instance.PopupStack.Count == 0)
            {
                WarningPopup = null;   // Popupがないのに閉じようとしてた
            }
        }

        /// <summary>
        /// A disconnect counts as a failed save answer with an empty PMSError and as an answered
        /// start or stop, so no wait is left open. A connect restarts calibration on that side
        /// unless the page is leaving or done.
        /// </summary>
        public void OnChageConnectionState(object o, PedallingMonitorSensorEventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                switch (eventArgs.State)
                {
                    case DEVICE_STATUS.DISCONNECTED:
                        if (SaveTargets.Contains(eventArgs.PMS))
                        {
                            SaveTargets.Remove(eventArgs.PMS);
                            await Completed(ERROR.DISCONNECTED_ERROR, new PMSError());
                        }
                        if (StartStopTargets.Contains(eventArgs.PMS))
                        {
                            StartStopTargets.Remove(eventArgs.PMS);
                            PopupUtility.ClosePopup(ref StartStopPopup);
                        }
                        break;
                    case DEVICE_STATUS.CONNECTED:
                        if (!IsIgnore && !IsCompleted)
                        {
                            StartMagnetCalibrationOneSide(eventArgs.PMS);
                        }
                        break;
                    default:
                        break;
                }
                // The status icons are refreshed after every connection change, whatever the
                // state.
                UpdateStatusIcon();
            });

        }
        /// <summary>
        /// For each present side, shows the connected icon or a searching indicator from the
        /// current connection status.
        /// </summary>
        private void UpdateStatusIcon()
        {
            if (LeftPms != null)
            {
                if (LeftPms.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
                {
                    leftStateIcon.Source = "p0511_icon.png";
                    leftStateIcon.IsVisible = true;
                    leftState.Text = AppResources.Connected;
                    leftIndicator.IsVisible = false;
                }
                else
                {
                    leftStateIcon.Source = "p0513_icon.png";
                    leftStateIcon.IsVisible = false;
                    leftState.Text = AppResources.Searching;
                    leftIndicator.IsVisible = true;
                }
            }
            if (RightPms != null)
            {
                if (RightPms.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
                {
                    rightStateIcon.Source = "p0511_icon.png";
                    rightStateIcon.IsVisible = true;
                    rightState.Text = AppResources.Connected;
                    rightIndicator.IsVisible = false;
                }
                else
                {
                    rightStateIcon.Source = "p0513_icon.png";
                    rightStateIcon.IsVisible = false;
                    rightState.Text = AppResources.Searching;
                    rightIndicator.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// The button's current text selects the action. The start step only arms counting, since
        /// calibration already runs. The save step sends a stop to each side, and the answers
        /// arrive through the event handlers.
        /// </summary>
        private async void Calibration_Clicked(object sender, EventArgs e)
        {
            if (calibration.Text.Equals(AppResources.S005CalibrationStart))
            {
                calibration.Text = AppResources.S005Calibrating;
                calibration.IsEnabled = false;
                detail.IsVisible = false;
                guide.Value = AppResources.S005CalibratingGuide;
                IsStart = true;

                next.IsEnabled = false;
            }
            else if (calibration.Text.Equals(AppResources.S005Save))
            {
                calibration.IsEnabled = false;

                SaveTargets.Clear();
                SaveError = ERROR.SUCCESS;
                if (LeftPms != null)
                {
                    SaveTargets.Add(LeftPms);
                }
                if (RightPms != null)
                {
                    SaveTargets.Add(RightPms);
                }
                // With no sensors there is nothing to save, and the button stays disabled.
                if (SaveTargets.Count == 0)
                {
                    return;
                }
                if (IsWizard)
                {
                    NavigationPage.SetHasBackButton(this, false);
                }
                if (CloseMenu != null)
                {
                    CloseMenu.IsEnabled = false;
                }

                // An open save indicator is reused; Completed closes it.
                if (SavePopup == null)
                {
                    SavePopup = new ActiveIndicator();
                    await PopupNavigation.Instance.PushAsync(SavePopup, true);
                }

                // A copy is iterated because the event handlers remove entries from SaveTargets
                // during the awaits below.
                List<PedallingMonitorSensor> tmp = new List<PedallingMonitorSensor>(SaveTargets);

                // The calibration processing flag is set and pending connecting is cancelled
                // before the stop commands; Completed or OnResume undoes both.
                App.GetBLEConnector().SetProcessing(BLEConnector.PROCESSING_TYPE.MAGNET_CALIBRATION);
                await App.GetBLEConnector().CancelConnect(true);

                foreach (var pms in tmp)
                {
                    await pms.StopMagnetCalibrationAsync(false);
                }
            }
        }

        private async void Next_Clicked(object sender, EventArgs e)
        {
            // Continues the wizard on the zero point calibration page with the same sensor.
            await NavigationU.SafePushAsync(Navigation, new S002PmsZeroPointCalibrate(Pms, true));
        }
        private void Detail_Clicked(object sender, EventArgs e)
        {
            // Opens the detail link from the resources in the external browser through the
            // platform navigation service.
            var service = DependencyService.Get<INativeNavigateService>();
            var url = AppResources.S005DetailLink;
            Logger.D("Show Detail_Clicked " + url);
            service.ShowWebPageWithExternalBrowzer(url);
        }
    }
}
