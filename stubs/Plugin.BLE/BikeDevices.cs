// Stand-in for the phone's Bluetooth with the bike's devices in range (the hardware is not rebuilt): a host
// calls BikeDevices.Install() before the app first asks for CrossBluetoothLE.Current, and a test reads what
// a device received through CycleComputer, LeftSensor and RightSensor (Received(characteristic id)).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Plugin.BLE.StandIn
{
    public static class BikeDevices
    {
        public static StandInAdapter Adapter { get; private set; }
        public static CycleComputerStandIn CycleComputer { get; private set; }
        public static PedallingSensorStandIn LeftSensor { get; private set; }
        public static PedallingSensorStandIn RightSensor { get; private set; }

        /// <summary>Bluetooth on, with one cycle computer (which hears one WiFi network, lab-ap, one partner's unit, P-000002, and the sensors below) and a left and a right pedalling sensor in range.</summary>
        public static void Install(string cycleComputer = "P-000001", string leftSensor = "PowerSensor_L00001", string rightSensor = "PowerSensor_R00001")
        {
            Adapter = new StandInAdapter();
            Adapter.InRange.Add(CycleComputer = new CycleComputerStandIn(IdOf(cycleComputer), cycleComputer));
            CycleComputer.WifiInRange["lab-ap"] = "correct-horse";
            CycleComputer.PartnersInRange[2] = ("00:1B:2C:00:00:02", "P-000002");
            Adapter.InRange.Add(LeftSensor = new PedallingSensorStandIn(IdOf(leftSensor), leftSensor));
            Adapter.InRange.Add(RightSensor = new PedallingSensorStandIn(IdOf(rightSensor), rightSensor));
            // The cycle computer hears the two pedalling sensors (BLE), an ANT+ heart-rate strap (ANT id 12345) and an ANT+
            // head light (ANT id 23456: off, steady 81-100 %, steady 41-60 % and slow flash).
            foreach (var sensor in new[] { (0x41, LeftSensor), (0x40, RightSensor) })
                CycleComputer.SensorsInRange.Add(new byte[] { 1, (byte)sensor.Item1 }.Concat(sensor.Item2.Id.ToByteArray().Take(6)).Concat(Encoding.UTF8.GetBytes(sensor.Item2.Name)).ToArray());
            CycleComputer.SensorsInRange.Add(new byte[] { 0, 0x78 }.Concat(BitConverter.GetBytes((ushort)12345)).ToArray());
            CycleComputer.SensorsInRange.Add(new byte[] { 0, 0x23 }.Concat(BitConverter.GetBytes((ushort)23456)).ToArray());
            CycleComputer.Lights[23456] = (0, 0x4b);
            CrossBluetoothLE.Current = new StandInBluetoothLE(Adapter, isOn: true);
        }

        /// <summary>The same id for the same name on every run, as a phone keeps for a device it has seen.</summary>
        public static Guid IdOf(string name)
        {
            using (var md5 = MD5.Create()) return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
        }
    }
}
