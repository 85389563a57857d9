/*
 * Pairs a sensor type with a model number. Unlike the manufacturer-name pair, both properties stay
 * settable after construction.
 */
namespace CacheDataProvider.Table
{
    public class BikeSensorModelNumberData
    {
        public SENSOR_TYPE SensorType { get; set; }
        public string ModelNumber { get; set; }

        public BikeSensorModelNumberData(SENSOR_TYPE sensorType, string modelNumber)
        {
            this.SensorType = sensorType;
            this.ModelNumber = modelNumber;
        }
    }
}
