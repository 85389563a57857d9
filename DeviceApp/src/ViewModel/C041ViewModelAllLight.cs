/*
 * Backs the screen listing every light registered to the current bike's lights sensor, along with
 * a picker for the auto-light mode. Each time the screen appears, UpdateSensorStatusAsync reloads
 * the registered light details sensors into LightSensorList, and UpdateSensorInfo sets the
 * AutoLightType label from the sensor. Choosing a picker entry writes it to the sensor and pushes
 * it with UpdateAsync. Tapping a light opens that light's menu.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel.Types;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    class C041ViewModelAllLight : C041ViewModelBase
    {
        #region Properties
        public ObservableCollection<C040SensorListData> LightSensorList { get; set; } = new ObservableCollection<C040SensorListData>();
        public ICommand LightTappedCommand { get; set; }

        string autoLightType;
        public string AutoLightType
        {
            get => autoLightType;
            set
            {
                // Raises the change only for a new value, so setting the same label again does not
                // notify the view.
                if (value != autoLightType)
                {
                    autoLightType = value;
                    OnPropertyChanged(nameof(AutoLightType));
                }
            }
        }
        public ICommand AutoLightTypeCommand { get; set; }
        /// <summary>
        /// Skips the first declared value and keeps the next two, so the picker has two entries and
        /// an index in it maps straight to this list.
        /// </summary>
        IList<AUTO_LIGHT_TYPE> AutoLightTypeList = EnumUtility.AsEnumerable<AUTO_LIGHT_TYPE>().Skip(1).Take(2).ToList();
        #endregion

        /// <summary>
        /// The current bike's sensors, created once when the view model is built.
        /// </summary>
        readonly BikeSensors Sensors;

        #region Constructors
        public C041ViewModelAllLight(
            INavigation navigation,
            BikeLightsSensor bikeLightSensor) : base(navigation, bikeLightSensor)
        {
            Sensors = CycleComputer.CreateCurrentBike().CreateBikeSensors();

            LightTappedCommand = new Command(obj =>
            {
                OnTappedListItem(obj);
            });

            AutoLightTypeCommand = new Command(() =>
            {
                OnTappedAutoLightType();
            });
        }
        #endregion

        public async override void OnAppearing()
        {
            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                await UpdateSensorStatusAsync(true);
            });

            base.OnAppearing();
        }

        private async void OnTappedAutoLightType()
        {
            var autoLightTypeStringList = AutoLightTypeList.ToTextList();

            // The current label preselects its picker entry; a label that is not in the list gives
            // index -1.
            await ShowPickerPopupAsync(
                    AppResources.AutoLightType,
                    autoLightTypeStringList,
                    autoLightTypeStringList.IndexOf(AutoLightType),
                    async (sender, e) =>
                    {
                        if (e.Update)
                        {
                            // The label and the sensor's value are both set from the same index
                            // before UpdateAsync runs. A LOGGING result shows a message that the
                            // setting cannot change while logging.
                            if (Configable is BikeLightsSensor sensor)
                            {
                                AutoLightType = autoLightTypeStringList[e.SelectedIndex];
                                sensor.Sensor.AutoLightType = AutoLightTypeList[e.SelectedIndex];

                                if (await Configable.UpdateAsync() == ERROR_CODE.LOGGING)
                                {
                                    PopupUtility.PushAndPop(AppResources.CannotChangeInLogging);
                                }
                            }
                        }
                    });
        }

        private async void OnTappedListItem(object sender)
        {
            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                // The tapped item must be a C040SensorListData whose Configable is a
                // BikeLightDetailsSensor, or the casts throw.
                var Item = (C040SensorListData)sender;
                var lightDetails = (BikeLightDetailsSensor)Item.Configable;

                var lightSensors = await CycleComputer.CreateCurrentBike().CreateBikeSensors().GetSensorConfigables();
                var config = lightSensors.FirstOrDefault(c => c.Value.SensorType == SENSOR_TYPE.LIGHT);

                var lightsConfig = (BikeLightsSensor)config;
                var details_sensor =  lightsConfig.GetRegisteredLightDetailsSensor(lightDetails.Sensor.LightID);

                // The menu is pushed for the tapped light's own details sensor.
                await NavigationU.SafePushAsync(Navigation, new C041BikeLightMenu(lightDetails), true);
            });
        }

        protected async override Task PopNavigationAsync()
        {
          await  NavigationU.SafePopAsync(Navigation, typeof(C041AllLightMenu));
        }

        protected async override Task UpdateSensorStatusAsync(bool isFirst)
        {
            await base.UpdateSensorStatusAsync(isFirst);

            if (Configable is BikeLightsSensor configable)
            {
                // A fresh collection replaces the old one and the change is raised by hand, since
                // the auto-property setter does not notify the view.
                var tmp = new ObservableCollection<C040SensorListData>();
                var lights = await configable.GetRegisteredLightDetailsSensors();

                foreach (var l in lights)
                {
                    tmp.Add(new C040SensorListData(l));
                }
                LightSensorList = tmp;
                OnPropertyChanged(nameof(LightSensorList));
            }
            // The label refresh runs even when Configable is not a lights sensor, in which case
            // UpdateSensorInfo does nothing.
            UpdateSensorInfo(isFirst);
        }

        protected override void UpdateSensorInfo(bool isFirst)
        {
            if (Configable is BikeLightsSensor configable)
            {
                // NONE is not a choice the picker offers, so it is shown as LOGGING_INTERLOCKING
                // to keep the label pointing at a valid picker entry.
                if (configable.Sensor.AutoLightType == AUTO_LIGHT_TYPE.NONE)
                {
                    AutoLightType = AUTO_LIGHT_TYPE.LOGGING_INTERLOCKING.ToText();
                }
                else
                {
                    AutoLightType = configable.Sensor.AutoLightType.ToText();
                }
            }
        }
    }
}
