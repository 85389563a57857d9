/*
 * Holds sensor details for a bike, and BikeID alone is the primary key, so the table keeps at most
 * one row for each bike ID whatever the sensor type.
 */
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) BikeSensorDetails table
    /// </summary>
    public class BikeSensorDetailsTable {

        [PrimaryKey]
        public int BikeID { get; set; }

        public bool SensorEnable { get; set; }

        public bool Connected { get; set; }

        public DEVICE_TYPE DeviceType { get; set; }

        /// <summary>
        /// The five Present flags carry Ignore, so SQLite keeps no column for them and a row read
        /// back leaves them false until code sets them; the values they pair with, such as
        /// FirmwareVersion and ANTDeviceID, are stored.
        /// </summary>
        [Ignore]
        public bool PresentFirmwareVersion { get; set; }

        [Ignore]
        public bool PresentTorqueAdjust { get; set; }

        [Ignore]
        public bool PresentFrontAdjust { get; set; }

        [Ignore]
        public bool PresentRearAdjust { get; set; }

        [Ignore]
        public bool PresentDeviceID { get; set; }

        public SENSOR_TYPE SensorType { get; set; }

        public BATTERY_STATUS BatteryStatus { get; set; }

        public double FirmwareVersion { get; set; }

        public double TorqueAdjust { get; set; }

        public bool AutoZero { get; set; }

        public int FrontAdjustValue { get; set; }

        public int RearAdjustValue { get; set; }

        public bool TrainingLink { get; set; }

        public bool CourseLink { get; set; }

        public int ANTDeviceID { get; set; }

        public string BLEDeviceID { get; set; }

        public string SensorName { get; set; }

        public BikeSensorDetailsTable() {}
    }
}
