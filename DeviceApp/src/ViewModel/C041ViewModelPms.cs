/*
 * Backs a detail screen for a pedalling monitor sensor and exposes its model number, firmware
 * version, torque adjustment and auto-calibration flag as bindable properties. The constructor
 * seeds these values from the sensor, and the base class refreshes them through UpdateSensorInfo.
 * A torque change opens a picker popup only after the cycle computer reports it is not logging,
 * and the chosen value is written with UpdateAsync. Flipping the auto-calibration switch writes to
 * the sensor, waits, reads the sensor back and reverts the switch on failure. A flag suppresses
 * the re-entrant call that a programmatic revert causes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.View;
using DeviceApp.View.Popup;
using DeviceApp.Resource;
using DeviceApp.Model.CycleComputer;
using DeviceApp.ViewModel.Types;

namespace DeviceApp.ViewModel
{
	public class C041ViewModelPms : C041ViewModelBase
	{
		private string modelNumber;
		private string firmwareVersion;
		private string torqueAdjustment;
		private bool isEnableAutoCalibration;
        /// <summary>
        /// Set just before the switch is flipped back in code, so the ToggleAutoCalibrationSwitch
        /// call that the revert triggers is skipped instead of being treated as a new request.
        /// </summary>
        private bool isCanceledToggled = false;


        public string ModelNumber
		{
			get { return modelNumber; }
			private set
			{
				if (modelNumber != value)
				{
					modelNumber = value;
					OnPropertyChanged(nameof(ModelNumber));
				}
			}
		}

		public string FirmwareVersion
		{
			get { return firmwareVersion; }
			private set
			{
				if (firmwareVersion != value)
				{
					firmwareVersion = value;
					OnPropertyChanged(nameof(FirmwareVersion));
				}
			}
		}

		public string TorqueAdjustment
		{
			get { return torqueAdjustment; }
			private set
			{
				if (torqueAdjustment != value)
				{
					torqueAdjustment = value;
					OnPropertyChanged(nameof(TorqueAdjustment));
				}
			}
		}

		public bool IsEnableAutoCalibration
		{
			get { return isEnableAutoCalibration; }
			set
			{
				if (isEnableAutoCalibration != value)
				{
					isEnableAutoCalibration = value;
					OnPropertyChanged(nameof(IsEnableAutoCalibration));
                    // Runs on every value change, including changes made by this class itself, so
                    // the toggle method has to guard against its own reverts.
                    ToggleAutoCalibrationSwitch(value);
                }
			}
		}

		public ICommand TorqueAdjustCommand { get; }


		public C041ViewModelPms(INavigation navigation, BikePedallingMonitorSensor pedalingMonitorSensor) : base(navigation, pedalingMonitorSensor)
		{
			modelNumber = pedalingMonitorSensor.Sensor.ModelNumber;
			firmwareVersion = pedalingMonitorSensor.Sensor.FirmwareVersion;
			torqueAdjustment = pedalingMonitorSensor.Sensor.TorqueAdjustText;
			// Assigned to fields rather than properties, so construction raises no change
			// notifications and starts no auto-calibration write.
			isEnableAutoCalibration = pedalingMonitorSensor.Sensor.AutoCalibration;

			TorqueAdjustCommand = new Command(async () => { await OnClickedTorqueAdjust(); });
		}

		protected override void UpdateSensorInfo(bool isFirst)
		{
			if (Configable is BikePedallingMonitorSensor pms)
			{
				ModelNumber = pms.Sensor.ModelNumber;
				FirmwareVersion = pms.Sensor.FirmwareVersion;

				// Only the first refresh copies torque and auto-calibration from the sensor; later
				// refreshes leave those two properties as they are.
				if (isFirst)
				{
					TorqueAdjustment = pms.Sensor.TorqueAdjustText;
					IsEnableAutoCalibration = pms.Sensor.AutoCalibration;
				}
			}
		}

        protected override async Task PopNavigationAsync()
        {
			await NavigationU.SafePopAsync(Navigation, typeof(C041PmsDetailMenu));
        }


		private async Task OnClickedTorqueAdjust()
		{
            if (Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] is DeviceApp.Model.CycleComputer.CycleComputer cycleComputer)
			{
				await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () => {
                    var status = await cycleComputer.ReadDeviceStatusAsync();
					// A failed status read ends the command quietly, with no popup.
					if (status == null) return;

					if(status.IsLogging)
					{
						PopupUtility.PushAndPop(AppResources.CannotChangeInLogging);
						return;
					}

                    //----------数値ピッカー---------------
					var (xValues, zValues) = NumberPickerListMaker.MakeRange(-10.0m, 10.0m, "%", format: "");
					await ShowPickerPopupAsync(
						AppResources.TorqueAdjustment,
						zValues,
                        xValues.IndexOf(TorqueAdjustment),
						async (sender, arg) => 
						{
							// Nothing is applied unless the popup reports Update as true.
							if(arg.Update == false) return;

							var newTorqueAdjust = float.Parse(xValues[arg.SelectedIndex]);
                            // Stored with one decimal place, so a parsed 3 becomes "3.0"; this is
                            // the string the next picker opening looks up in xValues.
                            TorqueAdjustment = newTorqueAdjust.ToString("F1");

                            // Only a differing value is written, so choosing the current value
                            // sends nothing to the sensor.
                            if (Configable is BikePedallingMonitorSensor pms && pms.Sensor.TorqueAdjust != newTorqueAdjust)
                            {
	                            pms.Sensor.TorqueAdjust = newTorqueAdjust;
								// The displayed TorqueAdjustment has already been updated at this
								// point; a LOGGING result only shows the message.
								if(await pms.UpdateAsync() == ERROR_CODE.LOGGING)
								{
									PopupUtility.PushAndPop(AppResources.CannotChangeInLogging);
								}
                            }
						});
				});
			}
		}

        private async void ToggleAutoCalibrationSwitch(bool isEnable)
        {
            if (isCanceledToggled)
            {
                isCanceledToggled = false;
                return;
            }

            // For firmware older than the given version, the switch is flipped back and the user
            // is offered the C016 screen. isCanceledToggled is set first so that the re-entry
            // caused by the flip returns at once.
            if(FirmwareVersionChecker.IsOlder(CycleComputer.Value.FirmwareVersion, FirmwareVersionChecker.CA600Version.V_20190131_03))
            {
                isCanceledToggled = true;
                IsEnableAutoCalibration = !isEnable;
				if (await Application.Current.MainPage.DisplayAlert("", AppResources.C001FwUpdateRequired, AppResources.OK, AppResources.Cancel))
				{
                    await NavigationU.SafePushModalAsync(Navigation, new C016(), true);
                }
                return;
            }

			if (Configable is BikePedallingMonitorSensor sensor)
			{
				// Also stops re-entry from the reverts below, because the sensor model is reset to
				// !isEnable before the property is.
				if (sensor.Sensor.AutoCalibration == isEnable) return;
				Device.BeginInvokeOnMainThread(async () => 
				{
					await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
					{
						sensor.Sensor.AutoCalibration = isEnable;
						if(await Configable.UpdateAsync() == ERROR_CODE.NO_ERROR)
						{
							// After a successful write, waits four seconds before reading the
							// sensor back, and the switch then shows whatever value was read.
							await Task.Delay(4000);
							if(await Configable.ReadAndRegisterAsync())
							{
								IsEnableAutoCalibration = sensor.Sensor.AutoCalibration;
							}
							else
							{
								// A failed read-back or a failed write restores both the model and
								// the switch to the previous value.
								sensor.Sensor.AutoCalibration = !isEnable;
								IsEnableAutoCalibration = !isEnable;
							}
						}
						else
						{
							sensor.Sensor.AutoCalibration = !isEnable;
							IsEnableAutoCalibration = !isEnable;
						}
					});
				});
			}
        }
    }
}
