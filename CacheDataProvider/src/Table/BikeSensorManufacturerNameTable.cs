/*
 * Keeps one manufacturer name per bike, since BikeID alone is the primary key, tagged with its
 * sensor type.
 */
using SQLite;

namespace CacheDataProvider.Table {
    public class BikeSensorManufacturerNameTable {
        [PrimaryKey]
        public int BikeID { get; set; }

        public SENSOR_TYPE SensorType { get; set; }

        public string ManufacturerName { get; set; }

        public BikeSensorManufacturerNameTable() {}
    }
}
