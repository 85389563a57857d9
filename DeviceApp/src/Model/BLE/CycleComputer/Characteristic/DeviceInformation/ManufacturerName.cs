/*
 * Reads the manufacturer name string from a device-information characteristic and logs the device
 * name and id first. Everything apart from this single read comes from CharacteristicBase.
 */
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.DeviceInformation
{
    /// <summary>
    /// デバイス情報 - メーカー名
    /// </summary>
    /// <remarks>
    /// Manufacturer_Name_(30)_UUID
    /// </remarks>
    internal class ManufacturerName : CharacteristicBase
    {
        public ManufacturerName(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// デバイス情報 メーカー名読込
        /// </summary>
        /// <returns>デバイス情報 メーカー名</returns>
        public async Task<string> ReadManufacturerNameAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            await ReadCharacteristicAsync();
            // The read's return value is discarded; the result is the characteristic's StringValue
            // after the awaited read.
            return Characteristic.StringValue;
        }
    }
}
