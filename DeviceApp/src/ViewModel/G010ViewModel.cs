/*
 * Backs a settings page for measurement unit, date format and Wi-Fi-only file sending. A single
 * DeviceAppConfig, devConfig, is the state they share: getters read it, and setters write it and
 * update the display text. The two picker commands write the chosen index into devConfig and save
 * it through RegisteredDeviceAppConfigAndSyncToSyvoTor inside SyvoTorViewModel.Execute. They then
 * replace devConfig with the saved result. GetData loads a config, copies its fields into
 * devConfig and assigns the properties again so their text and notifications refresh.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using DeviceApp.Model;
using DeviceApp.Model.DeviceApp;
using DeviceApp.Resource;
using DeviceApp.ViewModel.Types;

namespace DeviceApp.ViewModel
{
    public class G010ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Both fields come from App.GetDeviceAppConfigAccessor when the object is built. devConfig
        /// is later swapped for configs that the accessor returns.
        /// </summary>
        private DeviceAppConfigAccessor accessor = App.GetDeviceAppConfigAccessor();
        private DeviceAppConfig devConfig = App.GetDeviceAppConfigAccessor().GetDeviceAppConfig();

        /// <summary>
        /// Measurement Unit
        /// </summary>
        public CacheDataProvider.UNIT_TYPE UnitType
        {
            get
            {
                return devConfig.UnitType;
            }

            set
            {
                // Only the in-memory config changes here; saving it is left to the picker
                // callback. Any value other than SI shows Units2 text. Only UnitTypeText is
                // announced, so callers raise the UnitType change themselves.
                devConfig.UnitType = value;
                if (value == CacheDataProvider.UNIT_TYPE.SI)
                {
                    UnitTypeText = AppResources.Units1;
                }
                else
                {
                    UnitTypeText = AppResources.Units2;
                }
                OnPropertyChanged(nameof(UnitTypeText));
            }
        }

        /// <summary>
        /// Date Format
        /// </summary>
        public CacheDataProvider.DATE_TYPE DateType
        {
            get
            {
                return devConfig.DateType;
            }

            set
            {
                devConfig.DateType = value;
                // A value outside the three known formats keeps its stored value but is shown with
                // the YYYYMMDD text.
                switch (value)
                {
                    case CacheDataProvider.DATE_TYPE.MMDDYYYY:
                        DateTypeText = AppResources.G010DateTypeMMDDYYYY;
                        break;

                    case CacheDataProvider.DATE_TYPE.DDMMYYYY:
                        DateTypeText = AppResources.G010DateTypeDDMMYYYY;
                        break;

                    case CacheDataProvider.DATE_TYPE.YYYYMMDD:
                        DateTypeText = AppResources.G010DateTypeYYYYMMDD;
                        break;

                    default:
                        DateTypeText = AppResources.G010DateTypeYYYYMMDD;
                        break;
                }
                OnPropertyChanged(nameof(DateTypeText));
            }
        }

        public string UnitTypeText { get; set; }

        public string DateTypeText { get; set; }

        /// <summary>
        /// File sending on WifiOnly
        /// </summary>
        public bool IsFileSendWifiOnly
        {
            get
            {
                return devConfig.IsFileSendWifiOnly;
            }

            set
            {
                // This is worked out before the assignment, so the config is saved only when the
                // value really changes. Setting the same value only raises the notification.
                bool changed = (devConfig.IsFileSendWifiOnly != value);
                devConfig.IsFileSendWifiOnly = value;
                try
                {
                    if (changed)
                    {
                        // The saved config that comes back replaces devConfig.
                        devConfig = accessor.RegisteredDeviceAppConfig(devConfig);

                        // CycleComputerLog.Refresh runs only when the setting is switched off.
                        if (value == false)
                        {
                            DeviceApp.Model.CycleComputer.Config.Log.CycleComputerLog.Refresh();
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Exceptions from saving or refreshing are caught and ignored. The new in-memory
                // value stays and the notification is still raised.
                OnPropertyChanged(nameof(IsFileSendWifiOnly));
            }
        }

        public ICommand UnitCommand { get; }
        public ICommand DateDisplayCommand { get; }

        public G010ViewModel() : base()
        {
            UnitCommand = new Command(async () =>
            {
                IList<string> pickerList = new List<string>();
                pickerList.Add(AppResources.Units1);
                pickerList.Add(AppResources.Units2);
                // The current enum value, cast to int, is the picker's first selection.
                await ShowPickerPopupAsync(
                    AppResources.measurement_unit,
                    pickerList,
                    (int)this.UnitType,
                    async (sender, arg) =>
                    {
                        if (arg.Update)
                        {
                            Console.WriteLine(arg.SelectedIndex);
                            if (this.devConfig != null)
                            {
                                // Picker indexes map straight onto enum values (0 = SI). The
                                // order of pickerList must match UNIT_TYPE.
                                this.devConfig.UnitType = (CacheDataProvider.UNIT_TYPE)arg.SelectedIndex;

                                // The config returned by the save replaces devConfig, so later
                                // edits build on the saved copy.
                                await SyvoTorViewModel.Execute(async (canceller) => 
                                {
                                    this.devConfig = await this.accessor.RegisteredDeviceAppConfigAndSyncToSyvoTor(this.devConfig);
                                } , false);
                            }
                            // Assigning through the setter updates UnitTypeText. UnitType is
                            // raised here because the setter does not raise it.
                            this.UnitType = (CacheDataProvider.UNIT_TYPE)arg.SelectedIndex;
                            OnPropertyChanged(nameof(UnitType));
                        }
                    });
            });
            DateDisplayCommand = new Command(async () =>
            {
                IList<string> pickerList = new List<string>();
                pickerList.Add(AppResources.G010DateTypeMMDDYYYY);
                pickerList.Add(AppResources.G010DateTypeDDMMYYYY);
                pickerList.Add(AppResources.G010DateTypeYYYYMMDD);

                await ShowPickerPopupAsync(
                    AppResources.DateFormat,
                    pickerList,
                    (int)this.DateType,
                    async (sender, arg) =>
                    {
                        if (arg.Update)
                        {
                            Console.WriteLine(arg.SelectedIndex);
                            if (this.devConfig != null)
                            {
                                // Index 0/1/2 maps to MMDDYYYY/DDMMYYYY/YYYYMMDD, so the
                                // order of pickerList must match DATE_TYPE.
                                this.devConfig.DateType = (CacheDataProvider.DATE_TYPE)arg.SelectedIndex;
                            
                                // As with units, the saved result replaces devConfig.
                                await SyvoTorViewModel.Execute(async (canceller) => 
                                {
                                    this.devConfig = await this.accessor.RegisteredDeviceAppConfigAndSyncToSyvoTor(this.devConfig);
                                }, false);
                            }
                            // Going through the setter refreshes DateTypeText. DateType is raised
                            // here because the setter does not raise it.
                            this.DateType = (CacheDataProvider.DATE_TYPE)arg.SelectedIndex;
                            OnPropertyChanged(nameof(DateType));
                        }
                    });
            });
        }

        public async Task GetData()
        {
            // If the load returns null, devConfig keeps its current values and the assignments
            // below still run.
            DeviceAppConfig config = await SyvoTorViewModel.Execute((canceller) => 
            {
                return this.accessor.GetDeviceAppConfigAsync();
            }, true);
            if(config != null)
            {
                // Fields are copied into the existing devConfig rather than replacing it, so the
                // ID also comes from the loaded config.
                var isFileSendWifiOnly = config.IsFileSendWifiOnly; 
                this.devConfig.ID = config.ID;
                this.devConfig.UnitType = config.UnitType;
                this.devConfig.DateType = config.DateType;
                this.devConfig.IsFileSendWifiOnly = isFileSendWifiOnly;

            }
            
            this.UnitType = this.devConfig.UnitType;
            this.DateType = this.devConfig.DateType;
            // The value assigned equals the stored one, so the setter sees no change and saves
            // nothing. Only the change notification is raised.
            this.IsFileSendWifiOnly = this.devConfig.IsFileSendWifiOnly;
            OnPropertyChanged(nameof(IsFileSendWifiOnly));
        }
    }
}
