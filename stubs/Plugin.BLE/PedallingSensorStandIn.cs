// Stand-in for one pedalling-monitor sensor (a crank side), which is hardware and not rebuilt: a device on
// the Plugin.BLE stand-in that answers the app's Model/BLE/PMS code.
// - It advertises "PowerSensor_L" or "PowerSensor_R" and five digits, with ASCII manufacturer data holding
//   its model key.
// - It has the services BLEPedallingMonitorSensor keeps (Maintenance, LivePedalling, Device Information)
//   and the buttonless-DFU control point the firmware update writes to.
// - Each command written to a control characteristic is answered by one notification on it that echoes
//   the command: [0][command][1: done][sub-command on Maintenance, else 0][details], after the data the
//   command asks for on the service's notify characteristic. The details come from the sensor's state,
//   which the commands change (mode, magnet calibration, force preview); a switched mode takes effect on
//   a restart, which drops the link. It keeps its mode, battery, magnet calibration and firmware between runs
//   once a host gives it a file (BikeDevices.Install).
// - Its crank turns at the rider's steady Cadence with a mean Torque (a plain pedalling model, Force):
//   every 100 ms a force-preview sample while one is asked for, and at each revolution the magnet
//   calibration's count while it runs, else a live-pedalling frame, on the notify characteristics that
//   the app has started.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.StandIn
{
    public class PedallingSensorStandIn : StandInDevice
    {
        static Guid Sig(int n) => Guid.Parse($"{n:x8}-0000-1000-8000-00805f9b34fb");
        static Guid Numbered(Guid service, int n) => Guid.Parse(service.ToString().Substring(0, 7) + n + service.ToString().Substring(8));
        // What the app's code requires of a sensor word for word, written only here: the maker and the model-number prefix that
        // PedallingMonitorSensor's interface check compares, and (the constructor's model) the model key that BLEConnector looks
        // for in the manufacturer data.
        const string Maker = "PioneerCorporation", ModelPrefix = "SGY-";
        internal static readonly Guid Maintenance = Guid.Parse("83481400-4741-49EF-B97E-1B850FB4243B");
        static readonly Guid LivePedalling = Guid.Parse("E5FD1400-0D1A-41E8-A1C4-9CA68B089B42");

        public PedallingSensorStandIn(Guid id, string name, string model = "PM930")
            : base(id, name, new[] { new AdvertisementRecord(AdvertisementRecordType.ManufacturerSpecificData, Encoding.ASCII.GetBytes(model)) })
        {
            Model = model;
            IsRight = name.StartsWith("PowerSensor_R");
            Mode = PedallingMode;
            // Each service's notify characteristic (…1401) comes before its control characteristic (…1402).
            foreach (var serviceId in new[] { Maintenance, LivePedalling })
            {
                var service = new StandInService(serviceId, this);
                var notify = new SensorCharacteristic(Numbered(serviceId, 1), service, this, false);
                service.Characteristics.Add(notify);
                if (serviceId == Maintenance) maintenanceNotify = notify; else livePedallingNotify = notify;
                service.Characteristics.Add(new SensorCharacteristic(Numbered(serviceId, 2), service, this, true, notify));
                Services.Add(service);
            }
            var information = new StandInService(Sig(0x180a), this);
            for (int n = 0x2a24; n <= 0x2a29; n++) information.Characteristics.Add(new SensorCharacteristic(Sig(n), information, this, false));
            var dfu = new StandInService(Sig(0xfe59), this);
            dfu.Characteristics.Add(new SensorCharacteristic(Guid.Parse("8ec90003-f315-4f60-9fb8-838830daea50"), dfu, this, true));
            Services.Add(information);
            Services.Add(dfu);
            _ = Task.Run(TurnAsync);
        }

        public string Model { get; }
        public bool IsRight { get; }
        /// <summary>The mode byte MaintenanceService reads: a reset sensor monitors pedalling on its side.</summary>
        public byte Mode { get; set; }
        /// <summary>The battery byte MaintenanceService reads (1: new … 5: critical).</summary>
        public byte Battery { get; set; } = 1;
        public bool MagnetCalibrated { get; set; }
        public string FirmwareVersion { get; set; } = "1.002";
        /// <summary>The rider's steady pedalling on this side: crank revolutions a minute (0: the crank at
        /// rest, without load) and the mean torque on the crank, N·m.</summary>
        public int Cadence { get; set; } = 50;
        public double Torque { get; set; } = 10;
        readonly StandInCharacteristic maintenanceNotify, livePedallingNotify;
        volatile bool magnetCalibrating, forcePreview;
        int revolutions, frames, calibrationStart;
        byte PedallingMode => (byte)(IsRight ? 0x04 : 0x05);
        string Digits => Name.Substring(Name.Length - 5);

        internal byte[] Information(Guid id)
        {
            var text = id == Sig(0x2a29) ? Maker : id == Sig(0x2a24) ? ModelPrefix + Model : id == Sig(0x2a27) ? "1"
                : id == Sig(0x2a25) ? $"PMS{(IsRight ? 'R' : 'L')}0{Digits}AA" : id == Sig(0x2a26) || id == Sig(0x2a28) ? FirmwareVersion : null;
            return text == null ? null : Encoding.UTF8.GetBytes(text);
        }

        /// <summary>The data a command asks for on the notify characteristic before its answer, or null.</summary>
        internal byte[] Data(Guid service, byte[] command)
        {
            if (service != Maintenance || command[0] != 0x01) return null;
            // Debug data: three i16 section sizes, then factory calibration, user calibration (magnet
            // calibration at 32, unset as FFFFFFFF; running time at 76) and RAM (battery time at 10).
            var user = new byte[80];
            if (!MagnetCalibrated) for (int i = 32; i < 36; i++) user[i] = 0xFF;
            return BitConverter.GetBytes((short)0).Concat(BitConverter.GetBytes((short)user.Length)).Concat(BitConverter.GetBytes((short)16))
                .Concat(user).Concat(new byte[16]).ToArray();
        }

        protected override Dictionary<string, byte[]> SavedState() => new Dictionary<string, byte[]>
        {
            ["mode"] = new[] { Mode }, ["battery"] = new[] { Battery }, ["magnet"] = new[] { (byte)(MagnetCalibrated ? 1 : 0) }, ["firmware"] = Encoding.UTF8.GetBytes(FirmwareVersion),
        };

        protected override void Restore(Dictionary<string, byte[]> state)
            => (Mode, Battery, MagnetCalibrated, FirmwareVersion) = (state["mode"][0], state["battery"][0], state["magnet"][0] == 1, Encoding.UTF8.GetString(state["firmware"]));

        internal byte[] Answer(Guid service, byte[] command)
        {
            var answer = new List<byte> { 0, command[0], 1, service == Maintenance && command.Length > 1 ? command[1] : (byte)0 };
            if (service == LivePedalling)
            {
                if (command[0] != 0x01) forcePreview = command[0] == 0x02;
                // A zero calibration fails on a low battery: state 4, detail 1.
                else if (Battery >= 4) { answer[2] = 4; answer[3] = 1; }
            }
            if (service != Maintenance) return answer.ToArray();
            switch (command[0])
            {
                case 0x02: answer.Add(Mode); break;
                case 0x03: Mode = Switched(command.Length > 1 ? command[1] : (byte)0); break;
                case 0x04:
                    // Sub-commands: 0 start, 1 stop and keep, 2 cancel.
                    if (command.Length > 1 && command[1] <= 0x02) magnetCalibrating = command[1] == 0x00;
                    // The count that the calibration reports starts with it.
                    if (magnetCalibrating) calibrationStart = revolutions;
                    if (command.Length > 1 && command[1] == 0x01) MagnetCalibrated = true;
                    break;
                case 0x07: answer.AddRange(new byte[] { 0, 0, Battery }); break;
            }
            return answer.ToArray();
        }

        async Task TurnAsync()
        {
            double turns = 0;
            for (var last = DateTime.UtcNow; ; )
            {
                await Task.Delay(100);
                var now = DateTime.UtcNow;
                turns += Cadence * (now - last).TotalMinutes;
                last = now;
                if (forcePreview)
                {
                    var (tangent, normal) = Cadence > 0 ? Force(2 * Math.PI * turns) : (0, 0);
                    await livePedallingNotify.NotifyAsync(new byte[2].Concat(BitConverter.GetBytes((short)Math.Round(normal)))
                        .Concat(BitConverter.GetBytes((short)Math.Round(tangent))).ToArray());
                }
                for (; turns >= revolutions + 1; revolutions++)
                    if (magnetCalibrating) await maintenanceNotify.NotifyAsync(new[] { (byte)(revolutions + 1 - calibrationStart), (byte)Math.Min(Cadence, 255) });
                    else if (!forcePreview) foreach (var fragment in Frame()) await livePedallingNotify.NotifyAsync(fragment);
            }
        }

        const double CrankLength = 0.17;
        // The mean tangential force of Force's shape over the 12 samples of a revolution.
        static readonly double MeanShape = Enumerable.Range(0, 12).Average(i => Shape(i * Math.PI / 6).tangent);

        static (double tangent, double normal) Shape(double angle)
            => (Math.Sin(angle) >= 0 ? Math.Sin(angle) : 0.1 * Math.Sin(angle), 0.3 * Math.Cos(angle));

        /// <summary>The force on the pedal, N, at a crank angle (radians from the top): forward on the downstroke,
        /// a slight drag on the upstroke, radial along the crank; its mean tangential force gives Torque.</summary>
        (double tangent, double normal) Force(double angle)
        {
            var (tangent, normal) = Shape(angle);
            double scale = Torque / CrankLength / MeanShape;
            return (tangent * scale, normal * scale);
        }

        /// <summary>A live-pedalling frame as three fragments (markers F0-F2, F3-F5, F6-F8 in turn, then 7 bytes
        /// each): torque (u16, 1/256 N·m), cadence, efficiency (%: tangential over total force), the 12 radial
        /// forces as sign-and-3-bit nibbles and the 12 tangential ones as sign-and-6-bit fields, each scaled to
        /// the largest tangential force (a radial step being 9 tangential ones).</summary>
        IEnumerable<byte[]> Frame()
        {
            var forces = Enumerable.Range(0, 12).Select(i => Force(i * Math.PI / 6)).ToArray();
            double largest = forces.Max(f => Math.Abs(f.tangent)), total = forces.Sum(f => Math.Sqrt(f.tangent * f.tangent + f.normal * f.normal));
            int Step(double value, double step, int most) => Math.Min(most, (int)Math.Round(Math.Abs(value) / step));
            var raw = new byte[21];
            BitConverter.GetBytes((ushort)Math.Round(Torque * 256)).CopyTo(raw, 0);
            raw[2] = (byte)Cadence;
            raw[3] = (byte)(total > 0 ? Math.Round(100 * forces.Sum(f => f.tangent) / total) : 0);
            for (int i = 0; i < 12 && largest > 0; i++)
            {
                int nibble = (forces[i].normal < 0 ? 8 : 0) | Step(forces[i].normal, largest * 9 / 63, 7);
                raw[4 + i / 2] |= (byte)(i % 2 == 0 ? nibble << 4 : nibble);
                int field = (forces[i].tangent < 0 ? 64 : 0) | Step(forces[i].tangent, largest / 63, 63);
                for (int bit = 0; bit < 7; bit++)
                    if ((field & (64 >> bit)) != 0) raw[10 + (7 * i + bit) / 8] |= (byte)(0x80 >> ((7 * i + bit) % 8));
            }
            int set = frames++ % 3;
            return Enumerable.Range(0, 3).Select(k => new[] { (byte)(0xF0 + 3 * set + k) }.Concat(raw.Skip(7 * k).Take(7)).ToArray());
        }

        // Switching to pedalling monitoring, to power on both sides (right main, left sub), to power on
        // one side, or to the right alone.
        byte Switched(byte to)
            => to == 0x01 ? PedallingMode : to == 0x02 ? (byte)(IsRight ? 0x02 : 0x03) : to == 0x03 ? (byte)(IsRight ? 0x00 : 0x01)
                : to == 0x07 ? (byte)0x06 : Mode;
    }

    /// <summary>A characteristic of a pedalling sensor: Device Information reads from the sensor, and a
    /// command written to a control characteristic is answered on it.</summary>
    class SensorCharacteristic : StandInCharacteristic
    {
        readonly PedallingSensorStandIn sensor;
        readonly bool isControl;
        readonly StandInCharacteristic notify;

        public SensorCharacteristic(Guid id, IService service, PedallingSensorStandIn sensor, bool isControl, StandInCharacteristic notify = null)
            : base(id, service)
        {
            this.sensor = sensor;
            this.isControl = isControl;
            this.notify = notify;
        }

        public override Task<byte[]> ReadAsync(CancellationToken cancellationToken = default)
        {
            Value = sensor.Information(Id) ?? Value;
            return Task.FromResult(Value);
        }

        public override async Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            await base.WriteAsync(data, cancellationToken);
            if (isControl && data?.Length > 0)
                _ = Task.Run(async () =>
                {
                    var asked = sensor.Data(Service.Id, data);
                    if (asked != null) await notify.NotifyAsync(asked);
                    await NotifyAsync(sensor.Answer(Service.Id, data));
                    sensor.Save();
                    // A switched mode takes effect on a restart, once the answer is out: the link drops,
                    // and the sensor is back in range at once.
                    if (Service.Id == PedallingSensorStandIn.Maintenance && data[0] == 0x03)
                    {
                        await Task.Delay(300);
                        await BikeDevices.Adapter.LoseConnectionAsync(sensor);
                    }
                });
            return true;
        }
    }
}
