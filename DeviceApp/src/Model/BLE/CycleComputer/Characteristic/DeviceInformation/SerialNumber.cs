/*
 * Reads the serial number string from a device-information characteristic and logs the device name
 * and id beforehand. The read itself and the device context come from CharacteristicBase.
 */
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.DeviceInformation
{
    /// <summary>
    /// デバイス情報 - シリアル番号
    /// </summary>
    /// <remarks>
    /// Serial_Number_(31)_UUID
    /// </remarks>
    internal class SerialNumber : CharacteristicBase
    {
        public SerialNumber(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// デバイス情報 シリアル番号読込
        /// </summary>
        /// <returns>デバイス情報 シリアル番号</returns>
        public async Task<string> ReadSerialNumberAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            await ReadCharacteristicAsync();
            // The value is read first and then returned as the characteristic's StringValue; the
            // bytes from the read call are not used.
            return Characteristic.StringValue;
        }
    }
}
