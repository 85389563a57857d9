/*
 * Keeps one model number per bike, since BikeID alone is the primary key, with its sensor type.
 */
using SQLite;

namespace CacheDataProvider.Table {
    public class BikeSensorModelNumberTable {
        [PrimaryKey]
        public int BikeID { get; set; }

        public SENSOR_TYPE SensorType { get; set; }

        public string ModelNumber { get; set; }

        public BikeSensorModelNumberTable() {}
    }
}
