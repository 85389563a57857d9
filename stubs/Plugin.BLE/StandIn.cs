// Stand-in for the Plugin.BLE package (2.x API), which NuGet does not serve here: only the members this app calls.
// CrossBluetoothLE, and a plain implementation of the contracts: an adapter that scans, connects and
// raises its events like the phone's, over the devices a host puts in range (none unless it does: the
// machine has no Bluetooth; BikeDevices.Install puts the bike's devices there), with the phone's Bluetooth
// switch (IsOn). Devices, services, characteristics and descriptors keep the last bytes written to them and
// return them on read; a device stand-in subclasses these to answer, and can keep its state in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.StandIn;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        /// <summary>Settable so that a host can plug in an adapter with simulated devices before first use.</summary>
        public static IBluetoothLE Current { get; set; } = new StandInBluetoothLE();
    }
}

namespace Plugin.BLE.StandIn
{
    public class StandInBluetoothLE : IBluetoothLE
    {
        readonly StandInAdapter adapter;

        public StandInBluetoothLE(StandInAdapter adapter = null, bool isOn = false)
        {
            this.adapter = adapter ?? new StandInAdapter();
            IsOn = isOn;
        }

        /// <summary>The phone's Bluetooth switch, which is the adapter's.</summary>
        public virtual bool IsOn { get => adapter.IsOn; set => adapter.IsOn = value; }
        public IAdapter Adapter => adapter;
    }

    /// <summary>
    /// Scans for <see cref="DevicesInRange"/>, keeps the discovered and connected lists, and raises
    /// its events on the thread pool (as the phone's Bluetooth threads do), never on the caller's thread.
    /// </summary>
    public class StandInAdapter : IAdapter
    {
        readonly object gate = new object();
        readonly List<IDevice> discovered = new List<IDevice>();
        readonly List<IDevice> connected = new List<IDevice>();
        CancellationTokenSource scan;
        Func<IDevice, bool> scanFilter;
        bool scanAllowsDuplicates;

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler ScanTimeoutElapsed;

        public bool IsScanning { get { lock (gate) return scan != null; } }
        public int ScanTimeout { get; set; } = 10000;
        public ScanMode ScanMode { get; set; }
        public IReadOnlyList<IDevice> DiscoveredDevices { get { lock (gate) return discovered.ToArray(); } }
        public IReadOnlyList<IDevice> ConnectedDevices { get { lock (gate) return connected.ToArray(); } }

        /// <summary>The devices within reach of the phone.</summary>
        public IList<IDevice> InRange { get; } = new List<IDevice>();

        bool isOn = true;
        /// <summary>Whether the phone's Bluetooth is on. Switched off, every link drops; until it is on again a scan
        /// hears nothing and a connect fails. Switched on, a running scan hears the devices in range.</summary>
        public bool IsOn
        {
            get => isOn;
            set
            {
                isOn = value;
                if (!value) foreach (var device in ConnectedDevices) LoseConnectionAsync(device).Wait();
                else foreach (var device in InRange.ToArray()) Task.Run(() => Advertise(device));
            }
        }

        /// <summary>The devices advertising within reach, restricted to those advertising one of
        /// <paramref name="serviceUuids"/> when it is given.</summary>
        protected virtual IEnumerable<IDevice> DevicesInRange(Guid[] serviceUuids)
            => InRange.ToArray().Where(d => IsOn && (serviceUuids == null || serviceUuids.Length == 0 || serviceUuids.Any(s => (d as StandInDevice)?.Advertises(s) == true)));

        /// <summary>Runs a scan: reports each device in range, then ends after <see cref="ScanTimeout"/>
        /// ms (raising ScanTimeoutElapsed) or when cancelled or stopped. Returns when the scan ends.</summary>
        public virtual async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            CancellationTokenSource cts;
            lock (gate)
            {
                if (scan != null) return;
                cts = scan = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                scanFilter = deviceFilter;
                scanAllowsDuplicates = allowDuplicatesKey;
                discovered.Clear();
            }
            try
            {
                await Task.Run(() => { foreach (var device in DevicesInRange(serviceUuids)) Advertise(device); }).ConfigureAwait(false);
                await Task.Delay(ScanTimeout, cts.Token).ConfigureAwait(false);
                if (EndScan(cts)) ScanTimeoutElapsed?.Invoke(this, EventArgs.Empty);
            }
            catch (OperationCanceledException) { }
            finally
            {
                EndScan(cts);
                cts.Dispose();
            }
        }

        public virtual Task StopScanningForDevicesAsync()
        {
            CancellationTokenSource cts;
            lock (gate) { cts = scan; scan = null; }
            try { cts?.Cancel(); } catch (ObjectDisposedException) { }
            return Task.CompletedTask;
        }

        bool EndScan(CancellationTokenSource cts)
        {
            lock (gate)
            {
                if (scan != cts) return false;
                scan = null;
                return true;
            }
        }

        /// <summary>Reports an advertisement heard during a scan (also for devices that appear later):
        /// adds the device to DiscoveredDevices and raises DeviceDiscovered, unless no scan runs, the
        /// scan's filter rejects it, or it was already reported and duplicates are not asked for.</summary>
        protected void Advertise(IDevice device)
        {
            lock (gate)
            {
                if (scan == null || (scanFilter != null && !scanFilter(device))) return;
                bool known = discovered.Any(d => d.Id == device.Id);
                if (known && !scanAllowsDuplicates) return;
                if (!known) discovered.Add(device);
            }
            DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
        }

        /// <summary>Connects, adds the device to ConnectedDevices and raises DeviceConnected before completing.</summary>
        public virtual async Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            cancellationToken.ThrowIfCancellationRequested();
            await ConnectNativeAsync(device, connectParameters, cancellationToken).ConfigureAwait(false);
            lock (gate) { if (!connected.Contains(device)) connected.Add(device); }
            await Task.Run(() => DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = device })).ConfigureAwait(false);
        }

        /// <summary>Makes the link; throws DeviceConnectionException when it cannot.</summary>
        protected virtual Task ConnectNativeAsync(IDevice device, ConnectParameters connectParameters, CancellationToken cancellationToken)
        {
            if (!(device is StandInDevice standIn) || !IsOn) throw new DeviceConnectionException($"Cannot connect to {device.Name} ({device.Id}).");
            standIn.State = DeviceState.Connected;
            return Task.CompletedTask;
        }

        public virtual async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            var device = ConnectedDevices.Concat(DiscoveredDevices).Concat(DevicesInRange(null)).FirstOrDefault(d => d.Id == deviceGuid)
                ?? throw new DeviceConnectionException($"Device {deviceGuid} is not in range.");
            await ConnectToDeviceAsync(device, connectParameters, cancellationToken).ConfigureAwait(false);
            return device;
        }

        /// <summary>Drops the link; raises DeviceDisconnected if the device was connected.</summary>
        public virtual async Task DisconnectDeviceAsync(IDevice device)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            bool wasConnected;
            lock (gate) wasConnected = connected.Remove(device);
            if (device is StandInDevice standIn) standIn.State = DeviceState.Disconnected;
            if (wasConnected)
                await Task.Run(() => DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = device })).ConfigureAwait(false);
        }

        /// <summary>A device comes within reach (back in range, switched on): a running scan hears it at once.</summary>
        public void ComeIntoRange(IDevice device)
        {
            if (!InRange.Contains(device)) InRange.Add(device);
            Task.Run(() => Advertise(device));
        }

        /// <summary>The link drops without the app asking (device out of range, switched off): raises DeviceConnectionLost.</summary>
        public Task LoseConnectionAsync(IDevice device)
        {
            lock (gate) connected.Remove(device);
            if (device is StandInDevice standIn) standIn.State = DeviceState.Disconnected;
            return Task.Run(() => DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs { Device = device }));
        }

        public virtual IReadOnlyList<IDevice> GetSystemConnectedOrPairedDevices(Guid[] services = null) => ConnectedDevices;
    }

    public class StandInDevice : IDevice
    {
        public StandInDevice(Guid id, string name, IEnumerable<AdvertisementRecord> advertisementRecords = null)
        {
            Id = id;
            Name = name;
            AdvertisementRecords = (advertisementRecords ?? Enumerable.Empty<AdvertisementRecord>()).ToList();
        }

        public Guid Id { get; }
        public string Name { get; set; }
        public DeviceState State { get; set; }
        public IList<AdvertisementRecord> AdvertisementRecords { get; }
        public IList<IService> Services { get; } = new List<IService>();

        public virtual Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default)
            => Task.FromResult(Services.FirstOrDefault(s => s.Id == id));

        public virtual Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default)
            => Task.FromResult<IReadOnlyList<IService>>(Services.ToArray());

        /// <summary>Grants what is asked.</summary>
        public virtual Task<int> RequestMtuAsync(int requestValue) => Task.FromResult(requestValue);

        /// <summary>A 128-bit UUID as an advertising record carries it for the app: in the order it is written.</summary>
        public static byte[] UuidRecord(Guid id)
        {
            var b = id.ToByteArray();
            Array.Reverse(b, 0, 4);
            Array.Reverse(b, 4, 2);
            Array.Reverse(b, 6, 2);
            return b;
        }

        /// <summary>Whether a 128-bit UUID record advertises <paramref name="service"/>.</summary>
        public bool Advertises(Guid service) => AdvertisementRecords.Any(r =>
            (r.Type == AdvertisementRecordType.UuidsComplete128Bit || r.Type == AdvertisementRecordType.UuidsIncomplete128Bit)
            && Enumerable.Range(0, r.Data.Length / 16).Any(i => r.Data.Skip(16 * i).Take(16).SequenceEqual(UuidRecord(service))));

        /// <summary>The bytes last written to the characteristic <paramref name="characteristicId"/>, or null.</summary>
        public byte[] Received(Guid characteristicId) => Services.OfType<StandInService>().SelectMany(s => s.Characteristics)
            .OfType<StandInCharacteristic>().FirstOrDefault(c => c.Id == characteristicId)?.Received;

        public override string ToString() => Name ?? Id.ToString();

        /// <summary>The file that keeps the device's state between runs, as the hardware keeps what it was told (null: none).</summary>
        public string StateFile { get; private set; }

        /// <summary>The device's state by name, as Save keeps it (SavedState) and Restore takes it back.</summary>
        protected virtual Dictionary<string, byte[]> SavedState() => new Dictionary<string, byte[]>();
        protected virtual void Restore(Dictionary<string, byte[]> state) { }

        /// <summary>Keeps the device's state in <paramref name="file"/> from now on, after taking back what it holds.</summary>
        public void KeepIn(string file)
        {
            StateFile = file;
            if (!File.Exists(file)) return;
            var state = new Dictionary<string, byte[]>();
            using (var r = new BinaryReader(File.OpenRead(file)))
                for (int n = r.ReadInt32(); n > 0; n--) state[r.ReadString()] = r.ReadBytes(r.ReadInt32());
            Restore(state);
        }

        /// <summary>Writes the device's state to its StateFile, if it has one.</summary>
        public void Save()
        {
            if (StateFile == null) return;
            lock (this)
                using (var w = new BinaryWriter(File.Create(StateFile)))
                {
                    var state = SavedState();
                    w.Write(state.Count);
                    foreach (var entry in state) { w.Write(entry.Key); w.Write(entry.Value.Length); w.Write(entry.Value); }
                }
        }
    }

    public class StandInService : IService
    {
        public StandInService(Guid id, IDevice device)
        {
            Id = id;
            Device = device;
        }

        public Guid Id { get; }
        public IDevice Device { get; }
        public IList<ICharacteristic> Characteristics { get; } = new List<ICharacteristic>();

        public virtual Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync()
            => Task.FromResult<IReadOnlyList<ICharacteristic>>(Characteristics.ToArray());

        public virtual Task<ICharacteristic> GetCharacteristicAsync(Guid id)
            => Task.FromResult(Characteristics.FirstOrDefault(c => c.Id == id));
    }

    public class StandInCharacteristic : ICharacteristic
    {
        byte[] value = new byte[0];

        public StandInCharacteristic(Guid id, IService service)
        {
            Id = id;
            Service = service;
        }

        public Guid Id { get; }
        public IService Service { get; }
        /// <summary>The last bytes written, read or notified.</summary>
        public byte[] Value { get => value; protected internal set => this.value = value ?? new byte[0]; }
        /// <summary>The last bytes written, or null.</summary>
        public byte[] Received { get; private set; }
        public string StringValue => Encoding.UTF8.GetString(Value);
        public bool IsUpdating { get; private set; }
        public IList<StandInDescriptor> Descriptors { get; } = new List<StandInDescriptor>();

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public virtual Task<byte[]> ReadAsync(CancellationToken cancellationToken = default) => Task.FromResult(Value);

        public virtual Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            Value = Received = data;
            return Task.FromResult(true);
        }

        /// <summary>Called after one of its descriptors was written.</summary>
        protected internal virtual void DescriptorWritten(StandInDescriptor descriptor) { }

        public virtual Task StartUpdatesAsync()
        {
            IsUpdating = true;
            return Task.CompletedTask;
        }

        public virtual Task StopUpdatesAsync()
        {
            IsUpdating = false;
            return Task.CompletedTask;
        }

        public virtual Task<IDescriptor> GetDescriptorAsync(Guid id, CancellationToken cancellationToken = default)
            => Task.FromResult<IDescriptor>(Descriptors.FirstOrDefault(d => d.Id == id));

        /// <summary>Sends a notification: if updates are started, sets Value and raises ValueUpdated on
        /// the thread pool, and returns true; otherwise returns false and nothing is sent.</summary>
        public async Task<bool> NotifyAsync(byte[] data)
        {
            if (!IsUpdating) return false;
            Value = data;
            await Task.Run(() => ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this))).ConfigureAwait(false);
            return true;
        }
    }

    public class StandInDescriptor : IDescriptor
    {
        byte[] value = new byte[0];

        public StandInDescriptor(Guid id, ICharacteristic characteristic)
        {
            Id = id;
            Characteristic = characteristic;
        }

        public Guid Id { get; }
        public ICharacteristic Characteristic { get; }
        /// <summary>The last bytes written, by the app or by the device it belongs to.</summary>
        public byte[] Value { get => value; protected internal set => this.value = value ?? new byte[0]; }

        public virtual Task<byte[]> ReadAsync(CancellationToken cancellationToken = default) => Task.FromResult(Value);

        public virtual Task WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            Value = data;
            (Characteristic as StandInCharacteristic)?.DescriptorWritten(this);
            return Task.CompletedTask;
        }
    }
}
