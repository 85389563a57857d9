/*
 * Reads and writes one byte of seven on/off channel flags on a cycle computer BLE characteristic,
 * mapping each bit to a BLEChannelSettingTable property. ReadBLEChannelSettingAsync turns the
 * first byte of the reply into a BitArray and picks bits 0 to 6 by the index fields.
 * WriteBLEChannelSettingAsync fills a fresh BitArray at the same indices and sends it back, so
 * both directions share one bit layout. Bit 7 is never read and is left false when writing.
 */
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider.Table;
using Plugin.BLE.Abstractions.Contracts;

using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    class BLEChannelSetting : CharacteristicBase
    {
        /// <summary>
        /// Bit positions within the first byte, counted from the least significant bit, as BitArray
        /// does for a byte array. Read and write must use the same indices.
        /// </summary>
        static readonly int IsEnableBLESensorIdx = 0;
        static readonly int IsEnableBLEResenderIdx = 1;
        static readonly int IsEnableLivePartner1Idx = 2;
        static readonly int IsEnableLivePartner2Idx = 3;
        static readonly int IsEnableLivePartner3Idx = 4;
        static readonly int IsEnableANCSNotificationIdx = 5;
        static readonly int IsEnableControlAppIdx = 6;

        public BLEChannelSetting(ICharacteristic characteristic) : base(characteristic)
        {
        }

        public async Task<BLEChannelSettingTable> ReadBLEChannelSettingAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            var bytes = await ReadCharacteristicAsync(TaskPriority.Middle);
            // When IsEmptyArray reports the reply as empty, the method returns null instead of a
            // table, which keeps a failed read apart from a device with every channel off.
            if (IsEmptyArray(bytes))
            {
                return null;
            }

            // Only the first WidthOf1Byte bytes are turned into bits, and any later bytes are
            // ignored. Example: a first byte of 0x05 sets IsEnableBLESensor (bit 0) and
            // IsEnableLivePartner1 (bit 2) and clears the rest.
            var bitArray = new BitArray(bytes.Take(WidthOf1Byte).ToArray());
            return new BLEChannelSettingTable
            {
                IsEnableBLESensor = bitArray[IsEnableBLESensorIdx],
                IsEnableBLEResender = bitArray[IsEnableBLEResenderIdx],
                IsEnableLivePartner1 = bitArray[IsEnableLivePartner1Idx],
                IsEnableLivePartner2 = bitArray[IsEnableLivePartner2Idx],
                IsEnableLivePartner3 = bitArray[IsEnableLivePartner3Idx],
                IsEnableANCSNotification = bitArray[IsEnableANCSNotificationIdx],
                IsEnableControlApp = bitArray[IsEnableControlAppIdx]
            };
        }

        public async Task<bool> WriteBLEChannelSettingAsync(BLEChannelSettingTable bleChannelSettingTable)
        {
            // Starts from an all-false BitArray sized BitsOfByte * WidthOf1Byte, so unset
            // positions go out as zero. The whole table is written each time, not only the flags
            // that changed.
            var bitArray = new BitArray(BitsOfByte * WidthOf1Byte)
            {
                [IsEnableBLESensorIdx] = bleChannelSettingTable.IsEnableBLESensor,
                [IsEnableBLEResenderIdx] = bleChannelSettingTable.IsEnableBLEResender,
                [IsEnableLivePartner1Idx] = bleChannelSettingTable.IsEnableLivePartner1,
                [IsEnableLivePartner2Idx] = bleChannelSettingTable.IsEnableLivePartner2,
                [IsEnableLivePartner3Idx] = bleChannelSettingTable.IsEnableLivePartner3,
                [IsEnableANCSNotificationIdx] = bleChannelSettingTable.IsEnableANCSNotification,
                [IsEnableControlAppIdx] = bleChannelSettingTable.IsEnableControlApp
            };

            Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");
            return await WriteCharacteristicAsync(ConvertToByteArray(bitArray), TaskPriority.Middle);
        }
    }
}
