/*
 * Drives a zero-point calibration screen for one pedalling monitor sensor and its optional pair,
 * placed into left and right slots by sensor type. On appearing it subscribes to each sensor's
 * events and starts a live force preview, and closes a busy popup once every connected sensor has
 * confirmed that its preview started. The calibration button queues the previewed sensors and
 * stops the preview. The last preview-stop confirmation starts the first calibration, and each
 * calibration start event starts the next sensor, so they run one at a time. When the last
 * calibration stops, the results are shown and the preview restarts, or a teardown that
 * OnDisappearing put off runs instead; the lists of pending sensors are the shared state that
 * orders these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.Common;
using DeviceApp.Model.PMS;
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.View.MenuItems;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CacheDataProvider.Table;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Runtime.CompilerServices;

using PedallingMonitorSensor = DeviceApp.Model.PMS.PedallingMonitorSensor;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class S002PmsZeroPointCalibrate : ControlAppContentPage
    {
        /// <summary>
        /// Pms is the sensor passed in and PairPms is its pairPMS. LeftPms and RightPms hold the
        /// same two objects, placed by SensorType, and either may stay null when there is no pair.
        /// </summary>
        PedallingMonitorSensor Pms = null;
        PedallingMonitorSensor PairPms = null;
        PedallingMonitorSensor LeftPms = null;
        PedallingMonitorSensor RightPms = null;
        /// <summary>
        /// Started in OnAppearing and stopped in DoDisappearing.
        /// </summary>
        PMSDisconnectObserver PMSDisconnectObserver;
        bool IsIgnore { get; set; }
        /// <summary>
        /// Set when the page disappears while a calibration is queued or running, so that
        /// ZeroCalibrationEvent carries out the skipped teardown after the last result arrives.
        /// </summary>
        bool disappearedDuringCalibration = false;

        /// <summary>
        /// Sensors asked to start force preview whose PMS_OPE_START confirmation has not arrived
        /// yet; DoDisappearing waits until this list is empty.
        /// </summary>
        IList<PedallingMonitorSensor> forcePreviewTargets = new List<PedallingMonitorSensor>();
        /// <summary>
        /// Sensors that confirmed preview start. The calibration button builds its queue only from
        /// these, so a sensor that never started preview is not calibrated.
        /// </summary>
        IList<PedallingMonitorSensor> forcePreviewedTargets = new List<PedallingMonitorSensor>();
        /// <summary>
        /// Queue of sensors still to be calibrated. The head is started after the preview stops,
        /// and each calibration start event starts the next one.
        /// </summary>
        IList<PedallingMonitorSensor> zeroCalibrationTargets = new List<PedallingMonitorSensor>();
        /// <summary>
        /// Sensors whose calibration has started but has not reported stop. When both this list and
        /// the queue are empty, no calibration is in progress.
        /// </summary>
        IList<PedallingMonitorSensor> zeroCalibratings = new List<PedallingMonitorSensor>();
        /// <summary>
        /// Sensors asked to stop preview whose stop is not yet confirmed; the last confirmation
        /// hands over to calibration.
        /// </summary>
        IList<PedallingMonitorSensor> stopForcePreviewTarget = new List<PedallingMonitorSensor>();
        /// <summary>
        /// Latest result text per sensor; a later event for the same sensor replaces its entry.
        /// </summary>
        Dictionary<PedallingMonitorSensor, ResultString> zeroCalibrationResults = new Dictionary<PedallingMonitorSensor, ResultString>();

        PopupPage ForcePreviewPopup;
        PopupPage ForcePreviewStopPopup;
        PopupPage ZeroCalibrationPopup;

        /// <summary>
        /// double.MaxValue marks that no reading has arrived since the last reset, and
        /// InitializeForcePreview then shows "-- N" for that value.
        /// </summary>
        double RightTangential = double.MaxValue;
        double RightRadial = double.MaxValue;
        double LeftTangential = double.MaxValue;
        double LeftRadial = double.MaxValue;

        const string Text002Color = "#ff505050";

        public S002PmsZeroPointCalibrate(PedallingMonitorSensor p, bool isWizard)
        {
            InitializeComponent();

            PMSDisconnectObserver = new PMSDisconnectObserver(PMSDisconnectObserver.DISCONNECT_TYPE.ONE_SIDE, PMSDisconnectObserver.TRANSITION_TYPE.POP_MODAL, p, this);

            Pms = p;
            PairPms = Pms.pairPMS;
            // Any type other than PMS_L puts the passed sensor on the right and its pair on the
            // left.
            if (Pms.SensorType == CacheDataProvider.SENSOR_TYPE.PMS_L)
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

            //左右回転力オフセットバラツキ補正結果画面表示時に、　画面左上の「×（閉じる）」ボタンを表示しない。
            if (!isWizard)
            {
                ToolbarItem close = new ToolbarItem { Text = AppResources.Close, Priority = 1 };
                close.Clicked += async (s, e) =>
                {
                    G003.TransitionSource = G003.G003TransitionSource.G004;
                    await NavigationU.SafePopModalAsync(Navigation, typeof(S002PmsZeroPointCalibrate), true);
                };
                ToolbarItems.Insert(0, close);
            }
            // The next button and its layout are shown only in wizard mode, which is the opposite
            // of the close button.
            nextButton.IsVisible = isWizard;
            NextButtonLayout.IsVisible = isWizard;
            // The divider stays hidden until OnAppearing has filled in the sensor labels.
            boxLine.IsVisible = false;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Cleared on each appearance so that an earlier deferred teardown does not carry over.
            disappearedDuringCalibration = false;

            // Subscribes the three sensor events and starts the observer that DoDisappearing undoes.
            if (LeftPms != null)
            {
                leftModelNumber.Text = LeftPms.PMSModel.ToModelName(LeftPms.SensorType);
                leftDeviceId.Text = LeftPms.DeviceID;
                leftTangle.Text = AppResources.Tangential;
                leftNormal.Text = AppResources.Radial;
                LeftPms.ForcePreviewEvent += OnForcePreviewEvent;
                LeftPms.ZeroCalibrationEvent += ZeroCalibrationEvent;
                LeftPms.ChangeConnectionStateEvent += OnChangedConnectionStatus;
            }
            if (RightPms != null)
            {
                rightModelNumber.Text = RightPms.PMSModel.ToModelName(RightPms.SensorType);
                rightDeviceId.Text = RightPms.DeviceID;
                rightTangle.Text = AppResources.Tangential;
                rightNormal.Text = AppResources.Radial;
                RightPms.ForcePreviewEvent += OnForcePreviewEvent;
                RightPms.ZeroCalibrationEvent += ZeroCalibrationEvent;
                RightPms.ChangeConnectionStateEvent += OnChangedConnectionStatus;
            }

            UpdateConnectionStatus();
            boxLine.IsVisible = true;

            PMSDisconnectObserver.StartObserving(true);
            // Preview starts only after the handlers are attached, so the start confirmations
            // reach OnForcePreviewEvent.
            StartForcePreview();
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();

            // DoDisappearing removes the ZeroCalibrationEvent handler. Running it while a
            // calibration is queued or running would drop the results and leave the processing
            // flag set, so in that case it is deferred through the flag.
            if (zeroCalibratings.Count == 0 && zeroCalibrationTargets.Count == 0)
            {
                await DoDisappearing();
            }
            else
            {
                disappearedDuringCalibration = true;
            }
        }

        async Task DoDisappearing()
        {
            IsIgnore = true;

            PMSDisconnectObserver.StopObserving();

            ForcePreviewStopPopup = new ActiveIndicator();
            // A busy indicator covers the screen while the preview start and stop confirmations
            // are awaited.
            await PopupNavigation.Instance.PushAsync(ForcePreviewStopPopup);

            Logger.D(string.Format("forcePreviewTargets.Count0 : {0}", forcePreviewTargets.Count));
            // Waits for outstanding start confirmations first, so stop requests go out only after
            // every pending start has been acknowledged. It polls every 100 ms until the list is
            // empty.
            while (forcePreviewTargets.Count > 0)
            {
                await Task.Delay(100);
            }

            // StopForcePreview refills stopForcePreviewTarget, and OnForcePreviewEvent removes
            // each confirmed sensor. Both calibration lists are empty on every path into this
            // method, so the last stop confirmation starts no calibration.
            StopForcePreview();
            while (stopForcePreviewTarget.Count > 0)
            {
                await Task.Delay(100);
            }

            PopupUtility.ClosePopup(ref ForcePreviewStopPopup);

            // Handlers are removed only after the stop confirmations arrive, because
            // OnForcePreviewEvent is what empties the list waited on above.
            if (LeftPms != null)
            {
                LeftPms.ForcePreviewEvent -= OnForcePreviewEvent;
                LeftPms.ZeroCalibrationEvent -= ZeroCalibrationEvent;
                LeftPms.ChangeConnectionStateEvent -= OnChangedConnectionStatus;
            }
            if (RightPms != null)
            {
                RightPms.ForcePreviewEvent -= OnForcePreviewEvent;
                RightPms.ZeroCalibrationEvent -= ZeroCalibrationEvent;
                RightPms.ChangeConnectionStateEvent -= OnChangedConnectionStatus;
            }
        }

        public override void OnResume()
        {
            // Skipped while a calibration is queued or running, so the processing flag stays set
            // until ZeroCalibrationEvent clears it.
            if (zeroCalibratings.Count == 0 && zeroCalibrationTargets.Count == 0)
            {
                // 補正が起因のBLE切断により画面遷移していた場合に備えて、補正待機状態解除、接続を実施
                App.GetBLEConnector().UnsetProcessing(BLEConnector.PROCESSING_TYPE.ZERO_CALIBRATION);
                App.GetBLEConnector().Connect(BLEConnector.TARGET.PMS, false);
            }
        }

        public override void OnSleep()
        {
            Logger.D(string.Format("forcePreviewTargets.Count1 : {0}", forcePreviewTargets.Count));
        }

        void InitializeForcePreview()
        {
            // A null sensor gives null through ?., which is not CONNECTED, so a missing side is
            // blanked as well. A connected side shows "-- N" only for values still at the MaxValue
            // sentinel; a value already received keeps its text.
            if (RightPms?.GetConnectionStatus() != CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                rightTangleN.Text = " ";
                rightNormalN.Text = " ";
            }
            else if (RightPms?.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                if (RightTangential.Equals(double.MaxValue))
                {
                    rightTangleN.Text = "-- N";
                }
                if (RightRadial.Equals(double.MaxValue))
                {
                    rightNormalN.Text = "-- N";
                }
            }

            // The left side follows the same rules as the right.
            if (LeftPms?.GetConnectionStatus() != CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                leftTangleN.Text = " ";
                leftNormalN.Text = " ";
            }
            else if (LeftPms?.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                if (LeftTangential.Equals(double.MaxValue))
                {
                    leftTangleN.Text = "-- N";
                }
                if (LeftRadial.Equals(double.MaxValue))
                {
                    leftNormalN.Text = "-- N";
                }
            }
        }

        /// <summary>
        /// フォースプレビューを開始する
        /// </summary>
        async void StartForcePreview()
        {
            // The calibration button stays disabled until every sensor added here confirms preview
            // start.
            ZeroCalButton.IsEnabled = false;

            // Both lists are rebuilt from the current connection state, so a sensor that
            // disconnected since the last preview drops out of the calibration set.
            forcePreviewTargets.Clear();
            forcePreviewedTargets.Clear();
            if (Pms != null && Pms.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                forcePreviewTargets.Add(Pms);
            }
            if (PairPms != null && PairPms.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                forcePreviewTargets.Add(PairPms);
            }

            Logger.D(string.Format("forcePreviewTargets.Count2 : {0}", forcePreviewTargets.Count));
            // With no connected sensor, the values are not reset, no popup is shown and the button
            // stays disabled.
            if (forcePreviewTargets.Count > 0)
            {
                RightTangential = double.MaxValue;
                RightRadial = double.MaxValue;
                LeftTangential = double.MaxValue;
                LeftRadial = double.MaxValue;

                InitializeForcePreview();
                ForcePreviewPopup = new ActiveIndicator();
                // Start requests are sent only after the popup has been pushed, so the START event
                // that closes it finds it open.
                await PopupNavigation.Instance.PushAsync(ForcePreviewPopup);
            }

            foreach (PedallingMonitorSensor pms in forcePreviewTargets)
            {
                pms.StartForcePreviewAsync();
            }
        }

        /// <summary>
        /// Adds one sensor to the pending list without clearing it, and reuses an open popup.
        /// Unlike StartForcePreview it leaves the other side's readings and the button state as
        /// they are.
        /// </summary>
        async void StartForcePreviewOneSide(PedallingMonitorSensor pms)
        {
            if (pms != null && pms.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                forcePreviewTargets.Add(pms);
            }

            Logger.D(string.Format("forcePreviewTargets.Count3 : {0}", forcePreviewTargets.Count));
            if (forcePreviewTargets.Count > 0)
            {
                // The side is chosen by SensorType: PMS_R blanks the right values, and any other
                // type blanks the left.
                if (pms.SensorType == CacheDataProvider.SENSOR_TYPE.PMS_R)
                {
                    rightTangleN.Text = " ";
                    rightNormalN.Text = " ";
                }
                else
                {
                    leftTangleN.Text = " ";
                    leftNormalN.Text = " ";
                }

                if (ForcePreviewPopup == null)
                {
                    ForcePreviewPopup = new ActiveIndicator();
                    await PopupNavigation.Instance.PushAsync(ForcePreviewPopup);
                }

                pms.StartForcePreviewAsync();
            }
        }

        /// <summary>
        /// フォースプレビューを停止する
        /// </summary>
        void StopForcePreview()
        {
            // Every known sensor is asked to stop, whether connected or not. Each one stays in the
            // list until its PMS_OPE_STOP event arrives.
            stopForcePreviewTarget.Clear();
            if (Pms != null)
            {
                stopForcePreviewTarget.Add(Pms);
            }
            if (PairPms != null)
            {
                stopForcePreviewTarget.Add(PairPms);
            }

            foreach (PedallingMonitorSensor pms in stopForcePreviewTarget)
            {
                pms.StopForcePreviewAsync();
            }
        }

        /// <summary>
        /// フォースプレビューイベント処理
        /// </summary>
        /// <param name="o">pms</param>
        /// <param name="args">args</param>
        public void OnForcePreviewEvent(object o, ForcePreviewEventArgs args)
        {
            // Sensor events are handled on the UI thread, so the list and label updates run there.
            Device.BeginInvokeOnMainThread(async () =>
            {
                ERROR err = args.Error;
                switch (args.Operation)
                {
                    case PMS_OPERATION.PMS_OPE_START:
                        // 開始操作
                        Logger.D(string.Format("forcePreviewTargets.Count4-1 : {0}", forcePreviewTargets.Count));
                        // A START from a sensor not in the pending list changes no list. It still
                        // closes the popup and enables the button if nothing is pending.
                        if (forcePreviewTargets.Contains(args.PMS))
                        {
                            forcePreviewTargets.Remove(args.PMS);
                            forcePreviewedTargets.Add(args.PMS);
                        }

                        Logger.D(string.Format("forcePreviewTargets.Count4-2 : {0}", forcePreviewTargets.Count));
                        if (forcePreviewTargets.Count == 0)
                        {
                            // The last confirmation closes the busy popup and enables calibration.
                            PopupUtility.ClosePopup(ref ForcePreviewPopup);
                            ZeroCalButton.IsEnabled = true;
                        }
                        break;

                    case PMS_OPERATION.PMS_OPE_STOP:
                        // 停止操作
                        if (stopForcePreviewTarget.Contains(args.PMS))
                        {
                            stopForcePreviewTarget.Remove(args.PMS);

                            // The last stop confirmation hands over to calibration. The connector
                            // is marked busy with ZERO_CALIBRATION, its CancelConnect is awaited,
                            // and the queue head is started; ZeroCalibrationEvent starts the rest.
                            if (stopForcePreviewTarget.Count == 0)
                            {
                                // Cleared before the first calibration starts, so stale entries
                                // cannot keep the completion check from passing.
                                zeroCalibratings.Clear();

                                if (zeroCalibrationTargets.Count > 0)
                                {
                                    App.GetBLEConnector().SetProcessing(BLEConnector.PROCESSING_TYPE.ZERO_CALIBRATION);
                                    await App.GetBLEConnector().CancelConnect();
                                    await zeroCalibrationTargets[0].ZeroCalibrationAsync();
                                }
                            }
                        }
                        break;

                    case PMS_OPERATION.PMS_OPE_NOTIFY:
                        // 通知
                        if ((zeroCalibratings.Count == 0) && (zeroCalibrationTargets.Count == 0))
                        {
                            // The sensor is matched by DeviceID. float.MaxValue in a component
                            // means no value and leaves that label and field unchanged. Math.Round
                            // rounds half to even, so 12.5 shows "12 N" and 13.5 shows "14 N".
                            if ((LeftPms != null) && (LeftPms.DeviceID.Equals(args.PMS.DeviceID)))
                            {
                                if (!args.TangentVector.Equals(float.MaxValue))
                                {
                                    leftTangleN.Text = Math.Round(args.TangentVector).ToString("F0") + " N";
                                    LeftTangential = args.TangentVector;
                                }
                                if (!args.NormalVector.Equals(float.MaxValue))
                                {
                                    leftNormalN.Text = Math.Round(args.NormalVector).ToString("F0") + " N";
                                    LeftRadial = args.NormalVector;
                                }
                            }
                            if ((RightPms != null) && (RightPms.DeviceID.Equals(args.PMS.DeviceID)))
                            {
                                if (!args.TangentVector.Equals(float.MaxValue))
                                {
                                    rightTangleN.Text = Math.Round(args.TangentVector).ToString("F0") + " N";
                                    RightTangential = args.TangentVector;
                                }
                                if (!args.NormalVector.Equals(float.MaxValue))
                                {
                                    rightNormalN.Text = Math.Round(args.NormalVector).ToString("F0") + " N";
                                    RightRadial = args.NormalVector;
                                }
                            }
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// 「ゼロ点補正」ボタン押下処理
        /// </summary>
        /// <param name="o">o</param>
        /// <param name="e">e</param>
        public async void Button_Clicked(object o, EventArgs e)
        {
            // The processing popup stays open until the last calibration stop event, or closes at
            // once below if no sensor qualifies.
            ZeroCalibrationPopup = new ProcessingPopup(AppResources.S002ZeroCalibration);
            await PopupNavigation.Instance.PushAsync(ZeroCalibrationPopup);

            // Readings are reset to the sentinel so the labels show "-- N" during calibration,
            // when NOTIFY updates are ignored.
            RightTangential = double.MaxValue;
            RightRadial = double.MaxValue;
            LeftTangential = double.MaxValue;
            LeftRadial = double.MaxValue;

            InitializeForcePreview();
            zeroCalibrationResults.Clear();
            // The queue copies forcePreviewedTargets, so only sensors that confirmed preview start
            // are calibrated, ordered by SortSensorType from high to low.
            zeroCalibrationTargets = new List<PedallingMonitorSensor>(forcePreviewedTargets);
            zeroCalibrationTargets = zeroCalibrationTargets.OrderByDescending(t => t.SortSensorType).ToList();
            // In dual power mode only the right sensor is calibrated, and the left one is removed from
            // the queue.
            if ((RightPms != null) && (RightPms.PMSMode == CacheDataProvider.PMS_MODE.DUAL_POWER_METER) && (zeroCalibrationTargets.Contains(LeftPms)))
            {
                zeroCalibrationTargets.Remove(LeftPms);
            }
            // With nothing to calibrate, the preview keeps running and no stop is sent.
            if (zeroCalibrationTargets.Count == 0)
            {
                PopupUtility.ClosePopup(ref ZeroCalibrationPopup);
                return;
            }

            // Calibration itself is started from OnForcePreviewEvent once every stop confirmation
            // has arrived.
            StopForcePreview();
        }

        /// <summary>
        /// ゼロ点補正イベント処理
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        public void ZeroCalibrationEvent(object sender, ZeroCalibrationEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The result text starts with the side prefix. Success appends the success text
                // and leaves the message empty, a timeout reports an unknown cause, and any other
                // error formats the sensor's PMSError value into the failure text and picks a
                // message for that code.
                string strResult = ((e.PMS.SensorType == CacheDataProvider.SENSOR_TYPE.PMS_L) ? AppResources.S002LResult : AppResources.S002RResult);
                string message = "";

                // 補正結果の種類情報に応じて補正結果文字列を作成する
                switch (e.Error)
                {
                    case ERROR.SUCCESS:
                        strResult += AppResources.S002ResultSuccess;
                        break;
                    case ERROR.TIMEOUT_ERROR:
                        strResult += string.Format(AppResources.S002ResultFailure, AppResources.Unknown);
                        message += AppResources.S002ResultUnknown;
                        break;
                    default:
                        strResult += string.Format(AppResources.S002ResultFailure, e.PMSError.Error);
                        switch (e.PMSError.Error)
                        {
                            case CacheDataProvider.PMS_ERROR.LOW_BATTERY:
                                message += AppResources.S002ResultLowBattery;
                                break;
                            case CacheDataProvider.PMS_ERROR.HARDWARE_TROUBLE:
                                message += AppResources.S002ResultTrouble;
                                break;
                            case CacheDataProvider.PMS_ERROR.DISCONNECTION:
                                message += AppResources.S002ResultDisconnection;
                                break;
                            case CacheDataProvider.PMS_ERROR.EXTERNAL_NOISE:
                                message += AppResources.S002ResultNoise;
                                break;
                            case CacheDataProvider.PMS_ERROR.EXCESSIVE_TEMPERATURE:
                                message += AppResources.S002ResultTemperature;
                                break;
                            default:
                                message += AppResources.S002ResultUnknown;
                                break;
                        }
                        break;
                }

                // 補正結果情報を下記保持変数に保存する
                if (zeroCalibrationResults.ContainsKey(e.PMS))
                {
                    zeroCalibrationResults[e.PMS] = new ResultString(strResult, message);
                }
                else
                {
                    zeroCalibrationResults.Add(e.PMS, new ResultString(strResult, message));
                }

                // A START moves the sensor from the queue to the running list and starts the next
                // queued sensor, so each request goes out after the previous sensor has started.
                if (e.Operation == PMS_OPERATION.PMS_OPE_START)
                {
                    if (zeroCalibrationTargets.Contains(e.PMS))
                    {
                        zeroCalibrationTargets.Remove(e.PMS);
                        zeroCalibratings.Add(e.PMS);
                        if (zeroCalibrationTargets.Count != 0)
                        {
                            zeroCalibrationTargets[0].ZeroCalibrationAsync();
                        }
                    }
                }
                else if (e.Operation == PMS_OPERATION.PMS_OPE_STOP)
                {
                    // A STOP finishes the sensor, and the results are shown only when both lists
                    // are empty.
                    if (zeroCalibratings.Contains(e.PMS))
                    {
                        zeroCalibratings.Remove(e.PMS);
                        if ((zeroCalibratings.Count == 0) && (zeroCalibrationTargets.Count == 0))
                        {
                            // Results are listed by SensorType from high to low: the first fills
                            // the first label pair and any later one fills the second. A failure
                            // has a message and shows in red with the message visible; success has
                            // an empty message and shows in black.
                            var presult = zeroCalibrationResults.Keys.OrderByDescending(k => k.SensorType);
                            Explain.IsVisible = false;
                            Result.IsVisible = true;
                            ResultLabel1.IsVisible = false;
                            ErrorMessage1.IsVisible = false;
                            ResultLabel2.IsVisible = false;
                            ErrorMessage2.IsVisible = false;

                            for (int Ix = 0; Ix < presult.Count(); Ix++)
                            {
                                string result = zeroCalibrationResults[presult.ElementAt(Ix)].Result;
                                string erorr = zeroCalibrationResults[presult.ElementAt(Ix)].Message;
                                if (Ix == 0)
                                {
                                    ResultLabel1.IsVisible = true;
                                    ResultLabel1.TextColor = String.IsNullOrEmpty(erorr) ? Color.Black : Color.Red;
                                    ResultLabel1.Text = result;
                                    ErrorMessage1.IsVisible = !String.IsNullOrEmpty(erorr);
                                    ErrorMessage1.Value = erorr;
                                }
                                else
                                {
                                    ResultLabel2.IsVisible = true;
                                    ResultLabel2.TextColor = String.IsNullOrEmpty(erorr) ? Color.Black : Color.Red;
                                    ResultLabel2.Text = result;
                                    ErrorMessage2.IsVisible = !String.IsNullOrEmpty(erorr);
                                    ErrorMessage2.Value = erorr;
                                }
                            }

                            PopupUtility.ClosePopup(ref ZeroCalibrationPopup);

                            // キャンセル実行の際には、補正結果取得が行われないため、処理中フラグの解除は無通信用のComunicatingイベントで行われる。
                            // そのため、キャンセルが行われていない場合には、即座に待機フラグの解除、接続を実施する。
                            if (App.IsActive && !disappearedDuringCalibration)
                            {
                                App.GetBLEConnector().UnsetProcessing(BLEConnector.PROCESSING_TYPE.ZERO_CALIBRATION);
                                App.GetBLEConnector().Connect(BLEConnector.TARGET.PMS, false);

                                // Restarting the preview enables the calibration button again once
                                // every connected sensor confirms.
                                StartForcePreview();
                            }
                            // 本処理が走ることは激レア（ユーザーが「今すぐ補正する」操作中に、「×（閉じる）」ボタンか、
                            // デバイス状態一覧に対して戻るボタンを操作した場合のみ）だが、SleepやDisappearingの都合上、
                            // 一旦画面を遷移させることで、BLE切断を防ぐ。
                            else
                            {
                                // The teardown skipped in OnDisappearing during calibration is
                                // carried out here. A page that has gone gets no OnResume, so the
                                // busy flag is cleared here as well.
                                if (disappearedDuringCalibration)
                                {
                                    App.GetBLEConnector().UnsetProcessing(BLEConnector.PROCESSING_TYPE.ZERO_CALIBRATION);
                                    if (App.IsActive)
                                    {
                                        App.GetBLEConnector().Connect(BLEConnector.TARGET.PMS, false);
                                    }
                                }
                                // The flag is reset before DoDisappearing so a later appearance
                                // starts clean. DoDisappearing then stops the preview and removes
                                // the handlers, this one included.
                                disappearedDuringCalibration = false;
                                // When the app is inactive and the page is still shown, the
                                // processing flag is left set, and this page's OnResume clears it
                                // and reconnects because both lists are empty by then.
                                await DoDisappearing();
                            }
                        }
                    }
                }
            });
        }
    }
}
