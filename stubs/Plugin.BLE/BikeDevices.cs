// Stand-in for the phone's Bluetooth with the bike's devices in range (the hardware is not rebuilt): a host
// calls BikeDevices.Install() before the app first asks for CrossBluetoothLE.Current, and a test reads what
// a device received through CycleComputer, LeftSensor and RightSensor (Received(characteristic id)).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Plugin.BLE.StandIn
{
    public static class BikeDevices
    {
        public static StandInAdapter Adapter { get; private set; }
        public static CycleComputerStandIn CycleComputer { get; private set; }
        /// <summary>The rider's other cycle computer, in range too (a unit to take settings over from).</summary>
        public static CycleComputerStandIn OtherCycleComputer { get; private set; }
        public static PedallingSensorStandIn LeftSensor { get; private set; }
        public static PedallingSensorStandIn RightSensor { get; private set; }

        /// <summary>
        /// Bluetooth on (unless <paramref name="bluetoothOn"/> is false), with two cycle computers, P-000001 (which hears one WiFi
        /// network, lab-ap, one partner's unit, P-000002, and the sensors below) and P-000003, and a left and a right pedalling
        /// sensor in range. Each device keeps its state in a file under its name in <paramref name="stateFolder"/> and takes it
        /// back from there (none given: every device is new).
        /// </summary>
        public static void Install(string stateFolder = null, bool bluetoothOn = true)
        {
            Adapter = new StandInAdapter();
            Adapter.InRange.Add(CycleComputer = new CycleComputerStandIn(IdOf("P-000001"), "P-000001"));
            CycleComputer.WifiInRange["lab-ap"] = "correct-horse";
            CycleComputer.PartnersInRange[2] = ("00:1B:2C:00:00:02", "P-000002");
            Adapter.InRange.Add(OtherCycleComputer = new CycleComputerStandIn(IdOf("P-000003"), "P-000003"));
            Adapter.InRange.Add(LeftSensor = new PedallingSensorStandIn(IdOf("PowerSensor_L00001"), "PowerSensor_L00001"));
            Adapter.InRange.Add(RightSensor = new PedallingSensorStandIn(IdOf("PowerSensor_R00001"), "PowerSensor_R00001"));
            // The cycle computer hears the two pedalling sensors (BLE), an ANT+ heart-rate strap (ANT id 12345) and an ANT+
            // head light (ANT id 23456: off, steady 81-100 %, steady 41-60 % and slow flash).
            foreach (var sensor in new[] { (0x41, LeftSensor), (0x40, RightSensor) })
                CycleComputer.SensorsInRange.Add(new byte[] { 1, (byte)sensor.Item1 }.Concat(sensor.Item2.Id.ToByteArray().Take(6)).Concat(Encoding.UTF8.GetBytes(sensor.Item2.Name)).ToArray());
            CycleComputer.SensorsInRange.Add(new byte[] { 0, 0x78 }.Concat(BitConverter.GetBytes((ushort)12345)).ToArray());
            CycleComputer.SensorsInRange.Add(new byte[] { 0, 0x23 }.Concat(BitConverter.GetBytes((ushort)23456)).ToArray());
            CycleComputer.Lights[23456] = (0, 0x4b);
            if (stateFolder != null)
            {
                Directory.CreateDirectory(stateFolder);
                foreach (var device in Adapter.InRange.OfType<StandInDevice>()) device.KeepIn(Path.Combine(stateFolder, device.Name));
            }
            CrossBluetoothLE.Current = new StandInBluetoothLE(Adapter, bluetoothOn);
        }

        /// <summary>The same id for the same name on every run, as a phone keeps for a device it has seen.</summary>
        public static Guid IdOf(string name)
        {
            using (var md5 = MD5.Create()) return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
        }
    }
}
