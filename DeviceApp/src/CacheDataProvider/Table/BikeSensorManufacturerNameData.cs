/*
 * Pairs a sensor type with a manufacturer name; both are fixed by the constructor and cannot
 * change afterwards.
 */
namespace CacheDataProvider.Table
{
    public class BikeSensorManufacturerNameData
    {
        public SENSOR_TYPE SensorType { get; }
        public string ManufacturerName { get; }


        public BikeSensorManufacturerNameData(SENSOR_TYPE sensorType, string manufacturerName)
        {
            this.SensorType = sensorType;
            this.ManufacturerName = manufacturerName;
        }
    }
}
