using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    /// <summary>
    /// AGPS TransferDateTime
    /// </summary>
    /// <remarks>
    /// return value(Hex):
    ///     
    ///     8byte :result[0] -> transfer date time (unix time in milliseconds)
    /// </remarks>
    internal class AGPSTransferDateTime : CharacteristicBase
    {
        public AGPSTransferDateTime(ICharacteristic characteristic)
            : base(characteristic)
        { }

        public async Task<DateTime> ReadAGPSTransferDateTimeAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");

            byte[] bytes = await ReadCharacteristicAsync(TaskPriority.Middle);
            // An empty read returns the "no transfer time" value.
            if (IsEmptyArray(bytes))
            {
                return new DateTime(0);
            }
            // Needs at least 8 bytes, read in the platform's byte order; the result's Kind is
            // Unspecified, holding the UTC clock time. Example: 1000 becomes one second past
            // 1970-01-01 00:00.
            return DateTimeOffset.FromUnixTimeMilliseconds(BitConverter.ToInt64(bytes, 0)).DateTime;
        }
    }
}
