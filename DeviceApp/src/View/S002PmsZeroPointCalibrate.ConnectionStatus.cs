/*
 * Keeps the zero-point calibration page in step with the left and right pedalling sensors as they
 * connect and disconnect. Each event is handled on the main thread. A disconnected sensor is first
 * dropped from the force-preview and zero-calibration tracking collections, and a popup is closed
 * once its collections are empty. Both status rows are then redrawn, and unless IsIgnore is set,
 * force preview is reset on a disconnect or started for the connected side. The next button sets
 * the setup-wizard flag and pops this modal page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using DeviceApp.Common;
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.View.Popup;
using DeviceApp.Model.BLE;
using DeviceApp.Model.PMS;

namespace DeviceApp.View
{
    public partial class S002PmsZeroPointCalibrate : ControlAppContentPage
    {
        public void OnChangedConnectionStatus(object sender, PedallingMonitorSensorEventArgs e)
        {
            // 꼭 Device.BeginInvokeOnMainThread를 사용해야한다.
            // Device.BeginInvokeOnMainThread를 사용하지 않거나 e.State 값을 UpdateConnection( ) 함수 인수로
            // 전달하지 않고 UpdateConnection() 함수에서 cachedata()를 참고하도록 변경시 각 센서 상태가 Connected에서
            // Searching으로 가는 문제가 발생할 수 있다.

            // Force Preview 중 연결 관련 이벤트 발생 시
            Device.BeginInvokeOnMainThread(() =>
            {
                if (e.State == CacheDataProvider.DEVICE_STATUS.DISCONNECTED)
                {
                    Logger.D($"forcePreviewTargets.Count5-1 : {forcePreviewTargets.Count}");
                    // The force-preview popup closes and ZeroCalButton is re-enabled only when the
                    // last sensor being previewed drops out; with two targets, the first
                    // disconnect only shrinks the count from 2 to 1.
                    if (forcePreviewTargets.Contains(e.PMS))
                    {
                        forcePreviewTargets.Remove(e.PMS);

                        Logger.D($"forcePreviewTargets.Count5-2 : {forcePreviewTargets.Count}");

                        if (forcePreviewTargets.Count == 0)
                        {
                            PopupUtility.ClosePopup(ref ForcePreviewPopup);
                            ZeroCalButton.IsEnabled = true;
                        }
                    }

                    // Zero Calibration 중 연결 관련 이벤트 발생 시
                    if (forcePreviewedTargets.Contains(e.PMS))
                        forcePreviewedTargets.Remove(e.PMS);

                    if (stopForcePreviewTarget.Contains(e.PMS))
                        stopForcePreviewTarget.Remove(e.PMS);

                    if (zeroCalibrationTargets.Contains(e.PMS))
                        zeroCalibrationTargets.Remove(e.PMS);

                    if (zeroCalibratings.Contains(e.PMS))
                    {
                        zeroCalibratings.Remove(e.PMS);
                    }

                    // This check runs on every disconnect, even one for a sensor that was in
                    // neither collection, so the calibration popup is closed whenever both
                    // collections are empty.
                    if (zeroCalibratings.Count == 0 && zeroCalibrationTargets.Count == 0)
                    {
                        // zero calibration popup 이 떠 있을 경우
                        PopupUtility.ClosePopup(ref ZeroCalibrationPopup);
                    }
                }


                // Runs for every event state, before the IsIgnore check, so the status rows stay
                // current even while follow-up actions are suppressed.
                UpdateConnectionStatus(e.PMS, e.State);

                if (IsIgnore) { return; }

                // States other than CONNECTED and DISCONNECTED only refresh the status rows.
                switch (e.State)
                {
                    case CacheDataProvider.DEVICE_STATUS.DISCONNECTED:
                        InitializeForcePreview();
                        break;
                    case CacheDataProvider.DEVICE_STATUS.CONNECTED:
                        StartForcePreviewOneSide(e.PMS);
                        break;
                }
            });
        }

        /// <summary>
        /// Reads each sensor's current status through GetConnectionStatus. A side whose sensor is
        /// null keeps whatever it showed before.
        /// </summary>
        private void UpdateConnectionStatus()
        {
            if (LeftPms != null)
            {
                if (LeftPms.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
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
            if (RightPms != null)
            {
                if (RightPms.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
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
        /// Refreshes both sides, then applies the state received with the event to its own sensor.
        /// </summary>
        private void UpdateConnectionStatus(object pms, CacheDataProvider.DEVICE_STATUS state)
        {
            // Both sides are refreshed from their current status first, then the event's own state
            // overrides its sensor's side. For example, if a CONNECTED event arrives for the left
            // sensor while GetConnectionStatus still reports another state, the left row still
            // ends with the icon shown, Connected text and the indicator hidden.
            UpdateConnectionStatus();
            bool connected = state == CacheDataProvider.DEVICE_STATUS.CONNECTED;
            // A pms that matches neither sensor gets only the refresh above.
            if (LeftPms != null && Equals(pms, LeftPms))
            {
                leftIcon.Source = connected ? "p0511_icon.png" : "";
                leftIcon.IsVisible = connected;
                leftState.Text = connected ? AppResources.Connected : AppResources.Searching;
                leftIndicator.IsVisible = !connected;
            }
            else if (RightPms != null && Equals(pms, RightPms))
            {
                rightIcon.Source = connected ? "p0511_icon.png" : "";
                rightIcon.IsVisible = connected;
                rightState.Text = connected ? AppResources.Connected : AppResources.Searching;
                rightIndicator.IsVisible = !connected;
            }
        }

        private async void nextButton_Clicked(object sender, EventArgs e)
        {
            // The flag is stored in Application.Current.Properties before the page is popped, so
            // it is already set when the modal closes.
            Application.Current.Properties[PropertiesKey.SetupWizardFlag] = true;
            await NavigationU.SafePopModalAsync(this.Navigation, typeof(S002PmsZeroPointCalibrate));
        }
    }
}
