/*
 * Reads and writes the shared display characteristic: byte 0 is the backlight-timer enum index,
 * byte 1 the bike ID and byte 2 the brightness. Reads return null for an empty reply or for
 * another bike's data. Writes are passed as a lambda to a LastTaskExecutor that the class owns and
 * releases in Dispose.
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

    internal class Display : CharacteristicBase, IDisposable
    {
        public Display(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary> Select a bike. </summary>
        public async Task<BikeDisplayTable> ReadDisplayAsync(int bikeId)
        {
            Common.Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            byte[] hexData = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(hexData)) return null;

            // The timer is stored by its position in BACK_LIGHT_TIMER, not by numeric value,
            // matching the IndexOf used when writing.
            var displayTable = new BikeDisplayTable
            {
                BackLightTimerEnum = EnumUtility.FindFirstIndexOrDefault<BACK_LIGHT_TIMER>(hexData[BackLightTimerIdx]),
                BikeID = hexData[BikeIdIdx],
                Brightness = hexData[BrightnessIdx]
            };

            return displayTable.BikeID == bikeId ? displayTable : null;
        }

        /// <summary> Write the selected bike. This is a common characteristic for Bike1 - Bike3. </summary>
        public Task<bool> WriteDisplayAsync(BikeDisplayTable displayTable)
        {
            // The byte list is built inside the lambda, so the table's values are taken when the
            // executor runs the write, not when WriteDisplayAsync is called.
            return executor.RunLastOneAsync(() =>
            {
                var hexData = new List<byte>
                {
                    (byte)EnumUtility.IndexOf(displayTable.BackLightTimerEnum),
                    Convert.ToByte(displayTable.BikeID),
                    Convert.ToByte(displayTable.Brightness)
                };

                Common.Logger.D($"[{this.Device.Name}:{this.Device.Id}] Write {this.GetType().Name}.");
                return WriteCharacteristicAsync(hexData.ToArray(), TaskPriority.Middle);
            });
        }

        /// <summary>
        /// Only the executor is disposed; the characteristic is left as it is.
        /// </summary>
        public void Dispose() => executor.Dispose();

        #region Private Members

        private static readonly int BackLightTimerIdx = 0;
        private static readonly int BikeIdIdx = 1;
        private static readonly int BrightnessIdx = 2;

        /// <summary> To ensure the process to be the latest instruction. </summary>
        private readonly LastTaskExecutor<bool> executor = new LastTaskExecutor<bool>();

        #endregion Private Members
    }
}
