// The stand-in cycle computer's memory between runs, as the hardware keeps what it was told: its records,
// files (page sets, courses, rides, login), sensors, partners' channels, map areas, saved WiFi networks, firmware
// version and status, by name for StandInDevice.Save and KeepIn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Plugin.BLE.StandIn
{
    public partial class CycleComputerStandIn
    {
        protected override Dictionary<string, byte[]> SavedState()
        {
            var state = new Dictionary<string, byte[]>
            {
                ["version"] = Encoding.UTF8.GetBytes(SystemVersion), ["initialized"] = new[] { (byte)(IsInitialized ? 1 : 0) }, ["battery"] = new[] { BatteryLevel },
                ["settings"] = BitConverter.GetBytes(SettingsChanged), ["pagesets"] = BitConverter.GetBytes(PageSetsChanged), ["free"] = BitConverter.GetBytes(FreeSpace),
            };
            if (WifiJoined != null) state["joined"] = Encoding.UTF8.GetBytes(WifiJoined);
            if (SignedInAs != null) state["signed in"] = Encoding.UTF8.GetBytes(SignedInAs);
            foreach (var r in records) state[$"r {r.Key.Id} {r.Key.Type} {r.Key.Bike}"] = r.Value;
            foreach (var f in files) state[$"f {f.Value.Type} {f.Value.Date} {f.Key}"] = f.Value.Content;
            foreach (var s in sensors)
                foreach (var (part, bytes) in new[] { ("a", s.Value.Added), ("s", s.Value.Settings), ("d", s.Value.Details) }.Where(p => p.Item2 != null))
                    state[$"s {part} {s.Key.Bike} {s.Key.Type} {s.Key.Light}"] = bytes;
            foreach (var c in channels) state[$"c {c.Key} {c.Value.Number} {c.Value.PartnerNumber} {c.Value.Name}"] = new byte[0];
            foreach (var m in Maps) state["m " + m.Key] = BitConverter.GetBytes(m.Value);
            foreach (var w in WifiSaved) state["w " + w.Key] = Encoding.UTF8.GetBytes(w.Value);
            return state;
        }

        protected override void Restore(Dictionary<string, byte[]> state)
        {
            string Text(string name) => state.TryGetValue(name, out var text) ? Encoding.UTF8.GetString(text) : null;
            SystemVersion = Text("version");
            IsInitialized = state["initialized"][0] == 1;
            BatteryLevel = state["battery"][0];
            (SettingsChanged, PageSetsChanged, FreeSpace) = (BitConverter.ToInt64(state["settings"], 0), BitConverter.ToInt64(state["pagesets"], 0), BitConverter.ToInt32(state["free"], 0));
            (WifiJoined, SignedInAs) = (Text("joined"), Text("signed in"));
            files.Clear();
            foreach (var entry in state)
            {
                var k = entry.Key.Split(new[] { ' ' }, entry.Key[0] == 's' || entry.Key[0] == 'c' ? 5 : entry.Key[0] == 'm' || entry.Key[0] == 'w' ? 2 : 4);
                switch (k[0])
                {
                    case "r": records[(Guid.Parse(k[1]), int.Parse(k[2]), int.Parse(k[3]))] = entry.Value; break;
                    case "f": files[k[3]] = (int.Parse(k[1]), long.Parse(k[2]), entry.Value); break;
                    case "s":
                        var key = (int.Parse(k[2]), byte.Parse(k[3]), byte.Parse(k[4]));
                        sensors.TryGetValue(key, out var s);
                        sensors[key] = k[1] == "a" ? (entry.Value, s.Settings, s.Details) : k[1] == "s" ? (s.Added, entry.Value, s.Details) : (s.Added, s.Settings, entry.Value);
                        break;
                    case "c": channels[int.Parse(k[1])] = (int.Parse(k[2]), k[4], byte.Parse(k[3])); break;
                    case "m": Maps[k[1]] = BitConverter.ToInt64(entry.Value, 0); break;
                    case "w": WifiSaved[k[1]] = Encoding.UTF8.GetString(entry.Value); break;
                }
            }
        }

        /// <summary>
        /// The unit gets a position fix: its GPS-info record reports it (GPS on, 3D fix, longitude and latitude in 1e-5
        /// degrees) and it sends its location; returns false where the app is not listening for it.
        /// </summary>
        public bool Fix(double latitude, double longitude)
        {
            Keep(GpsInformation, new byte[] { 1 | 2 << 1 | 1 << 3 | 1 << 4 }.Concat(BitConverter.GetBytes((int)Math.Round(longitude * 1e5)))
                .Concat(BitConverter.GetBytes((int)Math.Round(latitude * 1e5))).ToArray());
            Save();
            return NotifyLocationAsync(latitude, longitude).Result;
        }
    }
}
