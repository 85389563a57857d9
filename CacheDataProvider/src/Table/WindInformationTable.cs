/*
 * Holds the wind settings and the last wind reading for one cycle computer, layered on the
 * CycleComputerConfig base. Until real values are set, direction, velocity and sea level hold -1
 * and the registration time holds DateTime.MinValue. The copy constructor, Copy and CopyConfig
 * each let the base handle its own part first. Each of them then copies the same seven wind fields
 * from the source.
 */
using System;
using CacheDataProvider;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// A -1 in WindDirection, WindVelocity or SeaLevel marks a value not yet set.
    /// </summary>
    public class WindInformationTable : CycleComputerConfig {
        public bool EnableAutoWind { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// MinValue means no wind data has been registered yet.
        /// </summary>
        public DateTime LastRegisteredWindInfoDateTime { get; set; } = DateTime.MinValue;

        public int WindDirection { get; set; } = -1;

        public double WindVelocity { get; set; } = -1;

        public double SeaLevel { get; set; } = -1;

        /// <summary>
        /// sqlite-net creates rows through a parameterless constructor, and this one supplies it;
        /// the wind fields keep their -1 defaults.
        /// </summary>
        public WindInformationTable() : base() { }

        /// <summary>
        /// Only the base receives the id; the wind fields start at their defaults.
        /// </summary>
        public WindInformationTable(int cycleComputerId) : base(cycleComputerId) { }

        /// <summary>
        /// A null source throws in the base constructor before this check is reached.
        /// </summary>
        public WindInformationTable(WindInformationTable table) : base(table) {
            // Latitude, Longitude and SeaLevel are copied here and in Copy and CopyConfig.
            if (table != null) {
                this.EnableAutoWind = table.EnableAutoWind;
                this.Latitude = table.Latitude;
                this.Longitude = table.Longitude;
                this.SeaLevel = table.SeaLevel;
                this.LastRegisteredWindInfoDateTime = table.LastRegisteredWindInfoDateTime;
                this.WindDirection = table.WindDirection;
                this.WindVelocity = table.WindVelocity;
            }
        }

        public override void Copy(ICycleComputerConfig table) {
            base.Copy(table);

            // For a config of another type, as gives null and the wind fields keep their current
            // values, so only the base part changes.
            var windinfo = table as WindInformationTable;
            if (windinfo != null) {
                this.EnableAutoWind = windinfo.EnableAutoWind;
                this.Latitude = windinfo.Latitude;
                this.Longitude = windinfo.Longitude;
                this.SeaLevel = windinfo.SeaLevel;
                this.LastRegisteredWindInfoDateTime = windinfo.LastRegisteredWindInfoDateTime;
                this.WindDirection = windinfo.WindDirection;
                this.WindVelocity = windinfo.WindVelocity;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table) {
            base.CopyConfig(table);

            // This follows the same null-on-mismatch rule as Copy, and for this class both methods
            // copy an identical set of wind fields.
            var windinfo = table as WindInformationTable;
            if (windinfo != null) {
                this.EnableAutoWind = windinfo.EnableAutoWind;
                this.Latitude = windinfo.Latitude;
                this.Longitude = windinfo.Longitude;
                this.SeaLevel = windinfo.SeaLevel;
                this.LastRegisteredWindInfoDateTime = windinfo.LastRegisteredWindInfoDateTime;
                this.WindDirection = windinfo.WindDirection;
                this.WindVelocity = windinfo.WindVelocity;
            }
        }
    }
}
