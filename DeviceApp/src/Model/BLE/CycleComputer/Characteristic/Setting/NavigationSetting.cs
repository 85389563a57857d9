/*
 * Converts course-navigation options to and from a single flag byte on a device characteristic.
 * Five booleans occupy bits 0 to 4 and a three-state value occupies bits 5 and 6. Reading unpacks
 * them into a CourseConfigTable, and writing packs the table back into the same positions before
 * sending it inside UsingSemaphore.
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
    /// APIs for CourseNavigationConfig
    /// </summary>
    internal class NavigationSetting : SerializedCharacteristicBase
    {
        #region -- Constant --
        /// <summary>
        /// These are bit positions within the first byte, counted from the least significant bit as
        /// BitArray does when built from bytes. Index 0 is 0x01, 1 is 0x02, 2 is 0x04, 3 is 0x08
        /// and 4 is 0x10.
        /// </summary>
        private static readonly int TurnByTurnIdx = 0;
        private static readonly int CuePointAlertIdx = 1;
        private static readonly int CourseOutAlertIdx = 2;
        private static readonly int AutoCornerScaleIdx = 3;
        private static readonly int NorthUpIdx = 4;
        /// <summary>
        /// The two-bit AutoCuePoint field sits in bits 5 and 6. The mask 0x60 isolates those bits
        /// and the shift moves them down to a value from 0 to 3.
        /// </summary>
        private static readonly int AutoCuePointBitShift = 5;
        private static readonly byte AutoCurPointMask = 0x60;
        #endregion

        #region -- Constructor --
        /// <summary>
        /// Initializes a new instance of the NavigationSetting class.
        /// </summary>
        /// <param name="characteristic">characteristic</param>
        public NavigationSetting(ICharacteristic characteristic) : base(characteristic)
        {
        }
        #endregion

        #region -- Public methods --
        /// <summary>
        /// read CourseConfigTable.
        /// </summary>
        /// <returns>CourseConfigTable</returns>
        public async Task<CourseConfigTable> ReadCourseNaviConfigAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {this.GetType().Name}.");
            byte[] resultVs = await this.ReadCharacteristicAsync();
            if (IsEmptyArray(resultVs)) return null;

            // Only the first byte of the payload carries the flags, and any further bytes are
            // ignored.
            var nSelect = new BitArray(resultVs.Take(WidthOf1Byte).ToArray());
            return new CourseConfigTable()
            {
                Navigation = nSelect[TurnByTurnIdx],
                CueAlert = nSelect[CuePointAlertIdx],
                CourseOutAlert = nSelect[CourseOutAlertIdx],
                AutoCornerScale = nSelect[AutoCornerScaleIdx],
                NorthUp = nSelect[NorthUpIdx],
                AutoCuePoint = EnumUtility.FindFirstOrDefault<THREE_STATE>((resultVs[0] & AutoCurPointMask) >> AutoCuePointBitShift),
            };
        }

        /// <summary>
        /// write CourseConfigTable.
        /// </summary>
        /// <param name="courseConfigTable">CourseConfigTable</param>
        /// <returns>success or not</returns>
        public async Task<ERROR_CODE> WriteCourseNaviConfigAsync(CourseConfigTable courseConfigTable)
        {
            return await this.UsingSemaphore(async () =>
            {
                // The 8-bit array starts all false, so unset options and bits 5 to 7 are zero
                // before the three-state value is OR'd in.
                var bi = new BitArray(8, false)
                {
                    [TurnByTurnIdx] = courseConfigTable.Navigation,
                    [CuePointAlertIdx] = courseConfigTable.CueAlert,
                    [CourseOutAlertIdx] = courseConfigTable.CourseOutAlert,
                    [AutoCornerScaleIdx] = courseConfigTable.AutoCornerScale,
                    [NorthUpIdx] = courseConfigTable.NorthUp,
                };
                
                byte[] write = ConvertToByteArray(bi);
                // The IndexOf result is shifted into bits 5 and 6. Only indexes 0 to 3 stay inside
                // the two bits that the read mask recovers.
                write[0] |= (byte)(EnumUtility.IndexOf<THREE_STATE>(courseConfigTable.AutoCuePoint) << AutoCuePointBitShift);

                Logger.D($"[{Device.Name}:{Device.Id}] Write {this.GetType().Name}.");
                if (await this.WriteCharacteristicAsync(write))
                {
                    var error = await this.GetErrorCode();
                    // For this characteristic, a DESCRIPTOR_NOT_FOUND from GetErrorCode is treated
                    // as success and reported as NO_ERROR. Every other code passes through
                    // unchanged.
                    if (error == ERROR_CODE.DESCRIPTOR_NOT_FOUND) return ERROR_CODE.NO_ERROR;
                    else return error;
                }
                else
                    return ERROR_CODE.FAILED_COMMUNICATION;
            });
        }
        #endregion
    }
}
