/*
 * A sqlite-net row describing one bike light sensor: its ID, type, daytime and nighttime modes,
 * and a bit mask of the modes it supports. Construction forces SensorType to LIGHT. AvailableMode
 * expands the mask into a list each time it is read. Copy also carries DeviceID across, while
 * CopyConfig copies only the light settings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SQLite;

namespace CacheDataProvider.Table
{
    public class BikeLightDetailsTable : Sensor
    {
        public int LightID { get; set; }
        /// <summary>
        /// A bit mask tested against the numeric value of each LIGHT_UP_MODE member; it is stored
        /// as an unsigned integer column.
        /// </summary>
        public uint AvailableModeFlag { get; set; }
        /// <summary>
        /// Not stored. It is rebuilt from AvailableModeFlag on every read, so changing the flag
        /// changes the result at once.
        /// </summary>
        [Ignore]
        public IList<LIGHT_UP_MODE> AvailableMode
        {
            get
            {
                return ConvertAvailableMode();
            }
        }

        public LIGHT_UP_MODE DaytimeMode { get; set; }
        public LIGHT_UP_MODE NighttimeMode { get; set; }

        public LIGHT_TYPE LightType { get; set; }

        public BikeLightDetailsTable() : base()
        {
            base.SensorType = SENSOR_TYPE.LIGHT;
        }

        public BikeLightDetailsTable(BikeLightDetailsTable table) : base(table)
        {
            base.SensorType = SENSOR_TYPE.LIGHT;

            this.LightID = table.LightID;
            this.LightType = table.LightType;
            this.AvailableModeFlag = table.AvailableModeFlag;
            this.DaytimeMode = table.DaytimeMode;
            this.NighttimeMode = table.NighttimeMode;

            // DeviceID is set from the source here and in Copy, but not in CopyConfig.
            this.DeviceID = table.DeviceID;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);

            BikeLightDetailsTable baseTable = (table as BikeLightDetailsTable);
            if (baseTable != null)
            {
                this.LightID = baseTable.LightID;
                this.LightType = baseTable.LightType;
                this.AvailableModeFlag = baseTable.AvailableModeFlag;
                this.DaytimeMode = baseTable.DaytimeMode;
                this.NighttimeMode = baseTable.NighttimeMode;

                this.DeviceID = baseTable.DeviceID;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);

            BikeLightDetailsTable baseTable = (table as BikeLightDetailsTable);
            if (baseTable != null)
            {
                this.LightID = baseTable.LightID;
                this.LightType = baseTable.LightType;
                this.AvailableModeFlag = baseTable.AvailableModeFlag;
                this.DaytimeMode = baseTable.DaytimeMode;
                this.NighttimeMode = baseTable.NighttimeMode;
            }
        }

        /// <summary>
        /// Walks every LIGHT_UP_MODE value in ascending numeric order and keeps each one that
        /// shares a bit with the mask. For example, with a mask of 5 and members valued 1, 2 and 4,
        /// the result holds the members valued 1 and 4. A member valued 0 is never included, and a
        /// zero mask gives an empty list.
        /// </summary>
        private IList<LIGHT_UP_MODE> ConvertAvailableMode()
        {
            IEnumerable<LIGHT_UP_MODE> modes = Enum.GetValues(typeof(LIGHT_UP_MODE)).Cast<LIGHT_UP_MODE>();
            List<LIGHT_UP_MODE> availableModes = new List<LIGHT_UP_MODE>();

            foreach (LIGHT_UP_MODE x in modes)
            {
                if ((this.AvailableModeFlag & (uint)x) != 0)
                {
                    availableModes.Add(x);
                }
            }
            return availableModes;
        }
    }
}
