/*
 * Lets the user switch a left/right pair of pedalling sensors between pedalling-monitor, single
 * and dual power-meter modes, showing each side's connection state and current mode. A button
 * press makes ChangeMode build a queue of connected sensors, pause the shared BLE connector and
 * command only the first sensor. Each PMS_OPE_START raised by a sensor's ChangeModeEvent moves
 * that sensor from modeChangeTargets to modeChangings and commands the next one, and each
 * PMS_OPE_STOP removes it. When both lists are empty the result is shown, modes are re-read and,
 * if the app is active, the connector resumes; a disconnect during a change drains the lists and
 * ends the batch as failed. Page teardown is deferred while either list is non-empty.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using DeviceApp.ViewModel;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.PMS;
using DeviceApp.Model;
using DeviceApp.Resource;
using DeviceApp.View.Popup;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class S003ModeSelection : ControlAppContentPage
    {
        /// <summary>
        /// Sensor the page was opened for; the constructor takes its pairPMS as PairPms and maps
        /// the two onto LeftPMS and RightPMS by sensor type.
        /// </summary>
        private PedallingMonitorSensor Pms;
        private PedallingMonitorSensor PairPms;

        private PedallingMonitorSensor LeftPMS;
        private PedallingMonitorSensor RightPMS;

        /// <summary>
        /// Built in the constructor, started in OnAppearing and stopped in DoDisappearing.
        /// </summary>
        private PMSDisconnectObserver PMSDisconnectObserver;
        /// <summary>
        /// Outcome of the current batch: reset to SUCCESS when a batch starts and then set from
        /// STOP events as described in OnModeChangedEvent.
        /// </summary>
        private ERROR Error { get; set; }

        /// <summary>
        /// Mode sent to every queued sensor; ChangeMode can lower it from dual to single after the
        /// user confirms.
        /// </summary>
        private PMS_MODE targetMode;

        /// <summary>
        /// Sensors queued but not yet reported as started; index 0 is always the one commanded
        /// next, and ChangeMode adds the right side before the left.
        /// </summary>
        private IList<PedallingMonitorSensor> modeChangeTargets = new List<PedallingMonitorSensor>();
        /// <summary>
        /// Sensors that reported start and still await their stop; a change counts as in progress
        /// while either this list or modeChangeTargets is non-empty, which OnDisappearing and
        /// OnResume check.
        /// </summary>
        private IList<PedallingMonitorSensor> modeChangings = new List<PedallingMonitorSensor>();

        /// <summary>
        /// Shown while a batch runs and closed through PopupUtility.ClosePopup once both lists are
        /// empty.
        /// </summary>
        private PopupPage ProcessingPopup;

        /// <summary>
        /// Connection handlers are attached to both sensors. A PMS_L sensor becomes LeftPMS and its
        /// pair RightPMS; any other type becomes RightPMS with the pair as LeftPMS, so a lone
        /// sensor leaves the other side null.
        /// </summary>
        public S003ModeSelection(PedallingMonitorSensor p, bool isWizard)
        {
            InitializeComponent();

            Pms = p;
            PMSDisconnectObserver = new PMSDisconnectObserver(PMSDisconnectObserver.DISCONNECT_TYPE.ONE_SIDE, PMSDisconnectObserver.TRANSITION_TYPE.POP_MODAL, p, this);

            PairPms = Pms.pairPMS;
            Pms.ChangeConnectionStateEvent += OnChangedConnectionStatus;
            if (PairPms != null)
            {
                PairPms.ChangeConnectionStateEvent += OnChangedConnectionStatus;
            }
            if (Pms.SensorType == SENSOR_TYPE.PMS_L)
            {
                LeftPMS = Pms;
                if (PairPms != null)
                {
                    RightPMS = PairPms;
                }
            }
            else
            {
                RightPMS = Pms;
                if (PairPms != null)
                {
                    LeftPMS = PairPms;
                }
            }

            // Outside the wizard a Close item pops this modal page; inside it NextLayout is shown
            // instead (set at the end), so the page offers only one of the two exits.
            if (!isWizard)
            {
                ToolbarItem close = new ToolbarItem() { Text = AppResources.Close, Priority = 1 };
                close.Clicked += async (s, e) =>
                {
                    await Navigation.SafePopModalAsync(typeof(S003ModeSelection), true);
                };
                ToolbarItems.Insert(0, close);
            }

            // Next stays disabled and the previous result stays hidden until a batch finishes in
            // OnModeChangedEvent or OnChangedConnectionStatus.
            pmsModeButton.Clicked += (s, e) =>
            {
                nextButton.IsEnabled = false;
                commandText.IsVisible = false;

                ChangeMode(PMS_MODE.PEDALLING_MONITOR_MODE);
            };

            singleDualModeButton.Clicked += (s, e) =>
            {
                nextButton.IsEnabled = false;
                commandText.IsVisible = false;

                // Dual mode needs both sides; a lone sensor is asked for single mode. This matches
                // the label UpdateButton gives the button, because both sides are set exactly when
                // PairPms exists.
                if (LeftPMS != null && RightPMS != null)
                {
                    ChangeMode(PMS_MODE.DUAL_POWER_METER);
                }
                else
                {
                    ChangeMode(PMS_MODE.SINGLE_POWER_METER);
                }
            };

            nextButton.Clicked += async (s, e) =>
            {
                // Routing uses the cached mode of Pms: either power-meter mode goes to
                // S002PmsZeroPointCalibrate, and any other mode goes to S005.
                if (Pms.PMSMode == PMS_MODE.SINGLE_POWER_METER || Pms.PMSMode == PMS_MODE.DUAL_POWER_METER)
                {
                    await Navigation.SafePushAsync(new S002PmsZeroPointCalibrate(Pms, true), true);
                }
                else
                {
                    await Navigation.SafePushAsync(new S005(Pms, true), true);
                }
            };

            NextLayout.IsVisible = isWizard;
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Splits the page width between the two device panels, e.g. a width of 375 gives (375
            // - 35) / 2 = 170 for each.
            devLeft.WidthRequest = devRight.WidthRequest = (this.Width - 35) / 2;
        }
        /// <summary>
        /// The observer starts and the static labels are filled first; UpdateModeAsync runs last
        /// because it awaits device queries behind a busy popup.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            PMSDisconnectObserver.StartObserving(true);
            if (LeftPMS != null)
            {
                modelNumLeft.Text = LeftPMS.PMSModel.ToModelName(LeftPMS.SensorType);
                deviceLeftID.Text = LeftPMS?.DeviceID;
            }
            if (RightPMS != null)
            {
                modelNumRight.Text = RightPMS.PMSModel.ToModelName(RightPMS.SensorType);
                deviceRightID.Text = RightPMS?.DeviceID;
            }
            UpdateConnectionStatus();
            UpdateButton();

            await UpdateModeAsync();
        }
        /// <summary>
        /// A connected side is queued when the target differs from its cached mode, or always when
        /// the target is dual. The switch below then prunes the queue. For example, if both sides
        /// are connected and in dual mode and the target is pedalling monitor, both are queued, the
        /// left is removed, and only the right is commanded.
        /// </summary>
        private async void ChangeMode(PMS_MODE mode)
        {
            targetMode = mode;
            // 左右どちらか一方の場合同じモードになる場合があるが、モード変更があるか不明な為、モード変更可能な時はすべて列挙する。

            if (RightPMS != null && RightPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                if ((targetMode == PMS_MODE.DUAL_POWER_METER || targetMode != RightPMS.PMSMode))
                {
                    modeChangeTargets.Add(RightPMS);
                    System.Diagnostics.Debug.WriteLine("S003ModeSelection - ChangeMode add: RightPMS");
                }
            }
            if (LeftPMS != null && LeftPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                if ((targetMode == PMS_MODE.DUAL_POWER_METER || targetMode != LeftPMS.PMSMode))
                {
                    modeChangeTargets.Add(LeftPMS);
                    System.Diagnostics.Debug.WriteLine("S003ModeSelection - ChangeMode add: LeftPMS");
                }
            }

            string deviceId = null;
            switch (targetMode)
            {
                case PMS_MODE.PEDALLING_MONITOR_MODE:
                    // When both sensors are currently dual, only the right sensor is commanded;
                    // the left is dropped from the queue.
                    if (Pms != null && Pms.PMSMode == PMS_MODE.DUAL_POWER_METER && PairPms != null && PairPms.PMSMode == PMS_MODE.DUAL_POWER_METER)
                    {
                        if (modeChangeTargets.Contains(LeftPMS))
                        {
                            modeChangeTargets.Remove(LeftPMS);
                        }
                    }
                    break;
                case PMS_MODE.DUAL_POWER_METER:
                    // If the right side is already dual, the user must confirm. On OK the target
                    // becomes single and only the right sensor is commanded; on Cancel the queue
                    // is emptied and nothing is sent.
                    if (RightPMS != null && RightPMS.PMSMode == PMS_MODE.DUAL_POWER_METER)
                    {
                        bool answer = await DisplayAlert("", AppResources.S003ForceSwitchSingle, AppResources.OK, AppResources.Cancel);
                        // The alert awaits user input; if the page left the foreground meanwhile,
                        // no command is sent: the queue is emptied and the teardown that
                        // OnDisappearing skipped for it runs now.
                        if (!IsForeground)
                        {
                            modeChangeTargets.Clear();
                            DoDisappearing();
                            return;
                        }
                        if (answer)
                        {
                            targetMode = PMS_MODE.SINGLE_POWER_METER;
                            if (modeChangeTargets.Contains(LeftPMS))
                            {
                                modeChangeTargets.Remove(LeftPMS);
                            }
                        }
                        else
                        {
                            modeChangeTargets.Clear();
                            return;
                        }
                    }
                    else
                    {
                        // A dual target queues every connected side, so a count of 2 means both
                        // are connected; otherwise the request is dropped without a message.
                        if (modeChangeTargets.Count != 2)
                        {
                            modeChangeTargets.Clear();
                            return;
                        }
                        // LeftPMS is non-null here because both sides were queued; a left side
                        // already in dual mode is not commanded again.
                        if (LeftPMS.PMSMode == PMS_MODE.DUAL_POWER_METER)
                        {
                            modeChangeTargets.Remove(LeftPMS);
                        }
                        // The right side is queued first, so index 0 is the right sensor here. It
                        // gets the left sensor's DeviceID with PMS_L_DEVICE_NAME removed, e.g.
                        // that name followed by a suffix becomes just the suffix.
                        if (modeChangeTargets.Count > 0 && modeChangeTargets[0].SensorType == SENSOR_TYPE.PMS_R)
                        {
                            deviceId = LeftPMS.DeviceID.Replace(DeviceApp.Model.Define.PMS_L_DEVICE_NAME, "");
                        }
                    }
                    break;
            }

            // The batch starts here: mode labels are blanked for connected sides, Error is reset,
            // and the connector is marked as processing MODE_CHANGE and its connect is cancelled
            // before the popup appears.
            if (modeChangeTargets.Count > 0)
            {
                if (LeftPMS != null && LeftPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    leftPedallingMode.Text = AppResources.Empty;
                }
                if (RightPMS != null && RightPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    rightPedallingMode.Text = AppResources.Empty;
                }

                Error = ERROR.SUCCESS;
                App.GetBLEConnector().SetProcessing(Model.Common.BLEConnector.PROCESSING_TYPE.MODE_CHANGE);
                await App.GetBLEConnector().CancelConnect(true);
                ProcessingPopup = new ProcessingPopup(AppResources.S003switchingMode);
                await PopupNavigation.Instance.PushAsync(ProcessingPopup);
                // Only the first queued sensor is subscribed and commanded; the rest are chained
                // from its PMS_OPE_START in OnModeChangedEvent.
                modeChangeTargets[0].ChangeModeEvent += OnModeChangedEvent;
                System.Diagnostics.Debug.WriteLine("S003ModeSelection - ChangeMode start : ChangeModeAsync" + modeChangeTargets[0].SensorType);
                // This call is not awaited, so ChangeMode returns while the sensor works; progress
                // arrives only through ChangeModeEvent.
                modeChangeTargets[0].ChangeModeAsync(targetMode, deviceId);
            }
        }
        /// <summary>
        /// Returns true when Pms or PairPms has a cached mode other than mode, i.e. switching to
        /// mode would change at least one side. Null sensors are skipped, so with both null the
        /// result is false.
        /// </summary>
        private bool IsProcessing(PMS_MODE mode)
        {
            if (Pms != null && Pms.PMSMode != mode)
            {
                return true;
            }
            if (PairPms != null && PairPms.PMSMode != mode)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Teardown is skipped while a change is queued or running. It can then run from
        /// OnModeChangedEvent when the app is inactive at completion, or from ChangeMode when the
        /// confirm alert returns off the foreground.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (modeChangings.Count == 0 && modeChangeTargets.Count == 0)
            {
                DoDisappearing();
            }
        }
        /// <summary>
        /// Removes both handlers from both sensors, including ChangeModeEvent handlers that a STOP
        /// or a disconnect may already have removed.
        /// </summary>
        private void DoDisappearing()
        {
            PMSDisconnectObserver.StopObserving();
            Pms.ChangeModeEvent -= OnModeChangedEvent;
            Pms.ChangeConnectionStateEvent -= OnChangedConnectionStatus;

            if (PairPms != null)
            {
                PairPms.ChangeModeEvent -= OnModeChangedEvent;
                PairPms.ChangeConnectionStateEvent -= OnChangedConnectionStatus;
            }
        }
        /// <summary>
        /// All work runs on the main thread, so changes to the two lists and to the controls happen
        /// in sequence with the button handlers.
        /// </summary>
        public void OnModeChangedEvent(object o, ChangeModeEventArgs args)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                System.Diagnostics.Debug.WriteLine($"ModeChange checking: {args.PMS.SensorType}");
                if (args.Operation == PMS_OPERATION.PMS_OPE_START)
                {
                    // START moves the sensor from the queue to the running list; if sensors remain
                    // queued, the next one is subscribed and commanded, and that call is awaited
                    // here.
                    if (modeChangeTargets.Contains(args.PMS))
                    {
                        modeChangeTargets.Remove(args.PMS);
                        modeChangings.Add(args.PMS);
                    }
                    if (modeChangeTargets.Count > 0)
                    {
                        System.Diagnostics.Debug.WriteLine("S003ModeSelection OnModeChanged : ChangeModeAsync" + modeChangeTargets[0].SensorType);
                        string deviceId = null;
                        // Uses the same rule as ChangeMode: a right sensor receives the left
                        // sensor's ID with PMS_L_DEVICE_NAME removed.
                        if (modeChangeTargets[0].SensorType == SENSOR_TYPE.PMS_R)
                        {
                            deviceId = LeftPMS.DeviceID.Replace(DeviceApp.Model.Define.PMS_L_DEVICE_NAME, "");
                        }
                        modeChangeTargets[0].ChangeModeEvent += OnModeChangedEvent;
                        await modeChangeTargets[0].ChangeModeAsync(targetMode, deviceId);
                    }
                }
                else if (args.Operation == PMS_OPERATION.PMS_OPE_STOP)
                {
                    // A STOP for a running sensor unsubscribes it and removes it; a STOP for a
                    // sensor that is not listed, for example one dropped on disconnect, only
                    // triggers the completion check.
                    if (modeChangings.Contains(args.PMS))
                    {
                        // Once a failure is stored, later events cannot overwrite it, except with
                        // MODE_CHANGE_DUAL_POWER. For example, if the right side stops with
                        // TIMEOUT_ERROR and the left with SUCCESS, Error stays TIMEOUT_ERROR.
                        if (Error == ERROR.SUCCESS || args.Error == ERROR.MODE_CHANGE_DUAL_POWER)
                        {
                            // エラーがなくなったタイミングではなく、失敗時に詳細を表示したい
                            Error = args.Error;
                        }
                        args.PMS.ChangeModeEvent -= OnModeChangedEvent;
                        modeChangings.Remove(args.PMS);
                    }

                    // The batch is complete. The message is chosen from the combined Error, but
                    // the appended detail is args.PMSError of this final event.
                    if (modeChangings.Count == 0 && modeChangeTargets.Count == 0)
                    {
                        nextButton.IsEnabled = true;
                        switch (Error)
                        {
                            case ERROR.SUCCESS:
                                commandText.Text = AppResources.S003SuccessMode;
                                break;
                            case ERROR.TIMEOUT_ERROR:
                                commandText.Text = AppResources.TimeoutError + args.PMSError.ToString();
                                break;
                            default:
                                commandText.Text = AppResources.ModeChangeFailed + args.PMSError.ToString();
                                break;
                        }

                        PopupUtility.ClosePopup(ref ProcessingPopup);
                        await UpdateModeAsync();
                        UpdateButton();

                        commandText.IsVisible = true;
                        // The connector resumes only while the app is active; otherwise the
                        // teardown that OnDisappearing skipped runs now, and OnResume reconnects
                        // later.
                        if (App.IsActive)
                        {
                            System.Diagnostics.Debug.WriteLine("S003ModeSelection - OnModeChangedEvent UnsetProcessing");
                            App.GetBLEConnector().UnsetProcessing(Model.Common.BLEConnector.PROCESSING_TYPE.MODE_CHANGE);
                            App.GetBLEConnector().Connect(Model.Common.BLEConnector.TARGET.PMS);
                        }
                        else
                        {
                            DoDisappearing();
                        }

                        // MODE_CHANGE_DUAL_POWER offers a retry. If the page left the foreground
                        // during the alert, nothing more happens. On accept, both lists are reset
                        // and only the right sensor is commanded to single with an empty deviceId,
                        // repeating the batch start from ChangeMode.
                        if (Error == ERROR.MODE_CHANGE_DUAL_POWER)
                        {
                            bool answer = await DisplayAlert("", AppResources.S003DualModeError, AppResources.S003DualModeErrorButton, AppResources.Cancel);
                            if (!IsForeground)
                            {
                                return;
                            }
                            if (answer)
                            {
                                Error = ERROR.SUCCESS;
                                modeChangeTargets.Clear();
                                modeChangings.Clear();
                                modeChangeTargets.Add(RightPMS);
                                App.GetBLEConnector().SetProcessing(Model.Common.BLEConnector.PROCESSING_TYPE.MODE_CHANGE);
                                await App.GetBLEConnector().CancelConnect(true);
                                ProcessingPopup = new ProcessingPopup(AppResources.S003switchingMode);
                                await PopupNavigation.Instance.PushAsync(ProcessingPopup);
                                modeChangeTargets[0].ChangeModeEvent += OnModeChangedEvent;
                                System.Diagnostics.Debug.WriteLine("S003ModeSelection OnModeChanged resend: ChangeModeAsync DUAL");
                                modeChangeTargets[0].ChangeModeAsync(PMS_MODE.SINGLE_POWER_METER, "");
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Refreshes status and buttons on each change. A sensor lost mid-change is removed from
        /// both lists, so the batch does not wait for events it will not send. A newly connected
        /// sensor has its mode read again.
        /// </summary>
        public void OnChangedConnectionStatus(object sender, PedallingMonitorSensorEventArgs args)
        {
            // Called on non-main thread
            Device.BeginInvokeOnMainThread(async () =>
            {
                UpdateConnectionStatus();
                UpdateButton();

                if (args.State != DEVICE_STATUS.CONNECTED)
                {
                    // Mode変更処理中
                    if (modeChangings.Count > 0 || modeChangeTargets.Count > 0)
                    {
                        if (modeChangings.Contains(args.PMS))
                        {
                            args.PMS.ChangeModeEvent -= OnModeChangedEvent;
                            modeChangings.Remove(args.PMS);
                        }
                        if (modeChangeTargets.Contains(args.PMS))
                        {
                            args.PMS.ChangeModeEvent -= OnModeChangedEvent;
                            modeChangeTargets.Remove(args.PMS);
                        }

                        // If the loss emptied both lists, the batch ends as failed with the same
                        // popup close, connector resume and refresh as a completed STOP.
                        if (modeChangings.Count == 0 && modeChangeTargets.Count == 0)
                        {
                            nextButton.IsEnabled = true;
                            commandText.Text = AppResources.ModeChangeFailed;
                            if (App.IsActive)
                            {
                                System.Diagnostics.Debug.WriteLine("S003ModeSelection - OnModeChangedEvent UnsetProcessing");
                                App.GetBLEConnector().UnsetProcessing(Model.Common.BLEConnector.PROCESSING_TYPE.MODE_CHANGE);
                                App.GetBLEConnector().Connect(Model.Common.BLEConnector.TARGET.PMS);
                            }
                            PopupUtility.ClosePopup(ref ProcessingPopup);
                            await UpdateModeAsync();
                            UpdateButton();
                        }
                    }
                }
                // Reconnection reads the device's real mode again, because the cached mode may be
                // stale.
                if (args.State == DEVICE_STATUS.CONNECTED)
                {
                    await UpdateModeAsync();
                }
            });
        }

        /// <summary>
        /// Each present side shows the connected icon and text, or hides the icon and shows
        /// Searching with a spinner; a null side is left untouched.
        /// </summary>
        private void UpdateConnectionStatus()
        {
            if (LeftPMS != null)
            {
                if (LeftPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    leftIcon.Source = "p0511_icon.png";
                    leftIcon.IsVisible = true;
                    leftState.Text = AppResources.Connected;
                    leftIndicator.IsVisible = false;
                }
                else
                {
                    leftIcon.Source = "";
                    leftIcon.IsVisible = false;
                    leftState.Text = AppResources.Searching;
                    leftIndicator.IsVisible = true;
                }
            }
            if (RightPMS != null)
            {
                if (RightPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    rightIcon.Source = "p0511_icon.png";
                    rightIcon.IsVisible = true;
                    rightState.Text = AppResources.Connected;
                    rightIndicator.IsVisible = false;
                }
                else
                {
                    rightIcon.Source = "";
                    rightIcon.IsVisible = false;
                    rightState.Text = AppResources.Searching;
                    rightIndicator.IsVisible = true;
                }
            }
        }
        /// <summary>
        /// Any mode other than the three shown falls back to "--".
        /// </summary>
        private string GetModeString(PMS_MODE mode)
        {
            string modeStr = "--";
            switch (mode)
            {
                case PMS_MODE.PEDALLING_MONITOR_MODE:
                    modeStr = AppResources.PedalingMonitor;
                    break;
                case PMS_MODE.DUAL_POWER_METER:
                    modeStr = AppResources.S003Mode_DUAL;
                    break;
                case PMS_MODE.SINGLE_POWER_METER:
                    modeStr = AppResources.S003Mode_SINGLE;
                    break;
            }
            return modeStr;
        }
        /// <summary>
        /// Connected sides are queried from the device with GetRealModeAsync, left then right,
        /// while showing "acquiring" text and one busy popup. When both are connected, the second
        /// ActiveIndicator replaces the first before anything is pushed, so only one popup is
        /// pushed and closed. Disconnected sides show their cached PMSMode.
        /// </summary>
        private async Task UpdateModeAsync()
        {
            PopupPage popup = null;
            if (LeftPMS != null && LeftPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                leftPedallingMode.Text = AppResources.S003ModeAcquiring;
                popup = new ActiveIndicator();
            }
            if (RightPMS != null && RightPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                rightPedallingMode.Text = AppResources.S003ModeAcquiring;
                popup = new ActiveIndicator();
            }

            if (popup != null)
            {
                await PopupNavigation.Instance.PushAsync(popup);
            }

            if (LeftPMS != null && LeftPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                leftPedallingMode.Text = GetModeString((await LeftPMS.GetRealModeAsync()).GetMode());
            }
            else if (LeftPMS != null)
            {
                leftPedallingMode.Text = GetModeString(LeftPMS.PMSMode);
            }
            if (RightPMS != null && RightPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                rightPedallingMode.Text = GetModeString((await RightPMS.GetRealModeAsync()).GetMode());
            }
            else if (RightPMS != null)
            {
                rightPedallingMode.Text = GetModeString(RightPMS.PMSMode);
            }

            PopupUtility.ClosePopup(ref popup);
        }
        /// <summary>
        /// Each mode button is enabled only when IsProcessing reports that at least one side would
        /// change; otherwise it is disabled and the S003NotModeChange note is appended to its guide
        /// text once. The second button targets dual when a pair exists and single when it does
        /// not.
        /// </summary>
        private void UpdateButton()
        {
            if (IsProcessing(PMS_MODE.PEDALLING_MONITOR_MODE))
            {
                pmsModeButton.IsEnabled = true;

                if (modeGuide.Value.Contains(AppResources.S003NotModeChange))
                {
                    // Enabling removes the note and then removes every "\n" character left in the
                    // guide text.
                    modeGuide.Value = modeGuide.Value.Replace(AppResources.S003NotModeChange, string.Empty);
                    modeGuide.Value = modeGuide.Value.Replace("\n", string.Empty);
                }
            }
            else
            {
                if (!modeGuide.Value.Contains(Environment.NewLine + AppResources.S003NotModeChange))
                {
                    modeGuide.Value += Environment.NewLine + AppResources.S003NotModeChange;
                }
                pmsModeButton.IsEnabled = false;
            }

            if (Pms != null && PairPms != null)
            {
                if (IsProcessing(PMS_MODE.DUAL_POWER_METER))
                {
                    singleDualModeButton.Text = AppResources.S003DualPowerMode;
                    singleDualModeButton.IsEnabled = true;

                    if (singleModeGuide.Value.Contains(AppResources.S003NotModeChange))
                    {
                        singleModeGuide.Value = singleModeGuide.Value.Replace(AppResources.S003NotModeChange, string.Empty);
                        singleModeGuide.Value = singleModeGuide.Value.Replace("\n", string.Empty);
                    }
                }
                else
                {
                    singleDualModeButton.Text = AppResources.S003DualPowerMode;
                    singleDualModeButton.IsEnabled = false;

                    if (!singleModeGuide.Value.Contains(AppResources.S003NotModeChange))
                    {
                        singleModeGuide.Value += Environment.NewLine + AppResources.S003NotModeChange;
                    }
                }
            }
            else
            {
                if (IsProcessing(PMS_MODE.SINGLE_POWER_METER))
                {
                    singleDualModeButton.Text = AppResources.S003SinglePowerMode;
                    singleDualModeButton.IsEnabled = true;

                    if (singleModeGuide.Value.Contains(AppResources.S003NotModeChange))
                    {
                        singleModeGuide.Value = singleModeGuide.Value.Replace(AppResources.S003NotModeChange, string.Empty);
                        singleModeGuide.Value = singleModeGuide.Value.Replace("\n", string.Empty);
                    }
                }
                else
                {
                    singleDualModeButton.Text = AppResources.S003SinglePowerMode;
                    singleDualModeButton.IsEnabled = false;

                    if (!singleModeGuide.Value.Contains(AppResources.S003NotModeChange))
                    {
                        singleModeGuide.Value += Environment.NewLine + AppResources.S003NotModeChange;
                    }
                }
            }
        }

        public override void OnResume()
        {
            // Reconnects only when no change is queued or running; during a change the
            // completion path restores the connector.
            if (modeChangings.Count == 0 && modeChangeTargets.Count == 0)
            {
                App.GetBLEConnector().UnsetProcessing(Model.Common.BLEConnector.PROCESSING_TYPE.MODE_CHANGE);
                App.GetBLEConnector().Connect(Model.Common.BLEConnector.TARGET.PMS);
            }
        }
        /// <summary>
        /// Nothing happens on sleep; a running change continues and is finished by
        /// OnModeChangedEvent, which checks App.IsActive.
        /// </summary>
        public override void OnSleep() { }
    }
}
