// The stand-in cycle computer's ride logs. A ride leaves a log in the unit's file list (FILE_TYPE.LOG_FILE)
// as a FIT activity file (file_id, then a record every 5 s: time, position, distance, speed, cadence,
// power), computed from the ride's start, length and speed. Until the app has read a log to its last
// chunk it counts as not yet sent: LogNotification reads and notifies that count (u16), and a log
// downloaded in full leaves the list. A reset unit holds none; a ride is recorded on the unit itself (the host's
// `bike ride`).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.BLE.StandIn
{
    public partial class CycleComputerStandIn
    {
        static readonly Guid LogNotification = Unit(0x9104);
        const int LogFileType = 1;
        static readonly ushort[] FitCrcTable = { 0x0000, 0xCC01, 0xD801, 0x1400, 0xF001, 0x3C00, 0x2800, 0xE401, 0xA001, 0x6C00, 0x7800, 0xB401, 0x5000, 0x9C01, 0x8801, 0x4400 };
        string readied;

        /// <summary>A ride on the unit: its log joins the file list as "yyyyMMdd_HHmmss.fit" (UTC start); returns the name.</summary>
        public string Ride(DateTime start, TimeSpan length, double kmh = 25)
        {
            var name = start.ToUniversalTime().ToString("yyyyMMdd_HHmmss") + ".fit";
            files[name] = (LogFileType, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), RideLog(start.ToUniversalTime(), length, kmh));
            Save();
            _ = LogCountCharacteristic().NotifyAsync(UnsentLogCount());
            return name;
        }

        byte[] UnsentLogCount() => BitConverter.GetBytes((ushort)files.Values.Count(f => f.Type == LogFileType));

        UnitCharacteristic LogCountCharacteristic() => Services.OfType<StandInService>().SelectMany(s => s.Characteristics).OfType<UnitCharacteristic>().First(c => c.Id == LogNotification);

        /// <summary>After the last chunk of a log, the log counts as sent and leaves the list.</summary>
        byte[] Delivered(UnitCharacteristic c, byte[] chunk)
        {
            if (c.Cursor * ChunkSize >= download.Length && readied != null && files.TryGetValue(readied, out var file) && file.Type == LogFileType
                && files.TryRemove(readied, out _))
            {
                Save();
                _ = LogCountCharacteristic().NotifyAsync(UnsentLogCount());
            }
            return chunk;
        }

        static byte[] RideLog(DateTime start, TimeSpan length, double kmh)
        {
            var data = new MemoryStream();
            var w = new BinaryWriter(data);
            uint Time(DateTime t) => (uint)(t - new DateTime(1989, 12, 31, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            int Semicircles(double degrees) => (int)(degrees * (1u << 31) / 180);
            void Define(byte local, ushort global, params (byte Field, byte Size, byte Type)[] fields)
            {
                w.Write((byte)(0x40 | local)); w.Write((byte)0); w.Write((byte)0); w.Write(global); w.Write((byte)fields.Length);
                foreach (var f in fields) { w.Write(f.Field); w.Write(f.Size); w.Write(f.Type); }
            }
            // file_id: type 4 (activity), manufacturer 255 (development), time_created.
            Define(0, 0, (0, 1, 0x00), (1, 2, 0x84), (4, 4, 0x86));
            w.Write((byte)0); w.Write((byte)4); w.Write((ushort)255); w.Write(Time(start));
            // record: timestamp, position_lat, position_long, distance (cm), speed (mm/s), cadence, power; riding east.
            Define(1, 20, (253, 4, 0x86), (0, 4, 0x85), (1, 4, 0x85), (5, 4, 0x86), (6, 2, 0x84), (4, 1, 0x02), (7, 2, 0x84));
            const double lat = 35.6812, lon = 139.7671;
            for (var s = 0; s <= length.TotalSeconds; s += 5)
            {
                var metres = kmh / 3.6 * s;
                w.Write((byte)1); w.Write(Time(start.AddSeconds(s))); w.Write(Semicircles(lat));
                w.Write(Semicircles(lon + metres / (111320 * Math.Cos(lat * Math.PI / 180)))); w.Write((uint)(metres * 100));
                w.Write((ushort)(kmh / 3.6 * 1000)); w.Write((byte)85); w.Write((ushort)180);
            }
            var body = data.ToArray();
            var header = new byte[] { 14, 0x20 }.Concat(BitConverter.GetBytes((ushort)2100)).Concat(BitConverter.GetBytes(body.Length))
                .Concat(System.Text.Encoding.ASCII.GetBytes(".FIT")).ToArray();
            header = header.Concat(BitConverter.GetBytes(FitCrc(header))).ToArray();
            var file = header.Concat(body).ToArray();
            return file.Concat(BitConverter.GetBytes(FitCrc(file))).ToArray();
        }

        static ushort FitCrc(byte[] bytes)
        {
            ushort crc = 0;
            foreach (var b in bytes)
                foreach (var nibble in new[] { b & 0xF, b >> 4 })
                {
                    var t = FitCrcTable[crc & 0xF];
                    crc = (ushort)(((crc >> 4) & 0x0FFF) ^ t ^ FitCrcTable[nibble]);
                }
            return crc;
        }
    }
}
