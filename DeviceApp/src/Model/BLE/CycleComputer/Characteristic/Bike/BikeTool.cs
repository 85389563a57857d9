/*
 * Reads and writes a characteristic shared by all bikes. It holds pedal-copy type, two
 * power-resend flags, bike ID, right pedal balance and four Di2 remote command assignments in
 * seven bytes. Byte 0 keeps the pedal-copy value in its low two bits and the flags in bits 2 and
 * 3. Bytes 1 to 6 hold one field each. A read gives a table only when the bike ID in the data
 * equals the requested one, so callers get null for another bike as well as for an empty reply.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ICharacteristic = Plugin.BLE.Abstractions.Contracts.ICharacteristic;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    using Common = global::DeviceApp.Common;

    internal class BikeTool : CharacteristicBase
    {
        public BikeTool(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary> Select a bike. </summary>
        public async Task<BikeToolTable> ReadToolAsync(int bikeId)
        {
            Common.Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            byte[] hexData = await ReadCharacteristicAsync(TaskPriority.Middle);

            if (IsEmptyArray(hexData)) return null;

            // BitArray numbers bits from the least significant bit of each byte, so flag indexes 2
            // and 3 are the 0x04 and 0x08 bits of byte 0; for example 0x0D gives pedal-copy value
            // 1 (13 & 3) and both flags true.
            BitArray sharedBits = new BitArray(hexData.Take(WidthOf1Byte).ToArray());
            BikeToolTable toolTable = new BikeToolTable
            {
                PedalCopyType = EnumUtility.FindFirstOrDefault<PEDAL_COPY_TYPE>(hexData[PedalCopyTypeIdx] & PedalCopyMask),
                ANTPlusPowerReSend = sharedBits[ANTPowerResendIdx],
                BLEPowerReSend = sharedBits[BLEPowerResendIdx],
                BikeID = Convert.ToByte(hexData[BikedIdx]),
                RightPedalBalance = Convert.ToByte(hexData[RightPedalBalanceIdx]),
                DiTwoRemoteR = EnumUtility.FindFirstOrDefault<DI2_COMMAND_TYPE>(hexData[DitwoRightClickIdx]),
                DiTwoRemoteL = EnumUtility.FindFirstOrDefault<DI2_COMMAND_TYPE>(hexData[DitwoLeftClickIdx]),
                DiTwoRemoteRLong = EnumUtility.FindFirstOrDefault<DI2_COMMAND_TYPE>(hexData[DitwoRightLongPressIdx]),
                DiTwoRemoteLLong = EnumUtility.FindFirstOrDefault<DI2_COMMAND_TYPE>(hexData[DitwoLeftLongPressIdx])
            };

            return toolTable.BikeID == bikeId ? toolTable : null;
        }

        /// <summary> Write the selected bike. This is a common characteristic for Bike1 - Bike3. </summary>
        public async Task<bool> WriteToolAsync(BikeToolTable bikeToolTable)
        {
            // The flag indexes are bit positions inside byte 0, while the other Idx fields are
            // byte offsets, which is why RightPedalBalanceIdx and ANTPowerResendIdx can both be 2.
            BitArray sharedBits = new BitArray(BitsOfByte * WidthOf1Byte)
            {
                [ANTPowerResendIdx] = bikeToolTable.ANTPlusPowerReSend,
                [BLEPowerResendIdx] = bikeToolTable.BLEPowerReSend
            };
            byte[] sharedHex = CharacteristicBase.ConvertToByteArray(sharedBits);
            // The pedal-copy index is OR-ed into the flag byte, so it must fit bits 0 and 1 to
            // leave the resend flags intact; the read side masks with PedalCopyMask and looks the
            // enum up by that value.
            sharedHex[0] |= (byte)EnumUtility.IndexOf(bikeToolTable.PedalCopyType);

            // Convert.ToByte throws OverflowException for any ID, balance or command value outside
            // 0 to 255 rather than truncating it.
            List<byte> hexData = new List<byte>
            {
                sharedHex[0],
                Convert.ToByte(bikeToolTable.BikeID),
                Convert.ToByte(bikeToolTable.RightPedalBalance),
                Convert.ToByte((int)bikeToolTable.DiTwoRemoteR),
                Convert.ToByte((int)bikeToolTable.DiTwoRemoteL),
                Convert.ToByte((int)bikeToolTable.DiTwoRemoteRLong),
                Convert.ToByte((int)bikeToolTable.DiTwoRemoteLLong)
            };

            Common.Logger.D($"[{this.Device.Name}:{this.Device.Id}] Write {this.GetType().Name}.");
            return await WriteCharacteristicAsync(hexData.ToArray(), TaskPriority.Middle);
        }

        #region Private Members

        private static readonly int PedalCopyTypeIdx = 0;

        private static readonly int ANTPowerResendIdx = 2;
        private static readonly int BLEPowerResendIdx = 3;

        private static readonly int BikedIdx = 1;
        private static readonly int RightPedalBalanceIdx = 2;
        private static readonly int DitwoRightClickIdx = 3;
        private static readonly int DitwoLeftClickIdx = 4;
        private static readonly int DitwoRightLongPressIdx = 5;
        private static readonly int DitwoLeftLongPressIdx = 6;

        private static readonly byte PedalCopyMask = 3;

        #endregion Private Members
    }
}
