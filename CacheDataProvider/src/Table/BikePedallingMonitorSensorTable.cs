/*
 * Gives PedallingMonitorSensor a concrete table type with no members of its own; each constructor
 * passes its arguments unchanged to the base constructor of the same shape.
 */
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) PedallingMonitorSensor table
    /// </summary>
    public class BikePedallingMonitorSensorTable : PedallingMonitorSensor {

        public BikePedallingMonitorSensorTable() : base() { }

        public BikePedallingMonitorSensorTable(int cycomId, int bikeId): base(cycomId, bikeId) { }

        public BikePedallingMonitorSensorTable(Sensor table) : base(table) { }
    }
}
