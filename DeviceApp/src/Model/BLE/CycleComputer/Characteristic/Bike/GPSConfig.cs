/*
 * Reads and writes the shared GPS characteristic as two bytes. The first is a flag byte whose bit
 * 0 enables GPS and bit 1 enables GPS speed, and the second is the bike ID. Reads yield null when
 * the reply is empty or when the reported bike ID differs from the requested one.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ICharacteristic = Plugin.BLE.Abstractions.Contracts.ICharacteristic;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    using Common = global::DeviceApp.Common;

    internal class GPSConfig : CharacteristicBase
    {
        public GPSConfig(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary> Select a bike. </summary>
        public async Task<BikeGPSTable> ReadGPSAsync(int bikeID)
        {
            Common.Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            byte[] hexData = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(hexData)) return null;

            // BitArray counts from the least significant bit, so a first byte of 0x02 gives
            // Validation false and Speed true, and 0x03 sets both.
            BitArray sharedBits = new BitArray(hexData.Take(WidthOf1Byte).ToArray());
            BikeGPSTable table = new BikeGPSTable
            {
                Validation = sharedBits[GPSEnableIdx],
                Speed = sharedBits[GPSSpeedEnableIdx],
                BikeID = Convert.ToByte(hexData[BikeIdIdx])
            };

            return (table.BikeID == bikeID) ? table : null;
        }

        /// <summary> Write the selected bike. This is a common characteristic for Bike1 - Bike3. </summary>
        public async Task<bool> WriteGPSAsync(BikeGPSTable gpsTable)
        {
            // GPSEnableIdx and GPSSpeedEnableIdx are bit positions in byte 0, whereas BikeIdIdx is
            // a byte offset; the other flag bits start false in the new BitArray.
            BitArray sharedParams = new BitArray(BitsOfByte * WidthOf1Byte)
            {
                [GPSEnableIdx] = gpsTable.Validation,
                [GPSSpeedEnableIdx] = gpsTable.Speed,
            };

            var hexData = new List<byte>
            {
                CharacteristicBase.ConvertToByteArray(sharedParams)[0],
                (byte)gpsTable.BikeID,
            };

            Common.Logger.D($"[{this.Device.Name}:{this.Device.Id}] Write {this.GetType().Name}.");
            return await WriteCharacteristicAsync(hexData.ToArray(), TaskPriority.Middle);
        }

        #region Private Members

        private static readonly int GPSEnableIdx = 0;
        private static readonly int GPSSpeedEnableIdx = 1;

        private static readonly int BikeIdIdx = 1;

        #endregion Private Members
    }
}
