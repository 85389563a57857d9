/*
 * Reads the hardware revision string from a device-information characteristic over BLE and logs
 * the device name and id before the read. The class adds only this one read on top of
 * CharacteristicBase, which supplies the device, the characteristic and the read call.
 */
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.DeviceInformation
{
    /// <summary>
    /// デバイス情報 - ハードウェアリビジョン
    /// </summary>
    /// <remarks>
    /// Hardware_Revision_(33)_UUID
    /// </remarks>
    internal class HardwareRevision : CharacteristicBase
    {
        public HardwareRevision(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// デバイス情報 ハードウェアリビジョン読込
        /// </summary>
        /// <returns>デバイス情報 ハードウェアリビジョン</returns>
        public async Task<string> ReadHardwareRevisionAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            await ReadCharacteristicAsync();
            // The bytes returned by ReadCharacteristicAsync are not used here; the string is taken
            // from the characteristic's StringValue once the read has finished.
            return Characteristic.StringValue;
        }
    }
}
