/*
 * Reads the software revision string from a device-information characteristic and logs the device
 * name and id before the read. The class adds only this read to CharacteristicBase, which holds
 * the device and the characteristic.
 */
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.DeviceInformation
{
    /// <summary>
    /// デバイス情報 - ソフトウェアリビジョン
    /// </summary>
    /// <remarks>
    /// Software_Revision_(34)_UUID
    /// </remarks>
    internal class SoftwareRevision : CharacteristicBase
    {
        public SoftwareRevision(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// デバイス情報 ソフトウェアリビジョン読込
        /// </summary>
        /// <returns>デバイス情報 ソフトウェアリビジョン</returns>
        public async Task<string> ReadSoftwareRevisionAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            await ReadCharacteristicAsync();
            // The await must finish before StringValue is taken, so the returned string reflects
            // this read.
            return Characteristic.StringValue;
        }
    }
}
