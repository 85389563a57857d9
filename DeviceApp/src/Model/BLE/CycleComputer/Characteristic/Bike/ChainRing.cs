/*
 * Reads and writes the shared chain-ring characteristic as three bytes: bike ID, inner ring and
 * outer ring, in that order. A read that is empty or reports a different bike ID yields null, so
 * one characteristic can serve whichever bike the device currently reports.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ICharacteristic = Plugin.BLE.Abstractions.Contracts.ICharacteristic;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    using Common = global::DeviceApp.Common;

    internal class ChainRing : CharacteristicBase
    {
        public ChainRing(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary> Select a bike. </summary>
        public async Task<BikeChainRingTable> ReadChainRingAsync(int bikeId)
        {
            Common.Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            byte[] hexData = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(hexData)) return null;

            BikeChainRingTable chainRingTable = new BikeChainRingTable
            {
                BikeID = Convert.ToByte(hexData[BikeIdIdx]),
                ChainInner = Convert.ToByte(hexData[ChainRingInnerIdx]),
                ChainOuter = Convert.ToByte(hexData[ChainRingOuterIdx])
            };

            // Comparing against the requested ID is what makes a read for bike 2 return null while
            // the device reports bike 1.
            return chainRingTable.BikeID == bikeId ? chainRingTable : null;
        }

        /// <summary> Write the selected bike. This is a common characteristic for Bike1 - Bike3. </summary>
        public async Task<bool> WriteChainRingAsync(BikeChainRingTable chainRingTable)
        {
            // The list order must match BikeIdIdx, ChainRingInnerIdx and ChainRingOuterIdx used by
            // the read, so reordering it would swap fields on the next read.
            var hexData = new List<byte>
            {
                (byte)chainRingTable.BikeID,
                (byte)chainRingTable.ChainInner,
                (byte)chainRingTable.ChainOuter
            };

            Common.Logger.D($"[{this.Device.Name}:{this.Device.Id}] Write {this.GetType().Name}.");
            return await WriteCharacteristicAsync(hexData.ToArray(), TaskPriority.Middle);
        }

        #region Private Members

        private static readonly int BikeIdIdx = 0;
        private static readonly int ChainRingInnerIdx = 1;
        private static readonly int ChainRingOuterIdx = 2;

        #endregion Private Members
    }
}
