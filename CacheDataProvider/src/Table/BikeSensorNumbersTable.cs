/*
 * Stores up to eight sensor types per bike in fixed columns, one row per BikeID, and exposes the
 * slots in use through SensorTypes, which is not a column.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace CacheDataProvider.Table {
    public class BikeSensorNumbersTable {
        [PrimaryKey]
        public int BikeID { get; set; }

        public int NumberOfSensors { get; set; }

        public SENSOR_TYPE SensorType1 { get; set; }

        public SENSOR_TYPE SensorType2 { get; set; }

        public SENSOR_TYPE SensorType3 { get; set; }

        public SENSOR_TYPE SensorType4 { get; set; }

        public SENSOR_TYPE SensorType5 { get; set; }

        public SENSOR_TYPE SensorType6 { get; set; }

        public SENSOR_TYPE SensorType7 { get; set; }

        public SENSOR_TYPE SensorType8 { get; set; }
        [Ignore]
        public IEnumerable<SENSOR_TYPE> SensorTypes {
            get { 
                var s = new List<SENSOR_TYPE>(){
                    this.SensorType1,
                    this.SensorType2,
                    this.SensorType3,
                    this.SensorType4,
                    this.SensorType5,
                    this.SensorType6,
                    this.SensorType7,
                    this.SensorType8
                };
                // NumberOfSensors decides how many slots count: 3 yields SensorType1 to
                // SensorType3, 0 or a negative count yields an empty sequence, and anything over 8
                // yields all eight. A new list is built on every read.
                return s.Take(this.NumberOfSensors); 
            }
        }

        public BikeSensorNumbersTable() {}
    }
}
