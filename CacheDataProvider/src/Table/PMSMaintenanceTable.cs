using System;
using CacheDataProvider;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) PMSMaintenance table
    /// </summary>
    public class PMSMaintenanceTable {
        /// <summary>
        /// The PMS identifier.
        /// </summary>
        [PrimaryKey]
        public int PMS_ID { get; set; } // old _PMSID

        public DateTime UpdateDateTime { get; set; } // old _UpdateDate

        public BATTERY_STATUS BatteryState { get; set; } // old _BatteryStatus

        /// <summary>
        /// Like TotalRunningTime, a uint is limited to about 49.7 days if the unit is milliseconds.
        /// </summary>
        public uint BatteryRunningTime { get; set; } // old _BatteryRunningTime[ms]

        public bool MagnetCalibrated { get; set; }

        public uint TotalRunningTime { get; set; } // old _TotalRunningTime[ms] 

        public string RawData { get; set; } // old _RowData

        public PMSMaintenanceTable() { }

        public PMSMaintenanceTable(PMSMaintenanceTable table) {
            this.PMS_ID = table.PMS_ID;
            this.UpdateDateTime = table.UpdateDateTime;
            this.BatteryState = table.BatteryState;
            this.BatteryRunningTime = table.BatteryRunningTime;
            this.MagnetCalibrated = table.MagnetCalibrated;
            this.TotalRunningTime = table.TotalRunningTime;
            this.RawData = table.RawData;
        }
    }
}
