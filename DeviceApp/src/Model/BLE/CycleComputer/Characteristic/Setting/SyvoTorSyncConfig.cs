/*
 * Reads and writes three sync flags as the low bits of one byte. ReadSyvoTorSyncConfigAsync
 * returns null on an empty reply and otherwise maps bits 0-2 of the first byte to the table.
 * WriteSyvoTorSyncConfigAsync runs inside UsingSemaphore and, after a successful write, returns
 * the code from GetErrorCode. The caller therefore gets a device-side result rather than only
 * whether the write went out.
 */
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider.Table;
using Plugin.BLE.Abstractions.Contracts;

using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    class SyvoTorSyncConfig : SerializedCharacteristicBase
    {
        static readonly int AutoUploadIdx = 0;
        static readonly int TrainingMenuSyncIdx = 1;
        static readonly int ParameterSyncIdx = 2;

        public SyvoTorSyncConfig(ICharacteristic characteristic) : base(characteristic)
        {
        }

        public async Task<SyvoTorSyncConfigTable> ReadSyvoTorSyncConfigAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            var bytes = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(bytes))
            {
                return null;
            }

            // Example: a first byte of 0x06 gives TrainingMenuSync and ParameterSync true and
            // AutoUpload false.
            var bitArray = new BitArray(bytes.Take(WidthOf1Byte).ToArray());
            return new SyvoTorSyncConfigTable
            {
                AutoUpload = bitArray[AutoUploadIdx],
                TrainingMenuSync = bitArray[TrainingMenuSyncIdx],
                ParameterSync = bitArray[ParameterSyncIdx]
            };
        }

        public async Task<ERROR_CODE> WriteSyvoTorSyncConfigAsync(SyvoTorSyncConfigTable syvoTorSyncConfigTable)
        {
            // The write and the GetErrorCode call that follows it share one UsingSemaphore body,
            // so they run back to back within it.
            return await UsingSemaphore(async () =>
            {
                // Bits 3-7 are left false in the BitArray and go out as zero.
                var bitArray = new BitArray(BitsOfByte * WidthOf1Byte)
                {
                    [AutoUploadIdx] = syvoTorSyncConfigTable.AutoUpload,
                    [TrainingMenuSyncIdx] = syvoTorSyncConfigTable.TrainingMenuSync,
                    [ParameterSyncIdx] = syvoTorSyncConfigTable.ParameterSync
                };

                Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");
                if (await WriteCharacteristicAsync(ConvertToByteArray(bitArray), TaskPriority.Middle))
                {
                    return await GetErrorCode();
                }
                // A failed write returns FAILED_COMMUNICATION without calling GetErrorCode.
                return ERROR_CODE.FAILED_COMMUNICATION;
            });
        }
    }
}
