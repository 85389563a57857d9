/*
 * Reads the characteristic and returns its first two bytes as an unsigned 16-bit number in
 * platform byte order, or -1 when the read comes back empty.
 */
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    class ReSenderANTDevice : CharacteristicBase
    {
        public ReSenderANTDevice(ICharacteristic characteristic) : base(characteristic) {
            
        }

        public async Task<int> ReadReSenderANTDeviceAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");

            var value = await ReadCharacteristicAsync();
            if (IsEmptyArray(value))
            {
                // -1 lies outside the 0–65535 range a decoded ID can take, so it cannot clash with
                // one.
                return -1;
            }
            return BitConverter.ToUInt16(value,0);
        }
    }
}
