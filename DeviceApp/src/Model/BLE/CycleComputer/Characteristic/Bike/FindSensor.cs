using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using DeviceApp.Model.CycleComputer;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ICharacteristic = Plugin.BLE.Abstractions.Contracts.ICharacteristic;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    using Common = global::DeviceApp.Common;

    /// <summary>
    /// Turns notifications from the sensor-search characteristic into SensorDiscovered events.
    /// </summary>
    internal class FindSensor : CharacteristicBase, IDisposable
    {
        public event EventHandler<SensorDiscoveredEventArgs> SensorDiscovered;

        public FindSensor(ICharacteristic characteristic) : base(characteristic) { }

        public async Task<bool> StartSearchingSensorAsync()
        {
            // The flag is per instance: a search already started through this instance makes
            // Start do nothing and return true.
            if (!IsStartSearch)
            {
                // The handler is attached before notifications start so the first one is not lost.
                this.Characteristic.ValueUpdated += this.SensorDiscoveredEvent;
                Common.Logger.D($"[{Device.Name}:{Device.Id}] Start notify {GetType().Name}.");
                await StartUpdatesAsync();
                IsStartSearch = true;
            }
            return IsStartSearch;
        }

        public async Task<bool> StopSearchingSensorAsync()
        {
            if (IsStartSearch)
            {
                Common.Logger.D($"[{Device.Name}:{Device.Id}] Stop notify {GetType().Name}.");
                await StopUpdatesAsync();
                IsStartSearch = false;
                // The handler is detached only after updates have stopped.
                this.Characteristic.ValueUpdated -= this.SensorDiscoveredEvent;
            }
            return !IsStartSearch;
        }

        /// <summary> Sensor Discovery event </summary>
        private void SensorDiscoveredEvent(object sender, CharacteristicUpdatedEventArgs e)
        {
            byte[] hex = e.Characteristic.Value;

            // Bit 0 of the first byte selects BLE (set) or ANT (clear).
            BitArray deviceIdType = new BitArray(hex.Take(WidthOf1Byte).ToArray());
            int deviceType = deviceIdType[DeviceTypeIdx] ? (byte)DEVICE_TYPE.BLE : (byte)DEVICE_TYPE.ANT;
            SENSOR_TYPE sensorType = EnumUtility.FindFirstOrDefault<SENSOR_TYPE>(hex[SensorTypeIdx]);
            if (deviceType == (byte)DEVICE_TYPE.BLE)
            {
                // A BLE sensor ID is the 6 bytes from offset 2, shown as colon-separated hex such
                // as "01:02:03:04:05:06"; the name is the UTF-8 text from byte 8 to the end.
                string deviceID = BitConverter.ToString(hex, DeviceIDIdx, WidthOf6Byte).Replace("-", ":");
                string deviceName = Encoding.UTF8.GetString(hex, SensorNameIdx, hex.Length - SensorNameIdx);
                Common.Logger.D($"Discovered {DEVICE_TYPE.BLE} Sensor(Type:{sensorType})");
                this.SensorDiscovered?.Invoke(this, new SensorDiscoveredEventArgs(Device.Id.ToString(), sensorType, deviceID, deviceName));
            }
            else
            {
                // An ANT sensor ID is the two bytes at offset 2, read with the platform byte order.
                var deviceID = BitConverter.ToUInt16(hex, DeviceIDIdx);
                Common.Logger.D($"Discovered {DEVICE_TYPE.ANT} Sensor(Type:{sensorType})");
                this.SensorDiscovered?.Invoke(this, new SensorDiscoveredEventArgs(Device.Id.ToString(), sensorType, (int)deviceID));
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Dispose only detaches the handler; it does not stop notifications or reset the
        /// flag.
        /// </summary>
        public void Dispose() => this.Characteristic.ValueUpdated -= this.SensorDiscoveredEvent;

        #endregion IDisposable Support

        #region Private Members

        private static readonly int DeviceTypeIdx = 0;
        private static readonly int SensorTypeIdx = 1;
        private static readonly int DeviceIDIdx = 2;
        private static readonly int SensorNameIdx = 8;

        /// <summary> Indicate whether a search has started </summary>
        private bool IsStartSearch = false;

        #endregion Private Members
    }
}
