/*
 * Reads and writes a device characteristic that holds a last-update timestamp and seven 16-bit
 * values, and maps it to and from an MMPTable. Reading decodes fixed byte offsets. Writing
 * serializes the same fields in the same order so the payload lines up with those offsets, sends
 * it inside UsingSemaphore and turns the outcome into an ERROR_CODE. Both directions use
 * BitConverter, so multi-byte fields are in host byte order.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    using System.Collections.Generic;
    using CacheDataProvider.Table;

    /// <summary>
    /// APIs for MMP.
    /// </summary>
    /// <remarks>Format : [8 bytes for Unix time] [2 bytes for value] * 7</remarks>
    internal class MMP : SerializedCharacteristicBase
    {
        #region -- Constant --
        /// <summary>
        /// The offsets describe one packed 22-byte record: an 8-byte Int64 at 0, then seven UInt16
        /// values at 8, 10, 12 and so on up to 20, each 2 bytes after the previous one. A new field
        /// must be placed at the same position in both ReadMMPAsync and WriteMMPAsync.
        /// </summary>
        private static readonly int LastUpdateDateIdx = 0;
        private static readonly int MMPTenSecIdx = 8;
        private static readonly int MMPThirtySecIdx = 10;
        private static readonly int MMPOneMinIdx = 12;
        private static readonly int MMPThreeMinIdx = 14;
        private static readonly int MMPFiveMinIdx = 16;
        private static readonly int MMPTenMinIdx = 18;
        private static readonly int MMPTwentyMinIdx = 20;
        #endregion

        #region -- Constructor --
        /// <summary>
        /// Initializes a new instance of the MMP class.
        /// </summary>
        /// <param name="characteristic">characteristic</param>
        public MMP(ICharacteristic characteristic) : base(characteristic)
        {
        }
        #endregion

        #region -- Public methods --
        /// <summary>
        /// read MMP informations.
        /// </summary>
        /// <returns>MMP table</returns>
        public async Task<MMPTable> ReadMMPAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {this.GetType().Name}.");
            var resultVs = await this.ReadCharacteristicAsync();
            // An empty read returns null rather than a table, so callers must handle null. A
            // non-empty payload shorter than 22 bytes makes BitConverter throw an
            // ArgumentException.
            if (IsEmptyArray(resultVs)) return null;

            return new MMPTable()
            {
                LastUpdateDate = BitConverter.ToInt64(resultVs, LastUpdateDateIdx),
                MMPTenSec = BitConverter.ToUInt16(resultVs, MMPTenSecIdx),
                MMPThirtySec = BitConverter.ToUInt16(resultVs, MMPThirtySecIdx),
                MMPOneMin = BitConverter.ToUInt16(resultVs, MMPOneMinIdx),
                MMPThreeMin = BitConverter.ToUInt16(resultVs, MMPThreeMinIdx),
                MMPFiveMin = BitConverter.ToUInt16(resultVs, MMPFiveMinIdx),
                MMPTenMin = BitConverter.ToUInt16(resultVs, MMPTenMinIdx),
                MMPTwentyMin = BitConverter.ToUInt16(resultVs, MMPTwentyMinIdx),
            };
        }

        /// <summary>
        /// write MMP informations.
        /// </summary>
        /// <param name="mmpTable">MMP value</param>
        /// <returns>success or not</returns>
        public async Task<ERROR_CODE> WriteMMPAsync(MMPTable mmpTable)
        {
            return await this.UsingSemaphore(async () =>
            {
                var write = new List<byte>();
                // The append order defines the wire offsets. After the 8-byte date, MMPTenSec
                // lands at 8, MMPThirtySec at 10, and so on until MMPTwentyMin at 20, which
                // matches the read constants.
                write.AddRange(BitConverter.GetBytes(mmpTable.LastUpdateDate));
                // Each value is narrowed to UInt16 so it takes exactly 2 bytes. Only values from 0
                // to 65535 round-trip through ReadMMPAsync.
                write.AddRange(BitConverter.GetBytes((UInt16)mmpTable.MMPTenSec));
                write.AddRange(BitConverter.GetBytes((UInt16)mmpTable.MMPThirtySec));
                write.AddRange(BitConverter.GetBytes((UInt16)mmpTable.MMPOneMin));
                write.AddRange(BitConverter.GetBytes((UInt16)mmpTable.MMPThreeMin));
                write.AddRange(BitConverter.GetBytes((UInt16)mmpTable.MMPFiveMin));
                write.AddRange(BitConverter.GetBytes((UInt16)mmpTable.MMPTenMin));
                write.AddRange(BitConverter.GetBytes((UInt16)mmpTable.MMPTwentyMin));

                Logger.D($"[{Device.Name}:{Device.Id}] Write {this.GetType().Name}.");
                // A failed transport write maps to FAILED_COMMUNICATION. Otherwise the result
                // comes from GetErrorCode, which is called after the write completes.
                if (await this.WriteCharacteristicAsync(write.ToArray()))
                    return await this.GetErrorCode();
                else
                    return ERROR_CODE.FAILED_COMMUNICATION;
            });
        }
        #endregion
    }
}
