/*
 * Wraps one sensor configuration as a sensor list row whose display values are recomputed from
 * that configuration on every read. The constructor fixes the type label, and ReadAndRegisterAsync
 * refreshes the configuration and then raises notifications so bindings re-read the computed
 * properties. The status text also depends on the cycle computer kept in the application
 * properties.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Resource;
using Xamarin.Forms;

namespace DeviceApp.ViewModel.Types
{
    public class C040SensorListData : NotifyPropertyChangedBase
    {
        public string SensorTypeName { get; }
        /// <summary>
        /// With no configuration these computed values fall back: the type to the enum's zero
        /// value, the state to INVALID and Enable to false.
        /// </summary>
        public SENSOR_TYPE SensorType => Configable?.Value.SensorType ?? (SENSOR_TYPE)0;
        /// <summary>
        /// The bike lights group row shows no name of its own.
        /// </summary>
        public string SensorName => Configable is BikeLightsSensor ? string.Empty : Configable?.Value.Name;
        public DEVICE_STATUS DeviceState => Configable?.Value.DeviceState ?? DEVICE_STATUS.INVALID;
        public string DeviceStatus => SetDeviceStatusForUI();
        public bool Enable => Configable?.Value.Enable ?? false;


        public ISensorConfigable Configable { get; }


        public C040SensorListData(ISensorConfigable configable)
        {
            Configable = configable;

            // The group row uses a fixed resource label; a details row joins the light ID and
            // light type, e.g. light ID 2 gives "L2 " followed by the type text.
            switch (Configable)
            {
                case BikeLightsSensor _:
                    SensorTypeName = AppResources.BikeLights;
                    break;
                case BikeLightDetailsSensor details:
                    //Bike lights details
                    SensorTypeName = $"L{details.Sensor.LightID} {details.Sensor.LightType.ToText()}";
                    break;
                default:
                    SensorTypeName = configable.Value.SensorType.ToText(configable.Value.DeviceType);
                    break;
            }
        }


        public async Task<bool> ReadAndRegisterAsync()
        {
            var states = await Configable.ReadAndRegisterAsync();
            
            // Enable and SensorName are announced only after a successful read, while DeviceStatus
            // is announced in both cases.
            if(states)
            {
                this.OnPropertyChanged(nameof(this.Enable));
                this.OnPropertyChanged(nameof(this.SensorName));
            }
            this.OnPropertyChanged(nameof(this.DeviceStatus));
            
            return states;
        }


        private string SetDeviceStatusForUI()
        {
            // Without a connected cycle computer every sensor shows the dash placeholder.
            if (((Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer)).GetConnectionStatus() == DEVICE_STATUS.CONNECTED)
            {
                if (this.SensorType == SENSOR_TYPE.LIGHT)
                {
                    var bikeLightSensor = Configable as BikeLightsSensor;
                    if (bikeLightSensor != null && bikeLightSensor.Value.DeviceState == DEVICE_STATUS.CONNECTED)
                    {
                        // Counts connected lights over all lights; e.g. three lights with two
                        // connected gives the state text followed by "(2/3)".
                        return $"{bikeLightSensor.Value.DeviceState.ToText()}({bikeLightSensor.LightIdAndStatusList.Where(pair => pair.Value == DEVICE_STATUS.CONNECTED).Count()}/{bikeLightSensor.LightIdAndStatusList.Count})";
                    }
                    else
                    {
                        return Configable?.Value.DeviceState.ToText();
                    }
                }
                else
                {
                    return Configable?.Value.DeviceState.ToText();
                }
            }
            else
            {
                return AppResources.DashDash;
            }
        }
    }
}
