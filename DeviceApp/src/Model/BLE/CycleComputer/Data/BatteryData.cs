/*
 * Holds one battery snapshot. The parameterless constructor keeps the defaults: level -1 and zero
 * remaining time.
 */
using System;

namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    public class BatteryData
    {
        public bool Charging { get; }

        public int BatteryLevel { get; } = -1;

        public TimeSpan Remaining { get; } = TimeSpan.Zero;

        public BatteryData(bool charging, int batteryLevel, int remaining)
        {
            Charging = charging;
            BatteryLevel = batteryLevel;
            // Remaining arrives in seconds. For example, 90 becomes a TimeSpan of 1 minute 30
            // seconds.
            Remaining = TimeSpan.FromSeconds(remaining);
        }

        public BatteryData()
        {
        }
    }
}
