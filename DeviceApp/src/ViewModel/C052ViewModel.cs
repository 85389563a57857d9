/*
 * Backs the device settings screen: a live battery readout, four on/off switches and three number
 * pickers for the energy-saving threshold, the sleep delay and the power-off delay. One
 * DeviceConfig, created from the CycleComputer in application properties, holds every setting;
 * switches and pickers change its Value and call SyncToCycleComputerAsync. OnAttachView marks the
 * screen active and awaits Refresh, which reads the battery once, subscribes to battery
 * notifications and loads all settings. OnDetachView clears the flag and unsubscribes, so the two
 * are called in pairs. Each picker uses two parallel lists from NumberPickerListMaker.MakeRange:
 * labelled text to show, and plain numbers used to find the current value by position.
 */
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.System;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.ViewModel.Types;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// デバイス設定画面のViewModelです。
    /// </summary>
    public class C052ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// バッテリーステータスの書式。
        /// </summary>
        private readonly string BatteryStatusFormat = $"{{0}}{AppResources.PercentUnit}";

        /// <summary>
        /// UIの状態がActiveかどうか。
        /// </summary>
        private bool isActive = false;

        /// <summary>
        /// サイコンを抽象化したモデル。
        /// </summary>
        private readonly CycleComputer cycleComputer;

        /// <summary>
        /// デバイス設定
        /// </summary>
        private readonly DeviceConfig deviceConfig;

        /// <summary>
        /// [省エネ閾値]ピッカーの選択肢。(単位あり)
        /// </summary>
        private IList<string> EnergySavingThresholdPickerListWithUnit;

        /// <summary>
        /// [省エネ閾値]ピッカーの選択肢。(単位なし)
        /// </summary>
        private IList<string> EnergySavingThresholdPickerListWithoutUnit;

        /// <summary>
        /// [スリープ移行時間]ピッカーの選択肢。(単位あり)
        /// </summary>
        private IList<string> AutoSleepTimePickerListWithUnit;

        /// <summary>
        /// [スリープ移行時間]ピッカーの選択肢。(単位なし)
        /// </summary>
        private IList<string> AutoSleepTimePickerListWithoutUnit;

        /// <summary>
        /// [電源OFF]ピッカーの選択肢。(単位あり)
        /// </summary>
        private IList<string> AutoPowerOffPickerListWithUnit;

        /// <summary>
        /// [電源OFF]ピッカーの選択肢。(単位なし)
        /// </summary>
        private IList<string> AutoPowerOffPickerListWithoutUnit;

        /// <summary>
        /// バッテリーステータスの表示値。
        /// </summary>
        private string batteryStatus;
        public string BatteryStatus
        {
            get => batteryStatus;
            set
            {
                if (batteryStatus != value)
                {
                    batteryStatus = value;
                    OnPropertyChanged(nameof(BatteryStatus));
                }
            }
        }

        /// <summary>
        /// バッテリーレベルの表示値。
        /// </summary>
        private int batteryLevel;
        /// <summary>
        /// Set from BatteryData.BatteryLevel, both on the first read in Refresh and on each battery
        /// notification; BatteryIsCharge is filled the same way from Charging.
        /// </summary>
        public int BatteryLevel
        {
            get => batteryLevel;
            set
            {
                if (batteryLevel != value)
                {
                    batteryLevel = value;
                    OnPropertyChanged(nameof(BatteryLevel));
                }
            }
        }

        /// <summary>
        /// バッテリー充電中の表示値。
        /// </summary>
        private bool batteryIsCharge;
        public bool BatteryIsCharge
        {
            get => batteryIsCharge;
            set
            {
                if (batteryIsCharge != value)
                {
                    batteryIsCharge = value;
                    OnPropertyChanged(nameof(BatteryIsCharge));
                }
            }
        }

        /// <summary>
        /// [省エネモード]の表示値。
        /// </summary>
        private bool energySaving;
        /// <summary>
        /// Changing the value starts EnergySaving_Tapped, which writes to the device without being
        /// awaited. AutoSleep, AutoPowerOff and AutoGPSAltitudeCorrection work the same way.
        /// </summary>
        public bool EnergySaving
        {
            get => energySaving;
            set
            {
                if (energySaving != value)
                {
                    energySaving = value;
                    OnPropertyChanged(nameof(EnergySaving));
                    EnergySaving_Tapped(value);
                }
            }
        }

        /// <summary>
        /// [省エネ閾値]ピッカーの表示値。
        /// </summary>
        private string energySavingThreshold;
        /// <summary>
        /// Holds the threshold as plain number text, as produced by ToString in Refresh, so it can
        /// be looked up in EnergySavingThresholdPickerListWithoutUnit. Its setter only updates the
        /// display.
        /// </summary>
        public string EnergySavingThreshold
        {
            get => energySavingThreshold;
            set
            {
                if (energySavingThreshold != value)
                {
                    energySavingThreshold = value;
                    OnPropertyChanged(nameof(EnergySavingThreshold));
                }
            }
        }

        /// <summary>
        /// Bound to the threshold row. It runs EnergySavingThreshold_Tapped, which is async void,
        /// so Execute returns before the popup is answered.
        /// </summary>
        public ICommand EnergySavingThresholdCommand { get; }

        /// <summary>
        /// [自動でスリープ]の表示値。
        /// </summary>
        private bool autoSleep;
        public bool AutoSleep
        {
            get => autoSleep;
            set
            {
                if (autoSleep != value)
                {
                    autoSleep = value;
                    OnPropertyChanged(nameof(AutoSleep));
                    AutoSleep_Tapped(value);
                }
            }
        }

        /// <summary>
        /// [スリープ移行時間]ピッカーの表示値。
        /// </summary>
        private string autoSleepTime;
        /// <summary>
        /// Same form as EnergySavingThreshold: number text looked up in
        /// AutoSleepTimePickerListWithoutUnit. Only the picker callback sends it to the device.
        /// </summary>
        public string AutoSleepTime
        {
            get => autoSleepTime;
            set
            {
                if (autoSleepTime != value)
                {
                    autoSleepTime = value;
                    OnPropertyChanged(nameof(AutoSleepTime));
                }
            }
        }

        public ICommand AutoSleepTimeCommand { get; }

        /// <summary>
        /// [自動で電源OFF]の表示値。
        /// </summary>
        private bool autoPowerOff;
        public bool AutoPowerOff
        {
            get => autoPowerOff;
            set
            {
                if (autoPowerOff != value)
                {
                    autoPowerOff = value;
                    OnPropertyChanged(nameof(AutoPowerOff));
                    AutoPowerOff_Tapped(value);
                }
            }
        }

        /// <summary>
        /// [電源OFF]ピッカーの表示値。
        /// </summary>
        private string autoPowerOffTime;
        /// <summary>
        /// Number text looked up in AutoPowerOffPickerListWithoutUnit; setting it does not write to
        /// the device.
        /// </summary>
        public string AutoPowerOffTime
        {
            get => autoPowerOffTime;
            set
            {
                if (autoPowerOffTime != value)
                {
                    autoPowerOffTime = value;
                    OnPropertyChanged(nameof(AutoPowerOffTime));
                }
            }
        }

        public ICommand AutoPowerOffTimeCommand { get; }

        /// <summary>
        /// [GPS使用時自動で高度補正]の表示値。
        /// </summary>
        private bool autoGPSAltitudeCorrection;
        public bool AutoGPSAltitudeCorrection
        {
            get => autoGPSAltitudeCorrection;
            set
            {
                if (autoGPSAltitudeCorrection != value)
                {
                    autoGPSAltitudeCorrection = value;
                    OnPropertyChanged(nameof(AutoGPSAltitudeCorrection));
                    AutoGPSAltitudeCorrection_Tapped(value);
                }
            }
        }

        public C052ViewModel()
        {
            // The properties entry must already hold the CycleComputer to configure; a missing key
            // makes the indexer throw KeyNotFoundException.
            cycleComputer = (Application.Current.Properties as IDictionary<string, object>)[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            deviceConfig = cycleComputer.CreateDeviceConfig();

            // The four switch fields are set directly so their _Tapped handlers do not fire on
            // load. The three picker text fields stay null until Refresh fills them.
            energySaving = deviceConfig.Value.EnergySaving;
            autoSleep = deviceConfig.Value.AutoSleep;
            autoPowerOff = deviceConfig.Value.AutoPowerOff;
            autoGPSAltitudeCorrection = deviceConfig.Value.AutoGPSAltitudeCorrection;

            // Each command wraps an async void handler, so running the command does not wait for
            // the picker popup.
            EnergySavingThresholdCommand = new Command(() =>
            {
                EnergySavingThreshold_Tapped();
            });
            AutoSleepTimeCommand = new Command(() =>
            {
                AutoSleepTime_Tapped();
            });
            AutoPowerOffTimeCommand = new Command(() =>
            {
                AutoPowerOffTime_Tapped();
            });

            (EnergySavingThresholdPickerListWithoutUnit, EnergySavingThresholdPickerListWithUnit) = NumberPickerListMaker.MakeRange(5, 100, AppResources.PercentUnit);
            (AutoSleepTimePickerListWithoutUnit, AutoSleepTimePickerListWithUnit) = NumberPickerListMaker.MakeRange(5, 59, AppResources.Min);
            (AutoPowerOffPickerListWithoutUnit, AutoPowerOffPickerListWithUnit) = NumberPickerListMaker.MakeRange(1, 24, AppResources.Hour);
        }

        /// <summary>
        /// Returns a Task because Refresh awaits a battery read from the device before loading the
        /// settings.
        /// </summary>
        public async Task OnAttachView()
        {
            isActive = true;
            await Refresh();
        }

        public void OnDetachView()
        {
            // Removes the handler that Refresh adds. Each Refresh that runs while active adds it
            // once, so an attach without a matching detach would leave it subscribed twice.
            isActive = false;
            cycleComputer.BatteryStatusNotification.BatteryStatusNotificated -= OnBatteryChanged;
        }

        private async Task Refresh()
        {
            if (!isActive)
            {
                return;
            }

            // Reads the battery once so the display is current before any notification arrives. If
            // this read throws, the subscription and the setting loads below do not run.
            SetBatteryStatusInfo(await cycleComputer.BatteryStatusNotification.ReadBatteryStatusAsync());
            cycleComputer.BatteryStatusNotification.BatteryStatusNotificated += OnBatteryChanged;

            // Set through the properties: a switch whose stored value differs from the one shown
            // writes it back to the device. Picker values become number text so they match the
            // unitless lists.
            EnergySaving = deviceConfig.Value.EnergySaving;
            EnergySavingThreshold = deviceConfig.Value.EnergySavingThreshold.ToString();
            AutoSleep = deviceConfig.Value.AutoSleep;
            AutoSleepTime = deviceConfig.Value.AutoSleepTime.ToString();
            AutoPowerOff = deviceConfig.Value.AutoPowerOff;
            AutoPowerOffTime = deviceConfig.Value.AutoPowerOffTime.ToString();
            AutoGPSAltitudeCorrection = deviceConfig.Value.AutoGPSAltitudeCorrection;
        }

        private void SetBatteryStatusInfo(BatteryData batteryData)
        {
            BatteryLevel = batteryData.BatteryLevel;
            BatteryIsCharge = batteryData.Charging;
        }

        /// <summary>
        /// Public so it can be attached to BatteryStatusNotificated. It updates level and charging
        /// state from the notified BatteryData.
        /// </summary>
        public void OnBatteryChanged(object sender, BatteryNotifiedEventArgs e)
        {
            SetBatteryStatusInfo(e.BatteryData);
        }

        /// <summary>
        /// [省エネモード]の切替に伴う更新。
        /// </summary>
        private async void EnergySaving_Tapped(bool b)
        {
            // Value is updated before the sync so the config that is sent includes the new flag.
            // The other three switch handlers follow the same two steps.
            deviceConfig.Value.EnergySaving = b;
            await deviceConfig.SyncToCycleComputerAsync();
        }

        /// <summary>
        /// [自動でスリープ]の切替に伴う更新。
        /// </summary>
        private async void AutoSleep_Tapped(bool b)
        {
            deviceConfig.Value.AutoSleep = b;
            await deviceConfig.SyncToCycleComputerAsync();
        }

        /// <summary>
        /// [自動で電源OFF]の切替に伴う更新。
        /// </summary>
        private async void AutoPowerOff_Tapped(bool b)
        {
            deviceConfig.Value.AutoPowerOff = b;
            await deviceConfig.SyncToCycleComputerAsync();
        }

        /// <summary>
        /// [GPS使用時自動で高度補正]の切替に伴う更新。
        /// </summary>
        private async void AutoGPSAltitudeCorrection_Tapped(bool b)
        {
            deviceConfig.Value.AutoGPSAltitudeCorrection = b;
            await deviceConfig.SyncToCycleComputerAsync();
        }

        /// <summary>
        /// [省エネ閾値]をタップした際の通知。
        /// </summary>
        private async void EnergySavingThreshold_Tapped()
        {
            // The starting selection is the current value's position in the unitless list, or -1
            // from IndexOf if it is not there. The labelled list is what the user sees.
            await ShowPickerPopupAsync(
                AppResources.BatteryThreshold,
                EnergySavingThresholdPickerListWithUnit,
                EnergySavingThresholdPickerListWithoutUnit.IndexOf(EnergySavingThreshold),
                async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // 5 is also the start passed to MakeRange for this picker. For example,
                        // selecting index 15 stores 20. The display text is updated before the
                        // sync, so it shows the new value while the write is still in progress.
                        deviceConfig.Value.EnergySavingThreshold = arg.SelectedIndex + 5;   // indexは0が省略値、しかし、使用時は省略値から5加算した値を使用しているため。
                        EnergySavingThreshold = EnergySavingThresholdPickerListWithoutUnit[arg.SelectedIndex];
                        await deviceConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }

        /// <summary>
        /// [スリープ移行時間]をタップした際の通知。
        /// </summary>
        private async void AutoSleepTime_Tapped()
        {
            await ShowPickerPopupAsync(
                AppResources.AutoSleepTime,
                AutoSleepTimePickerListWithUnit,
                AutoSleepTimePickerListWithoutUnit.IndexOf(AutoSleepTime),
                async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // Offset 5 matches MakeRange(5, 59) for this picker: index 0 stores 5 and
                        // index 54 stores 59. The display updates before the awaited sync.
                        deviceConfig.Value.AutoSleepTime = arg.SelectedIndex + 5;   // indexは0が省略値、しかし、使用時は省略値から5加算した値を使用しているため。
                        AutoSleepTime = AutoSleepTimePickerListWithoutUnit[arg.SelectedIndex];
                        await deviceConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }

        /// <summary>
        /// [電源OFF]をタップした際の通知。
        /// </summary>
        private async void AutoPowerOffTime_Tapped()
        {
            await ShowPickerPopupAsync(
                AppResources.PowerOffTime,
                AutoPowerOffPickerListWithUnit,
                AutoPowerOffPickerListWithoutUnit.IndexOf(AutoPowerOffTime),
                async (sender, arg) =>
                {
                    if (arg.Update)
                    {
                        // Offset 1 matches MakeRange(1, 24): index 0 stores 1 and index 23 stores
                        // 24. The display text comes from the same index of the unitless list.
                        deviceConfig.Value.AutoPowerOffTime = arg.SelectedIndex + 1;    // indexは0が省略値、しかし、使用時は省略値から1加算した値を使用しているため。
                        AutoPowerOffTime = AutoPowerOffPickerListWithoutUnit[arg.SelectedIndex];
                        await deviceConfig.SyncToCycleComputerAsync();
                    }
                }
            );
        }
    }
}
