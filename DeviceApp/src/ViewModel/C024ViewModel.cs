/*
 * Lists the sensors registered to the current bike of the cycle computer stored in the application
 * properties. The constructor builds the bike's sensor set and starts with the searching flag on
 * and the next command off. The view must call OnAttachView, which marks the model active and runs
 * Refresh to fill RegisteredList, clear the searching flag and enable the command. OnDetachView
 * clears the active flag, so a later Refresh does nothing.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.View;
using DeviceApp.View.Popup;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    public class C024ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Set by OnAttachView and cleared by OnDetachView. Refresh returns at once while it is
        /// false, leaving the list and both flags as they were.
        /// </summary>
        private bool isActive;
        private readonly CycleComputer cycleComputer;
        private readonly BikeSensors bikeSensors;

        public ICommand NextCommand { get; }

        private bool _IsSearching = false;
        public bool IsSearching
        {
            get => _IsSearching;
            set
            {
                if (_IsSearching != value)
                {
                    _IsSearching = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _NextCommandEnabled = false;
        public bool NextCommandEnabled
        {
            get => _NextCommandEnabled;
            set
            {
                if (_NextCommandEnabled != value)
                {
                    _NextCommandEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        public ObservableCollection<C024Data> RegisteredList { get; } = new ObservableCollection<C024Data>();

        public C024ViewModel(INavigation navigation)
        {
            cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            // The sensor set is created once here from the bike that is current at construction,
            // and this instance keeps it.
            bikeSensors = cycleComputer.CreateCurrentBike().CreateBikeSensors();

            NextCommand = new Command(async () =>
            {
                await NavigationU.SafePushAsync(navigation, new C059());
            });

            // Until Refresh completes, the view shows searching and the next command stays
            // disabled.
            IsSearching = true;
            NextCommandEnabled = false;
        }

        public async void OnAttachView()
        {
            isActive = true;
            await Refresh();
        }

        public void OnDetachView()
        {
            isActive = false;
        }

        private async Task Refresh()
        {
            if (!isActive)
            {
                return;
            }

            // Cleared first so that attaching the view again rebuilds the list instead of
            // appending duplicates.
            RegisteredList.Clear();
            var registedSensorList = bikeSensors.GetRegisteredSensorConfigables().ToList();
            // A registered light entry is replaced by the light detail sensors it reports. The
            // first LIGHT entry is cast to BikeLightsSensor, every LIGHT entry is dropped, and the
            // details are appended at the end. For example, [speed, light, cadence] becomes
            // [speed, cadence] followed by the light's detail sensors.
            if (registedSensorList.Any(sensor => sensor.Value.SensorType == CacheDataProvider.SENSOR_TYPE.LIGHT))
            {
                var lightsSensor = (BikeLightsSensor)registedSensorList.FirstOrDefault(sensor => sensor.Value.SensorType == CacheDataProvider.SENSOR_TYPE.LIGHT);
                registedSensorList = registedSensorList.Where(sensor => sensor.Value.SensorType != CacheDataProvider.SENSOR_TYPE.LIGHT).ToList();
                registedSensorList = registedSensorList.Concat(await lightsSensor.GetRegisteredLightDetailsSensors()).ToList();
            }
            foreach (var sensor in registedSensorList)
            {
                // Each row keeps only the sensor name and a type label built from both the sensor
                // type and the device type.
                var item = new C024Data
                {
                    Name = sensor.Value.Name,
                    SensorTypeName = sensor.Value.SensorType.ToText(sensor.Value.DeviceType)
                };
                RegisteredList.Add(item);
            }
            IsSearching = false;
            NextCommandEnabled = true;
        }

        /// <summary>
        /// Row item for RegisteredList. The internal setters let only code in this assembly fill
        /// it.
        /// </summary>
        public class C024Data
        {
            public string Name { get; internal set; }
            public string SensorTypeName { get; internal set; }
        }
    }
}
