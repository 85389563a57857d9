/*
 * Reads and writes clock and time-zone settings on a device characteristic. The payload is one
 * flag byte (date type in bits 0 and 1, 24-hour flag in bit 2, auto time zone in bits 3 and 4),
 * then an 8-byte Unix timestamp, then the time zone as UTF-8 text filling the rest. Reading
 * decodes the flag byte and the text but skips the timestamp. Writing stamps the current UTC time
 * and sends the whole payload inside UsingSemaphore with TaskPriority.Higher.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using CacheDataProvider;
    using CacheDataProvider.Table;

    /// <summary>
    /// APIs for SystemConfig3
    /// </summary>
    /// <remarks>Format : [1 bytes for Date/24Hour/AutoTimeZone.
    /// 8 bytes for Unix time
    /// 0 ~ 28 bytes for Time Zone] ...</remarks>
    internal class SystemConfig3 : SerializedCharacteristicBase
    {
        #region -- Constant --
        /// <summary>
        /// DateTypeIdx is a byte index, whereas TwentyFourHourDisplayIdx is a bit index within that
        /// byte (0x04). CurrentDateTimeIdx and TimeZoneIdx are byte offsets, 1 and 1 + 8 = 9.
        /// </summary>
        private static readonly int DateTypeIdx = 0;
        private static readonly int TwentyFourHourDisplayIdx = 2;
        private static readonly int CurrentDateTimeIdx = 1;
        private static readonly int TimeZoneIdx = 9;
        private static readonly byte DateTypeMask = 0x03;
        private static readonly byte AutoTimeZoneMask = 0x18;
        private static readonly int AutoTimeZoneBitShift = 3;
        #endregion

        #region -- Constructor --
        /// <summary>
        /// Initializes a new instance of the SystemConfig3 class.
        /// </summary>
        /// <param name="characteristic">characteristic</param>
        public SystemConfig3(ICharacteristic characteristic) : base(characteristic)
        {
        }
        #endregion

        #region -- Public methods --
        /// <summary>
        /// read system config 3.
        /// </summary>
        /// <returns>system config 3</returns>
        public async Task<System3Table> ReadSystem3Async()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {this.GetType().Name}.");
            byte[] resultVs = await this.ReadCharacteristicAsync();
            if (IsEmptyArray(resultVs)) return null;

            var bi = new BitArray(resultVs.Take(WidthOf1Byte).ToArray());
            return new System3Table()
            {
                DateType = EnumUtility.FindFirstOrDefault<DATE_TYPE>(resultVs[DateTypeIdx] & DateTypeMask),
                TwentyFourHourClock = bi[TwentyFourHourDisplayIdx] ?
                    TWENTYFOUR_HOUR_CLOCK.TWENTY_FOUR : TWENTYFOUR_HOUR_CLOCK.TWELVE,
                AutoTimeZone = EnumUtility.FindFirstIndexOrDefault<THREE_STATE>((resultVs[0] & AutoTimeZoneMask) >> AutoTimeZoneBitShift),
                TimeZone = Encoding.UTF8.GetString(resultVs, TimeZoneIdx, resultVs.Length - TimeZoneIdx),
            };
        }

        /// <summary>
        /// write system config 3.
        /// </summary>
        /// <param name="system3Table">system config 3</param>
        /// <returns>success or not</returns>
        public async Task<ERROR_CODE> WriteSystem3Async(System3Table system3Table)
        {
            return await this.UsingSemaphore(async () =>
            {
                var write = new List<byte>();
                var bi = new BitArray(BitsOfByte * WidthOf1Byte, false);
                if (system3Table.TwentyFourHourClock == TWENTYFOUR_HOUR_CLOCK.TWENTY_FOUR)
                    bi[TwentyFourHourDisplayIdx] = true;
                byte[] setting = ConvertToByteArray(bi);

                // The date type index is OR'd into bits 0 and 1 unshifted, and the auto time-zone
                // index is shifted into bits 3 and 4. Both sit beside the 24-hour flag already set
                // at bit 2.
                setting[0] |= (byte)EnumUtility.IndexOf<DATE_TYPE>(system3Table.DateType);
                setting[0] |=
                    (byte)(EnumUtility.IndexOf<THREE_STATE>(system3Table.AutoTimeZone) <<
                    AutoTimeZoneBitShift);

                write.AddRange(setting);
                write.AddRange(Encoding.UTF8.GetBytes(system3Table.TimeZone));

                Logger.D($"[{Device.Name}:{Device.Id}] Write {this.GetType().Name}.");
                // The timestamp is inserted at offset 1 after the time-zone text has been
                // appended. With a one-byte setting block it lands between the flags and the text,
                // leaving the text at offset 9 where the read expects it. The value is
                // milliseconds since the Unix epoch, taken at send time rather than from the
                // table.
                write.InsertRange(CurrentDateTimeIdx,
                    BitConverter.GetBytes(new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds()));

                // A failed transport write gives FAILED_COMMUNICATION. Otherwise GetErrorCode
                // decides the result.
                if (await this.WriteCharacteristicAsync(write.ToArray(), TaskPriority.Higher))
                    return await this.GetErrorCode();
                else
                    return ERROR_CODE.FAILED_COMMUNICATION;
            });
        }
        #endregion
    }
}
