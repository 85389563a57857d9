/*
 * Shows a maintenance view for a pedalling monitor sensor and its paired partner, one in a left
 * column and one in a right column. The constructor binds a placeholder view model with blank
 * texts and adds a close button. OnAppearing sorts the given sensor and its pair into the left and
 * right slots by sensor type, fills in IDs and model names, subscribes to connection-change events
 * and rebinds a view model built from both sensors; OnDisappearing removes those subscriptions.
 * Each connection event redraws the icon, state text and indicator for both sides on the main
 * thread and asks the view model to refresh.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.PMS;
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PedallingMonitorSensor = DeviceApp.Model.PMS.PedallingMonitorSensor;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class S007Maintain : ControlAppContentPage
    {
        /// <summary>
        /// Sensor handed to the constructor; its SensorType decides which slot it fills in
        /// OnAppearing.
        /// </summary>
        private PedallingMonitorSensor pms;
        private PedallingMonitorSensor PairPms;
        
        // 自デバイスインスタンス
        private PedallingMonitorSensor LeftPMS = null;
        /// <summary>
        /// A slot that stays null keeps its column hidden and is skipped by every status update and
        /// unsubscribe.
        /// </summary>
        private PedallingMonitorSensor RightPMS = null;

        public S007Maintain(PedallingMonitorSensor p)
        {
            InitializeComponent();

            pms = p;
            PairPms = pms.pairPMS;

            // The placeholder view model has no sensors; the blank strings give the bound labels
            // something to show until OnAppearing swaps in a view model built from the real
            // sensors.
            var viewmodel = new S007ViewModel(null, null);
            viewmodel.BatteryStatus = " ";
            viewmodel.BatteryRunTime = " ";
            viewmodel.IsCalibrate = " ";
            viewmodel.TotalTime = " ";
            viewmodel.BatteryStateColor = "#ff505050";
            viewmodel.BatteryStateStyle = CustomLabel.FONT_STYLE.Regular;
            viewmodel.IsCalibratedColor = "#ff505050";
            viewmodel.IsCalibratedStyle = CustomLabel.FONT_STYLE.Regular;
            viewmodel.TextAreaColor = "#ff505050";
            this.BindingContext = viewmodel;


            var closeItem = new ToolbarItem() { Text = AppResources.Close, Priority = 1 };
            // Closes by popping this modal page through SafePopModalAsync, passing the page type.
            closeItem.Clicked += async (s, e) =>
            {
                await NavigationU.SafePopModalAsync(Navigation, typeof(S007Maintain));
            };
            // Inserting at index 0 puts the close item first in the toolbar.
            ToolbarItems.Insert(0, closeItem);
            // The line stays hidden until OnAppearing has filled the columns.
            boxLine.IsVisible = false;
        }

        /// <summary>
        /// AllocatedSize(表示領域確定イベント)
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Each column gets half the width left after 35 units are taken off, e.g. a width of
            // 375 gives (375 - 35) / 2 = 170 per column.
            devLeft.WidthRequest = devRight.WidthRequest = (Width - 35) / 2;
        }

        /// <summary>
        /// 画面表示時に実行
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Any type other than PMS_L is treated as the right sensor, and the pair, if present,
            // fills the other slot.
            if (pms.SensorType == SENSOR_TYPE.PMS_L)
            {
                LeftPMS = pms as PedallingMonitorSensor;
                if (pms?.pairPMS != null)
                {
                    RightPMS = pms.pairPMS as PedallingMonitorSensor;
                }
            }
            else
            {
                RightPMS = pms as PedallingMonitorSensor;
                if (pms?.pairPMS != null)
                {
                    LeftPMS = pms.pairPMS as PedallingMonitorSensor;
                }
            }

            // Runs before subscribing, so the status is drawn once even if no connection event
            // ever fires.
            UpateConnectionStatus();

            if (RightPMS != null)
            {
                // The event holds a delegate to this page, so OnDisappearing must remove it to
                // stop a hidden page from being updated.
                RightPMS.ChangeConnectionStateEvent += OnChangeConnectionStatus;
                deviceRightID.Text = RightPMS?.DeviceID;
                modelNumRight.Text = (IsDFUMode(RightPMS) == false) ? RightPMS.PMSModel.ToModelName(RightPMS.SensorType) : AppResources.FirmwareError;
                
                devRight.IsVisible = true;
            }
            if (LeftPMS != null)
            {
                LeftPMS.ChangeConnectionStateEvent += OnChangeConnectionStatus;
                deviceLeftID.Text = LeftPMS?.DeviceID;
                modelNumLeft.Text = (IsDFUMode(LeftPMS) == false) ? LeftPMS.PMSModel.ToModelName(LeftPMS.SensorType) : AppResources.FirmwareError;
                
                devLeft.IsVisible = true;
            }

            // Replaces the placeholder; this is the view model that OnChangeConnectionStatus later
            // casts and calls UpdateContent on.
            this.BindingContext = new S007ViewModel(LeftPMS, RightPMS);
            boxLine.IsVisible = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (RightPMS != null)
            {
                RightPMS.ChangeConnectionStateEvent -= OnChangeConnectionStatus;
            }
            if (LeftPMS != null)
            {
                LeftPMS.ChangeConnectionStateEvent -= OnChangeConnectionStatus;
            }
        }

        /// <summary>
        /// 接続状態が変更された時
        /// </summary>
        private void OnChangeConnectionStatus(object sender, PedallingMonitorSensorEventArgs e)
        {
            // The handler changes controls, so the work is posted to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The cast relies on BindingContext being an S007ViewModel, which both the
                // constructor and OnAppearing set.
                UpateConnectionStatus();
                (this.BindingContext as S007ViewModel).UpdateContent();
            });
        }

        /// <summary>
        /// 表示状態を更新する
        /// </summary>
        private void UpateConnectionStatus()
        {
            if (LeftPMS != null)
            {
                // Recomputed on every refresh because IsDFUMode depends on the current connection
                // status.
                modelNumLeft.Text = (IsDFUMode(LeftPMS) == false) ? LeftPMS.PMSModel.ToModelName(LeftPMS.SensorType) : AppResources.FirmwareError;
                // Three outcomes: connected shows the icon with Connected; not connected but
                // IsConnect true hides the icon and shows Searching with the indicator; otherwise
                // the icon shows with Disconnected.
                if (LeftPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    leftIcon.Source = "p0511_icon.png";
                    leftIcon.IsVisible = true;
                    leftState.Text = AppResources.Connected;
                    leftIndicator.IsVisible = false;
                }
                else
                {
                    leftIcon.Source = "p0513_icon.png";
                    // 接続中でなければ検索
                    if (LeftPMS.IsConnect == true)
                    {
                        leftIcon.IsVisible = false;
                        leftState.Text = AppResources.Searching;
                        leftIndicator.IsVisible = true;
                    }
                    else
                    {
                        leftIcon.IsVisible = true;
                        leftState.Text = AppResources.Disconnected;
                        leftIndicator.IsVisible = false;
                    }
                }
            }
            if (RightPMS != null)
            {
                // Same three-way status logic as the left side, applied to the right controls.
                modelNumRight.Text = (IsDFUMode(RightPMS) == false) ? RightPMS.PMSModel.ToModelName(RightPMS.SensorType) : AppResources.FirmwareError ;
                if (RightPMS.GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
                {
                    rightIcon.Source = "p0511_icon.png";
                    rightIcon.IsVisible = true;
                    rightState.Text = AppResources.Connected;
                    rightIndicator.IsVisible = false;
                }
                else
                {
                    rightIcon.Source = "p0513_icon.png";
                    // 接続中でなければ検索
                    if (RightPMS.IsConnect == true)
                    {
                        rightIcon.IsVisible = false;
                        rightState.Text = AppResources.Searching;
                        rightIndicator.IsVisible = true;
                    }
                    else
                    {
                        rightIcon.IsVisible = true;
                        rightState.Text = AppResources.Disconnected;
                        rightIndicator.IsVisible = false;
                    }
                }
            }
        }

        //IsDFUMode
        // ペアリング済みでも"HR Company Hrpm4"でScanされる場合がある為、IsDFUModeを使用してDFUモードを判定する。
        private bool IsDFUMode(PedallingMonitorSensor pms)
        {
            // True only when service initialization has completed, the sensor is connected, and
            // GetMaintenanceInfo returns null; a disconnected sensor never counts.
            bool dfu = pms.HasCompletedInitializeServices && pms.GetConnectionStatus() == DEVICE_STATUS.CONNECTED && pms.GetMaintenanceInfo() == null;
            if (dfu)
            {
                // Logged on each call, so every status refresh for such a sensor writes another
                // line.
                DebugModeUtility.WriteDLog($"DFU mode[{pms.DeviceID}]");
            }

            return dfu;
        }
    }
}
