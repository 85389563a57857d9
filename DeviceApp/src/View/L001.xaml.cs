/*
 * Shows live pedalling data from a left and a right pedalling monitor sensor: twelve rotating
 * meters per side, plus cadence, power, left/right balance and per-side efficiency labels. Work
 * starts only when the page is appearing and the live tab is selected. DoAppearing then looks up
 * the sensors, subscribes to their connection and live-pedalling events, starts live pedalling and
 * starts a disconnect observer, and OnDisappearing undoes these steps. Sensor events are moved to
 * the main thread, where each side updates its own meters and fields and then recomputes the
 * shared labels from Cadence_L/R and Power_L/R.
 */
using Plugin.Connectivity;
using System;
using System.Linq;
using System.Threading.Tasks;
using DeviceApp.Model.PMS;
using CacheDataProvider;
using DeviceApp.Model.Common;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using SkiaSharp;
using Rg.Plugins.Popup.Extensions;
using DeviceApp.Resource;
using Plugin.BLE.Abstractions.Contracts;
using DeviceApp.View.Controls;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel;
using Rg.Plugins.Popup.Pages;
using System.Net.Http;
using Plugin.Connectivity.Abstractions;

namespace DeviceApp.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class L001 : ControlAppContentPage, TabBarPage.IPageChangeListener
    {
        /// <summary>
        /// Filled by DoAppearing from the sensor accessor; null means no sensor of that side is
        /// current, and every handler checks it before use.
        /// </summary>
        private PedallingMonitorSensor LeftPms = null;
        private PedallingMonitorSensor RightPms = null;
        /// <summary>
        /// Base angle for each of the twelve meter positions, 30 degrees apart and starting at 270;
        /// the live handlers subtract the measured force angle from this value.
        /// </summary>
        double[] Degrees = { 270, 300, 330, 0, 30, 60, 90, 120, 150, 180, 210, 240 };

        /// <summary>
        /// Meter views indexed like Degrees and the sensor vectors, filled in the constructor from
        /// the XAML meters so the handlers can loop by index.
        /// </summary>
        CustomSkiaSharp[] LivePedalingViews_L = new CustomSkiaSharp[12];
        CustomSkiaSharp[] LivePedalingViews_R = new CustomSkiaSharp[12];

        /// <summary>
        /// Colour shades picked by Level (0 to 7) when the tangent component is positive; entry 0
        /// is the same grey used for a zero-length force.
        /// </summary>
        SKColor[] RedLevels =
        {
            new SKColor (0x66, 0x66, 0x66),
            new SKColor (0x80, 0x00, 0x00),
            new SKColor (0x95, 0x00, 0x00),
            new SKColor (0xAA, 0x00, 0x00),
            new SKColor (0xC0, 0x00, 0x00),
            new SKColor (0xD5, 0x00, 0x00),
            new SKColor (0xEA, 0x00, 0x00),
            new SKColor (0xFF, 0x00, 0x00),
        };

        /// <summary>
        /// Shades picked by Level when the tangent component is zero or negative and the force
        /// ratio is non-zero.
        /// </summary>
        SKColor[] BlueLevels =
        {
            new SKColor (0x00, 0x00, 0x80),
            new SKColor (0x00, 0x00, 0x80),
            new SKColor (0x00, 0x00, 0x95),
            new SKColor (0x00, 0x00, 0xAA),
            new SKColor (0x00, 0x00, 0xC0),
            new SKColor (0x00, 0x00, 0xD5),
            new SKColor (0x00, 0x00, 0xEA),
            new SKColor (0x00, 0x00, 0xFF),
        };

        /// <summary>
        /// Last cadence and power per side, kept between events so either side's handler can build
        /// the combined labels from both.
        /// </summary>
        uint Cadence_L = 0;
        uint Cadence_R = 0;
        uint Power_L = 0;
        uint Power_R = 0;
        /// <summary>
        /// Per-side connection flags; a disconnect on one side clears the shared labels only when
        /// the other flag is false.
        /// </summary>
        bool IsConnect_L = false;
        bool IsConnect_R = false;
        /// <summary>
        /// DoAppearing runs only when this and IsCurrentPage are both true; OnAppearing and
        /// OnChangePage each set one flag and test both, so either order of the two calls starts
        /// it.
        /// </summary>
        private bool IsAppearing { get; set; }
        private bool IsCurrentPage { get; set; }
        private PMSDisconnectObserver PMSDisconnectObserver = null;

        /// <summary>
        /// Device font scale; OnSizeAllocated divides every font size by it, so the text stays
        /// sized to the layout.
        /// </summary>
        private float deviceFontScale;

        public L001()
        {
            InitializeComponent();

            background.Source = AppResources.L001ResourcesName;

            var nns = DependencyService.Get<INativeNavigateService>();
            deviceFontScale = nns.GetDeviceFontScale();

            // Turns the content container a quarter turn over 250 ms; OnSizeAllocated passes the
            // layout width and height in swapped order to match this rotation.
            parent.RotateTo(90, 250);

            LivePedalingViews_L[0] = meter0;
            LivePedalingViews_L[1] = meter1;
            LivePedalingViews_L[2] = meter2;
            LivePedalingViews_L[3] = meter3;
            LivePedalingViews_L[4] = meter4;
            LivePedalingViews_L[5] = meter5;
            LivePedalingViews_L[6] = meter6;
            LivePedalingViews_L[7] = meter7;
            LivePedalingViews_L[8] = meter8;
            LivePedalingViews_L[9] = meter9;
            LivePedalingViews_L[10] = meter10;
            LivePedalingViews_L[11] = meter11;

            LivePedalingViews_R[0] = meter0_R;
            LivePedalingViews_R[1] = meter1_R;
            LivePedalingViews_R[2] = meter2_R;
            LivePedalingViews_R[3] = meter3_R;
            LivePedalingViews_R[4] = meter4_R;
            LivePedalingViews_R[5] = meter5_R;
            LivePedalingViews_R[6] = meter6_R;
            LivePedalingViews_R[7] = meter7_R;
            LivePedalingViews_R[8] = meter8_R;
            LivePedalingViews_R[9] = meter9_R;
            LivePedalingViews_R[10] = meter10_R;
            LivePedalingViews_R[11] = meter11_R;

            // LeftPms and RightPms are still null at this point; DoAppearing replaces this
            // observer with one built from the sensors it looks up.
            PMSDisconnectObserver = new PMSDisconnectObserver(PMSDisconnectObserver.DISCONNECT_TYPE.BOTH, PMSDisconnectObserver.TRANSITION_TYPE.NOT_TRANSITION, RightPms, LeftPms, this);

            // Registers for tab changes so OnChangePage can set IsCurrentPage.
            TabBarPage.RegisterListener(this);
        }

        ~L001()
        {
            // Runs only when the page is finalized, removing the listener added in the
            // constructor.
            TabBarPage.UnregisterListener(this);
        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();
            IsAppearing = true;

            if (IsAppearing && IsCurrentPage)
            {
                // Runs only if the live tab is also current; otherwise OnChangePage starts it
                // later.
                await DoAppearing();
            }
        }

        private async Task DoAppearing()
        {
            // Keeps the screen awake while live data is shown; OnDisappearing turns sleep back on.
            DependencyService.Get<ISleepScreen>().DisableSleep();

            RightPms = App.GetPedallingMonitorSensorAccessor().GetCurrentPedallingMonitorSensor(SENSOR_TYPE.PMS_R);
            LeftPms = App.GetPedallingMonitorSensorAccessor().GetCurrentPedallingMonitorSensor(SENSOR_TYPE.PMS_L);

            // A single left sensor of the PW530 model cannot give live pedalling. The alert is
            // shown and nothing is subscribed or started, so the labels keep their previous text.
            if (LeftPms != null && RightPms == null)
            {
                if (LeftPms.PMSModel == PMS_MODEL.PW530)
                {
                    await DisplayAlert("", AppResources.UnavailableLivePedalling, AppResources.OK);
                    return;
                }
            }

            // Subscribing and starting live pedalling run inside an activity indicator popup. A
            // missing side gets its meters hidden instead, so only the present side draws.
            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                if (LeftPms != null)
                {
                    // Handlers are attached before StartLivePedallingAsync so the first events are
                    // not missed; OnDisappearing detaches them in the same pairs.
                    LeftPms.ChangeConnectionStateEvent += OnLeftChageConnectionState;
                    LeftPms.LivePedallingEvent += OnLeftLivePedaling;

                    await LeftPms.StartLivePedallingAsync();
                }
                else
                {
                    foreach (CustomSkiaSharp meter in LivePedalingViews_L)
                    {
                        meter.IsVisible = false;
                    }
                }

                if (RightPms != null)
                {
                    RightPms.ChangeConnectionStateEvent += OnRightChageConnectionState;
                    RightPms.LivePedallingEvent += OnRightLivePedaling;

                    await RightPms.StartLivePedallingAsync();
                    IsConnect_R = true;
                }
                else
                {
                    foreach (CustomSkiaSharp meter in LivePedalingViews_R)
                    {
                        meter.IsVisible = false;
                    }
                }
            });

            // Shared labels: no sensors gives the no-data text, any connected sensor gives "0" as
            // a starting value, and sensors present but not connected give no-data again.
            if (LeftPms == null && RightPms == null)
            {
                text_Cadence_Value.Text = AppResources.L001NoData;
                text_Power_Value.Text = AppResources.L001NoData;
                text_Bal_Value.Text = AppResources.L001NoData2;
                text_Eff_L_Value.Text = AppResources.L001NoData;
                text_Eff_R_Value.Text = AppResources.L001NoData;
            }
            else if ((LeftPms != null && LeftPms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED) ||
                    (RightPms != null && RightPms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED))
            {
                text_Cadence_Value.Text = "0";
                text_Power_Value.Text = "0";
                text_Bal_Value.Text = AppResources.L001NoData2;
            }
            else
            {
                text_Cadence_Value.Text = AppResources.L001NoData;
                text_Power_Value.Text = AppResources.L001NoData;
                text_Bal_Value.Text = AppResources.L001NoData2;
            }

            // Each side's efficiency label and connection flag follow only that side's own
            // connection status.
            if (LeftPms != null && LeftPms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                IsConnect_L = true;
                text_Eff_L_Value.Text = "0";
            }
            else
            {
                IsConnect_L = false;
                text_Eff_L_Value.Text = AppResources.L001NoData;
            }

            if (RightPms != null && RightPms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                IsConnect_R = true;
                text_Eff_R_Value.Text = "0";
            }
            else
            {
                IsConnect_R = false;
                text_Eff_R_Value.Text = AppResources.L001NoData;
            }

            // A new observer is built with the sensors just found and started.
            PMSDisconnectObserver = new PMSDisconnectObserver(PMSDisconnectObserver.DISCONNECT_TYPE.BOTH, PMSDisconnectObserver.TRANSITION_TYPE.NOT_TRANSITION, RightPms, LeftPms, this);
            PMSDisconnectObserver.StartObserving(true);
            // Directs the BLE connector at the pedalling monitor sensors; the call is not awaited.
            App.GetBLEConnector().SetTargetAsync(BLEConnector.TARGET.PMS);
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            IsAppearing = false;

            DependencyService.Get<ISleepScreen>().EnableSleep();

            // Handlers are detached before live pedalling is stopped, so no late event updates the
            // page as it leaves.
            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                if (LeftPms != null)
                {
                    LeftPms.ChangeConnectionStateEvent -= OnLeftChageConnectionState;
                    LeftPms.LivePedallingEvent -= OnLeftLivePedaling;

                    await LeftPms.StopLivePedallingAsync();
                }

                if (RightPms != null)
                {
                    RightPms.ChangeConnectionStateEvent -= OnRightChageConnectionState;
                    RightPms.LivePedallingEvent -= OnRightLivePedaling;

                    await RightPms.StopLivePedallingAsync();
                }
            });

            // Meters are hidden so the next appearance shows none until new live data arrives.
            foreach (CustomSkiaSharp meter in LivePedalingViews_L)
            {
                meter.IsVisible = false;
            }

            foreach (CustomSkiaSharp meter in LivePedalingViews_R)
            {
                meter.IsVisible = false;
            }

            // The observer is stopped and then disposed; DoAppearing creates a new one on each
            // run.
            PMSDisconnectObserver.StopObserving();
            PMSDisconnectObserver.Dispose();
        }

        public async void OnChangePage()
        {
            // IsCurrentPage holds whether the main TabBarPage shows the live tab; leaving the tab
            // sets it false without stopping anything, while returning to it with the page still
            // appearing runs DoAppearing again.
            IsCurrentPage = (Xamarin.Forms.Application.Current.MainPage as TabBarPage).IsLiveTab();

            if (IsAppearing && IsCurrentPage)
            {
                await DoAppearing();
            }
        }

        /// <summary>
        /// Runs on the main thread because it changes views and awaits sensor calls.
        /// </summary>
        private void OnLeftChageConnectionState(object o, PedallingMonitorSensorEventArgs eventArgs)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                // Both DISCONNECTED and INVALID count as lost: this side's meters are hidden, its
                // efficiency is cleared and its live pedalling is stopped.
                if (LeftPms.GetConnectionStatus() == DEVICE_STATUS.DISCONNECTED ||
                    LeftPms.GetConnectionStatus() == DEVICE_STATUS.INVALID)
                {
                    IsConnect_L = false;

                    foreach (CustomSkiaSharp meter in LivePedalingViews_L)
                    {
                        meter.IsVisible = false;
                    }
                    text_Eff_L_Value.Text = AppResources.L001NoData;

                    // Cadence, power and balance are shared, so they go back to no-data only when
                    // the right side is also not connected.
                    if (!IsConnect_R)
                    {
                        text_Cadence_Value.Text = AppResources.L001NoData;
                        text_Power_Value.Text = AppResources.L001NoData;
                        text_Bal_Value.Text = AppResources.L001NoData2;
                    }
                    await LeftPms.StopLivePedallingAsync();
                }
                else if (LeftPms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    IsConnect_L = true;
                    text_Eff_L_Value.Text = "0";

                    // Only the no-data text is replaced with "0", so a live value already shown
                    // from the right side is kept.
                    if (text_Cadence_Value.Text == AppResources.L001NoData)
                    {
                        text_Cadence_Value.Text = "0";
                    }

                    if (text_Power_Value.Text == AppResources.L001NoData)
                    {
                        text_Power_Value.Text = "0";
                    }
                    await LeftPms.StartLivePedallingAsync();
                }
            });
        }

        /// <summary>
        /// Mirror of the left handler with the sides swapped: it checks IsConnect_L before clearing
        /// the shared labels.
        /// </summary>
        private void OnRightChageConnectionState(object o, PedallingMonitorSensorEventArgs eventArgs)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                if (RightPms.GetConnectionStatus() == DEVICE_STATUS.DISCONNECTED ||
                    RightPms.GetConnectionStatus() == DEVICE_STATUS.INVALID)
                {
                    IsConnect_R = false;

                    foreach (CustomSkiaSharp meter in LivePedalingViews_R)
                    {
                        meter.IsVisible = false;
                    }
                    text_Eff_R_Value.Text = AppResources.L001NoData;

                    if (!IsConnect_L)
                    {
                        text_Cadence_Value.Text = AppResources.L001NoData;
                        text_Power_Value.Text = AppResources.L001NoData;
                        text_Bal_Value.Text = AppResources.L001NoData2;
                    }
                    await RightPms.StopLivePedallingAsync();
                }
                else if (RightPms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    IsConnect_R = true;
                    text_Eff_R_Value.Text = "0";

                    if (text_Cadence_Value.Text == AppResources.L001NoData)
                    {
                        text_Cadence_Value.Text = "0";
                    }

                    if (text_Power_Value.Text == AppResources.L001NoData)
                    {
                        text_Power_Value.Text = "0";
                    }
                    await RightPms.StartLivePedallingAsync();
                }
            });
        }

        /// <summary>
        /// Failed samples are dropped, so the view keeps the last good frame.
        /// </summary>
        private void OnLeftLivePedaling(object o, LivePedallingEventArgs args)
        {
            if (args.Error != Model.ERROR.SUCCESS)
            {
                return;
            }

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                float[] normal = args.NormalVector;
                float[] tangent = args.TangentVector;
                double[] L = new double[12];

                Cadence_L = args.Cadence;
                // Power is torque times angular speed, with cadence in rpm converted by 2π/60.
                // Example: torque 10 at cadence 90 gives 10 × 90 × 0.10472 = 94.25, cut to 94 by
                // the uint cast.
                Power_L = (uint)(args.Torque * Cadence_L * (2 * Math.PI / 60));

                for (int i = 0; i < 12; i++)
                {
                    // Force magnitude at each of the twelve positions. Example: normal 3 and
                    // tangent 4 give 5.
                    L[i] = Math.Sqrt(normal[i] * normal[i] + tangent[i] * tangent[i]);
                }
                double LMax = L.Max();

                double[] L_Ratio = new double[12];
                for (int i = 0; i < 12; i++)
                {
                    // With all magnitudes zero each ratio is set to 0 rather than divided by zero.
                    if (LMax == 0)
                    {
                        L_Ratio[i] = 0;
                        continue;
                    }
                    // Ratio to the strongest position in percent. Example: 5 against a maximum of
                    // 10 gives 50.
                    L_Ratio[i] = L[i] / LMax * 100;
                }

                double[] Theta_Degree = new double[12];
                for (int i = 0; i < 12; i++)
                {
                    // Angle of the force vector measured from the tangent axis toward the normal
                    // axis, converted to degrees. Example: normal 1 and tangent 1 give 45.
                    double Theta = Math.Atan2(normal[i], tangent[i]);
                    Theta_Degree[i] = (Theta * (180 / Math.PI));
                }

                for (int i = 0; i < 12; i++)
                {
                    // Shade index from the tangent size: 0.5 × 7 = 3.5, truncated to 3. Both
                    // colour tables have eight entries (indices 0 to 7).
                    int Level = (int)(Math.Abs(tangent[i]) * 7);
                    SKColor color = default(SKColor);

                    if (tangent[i] > 0f)
                    {
                        color = RedLevels[Level];
                    }
                    else
                    {
                        // A non-positive tangent with a zero ratio means no force at this
                        // position, so it is drawn grey instead of blue.
                        if (L_Ratio[i] == 0)
                        {
                            color = new SKColor(0x66, 0x66, 0x66);
                        }
                        else
                        {
                            color = BlueLevels[Level];
                        }
                    }

                    // Rotation is the position's base angle minus the force angle, applied over 1
                    // ms. Example: index 0 with a 45 degree force turns to 225.
                    LivePedalingViews_L[i].RotateTo(Degrees[i] - Theta_Degree[i], 1);
                    LivePedalingViews_L[i].SetRatio((float)L_Ratio[i]);
                    LivePedalingViews_L[i].SetColor(color);
                    LivePedalingViews_L[i].IsVisible = true;

                    LivePedalingViews_L[i].Update();
                }

                // Efficiency comes straight from the sensor; the shared labels are then rebuilt
                // from both sides' stored values.
                text_Eff_L_Value.Text = args.Efficiency.ToString();

                SetCadenceText();
                SetPowerText();
                SetBalText();
            });
        }

        /// <summary>
        /// Same computation as the left handler, applied to the right sensor's fields and meters.
        /// </summary>
        private void OnRightLivePedaling(object o, LivePedallingEventArgs args)
        {
            if (args.Error != Model.ERROR.SUCCESS)
            {
                return;
            }

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                float[] normal = args.NormalVector;
                float[] tangent = args.TangentVector;
                double[] L = new double[12];

                Cadence_R = args.Cadence;
                Power_R = (uint)(args.Torque * Cadence_R * (2 * Math.PI / 60));

                for (int i = 0; i < 12; i++)
                {
                    L[i] = Math.Sqrt(normal[i] * normal[i] + tangent[i] * tangent[i]);
                }
                double LMax = L.Max();

                double[] L_Ratio = new double[12];
                for (int i = 0; i < 12; i++)
                {
                    if (LMax == 0)
                    {
                        L_Ratio[i] = 0;
                        continue;
                    }
                    L_Ratio[i] = L[i] / LMax * 100;
                }

                double[] Theta_Degree = new double[12];
                for (int i = 0; i < 12; i++)
                {
                    double Theta = Math.Atan2(normal[i], tangent[i]);
                    Theta_Degree[i] = (Theta * (180 / Math.PI));
                }

                for (int i = 0; i < 12; i++)
                {
                    int Level = (int)(Math.Abs(tangent[i]) * 7d);
                    SKColor color = default(SKColor);

                    if (tangent[i] > 0f)
                    {
                        color = RedLevels[Level];
                    }
                    else
                    {
                        if (L_Ratio[i] == 0)
                        {
                            color = new SKColor(0x66, 0x66, 0x66);
                        }
                        else
                        {
                            color = BlueLevels[Level];
                        }
                    }

                    LivePedalingViews_R[i].RotateTo(Degrees[i] - Theta_Degree[i], 1);
                    LivePedalingViews_R[i].SetRatio((float)L_Ratio[i]);
                    LivePedalingViews_R[i].SetColor(color);
                    LivePedalingViews_R[i].IsVisible = true;

                    LivePedalingViews_R[i].Update();
                }

                text_Eff_R_Value.Text = args.Efficiency.ToString();

                SetCadenceText();
                SetPowerText();
                SetBalText();
            });
        }

        /// <summary>
        /// Shows the higher of the two cadences, so a side that has stopped reporting does not pull
        /// the value down; equal values show the right side's.
        /// </summary>
        private void SetCadenceText()
        {
            if (Cadence_R >= Cadence_L)
            {
                text_Cadence_Value.Text = Cadence_R.ToString();

            }
            else // Cadence_R < Cadence_L
            {
                text_Cadence_Value.Text = Cadence_L.ToString();
            }
        }

        private void SetPowerText()
        {
            // Total power is the sum of both sides; a missing side adds its stored value, 0 unless
            // it was set earlier.
            text_Power_Value.Text = (Power_L + Power_R).ToString();
        }

        private void SetBalText()
        {
            // With no power on either side the split is undefined, so the no-data text is shown
            // instead of dividing by zero.
            if (Power_L == 0 && Power_R == 0)
            {
                text_Bal_Value.Text = AppResources.L001NoData2;
                return;
            }

            float powerSum = Power_L + Power_R;

            // Each side's share in percent, rounded half away from zero. Example: 100 and 150 give
            // 40 and 60; 1 and 2 give 33.33 and 66.67, shown as 33 and 67.
            decimal p_BalL = Math.Round((decimal)(((float)Power_L / powerSum) * 100), 0, MidpointRounding.AwayFromZero);
            decimal p_BalR = Math.Round((decimal)(((float)Power_R / powerSum) * 100), 0, MidpointRounding.AwayFromZero);

            text_Bal_Value.Text = p_BalL.ToString() + AppResources.L001Colon + p_BalR.ToString();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Fits the content to the largest area with the reference aspect ratio (531 by 375)
            // that fits the allocated size, then sizes every label and meter from the resulting W.
            base.OnSizeAllocated(width, height);

            double basicH = 531d; // 基準となるアプリのデフォルト値(iPhone Xの縦幅)
            double basicW = 375d; // 基準となるアプリのデフォルト値(iPhone Xの横幅)

            double ratioH = height / basicH; //比率A
            double ratioW = width / basicW;  //比率B

            double ratioX = basicH / basicW; //iPhone Xのサイズ比率

            double H, W;

            /* 背景画像の縦幅、横幅を確定 */
            if (ratioH > ratioW)
            {
                H = width * ratioX;
                W = width;
            }
            else
            {
                W = height / ratioX;
                H = height;
            }

            // H is passed as the width and W as the height, matching parent, which the constructor
            // turns by 90 degrees.
            AbsoluteLayout.SetLayoutBounds(background, new Rectangle(0.5, 0.5, H, W));

            parent.WidthRequest = H;
            parent.HeightRequest = W;

            // Sizes are fractions of W divided by the device font scale. Example: W 375 at scale 1
            // gives a font size of 26.25 and a width of 75.
            text_L.FontSize = W * 0.07 / deviceFontScale;
            text_L.WidthRequest = W * 0.2;
            text_R.FontSize = W * 0.07 / deviceFontScale;
            text_R.WidthRequest = W * 0.2;

            text_Cadence.FontSize = W * 0.05 / deviceFontScale;
            text_Cadence.WidthRequest = W * 0.3;
            text_Power.FontSize = W * 0.05 / deviceFontScale;
            text_Power.WidthRequest = W * 0.3;
            text_Bal.FontSize = W * 0.05 / deviceFontScale;
            text_Bal.WidthRequest = W * 0.3;

            text_Cadence_Value.FontSize = W * 0.17 / deviceFontScale;
            text_Cadence_unit.FontSize = W * 0.08 / deviceFontScale;
            text_Cadence_unit.WidthRequest = W * 0.3;
            text_Cadence_Value_Parent.WidthRequest = W * 0.45;

            text_Power_Value.FontSize = W * 0.17 / deviceFontScale;
            text_Power_unit.FontSize = W * 0.08 / deviceFontScale;
            text_Power_Value_Parent.WidthRequest = W * 0.45;

            text_Bal_Value.FontSize = W * 0.17 / deviceFontScale;
            text_Bal_unit.FontSize = W * 0.08 / deviceFontScale;
            text_Bal_Value_Parent.WidthRequest = W * 0.45;

            text_Eff_L_Value.FontSize = W * 0.16 / deviceFontScale;
            text_Eff_L_unit.FontSize = W * 0.07 / deviceFontScale;
            text_Eff_L_Value_Parent.WidthRequest = W * 0.4;

            text_Eff_R_Value.FontSize = W * 0.16 / deviceFontScale;
            text_Eff_R_unit.FontSize = W * 0.07 / deviceFontScale;
            text_Eff_R_Value_Parent.WidthRequest = W * 0.4;
            // Each meter is sized to a quarter of W on both sides.
            for (int i = 0; i < 12; i++)
            {
                LivePedalingViews_L[i].Resize(W / 4D);
                LivePedalingViews_R[i].Resize(W / 4D);
            }
        }

        /// <summary>
        /// Matches the sensor connection event signature but has an empty body.
        /// </summary>
        private void OnChangeConnectionStatus(object sender, PedallingMonitorSensorEventArgs e)
        {

        }
    }
}
