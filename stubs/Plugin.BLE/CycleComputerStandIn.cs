// Stand-in for the bike's cycle computer, which is hardware and not rebuilt: a device on the Plugin.BLE
// stand-in that answers the app's Model/BLE/CycleComputer code in the patterns that code waits for.
// - It advertises its device service as one 128-bit record, under the name "P-" and six digits.
// - It has the ten services CycleComputerDevice requires, with every characteristic of CycleComputerBLEUUID
//   (and the whole Device Information set 2a24-2a29); the protocol-version reply counts what it exposes.
// - It keeps what it was told between runs (CycleComputerKept.cs), once a host gives it a file (BikeDevices.Install).
// - It keeps what the app writes: one record per characteristic, or one per bike where the record carries
//   the bike id (read back for the bike last written to BikeFocus). A record never written reads as a reset
//   unit holds it: zeros in the length the app's parser reads, the bike id, and the few values noted below.
// - After a write, the WriteResult and GenericWriteResult descriptors hold its result.
// - A request characteristic answers StartUpdatesAsync with one notification: [result][details]; the battery, its level.
// - Map areas and firmware the app asks for are on the unit at once (it fetches them over its own WiFi; not rebuilt;
//   a firmware update is refused with CONNECTION_FAILED while the unit is joined to no WiFi network);
//   the areas are listed by continent. It reports a location when NotifyLocationAsync is called.
// - An upload is kept as a file under its FileName descriptor (a live segment directory as "id=" and its digests); FileList, Ready and Download serve it back. A
//   reset unit holds its factory page sets.
// - WiFi: with WiFi on, a search reports each network in range (one notification each); a connect joins a
//   network in range when its password is right (or was saved by an earlier connect), and is refused while
//   the unit records a ride; RemoveWifi forgets a saved network.
// - Live partners: a search reports each partner unit in range; one added to a channel is kept there (its
//   details read back for the channel last written), until deleted.
// - A sensor search notifies each sensor in range; the sensors added to a bike are kept per bike and type (lights
//   also per light number), with their last settings, and read back through SensorNumbers, SensorDetails, the maker
//   and model records, SensorDetailsExtends and LightSensorDetails.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.StandIn
{
    public partial class CycleComputerStandIn : StandInDevice
    {
        // The app's ERROR_CODE values the unit answers with.
        const byte NoError = 1, Logging = 2, InvalidFormat = 3, ConnectionFailed = 4, FileNotFound = 5;
        // The app's FILE_TYPE of a live segment directory and of an A-GPS file.
        const int LiveSegmentFile = 2, AgpsFile = 5;
        const int ChunkSize = 240;

        static Guid Sig(int n) => Guid.Parse($"{n:x8}-0000-1000-8000-00805f9b34fb");
        static Guid Bike(int n) => Guid.Parse($"84ae{n:x4}-7a78-11e8-adc0-fa7ae01bbebc");
        static Guid Unit(int n) => Guid.Parse($"9645{n:x4}-8406-11e8-adc0-fa7ae01bbebc");
        static Guid Setting(int n) => Guid.Parse($"98b5{n:x4}-8101-11e8-adc0-fa7ae01bbebc");
        static Guid Partner(int n) => Guid.Parse($"a9d9{n:x4}-83d7-11e8-adc0-fa7ae01bbebc");
        static Guid Map(int n) => Guid.Parse($"73bd{n:x4}-916a-11e8-adc0-fa7ae01bbebc");
        static Guid Wifi(int n) => Guid.Parse($"c06f{n:x4}-8355-11e8-adc0-fa7ae01bbebc");
        static Guid FileControl(int n) => Guid.Parse($"e2bf{n:x4}-c14b-11e8-adc0-fa7ae01bbebc");

        /// <summary>The device service, which the unit advertises.</summary>
        public static readonly Guid DeviceService = Unit(0x63a6);

        // Each service with its characteristics: the first number and how many follow it.
        static readonly (Guid Service, Func<int, Guid> Family, int First, int Count)[] Layout =
        {
            (Sig(0x180a), Sig, 0x2a24, 6), (Sig(0x1800), Sig, 0, 0), (Sig(0x1818), Sig, 0, 0),
            (Bike(0x0400), Bike, 0x0800, 23), (Setting(0x8765), Setting, 0xab00, 19), (Wifi(0xdf28), Wifi, 0xdd00, 4),
            (Partner(0xba54), Partner, 0x9a00, 6), (DeviceService, Unit, 0x9100, 14), (Map(0xc596), Map, 0xa300, 7),
            (FileControl(0x8414), FileControl, 0x1c00, 5),
        };

        static readonly Guid Status = Unit(0x9100), Battery = Unit(0x9102), Initialize = Unit(0x9103),
            Approval = Unit(0x9109), Generic = Unit(0x910c), BikeConfig = Bike(0x0812), BikeFocus = Bike(0x0814),
            SpeedPriority = Bike(0x080a), Sprocket = Bike(0x080f), FileList = FileControl(0x1c00), FileRemove = FileControl(0x1c01),
            Ready = FileControl(0x1c02), Download = FileControl(0x1c03), Upload = FileControl(0x1c04),
            AddPartner = Partner(0x9a02), FindPartner = Partner(0x9a00), PartnerDetails = Partner(0x9a01),
            DeletePartner = Partner(0x9a03), PartnerSettings = Partner(0x9a05), FindWifi = Wifi(0xdd00), ConnectWifi = Wifi(0xdd01), RemoveWifi = Wifi(0xdd02), WifiOn = Wifi(0xdd03),
            SensorNumbers = Bike(0x0800),
            SensorDetails = Bike(0x0801), SensorMaker = Bike(0x0802), SensorModel = Bike(0x0803), SensorAdd = Bike(0x0804), SensorDelete = Bike(0x0805),
            SensorSettings = Bike(0x0806), FindSensor = Bike(0x0813), LightDetails = Bike(0x0815), SensorsExtended = Bike(0x0816),
            ContinentList = Map(0xa300), AreaList = Map(0xa301), DeleteArea = Map(0xa302),
            DeleteAllArea = Map(0xa303), UpdateArea = Map(0xa304), AddArea = Map(0xa305), AgpsTransferDate = Setting(0xab0e),
            FirmwareUpdate = Unit(0x9106), GpsInformation = Setting(0xab10);

        // The descriptors the app writes or reads (CharacteristicBase).
        internal static readonly Guid WriteResult = Guid.Parse("30a822cc-8b31-11e8-9eb6-529269fb1459"),
            GenericWriteResult = Guid.Parse("22910df7-c4cb-4724-a07f-84d5508d8556"),
            Conditions = Guid.Parse("9600dc24-4c04-420b-8f36-13607a1fd385"),
            PhoneUuid = Guid.Parse("32352038-1baa-46f8-9273-09673ebcde69"),
            FileName = Guid.Parse("5adb4324-d153-4880-a822-5efece12a684"),
            FileType = Guid.Parse("4fabbc7d-e5eb-4a04-9a5d-781be246293f"),
            PartnerDevice = Guid.Parse("45253791-d0c2-4185-b8a9-44ec6d0f9c03"), PartnerChannel = Guid.Parse("a9d4b89b-96c2-4634-b4aa-573892b6ccda"),
            AccessPointName = Guid.Parse("573415f9-1842-4df0-88a3-26ccd32b0e22"), WifiPassword = Guid.Parse("616bfff4-48bb-4911-b39f-65ec19e5f216"),
            Area = Guid.Parse("ab51b1cf-090f-448a-b650-2de9914a20b3"), Continent = Guid.Parse("2ee2222f-d5b0-485f-9565-5d306c060439"),
            Version = Guid.Parse("9deed786-2511-4a69-96ef-93ee40885298");
        internal static readonly Guid ResetList = Guid.Parse("7720c7fb-9228-428e-9e81-8c207db28bba"),
            SensorSelect = Guid.Parse("58c55ec7-9942-4219-8320-2d29305cd98b"), LightSelect = Guid.Parse("ac94d8ed-7c66-4b97-be97-9a06b3c7641e");
        const byte Light = 0x23;

        // The records the app reads before it writes them: their length in a reset unit and where they
        // carry the bike id (-1: one record for the whole unit). Generic information records go by
        // their information type (2: the virtual power settings, one per bike).
        static readonly Dictionary<Guid, (int Length, int BikeAt)> Records = new Dictionary<Guid, (int, int)>
        {
            [Bike(0x0800)] = (2, 0), [Bike(0x0807)] = (7, 1), [SpeedPriority] = (1, 0), [Bike(0x080b)] = (2, 1),
            [Bike(0x080c)] = (3, 1), [Bike(0x080d)] = (3, 1), [Bike(0x080e)] = (3, 0), [Sprocket] = (2, 0),
            [Bike(0x0810)] = (3, 0), [Bike(0x0811)] = (9, 0), [BikeConfig] = (2, -1), [BikeFocus] = (1, -1),
            [Unit(0x9101)] = (1, -1), [Unit(0x9105)] = (3, -1),
            [Unit(0x9107)] = (2, -1), [Setting(0xab00)] = (1, -1), [Setting(0xab01)] = (1, -1), [Setting(0xab02)] = (1, -1),
            [Setting(0xab03)] = (9, -1), [Setting(0xab04)] = (4, -1), [Setting(0xab05)] = (14, -1), [Setting(0xab06)] = (31, -1),
            [Setting(0xab07)] = (1, -1), [Setting(0xab08)] = (1, -1), [Setting(0xab09)] = (22, -1), [Setting(0xab0b)] = (1, -1),
            [Setting(0xab0c)] = (21, -1), [Setting(0xab0d)] = (1, -1), [Setting(0xab0e)] = (8, -1), [Setting(0xab0f)] = (1, -1),
            [Setting(0xab10)] = (1, -1), [Partner(0x9a04)] = (1, -1), [Wifi(0xdd03)] = (1, -1),
        };
        static readonly Dictionary<int, (int Length, int BikeAt)> GenericRecords = new Dictionary<int, (int, int)> { [2] = (16, 3) };

        readonly ConcurrentDictionary<(Guid Id, int Type, int Bike), byte[]> records = new ConcurrentDictionary<(Guid, int, int), byte[]>();
        readonly ConcurrentDictionary<string, (int Type, long Date, byte[] Content)> files = new ConcurrentDictionary<string, (int, long, byte[])>();
        readonly MemoryStream upload = new MemoryStream();
        // The areas asked for since the last AddArea or UpdateArea request.
        readonly ConcurrentQueue<(string Name, long Size)> askedAreas = new ConcurrentQueue<(string, long)>();
        // Each bike's sensors by type and light number (0 but for lights): what SensorAdd wrote ([flags][bike][type][id][name]),
        // the last SensorSettings and, for a light, the last LightSensorDetails.
        readonly ConcurrentDictionary<(int Bike, byte Type, byte Light), (byte[] Added, byte[] Settings, byte[] Details)> sensors =
            new ConcurrentDictionary<(int, byte, byte), (byte[], byte[], byte[])>();
        byte[] download = new byte[0];

        public CycleComputerStandIn(Guid id, string name)
            : base(id, name, new[] { new AdvertisementRecord(AdvertisementRecordType.UuidsComplete128Bit, UuidRecord(DeviceService)) })
        {
            foreach (var (serviceId, family, first, count) in Layout)
            {
                var service = new StandInService(serviceId, this);
                for (int n = first; n < first + count; n++) service.Characteristics.Add(new UnitCharacteristic(family(n), service, this));
                Services.Add(service);
            }
            // A reset unit holds its factory page sets (the app's defaults): PageSet1.xml to PageSet6.xml and Training.xml.
            foreach (var resource in GetType().Assembly.GetManifestResourceNames().Where(r => r.StartsWith("DefaultPageSet")))
                using (var stream = GetType().Assembly.GetManifestResourceStream(resource))
                using (var content = new MemoryStream())
                {
                    stream.CopyTo(content);
                    files[resource == "DefaultPageSetTraining.xml" ? "Training.xml" : resource.Substring("Default".Length)] = (0, 0, content.ToArray());
                }
        }

        /// <summary>What Device Information reports of the maker and the model (the app shows them and checks neither).</summary>
        public string Maker { get; set; } = "Stand-in devices";
        public string Model { get; set; } = "CC-1";
        public string ProtocolVersion { get; set; } = "P_004.004";
        public byte DatabaseVersion { get; set; } = 6;
        public string SystemVersion { get; set; } = "20190625.03.0.00";
        /// <summary>Set when the app writes Initialize (the end of its setup); a reset unit is not.</summary>
        public bool IsInitialized { get; set; }
        /// <summary>The sensors the unit hears when it searches, as it notifies them: [flags (bit 0: BLE)][type][id: 6 bytes BLE, 2 ANT][name].</summary>
        public List<byte[]> SensorsInRange { get; } = new List<byte[]>();
        /// <summary>What each light in range reports of itself, by its ANT id: its LIGHT_TYPE and the LIGHT_UP_MODE bits it offers.</summary>
        public ConcurrentDictionary<ushort, (byte Type, uint Modes)> Lights { get; } = new ConcurrentDictionary<ushort, (byte, uint)>();
        /// <summary>When settings and page sets last changed on the unit (Unix ms; 0: never).</summary>
        public long SettingsChanged { get; set; }
        public long PageSetsChanged { get; set; }
        public byte BatteryLevel { get; set; } = 100;
        /// <summary>Whether the unit records a ride (set on the unit itself).</summary>
        public bool IsRecording { get; set; }
        /// <summary>The WiFi networks the unit can hear: name and password ("" for an open network).</summary>
        public ConcurrentDictionary<string, string> WifiInRange { get; } = new ConcurrentDictionary<string, string>();
        /// <summary>The networks the unit saved on joining them, and the one it is joined to (null: none).</summary>
        public ConcurrentDictionary<string, string> WifiSaved { get; } = new ConcurrentDictionary<string, string>();
        public string WifiJoined { get; private set; }
        /// <summary>The partners' units in range, by device number: their Bluetooth address and name.</summary>
        public ConcurrentDictionary<int, (string Address, string Name)> PartnersInRange { get; } = new ConcurrentDictionary<int, (string, string)>();
        readonly ConcurrentDictionary<int, (int Number, string Name, byte PartnerNumber)> channels = new ConcurrentDictionary<int, (int, string, byte)>();
        /// <summary>The map areas on the unit: "continent_area_version" and the size in bytes.</summary>
        public ConcurrentDictionary<string, long> Maps { get; } = new ConcurrentDictionary<string, long>();
        /// <summary>Free storage in MB.</summary>
        public int FreeSpace { get; set; } = 1024;
        /// <summary>The content of a file the app uploaded, under its name, or null.</summary>
        public byte[] FileContent(string name) => files.TryGetValue(name, out var file) ? file.Content : null;
        public int CharacteristicCount => Services.OfType<StandInService>().Sum(s => s.Characteristics.Count);
        int FocusedBike => Record(BikeFocus, 0)[0];
        string Digits => Name.Substring(2);

        /// <summary>
        /// The unit has a position fix and reports it (LocationNotification: latitude and longitude in 1e-7 degrees, as
        /// Int32); false while the app is not listening.
        /// </summary>
        public Task<bool> NotifyLocationAsync(double latitude, double longitude)
            => Services.OfType<StandInService>().SelectMany(s => s.Characteristics).OfType<UnitCharacteristic>().First(c => c.Id == Unit(0x910d))
                .NotifyAsync(BitConverter.GetBytes((int)Math.Round(latitude * 1e7)).Concat(BitConverter.GetBytes((int)Math.Round(longitude * 1e7))).ToArray());

        /// <summary>A setting changed on the unit itself: the record is kept and the unit's settings date moves on.</summary>
        public void ChangeOnUnit(Guid characteristicId, byte[] record)
        {
            if (ChangedSensor(characteristicId, record) == null) Keep(characteristicId, record);
            SettingsChanged = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Save();
        }

        /// <summary>The record the unit keeps for a bike (or for the unit: bike 0), as last written; null if never written.</summary>
        public byte[] Kept(Guid characteristicId, int bike) => records.TryGetValue((characteristicId, 0, bike), out var kept) ? kept : null;

        internal byte[] Read(UnitCharacteristic c)
        {
            if (c.Id == Generic)
            {
                int type = c.Descriptor(Conditions).Value.Length >= 2 ? BitConverter.ToUInt16(c.Descriptor(Conditions).Value, 0) : 0;
                return type == 0 ? ProtocolVersionRecord() : Record(Generic, type);
            }
            if (c.Id == FileList) return ListedFile(c);
            if (c.Id == Download) return c.Cursor * ChunkSize < download.Length ? Delivered(c, Chunk(c.Cursor++)) : new byte[0];
            if (c.Id == PartnerDetails) return ChannelRecord(c.Descriptor(PartnerChannel).Value.FirstOrDefault());
            if (c.Id == ContinentList) return Listed(c, Maps.Keys.Select(m => m.Split('_')[0]).Distinct().Select(Encoding.UTF8.GetBytes));
            if (c.Id == AreaList)
                return Listed(c, Maps.Where(m => m.Key.Split('_')[0] == Encoding.UTF8.GetString(c.Descriptor(Continent).Value))
                    .Select(m => BitConverter.GetBytes(m.Value).Concat(Encoding.UTF8.GetBytes(m.Key)).ToArray()));
            if (c.Id == SensorNumbers) return new[] { (byte)FocusedBike, (byte)BikeSensors().Select(x => x.Key.Type).Distinct().Count() }
                .Concat(BikeSensors().Select(x => x.Key.Type).Distinct()).ToArray();
            if (c.Id == SensorsExtended) return LightBits(c.Descriptor(SensorSelect).Value.FirstOrDefault());
            if (c.Id == LightDetails) return LightRecord(c.Descriptor(LightSelect).Value.FirstOrDefault());
            if (c.Id == SensorDetails || c.Id == SensorMaker || c.Id == SensorModel) return SensorRecord(c.Id, c.Descriptor(SensorSelect).Value.FirstOrDefault());
            return Computed(c.Id) ?? Record(c.Id, 0);
        }

        internal void Write(UnitCharacteristic c, byte[] data)
        {
            byte result = data.Length == 0 ? InvalidFormat : NoError;
            if (c.Id == Upload) result = Uploaded(c, data);
            else if (c.Id == FileRemove && data.Length > 0) Remove(data[0], Encoding.UTF8.GetString(data, 1, data.Length - 1));
            else if (c.Id == Initialize) IsInitialized = data.Length > 0 && data[0] == 1;
            else if (c.Id == DeletePartner && data.Length > 0) channels.TryRemove(data[0], out _);
            else if (c.Id == PartnerSettings && data.Length > 1 && channels.TryGetValue(data[0], out var p)) channels[data[0]] = (p.Number, p.Name, data[1]);
            else if (c.Id == RemoveWifi) { string ssid = Encoding.UTF8.GetString(data); WifiSaved.TryRemove(ssid, out _); if (WifiJoined == ssid) WifiJoined = null; }
            else if (c.Id == DeleteArea || c.Id == DeleteAllArea) result = DeletedAreas(c.Id == DeleteArea, Encoding.UTF8.GetString(data));
            else if (ChangedSensor(c.Id, data) is byte changed) result = changed;
            else if (c.Id == LightDetails) result = LightWritten(data);
            else if (data.Length > 0) Keep(c.Id, data);
            // Switching the current bike ([auto select][current bike]) moves the unit's bike records to that bike.
            if (c.Id == BikeConfig && data.Length > 1) Keep(BikeFocus, new[] { data[1] });
            if (c.Id == WifiOn && data.FirstOrDefault() == 0) WifiJoined = null;
            c.Descriptor(c.Id == Generic ? GenericWriteResult : WriteResult).Value = new[] { result };
        }

        /// <summary>The one notification that answers a request, or null where StartUpdatesAsync asks for none.</summary>
        internal byte[] Answer(UnitCharacteristic c)
        {
            if (c.Id == Approval) return new[] { (byte)(c.Descriptor(PhoneUuid).Value.Length > 0 ? 1 : 0) };
            if (c.Id == AddPartner) return Added(c.Descriptor(PartnerChannel).Value.FirstOrDefault(), c.Descriptor(PartnerDevice).Value);
            if (c.Id == Ready) return ReadyFile(c);
            if (c.Id == LogNotification) return UnsentLogCount();
            if (c.Id == Battery) return Computed(Battery);
            if (c.Id == SyvoTorLogin) { _ = AnswerSignInAsync(c); return null; }
            if (c.Id == SyvoTorLogout) SignedInAs = null;
            if (c.Id == ConnectWifi) return new[] { JoinWifi(Encoding.UTF8.GetString(c.Descriptor(AccessPointName).Value), Encoding.UTF8.GetString(c.Descriptor(WifiPassword).Value)) };
            if (c.Id == AddArea || c.Id == UpdateArea) return new[] { AreasFetched(c.Id == UpdateArea) };
            // The unit fetches the firmware version asked for over its own WiFi (not rebuilt) and runs it; joined to no network it cannot.
            if (c.Id == FirmwareUpdate && WifiJoined != null && c.Descriptor(Version).Value.Length > 0) SystemVersion = Encoding.UTF8.GetString(c.Descriptor(Version).Value);
            if (c.Id == FirmwareUpdate) return new[] { WifiJoined == null ? ConnectionFailed : NoError };
            return c.Id == SyvoTorLogout ? new[] { NoError } : null;
        }

        /// <summary>What a search hears: a partner search, [device number i32][address] per partner unit in range;
        /// a WiFi search with WiFi on, [joined 1, encrypted 2, saved 4][signal][name] per network; a sensor search, each sensor in range.</summary>
        internal IEnumerable<byte[]> Heard(UnitCharacteristic c)
        {
            if (c.Id == FindSensor) return SensorsInRange.ToArray();
            if (c.Id == FindPartner)
                return PartnersInRange.ToArray().Select(p => BitConverter.GetBytes(p.Key).Concat(Encoding.UTF8.GetBytes(p.Value.Address)).ToArray());
            return c.Id != FindWifi || Record(WifiOn, 0).FirstOrDefault() == 0 ? Enumerable.Empty<byte[]>() : WifiInRange.ToArray().Select(n => new[]
                { (byte)((n.Key == WifiJoined ? 1 : 0) | (n.Value.Length > 0 ? 2 : 0) | (WifiSaved.ContainsKey(n.Key) ? 4 : 0)), (byte)60 }
                .Concat(Encoding.UTF8.GetBytes(n.Key)).ToArray());
        }

        // AddPartner after PartnerChannel and PartnerDevice ([device number i32][address]): [result][name].
        byte[] Added(byte channel, byte[] device)
        {
            int number = device.Length >= 4 ? BitConverter.ToInt32(device, 0) : 0;
            if (!PartnersInRange.TryGetValue(number, out var partner) || partner.Address != Encoding.UTF8.GetString(device.Skip(4).ToArray()))
                return new[] { ConnectionFailed };
            channels[channel] = (number, partner.Name, 1);
            return new[] { NoError }.Concat(Encoding.UTF8.GetBytes(partner.Name)).ToArray();
        }

        // PartnerDetails: [enabled 1, connected 2][channel], then [device number i32][partner number][name] when enabled.
        byte[] ChannelRecord(byte channel)
            => !channels.TryGetValue(channel, out var p) ? new byte[] { 0, channel } : new[] { (byte)(1 | (PartnersInRange.ContainsKey(p.Number) ? 2 : 0)), channel }
                .Concat(BitConverter.GetBytes(p.Number)).Append(p.PartnerNumber).Concat(Encoding.UTF8.GetBytes(p.Name)).ToArray();

        byte JoinWifi(string ssid, string password)
        {
            if (IsRecording) return Logging;
            if (!WifiInRange.TryGetValue(ssid, out var key) || (password != key && !(password.Length == 0 && WifiSaved.TryGetValue(ssid, out var saved) && saved == key)))
                return ConnectionFailed;
            WifiSaved[ssid] = key;
            WifiJoined = ssid;
            return NoError;
        }

        void Keep(Guid id, byte[] data)
        {
            int type = id == Generic && data.Length >= 2 ? BitConverter.ToUInt16(data, 0) : 0;
            var (_, bikeAt) = RecordLayout(id, type);
            records[(id, type, bikeAt >= 0 && bikeAt < data.Length ? data[bikeAt] : 0)] = data;
        }

        static (int Length, int BikeAt) RecordLayout(Guid id, int type)
            => (type == 0 ? Records.TryGetValue(id, out var r) : GenericRecords.TryGetValue(type, out r)) ? r : (0, -1);

        byte[] Record(Guid id, int type)
        {
            var (length, bikeAt) = RecordLayout(id, type);
            int bike = bikeAt >= 0 ? FocusedBike : 0;
            if (records.TryGetValue((id, type, bike), out var kept)) return kept;
            var reset = new byte[length];
            if (type > 0) BitConverter.GetBytes((ushort)type).CopyTo(reset, 0);
            if (bikeAt >= 0) reset[bikeAt] = (byte)bike;
            // A reset unit rides bike 1, with the app's default cassette and order of speed sources.
            if (id == BikeConfig) reset[1] = 1;
            if (id == BikeFocus) reset[0] = 1;
            if (id == SpeedPriority) reset = reset.Concat(Encoding.UTF8.GetBytes("SPEED,POWER,SMART,GPS")).ToArray();
            if (id == Sprocket) reset = new[] { (byte)bike, (byte)11, (byte)11, (byte)12, (byte)13, (byte)14, (byte)15, (byte)16, (byte)17, (byte)19, (byte)21, (byte)23, (byte)25 };
            return reset;
        }

        // What the unit reports of itself rather than keeps from the app.
        byte[] Computed(Guid id)
        {
            if (id == Status)
                return new[] { (byte)((IsRecording ? 1 : 0) | (WifiJoined != null ? 2 : 0) | (IsInitialized ? 4 : 0) | LoginStatusBits) }.Concat(BitConverter.GetBytes(FreeSpace)).Concat(BitConverter.GetBytes(SettingsChanged))
                    .Concat(BitConverter.GetBytes(PageSetsChanged)).Concat(Encoding.UTF8.GetBytes(SystemVersion)).ToArray();
            if (id == Battery) return new byte[] { 0, BatteryLevel }.Concat(BitConverter.GetBytes(0)).ToArray();
            if (id == Map(0xa306)) return BitConverter.GetBytes(FreeSpace);
            if (id == LogNotification) return UnsentLogCount();
            if (id == SyvoTorNickName) return Encoding.UTF8.GetBytes(SignedInAs ?? "");
            if (id == Bike(0x0808)) return BitConverter.GetBytes((ushort)(int.Parse(Digits) % 65536));
            var text = id == Bike(0x0809) || id == Sig(0x2a25) ? Digits : id == Sig(0x2a24) ? Model : id == Sig(0x2a27) ? "1"
                : id == Sig(0x2a26) || id == Sig(0x2a28) ? SystemVersion : id == Sig(0x2a29) ? Maker : null;
            return text == null ? null : Encoding.UTF8.GetBytes(text);
        }

        IEnumerable<KeyValuePair<(int Bike, byte Type, byte Light), (byte[] Added, byte[] Settings, byte[] Details)>> BikeSensors()
            => sensors.Where(x => x.Key.Bike == FocusedBike).OrderBy(x => x.Key.Type).ThenBy(x => x.Key.Light);

        // SensorAdd, SensorDelete and SensorSettings: [..][bike][type].. (Add and Settings after a flags byte); null for other characteristics.
        // An added light takes the first free light number; a light is deleted by its number ([bike][type][light]), every light by 0.
        byte? ChangedSensor(Guid id, byte[] data)
        {
            if (id != SensorAdd && id != SensorDelete && id != SensorSettings) return null;
            int at = id == SensorDelete ? 0 : 1;
            if (data.Length < at + 2) return InvalidFormat;
            byte bike = data[at], type = data[at + 1], number = id == SensorDelete && type == Light && data.Length > 2 ? data[2] : (byte)0;
            var kept = sensors.Keys.Where(k => k.Bike == bike && k.Type == type && (number == 0 || k.Light == number)).ToList();
            if (id == SensorAdd) sensors[(bike, type, type == Light ? (byte)Enumerable.Range(1, 8).First(n => !kept.Any(k => k.Light == n)) : (byte)0)] = (data, null, null);
            else if (kept.Count == 0) return FileNotFound;
            foreach (var key in kept.Where(k => id != SensorAdd))
                if (id == SensorDelete) sensors.TryRemove(key, out _);
                else sensors[key] = (sensors[key].Added, data, sensors[key].Details);
            return NoError;
        }

        // Whether the unit hears the sensor that SensorAdd wrote: [flags][type][id] as in SensorsInRange.
        bool IsInRange(byte[] added)
        {
            var heard = new[] { added[0] }.Concat(added.Skip(2).Take(1 + ((added[0] & 1) == 1 ? 6 : 2))).ToArray();
            return SensorsInRange.Any(s => s.Take(heard.Length).SequenceEqual(heard));
        }

        // Details: [flags u16: enabled, connected, BLE, torque present][bike][type][battery][PMS: torque, auto zero | trainer: links][id][name];
        // maker and model: [bike][type] and an empty name (the unit reads none from these sensors).
        byte[] SensorRecord(Guid id, byte type)
        {
            var sensor = BikeSensors().FirstOrDefault(x => x.Key.Type == type).Value;
            if (sensor.Added == null) return new byte[0];
            var (added, settings, _) = sensor;
            if (id != SensorDetails) return new[] { (byte)FocusedBike, type };
            bool ble = (added[0] & 1) == 1, pms = type == 0x40 || type == 0x41;
            int idLength = ble ? 6 : 2;
            bool connected = IsInRange(added);
            int extraLength = type == 0x11 || pms ? 2 : 0;
            var extra = settings == null ? new byte[extraLength] : pms ? new[] { settings[4], settings[3] } : settings.Skip(3).Take(extraLength).ToArray();
            var named = settings ?? added;
            int nameAt = settings == null ? 3 + idLength : 3 + extraLength;
            string name = Encoding.UTF8.GetString(named, nameAt, named.Length - nameAt);
            byte flags = (byte)((settings == null || (settings[0] & 1) == 1 ? 1 : 0) | (connected ? 2 : 0) | (ble ? 4 : 0) | (pms ? 16 : 0));
            byte light = (byte)(type == Light && settings != null ? (settings[0] >> 1) & 3 : 0);
            return new[] { flags, light, (byte)FocusedBike, type, (byte)(connected ? 2 : 8) }.Concat(extra)
                .Concat(added.Skip(3).Take(idLength)).Concat(Encoding.UTF8.GetBytes(name)).ToArray();
        }

        // SensorDetailsExtends after SensorSelect: [bike][type][bit n-1: light n kept][bit n-1: light n heard].
        byte[] LightBits(byte type)
        {
            var lights = BikeSensors().Where(x => x.Key.Type == type && x.Key.Light > 0).ToList();
            byte Bits(Func<byte[], bool> which) => (byte)lights.Where(x => which(x.Value.Added)).Sum(x => 1 << (x.Key.Light - 1));
            return new[] { (byte)FocusedBike, type, Bits(a => true), Bits(IsInRange) };
        }

        // LightSensorDetails after LightSelect: [flags u16: enabled, connected][bike][light][battery][light type][modes u32][day][night]
        // [ANT id][4 reserved][maker length 0][name]; firmware older than 20190611.03 has [modes u16][day u16][night u16] at 6.
        // Day and night modes and the name are as the app last wrote them ([1][0][bike][light] and the modes at the same places, name at 19).
        byte[] LightRecord(byte number)
        {
            if (!sensors.TryGetValue((FocusedBike, Light, number), out var light)) return new byte[0];
            var (added, settings, details) = light;
            bool connected = IsInRange(added), older = string.CompareOrdinal(SystemVersion, "20190611.03") < 0;
            var reported = Lights.TryGetValue(BitConverter.ToUInt16(added, 3), out var l) ? l : (Type: (byte)15, Modes: 0u); // 15: INVALID
            var record = new byte[19];
            record[0] = (byte)((settings == null || (settings[0] & 1) == 1 ? 1 : 0) | (connected ? 2 : 0));
            (record[2], record[3], record[4], record[5]) = ((byte)FocusedBike, number, (byte)(connected ? 2 : 8), reported.Type);
            BitConverter.GetBytes(reported.Modes).CopyTo(record, 6);
            if (details != null) Array.Copy(details, older ? 8 : 10, record, older ? 8 : 10, older ? 4 : 2);
            Array.Copy(added, 3, record, 12, 2);
            return record.Concat(details?.Skip(19) ?? added.Skip(5)).ToArray();
        }

        // LightSensorDetails written: kept for that light of the bike.
        byte LightWritten(byte[] data)
        {
            if (data.Length < 19) return InvalidFormat;
            if (!sensors.TryGetValue((data[2], Light, data[3]), out var light)) return FileNotFound;
            sensors[(data[2], Light, data[3])] = (light.Added, light.Settings, data);
            return NoError;
        }

        byte[] ProtocolVersionRecord()
            => new byte[2].Concat(Encoding.UTF8.GetBytes(ProtocolVersion.PadRight(9).Substring(0, 9)))
                .Concat(BitConverter.GetBytes((ushort)CharacteristicCount)).Concat(new[] { DatabaseVersion }).ToArray();

        // Upload: [count u16][index u16][size u16][data] chunks of a zip, kept under the FileName descriptor.
        byte Uploaded(UnitCharacteristic c, byte[] chunk)
        {
            if (chunk.Length < 6) return InvalidFormat;
            int count = BitConverter.ToUInt16(chunk, 0), index = BitConverter.ToUInt16(chunk, 2);
            if (index == 0) upload.SetLength(0);
            upload.Write(chunk, 6, Math.Min(BitConverter.ToUInt16(chunk, 4), chunk.Length - 6));
            if (index + 1 < count) return NoError;
            string name = Encoding.UTF8.GetString(c.Descriptor(FileName).Value);
            int type = c.Descriptor(FileType).Value.FirstOrDefault();
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(upload.ToArray()), ZipArchiveMode.Read))
                {
                    if (type == LiveSegmentFile)
                    {
                        // A live segment directory is listed as "id=" and the SHA-1 of its segment, leaderboard and live JSON.
                        Remove(type, name);
                        files[name + "=" + string.Join("/", new[] { "segment.json", "leaderboard.json", "live.json" }.Select(e => Sha1(zip.GetEntry(e))))] =
                            (type, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), upload.ToArray());
                        return NoError;
                    }
                    // The unit keeps when it last took an A-GPS file (Unix ms).
                    if (type == AgpsFile) Keep(AgpsTransferDate, BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));
                    foreach (var entry in zip.Entries)
                        using (var content = new MemoryStream())
                        {
                            using (var s = entry.Open()) s.CopyTo(content);
                            files[zip.Entries.Count == 1 ? name : name + "/" + entry.FullName] = (type, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), content.ToArray());
                        }
                }
                return NoError;
            }
            catch (InvalidDataException) { return InvalidFormat; }
        }

        /// <summary>An area the app asks for (AddArea, UpdateArea): [size i64][name].</summary>
        internal void AreaAsked(byte[] area)
        {
            if (area.Length > 8) askedAreas.Enqueue((Encoding.UTF8.GetString(area, 8, area.Length - 8), BitConverter.ToInt64(area, 0)));
        }

        /// <summary>
        /// The unit fetches the areas asked for over its own WiFi (not rebuilt): each is then on it, an update in place of
        /// the area's other version, and the free space shrinks by its size; it refuses what does not fit.
        /// </summary>
        byte AreasFetched(bool update)
        {
            var asked = new List<(string Name, long Size)>();
            while (askedAreas.TryDequeue(out var area)) asked.Add(area);
            string AreaOf(string name) => name.Substring(0, Math.Max(0, name.LastIndexOf('_')));
            var replaced = update ? Maps.Where(m => asked.Any(a => AreaOf(a.Name) == AreaOf(m.Key))).ToList() : new List<KeyValuePair<string, long>>();
            if (asked.Count == 0 || asked.Sum(a => a.Size) - replaced.Sum(m => m.Value) > FreeSpace * 1024L * 1024L) return InvalidFormat;
            foreach (var old in replaced) Maps.TryRemove(old.Key, out _);
            foreach (var area in asked) Maps[area.Name] = area.Size;
            FreeSpace -= (int)((asked.Sum(a => a.Size) - replaced.Sum(m => m.Value)) / (1024 * 1024));
            return NoError;
        }

        byte DeletedAreas(bool one, string name)
        {
            var gone = Maps.Keys.Where(m => one ? m == name : m.Split('_')[0] == name).ToList();
            foreach (var m in gone)
                if (Maps.TryRemove(m, out var size)) FreeSpace += (int)(size / (1024 * 1024));
            return gone.Count > 0 ? NoError : FileNotFound;
        }

        static byte[] Listed(UnitCharacteristic c, IEnumerable<byte[]> entries) => entries.Skip(c.Cursor++).FirstOrDefault() ?? new byte[0];

        static string Sha1(ZipArchiveEntry entry)
        {
            if (entry == null) return "";
            using (var s = entry.Open()) using (var sha1 = System.Security.Cryptography.SHA1.Create())
                return string.Concat(sha1.ComputeHash(s).Select(b => b.ToString("x2")));
        }

        /// <summary>Removes the file of that name, or the live segment listed under that id.</summary>
        void Remove(int type, string name)
        {
            foreach (var key in files.Keys.Where(k => k == name || type == LiveSegmentFile && files[k].Type == type && k.StartsWith(name + "=")).ToList())
                files.TryRemove(key, out _);
        }

        // FileList after FileType and Reset: [size i64][date i64][name] per file of that type, then empty.
        byte[] ListedFile(UnitCharacteristic c)
        {
            int type = c.Descriptor(FileType).Value.FirstOrDefault();
            var listed = files.Where(f => f.Value.Type == type).OrderBy(f => f.Key, StringComparer.Ordinal).ToList();
            if (c.Cursor >= listed.Count) return new byte[0];
            var file = listed[c.Cursor++];
            return BitConverter.GetBytes((long)file.Value.Content.Length).Concat(BitConverter.GetBytes(file.Value.Date))
                .Concat(Encoding.UTF8.GetBytes(file.Key)).ToArray();
        }

        // Ready: [result][chunk count u16][name]; the file, zipped under its name, is what Download then reads.
        byte[] ReadyFile(UnitCharacteristic c)
        {
            string name = readied = Encoding.UTF8.GetString(c.Descriptor(FileName).Value);
            if (!files.TryGetValue(name, out var file)) return new[] { FileNotFound };
            using (var zipped = new MemoryStream())
            {
                using (var zip = new ZipArchive(zipped, ZipArchiveMode.Create, true))
                using (var s = zip.CreateEntry(name).Open()) s.Write(file.Content, 0, file.Content.Length);
                download = zipped.ToArray();
            }
            int count = (download.Length + ChunkSize - 1) / ChunkSize;
            return new[] { NoError }.Concat(BitConverter.GetBytes((ushort)count)).Concat(Encoding.UTF8.GetBytes(name)).ToArray();
        }

        // Download: [count u16][index u16] then the chunk; the app drops those first 4 bytes.
        byte[] Chunk(int index)
            => BitConverter.GetBytes((ushort)((download.Length + ChunkSize - 1) / ChunkSize)).Concat(BitConverter.GetBytes((ushort)index))
                .Concat(download.Skip(index * ChunkSize).Take(ChunkSize)).ToArray();
    }

    /// <summary>A characteristic of the cycle computer: reads, writes and requests go to the unit, and
    /// any descriptor the app asks for is there and keeps what is written to it.</summary>
    class UnitCharacteristic : StandInCharacteristic
    {
        readonly CycleComputerStandIn unit;

        public UnitCharacteristic(Guid id, IService service, CycleComputerStandIn unit) : base(id, service) => this.unit = unit;

        /// <summary>The next entry of a list or download; the Reset descriptor starts it again.</summary>
        internal int Cursor;

        public override Task<byte[]> ReadAsync(CancellationToken cancellationToken = default)
        {
            Value = unit.Read(this);
            return Task.FromResult(Value);
        }

        public override async Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            await base.WriteAsync(data, cancellationToken);
            unit.Write(this, data ?? new byte[0]);
            unit.Save();
            return true;
        }

        public override async Task StartUpdatesAsync()
        {
            await base.StartUpdatesAsync();
            var answer = unit.Answer(this);
            unit.Save();
            if (answer != null) _ = NotifyAsync(answer);
            var heard = unit.Heard(this).ToList();
            if (heard.Count > 0) _ = Task.Run(async () => { foreach (var network in heard) await NotifyAsync(network); });
        }

        public override Task<IDescriptor> GetDescriptorAsync(Guid id, CancellationToken cancellationToken = default)
            => Task.FromResult<IDescriptor>(Descriptor(id));

        internal StandInDescriptor Descriptor(Guid id)
        {
            lock (Descriptors)
            {
                var descriptor = Descriptors.FirstOrDefault(d => d.Id == id);
                if (descriptor == null) Descriptors.Add(descriptor = new StandInDescriptor(id, this));
                return descriptor;
            }
        }

        protected internal override void DescriptorWritten(StandInDescriptor descriptor)
        {
            if (descriptor.Id == CycleComputerStandIn.ResetList) Cursor = 0;
            if (descriptor.Id == CycleComputerStandIn.Area) unit.AreaAsked(descriptor.Value);
        }
    }
}
