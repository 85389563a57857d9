using DeviceApp.Common;
using CacheDataProvider;
using CacheDataProvider.Table;
using Plugin.BLE.Abstractions.Contracts;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    /// <summary>
    /// Average
    /// </summary>
    /// <remarks>
    /// return value(Hex):
    ///     
    ///     1byte :result[0] -> per each bit information (1byte = 8bit)
    ///     0th bit : average power
    ///     1th bit : average cadence
    ///     2th bit : average speed
    ///     each bit : 0 is during ride, 1 is entire ride
    /// 
    /// </remarks>
    internal class Average : SerializedCharacteristicBase
    {
        #region internal property
        static readonly int AveragePowerIdx = 0;
        static readonly int AverageCadenceIdx = 1;
        static readonly int AverageSpeedIdx = 2;
        #endregion

        public Average(ICharacteristic characteristic)
            : base(characteristic)
        { }

        public async Task<AverageTable> ReadAverageAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");

            // Unlike the write, this read does not take the semaphore.
            byte[] bytes = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (CharacteristicBase.IsEmptyArray(bytes))
                return null;

            // Bits
            BitArray bits = new BitArray(
                bytes.Take(CharacteristicBase.WidthOf1Byte).ToArray());

            // A set bit means WITH_ZERO_VALUE, a clear bit WITHOUT_ZERO_VALUE; bits above 2 are ignored.
            return new AverageTable()
            {
                AveragePower =
                    bits[AveragePowerIdx] ? AVERAGE_TYPE.WITH_ZERO_VALUE : AVERAGE_TYPE.WITHOUT_ZERO_VALUE,
                AverageCadence =
                    bits[AverageCadenceIdx] ? AVERAGE_TYPE.WITH_ZERO_VALUE : AVERAGE_TYPE.WITHOUT_ZERO_VALUE,
                AverageSpeed =
                    bits[AverageSpeedIdx] ? AVERAGE_TYPE.WITH_ZERO_VALUE : AVERAGE_TYPE.WITHOUT_ZERO_VALUE
            };
        }

        public async Task<ERROR_CODE> WriteAverageAsync(AverageTable averageTable)
        {
            return await UsingSemaphore(async () =>
            {
                // Starts with all bits false, so any value other than WITH_ZERO_VALUE is sent as
                // WITHOUT_ZERO_VALUE and unused bits are sent as zero.
                BitArray bits = new BitArray(
                    CharacteristicBase.BitsOfByte * CharacteristicBase.WidthOf1Byte,
                    false);

                if (averageTable.AveragePower == AVERAGE_TYPE.WITH_ZERO_VALUE)
                    bits[AveragePowerIdx] = true;
                if (averageTable.AverageCadence == AVERAGE_TYPE.WITH_ZERO_VALUE)
                    bits[AverageCadenceIdx] = true;
                if (averageTable.AverageSpeed == AVERAGE_TYPE.WITH_ZERO_VALUE)
                    bits[AverageSpeedIdx] = true;

                Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");

                // Example: power and speed set to WITH_ZERO_VALUE give bits 0 and 2, sent as 0x05 if
                // ConvertToByteArray packs bits in BitArray order.
                if (await WriteCharacteristicAsync(
                        CharacteristicBase.ConvertToByteArray(bits),
                        TaskPriority.Middle))
                    return await GetErrorCode();
                else
                    return ERROR_CODE.FAILED_COMMUNICATION;
            });
        }
    }
}
