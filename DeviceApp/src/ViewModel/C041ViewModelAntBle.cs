/*
 * Handles the settings screen of an ANT+ sensor and adds one rule to switching a sensor on. A
 * power meter cannot be enabled while the tool setting that resends ANT+ power is on, so the user
 * is asked to turn that setting off first.
 */
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.View;
using DeviceApp.View.Popup;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    public class C041ViewModelAntBle : C041ViewModelBase
    {
        public C041ViewModelAntBle(
            INavigation navigation,
            BikeAntPlusSensor antPlusSensor) : base(navigation, antPlusSensor)
        {
        }

        protected async override void ToggleSensorSwitch(bool isEnable)
        {
            // Nothing happens when the switch already matches the sensor's state.
            if (Configable.Value.Enable == isEnable)
            {
                return;
            }

            if (Configable.Value.SensorType == SENSOR_TYPE.POWER_METER)
            {
                var tool = CycleComputer.CreateCurrentBike().CreateToolConfig();
                if (isEnable && tool.Value.ANTPlusPowerReSend == true)
                {
                    // On OK the resend flag is cleared and the tool config is synced on the main
                    // thread. The sensor is enabled only if the sync returns NO_ERROR; otherwise
                    // the switch goes back off.
                    if (await Application.Current.MainPage.DisplayAlert(
                        string.Empty,
                        Resource.AppResources.ToastInvalidPowerQuestion,
                        Resource.AppResources.OK,
                        Resource.AppResources.Cancel))
                    {
                        tool.Value.ANTPlusPowerReSend = false;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
                            {
                                if (await tool.SyncToCycleComputerAsync() == ERROR_CODE.NO_ERROR)
                                {
                                    await UpdateEnableSensorAsync(isEnable);
                                }
                                else
                                {
                                    IsEnableSwitch = false;
                                }
                            });
                        });
                    }
                    else
                    {
                        // Cancel leaves the resend setting on, so the switch is turned back off.
                        IsEnableSwitch = false;
                    }
                }
                else
                {
                    // Enabling while resend is off goes through the base behaviour, and so does
                    // any disabling.
                    base.ToggleSensorSwitch(isEnable);
                }
            }
            else
            {
                base.ToggleSensorSwitch(isEnable);
            }
        }

        protected override void UpdateSensorInfo(bool isFirst)
        {
            // No dynamic update required.
        }

        protected async override Task PopNavigationAsync()
        {
            await NavigationU.SafePopAsync(Navigation,typeof(C041AntBleDetailMenu));
        }
    }
}
