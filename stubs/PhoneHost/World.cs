// What the user does outside the app, on the phone's settings or on the bike itself (the `bluetooth` and `bike`
// commands), to the stand-in devices of stubs/Plugin.BLE's BikeDevices: the phone's Bluetooth switch, the cycle
// computer's GPS fix, a device's battery level, and a ride recorded on the cycle computer.
using System;
using System.Globalization;
using System.Linq;
using Plugin.BLE.StandIn;

namespace PhoneHost
{
    public static class World
    {
        /// <summary>bluetooth on|off: the phone's Bluetooth switch; off drops every link.</summary>
        public static string Bluetooth(string arg)
        {
            if (arg != "on" && arg != "off") return "bluetooth on|off";
            BikeDevices.Adapter.IsOn = arg == "on";
            return "(Bluetooth " + arg + ")";
        }

        /// <summary>bike gps LAT LON | bike battery DEVICE PERCENT | bike ride MINUTES (see Program.cs).</summary>
        public static string Bike(string arg)
        {
            var words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            double Number(int i) => double.Parse(words[i], CultureInfo.InvariantCulture);
            try
            {
                switch (words[0])
                {
                    case "gps":
                        return BikeDevices.CycleComputer.Fix(Number(1), Number(2)) ? "(the unit has a fix and sends its position)" : "(the unit has a fix; the app is not listening for its position)";
                    case "battery":
                        var device = words[1] == "unit" ? BikeDevices.CycleComputer : words[1] == "left" ? BikeDevices.LeftSensor : words[1] == "right" ? BikeDevices.RightSensor
                            : BikeDevices.Adapter.InRange.OfType<StandInDevice>().FirstOrDefault(d => d.Name == words[1]);
                        var percent = Math.Clamp((int)Number(2), 0, 100);
                        if (device is CycleComputerStandIn unit) unit.BatteryLevel = (byte)percent;
                        // A sensor reports its battery in five steps (1: new … 5: critical).
                        else if (device is PedallingSensorStandIn sensor) sensor.Battery = (byte)(percent >= 80 ? 1 : percent >= 60 ? 2 : percent >= 40 ? 3 : percent >= 20 ? 4 : 5);
                        else return "no device " + words[1];
                        device.Save();
                        return $"({device.Name}'s battery at {percent} %)";
                    case "ride":
                        var minutes = Number(1);
                        return "(a ride recorded on the unit: " + BikeDevices.CycleComputer.Ride(DateTime.UtcNow.AddMinutes(-minutes), TimeSpan.FromMinutes(minutes)) + ")";
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { }
            return "bike gps LAT LON | bike battery unit|left|right|NAME PERCENT | bike ride MINUTES";
        }
    }
}
