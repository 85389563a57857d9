/*
 * Reads the characteristic and decodes its whole value as UTF-8 text, giving an empty string
 * rather than null when the read is empty.
 */
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Text;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    class ReSenderBLEDevice : CharacteristicBase
    {
        public ReSenderBLEDevice(ICharacteristic characteristic) : base(characteristic) { }

        public async Task<string> ReadReSenderBLEDeviceAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");

            var value = await ReadCharacteristicAsync();
            if (IsEmptyArray(value))
            {
                return "";
            }
            // There is no length field or terminator, so every byte of the value becomes part of
            // the string.
            return Encoding.UTF8.GetString(value);
        }
    }
}
