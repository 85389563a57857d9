/*
 * Handles the taps, clicks and switch toggles of a settings menu page. Most buttons push a
 * destination page through NavigationU.SafePushAsync. Each switch writes one field of a shared
 * config object (TrainingConfig, AllBikes or CourseConfig) and then calls that object's
 * SyncToCycleComputerAsync to send it to the cycle computer. Toggle handlers change config only
 * once IsInitialized is true. For the count-down picker, north-up and auto cue point, a popup or
 * alert decides first whether the config changes, and the switch is put back to the stored value
 * when it does not.
 */
using System;
using System.Linq;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Properties;
using DeviceApp.Resource;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel;
using DeviceApp.ViewModel.Types;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    public partial class C002 : ControlAppContentPage
    {
        private async void OnTappedCountDownTime(object s, EventArgs e)
        {
            var countdownTimeTypeList = EnumUtility.AsEnumerable<COUNTDOWN_TIME>().ToList();

            // The listener is registered before the popup is pushed, so the result message sent
            // under the AppResources.C002CountDownTime key is caught. Update false means the
            // picker was closed without a change, and the config is then left alone.
            MessagingCenter.Subscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.C002CountDownTime, async (sender, arg) => {
                if(arg.Update) {
                    Console.WriteLine(arg.SelectedIndex);
                    var countdownTimeType = countdownTimeTypeList[arg.SelectedIndex];
                    // The config value is changed and synced before the label is updated, so the
                    // label changes only after SyncToCycleComputerAsync has completed.
                    this.TrainingConfig.Value.CountDownTimeType = countdownTimeType;
                    await this.TrainingConfig.SyncToCycleComputerAsync();
                    // The label shows the enum's numeric value as text, not its name.
                    this.CountDownTime.Value = ((int)countdownTimeType).ToString();
                }
                // The handler unsubscribes itself after each result, whether or not Update is
                // true, so each tap leaves at most one listener behind.
                MessagingCenter.Unsubscribe<PickerPopupViewModel, PickerPopupResult>(this, AppResources.C002CountDownTime);
            });

            int selectedIndex = countdownTimeTypeList.IndexOf(this.TrainingConfig.Value.CountDownTimeType);
            await PopupNavigation.Instance.PushAsync(new PickerPopup(AppResources.C002CountDownTime, this.CountDownTimePickerList, selectedIndex));
        }

        private async void OnClickedSensor(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C040());
        }

        private async void OnClickedTool(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C042(this.CurrentBike));
        }

        private async void OnClickedGPS(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C046());
        }

        private async void OnClickedDisplay(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C047());
        }

        private async void OnClickedSound(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C048());
        }

        private async void OnClickedGear(object sender, EventArgs e)
        {
            // Firmware older than the V_20190320_03 threshold never reaches the gear page. The
            // user may open the update page C016 modally, and the method returns either way.
            if(FirmwareVersionChecker.IsOlder(this.CycleComputer.Value.FirmwareVersion, FirmwareVersionChecker.CA600Version.V_20190320_03)) {
                if(await DisplayAlert(string.Empty, AppResources.C001FwUpdateRequired, AppResources.OK, AppResources.Cancel)) {
                    await NavigationU.SafePushModalAsync(this.Navigation, new C016());
                }
                return;
            }
            await NavigationU.SafePushAsync(this.Navigation, new C044());
        }

        private async void OnClickedAlert(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C049());
        }

        private async void OnClickedWiFi(object sender, EventArgs e)
        {
			await NavigationU.SafePushAsync(this.Navigation, new C026(false, null));
        }

        private async void OnClickedSyvoTor(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C050());
        }

        private async void OnClickedSystem(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C051());
        }

        private async void OnClickedDevice(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C052());
        }

        private async void OnClickedLog(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C053());
        }

        private async void OnClickedRider(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C054());
        }

        private async void OnClickedAverage(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C055());
        }

        private async void OnClickedLiveSegment(object sender, EventArgs e)
        {
            await NavigationU.SafePushAsync(this.Navigation, new C056());
        }

        private async void OnAutoSelect_Toggled(object sender, ToggledEventArgs e)
        {
            // The switch is set to the event value even before initialization, but config is only
            // written once IsInitialized is true.
            this.sAutoSelect.IsToggled = e.Value;

            // Before initialization the page is still setting up its switches, so Toggled events
            // then must not write config or sync to the device.
            if (this.IsInitialized) {
                this.AllBikes.Value.AutoSelect = e.Value;
                await this.AllBikes.SyncToCycleComputerAsync();
            }
        }

        private async void OnAutoPage_Toggled(object sender, ToggledEventArgs e)
        {
            if(this.IsInitialized) {
                this.TrainingConfig.Value.AutoPage = e.Value;
                await this.TrainingConfig.SyncToCycleComputerAsync();
            }
        }

        private async void OnNavigation_Toggled(object sender, ToggledEventArgs e)
        {
            if(this.IsInitialized) {
                this.CourseConfig.Value.Navigation = e.Value;
                await this.CourseConfig.SyncToCycleComputerAsync();
            }
        }

        private async void OnCueAlert_Toggled(object sender, ToggledEventArgs e)
        {
            if(this.IsInitialized) {
                this.CourseConfig.Value.CueAlert = e.Value;
                await this.CourseConfig.SyncToCycleComputerAsync();
            }
        }

        private async void OnCourseOutAlert_Toggled(object sender, ToggledEventArgs e)
        {
            if(this.IsInitialized) {
                this.CourseConfig.Value.CourseOutAlert = e.Value;
                await this.CourseConfig.SyncToCycleComputerAsync();
            }
        }

        private async void OnAutoCornerScale_Toggled(object sender, ToggledEventArgs e)
        {
            if(this.IsInitialized) {
                this.CourseConfig.Value.AutoCornerScale = e.Value;
                await this.CourseConfig.SyncToCycleComputerAsync();
            }
        }

        private async void OnNorthUp_Toggled(object sender, ToggledEventArgs e)
        {
            if (!this.IsInitialized) return;
			// An event whose value already matches the stored config is ignored. This also absorbs
			// the Toggled events raised when the handler below sets the switch back to the stored
			// value.
			if (this.CourseConfig.Value.NorthUp == e.Value) return;

			// The device status is read under an activity indicator first. A null status ends the
			// handler without changing config or the switch.
			await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () => {
			    StatusData statusData = await this.CycleComputer.ReadDeviceStatusAsync();
				if (statusData == null) return;

				this.sNorthUp.IsToggled = e.Value;

			    // North-up cannot change while the device is logging, so a message is shown and
			    // the switch returns to the stored value.
			    if (statusData.IsLogging) {
					PopupUtility.PushAndPop(AppResources.CannotChangeInLogging);

                    this.sNorthUp.IsToggled = this.CourseConfig.Value.NorthUp;
					return;
			    }

			    // The change is written and synced only if the user accepts the explanation alert.
			    // Cancel restores the switch.
			    if (await DisplayAlert("", AppResources.C002NorthUpExplain, AppResources.OK, AppResources.Cancel)) {
                    this.CourseConfig.Value.NorthUp = e.Value;
                    // The sync can still report ERROR_CODE.LOGGING, in which case the failure
                    // message is shown.
                    if ( await this.CourseConfig.SyncToCycleComputerAsync() == ERROR_CODE.LOGGING ) {
                        PopupUtility.PushAndPop(AppResources.FailureInLoggingAfterSync);
                        this.sNorthUp.IsToggled = this.CourseConfig.Value.NorthUp;
                    }
			    } else {
                    this.sNorthUp.IsToggled = this.CourseConfig.Value.NorthUp;
			    }
			});
        }

        private async void OnAutoCuePoint_Toggled(object sender, ToggledEventArgs e)
        {
            if (IsInitialized) {
                if(isSecond) {
                    isSecond = false;
                    return;
                }
                this.sAutoCuePoint.IsToggled = e.Value;

                // Protocol versions older than AutoCuePointAvailableProtocolVersion cannot take
                // the setting. The update page is offered and the switch is reverted without
                // syncing.
                if (CycleComputer.HasOlderdProtocolVersionThan(ProtocolVersionProperties.AutoCuePointAvailableProtocolVersion)) {
                    if (await DisplayAlert(string.Empty, AppResources.C001FwUpdateRequired, AppResources.OK, AppResources.Cancel)) {
                        await NavigationU.SafePushModalAsync(this.Navigation, new C016());
                    }
                    isSecond = true;
                    // The stored value is a THREE_STATE, and any state other than OFF shows as on.
                    this.sAutoCuePoint.IsToggled = this.CourseConfig.Value.AutoCuePoint == THREE_STATE.OFF ? false : true;
                    OnPropertyChanged("sAutoCuePoint");
                    return;
                }
                // The switch can only produce ON or OFF, so a third stored state is replaced by
                // one of these after any user toggle.
                this.CourseConfig.Value.AutoCuePoint = e.Value ? THREE_STATE.ON : THREE_STATE.OFF;
                await this.CourseConfig.SyncToCycleComputerAsync();
            }
        }
    }
}
