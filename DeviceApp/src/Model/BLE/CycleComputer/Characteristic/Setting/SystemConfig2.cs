/*
 * Packs a capture flag, a message-time choice and a label pattern into one setting byte, and
 * unpacks that byte into a System2Table. Bits 0 and 1 hold the message time, bit 2 the capture
 * flag and bits 3 and 4 the label pattern. Enums are written by position through
 * EnumUtility.IndexOf and read back with the matching lookups. The write returns only whether the
 * transport write succeeded.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    using System.Collections;
    using System.Linq;
    using CacheDataProvider;
    using CacheDataProvider.Table;

    /// <summary>
    /// APIs for SystemConfig2
    /// </summary>
    /// <remarks>Format : [1 bytes for Capture, Label Pattern and Message time]</remarks>
    internal class SystemConfig2 : CharacteristicBase
    {
        #region -- Constant --
        /// <summary>
        /// Layout of the first byte: message time is in 0x03, capture is at bit index 2 (0x04), and
        /// the label pattern is in 0x18, shifted right by 3.
        /// </summary>
        private static readonly int CaptureIdx = 2;
        private static readonly byte MessageTimeMask = 0x03;
        private static readonly byte LabelPatternMask = 0x18;
        private static readonly int LabelPatternBitShift = 3;
        #endregion

        #region -- Constructor --
        /// <summary>
        /// Initializes a new instance of the SystemConfig2 class.
        /// </summary>
        /// <param name="characteristic">characteristic</param>
        public SystemConfig2(ICharacteristic characteristic) : base(characteristic)
        {
        }
        #endregion

        #region -- Public methods --
        /// <summary>
        /// read system config 2.
        /// </summary>
        /// <returns>system config 2</returns>
        public async Task<System2Table> ReadSystem2Async()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {this.GetType().Name}.");
            byte[] resultVs = await this.ReadCharacteristicAsync();
            if (IsEmptyArray(resultVs)) return null;

            var bi = new BitArray(resultVs.Take(WidthOf1Byte).ToArray());
            return new System2Table()
            {
                Capture = bi[CaptureIdx],
                MessageTimeEnum = EnumUtility.FindFirstIndexOrDefault<MESSAGE_TIME>(resultVs[0] & MessageTimeMask),
                LabelPattern = EnumUtility.FindFirstOrDefault<LABEL_PATTERN>((resultVs[0] & LabelPatternMask) >> LabelPatternBitShift),
            };
        }

        /// <summary>
        /// write system config 2.
        /// </summary>
        /// <param name="system2Table">system config 2</param>
        /// <returns>success or not</returns>
        public async Task<bool> WriteSystem2Async(System2Table system2Table)
        {
            var bi = new BitArray(BitsOfByte * WidthOf1Byte, false);
            bi[CaptureIdx] = system2Table.Capture;
            byte[] array = ConvertToByteArray(bi);

            // The message time goes into bits 0 and 1 unshifted, so the 0x03 mask recovers only
            // indexes 0 to 3. The label pattern likewise needs an index of 0 to 3 to stay within
            // bits 3 and 4.
            array[0] |= (byte)EnumUtility.IndexOf<MESSAGE_TIME>(system2Table.MessageTimeEnum);
            array[0] |= (byte)(EnumUtility.IndexOf<LABEL_PATTERN>(system2Table.LabelPattern) << LabelPatternBitShift);

            Logger.D($"[{Device.Name}:{Device.Id}] Write {this.GetType().Name}.");
            return await this.WriteCharacteristicAsync(array);
        }
        #endregion
    }
}
