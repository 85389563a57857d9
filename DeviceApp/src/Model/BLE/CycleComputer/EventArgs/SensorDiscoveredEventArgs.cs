/*
 * Carries a discovered sensor, built either as a BLE sensor with an ID string and name or as an
 * ANT sensor with a numeric ID.
 */
using CacheDataProvider;

namespace DeviceApp.Model.BLE.CycleComputer.EventArgs
{
    public class SensorDiscoveredEventArgs : System.EventArgs
    {
        public string Id { get; }

        public DEVICE_TYPE DeviceType { get; }

        public SENSOR_TYPE SensorType { get; }

        public string DeviceID { get; }

        public string SensorName { get; }

        public SensorDiscoveredEventArgs(string id, SENSOR_TYPE sensorType, string bleDeviceId, string sensorName)
        {
            Id = id;
            DeviceType = DEVICE_TYPE.BLE;
            SensorType = sensorType;
            DeviceID = bleDeviceId;
            SensorName = sensorName;
        }

        /// <summary>
        /// The ANT constructor stores the number as its decimal string and leaves SensorName null.
        /// This differs from BikeSensorAddData, which names ANT sensors "#" plus the ID.
        /// </summary>
        public SensorDiscoveredEventArgs(string id, SENSOR_TYPE sensorType, int antDeviceId)
        {
            Id = id;
            DeviceType = DEVICE_TYPE.ANT;
            SensorType = sensorType;
            DeviceID = antDeviceId.ToString();
        }
    }
}
