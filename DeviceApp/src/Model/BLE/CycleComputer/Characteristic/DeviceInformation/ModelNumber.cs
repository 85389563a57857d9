/*
 * Reads the model number string from a device-information characteristic and logs the device name
 * and id before reading. CharacteristicBase provides the device, the characteristic and the read.
 */
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.DeviceInformation
{
    /// <summary>
    /// デバイス情報 - モデル番号
    /// </summary>
    /// <remarks>
    /// Model_Number_(32)_UUID
    /// </remarks>
    internal class ModelNumber : CharacteristicBase
    {
        public ModelNumber(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// デバイス情報 モデル番号読込
        /// </summary>
        /// <returns>デバイス情報 モデル番号</returns>
        public async Task<string> ReadModelNumberAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            await ReadCharacteristicAsync();
            // The string comes from Characteristic.StringValue after the read completes, not from
            // the bytes ReadCharacteristicAsync returns.
            return Characteristic.StringValue;
        }
    }
}
