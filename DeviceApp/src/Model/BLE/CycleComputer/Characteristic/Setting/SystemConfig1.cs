/*
 * Maps a one-byte system setting to and from a System1Table, where bit 3 flags SI units and the
 * low three bits hold the language. The write sends the byte directly, without UsingSemaphore, and
 * returns only whether the transport write succeeded.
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
    /// APIs for SystemConfig1
    /// </summary>
    /// <remarks>Format : [1 bytes for Unit type and Language]</remarks>
    internal class SystemConfig1 : CharacteristicBase
    {
        #region -- Constant --
        /// <summary>
        /// Bit 3 of the first byte (mask 0x08) is the unit flag, and bits 0 to 2 (mask 0x07) carry
        /// the language.
        /// </summary>
        private static readonly int UnitIdx = 3;
        private static readonly byte LanguageMask = 0x07;
        #endregion

        #region -- Constructor --
        /// <summary>
        /// Initializes a new instance of the SystemConfig1 class.
        /// </summary>
        /// <param name="characteristic">characteristic</param>
        public SystemConfig1(ICharacteristic characteristic) : base(characteristic)
        {
        }
        #endregion

        #region -- Public methods --
        /// <summary>
        /// read system config 1.
        /// </summary>
        /// <returns>system config 1</returns>
        public async Task<System1Table> ReadSystem1Async()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {this.GetType().Name}.");
            byte[] resultVs = await this.ReadCharacteristicAsync();
            if (IsEmptyArray(resultVs)) return null;

            var bi = new BitArray(resultVs.Take(WidthOf1Byte).ToArray());
            return new System1Table()
            {
                UnitType = bi[UnitIdx] ? UNIT_TYPE.SI : UNIT_TYPE.NOT_SI,
                Launguage = EnumUtility.FindFirstOrDefault<LANGUAGE>(resultVs[0] & LanguageMask),
            };
        }

        /// <summary>
        /// write system config 1.
        /// </summary>
        /// <param name="system1Table">system config 1</param>
        /// <returns>success or not</returns>
        public async Task<bool> WriteSystem1Async(System1Table system1Table)
        {
            var bi = new BitArray(BitsOfByte * WidthOf1Byte, false);
            // Any unit type other than SI leaves bit 3 clear, so reading it back yields NOT_SI.
            if (system1Table.UnitType == UNIT_TYPE.SI) bi[UnitIdx] = true;
            byte[] array = ConvertToByteArray(bi);

            // The language is OR'd in using the enum's numeric value rather than an IndexOf
            // position. This matches the read, which passes the raw masked bits to
            // FindFirstOrDefault.
            array[0] |= (byte)system1Table.Launguage;

            Logger.D($"[{Device.Name}:{Device.Id}] Write {this.GetType().Name}.");
            return await this.WriteCharacteristicAsync(array);
        }
        #endregion
    }
}
