/*
 * Carries a battery notification. The constructor builds a BatteryData, which turns the remaining
 * seconds into a TimeSpan.
 */
using DeviceApp.Model.BLE.CycleComputer.Data;
using System;

namespace DeviceApp.Model.BLE.CycleComputer.EventArgs
{
    public class BatteryNotifiedEventArgs : System.EventArgs
    {
        public BatteryData BatteryData { get; }

        public BatteryNotifiedEventArgs(bool charging, int batteryLevel, int remaining)
        {
            BatteryData = new BatteryData(charging, batteryLevel, remaining);
        }
    }
}
