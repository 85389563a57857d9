/*
 * Light-specific detail extension for a bike. It maps an integer key to each light's device
 * status. The dictionary is stored as the caller's own instance, so later changes the caller makes
 * are visible here.
 */
using CacheDataProvider;
using System.Collections.Generic;

namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    public class LightDetailsExtendsData : ISensorDetailsExtends
    {
        public int BikeId { get; private set; }
        /// <summary>
        /// Always LIGHT unless changed inside this class.
        /// </summary>
        public SENSOR_TYPE SensorType { get; private set; } = SENSOR_TYPE.LIGHT;
        public IDictionary<int, DEVICE_STATUS> LightStatusList { get; private set; }
        public LightDetailsExtendsData(int bikeId, IDictionary<int, DEVICE_STATUS> lightStatusList)
        {
            BikeId = bikeId;
            LightStatusList = lightStatusList;
        }
    }
}
